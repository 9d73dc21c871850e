/// <summary>
/// Result codes carried in InvokeResult.statusCode, grouped in ranges of one hundred per feature,
/// for example 200 for animals and 600 for the market.
/// </summary>
public class StatusCode
{
    /// <summary>
    /// 金币不足
    /// </summary>
    public const int NOT_ENOUGH_MONEY = 1;

    /// <summary>
    /// 钻石不足
    /// </summary>
    public const int NOT_ENOUGH_DIAMOND = 2;

    /// <summary>
    /// 动物生长时间不足(加速)
    /// </summary>
    public const int NOT_TIME = 3;

    /// <summary>
    /// 道具不足
    /// </summary>
    public const int NOT_ENOUGH_PROP = 4;

    /// <summary>
    /// 用户没有登录
    /// </summary>
    public const int NO_THIS_USER = 5;

    /// <summary>
    /// 上锁id不一致
    /// </summary>
    public const int WRONG_ORDERLOCK = 6;

    /// <summary>
    /// 服务器关闭
    /// </summary>
    public const int SERVER_LOCKED = 9;

    /// <summary>
    /// 已经绑定过了
    /// </summary>
    public const int USER_BINDED = 10;

    /// <summary>
    /// 绑定id被占用
    /// </summary>
    public const int USER_BINDID_USED = 11;

    /// <summary>
    /// 没有绑定
    /// </summary>
    public const int USER_UNBINDED = 12;

    /// <summary>
    /// 用户名字非法
    /// </summary>
    public const int USER_ILLEGAL_NAME = 13;

    /**
     * 参数有误
     */
    public const int WRONG_ARGUMENT = 14;

    /// <summary>
    /// 通用货币不足
    /// </summary>
    public const int NOT_ENOUGH_CURRENCY = 15;
    #region 岛屿

    /// <summary>
    /// 没有这个容量规则
    /// </summary>
    public const int ISLAND_CAPACITY_NO_RULE = 100;

    /// <summary>
    /// 岛屿容量已满
    /// </summary>
    public const int ISLAND_CAPACITY_FULL = 102;

    /// <summary>
    /// 岛屿等级不足
    /// </summary>
    public const int ISLAND_CAPACITY_ISLAND_LEVEL = 103;

    /// <summary>
    /// 不需要升级岛屿
    /// </summary>
    public const int ISLAND_NOT_REQUIRED_LEVEL = 104;
    #endregion 岛屿

    #region 动物

    /// <summary>
    /// 没有动物
    /// </summary>
    public const int ANIMAL_NO_ANIMAL = 200;

    /// <summary>
    /// 没有足够的食物
    /// </summary>
    public const int ANIMAL_FEED_NOT_FOOD = 201;

    /// <summary>
    /// 没有足够的食物
    /// </summary>
    public const int ANIMAL_FEED_NOT_ENOUGH_COUNT = 202;

    /// <summary>
    /// 动物等级太高，无法使用钻石催熟
    /// </summary>
    public const int ANIMAL_GROWUP_DIAMOND_NOT_CHILD = 203;

    /// <summary>
    /// 没有生长时间
    /// </summary>
    public const int ANIMAL_GROWUP_NOT_TIME = 205;

    /// <summary>
    /// 动物等级已经最高
    /// </summary>
    public const int ANIMAL_GROWUP_OLDER = 206;

    /// <summary>
    /// 动物等级太高，无法使用钻石催熟
    /// </summary>
    public const int ANIMAL_PRODUCE_EXPEDITE_NOT_YOUNTH = 207;


    /// <summary>
    /// 动物饥饿，无法产出
    /// </summary>
    public const int ANIMAL_PRODUCE_STARVING = 208;

    /// <summary>
    /// 动物必须是产出状态
    /// </summary>
    public const int ANIMAL_PRODUCE_NOT_PROPDUCE_STATE = 209;

    /// <summary>
    /// 动物闪亮，动物图鉴处理
    /// </summary>
    public const int ANIMAL_CATEGORY_LIGHTIGN = 210;

