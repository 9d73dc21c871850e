/*
 * Spawns pooled drop effects on the stage while active. Reset turns drops on and Clear turns them
 * off, and Clear also releases every effect and returns it to the pool. Each drop reuses an unused
 * pooled object or creates a new one. Its texture comes from the cache or is loaded asynchronously
 * and then cached. When an animation ends, OnDropAnmEnd returns the object and refreshes the lobby
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageEffMng : MonoBehaviour
{
	public GameObject pfEffDrop;
	public GameObject pfEffGrow;

	public Camera currentCamera;
	public MainBase mainBase;
	public AnimalMng animalMng;
	public EffQuest effQuest;
	public EffCamera effCamera;
	public EffShipping effShipping;
	public EffTom effTom;
	
	bool mActivity = false;

	ObjectPool mEffDropPool = new ObjectPool();
	/// <summary>
	/// Holds every EffDrop ever created, including those now in the pool, so Clear can release all
	/// of them.
	/// </summary>
	List<EffDrop> mEffDrops = new List<EffDrop>();

	public void Reset()
	{
		mActivity = true;
	}

	public void Clear()
	{
		if (effQuest != null)
			effQuest.Clear();
		if (effShipping != null)
			effShipping.Clear();
		if (effTom != null)
			effTom.Clear();
		
		mActivity = false;
		for (int i = 0; i < mEffDrops.Count; ++i)
		{
			mEffDrops[i].Release();
			mEffDropPool.ReturnObject(mEffDrops[i].transform.parent.gameObject);
		}
	}

	public void OnDrop(Vector2 pos, int exp, string res, string material, int propNum)
	{
		if (!mActivity)
			return;

		GameObject effDropGo = null;
		EffDrop effDrop = null;

		// A new instance is created only when the pool has no unused object; it is registered with
		// GrowObject, initialised once and recorded.
		if (mEffDropPool.unusedCount == 0)
		{
			effDropGo = GameTool.Inst(pfEffDrop, transform);
			mEffDropPool.GrowObject(effDropGo);
			effDrop = effDropGo.GetComponentInChildren<EffDrop>();
			effDrop.Init(this);
			mEffDrops.Add(effDrop);
		}
		else
		{
			effDropGo = mEffDropPool.GetObject();
			effDropGo.SetActive(true);

			effDrop = effDropGo.GetComponentInChildren<EffDrop>();
		}
		
		// pos is local to this object's transform.
		effDropGo.transform.localPosition = pos;
		
		Texture2D tex = InstanceMng.instance.resMng.GetTex(res);
		
		if (tex != null)
		{
			effDrop.Play(tex, exp, material, propNum);
		}
		else
		{
			// On a cache miss the effect plays only once the load succeeds; a null texture leaves
			// the pooled object active without playing.
			InstanceMng.instance.resLoader.GetRes<Texture2D>(res, new ResCallback((string p1, object p2, object p3) =>
			{
				var texture = p2 as Texture2D;
				
				if (texture != null)
				{
					effDrop.Play(texture, exp, material, propNum);
					InstanceMng.instance.resMng.CacheTex(res, texture);
				}
			}), null, string.Empty);
		}
	}

	//특수효과끝
	public void OnDropAnmEnd(GameObject obj)
	{
		mEffDropPool.ReturnObject(obj);

		// Only a LobbyMain has a panel to refresh; in other scenes, such as the friend scene, the
		// cast yields null and only the pool return happens.
		LobbyMain lobby = mainBase as LobbyMain;

		if (lobby != null)
		{
			PanelLobby panel = lobby.panelLobby;

			if (panel)
			{
				panel.UpdateInfo();
			}
		}
	}
}
