/*
 * Shows one sell listing in a visited user's booth and lets the viewer buy it. SetData stores a
 * BoothItem and calls UpdateData, which picks the empty, selling or sold layout through ViewByType
 * and fills in name, quantity, icon, price and discount. Clicking a selling listing compares the
 * user's money with the price and either opens the no-money screen or sends Deal. The result
 * handler refreshes, alerts and refreshes, or reopens the no-money screen, depending on the
 * status.
 */
using System;
using UnityEngine;

public class FriendStallItem : MonoBehaviour
{
    public enum ObjectType
    {
        OT_EMETY,
        OT_SELLING,
        OT_SELLED,
    }
    public UISprite spriteBg;

    public GameObject objCommon;

    public GameObject objSelling;

    public UILabel labelName;
    public UILabel labelPropNum;

    public UIPropIcon texProp;
    public UILabel labelPrice;

    public GameObject objAd;

    public GameObject objDiscount;
    public UILabel labelDiscount;

    public UILabel labelSoldOut;

    public GameObject objSelled;

    public UISprite spriteMoney;

    private BoothItem mData;

    public void OnClickType()
    {
        if(mData.state == BoothItem.STATE_SELLING)
        {
            User user = InstanceMng.instance.GetLogicModule<IUser>().user;
            // This checks locally before any request is sent. The server can still reply with
            // NOT_ENOUGH_MONEY, which OnDeal also handles.
            if(user.moneyValue<mData.price)
            {
                PopupMng.Show(UIState.NO_MONEY);
            }
            else
            {
                InstanceMng.instance.GetLogicModule<IBooth>().Deal(InstanceMng.instance.uiInfo.targetUserId, mData, OnDeal);
            }
        }
    }

    /// <summary>
    /// After a NOT_ENOUGH_MONEY reply the slot is not refreshed, and any status not listed here is
    /// ignored.
    /// </summary>
    private void OnDeal(int statusCode)
    {
        if(statusCode == 0)
        {
            UpdateData();
        }
        else if(statusCode == StatusCode.WRONG_ORDERLOCK)
        {
            PopupMsgBox.Alert(string.Empty,InstanceMng.instance.GetDesc(100007),PopupMsgBox.DefaultPriority);
            UpdateData();
        }
        else if(statusCode == StatusCode.NOT_ENOUGH_MONEY)
        {
            PopupMng.Show(UIState.NO_MONEY);
        }
    }

    public void SetData(BoothItem data)
    {
        // The sold-out caption is set before the null check, so even a cleared slot gets it.
        labelSoldOut.text = InstanceMng.instance.GetDesc(100024);
        mData = data;
        if(mData == null)
        {
            texProp.SetIcon(null, -1);
            return;
        }
        UpdateData();
    }

    /// <summary>
    /// Only the empty, selling and sold states change the display. For any other state, the
    /// previous layout stays.
    /// </summary>
    public void UpdateData()
    {
        if(mData.state == BoothItem.STATE_NULL)
        {
            ViewByType(ObjectType.OT_EMETY);
        }
        else if(mData.state==BoothItem.STATE_SELLING||
                mData.state==BoothItem.STATE_SELLED)
        {
            int type = mData.state == BoothItem.STATE_SELLING
                ? (int) ObjectType.OT_SELLING
                : (int) ObjectType.OT_SELLED;
            ViewByType((ObjectType)type);

            labelName.text = GameTool.GetStringByLanguage(mData.prop.name);
            labelPropNum.text = String.Format("X{0}", mData.count);
            texProp.SetIcon(mData.prop.icon, mData.prop.type);

            if(mData.state == BoothItem.STATE_SELLING)
            {
                labelPrice.text = mData.price.ToString();
                objAd.SetActive(InstanceMng.instance.GetLogicModule<IBooth>().cfg.CheckAd(mData.id));
                // The price per unit is scaled to tenths of the prop's base price. For example,
                // price 240, count 2 and prop price 150 give 240 / 2 * 10 / 150 = 8, so an "8"
                // discount is shown. A result of 10 or more hides the badge, and 0 is displayed as
                // 1.
                int discount = (int) (mData.price/mData.count*10/mData.prop.price);
                objDiscount.SetActive(discount < 10);
                if (discount < 10)
                    labelDiscount.text = String.Format(InstanceMng.instance.GetDesc(100003), discount > 0 ? discount : 1);
            }
        }
    }

    /// <summary>
    /// Visibility and colours are reset first, so a slot reused from a sold listing does not stay
    /// gray. Only the sold layout turns the background, icon and money sprite gray.
    /// </summary>
    private void ViewByType(ObjectType type)
    {
        objCommon.SetActive(true);
        objSelling.SetActive(false);
        objSelled.SetActive(false);

        spriteBg.color = Color.white;
        texProp.color = Color.white;
        spriteMoney.color = Color.white;

        switch (type)
        {
            case ObjectType.OT_EMETY:
                objCommon.SetActive(false);
                break;
            case ObjectType.OT_SELLING:
                objSelling.SetActive(true);
                break;
            case ObjectType.OT_SELLED:
                objSelled.SetActive(true);
                spriteBg.color = Color.gray;
                texProp.color = Color.gray;
                spriteMoney.color = Color.gray;
                break;
        }
    }
}
