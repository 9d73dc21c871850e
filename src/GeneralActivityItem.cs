/*
 * Renders one row of an activity reward list and handles its buy and recharge buttons. SetData is
 * the entry point. It stores the row and pulls the shared general activity data. It then hides the
 * grant stamps and runs UpdateData, which picks a layout from the activity type in the shared
 * uiInfo, fills the bar through UpdateProgress and sets the text through ActivityDescribe. Last,
 * it shows the stamps if this row's step bit is set in drawState. Init must run first so the buy
 * and charge handlers can reach the owning panel; Phase fills the reward icons separately.
 */
using UnityEngine;

public class GeneralActivityItem : MonoBehaviour
{
    public UILabel labelDescribe;
    public UISprite spriteGrantOne;
    public UISprite spriteGrantTwo;
    public UISprite spriteGrantThree;
    public UISprite spriteGrantFour;
    public UILabel labelGrantOne;
    public UILabel labelGrantTwo;
    public UILabel labelGrantThree;
    public UILabel labelGrantFour;
    public UICommonIcon texRewardOne;
    public UICommonIcon texRewardTwo;
    public UICommonIcon texRewardThree;
    public UICommonIcon texRewardFour;
    public GameObject objCharge;
    public UILabel labelCharge;
    public UILabel labelTarget;
    //进度条
    public UISlider sliderProgress;
    public UILabel labelProgress;
    //购买按钮
    public GameObject objButBuy;
    public UIButton ButBuy;
    public UILabel labelDiamond;

    /// <summary>
    /// Shared activity state from the IGeneralActivity module, set in SetData. UpdateProgress
    /// measures its target against the row's target, and each bit of its drawState marks one
    /// claimed step.
    /// </summary>
    private ChargeActivityData mActivityData;
    /// <summary>
    /// The row's definition: target is the goal, or the diamond price for purchase rows, and step
    /// selects this row's bit in drawState.
    /// </summary>
    private ActivityItem mData;
    private PanelGeneralActivity mPanelGeneralActivity;

    /// <summary>
    /// Must be called before OnClickButtonBuy or OnClickCharge, which both use the stored panel.
    /// </summary>
    public void Init(PanelGeneralActivity panel)
    {
        mPanelGeneralActivity = panel;
    }

    //进度条更新
    private void UpdateProgress()
    {
        // Level activities measure the player's level; all other types measure the shared activity
        // target. For example, level 15 against a target of 20 gives 0.75, shown as 75%.
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;

        if (InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_LEVEL)
        {
            if (user.levelValue >= mData.target)
            {
                sliderProgress.value = 1;
            }
            else
            {
                sliderProgress.value = (float)user.levelValue / (float)mData.target;
            }
        }
        else
        {
            if (mActivityData.target == 0)
            {
                sliderProgress.value = 0;
            }
            else if (mActivityData.target / mData.target >= 1)
            {
                sliderProgress.value = 1;
            }
            else
            {
                sliderProgress.value = (float)mActivityData.target / (float)mData.target;
            }
        }
        
        // Convert.ToInt32 rounds to the nearest integer instead of truncating the slider fraction.
        int value = System.Convert.ToInt32(sliderProgress.value * 100);
        labelProgress.text = value.ToString() + "%";
    }

