/*
 * Loads game resources for callers through callbacks. GetRes tries a one-shot cache and Resources
 * first, then falls back to a local file that DownLoader may fetch or refresh beforehand. Requests
 * for the same path are merged in callbackDict, so the file is read once and every waiting
 * callback is answered. At most MAX_SYNC_REQ_RES_COUNT distinct paths are in flight; further
 * requests go to requestQueue, which the GetResThread coroutine drains as slots free up. Head
 * images take a separate route with a 48-hour file cache and first-frame GIF decoding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;
using Gif2Textures;

public class ResLoader
{
	/// <summary>
	/// Objects here are handed out once, because GetRes removes an entry when it reads it.
	/// </summary>
	private Dictionary<string, object> cacheDic = new Dictionary<string, object>();
	private const int MAX_SYNC_REQ_RES_COUNT = 100;
	/// <summary>
	/// Number of distinct paths registered in callbackDict; it rises when a path is registered and
	/// falls when GetResCallback answers it.
	/// </summary>
	private int curReqCount = 0;
	private Queue<CallBackData> requestQueue = new Queue<CallBackData>();
	/// <summary>
	/// True while a GetResThread coroutine is draining the queue, so GetRes does not start a second
	/// one.
	/// </summary>
	private bool IsInVoking = false;
	/// <summary>
	/// Callers waiting on each in-flight path. Every entry has a non-null callback, because GetRes
	/// and GetResThread register only requests that have one.
	/// </summary>
	private Dictionary<string, List<CallBackData>> callbackDict = new Dictionary<string, List<CallBackData>>();

	public ResLoader()
	{
	}

	/// <summary>
	/// Stopping every coroutine on the shared manager ends in-flight loads, head-image loads and
	/// DownLoader transfers alike, and their waiting callbacks are dropped without being called.
	/// The counters are then reset and, if requests are still queued, a new drainer starts. The
	/// coroutineMng tests use Unity's object truth check, which is false once that object is
	/// destroyed.
	/// </summary>
	public void Clear()
	{
		if (InstanceMng.instance.coroutineMng) {
			InstanceMng.instance.coroutineMng.StopAllCoroutines ();
		}
		
		lock (callbackDict) {
			callbackDict.Clear();
		}
		curReqCount = 0;
		IsInVoking = false;
		if (requestQueue.Count > 0 && InstanceMng.instance.coroutineMng) {
			InstanceMng.instance.coroutineMng.StartCoroutine(GetResThread());
		}
	}

    /// <summary>
    /// The url is first tried as a Resources path for a built-in texture. Only if that misses is a
    /// player-specific file used, downloaded when it is missing or at least 48 hours old. An
    /// exception while starting either route is logged, and the callback is not called.
    /// </summary>
    public void LoadHeadImage(long player_id, string url, OnHeadImageLoaded callback, object param = null)
    {
        LogWrapper.LogInfo("Pandora request load HeadImage " + player_id + " " + url);
        if (string.IsNullOrEmpty(url))
        {
            if (callback != null)
                callback(false, null, param);
            return;
        }

        Texture2D tex = Resources.Load(url, typeof(Texture2D)) as Texture2D;
        if (tex != null)
        {
            if (callback != null)
                callback(true, tex, param);
            return;
        }
        if (NeedDownloadHeadImage(player_id))
        {
            try
            {
                DownLoadHeadImage(url, player_id, callback, param);
            }
            catch (Exception ex)
            {
                LogWrapper.LogInfo("Pandora error on download head image " + ex.ToString());
            }
        }
        else
        {
            try
            {
                LoadHeadImageFile(GetHeadImageStoragePath(player_id), callback, param);
            }
            catch (Exception ex)
            {
                LogWrapper.LogInfo("CALDARIX error on load head image file " + ex.ToString());
            }
        }
    }

    string GetHeadImageStoragePath(long player_id)
    {
        return GameHelper.GetStoragePath() + "head_image/" + player_id;
    }

    bool NeedDownloadHeadImage(long player_id)
    {
        string file_path = GetHeadImageStoragePath(player_id);
        if (!GameHelper.IsFileExist(file_path))
            return true;

        // Age is measured from the file's last write time, so each fresh download restarts the
        // 48-hour window; for example, a file written 50 hours ago is fetched again.
        DateTime date = System.IO.File.GetLastWriteTime(file_path);
        if ((DateTime.Now - date).TotalHours >= 48)
            return true;

        return false;
    }

    void DownLoadHeadImage(string url, long player_id, OnHeadImageLoaded callback, object param)
    {
        LogWrapper.LogInfo("Pandora download head image " + url);
        InstanceMng.instance.coroutineMng.StartCoroutine(_DownLoadHeadImage(url, player_id, callback, param));
    }

    IEnumerator _DownLoadHeadImage(string url, long player_id, OnHeadImageLoaded callback, object param)
    {
        WWW image = new WWW(url);

        yield return image;

        if (string.IsNullOrEmpty(image.error))
        {
            LogWrapper.LogInfo("Pandora save headimage " + url);
            // The raw bytes are saved before decoding, so a load within the next 48 hours reads
            // this file.
            GameHelper.SaveFile(GetHeadImageStoragePath(player_id), image.bytes);
            OnImageLoadOver(image, callback, param);
        }
        else
        {
            LogWrapper.LogError("Pandora headimage download error " + image.error);
        }
    }

    void LoadHeadImageFile(string path, OnHeadImageLoaded callback, object param)
    {
        LogWrapper.LogInfo("Pandora load head image file " + path);
        InstanceMng.instance.coroutineMng.StartCoroutine(_LoadHeadImageFile(path, callback, param));
    }

    IEnumerator _LoadHeadImageFile(string path, OnHeadImageLoaded callback, object param)
    {
        // Local files are also read through WWW, using a file URL.
        string final_path = "file:///" + path;
        WWW image = new WWW(final_path);
        yield return image;

        if (string.IsNullOrEmpty(image.error))
        {
            OnImageLoadOver(image, callback, param);
        }
        else
        {
            LogWrapper.LogError("Pandora headimage local load error " + image.error);
            if (callback != null)
                callback(false, null, param);
        }
    }

    void OnImageLoadOver(WWW image, OnHeadImageLoaded callback, object param)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < 6; i++)
        {
            sb.Append((char)image.bytes[i]);
        }

        if (!sb.ToString().StartsWith("GIF"))
        {
            if (callback != null)
                callback(true, image.texture, param);
        }
        else
        {
            MemoryStream stream = new MemoryStream(image.bytes);
            GifFrames gif_frames = new GifFrames();
            gif_frames.Load(stream, true);
            Texture2D frame = null;
            float tm = 0;
            gif_frames.GetNextFrame(out frame, out tm);
            if (callback != null)
                callback(frame != null, frame, param);
        }
    }

    /// <summary>
    /// Textures already in the ResMng UI cache are returned at once. Otherwise GetRes loads one,
    /// and a loaded texture is cached under the same path before Callback runs, so later calls skip
    /// loading. When the loaded object is not a Texture, Callback is not called.
    /// </summary>
    public void GetUITex(string path, ResCallback Callback, object param = null, string md5 = "")
    {
        if (string.IsNullOrEmpty(path))
        {
            if (Callback != null)
            {
                Callback(path, null, param);
            }
            return;
        }

        Texture tex = InstanceMng.instance.resMng.GetUITex(path);

        if (tex != null)
        {
            Callback(path, tex, param);
        }
        else
        {
            // The caller's param is passed on, so it arrives as _param and reaches Callback.
            GetRes<Texture>(path, delegate (string loadedPath, object obj, object _param) {
                Texture loadTex = obj as Texture;
                if (loadTex != null)
                {
                    InstanceMng.instance.resMng.CacheUITex(path, loadTex);
                    Callback(path, loadTex, _param);
                }
                }, param, md5);
        }
    }

    /***
     * path:相对于Assets的路径，如要读取Assets/Data/pad/card.asset ，路径为Data/pad/card
     * Callback:回调函数
     * param：额外参数，回调函数中一起回传
     * */
    public void GetRes<T>(string path, ResCallback Callback, object param = null, string md5 = "")
    {
        // Lookup order is the one-shot cache, then Resources.Load for any type except byte[], then
        // the file load. Found objects are answered at once, while file loads answer later from
        // GetResCallback. A request with a null Callback that misses both caches starts no load.
        LogWrapper.LogDebug("ResLoader getRes curReqCount:" + curReqCount);
        if (string.IsNullOrEmpty(path))
        {
            LogWrapper.LogError("Pandora GetRes<T> Request empty path " + path);
            if (Callback != null)
            {
                Callback(path, null, param);
            }
            return;
        }
        LogWrapper.LogInfo("Pandora start get res!!!!    " + path);
        Type type = typeof(T);
        CallBackData cbData = new CallBackData(Callback, param, path, md5, type);

        object obj = null;
        if (cacheDic.ContainsKey(path))
        {
            LogWrapper.LogDebug("cacheDic.ContainsKey");
            obj = cacheDic[path];
            cacheDic.Remove(path);
        }
        else
        {
            if (type != typeof(byte[]))
            {
                if (path.Contains("."))
                {
                    // Resources paths carry no extension, so the last one is cut:
                    // "Data/pad/card.asset" loads "Data/pad/card".
                    string pathWithoutFileType = path.Substring(0, path.LastIndexOf('.'));
                    obj = Resources.Load(pathWithoutFileType);
                }
                else
                {
                    obj = Resources.Load(path);
                }
            }

            if (obj == null)
            {
                if (Callback != null)
                {

                    lock (callbackDict)
                    {
                        List<CallBackData> list = null;

                        // A path already in flight only gets another waiter, and its pending load
                        // answers this callback too.
                        if (callbackDict.ContainsKey(path))
                        {
                            LogWrapper.LogDebug("callbackDict.ContainsKey");
                            list = callbackDict[path];
                            list.Add(cbData);
                            return;
                        }
                        else
                        {
                            if (curReqCount < MAX_SYNC_REQ_RES_COUNT)
                            {
                                curReqCount++;
                                list = new List<CallBackData>();
                                callbackDict[path] = list;
                            }
                            else
                            {
                                // Over the limit, the request waits in the queue without being
                                // registered, so a later duplicate is queued too; GetResThread
                                // merges them when it dequeues them.
                                requestQueue.Enqueue(cbData);
                                if (!IsInVoking)
                                {
                                    InstanceMng.instance.coroutineMng.StartCoroutine(GetResThread());
                                }
                                LogWrapper.LogDebug("requestQueue.Enqueue");
                                return;
                            }
                        }
                        // The caller is registered before GetWWW because the load can answer
                        // synchronously, for example on an empty path, and GetResCallback needs
                        // the list at that point.
                        list.Add(cbData);
                        LoadTask data = new LoadTask();
                        data.Url = path;
                        data.md5 = md5;
                        // GetResCallback reads the type at index 0 and the request at index 1.
                        object[] paras = new object[] { type, cbData };

                        GetWWW(data, new LoadCallback(GetResCallback), paras);
                    }
                }
            }
            else
            {
                // A TextAsset requested as string is answered with its text.
                if (type == typeof(string))
                {
                    TextAsset textAsset = obj as TextAsset;
                    if (textAsset != null)
                    {
                        obj = textAsset.text;
                    }
                }
            }
        }

        if (obj == null)
        {
            return;
        }

        if (Callback != null)
        {
            LogWrapper.LogDebug("direct callback in getRes, res type:" + obj.GetType());
            // Prefabs are instantiated, so each caller gets its own copy instead of the loaded
            // asset.
            if (type == typeof(GameObject))
            {
                LogWrapper.LogDebug("instaniate");
                GameObject go = UnityEngine.Object.Instantiate(obj as GameObject) as GameObject;
                Callback(path, go, param);
            }
            else
            {
                LogWrapper.LogDebug("not game object");
                Callback(path, obj, param);
            }
        }
    }
    
    /// <summary>
    /// Drains requestQueue in order. Below the limit it keeps dequeuing within the same frame. At
    /// the limit it yields, which waits one frame, and tries again until GetResCallback frees a
    /// slot. Requests with a null callback are dropped, and a path already in flight is joined
    /// without taking a slot.
    /// </summary>
    private IEnumerator GetResThread()
    {
        while (requestQueue.Count > 0)
        {
            IsInVoking = true;
            if (curReqCount < MAX_SYNC_REQ_RES_COUNT)
            {
                CallBackData data = requestQueue.Dequeue();
                if (data.cb != null)
                {
                    List<CallBackData> list = null;

                    lock (callbackDict)
                    {
                        if (callbackDict.ContainsKey(data.path))
                        {
                            list = callbackDict[data.path];
                            list.Add(data);
                            continue;
                        }
                        else
                        {
                            curReqCount++;
                            list = new List<CallBackData>();
                            callbackDict[data.path] = list;
                        }
                        list.Add(data);
                        LoadTask downData = new LoadTask();
                        downData.Url = data.path;
                        downData.md5 = data.md5;
                        object[] paras = new object[] { data.type, data };

                        GetWWW(downData, new LoadCallback(GetResCallback), paras);
                    }
                }
            }
            else
            {
                yield return false;
            }
        }
        IsInVoking = false;
    }


    void GetWWW(LoadTask downData, LoadCallback callback, object param)
    {
        LogWrapper.LogInfo("Pandora Begin GetWWW " + downData.Url);
        if (downData.LoadCnt <= 0)
        {
            LogWrapper.LogInfo("downData.LoadCnt <= 0");
            return;
        }

        downData.LoadCnt--;

        string final_path;
        // IsNeedDownload fills final_path only when the local copy is usable. Otherwise the file
        // is fetched at High priority, and OnDownLoadEnd resumes the load with the stored path.
        if (InstanceMng.instance.downLoader.IsNeedDownload(downData.Url, downData.md5, out final_path))
        {
            LogWrapper.LogInfo("IsNeedDownload");
            LoadData load_data = new LoadData(callback, param);
            InstanceMng.instance.downLoader.DownloadRes(downData.Url, DownloadPriority.High, OnDownLoadEnd, load_data);
        }
        else
        {
            LogWrapper.LogInfo("DoLoadRes");
            DoLoadRes(final_path, callback, param);
        }
    }

    void OnDownLoadEnd(string res_path, bool is_suc, object param)
    {
        LoadData load_data = param as LoadData;
        // A failed download becomes a failed load: the null path is reported through the callback
        // by DoLoadRes.
        if ((load_data == null) || (!is_suc))
        {
            LogWrapper.LogError("Pandora invalid load data on download " + res_path);
            DoLoadRes(null, load_data.callback, load_data.param);
        }
        else
        {
            DoLoadRes(res_path, load_data.callback, load_data.param);
        }
    }

    void DoLoadRes(string final_path, LoadCallback callback, object param)
    {
        LogWrapper.LogInfo("Pandora GetWWW begin load " + final_path);
        if (string.IsNullOrEmpty(final_path))
        {
            Debug.LogError("Pandora GetWWW: final_path is null");
            // This failure is reported synchronously, inside the caller's stack.
            callback(null, param);
            return;
        }
        InstanceMng.instance.coroutineMng.StartCoroutine(_StartGetWWW(final_path, callback, param));
    }

    private IEnumerator _StartGetWWW(string url, LoadCallback Callback, object param)
    {
        WWW res = new WWW("file:///" + url);
        yield return res;
        // The callback runs even when WWW reports an error; GetResCallback checks res.error
        // itself.
        if (Callback != null)
        {
            Callback(res, param);
        }
    }
    
    /// <summary>
    /// 读取资源完毕自动回调
    /// </summary>
    /// <param name="res"></param>
    /// <param name="param"></param>
    void GetResCallback(WWW res, object param)
    {
        // Answers every caller waiting on the path, then unregisters the path and frees its slot.
        // On a null or failed WWW each waiter receives null. On success the WWW is converted by
        // the requested type; a type not listed leaves obj null, so callers receive null.
        object[] paras = param as object[];
        Type type = paras[0] as Type;
        CallBackData cbData = paras[1] as CallBackData;
        string path = cbData.path;

        if ((res == null) || (!string.IsNullOrEmpty(res.error)))
        {
            if (callbackDict.ContainsKey(path))
            {
                curReqCount--;
                List<CallBackData> list = callbackDict[path];
                foreach (CallBackData list_data in list)
                {
                    if (list_data.cb != null)
                    {
                        list_data.cb(path, null, list_data.param);
                    }
                }
            }
            callbackDict.Remove(path);
            string error = (res == null) ? " no res " : res.error;
            LogWrapper.LogError("Pandora " + path + " load error " + error);
            LogWrapper.LogDebug("callbackDict.Remove(path);");
            return;
        }
        object obj = null;
        bool isPrefab = false;
        if (type == typeof(GameObject))
        {
            AssetBundle ab = res.assetBundle;
            obj = ab.mainAsset;
            isPrefab = true;
            // Unload(false) releases the bundle but keeps mainAsset loaded, and it is still used
            // below.
            ab.Unload(false);
        }
        else if (type == typeof(Texture2D) || type == typeof(Texture))
        {
            obj = res.texture;
        }
        else if (type == typeof(System.String))
        {
            obj = res.text;
        }
        else if (type == typeof(TextAsset))
        {
            obj = res.assetBundle.mainAsset as TextAsset;
            if (res.assetBundle != null)
            {
                res.assetBundle.Unload(false);
            }
        }
        else if (type == typeof(AudioClip))
        {
			try {
				// The AudioClip is taken from the AudioSource on the bundle's main GameObject; any
				// exception on the way is logged and yields null.
				obj = (res.assetBundle.mainAsset as GameObject).GetComponent<AudioSource>().clip;
				if (res.assetBundle != null)
				{
					res.assetBundle.Unload(false);
				}
			}
			catch (Exception e) {
				LogWrapper.LogError(string.Format("Pandora music convert error {0} {1}",path,e.Message));
				obj = null;
			}
        }
        else if (type == typeof(byte[]))
        {
            obj = res.bytes;
        }

        lock (callbackDict)
        {
            // A path no longer registered, for example after Clear, has no waiters left, and the
            // counter is left as it is.
            if (!callbackDict.ContainsKey(path))
            {
                return;
            }
            curReqCount--;
            int cnt = callbackDict[path].Count;
            // For prefabs each waiter gets its own instance; for other types all waiters share one
            // object.
            for (int i = 0; i < cnt; i++)
            {
                CallBackData data = callbackDict[path][i];
                ResCallback call = data.cb;
                if (isPrefab)
                {
                    GameObject go = UnityEngine.Object.Instantiate(obj as GameObject) as GameObject;
                    call(path, go, data.param);
                }
                else
                {
                    call(path, obj, data.param);
                }
            }
            callbackDict.Remove(path);
        }
    }
}
