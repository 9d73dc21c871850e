/*
 * Builds the panel for a general activity read from the IGeneralActivity module. Opening the panel
 * calls UpdateInfo. UpdateInfo either shows the activity's title and date range and fills the
 * list, or hides those labels and shows a no-activity message. The list reuses pooled
 * GeneralActivityItem rows kept in mItems and creates new rows only when the activity has more
 * entries than the pool. Closing hides every row without destroying it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PanelGeneralActivity : PanelLogic
{
    // items //
    private ActivityItem mItem;
    private ChargeActivityData mData;
    /// <summary>
    /// Pool of rows created so far; it only grows, and rows beyond the current entry count are
    /// hidden.
    /// </summary>
    private List<GeneralActivityItem> mItems = new List<GeneralActivityItem>();
    public GameObject pfGeneralActivityItem;

    // text //
    public UIGrid gridItem;
    public UILabel labeltitle;
    public UILabel labelActivityTime;
    public UILabel labelStartTime;
    public UILabel labelEndTime;

    // content //
    public UIScrollView svProp;
    public GameObject ObjNoneActivity;
    public UILabel labelNoneActivity;

    // 点击返回 //
    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    protected override void OnOpen()
    {
        UpdateInfo();
    }

    public void OnLeaveUI()
    {
        // Runs the same row clean-up as closing the panel.
        OnClose();
    }

    protected override void OnClose()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            GeneralActivityItem item = mItems[i];
            // Clearing the data first leaves no stale record on a row that may later be reused for
            // another entry.
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
    }

    private void Awake()
    {
        labelActivityTime.text = InstanceMng.instance.GetDesc(260001);
    }

    // 更新信息 //
    public void UpdateInfo()
    {
        mData = InstanceMng.instance.GetLogicModule<IGeneralActivity>().generalActivity;
        if (mData != null)
        {
            // 活动显示
            mItem = InstanceMng.instance.GetLogicModule<IGeneralActivity>().activityItem;
            labeltitle.gameObject.SetActive(true);
            labelStartTime.gameObject.SetActive(true);
            labelEndTime.gameObject.SetActive(true);
            labeltitle.text = GameTool.GetStringByLanguage(mData.activity.name);
            DateTime startTime = new time_t(mData.activity.startTime).dTime;
            DateTime endTime = new time_t(mData.activity.endTime).dTime;
            // One label carries both dates: the description text receives the start year, month
            // and day, then the end year, month and day, as arguments 0 to 5.
            labelStartTime.text = string.Format(InstanceMng.instance.GetDesc(260002), startTime.Year ,startTime.Month, startTime.Day, endTime.Year, endTime.Month, endTime.Day);
            labelActivityTime.gameObject.SetActive(true);
            ObjNoneActivity.SetActive(false);
            UpdateGeneralActivityList();
        }
        else
        {
            // 活动不显示
            labeltitle.gameObject.SetActive(false);
            labelStartTime.gameObject.SetActive(false);
            labelEndTime.gameObject.SetActive(false);
            labelActivityTime.gameObject.SetActive(false);
            ObjNoneActivity.SetActive(true);
            labelNoneActivity.text = InstanceMng.instance.GetDesc(190013);
        }
    }

    // 更新活动列表
    public void UpdateGeneralActivityList()
    {
        // mData must be non-null here; UpdateInfo calls this only after checking it.
        List<ActivityItem> items = mData.activity.items;
        for (int i = 0; i < items.Count; i ++)
        {
            GeneralActivityItem item = null;
            if (i < mItems.Count)
            {
                item = mItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                // A new row is created under the grid, linked back to this panel and named by its
                // zero-padded index, so entry 7 becomes GeneralActivityItem007.
                GameObject obj = GameTool.Inst(pfGeneralActivityItem, gridItem.transform);
                item = obj.GetComponent<GeneralActivityItem>();
                item.Init(this);
                item.name = string.Format("GeneralActivityItem{0:000}",i);
                mItems.Add(item);
            }

            item.SetData(items[i]);
            // step selects one of seven reward lists, 0 to 6; any other step value leaves Phase
            // uncalled for that row.
            if (items[i].step == 0)
            {
                item.Phase(InstanceMng.instance.GetLogicModule<IGeneralActivity>().rewards00);
            }
            else if (items[i].step == 1)
            {
                item.Phase(InstanceMng.instance.GetLogicModule<IGeneralActivity>().rewards01);
            }
            else if (items[i].step == 2)
            {
                item.Phase(InstanceMng.instance.GetLogicModule<IGeneralActivity>().rewards02);
            }
            else if (items[i].step == 3)
            {
                item.Phase(InstanceMng.instance.GetLogicModule<IGeneralActivity>().rewards03);
            }
            else if (items[i].step == 4)
            {
                item.Phase(InstanceMng.instance.GetLogicModule<IGeneralActivity>().rewards04);
            }
            else if (items[i].step == 5)
            {
                item.Phase(InstanceMng.instance.GetLogicModule<IGeneralActivity>().rewards05);
            }
            else if (items[i].step == 6)
            {
                item.Phase(InstanceMng.instance.GetLogicModule<IGeneralActivity>().rewards06);
            }
        }
        
        // With 5 pooled rows and 3 entries, rows 3 and 4 are hidden.
        for (int i = items.Count; i < mItems.Count; i ++)
        {
            mItems[i].gameObject.SetActive(false);
        }
        // The grid layout and scroll position are reset after rows change visibility, and then
        // unused assets are released.
        gridItem.repositionNow = true;
        svProp.ResetPosition();
        Resources.UnloadUnusedAssets();
    }
}
