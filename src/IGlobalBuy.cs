/*
 * Exposes personal and pass data, a global reward result, and reward lists for personal targets,
 * rank 1, the pass and the global charge. Each reward list has an old-prefixed twin, and the ranks
 * have old counterparts as well. It also holds the target diamond counts, pass prices, background
 * image ids and activity items. Get and GetPass load data, while Submit and DrawReward report
 * status codes.
 */
using System.Collections.Generic;

public interface IGlobalBuy
{
	// 个人数据
	GlobalBuyData globalBuyPersonalItem { get; }

	// 通行证数据
	GlobalBuyData globalBuyPassItem { get; }

	// 全服充值奖励
	InvokeResult<DropGroupData> globalReward { get; }

	// 个人达成目标Buy奖励
	List<DropGroupItem> rewards01 { get; }

	// 排名榜RankId：1奖励
	List<DropGroupItem> rewards02 { get; }

	// 通行证奖励
	List<DropGroupItem> rewards03 { get; }

	// 全服充值奖励
	List<DropGroupItem> rewards04 { get; }

	// 个人达成目标Buy奖励
	List<DropGroupItem> oldRewards01 { get; }
	// 排名榜RankId：1奖励
	List<DropGroupItem> oldRewards02 { get; }
	// 通行证奖励
	List<DropGroupItem> oldRewards03 { get; }
	// 全服充值奖励
	List<DropGroupItem> oldRewards04 { get; }
	// 个人长期礼包活动奖励
	List<DropGroupItem> personalRewards { get; }

	// 我获得的大礼
	DropGroupItem bigGift { get; }

	// 活动的目标水晶数
	List<int> target { get; }
	// 通行证的价格
	List<int> limit { get; }

	// 活动背景图片ID
	List<long> id { get; }

	// 火爆超值礼包活动
	List<ActivityItem> activity { get; }

	// 全服的充值奖励
	List<DropGroupItem> global { get; }
	/// <summary>
	/// Pairs with global in the same way the oldRewards lists pair with the rewards lists.
	/// </summary>
	List<DropGroupItem> oldGlobal { get; }

	// 全服火爆超值礼包达到目标获得水晶数
	int globalBuyGetDiamond { get; }

	// 自己的排名情况
	UserRank selfRank { get; }
	/// <summary>
	/// Old counterpart of selfRank, alongside oldRanks.
	/// </summary>
	UserRank selfOldRank { get; }

	// 排行榜
	List<UserRank> ranks { get; }
	List<UserRank> oldRanks { get; }

    void Get(LogicEmptyCallback cb);

    /// <summary>
    /// Loads pass data separately from Get.
    /// </summary>
    void GetPass(LogicEmptyCallback cb);

    void Submit(LogicCallback cb);

    void GetDiamondRequired(LogicEmptyCallback cb);

    /// <summary>
    /// Claims a reward for one activity item id and reports a status code.
    /// </summary>
    void DrawReward(long activityItemId, LogicCallback cb);
}
