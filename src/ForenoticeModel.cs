/*
 * Fetches the forenotice activity from "forenoticeService", keeps copies of its gift rewards, and
 * applies a draw's drop to the user, prop and animal modules. Get stores the activity and rebuilds
 * mRewards. Draw reports a status to its callback, passing -1 when the reply is not an
 * InvokeResult<DropGroupData>.
 */
using System.Collections.Generic;

public class ForenoticeModule : ModuleBase, IForenotice
{
    const string SERVICE_NAME = "forenoticeService";

    ChargeActivityData mForenotice = new ChargeActivityData();
    List<DropGroupItem> mRewards = new List<DropGroupItem>();
    long mGiftId;

    public ForenoticeModule(ModuleManager modmgr) : base(modmgr)
    {
    }

    public ChargeActivityData forenotice
    {
        get { return mForenotice; }
    }

    public long giftId
    {
        get { return mGiftId; }
    }

    public List<DropGroupItem> rewards
    {
        get { return mRewards; }
    }

    public void Get(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "get";
        info.type = typeof(ChargeActivityData);
        info.cb = ReplyForenoticeGet;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyForenoticeGet(object data, object param)
    {
        mForenotice = data as ChargeActivityData;
        // A null reply still runs the callback, but leaves mForenotice null and mRewards holding
        // the previous rewards.
        if (mForenotice == null)
        {
            LogicEmptyCallback cb = param as LogicEmptyCallback;
            if (cb != null)
                cb();
            return;
        }
        mRewards.Clear();

        // Each gift reward is copied into a new DropGroupItem through UpdateData.
        List<DropGroupItem> timeLimitRewards = mForenotice.activity.gift.dropGroupItems;
        for (int i = 0; i < timeLimitRewards.Count; i++)
        {
            DropGroupItem item = new DropGroupItem();
            item.UpdateData(timeLimitRewards[i]);
            mRewards.Add(item);
        }

        LogicEmptyCallback callback = param as LogicEmptyCallback;
        if (callback != null)
            callback();
    }

    public void Draw(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "draw";
        info.type = typeof(InvokeResult<DropGroupData>);
        info.cb = ReplyForenoticeDraw;
        info.param = cb;

        SendRequest(info);
    }

    void ReplyForenoticeDraw(object data, object param)
    {
        InvokeResult<DropGroupData> result = data as InvokeResult<DropGroupData>;

        // The result is checked for null before its status is read, which is what allows the -1
        // fallback below.
        if (result != null && result.statusCode == 0)
        {
            User user = GetModule<IUser>().user;
            user.moneyValue = result.data.money;
            user.diamondValue = result.data.diamond;
            user.levelValue = result.data.level;
            // Money, diamond and level are assigned from the drop; experience goes through
            // SetExpInfo with both the current and upgrade values.
            user.SetExpInfo(result.data.exp,result.data.expUpgrade);
            // Props and animals from the drop are handed to their modules.
            GetModule<IProp>().UpdateNewProps(result.data.userProps);
            GetModule<IAnimal>().UpdateAnimals(result.data.animals);
        }

        LogicCallback cb = param as LogicCallback;

        if (cb != null)
            cb(result != null ? result.statusCode : -1);
    }
}
