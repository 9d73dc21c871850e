/*
 * Asks the server for an order lock and, when the reply arrives, calls the given callback with the
 * caller's own param; the reply body is ignored.
 */
using System;

public class OrderModule : ModuleBase, IOrder
{
    private const string SERVICE_NAME = "orderLockService";

    public OrderModule(ModuleManager modmgr) : base(modmgr)
    {

    }

    public void GetOrderLock(SimpleCall cb, System.Object param)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "getOrderLock";
        info.type = typeof(void);
        info.cb = ReplyGetOrderLock;
        // Both values travel together in one array and are unpacked by index in ReplyGetOrderLock.
        info.param = new System.Object[] { cb, param };

        this.SendRequest(info);
    }

    private void ReplyGetOrderLock(System.Object data, System.Object param)
    {
        System.Object[] pars = param as System.Object[];
        SimpleCall cb = pars[0] as SimpleCall;
        if (cb != null)
        {
            cb(pars[1]);
        }
    }
}
