/*
 * Share popup that slides its background in on enable and slides it out before closing or sharing,
 * holding a UILocker key during each tween so that clicks are ignored. A platform button maps to a
 * ShareSDK platform type. When the reverse tween ends, the panel is deactivated and the share
 * starts; the share's success callback records the daily share and shows a message.
 */
using cn.sharesdk.unity3d;
using UnityEngine;

public class PopupShare : PanelLogic
{
	public void OnClickBack()
	{
		UILocker.LockUI("PopupShare::HideShare");
		
		// The one-shot handler fires when the reverse tween ends, so the panel hides only after
		// the slide-out has played.
		EventDelegate.Add(this.tpBg.onFinished, delegate()
		{
			UIUtility.HidePanelAdditive(UIState.SHARE);
			UILocker.UnlockUI("PopupShare::HideShare");
		}, true);
		this.tpBg.PlayReverse();
	}
	
	public void OnClickShare(GameObject obj)
	{
		UILocker.LockUI("PopupShare::HideShare");
		// An object that matches none of the three buttons keeps PlatformType.Any.
		PlatformType pType = PlatformType.Any;
		if (obj == this.objShareWX)
		{
			pType = PlatformType.WeChatMoments;
		}
		else if (obj == this.objShareQZone)
		{
			pType = PlatformType.QZone;
		}
		else if (obj == this.objShareSina)
		{
			pType = PlatformType.SinaWeibo;
		}
		
		EventDelegate.Add(this.tpBg.onFinished, delegate()
		{
			base.gameObject.SetActive(false);
			// 分享 + 奖励
			InstanceMng.instance.shareSDKWrapper.Share(pType, InstanceMng.instance.uiInfo.shareModule, 
            delegate
            {
                InstanceMng.instance.GetLogicModule<IDaily>().Share();
                PopupMsg.Show(InstanceMng.instance.GetDesc(11012));
            }
            );
			// The lock is released right after the share is started, not when its callback runs.
			UILocker.UnlockUI("PopupShare::HideShare");
		}, true);
		this.tpBg.PlayReverse();
	}
	
	public TweenPosition tpBg;
	public GameObject objShareWX;
	public GameObject objShareQZone;
	public GameObject objShareSina;
	public UILabel labelWX;
	public UILabel labelQZone;
	public UILabel labelSina;

	private void Awake()
	{
		labelWX.text = InstanceMng.instance.GetDesc(11008);
		labelQZone.text = InstanceMng.instance.GetDesc(11009);
		labelSina.text = InstanceMng.instance.GetDesc(11010);
	}
	
	private void OnEnable()
	{
		// The forward tween's end handler releases this lock.
		UILocker.LockUI("PopupShare::ViewShare");
		EventDelegate.Add(this.tpBg.onFinished, delegate()
		{
			UILocker.UnlockUI("PopupShare::ViewShare");
		}, true);
		this.tpBg.PlayForward();
	}
}
