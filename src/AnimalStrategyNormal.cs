/*
 * Drives one animal's wandering, hunger and production. Update moves the animal toward mTargetPos
 * every frame, and once the summed milliseconds pass LogicTime.DELTA_TIME_THRESHOLD it rebuilds
 * the AnimalState bitmask and retargets food. Flag changes flow through UpdateState into
 * UpdateView and manager calls, and produce and feed requests return through OnProduce,
 * OnTargetProduce and OnFeed. Each Food kept in mTargeFood or mUseFood holds one useCount that
 * must be released when the reference is dropped.
 */
using UnityEngine;

public class AnimalStrategyNormal : AnimalStrategyBase
{
    /// <summary>
    /// Bit flags combined in mAnimalState; an animal that is hungry and can also produce stores 1 |
    /// 2 = 3.
    /// </summary>
    public enum AnimalState
    {
        AS_HUNGRY = 1,
        AS_PRODUCE = 2,
    }

    /// <summary>
    /// BS_STAIC halts movement in UpdateBehaviour until OnActionEnd or SetIdle(false) returns to
    /// BS_NORMAL; BS_FIND_FOOD walks to mTargeFood until Feed runs.
    /// </summary>
    public enum BehaviourState
    {

        BS_NORMAL,
        BS_FIND_FOOD,
        BS_STAIC,
    }

    protected GameObject mHungryObj;
    protected GameObject mProduceObj;
    protected GameObject mEffGrow;

    protected BehaviourState mBehaviourState;

    private int mAnimalState;
    private int mDeltaTime;
    private Vector3 mTargetPos = Vector3.zero;
    private float mSpeed = 1f;

    /// <summary>
    /// Food being walked to, and food being eaten until OnFeed; each non-null reference owns one
    /// useCount on its Food.
    /// </summary>
    protected Food mTargeFood;
    protected Food mUseFood;

    /// <summary>
    /// Experience for the drop after a successful produce; zeroed at the start of every Update.
    /// </summary>
    private int mProduceExp;

    private int mPropNum;

    /// <summary>
    /// Rect takes x, y, width and height, so the walking area spans x from -3 to 3 and y from -2 to
    /// 2.
    /// </summary>
    public static Rect sRect = new Rect(-3f, -2f, 6f, 4f);
    /// <summary>
    /// Distance per second at speed 1; at speed 3 the animal covers 0.96 units per second.
    /// </summary>
    private static float sDisPerSec = 0.32f;

    /// <summary>
    /// Markers are created only if missing. With an animal it subscribes to growth, applies age and
    /// state and picks a wander target; without one it shows the old skin.
    /// </summary>
    public override void Init(AnimalBrain brain, Animal animal, AnimalMng mng)
    {
        base.Init(brain, animal, mng);
        if (mMng && !mHungryObj)
        {
            mHungryObj = GameObject.Instantiate(mMng.pfFood) as GameObject;
            mHungryObj.transform.parent = mAnimalBrain.tfMountPoint;
            mHungryObj.transform.localPosition = Vector3.zero;
            mHungryObj.transform.localRotation = Quaternion.identity;
            mHungryObj.SetActive(false);
        }
        if (mMng && !mProduceObj)
        {
            mProduceObj = GameObject.Instantiate(mMng.pfMoney) as GameObject;
            mProduceObj.transform.parent = mAnimalBrain.tfMountPoint;
            mProduceObj.transform.localPosition = Vector3.zero;
            mProduceObj.transform.localRotation = Quaternion.identity;
            mProduceObj.SetActive(false);
        }

        if (mAnimal != null)
        {
            mAnimal.AnimalChangeEvent += OnAnimalGrow;
            UpdateAnimal();
            GenerateTarget();
        }
        else
        {
            mAnimalBrain.skeAnm.transform.localScale = Vector3.one;
            SetSkin("old");
        }
    }

