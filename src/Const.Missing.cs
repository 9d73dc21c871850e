/// <summary>
/// Types of ActivityItem rows in the daily report: OPEN_MODULE rows fill the shortcut icons,
/// OPEN_UI rows are the chest thresholds, and only types above OPEN_UI are listed as tasks.
/// </summary>
public static class ActivityEventType
{
	public const int OPEN_MODULE = -1; // 功能入口
	public const int OPEN_UI = 0; // 宝箱阈值
}

/// <summary>
/// Desc ids of the market and mix item labels; the ids are the ones the market and quest panels
/// show for the same labels.
/// </summary>
public static class Desc
{
	public enum Market
	{
		RE_XIAO = 70015, // 热销
		JIA_GE = 70016, // 价格
		ZHONG_LIANG = 70014, // 重量
		TE_SHU_PIN_ZHONG = 70021, // 特殊品种
		KAI_QI_JI_BI = 70007, // 开启等级
		KAI_QI_PRI = 70007, // 开启特权
	}

	public enum Mix
	{
		XIN = 60009, // 新
		XIAN_SHI = 60010, // 限时
	}
}

/// <summary>
/// Desc ids of the fishing panel: STR_FISHING_n is 410000 + n.
/// </summary>
public enum DESC
{
	STR_FISHING_01 = 410001,
	STR_FISHING_02 = 410002,
	STR_FISHING_03 = 410003,
	STR_FISHING_04 = 410004,
	STR_FISHING_06 = 410006,
	STR_FISHING_07 = 410007,
	STR_FISHING_08 = 410008,
	STR_FISHING_09 = 410009,
	STR_FISHING_18 = 410018,
	STR_QUEST_7 = 60011, // 道具分享
}

/// <summary>
/// Group-buy join result for the per-player entry limit (GroupBuyItem.OnJoin's notice code 3).
/// </summary>
public static class ErrorCode
{
	public const int ERR_BUYER_MAX = 3; // 参团上限
}

/// <summary>
/// Index into PropMixRule.inputs: a fragment recipe has its fragment first.
/// </summary>
public enum PropMix
{
	FRAGMENT_INDEX = 0,
}
