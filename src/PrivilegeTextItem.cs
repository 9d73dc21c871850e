/*
 * One line of the perk list: SetData stores a PrivilegeItem, and GetDescribe formats a description
 * template chosen by the item's type. The panel passed to Init supplies the row number through its
 * TextCount field. TextCount is read at format time, so the panel sets it before calling SetData.
 */
using UnityEngine;

public class PrivilegeTextItem : MonoBehaviour {

    public UILabel labelDescribe;
    private PrivilegeItem mData = null;
    private PanelPrivilege mPanelPrivilege;

    public void Init(PanelPrivilege panel)
    {
        mPanelPrivilege = panel;
    }

    public void SetData(PrivilegeItem data)
    {
        mData = data;
        // Null only unbinds; the label keeps its last text while the row is hidden.
        if (mData == null) return;      
        GetDescribe(mData.type);
    }

    /// <summary>
    /// Each template gets the row number first, then the item's increment. The check-in type also
    /// passes target before increment, and the include-all type passes only the row number. A type
    /// that matches none of the branches leaves the label unchanged.
    /// </summary>
    void GetDescribe(int type) 
    {
        if (type == PrivilegeItem.TYPE_ADVERT)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370005), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == PrivilegeItem.TYPE_BOOTH)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370006), mPanelPrivilege.TextCount, mData.increment);
        }        
        else if (type == PrivilegeItem.TYPE_CHECKIN)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370007), mPanelPrivilege.TextCount, mData.target, mData.increment);
        }
        else if (type == PrivilegeItem.TYPE_EXP)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370008), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == PrivilegeItem.TYPE_ISLAND_FREE_ROOM)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370009), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == PrivilegeItem.TYPE_PORTRAIT)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370010), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == PrivilegeItem.TYPE_PRODUCE)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370011), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == PrivilegeItem.TYPE_STEAL)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370012), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == PrivilegeItem.TYPE_USERLINK)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370013), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == PrivilegeItem.TYPE_MARKET)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370017), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == PrivilegeItem.TYPE_USERLINKS)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370018), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == PrivilegeItem.TYPE_INCLUDEALL)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370019), mPanelPrivilege.TextCount);
        }
    }
}
