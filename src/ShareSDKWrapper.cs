using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using cn.sharesdk.unity3d;

public class PlatUserInfo
{
	public string uid;		//!< 授权帐户uid
	public string nick;		//!< 授权帐户显示名称
	public string image;	//!< 授权帐户头像
}

public class ShareSDKWrapper : MonoBehaviour {

	public static string sShareIslandImage = "art/share/island.jpg";
	public static string sShareCardImage = "art/share/card.jpg";
	public static string sShareChestImage = "art/share/chest.jpg";
	public static string sShareMixImage = "art/share/mix.jpg";
	public static string sShareQuestImage = "art/share/quest.jpg";
	public static string sShareBookImage = "art/share/book.jpg";
	public static string sShareDailyImage = "art/share/daily.jpg";
	public static string sShareShippingImage = "art/share/shipping.jpg";
	public static string sShareFusionImage = "art/share/mix.jpg";
	public static string sShareGeneralImage = "art/share/general.jpg";

	public delegate void GetUserInfoDelegate(PlatUserInfo info);
	public event GetUserInfoDelegate GetUserInfoEvent;

	IEnumerator Start()
	{
		yield return null;
		ShareSDK.setCallbackObjectName("_GlobalObject");

#if UNITY_ANDROID
		ShareSDK.open("YOUR_SHARESDK_APP_KEY");

		yield return null;

		Hashtable wcConf = new Hashtable();
		wcConf.Add("app_id", "YOUR_WECHAT_APP_ID");  
		ShareSDK.setPlatformConfig(PlatformType.WeChatTimeline, wcConf);

		Hashtable qzConf = new Hashtable();
		qzConf.Add("app_id", "YOUR_QQ_APP_ID");
		qzConf.Add("app_key", "YOUR_QQ_APP_KEY");
		ShareSDK.setPlatformConfig(PlatformType.QZone, qzConf);

		Hashtable sinaWeiboConf = new Hashtable();
		sinaWeiboConf.Add("app_key","YOUR_WEIBO_APP_KEY");  
		sinaWeiboConf.Add("app_secret","YOUR_WEIBO_APP_SECRET");
		sinaWeiboConf.Add("redirect_uri","https://api.weibo.com/oauth2/default.html");  
		ShareSDK.setPlatformConfig(PlatformType.SinaWeibo, sinaWeiboConf);
#elif UNITY_IPHONE
		ShareSDK.open("YOUR_SHARESDK_IOS_APP_KEY");

		Hashtable sinaWeiboConf = new Hashtable();
		sinaWeiboConf.Add("app_key","YOUR_WEIBO_APP_KEY");  
		sinaWeiboConf.Add("app_secret","YOUR_WEIBO_APP_SECRET");
		sinaWeiboConf.Add("redirect_uri","https://api.weibo.com/oauth2/default.html");  
		ShareSDK.setPlatformConfig(PlatformType.SinaWeibo, sinaWeiboConf);
		
		//微信  
		Hashtable itemWC = new Hashtable ();  
		itemWC.Add ("app_id", "YOUR_WECHAT_APP_ID");  
		itemWC.Add ("app_secret", "YOUR_WECHAT_APP_SECRET");
		ShareSDK.setPlatformConfig (PlatformType.WeChatTimeline, itemWC);  
		//QQ空间  
		Hashtable itemQZ = new Hashtable ();  
		itemQZ.Add ("app_id", "YOUR_QQ_APP_ID");  
		itemQZ.Add ("app_key", "YOUR_QQ_APP_KEY");  
		ShareSDK.setPlatformConfig (PlatformType.QZone, itemQZ);  
#endif
	}

	public void GetUserInfo()
	{
		ShareSDK.cancelAuthorie (PlatformType.QZone);
		GetUserInfoResultEvent userInfoResultEvent = new GetUserInfoResultEvent (this.GetUserInfoResultHandler);
		ShareSDK.getUserInfo (PlatformType.QZone, userInfoResultEvent);
	}

	System.Action mShareCb;

	public void Share(cn.sharesdk.unity3d.PlatformType type, ShareModule module, System.Action cb)
	{
		mShareCb = cb;
		switch (type)
		{
		case PlatformType.SinaWeibo:
			ShareSina(module);
			break;
		case PlatformType.QZone:
			ShareQZone(module);
			break;
		case PlatformType.WeChatTimeline:
			ShareWeChat(module);
			break;
		default:
			break;
		}
	}

	void ShareSina(ShareModule module)
	{
		Hashtable content = new Hashtable();

        SystemConfig config = InstanceMng.instance.GetLogicModule<ISystem>().sysCfg;
		content["content"] = GetShareContent(module);
		content["image"] = GetShareImage(module);
		content["title"] = InstanceMng.instance.GetDesc(11001);
		content["url"] = config.sourceUrl;
		content["type"] = Convert.ToString((int)ShareType.Image);

		ShareResultEvent shareEvent = new ShareResultEvent(this.ShareResultHandler);

		//分享指定平台
		ShareSDK.shareContent(PlatformType.SinaWeibo, content, shareEvent);
	}

