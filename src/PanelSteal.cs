/*
 * Shows the list of players who stole from the user, plus how many steals remain or how long until
 * more are allowed. OnOpen takes the steal data from the IUserLink module, sets the title and
 * builds the list. UpdateStealList reuses pooled StealItem objects in mItems and instantiates new
 * ones only when the list grows past the pool. OnClose empties and hides every pooled item. Update
 * refreshes the count or countdown each frame. Items call back into JumpFriend to open a stealer's
 * lobby.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelSteal :PanelLogic {


    /// <summary>
    /// 偷取记录条目预设
    /// </summary>
    public GameObject pfStealItem;

    /// <summary>
    /// 可偷取次数显示界面
    /// </summary>
    public GameObject objCanSteal;

    /// <summary>
    /// 偷取时间到，不可偷取次数显示界面
    /// </summary>
    public GameObject objCannotSteal;

    /// <summary>
    /// 盗贼条目显示包含格子
    /// </summary>
    public UIGrid gridItem;

    /// <summary>
    /// 标题文本
    /// </summary>
    public UILabel labelTitle;

    /// <summary>
    /// 被偷次数文本
    /// </summary>
    public UILabel labelStealNum;

    /// <summary>
    /// 可偷次数文本
    /// </summary>
    public UILabel labelStealContent;

    /// <summary>
    /// 剩余时间文本
    /// </summary>
    public UILabel labelStealTime;

    /// <summary>
    /// 提示显示文本
    /// </summary>
    public UILabel labelNoSteal;


    /// <summary>
    /// 滑动面板
    /// </summary>
    public UIScrollView svProp;

    /// <summary>
    /// 面板数据
    /// </summary>
    private StealPanelData mData;




    /// <summary>
    /// 偷取记录条目，用于表现滑动条中的每一项
    /// </summary>
    private List<StealItem> mItems = new List<StealItem>();


    public void OnClickBack() {
        InstanceMng.instance.uiMng.PopState();
    }

    public void JumpFriend(Stealer stealer) {

        // Stores the stealer's id and name in the shared UI info before switching to the friend
        // lobby state.
        InstanceMng.instance.uiInfo.targetUserId = stealer.stealerId;
        InstanceMng.instance.uiInfo.targetUserName = stealer.name;
        InstanceMng.instance.uiMng.SetState(UIState.FRIEND_LOBBY);

    }

    /// <summary>
    /// mData is first assigned here. Update and UpdateStealList both dereference it.
    /// </summary>
    protected override void OnOpen() {
        mData = InstanceMng.instance.GetLogicModule<IUserLink>().stealData;
        labelTitle.text = InstanceMng.instance.GetDesc(180005);
        UpdateStealList();
    }

    protected override void OnClose() {
        // Items are emptied and hidden, not destroyed, so the next UpdateStealList can reuse them
        // by index.
        for (int i = 0; i < mItems.Count; i++)
        {
            StealItem item = mItems[i];
            item.SetData(null);
		    item.gameObject.SetActive(false);
	    }
    }
    public void UpdateStealList() {
        List<Stealer> tmpList = mData.stealers;
        if (tmpList.Count > 0)
        {
            labelNoSteal.gameObject.SetActive(false);
            for (int i = 0; i < tmpList.Count; i++)
            {
                StealItem item = null;

                // 如果已有则使用原有的，否则创建新
                if (i < mItems.Count)
                {
                    // An existing pooled item at this index is reactivated and given new data.
                    item = mItems[i];
                    item.gameObject.SetActive(true);
			    }
                else
                {
                    // New items are parented under the grid. Init gives them this panel so their
                    // go-to button can call JumpFriend.
                    GameObject itemObj = GameTool.Inst(pfStealItem, gridItem.transform);
                    item = itemObj.GetComponent<StealItem>();
                    item.Init(this);

                    // 重命名，方便在 inspector 时区分
                    item.name = string.Format("StealItem{0:000}", i);
                    mItems.Add(item);
                }
                item.SetData(tmpList[i]);
            }
            // Asks the grid to re-lay out its children and resets the scroll view to its start
            // after the rows change.
            gridItem.repositionNow = true;

            svProp.ResetPosition();

            // Unloads assets that are no longer referenced after the list is rebuilt.
            Resources.UnloadUnusedAssets();
        }
        else
        {
            // With no stealers, the hint text and remaining-count label are set here. Update
            // returns early when the list is empty, so it never refreshes them.
            labelNoSteal.gameObject.SetActive(true);
            labelNoSteal.text = InstanceMng.instance.GetDesc(180004);

            labelStealContent.text = string.Format(InstanceMng.instance.GetDesc(180002), mData.leftCount);
            objCanSteal.SetActive(true);
        }
    }

    void Update() {
        if (mData.stealers.Count == 0)
            return;
        // A positive leftCount shows the count text. At zero the count view is swapped for the
        // time view and the countdown is refreshed every frame.
        if (mData.leftCount > 0)
        {
            labelStealContent.text = string.Format(InstanceMng.instance.GetDesc(180002), mData.leftCount);
            objCanSteal.SetActive(true);
            objCannotSteal.SetActive(false);
        }
        else
        {
            objCannotSteal.SetActive(true);
            objCanSteal.SetActive(false);
            UpdateTime();
        }

    }

    private void UpdateTime() {
        // leftTime is an absolute time, so subtracting the current time gives what remains. For
        // example, leftTime 1000 at current time 940 passes 60 to TimeStringFromInt.
        long time = mData.leftTime - LogicTime.curTime.AsLong();
        labelStealTime.text = string.Format(InstanceMng.instance.GetDesc(180003), GameTool.TimeStringFromInt(time));
    }
}
