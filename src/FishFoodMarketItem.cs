/*
 * Shows one food offer in the fishing market and buys it for diamonds. SetData fills the name from
 * a description template with the offer's count, shows the diamond price and caches the fishing
 * activity data. A successful purchase uses that cached data to write the new food count into the
 * owning panel's label.
 */
using UnityEngine;

public class FishFoodMarketItem : MonoBehaviour
{
    public UILabel labelName;

    public UILabel labelDiamond;

    private SpecialMarket mData;

    private PanelFishing mPanelFishing;

    /// <summary>
    /// Cached in SetData and read in OnBuy. The panel label shows its record value, so a value of 7
    /// becomes "x7".
    /// </summary>
    private ClimbTowerData mActData;

    public void Init(PanelFishing panel)
    {
        mPanelFishing = panel;
    }

    public void SetData(SpecialMarket data)
    {
        mData = data;
        if (mData == null)
        {
            return;
        }
        mActData = InstanceMng.instance.GetLogicModule<IFishing>().fishingData;
        labelName.text = string.Format(InstanceMng.instance.GetDesc(410010), mData.count);
        labelDiamond.text = mData.currency.ToString();
    }

    //onClick
    public void OnClickBuy()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;

        PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), mData.currency),
            (obj) =>
            {
                if (user.diamondValue >= mData.currency)
                {
                    InstanceMng.instance.GetLogicModule<IFishing>().BuyFood(mData.id, OnBuy);
                }
                else
                {
                    PopupMng.Show(UIState.RECHARGE);
                }
            }, null, null, null, PopupMsgBox.DefaultPriority);
    }

    /// <summary>
    /// Success needs Init to have set the panel, because it writes the panel's food label.
    /// </summary>
    private void OnBuy(int statusCode)
    {
        if (statusCode == 0)
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(20007));
            mPanelFishing.labelFoodCount.text = string.Format("x{0}", mActData.record.value);
        }
        else
        {
            switch (statusCode)
            {
                case StatusCode.NOT_ENOUGH_DIAMOND:
                    PopupMng.Show(UIState.RECHARGE);
                    break;
            }
        }
    }
}
