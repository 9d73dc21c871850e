/*
 * Loads the prefab at the path in icon, instantiates it, and passes its SkeletonAnimation to the
 * callback.
 */
using UnityEngine;

public class DecorateSpine : DecorateBase
{
	public delegate void DecorateSpineDelegate(SkeletonAnimation ske);
	private DecorateSpineDelegate mCallback;
	private string mSpineRes = string.Empty;
	
	/// <summary>
	/// Call this before SetData; otherwise the new instance is not reported.
	/// </summary>
	public void SetCallback(DecorateSpineDelegate cb)
	{
		mCallback = cb;
	}

	public override void SetData(string icon)
	{
		// The same path twice is skipped, so the callback fires only when the path changes.
		if (mSpineRes.Equals(icon)) {
			return;
		}

		mSpineRes = icon;

		GameObject go = Resources.Load(mSpineRes, typeof(GameObject)) as GameObject;
		var spineObj = (GameObject)Instantiate(go);
		
		SkeletonAnimation ske = spineObj.GetComponent<SkeletonAnimation>();
		
		if (mCallback != null)
		{
			mCallback(ske);
		}
	}
}
