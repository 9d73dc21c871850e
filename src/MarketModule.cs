/*
 * Caches the market from marketService and derives decoration views from it. List fetches at most
 * once per time_t.PER_HOUR: it calls the IAnimal module's CheckAnimalDef with ReplyListCheck as
 * the callback, and ReplyListCheck sends the list request. That reply puts animal and prop entries
 * in mMarketItems and the rest in mDecorateItems. GetDecorate and GetSuit rebuild the shared
 * decorateList, so whichever ran last decides its contents. The Unlock, Buy and BuyDecoration
 * replies write the server's currency totals to the user and update props, animals or unlock
 * flags.
 */
using System;
using System.Collections.Generic;

public class MarketModule : ModuleBase, IMarket
{
    private Dictionary<long, MarketItem> mMarketItems = new Dictionary<long, MarketItem>();
    private List<MarketItem> mDecorateItems = new List<MarketItem>();
    private List<MarketItem> mDecorateList = new List<MarketItem>();
    private List<Prop> mSysDecorate = new List<Prop>();


    /// <summary>
    /// Time of the last fetch, compared with LogicTime.curTime.AsLong(); it starts at 0.
    /// </summary>
    private long mDeltaTime;
    private const string SERVICE_NAME = "marketService";

    #region 接口
    public Dictionary<long, MarketItem> marketItems
    {
        get { return mMarketItems; }
    }

    public List<MarketItem> decorateItems
    {
        get { return mDecorateItems; }
    }


    public List<MarketItem> decorateList
    {
        get { return mDecorateList; }
    }

    public List<Prop> sysDecorate
    {
        get { return mSysDecorate; }
    }

    #endregion

    #region MarketModule
    public MarketModule(ModuleManager modmgr) : base(modmgr)
    {
    }

    public void List(LogicEmptyCallback cb)
    {
        // Within the hour the cached items are kept and cb is called at once; the time stamp is
        // set before the request is sent.
        if(LogicTime.curTime.AsLong() - mDeltaTime > time_t.PER_HOUR)
        {
            mDeltaTime = LogicTime.curTime.AsLong();
            // cb travels through CheckAnimalDef to ReplyListCheck as its param, and from there on
            // to ReplyList.
            GetModule<IAnimal>().CheckAnimalDef(ReplyListCheck, cb);
        }
        else
        {
            if(cb!= null)
            {
                cb.Invoke();
            }
        }      
    }

    /// <summary>
    /// Builds two lists for one decoration position: market decorations on sale there go into
    /// mDecorateList, and owned decoration props from sources other than diamond or money go into
    /// mSysDecorate.
    /// </summary>
    public void GetDecorate(int position)
    {
        mDecorateList.Clear();
        mSysDecorate.Clear();
        List<Prop> defs = InstanceMng.instance.GetLogicModule<IProp>().decorateDefs;
        for (int i = 0; i < mDecorateItems.Count; i++)
        {
            // Keeps only type-2 entries whose value matches the id of a decoration def at this
            // position; with n items and m defs this makes n*m comparisons.
            if (mDecorateItems[i].type == 2)
            {
                for(int j = 0; j < defs.Count; j++)
                {
                    if (mDecorateItems[i].value == defs[j].id)
                    {
                        Prop def = defs[j];
                        if (position == def.position)
                        {
                            mDecorateList.Add(mDecorateItems[i]);
                        }
                    }
                }
            }
        }
        // List.Sort is not stable, so entries with the same saleType may change relative order.
        mDecorateList.Sort((x, y) => { return x.saleType.CompareTo(y.saleType); });

        Dictionary<long, UserProp> decorateProps = InstanceMng.instance.GetLogicModule<IProp>().GetProps(Prop.TYPE_DECORATION);

        List<UserProp> sortList = new List<UserProp>();

        foreach(var it in decorateProps.Values)
        {
            sortList.Add(it);
        }

        // Sorting by prop id puts equal ids side by side, and the duplicate check against the
        // previous entry relies on that. Example: matching ids 4, 4, 9 add props 4 and 9.
        sortList.Sort((x, y) => { return x.prop.id.CompareTo(y.prop.id); });

        for (int i = 0; i < sortList.Count; i++)
        {
            if (position == sortList[i].prop.position && sortList[i].prop.source != Prop.SOURCE_DIAMOND && sortList[i].prop.source != Prop.SOURCE_MONEY)
            {
                if (i > 0)
                {
                    if (sortList[i].prop.id != sortList[i - 1].prop.id)
                    {
                        mSysDecorate.Add(sortList[i].prop);
                    }
                }
                else
                {
                    mSysDecorate.Add(sortList[0].prop);
                }

            }
        }

        mSysDecorate.Sort((x, y) => { return x.id.CompareTo(y.id); });
    }

    /// <summary>
    /// Overwrites mDecorateList with type-3 entries in received order; mSysDecorate is left as
    /// GetDecorate set it.
    /// </summary>
    public void GetSuit()
    {
        mDecorateList.Clear();
        for (int i = 0; i < mDecorateItems.Count; i++)
        {
            if (mDecorateItems[i].type == 3)
            {
                mDecorateList.Add(mDecorateItems[i]);
            }
        }
    }