	void ShareQZone(ShareModule module)
	{
		Hashtable content = new Hashtable();
		
		SystemConfig config = InstanceMng.instance.GetLogicModule<ISystem>().sysCfg;
		
		content["description"] = GetShareContent(module);
		content["content"] = content["description"];
		content["image"] = GetShareImage(module);
		content["title"] = InstanceMng.instance.GetDesc(11001);
		content["url"] = config.sourceUrl;
		content["type"] = Convert.ToString((int)ShareType.Image);
		content["siteUrl"] = config.sourceUrl; 
		content["site"] = InstanceMng.instance.GetDesc(11001);
		
		ShareResultEvent shareEvent = new ShareResultEvent(this.ShareResultHandler);

		//分享指定平台
		ShareSDK.shareContent(PlatformType.QZone, content, shareEvent);
	}

	void ShareWeChat(ShareModule module)
	{
		Hashtable content = new Hashtable();

		SystemConfig config = InstanceMng.instance.GetLogicModule<ISystem>().sysCfg;

		content["description"] = GetShareContent(module);
		content["image"] = GetShareImage(module);
		content["title"] = InstanceMng.instance.GetDesc(11001);
		content["url"] = config.sourceUrl;
		content["type"] = Convert.ToString((int)ShareType.Image);
		
		ShareResultEvent shareEvent = new ShareResultEvent(this.ShareResultHandler);

		//分享指定平台
		ShareSDK.shareContent(PlatformType.WeChatTimeline, content, shareEvent);
	}
	
	string GetShareContent(ShareModule module)
	{
		switch (module)
		{
		case ShareModule.SM_ISLAND:
			return InstanceMng.instance.GetDesc(11002);
		case ShareModule.SM_CARD:
			return string.Format(InstanceMng.instance.GetDesc(11003), InstanceMng.instance.GetLogicModule<IUser>().user.id);
		case ShareModule.SM_CHEST:
			return InstanceMng.instance.GetDesc(11014);
		case ShareModule.SM_MIX:
			return InstanceMng.instance.GetDesc(11005);
		case ShareModule.SM_QUEST:
			return InstanceMng.instance.GetDesc(11006);
		case ShareModule.SM_BOOK:
			return InstanceMng.instance.GetDesc(11007);
		case ShareModule.SM_DAILY:
			return InstanceMng.instance.GetDesc(11011);
		case ShareModule.SM_SHIPPING:
			return InstanceMng.instance.GetDesc(11013);
		case ShareModule.SM_FUSION:
			return InstanceMng.instance.GetDesc(11015);
		case ShareModule.SM_HATCH:
			return InstanceMng.instance.GetDesc(11016);
		default:
			return string.Empty;
		}
	}

	string GetShareImage(ShareModule module)
	{
		switch (module)
		{
		case ShareModule.SM_ISLAND:
			return InstanceMng.instance.GetLogicModule<ISystem>().sysCfg.resUrl + sShareIslandImage;
		case ShareModule.SM_CARD:
			return InstanceMng.instance.GetLogicModule<ISystem>().sysCfg.resUrl + sShareCardImage;
		case ShareModule.SM_CHEST:
			return InstanceMng.instance.GetLogicModule<ISystem>().sysCfg.resUrl + sShareChestImage;
		case ShareModule.SM_MIX:
			return InstanceMng.instance.GetLogicModule<ISystem>().sysCfg.resUrl + sShareMixImage;
		case ShareModule.SM_QUEST:
			return InstanceMng.instance.GetLogicModule<ISystem>().sysCfg.resUrl + sShareQuestImage;
		case ShareModule.SM_BOOK:
			return InstanceMng.instance.GetLogicModule<ISystem>().sysCfg.resUrl + sShareBookImage;
		case ShareModule.SM_DAILY:
			return InstanceMng.instance.GetLogicModule<ISystem>().sysCfg.resUrl + sShareDailyImage;
		case ShareModule.SM_SHIPPING:
			return InstanceMng.instance.GetLogicModule<ISystem>().sysCfg.resUrl + sShareShippingImage;
		case ShareModule.SM_FUSION:
			return InstanceMng.instance.GetLogicModule<ISystem>().sysCfg.resUrl + sShareMixImage;
		case ShareModule.SM_HATCH:
			return InstanceMng.instance.GetLogicModule<ISystem>().sysCfg.resUrl + sShareGeneralImage;
		default:
			return string.Empty;
		}
	}

	void GetUserInfoResultHandler(ResponseState state, PlatformType type, Hashtable user, Hashtable error)
	{
		//效验信息  
		if (state == ResponseState.Success)
		{  
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				PlatUserInfo info = new PlatUserInfo();

				info.uid = user["uid"] as string;
				Hashtable res = user["res"] as Hashtable;
				info.nick = res["nickname"] as string;
				info.image = res["figureurl_2"] as string;

				if (GetUserInfoEvent != null)
					GetUserInfoEvent (info);
			}
		}  
		else if (state == ResponseState.Fail)  
		{
		}  
		else if (state == ResponseState.Cancel)  
		{
		}  
	}
	
	void ShareResultHandler(ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end)
	{
		//处理分享成功、失败、取消的结果  
		if (state == ResponseState.Success) {
			if (mShareCb != null)
				mShareCb();
		} else if (state == ResponseState.Fail) {
		} else if (state == ResponseState.Cancel) {
		}
	}

}
