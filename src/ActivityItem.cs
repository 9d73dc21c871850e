/// <summary>
/// Plain data for one activity item: its type, id, target, limit and step, reward fields, display
/// texts, and its inform, start, end and close times. ActivitySub.UpdateData copies the id, the
/// counters and the start and end times from an item, then picks a display icon and amount from its
/// reward fields. The constants fall into numeric ranges by prefix: TYPE_ACCESS from 1 to 13, the
/// plain TYPE values from 101 to 132, and DETAIL_TYPE from 202 to 211. Small trailing groups cover
/// sharing, reward kinds and hatch sharing.
/// </summary>
public class ActivityItem
{
	public int type;
	public long id;
	public int target;
	public int limit;
	public int step;
	public int point;
	public string name;
	public string description;
	public string md5;
	public string icon;

	/// <summary>
	/// ActivitySub.UpdateData checks prop, gift, animalDefId, money, diamond and exp in that order
	/// and uses the first one that is set. For a prop or an animal, count is the amount shown.
	/// </summary>
	public Prop prop;
	public Prop rewardProp;
	public int count;
	public int money;
	public int diamond;
	public long animalDefId;
	public Gift gift;
	public int winnerCount;

	public long informTime;
	public long startTime;
	public long endTime;
	public long closeTime;

	public long resetTime;

	public int exp;

	public const int TYPE_ACCESS_RANK = 1;
	public const int TYPE_ACCESS_BOOTH = 2;
	public const int TYPE_ACCESS_CHEST = 3;
	public const int TYPE_ACCESS_MARKET = 4;
	public const int TYPE_ACCESS_ADVERT = 5;
	public const int TYPE_ACCESS_PROP_MIX = 6;
	public const int TYPE_ACCESS_CATEGORY = 7;
	public const int TYPE_ACCESS_ACTIVITY = 8;
	public const int TYPE_ACCESS_USER_QUEST = 9;
	public const int TYPE_ACCESS_ISLAND_INFO = 10;
	public const int TYPE_ACCESS_STORAGE_PROP = 11;
	public const int TYPE_ACCESS_STORAGE_ANIMAL = 12;
	public const int TYPE_ACCESS_FUSION = 13;

	/// <summary>
	/// The plain TYPE values run from 101 to 132 without gaps and do not overlap the TYPE_ACCESS
	/// range.
	/// </summary>
	public const int TYPE_BUY = 101;
	public const int TYPE_GET = 102;
	public const int TYPE_FEED = 103;
	public const int TYPE_CHEST = 104;
	public const int TYPE_MONEY = 105;
	public const int TYPE_SUBMIT = 106;
	public const int TYPE_ACTIVITY = 107;
	public const int TYPE_PROP_MIX = 108;
	public const int TYPE_VISIT_NPC = 109;
	public const int TYPE_ADD_FRIEND = 110;
	public const int TYPE_BOOTH_DEAL = 111;
	public const int TYPE_EXP_UPGRADE = 112;
	public const int TYPE_HAVE_ANIMAL = 113;
	public const int TYPE_LOGIN_COUNT = 114;
	public const int TYPE_VISIT_FRIEND = 115;
	public const int TYPE_COST_DIAMOND = 116;
	public const int TYPE_CHECKIN_COUNT = 117;
	public const int TYPE_RELEASE_ANIMAL = 118;
	public const int TYPE_STORAGE_UPGRADE = 119;
	public const int TYPE_USER_QUEST = 120;
	public const int TYPE_SHARE = 121;
	public const int TYPE_BOOTH_ENTER = 122;
	public const int TYPE_ADVERT_ENTER = 123;
	public const int TYPE_CATEGORY_ENTER = 124;
	public const int TYPE_PROP_MIX_ENTER = 125;
	public const int TYPE_USER_QUEST_ENTER = 126;
	public const int TYPE_SHIPPING_ENTER = 127;
	public const int TYPE_USER_LINK_REWARD = 128;
	public const int TYPE_SHIPPING_SAIL = 129;
	public const int TYPE_FUSION_ENTER = 130;
	public const int TYPE_FUSION_FUSE = 131;
	public const int TYPE_ACTIVITY_ENTER = 132;

	/// <summary>
	/// The DETAIL_TYPE values run from 202 to 211, and no constant here uses 201.
	/// </summary>
	public const int DETAIL_TYPE_PROP = 202;
	public const int DETAIL_TYPE_MONEY = 203;
	public const int DETAIL_TYPE_ANIMAL = 204;
	public const int DETAIL_TYPE_DIAMOND = 205;
	public const int DETAIL_TYPE_CHEST_ENTER = 206;
	public const int DETAIL_TYPE_CHEST_ONE = 207;
	public const int DETAIL_TYPE_CHEST_REPEAT = 208;
	public const int DETAIL_TYPE_MARKET_ENTER = 209;
	public const int DETAIL_TYPE_MARKET_PROP = 210;
	public const int DETAIL_TYPE_MARKET_ANIMAL = 211;

	/// <summary>
	/// The trailing groups reuse the values 0 to 3, which overlap TYPE_ACCESS. A number on its own
	/// therefore does not say which group it comes from.
	/// </summary>
	public const int SHARE = 0;

	public const int REWARD_BIG_TARGET = 1;
	public const int REWARD_SUBMIT_DAY = 2;
	public const int REWARD_SUBMIT_COUNT = 3;

	public const int HATCH_SHARE = 0;
	public const int HATCH_SHARE_DRAW = 1;
}
