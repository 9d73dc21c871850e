/*
 * Runs a timed activity panel with four views: a main view, a make view, a ranking list and an
 * exchange view, which are switched by toggling their root objects and background sprites. Each
 * server request goes through the IRestaurant module with a callback; callbacks that take a status
 * code act only on 0 and then read their result from a module property. mData is assigned by
 * UpdateInfo and read by nearly every method, including the per-frame countdown, so OnOpen must
 * run UpdateInfo before anything else. The make view is driven by mMenuData, which OnProduce,
 * OnExpedite and OnReset each load from a different module property. The exchange view loads
 * mMarketData and drawState, and the two milestone claims depend on both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 甜品屋活动面板
/// </summary>
public class PanelRestaurant : PanelLogic 
{
    /// <summary>
    /// Row prefab for the ranking list. UpdateDailyList and UpdateYesterdayRank create copies under
    /// gridRankItem only when the pool in mRankItems is too short.
    /// </summary>
    public GameObject pfFriendRankItem;

    /// <summary>
    /// Row prefab for the exchange list. UpdateConvertibilityList creates copies under
    /// gridChangeItem and passes this panel to each new row.
    /// </summary>
    public GameObject pfChangeItem;

    public GameObject objRank;

    public GameObject objRankList;

    public GameObject objMake;

    public GameObject objWidget;

    public GameObject objConvertibility;

    public GameObject objFreeMake;

    public GameObject objSpendMake;

    public GameObject objFreeReset;

    public GameObject objSpendReset;

    public GameObject objSuccess;

    public GameObject objRewards;

    public GameObject objHelp;

    public UITexture texBg;

    public UILabel labelTitle;

    public UILabel labelTime;

    public UILabel labelValue;

    public UILabel labelRanks;

    public UILabel labelPresentPoint;

    public UILabel labelConvert;

    public UILabel labelDescript;

    public UILabel labelPersonRankName;

    public UILabel labelPersonRankPoint;

    public UILabel labelPersonRank;

    public UILabel labelMake;

    public UILabel labelNextMakeTime;

    public UILabel labelNextMake;

    public UISprite spriteMainBack;

    public UISprite spriteProduceBack;

    public UISprite spriteConvertibilityBack;

    public UILabel labelPresentRanks;

    public UILabel labelRanksRanks;

    public UILabel labelRanksState;

    public UILabel labelRanksDescript01;

    public UILabel labelRanksDescript02;

    public UILabel labelRanksDescript03;

    public UITexture texProIcon;

    public UITexture texProSuccessIcon;

    public UICommonIcon texProSuccess;

    public UILabel labelProName;

    public UILabel labelProProduce;

    public UILabel labelProProducediamond;

    public UILabel labelProShortage;

    public UILabel labelProReset;

    public UILabel labelProResetDiamond;

    public UILabel labelProSpendReset;

    public UILabel labelProDescript;

    public UILabel labelProReminder;

    public UILabel labelProTarget01;

    public UILabel labelProTarget02;

    public UILabel labelProTarget03;

    public UILabel labelProOwn01;

    public UILabel labelProOwn02;

    public UILabel labelProOwn03;

    public UILabel labelProOwnSatisfy01;

    public UILabel labelProOwnSatisfy02;

    public UILabel labelProOwnSatisfy03;

    public UILabel labelProSuccess;

    public UILabel labelProSuccessDescript;

    public UILabel labelProSuccessTitle;

    public UISprite spriteProSuccessSubimt01;

    public UISprite spriteProSuccessSubimt02;

    public UISprite spritePro01;

    public UISprite spritePro02;

    public UISprite spritePro03;

    public UIPropIcon propProIcon01;

    public UIPropIcon propProIcon02;

    public UIPropIcon propProIcon03;

    public UISprite spriteChange01;

    public UISprite spriteChange02;

    public UILabel labelRewards;

    public UILabel labelConvertMenu;

    public UILabel labelConvertTitle;

    public UILabel labelConvertAlready01;

    public UILabel labelConvertAlready02;

    public UILabel labelConvertHard;

    public UILabel labelConvertAllRound;

    public UILabel labelConvertHardDescript;

    public UILabel labelConvertAllRoundDescript;

    public UILabel labelConvertDescript;

    public UILabel labelConvertSubmit;

    public UILabel labelConvertPoint;

    public UIGrid gridRankItem;

    public UIGrid gridChangeItem;

    public UIScrollView svRankProp;

    public UIScrollView svChangeProp;

    /// <summary>
    /// Reward slots for ShowGift. The five-item layout writes one item into each slot, and the
    /// smaller layouts use indices up to 4, so the array needs at least five entries.
    /// </summary>
    public UICommonIcon[] icons;

    /// <summary>
    /// Popup for one ingredient slot. OnProp moves it to the position of the clicked slot, and
    /// OnClickEmety hides it.
    /// </summary>
    public GameObject objPropFrom;

    public GameObject objBtn;

    public GameObject objBtnShare;

    public UILabel labelBtn;

    public UILabel labelDesc;

    public UITexture texAnimal;

    public GameObject objProp01;

    public GameObject objProp02;

    public GameObject objProp03;

    public UILabel labelDayLimit;

    public UILabel labelDayCount;

    public UILabel labelDayFinish;

    public UILabel labelMenuLimit;

    public UILabel labelMenuCount;

    public UILabel labelMenuFinish;

    public UISprite spriteLeft;

    public UISprite spriteRight;

    /// <summary>
    /// Activity snapshot from the module's restaurant property, reloaded on every UpdateInfo. It
    /// supplies the start and end times, the reset cost, the point total and nextTime, the next
    /// free make time.
    /// </summary>
    private IceShopData mData = null;
    
    /// <summary>
    /// Exchange snapshot assigned only in UpdateMarketInfo. OnConvert01 and OnClickRewardsClose
    /// read its dayCount, so they depend on the exchange view having been opened first.
    /// </summary>
    private IceShopMarketData mMarketData = null;

    /// <summary>
    /// The player's own ranking entry, taken from the daily or yesterday data just before
    /// ShowPersonRank runs.
    /// </summary>
    private UserRank mSelfRank = null;

    /// <summary>
    /// Menu currently shown in the make view. ShowMenu, ShowProp, GetMaterial and the submit and
    /// reset flows all read it, and it is replaced only after a successful produce, expedite or
    /// reset.
    /// </summary>
    private IceShopMenuData mMenuData = null;

    /// <summary>
    /// Owned animal matching the ingredient last clicked in OnProp, or null when the player does
    /// not own one. OnClickAnimal branches on this value.
    /// </summary>
    private Animal mAnimal = null;

    /// <summary>
    /// Definition of the animal from the last OnProp call. OnClickAnimal uses its source to choose
    /// where to send the player.
    /// </summary>
    private AnimalDef mAnimalDef = null;

    /// <summary>
    /// Pool of ranking rows. Rows are hidden and cleared rather than destroyed, and both ranking
    /// lists reuse them.
    /// </summary>
    private List<FriendRankItem> mRankItems = new List<FriendRankItem>();

    /// <summary>
    /// Pool of exchange rows, reused in the same way as mRankItems.
    /// </summary>
    private List<ChangeItem> mChangeItems = new List<ChangeItem>();

    /// <summary>
    /// Transform of the open ingredient popup. OnClickEmety resets its scale and clears it.
    /// </summary>
    private Transform mTfProp = null;

    //显示开启界面
    private bool isShow = true;

    /// <summary>
    /// Fixed indices 0, 1 and 2 into mMenuData.menu.items, used for the three ingredient slot
    /// buttons.
    /// </summary>
    private int sign01 = 0;
    private int sign02 = 1;
    private int sign03 = 2;
    /// <summary>
    /// Which reward claim the rewards popup is showing: 1 after OnClickDrawDays, 2 after
    /// OnClickDrawMenus. OnClickRewardsClose reads it to decide which Draw request to send.
    /// </summary>
    private int Achievement = 0;
    /// <summary>
    /// Claim flags copied from the market data or from the module after a draw. Bit 1 is read for
    /// the menu claim and bit 2 for the day claim, and the higher bits are compared against a mask
    /// built from the activity item count.
    /// </summary>
    private int drawState = 0;

    /// <summary>
    /// 点击返回按钮
    /// </summary>
    public void OnClickBack()
    {
        // Leaves the panel by popping the UI state stack.
        InstanceMng.instance.uiMng.PopState();
    }

    /// <summary>
    /// 领取天数奖励
    /// </summary>
    public void OnClickDrawDays()
    {
        // Achievement is set before anything else so that closing the rewards popup sends the day
        // claim. OnConvert01 reads mMarketData, so this button only works after UpdateMarketInfo
        // has run.
        Achievement = 1;
        OnConvert01();
        ShowGift(InstanceMng.instance.GetLogicModule<IRestaurant>().rewardsDays);
        objRewards.SetActive(true);
    }

    /// <summary>
    /// 领取菜肴奖励
    /// </summary>
    public void OnClickDrawMenus()
    {
        // Same flow as OnClickDrawDays, but for the menu milestone, with its own label logic and
        // reward list.
        Achievement = 2;
        OnConvert02();
        ShowGift(InstanceMng.instance.GetLogicModule<IRestaurant>().rewardsMenus);
        objRewards.SetActive(true);
    }

    /// <summary>
    /// 分享
    /// </summary>
    public void OnClickShare()
    {

    }

    /// <summary>
    /// 点击动物
    /// </summary>
    public void OnClickAnimal()
    {
        // With no owned animal, the player is sent to the screen matching the animal's source. Mix
        // and market screens also receive the definition id to preselect. The shipping screen
        // receives the player's own id and keeps the current state on the stack. Sources not
        // listed do nothing. An owned animal is unfrozen instead.
        if (mAnimal == null)
        {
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
            // Free room equals the island's base capacity plus the privilege bonus for the current
            // level. For example, a capacity of 20 plus a bonus of 5 allows the unfreeze while the
            // graze count is below 25. At 25 or more, an alert is shown instead.
            Island island = InstanceMng.instance.GetLogicModule<IIsland>().island;
            int level = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
            int privilegeCapacity = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_ISLAND_FREE_ROOM, level);
            int totalCapacity = island.capacity + privilegeCapacity;
            if (island.grazeCountVaule < totalCapacity)
            {
                InstanceMng.instance.GetLogicModule<IAnimal>().Unfreeze(mAnimal.id, new LogicCallback(OnUnfreeze));                
            }
            else
            {
                PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004), InstanceMng.instance.GetDesc(50006), PopupMsgBox.DefaultPriority);               
            }
        }
    }

    #region 菜肴状态面板
    /// <summary>
    /// After a successful unfreeze, the ingredient popup closes. The menu itself is not redrawn.
    /// </summary>
    void OnUnfreeze(int statusCode)
    {
        if (statusCode == 0) 
        {
            OnClickEmety();
        }
    }

    /// <summary>
    /// 点击制作返回按钮
    /// </summary>
    public void OnClickProduceBack()
    {
        // Reloads the activity from the server. OnInit then returns to the main view and refreshes
        // it.
        InstanceMng.instance.GetLogicModule<IRestaurant>().InitData(OnInit);
    }
    #endregion

    #region 排行界面
    /// <summary>
    /// 点击排行按钮
    /// </summary>
    public void OnClickRank()
    {
        // The left arrow is shown and the right one hidden, marking today's list as current. Old
        // rows are cleared before the request, so a slow or empty reply never shows the previous
        // list. The static texts are written here because the arrow handlers only change the
        // heading.
        spriteLeft.gameObject.SetActive(true);
        spriteRight.gameObject.SetActive(false);
        OnCloseRankList();
        labelRanksRanks.text = InstanceMng.instance.GetDesc(290002);
        labelPresentRanks.text = InstanceMng.instance.GetDesc(290007);
        labelRanksState.text = InstanceMng.instance.GetDesc(290032);
        labelRanksDescript01.text = InstanceMng.instance.GetDesc(290033);
        labelRanksDescript02.text = InstanceMng.instance.GetDesc(290034);
        labelRanksDescript03.text = InstanceMng.instance.GetDesc(290035);
      
        objRank.SetActive(false);
        objRankList.SetActive(true);
        // This callback takes no status code, so UpdateDailyList runs on whatever data the module
        // holds.
        InstanceMng.instance.GetLogicModule<IRestaurant>().ListRanks(UpdateDailyList);
    }

    /// <summary>
    /// 点击按钮切换到当日排行
    /// </summary>
    public void OnClickRankRight()
    {
        // Returns from yesterday's list to today's list. It swaps the arrows back and reloads the
        // rows, but does not rewrite the static texts set in OnClickRank.
        spriteLeft.gameObject.SetActive(true);
        spriteRight.gameObject.SetActive(false);
        OnCloseRankList();
        labelPresentRanks.text = InstanceMng.instance.GetDesc(290007);
        
        InstanceMng.instance.GetLogicModule<IRestaurant>().ListRanks(UpdateDailyList);
    }

    /// <summary>
    /// 点击按钮切换到昨日排行
    /// </summary>
    public void OnClickRankLeft()
    {
        // Shows yesterday's list: the arrows are swapped, stale rows are cleared, and the rows are
        // filled by UpdateYesterdayRank.
        spriteLeft.gameObject.SetActive(false);
        spriteRight.gameObject.SetActive(true);
        OnCloseRankList();
        labelPresentRanks.text = InstanceMng.instance.GetDesc(290037);
        InstanceMng.instance.GetLogicModule<IRestaurant>().ListYesterdayRanks(UpdateYesterdayRank);
    }

    /// <summary>
    /// 点击关闭排行界面
    /// </summary>
    public void OnClickRankList()
    {
        // Clears the rows in the same way as OnCloseRankList, then switches from the list view
        // back to the ranking summary.
        for (int i = 0; i < mRankItems.Count; ++i)
        {
            FriendRankItem item = mRankItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
        objRank.SetActive(true);
        objRankList.SetActive(false);
    }
    #endregion

    #region 制作界面
    /// <summary>
    /// 点击开始按钮
    /// </summary>
    public void OnClickInit()
    {
        // Loads the activity data, and OnInit switches to the main view once it arrives.
        InstanceMng.instance.GetLogicModule<IRestaurant>().InitData(OnInit);
    }

    /// <summary>
    /// 制作成功点击关闭按钮
    /// </summary>
    public void OnClickSuccessClose()
    {
        // Reloads the data but only hides the success popup. Unlike OnInit, the current view stays
        // where it is.
        InstanceMng.instance.GetLogicModule<IRestaurant>().InitData(OnSuccessClose);
    }
    #endregion

    #region  兑换界面
    /// <summary>
    /// 兑换界面
    /// </summary>
    public void OnClickConvertibility()
    {
        // Requests the exchange data. OnEnterMarket fills in the texts and opens the view.
        InstanceMng.instance.GetLogicModule<IRestaurant>().EnterMarket(OnEnterMarket);
    }
    #endregion

    #region 制作菜肴状态
    /// <summary>
    /// 点击第一个道具
    /// </summary>
    public void OnClickProp01()
    {
        // Opens the popup for the first ingredient slot, anchored on that slot's object.
        OnProp(sign01,objProp01);
    }

    /// <summary>
    /// 点击第二个道具
    /// </summary>
    public void OnClickProp02()
    {
        OnProp(sign02,objProp02);
    }

    /// <summary>
    /// 点击第三个道具
    /// </summary>
    public void OnClickProp03()
    {
        OnProp(sign03,objProp03);
    }

    /// <summary>
    /// 选中的道具
    /// </summary>
    /// <param name="index"></param>
    void OnProp(int index, GameObject propObj)
    {
        // The popup is placed and shown before the definition lookup. If the lookup returns null,
        // the method returns with the popup open and still holding its previous contents.
        objPropFrom.transform.position = propObj.transform.position;
        mTfProp = objPropFrom.transform;
        objPropFrom.SetActive(true);
        AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mMenuData.menu.items[index].prop.animalDefId); 
        if (animalDef == null)
        {
            return;
        }

        // The button is reset to its local origin and the share button hidden on each open. The
        // texts then depend on three cases: animal not owned, owned but in storage, or owned and
        // in any other state. In the last case there is no button.
        objBtn.SetActive(true);
        objBtn.transform.localPosition = Vector3.zero;
        objBtnShare.SetActive(false);
        mAnimal = InstanceMng.instance.GetLogicModule<IAnimal>().HasAnimal(mMenuData.menu.items[index].prop.animalDefId);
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
        // The definition is fetched again here and kept in mAnimalDef, which OnClickAnimal reads
        // later.
        mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mMenuData.menu.items[index].prop.animalDefId); 
        if (mAnimalDef.portrait != null)
        {
            // The portrait loads asynchronously. The callback checks texAnimal because the panel
            // may already be destroyed when it fires.
            InstanceMng.instance.resLoader.GetUITex(mAnimalDef.portrait, delegate(string path, object obj, object param)
            {
                Texture tex = obj as Texture;
                if (tex != null && texAnimal != null)
                {
                    texAnimal.mainTexture = tex;
                }
            }, null, string.Empty);
        }
    }

    /// <summary>
    /// 点击空白处
    /// </summary>
    public void OnClickEmety()
    {
        // Uses Unity's object-to-bool check, so a destroyed transform counts as absent. The scale
        // is reset to one before the reference is dropped.
        if (mTfProp)
        {
            mTfProp.localScale = Vector3.one;
            mTfProp = null;
        }

        objPropFrom.SetActive(false);
    }

    /// <summary>
    /// 点击制作
    /// </summary>
    public void OnClickMake()
    {
        //是否所有材料齐全
        if (GetMaterial())
        {
            // With every ingredient in stock, the menu is submitted at no cost. Otherwise a
            // confirmation shows submitDiamond as the price.
            InstanceMng.instance.GetLogicModule<IRestaurant>().Submit( OnSubmit);
        }
        else
        {
            PopupMsgBox.Alert("", string.Format(InstanceMng.instance.GetDesc(40005), mMenuData.submitDiamond), delegate(object obj)
            {
                // The balance is read when the player confirms, not when the dialog opens. Too few
                // diamonds opens the recharge screen instead of submitting.
                User user = InstanceMng.instance.GetLogicModule<IUser>().user;
                if (user.diamondValue >= mMenuData.submitDiamond)
                {
                    InstanceMng.instance.GetLogicModule<IRestaurant>().Submit(OnSubmit);
                }
                else
                {
                    PopupMng.Show(UIState.RECHARGE);
                }
            });
        }
    }
    #endregion

    #region 帮助介绍界面
    public void OnClickHelp()
    {
        // Shows the help overlay. OnClickHelpClose hides it again.
        objHelp.SetActive(true);
    }

    public void OnClickHelpClose()
    {
        objHelp.SetActive(false);
    }

    //成功点击关闭
    void OnSuccessClose(int statusCode)
    {
        // Runs after the reload from OnClickSuccessClose. On failure, the success popup stays
        // open.
        if (statusCode == 0)
        {
            objSuccess.SetActive(false);
        }
    }
    #endregion

    #region 重置按钮
    /// <summary>
    /// 点击重置
    /// </summary>
    public void OnClickReset()
    {
        // A free reset calls Reset directly. Otherwise the price is the activity-wide diamond
        // cost, not a per-menu value, and the balance check on confirm is the same as in
        // OnClickMake.
        if (mMenuData.free)
        {
            InstanceMng.instance.GetLogicModule<IRestaurant>().Reset(OnReset); 
        }
        else
        {
            PopupMsgBox.Alert("", string.Format(InstanceMng.instance.GetDesc(40005), mData.activity.diamond), delegate (object obj)
            {
                User user = InstanceMng.instance.GetLogicModule<IUser>().user;
                if (user.diamondValue >= mData.activity.diamond)
                {
                    InstanceMng.instance.GetLogicModule<IRestaurant>().Reset(OnReset);
                }
                else
                {
                    PopupMng.Show(UIState.RECHARGE);
                }
            });
        }
    }

    /// <summary>
    /// The new menu comes from resetMenuData, a different property from the one OnProduce reads,
    /// and ShowMenu redraws the whole make view from it.
    /// </summary>
    void OnReset(int statusCode)
    {
        if (statusCode == 0) 
        {
            mMenuData = InstanceMng.instance.GetLogicModule<IRestaurant>().resetMenuData;
            ShowMenu();
        }
    }
    #endregion

    #region 领取奖励
    /// <summary>
    /// 天数奖励可领取
    /// </summary>
    void OnConvert01() 
    {
        // Bit 2 of drawState drives the day-reward display here, in OnDraw and in
        // UpdateMarketInfo. A set bit shows the 290030 text and the spriteChange01 marker.
        int state01 = drawState & 2;
        //判断当前状态
        if (state01 == 0)
        {
            // The claim button text is reset first, then replaced only when the claim is ready.
            labelConvertSubmit.text = InstanceMng.instance.GetDesc(10001);
            //判断完成数量
            long day = mData.activity.endTime - mData.activity.startTime;
            long totalDay = day / 1000 / 86400;
            if (day / 1000 % 86400 > 0)
            {
                totalDay += 1;
            }
            labelConvertDescript.text = InstanceMng.instance.GetDesc(290031);
            // Once the recorded day count reaches the activity length, the 290028 and 200017 texts
            // replace the default 290031 and 10001 ones.
            if (mMarketData.dayCount >= Convert.ToInt32(totalDay))
            { 
                labelConvertDescript.text = InstanceMng.instance.GetDesc(290028);
                labelConvertSubmit.text = InstanceMng.instance.GetDesc(200017);
            }
        }
        else
        {
            labelConvertDescript.text = InstanceMng.instance.GetDesc(290030);
            labelConvertSubmit.text = InstanceMng.instance.GetDesc(10001);
        }
    }

    /// <summary>
    /// 菜肴奖励可领取
    /// </summary>
    void OnConvert02()
    {
        // Bit 1 of drawState selects between the not-yet-claimed texts and the 290030 text for the
        // menu claim.
        int state02 = drawState & 1;
        if (state02 == 0)
        {
            labelConvertDescript.text = InstanceMng.instance.GetDesc(290029);
            labelConvertSubmit.text = InstanceMng.instance.GetDesc(10001);
            //累计完成菜肴数等于列表长度 
            int n = ((1 << mData.activity.items.Count) - 8);
            //获取奖励领取的数字
            int stateBit = n & drawState;
            if (stateBit == n)
            {
                labelConvertDescript.text = InstanceMng.instance.GetDesc(290028);
                labelConvertSubmit.text = InstanceMng.instance.GetDesc(200017);
            }
        }
        else
        {
            labelConvertDescript.text = InstanceMng.instance.GetDesc(290030);
            labelConvertSubmit.text = InstanceMng.instance.GetDesc(10001);
        }
    }

    #endregion

    /// <summary>
    /// 获取制作该商品需求钻石
    /// </summary>
    void OnGetExpediteDiamond(int statusCode)
    {
        // The module fills getDiamond before this callback runs. A price of 0 skips the dialog and
        // fetches the menu directly.
        if (statusCode == 0)
        {
            //判断是否付费
            int diamond = InstanceMng.instance.GetLogicModule<IRestaurant>().getDiamond;
            if (diamond == 0)
            {
                InstanceMng.instance.GetLogicModule<IRestaurant>().GetMenu(OnProduce);
            }
            else
            {
                //弹框
                PopupMsgBox.Alert("", string.Format(InstanceMng.instance.GetDesc(40005), diamond), delegate(object obj)
                {
                    User user = InstanceMng.instance.GetLogicModule<IUser>().user;
                    if (user.diamondValue >= diamond)
                    {
                        InstanceMng.instance.GetLogicModule<IRestaurant>().Expedite( OnExpedite);
                    }
                    else
                    {
                        PopupMng.Show(UIState.RECHARGE);
                    }
                });
            }
        }
    }

    /// <summary>
    /// 制作菜肴
    /// </summary>
    void OnSubmit(int statusCode)
    {
        // Sets the shared success popup to make mode: the 290023 title, a description built from
        // the menu name and the module's point value, the first confirm sprite, and the menu
        // texture instead of the common icon. OnChangeDraw sets the opposite combination.
        if (statusCode == 0)
        {
            labelProSuccessTitle.text = InstanceMng.instance.GetDesc(290023);
            labelProSuccessDescript.text = string.Format(InstanceMng.instance.GetDesc(290024), GameTool.GetStringByLanguage(mMenuData.name), InstanceMng.instance.GetLogicModule<IRestaurant>().point);
            spriteProSuccessSubimt01.gameObject.SetActive(true);
            spriteProSuccessSubimt02.gameObject.SetActive(false);
            labelProSuccess.text = InstanceMng.instance.GetDesc(290009);
            //icon 
            if (mMenuData.icon != null)
            {
                // The menu texture is activated only inside the load callback, so it stays hidden
                // if loading fails.
                InstanceMng.instance.resLoader.GetUITex(mMenuData.icon, delegate(string path, object obj, object param)
                {
                    Texture tex = obj as Texture;
                    if (tex != null && texProSuccessIcon != null)
                    {
                        texProSuccessIcon.mainTexture = tex;
                        texProSuccessIcon.gameObject.SetActive(true);
                    }
                }, null, string.Empty); 
            }
            texProSuccess.gameObject.SetActive(false);

            objSuccess.SetActive(true);
        }
    }

    /// <summary>
    /// 获取初始化数据
    /// </summary>
    void OnInit(int statusCode)
    {
        // Returns to the main view. The ingredient popup is closed first, and the make, success
        // and exchange views are hidden. UpdateInfo then reloads mData.
        if (statusCode == 0) 
        {
            OnClickEmety();
            spriteMainBack.gameObject.SetActive(true);
            spriteProduceBack.gameObject.SetActive(false);
            objMake.SetActive(false);
            objWidget.SetActive(true);
            objRank.SetActive(true);
            objSuccess.SetActive(false);
            objConvertibility.SetActive(false);
            UpdateInfo();
        }
    }

    /// <summary>
    /// 领取奖励关闭
    /// </summary>
    public void OnClickRewardsClose()
    {
        // Decides what closing the rewards popup does. Achievement 1 claims with Draw(1) only if
        // the day count has reached the rounded-up activity length and bit 2 is clear. Achievement
        // 2 claims with Draw(0) only if all mask bits are set and bit 1 is clear. In every other
        // case the popup simply closes.
        long day = mData.activity.endTime - mData.activity.startTime;
        // Day count is worked out the same way as in OnConvert01 and UpdateMarketInfo. If one copy
        // changes, all three must change, or the dialog text and the claim request will disagree.
        long totalDay = day / 1000 / 86400;
        if (day / 1000 % 86400 > 0)
        {
            totalDay += 1;
        }
        //累计完成菜肴数等于列表长度 
        int n = ((1 << mData.activity.items.Count) - 8);
        //获取奖励领取的数字
        int stateBit = n & drawState;
        //判断天数状态是否领取
        int state01 = 1 & drawState;
        int state02 = 2 & drawState;
        if (mMarketData.dayCount >= Convert.ToInt32(totalDay) && Achievement == 1 && state02 == 0)
        {
            // The popup is closed by OnDraw on success. On failure it stays open.
            InstanceMng.instance.GetLogicModule<IRestaurant>().Draw(1, OnDraw);
        }
        else if (stateBit == n && Achievement == 2 && state01 ==0 )
        {
            InstanceMng.instance.GetLogicModule<IRestaurant>().Draw(0, OnDraw);
        }
        else
        {
            objRewards.SetActive(false);
        }
    }
    #region  兑换主面板
    /// <summary>
    /// 兑换主面板点击离开
    /// </summary>
    public void OnClickConvertibilityBack()
    {
        // Leaving the exchange view clears and hides every exchange row. UpdateInfo then reloads
        // mData, so the main view shows points after any exchanges.
        for (int i = 0; i < mChangeItems.Count; ++i)
        {
            ChangeItem item = mChangeItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
        objRank.SetActive(true);
        spriteConvertibilityBack.gameObject.SetActive(false);
        spriteMainBack.gameObject.SetActive(true);
        objWidget.SetActive(true);
        objConvertibility.SetActive(false);
        UpdateInfo();
    }

    /// <summary>
    /// 兑换面板数据(描述)
    /// </summary>
    void OnEnterMarket(int statusCode)
    {
        // Sets the fixed exchange texts, then UpdateMarketInfo loads the market data and switches
        // the view.
        if (statusCode == 0)
        {
            labelConvertMenu.text = InstanceMng.instance.GetDesc(290013);
            labelConvertTitle.text = InstanceMng.instance.GetDesc(290014);
            labelConvertAlready01.text = InstanceMng.instance.GetDesc(290019);
            labelConvertAlready02.text = InstanceMng.instance.GetDesc(290019);
            labelConvertHard.text = InstanceMng.instance.GetDesc(290015);
            labelConvertAllRound.text = InstanceMng.instance.GetDesc(290017);
            labelConvertHardDescript.text = InstanceMng.instance.GetDesc(290016);
            labelConvertAllRoundDescript.text = InstanceMng.instance.GetDesc(290018);
            UpdateMarketInfo();
        }
    }
    #endregion

    /// <summary>
    /// 点击制作
    /// </summary>
    public void OnClickProduce()
    {
        // Once the wait has passed (current time greater than nextTime, on the same clock as the
        // countdown), a menu is fetched directly. Before that, the expedite price is requested
        // first and handled in OnGetExpediteDiamond.
        if (LogicTime.curTime.AsLong() > mData.nextTime)
        {
            InstanceMng.instance.GetLogicModule<IRestaurant>().GetMenu( OnProduce);
        }
        else
        {
            InstanceMng.instance.GetLogicModule<IRestaurant>().GetExpediteDiamond(OnGetExpediteDiamond);           
        }
    }

    /// <summary>
    /// 加速
    /// </summary>
    void OnExpedite(int statusCode)
    {
        // Paid expedite succeeded: loads the menu from menuData and redraws the make view.
        if (statusCode == 0) 
        {
            mMenuData = InstanceMng.instance.GetLogicModule<IRestaurant>().menuData;
            ShowMenu();
        }
    }

    /// <summary>
    /// 制作
    /// </summary>
    void OnProduce(int statusCode)
    {
        // Free or zero-cost produce succeeded: loads the menu from the module's menu property and
        // redraws.
        if (statusCode == 0)
        {
            mMenuData = InstanceMng.instance.GetLogicModule<IRestaurant>().menu;
            ShowMenu();
        }
    }

    /// <summary>
    /// 获取制作菜肴数据
    /// </summary>
    void ShowMenu()
    {
        //icon
        if (mMenuData.icon != null)
        {
            // The icon loads asynchronously, and the callback checks texProIcon because the panel
            // may be gone by then.
            InstanceMng.instance.resLoader.GetUITex(mMenuData.icon, delegate(string path, object obj, object param)
            {
                Texture tex = obj as Texture;
                if (tex != null && texProIcon != null)
                {
                    texProIcon.mainTexture = tex;
                }
            }, null, string.Empty);
        }
        //name
        labelProName.text = GameTool.GetStringByLanguage(mMenuData.name);
        //描述
        labelProDescript.text = InstanceMng.instance.GetDesc(290010);
        labelProReminder.text = InstanceMng.instance.GetDesc(290012);
        //重置Free
        if (mMenuData.free)
        {
            labelProReset.text = InstanceMng.instance.GetDesc(290009);
            objFreeReset.SetActive(true);
            objSpendReset.SetActive(false);
        }
        else
        {
            labelProResetDiamond.text = mData.activity.diamond.ToString();
            labelProSpendReset.text = InstanceMng.instance.GetDesc(290009);
            objFreeReset.SetActive(false);
            objSpendReset.SetActive(true);
        }
        //制作
        if (GetMaterial())
        {
            labelProProduce.text = InstanceMng.instance.GetDesc(290022);
            objFreeMake.SetActive(true);
            objSpendMake.SetActive(false);
        }
        else
        {
            labelProProducediamond.text = mMenuData.submitDiamond.ToString();
            labelProShortage.text = InstanceMng.instance.GetDesc(290008);
            objFreeMake.SetActive(false);
            objSpendMake.SetActive(true);
        }
        //显示
        ShowProp();
        ShowProduce();
    }

    /// <summary>
    /// 制作菜肴显示
    /// </summary>
    void ShowProp()
    {
        // Only the first three menu items have slots, and any further items are ignored. For each
        // slot, the required count is shown as "/n". An owned count at or above it shows the tick
        // sprite and the satisfied label. A lower count, or no prop at all (shown as "0"), shows
        // the plain owned label.
        List<DropGroupItem> dgiItems = mMenuData.menu.items;
        for (int i = 0; i < dgiItems.Count; i++)
        {
            UserProp userProp = InstanceMng.instance.GetLogicModule<IProp>().GetProp(dgiItems[i].prop.id, Prop.TYPE_ALL);
            if (i == 0)
            {
                propProIcon01.SetIcon(dgiItems[i].prop.icon, -1);
                labelProTarget01.text = "/" + dgiItems[i].count;
                if (userProp != null)
                {
                    if (userProp.count >= dgiItems[i].count)
                    {
                        spritePro01.gameObject.SetActive(true);
                        labelProOwn01.gameObject.SetActive(false);
                        labelProOwnSatisfy01.text = userProp.count + "";
                        labelProOwnSatisfy01.gameObject.SetActive(true);
                    }
                    else
                    {
                        labelProOwn01.text = userProp.count + "";
                        labelProOwn01.gameObject.SetActive(true);
                        spritePro01.gameObject.SetActive(false);
                        labelProOwnSatisfy01.gameObject.SetActive(false);
                    }
                }
                else
                {
                    labelProOwn01.text = "0";
                    labelProOwn01.gameObject.SetActive(true);
                    spritePro01.gameObject.SetActive(false);
                    labelProOwnSatisfy01.gameObject.SetActive(false);
                }
            }
            else if (i == 1)
            {
                propProIcon02.SetIcon(dgiItems[i].prop.icon, -1);
                labelProTarget02.text = "/" + dgiItems[i].count;
                if (userProp != null)
                {
                    if (userProp.count >= dgiItems[i].count)
                    {
                        spritePro02.gameObject.SetActive(true);
                        labelProOwn02.gameObject.SetActive(false);
                        labelProOwnSatisfy02.text = userProp.count + "";
                        labelProOwnSatisfy02.gameObject.SetActive(true);
                    }
                    else
                    {
                        labelProOwn02.text = userProp.count + "";
                        labelProOwn02.gameObject.SetActive(true);
                        spritePro02.gameObject.SetActive(false);
                        labelProOwnSatisfy02.gameObject.SetActive(false);
                    }
                }
                else
                {
                    labelProOwn02.text = "0";
                    labelProOwn02.gameObject.SetActive(true);
                    spritePro02.gameObject.SetActive(false);
                    labelProOwnSatisfy02.gameObject.SetActive(false);
                }
            }
            else if (i == 2)
            {
                propProIcon03.SetIcon(dgiItems[i].prop.icon, -1);
                labelProTarget03.text ="/" + dgiItems[i].count;
                if (userProp != null)
                {
                    if (userProp.count >= dgiItems[i].count)
                    {
                        spritePro03.gameObject.SetActive(true);
                        labelProOwn03.gameObject.SetActive(false);
                        labelProOwnSatisfy03.text = userProp.count + "";
                        labelProOwnSatisfy03.gameObject.SetActive(true);
                    }
                    else
                    {
                        labelProOwn03.text = userProp.count + "";
                        labelProOwn03.gameObject.SetActive(true);
                        spritePro03.gameObject.SetActive(false);
                        labelProOwnSatisfy03.gameObject.SetActive(false);
                    }
                }
                else
                {
                    labelProOwn03.text = "0";
                    labelProOwn03.gameObject.SetActive(true);
                    spritePro03.gameObject.SetActive(false);
                    labelProOwnSatisfy03.gameObject.SetActive(false);
                }
            }
        }
       
    }

    /// <summary>
    /// 制作菜肴
    /// </summary>
    void ShowProduce()
    {
        // Switches the make view on and hides the main, ranking and list roots, along with the
        // main background.
        spriteMainBack.gameObject.SetActive(false);
        spriteProduceBack.gameObject.SetActive(true);
        objMake.SetActive(true);
        objRank.SetActive(false);
        objWidget.SetActive(false);
        objRankList.SetActive(false);
    }

    /// <summary>
    /// 是否所有材料齐全
    /// </summary>
    bool GetMaterial()
    {
        // Returns false at the first missing or short item, and true for an empty list. For
        // example, needing 5 while owning 3 gives num = -2, so the result is false.
        int num = 0;
        List<DropGroupItem> dgiItems = mMenuData.menu.items;
        for (int i = 0; i < dgiItems.Count; i++)
        {
            UserProp userProp = InstanceMng.instance.GetLogicModule<IProp>().GetProp(dgiItems[i].prop.id, Prop.TYPE_ALL);
            if (userProp == null)
            {
                return false;
            }
            num = userProp.count - dgiItems[i].count;
            if (num < 0)
            {
                return false;
            }
        }
        return true;
    }

    void OnDraw(int statusCode)
    {
        if (statusCode == 0)
        {
            // After a claim, drawState is replaced by the module's shopDrawState. Both claimed
            // markers are then redrawn: bit 2 drives spriteChange01 and bit 1 drives
            // spriteChange02.
            drawState = InstanceMng.instance.GetLogicModule<IRestaurant>().shopDrawState;
            int state01 = drawState & 2;
            if (state01 == 0)
            {
                spriteChange01.gameObject.SetActive(false);
            }
            else 
            {
                spriteChange01.gameObject.SetActive(true);
            }
            int state02 = drawState & 1;
            if (state02 == 0)
            {
                spriteChange02.gameObject.SetActive(false);
            }
            else
            {
                spriteChange02.gameObject.SetActive(true);
            }
            objRewards.SetActive(false);
        }
    }

    /// <summary>
    /// 显示奖励领取 
    /// </summary>
    void ShowGift(List<DropGroupItem> items)
    {
        //把物品隐藏
        for(int i = 0; i < icons.Length; ++i)
        {
            // All slots are hidden first, then the items are placed in a layout centred for their
            // count. One item goes in slot 2. Two go in slots 1 and 3. Three go in slots 1 to 3.
            // Four go in 0, 1, 3 and 4, skipping the centre. Five fill every slot. Any other count
            // leaves the slots untouched after hiding.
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
                 for (int i = 0; i < icons.Length; ++i) 
                 {
                    icons[i].SetCommonIcon(items[i].displayData);
                 }
                break;                              
        }    
    }

    /// <summary>
    /// 兑换物品获取后弹框
    /// </summary>
    /// <param name="groupItem"></param>
    public void OnChangeDraw(DropGroupItem groupItem)
    {        
        // The remaining points shown after an exchange come from buyPoint, not mData.point, which
        // is only refreshed on UpdateInfo.
        labelConvertPoint.text = string.Format(InstanceMng.instance.GetDesc(290036), InstanceMng.instance.GetLogicModule<IRestaurant>().buyPoint);
        // Reuses the success popup in exchange mode: the second confirm sprite, the 10001 button
        // text, and the item's common icon instead of the menu texture.
        labelProSuccessTitle.text = InstanceMng.instance.GetDesc(290027);
        labelProSuccessDescript.text = InstanceMng.instance.GetDesc(290028);
        spriteProSuccessSubimt01.gameObject.SetActive(false);
        spriteProSuccessSubimt02.gameObject.SetActive(true); 
        labelProSuccess.text = InstanceMng.instance.GetDesc(10001);       
        texProSuccessIcon.gameObject.SetActive(false);
        texProSuccess.SetCommonIcon(groupItem.displayData);
        objSuccess.SetActive(true);
    }

    protected override void OnOpen()
    {
        // Loads the activity data each time the panel opens, which also assigns the mData that
        // Update needs.
        UpdateInfo();
    }

    protected override void OnClose()
    {
 
    }

    void Awake()
    {
        // These three labels never change, so they are set once when the component wakes.
        labelRanks.text = InstanceMng.instance.GetDesc(290002);
        labelConvert.text = InstanceMng.instance.GetDesc(290004);
        labelPresentPoint.text = InstanceMng.instance.GetDesc(290003);
    }

    void Update()
    {
        // Refreshes the make-countdown labels every frame.
        UpdateTime();
    }

    void UpdateTime()
    {
        // Runs every frame from Update, so mData must be assigned before the first frame.
        // UpdateInfo in OnOpen sets it, and re-calls this once so the labels are right
        // immediately.
        if (LogicTime.curTime.AsLong() > mData.nextTime)
        {
            // When the wait has passed, the make label replaces both countdown labels.
            labelMake.text = InstanceMng.instance.GetDesc(290005);
            labelNextMake.gameObject.SetActive(false);
            labelNextMakeTime.gameObject.SetActive(false);
            labelMake.gameObject.SetActive(true);
        }
        else
        {
            // Remaining time is converted from milliseconds to seconds and split into hours (mod
            // 24), minutes and seconds. For example, 3,725,000 ms is 3,725 s, which shows 1 hour,
            // 2 minutes and 5 seconds.
            long nextMakeTime = mData.nextTime - LogicTime.curTime.AsLong();
            long nextSecond = nextMakeTime / 1000;
            labelNextMake.text = InstanceMng.instance.GetDesc(290020);
            labelNextMakeTime.text = string.Format(InstanceMng.instance.GetDesc(290021), nextSecond / 3600 % 24, nextSecond % 3600 / 60, nextSecond % 60);
            labelNextMake.gameObject.SetActive(true);
            labelNextMakeTime.gameObject.SetActive(true);
            labelMake.gameObject.SetActive(false);
        }
    }
    
    void UpdateInfo()
    {
        // Reloads the activity, then writes the name, the description, the start and end dates
        // (converted through time_t) and the point total.
        mData = InstanceMng.instance.GetLogicModule<IRestaurant>().restaurant;
        labelTitle.text = GameTool.GetStringByLanguage(mData.activity.name);
        labelDescript.text = GameTool.GetStringByLanguage(mData.activity.description);

        System.DateTime sTime = new time_t(mData.activity.startTime).dTime;
        System.DateTime eTime = new time_t(mData.activity.endTime).dTime;
        labelTime.text = string.Format(InstanceMng.instance.GetDesc(290001), sTime.Year, sTime.Month, sTime.Day, eTime.Year, eTime.Month, eTime.Day);
        labelValue.text = string.Format(InstanceMng.instance.GetDesc(290006), mData.point);//已赠付

        // The background texture is requested only until it has loaded once. isShow is cleared
        // inside the callback, so a failed load is retried on the next UpdateInfo.
        if (isShow)
        {
            if (mData.activity.icon != null)
            {
                // Unlike the other texture loads, this one passes the activity's md5 value to the
                // loader.
                InstanceMng.instance.resLoader.GetUITex(mData.activity.icon, delegate (string path, object obj, object param)
                {
                    Texture tex = obj as Texture;
                    if (tex != null && texBg != null)
                    {
                        texBg.mainTexture = tex;
                        texBg.gameObject.SetActive(true);
                        isShow = false;
                    }
                }, null, mData.activity.md5);
            }
        }
        
        // Refreshes the countdown right away so the labels match the new nextTime before the next
        // frame.
        UpdateTime();
    }

    /// <summary>
    /// 显示兑换物品界面
    /// </summary>
    void UpdateMarketInfo()
    {
        // Loads the market snapshot and overwrites drawState with its value. Every later claim
        // check and marker uses this copy until OnDraw replaces it.
        mMarketData = InstanceMng.instance.GetLogicModule<IRestaurant>().market;
        drawState = mMarketData.drawState;
        labelConvertPoint.text = string.Format(InstanceMng.instance.GetDesc(290036), mData.point);
        // Activity length is rounded up to whole days, as in OnConvert01. The progress label shows
        // totalDays until it equals that length, and after that the finish label shows the length.
        long day = mData.activity.endTime - mData.activity.startTime;
        long totalDay = day / 1000 / 86400;
        if (day / 1000 % 86400 > 0)
        { 
            totalDay += 1;
        }
        labelDayLimit.text = totalDay.ToString();
        if (mMarketData.totalDays != totalDay)
        {
            labelDayFinish.gameObject.SetActive(false);
            labelDayCount.gameObject.SetActive(true);
            labelDayCount.text = mMarketData.totalDays.ToString();
        }
        else if (mMarketData.totalDays >= totalDay)
        {
            labelDayCount.gameObject.SetActive(false);
            labelDayFinish.gameObject.SetActive(true);
            labelDayFinish.text = totalDay.ToString();
        }
        //菜肴
        labelMenuLimit.text = mMarketData.menuCount.ToString();
        if (mMarketData.totalMenues != mMarketData.menuCount)
        {
            labelMenuFinish.gameObject.SetActive(false);
            labelMenuCount.gameObject.SetActive(true);
            labelMenuCount.text = mMarketData.totalMenues.ToString();
        }
        else if (mMarketData.totalMenues >= mMarketData.menuCount)
        {
            labelMenuCount.gameObject.SetActive(false);
            labelMenuFinish.gameObject.SetActive(true);
            labelMenuFinish.text = mMarketData.totalMenues.ToString();
        }      
        //状态
        int state01 = drawState & 2;
        if (state01 == 0)
        {
            spriteChange01.gameObject.SetActive(false);
        }
        else 
        {
            spriteChange01.gameObject.SetActive(true);
        }
        int state02 = drawState & 1;
        if (state02 == 0)
        {
            spriteChange02.gameObject.SetActive(false);
        }
        else
        {
            spriteChange02.gameObject.SetActive(true);
        }
       
        // Switches to the exchange view, then fills its rows.
        spriteConvertibilityBack.gameObject.SetActive(true);
        spriteMainBack.gameObject.SetActive(false);
        objWidget.SetActive(false);
        objRankList.SetActive(false);
        objConvertibility.SetActive(true);
        UpdateConvertibilityList();
    }

    void ShowPersonRank()
    {
        // Does nothing when there is no base info, so the labels keep their previous values. A
        // score of 0 shows "-". A zero-based index of 0 to 99 shows as index + 1, so index 4 shows
        // "5". Anything else shows "100+".
        if (mSelfRank.userBaseInfo != null)
        {
            labelPersonRankName.text = mSelfRank.userBaseInfo.name;
            labelPersonRankPoint.text = string.Format(InstanceMng.instance.GetDesc(290006), mSelfRank.value);
            if (mSelfRank.value == 0)
            {
                labelPersonRank.text = "-";
            }
            else if (mSelfRank.index <= 99 && mSelfRank.index >= 0)
            {
                labelPersonRank.text = (mSelfRank.index + 1).ToString();
            }
            else
            {
                labelPersonRank.text = "100+";
            }
        }
    }

    /// <summary>
    /// 关闭排行列表
    /// </summary>
    public void OnCloseRankList()
    {
        // Clears and hides every pooled ranking row without destroying it, so the next list can
        // reuse the rows.
        if (mRankItems.Count != 0)
        {
            for (int i = 0; i < mRankItems.Count; ++i)
            {
                FriendRankItem item = mRankItems[i];
                item.SetData(null);
                item.gameObject.SetActive(false);
            }
        }
        
    }

    public void UpdateDailyList()
    {
        // The player's own entry is shown before the list. A null or empty list changes nothing,
        // and the rows were already hidden by OnCloseRankList before the request.
        mSelfRank = InstanceMng.instance.GetLogicModule<IRestaurant>().selfRank;
        ShowPersonRank();
        List<UserRank> userRankList = InstanceMng.instance.GetLogicModule<IRestaurant>().rank;
        if (userRankList != null && userRankList.Count != 0)
        {
            // Rows are reused from the pool in order, and new ones are created only for extra
            // entries. New rows are named with a three-digit index, for example FriendRankItem007,
            // and rows beyond the list length are hidden.
            for (int i = 0; i < userRankList.Count; ++i)
            {
                FriendRankItem item = null;
                if (i < mRankItems.Count)
                {
                    item = mRankItems[i];
                    item.gameObject.SetActive(true);
                }
                else
                {
                    GameObject go = GameTool.Inst(pfFriendRankItem, gridRankItem.transform);
                    item = go.GetComponent<FriendRankItem>();
                    item.name = string.Format("FriendRankItem{0:000}", i);

                    mRankItems.Add(item);
                }
                item.SetData(userRankList[i]);
            }
            for (int i = userRankList.Count; i < mRankItems.Count; ++i)
            {
                mRankItems[i].gameObject.SetActive(false);
            }

            // The grid is repositioned and the scroll view reset so the list starts at the top.
            // Unused assets are then released.
            gridRankItem.repositionNow = true;
            svRankProp.ResetPosition();     
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// 昨日排行
    /// </summary>
    public void UpdateYesterdayRank()
    {
        // Same flow as UpdateDailyList, using yesterday's own entry and yesterday's list from the
        // module.
        mSelfRank = InstanceMng.instance.GetLogicModule<IRestaurant>().selfYesterdayRank;
        ShowPersonRank();
        
        List<UserRank> userRankList = InstanceMng.instance.GetLogicModule<IRestaurant>().yesterdayRank;
        if (userRankList != null && userRankList.Count != 0)
        {
            for (int i = 0; i < userRankList.Count; ++i)
            {
                FriendRankItem item = null;
                if (i < mRankItems.Count)
                {
                    item = mRankItems[i];
                    item.gameObject.SetActive(true);
                }
                else
                {
                    GameObject go = GameTool.Inst(pfFriendRankItem, gridRankItem.transform);
                    item = go.GetComponent<FriendRankItem>();
                    item.name = string.Format("FriendRankItem{0:000}", i);

                    mRankItems.Add(item);
                }
                item.SetData(userRankList[i]);
            }
            for (int i = userRankList.Count; i < mRankItems.Count; ++i)
            {
                mRankItems[i].gameObject.SetActive(false);
            }

            gridRankItem.repositionNow = true;
            svRankProp.ResetPosition();
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// 兑换主面板
    /// </summary>
    public void UpdateConvertibilityList()
    {
        // Uses the same pool pattern as the ranking lists. Init(this) runs only when a row is
        // first created, giving it a reference to this panel that it keeps for later reuse.
        List<DropGroupItem> dropItems = InstanceMng.instance.GetLogicModule<IRestaurant>().rewards;
        for (int i = 0; i < dropItems.Count; ++i)
        {
            ChangeItem item = null;
            if (i < mChangeItems.Count)
            {
                item = mChangeItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfChangeItem, gridChangeItem.transform);
                item = go.GetComponent<ChangeItem>();
                item.Init(this);
                item.name = string.Format("ChangeItem{0:000}", i);
                mChangeItems.Add(item);
            }
            item.SetData(dropItems[i]);
        }
        for (int i = dropItems.Count; i < mChangeItems.Count; ++i)
        {
            mChangeItems[i].gameObject.SetActive(false);
        }
        
        // Repositions the exchange grid, resets its scroll view to the start, and releases unused
        // assets.
        gridChangeItem.repositionNow = true;
        svChangeProp.ResetPosition();
        Resources.UnloadUnusedAssets();
    }
}
