/*
 * Shows one booth prop as an icon with a count and a selection marker. Taps go to the PanelBooth
 * set by Init, so Init must run before OnClickSelect.
 */
using UnityEngine;

public class BoothPropItem : MonoBehaviour
{
    public UILabel labelNum;
    public UIPropIcon texProp;
    public GameObject objSelected;

    private UserProp mData;

    private PanelBooth mPanelBooth;

    public UserProp data
    {
        get
        {
            return mData;
        }
    }

    public void Init(PanelBooth panel)
    {
        mPanelBooth = panel;
    }

    public void SetData(UserProp data)
    {
        mData = data;
        if (mData == null)
        {
            texProp.SetIcon(null, -1);
            return;
        }

        // Counts above 999 are capped in the label, e.g. 1500 shows as 999+.
        labelNum.text = mData.count > 999 ? "999+" : mData.count.ToString();

        texProp.SetIcon(mData.prop.icon, mData.prop.type);
    }

    public void SetSelected(bool val)
    {
        objSelected.SetActive(val);
    }

    public void OnClickSelect()
    {
        mPanelBooth.SelectProp(this);
    }
}
