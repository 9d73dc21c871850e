/*
 * Keeps the level reward list from levelRewardService and copies the drops of its first four
 * entries into four separate lists. List fetches the rewards. Draw claims one drop item at a
 * level, and its reply applies the money, diamond, level, experience, prop and animal changes
 * before rebuilding the same state from the returned remaining rewards. Both replies share the
 * rebuild steps, so nextLevel and reward01 to reward04 follow the newest non-null list received.
 */
using System.Collections.Generic;
using UnityEngine;


public class LevelRewardModule : ModuleBase, ILevelReward
{
    /// <summary>
    /// Level of the first reward entry received, or 0 when the list is null or empty; the public
    /// setter lets callers overwrite it until the next reply.
    /// </summary>
    private int mNextLevel;
    private List<LevelReward> mLevelReward = new List<LevelReward>();

    /// <summary>
    /// Copies of the drop items of entries 0 to 3 of mLevelReward, one list per position; entries
    /// past index 3 are not copied anywhere.
    /// </summary>
    private List<DropGroupItem> mReward01 = new List<DropGroupItem>();
    private List<DropGroupItem> mReward02 = new List<DropGroupItem>();
    private List<DropGroupItem> mReward03 = new List<DropGroupItem>();
    private List<DropGroupItem> mReward04 = new List<DropGroupItem>();

    private const string SERVICE_NAME = "levelRewardService";

    #region 接口
    public List<LevelReward> levelReward
    {
        get { return mLevelReward; }
    }

    public List<DropGroupItem> reward01
    {
        get { return mReward01; }
    }

    public List<DropGroupItem> reward02
    {
        get { return mReward02; }
    }

    public List<DropGroupItem> reward03
    {
        get { return mReward03; }
    }

    public List<DropGroupItem> reward04
    {
        get { return mReward04; }
    }

    public int nextLevel
    {
        get { return mNextLevel; }
        set { mNextLevel = value; }
    }
    #endregion

    public LevelRewardModule(ModuleManager modmgr) : base(modmgr)
    {
    }

    /// <summary>
    /// 领取列表
    /// </summary>
    public void List(LogicEmptyCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "list";
        rinf.type = typeof(List<LevelReward>);
        rinf.cb = ReplyLevelRewardType;
        rinf.param = cb;
        this.SendRequest(rinf);
    }

    //获取列表回复
    private void ReplyLevelRewardType(object data, object param)
    {
        // as yields null for a reply that is not a List<LevelReward>, and that null takes the
        // early return below.
        mLevelReward = data as List<LevelReward>;

        if (mLevelReward == null)
        {
            mNextLevel = 0;
            return;
        }

        // Example: levels 5, 10, 15 received in that order give nextLevel 5; the order as received
        // decides, because nothing is sorted here.
        mNextLevel = mLevelReward.Count > 0 ? mLevelReward[0].level : 0;

        // Cleared before refilling so repeated replies do not pile up items.
        mReward01.Clear();
        mReward02.Clear();
        mReward03.Clear();
        mReward04.Clear();

        for (int i = 0; i < mLevelReward.Count; i++)
        {
            if (i == 0)
            {
                List<DropGroupItem> list01 = mLevelReward[i].dropGroup.items;
                for (int j = 0; j < list01.Count; j++)
                {
                    // Each entry is a new DropGroupItem filled by UpdateData, so the reward lists
                    // hold their own item objects rather than those in mLevelReward.
                    DropGroupItem item = new DropGroupItem();
                    item.UpdateData(list01[j]);
                    mReward01.Add(item);
                }
            }
            else if (i == 1)
            {
                List<DropGroupItem> list02 = mLevelReward[i].dropGroup.items;
                for (int j = 0; j < list02.Count; j++)
                {
                    DropGroupItem item = new DropGroupItem();
                    item.UpdateData(list02[j]);
                    mReward02.Add(item);
                }
            }
            else if (i == 2)
            {
                List<DropGroupItem> list03 = mLevelReward[i].dropGroup.items;
                for (int j = 0; j < list03.Count; j++)
                {
                    DropGroupItem item = new DropGroupItem();
                    item.UpdateData(list03[j]);
                    mReward03.Add(item);
                }
            }
            else if (i == 3)
            {
                List<DropGroupItem> list04 = mLevelReward[i].dropGroup.items;
                for (int j = 0; j < list04.Count; j++)
                {
                    DropGroupItem item = new DropGroupItem();
                    item.UpdateData(list04[j]);
                    mReward04.Add(item);
                }
            }
        }

        LogicEmptyCallback emptyCall = param as LogicEmptyCallback;
        if (emptyCall != null)
        {
            emptyCall.Invoke();
        }
    }

