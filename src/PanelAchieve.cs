/*
 * Lists the player's achievements as a pooled, sorted grid of AchieveItem rows and tracks how many
 * are fully claimed. OnOpen loads the records, rebuilds the rows, counts the finished ones and
 * writes the "finished/total" label. After a successful claim, a row calls back into SelectItem,
 * ShowEff and Finish. Rows are kept on close and reused on the next open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelAchieve : PanelLogic
{
    public GameObject pfAchieveItem;
    public UIGrid gridItem;
    public UIScrollView svItem;
    public UILabel labelTitle;
    public UILabel labelFinish;
    public UILabel labelLimit;
    List<AchieveItem> mItems = new List<AchieveItem>();

    /// <summary>
    /// Number of achievements with all three tiers claimed; shown as "mFinishedCount/total" in labelLimit.
    /// </summary>
    int mFinishedCount=0;
    /// <summary>
    /// Counts rows created from the prefab. It grows along with mItems and is never reset here.
    /// </summary>
    int count;
    public GameObject objDraw;
    public TweenScale tsRewards;
    public TweenPosition tpRewards;
    List<AchieveRecord> mData;

    /// <summary>
    /// First row in list order whose record can be claimed, or null if none can.
    /// </summary>
    public Transform tfCanDraw
    {
        get
        {
            // 取到可以领取的节点
            for (int i = 0; i < mItems.Count; i++)
            {
                AchieveItem item = mItems[i];
                if (item.data != null && item.data.canDraw)
                {
                    return item.transform;
                }
            }
            return null;
        }
    }
	
    /// <summary>
    /// Triggers the same claim a click would, for the first claimable row only.
    /// </summary>
    public void FirstDraw()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            AchieveItem item = mItems[i];
            if (item.data != null && item.data.canDraw)
            {
                item.OnClickDraw();
                break;
            }
        }
    }
    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }
    protected override void OnOpen()
    {
		mData = InstanceMng.instance.GetLogicModule<IAchieve>().achieve;
        UpdateAchieveList(true);
        FinishValue();
        labelLimit.text = string.Format(mFinishedCount+"/"+ mItems.Count.ToString());
    }
    public void FinishValue()
    {
        mFinishedCount = 0;
        for (int i = 0; i < mItems.Count; i++)
        {
            if (mData[i] != null)
            {
                // A record counts as finished when its three low drawState bits are all set. For
                // example, 3 such records among 20 rows give the label "3/20".
                int finish = mData[i].drawState & 7;
                if (finish == 7)
                {
                    mFinishedCount++;
                }
            }
        }
    }
    /// <summary>
    /// Adds one without recounting. A row calls this when its claim completes the last tier.
    /// </summary>
    public void Finish()
    {
        mFinishedCount++;
        labelLimit.text = mFinishedCount + "/" + mItems.Count.ToString();
    }
    protected override void OnClose()
    {
        // Rows are only emptied and hidden, not destroyed, so the next open reuses them.
        if (mItems.Count != 0)
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                AchieveItem item = mItems[i];
                item.SetData(null);
                item.gameObject.SetActive(false);
            }
        }
    }

    void Awake()
    {
        labelTitle.text = InstanceMng.instance.GetDesc(350001);
        labelFinish.text = InstanceMng.instance.GetDesc(350002);
    }
    public void SelectItem(AchieveItem item)
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            objDraw.transform.position = item.transform.position;
        }
    }
    public void ShowEff()
    {
        // Switching the object off and on restarts the effect. Only the scale tween is played
        // here, while the position tween is just rewound.
        objDraw.SetActive(false);
        objDraw.SetActive(true);
        tsRewards.ResetToBeginning();
        tpRewards.ResetToBeginning();
        tsRewards.PlayForward();
    }
    public void UpdateAchieveList(bool moveScrollView = false)
    {
        List<AchieveRecord> data = InstanceMng.instance.GetLogicModule<IAchieve>().achieve;
        // Sorts the module's list in place by each achievement's position, so the rows follow that
        // order.
        data.Sort((AchieveRecord x, AchieveRecord y) => {
            return x.achieve.position.CompareTo(y.achieve.position); });
        for (int i = 0; i < data.Count; ++i)
        {
            AchieveItem item = null;
            // Existing rows are reused. Missing ones are created from the prefab, linked to this
            // panel and named by index, e.g. AchieveItem007.
            if (i < mItems.Count)
            {
                item = mItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject itemObj = GameTool.Inst(pfAchieveItem, gridItem.transform);
                item = itemObj.GetComponent<AchieveItem>();
                item.Init(this);
                item.name = string.Format("AchieveItem{0:000}", i);
                mItems.Add(item);
                count++;
            }
            item.SetData(data[i]);
        }
        // Rows beyond the record count stay in the pool but are hidden.
        for (int i = data.Count; i < mItems.Count; i++)
        {
            mItems[i].gameObject.SetActive(false);
        }
        gridItem.repositionNow = true;
        if (moveScrollView)
        {
            StartCoroutine(RestrictScrollView());
        }
        Resources.UnloadUnusedAssets();
    }
    IEnumerator RestrictScrollView()
    {
        // Waits one frame so the grid reposition requested above has been applied before
        // scrolling.
        yield return null;
        for (int i = 0; i < mItems.Count; ++i)
        {
            AchieveItem item = mItems[i];
            // Scrolls to the first claimable row. Rows up to the third from last move by
            // cellHeight*i, while the last two get a reduced offset. With 10 rows of height 120,
            // row 4 moves 480 and rows 8 and 9 both move 800.
            if (item.data != null && item.data.canDraw && i<=mItems.Count-3)
            {
                svItem.MoveRelative(new Vector3(0, gridItem.cellHeight*i, 0));
                break;
            }
            else if(item.data != null && item.data.canDraw && i > mItems.Count - 3&&i<=mItems.Count-2)
			{
				  svItem.MoveRelative(new Vector3(0, gridItem.cellHeight*i - gridItem.cellHeight-40,0));
                break;
			}else if(item.data != null && item.data.canDraw && i> mItems.Count - 2)
			{
				  svItem.MoveRelative(new Vector3(0, gridItem.cellHeight*i - (2*gridItem.cellHeight+40),0));
                break;
			}
        }
    }
}
