/*
 * Exposes fishing state typed as ClimbTowerData, the same type the climb tower uses, together with
 * rewards, buff lists, a prop menu, a diamond count, a single reward Buff, an int buff position
 * and a fishing result. Requests cover loading, buffs, the menu, the diamond cost, exchanging,
 * fishing, results and claiming.
 */
using System.Collections.Generic;

public interface IFishing
{
	// 钓鱼数据
	ClimbTowerData fishingData { get; }

	// 钓鱼奖励
	List<DropGroupItem> fishRewards { get; }

	/// <summary>
	/// Buff definitions, kept apart from userBuffs, which holds the player's own buffs.
	/// </summary>
	List<Buff> buffData { get; }

	List<Buff> userBuffs { get; }

	List<DropGroupItem> propMenu { get; }

	int getDiamond { get; }

	Buff ernieReward { get; }

	int buffPos { get; }

	// 钓鱼结果
	DropGroupData fishResult { get; }

	void Get (LogicEmptyCallback cb);

	void ListBuff (LogicEmptyCallback cb);

	void GetMenu (LogicEmptyCallback cb);

	// 请求所需水晶数
	void GetDiamondRequired (LogicEmptyCallback cb);

	// 兑换
	void Exchange (LogicCallback cb);

	// 钓鱼
	void Fish (LogicCallback cb);

	/// <summary>
	/// Unlike Get, this reports a status code rather than bare completion.
	/// </summary>
	void GetResult (LogicCallback cb);

	// 领取动物
	void DrawAnimal (LogicCallback cb);

	void BuyBuff (long buffId, LogicCallback cb);

	void BuyFood (long marketId, LogicCallback cb);

	// 领取奖励
	void DrawReward (LogicCallback cb);
}
