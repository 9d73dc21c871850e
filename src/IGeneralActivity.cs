/*
 * Exposes one activity item, a custom activity, charge activity data, an int activity type and
 * seven reward lists, rewards00 to rewards06, each tied to a node in the comments. Both Get and
 * Submit take an int type, and Submit also takes an activity item id and reports a status code.
 */
using System.Collections.Generic;

public interface IGeneralActivity
{
	// 活动
	ActivityItem activityItem { get; }

	// <异常>V1.0.11 定制活动列表
	Activity activity { get; }

	// 充值返利生活
	ChargeActivityData generalActivity { get; }

	// 活动节点
	int activityType { get; }

	// 节点0摆摊和出海活动的目标奖励
	List<DropGroupItem> rewards00 { get; }

	// 节点1任务活动的目标奖励
	List<DropGroupItem> rewards01 { get; }

	// 节点2水晶召唤活动的目标奖励
    List<DropGroupItem> rewards02 { get; }

    // 节点3水晶医院活动的目标奖励
    List<DropGroupItem> rewards03 { get; }

    // 节点4吸引小偷菌购买活动的目标奖励
    List<DropGroupItem> rewards04 { get; }

    // 节点5吸引小偷菌任务活动的目标奖励
    List<DropGroupItem> rewards05 { get; }

	// VIP礼包活动
	List<DropGroupItem> rewards06 { get; }

	// 活动列表
	void Get (int type, LogicEmptyCallback cb);

	// 领取活动第一次提交的奖励
	void Submit (int type, long activityItemId, LogicCallback cb);
}
