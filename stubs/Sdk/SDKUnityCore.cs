// Stand-in for the 9game (UC) Unity SDK (SDKUnityCore, SDKUnityProtocolKeys): no payment service here,
// so pay always answers unpaid, through the _BuyFail message the SDK sends to the SDKWrapper objects.
using UnityEngine;

public static class SDKUnityProtocolKeys
{
	public const string APP_ID = "appId";
	public const string PRI_KEY = "priKey";
	public const string PUB_KEY = "pubKey";
	public const string APP_NAME = "appName";
	public const string PRODUCT_ID = "productId";
	public const string CP_ORDER_ID = "cpOrderId";
	public const string NOTIFY_URL = "notifyUrl";
}

public static class SDKUnityCore
{
	public static void init(string json) { }

	public static void exitSDK() { }

	public static void pay(string json)
	{
		Debug.Log("9game SDK: pay " + json + " -> unpaid");
		foreach (GameObject root in EngineHost.Roots)
			foreach (SDKWrapper w in root.GetComponentsInChildren<SDKWrapper>(false))
				w.gameObject.SendMessage("_BuyFail", SendMessageOptions.DontRequireReceiver);
	}
}
