/*
 * Fetches and claims achievement records through the achievement service. List replaces the cached
 * records that the achieve property exposes. Draw claims one step of a record, and its reply sets
 * the user's diamonds, updates that record and forces a system refresh before passing on the
 * status code. Each request carries the caller's callback in its param so that the reply handler
 * can invoke it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchieveModule : ModuleBase, IAchieve
{
    private const string SERVICE_NAME = "achieveService";

    private List<AchieveRecord> mAchieve = new List<AchieveRecord>();

    public AchieveModule(ModuleManager modmgr) : base(modmgr)
    {
    }

    public List<AchieveRecord> achieve
    {
        get
        {
            return mAchieve;
        }
    }

    public void List(LogicEmptyCallback cb)
    {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "list";
        reqInfo.type = typeof(List<AchieveRecord>);
        reqInfo.cb = ReplyAchieveType;
        reqInfo.param = cb;
        SendRequest(reqInfo);
    }

    private void ReplyAchieveType(object data, object param)
    {
		// The cache is replaced even when the reply is not a list of records. It then becomes
		// null, and the callback is not called.
		mAchieve =  data as List<AchieveRecord>;
		if (null == mAchieve)
		{
			return;
		}

		LogicEmptyCallback cb = param as LogicEmptyCallback;
		if (null != cb)
		{
			cb();
		}
    }

	public void Draw(AchieveRecord data, int step, LogicCallback cb)
    {
		RequestInfo reqInfo = new RequestInfo();
		reqInfo.service = SERVICE_NAME;
		reqInfo.method = "draw";
		reqInfo.args = new object[]{data.achieve.id, step};
		reqInfo.type = typeof(InvokeResult<AchieveData>);
		reqInfo.cb = ReplyDrawTreasure;
		// ReplyDrawTreasure reads these back by position: the callback at index 0 and the claimed
		// record at index 1.
		reqInfo.param = new object[]{cb, data};
		SendRequest(reqInfo);
    }
	private void ReplyDrawTreasure(object data, object param)
	{
		object[] objParam = (object[])param;
		
		InvokeResult<AchieveData> iData = data as InvokeResult<AchieveData>;
		if (0 == iData.statusCode)
		{
			var user = this.GetModule<IUser>().user;
			user.diamondValue = iData.data.diamond;

			var record = (AchieveRecord)objParam[1];
			record.UpdateData(iData.data.record);
			this.GetModule<ISystem>().ForceRefresh();
		}
		
		LogicCallback cb = objParam[0] as LogicCallback;
		if (null != cb)
			cb(iData.statusCode);
	}
}
