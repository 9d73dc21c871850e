using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class SDKWrapper : MonoBehaviour
{
	public delegate void LoginDelegate(bool bindLogin = false);
	public static LoginDelegate LoginEvent = null;

	public static VoidStringDelegate PayEvent;

	private static SDKWrapper Instance;

	private static BtnClickCallBack jj;

	[DllImport("__Internal")]
	private static extern void _Login();

	[DllImport("__Internal")]
	private static extern void _Pay(string produceId);

	[DllImport("__Internal")]
	private static extern string _GetDeviceToken();

	[DllImport("__Internal")]
	private static extern bool _CheckTW();

	void Awake()
	{
		Instance = this;
	}

	public static bool TDEnable()
	{
		return true;
	}

	public static string GetTD_ID()
	{
		return "YOUR_TD_ID";
	}

	public static string GetToken()
	{
		string token = string.Empty;
		#if UNITY_ANDROID && !UNITY_EDITOR
			GameHelper.CheckAndroidVar();
			token = GameHelper.activity.Call<string>("GetToken");
		#elif UNITY_IOS && !UNITY_EDITOR
		#else
		#endif
		return token;
	}

	public static bool CheckTW()
	{
		bool bTw = false;
		#if UNITY_ANDROID && !UNITY_EDITOR
			GameHelper.CheckAndroidVar();
			bTw = GameHelper.activity.Call<bool>("CheckTW");
		#elif UNITY_IOS && !UNITY_EDITOR
			bTw = _CheckTW();
		#else
		#endif
		return bTw;
	}

	public static bool IsThirdLogin()
	{
		if (Application.platform == RuntimePlatform.Android
		    || Application.platform == RuntimePlatform.IPhonePlayer)
			return true;
		return false;
	}

	public static bool IsQQInstalled()
	{
		bool bInstall = false;
	#if UNITY_ANDROID && !UNITY_EDITOR
		bInstall = GameHelper.activity.Call<bool>("IsQQInstalled");
	#else
		#endif
		return bInstall;
	}
	public static bool IsWXInstalled()
	{
		bool bInstall = false;
	#if UNITY_ANDROID && !UNITY_EDITOR
		bInstall = GameHelper.activity.Call<bool>("IsWXInstalled");
	#else
		bInstall = false;
		#endif
		return bInstall;
	}
	
	public static void AutoLogin()
	{
	#if UNITY_ANDROID && !UNITY_EDITOR
		GameHelper.CheckAndroidVar();
		GameHelper.activity.Call("AutoLogin");
	#elif UNITY_IOS && !UNITY_EDITOR
		LoginIOS();
	#else
	#endif
	}
	
	private static void LoginIOS()
	{

	}

	private void HandleAuthenticated (bool success)
	{
		if (success) {
			if (!string.IsNullOrEmpty(Social.localUser.id)) {
				InstanceMng.instance.uiInfo.bingId = Social.localUser.id;
			}
			if (LoginEvent != null)
				LoginEvent (true);
		} else {
			if (LoginEvent != null)
				LoginEvent (false);

		}
	}


	public static void Login(string param)
	{

#if UNITY_ANDROID && !UNITY_EDITOR
		GameHelper.activity.Call("Login", param);
#elif UNITY_EDITOR
#else
#endif
	}

	public void _OnLogin(string param)
	{
		if (LoginEvent != null) {

			if (!string.IsNullOrEmpty(param)) {
				InstanceMng.instance.uiInfo.account = param;
			}

			LoginEvent(false);
		}
	}

	public static void Pay(string produceId, string orderId)
	{
	#if UNITY_ANDROID && !UNITY_EDITOR
		GameHelper.activity.Call("Pay", produceId, orderId);
	#elif UNITY_EDITOR
		PopupMsgBox.Alert(string.Empty, "Current platform can't pay", null, null);
	#elif UNITY_IOS
		_Pay(produceId);
	#else
		Pay9Game(produceId, orderId);
	#endif
	}

	private static void Pay9Game(string productId, string orderId)
	{
		Dictionary<string, string> payData = new Dictionary<string, string>();
		payData.Add(SDKUnityProtocolKeys.APP_NAME, InstanceMng.instance.GetDesc(11001));
		payData.Add(SDKUnityProtocolKeys.PRODUCT_ID, productId);
		payData.Add(SDKUnityProtocolKeys.CP_ORDER_ID, orderId);
		payData.Add(SDKUnityProtocolKeys.NOTIFY_URL, "http://notify.example:3321/notify/jiuyou");

		string jsonStr = MiniJSON.Json.Serialize(payData);
		SDKUnityCore.pay(jsonStr);
	}
	
	public void _BuySuccess(string param)
	{
		InstanceMng.instance.mainState.OnComplete();
		
		if (PayEvent != null)
		{
			PayEvent(param);
		}
	}

	public void _BuyFail()
	{
		InstanceMng.instance.mainState.OnComplete();
	}

	public void _Relogin()
	{
		InstanceMng.instance.mainState.OnComplete();
		PopupMsgBox.Alert(
			string.Empty, InstanceMng.instance.GetDesc(20009), 
			(obj) => { InstanceMng.instance.mainState.Logout(); });
	}

	public void _TestLog(string param)
	{
		LogWrapper.LogError(param);
	}

	public void _Logout()
	{
		InstanceMng.instance.mainState.Logout();
	}
}
