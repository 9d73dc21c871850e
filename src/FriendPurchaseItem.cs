/*
 * Shows one buy order in a visited user's booth and lets the viewer fill it. SetData stores a
 * BoothItem and calls UpdateData, which maps the item's state to one of three layouts through
 * ViewByType and then fills in quantity, icon, price and status text. Clicking an order in the
 * buying state sends Deal for the user in uiInfo.targetUserId. The result handler refreshes the
 * slot on success or on two known conflict codes, and the conflict codes first raise an alert.
 */
using System;
using UnityEngine;

public class FriendPurchaseItem : MonoBehaviour
{
    public enum ObjectType
    {
        OT_EMETY,
        OT_BUYING,
        OT_BOUGHT,
    }
    public UISprite spriteBg;

    public GameObject objCommon;
    public UIPropIcon texProp;
    public UILabel labelPropNum;

    public GameObject objBuying;
    public GameObject objHurry;
    public GameObject objAd;
    public UILabel labelPrice;

    public UILabel labelBought;
    public UILabel labelHurry;

    public GameObject objEmety;

    private BoothItem mData;

    public BoothItem data
    {
        get { return mData; }
    }

    public void OnClickType()
    {
        if(mData.state == BoothItem.STATE_BUYING)
        {
            InstanceMng.instance.GetLogicModule<IBooth>().Deal(InstanceMng.instance.uiInfo.targetUserId, mData, OnDeal);
        }
    }

    /// <summary>
    /// Only status 0 and the two listed error codes change anything. Any other status leaves the
    /// slot as it was.
    /// </summary>
    private void OnDeal(int statusCode)
    {
        if(statusCode == 0)
        {
            UpdateData();
        }
        else if(statusCode == StatusCode.WRONG_ORDERLOCK)
        {
            PopupMsgBox.Alert(string.Empty,InstanceMng.instance.GetDesc(100008),PopupMsgBox.DefaultPriority);
            UpdateData();
        }
        else if(statusCode == StatusCode.Booth_NOT_DEALING)
        {
            PopupMsgBox.Alert(string.Empty, InstanceMng.instance.GetDesc(100011), PopupMsgBox.DefaultPriority);
            UpdateData();
        }
    }

    public void SetData(BoothItem data)
    {
        mData = data;
        // A null item only clears the icon. UpdateData must not run after this, because it reads
        // mData unguarded.
        if(mData == null)
        {
            texProp.SetIcon(null, -1);
            return;
        }
        UpdateData();
    }

    /// <summary>
    /// Empty items show the empty layout. Buying, timed-out and bought items share the common
    /// layout, and any other state leaves the widgets untouched.
    /// </summary>
    public void UpdateData()
    {
        if(mData.state == BoothItem.STATE_NULL)
        {
            ViewByType(ObjectType.OT_EMETY);
        }
        else if (mData.state == BoothItem.STATE_BUYING||
                 mData.state == BoothItem.STATE_TIMEOUT||
                 mData.state == BoothItem.STATE_BOUGHT)
        {
            // Timed-out and bought items both use the OT_BOUGHT layout, and the label text below
            // tells them apart.
            int type = mData.state == BoothItem.STATE_BUYING
                ? (int) ObjectType.OT_BUYING
                : (int) ObjectType.OT_BOUGHT;
            ViewByType((ObjectType)type);

            labelPropNum.text = String.Format("X{0}", mData.count);
            texProp.SetIcon(mData.prop.icon, mData.prop.type);
            if(mData.state == BoothItem.STATE_BUYING)
            {
                labelPrice.text = mData.price.ToString();
                // This gives how many times the base value the offered price is. For example,
                // price 600, count 3 and a prop price of 100 give 600 / 300 = 2, which shows the
                // hurry badge.
                int chargeMultip = (int) (mData.price/(mData.count*mData.prop.price));
                objHurry.SetActive(chargeMultip >= 2);
                labelHurry.text = InstanceMng.instance.GetDesc(100019);
                // A multiplier of 0 is shown in the formatted text as 10.
                labelHurry.text = String.Format(InstanceMng.instance.GetDesc(100019),
                    chargeMultip > 0 ? chargeMultip : 10);
                objAd.SetActive(InstanceMng.instance.GetLogicModule<IBooth>().cfg.CheckAd(mData.id));
            }
            else
            {
                labelBought.text = InstanceMng.instance.GetDesc(mData.state == BoothItem.STATE_TIMEOUT? 100010 : 100009);
                // The gray tint has to be applied after ViewByType, because that method resets
                // both colours to white.
                spriteBg.color = Color.gray;
                texProp.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Every part is reset to its default first (common shown, others hidden, colours white). A
    /// reused slot therefore carries nothing over from its previous state before the switch turns
    /// on the parts for this type.
    /// </summary>
    private void ViewByType(ObjectType type)
    {
        objCommon.SetActive(true);

        objEmety.SetActive(false);
        objBuying.SetActive(false);
        labelBought.gameObject.SetActive(false);

        spriteBg.color = Color.white;
        texProp.color = Color.white;
        switch (type)
        {
            case ObjectType.OT_EMETY:
                objCommon.SetActive(false);
                objEmety.SetActive(true);
                break;
            case ObjectType.OT_BUYING:
                objBuying.SetActive(true);
                labelBought.gameObject.SetActive(false);
                break;
            case ObjectType.OT_BOUGHT:
                objBuying.SetActive(false);
                labelBought.gameObject.SetActive(true);
                break;
        }
    }
}
