// Stand-in for the ShareSDK Unity plugin (cn.sharesdk.unity3d): no share service here, so each request
// reports its result to the caller's callback at once (a share completes with shareResult).
using System.Collections;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
	public enum PlatformType
	{
		SinaWeibo = 1,
		QZone = 6,
		WeChatTimeline = 23,
		// The later plugin's name for the same WeChat moments timeline.
		WeChatMoments = WeChatTimeline,
		Any = 99,
	}

	public enum ResponseState { Success = 1, Fail = 2, Cancel = 3 }

	// Content types; the project sends Image.
	public enum ShareType { Text = 0, Image = 1 }

	public delegate void ShareResultEvent(ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end);
	public delegate void GetUserInfoResultEvent(ResponseState state, PlatformType type, Hashtable user, Hashtable error);

	public class ShareSDK : MonoBehaviour
	{
		// What a share reports; a test may set Fail or Cancel.
		public static ResponseState shareResult = ResponseState.Success;
		public static string callbackObjectName;

		public static void setCallbackObjectName(string name)
		{
			callbackObjectName = name;
		}

		public static void cancelAuthorie(PlatformType type) { }

		// No platform account is signed in here.
		public static void getUserInfo(PlatformType type, GetUserInfoResultEvent callback)
		{
			if (callback != null) callback(ResponseState.Fail, type, null, Error("no account"));
		}

		public static void shareContent(PlatformType type, Hashtable content, ShareResultEvent callback)
		{
			Debug.Log("ShareSDK: share to " + type + ": " + content["title"] + " " + content["url"] + " -> " + shareResult);
			if (callback != null)
				callback(shareResult, type, shareResult == ResponseState.Success ? content : null,
					shareResult == ResponseState.Fail ? Error("share failed") : null, true);
		}

		static Hashtable Error(string msg)
		{
			Hashtable error = new Hashtable();
			error["error_msg"] = msg;
			return error;
		}
	}
}
