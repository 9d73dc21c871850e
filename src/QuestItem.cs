/*
 * One quest row in PanelQuest. It shows a UserQuest's money and exp rewards, a limited-time
 * marker, a finished marker when every required prop is owned in full, and a dimmed background
 * while a reset is pending. Init must give it the owning panel, because a click forwards to the
 * panel's OnClickEmety and SelectItem. The panel sets select and calls UpdateReset on each tick.
 */
using UnityEngine;

public class QuestItem : MonoBehaviourClicker
{
    public GameObject			objUnreset;
    public GameObject			objReset;
    public UISprite             spriteBg;
    public GameObject			objSelect;
    public UILabel				labelMoney;
    public UILabel              labelMoneyDouble;
    public UILabel				labelExp;
    public GameObject           objLimited;
    public GameObject           objFinished;

    PanelQuest					mPanelQuest;
    UserQuest					mData;
    bool						mSelect;

    public UserQuest data           { get { return this.mData; } }
    public bool select
    {
        // The marker changes only when the value actually changes. The property is write-only, so
        // the state is read internally through mSelect.
        set
        {
            if (this.mSelect == value)
            {
                return;
            }
            this.mSelect = value;
            this.objSelect.SetActive(mSelect);
        }
    }

    public void Init(PanelQuest panel)
    {
        this.mPanelQuest = panel;
    }

    public void SetData(UserQuest data)
    {
        this.mData = data;
        // Null clears the row without touching its widgets, and UpdateReset then returns early.
        if (this.mData == null)
        {
            return;
        }

        UpdateData();
    }

    public void UpdateData()
    {
        bool isDouble = InstanceMng.instance.GetLogicModule<IQuest>().moneyDouble;
        if (isDouble)
        {
            this.labelMoney.gameObject.SetActive(false);
            this.labelMoneyDouble.gameObject.SetActive(true);
            labelMoneyDouble.text = (mData.rewardMoney * 2).ToString();
        }
        else
        {
            this.labelMoney.gameObject.SetActive(true);
            this.labelMoneyDouble.gameObject.SetActive(false);
            this.labelMoney.text = mData.rewardMoney.ToString();
        }
        this.labelExp.text = mData.rewardExp.ToString();
        this.objLimited.SetActive(mData.endTime != 0);

        UpdateFinished();
        UpdateReset();
    }

    void UpdateFinished()
    {
        // Finished stays true only if every required prop is held in at least its required count,
        // so an empty list counts as finished. For example, holding 3 of a needed 5 ends the loop
        // as unfinished.
        bool finished = true;
        for (int i = 0; i < this.mData.requiredProps.Count; i++)
        {
            PropHolder holder = this.data.requiredProps[i];
            UserProp userProp = InstanceMng.instance.GetLogicModule<IProp>().GetProp(holder.prop.id, Prop.TYPE_ALL);
            int count = userProp == null ? 0 : userProp.count;
            if (count < holder.count)
            {
                finished = false;
                break;
            }
        }
        this.objFinished.SetActive(finished);
    }

    public void UpdateReset()
    {
        if (this.mData == null)
        {
            return;
        }

        // A resetTime of zero or already passed shows the normal row at full opacity. A future one
        // shows the reset state with background alpha 0.15.
        if (this.mData.resetTime == 0
            || this.mData.resetTime < LogicTime.curTime.AsLong())
        {
            this.objUnreset.SetActive(true);
            this.objReset.SetActive(false);

            spriteBg.alpha = 1f;
        }
        else
        {
            this.objUnreset.SetActive(false);
            this.objReset.SetActive(true);

            spriteBg.alpha = 0.15f;
        }
    }

    protected override void OnClick_Lock()
    {
        // Any row click closes the prop popup, and clicking the row that is already selected stops
        // there.
        mPanelQuest.OnClickEmety();
        if (this.mSelect)
        {
            return;
        }
        mPanelQuest.SelectItem(this);
    }
}
