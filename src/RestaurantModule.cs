/*
 * Client-side cache and request layer for the ice-shop service. Each public method builds a
 * RequestInfo naming the service method, the expected reply type and a private reply handler, and
 * passes the caller's callback through info.param. When the reply arrives, the handler stores the
 * payload in a field exposed by a read-only property. It then pushes money, diamond, level,
 * experience, props and animals into the user, prop and animal modules, and calls the caller's
 * callback with the status code. InitData should run before Submit, because Submit measures its
 * point gain against the point total cached by InitData.
 */
using System;
using System.Collections.Generic;

public class RestaurantModule : ModuleBase,IRestaurant
{
    /// <summary>
    /// Every request in this module goes to this service name; only the method string and the
    /// arguments differ.
    /// </summary>
    private const string SERVICE_NAME = "iceShopService";

    /// <summary>
    /// Set by InitData. Its activity items feed the two reward lists, and its point total is the
    /// baseline for Submit's point gain.
    /// </summary>
    private IceShopData mRestaurant = new IceShopData();
    /// <summary>
    /// Filled by ListRanks. The reply's last entry is moved into mSelfRank, so this list holds only
    /// the entries before it.
    /// </summary>
    private List<UserRank> mRank = new List<UserRank>();
    private UserRank mSelfRank = new UserRank();

    /// <summary>
    /// Same split as mRank and mSelfRank, filled by ListYesterdayRanks.
    /// </summary>
    private List<UserRank> mYesterdayRank = new List<UserRank>();
    private UserRank mSelfYesterdayRank = new UserRank();

    private List<ActivityItem> mActivity = new List<ActivityItem>();
    /// <summary>
    /// There are three separate menu caches of the same type: GetMenu writes mMenu, Expedite writes
    /// mMenuData and Reset writes mResetMenuData. No reply updates the other two.
    /// </summary>
    private IceShopMenuData mMenu = new IceShopMenuData();
    /// <summary>
    /// Set by GetExpediteDiamond from the reply's integer; it keeps its previous value when the
    /// status code is nonzero.
    /// </summary>
    private int mGetDiamond;

    private IceShopMarketData mMarket = new IceShopMarketData();

    /// <summary>
    /// Points gained by the last successful Submit, computed in ReplyRestaurantSubmit from the
    /// cached InitData total.
    /// </summary>
    private int mPoint;
    /// <summary>
    /// Draw state from the last successful Draw reply.
    /// </summary>
    private int mShopDrawState;
    private IceShopMenuData mMenuData = new IceShopMenuData();
    private IceShopMenuData mResetMenuData = new IceShopMenuData();
    /// <summary>
    /// Point value from the last successful Buy reply.
    /// </summary>
    private int mBuyPoint;
    private IceShopSubmitData mSubmitData = new IceShopSubmitData();
    /// <summary>
    /// Drop group from the last successful Draw. Its totals are copied into the user, prop and
    /// animal modules.
    /// </summary>
    private DropGroupData mGroupData = new DropGroupData();

    /// <summary>
    /// Copies of the market items from EnterMarket, kept in ascending id order.
    /// </summary>
    private List<DropGroupItem> mRewards = new List<DropGroupItem>();

    /// <summary>
    /// Rebuilt on every InitData reply: mRewardsDays from activity items of type 1 and
    /// mRewardsMenus from items of type 0.
    /// </summary>
    private List<DropGroupItem> mRewardsDays = new List<DropGroupItem>();
    private List<DropGroupItem> mRewardsMenus = new List<DropGroupItem>();

    public RestaurantModule(ModuleManager modmgr)
        : base(modmgr)
    {
    }

    public IceShopData restaurant { get { return mRestaurant; } }

    public List<UserRank> rank { get { return mRank; } }
    public UserRank selfRank { get { return mSelfRank; } }
    
    public List<UserRank> yesterdayRank { get { return mYesterdayRank; } }
    public UserRank selfYesterdayRank { get { return mSelfYesterdayRank; } }

    public List<ActivityItem> activity { get { return mActivity; } }
    public IceShopMenuData menu { get { return mMenu; } }
    public IceShopMarketData market { get { return mMarket; } }

