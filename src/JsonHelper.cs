/*
 * Thin wrappers over LitJson's JsonMapper for converting to and from JSON. Parse failures are
 * logged together with the input text and come back as a null or default result rather than as an
 * exception.
 */
using System;
using UnityEngine;
using LitJson;

public static class JsonHelper
{
	/// <summary>
	/// True when the named child is non-null. If jtype is anything other than None, the child must
	/// also have that JsonType.
	/// </summary>
	public static bool IsExsitNode(JsonData node,string name,JsonType jtype = JsonType.None)
	{
		if(jtype==JsonType.None)
		{
			return (node[name] != null);
		}
		else
		{
			return ((node[name] != null) && (node[name].GetJsonType() == jtype));
		}
	}

    public static string ToJson(object obj)
    {
        return JsonMapper.ToJson(obj);
    }

    public static JsonData ToObject(string json)
    {
        JsonData outObj = null;
        try
        {
            outObj = JsonMapper.ToObject(json);
        }
        catch (Exception e)
        {
            Debug.LogError("Json To JsonData Failed! " + e + "\n" + json);
        }
        return outObj;
    }

    public static T ToObject<T>(string json)
    {
        // On failure this returns default(T), such as 0 for an int, so a caller cannot tell a
        // failed parse from a parsed zero.
        T outObj = default(T);
        try
        {
            outObj = JsonMapper.ToObject<T>(json);
        }
        catch (Exception e)
        {
            Debug.LogError("Json To " + typeof(T).Name + " Failed! " + e + "\n" + json);
        }
        return outObj;
    }

    public static long Int32toInt64(int value)
    {
        return value;
    }
}
