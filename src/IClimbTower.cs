/*
 * Exposes climb-tower data, rankings, the player's own rank and item dictionaries. It also offers
 * requests for the diamond cost, submitting, adding strength, buying, listing and ranks, and List
 * takes an advance flag.
 */
using System.Collections.Generic;

public interface IClimbTower
{
	int addCount { get; }

	int getDiamond { get; }

	// 爬塔数据
	ClimbTowerData climbTowerData { get; }

	// 排行榜
	List<UserRank> ranks { get; }

	// 自己的排名情况
	UserRank myselfRank { get; }

	/// <summary>
	/// Activity items keyed by int, whereas relativeItem keys them by long.
	/// </summary>
	Dictionary<int, ActivityItem> data { get; }

	Dictionary<long, ActivityItem> relativeItem { get; }

	// 请求完成所需水晶数
	void GetDiamondRequired (long activityItemId, LogicEmptyCallback cb);

	// 提交
	void Submit (long activityItemId, LogicCallback cb);

	// 增加体力
	void AddStrength (int count, LogicCallback cb);

	// 购物
	void Buy (long activityItemId, int index, LogicCallback cb);

	// 爬塔主界面
	void List (bool advance, LogicEmptyCallback cb);

	// 获得排行榜数据
	void ListRanks (LogicEmptyCallback cb);
}
