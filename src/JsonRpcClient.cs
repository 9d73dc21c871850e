/*
 * Makes blocking JSON-RPC calls through one web client and converts the reply. Invoke builds a
 * request with the fixed id 1, POSTs it to the current url and waits for the response text.
 * ParseResponse throws SystemException when the reply has an error. Otherwise it returns bool,
 * int, long, double and string results as they are, and maps other results to the requested type
 * with LitJson.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class JsonRpcClient
{
	private string url;
	private ThisWebClient wc;

	public JsonRpcClient (string url)
	{
        this.url = url;
		wc = new ThisWebClient();
		// With Proxy set to null, requests go out directly without any proxy.
		wc.Proxy = null;
		wc.Headers.Add("Content-Type", "application/json-rpc"); // 设定头部信息，http协议必须带上Content-Type
		wc.Encoding = System.Text.Encoding.UTF8;	                // 使用UTF-8字符集，否则中文传输时会有乱码。
	}

	public JsonData Invoke(string method, object[] args){		
		return Invoke<JsonData>(method, args);
	}

	public T Invoke<T>(string method, object[] args){	
        // Primitive results come back boxed as their own type, so T must match. For example,
        // Invoke<long> on the reply 5 gets a boxed int, and this cast throws InvalidCastException.
        return (T)Invoke(typeof(T), method, args);
    }

    public object Invoke(Type type, string method, object[] args) {
        // 向服务器发送数据。UploadString方法的param为字符串数据
        string responseText = wc.UploadString(url, "POST", CreateRequest(method, args));

        return ParseResponse(type, responseText); // 返回的数据也是json数据
    }

    private string CreateRequest(string method, object[] args) {
        // 创建请求对象
        IDictionary<string, object> request = new Dictionary<string, object>();
        // The id is always 1, and the response is never checked against it.
        request["id"] = 1;
        request["method"] = method;
        request["params"] = args;
        string requestStr = JsonMapper.ToJson(request);
        return requestStr;
    }

	private object ParseResponse(Type type, string responseStr) {
        JsonData response = (JsonData)ParseJson(typeof(JsonData), responseStr);
		JsonData err = response["error"];

        if (err != null) {
			throw new SystemException(err.ToJson());
		}

        JsonData jsonData = response["result"];
		if (jsonData == null) {
			return null;
		}
        // Primitive results return before type is used, so type only applies to objects and
        // arrays.
        if (jsonData.IsBoolean)
			return (bool)jsonData;
		if (jsonData.IsInt)
			return (int)jsonData;
		if (jsonData.IsLong)
			return (long)jsonData;
		if (jsonData.IsDouble)
			return (double)jsonData;
		if (jsonData.IsString)
			return (string)jsonData;

        return ParseJson(type, jsonData.ToJson());
    }

    private object ParseJson(Type type, string json)
	{
		// Null, empty, "null" and "{}" all return null without mapping, so an empty-object result
		// reaches the caller as null.
		if (json == null) {
			return null;
		}
		if (json.Equals (string.Empty)) {
			return null;
		}
		if (json.Equals ("null")) {
			return null;
		}
        if (json.Equals("{}")) {
            return null;
        }

        return JsonMapper.ToObject(json, type);
    }

    public void SetTimeout(int timeout) {
        wc.SetTimeout(timeout);
    }

    public void SetURL(string url) {
        // The new url applies to the next Invoke call.
        this.url = url;
    }
}
