using UnityEngine;

/// <summary>
/// The home lobby's stage: decoration slots, the booth-deal, quest-finished and Tom-back markers,
/// and the slot frames shown while decorating.
/// </summary>
public class StageMng : MonoBehaviour {
	public GameObject objBoothDealed;
	public GameObject objQuestFinished;
	public GameObject objTomBack;
	public GameObject objDecorate;
	public DecorateBase[] DecorateBuild;

	/// <summary>
	/// Called when the lobby is left; PanelLobby sets the markers again on the next entry.
	/// </summary>
	public void Clear()
	{
		SetBoothDealed(false);
		SetQuestFinished(false);
		SetTomBack(false);
		SetDecorate(false);
	}

	public void SetBoothDealed(bool val)
	{
		objBoothDealed.SetActive(val);
	}

	public void SetQuestFinished(bool val)
	{
		objQuestFinished.SetActive(val);
	}

	public void SetTomBack(bool val)
	{
		objTomBack.SetActive(val);
	}

	public void SetDecorate(bool val)
	{
		objDecorate.SetActive(val);
	}

	public void SetBuildIcon(int position, string icon)
	{
		// As in FriendStageMng: slots without a decoration object are skipped; position must still
		// be within the array.
		if (DecorateBuild[position])
			DecorateBuild[position].SetData(icon);
	}
}