    /// <summary>
    /// 动物闪亮，奇迹奖励
    /// </summary>
    public const int ANIMAL_CATEGORY_LIGHTIGN_NO_REWARD = 211;

    /// <summary>
    /// 已经领取过了
    /// </summary>
    public const int ANIMAL_CATEGORY_DRAWED = 212;



    #endregion

    #region 内部存储

    /// <summary>
    /// 动物已经满
    /// </summary>
    public const int STORAGE_ANIMAL_FULL = 300;

    /// <summary>
    /// 仓库等级已经最高
    /// </summary>
    public const int STORAGE_LEVL_HIGHEST = 301;

    /// <summary>
    /// 道具欄已滿
    /// </summary>
    public const int STORAGE_PROP_FULL = 302;
    #endregion

    #region 玩家任务
    /// <summary>
    /// 没有足够的道具
    /// </summary>
    public const int USERQUEST_NOT_ENOUGH_PROP = 400;

    /// <summary>
    /// 没有这个任务
    /// </summary>
    public const int USERQUEST_NO_THISQUEST = 401;

    /// <summary>
    /// 任务重置
    /// </summary>
    public const int USERQUEST_RESETTED = 402;

    /// <summary>
    /// 超时任务
    /// </summary>
    public const int USERQUEST_OUTOFTIME = 403;
    #endregion


    #region 合成
    /// <summary>
    /// 没有足够的道具
    /// </summary>
    public const int USERMIX_NOT_ENOUGH_PROP = 500;

    public const int USERMIX_DRAW_FULL = 501;

    /// <summary>
    /// 合成项目还在进行中
    /// </summary>
    public const int USERMIX_DRAWING = 502;

    #endregion

    #region 市场
    /// <summary>
    /// 购买数量太多
    /// </summary>
    public const int MARKET_BUY_TOO_MANY = 600;
    /// <summary>
    /// 市场条目不存在
    /// </summary>
    public const int MARKET_NO_MARKETITEM = 601;

    /// <summary>
    /// 类型错误
    /// </summary>
    public const int MARKET_WRONG_TYPE = 602;

    /// <summary>
    /// 市场动物已下架
    /// </summary>
    public const int MARKET_UNLOCKED = 603;

    /// <summary>
    /// 市场条目被锁定，不允许购买
    /// </summary>
    public const int MARKET_ITEM_LOCK = 604;

    /// <summary>
    /// 销售方式错误
    /// </summary>
    public const int MARKET_WRONG_SALETYPE = 605;
    #endregion

    #region 串门

    /// <summary>
    /// 无此联系人
    /// </summary>
    public const int USER_LINK_NO_LINK = 700;

    /// <summary>
    /// 无此联系人
    /// </summary>
    public const int USER_LINK_NO_LINK_REWARD = 701;

    /// <summary>
    /// 好友数量已达上限
    /// </summary>
    public const int USER_MAX_FRIEND = 702;

    /// <summary>
    /// 目标用户的等级超过上限
    /// </summary>
    public const int USER_LINK_TARGET_FULL = 703;

    /// <summary>
    /// 已经是好友了
    /// </summary>
    public const int USER_LINK_FRIENDED = 704;

    /// <summary>
    /// NPC
    /// </summary>
    public const int USER_LINK_ISNPC = 705;

    /// <summary>
    /// 不准偷取
    /// </summary>
    public const int USER_LINK_STEAL_FULL = 706;

    /// <summary>
    /// 玩家等级不足
    /// </summary>
    public const int USER_LEVEL_NOT_ENOUGH = 707;
    #endregion

    #region 邮件

    /// <summary>
    /// 无此邮件
    /// </summary>
    public const int MAIL_NO_THIS_MAIL = 800;

    /// <summary>
    /// 邮件错误
    /// </summary>
    public const int MAIL_WRONG = 801;

    /// <summary>
    /// 过期邮件
    /// </summary>
    public const int MAIL_OUT_TIME = 802;
    #endregion

    #region 交易所

