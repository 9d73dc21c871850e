/*
 * Shows the player's privilege tier screen. On open it reads the current tier and the amount
 * charged from the IPrivilege module, then fills the progress bar, the tier digits and the badge,
 * and lists the perks of one tier. The previous and next buttons step through tiers using the
 * shared index field. A second view lists a reward row for every tier, and a successful draw in a
 * row reports back through ShowGift to a five-slot popup that OnClickOk closes. Perk and reward
 * rows are pooled: each is created from a prefab the first time it is needed, then rebound or
 * hidden, and on close cleared but kept for the next open.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PanelPrivilege : PanelLogic
{
    public GameObject pfPrivilegeTextItem;
    public GameObject pfPrivilegeRewardItem;
    public UIScrollView svTex;
    public UIGrid gridItem;
    public UIScrollView svRewardTex;
    public UIGrid gridRewardItem;
    public GameObject objPrivilegeMain;
    public UILabel labelRecharge;
    public UILabel labelUpGrade;
    public UILabel labelRecharge00;
    public UILabel labelGift;
    public GameObject objLast;
    public GameObject objNext;
    public UILabel labelLevelLast;
    public UILabel labelLevelNext;
    public UILabel labelLevelCenter;
    public UILabel labelRechargeDiamond;
    public UILabel labelNextLevel;
    public GameObject objDrawGift;
    public UILabel labelOk;
    public UICommonIcon[] icons;
    public UISlider sliderProgress;
    public UILabel labelProgress;
    public GameObject objGift;
    public UISprite spriteSign;
    public GameObject objDiamond;
    public UI2DSprite[] renderExps;
    public Sprite[] spriteExps;
    public UI2DSprite renderLevel;
    public UILabel labelReward;

    /// <summary>
    /// Pools of rows under gridItem and gridRewardItem. Rows are only hidden, never destroyed, so
    /// position i always maps to the same GameObject.
    /// </summary>
    private List<PrivilegeTextItem> mTextItems = new List<PrivilegeTextItem>();
    private List<PrivilegeRewardItem> mRewardItems = new List<PrivilegeRewardItem>();
    /// <summary>
    /// Row number that PrivilegeTextItem reads while formatting its text. UpdateTextList sets it to
    /// i + 1 just before each row's SetData, so it only means something during that call.
    /// </summary>
    public int TextCount = 1;
    /// <summary>
    /// The player's current tier from the module; 0 means no tier yet.
    /// </summary>
    private int mlevel = 0;
    /// <summary>
    /// Zero-based tier being browsed in the perk list. The three level labels show index, index + 1
    /// and index + 2, so index 2 shows 2, 3 and 4 with tier 3 in the centre.
    /// </summary>
    private int index = 0;
    /// <summary>
    /// Reference fetched in UpdataInfo. Every other method reads it, so UpdataInfo must run before
    /// any button handler.
    /// </summary>
    private PrivilegeData mData = null;

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    protected override void OnOpen()
    {
        UpdataInfo();
    }

    protected override void OnClose()
    {
        // Rows are cleared and hidden rather than destroyed, so the next open reuses them.
        CleanTextList();
        CleanRewardList();
    }

    void Awake()
    {
        // Fixed captions are filled from description IDs once per component; the labels that
        // depend on the tier are set in UpdataInfo.
        labelRecharge.text = InstanceMng.instance.GetDesc(370001);
        labelUpGrade.text = InstanceMng.instance.GetDesc(370002);
        labelRecharge00.text = InstanceMng.instance.GetDesc(260013);
        labelGift.text = InstanceMng.instance.GetDesc(370003);
        labelOk.text = InstanceMng.instance.GetDesc(200017);
        labelReward.text = InstanceMng.instance.GetDesc(370021);
    }

    public void UpdataInfo()
    {
        // Progress and SignType read both mData and mlevel, so both are loaded before those calls.
        mData = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeData;
        mlevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
        Progress();
        SignType();
        // Tier 0 has no digits to split, so the single sprite spriteExps[0] stands for the number.
        // Otherwise the digit row is drawn and the single sprite is hidden.
        if (mlevel == 0) 
        {
            renderLevel.sprite2D = spriteExps[mlevel];
            renderLevel.gameObject.SetActive(true);
        }
        else
        {
            PrivilegeLevel(mlevel);
            renderLevel.gameObject.SetActive(false);
        }
        // The draw-result popup starts hidden on each refresh; OnDraw in a reward row shows it.
        objDrawGift.SetActive(false);
    }

    /// <summary>
    /// Draws a number as digit sprites by splitting num into base-10 digits, most significant
    /// first; digit k uses spriteExps[k]. For 12 the list is [2, 1], reversed to [1, 2], so
    /// renderExps[0] shows spriteExps[1], renderExps[1] shows spriteExps[2], and any further
    /// renderers are hidden. Digits past renderExps.Length are not drawn.
    /// </summary>
    void PrivilegeLevel(int num)
    {
        List<int> list = new List<int>();
        while (num > 0)
        {
            list.Add(num % 10);
            num = num / 10;
        }
        // The loop collects the lowest digit first, so the list is reversed to read left to right.
        list.Reverse();
        for (int i = 0; i < renderExps.Length; i++)
        {
            UI2DSprite ct = renderExps[i];
            if (i < list.Count)
            {
                ct.sprite2D = spriteExps[list[i]];
                ct.gameObject.SetActive(true);
            }
            else
            {
                ct.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fills the progress bar, the amount still to charge and the perk list by comparing
    /// chargeDiamond with each tier's targetDiamond. Example with targets 100, 300 and 600 and 150
    /// charged: the third branch matches at i = 0, giving a bar of 150/300 = 0.5, the label
    /// "150/300", 150 left to charge and the next level taken from tier 1.
    /// </summary>
    public void Progress()
    {
        for (int i = 0; i < mData.privileges.Count; i++)
        {
            // Below the first tier's target, the first tier is the target: the bar shows the
            // charge so far, and perks start at tier one with no "previous" button.
            if (mData.chargeDiamond < mData.privileges[0].targetDiamond)
            {
                // The test depends only on tier 0, and the branch returns, so it runs on the first
                // pass with i = 0. That makes the shortfall and the next level below belong to the
                // first tier.
                sliderProgress.value = (float)mData.chargeDiamond / (float)mData.privileges[0].targetDiamond;
                labelProgress.text = string.Format(mData.chargeDiamond + "/" + mData.privileges[0].targetDiamond);
                long num = mData.privileges[i].targetDiamond - mData.chargeDiamond;
                labelRechargeDiamond.text = num.ToString();
                labelNextLevel.text = mData.privileges[i].level.ToString();
                UpdateTextList(0);
                labelLevelNext.text = (index + 2).ToString();
                labelLevelCenter.text = (index + 1).ToString();
                objLast.SetActive(false);
                return;
            }
            else if (mData.chargeDiamond >= mData.privileges[mData.privileges.Count - 1].targetDiamond)
            {
                // Top tier reached. This branch has no return and runs on every pass, so the last
                // pass (i = Count - 1) leaves the label showing the final tier's target. The
                // browsed tier becomes the player's own (mlevel - 1), with no next button.
                sliderProgress.value = 1.0f;
                labelProgress.text = string.Format(mData.chargeDiamond + "/" + mData.privileges[i].targetDiamond);
                labelRechargeDiamond.text = InstanceMng.instance.GetDesc(370016);
                objDiamond.SetActive(false);
                index = mlevel - 1;
                UpdateTextList(index);
                labelLevelCenter.text = (index + 1).ToString();
                labelLevelLast.text = index.ToString();
                objNext.SetActive(false);
            }
            else if (mData.chargeDiamond >= mData.privileges[i].targetDiamond && mData.chargeDiamond < mData.privileges[i + 1].targetDiamond)
            {  
                // Reached only when the charge is below the last target. With targets rising by
                // index, the matching i is then below Count - 1, so i + 1 is in range. The bar
                // measures progress toward tier i + 1 from zero, not from tier i's target.
                sliderProgress.value = (float)mData.chargeDiamond / (float)mData.privileges[i + 1].targetDiamond;
                labelProgress.text = string.Format(mData.chargeDiamond + "/" + mData.privileges[i + 1].targetDiamond);
                long num1 = mData.privileges[i + 1].targetDiamond - mData.chargeDiamond;
                labelRechargeDiamond.text = num1.ToString();
                labelNextLevel.text = mData.privileges[i + 1].level.ToString();

                // The perk list opens on the player's own tier, not on the tier matched by i.
                index = mlevel - 1;
                UpdateTextList(index);
                labelLevelNext.text = (index + 2).ToString();
                labelLevelCenter.text = (index + 1).ToString();
                labelLevelLast.text = index.ToString();
                // A tier with level 1 has no earlier tier to browse to.
                if (mData.privileges[i].level == 1)
                {
                    objLast.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Picks the badge sprite from the symbolId of the tier whose level equals mlevel; if several
    /// tiers match, the last one wins. With mlevel 0 or no match, symbol stays 0 and falls to the
    /// default branch, which uses the same sprite as symbol 1.
    /// </summary>
    public void SignType() 
    {
        int symbol = 0;
        if (mlevel != 0)
        {
            for (int i = 0; i < mData.privileges.Count; i++)
            {
                if (mlevel == mData.privileges[i].level)
                {
                    symbol = mData.privileges[i].symbolId;
                }
            }
        }
        if (symbol == 1)
        {
            spriteSign.spriteName = "vip_huizhang1";            
        }
        else if (symbol == 2)
        {
            spriteSign.spriteName = "vip_huizhang2";
        }
        else if (symbol == 3)
        {
            spriteSign.spriteName = "vip_huizhang";
        }
        else 
        {
            spriteSign.spriteName = "vip_huizhang1";
        }
    }

    /// <summary>
    /// Lays rewards out centred in five icon slots. All slots are hidden first. Then 1 reward goes
    /// to slot 2, 2 rewards to slots 1 and 3, 3 rewards to slots 1 to 3, 4 rewards to slots 0, 1, 3
    /// and 4, and 5 rewards to every slot. A count of 0 or above 5 matches no case and leaves every
    /// slot hidden.
    /// </summary>
    public void ShowGift(List<DropGroupItem> items)
    {
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].gameObject.SetActive(false);
        }
        switch (items.Count)
        {
            case 1:
                icons[2].SetCommonIcon(items[0].displayData);
                break;
            case 2:
                icons[1].SetCommonIcon(items[0].displayData);
                icons[3].SetCommonIcon(items[1].displayData);
                break;
            case 3:
                icons[1].SetCommonIcon(items[0].displayData);
                icons[2].SetCommonIcon(items[1].displayData);
                icons[3].SetCommonIcon(items[2].displayData);
                break;
            case 4:
                icons[0].SetCommonIcon(items[0].displayData);
                icons[1].SetCommonIcon(items[1].displayData);
                icons[3].SetCommonIcon(items[2].displayData);
                icons[4].SetCommonIcon(items[3].displayData);
                break;
            case 5:
                for (int i = 0; i < icons.Length; i++)
                {
                    icons[i].SetCommonIcon(items[i].displayData);
                }
                break;
        }

    }

    public void OnClickRecharge()
    {
        // The recharge type is set before the popup is shown, so the recharge screen can read it;
        // this panel's state is then popped.
        InstanceMng.instance.uiInfo.rechargeType = RechargeType.RT_COMMON;
        PopupMng.Show(UIState.RECHARGE);
        InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickGift() 
    {
        // Swaps the main view for the reward list, which is rebuilt each time the view opens.
        objPrivilegeMain.SetActive(false);
        objGift.SetActive(true);
        UpdateRewardList();
    }

    public void OnCloseGift()
    {
        objPrivilegeMain.SetActive(true);
        objGift.SetActive(false);
        // Same reset as CleanRewardList: rows are unbound and hidden but stay in the pool.
        for (int i = 0; i < mRewardItems.Count; i++)
        {
            PrivilegeRewardItem item = mRewardItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
    }

    public void OnClickOk() 
    {
        // Closes the draw-result popup and unbinds its icons, so the next ShowGift starts from
        // empty slots.
        objDrawGift.SetActive(false);
        for (int i = 0; i < icons.Length; i++)
        {
            UICommonIcon uc = icons[i];
            uc.SetIcon(null);
            uc.gameObject.SetActive(false);
        }
    }

    public void OnClickLast()
    {
        // Steps the browsed tier back by one and does nothing at index 0. Moving from 1 to 0 hides
        // the previous button, since tier 1 is first.
        if (index > 0)
        {
            if (index == 1)
            {
                objLast.SetActive(false);
            }
            index--;
            UpdateTextList(index);
            objNext.SetActive(true);
            labelLevelNext.text = (index + 2).ToString();
            labelLevelCenter.text = (index + 1).ToString();
            labelLevelLast.text = index.ToString();
        }
    }
    
    public void OnClickNext()
    {
        // Steps forward one tier. When index is Count - 2 the move lands on the last tier, so the
        // next button is hidden first.
        if (index < mData.privileges.Count+1)
        {
            if (index == mData.privileges.Count - 2)
            {
                objNext.SetActive(false);
            }
            index++;
            UpdateTextList(index);            
            objLast.SetActive(true);
            labelLevelNext.text = (index + 2).ToString();
            labelLevelCenter.text = (index + 1).ToString();
            labelLevelLast.text = index.ToString();
        }
    }
  
    void CleanTextList()
    {
        for (int i = 0; i < mTextItems.Count; i++)
        {
            PrivilegeTextItem item = mTextItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
    }

    void CleanRewardList()
    {
        for (int i = 0; i < mRewardItems.Count; i++)
        {
            PrivilegeRewardItem item = mRewardItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the perks of the zero-based tier index in the pooled text rows. The tier's item list
    /// is sorted in place by type, then by target, so it stays in that order inside mData
    /// afterwards. Rows beyond the item count are hidden, not removed.
    /// </summary>
    void UpdateTextList(int index)
    {
        List<PrivilegeItem> items = mData.privileges[index].items;
        items.Sort((PrivilegeItem x, PrivilegeItem y) => 
        {
            int result = x.type.CompareTo(y.type);
            if (result != 0)
                return result;
            return x.target.CompareTo(y.target);
        });

        for (int i = 0; i < items.Count; i++)
        {
            PrivilegeTextItem item = null;
            if (i < mTextItems.Count)
            {
                // TextCount must be set before the SetData call below, because the row reads it
                // while formatting; row i is numbered i + 1.
                TextCount = i+1;
                item = mTextItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject obj = GameTool.Inst(pfPrivilegeTextItem, gridItem.transform);
                item = obj.GetComponent<PrivilegeTextItem>();
                // Each new row gets a distinct name with a three-digit, zero-padded position.
                obj.name = string.Format("PrivilegeTextItem{0:000}", i);
                TextCount = i+1;
                // Init gives the row this panel so it can read TextCount.
                item.Init(this);
                mTextItems.Add(item);
            }
            item.SetData(items[i]);
        }

        for (int i = items.Count; i < mTextItems.Count; i++)
        {
            mTextItems[i].gameObject.SetActive(false);
        }

        // NGUI repositions the grid on its next update, and the scroll view is returned to its
        // start position.
        gridItem.repositionNow = true;
        svTex.ResetPosition();

        // Asks Unity to unload assets that are no longer referenced once the rows have been
        // rebound.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Returns a new list holding the same elements, so sorting it leaves the order of
    /// mData.privileges untouched.
    /// </summary>
    private List<Privilege> CopyPrivileges()
    {
        List<Privilege> res = new List<Privilege>();
        List<Privilege> items = mData.privileges;
        for (int i = 0; i < items.Count; i++)
        {
            res.Add(items[i]);
        }
        return res;
    }

    /// <summary>
    /// Fills the reward view with one row per tier, ordered by level, reusing and hiding pooled
    /// rows the same way UpdateTextList does.
    /// </summary>
    void UpdateRewardList()
    {
        List<Privilege> items = CopyPrivileges();
        items.Sort((Privilege x, Privilege y) =>
        {
            return x.level.CompareTo(y.level);
        });
        for (int i = 0; i < items.Count; i++)
        {
            Privilege data = items[i];
            PrivilegeRewardItem item = null;
            if (i < mRewardItems.Count)
            {
                item = mRewardItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject obj = GameTool.Inst(pfPrivilegeRewardItem, gridRewardItem.transform);
                item = obj.GetComponent<PrivilegeRewardItem>();
                obj.name = string.Format("PrivilegeRewardItem{0:000}", i);
                item.Init(this);
                mRewardItems.Add(item);
            }
            item.SetData(data);
        }

        for (int i = items.Count; i < mRewardItems.Count; i++)
        {
            mRewardItems[i].gameObject.SetActive(false);
        }

        gridRewardItem.repositionNow = true;
        svRewardTex.ResetPosition();

        Resources.UnloadUnusedAssets();
    }
}
