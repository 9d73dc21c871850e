/// <summary>
/// Declares the config and main-panel callbacks alongside the system interface. That interface
/// holds the system config and main panel data, checks login and hidden functions without
/// callbacks, and fetches config, the main panel, system time and startup data through callbacks.
/// </summary>
public delegate void GetConfigCallback (SystemConfig cfg);

public delegate void InitMainPanelCallback (MainPanelData data);

public interface ISystem
{
	SystemConfig sysCfg { get; }

	// 获得某个页面数据，邮件，排名，商品市场，合购榜，装饰市场，任务，许可证，摊位
	// type （0~9）
	MainPanelData mainPanelData { get; }

	// 检查登录
	bool CheckLogin ();

	// 清空强制刷新开关，如：
	// 同一个接口的服务器错误，在不同的界面调用不会显示错误弹窗
	// 游戏启动后登出，用户状态异常，不停尝试重新登录不出现提示弹窗
	void ForceRefresh ();

	// 检查功能是否被隐藏，只检查当前版本的功能是否已经维护还是没开
	// 不检查功能是否升级了
	bool CheckFunctionHidden (int func);

	// 根据渠道获取配置文件
	void GetConfigByChannel (GetConfigCallback cb);

	// 根据设定文件，获取对应资源，并初始化资源下载
	void GetConfig (GetConfigCallback cb);

	// 根据activityId获取主界面所有数据
	void InitMainPanel (InitMainPanelCallback cb);

	// 检查时间
	void GetSystemTime (LogicEmptyCallback cb);

	// 提交设备token
	// 用户第一次登录之后调用一次即可，如果玩家切换账户（容易混乱）时不用重新调用
	void GetSimpleStartupData (string deviceId, string deviceToken, int platform, string language, LogicCallback cb);
	/// <summary>
	/// Same as GetSimpleStartupData, but it also takes a bindId between deviceId and deviceToken.
	/// </summary>
	void GetSimpleStartupDataByBindId (string deviceId, string bindId, string deviceToken, int platform, string language, LogicCallback cb);
}
