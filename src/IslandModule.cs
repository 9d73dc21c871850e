/// <summary>
/// Sends capacity upgrades to islandService. On success the reply writes the new capacity through
/// capacityVaule, so listeners hear of it, and writes the server's money and diamond totals to the
/// user.
/// </summary>
public class IslandModule : ModuleBase , IIsland
{
    Island mIsland;
    private const string SERVICE_NAME = "islandService";
    public Island island
    {
        get
        {
            return mIsland;
        }
        set
        {
            mIsland = value;
        }
    }



    public IslandModule(ModuleManager modmgr) : base(modmgr)
    {
    }

    #region Capacity升级
    public void UpgradeCapacity(int type, LogicCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "upgradeCapacity";
        rinf.args = new object[] { type };
        rinf.type = typeof(InvokeResult<IslandCapacityData>);
        rinf.cb = new ReplyDelegate(ReplyUpgradeCapacity);
        rinf.param = cb;
        this.SendRequest(rinf);
    }

    /// <summary>
    /// mIsland must be set through the island property before a successful reply arrives, because
    /// it is dereferenced here. The callback gets the status code on success or failure.
    /// </summary>
    private void ReplyUpgradeCapacity(object data, object param)
    {
        InvokeResult<IslandCapacityData> result = data as InvokeResult<IslandCapacityData>;
        if (result.statusCode == 0)
        {
            IslandCapacityData islandData = result.data;
            mIsland.capacityVaule = islandData.capacity;
            mIsland.capacityRule = islandData.capacityRule;
            User user = this.GetModule<IUser>().user;
            user.moneyValue = islandData.money;
            user.diamondValue = islandData.diamond;

        }

        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(result.statusCode);
        }
    }
    #endregion
}
