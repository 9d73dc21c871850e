/*
 * Exposes restaurant state for the fishing restaurant: current and yesterday's ranks with the
 * matching self ranks, the menu, the market, reset menu data, submit data, and client-built group
 * data and rewards. It also holds int counters for the diamond cost, points, bought points and a
 * draw state that the comments give as 0, 1 or 2. InitData, GetExpediteDiamond, Expedite, GetMenu,
 * Reset, EnterMarket, Buy, Draw and Submit report status codes, while the two rank listings report
 * completion only. Draw takes an int type, and Buy takes a drop group id.
 */
using System.Collections.Generic;

public interface IRestaurant
{
    // 钓鱼餐厅信息
    IceShopData restaurant { get; }

    // 节点0排行榜积分奖励
    List<ActivityItem> activity { get; }

    // 钓鱼餐厅的排行信息
    List<UserRank> rank { get; }

    // 选用户排行榜排名信息
    UserRank selfRank { get; }

    // 昨天排行
    List < UserRank> yesterdayRank { get; }

    // 昨天的个人排名
    UserRank selfYesterdayRank { get; }

    // 钓鱼的当前菜单
    IceShopMenuData menu { get; }

    // 钓鱼菜单组
    IceShopMarketData market { get; }

    // 菜单信息的reset数据
    IceShopMenuData menuData { get; }

    // 提交的情报，服务器返回数据
    IceShopSubmitData submitData { get; }

    // 获奖团信息，客户端制作数据
    DropGroupData groupData { get; }

    // 领取奖励的物品信息，客户端制作的数据
    List<DropGroupItem> rewards { get; }

    // 需要广告水晶的数量
    int getDiamond { get; }

    // 钓鱼的次数
    int point { get; }

    // 0：评审菜单1：限时市场2：任务完成但奖励未领取
    int shopDrawState { get; }

    // 已购积分
    int buyPoint { get; }

    //菜单组信息
    IceShopMenuData resetMenuData { get; }

    //可领日常奖励
    List<DropGroupItem> rewardsDays { get; }

    //可领菜单奖励
    List<DropGroupItem> rewardsMenus { get; }

    // 活动周期中的数据
    void InitData(LogicCallback cb);

    // 获得刷新需要的水晶数
    void GetExpediteDiamond(LogicCallback cb);

    // 催化
    void Expedite(LogicCallback cb);

    // 排行榜
    void ListRanks(LogicEmptyCallback cb);

    // 菜单数据
    void GetMenu(LogicCallback cb);

    // 重位菜单任务
    void Reset(LogicCallback cb);

    // 进入餐厅
    void EnterMarket(LogicCallback cb);

    // 购物
    void Buy(long dropGroupId, LogicCallback cb);

    // 领取
    void Draw(int type, LogicCallback cb);

    // 成交返回菜单图标和相应提交信息，提交动物信息
    void Submit(LogicCallback cb);

    // 活动结束后排行
    void ListYesterdayRanks(LogicEmptyCallback cb);

}
