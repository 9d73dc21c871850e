using UnityEngine;

/// <summary>
/// One perk line; the text is picked by perk type from a description entry and filled with the row
/// number and the perk's values.
/// </summary>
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
        if (mData == null) return;      
        GetDescribe(mData.type);
    }

    /// <summary>
    /// Types are matched one by one, and the type-to-description pairs are not in numeric order.
    /// Type 2 also passes the target. An unlisted type leaves the label as it was, which may be
    /// text from the row's earlier use.
    /// </summary>
    void GetDescribe(int type) 
    {
        if (type == 0)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370005), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == 1)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370006), mPanelPrivilege.TextCount, mData.increment);
        }        
        else if (type == 2)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370007), mPanelPrivilege.TextCount, mData.target, mData.increment);
        }
        else if (type == 3)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370008), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == 4)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370009), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == 7)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370010), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == 5)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370011), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == 8)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370012), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == 6)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370013), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == 9)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370017), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == 10)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370018), mPanelPrivilege.TextCount, mData.increment);
        }
        else if (type == 11)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370019), mPanelPrivilege.TextCount);
        }
    }
}
