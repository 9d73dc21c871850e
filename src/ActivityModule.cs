/*
 * Loads the activity access entries from the activity service and keeps them sorted by position.
 * ListAccess sends the request with the caller's callback as param. ReplyList then stores the
 * reply, sorts it and calls back.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivityModule : ModuleBase, IActivity
{
    private const string SERVICE_NAME = "activityService";

	private List<ActivityAccessItem> mActivitys = new List<ActivityAccessItem>();

    public ActivityModule(ModuleManager modmgr) : base(modmgr)
    {
    }

	public List<ActivityAccessItem> activitys
	{
		get
		{
			return mActivitys;
		}
	}

	public void ListAccess(LogicEmptyCallback cb)
    {
		RequestInfo reqInfo = new RequestInfo();
		reqInfo.service = SERVICE_NAME;
		reqInfo.method = "listAccess";
		reqInfo.type = typeof(List<ActivityAccessItem>);
		reqInfo.cb = ReplyList;
		reqInfo.param = cb;
		SendRequest(reqInfo);
    }

	private void ReplyList(object data, object param)
	{
		// A null reply keeps the current list.
		List<ActivityAccessItem> items = data as List<ActivityAccessItem>;
		if (null != items)
			mActivitys = items;
		// Sorts in ascending order, so positions 3, 1, 2 become 1, 2, 3. List.Sort is not stable,
		// so entries with equal positions may end up in any order.
		mActivitys.Sort(delegate(ActivityAccessItem left, ActivityAccessItem right) {
			if (left.position > right.position)
			{
				return 1;
			}
			else if (left.position == right.position)
			{
				return 0;
			}
			else
			{
				return -1;
			}
		});

		LogicEmptyCallback cb = param as LogicEmptyCallback;
		if (null != cb)
        	cb();
	}
}
