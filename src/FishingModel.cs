/*
 * Mirrors the fishing activity state from the "fishingService" remote service and applies the
 * results of exchange, fish, draw and purchase calls to it and to the user. Every request follows
 * one pattern: a RequestInfo with service, method, reply type and handler, with the caller's
 * callback in param. The handler updates fields first and then calls the callback, and
 * LogicCallback handlers pass it the raw statusCode. The buff catalogue from ListBuff is the
 * lookup table that Get, BuyBuff and DrawReward use to turn buff ids into Buff objects in
 * mUserBuffs. Most handlers write fields of mFishingData.record in place rather than fetching
 * again.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Payload of the exchange reply: food count, day count, diamond total and any props gained.
/// </summary>
public class FishingData
{
    public const int TYPE_NONE = 0;
    public const int TYPE_FISHING = 1;
    public const int TYPE_FISH_REWARD = 2;

    public long diamond;
    public int foodCount;
    public int countDay;
    public List<UserProp> userProps;
}

/// <summary>
/// Payload of the buyBuff, buyFood and drawReward replies; each handler reads only the fields it
/// needs.
/// </summary>
public class FishingDealData
{
    public int foodCount;
    public long diamond;
    public long buffId;
}

public class Buff
{
    public const int TYPE_REWARD_RATE_INCRECED = 0;
    public const int TYPE_SHIPPING_TIME_SHORTED = 1;
    public const int TYPE_REWARD_COUNT_INCRECED = 2;
    public long id;
    public int type;
    public String icon;
    public int value;
    public int diamond;
    public int position;
}

public class FishingModule : ModuleBase, IFishing
{
    const string SERVICE_NAME = "fishingService";

    /// <summary>
    /// Typed as ClimbTowerData. record.value is written by exchange and buyFood from foodCount and
    /// by fish from its int result; record.countTotal is written by getResult and drawAnimal.
    /// </summary>
    ClimbTowerData mFishingData = new ClimbTowerData();
    /// <summary>
    /// Buff catalogue from ListBuff. It is empty until that reply arrives and null after a null
    /// reply.
    /// </summary>
    List<Buff> mBuffData = new List<Buff>();
    List<DropGroupItem> mPropMenu = new List<DropGroupItem>();
    List<DropGroupItem> mFishRewards = new List<DropGroupItem>();
    /// <summary>
    /// Buffs the user holds, taken from catalogue entries. BuyBuff and DrawReward append without
    /// checking, so the same buff can appear twice.
    /// </summary>
    List<Buff> mUserBuffs = new List<Buff>();
    int mGetDiamond;
    /// <summary>
    /// Last buff granted by DrawReward.
    /// </summary>
    Buff mErnieReward;
    int mBuffPos;
    DropGroupData mFishResult;

    public FishingModule(ModuleManager modmgr) : base(modmgr)
    {
    }

    public ClimbTowerData fishingData
    {
        get { return mFishingData; }
    }

    public List<Buff> buffData
    {
        get { return mBuffData; }
    }

    public List<DropGroupItem> propMenu
    {
        get { return mPropMenu; }
    }

    public int getDiamond
    {
        get { return mGetDiamond; }
    }

    public List<DropGroupItem> fishRewards
    {
        get { return mFishRewards; }
    }

    public List<Buff> userBuffs
    {
        get { return mUserBuffs; }
    }

    public Buff ernieReward
    {
        get { return mErnieReward; }
    }

    public int buffPos
    {
        get { return mBuffPos; }
    }

    public DropGroupData fishResult
    {
        get { return mFishResult; }
    }

    public void Get(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "get";
        info.type = typeof(ClimbTowerData);
        info.cb = ReplyFishingInfo;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyFishingInfo(object data, object param)
    {
        // The reply's activity and record are read below without null checks.
        mFishingData = data as ClimbTowerData;
        mFishRewards.Clear();
        mUserBuffs.Clear();
        // Rewards are copied into new DropGroupItem objects and then sorted by id.
        List<DropGroupItem> rewards = mFishingData.activity.gift.dropGroupItems;
        for (int i = 0; i < rewards.Count; i++)
        {
            DropGroupItem dropGroupItem = new DropGroupItem();
            dropGroupItem.UpdateData(rewards[i]);
            mFishRewards.Add(dropGroupItem);
        }
        mFishRewards.Sort((x, y) => x.id.CompareTo(y.id));
        // Rebuilds held buffs by matching each record id against the catalogue. An id with no
        // catalogue entry is skipped, so held buffs only appear if ListBuff has already replied.
        // Example: ids [4, 9] against catalogue ids 2, 4 and 7 yield only buff 4.
        List<long> itemIds = mFishingData.record.relativeItemIds;
        if(itemIds != null)
            for(int i=0; i < itemIds.Count; i++)
                for (int j = 0; j < mBuffData.Count; j++)
                    if (itemIds[i] == mBuffData[j].id)
                        mUserBuffs.Add(mBuffData[j]);
        // Sorting by type keeps buffs of the same type next to each other.
        mUserBuffs.Sort((x, y) => x.type.CompareTo(y.type));

        LogicEmptyCallback callback = param as LogicEmptyCallback;
        if (callback != null)
            callback();
    }

    public void ListBuff(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "listBuff";
        info.type = typeof(List<Buff>);
        info.cb = ReplyBuffInfo;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyBuffInfo(object data, object param)
    {
        // Both branches call the callback; the null branch leaves mBuffData null.
        mBuffData = data as List<Buff>;
        if (mBuffData == null)
        {
            LogicEmptyCallback cb = param as LogicEmptyCallback;
            if (cb != null)
                cb();
            return;
        }

        LogicEmptyCallback callback = param as LogicEmptyCallback;
        if (callback != null)
            callback();
    }

    public void GetMenu(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getMenu";
        info.type = typeof(List<DropGroupItem>);
        info.cb = ReplyPropInfo;
        info.param = cb;

        SendRequest(info);
    }

    /// <summary>
    /// The menu keeps the reply's own item objects, sorted by id.
    /// </summary>
    void ReplyPropInfo(object data, object param)
    {
        mPropMenu.Clear();
        List<DropGroupItem> groupItems = data as List<DropGroupItem>;
        for (int i = 0; i < groupItems.Count; i++)
        {
            DropGroupItem item = groupItems[i];
            item.UpdateData(groupItems[i]);
            mPropMenu.Add(item);
        }
        mPropMenu.Sort((x, y) => x.id.CompareTo(y.id));

        LogicEmptyCallback callback = param as LogicEmptyCallback;
        if (callback != null)
            callback();
    }

    public void GetDiamondRequired(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getDiamondRequired";
        info.type = typeof(int);
        info.cb = ReplyGetDiamond;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyGetDiamond(object data, object param)
    {
        // Unboxes the reply directly, so a reply that is not a boxed int throws
        // InvalidCastException.
        mGetDiamond = (int) data;
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
            cb();
    }

    public void Exchange(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "exchange";
        info.type = typeof(InvokeResult<FishingData>);
        info.cb = ReplyExchangeResult;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyExchangeResult(object data, object param)
    {
        InvokeResult<FishingData> result = data as InvokeResult<FishingData>;
        if (result.statusCode == 0)
        {
            // Food count and day count go into the record, the diamond total is assigned to the
            // user, and props are merged only when present.
            mFishingData.record.value = result.data.foodCount;
            mFishingData.record.countDay = result.data.countDay;
            User user = GetModule<IUser>().user;
            user.diamondValue = result.data.diamond;
            if(result.data.userProps != null)
                GetModule<IProp>().UpdateNewProps(result.data.userProps);
        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
            cb(result.statusCode);
    }

    public void Fish(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "fish";
        info.type = typeof(InvokeResult<int>);
        info.cb = ReplyFishTypeResult;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyFishTypeResult(object data, object param)
    {
        InvokeResult<int> result = data as InvokeResult<int>;
        // Held buffs are cleared on every fish reply, even when the status is non-zero.
        mUserBuffs.Clear();
        if (result.statusCode == 0)
        {
            // On success the int result is stored as record.value.
            mFishingData.record.value = result.data;
        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
            cb(result.statusCode);
    }

    public void GetResult(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getResult";
        info.type = typeof(InvokeResult<DropGroupData>);
        info.cb = ReplyFishResult;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyFishResult(object data, object param)
    {
        InvokeResult<DropGroupData> result = data as InvokeResult<DropGroupData>;
        if (result.statusCode == 0)
        {
            // Keeps the whole drop for reading through fishResult, and its value becomes
            // record.countTotal.
            mFishResult = result.data;
            mFishingData.record.countTotal = result.data.value;
            if(result.data.userProps != null)
                GetModule<IProp>().UpdateNewProps(result.data.userProps);  
        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
            cb(result.statusCode);
    }

    public void DrawAnimal(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "drawAnimal";
        info.type = typeof(InvokeResult<int>);
        info.cb = ReplyDrawResult;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyDrawResult(object data, object param)
    {
        InvokeResult<int> result = data as InvokeResult<int>;
        if (result.statusCode == 0)
        {
            // The int result of drawAnimal is stored as record.countTotal.
            mFishingData.record.countTotal = result.data;
        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
            cb(result.statusCode);
    }

    public void BuyBuff(long buffId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "buyBuff";
        info.args = new object[]{buffId};
        info.type = typeof(InvokeResult<FishingDealData>);
        info.cb = ReplyBuyBuff;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyBuyBuff(object data, object param)
    {
        InvokeResult<FishingDealData> result = data as InvokeResult<FishingDealData>;
        if (result.statusCode == 0)
        {
            User user = GetModule<IUser>().user;
            user.diamondValue = result.data.diamond;
            // Adds each catalogue entry whose id matches the bought buffId. If the id is not in
            // the catalogue, nothing is added, though the diamond total is still applied.
            for (int i = 0; i < mBuffData.Count; i++)
                if (mBuffData[i].id == result.data.buffId)
                    mUserBuffs.Add(mBuffData[i]);
        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
            cb(result.statusCode);
    }

    public void BuyFood(long marketId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "buyFood";
        info.args = new object[] {marketId};
        info.type = typeof(InvokeResult<FishingDealData>);
        info.cb = ReplyBuyFood;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyBuyFood(object data, object param)
    {
        InvokeResult<FishingDealData> result = data as InvokeResult<FishingDealData>;
        if (result.statusCode == 0)
        {
            User user = GetModule<IUser>().user;
            user.diamondValue = result.data.diamond;
            // buyFood writes foodCount into record.value, the same field that exchange writes.
            mFishingData.record.value = result.data.foodCount;
        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
            cb(result.statusCode);
    }

    public void DrawReward(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "drawReward";
        info.type = typeof(InvokeResult<FishingDealData>);
        info.cb = ReplyRewardInfo;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyRewardInfo(object data, object param)
    {
        InvokeResult<FishingDealData> result = data as InvokeResult<FishingDealData>;
        if (result.statusCode == 0)
        {
            User user = GetModule<IUser>().user;
            user.diamondValue = result.data.diamond;
            // The matching buff is saved as mErnieReward and also appended to mUserBuffs. If none
            // matches, mErnieReward keeps its previous value.
            for (int i = 0; i < mBuffData.Count; i++)
            {
                if (result.data.buffId == mBuffData[i].id)
                {
                    mErnieReward = mBuffData[i];
                    mUserBuffs.Add(mBuffData[i]);
                }
            }
        }
        LogicCallback cb = param as LogicCallback;
        if(cb !=null)
            cb(result.statusCode);
    }
}
