/// <summary>
/// 合宠模块
/// </summary>
public class FusionModule : ModuleBase, IFusion
{
	/// <summary>
	/// Every request from this module goes to this service. Each public method sets its own method
	/// name and reply handler on that service.
	/// </summary>
	private const string SERVICE_NAME = "fusionService";
	
	/// <summary>
	/// This stays null until ReplyInitData stores a reply. ReplyCreateFusion writes into its record
	/// field, so InitData has to complete before a create reply arrives.
	/// </summary>
	private FusionData mFusionData = null;
	/// <summary>
	/// 合宠信息
	/// </summary>
	public FusionData fusionData{ get { return mFusionData; }}
	
	private FusionTipData mFusionTipData = null;
	/// <summary>
	/// 合宠提示信息
	/// </summary>
	public FusionTipData fusionTipData{ get { return mFusionTipData; }}
	
	/// <summary>
	/// Holds the icon of the latest fusion outcome until it is read. The init, expedite and
	/// get-result replies all overwrite it.
	/// </summary>
	private string mLastResult = string.Empty;
	/// <summary>
	/// Reads once. It returns the pending icon and empties the field, so a second call returns null
	/// until another reply sets it. An empty icon is also reported as null.
	/// </summary>
	public string GetLastResult(){
		if(!string.IsNullOrEmpty(mLastResult)){
			string result = mLastResult;
			mLastResult = string.Empty;
			return result;
		}
		return null;
	}
	
	/// <summary>
	/// 构造函数
	/// </summary>
	/// <param name="modmgr">Modmgr.</param>
	public FusionModule (ModuleManager modmgr) : base (modmgr)
	{
	}
	
	/// <summary>
	/// 初始化数据
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void InitData(LogicEmptyCallback cb){
		// SendRequest hands info.param back to the reply handler as its second argument. That is
		// how the caller's callback reaches ReplyInitData.
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "initData";
	    info.type = typeof(FusionData);
	    info.cb = new ReplyDelegate(ReplyInitData);
	    info.param = cb;
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应初始化数据
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyInitData(object data, object param){
		// The reply replaces the cached fusion data as a whole, and no status code is checked.
		mFusionData = (FusionData)data;
		// 最新一次的结果
		mLastResult = mFusionData.icon;
		// 如果上次有新获得的宠物,需要展示界面
		if(mFusionData.animal != null){
			// The pet from the last fusion goes to the pet module.
			GetModule<IAnimal>().AddAnimal(mFusionData.animal);
		}
		
		// The callback runs only after the cache and last result are updated, so it can already
		// read fusionData and GetLastResult.
		LogicEmptyCallback cb = (LogicEmptyCallback)param;
		if(cb != null){
			cb();
		}
	}
	
	/// <summary>
	/// 加速
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void Expdite(LogicCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "expdite";
	    // The reply is wrapped in InvokeResult. Every handler in this module treats statusCode 0
	    // as success.
	    info.type = typeof(InvokeResult<FusionExpditeData>);
	    info.cb = new ReplyDelegate(ReplyExpedite);
	    info.param = cb;
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应加速
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyExpedite(object data, object param){
		InvokeResult<FusionExpditeData> r = (InvokeResult<FusionExpditeData>)data;
		// On a non-zero status nothing cached or on the user changes, but the callback still
		// receives the code.
		if(r.statusCode == 0){
			FusionExpditeData d = r.data;
			// The server sends the diamond balance left after the action. It is assigned as is,
			// not subtracted locally.
			User.mainUser.diamondValue = d.diamond;
			mLastResult = d.icon;
			if(d.animal != null){
			    GetModule<IAnimal>().AddAnimal(d.animal);
			}
		}
		LogicCallback cb = (LogicCallback)param;
		if(cb != null){
			cb(r.statusCode);
		}
	}
	
	/// <summary>
	/// 创建
	/// </summary>
	public void CreateFusion(long propId1, long propId2, long propId3, LogicCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "createFusion";
	    // The three prop ids go to the service in this order. Prepare sends the same three-id
	    // shape.
	    info.args = new object[]{propId1, propId2, propId3};
	    info.type = typeof(InvokeResult<FusionCreateData>);
	    info.cb = new ReplyDelegate(ReplyCreateFusion);
	    info.param = cb;
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应创建
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyCreateFusion(object data, object param){
		InvokeResult<FusionCreateData> r = (InvokeResult<FusionCreateData>)data;
		if(r.statusCode == 0){
			FusionCreateData d = r.data;
			// money is the balance after the creation cost, as sent by the server.
			User.mainUser.moneyValue = d.money;
			if(d.userProps != null){
				GetModule<IProp>().UpdateProps(d.userProps);
			}
			// Only the record is replaced. The other cached fusion fields and the last result stay
			// as they were.
			mFusionData.record = d.fusionRecord;
		}
		
		LogicCallback cb = (LogicCallback)param;
		if(cb != null){
			cb(r.statusCode);
		}
	}
	
	/// <summary>
	/// 准备查看
	/// </summary>
	public void Prepare(long propId1, long propId2, long propId3, LogicEmptyCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "prepare";
	    info.args = new object[]{propId1, propId2, propId3};
	    info.type = typeof(FusionTipData);
	    info.cb = new ReplyDelegate(ReplyPrepare);
	    info.param = cb;
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应查看
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyPrepare(object data, object param){
		// Each prepare reply replaces the tip data. The reply is not wrapped, so there is no
		// status code to check.
		mFusionTipData = (FusionTipData)data;
		
		LogicEmptyCallback cb = (LogicEmptyCallback)param;
		if(cb != null){
			cb();
		}
	}
	
	/// <summary>
	/// 获取结果
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void GetResult(LogicCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "getResult";
	    info.type = typeof(InvokeResult<FusionResultData>);
	    info.cb = new ReplyDelegate(ReplyGetResult);
	    info.param = cb;
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应获取结果
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyGetResult(object data, object param){
		InvokeResult<FusionResultData> r = (InvokeResult<FusionResultData>)data;
		if(r.statusCode == 0){
			FusionResultData d = r.data;
			mLastResult = d.icon;
			if(d.animal != null){
				GetModule<IAnimal>().AddAnimal(d.animal);
			}
			// Only a successful result, after the new pet is stored, asks the system module to
			// refresh.
			GetModule<ISystem>().ForceRefresh();
		}
		
		LogicCallback cb = (LogicCallback)param;
		if(cb != null){
			cb(r.statusCode);
		}
	}
}