    /// <summary>
    /// param is the caller's LogicEmptyCallback, forwarded unchanged to ReplyList.
    /// </summary>
    private void ReplyListCheck(object param)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "list";
        rinf.type = typeof(MarketData);
        rinf.cb = ReplyList;
        rinf.param = param;
        this.SendRequest(rinf);
    }
    private void ReplyList(object data, object param)
    {
        MarketData marketData = data as MarketData;

        mMarketItems.Clear();
        mDecorateItems.Clear();

        for (int i = 0; i < marketData.marketItems.Count; i++)
        {
            MarketItem marketItem = marketData.marketItems[i];
            // Animal and prop entries take their position from the prop or, when there is none,
            // from the animal def, so GetAnimalDef is called for every such entry that lacks a
            // prop.
            if (marketItem.type == MarketItem.TYPE_ANIMAL || marketItem.type == MarketItem.TYPE_PROP)
            {
                if (marketItem.prop != null)
                {
                    marketItem.position = marketItem.prop.position;
                }
                else
                {
                    marketItem.position = GetModule<IAnimal>().GetAnimalDef(marketItem.animalDefId).position;
                }
                // Stored by id, so a later entry with the same id replaces the earlier one.
                mMarketItems[marketItem.id] = marketItem;
            }
            else
            {
                mDecorateItems.Add(marketItem);
            }

        }

        // Ids in marketIds flag matching cached items as unlocked; ids not in mMarketItems,
        // including decoration entries, are ignored.
        if (marketData.marketIds != null)
        {
            MarketItem temp = null;
            for (int i = 0; i < marketData.marketIds.Count; i++)
            {
                temp = null;
                if (mMarketItems.TryGetValue(marketData.marketIds[i], out temp))
                {
                    temp.Unlock = true;
                }
            }
        }

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb.Invoke();
        }
    }

    public void Unlock(long marketItemId, LogicCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "unlock";
        rinf.args = new object[] { marketItemId };
        rinf.type = typeof(InvokeResult<int>);
        rinf.cb = ReplyUnlock;
        rinf.param = new object[] { cb, marketItemId };
        this.SendRequest(rinf);
    }

    /// <summary>
    /// The int payload is the user's new diamond total; the id of the unlocked item comes from
    /// param.
    /// </summary>
    private void ReplyUnlock(object data, object param)
    {
        object[] objs = param as object[];
        InvokeResult<int> result = data as InvokeResult<int>;
        if (result.statusCode == 0)
        {
            User user = this.GetModule<IUser>().user;
            user.diamondValue = result.data;
            MarketItem marketItem = null;
            if (mMarketItems.TryGetValue((long)objs[1], out marketItem))
            {
                marketItem.Unlock = true;
            }
        }

        LogicCallback cb = objs[0] as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(result.statusCode);
        }
    }

    public void Buy(long marketItemId, int count, LogicCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "buy";
        rinf.args = new object[] { marketItemId, count };
        rinf.type = typeof(InvokeResult<MarketBuyData>);
        rinf.cb = ReplyBuy;
        rinf.param = cb;
        this.SendRequest(rinf);
    }

    private void ReplyBuy(object data, object param)
    {
        InvokeResult<MarketBuyData> result = data as InvokeResult<MarketBuyData>;
        if (result.statusCode == 0)
        {
            MarketBuyData marketBuy = result.data;
            User user = this.GetModule<IUser>().user;
            user.moneyValue = marketBuy.money;
            user.diamondValue = marketBuy.diamond;

            // Only one of the two is applied: animals are updated only when the reply has no
            // userProp.
            if (marketBuy.userProp != null)
            {
                this.GetModule<IProp>().UpdateProp(marketBuy.userProp);
            }
            else if (marketBuy.animals != null)
            {
                this.GetModule<IAnimal>().UpdateAnimals(marketBuy.animals);
            }
        }
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(result.statusCode);
        }
    }

    /// <summary>
    /// All chosen market ids go in one request; the reply updates currency and adds the new props.
    /// </summary>
    public void BuyDecoration(List<long> marketIds, LogicCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "buyDecoration";
        rinf.args = new object[] { marketIds };
        rinf.type = typeof(InvokeResult<BuyDecorationData>);
        rinf.cb = ReplyBuyDecoration;
        rinf.param = cb;
        this.SendRequest(rinf);
    }

    private void ReplyBuyDecoration(object data, object param)
    {
        InvokeResult<BuyDecorationData> result = data as InvokeResult<BuyDecorationData>;
        if (result.statusCode == 0)
        {
            User user = this.GetModule<IUser>().user;
            user.diamondValue = result.data.diamond;
            user.moneyValue = result.data.money;

            if(result.data.userProps!= null)
            {
                this.GetModule<IProp>().UpdateNewProps(result.data.userProps);
            }
        }
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(result.statusCode);
        }
    }
    #endregion
}
