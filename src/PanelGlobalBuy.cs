/*
 * Drives a three-tab panel for a group-buy activity: a personal tab where the player submits
 * toward gift thresholds, a current-global tab with shared progress and a ranking, and a
 * previous-global tab showing the last round's win or fail result. Each tab's data comes from the
 * IGlobalBuy logic module, and UI pieces are shown or hidden by toggling GameObjects.
 * UpdatePersonalBuy is the only place that loads mGlobalItem, GiftTarget and GiftLimit, so the
 * current-global view, BigEffect and PersonalProgress all read what that call last stored. Update
 * refreshes both countdown labels every frame, and the ranking rows and gift markers are pooled
 * and reused between refreshes.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelGlobalBuy : PanelLogic
{
    /// <summary>
    /// Tab ids for the buyType setter; BT_NULL is the starting value, so the first real selection
    /// always differs from it and triggers a load.
    /// </summary>
    public enum BuyType
    {
        BT_NULL = 0,
        BT_PERSONAL,
        BT_GLOBAL,
        BT_OLD_GLOBAL,
    }

    #region Unity Fields
    public GameObject pfFriendItem;
    public GameObject pfGlobalBuyGiftItem;

    public GameObject objPersonalBuy;
    public GameObject objGlobalBuy;
    public GameObject objNowGlobalBuy;
    public GameObject objOldGlobalBuy;
    public GameObject objRankingAward;
    public GameObject objAwardDraw;
    public GameObject objNoOldGlobalBuy;
    public GameObject objEmpty;

    public UIGrid gridItem;
    public UIScrollView svProp;

    public UIToggle togglePersonal;
    public UIToggle toggleGlobal;
    public UIToggle toggleOldGlobal;

    /// <summary>
    /// Row that shows the player's own rank entry, filled from selfRank or selfOldRank depending on
    /// the tab.
    /// </summary>
    public FriendGlobalItem selfItem;

    #region Text
    public UILabel labelNoActivity;

    public UILabel labelTopTitle;
    public UILabel labelPersonalTitle;
    public UILabel labelNowGlobalTitle;
    public UILabel labelOldGlobalTitle;

    public UILabel labelPCountDown;
    public UILabel labelPCountDownTime;
    public UILabel labelPAlreadySubmit;
    public UILabel labelPAlreadySubmitCount;
    public UILabel labelPSubmit;
    public UILabel labelPSubmitLimit;
    public UILabel labelPSubmitAward;
    public UILabel labelPDescribeTitle;
    public UILabel labelPDescribeContent;
    public UILabel labelPExp;
    public UILabel labelPMoney;
    public UILabel labelPBig;

    public UILabel labelGSubmitNum;
    public UILabel labelGCountDown;
    public UILabel labelGCountDownTime;
    public UILabel labelGAlreadySubmit;
    public UILabel labelGSubmitAwardCount;
    public UILabel labelGRanking;
    public UILabel labelGNum1;
    public UILabel labelGNum2;
    public UILabel labelGNum3;
    public UILabel labelGNum4;
    public UILabel labelGNum5;
    public UILabel labelGNum6;
    public UILabel labelGNum7;
    public UILabel labelGNum8;
    public UILabel labelGNum9;

    public UILabel labelWinTitle;
    public UILabel labelWinDescribe;
    public UILabel labelWinPrompt;
    public UILabel labelFailTitle;
    public UILabel labelFailDescribe;
    public UILabel labelFailPrompt;

    public UILabel labelRankingTitle;
    public UILabel labelRankingDescribe;
    public UILabel labelRankingFirst;
    public UILabel labelRankingSecond;
    public UILabel labelRankingThird;
    public UILabel labelRankingFourth;
    public UILabel labelRankingPersonal;
    public UILabel labelRankingNum;
    public UILabel labelRankingUnit;
    public UILabel labelRankingUnsuccessful;

    public UILabel labelRewardTitle;
    public UILabel labelRewardContent;
    public UILabel labelRewardGet;

    public UICommonIcon texReward;
    public UICommonIcon texGIcon;

    public UIButton buttonPSubmit;
    public UIButton buttonPBig;
    public UISprite spritePBigFinish;

    public UISlider sliderPLoading;

    public UIPropIcon PropTex;
    public UIPropIcon PropTexButton;

    public UISlider sliderGLoading;
    public UISprite spriteGReward;

    public UIPropIcon texGlobalIcon;

    public UICommonIcon texDraw01;
    public UICommonIcon texDraw02;
    public UICommonIcon texDraw03;
    public UICommonIcon texDraw04;
    public UICommonIcon texDraw05;
    public UICommonIcon texDraw06;
    public UICommonIcon texDraw07;
    public UICommonIcon texDraw08;
    public UICommonIcon texDraw09;
    public UICommonIcon texDraw10;
    public UICommonIcon texDraw11;
    public UICommonIcon texDraw12;
    public UICommonIcon texDraw13;
    public UICommonIcon texDraw14;

    public UICommonIcon texFailIcon;
    public UICommonIcon texWinIcon;

    public GameObject objFail;
    public GameObject ObjWin;
    public GameObject objHelp;
    public GameObject objProp;
    /// <summary>
    /// Passed as the index to OnProp by OnClickProp; OnProp does not read its index parameter.
    /// </summary>
    private int sign;
    public GameObject objPropFrom;
    public GameObject objBtn;
    public GameObject objBtnShare;
    public UILabel labelBtn;
    public UILabel labelDesc;
    public UITexture texAnimal;

    public UIPropIcon texOldGlobalIcon;
    public UILabel labelOldGSubmitNum;

    public UISprite spriteGreen01;
    public UISprite spriteGreen02;
    public UISprite spriteGreen03;
    public UISprite spriteGreen04;
    public UISprite spriteGreen05;
    public UISprite spriteGreen06;
    public UISprite spriteGreen07;
    public UISprite spriteGreen08;
    public UISprite spriteGreen09;

    public UILabel labelNewGift;
    public UILabel labelOldGift;
    public UILabel labelReward;
    public UILabel labellimite;

    public GameObject objSun;

    public Transform tfPurchaseGroup;

    public TweenScale tsBigGift;
    public TweenPosition tpBigGift;

    public GameObject effBig;

    public UILabel labelState01;
    public UILabel labelState02;
    public UILabel labelState03;
    public UILabel labelState04;
    public UILabel labelState05;

    public UILabel labelStateTitle;

    public GameObject objNewWin;
    public GameObject objNewGlobalBuy;
    public UICommonIcon texGNewIcon;
    public UILabel labelNewWinTitle;
    public UILabel labelNewWinDescribe;
    public UILabel labelNewWinPrompt;
    public UILabel labelNewSubmitValue;
    public UICommonIcon texNewWinIcon;

    public GameObject objNewActivity;

    public GameObject objSubShip;
    public GameObject objSubProp;
    public UILabel labelShipSub;
    public UILabel labelShipValue;
    public UILabel labelGoOn;
    public UISprite spriteIcon;
    /// <summary>
    /// Holds the last sprite name GetIcon picked; a subtype other than quest or shipping leaves the
    /// earlier value in place.
    /// </summary>
    private string iconName;
    /// <summary>
    /// Subtype saved by ShowIcon so that OnClickGoOn can route to the matching screen later.
    /// </summary>
    public int SubType;

    public GameObject objWinIcon;
    public GameObject objWinProp;
    public UILabel labelNewValue;
    public UISprite spriteNewIcon;

    public GameObject objOldIcon;
    public GameObject objOldProp;
    public GameObject objIconSun;
    public UILabel labelOldValue;
    public UISprite spriteOldIcon;

    public GameObject objGlobalIcon;
    public GameObject objGlobalProp;
    public UILabel labelGLimit;
    public UISprite spriteGIcon;
    public UIButton btnGoOn;
    public UISprite spritePSign;
    public UILabel labelPLevel;

    #endregion
    #endregion

    #region Property
    /// <summary>
    /// Incremented each time GlobalBuyGiftList instantiates a new gift item.
    /// </summary>
    private int count = 0;
    /// <summary>
    /// Transform of the prop popup recorded by OnProp, so that OnClickEmety can reset its scale and
    /// then clear it.
    /// </summary>
    private Transform mTfProp = null;
    #endregion

    #region Member
    /// <summary>
    /// Backing value for the buyType setter; it decides whether a tab change reloads anything.
    /// </summary>
    BuyType mBuyType = PanelGlobalBuy.BuyType.BT_NULL;
    /// <summary>
    /// Pool of gift-threshold markers; entries are only ever added, and unused ones are hidden
    /// rather than destroyed.
    /// </summary>
    List<GlobalBuyGiftItem> mGiftItems = new List<GlobalBuyGiftItem>();
    /// <summary>
    /// Pool of ranking rows, reused by UpdateRankingList and hidden by RefreshFriend and OnClose.
    /// </summary>
    List<FriendGlobalItem> mItems = new List<FriendGlobalItem>();
    /// <summary>
    /// Player-owned animal matching the activity prop, or null; set in OnProp and read by
    /// OnClickAnimal.
    /// </summary>
    Animal mAnimal = null;
    AnimalDef mAnimalDef = null;
    /// <summary>
    /// Current activity data, assigned only in UpdatePersonalBuy and then reused by the
    /// current-global view, the countdown and the submit checks.
    /// </summary>
    GlobalBuyData mGlobalItem;
    /// <summary>
    /// Previous round's activity data, assigned in UpdateOldGlobalBuy.
    /// </summary>
    GlobalBuyData mPassItem;
    /// <summary>
    /// Per-threshold values from IGlobalBuy.limit; BigEffect uses the last one as a bit position in
    /// drawState.
    /// </summary>
    List<int> GiftLimit;
    /// <summary>
    /// Ascending submit targets for the gift markers; the last entry is the full goal used by the
    /// progress bar and the big gift.
    /// </summary>
    List<int> GiftTarget;
    /// <summary>
    /// Reward id recorded by GetActivityId and sent with DrawReward when the player confirms.
    /// </summary>
    long activityId;
    PanelShipping mPanelShipping = null;
    #endregion

    #region Unity MonoBehaviour Interface

    /// <summary>
    /// Write-only tab switch: assigning the current value does nothing, so picking the same tab
    /// again does not reload it, while a new value loads that tab's view.
    /// </summary>
    private BuyType buyType
    {
        set
        {
            if (mBuyType != value)
            {
                mBuyType = value;
                switch (mBuyType)
                {
                    case BuyType.BT_PERSONAL:
                        UpdatePersonalBuy();
                        break;
                    case BuyType.BT_GLOBAL:
                        UpdateNowGlobalBuy();
                        break;
                    case BuyType.BT_OLD_GLOBAL:
                        // The previous-round view first fetches its data asynchronously, and the
                        // actual fill-in happens in UpdateOldGlobalBuy.
                        GlobalBuyOpen();
                        break;
                }
            }
        }
    }

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    /// <summary>
    /// Fills the static title and tier texts of the ranking-reward popup; both ranking-open
    /// handlers call it before adding the player's own rank.
    /// </summary>
    void RankingOpen()
    {
        labelRankingTitle.text = InstanceMng.instance.GetDesc(200015);
        labelRankingDescribe.text = InstanceMng.instance.GetDesc(200016);
        labelRankingFirst.text = InstanceMng.instance.GetDesc(200019);
        labelRankingSecond.text = InstanceMng.instance.GetDesc(200020);
        labelRankingThird.text = InstanceMng.instance.GetDesc(200021);
        labelRankingFourth.text = InstanceMng.instance.GetDesc(200022);
        labelRankingPersonal.text = InstanceMng.instance.GetDesc(200018);
    }

    public void OnClickNowRankingOpen()
    {
        RankingOpen();
        // A stored index from 1 to 200 is shown as a number with a unit; 0 or anything above 200
        // shows the not-ranked text instead. For example, 150 shows "150", while 0 or 201 shows
        // the fallback text.
        if (InstanceMng.instance.GetLogicModule<IGlobalBuy>().selfRank.index<=200 &&
            InstanceMng.instance.GetLogicModule<IGlobalBuy>().selfRank.index!=0)
        {
            labelRankingNum.gameObject.SetActive(true);
            labelRankingUnit.gameObject.SetActive(true);
            labelRankingUnsuccessful.gameObject.SetActive(false);
            labelRankingNum.text = InstanceMng.instance.GetLogicModule<IGlobalBuy>().selfRank.index.ToString();
            labelRankingUnit.text = InstanceMng.instance.GetDesc(200024);
        }
        else
        {
            labelRankingNum.gameObject.SetActive(false);
            labelRankingUnit.gameObject.SetActive(false);
            labelRankingUnsuccessful.gameObject.SetActive(true);
            labelRankingUnsuccessful.text = InstanceMng.instance.GetDesc(200023);
        }
        objRankingAward.SetActive(true);
    }

    /// <summary>
    /// Same layout as OnClickNowRankingOpen but reads selfOldRank, the player's rank in the
    /// previous round.
    /// </summary>
    public void OnClickOldRankingOpen()
    {
        RankingOpen();
        // Same 1..200 test as the current-round popup, applied to the previous-round rank.
        if (InstanceMng.instance.GetLogicModule<IGlobalBuy>().selfOldRank.index <= 200 &&
            InstanceMng.instance.GetLogicModule<IGlobalBuy>().selfOldRank.index != 0)
        {
           labelRankingNum.gameObject.SetActive(true);
            labelRankingUnit.gameObject.SetActive(true);
            labelRankingUnsuccessful.gameObject.SetActive(false);
            labelRankingNum.text = InstanceMng.instance.GetLogicModule<IGlobalBuy>().selfOldRank.index.ToString();
            labelRankingUnit.text = InstanceMng.instance.GetDesc(200024);
        }
        else
        {
            labelRankingNum.gameObject.SetActive(false);
            labelRankingUnit.gameObject.SetActive(false);
            labelRankingUnsuccessful.gameObject.SetActive(true);
            labelRankingUnsuccessful.text = InstanceMng.instance.GetDesc(200023);
        }
        objRankingAward.SetActive(true);
    }

    /// <summary>
    /// Opens the reward-claim popup with its texts and hides the big-gift effect while the popup is
    /// up.
    /// </summary>
    public void Reward()
    {
        effBig.SetActive(false);
        labelRewardTitle.text = InstanceMng.instance.GetDesc(200032);
        labelRewardContent.text = InstanceMng.instance.GetDesc(200033);
        labelRewardGet.text = InstanceMng.instance.GetDesc(200017);

        objAwardDraw.SetActive(true);
    }

    /// <summary>
    /// The big gift is claimed under the last id in IGlobalBuy.id, which must therefore hold at
    /// least one entry. The icon is set before the popup opens, and the marker effects are paused
    /// until the popup closes.
    /// </summary>
    public void OnClickRewardBig()
    {
        List<long> ids = InstanceMng.instance.GetLogicModule<IGlobalBuy>().id;
        texReward.SetCommonIcon(InstanceMng.instance.GetLogicModule<IGlobalBuy>().bigGift.displayData);
        GetActivityId(ids[ids.Count - 1]);
        Reward();
        CloseEff();
    }

    public void OnClickHelp()
    {
        objHelp.SetActive(true);
        effBig.SetActive(false);
        CloseEff();
    }

    /// <summary>
    /// Closing help restores what OnClickHelp turned off: BigEffect re-decides the big-gift effect
    /// from the player's progress, and every marker effect is switched back on.
    /// </summary>
    public void OnCloseHelp()
    {
        objHelp.SetActive(false);
        BigEffect();

        for (int i = 0; i < mGiftItems.Count; i++)
        {
            GlobalBuyGiftItem item = mGiftItems[i];
            item.ShowEff(true);
        }
    }

    public void OnClickProp()
    {  
        OnProp(sign, objProp);
    }

    /// <summary>
    /// Positions the prop popup at the clicked anchor, then fills its button and text from the
    /// player's relation to the prop's animal: not owned, in storage, or otherwise. If the prop has
    /// no animal definition, the popup still opens but its button and texts are left as they were.
    /// </summary>
    void OnProp(int index, GameObject anchor)
    {
        // The popup is moved to the anchor's world position so it appears next to whatever was
        // clicked.
        objPropFrom.transform.position = anchor.transform.position;
        mTfProp = objPropFrom.transform;
        objPropFrom.SetActive(true);

        if (InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mGlobalItem.activity.prop.animalDefId) == null)
        {
            return;
        }

        objBtn.SetActive(true);
        objBtn.transform.localPosition = Vector3.zero;
        objBtnShare.SetActive(false);

        mAnimal = InstanceMng.instance.GetLogicModule<IAnimal>().HasAnimal(mGlobalItem.activity.prop.animalDefId);
        // Three cases: no such animal (the button routes to where it can be obtained), stored
        // animal (the button unfreezes it), or any other state (no button, only an info text).
        if (mAnimal == null)
        {
            labelBtn.text = InstanceMng.instance.GetDesc(50002);
            labelDesc.text = InstanceMng.instance.GetDesc(50004);
        }
        else if (mAnimal.state == Animal.STATE_STORE)
        {
            labelBtn.text = InstanceMng.instance.GetDesc(50001);
            labelDesc.text = InstanceMng.instance.GetDesc(50003);
        }
        else
        {
            objBtn.SetActive(false);
            labelDesc.text = InstanceMng.instance.GetDesc(50005);
        }

        // mAnimalDef is read again here and later used by OnClickAnimal when the player does not
        // own the animal.
        mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mGlobalItem.activity.prop.animalDefId);
        if (mAnimalDef.portrait!= null)
        {
            // Portrait loading is asynchronous; the callback checks texAnimal again because the
            // panel may have been torn down before the texture arrives.
            InstanceMng.instance.resLoader.GetUITex(mAnimalDef.portrait, (string path, object obj, object param) =>
            {
                Texture tex = obj as Texture;
                if (tex != null && texAnimal != null)
                {
                    texAnimal.mainTexture = tex;
                }
            }, null);
        }
    }

    /// <summary>
    /// Acts on the state OnProp left behind. With no owned animal it jumps to the screen matching
    /// the definition's source; with an owned one it tries to unfreeze it onto the island.
    /// </summary>
    public void OnClickAnimal()
    {
        if (mAnimal == null)
        {
            // Each source value maps to one UI state; a source not listed here does nothing.
            switch (mAnimalDef.source)
            {
                case AnimalDef.SOURCE_MIX:
                case AnimalDef.SOURCE_MIX_JEWEL:
                case AnimalDef.SOURCE_MIX_LIMIT:
                    InstanceMng.instance.uiInfo.mixAnimalDefId = mAnimalDef.id;
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
                    break;
                case AnimalDef.SOURCE_MARKET:
                case AnimalDef.SOURCE_MARKET_DIAMOND:
                case AnimalDef.SOURCE_DIAMOND_TWO:  
                    // The market needs both the animal id and the tab type set in uiInfo before
                    // the state change so it can open on that animal.
                    InstanceMng.instance.uiInfo.marketAnimalDefId = mAnimalDef.id;
                    InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_ANIMAL;
                    InstanceMng.instance.uiMng.SetState(UIState.MARKET);
                    break;
                case AnimalDef.SOURCE_ACTIVITY:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ACTIVITY);
                    break;
                case AnimalDef.SOURCE_CHEST:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.CHEST);
                    break;
                case AnimalDef.SOURCE_CATEGORY:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.BOOK);
                    break;
                case AnimalDef.SOURCE_FUSION:
                case AnimalDef.SOURCE_FUSION_LIMIT:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.FUSION);
                    break;
                case AnimalDef.SOURCE_SHIPPING:
                    InstanceMng.instance.uiInfo.shippingUserId = User.mainUser.id;
                    InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.SHIPPING);
                    break;
                case AnimalDef.SOURCE_INVITATION:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ISLAND);
                    break;
            }
        }
        else
        {
            Island island = InstanceMng.instance.GetLogicModule<IIsland>().island;

            // Island room is base capacity plus a privilege bonus. For example, capacity 20 and a
            // bonus of 5 give a limit of 25, so a graze count of 24 unfreezes while 25 shows the
            // full-island alert.
            int privilegeLevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
            int cap = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_ISLAND_FREE_ROOM, privilegeLevel);
            int maxGrazeCount = island.capacity + cap;

            if (island.grazeCountVaule < maxGrazeCount)
            {
                InstanceMng.instance.GetLogicModule<IAnimal>().Unfreeze(mAnimal.id, OnUnfreeze);
            }
            else
            {
                PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004), InstanceMng.instance.GetDesc(50006), PopupMsgBox.DefaultPriority);
            }
        }
    }

    /// <summary>
    /// Only a zero status closes the prop popup; other codes leave it open without a message.
    /// </summary>
    void OnUnfreeze(int statusCode)
    {
        if (statusCode == 0)
        {
            OnClickEmety();
        }
    }

    /// <summary>
    /// Resets the scale of the popup transform recorded by OnProp and hides the popup; it is safe
    /// to call when nothing was opened, because mTfProp is checked first.
    /// </summary>
    public void OnClickEmety()
    {
        if (mTfProp)
        {
            mTfProp.localScale = new Vector3(1, 1, 1);
            mTfProp = null;
        }

        objPropFrom.SetActive(false);

    }


    /// <summary>
    /// Pops this panel before pushing the mail state, so going back from mail does not return here.
    /// </summary>
    public void OnClickMail()
    {
        InstanceMng.instance.uiMng.PopState();
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.MAIL);
    }

    public void GetActivityId(long activityItemId)
    {
            activityId = activityItemId;
    }

    /// <summary>
    /// The claim is sent only while the activity's endTime has not passed on LogicTime; afterwards
    /// an alert is shown instead.
    /// </summary>
    public void OnClickRewardGet()
    {
        if (mGlobalItem.activity.endTime >= LogicTime.curTime.AsLong())
        {
            InstanceMng.instance.GetLogicModule<IGlobalBuy>().DrawReward(activityId, OnDrawReward);
        }
        else
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(200044), InstanceMng.instance.GetDesc(10001));
        }
    }

    /// <summary>
    /// On success, effects are restored, the claim popup closes, and the personal view reloads
    /// after IGlobalBuy.Get refreshes the data. Full animal or prop storage records the storage
    /// type, then asks for the diamond price before showing the storage-full popup.
    /// </summary>
    void OnDrawReward(int statusCode)
    {
        if (statusCode == 0)
        {
            effBig.SetActive(true);
            for (int i = 0; i < mGiftItems.Count; i++)
            {
                GlobalBuyGiftItem item = mGiftItems[i];
                item.ShowEff(true);
            }
            objAwardDraw.SetActive(false);
            // UpdatePersonalBuy is passed as the callback, so the redraw uses data fetched after
            // the claim rather than the stale copy.
            InstanceMng.instance.GetLogicModule<IGlobalBuy>().Get(UpdatePersonalBuy);
        }
        else
        {
            switch (statusCode)
            {
                case StatusCode.STORAGE_ANIMAL_FULL:
                    InstanceMng.instance.uiInfo.storageType = Storage.TYPE_ANIMAL;
                    InstanceMng.instance.GetLogicModule<IStorage>().GetRequiredDiamond(Storage.TYPE_ANIMAL, EnterNoCapacity);
                    break;
                case StatusCode.STORAGE_PROP_FULL:
                    InstanceMng.instance.uiInfo.storageType = Storage.TYPE_PROP;
                    InstanceMng.instance.GetLogicModule<IStorage>().GetRequiredDiamond(Storage.TYPE_PROP, EnterNoCapacity);
                    break;
                case 3:
                    PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(200044), InstanceMng.instance.GetDesc(10001));
                    break;

            }
        }
     
    }

    /// <summary>
    /// Callback for GetRequiredDiamond; it shows the storage-full popup, which reads the storage
    /// type set just before in uiInfo.
    /// </summary>
    void EnterNoCapacity()
    {
        PopupMng.Show(UIState.STORAGE_FULL);
    }

    public void OnClickRankingClose()
    {
        objRankingAward.SetActive(false);
    }

    /// <summary>
    /// Mirrors OnCloseHelp: BigEffect re-checks the big-gift state and all marker effects are
    /// turned back on.
    /// </summary>
    public void OnClickPrizeClose()
    {
        objAwardDraw.SetActive(false);
        BigEffect();
       
        for (int i = 0; i < mGiftItems.Count; i++)
        {
            GlobalBuyGiftItem item = mGiftItems[i];
            item.ShowEff(true);
        }
    }

    #endregion

    /// <summary>
    /// Turns off the effect on every pooled gift marker, hidden ones included.
    /// </summary>
    public void CloseEff()
    {
        GlobalBuyGiftItem item = null;
        for (int i = 0; i < mGiftItems.Count; i++)
        {
            item = mGiftItems[i];
            item.ShowEff(false);
        }
    }

    #region Logic Message Handler
    /// <summary>
    /// If the personal toggle is already on, setting it again would not register as a change, so
    /// the tab is selected directly; otherwise the toggle is switched on instead.
    /// </summary>
    protected override void OnOpen()
    {
        if (togglePersonal.value == true)
        {
            SelectPropType();
        }
        else
        {
            togglePersonal.value = true;
        }

    }

    /// <summary>
    /// Clears and hides every ranking row and every tab container so that the next open starts from
    /// a blank panel.
    /// </summary>
    protected override void OnClose()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            FriendGlobalItem item = mItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
        GlobalBuyClose();
    }

    /// <summary>
    /// Submitting is a two-step flow: the diamond cost is fetched first, then OnGetRequiredDiamond
    /// decides whether to ask for confirmation.
    /// </summary>
    public void OnClickSubmit()
    {
        InstanceMng.instance.GetLogicModule<IGlobalBuy>().GetDiamondRequired(OnGetRequiredDiamond);
    }

    void OnGetRequiredDiamond()
    {
        // Confirmation appears only when a diamond cost is reported, the global total has not gone
        // past the activity target, and the activity has started; in any other case the submit
        // goes straight through.
        if (InstanceMng.instance.GetLogicModule<IGlobalBuy>().globalBuyGetDiamond>0&&
            mGlobalItem.globalTarget<=mGlobalItem.activity.target&&
            mGlobalItem.activity.startTime<LogicTime.curTime.AsLong())
        {
            PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), InstanceMng.instance.GetLogicModule<IGlobalBuy>().globalBuyGetDiamond), (obj) =>
            {
                User user = InstanceMng.instance.GetLogicModule<IUser>().user;
                // After confirmation the local diamond balance is compared with activity.diamond,
                // and a shortfall opens recharge instead of sending the submit.
                if (user.diamondValue >= mGlobalItem.activity.diamond)
                {
                    InstanceMng.instance.GetLogicModule<IGlobalBuy>().Submit(OnSubmit);
                }
                else
                {
                    PopupMng.Show(UIState.RECHARGE);
                }
            }, null, null, null, PopupMsgBox.DefaultPriority);
        }
        else
        {
            InstanceMng.instance.GetLogicModule<IGlobalBuy>().Submit(OnSubmit);
        }
    }

    /// <summary>
    /// Success redraws the personal tab from the current module data; a few known failure codes map
    /// to an alert or to recharge, and other codes are ignored.
    /// </summary>
    void OnSubmit(int statusCode)
    {
        if (statusCode == 0)
        {
            UpdatePersonalBuy();
        }
        else
        {
            switch (statusCode)
            {
                case 3:
                    PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(190013), InstanceMng.instance.GetDesc(10001));
                    break;
                case StatusCode.NOT_ENOUGH_DIAMOND:
                    {
                        PopupMng.Show(UIState.RECHARGE);
                    }
                    break;
                case StatusCode.ACTIVITY_GET_TARGET:
                    PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(200034), InstanceMng.instance.GetDesc(10001));
                    break;
            }
        }
    }

    #endregion

    #region Internal Methods
    /// <summary>
    /// Sets fixed texts once when the component wakes; ActivityState later overwrites the five
    /// state labels to match the activity subtype.
    /// </summary>
    void Awake()
    {
        labelPersonalTitle.text = InstanceMng.instance.GetDesc(200001);
        labelNowGlobalTitle.text = InstanceMng.instance.GetDesc(200002);
        labelOldGlobalTitle.text = InstanceMng.instance.GetDesc(200003);

        labelNewGift.text = InstanceMng.instance.GetDesc(200035);
        labelOldGift.text = InstanceMng.instance.GetDesc(200035);
        labellimite.text = InstanceMng.instance.GetDesc(200036);
        labelReward.text = InstanceMng.instance.GetDesc(200037);

        labelState01.text = InstanceMng.instance.GetDesc(200038);
        labelState02.text = InstanceMng.instance.GetDesc(200039);
        labelState03.text = InstanceMng.instance.GetDesc(200040);
        labelState04.text = InstanceMng.instance.GetDesc(200041);
        labelState05.text = InstanceMng.instance.GetDesc(200042);

        labelStateTitle.text = InstanceMng.instance.GetDesc(200043);
        labelShipSub.text = InstanceMng.instance.GetDesc(200028);
    }

    void UpdateRankingUser()
    {
        selfItem.SetData(InstanceMng.instance.GetLogicModule<IGlobalBuy>().selfRank);
    }

    void UpdateRankingOldUser()
    {
        selfItem.SetData(InstanceMng.instance.GetLogicModule<IGlobalBuy>().selfOldRank);
    }

    /// <summary>
    /// Shows at most 20 rows, reusing pooled rows before instantiating new ones under the grid. For
    /// example, 25 users fill rows 0 to 19, and a new row 7 is named FriendGlobalItem007. A null or
    /// empty list leaves the rows untouched, so callers hide old rows first with RefreshFriend.
    /// </summary>
    public void UpdateRankingList(List<UserRank> users)
    {
        if (users != null && users.Count > 0)
        {
            int count = users.Count;
            if (count >= 20)
            {
                count = 20;
            }
            for (int i = 0; i < count; ++i)
            {
                FriendGlobalItem item = null;
                if (i < mItems.Count)
                {
                    item = mItems[i];
                    item.gameObject.SetActive(true);
                }
                else
                {
                    GameObject obj = GameTool.Inst(pfFriendItem, gridItem.transform);
                    item = obj.GetComponent<FriendGlobalItem>();
                    item.name = string.Format("FriendGlobalItem{0:000}", i);
                    mItems.Add(item);
                }
                item.SetData(users[i]);
            }

            for (int i = users.Count; i < mItems.Count; ++i)
            {
                FriendGlobalItem item = mItems[i];
                item.gameObject.SetActive(false);
            }

            // The grid and scroll view are re-laid out after the rows change so that newly enabled
            // rows are positioned and the list starts at the top.
            gridItem.repositionNow = true;
            svProp.ResetPosition();
            Resources.UnloadUnusedAssets();
        }
    }

    void RefreshFriend()
    {
        for (int i = 0; i < mItems.Count; ++i)
        {
            FriendGlobalItem item = mItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The countdown is recomputed every frame, and it can also disable the submit buttons once the
    /// end time passes.
    /// </summary>
    void Update()
    {
        UpdateTime();
    }

    public void SelectPropType()
    {
        if (togglePersonal.value)
        {
            buyType = BuyType.BT_PERSONAL;
        }
        else if (toggleGlobal.value)
        {
            buyType = BuyType.BT_GLOBAL;
        }
        else if (toggleOldGlobal.value)
        {
            buyType = BuyType.BT_OLD_GLOBAL;
        }
    }

    /// <summary>
    /// Loads the personal tab and caches the activity, target and limit lists that other views
    /// depend on. Order matters: GiftTarget and GiftLimit must be set before PersonalProgress,
    /// GlobalBuyGiftList and BigEffect, which all index their last element.
    /// </summary>
    public void UpdatePersonalBuy()
    {
        // Hides every tab container and gift marker first so that only this view's pieces are
        // shown afterwards.
        GlobalBuyClose();
        RefreshGift();

        labelTopTitle.text = InstanceMng.instance.GetDesc(200004);
        mGlobalItem = InstanceMng.instance.GetLogicModule<IGlobalBuy>().globalBuyPersonalItem;
      
        if (mGlobalItem != null)
        {
            GiftTarget = InstanceMng.instance.GetLogicModule<IGlobalBuy>().target;
            labelPBig.text = GiftTarget[GiftTarget.Count - 1].ToString();
            GiftLimit = InstanceMng.instance.GetLogicModule<IGlobalBuy>().limit;

            labelPCountDown.text = InstanceMng.instance.GetDesc(200025);
            labelPAlreadySubmit.text = InstanceMng.instance.GetDesc(200028);
            labelPSubmit.text = InstanceMng.instance.GetDesc(190011);

            labelPSubmitAward.text = InstanceMng.instance.GetDesc(200030);

            labelPDescribeContent.text = GameTool.GetStringByLanguage(mGlobalItem.activity.description);
            labelPDescribeTitle.text = GameTool.GetStringByLanguage(mGlobalItem.activity.name);
            labelPAlreadySubmitCount.text = mGlobalItem.selfTarget.ToString();
            labelPSubmitLimit.text = string.Format("X{0}", mGlobalItem.activity.limit.ToString());
            labelPExp.text = mGlobalItem.activity.exp.ToString();
            labelPMoney.text = mGlobalItem.activity.money.ToString();
             
            PersonalProgress();
            UpdateTime();
            GlobalBuyGiftList();
            BigEffect();

            SubmitType(mGlobalItem.activity.subType);

            ShowIcon();
            ActivityState(mGlobalItem.activity.subType);

            // Submitting is disabled once the global total has reached the target or before the
            // start time; UpdateTime may also disable it later each frame after the end time.
            if (mGlobalItem.globalTarget >= mGlobalItem.activity.target || mGlobalItem.activity.startTime> LogicTime.curTime.AsLong())
            {
                buttonPSubmit.isEnabled = false;
                btnGoOn.isEnabled = false;
            }
            else
            {
                buttonPSubmit.isEnabled = true;
                btnGoOn.isEnabled = true;
            }

            objPersonalBuy.SetActive(true);
            
        }
        else
        {
            objNoOldGlobalBuy.SetActive(true);
            labelNoActivity.text = InstanceMng.instance.GetDesc(200031);
        }
    }

    /// <summary>
    /// Common activities show the prop icon on both the display and the button; quest and shipping
    /// activities show a value text built from selfTarget instead. Other subtypes change neither
    /// group.
    /// </summary>
    void SubmitType(int subType)
    {
        if (subType==Activity.SUBTYPE_COMMON)
        {
            objSubProp.SetActive(true);
            objSubShip.SetActive(false);

            PropTex.SetIcon(mGlobalItem.activity.prop.icon, mGlobalItem.activity.prop.type);
            PropTexButton.SetIcon(mGlobalItem.activity.prop.icon, mGlobalItem.activity.prop.type);
        }
        else if (subType==Activity.SUBTYPE_QUEST||subType==Activity.SUBTYPE_SHIPPING)
        {
            objSubShip.SetActive(true);
            objSubProp.SetActive(false);
            labelShipValue.text = string.Format(InstanceMng.instance.GetDesc(200045), mGlobalItem.selfTarget);
        }
    }

    /// <summary>
    /// Same split as SubmitType for the previous round: a prop icon for common activities, and a
    /// formatted target value for quest and shipping.
    /// </summary>
    void OldGlobalType(int subType)
    {
        if (subType == Activity.SUBTYPE_COMMON)
        {
            objOldProp.SetActive(true);
            objOldIcon.SetActive(false);
            objGlobalIcon.SetActive(false);

            texOldGlobalIcon.SetIcon(mPassItem.activity.prop.icon, mPassItem.activity.prop.type);
        }
        else if (subType == Activity.SUBTYPE_QUEST || subType == Activity.SUBTYPE_SHIPPING)
        {
            objOldProp.SetActive(false);
            objOldIcon.SetActive(true); 
            objGlobalIcon.SetActive(true);

            long value = mPassItem.activity.target;
            // The "#,###" format adds group separators, so 1234567 appears as 1,234,567; zero
            // formats as an empty string.
            labelOldValue.text = string.Format(InstanceMng.instance.GetDesc(200045), value.ToString("#,###"));
        }
    }

    /// <summary>
    /// Sets the current-round icons for the subtype. The common case shows prop icons; quest and
    /// shipping show the formatted target in both value labels.
    /// </summary>
    void NewGlobalType(int subType)
    {
        if (subType == Activity.SUBTYPE_COMMON)
        {
            objWinProp.SetActive(true);
            texGlobalIcon.SetIcon(mGlobalItem.activity.prop.icon, mGlobalItem.activity.prop.type);

            objGlobalProp.SetActive(true);

            objWinIcon.SetActive(false);
            texNewWinIcon.SetIcon(mGlobalItem.activity.prop.icon, mGlobalItem.activity.prop.type);

            objGlobalIcon.SetActive(false); 
        }
        else if (subType == Activity.SUBTYPE_QUEST || subType == Activity.SUBTYPE_SHIPPING)
        {
            objWinProp.SetActive(false);
            objGlobalProp.SetActive(false);
            objWinIcon.SetActive(true);
            objGlobalIcon.SetActive(true);

            long value = mGlobalItem.activity.target;
            labelNewValue.text = string.Format(InstanceMng.instance.GetDesc(200045), value.ToString("#,###"));

            labelGLimit.text = string.Format(InstanceMng.instance.GetDesc(200045), value.ToString("#,###"));
        }
    }

    /// <summary>
    /// Picks the five state texts by subtype; quest and shipping have only four, so the fifth label
    /// is blanked.
    /// </summary>
    void ActivityState(int subType)
    {
        if (subType == Activity.SUBTYPE_COMMON)
        {
            labelState01.text = InstanceMng.instance.GetDesc(200038);
            labelState02.text = InstanceMng.instance.GetDesc(200039);
            labelState03.text = InstanceMng.instance.GetDesc(200040);
            labelState04.text = InstanceMng.instance.GetDesc(200041);
            labelState05.text = InstanceMng.instance.GetDesc(200042);
        }
        else if (subType == Activity.SUBTYPE_QUEST)
        {
            labelState01.text = InstanceMng.instance.GetDesc(200047);
            labelState02.text = InstanceMng.instance.GetDesc(200048);
            labelState03.text = InstanceMng.instance.GetDesc(200050);
            labelState04.text = InstanceMng.instance.GetDesc(200051);
            labelState05.text = string.Empty;
        }
        else if (subType==Activity.SUBTYPE_SHIPPING)
        {
            labelState01.text = InstanceMng.instance.GetDesc(200046);
            labelState02.text = InstanceMng.instance.GetDesc(200048);
            labelState03.text = InstanceMng.instance.GetDesc(200049);
            labelState04.text = InstanceMng.instance.GetDesc(200051);
            labelState05.text = string.Empty;
        }
    }

    public void OnClickGoOn()
    {
        EnterIcon(SubType);
    }

    void ShowIcon()
    {
        spriteIcon.spriteName = GetIcon(mGlobalItem.activity.subType);
        SubType = mGlobalItem.activity.subType;
    }

    /// <summary>
    /// Returns the sprite for quest or shipping; for any other subtype it returns whatever iconName
    /// held before, which is null if it was never set.
    /// </summary>
    string GetIcon(int subType)
    {
        if (subType == Activity.SUBTYPE_QUEST)
        {
             iconName ="icon_31";
        }
        else if (subType == Activity.SUBTYPE_SHIPPING)
        {
            iconName = "icon_42";
        }

        return iconName;
    }

    /// <summary>
    /// Routes the go-on button to the quest screen or to the player's own shipping screen; other
    /// subtypes do nothing.
    /// </summary>
    void EnterIcon(int subType)
    {
        if (subType == Activity.SUBTYPE_QUEST)
        {
            InstanceMng.instance.uiMng.SetState(UIState.QUEST);
        }
        else if(subType == Activity.SUBTYPE_SHIPPING)
        {
            InstanceMng.instance.uiInfo.shippingUserId = User.mainUser.id;
            InstanceMng.instance.uiMng.SetStateWithCheck(UIState.SHIPPING);
        }
    }

    public void UpdateNowGlobalBuy()
    {
        GlobalBuyClose();

        // The progress sprites are only ever switched on by SubmitLoading, so they are all turned
        // off first to drop marks from an earlier, higher value.
        ClearColor();

        labelTopTitle.text = InstanceMng.instance.GetDesc(200005);
        if (mGlobalItem != null)
        {
            labelGCountDown.text = InstanceMng.instance.GetDesc(200025);
            labelGAlreadySubmit.text = InstanceMng.instance.GetDesc(200028);
            labelGRanking.text = InstanceMng.instance.GetDesc(200013);
            long value = mGlobalItem.activity.target;
            labelGSubmitNum.text = value.ToString("#,###");
            labelOldGSubmitNum.text = value.ToString("#,###");

            // Rows are cleared before the list is applied because UpdateRankingList changes
            // nothing on an empty or null list.
            RefreshFriend();
            UpdateRankingList(InstanceMng.instance.GetLogicModule<IGlobalBuy>().ranks);
            // All fourteen reward icons are hidden first; each Phase call then shows only the
            // slots its list fills.
            PhaseClear();
            Phase01(InstanceMng.instance.GetLogicModule<IGlobalBuy>().rewards01);
            Phase02(InstanceMng.instance.GetLogicModule<IGlobalBuy>().rewards02);
            Phase03(InstanceMng.instance.GetLogicModule<IGlobalBuy>().rewards03);
            Phase04(InstanceMng.instance.GetLogicModule<IGlobalBuy>().rewards04);

            texGIcon.SetCommonIcon(InstanceMng.instance.GetLogicModule<IGlobalBuy>().@global[0].displayData);
            AlreadySubmit();
            UpdateRankingUser();
            SubmitLoading();
            UpdateTime();

            objNowGlobalBuy.SetActive(true);
            objGlobalBuy.SetActive(true);

            NewGlobalType(mGlobalItem.activity.subType);

            spriteGIcon.spriteName = GetIcon(mGlobalItem.activity.subType);

            NewGlobalBuyWin();
            

        }
        else
        {
            objNoOldGlobalBuy.SetActive(true);
            labelNoActivity.text = InstanceMng.instance.GetDesc(200031);
        }
    }

    /// <summary>
    /// Once the global total reaches the target, the win layout replaces the ongoing one; otherwise
    /// the ongoing layout is shown. Both branches enable the surrounding container.
    /// </summary>
    public void NewGlobalBuyWin()
    {
        if (mGlobalItem.globalTarget >= mGlobalItem.activity.target)
        {
            labelNewWinTitle.text = InstanceMng.instance.GetDesc(200010);
            labelNewWinDescribe.text = InstanceMng.instance.GetDesc(200011);
            labelNewWinPrompt.text = InstanceMng.instance.GetDesc(200012);
            texGNewIcon.SetCommonIcon(InstanceMng.instance.GetLogicModule<IGlobalBuy>().@global[0].displayData);
            long value= mGlobalItem.activity.target;
            labelNewSubmitValue.text = value.ToString("#,###");

            objNewActivity.SetActive(true);
            objNewWin.SetActive(true);
            objNewGlobalBuy.SetActive(false);

            // Icon placement depends on the label width, so it runs after labelNewSubmitValue gets
            // its text.
            NewSpritePosition();
            NewGlobalType(mGlobalItem.activity.subType);
            spriteNewIcon.spriteName = GetIcon(mGlobalItem.activity.subType);

        }
        else
        {
            objNewActivity.SetActive(true);
            objNewGlobalBuy.SetActive(true);
            objNewWin.SetActive(false);            
        }
    }

    /// <summary>
    /// Callback for GetPass. It shows the previous round as won or failed by comparing its total
    /// with its target, greys the value display on failure, then fills its rewards and ranking.
    /// oldGlobal[0] is read in both branches.
    /// </summary>
    public void UpdateOldGlobalBuy()
    {
        GlobalBuyClose();

        labelTopTitle.text = InstanceMng.instance.GetDesc(200006);
        mPassItem = InstanceMng.instance.GetLogicModule<IGlobalBuy>().globalBuyPassItem;
       
        if (mPassItem != null)
        {
            if (mPassItem.globalTarget >= mPassItem.activity.target)
            {
                labelWinTitle.text = InstanceMng.instance.GetDesc(200010);
                labelWinDescribe.text = InstanceMng.instance.GetDesc(200011);
                labelWinPrompt.text = InstanceMng.instance.GetDesc(200012);

                texOldGlobalIcon.color = Color.white;
                texWinIcon.SetCommonIcon(InstanceMng.instance.GetLogicModule<IGlobalBuy>().oldGlobal[0].displayData);

                objIconSun.SetActive(true);
                objSun.SetActive(true);
                ObjWin.SetActive(true);
                objFail.SetActive(false);
            }
            else
            {
                labelFailTitle.text = InstanceMng.instance.GetDesc(200007);
                labelFailDescribe.text = InstanceMng.instance.GetDesc(200008);
                labelFailPrompt.text = InstanceMng.instance.GetDesc(200009);

                // A failed round dims the numbers and icons to 80% grey.
                labelOldGSubmitNum.color = new Color(0.8f, 0.8f, 0.8f);
                labelOldValue.color = new Color(0.8f, 0.8f, 0.8f);
                texOldGlobalIcon.color = new Color(0.8f, 0.8f, 0.8f);
                spriteOldIcon.color = new Color(0.8f, 0.8f, 0.8f);

                texFailIcon.SetCommonIcon(InstanceMng.instance.GetLogicModule<IGlobalBuy>().oldGlobal[0].displayData);

                objSun.SetActive(false);
                objIconSun.SetActive(false);
                objFail.SetActive(true);
                ObjWin.SetActive(false);
            }

             long value = mPassItem.activity.target;
             labelOldGSubmitNum.text = value.ToString("#,###");

             labelGRanking.text = InstanceMng.instance.GetDesc(200014);

             PhaseClear();
             Phase01(InstanceMng.instance.GetLogicModule<IGlobalBuy>().oldRewards01);
             Phase02(InstanceMng.instance.GetLogicModule<IGlobalBuy>().oldRewards02);
             Phase03(InstanceMng.instance.GetLogicModule<IGlobalBuy>().oldRewards03);
             Phase04(InstanceMng.instance.GetLogicModule<IGlobalBuy>().oldRewards04);
             UpdateRankingOldUser();
             RefreshFriend();
             UpdateRankingList(InstanceMng.instance.GetLogicModule<IGlobalBuy>().oldRanks);

             objOldGlobalBuy.SetActive(true);
             objGlobalBuy.SetActive(true);

             OldGlobalType(mPassItem.activity.subType);
           
             spriteOldIcon.spriteName = GetIcon(mPassItem.activity.subType);
        }
        else
        {
            objNoOldGlobalBuy.SetActive(true);
            labelNoActivity.text = InstanceMng.instance.GetDesc(200027);
        }

        // Runs even when there is no previous round, repositioning from whatever the labels
        // currently hold.
        SpritePosition();
    }

    void GlobalBuyOpen()
    {
        InstanceMng.instance.GetLogicModule<IGlobalBuy>().GetPass(UpdateOldGlobalBuy);
    }

    /// <summary>
    /// Hides every tab container and both win and ongoing panels; each tab loader calls it first so
    /// tabs never overlap.
    /// </summary>
    void GlobalBuyClose()
    {
        objPersonalBuy.SetActive(false);
        objGlobalBuy.SetActive(false);
        objNowGlobalBuy.SetActive(false);
        objOldGlobalBuy.SetActive(false);
        objNoOldGlobalBuy.SetActive(false);

        objNewWin.SetActive(false);
        objNewActivity.SetActive(false);
    }

    /// <summary>
    /// Ratio of the global total to the target lights a stack of nine sprites from 09 upward, one
    /// more for each 0.11 step. For example, 450 of 1000 gives 0.45, which falls in the 0.44 branch
    /// and lights sprites 06 to 09; 1.0 or more lights all nine.
    /// </summary>
    void SubmitLoading()
    {
        sliderGLoading.value = (float)mGlobalItem.globalTarget / mGlobalItem.activity.target;
            
            if (sliderGLoading.value >= 1.0)
            {
                spriteGreen01.gameObject.SetActive(true);
                spriteGreen02.gameObject.SetActive(true);
                spriteGreen03.gameObject.SetActive(true);
                spriteGreen04.gameObject.SetActive(true);
                spriteGreen05.gameObject.SetActive(true);
                spriteGreen06.gameObject.SetActive(true);
                spriteGreen07.gameObject.SetActive(true);
                spriteGreen08.gameObject.SetActive(true);
                spriteGreen09.gameObject.SetActive(true);
            }
            else if (sliderGLoading.value >= 0.88)
            {
                spriteGreen02.gameObject.SetActive(true);
                spriteGreen03.gameObject.SetActive(true);
                spriteGreen04.gameObject.SetActive(true);
                spriteGreen05.gameObject.SetActive(true);
                spriteGreen06.gameObject.SetActive(true);
                spriteGreen07.gameObject.SetActive(true);
                spriteGreen08.gameObject.SetActive(true);
                spriteGreen09.gameObject.SetActive(true);
            }
            else if (sliderGLoading.value >= 0.77)
            {
                spriteGreen03.gameObject.SetActive(true);
                spriteGreen04.gameObject.SetActive(true);
                spriteGreen05.gameObject.SetActive(true);
                spriteGreen06.gameObject.SetActive(true);
                spriteGreen07.gameObject.SetActive(true);
                spriteGreen08.gameObject.SetActive(true);
                spriteGreen09.gameObject.SetActive(true);
            }
            else if (sliderGLoading.value >= 0.66)
            {
                spriteGreen04.gameObject.SetActive(true);
                spriteGreen05.gameObject.SetActive(true);
                spriteGreen06.gameObject.SetActive(true);
                spriteGreen07.gameObject.SetActive(true);
                spriteGreen08.gameObject.SetActive(true);
                spriteGreen09.gameObject.SetActive(true);
            }
            else if (sliderGLoading.value >= 0.55)
            {
                spriteGreen05.gameObject.SetActive(true);
                spriteGreen06.gameObject.SetActive(true);
                spriteGreen07.gameObject.SetActive(true);
                spriteGreen08.gameObject.SetActive(true);
                spriteGreen09.gameObject.SetActive(true);
            }
            else if (sliderGLoading.value >= 0.44)
            {
                spriteGreen06.gameObject.SetActive(true);
                spriteGreen07.gameObject.SetActive(true);
                spriteGreen08.gameObject.SetActive(true);
                spriteGreen09.gameObject.SetActive(true);
            }
            else if (sliderGLoading.value >= 0.33)
            {
                spriteGreen07.gameObject.SetActive(true);
                spriteGreen08.gameObject.SetActive(true);
                spriteGreen09.gameObject.SetActive(true);
            }
            else if (sliderGLoading.value >= 0.22)
            {
                spriteGreen08.gameObject.SetActive(true);
                spriteGreen09.gameObject.SetActive(true);
            }
            else if (sliderGLoading.value >= 0.11)
            {
                spriteGreen09.gameObject.SetActive(true);
            }
    }

    /// <summary>
    /// Shifts each icon left by a quarter of its label's width from x = 70, so wider numbers push
    /// the icon further left. For example, a width of 100 gives 25 and x = 45; because the division
    /// is on integers, a width of 102 also gives 25.
    /// </summary>
    void SpritePosition()
    {
        float value = labelOldGSubmitNum.width / 4;
        texOldGlobalIcon.transform.localPosition = new Vector3(70 - value, 130, 0);

        float value_2 = labelOldValue.width / 4;
        spriteOldIcon.transform.localPosition = new Vector3(70 - value_2, 130, 0);
    }

    /// <summary>
    /// Same placement as SpritePosition for the win panel, starting from x = 90 at height 175.
    /// </summary>
    void NewSpritePosition()
    {
        float value = labelNewSubmitValue.width / 4;
        texNewWinIcon.transform.localPosition = new Vector3(90 - value, 175, 0);

        float value_2 = labelNewValue.width / 4;
        spriteNewIcon.transform.localPosition = new Vector3(90 - value_2, 175, 0);
    }

    /// <summary>
    /// Shows the time left as days, hours, minutes and seconds, treating the time difference as
    /// milliseconds. For example, 93,784,000 ms is 93,784 s, which shows as 1 day, 2 hours, 3
    /// minutes and 4 seconds. After the end, both labels show zeros and the submit buttons are
    /// disabled.
    /// </summary>
    void UpdateTime()
    {
        if (mGlobalItem != null)
        {
            if (LogicTime.curTime.AsLong() > mGlobalItem.activity.endTime)
            {
                labelPCountDownTime.text = string.Format(InstanceMng.instance.GetDesc(200026), 0, 0, 0, 0);
                labelGCountDownTime.text = string.Format(InstanceMng.instance.GetDesc(200026), 0, 0, 0, 0);
                buttonPSubmit.isEnabled = false;
                btnGoOn.isEnabled = false;
            }
            else
            {
                long delta = mGlobalItem.activity.endTime - LogicTime.curTime.AsLong();
                long deltaSec = delta / 1000;
                labelPCountDownTime.text = string.Format(InstanceMng.instance.GetDesc(200026), deltaSec / 60 / 60 / 24, deltaSec / 60 / 60 % 24, deltaSec / 60 % 60, deltaSec % 60);
                labelGCountDownTime.text = string.Format(InstanceMng.instance.GetDesc(200026), deltaSec / 60 / 60 / 24, deltaSec / 60 / 60 % 24, deltaSec / 60 % 60, deltaSec % 60);
            }
        }
    }

    /// <summary>
    /// Lets a gift marker show its own reward in the shared claim icon.
    /// </summary>
    public void ShowGift(DisplayData displayData)
    {
        texReward.SetCommonIcon(displayData);        
    }

    /// <summary>
    /// Fills the personal bar as selfTarget over the last, largest target, held at 1 once that
    /// target is reached. For example, 30 of 50 gives 0.6, and 60 of 50 shows a full bar.
    /// </summary>
    public void PersonalProgress()
    {
        if (mGlobalItem.selfTarget / GiftTarget[GiftTarget.Count - 1] >= 1)
        {
            sliderPLoading.value = 1;
        }
        else
        {
            sliderPLoading.value = (float)mGlobalItem.selfTarget / GiftTarget[GiftTarget.Count - 1];
        }
    }

    /// <summary>
    /// Fills reward slots 01 to 04 from the list in order; entries beyond the fourth are not shown,
    /// and slots past the list's length stay hidden from PhaseClear.
    /// </summary>
    void Phase01(List<DropGroupItem> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            for (int j = 0; j < items.Count; j++)
            {
                if (j == 0)
                {
                    texDraw01.SetCommonIcon(items[j].displayData);
                    texDraw01.gameObject.SetActive(true);
                }
                else if (j == 1)
                {
                    texDraw02.SetCommonIcon(items[j].displayData);
                    texDraw02.gameObject.SetActive(true);
                }
                else if (j == 2)
                {
                    texDraw03.SetCommonIcon(items[j].displayData);
                    texDraw03.gameObject.SetActive(true);
                }
                else if (j == 3)
                {
                    texDraw04.SetCommonIcon(items[j].displayData);
                    texDraw04.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Fills slots 05 to 08 the same way as Phase01.
    /// </summary>
    void Phase02(List<DropGroupItem> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            for (int j = 0; j < items.Count; j++)
            {
                if (j == 0)
                {
                    texDraw05.SetCommonIcon(items[j].displayData);
                    texDraw05.gameObject.SetActive(true);
                }
                else if (j == 1)
                {
                    texDraw06.SetCommonIcon(items[j].displayData);
                    texDraw06.gameObject.SetActive(true);
                }
                else if (j == 2)
                {
                    texDraw07.SetCommonIcon(items[j].displayData);
                    texDraw07.gameObject.SetActive(true);
                }
                else if (j == 3)
                {
                    texDraw08.SetCommonIcon(items[j].displayData);
                    texDraw08.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Fills slots 09 to 11; this tier has only three slots, so entries after the third are not
    /// shown.
    /// </summary>
    void Phase03(List<DropGroupItem> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            for (int j = 0; j < items.Count; j++)
            {
                if (j == 0)
                {
                    texDraw09.SetCommonIcon(items[j].displayData);
                    texDraw09.gameObject.SetActive(true);
                }
                else if (j == 1)
                {
                    texDraw10.SetCommonIcon(items[j].displayData);
                    texDraw10.gameObject.SetActive(true);
                }
                else if (j == 2)
                {
                    texDraw11.SetCommonIcon(items[j].displayData);
                    texDraw11.gameObject.SetActive(true);
                }
               
            }
        }
    }

    /// <summary>
    /// Fills slots 12 to 14, again with three slots and extra entries not shown.
    /// </summary>
    void Phase04(List<DropGroupItem> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            for (int j = 0; j < items.Count; j++)
            {
                if (j == 0)
                {
                    texDraw12.SetCommonIcon(items[j].displayData);
                    texDraw12.gameObject.SetActive(true);
                }
                else if (j == 1)
                {
                    texDraw13.SetCommonIcon(items[j].displayData);
                    texDraw13.gameObject.SetActive(true);
                }
                else if (j == 2)
                {
                    texDraw14.SetCommonIcon(items[j].displayData);
                    texDraw14.gameObject.SetActive(true);
                }
            }
        }
    }

    void ClearColor()
    {
        spriteGreen01.gameObject.SetActive(false);
        spriteGreen02.gameObject.SetActive(false);
        spriteGreen03.gameObject.SetActive(false);
        spriteGreen04.gameObject.SetActive(false);
        spriteGreen05.gameObject.SetActive(false);
        spriteGreen06.gameObject.SetActive(false);
        spriteGreen07.gameObject.SetActive(false);
        spriteGreen08.gameObject.SetActive(false);
        spriteGreen09.gameObject.SetActive(false);
    }

    void PhaseClear()
    {
        texDraw01.gameObject.SetActive(false);
        texDraw02.gameObject.SetActive(false);
        texDraw03.gameObject.SetActive(false);
        texDraw04.gameObject.SetActive(false);
        texDraw05.gameObject.SetActive(false);
        texDraw06.gameObject.SetActive(false);
        texDraw07.gameObject.SetActive(false);
        texDraw08.gameObject.SetActive(false);
        texDraw09.gameObject.SetActive(false);
        texDraw10.gameObject.SetActive(false);
        texDraw11.gameObject.SetActive(false);
        texDraw12.gameObject.SetActive(false);
        texDraw13.gameObject.SetActive(false);
        texDraw14.gameObject.SetActive(false);
    }

    /// <summary>
    /// Splits the global total into nine decimal digits, one per label. For example, 12,345 shows
    /// as 0,0,0,0,1,2,3,4,5. A total of a billion or more puts everything above the lower eight
    /// digits into the first label, such as 10 for 1,000,000,000.
    /// </summary>
    void AlreadySubmit()
    {
        #region Set Value
        int value = mGlobalItem.globalTarget;
        labelGNum1.text = (value / 100000000).ToString();
        labelGNum2.text = (value % 100000000 / 10000000).ToString();
        labelGNum3.text = (value % 10000000 / 1000000).ToString();
        labelGNum4.text = (value % 1000000 / 100000).ToString();
        labelGNum5.text = (value % 100000 / 10000).ToString();
        labelGNum6.text = (value % 10000 / 1000).ToString();
        labelGNum7.text = (value % 1000 / 100).ToString();
        labelGNum8.text = (value % 100 / 10).ToString();
        labelGNum9.text = (value % 10).ToString();
        #endregion
    }

    /// <summary>
    /// Clears and hides every gift marker; GlobalBuyGiftList turns on again the ones it needs.
    /// </summary>
    void RefreshGift()
    {
        for (int i = 0; i < mGiftItems.Count; ++i)
        {
            GlobalBuyGiftItem item = mGiftItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Scales a target to a horizontal offset on a 358-unit track. For example, with targets 100,
    /// 300 and 500, index 1 gives 300/500 = 0.6, which becomes 214.8.
    /// </summary>
    float Position(int index)
    {
        float position=0;
        position = (float)GiftTarget[index] / GiftTarget[GiftTarget.Count - 1];
        return position * 358;
    }

    /// <summary>
    /// Collects only the activity items whose type is 0, keeping their original order.
    /// </summary>
    List<ActivityItem> GetActivityItems()
    {
        List<ActivityItem> ac = new List<ActivityItem>();

        List<ActivityItem> allItems = mGlobalItem.activity.items;
        for (int i = 0; i < allItems.Count; i++)
        {
            if (allItems[i].type == 0)
            {
                ac.Add(allItems[i]);
            }
        }

        return ac;
    }

    /// <summary>
    /// Places one marker for every type-0 item except the last. Existing markers are reused, and
    /// new ones are instantiated under tfPurchaseGroup and positioned by Position. A reused marker
    /// keeps the position it was given when it was created.
    /// </summary>
    public void GlobalBuyGiftList()
    {
        List<ActivityItem> ac = GetActivityItems();
        for (int i = 0; i < ac.Count - 1; ++i)
        {
            GlobalBuyGiftItem item = null;
            if (i < mGiftItems.Count)
            {
                item = mGiftItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject obj = GameTool.Inst(pfGlobalBuyGiftItem, tfPurchaseGroup);
                obj.transform.localPosition = new Vector3(Position(i), 0, 0);
                item = obj.GetComponent<GlobalBuyGiftItem>();
                item.Init(this);
                item.name = string.Format("GlobalBuyGiftItem{0:000}", i);
                mGiftItems.Add(item);
                count++;
            }
            item.SetData(ac[i]);

        }
        for (int j = mGiftItems.Count; j < ac.Count - 1; ++j)
        {
            GlobalBuyGiftItem item = mGiftItems[j];
            item.gameObject.SetActive(false);
        }

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The big gift becomes claimable once selfTarget reaches the last target. Its claimed flag is
    /// the drawState bit at the last limit value; for example, a limit of 4 tests mask 16. An unset
    /// bit enables the button, tweens and effect, while a set bit shows the finished mark and
    /// disables them.
    /// </summary>
    void BigEffect()
    {
        if (mGlobalItem.selfTarget >= GiftTarget[GiftTarget.Count - 1])
        {
            int value = mGlobalItem.drawState & (1 << GiftLimit[GiftLimit.Count - 1]);
            if (value == 0)
            {
                buttonPBig.isEnabled = true;
                tsBigGift.enabled = true;
                tpBigGift.enabled = true;
                effBig.SetActive(true);

            }
            else
            {               
                spritePBigFinish.gameObject.SetActive(true);
                buttonPBig.isEnabled = false;
                tsBigGift.enabled = false;
                tpBigGift.enabled = false;
                effBig.SetActive(false);
            }
        }
        else
        {
            buttonPBig.isEnabled = false;
            tsBigGift.enabled = false;
            tpBigGift.enabled = false;
            effBig.SetActive(false);
        }
    }
    #endregion
}
