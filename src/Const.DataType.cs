/// <summary>
/// Values are sent as account type codes; 6 to 10 are unused, and new platforms take the slots from
/// TYPE1 = 11 upward.
/// </summary>
public enum AccountType
{
	ANONYMOUS = 0, // 匿名账户
	REGISTERED = 1, // 普通注册账户

	// 社交媒体
	SINA_WEIBO = 2, // 新浪微博
	QQ = 3, // QQ
	QQ_WEIBO = 4, //QQ微博

	// 第三方平台账户
	ND91 = 5,//91平台账户

	//新平台账户就在这里添加
	TYPE1 = 11,
	TYPE2 = 12,
	TYPE3 = 13,
	TYPE4 = 14,
	TYPE5 = 15,
	TYPE6 = 16,
	TYPE7 = 17,
	TYPE8 = 18,
	TYPE9 = 19,
	TYPE10 = 20,
}

public enum AnimalAction
{
	WALK = 0, //行走
	IDLE, //待机
	ACT,//动作
	EAT,//吃
}

public enum BuildType
{
	BT_CHEST = 0, //宝箱
	BT_QUEST = 1, //任务
	BT_ADVERT = 2, //广告
	BT_BOOTH = 3, //摊位
	BT_STEAL = 4, //偷窃
	BT_FRIEND_BOOTH = 5, //好友摊位
	BT_SHIPPING = 6, //出港口
	BT_FRIEND_SHIPPING = 7, //好友出港口
	BT_BUYER = 8, //姜饼人小偷门户
}

/// <summary>
/// CONFIG_NUM counts the settings above it, so a new setting goes before it and its value must be
/// raised.
/// </summary>
public enum CONFIG_INFO
{
	MUSIC = 0, // 音乐
	SOUND = 1, // 音效
	CONFIG_NUM = 2, // 设置数量
}

public enum ControlState
{
	CS_NORMAL = 0, // 常态
	CS_FEED = 1, // 表演
	CS_VIEW = 2, // 浏览
}

public enum DetailType
{
	ST_GRAZE = 0, // 放牧牲口牧场地板 分动物和小物，现在是大的分类，也叫stageType
	ST_ANIMAL = 1, // 吸盘牲口牧场
	ST_PROP = 2, // 小物牛奶牧场
}

/// <summary>
/// Low, Middle and PriorityBegin share 1, and High and PriorityEnd share 2; PriorityBegin to PriorityEnd is
/// the valid range to loop over, so a new level must move PriorityEnd.
/// </summary>
public enum DownloadPriority : int
{
	PriorityNone = 0,
	PriorityBegin = 1,
	Low = 1,
	Middle = 1,
	High = 2,
	PriorityEnd = 2,
}

public enum FoodState
{
	FS_ATTRACT = 0, // 召唤
	FS_USE, // 使用
	FS_END, // 无食物
}

public enum Gender
{
	UNKNOW = 0, // 未知
	MALE = 1, // 男
	FEMALE = 2, // 女
}

public enum GuideEndType
{
	NONE = 0, // 一直等待下一触发点，直至引导关闭
	TRIGGER_COMMON = 1, // 普通触发点（nomal为0）
}

/// <summary>
/// Each entry is a single bit so entries can be OR-ed into a mask; NonGuide = -1 sets every bit and
/// is not a mask member. The next free bit is 1 &lt;&lt; 26, and int has room up to 1 &lt;&lt; 30.
/// </summary>
public enum GuideHandleEntry
{
	NonGuide = -1,