    //购买按钮
    public void OnClickButtonBuy()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        //时间判断
        if (LogicTime.curTime.AsLong() <= mActivityData.activity.endTime)
        {
            // The row's target is the diamond price here, the same number UpdateData puts on
            // labelDiamond. With too few diamonds, the recharge popup opens instead of calling the
            // server.
            if (user.diamondValue >= mData.target)
            {
                InstanceMng.instance.GetLogicModule<IGeneralActivity>().Submit(InstanceMng.instance.uiInfo.activityType, mData.id, OnButtonBuy);
            }
            else
            {
                PopupMng.Show(UIState.RECHARGE);
            }
        }
        else
        {
            //提示活动已经失效
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(190013), InstanceMng.instance.GetDesc(10001));
            // After the alert, the panel is left and its no-activity overlay shows the same
            // ended-activity text.
            mPanelGeneralActivity.OnLeaveUI();
            mPanelGeneralActivity.ObjNoneActivity.SetActive(true);
            mPanelGeneralActivity.labelNoneActivity.text = InstanceMng.instance.GetDesc(190013);
        }
    }
    /// <summary>
    /// Server reply for Submit. Success stamps the rewards and disables the buy button so the row
    /// cannot be bought again from this view. Status 3 shows the same alert as the ended-activity
    /// branch, and other codes are ignored.
    /// </summary>
    private void OnButtonBuy(int statusCode)
    {
        switch (statusCode)
        {
            case 0:
                ShowGrant();
                ButBuy.isEnabled = false;
                break;
            case StatusCode.NOT_ENOUGH_DIAMOND:
                PopupMng.Show(UIState.RECHARGE);
                break;
            case 3:
                PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(190013), InstanceMng.instance.GetDesc(10001));
                break;
        }
    }

    //充值活动的按钮
    public void OnClickCharge()
    {
        // The recharge type is set before the popup opens; the activity panel is then closed
        // through its back handler.
        InstanceMng.instance.uiInfo.rechargeType = RechargeType.RT_COMMON;
        PopupMng.Show(UIState.RECHARGE);
        mPanelGeneralActivity.OnClickBack();
    }


    /// <summary>
    /// A null row is stored but returns early, leaving whatever the widgets showed before.
    /// </summary>
    public void SetData(ActivityItem data)
    {
        mData = data;
        if (mData == null)
        {
            return;
        }

        // Both buttons start hidden so that only the UpdateData branch matching the type shows one
        // again.
        objButBuy.SetActive(false);
        objCharge.SetActive(false);
        mActivityData = InstanceMng.instance.GetLogicModule<IGeneralActivity>().generalActivity;
        CleanGrant();
        UpdateData();
        // Each step owns one bit. For step 2 the mask is 4, so a drawState of 5 (binary 101) marks
        // it as claimed.
        if ((mActivityData.drawState & (1 << data.step)) == (1 << data.step))
        {
            // These range checks depend on the numeric order of the type constants. Rows in the
            // first range only get stamps, while purchase rows also lose their buy button.
            if (InstanceMng.instance.uiInfo.activityType >= ActivityAccessItem.TYPE_GETMONEY && InstanceMng.instance.uiInfo.activityType <= ActivityAccessItem.TYPE_FIRSTCHARGE)
            {
                ShowGrant();
            }
            else if (InstanceMng.instance.uiInfo.activityType >= ActivityAccessItem.TYPE_PURCHASE && InstanceMng.instance.uiInfo.activityType <= ActivityAccessItem.TYPE_INVESTMENT)
            {
                ShowGrant();
                ButBuy.isEnabled = false;
            }
        }

    }

    //数据整合
    public void UpdateData()
    {
        // Types outside all three branches keep the buttons hidden by SetData and leave the bar as
        // it was, but still get a description.
        if (InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_GETMONEY || (InstanceMng.instance.uiInfo.activityType >= ActivityAccessItem.TYPE_LEVEL && InstanceMng.instance.uiInfo.activityType <= ActivityAccessItem.TYPE_EXPENDMONEY))
        {
            objButBuy.SetActive(false);
            objCharge.SetActive(false);
            UpdateProgress();
        }
        else if (InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_CHARGE || InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_FIRSTCHARGE)
        {
            objCharge.SetActive(true);
            objButBuy.SetActive(false);
            labelCharge.text = InstanceMng.instance.GetDesc(260013);
            UpdateProgress();
        }
        else if (InstanceMng.instance.uiInfo.activityType >= ActivityAccessItem.TYPE_PURCHASE && InstanceMng.instance.uiInfo.activityType <= ActivityAccessItem.TYPE_INVESTMENT)
        {
            objButBuy.SetActive(true);
            objCharge.SetActive(false);
            // Purchase rows have no progress to measure, so the bar is pinned at full. The button
            // is enabled here, and SetData disables it again if the step is already claimed.
            labelDiamond.text = mData.target.ToString();
            sliderProgress.value = 1;
            labelProgress.text = "100%";
            ButBuy.isEnabled = true;
        }

        ActivityDescribe();
    }

    //奖励物品展示
    public void Phase(System.Collections.Generic.List<DropGroupItem> items)
    {
        PhaseClear();
        for (int i = 0; i < items.Count; i++)
        {
            for (int j = 0; j < items.Count; j++)
            {
                if (j == 0)
                {
                    texRewardOne.SetCommonIcon(items[j].displayData);
                    texRewardOne.gameObject.SetActive(true);
                }
                else if (j == 1)
                {
                    texRewardTwo.SetCommonIcon(items[j].displayData);
                    texRewardTwo.gameObject.SetActive(true);
                }
                else if (j == 2)
                {
                    texRewardThree.SetCommonIcon(items[j].displayData);
                    texRewardThree.gameObject.SetActive(true);
                }
                else if (j == 3)
                {
                    texRewardFour.SetCommonIcon(items[j].displayData);
                    texRewardFour.gameObject.SetActive(true);
                }
            }
        }
    }

    private void PhaseClear()
    {
        texRewardOne.gameObject.SetActive(false);
        texRewardTwo.gameObject.SetActive(false);
        texRewardThree.gameObject.SetActive(false);
        texRewardFour.gameObject.SetActive(false);
    }

    private void CleanGrant()
    {
        spriteGrantOne.gameObject.SetActive(false);
        spriteGrantTwo.gameObject.SetActive(false);
        spriteGrantThree.gameObject.SetActive(false);
        spriteGrantFour.gameObject.SetActive(false);
    }

    //活动的文字描述
    public void ActivityDescribe()
    {
        if (InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_GETMONEY)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(260005), mData.target);
        }
        else if (InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_CHARGE)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(260006), mData.target);
        }
        else if (InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_LEVEL)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(260007), mData.target);
        }
        else if (InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_EXPENDDIAMOND)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(260008), mData.target);
        }
        else if (InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_EXPENDMONEY)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(260009), mData.target);
        }
        else if (InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_FIRSTCHARGE)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(260010), mData.target);
        }
        else if (InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_PURCHASE)
        {
            labelDescribe.text = InstanceMng.instance.GetDesc(260011);
        }
        else if (InstanceMng.instance.uiInfo.activityType == ActivityAccessItem.TYPE_INVESTMENT)
        {
            labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(260012), mData.limit);
        }
    }

    /// <summary>
    /// All four stamps are turned on with the same text, whether or not Phase showed four reward
    /// icons.
    /// </summary>
    public void ShowGrant()
    {
        spriteGrantOne.gameObject.SetActive(true);
        spriteGrantTwo.gameObject.SetActive(true);
        spriteGrantThree.gameObject.SetActive(true);
        spriteGrantFour.gameObject.SetActive(true);
        labelGrantOne.text = InstanceMng.instance.GetDesc(260004);
        labelGrantTwo.text = InstanceMng.instance.GetDesc(260004);
        labelGrantThree.text = InstanceMng.instance.GetDesc(260004);
        labelGrantFour.text = InstanceMng.instance.GetDesc(260004);
    }
}
