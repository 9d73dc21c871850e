/*
 * Scales a building up by sScale while it is pressed and back to 1 on release, and on click opens
 * the UI state mapped from buildType. The static flags are shared by every instance: sLockAll
 * blocks scaling and clicks on all buildings, while sLockBuyer blocks only the buyer case.
 */
using UnityEngine;

public class BuildHandler : MonoBehaviour
{
	public static bool sLockBuyer;
	public static bool sLockAll;
	public BuildType buildType;
	
	/// <summary>
	/// Press scale; 1.2 makes a pressed building 20% larger.
	/// </summary>
	static float sScale = 1.2f;

	void Start()
	{
		transform.localScale = Vector3.one* 1f;
	}
	
	void OnPress()
	{
		if (!sLockAll)
			transform.localScale = Vector3.one * sScale;

	}
	
	void OnRelease()
	{
		if (!sLockAll)
			transform.localScale = Vector3.one* 1f;
	}

	void OnClick()
	{
		// A held UILocker lock also ends the click, so no state change can start during a locked
		// sequence.
		if (UILocker.IsLocked() || sLockAll)
			return;
		
		switch (buildType)
		{
		case BuildType.BT_CHEST:
			InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.CHEST);
			break;
			
		case BuildType.BT_QUEST:
			InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.QUEST);
			break;
			
		case BuildType.BT_ADVERT:
			InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.ADVERT);
			break;
			
		case BuildType.BT_BOOTH:
			InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.BOOTH);
			break;
			
		// This is the only case that uses SetStateAndPushOld rather than the WithCheck variant.
		case BuildType.BT_STEAL:
			InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.STEAL);
			break;
			
		case BuildType.BT_FRIEND_BOOTH:
			InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.FRIEND_BOOTH);
			break;
			
		case BuildType.BT_SHIPPING:
			// The shipping cases set shippingUserId before the state change: the main user's own
			// id here, and the visited target's id in the friend case.
			InstanceMng.instance.uiInfo.shippingUserId = User.mainUser.id;
			InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.SHIPPING);
			break;
			
		case BuildType.BT_FRIEND_SHIPPING:
			InstanceMng.instance.uiInfo.shippingUserId = InstanceMng.instance.uiInfo.targetUserId;
			InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.SHIPPING);
			break;
			
		case BuildType.BT_BUYER:
			if (!sLockBuyer)
				InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.BUYER);
			break;
		}
	}
}
