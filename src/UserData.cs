/*
 * Plain data records for the player's state and for the results of actions: speeding up and
 * feeding animals, island capacity, storage upgrades, quest submission, market purchases, visits,
 * booth trades, drops, check-in, animal categories and achievements. Many of them carry money or
 * diamond amounts alongside the objects that changed. Only AchieveRecord has behavior: it
 * refreshes itself from another record and decides whether its next reward tier can be claimed.
 */
using System.Collections.Generic;

public class UserData
{
    public int expUpgrade;

    public int level;

    public int exp;

    public long money;

    public long diamond;

    public long produceTimeNext;

    public List<UserProp> userProps;

    public int jewelDropCount;
}

/// <summary>
/// 动物加速
/// </summary>
public class ExpediteData
{
    public Animal animal;

    public UserQuest userQuest;

    public long diamond;
}

/// <summary>
/// 动物喂食
/// </summary>
public class FeedData
{
    public int calories;

    public long feedTime;

    public long ageUpTimeNext;

    public long produceTimeNext;
}

public class IslandCapacityData
{
    public long money;

    public long diamond;

    public int capacity;

    public IslandCapacityRule capacityRule;
}


public class StorageUpgradeData
{
    public Storage storage;

    public List<UserProp> userProps;

    public long diamond;
}


public class QuestSubmitData
{
    public List<UserQuest> userQuests;

    public List<UserProp> userProps;

    public long money;

    public long diamond;

    public int level;

    public int expUpgrade;

    public int exp;
}
public class MarketBuyData
{
    public List<Animal> animals;

    public UserProp userProp;

    public long money;

    public long diamond;
}

public class MarketData
{
    public List<MarketItem> marketItems;

    /// <summary>
    /// 市场道具条目id
    /// </summary>
    public List<int> marketIds;
}

/// <summary>
/// 访客反馈信息
/// </summary>
public class VisitData
{
    public List<Animal> animals;

    public long userId;

    public UserLink userLink;

    public bool haveReward;

    public int rewardType;

    public int leftStolenCount;

    public bool haveShippingHelp;

    public bool haveValidBooth;

    public UserBaseInfo userBaseInfo;

    public List<long> targetDecorationIds;
}
public class UserLinkRewardData
{
    public UserProp userProp;

    public long diamond;

    public long money;

    public long costDiamond;

    public DisplayData displayData;
}

public class DropGroupData
{
    public List<UserProp> userProps;

    public List<Animal> animals;

    /// <summary>
    /// Each DisplayData gives a type code, amount and icon, so one drop can list several items of
    /// different kinds.
    /// </summary>
    public List<DisplayData> displayDatas;

    public long diamond;

    public long money;

    public int level;

    public int expUpgrade;

    public int exp;

    public int value;
}


public class BoothDrawData
{
    public long money;

    public UserProp userProp;

    public long boothItemId;
}

public class BoothDealData
{
    public List<UserProp> userProps;

    public long money;

    public BoothItem boothItem;
}
public class BoothData
{
    public BoothItem boothItem;

    public long diamond;

    public long money;
}
/// <summary>
/// 访客反馈信息
/// </summary>
public class BoothVisitData
{
    public List<BoothItem> boothItems;

    public List<long> adBoothItemIds;

    public int diamond;

    public int friendCount;

    public int discount;

    public int discountPurchase;

    public int maxPropCount;

    public long adTimeNext;

    public int adDiamond;

    public int adDuration;
}


public class AnimalCategoryDrawData
{
    public List<Animal> animals;

    public UserProp userProp;
}


/// <summary>
/// 许愿池 初始化
/// </summary>
public class CheckinInitData
{
    public List<ActivityItem> checkinRewards;

    public int checkinCount;

    public int diamondNeeded;

    /// <summary>
    /// 可以补签
    /// </summary>
    public int makeupCount;

    public bool checkin;
}

/// <summary>
/// 签到
/// </summary>
public class CheckinData
{
    public DropGroupData dropGroupData;

    public int diamondNeeded;//点满后需要的钻石
}


public class UserQuestListData
{
    public List<UserQuest> userQuests;

    public bool activtiy;
}

public class AnimalCategoryData
{
    /// <summary>
    /// Both lists hold SimpleData id and value pairs.
    /// </summary>
    public List<SimpleData> animalLighted;

    public List<SimpleData> categoryDrawed;

    public List<long> animalDefIds;
}

public class AchieveData
{
    public AchieveRecord record;

    public long diamond;
}

public class Achieve
{
    /// <summary>
    /// Codes for the type field below.
    /// </summary>
    public const int TYPE_ADVART = 0;
    public const int TYPE_BOOTH_GET_MONEY = 1;
    public const int TYPE_BOOTH_COST_MONEY = 2;
    public const int TYPE_CHARGE = 3;
    public const int TYPE_CHECKIN = 4;
    public const int TYPE_CHEST = 5;
    public const int TYPE_DIARY = 6;
    public const int TYPE_DRAW = 7;
    public const int TYPE_FEED = 8;
    public const int TYPE_FREE_ANIMAL = 9;
    public const int TYPE_FRIENDS_COUNT = 10;
    public const int TYPE_INVITE_FRIEND = 11;
    public const int TYPE_MIX_JEWEL = 12;
    public const int TYPE_MIX_CROWN = 13;
    public const int TYPE_MIX_FRAGMEN = 14;
    public const int TYPE_QUEST = 15;
    public const int TYPE_STEAL = 16;
    public const int TYPE_SHIPPING_HELP = 17;
    public const int TYPE_SHIPPING_GET_MONEY = 18;
    public const int TYPE_SHIPPING_REPUTATION = 19;
    public const int TYPE_RELEASE = 20;
    public const int TYPE_USERLINK_DRAW = 21;

    public int type;

    public string name;

    public string description;

    public int position;

    public long id;

    public int target1;

    /// <summary>
    /// An achievement has three tiers, each a target and a diamond amount; AchieveRecord.canDraw
    /// compares its value with these targets.
    /// </summary>
    public int diamond1;

    public int target2;

    public int diamond2;

    public int target3;

    public int diamond3;
}
/// <summary>
/// 成就记录
/// </summary>
public class AchieveRecord
{
    public long time;

    public long userId;

    public int drawState;

    public int value;

    public Achieve achieve;
    /// <summary>
    /// Copies only achieve and drawState from data; time, userId and value stay as they were, and
    /// data must not be null.
    /// </summary>
    public void UpdateData(AchieveRecord data)
    {
        achieve = data.achieve;
        drawState = data.drawState;
    }

    public bool canDraw
    {
        get
        {
            // drawState 0 checks target1, 1 checks target2 and 3 checks target3; any other
            // drawState, such as 2, gives false. For example, with target1 10 and target2 50, a
            // value of 30 can draw at drawState 0 but not at 1. achieve must be set, or this
            // throws NullReferenceException.
            if ((value >= achieve.target1 && drawState == 0) ||
                (value >= achieve.target2 && drawState == 1) ||
                (value >= achieve.target3 && drawState == 3))
            {
                return true;
            }
            return false;
        }
    }
}
