/*
 * Shows one activity entry as a picture with a hot or upcoming badge, and opens the matching
 * screen when clicked. PanelActivity fills it through SetData. The picture loads asynchronously by
 * path and md5, and the click handler stores the activity type in the shared UI info before
 * switching UI state.
 */
using System;
using UnityEngine;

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
            // Clearing the texture on null stops a reused entry from showing the previous
            // activity's picture.
            texAct.mainTexture = null;
            return;
        }
        // The title value selects at most one badge, and a title matching neither constant hides
        // both.
        objHot.SetActive(mData.title == ActivityAccessItem.TITLE_HOT);
        objUpcoming.SetActive(mData.title == ActivityAccessItem.TITLE_UPCOMING);
        // The callback can run after this entry is destroyed. The texAct check covers that case,
        // and the texture is applied only when the load returned a Texture.
        InstanceMng.instance.resLoader.GetUITex(mData.pic, delegate(string path, System.Object obj, object param)
        {
            Texture tex = obj as Texture;
            if (tex != null && texAct != null)
            {
                texAct.mainTexture = tex;
            }
        }, null, mData.md5);
        
    }

    protected override void OnClick_Lock()
    {
        // Upcoming activities are displayed but cannot be opened.
        if (mData.title == ActivityAccessItem.TITLE_UPCOMING) return;

        // The type is stored before any state change. A type missing from the switch still updates
        // this value but changes no state.
        InstanceMng.instance.uiInfo.activityType = mData.type;
        switch (mData.type)
        {
            case ActivityAccessItem.TYPE_GROUPBUY:
                InstanceMng.instance.uiMng.SetState(UIState.GROUP_BUY);
                break;
            case ActivityAccessItem.TYPE_CHECKIN:
                InstanceMng.instance.uiMng.SetState(UIState.CHECKIN);
                break;
            case ActivityAccessItem.TYPE_QUEST:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.QUEST);
                break;
            case ActivityAccessItem.TYPE_MARKET:
                InstanceMng.instance.uiMng.SetState(UIState.MARKET);
                break;
            case ActivityAccessItem.TYPE_PROPMIX:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
                break;
            case ActivityAccessItem.TYPE_CHEST:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.CHEST);
                break;
            case ActivityAccessItem.TYPE_INFO:
                InstanceMng.instance.uiMng.SetState(UIState.ISLAND);
                break;
            case ActivityAccessItem.TYPE_COLLECT:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.COLLECT);
                break;
            case ActivityAccessItem.TYPE_GLOBALBUY:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.GLOBAL_BUY);
                break;
            // Types 11 to 18 all share one UI state, so the activityType stored above is the only
            // thing here that tells them apart.
            case 11://领取体验鱼活动
            case 12://鱼类天赋测试活动
            case 13://钻石充值活动
            case 14://决赛活动
            case 15: //新手必备活动
            case 16://评论抢先领首充好礼活动
            case 17: //分享活动
            case 18: //幸运大转盘活动
                InstanceMng.instance.uiMng.SetState(UIState.GENERAL_ACTIVITY);
                break;
            case ActivityAccessItem.TYPE_DAILY://日常任务
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.DAILY);
                break;
            case ActivityAccessItem.TYPE_RESTAURANT: //快餐店
                InstanceMng.instance.uiMng.SetState(UIState.RESTAURANT);
                break;
            case ActivityAccessItem.TYPE_FORENOTICE://活动预告
                InstanceMng.instance.uiMng.SetState(UIState.FORENOTICE);
                break;
            case ActivityAccessItem.TYPE_CLIMBTOWER://冲分达人
                InstanceMng.instance.uiMng.SetState(UIState.CLIMBTOWER);
                break;
            case ActivityAccessItem.TYPE_FUSION://联动活动
                InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.FUSION);
                break;
            case ActivityAccessItem.TYPE_SHIPPING://观赏模式
                // The shipping screen is opened on the player's own user id, which is written
                // before the state is set.
                InstanceMng.instance.uiInfo.shippingUserId = User.mainUser.id;
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.SHIPPING);
                break;
            case ActivityAccessItem.TYPE_BUYER:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.BUYER);
                break;
            case ActivityAccessItem.TYPE_HATCH: //孵化活动
                InstanceMng.instance.uiMng.SetState(UIState.HATCH);
                break;
            case ActivityAccessItem.TYPE_BOOK: //海庭典册
                InstanceMng.instance.uiMng.SetState(UIState.BOOK);
                break;
            case ActivityAccessItem.TYPE_FISHING:
                InstanceMng.instance.uiMng.SetState(UIState.FISHING);
                break;
        }
    }
}