    /// <summary>
    /// 没有这条记录
    /// </summary>
    public const int Booth_NO_BOOTHITEM = 900;

    /// <summary>
    /// 不是交易中
    /// </summary>
    public const int Booth_NOT_DEALING = 901;

    /// <summary>
    /// 没有合适的价格
    /// </summary>
    public const int Booth_NOT_PROPER_PRICE = 902;

    /// <summary>
    /// 交易所已满
    /// </summary>
    public const int BOOTH_FULL = 903;

    /// <summary>
    /// 交易间隔太短
    /// </summary>
    public const int BOOTH_AD_SHORT_INTERVAL = 904;

    /// <summary>
    /// 还有交易条目
    /// </summary>
    public const int BOOTH_NOT_NULL = 905;

    /// <summary>
    /// 没有广告位
    /// </summary>
    public const int BOOTH_AD_CAN_PUBLISH = 906;

    /// <summary>
    /// 不能购买自己的
    /// </summary>
    public const int BOOTH_SYS_BOUGHT = 907;

    public const int BOOTH_NOT_DRAWSTATE = 908;

    /// <summary>
    /// 已经投放了广告，不能再次投放
    /// </summary>
    public const int BOOTH_HAVE_AD = 909;
    #endregion

    #region 签到

    /// <summary>
    /// 未签到
    /// </summary>
    public const int CHECKIN_NO_GIFT = 1000;

    /// <summary>
    /// 超过补签天数
    /// </summary>
    public const int CHECKIN_NO_MAKEUP = 1001;
    /// <summary>
    /// This shares the value 1001 with CHECKIN_NO_MAKEUP, so the status code alone cannot tell the
    /// two apart.
    /// </summary>
    public const int CHECKIN_DONE = 1001;

    #endregion

    #region 活动

    /// <summary>
    /// 没有此条目
    /// </summary>
    public const int ACTIVITY_NO_ITEM = 1101;
    /// <summary>
    /// 超过目标
    /// </summary>

    public const int ACTIVITY_GET_TARGET = 1102;

    /// <summary>
    /// 运动会
    /// </summary>
    public const int ACTIVITY_DONG = 1103;

    /// <summary>
    /// 兑换码用过了
    /// </summary>
    public const int ACTIVITY_CODE_USED = 1104;

    /// <summary>
    /// 兑换码错误
    /// </summary>
    public const int ACTIVITY_NO_CODE = 1105;

    /// <summary>
    /// 兑换活动兑换码已经使用过
    /// </summary>
    public const int ACTIVITY_FAIL = 1106;


    /// <summary>
    /// 领取过了
    /// </summary>
    public const int ACTIVITY_REWARD_DRAWED = 1107;

    /// <summary>
    /// 没达到条件
    /// </summary>
    public const int ACTIVITY_REWARD_CANOT_DRAW = 1108;

    /// <summary>
    /// 体力不足
    /// </summary>
    public const int ACTIVITY_NOT_ENOUGH_STRENGTH = 1109;
    #endregion

    #region 充值
    /// <summary>
    /// 没有产品
    /// </summary>
    public const int CHARGE_NO_PRODUCTID = 1200;

    /// <summary>
    /// 充值异常
    /// </summary>
    public const int CHARGE_WRONG = 1201;
    #endregion

    #region 物流

    /// <summary>
    /// 物流没有完成
    /// </summary>
    public const int SHIPPING_NOT_COMPLETE = 1300;
    public const int SHIPPING_NOT_START = 1301;
    public const int SHIPPING_ENDED = 1302;
    public const int SHIPPING_NOT_ENOUGH_CURRENCY = 1303;

    public const int SHIPPING_NO_HELP = 1304;
    public const int SHIPPING_HELPING = 1305;
    public const int SHIPPING_BOX_NOT_HELP = 1306;
    public const int SHIPPING_COMPLETED = 1307;
    #endregion

    /// <summary>
    /// This sits just after the shipping codes but outside their region.
    /// </summary>
    public const int NOT_GET_TARGET = 1308;
}
