/*
 * Plain data for a user's progress on one activity item; data defaults to an empty string.
 */
using System.Collections.Generic;

public class ActivityRecord
{
	public const int TYPE_RECORD = 19;

    public long userId;
    public long activityItemId;
	public int type;
	public int value;
	public int drawState;
	public int countDay;
	public List<long> relativeItemIds;
	public int countTotal;
	public long time;
	public string data = string.Empty;
}
