/*
 * Runs a booth screen where the player lists held props for sale on stalls or posts buy requests,
 * choosing a prop by category and setting quantity and total price with sliders, with an optional
 * advert. OnOpen fills the friend shortcuts, the stall views and the two purchase slots from the
 * booth module's sell and buy dictionaries, each sorted by position. Picking a stall or purchase
 * slot sets mSelectStall or mSelectPurchase, and that choice drives the label texts, the quantity
 * cap, the price markup and whether OnClickAdd sends a sell or buy order. Picking a prop fills the
 * detail pane, the slider callbacks recompute mPropNum and mPropPrice, and Update refreshes the
 * advert cooldown displays on a millisecond timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelBooth : PanelLogic
{
    /// <summary>
    /// Prefabs cloned into gridItem, tfPurchaseGroup and gridProp; the clones are pooled in mItems,
    /// mPurchaseItems and mPropItems and are hidden rather than destroyed when a list shrinks.
    /// </summary>
    public GameObject pfStallItem;
    public GameObject pfPurchaseItem;
    public GameObject pfPropItem;
    public UIScrollView svItem;
    public UIGrid gridItem;
    public TweenRotation trLantern;
    public UILabel labelName;
    public Transform tfPurchaseGroup;
    public GameObject objFriend;
    public UILabel labelNameLast;
    public GameObject objDefaultLast;
    public UITexture texLast;
    public UILabel labelNameNext;
    public GameObject objDefaultNext;
    public UITexture texNext;
    public UILabel labelAskBuy;
    public UILabel labelAdvert;
    public GameObject objSelectProp;
    public UIToggle toggleJewel;
    public UIToggle toggleCrown;
    public UIToggle toggleMaterial;
    public UIToggle toggleFragment;
    public UIScrollView svProp;
    public UIGrid gridProp;
    public GameObject objAdvert;
    public GameObject objDetail;
    public GameObject objHurry;
    public GameObject objDiscount;
    public UILabel labelDiscount;
    public UILabel labelPropName;
    public UILabel labelProduceAnimal;
    public UIPropIcon texProp;
    public UILabel labelPropNum;
    public UILabel labelPropPrice;
    public UILabel labelAdd;
    public UISlider sliderNum;
    public UISlider sliderPrice;
    public UILabel labelSliderNum;
    public UILabel labelSliderPrice;
    public UILabel labelAdvertNum;
    public UILabel labelAdvertPrice;
    public UILabel labelAdvertTime;
    public UISprite spriteAdvert;
    public UILabel labelAddAdvert;
    public UILabel labelGem;
    public UILabel labelCrown;
    public UILabel labelMaterial;
    public UILabel labelFragment;
    public UILabel labelOrAdvert;
    public UILabel labelAdvertOr;
    public UILabel labelHurry;
    public UILabel labelNextFree;
    public UILabel labelGrayAddAdvert;
    public GameObject objAble;
    public GameObject objDisable;
    public GameObject objSpend;
    public GameObject objFree;
    public UIToggle toggleAd;
    public UILabel labelAdTime;
    public UIPropIcon pictureProp;
    /// <summary>
    /// Mirrors mItems.Count each time a new stall view is created; it is not read in this class.
    /// </summary>
    public int mItemCount = 0;

    public UISprite spritePCrownLast;
    public UILabel labelPLevelLast;
    public UISprite spritePCrownNext;
    public UILabel labelPLevelNext;

    public GameObject objPriceBtn;
    public Transform tfAddBtn;

    /// <summary>
    /// Pooled stall views; after UpdateStallList the first items.Count hold sell orders and the
    /// next three are the add-slot buttons.
    /// </summary>
    List<StallItem> mItems = new List<StallItem>();
    List<PurchaseItem> mPurchaseItems = new List<PurchaseItem>();
    List<BoothPropItem> mPropItems = new List<BoothPropItem>();
    /// <summary>
    /// Prop.TYPE_NULL means no category is loaded; OnClickClose writes this value directly so the
    /// next propType assignment always counts as a change.
    /// </summary>
    int mPropType = Prop.TYPE_NULL;
    /// <summary>
    /// Milliseconds accumulated for the detail pane's advert refresh; mAdvertTime is a separate
    /// accumulator for the advert panel.
    /// </summary>
    int mDeltaTime = 0;

    User mUser;
    UserLink mLastData;
    UserLink mNextData;
    BoothCfg mCfg;
    AdvertInfo mAdInfo;

    /// <summary>
    /// OnClickAdd, OnClickAddAdvert, SelectProp and OnPriceChange test mSelectStall first, so a
    /// stall selection wins if both are set; only OnClickClose clears both.
    /// </summary>
    StallItem mSelectStall = null;
    PurchaseItem mSelectPurchase = null;
    BoothPropItem mSelectProp = null;

    /// <summary>
    /// Quantity currently chosen with sliderNum, from 1 to mPropMaxNum.
    /// </summary>
    int mPropNum;
    /// <summary>
    /// Last quantity that triggered a reprice, so OnNumChange skips OnPriceChange while the rounded
    /// count stays the same.
    /// </summary>
    int mOldPropNum;
    int mPropMaxNum;
    /// <summary>
    /// Total price for the whole quantity, not a unit price; OnClickAdd sends it and compares it
    /// with the player's money.
    /// </summary>
    int mPropPrice;
    int mAdvertTime;

    /// <summary>
    /// Returns null when the pool is empty, unlike SelectStallFirst, which indexes directly.
    /// </summary>
    public StallItem firstStallItem { get { return mItems.Count > 0 ? mItems[0] : null; } }
    public BoothPropItem firstPropItem { get { return mPropItems.Count > 0 ? mPropItems[0] : null; } }

    /// <summary>
    /// Write-only; assigning the current type does nothing, otherwise the prop grid is rebuilt for
    /// the new type.
    /// </summary>
    int propType { set { if (mPropType != value) { mPropType = value; UpdatePropByType(mPropType); } } } 

    #region UI callback
    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickLantern()
    {
        // Rewinds the tween before playing so every click replays the whole swing.
        trLantern.ResetToBeginning();
        trLantern.PlayForward();
    }

    /// <summary>
    /// Passes the target's id, name and privilege level through the shared uiInfo before switching
    /// to FRIEND_BOOTH; mLastData is set only when userLinks is non-empty, and objFriend, which
    /// holds this button, is hidden otherwise.
    /// </summary>
    public void OnClickLast()
    {
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        uiInfo.targetUserId = mLastData.target.id;
        uiInfo.targetUserName = mLastData.target.GetName();
        uiInfo.targetPrivilegeLevel = mLastData.target .privilegeLevel;
        PrivilegeSignLast();
        InstanceMng.instance.uiMng.SetState(UIState.FRIEND_BOOTH);
    }

    public void OnClickNext()
    {
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        uiInfo.targetUserId = mNextData.target.id;
        uiInfo.targetUserName = mNextData.target.GetName();
        uiInfo.targetPrivilegeLevel = mNextData.target.privilegeLevel;
        PrivilegeSignNext();
        InstanceMng.instance.uiMng.SetState(UIState.FRIEND_BOOTH);
    }

    /// <summary>
    /// Clears and hides every prop view, drops the selected prop and closes both the picker and the
    /// advert panel, then forgets the slot selection so the next slot click starts from a clean
    /// state.
    /// </summary>
    public void OnClickClose()
    {
        for (int i = 0; i < mPropItems.Count; ++i)
        {
            BoothPropItem item = mPropItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
        UnSelectProp();
        objSelectProp.SetActive(false);
        objAdvert.SetActive(false);
        pictureProp.SetIcon(null, -1);

        mSelectStall = null;
        mSelectPurchase = null;
        mPropType = Prop.TYPE_NULL;
    }

    /// <summary>
    /// Sell orders go out without a money check, while buy orders are stopped locally with the
    /// NO_MONEY popup when the total price exceeds the player's money. The advert flag is sent only
    /// when the toggle is on and the cooldown has passed. mSelectProp must be set, and objDetail,
    /// which hosts this button, is activated only in SelectProp.
    /// </summary>
    public void OnClickAdd()
    {
        if (mSelectStall != null)
        {
            InstanceMng.instance.GetLogicModule<IBooth>().AddItem(mSelectStall.data.id, mSelectProp.data.id, mPropPrice, mPropNum, BoothItem.TYPE_SELL, toggleAd.value && LogicTime.curTime.AsLong() > mAdInfo.adTimeNext, OnAddItem);
        }
        else
        {
            if (mUser.moneyValue < mPropPrice) PopupMng.Show(UIState.NO_MONEY);
            else
                InstanceMng.instance.GetLogicModule<IBooth>().AddItem(mSelectPurchase.data.id, mSelectProp.data.id, mPropPrice, mPropNum, BoothItem.TYPE_BUY, toggleAd.value && LogicTime.curTime.AsLong() > mAdInfo.adTimeNext, OnAddItem);
        }
    }

    /// <summary>
    /// Adds an advert to an order already on the slot, identified by the slot's data id; success
    /// reuses OnAddItem, which refreshes the slot and closes the panels.
    /// </summary>
    public void OnClickAddAdvert()
    {
        if (mSelectStall != null)
        {
            InstanceMng.instance.GetLogicModule<IAdvert>().Advert(mSelectStall.data.id, OnAddItem);
        }
        else
        {
            InstanceMng.instance.GetLogicModule<IAdvert>().Advert(mSelectPurchase.data.id, OnAddItem);
        }
    }

    public void OnClickExpedite()
    {
        // The confirm text is formatted with the diamond cost from mAdInfo, and Expedite is
        // requested only from the first callback given to Alert.
        PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), mAdInfo.adDiamond), (obj) =>
        {
            InstanceMng.instance.GetLogicModule<IAdvert>().Expedite(OnExpedite);
        }, null, null, null, PopupMsgBox.DefaultPriority);
    }

    /// <summary>
    /// Status 0 means the cooldown changed, so both advert displays are redrawn at once instead of
    /// waiting for Update's timer. A diamond shortage opens the recharge screen, and any other code
    /// is ignored.
    /// </summary>
    void OnExpedite(int statusCode)
    {
        switch (statusCode)
        {
            case 0:
                UpdateAd();
                UpdateAdTime();
                break;
            case StatusCode.NOT_ENOUGH_DIAMOND:
                PopupMng.Show(UIState.RECHARGE);
                break;
        }
    }

    /// <summary>
    /// On success only the selected slot view reloads its data before everything is closed. A money
    /// shortage leaves the panel open with the popup, and other codes change nothing.
    /// </summary>
    void OnAddItem(int statusCode)
    {
        switch (statusCode)
        {
            case 0:
                if (mSelectStall != null)
                {
                    mSelectStall.UpdateData();
                }
                if (mSelectPurchase != null)
                {
                    mSelectPurchase.UpdateData();
                }
                OnClickClose();
                break;
            case StatusCode.NOT_ENOUGH_MONEY:
                PopupMng.Show(UIState.NO_MONEY);
                break;
        }
    }

    /// <summary>
    /// Indexes without a check; after OnOpen the pool holds at least three views because
    /// UpdateStallList always adds the three add-slot entries.
    /// </summary>
    public void SelectStallFirst()
    {
        StallItem item = mItems[0];
        item.OnClickType();
    }

    /// <summary>
    /// The pool gets its first view only after a category with at least one held prop has been
    /// loaded; before that this index throws.
    /// </summary>
    public void SelectBoothFirst()
    {
        BoothPropItem item = mPropItems[0];
        item.OnClickSelect();
    }
    #endregion

    #region init
    /// <summary>
    /// Builds exactly two purchase slot views stacked 163 units apart (y = 0 and y = -163), so at
    /// most two buy orders can ever be shown. Module references are cached here because later
    /// methods read them without fetching again.
    /// </summary>
    void Awake()
    {
        objSelectProp.SetActive(false);
        objAdvert.SetActive(false);
        GameObject item = null;
        for (int i = 0; i < 2; i++)
        {
            item = GameTool.Inst(pfPurchaseItem, tfPurchaseGroup);
            item.transform.localPosition = new Vector3(0, -163 * i, 0);
            item.name = string.Format("PurchaseItem{0}", i);
            item.SetActive(false);
            PurchaseItem script = item.GetComponent<PurchaseItem>();
            script.Init(this);
            mPurchaseItems.Add(script);
        }

        mCfg = InstanceMng.instance.GetLogicModule<IBooth>().cfg;
        mAdInfo = InstanceMng.instance.GetLogicModule<IAdvert>().advertInfo;
        mUser = InstanceMng.instance.GetLogicModule<IUser>().user;

        labelAskBuy.text = InstanceMng.instance.GetDesc(100016);
        labelAdvert.text = InstanceMng.instance.GetDesc(100018);
        labelGem.text = InstanceMng.instance.GetDesc(220006);
        labelCrown.text = InstanceMng.instance.GetDesc(220008);
        labelFragment.text = InstanceMng.instance.GetDesc(220009);
        labelMaterial.text = InstanceMng.instance.GetDesc(220010);
        labelOrAdvert.text = InstanceMng.instance.GetDesc(100020);
        labelAdvertOr.text = InstanceMng.instance.GetDesc(100020);
        labelAddAdvert.text = InstanceMng.instance.GetDesc(100023);
        labelNextFree.text = InstanceMng.instance.GetDesc(100018);
        labelGrayAddAdvert.text = InstanceMng.instance.GetDesc(100023);
    }

    /// <summary>
    /// Friend shortcuts first, then the stall list with its scroll reset, then the two purchase
    /// slots.
    /// </summary>
    protected override void OnOpen()
    {
        UpdateFriend();
        UpdateStallList(true);
        UpdatePurchaseList();
    }

    /// <summary>
    /// Clears the data on every pooled stall and purchase view and drops the friend links and head
    /// textures; OnClickClose then resets the prop picker and both slot selections.
    /// </summary>
    protected override void OnClose()
    {
        for (int i = 0; i < mItems.Count; ++i)
        {
            StallItem item = mItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
        for (int i = 0; i < mPurchaseItems.Count; ++i)
        {
            PurchaseItem item = mPurchaseItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
        mLastData = null;
        mNextData = null;
        texLast.mainTexture = null;
        texNext.mainTexture = null;
        trLantern.ResetToBeginning();

        OnClickClose();
    }

    void UpdateFriend()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        // The player's name is cut to 8 characters by GetCutString, and the numeric id is used
        // when the name is empty.
        labelName.text = string.Format(InstanceMng.instance.GetDesc(100001), GameTool.GetCutString((string.IsNullOrEmpty(user.name))?user.id.ToString() : user.name, 8));

        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        bool exist = uiInfo.userLinks.Count > 0;
        
        objFriend.SetActive(exist);
        if (exist)
        {
            // "Last" is the final entry of userLinks and "Next" is the first, so with a single
            // link both buttons lead to the same user.
            mLastData = uiInfo.userLinks[uiInfo.userLinks.Count - 1];
            mNextData = uiInfo.userLinks[0];
            labelNameLast.text = GameTool.GetCutString((string.IsNullOrEmpty(mLastData.target.GetName())) ? mLastData.target.id.ToString() : mLastData.target.GetName(), 10);
            if (string.IsNullOrEmpty(mLastData.target.portrait))
            {
                objDefaultLast.SetActive(true);
                texLast.gameObject.SetActive(false);
            }
            else
            {
                objDefaultLast.SetActive(false);
                texLast.gameObject.SetActive(true);

                // The head image arrives asynchronously; the null check uses Unity's
                // destroyed-object comparison so a panel torn down before the load finishes is not
                // touched.
                InstanceMng.instance.resLoader.LoadHeadImage(mLastData.target.id, mLastData.target.portrait, delegate(bool suc, Texture tex, object param) {
                    if (suc)
                    {
                        if (texLast != null)
                        {
                            texLast.mainTexture = tex;
                        }
                    }
                }, null);
            }
            PrivilegeSignLast();

            labelNameNext.text = GameTool.GetCutString((string.IsNullOrEmpty(mNextData.target.GetName())) ? mNextData.target.id.ToString() : mNextData.target.GetName(), 10);
            if (string.IsNullOrEmpty(mNextData.target.portrait))
            {
                objDefaultNext.SetActive(true);
                texNext.gameObject.SetActive(false);
            }
            else
            {
                objDefaultNext.SetActive(false);
                texNext.gameObject.SetActive(true);

                InstanceMng.instance.resLoader.LoadHeadImage(mNextData.target.id, mNextData.target.portrait, delegate(bool suc, Texture tex, object param) {
                    if (suc)
                    {
                        if (texNext != null)
                        {
                            texNext.mainTexture = tex;
                        }
                    }
                }, null);
            }
            PrivilegeSignNext();
        }
    }

    /// <summary>
    /// Level 0 hides the number label, but the crown sprite is set for every level from
    /// GameTool.PrivilegeSign.
    /// </summary>
    void PrivilegeSignLast()
    {
        if (mLastData.target.privilegeLevel != 0)
        {
            labelPLevelLast.gameObject.SetActive(true);
            labelPLevelLast.text = mLastData.target.privilegeLevel.ToString();
        }
        else
        {
            labelPLevelLast.gameObject.SetActive(false);
        }
        spritePCrownLast.spriteName = GameTool.PrivilegeSign(mLastData.target.privilegeLevel);
    }

    void PrivilegeSignNext()
    {
        if (mNextData.target.privilegeLevel != 0)
        {
            labelPLevelNext.gameObject.SetActive(true);
            labelPLevelNext.text = mNextData.target.privilegeLevel.ToString();
        }
        else
        {
            labelPLevelNext.gameObject.SetActive(false);
        }
        spritePCrownNext.spriteName = GameTool.PrivilegeSign(mNextData.target.privilegeLevel);
    }

    /// <summary>
    /// Shows one view per sell order followed by three add-slot views: diamond, friend and
    /// privilege, in that order. With 2 orders, indices 0 and 1 get data, 2 is diamond, 3 is
    /// friend, 4 is privilege, and any pooled view from 5 up is hidden. Missing views are created
    /// on demand with zero-padded names. Pass reset false to keep the scroll position.
    /// </summary>
    public void UpdateStallList(bool reset = true)
    {
        List<BoothItem> items = GetItems(BoothItem.TYPE_SELL);
        for (int i = 0; i < items.Count + 3; ++i)
        {
            StallItem script = null;
            if (i < mItems.Count)
            {
                script = mItems[i];
                script.gameObject.SetActive(true);
            }
            else
            {
                GameObject item = GameTool.Inst(pfStallItem, gridItem.transform);
                script = item.GetComponent<StallItem>();
                script.Init(this);
                script.name = string.Format("StallItem{0:000}", i);
                mItems.Add(script);
                mItemCount = mItems.Count;
            }
            if (i == items.Count)
            {
                script.SetType(StallAddType.SAT_DIAMOND);
            }
            else if (i == items.Count + 1)
            {
                script.SetType(StallAddType.SAT_FRIEND);
            }
            else if (i == items.Count + 2)
            {
                script.SetType(StallAddType.SAT_PRIVILEGE);
            }
            else
            {
                script.SetData(items[i]);
            }
        }
        for (int i = items.Count + 3; i < mItems.Count; ++i)
        {
            mItems[i].gameObject.SetActive(false);
        }
        // Asks the grid to lay out again on its next update, because views were shown, hidden or
        // added.
        gridItem.repositionNow = true;
        if (reset)
        {
            svItem.ResetPosition();
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Fills the two pooled slots in position order; buy orders beyond the second have no view
    /// here.
    /// </summary>
    void UpdatePurchaseList()
    {
        List<BoothItem> items = GetItems(BoothItem.TYPE_BUY);
        for (int i = 0; i < mPurchaseItems.Count; ++i)
        {
            if (i < items.Count)
            {
                PurchaseItem script = mPurchaseItems[i];
                script.gameObject.SetActive(true);
                script.SetData(items[i]);
            }
            else
            {
                mPurchaseItems[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Copies the sell or buy dictionary's values into a list sorted ascending by position; for
    /// positions 3, 1, 2 the result is 1, 2, 3. List.Sort is not stable, so entries with equal
    /// positions have no fixed relative order.
    /// </summary>
    List<BoothItem> GetItems(int type)
    {
        Dictionary<int, BoothItem> dict = type == BoothItem.TYPE_SELL ? InstanceMng.instance.GetLogicModule<IBooth>().sellItems : InstanceMng.instance.GetLogicModule<IBooth>().buyItems;
        List<BoothItem> list = new List<BoothItem>();
        foreach (BoothItem item in dict.Values)
        {
            list.Add(item);
        }
        list.Sort((left, right) => {
            if (left.position>right.position)
            {
                return 1;
            }
            else if (left.position == right.position)
            {
                return 0;
            }
            return -1;
        });
        return list;
    }

    /// <summary>
    /// Sets sell mode: the stall selection and sell wording, then opens the picker. The purchase
    /// selection is left as it is and only OnClickClose clears it.
    /// </summary>
    public void ShowStall(StallItem item)
    {
        mSelectStall = item;
        labelAdd.text = InstanceMng.instance.GetDesc(100004);
        labelSliderNum.text = InstanceMng.instance.GetDesc(100012);
        labelSliderPrice.text = InstanceMng.instance.GetDesc(100013);
        ShowSelectProp();
    }

    /// <summary>
    /// Buy-mode counterpart of ShowStall, with buy wording for the add button and both sliders.
    /// </summary>
    public void ShowPurchase(PurchaseItem item)
    {
        mSelectPurchase = item;
        labelAdd.text = InstanceMng.instance.GetDesc(100005);
        labelSliderNum.text = InstanceMng.instance.GetDesc(100014);
        labelSliderPrice.text = InstanceMng.instance.GetDesc(100015);
        ShowSelectProp();
    }

    /// <summary>
    /// Fills the advert panel from the order already on the stall and refreshes the cooldown at
    /// once rather than waiting for Update's timer.
    /// </summary>
    public void ShowAdvert(StallItem item)
    {
        mSelectStall = item;
        pictureProp.SetIcon(mSelectStall.data.prop.icon, mSelectStall.data.prop.type);
        labelAdvertNum.text = mSelectStall.data.count.ToString();
        labelAdvertPrice.text = mSelectStall.data.price.ToString();
        UpdateAdTime();
        objAdvert.SetActive(true);
    }

    public void ShowPurchaseAdvert(PurchaseItem item)
    {
        mSelectPurchase = item;
        pictureProp.SetIcon(mSelectPurchase.data.prop.icon, mSelectPurchase.data.prop.type);
        labelAdvertNum.text = mSelectPurchase.data.count.ToString();
        labelAdvertPrice.text = mSelectPurchase.data.price.ToString();
        UpdateAdTime();
        objAdvert.SetActive(true);
    }

    /// <summary>
    /// Hides the detail pane until a prop is picked. If the jewel tab is already on, the assignment
    /// reloads the grid only when mPropType differs, which OnClickClose ensures by resetting it to
    /// TYPE_NULL.
    /// </summary>
    void ShowSelectProp()
    {
        objDetail.SetActive(false);
        objSelectProp.SetActive(true);
        if (toggleJewel.value)
        {
            propType = Prop.TYPE_JEWEL;
        }
        else
        {
            toggleJewel.value = true;
        }
    }
    #endregion

    /// <summary>
    /// Two independent timers, both converting each frame's deltaTime to whole milliseconds (a 16.7
    /// ms frame adds 16). The advert panel refreshes while any slot is selected, and the detail
    /// pane's advert state only while a prop is selected.
    /// </summary>
    void Update()
    {
        if (mSelectStall != null || mSelectPurchase != null)
        {
            mAdvertTime += (int)(Time.deltaTime * LogicTime.MILLISECOND_IN_SECONDS);
            if (mAdvertTime > LogicTime.DELTA_TIME_THRESHOLD)
            {
                UpdateAdTime();
                mAdvertTime = 0;
            }
        }
        if (mSelectProp == null) return;
        mDeltaTime += (int)(Time.deltaTime * LogicTime.MILLISECOND_IN_SECONDS);
        if (mDeltaTime > LogicTime.DELTA_TIME_THRESHOLD) 
        {
            UpdateAd();
            mDeltaTime = 0;
        }
    }

    public void SelectProp(BoothPropItem item)
    {
        // Clicking the selected prop again does nothing, so the sliders keep their positions.
        if (mSelectProp == item) return;
        if (mSelectProp != null)
        {
            mSelectProp.SetSelected(false);
        }
        mSelectProp = item;
        mSelectProp.SetSelected(true);
        mDeltaTime = 0;

        UserProp prop = mSelectProp.data;
        // For a stall the cap is the smaller of the held count and the config maximum; for a
        // purchase it is always the config maximum. With count 3 and maximum 10, a stall allows 3
        // and a purchase allows 10.
        mPropMaxNum = prop.count < mCfg.maxPropCount && mSelectStall != null
            ? prop.count
            : mCfg.maxPropCount;
        objDetail.SetActive(true);
        objHurry.SetActive(false);
        objDiscount.SetActive(false);
        labelPropName.text = GameTool.GetStringByLanguage(prop.prop.name);
        AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(prop.prop.animalDefId);
        // Jewels and materials name their producing animal when one is defined, crowns use a fixed
        // text, and fragments show no producer and shift the name right to fill the gap.
        if (prop.prop.type == Prop.TYPE_JEWEL || prop.prop.type == Prop.TYPE_MATIERAIL)
        {
            labelProduceAnimal.text = animalDef != null ? string.Format(InstanceMng.instance.GetDesc(100006), GameTool.GetStringByLanguage(animalDef.name)) : string.Empty;
            labelPropName.transform.localPosition = new Vector3(-2, 260, 0);
        }
        else if (prop.prop.type == Prop.TYPE_CROWM)
        {
            labelProduceAnimal.text = InstanceMng.instance.GetDesc(100026);
            labelPropName.transform.localPosition = new Vector3(-2, 260, 0);
        }
        else if (prop.prop.type == Prop.TYPE_FRAGMENT)
        {
            labelProduceAnimal.text = string.Empty;
            labelPropName.transform.localPosition = new Vector3(100, 260, 0);
        }

        // Starts the quantity near the middle of the range: with a maximum of 10 the value is
        // 10/2/11 ≈ 0.4545, which OnNumChange turns into 1 + 0.4545 × 9 ≈ 5.09, giving 5.
        sliderNum.value = mPropMaxNum / 2f / (mPropMaxNum + 1);
        // Starts the price near the base value: with a markup of 20 the slider is 1/1.2 ≈ 0.833.
        // For a base total of 50, OnPriceChange gives 1 + round((60 − 1) × 0.833) = 1 + 49 = 50.
        sliderPrice.value = 1 / (1f + 0.01f * (mSelectStall != null ? mCfg.discount : mCfg.discountPurchase));
        OnPriceChange();
        texProp.SetIcon(prop.prop.icon, prop.prop.type);

        // The advert toggle starts on, but OnClickAdd sends the advert only once the cooldown has
        // passed.
        toggleAd.value = true;
        UpdateAd();
    }

    void UnSelectProp()
    {
        if (mSelectProp != null)
        {
            mSelectProp.SetSelected(false);
            mSelectProp = null;
        }
        objDetail.SetActive(false);
        texProp.SetIcon(null, -1);
        // Both sliders go back to 0, the minimum quantity of 1 and the minimum price of 1.
        sliderNum.value = 0;
        sliderPrice.value = 0;
        
    }

    public void OnNumChange()
    {
        // Maps the slider from 0..1 onto 1..mPropMaxNum. Convert.ToInt32 rounds halves to even, so
        // with a maximum of 10 a value of 0.5 gives 5.5, which rounds to 6.
        mPropNum = System.Convert.ToInt32(1 + sliderNum.value * (mPropMaxNum - 1));
        labelPropNum.text = mPropNum.ToString();
        if (mPropNum != mOldPropNum)
        {
            mOldPropNum = mPropNum;
            OnPriceChange();
        }
    }


    public void OnPriceChange()
    {
        Prop prop = mSelectProp.data.prop;
        // The total ranges from 1 at slider 0 to base × count × (1 + percent/100) at slider 1,
        // using the sell markup for stalls and the purchase markup for buy orders.
        mPropPrice = 1 + System.Convert.ToInt32((prop.price * mPropNum * (1 + 0.01f * (mSelectStall != null ? mCfg.discount : mCfg.discountPurchase)) - 1) * sliderPrice.value);
        labelPropPrice.text = mPropPrice.ToString();

        // Integer ratios to the base value: discount is the price in tenths of base, and addTime
        // is how many whole multiples of base it is. With base 5 × 4 = 20, a price of 14 gives
        // discount 7 and addTime 0, and a price of 45 gives addTime 2.
        int discount = mPropPrice * 10 / (prop.price * mPropNum);
        int addTime = mPropPrice / (prop.price * mPropNum);

        // Stalls priced below the base value show a discount badge, with the shown tenths raised
        // to at least 1. Buy orders at twice the base or more show the hurry badge.
        objDiscount.SetActive(mSelectStall != null&&discount < 10);
        objHurry.SetActive(mSelectPurchase != null && addTime > 1);
        if (mSelectStall != null && discount < 10)
        {
            labelDiscount.text = string.Format(InstanceMng.instance.GetDesc(100003), discount>0?discount:1);
        }
        if (mSelectPurchase != null && addTime > 1)
        {
            labelHurry.text = string.Format(InstanceMng.instance.GetDesc(100019), addTime > 0 ? addTime : 10);
        }

    }


    /// <summary>
    /// Switches the detail pane between the available and cooldown states. The remaining time is
    /// clamped at 0 so a clock that moves past adTimeNext between the two reads never shows a
    /// negative time.
    /// </summary>
    void UpdateAd()
    {
        if (LogicTime.curTime.AsLong() > mAdInfo.adTimeNext)
        {
            objAble.SetActive(true);
            objDisable.SetActive(false);
        }
        else
        {
            objAble.SetActive(false);
            objDisable.SetActive(true);

            long tempAdTimeout = mAdInfo.adTimeNext - LogicTime.curTime.AsLong();
            if (tempAdTimeout < 0) tempAdTimeout = 0;
            labelAdTime.text = GameTool.TimeStringFromInt(tempAdTimeout);
        }
    }


    /// <summary>
    /// Same cooldown test for the advert panel; while cooling down it also grays the sprite and
    /// disables its button components so the button neither reacts nor scales.
    /// </summary>
    void UpdateAdTime()
    {
        if (LogicTime.curTime.AsLong() > mAdInfo.adTimeNext)
        {
            objSpend.SetActive(false);
            objFree.SetActive(true);
            spriteAdvert.color = Color.white;
            spriteAdvert.GetComponent<UIButton>().enabled = true;
            spriteAdvert.GetComponent<UIButtonScale>().enabled = true;
        }
        else
        {
            objSpend.SetActive(true);
            objFree.SetActive(false);
            spriteAdvert.color = Color.grey;
            spriteAdvert.GetComponent<UIButton>().enabled = false;
            spriteAdvert.GetComponent<UIButtonScale>().enabled = false;

            long tempAdTimeout = mAdInfo.adTimeNext - LogicTime.curTime.AsLong();
            if (tempAdTimeout < 0) tempAdTimeout = 0;
            labelAdvertTime.text = GameTool.TimeStringFromInt(tempAdTimeout);
        }
    }

    /// <summary>
    /// Checks the tabs in a fixed order, jewel, crown, fragment, material, and the first one on
    /// wins; if none is on the category is left unchanged.
    /// </summary>
    public void SelectPropType() 
    {
        if (toggleJewel.value)
        {
            propType = Prop.TYPE_JEWEL;

        }
        else if (toggleCrown.value)
        {
            propType = Prop.TYPE_CROWM;
        }
        else if (toggleFragment.value)
        {
            propType = Prop.TYPE_FRAGMENT;
        }
        else if (toggleMaterial.value)
        {
            propType = Prop.TYPE_MATIERAIL;
        }
    }

    void UpdatePropByType(int type)
    {
        // Drops the selected prop first so the detail pane never shows a prop from the previous
        // category.
        UnSelectProp();
        List<UserProp> propList = GetPropList(type);
        for (int i = 0; i < propList.Count; ++i)
        {
            BoothPropItem script = null;
            if (i < mPropItems.Count)
            {
                script = mPropItems[i];
                script.gameObject.SetActive(true);
            }
            else
            {
                GameObject item = GameTool.Inst(pfPropItem, gridProp.transform);
                script = item.GetComponent<BoothPropItem>();
                script.Init(this);
                script.name = string.Format("BoothPropItem{0:000}", i);
                mPropItems.Add(script);
            }
            script.SetData(propList[i]);
        }
        // Hides leftover pooled views when the new category holds fewer props than the pool has
        // views.
        for (int i = propList.Count; i < mPropItems.Count; ++i)
        {
            mPropItems[i].gameObject.SetActive(false);
        }
        gridProp.repositionNow = true;
        svProp.ResetPosition();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Fetches every held prop, keeps only those with a positive count and the requested type, and
    /// orders them by their definition's position.
    /// </summary>
    List<UserProp> GetPropList(int type)
    {
        List<UserProp> list = new List<UserProp>();
        Dictionary<long, UserProp> propDict = InstanceMng.instance.GetLogicModule<IProp>().GetProps(Prop.TYPE_ALL);
        foreach (UserProp prop in propDict.Values)
        {
            if (prop.count > 0 && prop.prop.type == type)
            {
                list.Add(prop);
            }
        }
        list.Sort((UserProp left, UserProp right) => { return left.prop.position.CompareTo(right.prop.position); });
        return list;
    }
}
