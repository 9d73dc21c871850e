/*
 * Keeps the client's copy of the diary activity from the "diaryService" remote service and applies
 * the results of submit and draw calls to it and to the shared user state. Each public request
 * method builds a RequestInfo with the service, method, reply type and a reply handler, and puts
 * the caller's callback in param so the handler can call it after updating state. Get replaces the
 * whole DiaryData and rebuilds three reward lists by activity step. Submit and Draw replace only
 * the record list, then push diamond, money, props and animals into the user, prop and animal
 * modules. GetRecord reads mDaily.records, which each caller assigns just before calling it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Reply payload of submit and draw: the drop group carries the updated currencies, props and
/// animals, and records is a full record list that replaces mDaily.records.
/// </summary>
public class DiaryChangeData
{
    public DropGroupData dropGroupData;
    public List<ActivityRecord> records;
}

public class DailyModule : ModuleBase, IDaily
{
    const string SERVICE_NAME = "diaryService";

    /// <summary>
    /// Last diary snapshot from Get; submit and draw replies overwrite only its records field.
    /// </summary>
    DiaryData mDaily = new DiaryData();
    DiaryChangeData mChangeData = new DiaryChangeData();
    List<ActivityItem> mActivity = new List<ActivityItem>();
    /// <summary>
    /// Rewards of activity items with step 3 go to mRewards00, step 2 to mRewards01 and step 1 to
    /// mRewards02, as built in ReplyDailyType.
    /// </summary>
    List<DropGroupItem> mRewards00 = new List<DropGroupItem>();
    List<DropGroupItem> mRewards01 = new List<DropGroupItem>();
    List<DropGroupItem> mRewards02 = new List<DropGroupItem>();
    /// <summary>
    /// The record whose type is ActivityRecord.TYPE_RECORD; if several appear, the last one in list
    /// order wins.
    /// </summary>
    ActivityRecord mRecordData = new ActivityRecord();
    /// <summary>
    /// Every other record, keyed by activityItemId. A later record with the same id replaces an
    /// earlier one, and entries are never removed, so an id missing from a new record list keeps
    /// its old record.
    /// </summary>
    Dictionary<long, ActivityRecord> mRecords = new Dictionary<long, ActivityRecord>();

    public DailyModule(ModuleManager modmgr)
        : base(modmgr)
    {
    }

    public DiaryData daily
    {
        get { return mDaily; }
    }

    public DiaryChangeData changeData
    {
        get { return mChangeData; }
    }

    public List<ActivityItem> activity
    {
        get { return mActivity; }
    }

    public List<DropGroupItem> rewards00
    {
        get { return mRewards00; }
    }

    public List<DropGroupItem> rewards01
    {
        get { return mRewards01; }
    }

    public List<DropGroupItem> rewards02
    {
        get { return mRewards02; }
    }

    public Dictionary<long, ActivityRecord> records
    {
        get { return mRecords; }
    }

    public ActivityRecord recordData
    {
        get { return mRecordData; }
    }

    /// <summary>
    /// Asks the service for the whole diary. The caller's callback travels as param and runs only
    /// after ReplyDailyType has rebuilt the reward lists.
    /// </summary>
    public void Get(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "get";
        info.type = typeof(DiaryData);
        info.cb = ReplyDailyType;
        info.param = cb;

        SendRequest(info);
    }

    /// <summary>
    /// Replaces mDaily with a usable reply; on a null reply it returns before clearing the reward lists
    /// or calling back, so the caller's callback never runs.
    /// </summary>
    void ReplyDailyType(object data, object param)
    {
        DiaryData reply = data as DiaryData;
        if (reply == null)
            return;
        mDaily = reply;
        // Records are indexed before the reward lists are rebuilt; GetRecord reads the records of
        // the reply just stored.
        GetRecord();
        // Clearing first makes each reply a full rebuild rather than an append.
        mRewards00.Clear();
        mRewards01.Clear();
        mRewards02.Clear();

        // The activity check lets a diary without an activity still reach the callback, with all
        // three reward lists empty.
        if (mDaily != null && mDaily.activity != null)
        {
            // Sorts in place inside mDaily, so activity items read later through daily come back
            // in ascending step order.
            mDaily.activity.items.Sort((x, y) => x.step.CompareTo(y.step));
            List<ActivityItem> activityItems = mDaily.activity.items;
            for (int i = 0; i < activityItems.Count; i++)
            {
                // Example: items with steps 1, 2 and 3 fill mRewards02, mRewards01 and mRewards00
                // in turn. An item with any other step adds nothing, and two items with the same
                // step both append to the same list.
                if (activityItems[i].step == 3)
                {
                    List<DropGroupItem> rewardItems = activityItems[i].gift.dropGroupItems;
                    for (int j = 0; j < rewardItems.Count; j++)
                    {
                        // Each reward is copied into a new DropGroupItem through UpdateData
                        // instead of keeping the reply's object.
                        DropGroupItem item = new DropGroupItem();
                        item.UpdateData(rewardItems[j]);
                        mRewards00.Add(item);
                    }
                }
                else if (activityItems[i].step == 2)
                {
                    List<DropGroupItem> rewardItems = activityItems[i].gift.dropGroupItems;
                    for (int j = 0; j < rewardItems.Count; j++)
                    {
                        DropGroupItem item = new DropGroupItem();
                        item.UpdateData(rewardItems[j]);
                        mRewards01.Add(item);
                    }
                }
                else if (activityItems[i].step == 1)
                {
                    List<DropGroupItem> rewardItems = activityItems[i].gift.dropGroupItems;
                    for (int j = 0; j < rewardItems.Count; j++)
                    {
                        DropGroupItem item = new DropGroupItem();
                        item.UpdateData(rewardItems[j]);
                        mRewards02.Add(item);
                    }
                }
            }
        }      

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
            cb();
    }

    /// <summary>
    /// Splits mDaily.records into the single mRecordData and the per-item mRecords map. It adds to
    /// and overwrites the existing map without clearing it.
    /// </summary>
    public void GetRecord()
    {
        for (int i = 0; i < mDaily.records.Count; i++)
        {
            if (mDaily.records[i].type == ActivityRecord.TYPE_RECORD)
                mRecordData = mDaily.records[i];
            else
                mRecords[mDaily.records[i].activityItemId] = mDaily.records[i];
        }
    }

    /// <summary>
    /// Sends the activity item id as the only argument. The reply handler passes the raw statusCode
    /// to the callback, and 0 is the value it treats as success.
    /// </summary>
    public void Submit(long activityItemId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "submit";
        info.args = new object[] {activityItemId};
        info.type = typeof(InvokeResult<DiaryChangeData>);
        info.cb = ReplyDailyTreasure;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyDailyTreasure(object data, object param)
    {
        InvokeResult<DiaryChangeData> result = data as InvokeResult<DiaryChangeData>;
        if (result == null)
            return;
        // Only a zero status applies the data. On any other status the callback still gets the
        // code and no state changes.
        if (result.statusCode == 0)
        {
            // The reply's record list replaces the stored one as a whole and is then indexed
            // again.
            mDaily.records = result.data.records;
            GetRecord();
            DropGroupData dropGroups = result.data.dropGroupData;
            User user = GetModule<IUser>().user;
            // Diamond and money from the drop group are assigned to the user, not added to the
            // current values.
            user.diamondValue = result.data.dropGroupData.diamond;
            user.moneyValue = result.data.dropGroupData.money;
            // Props and animals are passed on only when the drop group contains them.
            if(dropGroups.userProps != null)
                GetModule<IProp>().UpdateNewProps(dropGroups.userProps);
            if(dropGroups.animals!=null)
                GetModule<IAnimal>().UpdateAnimals(dropGroups.animals);
        }

        LogicCallback cb = param as LogicCallback;
        if(cb != null)
            cb(result.statusCode);
    }

    /// <summary>
    /// Same request shape as Submit but with method "draw". Its handler does everything
    /// ReplyDailyTreasure does and also forces a system refresh.
    /// </summary>
    public void Draw(long activityItemId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "draw";
        info.args = new object[] { activityItemId };
        info.type = typeof(InvokeResult<DiaryChangeData>);
        info.cb = ReplyDrawTreasure;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyDrawTreasure(object data, object param)
    {
        InvokeResult<DiaryChangeData> result = data as InvokeResult<DiaryChangeData>;
        if (result == null)
            return;
        if (result.statusCode == 0)
        {
            mDaily.records = result.data.records;
            GetRecord();
            DropGroupData dropGroups = result.data.dropGroupData;
            User user = GetModule<IUser>().user;
            user.diamondValue = result.data.dropGroupData.diamond;
            user.moneyValue = result.data.dropGroupData.money;
            if (dropGroups.userProps != null)
                GetModule<IProp>().UpdateNewProps(dropGroups.userProps);
            if (dropGroups.animals != null)
                GetModule<IAnimal>().UpdateAnimals(dropGroups.animals);
            // Only the draw path calls ForceRefresh on the system module after a successful
            // result.
            GetModule<ISystem>().ForceRefresh();
        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
            cb(result.statusCode);
    }

    /// <summary>
    /// Sends the request with no reply handler or callback, and with busy set to false.
    /// </summary>
    public void Share()
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "share";
        info.type = typeof(void);
        info.busy = false;

        SendRequest(info);
    }
}