	// 普通
	Feed = 1 << 0, // 召唤动物
	Store = 1 << 1, // 索菲尔的把戏
	Feed_Again = 1 << 2, // 召唤动物（含所有入口）
	Market = 1 << 3, // 集市
	Quest = 1 << 4, // 任务
	Booth = 1 << 5, // 摊位
	Chest = 1 << 6, // 宝箱点击
	IslandCapacity = 1 << 7, // 小岛容纳量
	Activity = 1 << 8, // 活动触发
	Shake = 1 << 9, // 摇一摇
	Book = 1 << 10, // 图鉴
	Mix = 1 << 11, // 神秘玩偶
	Daily = 1 << 12,// 填写日报
	Shipping = 1 << 13, // 出航
	Achieve = 1 << 14,// 成就
	Mix_Able = 1 << 15,
	Advert = 1 << 16, // 广告
	Buyer_Again = 1 << 17, // 再买／赠送
    Buyer = 1 << 18, // 请献小偷菌
	LevelReward = 1 << 19, // 等级奖励
	LevelReward_3 = 1 << 20, // 等级奖励3级
	LevelReward_5 = 1 << 21, // 等级奖励5级
	LevelReward_7 = 1 << 22, // 等级奖励7级
    Quest_Again = 1 << 23, // 再次任务
    PropStore = 1 << 24, // 魔法师的隐身衣
    FeedTrigger = 1 << 25, // 触发邀请
}

public enum LogicPlatform
{
	LP_ANDROID = 0, // 安卓
	LP_IOS = 1, // iOS
}

public enum MarketType
{
	MT_NULL = 0, // 无分类
	MT_HOT = 1, // 热销栏位
	MT_ANIMAL, // 动物栏位 
	MT_FOOD, // 食物栏位
	MT_PRIVILEGE, // 我的专属栏位
}

public enum NpcShowState
{
	SS_NONE = 0, // 无
	SS_FENG = 1, // 风
	SS_LEI = 2, // 雷
}

/// <summary>
/// CHANNEL_OTHER = -1 lies outside the numbered channels 0..9.
/// </summary>
public enum PayChannel
{
	CHANNEL_OTHER = -1, // 其他支付方式
	CHANNEL_APPSTORE = 0, // 苹果商店
	CHANNEL_VSHAREPAY = 1, // Vshare支付
	CHANNEL_NPAY = 2, // Npay支付
	CHANNEL_JIUYOU = 3, // 九游
	CHANNEL_BAIDU = 4, // 百度
	CHANNEL_360 = 5, // 360
	CHANNEL_TENCENT = 6, // 腾讯
	CHANNEL_XIAOMI = 7, // 小米
	CHANNEL_SMS = 8, // 短信
	CHANNEL_FORIGNIOS = 9, // FORIGNIOS
}

public enum PointState
{
	PS_NONE = 0, // 无
	PS_LEFT, // 左
	PS_RIGHT, // 右
	PS_TOP, // 中上
	PS_TOP_LEFT, // 左上
}

public enum PopupMsgBoxType
{
	Ok = 0, // 确定
	OkCancel = 1, // 确定、取消
	OkCancelClose = 2, // 确定、取消、关闭
	OkClose = 3, // 确定、关闭
}

public enum RechargeType
{
	RT_COMMON = 0, // 普通充值
	RT_MOBILE, // 手机充值
}

/// <summary>
/// LOADING is the only positive value and NORMAL is 0; every failure kind is negative.
/// </summary>
public enum ResultType
{
	LOADING = 1,
	NORMAL = 0,
	TIMEOUT = -1,
	CLOSED = -2,
	ERROR = -3
}

public enum ShareModule
{
	SM_ISLAND = 0, // 小岛
	SM_CARD = 1, // 卡册
	SM_CHEST = 2, // 宝箱
	SM_MIX = 3, // 神秘玩偶
	SM_QUEST = 4, // 任务
	SM_BOOK = 5, // 图鉴
	SM_DAILY = 6, // 日报
	SM_SHIPPING = 7, // 出航
	SM_FUSION = 8, // 玼彩扭蛋机
	SM_HATCH = 9, // 培育
}

