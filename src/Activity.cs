/*
 * Plain data for one activity: its items, reward fields (prop, money, exp, diamond, gift and
 * animal definition), display texts, checksum strings, and its inform, start, end and reset times.
 * The SUBTYPE constants give the values that subType takes.
 */
using System.Collections.Generic;

public class Activity
{
	public long id;
	public int type;
	public List<ActivityItem> items;

	public Prop rewardProp;
	public int count;
	public long target;
	public int limit;
	public int levelRequired;

	public bool newUser;
	public string name;
	public string description;
	public string information;
	public string icon;
	public string md5;
	public string md5Information;

	public long animalDefId;
	public Prop prop;
	public int money;
	public int exp;
	public int diamond;
	public Gift gift;
	public string iosMd5;
	
	public int subType;
	public long resetTime;
	
	public long informTime;
	public long startTime;
	public long endTime;

	public const int SUBTYPE_COMMON = 0;
	public const int SUBTYPE_QUEST = 1;
	public const int SUBTYPE_SHIPPING = 2;	// 航海
}
