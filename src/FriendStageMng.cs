/*
 * Controls the friend stage's markers and decoration slots. The shipping-help object and its
 * parent's collider are toggled together, so the area is tappable only while shown.
 */
using UnityEngine;

public class FriendStageMng : MonoBehaviour {
	public GameObject objShippingHelp;
	public GameObject objValidBooth;
	public DecorateBase[] DecorateBuild;
	public const int SHIP_POS = 15;

	BoxCollider2D mShippingCollider;

	void Awake()
	{
		// The collider on objShippingHelp's parent is fetched once and reused by SetShippingHelp.
		mShippingCollider = objShippingHelp.transform.parent.GetComponent<BoxCollider2D>();
	}
	
	public void SetShippingHelp(bool val)
	{
		objShippingHelp.SetActive(val);
		mShippingCollider.enabled = val;
	}
	
	public void SetValidBooth(bool val)
	{
		objValidBooth.SetActive(val);
	}

	public void SetBuildIcon(int position, string icon)
	{
		// Empty or destroyed slots are skipped, but position must still lie inside the array
		// bounds.
		if (DecorateBuild[position])
			DecorateBuild[position].SetData(icon);
	}
}
