/*
 * Client side of the hunter selling service. Each public method sends one named request to
 * systemSellingService and registers a private Reply handler. The caller's callback travels in the
 * request's param, so the handler can run it once data arrives. Handlers cache each reply in the
 * module's fields, which the IBuyer properties expose. On successful purchases or choices they
 * also update the shared User record and the prop module, then force a system refresh. The
 * properties return whatever the latest reply stored, so they hold defaults or stale data until
 * the matching request has completed.
 */
using System.Collections.Generic;

public class BuyerModule : ModuleBase, IBuyer
{
    const string SERVICE_NAME = "systemSellingService";
    /// <summary>
    /// Last value returned by getState; zero until GetState has replied.
    /// </summary>
    private int mState;
    /// <summary>
    /// Last value from getNextTime; kept apart from buyData.nextTime, which BuyProp updates.
    /// </summary>
    private long mNextTime;
    private HunterEnterData mEnterData = new HunterEnterData();
    private HunterResultData mResultData = new HunterResultData();
    private List<Hunter> mHunterData = new List<Hunter>();
    private HunterBuyData mBuyData = new HunterBuyData();

    public BuyerModule(ModuleManager modmgr)
        : base(modmgr)
    {
    }

    #region Implementation of IBuyer

    public HunterEnterData enterData { get { return mEnterData; } }
    public HunterResultData resultData { get { return mResultData; } }
    public List<Hunter> hunterData { get { return mHunterData; } }
    public HunterBuyData buyData { get { return mBuyData; } }
    public int state { get { return mState; } }
    public long nextTime { get { return mNextTime; } }
    /// <summary>
    /// ReplyGetState handles the reply, and cb rides in info.param. cb runs after mState is
    /// updated, so code inside cb sees the new state.
    /// </summary>
    public void GetState(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getState";
        info.type = typeof(int);
        info.cb = ReplyGetState;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyGetState(object data, object param)
    {
        // Unboxes directly, so the reply must be a boxed int matching info.type.
        mState = (int)data;
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void ListHunters(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "listHunters";
        info.type = typeof(List<Hunter>);
        info.cb = ReplyHunterList;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyHunterList(object data, object param)
    {
        // A reply that is not a List<Hunter> sets the field to null and returns without running
        // cb, so hunterData then returns null.
        mHunterData = data as List<Hunter>;
        if (mHunterData == null)
        {
            return;
        }
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void BuyHunter(long hunterId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "buyHunter";
        info.args = new object[]{ hunterId };
        info.type = typeof(InvokeResult<CommonData>);
        info.cb = ReplyBuyHunterType;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyBuyHunterType(object data, object param)
    {
        InvokeResult<CommonData> hd = data as InvokeResult<CommonData>;
        // Status 0 means success, and only then is the user's diamond total replaced by the
        // server's value and a refresh forced. Any other status skips these updates but is still
        // passed to cb.
        if (hd.statusCode == 0)
        {
            User user = GetModule<IUser>().user;
            user.diamond = hd.data.value;
            GetModule<ISystem>().ForceRefresh();
        }
        
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(hd.statusCode);
        }
    }

    public void ListProps(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "listProps";
        info.type = typeof(HunterEnterData);
        info.cb = ReplyPropList;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyPropList(object data, object param)
    {
        // As with the hunter list, a missing or mistyped reply leaves enterData null and cb is not
        // called.
        mEnterData = data as HunterEnterData;
        if (mEnterData == null)
        {
            return;
        }
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb.Invoke();
        }
    }

    public void Choose(long propId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "choose";
        info.args = new object[]{ propId };
        info.type = typeof(int);
        info.cb = ReplyChoose;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyChoose(object data, object param)
    {
        // Choose's reply is a bare status code rather than an InvokeResult. A code of 0 triggers a
        // refresh, and every code reaches cb.
        int statusCode = (int)data;
        if (statusCode == 0)
        {
           GetModule<ISystem>().ForceRefresh();
        }
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(statusCode);
        }
    }

    public void GetResult(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getResult";
        info.type = typeof(HunterResultData);
        info.cb = ReplyResultData;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyResultData(object data, object param)
    {
        mResultData = data as HunterResultData;
        if (mResultData == null)
        {
            return;
        }
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void BuyProp(int count, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "buyProp";
        info.args = new object[]{ count };
        info.type = typeof(InvokeResult<HunterBuyData>);
        info.cb = ReplyBuyPropData;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyBuyPropData(object data, object param)
    {
        InvokeResult<HunterBuyData> hd = data as InvokeResult<HunterBuyData>;
        // On success the whole HunterBuyData replaces mBuyData and money is overwritten with the
        // server value. Any returned props go to the prop module before the refresh; a null
        // userProps list skips the prop update.
        if (hd.statusCode == 0)
        {
            mBuyData = hd.data;
            List<UserProp> props = hd.data.userProps;
            User user = GetModule<IUser>().user;
            user.moneyValue = hd.data.money;
            if (props != null)
            {
                GetModule<IProp>().UpdateNewProps(props);
            }
            mBuyData.nextTime = hd.data.nextTime;
            GetModule<ISystem>().ForceRefresh();
        }
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(hd.statusCode);
        }
    }

    public void GetNextTime(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getNextTime";
        info.type = typeof(long);
        info.cb = ReplyGetNextTime;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyGetNextTime(object data, object param)
    {
        // Unboxes as long, matching the typeof(long) set in GetNextTime.
        mNextTime = (long)data;
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// Same shape as Choose: the reply is an int status, 0 forces a refresh, and cb receives every
    /// code.
    /// </summary>
    public void Giveup(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "giveup";
        info.type = typeof(int);
        info.cb = ReplyGiveup;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyGiveup(object data, object param)
    {
        int statusCode = (int)data;
        if (statusCode == 0)
        {
            GetModule<ISystem>().ForceRefresh();
        }
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(statusCode);
        }
    }

    #endregion
}