/// <summary>
/// Values 0..7 each open a panel after the scene switch; 8..15 carry no such meaning in the enum.
/// </summary>
public enum StageChange
{
	SC_STAGE = 0, // 只切换场景
	SC_QUEST = 1, // 切换场景进入任务界面
	SC_BOOTH = 2, // 切换场景进入摊位界面
	SC_ADVERT = 3, // 切换场景进入广告界面
	SC_STEAL = 4, // 切换场景进入偷窃界面
	SC_BUYER = 5, // 切换场景进入吸引小偷菌界面
	SC_CHEST = 6, // 切换场景进入宝箱界面
	SC_SHIPPING = 7, // 切换场景进入船运界面
	SC_FLOWER0 = 8,
	SC_BRIDGE = 9,
	SC_TREE0 = 10,
	SC_FLOWER1 = 11,
	SC_TREE1 = 12,
	SC_FLOAT = 13,
	SC_DOGGY = 14,
	SC_SHIP = 15,
}

public enum StallAddType
{
	SAT_NONE = 0, // 都不开放
	SAT_DIAMOND = 1, // 开放水晶
	SAT_FRIEND = 2, // 开放朋友
	SAT_PRIVILEGE = 3, // 开放专属栏位
}

public enum StoreType
{
	ST_GRAZE = 0, // 放牧牲口的商店
	ST_ANIMAL = 1, // 吸盘牲口的商店
	ST_PROP = 2, // 小物的商店
}

/// <summary>
/// ST_NUM counts the strategies and must stay last.
/// </summary>
public enum StrategyType
{
	ST_NORMAL = 0,
	ST_FRIEND,
	ST_STRANGER,
	ST_NUM
}

public enum TalkState
{
	TS_NONE = 0, // 无
	TS_TOP = 1, // 上
	TS_BOTTOM = 2, // 下
}

/// <summary>
/// Values follow declaration order, so inserting a member shifts every later one; US_NUM counts the
/// states and must stay last.
/// </summary>
public enum UIState
{
	#region 通用
	INVALID = 0, // 无效界面
	WAIT, // 等待界面
	MSG_BOX, // 消息框界面
	LOADING, // 读条界面
	GUIDE,  // 引导界面
	#endregion

	#region Layer MSG
	STORAGE_UPGRADE, // 市场升级
	STORAGE_FULL, // 市场满
	NO_MONEY, // 金币不足
	RECHARGE, // 充值界面
	GIFT, // 礼物界面
	LEVEL_UP, // 等级提升界面
	SHARE, // 分享界面
	#endregion

	#region Layer Common
	LOGIN, // 用户登录界面
	#endregion


	#region Layer Lobby
	LOBBY, // 大厅界面
	STORE, // 吃货市场界面
	CARD, // 动物卡册界面
	QUEST, // 游侠界面
	MIX, // 混神秘玩偶界面
	MARKET, // 大市场界面
	MAIL, // 邮箱界面
	BOOTH, // 摊位界面
	BOOK, // 图鉴界面
	RANK, // 排行榜界面
	ISLAND, // 岛屿界面
	SET, // 设置界面
	CHEST, // 宝箱界面
	NOTICE, // 官告板
	ADVERT, // 广告界面
	ACTIVITY, // 活动界面
	CHECKIN, // 签到界面
	GROUP_BUY, // 合购
	LOBBY_FRIENDS, // 好友大厅
	STEAL, // 偷窃界面
	COLLECT, // 收集界面
	GLOBAL_BUY, // 全服火爆超值礼包运营活动界面
	GENERAL_ACTIVITY, // 通用活动界面
	RESTAURANT, // 餐厅界面
	DAILY, // 日报界面
	SHIPPING, // 船运界面
	LEVEL_REWAD, // 通用等级奖励界面
	FORENOTICE, // 预告
	CLIMBTOWER, // 爬塔活动
	ACHIEVE, // 成就
	PRIVILEGE, // 专属特惠界面
	FUSION, // 玼彩扭蛋机
	BUYER, //小偷菌界面
	FIRST_RECHARGE, // 首充礼包界面
	HATCH, //培育界面
	DECORATE, // 装饰界面
	FISHING, // 饥饿钓鱼餐厅界面
	#endregion

    #region Layer Friend Lobby
    FRIEND_LOBBY, // 好友大厅
    FRIEND_BOOTH, // 朋友摊位
    #endregion

    #region 未排序
    US_NUM, // 按钮状态数量
	#endregion
}
