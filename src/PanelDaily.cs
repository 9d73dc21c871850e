/*
 * Runs the daily activity panel. It reads the daily data and the activity record from the IDaily
 * module and builds a pooled list of rows. It also fills a three-segment progress slider, shows
 * three gift boxes as lit or grey by threshold, and wires four shortcut icons to other UI states.
 * Progress and OnGift cache the thresholds and activity ids in fields, so the gift click handlers
 * depend on UpdateInfo having run first. A gift click stores an activity id and previews its
 * rewards; OnClickDraw sends that id, and OnDraw either refreshes the progress display or rebuilds
 * the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelDaily : PanelLogic
{
    public GameObject pfDailyItem;
    public GameObject objGreyGift01;
    public GameObject objGift01;
    public GameObject objGreyGift02;
    public GameObject objGift02;
    public GameObject objGreyGift03;
    public GameObject objGift03;

    public UIGrid gridItem;
    public UIScrollView svProp;

    public UILabel labeltitle;
    public UILabel labelDescribe;
    public UILabel labelState;
    public UILabel labelHelp;
    public UILabel labelStateTitle;
    public GameObject BtnBack;

    public UILabel labelBack;

    public UISprite spriteCommon00;
    public UISprite spriteCommon01;
    public UISprite spriteCommon02;
    public UISprite spriteCommon03;

    public UISlider sliderProgress;
    public UILabel labelProgress;

    public GameObject showGift;
    public UIButton BtnDraw;
    public UILabel labelDraw;
    public UIButton BtnShare;
    public UILabel labelShare;
    public UIButton BtnGoOn;
    public UILabel labelGoOn;
    public UIButton BtnReturn;
    public UILabel labelReturn;

    public int Icon00;
    public int Icon01;
    public int Icon02;
    public int Icon03;

    /// <summary>
    /// Holds the last name picked by GetIcon; because it is a field, a limit with no matching case
    /// returns the name from the previous call.
    /// </summary>
    string iconName;

    /// <summary>
    /// Pool of list rows, reused by index across refreshes; rows beyond the current item count are
    /// only hidden, never destroyed.
    /// </summary>
    private List<DailyItem> mItems = new List<DailyItem>();
    private DiaryData mData;
    /// <summary>
    /// Progress record: value is compared with the targets, and drawState holds one bit per gift
    /// (0x01 for step 1, 0x02 for step 2, 0x04 for step 3).
    /// </summary>
    private ActivityRecord mRecord = new ActivityRecord();
    /// <summary>
    /// Thresholds read from OPEN_UI items: target01 is step 3, target02 step 2 and target03 step 1,
    /// so the numbering runs opposite to the steps, and the slider math expects target03 &lt;
    /// target02 &lt; target01.
    /// </summary>
    private int target01;
    private int target02;
    private int target03;
    /// <summary>
    /// Id sent by OnClickDraw, copied by the gift click handlers; activityItems01 belongs to step 3
    /// and activityItems03 to step 1, matching the target numbering.
    /// </summary>
    private long activityItemsId;
    private long activityItems01;
    private long activityItems02;
    private long activityItems03;

    public UICommonIcon[] icons;

    public GameObject effSun;

    public TweenTransform ttProgress;

    public GameObject objWive;

    /// <summary>
    /// Fraction within the current slider segment; each field is written only when the value falls
    /// in its own segment, so the others keep older values.
    /// </summary>
    public float ProgressValue01;
    public float ProgressValue02;
    public float ProgressValue03;

    public GameObject objDrawBtn;

    public GameObject objMask;

    public GameObject objRight01;
    public GameObject objRight02;
    public GameObject objRight03;

    public GameObject effGift01;
    public GameObject effGift02;
    public GameObject effGift03;

    public TweenScale tsGift01;
    public TweenScale tsGift02;
    public TweenScale tsGift03;

    public TweenPosition tpGift01;
    public TweenPosition tpGift02;
    public TweenPosition tpGift03;

    public UILabel labelSatteText01;
    public UILabel labelSatteText02;
    public UILabel labelSatteText03;
    public UILabel labelSatteText04;

    public GameObject objHelp;

    public GameObject objStateOpen;

    public GameObject objStateClose;

    public UILabel labelMore;

    /// <summary>
    /// Incremented once for each row instantiated into the pool.
    /// </summary>
    int count = 0;

    /// <summary>
    /// Tells the share popup that it is opened from the daily panel before showing it.
    /// </summary>
    public void OnClickDrawShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_DAILY;
        PopupMng.Show(UIState.SHARE);
    }

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    /// <summary>
    /// Swaps the row list for the help view and flips the open/close toggles; OnClickBackList sets
    /// every one of these back.
    /// </summary>
    public void OnClickState()
    {
        svProp.gameObject.SetActive(false);
        objHelp.gameObject.SetActive(true);
        labelStateTitle.gameObject.SetActive(true);
        BtnBack.SetActive(true);

        objStateOpen.SetActive(false);
        objStateClose.SetActive(true);
    }

    public void OnClickBackList()
    {
        svProp.gameObject.SetActive(true);
        objHelp.gameObject.SetActive(false);
        labelStateTitle.gameObject.SetActive(false);
        BtnBack.SetActive(false);

        objStateOpen.SetActive(true);
        objStateClose.SetActive(false);
    }

    /// <summary>
    /// Previews the rewards of a gift whose threshold is not yet reached: Go On closes the preview
    /// and sharing is hidden. Gift 01 pairs with rewards02, just as gift 03 pairs with rewards00.
    /// </summary>
    public void OnClickGreyGift01()
    {
        showGift.SetActive(true);

        BtnGoOn.gameObject.SetActive(true);
        BtnReturn.gameObject.SetActive(false);

        ShowGift(InstanceMng.instance.GetLogicModule<IDaily>().rewards02);

        BtnShare.gameObject.SetActive(false);
    }


    /// <summary>
    /// Opens the step 1 gift: stores activityItems03 as the id to draw and offers Draw, unless bit
    /// 0x01 of drawState is set, in which case Return replaces Draw. Example: drawState 5 (binary
    /// 101) has bit 0x01 set, so Return shows.
    /// </summary>
    public void OnClickGift01()
    {
        activityItemsId = activityItems03;
        BtnDraw.gameObject.SetActive(true);

        showGift.SetActive(true);

        BtnGoOn.gameObject.SetActive(false);

        ShowGift(InstanceMng.instance.GetLogicModule<IDaily>().rewards02);

        int drawnBit = mRecord.drawState & 0x01;
        if (drawnBit == 1)
        {
            BtnReturn.gameObject.SetActive(true);
            BtnDraw.gameObject.SetActive(false);
            BtnGoOn.gameObject.SetActive(false);
        }

        CheckShare();
    }

    /// <summary>
    /// When the system module reports the share function as hidden, Share is hidden and Draw and
    /// Return are centred; otherwise Share shows and both buttons move 130 units left to sit beside
    /// it.
    /// </summary>
    void CheckShare()
    {
        if (InstanceMng.instance.GetLogicModule<ISystem>().CheckFunctionHidden(ServerConfig.FUNCTION_SHARE))
        {
            BtnShare.gameObject.SetActive(false);
            BtnReturn.transform.localPosition = Vector3.zero;
            BtnDraw.transform.localPosition = Vector3.zero;
        }
        else
        {
            BtnShare.gameObject.SetActive(true);
            BtnReturn.transform.localPosition = new Vector3(-130f, 0, 0);
            BtnDraw.transform.localPosition = new Vector3(-130f, 0, 0);
        }
    }

    /// <summary>
    /// Grey preview for the step 2 gift, using rewards01.
    /// </summary>
    public void OnClickGreyGift02()
    {
        showGift.SetActive(true);

        BtnGoOn.gameObject.SetActive(true);
        BtnReturn.gameObject.SetActive(false);

        ShowGift(InstanceMng.instance.GetLogicModule<IDaily>().rewards01);

        BtnShare.gameObject.SetActive(false);
    }


    /// <summary>
    /// Same flow as OnClickGift01 for the step 2 gift, using activityItems02, rewards01 and bit
    /// 0x02.
    /// </summary>
    public void OnClickGift02()
    {
        activityItemsId = activityItems02;
        BtnDraw.gameObject.SetActive(true);

        showGift.SetActive(true);

        BtnReturn.gameObject.SetActive(false);
        BtnGoOn.gameObject.SetActive(false);

        ShowGift(InstanceMng.instance.GetLogicModule<IDaily>().rewards01);

        int drawnBit = mRecord.drawState & 0x02;
        if (drawnBit == 2)
        {
            BtnReturn.gameObject.SetActive(true);
            BtnDraw.gameObject.SetActive(false);
            BtnGoOn.gameObject.SetActive(false);
        }

        CheckShare();
    }

    /// <summary>
    /// Grey preview for the step 3 gift, using rewards00.
    /// </summary>
    public void OnClickGreyGift03()
    {
        showGift.SetActive(true);

        BtnGoOn.gameObject.SetActive(true);
        BtnReturn.gameObject.SetActive(false);

        ShowGift(InstanceMng.instance.GetLogicModule<IDaily>().rewards00);

        BtnShare.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same flow for the step 3 gift, using activityItems01, rewards00 and bit 0x04.
    /// </summary>
    public void OnClickGift03()
    {
        activityItemsId = activityItems01;
        BtnDraw.gameObject.SetActive(true);

        showGift.SetActive(true);

        BtnReturn.gameObject.SetActive(false);
        BtnGoOn.gameObject.SetActive(false);

        ShowGift(InstanceMng.instance.GetLogicModule<IDaily>().rewards00);

        int drawnBit = mRecord.drawState & 0x04;
        if (drawnBit == 4)
        {
            BtnReturn.gameObject.SetActive(true);
            BtnDraw.gameObject.SetActive(false);
            BtnGoOn.gameObject.SetActive(false);
        }

        CheckShare();
    }

    /// <summary>
    /// Sends the draw for the stored id, then hides the preview and all three gift glows at once.
    /// After a status 0 reply, RefreshProgress turns the glow back on for reached gifts that are
    /// still undrawn.
    /// </summary>
    public void OnClickDraw()
    {
        InstanceMng.instance.GetLogicModule<IDaily>().Draw(activityItemsId, OnDraw);

        showGift.SetActive(false);
        BtnDraw.gameObject.SetActive(false);
        effGift03.SetActive(false);
        effGift02.SetActive(false);
        effGift01.SetActive(false);
    }

    /// <summary>
    /// Status 0 reloads the record, redraws the slider, gifts and check marks, and shows a message.
    /// ACTIVITY_NO_ITEM raises an alert and calls the daily module's Get with UpdateInfo as the
    /// callback, so the whole panel rebuilds. Any other code changes nothing here.
    /// </summary>
    void OnDraw(int statusCode)
    {
        switch (statusCode)
        {
            case 0:
                RefreshProgress();
                PopupMsg.Show(InstanceMng.instance.GetDesc(280010));
                break;
            case StatusCode.ACTIVITY_NO_ITEM:
                PopupMsgBox.Alert(string.Empty, InstanceMng.instance.GetDesc(280030), PopupMsgBox.DefaultPriority);
                InstanceMng.instance.GetLogicModule<IDaily>().Get(UpdateInfo);
                break;
        }
    }

    public void OnClickGoOn()
    {
        showGift.SetActive(false);
        BtnDraw.gameObject.SetActive(false);

        BtnGoOn.gameObject.SetActive(false);
        BtnReturn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Lays out 1 to 5 rewards symmetrically over icon slots 0 to 4. All slots are hidden first: 1
    /// item goes to middle slot 2, 2 items to slots 1 and 3, 3 items to slots 1 to 3, and 4 items
    /// to slots 0, 1, 3 and 4, skipping the middle. Any other count leaves every slot hidden.
    /// </summary>
    void ShowGift(List<DropGroupItem> items)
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
            // Fills by icon index, so it expects exactly as many items as icons.
            case 5:
                for (int i = 0; i < icons.Length; i++)
                {
                    icons[i].SetCommonIcon(items[i].displayData);
                }

                break;
        }
    }

    /// <summary>
    /// Clears every reward icon, so the next preview starts from empty slots.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            UICommonIcon icon = icons[i];
            icon.SetIcon(null, -1);
            icon.gameObject.SetActive(false);
        }
    }

    protected override void OnOpen()
    {
        UpdateInfo();
    }

    /// <summary>
    /// Clears each row's data and hides it, but keeps the row in mItems so UpdateDailyList can
    /// reuse it.
    /// </summary>
    protected override void OnClose()
    {
        if (mItems.Count != 0)
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                DailyItem item = mItems[i];
                item.SetData(null);
                item.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Lighter refresh after a successful draw: reloads only the record and keeps mData, the rows
    /// and the shortcut icons unchanged.
    /// </summary>
    public void RefreshProgress()
    {
        mRecord = InstanceMng.instance.GetLogicModule<IDaily>().recordData;
        Progress();
        OnGift();
        ShowDraw();
    }

    /// <summary>
    /// Maps the record value onto a slider split into three uneven segments: 0 to 0.2 up to
    /// target03, 0.2 to 0.6 up to target02, and 0.6 to 1.0 up to target01. Example with targets 10,
    /// 30 and 60: value 5 gives 0.2*5/10 = 0.1, value 20 gives 0.2+0.4*(20-10)/(30-10) = 0.4, value
    /// 45 gives 0.6+0.4*(45-30)/(60-30) = 0.8, and anything above 60 gives 1.
    /// </summary>
    public void Progress()
    {
        // Targets are re-read here, so the slider is correct even before OnGift runs.
        List<ActivityItem> list = mData.activity.items;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].type == ActivityEventType.OPEN_UI)
            {
                if (list[i].step == 3)
                {
                    target01 = list[i].target;
                }
                else if (list[i].step == 2)
                {
                    target02 = list[i].target;
                }
                else if (list[i].step == 1)
                {
                    target03 = list[i].target;
                }
            }
        }

        if (mRecord.value <= target01)
        {
            // A top target of 0, for example when no step 3 item was ever read, leaves the bar
            // empty.
            if (target01 != 0)
            {
                if (mRecord.value == 0)
                {
                    sliderProgress.value = 0;
                }
                else if (mRecord.value <= target03 && mRecord.value != 0)
                {
                    ProgressValue01 = (float)mRecord.value / (float)target03;
                    sliderProgress.value = 0.20f * ProgressValue01;
                }
                else if (mRecord.value > target03 && mRecord.value <= target02)
                {
                    ProgressValue02 = (float)(mRecord.value - target03) / (float)(target02 - target03);
                    sliderProgress.value = 0.20f + 0.40f * ProgressValue02;
                }
                else if (mRecord.value > target02 && mRecord.value <= target01)
                {
                    ProgressValue03 = (float)(mRecord.value - target02) / (float)(target01 - target02);
                    sliderProgress.value = 0.60f + 0.40f * ProgressValue03;
                }
            }
            else
            {
                sliderProgress.value = 0;
            }
        }
        else if (mRecord.value >= target01)
        {
            sliderProgress.value = 1;
        }
        // The label shows the raw record value, not the fraction.
        labelProgress.text = mRecord.value.ToString();
    }
    
    /// <summary>
    /// Fills the static labels once, when the component wakes, with description texts looked up by
    /// id.
    /// </summary>
    void Awake()
    {
        labeltitle.text = InstanceMng.instance.GetDesc(280001);
        labelDescribe.text = InstanceMng.instance.GetDesc(280002);
        labelState.text = InstanceMng.instance.GetDesc(280003);
        labelGoOn.text = InstanceMng.instance.GetDesc(280006);
        labelBack.text = InstanceMng.instance.GetDesc(280007);
        labelReturn.text = InstanceMng.instance.GetDesc(280007);
        labelStateTitle.text = InstanceMng.instance.GetDesc(280008);
        labelDraw.text = InstanceMng.instance.GetDesc(200017);
        labelShare.text = InstanceMng.instance.GetDesc(40019);

        labelSatteText01.text = InstanceMng.instance.GetDesc(280039);
        labelSatteText02.text = InstanceMng.instance.GetDesc(280043);
        labelSatteText03.text = InstanceMng.instance.GetDesc(280044);
        labelSatteText04.text = InstanceMng.instance.GetDesc(280045);

        labelMore.text = InstanceMng.instance.GetDesc(280065);
    }

    /// <summary>
    /// Full rebuild, run on open and after ACTIVITY_NO_ITEM. It reloads the data and record,
    /// returns to the list view, hides all three check marks and empties the slider, then rebuilds.
    /// OnGift must run before ShowDraw, because ShowDraw switches off glows that OnGift switched
    /// on.
    /// </summary>
    public void UpdateInfo()
    {
        mData = InstanceMng.instance.GetLogicModule<IDaily>().daily;
        mRecord = InstanceMng.instance.GetLogicModule<IDaily>().recordData;
        objHelp.gameObject.SetActive(false);
        labelStateTitle.gameObject.SetActive(false);
        BtnBack.SetActive(false);
        effSun.SetActive(false);
        objRight01.SetActive(false);
        objRight02.SetActive(false);
        objRight03.SetActive(false);
        objStateOpen.SetActive(true);
        objStateClose.SetActive(false);
        sliderProgress.value = 0;

        UpdateDailyList();
        Progress();
        OnGift();
        ShowDraw();
        ShowIcon();
    }

    /// <summary>
    /// For each OPEN_UI step, sets the target and activity id and shows the lit or grey box. Step 3
    /// drives objGift03 with effGift01, and step 1 drives objGift01 with effGift03, so the glow
    /// numbering is reversed. Any unreached step also hides Go On.
    /// </summary>
    void OnGift()
    {

        List<ActivityItem> list = mData.activity.items;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].type == ActivityEventType.OPEN_UI)
            {
                if (list[i].step == 3)
                {
                    target01 = list[i].target;
                    activityItems01 = list[i].id;
                    if (target01 <= mRecord.value)
                    {
                        objGift03.SetActive(true);
                        objGreyGift03.SetActive(false);
                        effGift01.SetActive(true);
                        // Reaching the top step also hides objWive.
                        objWive.SetActive(false);
                    }
                    else
                    {
                        objGift03.SetActive(false);
                        objGreyGift03.SetActive(true);
                        BtnGoOn.gameObject.SetActive(false);
                        effGift01.SetActive(false);
                    }
                }
                else if (list[i].step == 2)
                {
                    target02 = list[i].target;
                    activityItems02 = list[i].id;
                    if (target02 <= mRecord.value)
                    {
                        objGift02.SetActive(true);
                        effGift02.SetActive(true);
                        objGreyGift02.SetActive(false);
                    }
                    else
                    {
                        objGift02.SetActive(false);
                        effGift02.SetActive(false);
                        objGreyGift02.SetActive(true);
                        BtnGoOn.gameObject.SetActive(false);
                    }
                }
                else if (list[i].step == 1)
                {
                    target03 = list[i].target;
                    activityItems03 = list[i].id;
                    if (target03 <= mRecord.value)
                    {
                        objGift01.SetActive(true);
                        effGift03.SetActive(true);
                        objGreyGift01.SetActive(false);
                    }
                    else
                    {
                        objGift01.SetActive(false);
                        effGift03.SetActive(false);
                        objGreyGift01.SetActive(true);
                        BtnGoOn.gameObject.SetActive(false);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Marks gifts already drawn: for each reached step whose drawState bit is set, stops its glow
    /// and its position and scale tweens and shows its check mark. Example: drawState 6 (binary
    /// 110) with every target reached marks steps 2 and 3 and leaves step 1 glowing.
    /// </summary>
    void ShowDraw()
    {

        List<ActivityItem> list = mData.activity.items;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].type == ActivityEventType.OPEN_UI)
            {
                if (list[i].step == 3)
                {
                    if (target01 <= this.mRecord.value)
                    {
                        int drawnBit = this.mRecord.drawState & 0x04;
                        if (drawnBit == 4)
                        {
                            effGift01.SetActive(false);
                            tpGift03.enabled = false;
                            tsGift03.enabled = false;
                            objRight03.SetActive(true);
                        }
                    }
                }
                else if (list[i].step == 2)
                {
                    if (target02 <= this.mRecord.value)
                    {
                        int drawnBit = this.mRecord.drawState & 0x02;
                        if (drawnBit == 2)
                        {
                            effGift02.SetActive(false);
                            tpGift02.enabled = false;
                            tsGift02.enabled = false;
                            objRight02.SetActive(true);
                        }
                    }
                }
                else if (list[i].step == 1)
                {
                    if (target03 <= this.mRecord.value)
                    {
                        int drawnBit = this.mRecord.drawState & 0x01;
                        if (drawnBit == 1)
                        {
                            effGift03.SetActive(false);
                            tpGift01.enabled = false;
                            tsGift01.enabled = false;
                            objRight01.SetActive(true);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Shows the sun effect and rewinds the progress tween to its start, leaving it disabled.
    /// </summary>
    public void ShowEff()
    {
        effSun.SetActive(true);
        ttProgress.ResetToBeginning();
        ttProgress.enabled = false;
    }

    /// <summary>
    /// Assigns OPEN_MODULE items, in list order, to the four shortcut sprites and stores each
    /// item's limit for the click handlers. The counter wraps after the fourth item, so a fifth
    /// would overwrite slot 00; with fewer than four items, the later slots keep their earlier
    /// values.
    /// </summary>
    private void ShowIcon()
    {
        List<ActivityItem> list = mData.activity.items;
        int num = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].type == ActivityEventType.OPEN_MODULE)
            {
                if (num == 0)
                {
                    spriteCommon00.spriteName = GetIcon(list[i].limit);
                    Icon00 = list[i].limit;
                    num++;
                }
                else if (num == 1)
                {
                    spriteCommon01.spriteName = GetIcon(list[i].limit);
                    Icon01 = list[i].limit;
                    num++;
                }
                else if (num == 2)
                {
                    spriteCommon02.spriteName = GetIcon(list[i].limit);
                    Icon02 = list[i].limit;
                    num++;
                }
                else if (num == 3)
                {
                    spriteCommon03.spriteName = GetIcon(list[i].limit);
                    Icon03 = list[i].limit;
                    num = 0;
                }
            }
        }
    }

    /// <summary>
    /// Each shortcut click enters the UI state for the limit that ShowIcon stored.
    /// </summary>
    public void OnClickIcon00()
    {
        Enter(Icon00);
    }

    public void OnClickIcon01()
    {
        Enter(Icon01);
    }

    public void OnClickIcon02()
    {
        Enter(Icon02);
    }

    public void OnClickIcon03()
    {
        Enter(Icon03);
    }

    /// <summary>
    /// Maps an access limit to a sprite name; both storage limits share one sprite.
    /// </summary>
    private string GetIcon(int limit)
    {
        switch (limit)
        {
            case ActivityItem.TYPE_ACCESS_ACTIVITY:
                iconName = "icon_26";
                break;
            case ActivityItem.TYPE_ACCESS_ADVERT:
                iconName = "icon_33";
                break;
            case ActivityItem.TYPE_ACCESS_BOOTH:
                iconName = "icon_32";
                break;
            case ActivityItem.TYPE_ACCESS_CATEGORY:
                iconName = "icon_17";
                break;
            case ActivityItem.TYPE_ACCESS_CHEST:
                iconName = "icon_34";
                break;
            case ActivityItem.TYPE_ACCESS_ISLAND_INFO:
                iconName = "icon_09";
                break;
            case ActivityItem.TYPE_ACCESS_MARKET:
                iconName = "icon_18";
                break;
            case ActivityItem.TYPE_ACCESS_PROP_MIX:
                iconName = "icon_15";
                break;
            case ActivityItem.TYPE_ACCESS_RANK:
                iconName = "icon_25";
                break;
            case ActivityItem.TYPE_ACCESS_STORAGE_ANIMAL:
            case ActivityItem.TYPE_ACCESS_STORAGE_PROP:
                iconName = "general_fangyangkongjian";
                break;
            case ActivityItem.TYPE_ACCESS_USER_QUEST:
                iconName = "icon_31";
                break;
            case ActivityItem.TYPE_ACCESS_FUSION:
                iconName = "icon_44";
                break;
        }
        return iconName;
    }

    /// <summary>
    /// Switches to the UI state for an access limit: island, market and storage use SetState, and
    /// the others go through SetStateWithCheck. An unknown limit does nothing.
    /// </summary>
    private void Enter(int limit)
    {
        switch (limit)
        {
            case ActivityItem.TYPE_ACCESS_ACTIVITY:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ACTIVITY);
                break;
            case ActivityItem.TYPE_ACCESS_ADVERT:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ADVERT);
                break;
            case ActivityItem.TYPE_ACCESS_BOOTH:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.BOOTH);
                break;
            case ActivityItem.TYPE_ACCESS_CATEGORY:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.BOOK);
                break;
            case ActivityItem.TYPE_ACCESS_CHEST:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.CHEST);
                break;
            case ActivityItem.TYPE_ACCESS_ISLAND_INFO:
                InstanceMng.instance.uiMng.SetState(UIState.ISLAND);
                break;
            case ActivityItem.TYPE_ACCESS_MARKET:
                InstanceMng.instance.uiMng.SetState(UIState.MARKET);
                break;
            case ActivityItem.TYPE_ACCESS_PROP_MIX:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
                break;
            case ActivityItem.TYPE_ACCESS_RANK:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.RANK);
                break;
            case ActivityItem.TYPE_ACCESS_STORAGE_ANIMAL:
            case ActivityItem.TYPE_ACCESS_STORAGE_PROP:
                InstanceMng.instance.uiMng.SetState(UIState.STORE);
                break;
            case ActivityItem.TYPE_ACCESS_USER_QUEST:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.QUEST);
                break;
            case ActivityItem.TYPE_ACCESS_FUSION:
                InstanceMng.instance.uiMng.SetStateWithCheck(UIState.FUSION);
                break;
        }
    }

    /// <summary>
    /// Collects the items whose type compares above OPEN_UI, relying on the enum order; the OPEN_UI
    /// items, which feed the gifts and slider, are left out.
    /// </summary>
    private List<ActivityItem> GetActivityItems()
    {
        List<ActivityItem> list = new List<ActivityItem>();
        List<ActivityItem> items = mData.activity.items;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].type > ActivityEventType.OPEN_UI)
            {
                list.Add(items[i]);
            }
        }
        return list;
    }

    /// <summary>
    /// Binds list items to pooled rows by index and creates rows only when the pool is short. Each
    /// new row gets Init with this panel and a zero-padded name, such as DailyItem007 for index 7.
    /// Surplus rows are hidden.
    /// </summary>
    public void UpdateDailyList()
    {
        List<ActivityItem> list = GetActivityItems();
        for (int i = 0; i < list.Count; i++)
        {
            DailyItem script = null;
            if (i < mItems.Count)
            {
                script = mItems[i];
                script.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfDailyItem, gridItem.transform);
                script = go.GetComponent<DailyItem>();
                script.Init(this);
                script.name = string.Format("DailyItem{0:000}", i);
                mItems.Add(script);
                count += 1;
            }

            script.SetData(list[i]);
        }

        for (int i = list.Count; i < this.mItems.Count; i++)
        {
            mItems[i].gameObject.SetActive(false);
        }

        // Only requests a grid relayout here; the coroutine corrects the scroll bounds a frame
        // later.
        gridItem.repositionNow = true;
        StartCoroutine(RestrictScrollView(svProp));

        //主动调用UnloadUnusedAssets方法
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Waits one frame so the grid can apply its new layout, then recomputes the scroll view bounds
    /// and pulls the content back within them.
    /// </summary>
    IEnumerator RestrictScrollView(UIScrollView svItem)
    {
        yield return null;
        svItem.InvalidateBounds();
        svItem.RestrictWithinBounds(false);
    }
}
