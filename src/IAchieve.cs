/*
 * Exposes achievement records, a list request with an empty callback, and a Draw of one record's
 * step that reports a status code.
 */
using System.Collections.Generic;

public interface IAchieve
{
	List<AchieveRecord> achieve { get; }

	// 获得数据，如果服务器中有新数据，则会提示
	void List (LogicEmptyCallback cb);

	// 领取奖励
	void Draw (AchieveRecord data, int step, LogicCallback cb);
}
