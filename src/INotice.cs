/*
 * Exposes notices, plus a list request that signals completion through an empty callback.
 */
using System.Collections.Generic;

public interface INotice
{
	List<Notice> notices { get; }

	// 获得数据，如果服务器中有新数据，则会提示
	void List (LogicEmptyCallback cb);
}
