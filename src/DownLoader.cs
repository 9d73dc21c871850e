/*
 * Downloads named resources over HTTP into local storage, with at most five transfers running at
 * once and the rest held in per-priority queues. DownloadRes does one of three things: it starts a
 * DownloadTask through a coroutine on the shared coroutine manager, attaches the caller to a task
 * already in flight, or queues the request. Each finished or timed-out task frees a slot, and
 * PriorityCheck then starts the oldest task of the highest non-empty priority. Update advances
 * every active task's timeout clock each frame. Callers get the stored file path with true on
 * success, or the resource name with false on failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pairs one caller's callback with the value handed back to it, so several callers can wait on one
/// download.
/// </summary>
internal class DownUserData
{
    public readonly DownLoader.DownloadCallback callback;
    public readonly object param;

    public DownUserData(DownLoader.DownloadCallback callback, object param)
    {
        this.callback = callback;
        this.param = param;
    }
}

/// <summary>
/// One resource transfer and every caller waiting for it; it only flags a timeout, and DownLoader
/// acts on that flag.
/// </summary>
internal class DownloadTask
{
    private const float DownloadAbsoluteTimeOut = 60f;
    /// <summary>
    /// Every 20 seconds of active download, progress must have grown by at least ProgressInterval
    /// since the previous check, or the task times out.
    /// </summary>
    private const float ProgressTimeStamp = 20f;
    public const float ProgressInterval = 0.005f;

    public readonly string ResName;
    public WWW download_link;
    private List<DownUserData> m_DownUserDatas = new List<DownUserData>();

    private float absolut_time_count;
    private float progress_time_count;
    private float last_progress;

    private bool is_time_out;
    public bool IsTimeOut { get { return is_time_out; } }

    public string md5 = string.Empty;

    public DownloadTask(string resName)
    {
        ResName = resName;
    }

    public List<DownUserData> DownUserDatas
    {
        get
        {
            return m_DownUserDatas;
        }
    }

    /// <summary>
    /// Called once per frame by DownLoader.Update. Both clocks advance only while a WWW is attached
    /// and no timeout has been flagged, and once is_time_out is set it stays set. Example: progress
    /// of 0.30 at the 20-second check and 0.303 at the 40-second check differ by 0.003, which is
    /// below 0.005, so the task times out although the 60-second absolute limit was not reached.
    /// </summary>
    public void update()
    {
        if (is_time_out || download_link == null)
        {
            return;
        }
        absolut_time_count += Time.deltaTime;
        progress_time_count += Time.deltaTime;

        if (absolut_time_count >= DownloadAbsoluteTimeOut)
        {
            is_time_out = true;
            LogWrapper.LogDebug("Pandora download time out by absoluttime " + ResName);
            return;
        }
        if (progress_time_count >= ProgressTimeStamp)
        {
            progress_time_count = 0;

            if ((download_link.progress - last_progress) < ProgressInterval)
            {
                is_time_out = true;
                LogWrapper.LogDebug("Pandora download time out by interval judge " + ResName);
                return;
            }
            // The baseline moves only after a passing check, so each window is measured against
            // the previous check.
            last_progress = download_link.progress;
        }
    }
}


public class DownLoader : MonoBehaviour
{

    /// <summary>
    /// Counts _Download coroutines that have started but have not yet completed or timed out; it is
    /// compared with MAX_PARALLEL_NUM to decide whether a new request starts at once.
    /// </summary>
    private int m_CurParallelDownloadNum;
    /// <summary>
    /// Waiting tasks by priority. The lists are created in Start, so DownloadRes needs Start to
    /// have run first.
    /// </summary>
    private Dictionary<DownloadPriority, List<DownloadTask>> m_PriTasks = new Dictionary<DownloadPriority, List<DownloadTask>>();
    /// <summary>
    /// Active tasks by resource name, used to merge duplicate requests and to scan for timeouts.
    /// </summary>
    private Dictionary<string, DownloadTask> m_DownloadingTasks = new Dictionary<string, DownloadTask>();
    static int MAX_PARALLEL_NUM = 5;

    /// <summary>
    /// A scratch list reused each frame; names are gathered here because a Dictionary cannot be
    /// changed while it is being enumerated.
    /// </summary>
    List<string> time_out_res = new List<string>();

    public DownLoader()
    {

    }

    /// <summary>
    /// Creates one empty queue for every priority from PriorityBegin through High.
    /// </summary>
    void Start()
    {
        for (DownloadPriority i = DownloadPriority.PriorityBegin; i <= DownloadPriority.High; ++i)
        {
            m_PriTasks[i] = new List<DownloadTask>();
        }
    }

    void Update()
    {
        if (m_DownloadingTasks.Count == 0)
        {
            return;
        }

        foreach (KeyValuePair<string, DownloadTask> pair in m_DownloadingTasks)
        {
            pair.Value.update();
            if (pair.Value.IsTimeOut == true)
            {
                time_out_res.Add(pair.Key);
            }
        }

        if (time_out_res.Count > 0)
        {
            foreach (string time_out_res_name in time_out_res)
            {
                // This task's _Download coroutine is still waiting on its WWW; when that finishes
                // it sees IsTimeOut and does nothing, so the slot and callbacks are released only
                // here.
                DownloadTask timed_out_task = m_DownloadingTasks[time_out_res_name];
                timed_out_task.download_link = null;
                m_CurParallelDownloadNum--;
                m_DownloadingTasks.Remove(time_out_res_name);
                foreach (var data in timed_out_task.DownUserDatas)
                {
                    if (data.callback != null)
                    {
                        // Timed-out callers receive the resource name rather than a file path,
                        // together with false.
                        data.callback.Invoke(timed_out_task.ResName, false, data.param);
                    }
                }

            }
            time_out_res.Clear();
            // Only one queued task is started per call, even if several slots were freed in this
            // frame.
            if (m_CurParallelDownloadNum < MAX_PARALLEL_NUM)
            {
                PriorityCheck();
            }
        }
    }

    //path返回本地全路径
    public bool IsNeedDownload(string res, string md5, out string path)
    {
        // Returns true when the caller must download. A missing file is first copied from the
        // bundled assets, and a download is required only if that copy fails. path is filled only
        // when the local copy is usable, so an exception gives false with an empty path, which
        // ResLoader.DoLoadRes reports as a failed load.
        path = string.Empty;

        try
        {
            string filePath = GameHelper.GetStoragePath() + res;
            if (!GameHelper.IsFileExist(filePath))
            {
                Debug.Log("Pandora copy " + res + " to " + filePath);
                if (!GameHelper.CopyAssetFile(res, filePath))
                {
                    Debug.Log("Pandora " + res + " failed on copy, must download ");
                    return true;
                }
            }

            if (IsNeedUpdate(res, md5))
            {
                return true;
            }

            path = filePath;

            return false;

        }
        catch (System.Exception e)
        {
            LogWrapper.LogError("Pandora " + e.ToString());
            return false;
        }
    }


    bool IsNeedUpdate(string res, string md5)
    {
        // With no expected hash, any existing copy is accepted.
        if (string.IsNullOrEmpty(md5))
        {
            return false;
        }

        byte[] data = GameHelper.LoadBinaryFromFile(res);

        // Compares the file's MD5 with the expected string through Equals, so its case and format
        // must match what GetMD5 returns; any mismatch asks for a fresh download.
        return !GameHelper.GetMD5(data).Equals(md5);
    }

    void DoDownload(DownloadTask task)
    {
        Debug.Log("Pandora begin download " + task.ResName);
        // Runs on the shared coroutine manager, so ResLoader.Clear, which stops every coroutine
        // there, also stops downloads in progress.
        InstanceMng.instance.coroutineMng.StartCoroutine(_Download(task));
    }

    IEnumerator _Download(DownloadTask task)
    {
        // StartCoroutine runs this body up to the first yield at once, so the slot count and
        // registration are in place before DownloadRes returns, and a second request for the same
        // name joins this task.
        m_CurParallelDownloadNum++;
        m_DownloadingTasks[task.ResName] = task;
        var url = GetDownloadUrl(task.ResName);
        LogWrapper.LogDebug("Pandora real download " + url);
        WWW down_res = new WWW(url);
        task.download_link = down_res;
        yield return down_res;

        // A task that already timed out was released by Update; skipping here keeps the slot from
        // being freed twice and the callbacks from firing twice.
        if (task.IsTimeOut == false)
        {
            m_CurParallelDownloadNum--;
            m_DownloadingTasks.Remove(task.ResName);
            task.download_link = null;
            if (!string.IsNullOrEmpty(down_res.error))
            {
                LogWrapper.LogError("Pandora res download failed on " + url + " " + down_res.error);
                foreach (var data in task.DownUserDatas)
                {
                    if (data.callback != null)
                    {
                        data.callback.Invoke(task.ResName, false, data.param);
                    }
                }
            }
            else
            {
                // On success the bytes are written under the storage path, and every caller
                // receives that full local path.
                GameHelper.SaveFile(GameHelper.GetStoragePath() + task.ResName, down_res.bytes);
               
                foreach (var data in task.DownUserDatas)
                {
                    if (data.callback != null)
                    {
                        data.callback.Invoke(GameHelper.GetStoragePath() + task.ResName, true ,data.param);
                    }
                }
            }

            if (m_CurParallelDownloadNum < MAX_PARALLEL_NUM)
            {
                PriorityCheck();
            }
        }
    }

    string GetDownloadUrl(string res)
    {
        // Joins the configured base URL and the resource name by plain concatenation, with no
        // separator added.
        return InstanceMng.instance.GetLogicModule<ISystem>().sysCfg.resUrl + res;
    }

    void PriorityCheck()
    {
        // Scans from High down to Middle and starts the oldest task of the first non-empty queue;
        // queues below Middle are not scanned here.
        for (DownloadPriority i = DownloadPriority.High; i >= DownloadPriority.Middle; i--)
        {
            if (m_PriTasks[i].Count > 0)
            {
                DownloadTask task = m_PriTasks[i][0];
                m_PriTasks[i].Remove(task);
                DoDownload(task);
                break;
            }
        }
    }
    
	/// <summary>
	/// res_path is the stored full path on success and the requested name on failure.
	/// </summary>
	public delegate void DownloadCallback(string res_path, bool is_suc, object param);

    /// <summary>
    /// The order of checks matters. An empty name fails at once. At the parallel limit, or when
    /// High tasks are waiting and this request is lower, the request is queued even if the same
    /// name is already downloading. Otherwise it joins an active task of the same name or starts a
    /// new one immediately.
    /// </summary>
    public void DownloadRes(string res, DownloadPriority pri, DownloadCallback callback, object param)
    {
        if (string.IsNullOrEmpty(res))
        {
            LogWrapper.LogDebug("Pandora Request empty downloadres");
            if (callback != null)
            {
                callback(res, false, param);
            }
            return;
        }

        if (m_CurParallelDownloadNum >= MAX_PARALLEL_NUM)
        {
            AddTask(res, pri, callback, param);
            return;
        }

        if (m_PriTasks[DownloadPriority.High].Count > 0 && pri < DownloadPriority.High)
        {
            AddTask(res, pri, callback, param);
            return;
        }

        if (m_DownloadingTasks.ContainsKey(res))
        {
            m_DownloadingTasks[res].DownUserDatas.Add(new DownUserData(callback, param));
            return;
        }

        DownloadTask new_task = new DownloadTask(res);
        new_task.DownUserDatas.Add(new DownUserData(callback, param));
        DoDownload(new_task);
    }

    /// <summary>
    /// Merges with a queued task of the same name in the same priority list; the same name under a
    /// different priority becomes a separate task.
    /// </summary>
    void AddTask(string res, DownloadPriority pri, DownloadCallback callback, object param)
    {
        DownloadTask task = FindDownloadTask(pri, res);
        if (task != null)
        {
            task.DownUserDatas.Add(new DownUserData(callback, param));
            return;
        }

        task = new DownloadTask(res);
        task.DownUserDatas.Add(new DownUserData(callback, param));
        m_PriTasks[pri].Add(task);
    }

    DownloadTask FindDownloadTask(DownloadPriority pri, string res)
    {
        return FindTaskInList(m_PriTasks[pri], res);
    }

    DownloadTask FindTaskInList(List<DownloadTask> queue, string res)
    {
        foreach (DownloadTask task in queue)
        {
            // String.Equals here compares ordinally, so names differing only in case are separate
            // tasks.
            if (task.ResName.Equals(res))
            {
                return task;
            }
        }

        return null;
    }
}
