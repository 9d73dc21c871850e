/// <summary>
/// Exposes a single collect activity item, a Get request, and a Submit of a count that reports a
/// status code.
/// </summary>
public interface ICollect
{
	// 收集活动
	ActivityItem activityItem { get; }

	// 提交
	void Submit (int count, LogicCallback cb);

	void Get (LogicEmptyCallback cb);
}
