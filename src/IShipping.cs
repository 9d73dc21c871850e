/*
 * Exposes the shipping record, special market items, friend ranks, the player's own rank, a helped
 * count and two null-state flags. Requests cover loading a given user's record, expediting,
 * submitting to a target box, sailing, asking for help, collecting diamonds, listing the market,
 * buying and listing ranks. GetDiamond and the two listings report completion only, and the rest
 * report a status code.
 */
using System.Collections.Generic;

public interface IShipping
{
    // 出航记录
    ShippingRecord shippingRecord { get; }

    // 特殊市场
    List<SpecialMarket> marketItems { get; }

    // 好友排行
    List<UserRank> userRanks { get; }

    // 自己的排名情况
    UserRank selfRank { get; }

    //  出航帮助人数
    int helpedCount { get; }

    // 船舶信息是否为空或完成之前所有出航记录都获奖
    bool isNullOrFinished { get; }

    // 船舶为空
    bool isNull { get; }

    //com船运主界面
    void GetShippingRecord (long userId, LogicCallback cb);

    // 催化
    void Expedite (LogicCallback cb);

    // 提交资料
    void Submit (long targetId, ShippingBox targetBox, LogicCallback cb);

    // 出航
    void Sail (LogicCallback cb);

    // 求助
    void AskForHelp (ShippingBox targetBox, LogicCallback cb);

	//领取水晶
	void GetDiamond (long targetId, ShippingBox targetBox, LogicEmptyCallback cb);

    // 获得常见鱼类食物数据
    void ListMarket (LogicEmptyCallback cb);

    // 购物
    void Buy (long specialMarketId, LogicCallback cb);

    // 获得排行榜数据
    void ListRanks (LogicEmptyCallback cb);
}
