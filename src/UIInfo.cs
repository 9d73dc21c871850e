/*
 * Data holder for UI state that passes between screens, such as the selected store and market
 * tabs, saved scroll positions, the share and recharge modes, and the target user. ResetUserLink
 * rebuilds the ordered userLinks list from the user-link module, and UserChannel sets the recharge
 * mode from ShowMobile.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIInfo
{
	public string account = "0";
	public string bingId = string.Empty;
	public bool questFinished;
    public long shippingUserId = -1;
    public bool shippingLeave;
	public bool tomLeave;
	public StoreType selectStoreType;
    public StoreType lastStoreType;
	public int storageType;
    public Vector3 storePos = Vector3.zero;
    public bool saveStorePos;
	public MarketType selectMarketType = MarketType.MT_HOT;
    public Vector3 marketPos = Vector3.zero;
	public bool saveMarketPos;
    public Vector3 groupBuyPos = Vector3.zero;
    public bool saveGroupBuyPos;
    
    public long cardAnimalId;
    public long cardAnimalDefId;

    public ShareModule shareModule = ShareModule.SM_CARD;

    public int advertPageNum;

    public int categoryIndex;

    public RechargeType rechargeType = RechargeType.RT_MOBILE;

    public long targetUserId = -1;
    public string targetUserName = string.Empty;
    public int targetPrivilegeLevel = -1;

    public bool friendFromDelete;

    public int activityType;
    public long marketFoodId;
    public long marketAnimalDefId;
    public long mixAnimalDefId;
    public List<long> targetDecorateIds;
    public List<UserLink> userLinks;

    /// <summary>
    /// Builds new lists instead of sorting in place, so any earlier reference to userLinks keeps
    /// its old contents.
    /// </summary>
    public void ResetUserLink()
    {
        List<UserLink> friends = new List<UserLink>();
        List<UserLink> gameFriends = new List<UserLink>();
        Dictionary<long, UserLink> userLinks = InstanceMng.instance.GetLogicModule<IUserLink>().userLinks;
        foreach (var item in userLinks.Values)
        {
            // Every link whose type is not TYPE_FRIEND goes into the game-friend group.
            if (item.type == UserLink.TYPE_FRIEND)
            {
                friends.Add(item);
            }
            else
            {
                gameFriends.Add(item);
            }
        }

        // Friends are ordered by higher focus first, then higher id. For example, focus 1 id 5
        // comes before focus 1 id 3, which comes before focus 0 id 9.
        friends.Sort((x, y) =>
        {
            if (x.focus == y.focus)
            {
                return -x.id.CompareTo(y.id);
            }
            else
            {
                return -x.focus.CompareTo(y.focus);
            }
        });

        // Game friends are ordered by higher focus, then higher target privilege level, then
        // higher target level, then smaller createTime first.
        gameFriends.Sort((x, y) =>
        {
            if (x.focus == y.focus)
            {
                if(x.target.privilegeLevel == y.target.privilegeLevel)
                {
                    if(x.target.level == y.target.level)
                    {
                        return x.createTime.CompareTo(y.createTime);
                    }
                    else
                    {
                        return -x.target.level.CompareTo(y.target.level);
                    }
                }
                else
                {
                    return -x.target.privilegeLevel.CompareTo(y.target.privilegeLevel);
                }
            }
            else
            {
                return -x.focus.CompareTo(y.focus);
            }
        });

        // All friends come before all game friends in the final list.
        friends.AddRange(gameFriends);
        this.userLinks = friends;
    }
	
	/// <summary>
	/// Writes to the uiInfo instance held by InstanceMng, not necessarily to this object.
	/// </summary>
	public void UserChannel()
	{
		if(ShowMobile())
            InstanceMng.instance.uiInfo.rechargeType = RechargeType.RT_MOBILE;
        else
            InstanceMng.instance.uiInfo.rechargeType = RechargeType.RT_COMMON;
	}
	
	/// <summary>
	/// Returns false, so UserChannel selects RT_COMMON.
	/// </summary>
	public static bool ShowMobile()
	{
        return false;
	}
}
