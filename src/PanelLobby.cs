/*
 * Drives the main lobby screen: top-bar resources, level, experience and grazing capacity, the
 * button bar, the food-feeding grid and a slide-in panel for the selected animal. Awake pre-builds
 * the feed cells and subscribes to user and island change events; OnOpen registers the panel with
 * LobbyMain, refreshes every display and asks the system module for main-panel data, whose
 * callback sets the badges and stage effects. Feeding is a toggle: ShowFeed fills the grid,
 * SelectFood hands the chosen food to lobbyControl and follows its bag count, and ClearFeed undoes
 * both. EnterProduce starts a repeating UpdateAnimal refresh that runs until LeaveProduce cancels
 * it. OnClose resets tweens, feed mode and the animal panel so the next open starts clean.
 */
using UnityEngine;

public class PanelLobby : PanelLogic
{
    public GameObject pfFeedItem;
    public Transform tfBtnStore;
    public Transform tfBtnMix;
    public Transform tfActivityGroup;

    public Transform tfLeft;
    public Transform tfRight;
    public Transform tfStorage;
    public Transform tfMoney;
    public UILabel labelLevel;
    public UIProgressBar progressExp;
    public UILabel labelExp;
    public UIProgressBar progressGraze;
    public UILabel labelGraze;
    public UILabel labelMoney;
    public UILabel labelDiamond;
    public UISprite spriteFeedNum;
    public UILabel labelFeedNum;
    public UISprite spriteFeedBg;
    public UISprite spriteUpDown;
    public GameObject objBtnFusion;
    public GameObject objMailNum;
    public UILabel labelMailNum;
    public GameObject effCheckin;
    public Transform tfFeedGroup;
    public GameObject objFeedBtn;
    public UITexture texFeedBtn;
    public TweenPosition tpFunc;
    public TweenPosition tpProduce;
    public UIEventListener elDetail;
    public UILabel labelAnimalName;
    public UILabel labelAge;
    public UITexture texAnimal;
    public GameObject objProduce;
    public UISlider sliderProduce;
    public UISprite spriteProduceFore;
    public GameObject objProduceFull;
    public UILabel labelProduceTime;
    public UILabel labelProduce;
    public UILabel labelPropName;
    public UITexture texProp;
    public GameObject objAge;
    public UISlider sliderAge;
    public UISprite spriteNextAge;
    public UILabel labelNextAge;
    public UILabel labelAgeTime;
    public GameObject objAgeFull;
    public UISprite spriteAgeFore;
    public GameObject objQuicken;
    public UILabel labelExpediteDiamond;
    public UILabel labelSpeedUp;
    public GameObject objNewBook;
    public GameObject objNewMix;
    public GameObject objNew;
    public UISprite spriteGeneralActivity;
    public GameObject objMobileRecharge;
    public GameObject objDaily;
    public GameObject objDailyLight;
    public GameObject objLevelReward;
    public GameObject effLevelReward;
    public GameObject objNewAchieve;
    public GameObject objHasInvitation;
    public GameObject objHasFusionResult;
    public UILabel labelStorePrivilege;
    public GameObject objEffActivity;
    public TweenScale tsActivity;
    public TweenPosition tpActivity;
    public GameObject objShake;
    public GameObject objMarketBtn;
    public GameObject objBtnFirstRecharge;

    private User mUser;
    private Island mIsland;
	private AnimalBrain mAnimalBrain;
	private Animal mAnimal;
    /// <summary>
    /// Twelve cells built once in Awake and reused, laid out four per row at 97 units across and
    /// 107 down; ShowFeed decides which cells are visible and what each one holds.
    /// </summary>
    private FeedItem[] mFeedItems;
    private bool mIsFeed;
    private FoodInfo mCurFoodInfo;
    /// <summary>
    /// True while the function bar is collapsed. OnClickUpDown flips it, and OnClose sets it back
    /// to true.
    /// </summary>
    private bool mIsDown = true;
    /// <summary>
    /// Set by any badge (mix, book, achievement, invitation, fusion result) and shown as the single
    /// objNew marker while the bar is collapsed.
    /// </summary>
    private bool mHasNew;

    /// <summary>
    /// Upward drag distance that closes the produce panel: 5% of the screen height, read once when
    /// the class is first used. On a 1080-pixel screen this is 54.
    /// </summary>
    private static float sDragDelta = 0.05f * Screen.height;
    /// <summary>
    /// Extra island capacity from the store privilege, set by StorePrivilege in OnOpen before the
    /// capacity display is drawn.
    /// </summary>
    private int increment;
    /// <summary>
    /// Vertical drag added up since the produce panel finished sliding in; it is reset to zero each
    /// time the slide-in completes.
    /// </summary>
    private float mTotalDelta;

