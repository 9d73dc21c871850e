/*
 * Client state and requests for the shipping service. GetShippingRecord loads a user's record with
 * its boxes sorted by position. Submit, AskForHelp and GetDiamond send a box id and change that
 * same ShippingBox instance in their replies. Expedite, Buy and Submit also change fields of the
 * loaded record, so a record must be loaded before they are called. ListMarket and ListRanks cache
 * their results and only resend after a set time since the previous request. CheckHelp publishes
 * to the user link module whether the loaded record has any box still awaiting help.
 */
using System;
using System.Collections.Generic;

public class ShippingModule : ModuleBase,IShipping
{
    private const string SERVICE_NAME = "shippingService";

    /// <summary>
    /// Null until a record is loaded, and set back to null when a reply carries none.
    /// </summary>
    private ShippingRecord mShippingRecord;

    private List<SpecialMarket> mMarketItems = new List<SpecialMarket>();

    private UserRank mSelfRank;

    private List<UserRank> mUserRanks = new List<UserRank>();

    /// <summary>
    /// Times of the last listMarket and listRanks requests, compared with LogicTime.curTime to
    /// throttle resends.
    /// </summary>
    private long mDeltaMarketTime = 0L;
    private long mDeltaRankTime = 0L;

    public ShippingModule(ModuleManager modmgr)
        : base(modmgr)
    {

    }

    public ShippingRecord shippingRecord { get { return mShippingRecord; } }

    public List<SpecialMarket> marketItems { get { return mMarketItems; } }

    public List<UserRank> userRanks { get { return mUserRanks; } }
    public UserRank selfRank { get { return mSelfRank; } }

    /// <summary>
    /// Counts boxes flagged as helping, capped at the record's helpCount. For example, three
    /// helping boxes with helpCount 2 give 2. Returns 0 when no record is loaded.
    /// </summary>
    public int helpedCount
    {
        get
        {
            if (mShippingRecord == null) return 0;
            int count = 0;
            for (int i = 0; i < mShippingRecord.boxes.Count; i++)
            {
                if (mShippingRecord.boxes[i].helping)
                    count++;
            }
            return Math.Min(count, mShippingRecord.helpCount);
        }
    }

    /// <summary>
    /// Counts completed boxes of TYPE_NORMAL and is true when that count is 0 or equals the box
    /// count minus one. With five boxes, 0 or 4 completed normal boxes give true. Returns false
    /// when no record is loaded.
    /// </summary>
    public bool isNullOrFinished
    {
        get
        {
            if (mShippingRecord == null)
                return false;

            int completedCount = 0;
            for(int i = 0; i < mShippingRecord.boxes.Count; i++)
            {
                ShippingBox box =  mShippingRecord.boxes[i];
                if (box.completed && box.type == ShippingBox.TYPE_NORMAL)
                {
                    completedCount++;
                }
            }

            return completedCount == 0 || completedCount == mShippingRecord.boxes.Count - 1;
        }
    }

