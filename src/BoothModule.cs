/*
 * Holds the client-side state of a booth and talks to the booth service to list, post, collect,
 * trade and open booth slots. BoothItem is one slot record, and BoothCfg carries the booth
 * settings and the set of advertised item ids. BoothModule keeps slots in two dictionaries keyed
 * by position rather than by item id. ReplyList rebuilds both dictionaries and the configuration
 * from scratch, while the other replies patch single slots in place through BoothItem.UpdateData,
 * so existing references to a slot see the new values. Money, diamonds and props returned by the
 * server overwrite the values held by the user and prop modules.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 摊位条目
/// </summary>
public class BoothItem
{
    /// <summary>
    /// 出售
    /// </summary>
    public const int STATE_SELLING = 0;

    /// <summary>
    /// 已出售
    /// </summary>
    public const int STATE_SELLED = 1;

    /// <summary>
    /// 空
    /// </summary>
    public const int STATE_NULL = 2;

    /// <summary>
    /// 求购
    /// </summary>
    public const int STATE_BUYING = 3;

    /// <summary>
    /// 已求购
    /// </summary>
    public const int STATE_BOUGHT = 4;

    /// <summary>
    /// 时间到了
    /// </summary>
    public const int STATE_TIMEOUT = 5;

    public const int TYPE_SELL = 1;

    public const int TYPE_BUY = 2;

    public const int TYPE_SYSTEM = 0;

    /// <summary>
    /// 摊位条目ID
    /// </summary>
    public long id;

    /// <summary>
    /// 交易类型
    /// </summary>
    public int type;

    /// <summary>
    /// 状态
    /// </summary>
    public int state;

    /// <summary>
    /// 商品
    /// </summary>
    public Prop prop;

    /// <summary>
    /// 数量
    /// </summary>
    public int count;

    /// <summary>
    /// 售价
    /// </summary>
    public long price;

    /// <summary>
    /// 位置编号
    /// </summary>
    public int position;

    /// <summary>
    /// 客户信息
    /// </summary>
    public UserBaseInfo userBaseInfo;

    /// <summary>
    /// 交易商ID
    /// </summary>
    public long dealerId; // 交易商ID

    public BoothItem()
    {

    }

    /// <summary>
    /// Copies every field from item. userBaseInfo is taken from item only when this slot already
    /// has one, so a slot whose userBaseInfo is null keeps it null.
    /// </summary>
    public void UpdateData(BoothItem item)
    {
        this.id = item.id;
        this.type = item.type;
        this.state = item.state;
        this.prop = item.prop;
        this.count = item.count;
        this.price = item.price;
        this.position = item.position;
        this.dealerId = item.dealerId;
        if (this.userBaseInfo != null)
        {
            this.userBaseInfo = item.userBaseInfo;
        }
    }
}

/// <summary>
/// 摊位配置
/// </summary>
public class BoothCfg
{
    /// <summary>
    /// 购买钻石条目需要的钻石
    /// </summary>
    public int diamond;

    /// <summary>
    /// 出售交易商至少需要的好友数
    /// </summary>
    public int friendCount;

    /// <summary>
    /// 打折促销数
    /// </summary>
    public int discount;

    /// <summary>
    /// 统购促销数
    /// </summary>
    public int discountPurchase;

    /// <summary>
    /// 一个商品在摊位上摆放的最大数
    /// </summary>
    public int maxPropCount;

    /// <summary>
    /// 广告条目
    /// </summary>
    public HashSet<long> adBoothItemIds = new HashSet<long>();

    public BoothCfg()
    {

    }

    /// <summary>
    /// True when the item id is among the advertised ids last loaded by ReplyList or added by
    /// ReplyAddItem.
    /// </summary>
    public bool CheckAd(long boothItemId)
    {
        return adBoothItemIds.Contains(boothItemId);
    }
}

public class BoothModule : ModuleBase, IBooth
{
    private const string SERVICE_NAME = "boothService";

    /// <summary>
    /// 正在出售中的商品
    /// </summary>
    private Dictionary<int, BoothItem> mSellItems = new Dictionary<int, BoothItem>();

    /// <summary>
    /// 正在求购中的商品
    /// </summary>
    private Dictionary<int, BoothItem> mBuyItems = new Dictionary<int, BoothItem>();

    /// <summary>
    /// 摊位配置
    /// </summary>
    private BoothCfg mCfg = new BoothCfg();

    public BoothModule(ModuleManager modmgr) : base(modmgr)
    {

    }

    public Dictionary<int, BoothItem> sellItems
    {
        get { return mSellItems; }
    }

    public Dictionary<int, BoothItem> buyItems
    {
        get { return mBuyItems; }
    }

    public BoothCfg cfg
    {
        get { return mCfg; }
    }

    public void List(long userId, LogicEmptyCallback cb)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "list";
        ri.args = new object[] { userId };
        ri.type = typeof(BoothVisitData);
        ri.cb = ReplyList;
        ri.param = cb;
        SendRequest(ri);
    }

    private void ReplyList(object data, object param)
    {
        BoothVisitData visitData = data as BoothVisitData;
        // Both dictionaries are cleared first, so slots missing from the new visit data disappear.
        // Items of TYPE_SELL go to mSellItems and every other type, including TYPE_SYSTEM, to
        // mBuyItems; when two items share a position and side, only the later one remains.
        mSellItems.Clear();
        mBuyItems.Clear();
        if (visitData.boothItems != null)
        {
            for (int i = 0; i < visitData.boothItems.Count; i++)
            {
                BoothItem boothItem = visitData.boothItems[i];
                if (boothItem.type == BoothItem.TYPE_SELL)
                {
                    mSellItems[boothItem.position] = boothItem;
                }
                else
                {
                    mBuyItems[boothItem.position] = boothItem;
                }
            }
        }
        // The advertised ids are replaced, not merged. The settings and the advert timings stored
        // in the advert module come from the same reply.
        mCfg.adBoothItemIds.Clear();
        if (visitData.adBoothItemIds != null)
        {
            mCfg.adBoothItemIds.UnionWith(visitData.adBoothItemIds);
        }
        mCfg.diamond = visitData.diamond;
        mCfg.friendCount = visitData.friendCount;
        mCfg.discount = visitData.discount;
        mCfg.discountPurchase = visitData.discountPurchase;
        mCfg.maxPropCount = visitData.maxPropCount;
        AdvertInfo advertInfo = GetModule<IAdvert>().advertInfo;
        advertInfo.adTimeNext = visitData.adTimeNext;
        advertInfo.adDiamond = visitData.adDiamond;
        advertInfo.adDuration = visitData.adDuration;

        var cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void AddItem(long boothItemId, long userPropId, int price, int count, int type, bool advert, LogicCallback cb)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "addItem";
        ri.args = new object[] { boothItemId, userPropId, price, count, type, advert };
        ri.type = typeof(InvokeResult<BoothData>);
        ri.cb = ReplyAddItem;
        // ReplyAddItem reads this array by index: 0 is the callback, 1 the advert flag, 2 the
        // type, and 3 and 4 the prop and count to deduct.
        ri.param = new object[] { cb, advert, type, userPropId, count };
        SendRequest(ri);
    }

    private void ReplyAddItem(object data, object param)
    {
        object[] objs = param as object[];
        InvokeResult<BoothData> result = data as InvokeResult<BoothData>;
        if (result.statusCode == 0)
        {
            BoothData boothData = result.data;
            User user = GetModule<IUser>().user;
            user.moneyValue = boothData.money;
            BoothItem boothItem = boothData.boothItem;
            if ((bool)objs[1])
            {
                mCfg.adBoothItemIds.Add(boothItem.id);
                AdvertInfo advertInfo = GetModule<IAdvert>().advertInfo;
                // Advertising sets the next ad time to now plus the ad duration plus
                // LogicTime.DELTA_TIME_THRESHOLD.
                advertInfo.adTimeNext = LogicTime.curTime.AsLong() + advertInfo.adDuration + LogicTime.DELTA_TIME_THRESHOLD;
            }
            if ((int)objs[2] == BoothItem.TYPE_SELL)
            { // 出售 道具减少
                // Selling removes the listed props from the local inventory only after the server
                // confirms.
                GetModule<IProp>().UseProp((long)objs[3], (int)objs[4]);
            }
            BoothItem tmpItem = null;
            Dictionary<int, BoothItem> items = boothItem.type == BoothItem.TYPE_SELL ? mSellItems : mBuyItems;
            // Only an existing slot at that position is updated; if no slot exists there, nothing
            // is inserted.
            if (items.TryGetValue(boothItem.position, out tmpItem))
            {
                tmpItem.UpdateData(boothItem);
            }
        }
        var cb = objs[0] as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }

    public void Draw(BoothItem item, LogicCallback cb)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "draw";
        ri.args = new object[] { item.id };
        ri.type = typeof(InvokeResult<BoothDrawData>);
        ri.cb = ReplyDraw;
        ri.param = new object[] { cb, item };
        SendRequest(ri);
    }

    private void ReplyDraw(object data, object param)
    {
        object[] objs = param as object[];
        InvokeResult<BoothDrawData> result = data as InvokeResult<BoothDrawData>;
        if (result.statusCode == 0)
        {
            BoothDrawData boothData = result.data;
            User user = GetModule<IUser>().user;
            user.moneyValue = boothData.money;
            GetModule<IProp>().UpdateProp(boothData.userProp);
            BoothItem item = (BoothItem)objs[1];
            if (item != null)
            {
                // A collected slot becomes empty and takes the new item id from the server, after
                // which the system module is forced to refresh.
                item.state = BoothItem.STATE_NULL;
                item.id = boothData.boothItemId;
            }
            GetModule<ISystem>().ForceRefresh();
        }
        var cb = objs[0] as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }

    public void Deal(long targetId, BoothItem item, LogicCallback cb)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "deal";
        ri.args = new object[] { targetId, item.id };
        ri.type = typeof(InvokeResult<BoothDealData>);
        ri.cb = ReplyDeal;
        ri.param = new object[] { cb, item };
        SendRequest(ri);
    }

    private void ReplyDeal(object data, object param)
    {
        object[] objs = param as object[];
        InvokeResult<BoothDealData> result = data as InvokeResult<BoothDealData>;
        if (result.statusCode == 0)
        {
            BoothDealData boothData = result.data;
            User user = GetModule<IUser>().user;
            user.moneyValue = boothData.money;
            GetModule<IProp>().UpdateProps(boothData.userProps);
            BoothItem tmpItem = null;
            // The slot to update is chosen by the returned item's type and position, not by the
            // item the caller passed.
            Dictionary<int, BoothItem> items = boothData.boothItem.type == BoothItem.TYPE_SELL ? mSellItems : mBuyItems;
            if (items.TryGetValue(boothData.boothItem.position, out tmpItem))
            {
                tmpItem.UpdateData(boothData.boothItem);
            }
        }
        else if (result.statusCode == StatusCode.Booth_NOT_DEALING) // 条目已经不存在
        {
            BoothItem item = (BoothItem)objs[1];
            if (item != null)
            {
                // When the server reports that the item is no longer dealing, the passed item is
                // marked sold or bought according to its type.
                item.state = item.type == BoothItem.TYPE_SELL ? BoothItem.STATE_SELLED : BoothItem.STATE_BOUGHT;
            }
        }
        var cb = objs[0] as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }

    public void Open(LogicCallback cb)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "open";
        ri.type = typeof(InvokeResult<BoothData>);
        ri.cb = ReplyOpen;
        ri.param = cb;
        SendRequest(ri);
    }

    private void ReplyOpen(object data, object param)
    {
        InvokeResult<BoothData> result = data as InvokeResult<BoothData>;
        if (result.statusCode == 0)
        {
            BoothData boothData = result.data;
            User user = GetModule<IUser>().user;
            user.diamondValue = boothData.diamond;
            // Opening always adds to the sell side, replacing any slot at that position; the
            // diamond total from the server replaces the user's value.
            mSellItems[boothData.boothItem.position] = boothData.boothItem;
        }
        var cb = param as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }
}
