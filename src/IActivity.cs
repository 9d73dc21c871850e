/*
 * Exposes activity access items, plus a ListAccess request that signals completion through an
 * empty callback.
 */
using System.Collections.Generic;

public interface IActivity
{
	List<ActivityAccessItem> activitys { get; }

	// 获得数据，如果服务器中有新数据，则会提示
	void ListAccess (LogicEmptyCallback cb);
}
