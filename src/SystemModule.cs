/*
 * Fetches system config, main panel data, server time and startup data from systemService and
 * caches the results. The startup reply hands its data to the user, storage, island, charge, level
 * reward and checkin modules. It also raises a one-shot login flag that CheckLogin consumes.
 * GetSystemTime sets LogicTime.curTime. InitMainPanel reads that clock to limit how often it asks
 * the server, and serves its cached copy in between. Callbacks arrive through the reply handlers;
 * the callback object, or an array holding it, travels in RequestInfo.param.
 */
using System.Collections.Generic;

public class SystemConfig {
    public int serverVersion;
    public int minRequiedClientVersion;
    public string sourceUrl;
    public string resUrl;
}

public class ServerConfig {

    public const int FUNCTION_SHARE = 71;
    public const int FUNCTION_CODE = 72;
    public const int FUNCTION_BIND_ACCOUNT = 3;
    public const int FUNCTION_LEVEL = 4;
    public const int FUNCTION_POINT = 5;
    
}

public class SystemModule : ModuleBase, ISystem {
    private const string SERVICE_NAME = "systemService";
    /// <summary>
    /// CheckFunctionHidden reads this set, and every successful startup reply clears it.
    /// </summary>
    private HashSet<int> mFunctionHidden = new HashSet<int>();

    private SystemConfig mSysCfg;
    /// <summary>
    /// Set by a successful startup reply and cleared by the first CheckLogin after it.
    /// </summary>
    private bool mLogin;
    private MainPanelData mMainPanelData;
    /// <summary>
    /// Clock value of the last initMainPanel request. It starts at 0, so once curTime passes 15000
    /// the first call always sends a request.
    /// </summary>
    private long mDeltaTime;
    private bool mForceRefresh;

    public SystemModule(ModuleManager modmgr) : base(modmgr) { }
    
    public SystemConfig sysCfg {
        get {
            return mSysCfg;
        }
    }

    public MainPanelData mainPanelData {
        get {
            return mMainPanelData;
        }
    }

    /// <summary>
    /// Returns true at most once per successful startup reply; later calls return false until the
    /// next one.
    /// </summary>
    public bool CheckLogin() {
        if(mLogin) {
            mLogin = false;
            return true;
        }
        return false;
    }

    public void ForceRefresh() {
        mForceRefresh = true;
    }

    public bool CheckFunctionHidden(int func) {
        return mFunctionHidden.Contains(func);
    }

