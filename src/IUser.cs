using System.Collections.Generic;

/// <summary>
/// User service; functionName is an int code used by both CheckFunction and GetFunctionLevel.
/// </summary>
public interface IUser
{
	// 用户本人
	User user { get; set; }

	// 好感度提示
	List<LevelUpTip> levelUpTips { get; set; }

	// 初始化数据
	void InitFunctionLevelData (List<FunctionLevelData> datas);

	// 检查等级
	bool CheckFunction (int functionName);

	// 查询某个功能的等级
	int GetFunctionLevel (int functionName);

	// 根据bottomModel和user初始化TD
	void InitTD ();

	// 玩家第一次进入游戏时填名字
	void Name (string name, LogicEmptyCallback cb);

	// 请求好感度升级提示
	void ListTips (LogicEmptyCallback cb);

	// 做过引导的步骤
	// 在启动游戏的时候第一次获取用户信息的时候更新
	// 在玩家手动设置步骤之后更新本地数据，在下一个启动时更新
	void UpdateGuide (long step);
}
