/*
 * Drives one on-screen animal by passing its behaviour to a strategy object chosen from a
 * StrategyType. Init must run before Update does anything: it sets up the collider, creates the
 * strategy, hands it this brain, the animal and the manager, then sets mInit. Frame updates,
 * presses, hunger and produce checks, and Spine animation-end events all go to the strategy. The
 * brain itself only handles the hit box, the mount point and pausing.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// 养成系统的萌兽智能
/// </summary>
public class AnimalBrain : MonoBehaviour {

    public SkeletonAnimation skeAnm;
    public Transform tfMountPoint;

    private AnimalStrategyBase mStrategy;

    private bool mInit;
    private bool mIsIdle;
    private BoxCollider2D mCollider;
    private StrategyType mType;

    public AnimalStrategyBase strategy { get { return mStrategy; } }
    public StrategyType type { get { return mType; } }
    public Animal animal { get { return mStrategy.animal; } }

    void Awake() {
         if (skeAnm == null) {
            skeAnm = this.GetComponentInChildren<SkeletonAnimation>();
        }
        mCollider = this.GetComponent<BoxCollider2D>();
        // The box is 1 wide and 1.5 tall, and its centre is raised by 0.25, so it spans y from
        // -0.5 to 1.0 around the object's origin.
        mCollider.center = new Vector2(0.0f, 0.25f);
        mCollider.size = new Vector2(1.0f, 1.5f);
    }

    void Start() {
        // The handler is added here and removed in OnDestroy, so every animation end on any track
        // reaches mStrategy.OnActionEnd.
        skeAnm.state.End += OnActionEnd;
    }

    public void Init(StrategyType type, Animal animal, AnimalMng mng) {
        mType = type;
        // Only normal and friend animals get a hit box here; a stranger starts with its collider
        // off.
        mCollider.enabled = mType == StrategyType.ST_NORMAL || mType == StrategyType.ST_FRIEND;
        mStrategy = CreateStrategy(mType);
        mStrategy.Init(this, animal, mng);
        mInit = true;
    }

    public void ChangeAnimal(Animal animal) {
        // Init must have run first, or mStrategy is still null and this throws.
        mStrategy.ChangeAnimal(animal);
    }

    // 根据类型不同创建不同的策略
    private AnimalStrategyBase CreateStrategy(StrategyType type) {
        switch (type) {
            case StrategyType.ST_FRIEND:
                return new AnimalStrategyFriend();
            case StrategyType.ST_STRANGER:
                return new AnimalStrategyStranger();
            default:
                return new AnimalStrategyNormal();
        }
    }

    public void SetIdle(bool val) {
        mStrategy.SetIdle(val);
        // The mount point is shown only while the animal is active, and hidden while it is idle.
        tfMountPoint.gameObject.SetActive(!val);
        mIsIdle = val;
    }

    public void SetEnable(bool val) {
        enabled = val;
        // A Spine timeScale of 0 freezes the current animation frame instead of stopping the
        // animation, and enabled = false also stops Update.
        skeAnm.timeScale = val ? 1.0f : 0.0f;
        mCollider.enabled = val;
    }

    void OnDestroy() {
        skeAnm.state.End -= OnActionEnd;
        mStrategy.Release();
    }

    void Update() {
        // The strategy gets no frame updates before Init or while the animal is idle.
        if (!mInit || mIsIdle) {
            return;
        }
        mStrategy.Update();
    }

    public void OnPress() {
        mStrategy.OnPress();
    }

    public bool CheckHungry() {
        return mStrategy.CheckHungry();
    }

    public bool CheckProduce() {
        return mStrategy.CheckProduce();
    }

    private void OnActionEnd(Spine.AnimationState state, int trackIndex) {
        mStrategy.OnActionEnd();
    }
}
