/*
 * In-memory caches keyed by name: a pool of reusable objects per path, plus three single-value
 * caches for general objects, textures and UI textures. The single-value caches keep the first
 * object stored under a name and ignore later ones. Clear empties the pool and the texture cache
 * only, ClearUIRes empties the UI texture cache, and nothing here removes general objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResMng
{
    public ResMng()
    {
    }
    /// <summary>
    /// 对象池
    /// </summary>
    private Dictionary<string, List<object>> mCacheDic = new Dictionary<string, List<object>>();
    /// <summary>
    /// 资源项
    /// </summary>
    private Dictionary<string, object> mCacheRes = new Dictionary<string, object>();
    private Dictionary<string, Texture2D> mCacheTex = new Dictionary<string, Texture2D>();
    private Dictionary<string, Texture> mCacheUITex = new Dictionary<string, Texture>();
	/// <summary>
	/// 从缓存池中获取一个对象
	/// </summary>
	/// <param name="path">对象名</param>
	/// <returns></returns>
	public object Get(string path)
	{
		// Takes the most recently returned object, so the pool is last-in first-out; an unknown or
		// empty path gives null.
		List<object> list;
		object obj = null;
		if (mCacheDic.TryGetValue(path, out list) && list.Count > 0)
		{
			obj = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
		}
		return obj;
	}

    /// <summary>
    /// 将一个对象返还给缓存池
    /// </summary>
    /// <param name="path"></param>
    /// <param name="res"></param>
	public void Return(string path, object res)
	{
		// The list for a path is created on its first return.
		List<object> list;
		if (mCacheDic.TryGetValue(path, out list))
		{
			list.Add(res);
		}
		else
		{
			list = new List<object>();
			list.Add(res);
			mCacheDic[path] =  list;
		}
	}

	public void CacheRes(string name, object obj)
	{
		// A duplicate name keeps the original object; caching "x" twice leaves the first value in
		// place.
		if (!mCacheRes.ContainsKey(name))
		{
			mCacheRes[name] = obj;
		}
	}


    public object GetRes(string name)
    {
        object obj = null;
        if (mCacheRes.TryGetValue(name, out obj))
        {
            return obj;
        }
        return null;
    }

    public void CacheTex(string name, Texture2D obj)
    {
        if (!mCacheTex.ContainsKey(name))
        {
            mCacheTex[name] = obj;
        }
    }
    public Texture2D GetTex(string name)
    {
        Texture2D obj = null;
        if (mCacheTex.TryGetValue(name, out obj))
        {
            return obj;
        }
        return null;
    }

    public void CacheUITex(string name, Texture obj)
    {
        if (!mCacheUITex.ContainsKey(name))
        {
            mCacheUITex[name] = obj;
        }
    }
    public Texture GetUITex(string name)
    {
        Texture obj = null;
        if (mCacheUITex.TryGetValue(name, out obj))
        {
            return obj;
        }
        return null;
    }

    public void ClearUIRes()
    {
        mCacheUITex.Clear();
    }

	#region 清除缓存
	public void Clear()
	{
		mCacheDic.Clear();
		mCacheTex.Clear();
	}

	#endregion
}
