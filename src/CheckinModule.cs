/*
 * Loads and updates daily check-in state from checkinService. GetData replaces the reward list and
 * the CheckinInfo counters wholesale. Checkin and Makeup then adjust those cached counters locally
 * from their replies and hand the drop group to the reward module. Both report through a gift
 * callback whether the drop had anything to display.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Cached check-in counters exposed through checkinInfo. They are updated in place, so a reference
/// a caller holds stays current.
/// </summary>
public class CheckinInfo
{
    public int checkinCount;
    public int diamondNeeded;
    public int makeupCount;
    public bool checkin;
}

public class CheckinModule : ModuleBase, ICheckin
{
    const string SERVICE_NAME = "checkinService";
    private List<ActivitySub> mRewards = new List<ActivitySub>();
    private CheckinInfo mCheckinInfo = new CheckinInfo();

    public CheckinModule(ModuleManager modmgr)
        : base(modmgr)
    {
    }

    #region ICheckin implementation

    public List<ActivitySub> rewards { get { return mRewards; } }
    public CheckinInfo checkinInfo { get { return mCheckinInfo; } }
    public void GetData(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getData";
        info.type = typeof(CheckinInitData);
        info.cb = ReplyGetData;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyGetData(object data, object param)
    {
        CheckinInitData d = data as CheckinInitData;
        // Orders rewards by ascending target, so targets 7, 1, 3 become 1, 3, 7 and mRewards lists
        // the lowest target first.
        d.checkinRewards.Sort((ActivityItem left, ActivityItem right) =>
        {
            if (left.target > right.target)
            {
                return 1;
            }
            if (left.target == right.target)
            {
                return 0;
            }
            return -1;
        });
        // Rewards are rebuilt from scratch, with each ActivityItem wrapped in a fresh ActivitySub.
        mRewards.Clear();
        for (int i = 0; i < d.checkinRewards.Count; i++)
        {
            ActivitySub act = new ActivitySub();
            act.UpdateData(d.checkinRewards[i]);
            mRewards.Add(act);
        }
        mCheckinInfo.checkinCount = d.checkinCount;
        mCheckinInfo.diamondNeeded = d.diamondNeeded;
        mCheckinInfo.makeupCount = d.makeupCount;
        mCheckinInfo.checkin = d.checkin;
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void Checkin(LogicGiftCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "checkin";
        info.type = typeof(InvokeResult<CheckinData>);
        info.cb = ReplyCheckIn;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyCheckIn(object data, object param)
    {
        InvokeResult<CheckinData> d = data as InvokeResult<CheckinData>;
        bool isClouds = false;
        if (d.statusCode == 0)
        {
            CheckinData checkinData = d.data;
            GetModule<IReward>().GetGiftData(checkinData.dropGroupData);
            // The local count is bumped instead of refetched; a later GetData overwrites it with
            // the server's value.
            mCheckinInfo.checkinCount++;
            mCheckinInfo.checkin = true;

            // isClouds is true only when the drop group carries at least one display entry, and it
            // stays false on any failure status.
            isClouds = checkinData.dropGroupData.displayDatas != null && checkinData.dropGroupData.displayDatas.Count != 0;

            GetModule<ISystem>().ForceRefresh();
        }

        LogicGiftCallback cb = param as LogicGiftCallback;
        if (cb != null)
        {
            cb.Invoke(d.statusCode, isClouds);
        }
    }

    public void Makeup(LogicGiftCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "makeup";
        info.type = typeof(InvokeResult<CheckinData>);
        info.cb = ReplyMakeup;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyMakeup(object data, object param)
    {
        InvokeResult<CheckinData> hd = data as InvokeResult<CheckinData>;
        bool isClouds = false;
        if (hd.statusCode == 0)
        {
            CheckinData checkinData = hd.data;
            GetModule<IReward>().GetGiftData(checkinData.dropGroupData);
            // A make-up takes the next make-up price from the reply and uses one make-up, never
            // letting makeupCount fall below zero. For example, 1 becomes 0, and 0 stays 0.
            mCheckinInfo.diamondNeeded = checkinData.diamondNeeded;
            mCheckinInfo.checkinCount++;
            if (mCheckinInfo.makeupCount > 0)
            {
                mCheckinInfo.makeupCount--;
            }
            isClouds = checkinData.dropGroupData.displayDatas != null && checkinData.dropGroupData.displayDatas.Count != 0;
        }
        LogicGiftCallback cb = param as LogicGiftCallback;
        if (cb != null)
        {
            cb.Invoke(hd.statusCode, isClouds);
        }
    }

    #endregion
}
