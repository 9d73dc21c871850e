/// <summary>
/// Gathers a collectible prop through gatherService. Get caches the current activity item. Submit
/// sends a count; on success it overwrites the user's money, diamond, level and experience and sets
/// the stored count of the prop that the cached item names.
/// </summary>
public class CollectModule : ModuleBase, ICollect
{
    const string SERVICE_NAME = "gatherService";
    private ActivityItem mActivityItem = new ActivityItem();

    public CollectModule(ModuleManager modmgr)
        : base(modmgr)
    {
    }

    #region implemented abstract members of ICollect

    public ActivityItem activityItem { get { return mActivityItem; } }

    public void Get(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "get";
        info.type = typeof(ActivityItem);
        info.cb = ReplyCollectId;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyCollectId(object data, object param)
    {
        // Overwritten with whatever Get returns, null included; Submit reads its prop afterwards.
        mActivityItem = data as ActivityItem;
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void Submit(int count, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "submit";
        info.args = new object[]{ count };
        info.type = typeof(InvokeResult<GatherData>);
        info.cb = ReplyCollectTreasure;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyCollectTreasure(object data, object param)
    {
        InvokeResult<GatherData> hd = data as InvokeResult<GatherData>;
        if (hd.statusCode == 0)
        {
            User user = GetModule<IUser>().user;
            user.moneyValue = hd.data.money;
            user.diamondValue = hd.data.diamond;
            user.SetExpInfo(hd.data.exp, hd.data.expUpgrade);
            user.levelValue = hd.data.level;
            // Looks up the prop by the cached item's prop id across all prop types. If the player
            // has no such prop yet, the count from the reply is not stored anywhere.
            UserProp prop = GetModule<IProp>().GetProp(mActivityItem.prop.id, Prop.TYPE_ALL);
            if (prop != null)
            {
                prop.count = hd.data.count;
            }
        }
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(hd.statusCode);
        }
    }

    #endregion
}
