using UnityEngine;

/// <summary>
/// 特殊道具
/// </summary>
public class ShippingMarketItem : MonoBehaviour
{
    /// <summary>
    /// 道具显示贴图
    /// </summary>
    public UICommonIcon texProp;

    /// <summary>
    /// 所需物品的数量
    /// </summary>
    public UILabel labelCost;

    /// <summary>
    /// 购买按钮
    /// </summary>
    public UIButton btnBuy;

    /// <summary>
    /// 出售数据
    /// </summary>
    private SpecialMarket mData;

    /// <summary>
    /// 商店父UI
    /// </summary>
    private PanelShipping mPanelShipping;

    /// <summary>
    /// 数据外部访问
    /// </summary>
    public SpecialMarket data { get { return mData; } }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="panel"></param>
    public void Init(PanelShipping panel)
    {
        mPanelShipping = panel;
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="data"></param>
    public void SetData(SpecialMarket data)
    {
        mData = data;
        if (mData == null)
        {
            texProp.SetMarketIcon(null);
            return;
        }

        // Cost is shown in dock currency, the same unit compared against the shipping record in
        // UpdateBuyState.
        labelCost.text = mData.currency.ToString();
        texProp.SetMarketIcon(data);

        // Call UpdateBuyState again when the player's currency changes, because the button state
        // is only computed here.
        UpdateBuyState();
    }

    /// <summary>
    /// 更新购买状态
    /// </summary>
    public void UpdateBuyState()
    {
        // Buying is enabled when the cost is at most the current balance, so a cost of 10 with 10
        // in hand is allowed.
        btnBuy.isEnabled = mData.currency <= InstanceMng.instance.GetLogicModule<IShipping>().shippingRecord.currency;
    }

    /// <summary>
    /// 点击购买按钮
    /// </summary>
    public void OnClickBuy()
    {
        // Purchase handling belongs to the parent panel; the item only reports itself.
        mPanelShipping.SelectMarketItem(this);
    }
}
