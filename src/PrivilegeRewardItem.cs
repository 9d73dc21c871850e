/*
 * One row of the reward view for a single tier. It shows the tier number as digit sprites, the
 * charge progress toward that tier's target, and up to four reward icons. Its button is in one of
 * three states: recharge, draw, or a disabled gray button once the reward is claimed. SetData
 * drives all of this from the tier and the module's PrivilegeData. A draw goes through the
 * IPrivilege module with OnDraw as the callback, which updates this row and opens the panel's
 * result popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PrivilegeRewardItem : MonoBehaviour
{
    public UICommonIcon texRewardOne;
    public UICommonIcon texRewardTwo;
    public UICommonIcon texRewardThree;
    public UICommonIcon texRewardFour;
    public UISprite spriteGrantOne;
    public UISprite spriteGrantTwo;
    public UISprite spriteGrantThree;
    public UISprite spriteGrantFour;
    public UILabel labelGrantOne;
    public UILabel labelGrantTwo;
    public UILabel labelGrantThree;
    public UILabel labelGrantFour;
    public GameObject objRecharge;
    public UILabel labelRecharge;
    public GameObject objDraw;
    public UILabel labelDraw;
    public UIButton btnGrayDraw;
    public UILabel labelGrayDraw;
    public UILabel labelDescribe;
    public UISlider sliderProgress;
    public UILabel labelProgress;
    public UISprite spriteRewardSign;
    public SpriteRenderer[] renderExps;
    public Sprite[] spriteExps;

    private Privilege mData;
    private PrivilegeData mPrivilegeData;
    private PanelPrivilege mPanelPrivilege;
    public List<DropGroupItem> mRewards;

    public void Init(PanelPrivilege panel)
    {
        mPanelPrivilege = panel;
    }

    /// <summary>
    /// A null tier only clears the binding; this is how the panel resets pooled rows.
    /// mPrivilegeData is fetched before UpdateProgress, which reads it. UpdateProgress chooses
    /// recharge or draw from the charge, and the drawState check then overrides that with the
    /// disabled button.
    /// </summary>
    public void SetData(Privilege data)
    {
        mData = data;
        if (mData == null) return;
        labelDraw.text = InstanceMng.instance.GetDesc(200017);
        labelRecharge.text = InstanceMng.instance.GetDesc(260013);
        labelGrayDraw.text = InstanceMng.instance.GetDesc(370020);
        mPrivilegeData = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeData;
        CleanGrant();
        PrivilegeLevel(mData.level);
        UpdateProgress();
        RewardSignType();
        ShowGiftList();
        labelDescribe.text = string.Format(InstanceMng.instance.GetDesc(370004), mData.level);
        // drawState holds one bit per tier at position level - 1, and a set bit shows the claimed
        // state. For level 3 the mask is 1 << 2 = 4, so a drawState of 5 (binary 101) counts as
        // claimed and 2 (binary 010) does not.
        if ((mPrivilegeData.drawState & (1 << (mData.level - 1))) == (1 << (mData.level - 1)))
        {
            ShowGrant();
            objDraw.SetActive(false);
            objRecharge.SetActive(false);
            btnGrayDraw.isEnabled = false;
            btnGrayDraw.gameObject.SetActive(true);
        }
    }

    public void RewardSignType()
    {
        // There is no default branch, so a symbolId outside 1 to 3 keeps whatever sprite this
        // pooled row last showed.
        if (mData.symbolId == 1)
        {
            spriteRewardSign.spriteName = "vip_huizhang1";
        }
        else if (mData.symbolId == 2)
        {
            spriteRewardSign.spriteName = "vip_huizhang2";
        }
        else if (mData.symbolId == 3)
        {
            spriteRewardSign.spriteName = "vip_huizhang";
        }
    }

    /// <summary>
    /// Same digit split as in the panel, but drawn on SpriteRenderers; level 10 gives the digits
    /// [1, 0].
    /// </summary>
    void PrivilegeLevel(int num)
    {
        List<int> list = new List<int>();
        while (num > 0)
        {
            list.Add(num % 10);
            num = num / 10;
        }
        list.Reverse();
        for (int i = 0; i < renderExps.Length; i++)
        {
            SpriteRenderer ct = renderExps[i];
            if (i < list.Count)
            {
                ct.sprite = spriteExps[list[i]];
                ct.gameObject.SetActive(true);
            }
            else
            {
                ct.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A charge of 0 shows an empty bar with the recharge button. Reaching the target fills the bar
    /// and offers the draw button. In between, the bar shows the ratio, for example 120 of 250
    /// gives 0.48.
    /// </summary>
    void UpdateProgress()
    {
        if (mPrivilegeData.chargeDiamond == 0)
        {
            sliderProgress.value = 0.0f;
            objRecharge.SetActive(true);
            objDraw.SetActive(false);
            btnGrayDraw.gameObject.SetActive(false);
        }
        else if (mPrivilegeData.chargeDiamond >= mData.targetDiamond)
        {
            sliderProgress.value = 1.0f;
            objRecharge.SetActive(false);
            objDraw.SetActive(true);
            btnGrayDraw.gameObject.SetActive(false);
        }
        else
        {
            sliderProgress.value = (float)mPrivilegeData.chargeDiamond / (float)mData.targetDiamond;
            objRecharge.SetActive(true);
            objDraw.SetActive(false);
            btnGrayDraw.gameObject.SetActive(false);
        }
        // Convert.ToInt32 rounds to the nearest integer, with halves going to the even neighbour,
        // instead of truncating; 0.48 becomes 48%.
        int percent = Convert.ToInt32(sliderProgress.value * 100.0f);
        labelProgress.text = percent.ToString() + "%";
    }

    public void OnClickRecharge()
    {
        InstanceMng.instance.uiInfo.rechargeType = RechargeType.RT_COMMON;
        PopupMng.Show(UIState.RECHARGE);
        // The gift view is closed before the panel state is popped, which leaves the panel on its
        // main view.
        mPanelPrivilege.OnCloseGift();
        mPanelPrivilege.OnClickBack();
    }

    public void OnClickDraw()
    {
        InstanceMng.instance.GetLogicModule<IPrivilege>().Draw(mData.level, OnDraw);
    }

    /// <summary>
    /// Status 0 means success: the row switches to the same claimed state that SetData shows, and
    /// the panel's popup shows this tier's rewards. The two known failure codes show a message, and
    /// any other code does nothing.
    /// </summary>
    void OnDraw(int statusCode)
    {
        if (statusCode == 0)
        {
            ShowGrant();
            objRecharge.SetActive(false);
            objDraw.SetActive(false);
            btnGrayDraw.isEnabled = false;
            btnGrayDraw.gameObject.SetActive(true);
            mPanelPrivilege.ShowGift(InstanceMng.instance.GetLogicModule<IPrivilege>().GetRewards(mData.level));
            mPanelPrivilege.objDrawGift.SetActive(true);
        }
        else if (statusCode == StatusCode.ACTIVITY_REWARD_DRAWED)
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(350025));
        }
        else if (statusCode == StatusCode.NOT_GET_TARGET)
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(370015));
        }
    }

    /// <summary>
    /// Fills up to four reward slots by position; rewards past the fourth have no slot and are not
    /// shown. Slots are hidden first, so a tier with fewer rewards does not keep icons from a
    /// previous binding.
    /// </summary>
    public void ShowGiftList()
    {
        CleanGift();
        List<DropGroupItem> items = InstanceMng.instance.GetLogicModule<IPrivilege>().GetRewards(mData.level);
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

    void CleanGift()
    {
        texRewardOne.gameObject.SetActive(false);
        texRewardTwo.gameObject.SetActive(false);
        texRewardThree.gameObject.SetActive(false);
        texRewardFour.gameObject.SetActive(false);
    }

    void CleanGrant()
    {
        spriteGrantOne.gameObject.SetActive(false);
        spriteGrantTwo.gameObject.SetActive(false);
        spriteGrantThree.gameObject.SetActive(false);
        spriteGrantFour.gameObject.SetActive(false);
    }

    /// <summary>
    /// All four grant marks use the same description text.
    /// </summary>
    void ShowGrant()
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
