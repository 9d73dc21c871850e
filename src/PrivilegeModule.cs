/*
 * Loads privilege tiers and the player's recharge state from the server, groups each tier's drop
 * items by tier level, and works out the current tier from the recharged diamond total. Draw and
 * DrawChargeReward claim rewards; on success their replies write the returned diamond and money
 * onto the user and merge props and animals into the other modules. Draw replies hand the status
 * code to the caller's callback.
 */
using System;
using System.Collections.Generic;

public class PrivilegeData
{
    /// <summary>
    /// Bit flag inside drawChargeState; ReplyDrawChargeReward ORs it in and leaves any other bits
    /// as they were.
    /// </summary>
    public const int DRAWCHARGESTATE_DRAWED = 0x0001;

    public int drawState;
    public long chargeDiamond;
    public List<Privilege> privileges;

    public int drawChargeState;
    public List<long> chargedIds;

    /// <summary>
    /// Null until Init runs, so chargedSet returns null before then.
    /// </summary>
    private HashSet<long> mChargedSet;
    public HashSet<long> chargedSet
    {
        get
        {
            return mChargedSet;
        }
    }

    /// <summary>
    /// Rebuilds the lookup set from chargedIds; duplicate ids collapse to one entry, and a null
    /// list gives an empty set.
    /// </summary>
    public void Init()
    {
        mChargedSet = new HashSet<long>();
        if (chargedIds != null)
        {
            for (int i = 0; i < chargedIds.Count; ++i)
            {
                mChargedSet.Add(chargedIds[i]);
            }
        }
    }

}

public class Privilege
{
    public int level;
    public long targetDiamond;
    public DropGroup dropGroup;
    public int symbolId;
    public List<PrivilegeItem> items;
}

public class PrivilegeItem
{
    public const int TYPE_ADVERT = 0;  //广告
    public const int TYPE_BOOTH = 1;  //展位
    public const int TYPE_CHECKIN = 2;  //签到
    public const int TYPE_EXP = 3;  //经验
    public const int TYPE_ISLAND_FREE_ROOM = 4;  //空闲房间
    public const int TYPE_PRODUCE = 5;  //生产能力
    public const int TYPE_USERLINK = 6;  //友情链接
    public const int TYPE_PORTRAIT = 7;  //头像框
    public const int TYPE_STEAL = 8;  //偷吃次数
    public const int TYPE_MARKET = 9;  //集市
    public const int TYPE_USERLINKS = 10; //友情链接推荐次数
    public const int TYPE_INCLUDEALL = 11; //maxcount专用

    public int type;
    public int increment;
    public int target;
}

public class DropGroupDrawData
{
    public DropGroupData dropGroupData;
    public int drawState;
}


public class PrivilegeModlue : ModuleBase, IPrivilege
{
    private const string SERVICE_NAME = "privilegeService";

    /// <summary>
    /// Replaced wholesale by each list reply; a reply that is not a PrivilegeData sets it to null.
    /// </summary>
    private PrivilegeData mPrivilegeData = new PrivilegeData();
    private int mPrivilegeLevel;
    private int mSymbolId;
    /// <summary>
    /// Drop items per tier level, rebuilt on every list reply.
    /// </summary>
    private Dictionary<int, List<DropGroupItem>> mRewards = new Dictionary<int, List<DropGroupItem>>();

    public PrivilegeModlue(ModuleManager modmgr) : base (modmgr)
    {
        
    }

    public PrivilegeData privilegeData
    {
        get
        {
            return mPrivilegeData;
        }
    }

    public int privilegeLevel
    {
        get
        {
            return mPrivilegeLevel;
        }
    }

    public int symbolId
    {
        get
        {
            return mSymbolId;
        }
    }

    /// <summary>
    /// Returns null for a level that has no tier or whose drop group had no items.
    /// </summary>
    public List<DropGroupItem> GetRewards(int level)
    {
        List<DropGroupItem> items = null;
        if (mRewards.TryGetValue(level, out items))
        {
            return items;
        }

        return null;
    }

