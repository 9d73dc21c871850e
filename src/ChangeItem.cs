/*
 * Displays one exchangeable drop-group entry in the restaurant panel and buys it with restaurant
 * points after a confirmation popup. Init supplies the owning PanelRestaurant, and a successful
 * purchase hands the bought entry back to that panel. SetData supplies the entry that both the
 * display and the purchase read.
 */
using UnityEngine;

public class ChangeItem : MonoBehaviour
{
    public UICommonIcon		    texIcon;
    public UILabel				labelPoint;

    DropGroupItem				mData;
    PanelRestaurant             mPanelRestaurant;

    public void Init(PanelRestaurant panel)
    {
        this.mPanelRestaurant = panel;
    }

    public void SetData(DropGroupItem data)
    {
        this.mData = data;
        // A null entry clears the reference but leaves the icon and label showing their previous
        // values.
        if (this.mData == null)
        {
            return;
        }

        this.texIcon.SetCommonIcon(this.mData.displayData);
        this.labelPoint.text = string.Format(InstanceMng.instance.GetDesc(290006), this.mData.point);
    }

    public void OnClickBuy()
    {
        PopupMsgBox.Alert(string.Empty, InstanceMng.instance.GetDesc(290026), delegate(object obj)
        {
            // The point check runs inside the confirm callback, so it compares against the balance
            // at the moment the player confirms. If points are short, it shows the not-enough
            // alert without calling Buy.
            IceShopData shopData = InstanceMng.instance.GetLogicModule<IRestaurant>().restaurant;
            if (shopData.point >= this.mData.point)
            {
                InstanceMng.instance.GetLogicModule<IRestaurant>().Buy(this.mData.id, this.OnBuy);
            }
            else
            {
                PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(290025), InstanceMng.instance.GetDesc(10001));
            }
        });
    }


    void OnBuy(int statusCode)
    {
        // Status 0 passes the bought entry to the panel, and status 4 shows the same not-enough
        // alert as the local check. Any other code is ignored here.
        if (statusCode == 0)
        {
            this.mPanelRestaurant.OnChangeDraw(this.mData);
        }
        else if (statusCode == 4)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(290025), InstanceMng.instance.GetDesc(10001));
        }
    }
}