    /// <summary>
    /// The held animal is unsubscribed before base.ChangeAnimal runs, and whichever animal is held
    /// afterwards is subscribed.
    /// </summary>
    public override void ChangeAnimal(Animal animal)
    {
        if (mAnimal != null)
        {
            mAnimal.AnimalChangeEvent -= OnAnimalGrow;
        }
        base.ChangeAnimal(animal);

        if (mAnimal != null)
        {
            mAnimal.AnimalChangeEvent += OnAnimalGrow;
            UpdateAnimal();
            GenerateTarget();
        }
        else
        {
            // With no animal, both food references release their counts so those Food items can
            // end or expire.
            if (mEffGrow) mEffGrow.SetActive(false);

            if (mTargeFood) { mTargeFood.useCount--; mTargeFood = null; }
            if (mUseFood) { mUseFood.useCount--; mUseFood = null; }

            SetBehaviourState(BehaviourState.BS_NORMAL);
        }
    }
    public override void SetIdle(bool val)
    {
        base.SetIdle(val);
        if (val)
        {
            SetBehaviourState(BehaviourState.BS_STAIC);

        }
        else
        {
            SetBehaviourState(BehaviourState.BS_NORMAL);
        }
    }
    public override void Release()
    {
        if (mAnimal != null)
        {
            mAnimal.AnimalChangeEvent -= OnAnimalGrow;
        }
        if (mMng != null)
        {
            mHungryObj = null;
            mProduceObj = null;
        }
    }

    /// <summary>
    /// Unchanged states return early, so BS_NORMAL draws speed only on entry: Random.Range(0, 100)
    /// gives 0 to 99, and values below 10 give speed 3 ten percent of the time.
    /// </summary>
    protected void SetBehaviourState(BehaviourState state)
    {
        if (mBehaviourState == state) return;

        switch (state)
        {
            case BehaviourState.BS_NORMAL:
                SetSpeed(Random.Range(0, 100) < 10 ? 3f : 1f);
                break;
            case BehaviourState.BS_STAIC:
                SetSpeed(1f);
                break;
            case BehaviourState.BS_FIND_FOOD:
                SetSpeed(3f);
                break;	
        }
        this.mBehaviourState = state;
    }

    /// <summary>
    /// Frame times truncate to whole milliseconds, so 60 fps adds 16 per frame, not 16.67.
    /// </summary>
    public override void Update()
    {
        if (mAnimal == null) return;

        mProduceExp = 0;

        UpdateBehaviour();

        mDeltaTime += (int)(Time.deltaTime * 1000);
        if (mDeltaTime > LogicTime.DELTA_TIME_THRESHOLD)
        {
            UpdateState();

            UpdateFood();

            mDeltaTime = 0;
        }


    }

    /// <summary>
    /// Priority is producing, then the feed panel when hungry, otherwise lobbyMain.EnterProduce
    /// plus the act animation if wandering.
    /// </summary>
    public override void OnPress()
    {
        if (CheckProduce())
        {
            ProduceImpl();
        }
        else if (CheckHungry())
        {
            if (mMng != null)
            {
                mMng.lobbyMain.ShowFeed();
            }
        }
        else 
        {
            mMng.lobbyMain.EnterProduce(mAnimalBrain);
            if (mBehaviourState == BehaviourState.BS_NORMAL)
            {
                SetBehaviourState(BehaviourState.BS_STAIC);
                SetAction(AnimalAction.ACT);
            }
        }
    }