    public int getDiamond { get { return mGetDiamond; } }
    public int point { get { return mPoint; } }
    public int shopDrawState { get { return mShopDrawState; } }
    public int buyPoint { get { return mBuyPoint; } }
    
    public IceShopMenuData menuData { get { return mMenuData; } }
    public IceShopMenuData resetMenuData { get { return mResetMenuData; } }
    public IceShopSubmitData submitData { get { return mSubmitData; } }
    public DropGroupData groupData { get { return mGroupData; } }
    public List<DropGroupItem> rewards { get { return mRewards; } }

    public List<DropGroupItem> rewardsDays { get { return mRewardsDays; } }
    public List<DropGroupItem> rewardsMenus { get { return mRewardsMenus; } }
    /// <summary>
    /// Requests the shop's initial state. The callback receives the reply's status code after the
    /// reward lists have been rebuilt.
    /// </summary>
    public void InitData(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "initData";
        info.type = typeof(InvokeResult<IceShopData>);
        info.cb = new ReplyDelegate(ReplyRestaurantType);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyRestaurantType(object data, object param)
    {
        InvokeResult<IceShopData> res = data as InvokeResult<IceShopData>;
        // The reward lists are cleared before the status check, so a failed reply leaves both
        // empty while mRestaurant keeps its old value.
        mRewardsDays.Clear();
        mRewardsMenus.Clear();
        if (res.statusCode == 0)
        {
            mRestaurant = res.data;

            // Activity items of type 1 go to mRewardsDays and items of type 0 go to mRewardsMenus;
            // any other type adds nothing. Each reward is a new DropGroupItem filled by UpdateData
            // from the reply's item, not the reply's own object.
            for (int i = 0; i < mRestaurant.activity.items.Count; i++)
            {
                if(mRestaurant.activity.items[i].type == 1)
                {
                    List<DropGroupItem> dropItems = mRestaurant.activity.items[i].gift.dropGroupItems;
                    for(int j = 0; j < dropItems.Count; j++)
                    {
                        DropGroupItem dropItem = new DropGroupItem();
                        dropItem.UpdateData(dropItems[j]);
                        mRewardsDays.Add(dropItem);
                    }
                }
                else if(mRestaurant.activity.items[i].type == 0)
                {
                    List<DropGroupItem> dropItems = mRestaurant.activity.items[i].gift.dropGroupItems;
                    for (int j = 0; j < dropItems.Count; j++)
                    {
                        DropGroupItem dropItem = new DropGroupItem();
                        dropItem.UpdateData(dropItems[j]);
                        mRewardsMenus.Add(dropItem);
                    }
                }
            }
        }

        // The callback runs whether or not the request succeeded, and it receives the status code.
        LogicCallback callback = param as LogicCallback;
        if (callback != null)
        {
            callback.Invoke(res.statusCode);
        }
    }

    /// <summary>
    /// Fetches today's ranking. The callback gets no status, and a reply that is not a
    /// List&lt;UserRank&gt; leaves rank null.
    /// </summary>
    public void ListRanks(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "listRanks";
        info.type = typeof(List<UserRank>);
        info.cb = new ReplyDelegate(ReplyRestaurantRank);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyRestaurantRank(object data, object param)
    {
        // The last element of the reply is the self entry: it is copied to mSelfRank and then
        // removed. With entries A, B, C, rank becomes A, B and selfRank becomes C. A non-list
        // reply leaves mRank null and mSelfRank unchanged.
        mRank = data as List<UserRank>;
        if(mRank != null)
        {
            mSelfRank = mRank[mRank.Count - 1];
            mRank.RemoveAt(mRank.Count - 1);
        }

        LogicEmptyCallback callback = param as LogicEmptyCallback;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Same flow as ListRanks but against listYesterdayRanks, filling yesterdayRank and
    /// selfYesterdayRank.
    /// </summary>
    public void ListYesterdayRanks(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "listYesterdayRanks";
        info.type = typeof(List<UserRank>);
        info.cb = new ReplyDelegate(ReplyYesterdayRank);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyYesterdayRank(object data, object param)
    {
        mYesterdayRank = data as List<UserRank>;
        if (mYesterdayRank != null)
        {
            mSelfYesterdayRank = mYesterdayRank[mYesterdayRank.Count - 1];
            mYesterdayRank.RemoveAt(mYesterdayRank.Count - 1);
        }

        LogicEmptyCallback callback = param as LogicEmptyCallback;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Fetches the menu into mMenu. The reply also carries the current diamond total.
    /// </summary>
    public void GetMenu(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getMenu";
        info.type = typeof(InvokeResult<IceShopMenuData>);
        info.cb = new ReplyDelegate(ReplyRestaurantMenu);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyRestaurantMenu(object data, object param)
    {
        InvokeResult<IceShopMenuData> res = data as InvokeResult<IceShopMenuData>;
        // On success the reply becomes menu and its diamond total is written to the user. On
        // failure both keep their previous values.
        if(res.statusCode == 0)
        {
            User user = GetModule<IUser>().user;
            user.diamondValue = res.data.diamond;
            mMenu = res.data;
        }

        LogicCallback callback = param as LogicCallback;
        if (callback != null)
        {
            callback(res.statusCode);
        }
    }

    /// <summary>
    /// Asks the service for an integer, which is cached as getDiamond on success.
    /// </summary>
    public void GetExpediteDiamond(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getExpediteDiamond";
        info.type = typeof(InvokeResult<int>);
        info.cb = new ReplyDelegate(ReplyExpediteDiamond);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyExpediteDiamond(object data, object param)
    {
        InvokeResult<int> res = data as InvokeResult<int>;
        if(res.statusCode == 0)
        {
            mGetDiamond = res.data;
        }

        LogicCallback callback = param as LogicCallback;
        if (callback != null)
        {
            callback(res.statusCode);
        }
    }

    /// <summary>
    /// type is sent as the only argument of the draw call.
    /// </summary>
    public void Draw(int type, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "draw";
        info.args = new object[] { type };
        info.type = typeof(InvokeResult<IceShopDrawData>);
        info.cb = new ReplyDelegate(ReplyRestaurantDraw);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyRestaurantDraw(object data, object param)
    {
        InvokeResult<IceShopDrawData> res = (InvokeResult<IceShopDrawData>)data;
        if(res.statusCode == 0)
        {
            // On success the reply's drop group becomes groupData. Its money, diamond, level and
            // experience overwrite the user's values, and its props and animals go to the prop and
            // animal modules.
            mShopDrawState = res.data.drawState;
            mGroupData = res.data.data;

            User user = GetModule<IUser>().user;
            user.moneyValue = mGroupData.money;
            user.diamondValue = mGroupData.diamond;
            user.levelValue = mGroupData.level;
            user.SetExpInfo(mGroupData.exp, mGroupData.expUpgrade);

            GetModule<IProp>().UpdateNewProps(mGroupData.userProps);
            GetModule<IAnimal>().UpdateAnimals(mGroupData.animals);
        }

        LogicCallback callback = param as LogicCallback;
        if (callback != null)
        {
            callback(res.statusCode);
        }
    }

    /// <summary>
    /// Reset and Expedite both return menu data with a diamond total. The total updates the user,
    /// and the menu lands in resetMenuData or menuData respectively.
    /// </summary>
    public void Reset(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "reset";
        info.type = typeof(InvokeResult<IceShopMenuData>);
        info.cb = new ReplyDelegate(ReplyRestaurantReset);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyRestaurantReset(object data, object param)
    {

        InvokeResult<IceShopMenuData> res = data as InvokeResult<IceShopMenuData>;
        if(res.statusCode == 0)
        {
            User user = GetModule<IUser>().user;
            user.diamondValue = res.data.diamond;
            mResetMenuData = res.data;
        }

        LogicCallback callback = param as LogicCallback;
        if (callback != null)
        {
            callback(res.statusCode);
        }
    }

    public void Expedite(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "expedite";
        info.type = typeof(InvokeResult<IceShopMenuData>);
        info.cb = new ReplyDelegate(ReplyRestaurantExpedite);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyRestaurantExpedite(object data, object param)
    {
        InvokeResult<IceShopMenuData> res = data as InvokeResult<IceShopMenuData>;
        if(res.statusCode == 0)
        {
            mMenuData = res.data;

            User user = GetModule<IUser>().user;
            user.diamondValue = res.data.diamond;
        }

        LogicCallback callback = param as LogicCallback;
        if (callback != null)
        {
            callback(res.statusCode);
        }
    }

    public void EnterMarket(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "enterMarket";
        info.type = typeof(InvokeResult<IceShopMarketData>);
        info.cb = new ReplyDelegate(ReplyRestaurantEnterMarket);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyRestaurantEnterMarket(object data, object param)
    {
        InvokeResult<IceShopMarketData> res = data as InvokeResult<IceShopMarketData>;
        // mRewards is emptied first, so a failed reply leaves it empty while market keeps its
        // previous value.
        mRewards.Clear();
        if(res.statusCode == 0)
        {
            mMarket = res.data;
            // Sorts the reply's list in place by ascending id before copying, so
            // market.marketItems and rewards share one order. For example, ids 7, 3, 5 become 3,
            // 5, 7.
            mMarket.marketItems.Sort((DropGroupItem a, DropGroupItem b) => { return a.id.CompareTo(b.id); });
            for (int i = 0; i < mMarket.marketItems.Count; i++)
            {
                DropGroupItem item = new DropGroupItem();
                item.UpdateData(mMarket.marketItems[i]);
                mRewards.Add(item);
            }
        }

        LogicCallback callback = param as LogicCallback;
        if (callback != null)
        {
            callback(res.statusCode);
        }
    }

    /// <summary>
    /// dropGroupId is the only argument of the buy call.
    /// </summary>
    public void Buy(long dropGroupId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "buy";
        info.args = new object[] { dropGroupId };
        info.type = typeof(InvokeResult<IceShopBuyData>);
        info.cb = new ReplyDelegate(ReplyRestaurantBuy);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyRestaurantBuy(object data, object param)
    {
        InvokeResult<IceShopBuyData> res = data as InvokeResult<IceShopBuyData>;
        if (res.statusCode == 0)
        {
            // On success the reply's point, money, diamond, experience and level are applied.
            mBuyPoint = res.data.point;

            User user = GetModule<IUser>().user;
            user.moneyValue = res.data.money;
            user.diamondValue = res.data.diamond;
            user.SetExpInfo(res.data.exp, res.data.expUpgrade);
            user.levelValue = res.data.level;

            // Only one item is applied: the prop if present, otherwise the animal if present.
            if(res.data.userProp != null)
            {
                GetModule<IProp>().UpdateProp(res.data.userProp);
            }
            else if(res.data.animal != null)
            {
                GetModule<IAnimal>().AddAnimal(res.data.animal);
            }
        }

        LogicCallback callback = param as LogicCallback;
        if (callback != null)
        {
            callback(res.statusCode);
        }
    }

    /// <summary>
    /// Submits the order. On success the user's diamond total, the props and the points gained are
    /// updated from the reply.
    /// </summary>
    public void Submit(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "submit";
        info.type = typeof(InvokeResult<IceShopSubmitData>);
        info.cb = new ReplyDelegate(ReplyRestaurantSubmit);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyRestaurantSubmit(object data, object param)
    {
        InvokeResult<IceShopSubmitData> res = data as InvokeResult<IceShopSubmitData>;
        if(res.statusCode == 0)
        {
            User user = GetModule<IUser>().user;
            user.diamondValue = res.data.diamond;
            
            if (res.data.userProps != null)
            {
                for (int i = 0; i < res.data.userProps.Count; i++)
                { 
                    GetModule<IProp>().UpdateProps(res.data.userProps);
                }
            }
            
            // mPoint is the gain relative to the point total cached by the last InitData. With 120
            // cached and 150 returned, mPoint is 30; with 0 cached, it is the full returned value.
            // The cached total is not updated here, so a second Submit without a new InitData
            // measures from the same baseline.
            if(mRestaurant.point == 0)
            {
                mPoint = res.data.point;
            }
            else
            {
                mPoint = res.data.point - mRestaurant.point;
            }
        }

        LogicCallback callback = param as LogicCallback;
        if (callback != null)
        {
            callback(res.statusCode);
        }
    }
}
