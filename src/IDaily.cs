using System.Collections.Generic;

/// <summary>
/// daily can be null when the server has no report configured for the current time; check before
/// use.
/// </summary>
public interface IDaily
{
	// 日报信息 <异常>可能返回null，当前服务器时段没有日报配置数据的header.message == "no record in this time "
	DiaryData daily { get; }

	// 更改信息
	DiaryChangeData changeData { get; }

	// 完成情况
	Dictionary<long, ActivityRecord> records { get; }

	// <异常>V1.0.11 日报列表
	List<ActivityItem> activity { get; }

    // 摆摊收益 记录
    List<DropGroupItem> rewards00 { get; }

    // 出海收益 记录
    List<DropGroupItem> rewards01 { get; }

    // 水晶召唤 记录
    List<DropGroupItem> rewards02 { get; }

    // <异常>V1.0.11 记录数据, data.startTime 不为 null，说明是新数据
    ActivityRecord recordData { get; }

	// 获得日报数据，如果服务器中有新数据，则会提示
	void Get (LogicEmptyCallback cb);

	// Act 1 请求完成活动第一次
	// ErrorCode 1001 未完成活动第一次
	// 也属于已经完成了
	void Submit (long activityItemId, LogicCallback cb);

	// Act 2 领取活动第一次提交的奖励
	// ErrorCode 1001 未完成活动第一次
	// ErrorCode 1002 已领取
	void Draw (long activityItemId, LogicCallback cb);

	// 微博分享
	void Share ();
}
