/*
 * Fetches the ranking list at most once per day: the reply's last entry is taken out as the
 * player's own rank, and the refresh time moves to the next midnight.
 */
using System;
using System.Collections.Generic;

public class UserRank
{
    public const int MAX_RESULT = 10000;

    public long userId;
    public int value;
	public int index;
    public int change;
    public int level;
    public UserBaseInfo userBaseInfo;
}

public class RankModule : ModuleBase, IRank
{
    private const string SERVICE_NAME = "userRankService";

    private List<UserRank> mRanks = new List<UserRank>();
    private UserRank mSelfRank;
    private long mNextFreshTime;

    public RankModule(ModuleManager modmgr) : base(modmgr)
    {
        
    }

    public List<UserRank> ranks
    {
        get
        {
            return mRanks;
        }
    }

    public UserRank selfRank
    {
        get
        {
            return mSelfRank;
        }
    }

    public void List(LogicEmptyCallback cb)
    {
        // Requests only when the current time is past mNextFreshTime by more than
        // DELTA_TIME_THRESHOLD; otherwise cb runs with the cached ranks.
        if ((LogicTime.curTime.AsLong() - mNextFreshTime) > LogicTime.DELTA_TIME_THRESHOLD)
        {
            RequestInfo info = new RequestInfo();
            info.service = SERVICE_NAME;
            info.method = "list";
            info.type = typeof(List<UserRank>);
            info.cb = ReplyList;
            info.param = cb;

            SendRequest(info);
        }
        else
        {
            cb();
        }
    }

    private void ReplyList(object data, object param)
    {
        List<UserRank> ranks = data as List<UserRank>;
        if (ranks != null)
        {
            mRanks = ranks;
            // The final element is the player's own entry, so after removal ranks holds only the
            // others.
            mSelfRank = mRanks[mRanks.Count - 1];
            mRanks.RemoveAt(mRanks.Count - 1);
        }

        // Midnight of the current day plus one day, so a reply at 15:30 sets the next refresh to
        // 00:00 of the following day. A null reply leaves mNextFreshTime alone, and the next List
        // call requests again.
        DateTime now = new DateTime(LogicTime.curTime.dTime.Year, LogicTime.curTime.dTime.Month, LogicTime.curTime.dTime.Day);
        time_t nextDay = new time_t(now.AddDays(1));

        if (ranks != null)
        {
            mNextFreshTime = nextDay.AsLong();
        }
        
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }
}