    public void GetConfigByChannel(GetConfigCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "getConfig";
        // Differs from GetConfig only by sending the single argument 4. Both replies are handled
        // by ReplySystemConfig.
        reqInfo.args = new object[]{4};
        reqInfo.type = typeof(SystemConfig);
        reqInfo.cb = ReplySystemConfig;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    public void GetConfig(GetConfigCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "getConfig";
        reqInfo.type = typeof(SystemConfig);
        reqInfo.cb = ReplySystemConfig;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    private void ReplySystemConfig(object data, object param) {
        mSysCfg = data as SystemConfig;
        
        // Android and iOS get a platform folder appended to resUrl; other platforms keep it
        // unchanged.
        if(InstanceMng.instance.platform == LogicPlatform.LP_ANDROID ) {
            mSysCfg.resUrl += "android/";
        }else if(InstanceMng.instance.platform == LogicPlatform.LP_IOS) {
            mSysCfg.resUrl += "ios/";
        }
        GetConfigCallback cb = param as GetConfigCallback;
        if(cb != null) {
            cb(mSysCfg);
        }
    }

    public void InitMainPanel(InitMainPanelCallback cb) {
        // A new request is sent when forced or when more than 15000 clock units have passed.
        // Example: last request at 100000; a call at 110000 (difference 10000) returns the cached
        // data, while a call at 115001 sends a request.
        if(mForceRefresh || (LogicTime.curTime.AsLong() - mDeltaTime) > 15000) {
            // The timestamp is taken before sending, so even while a request is in flight, calls
            // within the window take the cached branch.
            mDeltaTime = LogicTime.curTime.AsLong();
            mForceRefresh = false;
            RequestInfo reqInfo = new RequestInfo();
            reqInfo.service = SERVICE_NAME;
            reqInfo.method = "initMainPanel";
            reqInfo.type = typeof(MainPanelData);
            reqInfo.cb = ReplyInitMainPanel;
            reqInfo.param = cb;
            SendRequest(reqInfo);
        }else {
            // If nothing is cached yet, for example while the first request is still pending, the
            // callback is never invoked.
            if(mMainPanelData != null && cb != null) {
                cb(mMainPanelData);
            }
        }
    }

    private void ReplyInitMainPanel(object data, object param) {
        mMainPanelData = (MainPanelData)data;
        InitMainPanelCallback cb = param as InitMainPanelCallback;
        if(cb != null) {
            cb(mMainPanelData);
        }
    }
    
    public void GetSystemTime(LogicEmptyCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "getSystemTime";
        reqInfo.type = typeof(long);
        reqInfo.cb = ReplyGetSystemTime;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    private void ReplyGetSystemTime(object data, object param) {
        // Replaces the logic clock with the server's time before the logic is initialised, so Init
        // and the InitMainPanel window both see server time.
        LogicTime.curTime = new time_t((long)data);
        InstanceMng.instance.logic.Init();
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if(cb != null) {
            cb();
        }
    }
    
    public void GetSimpleStartupData(string deviceId, string deviceToken, int platform, string language, LogicCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "getSimpleStartupData";
        // The trailing 4 is sent after the device fields; the bind-id variant sends it last as
        // well.
        reqInfo.args = new object[]{deviceId, deviceToken, platform, language, 4};
        reqInfo.type = typeof(InvokeResult<SimpleStartupData>);
        reqInfo.cb = ReplySimpleStartupData;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    public void GetSimpleStartupDataByBindId(string deviceId, string bindId, string deviceToken, int platform, string language, LogicCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "getSimpleStartupDataByBindId";
        reqInfo.args = new object[]{deviceId, bindId, deviceToken, platform, language, 4};
        reqInfo.type = typeof(InvokeResult<SimpleStartupData>);
        reqInfo.cb = ReplySimpleStartupData;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    private void ReplySimpleStartupData(object data, object param) {
        InvokeResult<SimpleStartupData> result = data as InvokeResult<SimpleStartupData>;
        // Modules are filled only on status 0; on failure nothing changes and the callback just
        // gets the status.
        if(result.statusCode == 0) {
            SimpleStartupData startupData = result.data;
            // The session goes to the network layer first, before any other module is updated.
            mMng.net.SetSession(startupData.user.session);
            GetModule<ICharge>().charges = startupData.charges;
            GetModule<ILevelReward>().nextLevel = startupData.levelReward;
            // The user must be assigned before InitTD, which calls into the stored User.
            GetModule<IUser>().user = startupData.user;
            GetModule<IUser>().InitFunctionLevelData(startupData.functionLevelDatas);
            GetModule<IUser>().levelUpTips = startupData.levelUpTips;
            GetModule<IUser>().InitTD();
            GetModule<IIsland>().island = startupData.island;
            GetModule<IStorage>().InitStorage(startupData.storages);
            mFunctionHidden.Clear();

            // The checkin module comes from InstanceMng, and only the checkin field of its
            // existing info object is overwritten.
            CheckinInfo checkinInfo = InstanceMng.instance.GetLogicModule<ICheckin>().checkinInfo;
            checkinInfo.checkin = startupData.checkin;
            // Raised last, so CheckLogin reports true only after every module above has been
            // filled.
            mLogin = true;
        }
        LogicCallback cb = param as LogicCallback;
        if(cb != null) {
            cb(result.statusCode);
        }
    }
}
