/*
 * Drives the chest draw screen against chestService. Fetching panel data first goes through the
 * animal module's CheckAnimalDef, and both kinds of draw first take the order module's
 * GetOrderLock. Each of these hands control back to a private continuation that sends the actual
 * request, with the caller's callback threaded through as param. Successful draws overwrite the
 * user's diamond and money, merge returned props and animals, and return the display list to the
 * caller.
 */
using System.Collections.Generic;

public class ChestPanelData
{
    public List<string> propIcons;
    public int diamonPerDiamond;
    public int diamonRepeatDiamond;
    public bool free;

    /// <summary>
    /// Copies every field from another instance, so the chestData object handed out stays the same
    /// object. propIcons is shared by reference, not copied.
    /// </summary>
    public void UpdateData(ChestPanelData data)
    {
        propIcons = data.propIcons;
        diamonPerDiamond = data.diamonPerDiamond;
        diamonRepeatDiamond = data.diamonRepeatDiamond;
        free = data.free;
    }
}

public class ChestModule : ModuleBase, IChest
{
    const string SERVICE_NAME = "chestService";
    ChestPanelData mChestData = new ChestPanelData();

    public ChestModule(ModuleManager modmgr)
        : base(modmgr)
    {
    }

    #region IChest implementation

    public ChestPanelData chestData { get { return mChestData; } }

    public string CheckPrize()
    {
        return string.Empty;
    }

    public void GetPanelData(LogicEmptyCallback cb)
    {
        // ReplyListCheck runs as the continuation and receives cb as its param.
        GetModule<IAnimal>().CheckAnimalDef(ReplyListCheck, cb);
    }

    void ReplyListCheck(object param)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getPanelData";
        info.type = typeof(ChestPanelData);
        info.cb = ReplyGetPanelData;
        info.param = param;
        SendRequest(info);
    }

    void ReplyGetPanelData(object data, object param)
    {
        mChestData.UpdateData(data as ChestPanelData);
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void RepeatDraw(DisplayDataListCallback cb)
    {
        // The request is sent only once the order lock hands control to ReplyRepeatDrawOrder.
        GetModule<IOrder>().GetOrderLock(ReplyRepeatDrawOrder, cb);
    }

    void ReplyRepeatDrawOrder(object param)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "repeatDraw";
        info.type = typeof(InvokeResult<DropGroupData>);
        info.cb = ReplyRepeatDraw;
        info.param = param;
        SendRequest(info);
    }

    void ReplyRepeatDraw(object data, object param)
    {
        InvokeResult<DropGroupData> hd = data as InvokeResult<DropGroupData>;
        // Stays null on a failed status, so the callback gets the status code with no display
        // data.
        List<DisplayData> displayDatas = null;
        if (hd.statusCode == 0)
        {
            DropGroupData dd = hd.data;
            User user = GetModule<IUser>().user;
            // Balances are replaced with the server's totals, not adjusted by a difference.
            user.diamondValue = dd.diamond;
            user.moneyValue = dd.money;

            // Props and animals are merged only when the reply includes them.
            if (dd.userProps != null)
            {
                GetModule<IProp>().UpdateNewProps(dd.userProps);
            }
            if (dd.animals != null)
            {
                GetModule<IAnimal>().UpdateAnimals(dd.animals);
            }
            displayDatas = dd.displayDatas;
        }

        DisplayDataListCallback cb = param as DisplayDataListCallback;
        if (cb != null)
        {
            cb(hd.statusCode, displayDatas);
        }
    }

    public void Draw(DisplayDataListCallback cb)
    {
        GetModule<IOrder>().GetOrderLock(ReplyDrawOrder, cb);
    }

    void ReplyDrawOrder(object param)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "draw";
        info.type = typeof(InvokeResult<DropGroupData>);
        info.cb = ReplyDraw;
        info.param = param;
        SendRequest(info);
    }

    void ReplyDraw(object data, object param)
    {
        InvokeResult<DropGroupData> hd = data as InvokeResult<DropGroupData>;
        List<DisplayData> displayDatas = null;
        if (hd.statusCode == 0)
        {
            DropGroupData dd = hd.data;
            User user = GetModule<IUser>().user;
            user.diamondValue = dd.diamond;
            user.moneyValue = dd.money;

            if (dd.userProps != null)
            {
                GetModule<IProp>().UpdateNewProps(dd.userProps);
            }
            if (dd.animals != null)
            {
                GetModule<IAnimal>().UpdateAnimals(dd.animals);
            }

            // Only the single draw clears the free flag; a repeat draw leaves it unchanged.
            mChestData.free = false;

            displayDatas = dd.displayDatas;
        }

        DisplayDataListCallback cb = param as DisplayDataListCallback;
        if (cb != null)
        {
            cb(hd.statusCode, displayDatas);
        }
    }

    #endregion
}
