/*
 * Slot view for the two-slot reward grid: it shows a drop item's icon and a selection mark, and
 * reports clicks to PanelLevelReward.
 */
using UnityEngine;

public class TwoRewardItem : MonoBehaviour
{
    public UICommonIcon texIcon;
    public GameObject objRight;
    public UILabel labelCount;
    private DropGroupItem mData;
    private PanelLevelReward mPanelLevelReward;

    public void Init(PanelLevelReward panel)
    {
        mPanelLevelReward = panel;
    }

    public void SetData(DropGroupItem data)
    {
        mData = data;
        if (mData == null)
        {
            return;
        }

        texIcon.SetCommonIcon(mData.displayData);
        objRight.SetActive(false);
    }

    /// <summary>
    /// Marks this slot first, then records its id for the next claim; Init and a non-null SetData
    /// must have run before a click.
    /// </summary>
    public void OnClickProduce()
    {
        mPanelLevelReward.SelectTwoItem(this);
        mPanelLevelReward.GetDropGroupId(mData.id);
    }

   

    public void SelectItem(bool val)
    {
        objRight.SetActive(val);
    }
}
