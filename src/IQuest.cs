/*
 * Exposes user quests and a moneyDouble flag; UpdateAllQuest and CheckFinished run without
 * callbacks, and the reset, submit and expedite requests report a status code.
 */
using System.Collections.Generic;

public interface IQuest
{
	// 任务
	List<UserQuest> userQuests { get; }

	/// <summary>
	/// Read-only flag that sits next to the quest list.
	/// </summary>
	bool moneyDouble { get; }

	void UpdateAllQuest (List<UserQuest> quests);

	// 是否有可提交的任务
	bool CheckFinished ();

	// 请求任务清单
	void List (LogicEmptyCallback cb);

	// 直接完成任务
	void Reset (long userQuestId, LogicCallback cb);

	// 完成提交不会又获得新的任务
	void Submit (long userQuestId, LogicCallback cb);

	// 加速刷新任务
	void ExpediteReset (UserQuest quest, LogicCallback cb);

	// 获取需要的水晶数
	void GetRequiredDiamond (UserQuest quest, LogicEmptyCallback cb);
}
