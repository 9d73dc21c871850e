/*
 * Client cache of the player's social links from userLinkService. Friend links are kept in
 * mUserLinks and recommendations in mUserLinkRecommends, both keyed by link id. Links of any other
 * type are never stored by InitUserLink or ReplyGetData. The module also keeps the visited
 * player's state (mTargetData), the visit reward (mLinkReward) and the steal panel (mStealData),
 * each a single reused object. Visit must run before Open or Draw, because both send
 * mTargetData.userLink's id and do nothing when it is null. Each reply updates the caches only on
 * a successful status, then passes the status to the caller's callback.
 */
using System.Collections.Generic;

public class UserLink {
    public const int TYPE_FRIEND = 0;
    public const int TYPE_BLACK = 1;
    public const int TYPE_RECOMMEND = 2;

    public long id;
    public User target;
    public bool focus;
    public int type;
    public bool haveShippingHelp;
    public long createTime;
    public long focusTime;

    /// <summary>
    /// Copies only focus and focusTime; every other field keeps its cached value.
    /// </summary>
    public void UpdateData(UserLink link) {
        focus = link.focus;
        focusTime = link.focusTime;
    }
}

public class Stealer {
    public long stealerId;
    public string name;
}

public class UserBaseInfo {
    public int level;
    public string name;
    public string portrait;
    public int privilegeLevel;
}

/// <summary>
/// Snapshot of the currently visited player, overwritten by each Visit reply.
/// </summary>
public class TargetData {
    public long userId;
    public string targetName;
    public string targetPortrait;
    public int targetLevel;
    public UserLink userLink;
    public int leftStolenCount;

    public event VoidIntDelegate LeftStolenChangeEvent;

    public int leftStolenCountValue {
        get {
            return leftStolenCount;
        }
        set {
            // The change test uses the unclamped value, so setting -1 while the count is 0 still
            // stores 0 and raises the event with 0; setting -3 from 5 stores 0.
            if (leftStolenCount != value) {
                leftStolenCount = System.Math.Max(value, 0);
                if (LeftStolenChangeEvent != null) {
                    LeftStolenChangeEvent(leftStolenCount);
                }
            }
        }
    }

    public bool haveShippingHelp;
    public bool haveValidBooth;
    public int privilegeLevel;
    public List<long> decorationIds;
}

/// <summary>
/// ReplyVisit sets haveReward and rewardType, and ReplyOpen sets requiredDiamond.
/// </summary>
public class UserLinkRewardInfo {
    public bool haveReward;
    public int rewardType;
    public long requiredDiamond;
}

public class StealPanelData {
    public List<Stealer> stealers;
    public long leftTime;
    public int leftCount;
}

public class UserLinkModule : ModuleBase, IUserLink {
    private const string SERVICE_NAME = "userLinkService";

    private Dictionary<long, UserLink> mUserLinks = new Dictionary<long, UserLink>();
    private Dictionary<long, UserLink> mUserLinkRecommends = new Dictionary<long, UserLink>();

    /// <summary>
    /// These objects are never replaced, only mutated, so references handed out by the properties
    /// keep seeing current values.
    /// </summary>
    private UserLinkRewardInfo mLinkReward = new UserLinkRewardInfo();
    private StealPanelData mStealData = new StealPanelData();
    private TargetData mTargetData = new TargetData();

    public UserLinkModule(ModuleManager modmgr) : base(modmgr) {
        // Created here so stealers is not null before the first ListStealer reply; ReplyStealer
        // may later replace this list.
        mStealData.stealers = new List<Stealer>();
    }

    public Dictionary<long, UserLink> userLinks {
        get {
            return mUserLinks;
        }
    }

    public Dictionary<long, UserLink> userLinkRecommends {
        get {
            return mUserLinkRecommends;
        }
    }

    public UserLinkRewardInfo linkReward {
        get {
            return mLinkReward;
        }
    }

    public StealPanelData stealData {
        get {
            return mStealData;
        }
    }

    public TargetData targetData {
        get {
            return mTargetData;
        }
    }

