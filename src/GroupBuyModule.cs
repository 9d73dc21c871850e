using System.Collections.Generic;

/// <summary>
/// 单个揪团购物品
/// </summary>
public class GroupBuyData
{
	/// <summary>
	/// 揪团购目标人数/天
	/// </summary>
	public int totalTarget;
	
	/// <summary>
	/// 可以揪团购码
	/// </summary>
	public List<long> relativeCodes;
	
	/// <summary>
	/// 枭团购活动项
	/// </summary>
	public ActivityItem activityItem;
	
	/// <summary>
	/// 揪团购参团者
	/// </summary>
	public List<SimpleObj> joiners;
	
	/// <summary>
	/// 中奖者
	/// </summary>
	public SimpleObj winner;
	
	/// <summary>
	/// 揪团购号码
	/// </summary>
	public long code;
}

/// <summary>
/// 揪团购参团返回数据
/// </summary>
public class GroupbuyJoinData
{
	/// <summary>
	/// 获取到的钻石
	/// </summary>
	public int diamond;
	
	/// <summary>
	/// 当前可用金额
	/// </summary>
	public int validLimit;
	public List<long> codes;
	public int totalTarget;
}

/// <summary>
/// 揪团购
/// </summary>
public class GroupBuyModule : ModuleBase, IGroupBuy
{
	private const string SERVICE_NAME = "groupBuyService";

	private List<GroupBuyData> mDatas = new List<GroupBuyData>();
	/// <summary>
	/// 揪团购信息
	/// </summary>
	public List<GroupBuyData> datas{get{return mDatas;}}	
	
	private int mValidDiamond;
	/// <summary>
	/// 当前可用钻石
	/// </summary>
	public int validDiamond{ get{return mValidDiamond;}}
	
	/// <summary>
	/// 构造函数
	/// </summary>
	/// <param name="modmgr">Modmgr.</param>
	public GroupBuyModule (ModuleManager modmgr) : base (modmgr)
	{
	}
	
	/// <summary>
	/// 获取所有揪团购
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void List(LogicEmptyCallback cb){
		// 检查是否有宠物定义
		GetModule<IAnimal>().CheckAnimalDef(ReplyListCheck, cb);
	}
	
	/// <summary>
	/// 响应检查
	/// </summary>
	/// <param name="param">Parameter.</param>
	private void ReplyListCheck(object param){
		// Runs after the pet definition check. param is the callback that was passed to List.
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "list";
	    info.type = typeof(List<GroupBuyData>);
	    info.cb = new ReplyDelegate(ReplyList);
	    info.param = param;
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应获取揪团购列表
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyList(object data, object param){
		// Replaced as a whole. It becomes null if the reply is not a list of this type.
		mDatas = data as List<GroupBuyData>;
		// 回调函数
		LogicEmptyCallback cb = param as LogicEmptyCallback;
		if(cb != null){
			cb();
		}
	}
	
	/// <summary>
	/// 揪团购，参团
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="count">Count.</param>
	/// <param name="cb">Cb.</param>
	public void Join(GroupBuyData data, int count, LogicCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "join";
	    info.args = new object[]{data.activityItem.id, count};
	    info.type = typeof(InvokeResult<GroupbuyJoinData>);
	    info.cb = new ReplyDelegate(ReplyJoin);
	    // The caller's data object travels with the request, so the reply updates that same
	    // object, and any interface holding it sees the change.
	    info.param = new object[]{cb, data, count};
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应参团
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyJoin(object data, object param){
		object[] d = param as object[];
		GroupBuyData buyData = d[1] as GroupBuyData;
		InvokeResult<GroupbuyJoinData> r = data as InvokeResult<GroupbuyJoinData>;
		if(r.statusCode == 0){
			buyData.totalTarget = r.data.totalTarget;		
			
			// 减少用户钻石
			User user = GetModule<IUser>().user;
			user.diamondValue = r.data.diamond;
			// The server's code list replaces the earlier one; it is not merged.
			buyData.relativeCodes = r.data.codes;
		}else{
			switch(r.statusCode){
			    // On the buyer limit nothing local changes; only the status reaches the callback.
			    case ErrorCode.ERR_BUYER_MAX:{
			    	// 参团上限
			    	break;
			    }
			    case StatusCode.ACTIVITY_GET_TARGET:{
			    	User user = GetModule<IUser>().user;
			    	// A diamond failure still carries data: the usable amount is stored, and
			    	// diamonds and codes are synced to the server.
			    	mValidDiamond = r.data.validLimit;
			    	user.diamondValue = r.data.diamond;
			    	buyData.relativeCodes = r.data.codes;
			    	break;
			    }
		   }
		}
	    
		// The callback runs for every status, success or failure.
		LogicCallback cb = d[0] as LogicCallback;
		if(cb != null){
			cb(r.statusCode);
		}
	}
}
