/*
 * Sends server requests one at a time from a queue using Unity's WWW, posting JSON-RPC bodies to a
 * URL built from host, port, service name and session. SendRequest only enqueues. Update starts a
 * coroutine for the head request whenever none is running, and the request stays at the head until
 * RequestEnd dequeues it. Each request ends as TIMEOUT, CLOSED, ERROR or NORMAL: NORMAL data goes
 * to the request's own callback, and the other results go to INetCallback.OnFail. OnBegin runs for
 * busy requests and OnComplete after every request.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// NetWrapper sets res and data. type is the target for non-primitive results, and param is handed
/// back unchanged to cb.
/// </summary>
public class RequestInfo {
    public string service;
    public string method;
    public object[] args;
    public Type type;
    public ResultType res = ResultType.LOADING;
    public bool busy = true;
    public object data;
    public ReplyDelegate cb;
    public object param;
    public float tmp;
}

public class HostInfo {
    private string mAddress = "127.0.0.1";
    private ushort mPort = 33502;

    public HostInfo(string addr, ushort port) {
        mAddress = addr;
        mPort = port;
    }

    public string Address { get { return mAddress; } }
    public ushort Port { get { return mPort; } }
}

/// <summary>
/// 基于WWW的网络服务器
/// </summary>
public class NetWrapper:MonoBehaviour {

    private INetCallback mCallback;
    // 网络请求队列
    private Queue<RequestInfo> mRequests = new Queue<RequestInfo>();
    // 请求的异步接口
    private bool mRequesting;
    // json接口的主体url
    private HostInfo mHostInfo;
    // 服务端会话编号
    private string mSession = String.Empty;
    // 网络连接timeout时间
    private int mTimeout = 20000;
    // 是否有网络请求还在继续
    public bool isNetBusy { get { return mRequests.Count > 0; } }

    public void SetCallback(INetCallback cb) {
        mCallback = cb;
    }

    public void SetServerAddress(string addr, ushort port) {
        mHostInfo = new HostInfo(addr, port);
    }

    public void SetSession(string session) {
        mSession = session;
    }

    public void SetTimeout(int timeout) {
        mTimeout = timeout;
    }

    public void SendRequest(RequestInfo req) {
        mRequests.Enqueue(req);
    }

	public void Update () {
        // mRequesting keeps a second coroutine from starting while the head request is in flight.
        // Peek keeps that request queued.
        if (mRequests.Count > 0 && !mRequesting) {
            StartCoroutine(DoRequest(mRequests.Peek()));
        }
    }

    private IEnumerator DoRequest(RequestInfo requestObj) {
        mRequesting = true;
        if (requestObj.busy) {
            // SetCallback must have been called first; OnComplete is called without a null check
            // as well.
            mCallback.OnBegin();
        }

        float requestTimer = 0.0f;
        WWW request =
            new WWW(MakeServerUrl(requestObj.service), CreateRequest(requestObj.method, requestObj.args));
        while (!request.isDone) {
            // The timer counts milliseconds of scaled Time.deltaTime. With the default 20000 at
            // about 16.7 ms per frame, it times out after roughly 1200 frames, and it never does
            // while Time.timeScale is 0.
            requestTimer += Time.deltaTime * 1000.0f;
            if (requestTimer >= mTimeout) {
                requestObj.res = ResultType.TIMEOUT;
                RequestEnd(requestObj);
                yield break;
            }
            yield return null;
        }

        if (!string.IsNullOrEmpty(request.error)) {
            LogWrapper.LogError("WWW meet error: " + request.error);
            requestObj.res = ResultType.CLOSED;
        } else {
            ParseResponse(requestObj, request.text);
        }
        RequestEnd(requestObj);
    }

    // 一个请求到头了
    private void RequestEnd(RequestInfo requestObj) {
        // The callback runs before the dequeue. A request sent from inside cb therefore waits
        // behind this one, and isNetBusy is still true while cb runs.
        ProcessReq(requestObj);
        mRequests.Dequeue();
        mRequesting = false;
        mCallback.OnComplete();
    }

    private void ParseResponse(RequestInfo req, string responseStr) {
        JsonData response;
        try {
            // Unparseable text, and text that ParseJson turns into null, both end as ERROR instead
            // of throwing.
            response = (JsonData)ParseJson(typeof(JsonData), responseStr);
        } catch (Exception) {
            response = null;
        }
        if (response == null) {
            req.res = ResultType.ERROR;
            return;
        }
        JsonData err = response["error"];
        // 服务器错误应答
        if (err != null) {
            req.res = ResultType.ERROR;
            return;
        }
        // 服务器正常应答
        req.res = ResultType.NORMAL;
        // Primitive results are stored as they are; only objects and arrays are mapped to
        // req.type.
        JsonData jsonData = response["result"];
        if (jsonData == null) {
            req.data = null;
        } else if (jsonData.IsBoolean) {
            req.data = (bool)jsonData;
        } else if (jsonData.IsInt) {
            req.data = (int)jsonData;
        } else if (jsonData.IsLong) {
            req.data = (long)jsonData;
        } else if (jsonData.IsDouble) {
            req.data = (double)jsonData;
        } else if (jsonData.IsString) {
            req.data = (string)jsonData;
        } else {
            req.data = ParseJson(req.type, jsonData.ToJson());
        }
    }

    private object ParseJson(Type type, string json) {
        if (json == null) {
            return null;
        }
        if (json.Equals(string.Empty)) {
            return null;
        }
        if (json.Equals("null")) {
            return null;
        }
        if (json.Equals("{}")) {
            return null;
        }

        return JsonMapper.ToObject(json, type);
    }

    private void ProcessReq(RequestInfo req) {
        // Only NORMAL reaches cb, and its data may be null when the result was null, "{}" or
        // missing.
        if (req.res == ResultType.NORMAL) {
            if (req.cb != null) {
                req.cb(req.data, req.param);
            }
        } else {
            if (mCallback != null) {
                mCallback.OnFail(req);
            }
        }
        
    }

    // url搭建
    private string MakeServerUrl(string serverName) {
        if (string.IsNullOrEmpty(mSession)) {
            return string.Format("http://{0}:{1}/remote/{2}", mHostInfo.Address, mHostInfo.Port, serverName);
        }
        return string.Format("http://{0}:{1}/remote/{2}?sid={3}", mHostInfo.Address, mHostInfo.Port, serverName, mSession);
    }

    // json rpc请求对象
    private byte[] CreateRequest(string method, object[] args) {
        // 创建请求对象
        IDictionary<string, object> request = new Dictionary<string, object>();
        // The id is always 1. The UTF-8 bytes become the WWW post data, which makes this a POST.
        request["id"] = 1;
        request["method"] = method;
        request["params"] = args;
        return Encoding.UTF8.GetBytes(JsonMapper.ToJson(request));
    }
}