    /// <summary>
    /// Adds to the maps without clearing them first, so ids already cached are overwritten and all
    /// other entries stay.
    /// </summary>
    public void InitUserLink(List<UserLink> userLinks) {
        if (userLinks == null) {
            return;
        }

        for (int i = 0; i < userLinks.Count; i++) {
            UserLink userLink = userLinks[i];
            if (userLink.type == UserLink.TYPE_FRIEND) {
                mUserLinks[userLink.id] = userLink;
            } else if (userLink.type == UserLink.TYPE_RECOMMEND) {
                mUserLinkRecommends[userLink.id] = userLink;
            }
        }
    }

    /// <summary>
    /// Searches only the friend map; a recommended link's id returns null.
    /// </summary>
    public UserLink GetLink(long userLinkId) {
        UserLink link = null;
        if (mUserLinks.TryGetValue(userLinkId, out link)) {
            return link;
        }
        return null;
    }

    public void GetData(LogicEmptyCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "listDatas";
        reqInfo.type = typeof(List<UserLink>);
        reqInfo.cb = ReplyGetData;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    private void ReplyGetData(object data, object param) {
        List<UserLink> userLinks = data as List<UserLink>;
        // Both maps are emptied before the refill, so links absent from the reply disappear; a
        // null reply leaves both maps empty.
        mUserLinks.Clear();
        mUserLinkRecommends.Clear();
        if (userLinks != null) {
            for (int i = 0; i < userLinks.Count; i++) {
                UserLink userLink = userLinks[i];
                if (userLink.type == UserLink.TYPE_FRIEND) {
                    mUserLinks[userLink.id] = userLink;
                } else if (userLink.type == UserLink.TYPE_RECOMMEND) {
                    mUserLinkRecommends[userLink.id] = userLink;
                }
            }
        }

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null) {
            cb();
        }
    }

