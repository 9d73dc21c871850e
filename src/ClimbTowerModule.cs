/*
 * Client side of the climb tower activity on climbTowerService. List loads the activity and the
 * player's record and builds two lookups from them: items by their position in the record's
 * ';'-separated id list, and items by id. The rank, diamond price, submit, strength and buy
 * requests each update the cached ClimbTowerData record or the user's balances from the reply.
 * Submit, AddStrength and Buy write into climbTowerData.record, which is only set once List has
 * replied.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Reply shape for list: the activity definition plus this player's record for it.
/// </summary>
public class ClimbTowerData
{
    public Activity activity;
    public ActivityRecord record;
}

/// <summary>
/// Reply of addStrength: new record time, strength value and diamond total.
/// </summary>
public class AddStrengthData
{
    public long time;
    public int diamond;
    public int strength;
}

/// <summary>
/// Buy reply: a prop or animals, the new diamond total and the updated relative item ids.
/// </summary>
public class ClimbTowerBuyData
{
    public List<Animal> animals;
    public UserProp userProp;
    public long diamond;
    public List<long> relativeIds;
}

public class ClimbTowerSubmitData
{
    public DropGroupData dropGroupData;
    public ActivityRecord record;
}

public class ClimbTowerModule : ModuleBase, IClimbTower
{
    const string SERVICE_NAME = "climbTowerService";
    /// <summary>
    /// Price returned by getDiamondRequired, kept until the next such request.
    /// </summary>
    private int mGetDiamond;
    private int mAddCount;
    ClimbTowerData mClimbTowerData = new ClimbTowerData();
    private List<UserRank> mRanks = new List<UserRank>();
    private UserRank mRank = new UserRank();
    /// <summary>
    /// Maps a position in the record's id list to its item; filled by ReplyList.
    /// </summary>
    private Dictionary<int, ActivityItem> mData = new Dictionary<int, ActivityItem>();
    /// <summary>
    /// Every activity item, keyed by its id.
    /// </summary>
    private Dictionary<long, ActivityItem> mRelativeItem = new Dictionary<long, ActivityItem>();

    public ClimbTowerModule(ModuleManager modmgr)
        : base(modmgr)
    {
    }

    #region implemented abstract members of IClimbTower

    public int addCount { get { return mAddCount; } }
    public int getDiamond { get { return mGetDiamond; } }
    public ClimbTowerData climbTowerData { get { return mClimbTowerData; } }
    public List<UserRank> ranks { get { return mRanks; } }
    public UserRank myselfRank { get { return mRank; } }
    public Dictionary<int, ActivityItem> data { get { return mData; } }
    public Dictionary<long, ActivityItem> relativeItem { get { return mRelativeItem; } }

    /// <summary>
    /// advance is passed through unchanged as the only list argument.
    /// </summary>
    public void List(bool advance, LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "list";
        info.args = new object[]{ advance };
        info.type = typeof(ClimbTowerData);
        info.cb = ReplyList;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyList(object data, object param)
    {
        // A null reply clears both lookups and leaves climbTowerData null.
        mClimbTowerData = data as ClimbTowerData;
        mData.Clear();
        mRelativeItem.Clear();
        if (mClimbTowerData != null)
        {
            // record.data holds item ids joined by ';'. For example, "12;7" with items of ids 7
            // and 12 gives mData[0] = item 12 and mData[1] = item 7. An id that appears twice
            // fills both positions, and a token that matches no item leaves its position unset.
            string[] itemIds = mClimbTowerData.record.data.Split(';');
            List<ActivityItem> items = mClimbTowerData.activity.items;
            for (int i = 0; i < items.Count; i++)
            {
                for (int j = 0; j < itemIds.Length; j++)
                {
                    if (items[i].id.ToString() == itemIds[j])
                    {
                        mData[j] = items[i];
                    }
                }
                // Every item goes into the by-id lookup whether or not it appears in the record.
                mRelativeItem[items[i].id] = items[i];
            }
        }
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }


    public void ListRanks(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "listRanks";
        info.type = typeof(List<UserRank>);
        info.cb = ReplyListRanks;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyListRanks(object data, object param)
    {
        mRanks = data as List<UserRank>;
        if (mRanks != null)
        {
            // The last entry of the list is this player's own rank; it is moved into myselfRank
            // and dropped from ranks. For example, 11 entries leave 10 in ranks and the 11th as
            // myselfRank.
            mRank = mRanks[mRanks.Count - 1];
            mRanks.RemoveAt(mRanks.Count - 1);
        }
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void GetDiamondRequired(long activityItemId, LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getDiamondRequired";
        info.args = new object[]{ activityItemId };
        info.type = typeof(int);
        info.cb = ReplyGetDiamondRequired;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyGetDiamondRequired(object data, object param)
    {
        mGetDiamond = (int)data;
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void Submit(long activityItemId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "submit";
        info.args = new object[]{ activityItemId };
        info.type = typeof(InvokeResult<ClimbTowerSubmitData>);
        info.cb = ReplySubmit;
        info.param = cb;
        SendRequest(info);
    }

    void ReplySubmit(object data, object param)
    {
        InvokeResult<ClimbTowerSubmitData> hd = data as InvokeResult<ClimbTowerSubmitData>;
        if (hd.statusCode == 0)
        {
            // On success the server's record replaces the cached one. The drop group's money,
            // diamond, level and experience then overwrite the user's values before props and
            // animals are merged.
            mClimbTowerData.record = hd.data.record;
            User user = GetModule<IUser>().user;
            user.moneyValue = hd.data.dropGroupData.money;
            user.diamondValue = hd.data.dropGroupData.diamond;
            user.levelValue = hd.data.dropGroupData.level;
            user.SetExpInfo(hd.data.dropGroupData.exp, hd.data.dropGroupData.expUpgrade);
            GetModule<IProp>().UpdateNewProps(hd.data.dropGroupData.userProps);
            GetModule<IAnimal>().UpdateAnimals(hd.data.dropGroupData.animals);
        }
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb(hd.statusCode);
        }
    }

    public void AddStrength(int count, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "addStrength";
        info.args = new object[]{ count };
        info.type = typeof(InvokeResult<AddStrengthData>);
        info.cb = ReplyAddStrength;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyAddStrength(object data, object param)
    {
        InvokeResult<AddStrengthData> hd = data as InvokeResult<AddStrengthData>;
        if (hd.statusCode == 0)
        {
            // A strength purchase sets the record's time and value straight from the reply and
            // replaces the diamond total.
            mClimbTowerData.record.time = hd.data.time;
            mClimbTowerData.record.value = hd.data.strength;
            User user = GetModule<IUser>().user;
            user.diamondValue = hd.data.diamond;
        }
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb(hd.statusCode);
        }
    }

    public void Buy(long activityItemId, int index, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "buy";
        info.args = new object[]{ activityItemId, index };
        info.type = typeof(InvokeResult<ClimbTowerBuyData>);
        info.cb = ReplyBuy;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyBuy(object data, object param)
    {
        InvokeResult<ClimbTowerBuyData> hd = data as InvokeResult<ClimbTowerBuyData>;
        if (hd.statusCode == 0)
        {
            mClimbTowerData.record.relativeItemIds = hd.data.relativeIds;
            User user = GetModule<IUser>().user;
            user.diamondValue = hd.data.diamond;
            // A prop in the reply takes precedence; animals are applied only when no prop came
            // back.
            if (hd.data.userProp != null)
            {
                GetModule<IProp>().UpdateProp(hd.data.userProp);
            }
            else if (hd.data.animals != null)
            {
                GetModule<IAnimal>().UpdateAnimals(hd.data.animals);
            }
        }
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb(hd.statusCode);
        }
    }

    #endregion
}
