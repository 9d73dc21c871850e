/*
 * Runs the chest-draw screen: a single draw that may be free, a repeat draw that fills every chest
 * slot, animated reveals and a share view for special prizes. Awake caches the chest data and
 * user, and OnOpen refreshes prices and prize icons. A draw request goes to the IChest module, and
 * its callback starts a timed chain of Invoke calls that locks the UI, plays the chests, unlocks,
 * then asks CheckPrize whether to show the share view. The close buttons lock the UI in the same
 * way until the fade-out finishes. Invoke targets are method-name strings, so renaming those
 * methods breaks the chains.
 */
using UnityEngine;
using System.Collections.Generic;


public class PanelChest : PanelLogic
{
    public UILabel labelOne;
    public UILabel labelBtnOne;
    public UILabel labelBtnFive;
    public UILabel labelTen;
    public UITexture[] texProps;

    public TweenPosition tpSphere;
    public UILabel labelChestDesc;
    public UILabel[] labelIntervals;

    public GameObject objOut;
    public ChestItem chestOne;

    public GameObject objTenOut;
    public ChestItem[] chestFive;

    public GameObject objSphere;
    public GameObject objDraw;
    public UILabel labelDrawTitle;
    public UILabel labelDraw;
    public UITexture texCommon;
    public GameObject objShare;
    public UILabel labelShare;

    public Transform tfOneBtn;

    public GameObject objFlare;

    ChestPanelData mChestData;
    User mUser;

    public void OnClickClose()
    {
        texCommon.mainTexture = null;
        objDraw.SetActive(false);
        objSphere.SetActive(true);
    }

