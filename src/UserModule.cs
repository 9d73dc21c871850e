/*
 * Holds the current User and a table of the level each feature code needs, both filled by
 * SystemModule's startup reply. It also sends the userService requests for renaming, tips and
 * guide progress. CheckFunction compares the user's level against that table, so the user must be
 * assigned before it is called. The user setter also updates the static User.mainUser.
 */
using System.Collections.Generic;

public class LevelUpTip {
    public int type;
    public string icon;
}

public class UserModule : ModuleBase, IUser {
    private const string SERVICE_NAME = "userService";

    private User mUser;
    private List<LevelUpTip> mLevelUpTips;
    private Dictionary<int, int> mFunctionLevelDatas = new Dictionary<int, int>();

    public UserModule(ModuleManager modmgr) : base(modmgr) { }

    public User user {
        get {
            return mUser;
        }
        set {
            mUser = value;
            // Keeps the static User.mainUser pointing at the same object as this module.
            User.mainUser = value;
        }
    }

    public List<LevelUpTip> levelUpTips {
        get {
            return mLevelUpTips;
        }
        set {
            mLevelUpTips = value;
        }
    }

    public void InitFunctionLevelData(List<FunctionLevelData> datas) {
        if(datas == null) {
            return;
        }

        for(int i=0; i<datas.Count; i++) {
            FunctionLevelData data = datas[i];
            // A later duplicate overwrites an earlier one. The table is never cleared, so repeated
            // calls merge entries.
            mFunctionLevelDatas[data.functionName] = data.level;
        }
    }

    public bool CheckFunction(int functionName) {
        int level = 0;
        // A missing code leaves level at 0, so the check passes. Example: with table {12→10} and a
        // user at level 8, CheckFunction(12) is false, while CheckFunction(13) is true.
        mFunctionLevelDatas.TryGetValue(functionName, out level);
        if(mUser.level >= level) {
            return true;
        }
        return false;
    }

    public int GetFunctionLevel(int functionName) {
        int level = 0;
        // Returns 0 both for a missing code and for one stored with level 0.
        if (mFunctionLevelDatas.TryGetValue(functionName, out level)) {
            return level;
        }
        return 0;
    }

    public void InitTD() {
        if(SDKWrapper.TDEnable()) {
            mUser.InitTD();
        }
    }
    
    public void Name(string name, LogicEmptyCallback cb) {
        // Only the space character is removed: "a b c" is sent as "abc", while tabs and other
        // whitespace stay.
        string realName = name.Replace(" ", string.Empty);
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "name";
        reqInfo.args = new object[]{realName};
        reqInfo.type = typeof(string);
        reqInfo.cb = ReplyName;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    private void ReplyName(object data, object param) {
        string name = (string)data;
        // The local name changes only when the reply is non-empty; the callback runs either way.
        if(!string.IsNullOrEmpty(name)) {
            mUser.name = name;
        }
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if(cb != null) {
            cb();
        }
    }

    public void ListTips(LogicEmptyCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "listTips";
        reqInfo.type = typeof(List<LevelUpTip>);
        reqInfo.cb = ReplyListTips;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    private void ReplyListTips(object data, object param) {
        mLevelUpTips = data as List<LevelUpTip>;
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if(cb != null) {
            cb();
        }
    }

    public void UpdateGuide(long step) {
        // The bit is set locally before sending, so NeedGuide reflects it immediately, whatever
        // the server later does.
        mUser.guide |= step;
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "updateGuide";
        reqInfo.args = new object[] {step};
        // No reply handler or callback is attached, so nothing runs when the server answers.
        reqInfo.type = typeof(void);
        reqInfo.busy = false;
        SendRequest(reqInfo);
    }
}
