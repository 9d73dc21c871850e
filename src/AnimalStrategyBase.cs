/*
 * Base strategy for an animal. It holds the brain, manager, animal and the animal's definition,
 * and its hooks do nothing or return false until a subclass overrides them. SetIdle switches Spine
 * track 0 to a looping idle or walk animation and records that as the current action. ActionName
 * maps each action to its animation name.
 */
using LitJson;
using UnityEngine;

public class AnimalStrategyBase {
    protected AnimalBrain mAnimalBrain;
    protected AnimalMng mMng;
    protected Animal mAnimal;
    protected AnimalDef mAnimalDef;
    // 当前状态
    protected AnimalAction mCurAction;
    public Animal animal { get { return mAnimal; } }

    public virtual void Init(AnimalBrain brain, Animal animal, AnimalMng mng) {
        mAnimalBrain = brain;
        mMng = mng;
        mAnimal = animal;
        // The definition is looked up only for a non-null animal; otherwise mAnimalDef keeps its
        // earlier value.
        if (mAnimal != null) {
            mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mAnimal.animalDefId);
        }
    }

    public virtual void ChangeAnimal(Animal animal) {
        mAnimal = animal;
        if (mAnimal != null) {
            mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mAnimal.animalDefId);
        } else {
            // This is cleared so a pooled strategy keeps no definition for a detached animal.
            mAnimalDef = null;
        }
    }

    public virtual void SetIdle(bool val) {
        if (val) {
            // Looping on track 0 replaces whatever track 0 was playing; this happens on every
            // SetIdle call.
            mAnimalBrain.skeAnm.state.SetAnimation(0, ActionName(AnimalAction.IDLE), true);
            mCurAction = AnimalAction.IDLE;
        } else {
            mAnimalBrain.skeAnm.state.SetAnimation(0, ActionName(AnimalAction.WALK), true);
            mCurAction = AnimalAction.WALK;
        }
    }

    public virtual void OnPress() {
    }

    public virtual bool CheckHungry() {
        return false;
    }

    public virtual bool CheckProduce() {
        return false;
    }

    public virtual void Update() {
    }

    public virtual void Release() {
    }

    public virtual void OnActionEnd() {
    }

    public virtual void OnProduce(int statusCode, string materialIcon) {
    }

    public virtual void OnTargetProduce(int statusCode, string materialIcon) {
    }

    protected static string ActionName(AnimalAction action) {
        switch (action) {
            case AnimalAction.IDLE:
                return "idle";
            case AnimalAction.ACT:
                return "act";
            case AnimalAction.EAT:
                return "eat";
            // Any action without its own case, WALK included, maps to "walk".
            default:
                return "walk";
        }
    }
}