    public void OnClickShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_CHEST;
        PopupMng.Show(UIState.SHARE);
    }

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickOneClose()
    {
        UILocker.LockUI("PanelChest::OnClickOneClose");
        chestOne.Finish();
        // The lock taken above is released by CloseOneOut 1.5 s later, under the same key string.
        Invoke("CloseOneOut", 1.5f);
    }

    void CloseOneOut()
    {
        objOut.SetActive(false);
        chestOne.Clear();
        UILocker.UnlockUI("PanelChest::OnClickOneClose");
    }

    public void OnClickFiveClose()
    {
        UILocker.LockUI("PanelChest::OnClickFiveClose");
        for (int i = 0; i < chestFive.Length; i++)
        {
            chestFive[i].Finish();
        }
        Invoke("CloseFiveOut", 1.5f);
    }

    void CloseFiveOut()
    {
        objTenOut.SetActive(false);
        for (int i = 0; i < chestFive.Length; i++)
        {
            chestFive[i].Clear();
        }
        UILocker.UnlockUI("PanelChest::OnClickFiveClose");
    }

    public void OnClickOne()
    {
        // A free draw skips the diamond check. Otherwise the cached user balance must cover the
        // single-draw price, or the recharge popup opens.
        if (mChestData.free || mUser.diamondValue >= mChestData.diamonPerDiamond)
        {
            InstanceMng.instance.GetLogicModule<IChest>().Draw(OnDraw);
        }
        else
        {
            PopupMng.Show(UIState.RECHARGE);
        }
    }

    void OnDraw(int statusCode, List<DisplayData> displayDatas)
    {
        if (statusCode == 0)
        {
            // After a successful draw the labels are recomputed with the same rule as UpdateInfo,
            // so they show whatever mChestData now holds. Only the first display entry is
            // revealed, and status codes other than 0 and NOT_ENOUGH_DIAMOND are ignored.
            labelOne.text = mChestData.free ? InstanceMng.instance.GetDesc(130001) : mChestData.diamonPerDiamond.ToString();
            labelBtnOne.text = InstanceMng.instance.GetDesc(mChestData.free ? 130002 : 130003);
            ShowOut(displayDatas[0]);
        }
        else if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND)
        {
            PopupMng.Show(UIState.RECHARGE);
        }
    }

    public void OnClickTen()
    {
        if (mUser.diamondValue >= mChestData.diamonRepeatDiamond)
        {
            InstanceMng.instance.GetLogicModule<IChest>().RepeatDraw(OnRepeatDraw);
        }
        else
        {
            PopupMng.Show(UIState.RECHARGE);
        }
    }

    void OnRepeatDraw(int statusCode, List<DisplayData> displayDatas)
    {
        if (statusCode == 0)
        {
            ShowTenOut(displayDatas);
        }
        else if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND)
        {
            PopupMng.Show(UIState.RECHARGE);
        }
    }

    void Awake()
    {
        // Both are references cached once and read later for prices and balance checks.
        mChestData = InstanceMng.instance.GetLogicModule<IChest>().chestData;
        mUser = InstanceMng.instance.GetLogicModule<IUser>().user;

        labelBtnFive.text = InstanceMng.instance.GetDesc(130004);
        labelChestDesc.text = InstanceMng.instance.GetDesc(130005);
        for (int i = 0; i < labelIntervals.Length; i++)
        {
            labelIntervals[i].text = InstanceMng.instance.GetDesc(130006);
        }
        labelDrawTitle.text = InstanceMng.instance.GetDesc(130007);
        labelDraw.text = InstanceMng.instance.GetDesc(130008);
        labelShare.text = InstanceMng.instance.GetDesc(40019);
    }

    protected override void OnOpen()
    {
        UpdateInfo();
    }

    protected override void OnClose()
    {
        for (int i = 0; i < texProps.Length; i++)
        {
            texProps[i].mainTexture = null;
        }
    }

    void UpdateInfo()
    {
        labelOne.text = mChestData.free ? InstanceMng.instance.GetDesc(130001) : mChestData.diamonPerDiamond.ToString();
        labelBtnOne.text = InstanceMng.instance.GetDesc(mChestData.free ? 130002 : 130003);
        labelTen.text = mChestData.diamonRepeatDiamond.ToString();
        for (int i = 0; i < texProps.Length; i++)
        {
            if(i < mChestData.propIcons.Count)
            {
                // A per-iteration copy is needed because a C# for-loop variable is shared by every
                // closure. Slots beyond propIcons.Count keep their old texture.
                int index = i;
                InstanceMng.instance.resLoader.GetUITex(mChestData.propIcons[index], delegate(string path, object obj, object param)
                {
                    Texture tex = obj as Texture;
                    if (tex != null && texProps != null)
                    {
                        texProps[index].mainTexture = tex;
                    }
                });
            }
        }
    }

    void ShowOut(DisplayData displayData)
    {
        objOut.SetActive(true);
        chestOne.texOut.SetCommonIcon(displayData);
        chestOne.texOut.gameObject.SetActive(false);
        tpSphere.enabled = true;
        // The key passed here must match the one in PlayOneEnd, or the UI stays locked.
        UILocker.LockUI("PanelChenst::PlayOne");
        // The sequence is a 1 s sphere tween, then PlayOne plays the chest, then 0.5 s later
        // PlayOneEnd stops the tween, unlocks the UI and checks for a prize.
        Invoke("PlayOne", 1f);
    }

    void PlayOne()
    {
        chestOne.Play();
        Invoke("PlayOneEnd", 0.5f);
    }

    void PlayOneEnd()
    {
        tpSphere.enabled = false;
        UILocker.UnlockUI("PanelChenst::PlayOne");
        string icon = InstanceMng.instance.GetLogicModule<IChest>().CheckPrize();
        if (!string.IsNullOrEmpty(icon))
        {
            ShowShare(icon);
        }
    }

    void ShowTenOut(List<DisplayData> displayDatas)
    {
        SoundMng.Play("audio/sound/chest_ten");
        objTenOut.SetActive(true);
        for (int i = 0; i < chestFive.Length; i++)
        {
            // Slots without a result keep their previous icon, but ShowOneByOne still plays every
            // slot.
            if (i < displayDatas.Count)
            {
                ChestItem chestItem = chestFive[i];
                chestItem.texOut.SetCommonIcon(displayDatas[i]);
                chestItem.texOut.gameObject.SetActive(false);
            }
        }
        tpSphere.enabled = true;
        UILocker.LockUI("PanelChenst::PlayMore");
        Invoke("PlayMore", 1f);
    }

    void PlayMore()
    {
        mOutIndex = 0;
        ShowOneByOne();
    }

    void PlayMoreEnd()
    {
        tpSphere.enabled = false;
        UILocker.UnlockUI("PanelChenst::PlayMore");
        string icon = InstanceMng.instance.GetLogicModule<IChest>().CheckPrize();
        if (!string.IsNullOrEmpty(icon))
        {
            ShowShare(icon);
        }
    }

    int mOutIndex;

    /// <summary>
    /// Each call plays one slot and schedules the next 0.25 s later. With 5 slots the plays happen
    /// at 0, 0.25, 0.5, 0.75 and 1.0 s, then PlayMoreEnd runs at 1.5 s. The index is reset to 0 on
    /// the last slot.
    /// </summary>
    void ShowOneByOne()
    {
        chestFive[mOutIndex].Play();
        if (mOutIndex == chestFive.Length - 1)
        {
            mOutIndex = 0;
            Invoke("PlayMoreEnd", 0.5f);
        }
        else
        {
            mOutIndex += 1;
            Invoke("ShowOneByOne", 0.25f);
        }
    }

    /// <summary>
    /// Replaces the sphere with the share view. The icon loads asynchronously, and OnClickClose
    /// clears it again.
    /// </summary>
    void ShowShare(string icon)
    {
        objDraw.SetActive(true);
        objSphere.SetActive(false);
        InstanceMng.instance.resLoader.GetUITex(icon, delegate(string path, object obj, object param) 
        {
            Texture tex = obj as Texture;
            if (tex != null && texCommon != null)
            {
                texCommon.mainTexture = tex;
            }
        });
    }
}
