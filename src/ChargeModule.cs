/*
 * Defines the Charge product record with its payment channel codes, and a module that sends charge
 * and charge-id requests to chargeService. Charge blocks overlapping purchases with mIsCharging,
 * which is set before the request and cleared only in ReplyCharge. On success the reply's long
 * becomes the user's diamond total.
 */
using System.Collections.Generic;

public class Charge
{
    public const int CHANNEL_APPSTORE = 0;
    public const int CHANNEL_VSHAREPAY = 1;
    public const int CHANNEL_NPAY = 2;
    public const int CHANNEL_JIUYOU = 3;
    public const int CHANNEL_BAIDU = 4;
    public const int CHANNEL_360 = 5;
    public const int CHANNEL_TENCENT = 6;
    public const int CHANNEL_XIAOMI = 7;
    public const int CHANNEL_SMS = 8;
    public const int CHANNEL_FORIGNIOS = 9;

    public long id;
    public string name;
    public string amount;
    public int diamond;
    public int gift;
    public string productId;
    public string icon;
}

public class ChargeModule : ModuleBase, ICharge
{
    const string SERVICE_NAME = "chargeService";
    private List<Charge> mCharges;
    /// <summary>
    /// True between sending a charge request and handling its reply.
    /// </summary>
    private bool mIsCharging;

    public ChargeModule(ModuleManager modmgr)
        : base(modmgr)
    {
    }

    #region ICharge implementation

    public List<Charge> charges{ get { return mCharges; } set { mCharges = value; } }

    public void Charge(long chargeId, string transactionReceipt, LogicCallback cb)
    {
        // While a charge is pending, a further call returns at once without sending anything, and
        // its cb never runs.
        if (!mIsCharging)
        {
            mIsCharging = true;
            RequestInfo info = new RequestInfo();
            info.service = SERVICE_NAME;
            info.method = "charge";
            // The channel sent is fixed to one Charge channel constant; callers cannot choose it.
            info.args = new object[]{ chargeId, transactionReceipt, global::Charge.CHANNEL_BAIDU };
            info.type = typeof(InvokeResult<long>);
            info.cb = ReplyCharge;
            info.param = cb;
            SendRequest(info);
        }
    }

    void ReplyCharge(object data, object param)
    {
        InvokeResult<long> hd = data as InvokeResult<long>;
        if (hd.statusCode == 0)
        {
            User user = GetModule<IUser>().user;
            user.diamondValue = hd.data;
            GetModule<ISystem>().ForceRefresh();
        }
        // Cleared for success and failure alike, so a failed charge can be tried again.
        mIsCharging = false;
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(hd.statusCode);
        }
    }

    public void getChargeId(long chargeId, VoidStringDelegate cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getChargeId";
        info.args = new object[]{ chargeId };
        info.type = typeof(string);
        info.cb = ReplyGetChargeId;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyGetChargeId(object data, object param)
    {
        // Passes the server's string straight to the caller's delegate.
        string chargeId = (string)data;
        VoidStringDelegate cb = param as VoidStringDelegate;
        cb(chargeId);
    }

    #endregion
}
