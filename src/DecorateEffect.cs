/*
 * Swaps the child effect for a new instance of the prefab at the path in icon.
 */
using UnityEngine;

public class DecorateEffect : DecorateBase
{
	private GameObject mObj;
	private string mEffectRes = string.Empty;

	public override void SetData(string icon)
	{
		// Setting the same path again is a no-op.
		if (mEffectRes.Equals(icon)) {
			return;
		}

		if (mObj != null) {
			// The old instance is destroyed before the new one is loaded.
			Destroy(mObj);
		}
		
		mEffectRes = icon;

		GameObject go = Resources.Load(mEffectRes, typeof(GameObject)) as GameObject;
		mObj = (GameObject)Instantiate(go);
		mObj.transform.parent = transform;

		TransformEx.ClearPRS(mObj.transform);
	}
}
