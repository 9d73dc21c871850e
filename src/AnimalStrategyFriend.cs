/*
 * Makes animals of another user, whose id is in uiInfo.targetUserId, produce for that user with
 * OnTargetProduce as the callback. Otherwise a press stops a wandering animal to play its act
 * animation, feeding and food seeking do nothing, and only the produce marker is refreshed.
 */
using UnityEngine;

public class AnimalStrategyFriend : AnimalStrategyNormal
{
    public override void OnPress()
    {
        if (CheckProduce())
        {
            ProduceImpl();
        }
        else if (mBehaviourState == BehaviourState.BS_NORMAL)
        {
            SetBehaviourState(BehaviourState.BS_STAIC);
            SetAction(AnimalAction.ACT);
        }
    }

    protected override void UpdateView()
    {
        if (mMng && mProduceObj)
        {
            mProduceObj.SetActive(CheckAnimalState(AnimalState.AS_PRODUCE));
        }
    }

    protected override void UpdateFood()
    {
    }
    protected override void ProduceImpl()
    {
        InstanceMng.instance.GetLogicModule<IAnimal>().Produce(InstanceMng.instance.uiInfo.targetUserId, mAnimal, OnTargetProduce);
    }

    protected override void FeedImpl()
    {

    }
}
