/*
 * Exposes privilege data and level; GetRewards returns the rewards for a given level without a
 * callback, and the two draw requests report status codes.
 */
using System.Collections.Generic;

public interface IPrivilege
{
	//  品质数据
	PrivilegeData privilegeData { get; }

	// 获取当前等级的礼物
	List<DropGroupItem> GetRewards (int level);

	// 品质等级
	int privilegeLevel { get; }

	// 请求专属特惠界面的数据
	void List (LogicEmptyCallback cb);

	// 领取水晶奖励
	void Draw (int level, LogicCallback cb);

	// 领取通行证奖励
	void DrawChargeReward (LogicCallback cb);
}