    public FeedItem firstFeedItem
    {
        get
        {
            // Index 3 is the right-most cell of the top row. ShowFeed right-aligns the first row,
            // so this cell holds a food whenever the food list is non-empty.
            return mFeedItems != null ? mFeedItems[3] : null;
        }
    }

    public bool isFeed
    {
        get { return mIsFeed; }
    }

    public bool isDown
    {
        get { return mIsDown; }
    }

    //首冲
    public void OnClickFirstRecharge()
    {
        UIUtility.ShowPanelAdditive(UIState.FIRST_RECHARGE);
    }

    //商城
    public void OnClickGraze()
    {
        InstanceMng.instance.uiInfo.selectStoreType = StoreType.ST_GRAZE;
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.STORE);
    }
    //活动
    public void OnClickActivity()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.ACTIVITY);
    }
    //签到
    public void OnClickCheckin()
    {
        InstanceMng.instance.uiMng.SetState(UIState.CHECKIN);
    }
    //朋友
    public void OnClickFriend()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.LOBBY_FRIENDS);
    }

    //充值
    public void OnClickDiamond()
    {
        InstanceMng.instance.uiInfo.rechargeType = RechargeType.RT_COMMON;
        PopupMng.Show(UIState.RECHARGE);
    }

    //（手机充值钻石）
    public void OnClickMMDiamond()
    { 
        InstanceMng.instance.uiInfo.rechargeType = RechargeType.RT_MOBILE;
        PopupMng.Show(UIState.RECHARGE);
    }

    //邮件
    public void OnClickMail()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.MAIL);
    }


    //市场
    public void OnClickMarket()
    {
        InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_HOT;
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.MARKET);
    }

    public void OnClickGeneralActivity()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.GENERAL_ACTIVITY);
    }
    public void OnClickDaily()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.DAILY);
    }

    //冲级礼包
    public void OnClickLevelReward()
    {
		InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.LEVEL_REWAD);
    }

    //装修
    public void OnClickDecoration()
    {
        // The lobby input controller is re-enabled after switching state, so decoration mode can
        // receive input.
        InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.DECORATE);
        LobbyMain.instance.lobbyControl.enabled = true;
    }

    /// <summary>
    /// Opens the feed grid only when it is closed. OnClickFeed toggles, so calling it directly
    /// while the grid is open would close it.
    /// </summary>
    public void CheckAndShowFeed()
    {
        if (!mIsFeed)
        {
            OnClickFeed();
        }
    }
    public void CheckAndCloseFeed()
    {
        if (mIsFeed)
        {
            OnClickFeed();
        }
    }
    public void OnClickFeed()
    {
        // The flag is flipped before ShowFeed or ClearFeed runs, because ClearFeed passes the new
        // value on to lobbyControl.
        mIsFeed = !mIsFeed;
        if (mIsFeed)
        {
            ShowFeed();
        }
        else
        {
            ClearFeed();
        }
    }
    /// <summary>
    /// Selects the food in the top-right cell. This needs Awake to have built mFeedItems and
    /// ShowFeed to have filled that cell.
    /// </summary>
    public void SelectFirstFood()
    {
        SelectFood(mFeedItems[3].data);
    }
    public void SelectFood(FoodInfo data)
    {
        // Stores the position of the food in the manager's list so later lookups start from it.
        // FindIndex gives -1 if this FoodInfo is not in the list.
        LobbyMain.instance.foodMng.foodInfoIndex = LobbyMain.instance.foodMng.GetFoodInfos().FindIndex(target => target == data);
        mCurFoodInfo = data;
        // The subscription lets the count label and the chosen food follow bag changes. ClearFeed
        // or OnBagCountChange removes it when the food is released.
        mCurFoodInfo.BagCountChangeEvent += OnBagCountChange;
        objFeedBtn.SetActive(false);
        texFeedBtn.gameObject.SetActive(true);
        // The number shown is what is left in the bag after subtracting dropCount.
        FeedItem.UpdateFeedNum(mCurFoodInfo.userProp.count - mCurFoodInfo.dropCount, labelFeedNum, spriteFeedNum);
        InstanceMng.instance.resLoader.GetUITex(mCurFoodInfo.userProp.prop.icon, (path, obj, param) =>
        {
            var tex = obj as Texture;
            // The texture arrives asynchronously; the null check uses Unity's destroyed-object
            // test so a load that finishes after the panel is gone does nothing.
            if(tex != null && texFeedBtn != null)
            {
                texFeedBtn.mainTexture = tex;
            }
        });
        LobbyMain.instance.lobbyControl.SetFeedState(mIsFeed, mCurFoodInfo);
        spriteFeedBg.gameObject.SetActive(false);
    }

    private void ShowFeed()
    {
        var list = LobbyMain.instance.foodMng.GetFoodInfos();
        if(list.Count > 0)
        {
            //背景
            var lineNum = list.Count + 1 > 4 ? 4 : list.Count + 1;
            var rowNum = list.Count / 4 + 1;
            spriteFeedBg.width = 49 + (97 * lineNum);
            spriteFeedBg.height = 40 + (107 * rowNum);

            //基础食物列表
            var defNum = list.Count + 1 >= 4 ? 0 : 3 - list.Count;
            for (int i = 0; i < mFeedItems.Length; i++)
            {
                var feedItem = mFeedItems[i];
                // j maps a cell index to a food index, counted from the cell after the buy cell.
                // With 12 cells, at most 11 foods are shown.
                var j = i - defNum - 1;
                if(i == defNum)
                {
                    //购买格子
                    feedItem.SetBuyState(true);
                    feedItem.gameObject.SetActive(true);
                }
                else if(j >= 0 && j < list.Count)
                {
                    //食物格子
                    feedItem.SetBuyState(false);
                    feedItem.SetData(list[j]);
                    feedItem.gameObject.SetActive(true);
                }
                else
                {
                    //隐藏格子
                    feedItem.gameObject.SetActive(false);
                }
            }
            spriteFeedBg.gameObject.SetActive(true);
        }
        else
        {
            //没有基础食物
            InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_FOOD;
            InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.MARKET);
            PopupMsg.Show(InstanceMng.instance.GetDesc(40021));
        }
    }
    private void ClearFeed()
    {
        if(mCurFoodInfo != null)
        {
            // Unsubscribes before dropping the reference so the released FoodInfo no longer calls
            // back into this panel.
            mCurFoodInfo.BagCountChangeEvent -= OnBagCountChange;
            mCurFoodInfo = null;
        }
        objFeedBtn.SetActive(true);
        texFeedBtn.gameObject.SetActive(false);
        //面板图标
        texFeedBtn.mainTexture = null;
        LobbyMain.instance.lobbyControl.SetFeedState(mIsFeed);
        spriteFeedBg.gameObject.SetActive(false);
        for (int i = 0; i < mFeedItems.Length; i++)
        {
            var feedItem = mFeedItems[i];
            // Clearing each cell's data keeps hidden cells from holding on to FoodInfo objects
            // between openings.
            feedItem.SetData(null);
            feedItem.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Receives the remaining count of the selected food. At zero it moves the subscription and the
    /// icon to the next food from foodMng, and val becomes that food's remaining count. If there is
    /// no next food, lobbyControl keeps the empty one and the label shows zero.
    /// </summary>
    private void OnBagCountChange(int val)
    {
        if(val == 0)
        {
            var nextFood = LobbyMain.instance.foodMng.GetNextFoodInfo();
            if(nextFood != null)
            {
                mCurFoodInfo.BagCountChangeEvent -= OnBagCountChange;
                nextFood.BagCountChangeEvent += OnBagCountChange;
                mCurFoodInfo = nextFood;
                val = mCurFoodInfo.userProp.count - mCurFoodInfo.dropCount;
                InstanceMng.instance.resLoader.GetUITex(mCurFoodInfo.userProp.prop.icon, (path, obj, param) =>
                {
                    var tex = obj as Texture;
                    if (tex != null && texFeedBtn != null)
                    {
                        texFeedBtn.mainTexture = tex;
                    }
                });
            }
            LobbyMain.instance.lobbyControl.SetFeedState(mIsFeed, mCurFoodInfo);
        }
        FeedItem.UpdateFeedNum(val, labelFeedNum, spriteFeedNum);
    }


    public void OnClickUpDown()
    {
        // The UI stays locked under this key until UpDownEnd unlocks it with the same key when the
        // tpFunc tween finishes. Both strings must match, or the UI stays locked.
        UILocker.LockUI("OnClickUpDown");
        if (mIsDown)
        {
            // The fusion button is turned on before the bar expands and turned off only after it
            // has collapsed, so it stays visible for the whole animation in both directions.
            objBtnFusion.SetActive(true);
            objNew.SetActive(false);
            tpFunc.PlayForward();
        }
        else
        {
            objNew.SetActive(mHasNew);
            tpFunc.PlayReverse();
        }
        mIsDown = !mIsDown;
        // The arrow is hidden while the bar moves and shown again, flipped to match the new
        // direction, in UpDownEnd.
        spriteUpDown.gameObject.SetActive(false);
    }
    /// <summary>
    /// Registered in Awake as the tpFunc finish callback, so it runs at the end of both the forward
    /// and the reverse play.
    /// </summary>
    private void UpDownEnd()
    {
        spriteUpDown.gameObject.SetActive(true);
        spriteUpDown.flip = mIsDown ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
        if (mIsDown)
        {
            objBtnFusion.SetActive(false);
        }
        UILocker.UnlockUI("OnClickUpDown");
    }

    //打开岛屿
    public void OnClickIsland()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.ISLAND);
    }

    //打开合成
    public void OnClickMix()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.MIX);
    }

    //打开图鉴
    public void OnClickBook()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.BOOK);
    }

    public void OnClickRank()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.FUSION);
    }

    //打开设置面板
    public void OnClickSet()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.SET);
    }

    //打开成就
    public void OnClickAchieve()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.ACHIEVE);
    }

    /// <summary>
    /// Redraws the values that come from the user, then refreshes the unlock-gated hints: the mix
    /// hint needs level 9, the activity effect needs level 6, and the quest check runs every time.
    /// </summary>
    public void UpdateInfo()
    {
        OnMoneyChange(mUser.moneyValue);
        OnExpChange(mUser.expValue, mUser.expUpgradeValue);
        OnLevelChange(mUser.levelValue);

        //合成提示
        var mixAble = InstanceMng.instance.GetLogicModule<IMix>().CheckMixAble();
        var user = InstanceMng.instance.GetLogicModule<IUser>().user;
        if (mixAble && user.levelValue >= 9)
        {
            objNewMix.SetActive(true);
            mHasNew = true;
        }
        else
        {
            objNewMix.SetActive(false);
        }

        //活动
        if (mUser.level >= 6)
        {
            objEffActivity.SetActive(true);
            tsActivity.enabled = true;
            tpActivity.enabled = true;
        }
        else
        {
            objEffActivity.SetActive(false);
            tsActivity.enabled = false;
            tpActivity.enabled = false;
        }

        //任务提示
        CheckQuest();

        //首冲
        objBtnFirstRecharge.SetActive((InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeData.drawChargeState & PrivilegeData.DRAWCHARGESTATE_DRAWED) == 0);
    }

    /// <summary>
    /// Passes the quest-finished state to the stage and starts the looping quest guide when a quest
    /// is done. OnOpen also hooks it to the animal manager's produce event, because producing can
    /// finish quests.
    /// </summary>
    private void CheckQuest()
    {
        var finish = InstanceMng.instance.GetLogicModule<IQuest>().CheckFinished();
        LobbyMain.instance.stageMng.SetQuestFinished(finish);
        if (finish)
        {
            GuideHandlerBase.TriggerLoopGuide(GuideHandleEntry.Quest);
        }
    }

    void Awake()
    {
        labelSpeedUp.text = InstanceMng.instance.GetDesc(10006);
        GameObject obj = null;
        // All twelve cells are created hidden up front. The layout gives index i the position
        // ((i%4)*97, -(i/4)*107), so index 5 sits at (97, -107).
        mFeedItems = new FeedItem[12];
        FeedItem feedItem = null;
        for (int i = 0; i < mFeedItems.Length; i++)
        {
            obj = GameTool.Inst(pfFeedItem, tfFeedGroup);
            obj.name = string.Format("FeedItem{0}", i);
            obj.transform.localPosition = new Vector3((i % 4) * 97, (i / 4) * -107);
            obj.SetActive(false);
            feedItem = obj.GetComponent<FeedItem>();
            // Each cell gets this panel so a click on it can call back into SelectFood or the feed
            // flow.
            feedItem.Init(this);
            mFeedItems[i] = feedItem;
        }
        mUser = InstanceMng.instance.GetLogicModule<IUser>().user;
        mIsland = InstanceMng.instance.GetLogicModule<IIsland>().island;
        mUser.DiamondChangeEvent += OnDiamondChange;
        mUser.MoneyChangeEvent += OnMoneyChange;
        mUser.ExpChangeEvent += OnExpChange;

        //容量改变
        mIsland.CapacityChangeEvent += OnCapacityChange;
        // Hooks the end of the bar tween to UpDownEnd. This must be in place before the first
        // OnClickUpDown, or the UI lock is never released.
        EventDelegate.Add(tpFunc.onFinished, UpDownEnd);
    }

    /// <summary>
    /// Removes every event handler added in Awake so the long-lived User and Island objects stop
    /// calling a destroyed panel.
    /// </summary>
    void OnDestroy()
    {
        mUser.DiamondChangeEvent -= OnDiamondChange;
        mUser.MoneyChangeEvent -= OnMoneyChange;
        mUser.ExpChangeEvent -= OnExpChange;
        mIsland.CapacityChangeEvent -= OnCapacityChange;
    }

	private static System.Action th;
    protected override void OnOpen()
    {
        LobbyMain.instance.panelLobby = this;
        LobbyMain.instance.EnterLobby(true);
        // Drop-effect targets are converted into panel space by adding the left group's offset.
        // Slot 0 flies to the level label; slots 1 and 2 both fly to the storage icon.
        EffDrop.sTos[0] = labelLevel.transform.localPosition + tfLeft.localPosition;
        EffDrop.sTos[1] = tfStorage.localPosition + tfLeft.localPosition;
        EffDrop.sTos[2] = EffDrop.sTos[1];
        // Must run before the capacity display below, because it sets increment.
        StorePrivilege();
        OnDiamondChange(mUser.diamondValue);
        if (increment == 0)
        {
            OnCapacityChange(mIsland.grazeCountVaule, mIsland.capacityVaule);
        }
        else
        {
            // With a privilege bonus the progress bar uses the raised capacity. For example, base
            // 20 with increment 5 gives 25.
            var capacity = mIsland.capacityVaule + increment;
            OnCapacityChange(mIsland.grazeCountVaule, capacity);
        }
        UpdateInfo();
        LobbyMain.instance.animalMng.ProduceEvent += CheckQuest;

        // The main-panel data arrives asynchronously; OnInitMainPanel applies badges and stage
        // state when it comes back.
        InstanceMng.instance.GetLogicModule<ISystem>().InitMainPanel(OnInitMainPanel);
    }

    protected override void OnClose()
    {
        // Puts the function bar back to collapsed so the next open starts from the default layout.
        mIsDown = true;
        spriteUpDown.flip = UIBasicSprite.Flip.Nothing;
        // A positive amountPerDelta means the tween was last played forward, so it is snapped back
        // to the start.
        if (tpFunc.amountPerDelta > 0f)
        {
            tpFunc.ResetToBeginning();
        }
        objMailNum.SetActive(false);
        labelStorePrivilege.gameObject.SetActive(false);
        // Feed mode is switched off before ClearFeed, because ClearFeed reports mIsFeed to
        // lobbyControl.
        if (mIsFeed)
        {
            mIsFeed = false;
            ClearFeed();
        }
        mAnimal = null;
        mAnimalBrain = null;
        texAnimal.mainTexture = null;
        texProp.mainTexture = null;
        if (tpProduce.amountPerDelta > 0f)
        {
            tpProduce.ResetToBeginning();
        }
        else
        {   
            // A tween last played in reverse is only reset to factor 0, which is the hidden
            // position.
            tpProduce.tweenFactor = 0f;
        }
        LobbyMain.instance.animalMng.ProduceEvent -= CheckQuest;
        LobbyMain.instance.EnterLobby(false);
        LobbyMain.instance.panelLobby = null;
    }

    /// <summary>
    /// Shows the given animal in the produce panel and starts a refresh on every logic tick. When
    /// leave is true, dragging is allowed once the panel has slid in, and the panel closes on its
    /// own after 3.5 seconds. When leave is false, it stays open until LeaveProduce is called.
    /// </summary>
    public void EnterProduce(AnimalBrain animalBrain, bool leave = true)
    {
        mAnimalBrain = animalBrain;
        mAnimal = animalBrain.animal;
        labelAnimalName.text = mAnimal.GetName();
        labelPropName.text = GameTool.GetStringByLanguage(mAnimal.animalDef.producePropYouth.name);
        InstanceMng.instance.resLoader.GetUITex(mAnimal.animalDef.portrait, (path, obj, param) =>
        {
            var tex = obj as Texture;
            if(tex != null && texAnimal != null)
            {
                texAnimal.mainTexture = tex;
            }
        });
        InstanceMng.instance.resLoader.GetUITex(mAnimal.animalDef.producePropYouth.icon, (path, obj, param) =>
        {
            var tex = obj as Texture;
            if(tex != null && texProp != null)
            {
                texProp.mainTexture = tex;
            }
        });
        if (leave)
        {
			// Added as a one-shot handler, so it runs once when the slide-in finishes: it resets
			// the drag total and only then enables drag-to-close.
			EventDelegate.Add(tpProduce.onFinished, delegate
            {
                mTotalDelta = 0f;
                elDetail.onDrag = OnDragDetail;
            }, true);
        }
        tpProduce.PlayForward();
        // Cancels any UpdateAnimal or LeaveProduce still scheduled from an earlier animal, so a
        // new selection restarts the timers.
        CancelInvoke();
        InvokeRepeating("UpdateAnimal", 0f, LogicTime.DELTA_TIME_FLOAT);
        if (leave)
        {
            Invoke("LeaveProduce", 3.5f);
        }
    }

    /// <summary>
    /// Turns off drag handling, stops the refresh and any pending auto-leave, and slides the panel
    /// out.
    /// </summary>
    public void LeaveProduce()
    {
        elDetail.onDrag = null;
        CancelInvoke();
        tpProduce.PlayReverse();
    }

    /// <summary>
    /// Adds up vertical drag and closes once the total passes sDragDelta. With a 54 threshold,
    /// drags of 20, 20 and 20 reach 60 and close the panel. A downward drag lowers the total.
    /// </summary>
    private void OnDragDetail(GameObject go, Vector2 delta)
    {
        mTotalDelta += delta.y;
        if (mTotalDelta > sDragDelta)
        {
            LeaveProduce();
        }
    }

    /// <summary>
    /// Chooses one of three layouts: old (age bar full with no timer), child (growth progress
    /// toward the next age) or youth (production progress). The fills start gray and turn white
    /// only while the animal has calories and a stage is running.
    /// </summary>
    private void UpdateAnimal()
    {
        if(mAnimal == null)
        {
            return;
        }
        spriteNextAge.spriteName = "general_huangguanbianjiao";
        spriteAgeFore.color = Color.gray;
        spriteProduceFore.color = Color.gray;
        if (mAnimal == null || mAnimal.age == Animal.AGE_OLD)
        {
            labelAge.text = InstanceMng.instance.GetDesc(40017);
            objProduce.SetActive(false);
            objAge.SetActive(true);
            objQuicken.SetActive(false);
            objAgeFull.SetActive(true);
            sliderAge.value = 1;
            spriteAgeFore.color = Color.white;
            spriteNextAge.spriteName = "general_huangguanbianjiao";
            labelNextAge.text = InstanceMng.instance.GetDesc(40007);
            labelAgeTime.gameObject.SetActive(false);
        }
        else
        {
            objAgeFull.SetActive(false);
            if (mAnimal.age == Animal.AGE_CHILD)
            {
                labelAge.text = InstanceMng.instance.GetDesc(40015);
                objProduce.SetActive(false);
                objAge.SetActive(true);
                labelExpediteDiamond.text = mAnimal.GetExpediteGrowDiamond().ToString();
                spriteNextAge.spriteName = "general_chengsebianjiao";
                sliderAge.value = 1; 
                if (mAnimal.curCalories > 0)
                {
                    spriteAgeFore.color = Color.white;
                    labelNextAge.text = InstanceMng.instance.GetDesc(mAnimal.age == Animal.AGE_CHILD ? 40008 : 40009);
                    // Time left until the next age, in the same units as LogicTime.curTime. At or
                    // below DELTA_TIME_THRESHOLD the stage counts as complete: the timer and
                    // speed-up button are hidden and the slider stays at 1.
                    var leftTime = mAnimal.ageUpTimeNext - LogicTime.curTime.AsLong();
                    if (leftTime > LogicTime.DELTA_TIME_THRESHOLD)
                    {
                        labelAgeTime.gameObject.SetActive(true);
                        labelAgeTime.text = GameTool.TimeStringFromInt(leftTime);
                        // Fill is the elapsed share of the age stage. With a 600 duration and 150
                        // left, it is 1 - 150/600 = 0.75.
                        sliderAge.value = 1 - ((float)leftTime / (float)mAnimal.animalDef.GetAgeDuration(mAnimal.age));
                        objQuicken.SetActive(mAnimal.age == Animal.AGE_CHILD);
                    }
                    else
                    {
                        labelAgeTime.gameObject.SetActive(false);
                        objQuicken.SetActive(false);
                    }
                }
                else
                { 
                    labelNextAge.text = InstanceMng.instance.GetDesc(40012);
                    objQuicken.SetActive(false);
                    labelAgeTime.gameObject.SetActive(false);
                }
            }
            else
            {
                labelAge.text = InstanceMng.instance.GetDesc(40016);
                objProduce.SetActive(true);
                objAge.SetActive(false);
                labelExpediteDiamond.text = mAnimal.GetExpediteProduceDiamond().ToString();
                sliderProduce.value = 1;
                if (mAnimal.curCalories > 0)
                {
                    spriteProduceFore.color = Color.white;
                    labelProduce.text = InstanceMng.instance.GetDesc(40010);
                    var leftTime = mAnimal.produceTimeNext - LogicTime.curTime.AsLong();
                    if (leftTime > LogicTime.DELTA_TIME_THRESHOLD)
                    {
                        labelProduceTime.gameObject.SetActive(true);
                        labelProduceTime.text = GameTool.TimeStringFromInt(leftTime);
                        // The same elapsed-share formula, based on produceDuration. With a 300
                        // duration and 60 left, the fill is 0.8.
                        sliderProduce.value = 1 - ((float)leftTime / (float)mAnimal.animalDef.produceDuration);
                        objQuicken.SetActive(true);
                        objProduceFull.SetActive(false);
                    }
                    else
                    {
                        objQuicken.SetActive(false);
                        labelProduceTime.gameObject.SetActive(false);
                        objProduceFull.SetActive(true);
                    }
                }
                else
                {
                    labelProduce.text = InstanceMng.instance.GetDesc(40011);
                    objQuicken.SetActive(false);
                    labelProduceTime.gameObject.SetActive(false);
                    objProduceFull.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Asks before spending diamonds to speed up the shown animal: growth for a child, production
    /// for a youth. An old animal gets no dialog. The cost is checked again when the player
    /// confirms, and a shortfall opens the recharge popup.
    /// </summary>
    public void OnClickExpediteProduce()
    {
        if (mAnimal.age == Animal.AGE_CHILD)
        {
            PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40001), mAnimal.GetExpediteGrowDiamond()), obj =>
            {
                if (mUser.diamondValue >= mAnimal.GetExpediteGrowDiamond())
                {
                    InstanceMng.instance.GetLogicModule<IAnimal>().GrowUpByDiamond(mAnimal.id, OnExpedite);
                }
                else
                {
                    PopupMng.Show(UIState.RECHARGE);
                }
            });
        }
        else if (mAnimal.age == Animal.AGE_YOUTH)
        {
            PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40002), mAnimal.GetExpediteProduceDiamond()), obj =>
            {
                if (mUser.diamondValue >= mAnimal.GetExpediteProduceDiamond())
                {
                    InstanceMng.instance.GetLogicModule<IAnimal>().ProduceByDiamond(mAnimal, mAnimalBrain.strategy.OnProduce);
                }
                else
                {
                    PopupMng.Show(UIState.RECHARGE);
                }
            });
        }
    }
    /// <summary>
    /// Growth speed-up result: 0 refreshes the panel, and a diamond shortfall reported by the
    /// server opens recharge. Any other code is ignored.
    /// </summary>
    private void OnExpedite(int statusCode)
    {
        if (statusCode == 0)
        {
            UpdateAnimal();
        }
        else if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND)
        {
            PopupMng.Show(UIState.RECHARGE);
        }
    }

    /// <summary>
    /// Acts on the animal last passed to EnterProduce. After the server replies, it refreshes the
    /// panel and calls cb, whatever the status code.
    /// </summary>
    public void ExpediteGrowUp(AnimalBrain animalBrain, System.Action cb = null)
    {
        PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40001), mAnimal.GetExpediteGrowDiamond()), obj =>
        {
            if (mUser.diamondValue >= mAnimal.GetExpediteGrowDiamond())
            {
                InstanceMng.instance.GetLogicModule<IAnimal>().GrowUpByDiamond(mAnimal.id, statusCode => 
                {
                    UpdateAnimal();
                    if (cb != null)
                    {
                        cb();
                    }
                });
            }
            else
            {
                PopupMng.Show(UIState.RECHARGE);
            }
        });
    }

    /// <summary>
    /// Acts on the animal last passed to EnterProduce. It first passes the result to the brain's
    /// strategy, then refreshes the panel and calls cb.
    /// </summary>
    public void ExpediteProduce(AnimalBrain animalBrain, System.Action cb = null)
    {
        PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40002), mAnimal.GetExpediteProduceDiamond()), obj =>
        {
            if (mUser.diamondValue >= mAnimal.GetExpediteProduceDiamond())
            {
                InstanceMng.instance.GetLogicModule<IAnimal>().ProduceByDiamond(mAnimal, (statusCode, icon) => 
                {
                    mAnimalBrain.strategy.OnProduce(statusCode, icon);
                    UpdateAnimal();
                    if (cb != null)
                    {
                        cb();
                    }
                });
            }
            else
            {
                PopupMng.Show(UIState.RECHARGE);
            }
        });
    }

    private void StorePrivilege()
    {
        var level = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
        // The island free-room bonus for the player's privilege level. The "+N" label text is
        // updated only when the bonus is non-zero.
        increment = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_ISLAND_FREE_ROOM, level);
        if (increment == 0)
        {
            labelStorePrivilege.gameObject.SetActive(false);
        }
        else
        {
            labelStorePrivilege.text = string.Format("+" + increment);
        }
    }

    /// <summary>
    /// Applies the asynchronous main-panel data: guide, booth and shipping stage state, the
    /// returning-hunter animation, the mail count and the badges. Each badge also sets mHasNew,
    /// which ends up on objNew.
    /// </summary>
    private void OnInitMainPanel(MainPanelData data)
    {
        GuideHandlerBase.TriggerGuide();

        var info = InstanceMng.instance.uiInfo;
        LobbyMain.instance.stageMng.SetBoothDealed(data.hasBooth);

        // shippingLeave is a one-time flag. It skips the shipping effect on this open and is
        // cleared right after.
        if (!info.shippingLeave)
        {
            LobbyMain.instance.stageEffMng.effShipping.Show(data.shipping);
        }
        info.shippingLeave = false;

        LobbyMain.instance.stageEffMng.effTom.state = data.hunterState;
        switch (data.hunterState)
        {
            case MainPanelData.STATE_NULL:
            case MainPanelData.STATE_CD:
                LobbyMain.instance.stageMng.SetTomBack(false);
                break;
            case MainPanelData.STATE_READY:
                LobbyMain.instance.stageMng.SetTomBack(false);
                break;
            case MainPanelData.STATE_BACK:
                // On returning right after the hunter left, the return effect plays first, and the
                // hunter is marked back only when it ends. Otherwise the hunter is marked back at
                // once.
                if (info.tomLeave)
                {
                    info.tomLeave = false;
                    LobbyMain.instance.stageMng.SetTomBack(false);
                    LobbyMain.instance.stageEffMng.effTom.Play(delegate()
                    {
                        LobbyMain.instance.stageMng.SetTomBack(true);
                    });
                }
                else
                {
                    LobbyMain.instance.stageMng.SetTomBack(true);
                }
                break;
        }


        objMailNum.SetActive(data.mailCount > 0);
        // The displayed mail count is capped at 200, so 350 mails show as "200".
        labelMailNum.text = data.mailCount > 200 ? "200" : data.mailCount.ToString();
        effCheckin.SetActive(!data.checkin);

        var user = InstanceMng.instance.GetLogicModule<IUser>().user;
        if (data.animalIdLighted > 0)
        {
            objNewBook.SetActive(true);
            mHasNew = true;
        }
        else
        {
            objNewBook.SetActive(false);
        }
        // Only activity types 11 to 18 show the general-activity button, and the type is saved in
        // uiInfo for that screen to read.
        if (data.activityType >= 11 && data.activityType <= 18)
        {
            spriteGeneralActivity.gameObject.SetActive(true);
            InstanceMng.instance.uiInfo.activityType = data.activityType;
        }
        else
        {
            spriteGeneralActivity.gameObject.SetActive(false);
        }
        if (UIInfo.ShowMobile())
        {
            objMobileRecharge.SetActive(true);
        }
        else
        {
            objMobileRecharge.SetActive(false);
        }
        // The daily-gift highlight needs a pending gift and a user level of at least 4.
        if (data.haveDiaryGift && user.level >= 4)
        {
            objDailyLight.SetActive(true);
        }
        else
        {
            objDailyLight.SetActive(false);
        }
        if (data.achieve)
        {
            objNewAchieve.SetActive(true);
            mHasNew = true;
        }
        else
        {
            objNewAchieve.SetActive(false);
        }
        if (data.hasInvitation)
        {
            objHasInvitation.SetActive(true);
            mHasNew = true;
        }
        else
        {
            objHasInvitation.SetActive(false);
        }
        if (data.hasFusionResult)
        {
            objHasFusionResult.SetActive(true);
            mHasNew = true;
        }
        else
        {
            objHasFusionResult.SetActive(false);
        }
        objNew.SetActive(mHasNew);
    }

    void OnDiamondChange(long val)
    {
        labelDiamond.text = string.Format("{0}", val);
    }
    void OnMoneyChange(long val)
    {
        labelMoney.text = string.Format("{0}", val);
    }
    /// <summary>
    /// Fills the bar with exp/expUpgrade, so 30 of 120 gives 0.25. The label uses NGUI color markup
    /// to tint the current value. A zero expUpgrade makes a float infinity or NaN rather than an
    /// exception.
    /// </summary>
    void OnExpChange(int exp, int expUpgrade)
    {
        progressExp.value = (float)exp / (float)expUpgrade;
        labelExp.text = string.Format("[FFFE98]{0}[-] / {1}", exp, expUpgrade);
    }
    /// <summary>
    /// The level-reward button is hidden when nextLevel is 0, shown plain while the reward level is
    /// still ahead (level 10, next 15), and shown with its effect once the level is reached.
    /// </summary>
    void OnLevelChange(int val)
    {
        int nextLevel = InstanceMng.instance.GetLogicModule<ILevelReward>().nextLevel;
        if (nextLevel == 0)
        {
            objLevelReward.SetActive(false);
            effLevelReward.SetActive(false);
        }
        else if (nextLevel > val)
        {
            objLevelReward.SetActive(true);
            effLevelReward.SetActive(false);
        }
        else if (nextLevel <= val)
        {
            objLevelReward.SetActive(true);
            effLevelReward.SetActive(true);
        }
        labelLevel.text = val.ToString();
    }
    /// <summary>
    /// The bar uses the capacity passed in, which may include the privilege increment, while the
    /// text always shows the island's base capacity. Grazing 8 with base 20 and increment 5 gives a
    /// 0.32 fill and the label "8 / 20".
    /// </summary>
    void OnCapacityChange(int grazeCount, int capacity)
    {
        progressGraze.value = (float)grazeCount / (float)capacity;
        labelGraze.text = string.Format("{0} / {1}", grazeCount, mIsland.capacityVaule);
    }
}