    /// <summary>
    /// True when some TYPE_NORMAL box is not completed. False when all are completed or when no
    /// record is loaded.
    /// </summary>
    public bool isNull
    {
        get
        {
            if (mShippingRecord == null)
                return false;

            for (int i = 0; i < mShippingRecord.boxes.Count; i++)
            {
                ShippingBox box = mShippingRecord.boxes[i];
                if (!box.completed && box.type == ShippingBox.TYPE_NORMAL)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// userId selects whose record is loaded. It may belong to another user, which ReplySubmit
    /// checks before refreshing the help flag.
    /// </summary>
    public void GetShippingRecord(long userId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getShippingRecord";
        info.args = new object[] { userId };
        info.type = typeof(ShippingRecord);
        info.cb = new ReplyDelegate(ReplyShippingRecord);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyShippingRecord(object data, object param)
    {
        mShippingRecord = (ShippingRecord)data;
        if(mShippingRecord != null)
        {
            // Boxes are sorted by ascending position so that list order matches their positions.
            mShippingRecord.boxes.Sort((ShippingBox x, ShippingBox y) => { return x.position.CompareTo(y.position); });
        }
        else
        {
            // With no record, CheckHelp sets haveShippingHelp to false.
            CheckHelp();
        }

        LogicCallback callback = (LogicCallback)param;
        if (callback != null)
        {
            // The callback gets 0 when a record arrived and 1 when it did not.
            callback(mShippingRecord != null ? 0 : 1);
        }
    }

    public void Expedite(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "expedite";
        info.type = typeof(InvokeResult<long>);
        info.cb = new ReplyDelegate(ReplyExpedite);
        info.param = cb;

        SendRequest(info);
    }
 

    private void ReplyExpedite(object data, object param)
    {
        InvokeResult<long> res = (InvokeResult<long>)data;
        if(res.statusCode == 0)
        {
            // The stay length is kept and the window is restarted at the current time. For
            // example, start 1000 and stay 1600 with the clock at 5000 become start 5000 and stay
            // 5600. The reply's long becomes the user's diamond total.
            long stayDuration = mShippingRecord.nextStayTime - mShippingRecord.nextStartTime;
            mShippingRecord.nextStartTime = LogicTime.curTime.AsLong();
            mShippingRecord.nextStayTime = mShippingRecord.nextStartTime + stayDuration;

            User user = GetModule<IUser>().user;
            user.diamondValue = res.data;
            GetModule<ISystem>().ForceRefresh();
        }

        LogicCallback callback = (LogicCallback)param;
        if (callback != null)
        {
            callback(res.statusCode);
        }
    }

    /// <summary>
    /// targetId and the box id are sent. The callback and the box travel in info.param, so the
    /// reply updates this exact box instance.
    /// </summary>
    public void Submit(long targetId,ShippingBox targetBox, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "submit";
        info.args = new object[] { targetId,targetBox.id };
        info.type = typeof(InvokeResult<ShippingSubmitData>);
        info.cb = new ReplyDelegate(ReplySubmit);
        info.param = new object[] { cb, targetBox };

        SendRequest(info);
    }

    private void ReplySubmit(object data, object param)
    {
        object[] paramArray = (object[])param;
        ShippingBox targetBox = (ShippingBox)paramArray[1];

        InvokeResult<ShippingSubmitData> res = (InvokeResult<ShippingSubmitData>)data;
        switch (res.statusCode)
        {
            case 0:
                ShippingSubmitData submitData = res.data;

                // On success the main user's base data, the returned prop and the record's
                // reputation are refreshed before the box is marked completed.
                User.mainUser.UpdateData(submitData.baseData);
                GetModule<IProp>().UpdateProp(submitData.userProp);
                mShippingRecord.reputation = submitData.reputation;

                targetBox.completed = true;
                // A box that was waiting for help is stamped with the submitter: the main user's
                // portrait, privilege level and name, or the id as text when the name is null.
                if (targetBox.helping)
                {
                    targetBox.portrait = User.mainUser.portrait;
                    if (User.mainUser.name != null)
                    {
                        targetBox.name = User.mainUser.name;
                    }
                    else
                    {
                        targetBox.name = User.mainUser.id.ToString();
                    }
                    targetBox.privilegeLevel = User.mainUser.privilegeLevel;

                }
                // The help flag is recomputed only when the loaded record belongs to a user other
                // than the main user.
                if (mShippingRecord.userId != User.mainUser.id)
                {
                    CheckHelp();
                }
                break;
            // SHIPPING_COMPLETED also marks the box completed, with no other updates. Any other
            // status leaves the box unchanged.
            case StatusCode.SHIPPING_COMPLETED:
                targetBox.completed = true;
                break;
        }

        LogicCallback callback = (LogicCallback)paramArray[0];
        if (callback != null)
        {
            callback(res.statusCode);
        }
    }


    /// <summary>
    /// Sets haveShippingHelp on the user link module's target data. It is true when any box is
    /// helping and not yet completed, and false otherwise or when no record is loaded.
    /// </summary>
    private void CheckHelp()
    {
        bool isHelp = false;
        if (mShippingRecord == null) isHelp = false;
        else
        {
            for (int i = 0; i < mShippingRecord.boxes.Count; i++)
            {
                ShippingBox box = mShippingRecord.boxes[i];
                if (box.helping && !box.completed)
                    isHelp = true;
            }
        }
        GetModule<IUserLink>().targetData.haveShippingHelp = isHelp;
    }

    public void Sail(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "sail";
        info.type = typeof(int);
        info.cb = new ReplyDelegate(ReplySail);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplySail(object data, object param)
    {
        // The reply is a bare status int. The system module is refreshed whatever its value, and
        // the int is passed to the callback.
        int res = (int)data;
        GetModule<ISystem>().ForceRefresh();

        LogicCallback callback = (LogicCallback)param;
        if (callback != null)
        {
            callback(res);
        }
    }

    public void AskForHelp(ShippingBox targetBox, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "askForHelp";
        info.args = new object[] { targetBox.id };
        info.type = typeof(int);
        info.cb = new ReplyDelegate(ReplyAskForHelp);
        info.param = new object[] { cb, targetBox };

        SendRequest(info);
    }

    private void ReplyAskForHelp(object data, object param)
    {
        object[] paramArray = (object[])param;
        ShippingBox targetBox = (ShippingBox)paramArray[1];

        int res = (int)data;
        // Both success and SHIPPING_HELPING set the box's helping flag, so a box the server
        // already treats as helping is marked locally too.
        switch (res)
        {
            case 0:
                targetBox.helping = true;
                break;
            case StatusCode.SHIPPING_HELPING:
                targetBox.helping = true;
                break;
        }

        LogicCallback callback = (LogicCallback)paramArray[0];
        if (callback != null)
        {
            callback(res);
        }
    }

    public void GetDiamond(long targetId, ShippingBox targetBox, LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getDiamond";
        info.args = new object[] { targetId ,targetBox.id };
        info.type = typeof(int);
        info.cb = new ReplyDelegate(ReplyGetDiamond);
        info.param = new object[] { cb, targetBox };

        SendRequest(info);
    }

    private void ReplyGetDiamond(object data, object param)
    {
        object[] paramArray = (object[])param;
        ShippingBox targetBox = (ShippingBox)paramArray[1];
        // The reply integer is stored on the box as fillDiamond with no status check, and the
        // callback takes no arguments.
        targetBox.fillDiamond = (int)data;

        LogicEmptyCallback callback = (LogicEmptyCallback)paramArray[0];
        if (callback != null)
        {
            callback();
        }
    }

    public void ListMarket(LogicEmptyCallback cb)
    {
        // Sends a new request only when more than time_t.PER_HOUR has passed since the last one;
        // otherwise the callback runs at once and marketItems keeps the cached list. The time is
        // stamped before sending, so the wait applies even if the reply fails.
        if ((LogicTime.curTime.AsLong() - mDeltaMarketTime) > time_t.PER_HOUR)
        {
            mDeltaMarketTime = LogicTime.curTime.AsLong();

            RequestInfo info = new RequestInfo();
            info.service = SERVICE_NAME;
            info.method = "listMarket";
            info.type = typeof(List<SpecialMarket>);
            info.cb = new ReplyDelegate(ReplyListMarket);
            info.param = cb;

            SendRequest(info);
        }
        else
        {
            if(cb != null)
            {
                cb();
            }
        }
    }

    private void ReplyListMarket(object data, object param)
    {
        mMarketItems = (List<SpecialMarket>)data;
        // Market entries are sorted by ascending position.
        mMarketItems.Sort((SpecialMarket x, SpecialMarket y) => { return x.position.CompareTo(y.position); });

        LogicEmptyCallback callback = (LogicEmptyCallback)param;
        if (callback != null)
        {
            callback();
        }
    }

    public void Buy(long specialMarketId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "buy";
        info.args = new object[] { specialMarketId };
        info.type = typeof(InvokeResult<SpecialMarketData>);
        info.cb = new ReplyDelegate(ReplyBuy);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyBuy(object data, object param)
    {
        InvokeResult<SpecialMarketData> res = (InvokeResult<SpecialMarketData>)data;
        if(res.statusCode == 0)
        {
            SpecialMarketData specialMarketData = res.data;
            // Only one kind of item is applied: the prop when present, otherwise the animal list
            // when present. The record's currency then takes the reply's corrency value, which
            // needs a loaded record.
            if(specialMarketData.userProp != null)
            {
                GetModule<IProp>().UpdateProp(specialMarketData.userProp);
            }
            else if (specialMarketData.animals != null)
            {
                GetModule<IAnimal>().UpdateAnimals(specialMarketData.animals);
            }

            mShippingRecord.currency = specialMarketData.corrency;
        }

        LogicCallback callback = (LogicCallback)param;
        if (callback != null)
        {
            callback(res.statusCode);
        }
    }

    public void ListRanks(LogicEmptyCallback cb)
    {
        // Same throttling as ListMarket, with a fixed gap of 7200000 on LogicTime's clock.
        if((LogicTime.curTime.AsLong() - mDeltaRankTime) > 7200000L)
        {
            mDeltaRankTime = LogicTime.curTime.AsLong();
            
            RequestInfo info = new RequestInfo();
            info.service = SERVICE_NAME;
            info.method = "listRanks";
            info.type = typeof(List<UserRank>);
            info.cb = new ReplyDelegate(ReplyListRanks);
            info.param = cb;

            SendRequest(info);
        }
        else
        {
            if(cb != null)
            {
                cb();
            }
        }
    }

    private void ReplyListRanks(object data, object param)
    {
        // The last entry becomes selfRank and is removed from userRanks. A non-list reply keeps
        // both cached values.
        var list = data as List<UserRank>;
        if (list != null)
        {
            mUserRanks = list;
            mSelfRank = mUserRanks[mUserRanks.Count - 1];
            mUserRanks.RemoveAt(mUserRanks.Count - 1);
        }

        LogicEmptyCallback callback = (LogicEmptyCallback)param;
        if (callback != null)
        {
            callback();
        }
    }

}