    protected virtual void ProduceImpl()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        InstanceMng.instance.GetLogicModule<IAnimal>().Produce(user.id, mAnimal, OnProduce);
    }

    /// <summary>
    /// Status 0 drops rewards with privilege-scaled experience. Other codes show a message or the
    /// recharge popup; starving and unknown codes also re-run UpdateState so flags follow the
    /// animal data.
    /// </summary>
    public override void OnProduce(int statusCode, string materialIcon)
    {
        if (statusCode == 0)
        {
            UpdateProduceExp();
            mPropNum = animal.count;
            SoundMng.Play("audio/sound/animal_produce");

            if (mAnimal != null)
            {
                UpdateState();

                if (mMng)
                {
                    mMng.OnProduce();
                    mMng.DoDrop(this.mAnimalBrain.transform.position, mProduceExp, mAnimalDef.producePropYouth.icon, materialIcon, mPropNum);
                }
            }
        }
        else
        {
            switch (statusCode)
            {
                case StatusCode.USER_LINK_STEAL_FULL:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(statusCode));
                    break;

                case StatusCode.NOT_ENOUGH_DIAMOND:
                    PopupMng.Show(UIState.RECHARGE);
                    break;

                case StatusCode.ANIMAL_PRODUCE_STARVING:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(statusCode));
                    UpdateState();
                    break;

                default:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(209));
                    UpdateState();
                    break;
            }
        }

    }
    /// <summary>
    /// Same handling as OnProduce, but the drop uses the unscaled produceExpYouth rather than
    /// mProduceExp.
    /// </summary>
    public override void OnTargetProduce(int statusCode, string materialIcon)
    {
        if (statusCode == 0)
        {
            UpdateProduceExp();
            mPropNum = animal.count;
            SoundMng.Play("audio/sound/animal_produce");

            if (mAnimal != null)
            {
                UpdateState();

                if (mMng)
                {
                    mMng.OnProduce();
                    mMng.DoDrop(this.mAnimalBrain.transform.position, mAnimalDef.produceExpYouth, mAnimalDef.producePropYouth.icon, materialIcon, mPropNum);
                }
            }
        }
        else
        {
            switch (statusCode)
            {
                case StatusCode.USER_LINK_STEAL_FULL:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(statusCode));
                    break;

                case StatusCode.NOT_ENOUGH_DIAMOND:
                    PopupMng.Show(UIState.RECHARGE);
                    break;

                case StatusCode.ANIMAL_PRODUCE_STARVING:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(statusCode));
                    UpdateState();
                    break;

                default:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(209));
                    UpdateState();
                    break;
            }
        }

    }
    /// <summary>
    /// Applies a percentage bonus with integer division: base 30 with increment 20 gives (int)(120
    /// * 30f) / 100 = 36; base 7 with increment 10 gives 770 / 100 = 7.
    /// </summary>
    private void UpdateProduceExp()
    {
        int privilegeLevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
        int increment = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_EXP, privilegeLevel);

        if (increment == 0)
        {
            mProduceExp = mAnimalDef.produceExpYouth;
        }
        else
        {
            float expFloat = (float)mAnimalDef.produceExpYouth;
            mProduceExp = (int)((100 + increment) * expFloat) / 100;
        }
    }

    /// <summary>
    /// Arrival means within 0.5 units. A food seeker eats there; otherwise a new target is chosen
    /// and a wanderer pauses with the idle animation.
    /// </summary>
    private void UpdateBehaviour()
    {
        Vector3 dirVec = mTargetPos - this.mAnimalBrain.transform.position;
        if (dirVec.magnitude < 0.5f)
        {
            if (mBehaviourState == BehaviourState.BS_FIND_FOOD)
            {
                Feed();
            }
            else
            {
                GenerateTarget();
                if (mBehaviourState == BehaviourState.BS_NORMAL)
                {
                    SetBehaviourState(BehaviourState.BS_STAIC);
                    SetAction(AnimalAction.IDLE);
                }
            }
        }
        // At 60 fps and speed 1 a step is about 0.32 / 60 ≈ 0.0053 units; x scale -1 flips the
        // animal when heading left.
        if (mBehaviourState != BehaviourState.BS_STAIC)
        {
            mAnimalBrain.transform.position += dirVec.normalized * Time.deltaTime * sDisPerSec * mSpeed;
            mAnimalBrain.transform.localScale = new Vector3(dirVec.x >= 0 ? 1 : -1, 1, 1);
        }
    }

    /// <summary>
    /// Picks a point 2 units away in a random direction, clamped into sRect: from (2.5, 0) heading
    /// (1, 0), (4.5, 0) becomes (3, 0).
    /// </summary>
    private void GenerateTarget()
    {
        Vector3 dirVec = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
        mTargetPos = this.mAnimalBrain.transform.position + dirVec.normalized * 2;
        mTargetPos.x = mTargetPos.x > AnimalStrategyNormal.sRect.xMax ? AnimalStrategyNormal.sRect.xMax : mTargetPos.x;
        mTargetPos.x = mTargetPos.x < AnimalStrategyNormal.sRect.xMin ? AnimalStrategyNormal.sRect.xMin : mTargetPos.x;
        mTargetPos.y = mTargetPos.y > AnimalStrategyNormal.sRect.yMax ? AnimalStrategyNormal.sRect.yMax : mTargetPos.y;
        mTargetPos.y = mTargetPos.y < AnimalStrategyNormal.sRect.yMin ? AnimalStrategyNormal.sRect.yMin : mTargetPos.y;

    }

    /// <summary>
    /// If the food still attracts, it is claimed, hidden and requested, and its count passes to
    /// mUseFood; otherwise the count is released and wandering resumes.
    /// </summary>
    private void Feed()
    {
        if (mTargeFood.foodState == FoodState.FS_ATTRACT)
        {
            SetBehaviourState(BehaviourState.BS_STAIC);
            SetAction(AnimalAction.EAT);
            mTargeFood.foodState = FoodState.FS_USE;
            mTargeFood.gameObject.SetActive(false);
            
            // FeedImpl reads mTargeFood, so it must run before the reference is cleared below.
            FeedImpl();

            mUseFood = mTargeFood;
        }
        else
        {
            SetBehaviourState(BehaviourState.BS_NORMAL);
            mTargeFood.useCount--;
        }
        this.mTargeFood = null;
    }

    protected virtual void FeedImpl()
    {
        InstanceMng.instance.GetLogicModule<IAnimal>().Feed(mAnimal, mTargeFood.foodInfo.userProp.id, 1, OnFeed);
    }

    /// <summary>
    /// If this was the last hold, Food moves from FS_USE to FS_END and lowers dropCount, and
    /// FoodMng later pools it.
    /// </summary>
    protected void OnFeed()
    {
        SoundMng.Play("audio/sound/animal_feed");

        if (mUseFood != null)
        {
            mUseFood.useCount--;
            mUseFood = null;
        }
        if (mMng)
        {
            mMng.FeedEnd();
        }
    }

    /// <summary>
    /// CheckHungry reads the old mask, so the new one is stored only afterwards. On a change, newly
    /// raised flags notify the manager: going from 1 to 3 calls OnShake, not OnHungry.
    /// </summary>
    private void UpdateState()
    {
        int state = 0;
        if (CheckHungry())
        {
            state |= (int)AnimalState.AS_HUNGRY;
        }
        if (CheckProduce())
        {
            state |= (int)AnimalState.AS_PRODUCE;
        }

        if (mAnimalState != state)
        {
            if (!CheckAnimalState(AnimalState.AS_HUNGRY) && (state & (int)AnimalState.AS_HUNGRY) > 0)
            {
                if (mMng != null)
                {
                    mMng.OnHungry();

                }
            }
            if (!CheckAnimalState(AnimalState.AS_PRODUCE) && (state & (int)AnimalState.AS_PRODUCE) > 0)
            {
                if (mMng != null)
                {
                    mMng.OnShake();
                }
            }

            mAnimalState = state;

            Vector3 localPos = mAnimalBrain.transform.localPosition;
            if (CheckAnimalState(AnimalState.AS_PRODUCE))
            {
                mAnimalBrain.transform.localPosition = new Vector3(localPos.x, localPos.y, -0.01f);
            }
            else
            {
                mAnimalBrain.transform.localPosition = new Vector3(localPos.x, localPos.y, 0);
            }
            UpdateView();
        }
    }
    /// <summary>
    /// Hunger starts at or below hungryCalories and, once flagged, lasts until 95% of maxCalories;
    /// with max 100 and hungry 30 it persists at 94.9.
    /// </summary>
    public override bool CheckHungry()
    {
        if (CheckAnimalState(AnimalState.AS_HUNGRY))
        {
            return mAnimal.curCalories < this.mAnimalDef.maxCalories * 0.95f;
        }
        else
        {
            return (mAnimal.curCalories <= this.mAnimalDef.hungryCalories);
        }
    }

    /// <summary>
    /// Needs the produce flag, more calories than one threshold interval uses, and time past
    /// produceTimeNext by over the threshold; caloriesPerSec 2 with a 500 ms threshold requires
    /// over 1 calorie.
    /// </summary>
    public override bool CheckProduce()
    {
        return mAnimal.produceState && mAnimal.curCalories > (mAnimalDef.caloriesPerSec * LogicTime.DELTA_TIME_THRESHOLD / 1000)
            && (LogicTime.curTime.AsLong() - mAnimal.produceTimeNext > LogicTime.DELTA_TIME_THRESHOLD);
    }

    /// <summary>
    /// The hungry marker and tint show only when hungry and not producible; otherwise colorFactor
    /// returns to 1, 1, 1.
    /// </summary>
    protected virtual void UpdateView()
    {
        if (mMng)
        {
            if (mProduceObj)
            {
                mProduceObj.SetActive(CheckAnimalState(AnimalState.AS_PRODUCE));
            }
            if (mHungryObj)
            {
                bool bActive = CheckAnimalState(AnimalState.AS_HUNGRY) && (!CheckAnimalState(AnimalState.AS_PRODUCE));
                mHungryObj.SetActive(bActive);
                if (bActive)
                {
                    mAnimalBrain.skeAnm.colorFactor[0] = 40f / 255;
                    mAnimalBrain.skeAnm.colorFactor[1] = 178f / 255;
                    mAnimalBrain.skeAnm.colorFactor[2] = 12f / 255;
                }
                else
                {
                    mAnimalBrain.skeAnm.colorFactor[0] = 1;
                    mAnimalBrain.skeAnm.colorFactor[1] = 1;
                    mAnimalBrain.skeAnm.colorFactor[2] = 1;
                }
            }
        }
    }

    /// <summary>
    /// Non-attracting targets are released. While hungry and not static, the nearest food replaces
    /// the target, moving the held count; only going from no target to food enters BS_FIND_FOOD.
    /// </summary>
    protected virtual void UpdateFood()
    {
        if (mMng == null) return;

        if (mTargeFood && mTargeFood.foodState != FoodState.FS_ATTRACT)
        {
            mTargeFood.useCount--;
            mTargeFood = null;
            SetBehaviourState(BehaviourState.BS_NORMAL);
        }
        if (CheckAnimalState(AnimalState.AS_HUNGRY) && mBehaviourState != BehaviourState.BS_STAIC)
        {
            Food newTargetFood = mMng.foodMng.GetFood(this.mAnimalBrain.transform.position);
            if (mTargeFood != newTargetFood)
            {
                if (mTargeFood)
                {
                    mTargeFood.useCount--;
                }
                else if(newTargetFood != null)
                {
                    SetBehaviourState(BehaviourState.BS_FIND_FOOD);
                }
                mTargeFood = newTargetFood;
                if (mTargeFood != null)
                {
                    mTargeFood.useCount++;
                    this.mTargetPos = mTargeFood.transform.position;
                }
            }
        }
    }

    protected bool CheckAnimalState(AnimalState state)
    {
        return ((mAnimalState & (int)state) > 0);
    }

    /// <summary>
    /// Re-enabling an active effect restarts it; the first growth instantiates it under the animal.
    /// </summary>
    private void OnAnimalGrow()
    {
        UpdateAnimal();

        SoundMng.Play("audio/sound/animal_growup");
        if (mEffGrow)
        {
            mEffGrow.SetActive(false);
            mEffGrow.SetActive(true);
        }
        else if (mMng)
        {
            mEffGrow = GameTool.Inst(mMng.lobbyMain.stageEffMng.pfEffGrow, mAnimalBrain.transform);
            mEffGrow.transform.localPosition = new Vector2(0, -0.3f);
        }
    }

    private void UpdateAnimal()
    {
        UpdateAge();
        UpdateState();
    }
    /// <summary>
    /// Children use 0.65 scale; other ages leave scale and skin unchanged.
    /// </summary>
    private void UpdateAge()
    {
        switch (mAnimal.age)
        {
            case Animal.AGE_CHILD:
                mAnimalBrain.skeAnm.transform.localScale = new Vector3(0.65f, 0.65f, 1);
                SetSkin("child");
                break;

            case Animal.AGE_YOUTH:
                mAnimalBrain.skeAnm.transform.localScale = Vector3.one;
                SetSkin("youth");
                break;

            case Animal.AGE_OLD:
                mAnimalBrain.skeAnm.transform.localScale = Vector3.one;
                SetSkin("old");
                break;
        }
    }

    private void SetSpeed(float speed)
    {
        this.mSpeed = speed;
        this.mAnimalBrain.skeAnm.timeScale = speed;
    }

    private void SetSkin(string skinName)
    {
        string realSkinName = this.mAnimalBrain.skeAnm.skeleton.data.FindSkin(skinName) != null ? skinName : "default";

        SkeletonAnimation ske = mAnimalBrain.skeAnm;
        ske.skeleton.SetSkin(realSkinName);
        ske.skeleton.SetSlotsToSetupPose();
        if (ske.state.GetCurrent(0) != null)
        {
            ske.state.GetCurrent(0).LastTime = -1f;
        }
    }

    /// <summary>
    /// mCurAction becomes WALK, matching the queued loop, so SetAction can replay the same one-shot
    /// later.
    /// </summary>
    public override void OnActionEnd()
    {
        switch (mCurAction)
        {
            case AnimalAction.IDLE:
            case AnimalAction.ACT:
            case AnimalAction.EAT:
                SetBehaviourState(BehaviourState.BS_NORMAL);
                this.mCurAction = AnimalAction.WALK;
                break;
        }
    }

    /// <summary>
    /// Plays the action once on track 0 and queues the looping walk behind it.
    /// </summary>
    protected void SetAction(AnimalAction action)
    {
        if (mCurAction == action) return;

        mAnimalBrain.skeAnm.state.SetAnimation(0, AnimalStrategyBase.ActionName(action), false);
        mAnimalBrain.skeAnm.state.AddAnimation(0, AnimalStrategyBase.ActionName(AnimalAction.WALK), true, 0);

        this.mCurAction = action;
    }
}