    /// <summary>
    /// The caches are not touched; a new link shows up only after a later GetData or Visit.
    /// </summary>
    public void Add(long targetId, LogicCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "add";
        reqInfo.args = new object[] { targetId };
        reqInfo.type = typeof(int);
        reqInfo.cb = ReplyAdd;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    private void ReplyAdd(object data, object param) {
        int statusCode = (int)data;
        LogicCallback cb = param as LogicCallback;
        if (cb != null) {
            cb(statusCode);
        }
    }

    public void Accept(long mailId, LogicCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "accept";
        reqInfo.args = new object[] { mailId };
        reqInfo.type = typeof(int);
        reqInfo.cb = ReplyAccept;
        // ReplyAccept reads the callback from index 0 and the mail id from index 1.
        reqInfo.param = new object[] { cb, mailId };
        SendRequest(reqInfo);
    }

    private void ReplyAccept(object data, object param) {
        object[] paramArray = (object[])param;
        int statusCode = (int)data;
        long mailId = (long)paramArray[1];
        // The mail is deleted on success and on the four status codes listed below; any other
        // failure leaves it in place.
        if (statusCode == 0){
            GetModule<IMail>().DeleteMail(mailId);
        }else {
            if (statusCode == StatusCode.MAIL_NO_THIS_MAIL ||
                statusCode == StatusCode.MAIL_OUT_TIME ||
                statusCode == StatusCode.USER_LINK_TARGET_FULL ||
                statusCode == StatusCode.USER_LINK_FRIENDED){
                GetModule<IMail>().DeleteMail(mailId);
            }
        }

        LogicCallback cb = paramArray[0] as LogicCallback;
        if (cb != null) {
            cb(statusCode);
        }
    }

    public void Focus(long userLinkId, LogicCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "focus";
        reqInfo.args = new object[] { userLinkId };
        reqInfo.type = typeof(int);
        reqInfo.cb = ReplyFocus;
        reqInfo.param = new object[] { cb, userLinkId};
        SendRequest(reqInfo);
    }

    private void ReplyFocus(object data, object param) {
        object[] paramArray = (object[])param;
        int statusCode = (int)data;
        if (statusCode == 0) {
            long userLinkId = (long)paramArray[1];
            UserLink link = null;
            // Only a cached friend link is flagged. For an id not in mUserLinks, nothing local
            // changes, yet the callback still receives 0; CancelFocus behaves the same way.
            if (mUserLinks.TryGetValue(userLinkId, out link)) {
                link.focus = true;
            }
        }

        LogicCallback cb = paramArray[0] as LogicCallback;
        if (cb != null) {
            cb(statusCode);
        }
    }

    public void CancelFocus(long userLinkId, LogicCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "cancelFocus";
        reqInfo.args = new object[] { userLinkId };
        reqInfo.type = typeof(int);
        reqInfo.cb = ReplyCancelFocus;
        reqInfo.param = new object[] { cb, userLinkId };
        SendRequest(reqInfo);
    }

    private void ReplyCancelFocus(object data, object param) {
        object[] paramArray = (object[])param;
        int statusCode = (int)data;
        if (statusCode == 0) {
            long userLinkId = (long)paramArray[1];
            UserLink link = null;
            if (mUserLinks.TryGetValue(userLinkId, out link)) {
                link.focus = false;
            }
        }

        LogicCallback cb = paramArray[0] as LogicCallback;
        if (cb != null) {
            cb(statusCode);
        }
    }

    public void Delete(long userLinkId, LogicCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "delete";
        reqInfo.args = new object[] { userLinkId };
        reqInfo.type = typeof(int);
        reqInfo.cb = ReplyDelete;
        reqInfo.param = new object[] { cb, userLinkId };
        SendRequest(reqInfo);
    }

    private void ReplyDelete(object data, object param) {
        object[] paramArray = (object[])param;
        int statusCode = (int)data;
        if (statusCode == 0) {
            long userLinkId = (long)paramArray[1];
            // Removes from the friend map only. Dictionary.Remove on an absent id does nothing, so
            // recommended links stay cached.
            mUserLinks.Remove(userLinkId);
        }

        LogicCallback cb = paramArray[0] as LogicCallback;
        if (cb != null) {
            cb(statusCode);
        }
    }

    public void Visit(long targetId, LogicEmptyCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "visit";
        reqInfo.args = new object[] { targetId };
        reqInfo.type = typeof(VisitData);
        reqInfo.cb = ReplyVisit;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    private void ReplyVisit(object data, object param) {
        VisitData visitData = data as VisitData;
        // requiredDiamond is left as it was; only Open's reply sets it.
        mLinkReward.haveReward = visitData.haveReward;
        mLinkReward.rewardType = visitData.rewardType;

        // The visited player's animals replace IAnimal's otherAnimals list.
        GetModule<IAnimal>().otherAnimals = visitData.animals;

        mTargetData.userId = visitData.userId;
        mTargetData.targetName = visitData.userBaseInfo.name;
        mTargetData.targetPortrait = visitData.userBaseInfo.portrait;
        mTargetData.targetLevel = visitData.userBaseInfo.level;
        // Written to the field directly, not through leftStolenCountValue, so there is no clamp to
        // zero and LeftStolenChangeEvent does not fire.
        mTargetData.leftStolenCount = visitData.leftStolenCount;
        mTargetData.haveShippingHelp = visitData.haveShippingHelp;
        mTargetData.haveValidBooth = visitData.haveValidBooth;
        mTargetData.privilegeLevel = visitData.userBaseInfo.privilegeLevel;
        mTargetData.decorationIds = visitData.targetDecorationIds;
        // An already-cached link is updated in place and reused so holders of the old reference
        // see the change; an unknown friend or recommended link is cached in its map as received.
        if (visitData.userLink != null) {
            UserLink link = null;
            if (mUserLinks.TryGetValue(visitData.userLink.id, out link)) {
                link.UpdateData(visitData.userLink);
                mTargetData.userLink = link;
            } else {
                // The lookup checks only the friend map, so a recommendation that is already
                // cached is replaced by the new object rather than updated. A link of any other
                // type is cached nowhere but still becomes the target's link.
                if (visitData.userLink.type == UserLink.TYPE_FRIEND) {
                    mUserLinks[visitData.userLink.id] = visitData.userLink;
                } else if (visitData.userLink.type == UserLink.TYPE_RECOMMEND) {
                    mUserLinkRecommends[visitData.userLink.id] = visitData.userLink;
                }
                mTargetData.userLink = visitData.userLink;
            }
        } else {
            // With no link, Open and Draw send nothing until a later visit sets one.
            mTargetData.userLink = null;
        }

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null) {
            cb();
        }
    }

    public void Open(DisplayDataCallback cb) {
        // Without a target link no request is sent and the callback is never called.
        if (mTargetData.userLink != null) {
            RequestInfo reqInfo = new RequestInfo();
            reqInfo.service = SERVICE_NAME;
            reqInfo.method = "open";
            reqInfo.args = new object[] { mTargetData.userLink.id };
            reqInfo.type = typeof(InvokeResult<UserLinkRewardData>);
            reqInfo.cb = ReplyOpen;
            reqInfo.param = cb;
            SendRequest(reqInfo);
        }
    }

    private void ReplyOpen(object data, object param) {
        DisplayData rewards = null;
        InvokeResult<UserLinkRewardData> result = data as InvokeResult<UserLinkRewardData>;
        if (result.statusCode == 0) {
            UserLinkRewardData rewardData = result.data;
            mLinkReward.haveReward = false;
            mLinkReward.requiredDiamond = rewardData.costDiamond;
            // A nonzero cost means nothing is granted. Example: costDiamond 20 stores
            // requiredDiamond 20 and calls back with (0, null); costDiamond 0 applies the balances
            // and returns the display data.
            if (mLinkReward.requiredDiamond == 0) {
                User user = GetModule<IUser>().user;
                // The reply carries absolute totals, and these setters raise change events when
                // the values differ.
                user.diamondValue = rewardData.diamond;
                user.moneyValue = rewardData.money;
                GetModule<IProp>().UpdateProp(rewardData.userProp);
				rewards = rewardData.displayData;
            }
        }
        DisplayDataCallback cb = param as DisplayDataCallback;
        if(cb != null) {
            cb(result.statusCode, rewards);
        }
    }

    public void Draw(DisplayDataCallback cb) {
        if (mTargetData.userLink != null) {
            RequestInfo reqInfo = new RequestInfo();
            reqInfo.service = SERVICE_NAME;
            reqInfo.method = "draw";
            reqInfo.args = new object[] { mTargetData.userLink.id };
            reqInfo.type = typeof(InvokeResult<UserLinkRewardData>);
            reqInfo.cb = ReplyDraw;
            reqInfo.param = cb;
            SendRequest(reqInfo);
        }
    }

    private void ReplyDraw(object data, object param) {
        DisplayData rewards = null;
        InvokeResult<UserLinkRewardData> result = data as InvokeResult<UserLinkRewardData>;
        // On success Draw updates diamonds and the prop but not money, and it leaves mLinkReward
        // unchanged.
        if (result.statusCode == 0) {
            UserLinkRewardData rewardData = result.data;
            User user = GetModule<IUser>().user;
            user.diamondValue = rewardData.diamond;
            GetModule<IProp>().UpdateProp(rewardData.userProp);
            rewards = rewardData.displayData;
        }
        DisplayDataCallback cb = param as DisplayDataCallback;
        if(cb != null) {
            cb(result.statusCode, rewards);
        }
    }

    public void ListStealer(LogicEmptyCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "listStealer";
        reqInfo.type = typeof(StealPanelData);
        reqInfo.cb = ReplyStealer;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    private void ReplyStealer(object data, object param) {
        StealPanelData stealData = data as StealPanelData;
        mStealData.leftTime = stealData.leftTime;
        mStealData.leftCount = stealData.leftCount;
        // The current list is emptied before any replacement. If the reply has stealers, the field
        // switches to the reply's list, and anyone still holding the old list sees it empty. If
        // the reply has none, the same list stays, now empty.
        mStealData.stealers.Clear();
        if (stealData.stealers != null) {
            mStealData.stealers = stealData.stealers;
        }

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null) {
            cb();
        }
    }
}
