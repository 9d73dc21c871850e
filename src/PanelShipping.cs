/*
 * Drives the shipping panel. It reads the current ShippingRecord from the IShipping logic module
 * and picks a display state from the record's owner and start time. That state fills either the
 * upcoming view (needed props and expedite cost) or the arrive view (box list, rewards and sail
 * button). Writing the private state property calls UpdateState, which routes to EnterUpcoming or
 * EnterCommon. Update throttles calls to UpdateTime, which runs the countdowns and reloads or
 * leaves when a time passes. Button handlers send requests through IShipping and finish in
 * callbacks that refresh labels, while the market and rank overlays reuse pooled list items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelShipping : PanelLogic
{
    /// <summary>
    /// SS_NULL makes Update skip countdowns entirely. UpdateTime also sets it while a fresh record
    /// is being fetched, so that fetch is requested only once per expiry.
    /// </summary>
    public enum ShippingState
    {
        SS_NULL,
        SS_UPCOMING,
        SS_ARRIVE,
        SS_FRIEND
    }

    /// <summary>
    /// Bit flags tested against mShippingRecord.type with a bitwise and. Each flag chooses which of
    /// a pair of labels receives a value. For example, type 9 (DoubleMoney plus DoubleShipping)
    /// sends money and reputation to the double labels, and exp and coin to the normal labels.
    /// DoubleShipping governs both the reputation labels and the total shipping label.
    /// </summary>
    public const int DoubleMoney = 1;
    public const int DoubleExp = 2;
    public const int DoubleCoin = 4;
    public const int DoubleShipping = 8;

    public GameObject pfMarketItem;
    public GameObject pfRankItem;
    public UIButton btnMarket;
    public UIButton btnRank;

    public GameObject objUpcoming;
    public UILabel labelArriveTime;
    public UILabel labelExtraTop;
    public UILabel labelExtraBottom;
    public UILabel labelExpediteDiamond;
    public UITexture[] texProps;
    public GameObject objPropFrom;
    public GameObject objBtn;
    public GameObject objBtnShare;
    public UILabel labelBtn;
    public UILabel labelDesc;
    public UITexture texAnimal;

    public GameObject objArrive;
    public UILabel labelLeaveTime;
    public UILabel labelAddTop;
    public UILabel labelAddBottom;
    public UILabel labelTotalCoin;
    public UILabel labelTotalShipping;
    public UIButton btnSail;
    public GameObject objReward;
    public ShippingItem[] shippingItems;
    public ShippingItem extraItem;
    public GameObject objSelected;

    public UITexture texProp;
    public UILabel labelPropCount;
    public UILabel labelMoney;
    public UILabel labelExp;
    public UILabel labelHelpCount;
    public UIButton btnHelp;
    public GameObject objReputation;
    public UILabel labelReputation;

    public GameObject objSubmitAnm;
    public TweenScale[] tsRewards;
    public TweenPosition[] tpRewards;

    public GameObject objMarket;
    public UILabel labelCurrency;
    public UIScrollView svMarket;
    public UIGrid gridMarket;

    public GameObject objRank;
    public RankItem selfItem;
    public UIScrollView svRank;
    public UIGrid gridRank;

    public UILabel labelTitle;
    public UILabel labelNotice;
    public UILabel labelNeed;
    public UILabel labelExpedite;
    public UILabel labelNoticeLeave;
    public UILabel labelHelp;
    public UILabel labelReward;
    public UILabel labelMarketTitle;
    public UILabel labelMarketDesc;
    public UILabel labelRankTitle;
    public UILabel labelBtnShare;
    public UILabel labelExtraReward;
    public UILabel labelDoubleMoney;
    public UILabel labelDoubleExp;
    public UILabel labelDoubleShipping;
    public UILabel labelDoubleCoin;
    public UILabel labelDoubleReputation;

    ShippingRecord mShippingRecord;
    /// <summary>
    /// Props shown in the upcoming view, in the same order as texProps. OnClickProp maps a clicked
    /// texture to its prop purely by this shared index.
    /// </summary>
    List<Prop> mProps = new List<Prop>();
    List<ShippingMarketItem> mMarketItems = new List<ShippingMarketItem>();
    List<RankItem> mRankItems = new List<RankItem>();
    ShippingState mState = ShippingState.SS_NULL;
    ShippingItem mSelectItem;
    /// <summary>
    /// Transform of the prop icon currently enlarged by OnClickProp, or null when none is enlarged.
    /// </summary>
    Transform mTfProp;

    Animal mAnimal;
    AnimalDef mAnimalDef;
    /// <summary>
    /// Milliseconds accumulated by Update since the last UpdateTime call.
    /// </summary>
    int mDeltaTime;

    /// <summary>
    /// Write-only. Only a change of value calls UpdateState, so assigning the current state does
    /// nothing. Code that must re-enter a view writes mState to SS_NULL first.
    /// </summary>
    ShippingState state
    {
        set
        {
            if (mState != value)
            {
                mState = value;
                UpdateState();
            }
        }
    }

    /// <summary>
    /// In the upcoming state, the click is matched against texProps. The matched icon is scaled to
    /// 1.2 and the previously enlarged one is restored to normal size. In the other states, only a
    /// click on the selected box's texProp counts. A prop found either way opens the source popup
    /// for the animal that prop belongs to.
    /// </summary>
    public void OnClickProp(GameObject objProp)
    {
        Prop p = null;
        if (mState == ShippingState.SS_UPCOMING)
        {
            // If the click matches no entry in texProps, index stays -1, p stays null and no popup
            // opens.
            int index = -1;
            for (int i = 0; i < texProps.Length; ++i)
            {
                if (texProps[i].gameObject == objProp)
                {
                    index = i;

                    if (mTfProp)
                    {
                        mTfProp.localScale = Vector3.one;
                    }

                    mTfProp = texProps[i].transform;
                    mTfProp.localScale = Vector3.one * 1.2f;
                }
            }

            if (index != -1)
            {
                // This entry can be null when no special box exists, in which case the popup is
                // not opened.
                p = mProps[index];
            }
        }
        else if (mSelectItem != null && objProp == texProp.gameObject)
        {
            p = mSelectItem.data.prop;
        }

        if (p != null)
        {
            // The popup is activated before the definition lookup, so when no AnimalDef exists the
            // method returns with the popup visible and its contents unchanged.
            objPropFrom.SetActive(true);

            if (InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(p.animalDefId) == null)
            {
                return;
            }

            objBtn.SetActive(true);
            // When sharing is hidden, the main button is centred alone. Otherwise the two buttons
            // sit side by side at -80 and +80.
            bool functionHidden = InstanceMng.instance.GetLogicModule<ISystem>().CheckFunctionHidden(ServerConfig.FUNCTION_SHARE);
            objBtnShare.SetActive(!functionHidden);
            objBtn.transform.localPosition = functionHidden ? Vector3.zero : new Vector3(-80, 0, 0);
            objBtnShare.transform.localPosition = new Vector3(80, 0, 0);

            // Three cases follow. With no such animal, the button offers a way to obtain it. A
            // stored animal gets an unfreeze offer. Any other owned animal gets no main button,
            // and the share button is moved to the centre.
            mAnimal = InstanceMng.instance.GetLogicModule<IAnimal>().HasAnimal(p.animalDefId);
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
                objBtnShare.transform.localPosition = Vector3.zero;
                labelDesc.text = InstanceMng.instance.GetDesc(50005);
            }

            mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(p.animalDefId);
            // The texture arrives through an asynchronous callback, which checks texAnimal because
            // it may run after the panel's objects are gone.
            InstanceMng.instance.resLoader.GetUITex(mAnimalDef.portrait, (path, obj, param) =>
            {
                Texture tex = obj as Texture;
                if (tex != null && texAnimal != null)
                {
                    texAnimal.mainTexture = tex;
                }
            });
        }
    }

    /// <summary>
    /// Restores the enlarged icon and hides the popup. OnUnfreeze also calls it after a successful
    /// unfreeze.
    /// </summary>
    public void OnClickEmety()
    {
        if (mTfProp)
        {
            mTfProp.localScale = Vector3.one;
            mTfProp = null;
        }

        objPropFrom.SetActive(false);
    }

    /// <summary>
    /// Relies on mAnimal and mAnimalDef as set by the last OnClickProp. Without the animal, it
    /// opens the screen matching the definition's source, and any source not listed does nothing.
    /// With the animal in store, it tries to unfreeze it.
    /// </summary>
    public void OnClickAnimal()
    {
        if (mAnimal == null)
        {
            switch (mAnimalDef.source)
            {
                case AnimalDef.SOURCE_MIX:
                case AnimalDef.SOURCE_MIX_JEWEL:
                case AnimalDef.SOURCE_MIX_LIMIT:
                    {
                        InstanceMng.instance.uiInfo.mixAnimalDefId = mAnimalDef.id;
                        InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
                    }
                    break;
                case AnimalDef.SOURCE_MARKET:
                case AnimalDef.SOURCE_MARKET_DIAMOND:
                case AnimalDef.SOURCE_DIAMOND_TWO:
                    {
                        InstanceMng.instance.uiInfo.marketAnimalDefId = mAnimalDef.id;
                        InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_ANIMAL;
                        InstanceMng.instance.uiMng.SetState(UIState.MARKET);
                    }
                    break;
                case AnimalDef.SOURCE_ACTIVITY:
                    {
                        InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ACTIVITY);
                    }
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
                    // Opens the shipping screen for the main user, pushing the current state so it
                    // can be returned to.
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
            IPrivilege logicPrivilege = InstanceMng.instance.GetLogicModule<IPrivilege>();
            Island island = InstanceMng.instance.GetLogicModule<IIsland>().island;
            int level = logicPrivilege.privilegeLevel;
            // The free island room is the base capacity plus a privilege bonus. For example,
            // capacity 10 and a bonus of 2 give a maximum of 12. A graze count of 11 then
            // unfreezes, while 12 shows the alert.
            int privilegeCapacityInc = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_ISLAND_FREE_ROOM, level);
            int maxGrazeCount = island.capacity + privilegeCapacityInc;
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

    void OnUnfreeze(int statusCode)
    {
        if (statusCode == 0)
        {
            OnClickEmety();
        }
    }

    public void OnClickShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_QUEST;
        PopupMng.Show(UIState.SHARE);
    }

    /// <summary>
    /// Selecting the already selected item returns early without refreshing. Passing null hides the
    /// detail panel. Otherwise the help, prop count, reward labels and prop icon are filled for the
    /// chosen box.
    /// </summary>
    public void SelectItem(ShippingItem item)
    {
        if (mSelectItem == item)
        {
            return;
        }

        mSelectItem = item;

        if (mSelectItem == null)
        {
            objSelected.SetActive(false);
            return;
        }

        objSelected.SetActive(true);

        int helpedCount = InstanceMng.instance.GetLogicModule<IShipping>().helpedCount;
        labelHelpCount.text = string.Format("{0}/{1}", helpedCount, mShippingRecord.helpCount);
        // Help is possible only when the box is not already being helped and the used count is
        // below the record's limit. For example, 2/3 enables the button and 3/3 disables it.
        btnHelp.isEnabled = !mSelectItem.data.helping && helpedCount < mShippingRecord.helpCount;
        // Only your own boxes offer help; friends' boxes show the reputation reward instead.
        btnHelp.gameObject.SetActive(mSelectItem.isSelf);
        objReputation.SetActive(!mSelectItem.isSelf);

        UserProp userProp = InstanceMng.instance.GetLogicModule<IProp>().GetProp(mSelectItem.data.prop.id);
        // A prop the user does not hold counts as 0. RatioString picks the format by whether the
        // held count covers the required count.
        int count = userProp == null ? 0 : userProp.count;
        labelPropCount.text = string.Format(GameTool.RatioString(count >= item.data.count), count, item.data.count);

        // Only one label of each money, exp and reputation pair is written. The other keeps
        // whatever text it already had.
        int doubleMoney = mShippingRecord.type & DoubleMoney;
        if (doubleMoney == DoubleMoney)
        {
            labelDoubleMoney.text = mSelectItem.data.money.ToString();
        }
        else
        {
            labelMoney.text = mSelectItem.data.money.ToString();
        }

        int doubleExp = mShippingRecord.type & DoubleExp;
        if (doubleExp == DoubleExp)
        {
            labelDoubleExp.text = mSelectItem.data.exp.ToString();
        }
        else
        {
            labelExp.text = mSelectItem.data.exp.ToString();
        }

        int doubleReputation = mShippingRecord.type & DoubleShipping;
        if (doubleReputation == DoubleShipping)
        {
            labelDoubleReputation.text = mSelectItem.data.reputation.ToString();
        }
        else
        {
            labelReputation.text = mSelectItem.data.reputation.ToString();
        }

        InstanceMng.instance.resLoader.GetUITex(mSelectItem.data.prop.icon, (path, obj, param) =>
        {
            Texture tex = obj as Texture;
            if (tex != null && texProp != null)
            {
                texProp.mainTexture = tex;
            }
        });
    }

    public void SelectMarketItem(ShippingMarketItem item)
    {
        // Buys by market entry id; the result arrives in OnBuy.
        InstanceMng.instance.GetLogicModule<IShipping>().Buy(item.data.id, OnBuy);
    }

    void OnBuy(int statusCode)
    {
        if (statusCode == 0)
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(20007));
            // Every pooled entry that holds data refreshes its buy state. The currency label is
            // then re-read from the same mShippingRecord reference.
            for (int i = 0; i < mMarketItems.Count; ++i)
            {
                ShippingMarketItem item = mMarketItems[i];
                if (item.data != null)
                {
                    item.UpdateBuyState();
                }
            }

            labelCurrency.text = mShippingRecord.currency.ToString();
        }
    }

    /// <summary>
    /// Submitting takes two steps. GetDiamond runs first, then OnGetDiamond decides whether a
    /// diamond fill is needed before Submit.
    /// </summary>
    public void OnClickSubmit()
    {
        if (mSelectItem == null)
        {
            return;
        }

        InstanceMng.instance.GetLogicModule<IShipping>().GetDiamond(mShippingRecord.userId, mSelectItem.data, OnGetDiamond);
    }

    void OnGetDiamond()
    {
        // A positive fillDiamond means diamonds must cover the shortfall. The user confirms the
        // cost, and the local diamond balance is checked before submitting; if the balance is
        // short, the recharge screen opens.
        if (mSelectItem.data.fillDiamond > 0)
        {
            PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), mSelectItem.data.fillDiamond), (obj) =>
            {
                if (User.mainUser.diamondValue >= mSelectItem.data.fillDiamond)
                {
                    InstanceMng.instance.GetLogicModule<IShipping>().Submit(mShippingRecord.userId, mSelectItem.data, OnSubmit);
                }
                else
                {
                    PopupMng.Show(UIState.RECHARGE);
                }
            }, null, null, null, PopupMsgBox.DefaultPriority);
        }
        else
        {
            InstanceMng.instance.GetLogicModule<IShipping>().Submit(mShippingRecord.userId, mSelectItem.data, OnSubmit);
        }
    }

    void OnSubmit(int statusCode)
    {
        if (statusCode == 0)
        {
            // PlayFinished has to run before SelectItem(null), because that call clears
            // mSelectItem.
            mSelectItem.PlayFinished();
            SelectItem(null);
            // Sail becomes available once IShipping reports the shipment as null or finished.
            btnSail.isEnabled = InstanceMng.instance.GetLogicModule<IShipping>().isNullOrFinished;

            PlaySubmitAnm();
        }
        else
        {
            switch (statusCode)
            {
                case StatusCode.NOT_ENOUGH_DIAMOND:
                    {
                        PopupMng.Show(UIState.RECHARGE);
                    }
                    break;
                // An already completed shipping is handled like a success, minus the reward
                // animation, and also shows the status message.
                case StatusCode.SHIPPING_COMPLETED:
                    {
                        mSelectItem.PlayFinished();
                        SelectItem(null);
                        btnSail.isEnabled = InstanceMng.instance.GetLogicModule<IShipping>().isNullOrFinished;
                        PopupMsg.Show(InstanceMng.instance.GetDesc(statusCode));
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Toggling the object off and then on restarts it. tpRewards is indexed with tsRewards'
    /// length, so the two arrays pair by index. Only the scale tweens are played forward; the
    /// position tweens are just reset.
    /// </summary>
    void PlaySubmitAnm()
    {
        objSubmitAnm.SetActive(false);
        objSubmitAnm.SetActive(true);
        for (int i = 0; i < tsRewards.Length; ++i)
        {
            tsRewards[i].ResetToBeginning();
            tpRewards[i].ResetToBeginning();
            tsRewards[i].PlayForward();
        }
    }

    public void OnClickHelp()
    {
        if (mSelectItem == null)
        {
            return;
        }

        InstanceMng.instance.GetLogicModule<IShipping>().AskForHelp(mSelectItem.data, OnHelp);
    }

    /// <summary>
    /// The help button is disabled whatever the status, and the used count is refreshed from
    /// IShipping.
    /// </summary>
    void OnHelp(int statusCode)
    {
        if (statusCode == 0)
        {
            mSelectItem.PlayHelp();
        }

        btnHelp.isEnabled = false;
        labelHelpCount.text = string.Format("{0}/{1}", InstanceMng.instance.GetLogicModule<IShipping>().helpedCount, mShippingRecord.helpCount);
    }

    /// <summary>
    /// Asks the user to confirm the expedite cost and checks the local diamond balance before
    /// sending the request. A short balance opens the recharge screen instead.
    /// </summary>
    public void OnClickExpedite()
    {
        PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), mShippingRecord.expediteDiamond), (obj) =>
        {
            if (User.mainUser.diamondValue >= mShippingRecord.expediteDiamond)
            {
                InstanceMng.instance.GetLogicModule<IShipping>().Expedite(OnExpedite);
            }
            else
            {
                PopupMng.Show(UIState.RECHARGE);
            }
        }, null, null, null, PopupMsgBox.DefaultPriority);
    }

    void OnExpedite(int statusCode)
    {
        if (statusCode == 0)
        {
            // UpdateInfo re-reads the record, so a start time that has now passed moves the panel
            // to the arrive view.
            UpdateInfo();
        }
        else
        {
            switch (statusCode)
            {
                case StatusCode.NOT_ENOUGH_DIAMOND:
                    {
                        PopupMng.Show(UIState.RECHARGE);
                    }
                    break;
            }
        }
    }

    public void OnClickSail()
    {
        // When IShipping reports the shipment as null, sailing needs a confirmation first;
        // otherwise it sails at once.
        bool isNull = InstanceMng.instance.GetLogicModule<IShipping>().isNull;
        if (isNull)
        {
            PopupMsgBox.Alert(string.Empty, InstanceMng.instance.GetDesc(300013), (obj) =>
            {
                InstanceMng.instance.GetLogicModule<IShipping>().Sail(OnSail);
            }, null, null, null, PopupMsgBox.DefaultPriority);
        }
        else
        {
            InstanceMng.instance.GetLogicModule<IShipping>().Sail(OnSail);
        }
    }

    void OnSail(int statusCode)
    {
        if (statusCode == 0)
        {
            // Flags the leave for the UI state that is shown after this panel is popped.
            InstanceMng.instance.uiInfo.shippingLeave = true;
            OnClickBack();
        }
    }

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickMarket()
    {
        // Requests the market list; UpdateMarketInfo runs when it arrives.
        InstanceMng.instance.GetLogicModule<IShipping>().ListMarket(UpdateMarketInfo);
    }

    /// <summary>
    /// Reuses pooled entries and creates only the missing ones. For example, with 5 pooled and 3
    /// items, entries 0 to 2 are reused and entries 3 and 4 are hidden. With 7 items, two new
    /// entries named ShippingMarketItem005 and ShippingMarketItem006 are added.
    /// </summary>
    public void UpdateMarketInfo()
    {
        objMarket.SetActive(true);
        labelCurrency.text = mShippingRecord.currency.ToString();
        List<SpecialMarket> items = InstanceMng.instance.GetLogicModule<IShipping>().marketItems;
        for (int i = 0; i < items.Count; ++i)
        {
            ShippingMarketItem item = null;
            if (i < mMarketItems.Count)
            {
                item = mMarketItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject obj = GameTool.Inst(pfMarketItem, gridMarket.transform);
                item = obj.GetComponent<ShippingMarketItem>();
                item.Init(this);
                item.name = string.Format("ShippingMarketItem{0:000}", i);
                mMarketItems.Add(item);
            }

            item.SetData(items[i]);
        }

        for (int i = items.Count; i < mMarketItems.Count; ++i)
        {
            mMarketItems[i].gameObject.SetActive(false);
        }

        // The grid is repositioned and the scroll view reset so that hidden entries leave no gaps
        // or stale scroll offset.
        gridMarket.repositionNow = true;
        svMarket.ResetPosition();

        Resources.UnloadUnusedAssets();
    }

    public void OnClickRank()
    {
        InstanceMng.instance.GetLogicModule<IShipping>().ListRanks(UpdateRankInfo);
    }

    /// <summary>
    /// Fills the user's own rank row separately, then fills the rank list with the same pooling
    /// scheme as the market.
    /// </summary>
    void UpdateRankInfo()
    {
        objRank.SetActive(true);

        selfItem.SetData(InstanceMng.instance.GetLogicModule<IShipping>().selfRank);

        List<UserRank> items = InstanceMng.instance.GetLogicModule<IShipping>().userRanks;
        for (int i = 0; i < items.Count; ++i)
        {
            RankItem item = null;
            if (i < mRankItems.Count)
            {
                item = mRankItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject obj = GameTool.Inst(pfRankItem, gridRank.transform);
                item = obj.GetComponent<RankItem>();
                item.name = string.Format("RankItem{0:000}", i);
                mRankItems.Add(item);
            }

            item.SetData(items[i]);
        }

        for (int i = items.Count; i < mRankItems.Count; ++i)
        {
            mRankItems[i].gameObject.SetActive(false);
        }

        gridRank.repositionNow = true;
        svRank.ResetPosition();
    }

    public void OnClickClose()
    {
        objMarket.SetActive(false);
        objRank.SetActive(false);
    }

    /// <summary>
    /// Sets the fixed label texts and passes this panel to every ShippingItem, including the
    /// optional extraItem.
    /// </summary>
    void Awake()
    {
        labelTitle.text = InstanceMng.instance.GetDesc(300001);
        labelNotice.text = InstanceMng.instance.GetDesc(300002);
        labelNeed.text = InstanceMng.instance.GetDesc(300003);
        labelExpedite.text = InstanceMng.instance.GetDesc(300004);
        labelNoticeLeave.text = InstanceMng.instance.GetDesc(300006);
        labelHelp.text = InstanceMng.instance.GetDesc(300007);
        labelReward.text = InstanceMng.instance.GetDesc(300008);
        labelMarketTitle.text = InstanceMng.instance.GetDesc(300009);
        labelMarketDesc.text = InstanceMng.instance.GetDesc(300010);
        labelRankTitle.text = InstanceMng.instance.GetDesc(300011);
        labelBtnShare.text = InstanceMng.instance.GetDesc(60011);
        labelExtraReward.text = InstanceMng.instance.GetDesc(300012);

        for (int i = 0; i < shippingItems.Length; ++i)
        {
            shippingItems[i].Init(this);
        }

        if (extraItem != null)
        {
            extraItem.Init(this);
        }
    }

    protected override void OnOpen()
    {
        // UpdateInfo picks and enters a state first, so UpdateTime can then fill the countdown
        // immediately instead of waiting for the first throttled tick.
        UpdateInfo();
        UpdateTime();
    }

    protected override void OnClose()
    {
    }

    void Update()
    {
        if (mState == ShippingState.SS_NULL || mShippingRecord == null)
        {
            return;
        }

        // Frame time is converted to milliseconds. Once the total reaches DELTA_TIME_THRESHOLD,
        // UpdateTime runs and the total restarts at zero, dropping any remainder.
        mDeltaTime += (int)(Time.deltaTime * 1000);
        if (mDeltaTime < LogicTime.DELTA_TIME_THRESHOLD)
        {
            return;
        }
        mDeltaTime = 0;

        UpdateTime();
    }

    void UpdateTime()
    {
        // Times are in milliseconds and are divided by 1000 for TimeSpan. For example, an
        // upcomingTime of 90500 gives 90 seconds, shown as 00:01:30.
        long curTime = LogicTime.curTime.AsLong();
        long upcomingTime = mShippingRecord.nextStartTime - curTime;
        long leaveTime = mShippingRecord.nextStayTime - curTime;
        switch (mState)
        {
            case ShippingState.SS_UPCOMING:
                {
                    if (upcomingTime > 0)
                    {
                        labelArriveTime.text = TimeSpan.FromSeconds(upcomingTime / 1000).ToString();
                    }
                    else if (upcomingTime < -LogicTime.DELTA_TIME_FLOAT)
                    {
                        // Writing the field bypasses the setter, which stops Update from calling
                        // again during the fetch. Because mState is now SS_NULL, UpdateInfo's
                        // assignment counts as a change and re-enters the view. A failed fetch
                        // closes the panel.
                        mState = ShippingState.SS_NULL;
                        InstanceMng.instance.GetLogicModule<IShipping>().GetShippingRecord(User.mainUser.id, (statusCode) =>
                        {
                            if (statusCode == 0)
                            {
                                UpdateInfo();
                            }
                            else
                            {
                                OnClickBack();
                            }
                        });
                    }
                    else
                    {
                        labelArriveTime.text = TimeSpan.FromSeconds(0).ToString();
                    }

                    break;
                }
            case ShippingState.SS_ARRIVE:
                {
                    if (leaveTime > 0)
                    {
                        int doubleShipping = mShippingRecord.type & DoubleShipping;
                        if (doubleShipping == DoubleShipping)
                        {
                            // Shows the reputation reward followed by the number of whole
                            // REWARD_REPUTATION_TIME periods left. For example, a period of 60000
                            // with 150000 left shows +2. The bracketed parts are colour tags.
                            labelDoubleShipping.text = string.Format("[F069E2]X{0}[-][208341]+{1}[-]", mShippingRecord.rewardReputation, leaveTime / ShippingRecord.REWARD_REPUTATION_TIME);
                        }
                        else
                        {
                            labelTotalShipping.text = string.Format("[502305]X{0}[-][208341]+{1}[-]", mShippingRecord.rewardReputation, leaveTime / ShippingRecord.REWARD_REPUTATION_TIME);
                        }

                        labelLeaveTime.text = TimeSpan.FromSeconds(leaveTime / 1000).ToString();
                    }
                    else if (leaveTime < -LogicTime.DELTA_TIME_FLOAT)
                    {
                        // After the grace margin the shipment has left, so the panel flags the
                        // leave and closes.
                        InstanceMng.instance.uiInfo.shippingLeave = true;
                        OnClickBack();
                    }
                    else
                    {
                        labelLeaveTime.text = TimeSpan.FromSeconds(0).ToString();
                    }

                    break;
                }
            case ShippingState.SS_FRIEND:
                {
                    // The friend view has no grace margin and closes as soon as leaveTime is no
                    // longer positive.
                    if (leaveTime > 0)
                    {
                        labelLeaveTime.text = TimeSpan.FromSeconds(leaveTime / 1000).ToString();
                    }
                    else
                    {
                        OnClickBack();
                    }
                }
                break;
        }
    }

    void UpdateInfo()
    {
        // Reads the record currently cached in IShipping. Your own record is upcoming until
        // DELTA_TIME_THRESHOLD before nextStartTime and arriving after that, while another user's
        // record is always the friend view.
        mShippingRecord = InstanceMng.instance.GetLogicModule<IShipping>().shippingRecord;
        if (mShippingRecord.userId == User.mainUser.id)
        {
            if (LogicTime.curTime.AsLong() < mShippingRecord.nextStartTime - LogicTime.DELTA_TIME_THRESHOLD)
            {
                state = ShippingState.SS_UPCOMING;
            }
            else
            {
                state = ShippingState.SS_ARRIVE;
            }
        }
        else
        {
            state = ShippingState.SS_FRIEND;
        }
    }

    void UpdateState()
    {
        switch (mState)
        {
            case ShippingState.SS_UPCOMING:
                EnterUpcoming();
                break;
            case ShippingState.SS_ARRIVE:
                EnterArrive();
                break;
            case ShippingState.SS_FRIEND:
                EnterFriend();
                break;
        }
    }

    /// <summary>
    /// Collects the props to show, removing duplicates by prop id. Normal props keep box order and
    /// the special prop goes last. It then loads each prop's icon into the texProps slot with the
    /// same index.
    /// </summary>
    void EnterUpcoming()
    {
        objUpcoming.SetActive(true);
        objArrive.SetActive(false);

        labelExtraTop.text = string.Format("+{0}%", mShippingRecord.extraReward);
        labelExtraBottom.text = string.Format(InstanceMng.instance.GetDesc(300005), mShippingRecord.extraReward);
        labelExpediteDiamond.text = mShippingRecord.expediteDiamond.ToString();

        List<ShippingBox> boxes = mShippingRecord.boxes;
        // When several boxes share a prop id, only the first is kept. A special box whose prop id
        // already appeared on a normal box is therefore not taken as the extra prop.
        HashSet<long> itemIds = new HashSet<long>();
        mProps.Clear();
        Prop extraProp = null;

        for (int i = 0; i < boxes.Count; ++i)
        {
            ShippingBox box = boxes[i];
            long itemId = box.prop.id;
            if (!itemIds.Contains(itemId))
            {
                itemIds.Add(itemId);
                if (box.type == ShippingBox.TYPE_SPECIAL)
                {
                    extraProp = box.prop;
                }
                else
                {
                    mProps.Add(box.prop);
                }
            }
        }

        // extraProp stays null if no type 1 box exists, and the icon loop below skips that
        // entry.
        mProps.Add(extraProp);
        for (int i = 0; i < mProps.Count; ++i)
        {
            Prop prop = mProps[i];
            if (prop == null)
            {
                continue;
            }
            // Copied into a local so each asynchronous callback writes to its own slot rather than
            // the final loop value.
            int index = i;
            InstanceMng.instance.resLoader.GetUITex(prop.icon, (path, obj, param) =>
            {
                Texture tex = obj as Texture;
                if (tex != null && texProps != null && index < texProps.Length)
                {
                    texProps[index].mainTexture = tex;
                }
            });
        }
    }

    void EnterArrive()
    {
        EnterCommon(true);
    }

    void EnterFriend()
    {
        EnterCommon(false);
    }

    /// <summary>
    /// Shared by your own view and a friend's view. Only your own view shows the reward block and
    /// enables the market and rank buttons.
    /// </summary>
    void EnterCommon(bool self)
    {
        objUpcoming.SetActive(false);
        objArrive.SetActive(true);
        objSelected.SetActive(false);

        labelAddTop.text = string.Format("+{0}%", mShippingRecord.extraReward);
        labelAddBottom.text = string.Format(InstanceMng.instance.GetDesc(300005), mShippingRecord.extraReward);
        int doubleCoin = mShippingRecord.type & DoubleCoin;
        if (doubleCoin == DoubleCoin)
        {
            labelDoubleCoin.text = string.Format("X{0}", mShippingRecord.rewardCurrency);
        }
        else
        {
            labelTotalCoin.text = string.Format("X{0}", mShippingRecord.rewardCurrency);
        }

        objReward.SetActive(self);
        btnSail.isEnabled = InstanceMng.instance.GetLogicModule<IShipping>().isNullOrFinished;

        btnMarket.isEnabled = self;
        btnRank.isEnabled = self;

        UpdateList(self);
    }

    /// <summary>
    /// Normal boxes fill shippingItems in order and any unused items are hidden. Boxes beyond the
    /// length of shippingItems are not shown. If several boxes are special, the last one wins, and
    /// extraItem receives null when there is none.
    /// </summary>
    void UpdateList(bool self)
    {
        List<ShippingBox> boxes = mShippingRecord.boxes;
        List<ShippingBox> fixedBoxes = new List<ShippingBox>();
        ShippingBox extraBox = null;

        for (int i = 0; i < boxes.Count; ++i)
        {
            ShippingBox box = boxes[i];
            if (box.type == ShippingBox.TYPE_SPECIAL)
            {
                extraBox = box;
            }
            else
            {
                fixedBoxes.Add(box);
            }
        }

        for (int i = 0; i < shippingItems.Length; ++i)
        {
            ShippingItem shippingItem = shippingItems[i];
            if (i < fixedBoxes.Count)
            {
                shippingItem.gameObject.SetActive(true);
                shippingItem.SetData(fixedBoxes[i], self);
            }
            else
            {
                shippingItem.gameObject.SetActive(false);
            }
        }

        extraItem.SetData(extraBox, self);
    }
}
