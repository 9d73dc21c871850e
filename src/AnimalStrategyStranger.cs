/// <summary>
/// Makes pressing a wandering animal play its act animation, while markers, food seeking, producing
/// and feeding do nothing.
/// </summary>
public class AnimalStrategyStranger : AnimalStrategyNormal
{
    public override void OnPress()
    {
        if (mBehaviourState == BehaviourState.BS_NORMAL)
        {
            SetBehaviourState(BehaviourState.BS_STAIC);
            SetAction(AnimalAction.ACT);
        }
    }

    protected override void UpdateView()
    {
    }

    protected override void UpdateFood()
    {
    }

    protected override void ProduceImpl()
    {
    }

    protected override void FeedImpl()
    {

    }
}
