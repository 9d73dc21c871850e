/*
 * Keeps the player's quests keyed by position, fetches them from the server and reports whether
 * any open quest can be submitted with the props held. Reset, expedite and diamond-cost replies
 * update the local quest that matches a position, taken from the reply or passed through the
 * request param. Submit replaces all quests and the prop store and writes the returned money,
 * diamond, experience and level onto the user. Each reply ends by calling the caller's callback.
 */
using System;
using System.Collections.Generic;

public class QuestModule : ModuleBase, IQuest
{
    private const string SERVICE_NAME = "userQuestService";

    /// <summary>
    /// Keyed by position, so of two quests with the same position only the later one is kept.
    /// </summary>
    private Dictionary<int, UserQuest> mUserQuests = new Dictionary<int, UserQuest>();

    /// <summary>
    /// Set from the list reply's activtiy flag.
    /// </summary>
    private bool mMoneyDouble;

    public QuestModule(ModuleManager modmgr) : base(modmgr)
    {

    }

    /// <summary>
    /// Builds a new list on every read, sorted by ascending position; changing that list does not
    /// change the stored quests.
    /// </summary>
    public List<UserQuest> userQuests
    {
        get
        {
            List<UserQuest> quests = new List<UserQuest>();
            foreach (UserQuest userQuest in mUserQuests.Values)
            {
                quests.Add(userQuest);
            }
            quests.Sort((UserQuest left, UserQuest right) =>
            {
                if (left.position > right.position)
                {
                    return 1;
                }
                else if (left.position == right.position)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            });
            return quests;
        }
    }

    public bool moneyDouble
    {
        get
        {
            return mMoneyDouble;
        }
    }

    /// <summary>
    /// A null list keeps the current quests; otherwise all are replaced, and each quest's
    /// requiredProps is sorted in place by prop position.
    /// </summary>
    public void UpdateAllQuest(List<UserQuest> quests)
    {
        if (quests == null)
        {
            return;
        }

        mUserQuests.Clear();
        for (int i = 0; i < quests.Count; i++)
        {
            UserQuest quest = quests[i];
            quest.requiredProps.Sort((PropHolder x, PropHolder y) =>
            {
                return x.prop.position.CompareTo(y.prop.position);
            });
            mUserQuests[quest.position] = quest;
        }
    }

    /// <summary>
    /// True when at least one quest is open and every one of its required props is held in the
    /// needed count; an open quest with no required props counts. GetProp runs with its default
    /// type, so only the general prop bucket is searched.
    /// </summary>
    public bool CheckFinished()
    {
        bool canSubmit = false;
        bool finished = true;
        long now = LogicTime.curTime.AsLong();
        // A quest is skipped while resetTime is still ahead or once a nonzero endTime has passed;
        // endTime 0 means no end. Example: at now 1000, a quest with resetTime 1200 is skipped, as
        // is one with endTime 900.
        foreach (UserQuest quest in mUserQuests.Values)
        {
            //过期的和时间写错了的不算
            if (quest.resetTime > now || (quest.endTime != 0 && now > quest.endTime))
            {
                continue;
            }

            finished = true;
            for (int i = 0; i < quest.requiredProps.Count; i++)
            {
                PropHolder holder = quest.requiredProps[i];
                UserProp prop = InstanceMng.instance.GetLogicModule<IProp>().GetProp(holder.prop.id);
                if (prop == null || prop.count < holder.count)
                {
                    finished = false;
                    break;
                }
                else
                {
                    finished = true;
                    continue;
                }
            }

            if(finished == true)
            {
                canSubmit = true;
                break;
            }
        }
        return canSubmit;
    }

    public void List(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "list";
        info.type = typeof(UserQuestListData);
        info.cb = ReplyList;
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyList(object data, object param)
    {
        UserQuestListData list = data as UserQuestListData;

        // One reply replaces both the quest set and the money-double flag.
        UpdateAllQuest(list.userQuests);
        mMoneyDouble = list.activtiy;

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void Reset(long userQuestId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "reset";
        info.args = new object[] { userQuestId };
        info.type = typeof(InvokeResult<UserQuest>);
        info.cb = ReplyReset;
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyReset(object data, object param)
    {
        InvokeResult<UserQuest> result = data as InvokeResult<UserQuest>;
        if (result.statusCode == 0)
        {
            UserQuest oldQuest = null;
            UserQuest newQuest = result.data;

            // The reply is matched to the local quest by position, not by userQuestId.
            if (mUserQuests.TryGetValue(newQuest.position, out oldQuest))
            {
                oldQuest.UpdateData(newQuest);
            }
            // Runs even when no quest matched, in which case oldQuest is null and this throws.
            oldQuest.endTime = newQuest.endTime;
        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }

    public void Submit(long userQuestId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "submit";
        info.args = new object[] { userQuestId };
        info.type = typeof(InvokeResult<QuestSubmitData>);
        info.cb = ReplySubmit;
        info.param = cb;

        SendRequest(info);
    }

    private void ReplySubmit(object data, object param)
    {
        InvokeResult<QuestSubmitData> result = data as InvokeResult<QuestSubmitData>;
        if(result.statusCode == 0)
        {
            QuestSubmitData submitData = result.data;

            // A reply without a quest list leaves the current quests, since UpdateAllQuest ignores
            // null.
            UpdateAllQuest(submitData.userQuests);

            // Money, diamond, experience and level are overwritten with the returned values.
            User user = this.GetModule<IUser>().user;
            user.moneyValue = submitData.money;
            user.diamondValue = submitData.diamond;
            user.SetExpInfo(submitData.exp, submitData.expUpgrade);
            user.levelValue = submitData.level;

            if (submitData.userProps != null)
            {
                // UpdateProps clears every bucket first, so the returned list becomes the whole
                // prop store.
                this.GetModule<IProp>().UpdateProps(submitData.userProps);
            }
        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }

    public void ExpediteReset(UserQuest quest, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "expediteReset";
        info.args = new object[] { quest.id };
        info.type = typeof(InvokeResult<ExpediteData>);
        info.cb = ReplyExpediteReset;
        // The position travels with the callback so the reply can find the local quest; index 0 is
        // the callback and index 1 the position.
        info.param = new object[] { cb, quest.position };

        SendRequest(info);
    }

    private void ReplyExpediteReset(object data, object param)
    {
        object[] pars = param as object[];
        InvokeResult<ExpediteData> result = data as InvokeResult<ExpediteData>;
        if(result.statusCode == 0)
        {
            UserQuest quest = null;
            // If no quest holds that position, only the diamond value is updated.
            if (mUserQuests.TryGetValue((int)pars[1], out quest))
            {
                quest.UpdateData(result.data.userQuest);
            }

            User user = this.GetModule<IUser>().user;
            user.diamondValue = result.data.diamond;
        }

        LogicCallback cb = pars[0] as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }

    public void GetRequiredDiamond(UserQuest quest, LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getRequiredDiamond";
        info.args = new object[] { quest.id };
        info.type = typeof(int);
        info.cb = ReplyGetRequiredDiamond;
        info.param = new object[] { cb, quest.position };

        SendRequest(info);
    }

    private void ReplyGetRequiredDiamond(object data, object param)
    {
        object[] pars = param as object[];

        UserQuest quest = null;
        if (mUserQuests.TryGetValue((int)pars[1], out quest))
        {
            // The reply is a bare int, unboxed and stored as the quest's fillDiamond.
            quest.fillDiamond = (int)data;
        }

        // The callback takes no status and runs whether or not a quest matched.
        LogicEmptyCallback cb = pars[0] as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }
}
