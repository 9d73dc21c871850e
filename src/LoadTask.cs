/*
 * Small holders that carry a resource request through ResLoader. LoadTask describes one file
 * fetch, LoadData keeps a callback and its value across a download, and CallBackData records one
 * caller's GetRes request.
 */
using UnityEngine;
using System;

internal class LoadTask
{
    private string url;
    public string md5;
    /// <summary>
    /// Starts at 1, and ResLoader.GetWWW decrements it before loading, so each LoadTask is fetched
    /// once.
    /// </summary>
    public int LoadCnt;

    public LoadTask()
    {
        Init();
    }

    private void Init()
    {
        LoadCnt = 1;
    }

    public string Url
    {
        get
        {
            return url;
        }
        set
        {
            // Null or empty input is ignored and the previous value is kept. Otherwise
            // percent-escapes are decoded, so "a%20b" is stored as "a b".
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            url = WWW.UnEscapeURL(value);
        }
    }
}

internal class LoadData
{
	public readonly LoadCallback callback;
	public readonly object param;

    public LoadData(LoadCallback callback, object param)
	{
		this.callback = callback;
		this.param = param;
	}
}


internal class CallBackData{
    public ResCallback cb;
    public object param;
    public string path;
	public Type type;
    public string md5;

    public CallBackData(ResCallback cb, object param, string path, string md5, System.Type type)
	{
        this.cb = cb;
        this.param = param;
        this.path = path;
        this.type = type;
        this.md5 = md5;
	}
}
