/*
 * Keeps the list of animals shown in the scene and recycles their GameObjects through a pool keyed
 * by strategy type and resource path. CreateAnimal first tries the pool, where it only swaps the
 * Animal on an already initialised brain. On a pool miss it loads the prefab asynchronously and
 * runs AnimalBrain.Init in the load callback. Clear sends every shown animal back to the pool.
 * Each frame a sharp upward change in vertical acceleration presses every animal that can produce,
 * and strategies call back here for produce, hunger, shake, drop and feed-end notices, which go on
 * to events, guide triggers or the effect manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnimalMng : MonoBehaviour {
    public FoodMng foodMng;
    public LobbyMain lobbyMain;
    // 上下晃动的加速度阈值
    public static float sShakeLen = 0.5f;
    // 复用
    private float mOldAccelY;
    private float mOldAccelY2;

    // 特效管理
    public StageEffMng stageEffMng;

    // 可放置区域
    public static Rect sRect = new Rect(-2.0f, -1.5f, 4.0f, 3.0f);

    public GameObject pfFood;
    public GameObject pfMoney;

    protected List<AnimalWrapper> mAnimals = new List<AnimalWrapper>();
    private bool mEnable = true;
    // 缓存未创建的粒子信息
    private bool mCacheProduce;
    private long mCacheAnimalId;
    private string mCacheMaterialIcon;
    // 萌兽资源缓存
    private Dictionary<StrategyType, Dictionary<string, Queue<object>>> mCacheDic = new Dictionary<StrategyType, Dictionary<string, Queue<object>>>();

    public event VoidDelegate FeedEndEvent;
    public event VoidDelegate ProduceEvent;

    // 不同类型对应的cacher
    private void Awake() {
        // This creates the inner dictionaries for StrategyType values 0, 1 and 2, so GetAnimal and
        // ReturnAnimal can index mCacheDic[type] directly. Any other type value would throw
        // KeyNotFoundException there.
        for (int index = 0; index < 3; ++index) {
            mCacheDic[(StrategyType)index] = new Dictionary<string, Queue<object>>();
        }
    }

    void Update() {
        // UI锁住
        if (UILocker.IsLocked()) {
            return;
        }
        // 上下晃动摇晃所有动物
        float delta1 = Input.acceleration.y - mOldAccelY;
        mOldAccelY = Input.acceleration.y;

        float delta2 = Input.acceleration.y - mOldAccelY2;
        mOldAccelY2 = Input.acceleration.y;

        // Only a rise counts as a shake. For example, a change from -0.2 to 0.4 gives 0.6, which
        // is above 0.5 and triggers; a fall of the same size does not.
        if (delta1 > sShakeLen || delta2 > sShakeLen) {
            for (int index = 0; index < mAnimals.Count; ++index) {
                AnimalBrain curBrain = mAnimals[index].animalBrain;
                // Animals with nothing to produce are skipped, so a shake only presses those that
                // can produce.
                if (curBrain.CheckProduce()) {
                    curBrain.OnPress();
                }
            }
        }
    }

    public void OnProduce() {
        if (ProduceEvent != null) {
            ProduceEvent();
        }
    }

    public void OnHungry() {
        GuideHandlerBase.TriggerLoopGuide(GuideHandleEntry.Feed);
    }

    public void OnShake() {
        GuideHandlerBase.TriggerLoopGuide(GuideHandleEntry.Shake);
    }

    public void DoDrop(Vector3 pos, int exp, string res, string material, int propNum) {
        stageEffMng.OnDrop(pos, exp, res, material, propNum);
    }

    public void SetEnable(bool val) {
        // mEnable is stored so that animals created later start in the same enabled state.
        mEnable = val;
        for (int index = 0; index < mAnimals.Count; ++index) {
            AnimalBrain curBrain = mAnimals[index].animalBrain;
            curBrain.SetEnable(val);
        }
    }

    // 获取场景最前面的萌兽
    public AnimalBrain GetCurAnimal() {
        // The front-most animal is simply the first entry in mAnimals, which is the earliest one
        // added.
        if (mAnimals.Count > 0) {
            return mAnimals[0].animalBrain;
        }
        return null;
    }

    public void FeedEnd() {
        if (FeedEndEvent != null) {
            FeedEndEvent();
        }
    }

    public void CacheProduce(long id, string materialIcon) {
        mCacheProduce = true;
        mCacheAnimalId = id;
        mCacheMaterialIcon = materialIcon;
    }

    public virtual void Reset() {
        Dictionary<long, Animal> animalDic = InstanceMng.instance.GetLogicModule<IAnimal>().animals;
        foreach (Animal animal in animalDic.Values) {
            CreateAnimal(animal);
        }
    }

    public void Clear() {
        for (int index = 0; index < mAnimals.Count; ++index) {
            AnimalWrapper wrapper = mAnimals[index];
            // The Animal is detached before pooling, so a reused brain holds no stale data. The
            // object is filed under the brain's own strategy type and the path it was loaded from.
            wrapper.animalBrain.ChangeAnimal(null);
            wrapper.animalBrain.gameObject.SetActive(false);
            ReturnAnimal(wrapper.animalBrain.type, wrapper.path, wrapper.animalBrain.gameObject);
        }
        mAnimals.Clear();
        InstanceMng.instance.resLoader.Clear();
    }

    // 增加一个萌兽
    public virtual void CreateAnimal(Animal animal) {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(animal.animalDefId);
        // GetAnimalType picks the pool, so subclasses that override it reuse and create objects of
        // their own strategy type.
        object resObj = GetAnimal(GetAnimalType(), animalDef.modelRes);
        if (resObj != null) {
            GameObject animalGo = resObj as GameObject;
            if (animalGo != null) {
                animalGo.SetActive(true);
                AnimalBrain animalBrain = animalGo.GetComponent<AnimalBrain>();
                // A reused brain is already initialised, so only its animal is replaced; it keeps
                // whatever position it had when it was returned.
                animalBrain.ChangeAnimal(animal);
                animalBrain.SetIdle(false);
                animalBrain.SetEnable(mEnable);
                mAnimals.Add(new AnimalWrapper(animalDef.modelRes, animalBrain));
                if (mCacheProduce && mCacheAnimalId == animal.id) {
                    animalBrain.strategy.OnProduce(0, mCacheMaterialIcon);     // 直接判断成功
                    // The cached result is consumed once, so a second animal with the same id does
                    // not replay it.
                    mCacheProduce = false;
                }
            }
        } else {
            // The animal joins mAnimals only when this callback fires, so until then GetCurAnimal,
            // SetEnable and shakes do not see it.
            InstanceMng.instance.resLoader.GetRes<GameObject>(
                animalDef.modelRes,
                (path, obj, param) => {
                    GameObject animalGo = obj as GameObject;
                    if (animalGo != null) {
                        // While the feed guide is still needed, the prefab keeps its own position
                        // instead of a random one.
                        if (!user.NeedGuide(User.GUIDE_FEED)) {
                            animalGo.transform.position = new Vector3(UnityEngine.Random.Range(sRect.xMin, sRect.xMax), UnityEngine.Random.Range(sRect.yMin, sRect.yMax), 0.0f);
                        }
                        AnimalBrain animalBrain = animalGo.GetComponent<AnimalBrain>();
                        animalBrain.Init(GetAnimalType(), animal, this);
                        animalBrain.SetIdle(false);
                        animalBrain.SetEnable(mEnable);
                        mAnimals.Add(new AnimalWrapper(path, animalBrain));
                    }
                },
                null,
                string.Empty);
        }
    }

    protected virtual StrategyType GetAnimalType() {
        return StrategyType.ST_NORMAL;
    }

    public object GetAnimal(StrategyType type, string path) {
        object res = null;
        Queue<System.Object> queue = null;
        // This returns null when the path has no queue or its queue is empty, and CreateAnimal
        // treats that as a pool miss.
        if (mCacheDic[type].TryGetValue(path, out queue) && queue.Count > 0) {
            res = queue.Dequeue();
        }
        return res;
    }

    public void ReturnAnimal(StrategyType type, string path, object res) {
        Queue<object> queue = null;
        // The first return for a path creates its queue.
        if (mCacheDic[type].TryGetValue(path, out queue)) {
            queue.Enqueue(res);
        } else {
            queue = new Queue<object>();
            queue.Enqueue(res);
            mCacheDic[type][path] = queue;
        }
    }

    public class AnimalWrapper {
        public string path;
        public AnimalBrain animalBrain;

        public AnimalWrapper(string path, AnimalBrain animalBrain) {
            this.path = path;
            this.animalBrain = animalBrain;
        }
    }

    public delegate void DropDelegate(Vector2 pos, int exp, string res, string material);
}