    public void List(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "list";
        info.type = typeof(PrivilegeData);
        info.cb = ReplyPrivilegeInfo;
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyPrivilegeInfo(object data, object param)
    {
        // On a null reply the method returns here without calling cb, and mPrivilegeLevel and
        // mRewards keep their old values.
        mPrivilegeData = data as PrivilegeData;
        if (mPrivilegeData == null)
        {
            return;
        }

        mPrivilegeData.Init();

        mRewards.Clear();
        List<Privilege> levels = mPrivilegeData.privileges;
        // Sorts the privileges list itself, not a copy, so the tier loop below also walks the
        // tiers in ascending level.
        levels.Sort((Privilege x, Privilege y) =>
            {
                return x.level.CompareTo(y.level);
            });
        for (int i = 0; i < levels.Count; ++i)
        {
            Privilege privilege = levels[i];
            List<DropGroupItem> items = privilege.dropGroup.items;
            for (int j = 0; j < items.Count; ++j)
            {
                DropGroupItem item = items[j];
                item.UpdateData(items[j]);
                List<DropGroupItem> rewards = null;
                // Two tiers with the same level share one reward list, with their items appended
                // in order.
                if (!mRewards.TryGetValue(privilege.level, out rewards))
                {
                    rewards = new List<DropGroupItem>();
                    mRewards[privilege.level] = rewards;
                }

                rewards.Add(item);
            }
        }

        // Picks the tier whose target band holds chargeDiamond. Example: targets 0, 100 and 500 at
        // levels 1, 2 and 3 with chargeDiamond 100; i=0 matches (0..100) and i=1 matches
        // (100..500), so the later match, level 2, wins. At or above the top target every pass
        // assigns, ending on the top level; below the first target nothing assigns and the old
        // level stays.
        for (int i = 0; i < mPrivilegeData.privileges.Count; i++)
        {
            if (mPrivilegeData.chargeDiamond >= mPrivilegeData.privileges[mPrivilegeData.privileges.Count - 1].targetDiamond)
            {
                mPrivilegeLevel = mPrivilegeData.privileges[i].level;
            }
            else
            {
                // When i is the last index the left test is already false, because the top-target
                // case is handled above, so && stops before i + 1 is read.
                if (mPrivilegeData.chargeDiamond >= mPrivilegeData.privileges[i].targetDiamond && mPrivilegeData.chargeDiamond <= mPrivilegeData.privileges[i + 1].targetDiamond)
                {
                    mPrivilegeLevel = mPrivilegeData.privileges[i].level;
                }
            }
        }

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void Draw(int level, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "draw";
        info.args = new object[] { level };
        info.type = typeof(InvokeResult<DropGroupDrawData>);
        info.cb = ReplyDrawTreasure;
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyDrawTreasure(System.Object data, System.Object param)
    {
        InvokeResult<DropGroupDrawData> result = data as InvokeResult<DropGroupDrawData>;
        if (result.statusCode == 0)
        {
            // Runs only on status 0; drawState and the user's diamond and money are overwritten
            // with the returned values, not added to.
            mPrivilegeData.drawState = result.data.drawState;
            DropGroupDrawData drawData = result.data;

            User user = this.GetModule<IUser>().user;
            user.diamondValue = result.data.dropGroupData.diamond;
            user.moneyValue = result.data.dropGroupData.money;

            if (drawData.dropGroupData.userProps != null)
            {
                // UpdateNewProps merges changed props into the existing buckets instead of
                // clearing them.
                this.GetModule<IProp>().UpdateNewProps(drawData.dropGroupData.userProps);
            }

            if (drawData.dropGroupData.animals != null)
            {
                this.GetModule<IAnimal>().UpdateAnimals(drawData.dropGroupData.animals);
            }
        }

        // The callback gets the status code on failure as well.
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }

    public void DrawChargeReward(LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "drawChargeReward";
        info.type = typeof(InvokeResult<DropGroupData>);
        info.cb = ReplyDrawChargeReward;
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyDrawChargeReward(System.Object data, System.Object param)
    {
        InvokeResult<DropGroupData> result = data as InvokeResult<DropGroupData>;
        if (result.statusCode == 0)
        {
            // Marks the charge reward as claimed locally without another list request.
            mPrivilegeData.drawChargeState |= PrivilegeData.DRAWCHARGESTATE_DRAWED;
            DropGroupData dropGroupData = result.data;

            // Writes to User.mainUser, whereas ReplyDrawTreasure writes to the user held by the
            // IUser module.
            User.mainUser.diamondValue = dropGroupData.diamond;
            User.mainUser.moneyValue = dropGroupData.money;

            if (dropGroupData.userProps != null)
            {
                this.GetModule<IProp>().UpdateNewProps(dropGroupData.userProps);
            }

            if (dropGroupData.animals != null)
            {
                this.GetModule<IAnimal>().UpdateAnimals(dropGroupData.animals);
            }
        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }
}
