/*
 * Loads the fishing-food entries of the special-market service by requesting listByType with
 * MARKETTYPE_FISHING_FOOD, and caches the reply as fishFood.
 */
using System.Collections.Generic;

public class SpecialMarketModule : ModuleBase, ISpecialMarket
{
    private const string SERVICE_NAME = "specialMarketService";

    private List<SpecialMarket> mFishFood = new List<SpecialMarket>();

    public SpecialMarketModule(ModuleManager modmgr)
        : base(modmgr)
    {

    }

    public List<SpecialMarket> fishFood { get { return mFishFood; } }

    /// <summary>
    /// A request is sent on every call, with no time throttling.
    /// </summary>
    public void ListFishFood(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "listByType";
        info.args = new object[] { SpecialMarket.MARKETTYPE_FISHING_FOOD };
        info.type = typeof(List<SpecialMarket>);
        info.cb = new ReplyDelegate(ReplyFishFood);
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyFishFood(object data, object param)
    {
        // The cached list is replaced on every reply, and the callback gets no status.
        mFishFood = (List<SpecialMarket>)data;

        LogicEmptyCallback callback = param as LogicEmptyCallback;
        if (callback != null)
        {
            callback();
        }
    }
}