    // 领取等级奖励
    public void Draw(int level, long dropGroupItemId, LogicCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "draw";
        // The server receives both the level and the chosen drop item id.
        rinf.args = new object[] { level, dropGroupItemId };
        rinf.type = typeof(InvokeResult<LevelRewardDrawData>);
        rinf.cb = ReplyDrawTreasure;
        rinf.param = cb;
        this.SendRequest(rinf);
    }

    private void ReplyDrawTreasure(object data, object param)
    {
        InvokeResult<LevelRewardDrawData> result = data as InvokeResult<LevelRewardDrawData>;
        if (result.statusCode == 0)
        {
            DropGroupData dropGroupData = result.data.dropGroupData;
            User user = this.GetModule<IUser>().user;
            // User values are overwritten with the totals in dropGroupData before the reward list
            // is replaced.
            user.moneyValue = dropGroupData.money;
            user.diamondValue = dropGroupData.diamond;
            user.levelValue = dropGroupData.level;
            user.SetExpInfo(dropGroupData.exp, dropGroupData.expUpgrade);

            // Props and animals are forwarded only when the reply contains them.
            if(dropGroupData.userProps != null)
            {
                this.GetModule<IProp>().UpdateNewProps(dropGroupData.userProps);
            }
            if(dropGroupData.animals != null)
            {
                this.GetModule<IAnimal>().UpdateAnimals(dropGroupData.animals);
            }

            // The reply carries the remaining rewards; the rebuild below matches
            // ReplyLevelRewardType, so a change to one should be made in both.
            mLevelReward = result.data.levelRewards;
            if (mLevelReward == null)
            {
                mNextLevel = 0;
            }
            else
            {
                mNextLevel = mLevelReward.Count > 0 ? mLevelReward[0].level : 0;

                mReward01.Clear();
                mReward02.Clear();
                mReward03.Clear();
                mReward04.Clear();

                for (int i = 0; i < mLevelReward.Count; i++)
                {
                    if (i == 0)
                    {
                        List<DropGroupItem> list01 = mLevelReward[i].dropGroup.items;
                        for (int j = 0; j < list01.Count; j++)
                        {
                            DropGroupItem item = new DropGroupItem();
                            item.UpdateData(list01[j]);
                            mReward01.Add(item);
                        }
                    }
                    else if (i == 1)
                    {
                        List<DropGroupItem> list02 = mLevelReward[i].dropGroup.items;
                        for (int j = 0; j < list02.Count; j++)
                        {
                            DropGroupItem item = new DropGroupItem();
                            item.UpdateData(list02[j]);
                            mReward02.Add(item);
                        }
                    }
                    else if (i == 2)
                    {
                        List<DropGroupItem> list03 = mLevelReward[i].dropGroup.items;
                        for (int j = 0; j < list03.Count; j++)
                        {
                            DropGroupItem item = new DropGroupItem();
                            item.UpdateData(list03[j]);
                            mReward03.Add(item);
                        }
                    }
                    else if (i == 3)
                    {
                        List<DropGroupItem> list04 = mLevelReward[i].dropGroup.items;
                        for (int j = 0; j < list04.Count; j++)
                        {
                            DropGroupItem item = new DropGroupItem();
                            item.UpdateData(list04[j]);
                            mReward04.Add(item);
                        }
                    }
                }
            }
        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            // Called with the status code whether or not the draw succeeded.
            cb.Invoke(result.statusCode);
        }
    }
}
