using System;
using UnityEngine;

/// <summary>
/// One tile in the event hub: loads its picture and opens the matching event screen when tapped.
/// </summary>
public class ActItem : MonoBehaviourClicker
{
    public UITexture texAct;
    public GameObject objHot;
    public GameObject objUpcoming;

    ActivityAccessItem mData;
    
    public void SetData(ActivityAccessItem data)
    {
        mData = data;
        if (mData == null)
        {
            texAct.mainTexture = null;
            return;
        }
        // title 1 marks the tile hot, 2 upcoming; upcoming tiles ignore taps.
        objHot.SetActive(mData.title == 1);
        objUpcoming.SetActive(mData.title == 2);
        // The texture loads asynchronously; the callback checks texAct because the tile may be
        // gone by then, and md5 is passed with the picture name.
        InstanceMng.instance.resLoader.GetUITex(mData.pic, delegate(string ppp, System.Object obj, object param)
        {
            Texture tex = obj as Texture;
            if (tex != null && texAct != null)
            {
                texAct.mainTexture = tex;
            }
        }, null, mData.md5);
        
    }

    /// <summary>
    /// mData must have been set; a tile cleared with null would throw here.
    /// </summary>
    protected override void OnClick_Lock()
    {
        if (mData.title == 2) return;

        // Recorded before the state change so the opened screen can read which event started it.
        InstanceMng.instance.uiInfo.activityType = mData.type;
        switch (mData.type)
        {
            case 1:
                InstanceMng.instance.uiMng.SetState(UIState.GROUP_BUY);
                break;
            case 2:
                InstanceMng.instance.uiMng.SetState(UIState.CHECKIN);
                break;
            case 3:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.QUEST);
                break;
            case 4:
                InstanceMng.instance.uiMng.SetState(UIState.MARKET);
                break;
            case 6:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
                break;
            case 5:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.CHEST);
                break;
            case 7:
                InstanceMng.instance.uiMng.SetState(UIState.ISLAND);
                break;
            case 9:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.COLLECT);
                break;
            case 10:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.GLOBAL_BUY);
                break;
            case 11://领取体验鱼活动
            case 12://鱼类天赋测试活动
            case 13://钻石充值活动
            case 14://决赛活动
            case 15: //新手必备活动
            case 16://评论抢先领首充好礼活动
            case 17: //分享活动
            case 18: //幸运大转盘活动
                // Types 11 to 18 share one general screen, which tells them apart by activityType.
                InstanceMng.instance.uiMng.SetState(UIState.GENERAL_ACTIVITY);
                break;
            case 19://日常任务
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.DAILY);
                break;
            case 20: //快餐店
                InstanceMng.instance.uiMng.SetState(UIState.RESTAURANT);
                break;
            case 21://活动预告
                InstanceMng.instance.uiMng.SetState(UIState.FORENOTICE);
                break;
            case 22://冲分达人
                InstanceMng.instance.uiMng.SetState(UIState.CLIMBTOWER);
                break;
            case 23://联动活动
                InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.FUSION);
                break;
            case 24://观赏模式
                // The watched user is the player, set before the viewing screen opens.
                InstanceMng.instance.uiInfo.shippingUserId = User.mainUser.id;
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.SHIPPING);
                break;
            case 25:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.BUYER);
                break;
            case 26: //孵化活动
                InstanceMng.instance.uiMng.SetState(UIState.HATCH);
                break;
            case 27: //海庭典册
                InstanceMng.instance.uiMng.SetState(UIState.BOOK);
                break;
            case 28:
                InstanceMng.instance.uiMng.SetState(UIState.FISHING);
                break;
        }
    }
}
