/*
 * Shows one prop slot in a fusion panel. SetData compares how many of the prop the panel holds
 * with the amount fusion requires and shows that count on one of two labels. A click passes the
 * item back to the panel only when enough are held. Init must run before SetData, because SetData
 * asks the panel for the count.
 */
using UnityEngine;

public class FusionPropItem : MonoBehaviourClicker
{
    public UIPropIcon texProp;
    public UILabel labelEnoughNum;
    public UILabel labelLessNum;

    private UserProp mData;
    private PanelFusion mPanelFusion;
    private bool mEnough = true;

    public UserProp data
    {
        get { return mData; }
    }

    #region public

    public void Init(PanelFusion panel)
    {
        mPanelFusion = panel;
    }

    public void SetData(UserProp data)
    {
        mData = data;
        // Null data only clears the icon; the count labels and mEnough keep their previous state.
        if (mData == null)
        {
            texProp.SetIcon(null, -1);
            return;
        }

        int count = mPanelFusion.GetPropCount(mData);
        FusionData datas = InstanceMng.instance.GetLogicModule<IFusion>().fusionData;
        // Jewels need datas.count and every other prop type needs datas.countC; e.g. 3 held
        // against a need of 5 sets mEnough false and shows the less label.
        int needCount = mData.prop.type == Prop.TYPE_JEWEL ? datas.count : datas.countC;
        mEnough = count >= needCount;

        if (mEnough)
        {
            labelLessNum.gameObject.SetActive(false);
            labelEnoughNum.gameObject.SetActive(true);
            labelEnoughNum.text = count.ToString();
        }
        else
        {
            labelLessNum.gameObject.SetActive(true);
            labelEnoughNum.gameObject.SetActive(false);
            labelLessNum.text = count.ToString();
        }
        texProp.SetIcon(mData.prop.icon, mData.prop.type);
    }

    #endregion

    #region Click

    protected override void OnClick_Lock()
    {
        if (mEnough)
        {
            mPanelFusion.SelectProp(this);
        }
    }

    #endregion
}
