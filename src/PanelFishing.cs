/*
 * Runs the fishing activity screen. Opening it requests the activity data and the prop menu, and
 * their callbacks fill the labels, portraits, fragment progress and the equipped buff list. A cast
 * spends bait and sets an absolute wait deadline. Update then polls FishingTime until a random
 * bite window opens; clicking during that window requests the catch, and letting it lapse resets
 * the cycle. A slot-machine draw buys buffs with diamonds, and a time-shortening buff cuts the
 * wait. mData, the timestamps and the mCanFish and mCanClickBtn flags are shared by the click
 * handlers, the network callbacks and the timer.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PanelFishing : PanelLogic 
{
    public GameObject pfFishBuffItem;
    public GameObject pfFishRewardItem;
    public GameObject pfFishBuffMarketItem;
    public UIGrid gridBuffItem;
    public UIScrollView svBuff;
    public UIGrid gridRewardItem;
    public UIScrollView svRewardProp;
    public UIGrid gridBuffMarketItem;
    public UIScrollView svBuffMarketProp;

    public GameObject objExchangeFood;
    public UILabel labelActTime;                                                    //活动时长
    public UILabel labelFoodCount;
    public UILabel labelValue;
    public UILabel labelPropCount1;
    public UILabel labelPropCount2;
    public UICommonIcon texIcon1;
    public UICommonIcon texIcon2;

    public UILabel labelFragmentTarget;
    public UILabel labelGreenCount;       //碎片数值
    public UILabel labelRedCount;
    public GameObject objExchange;
    public UIButton btnFish;
    public UILabel labelFishing;
    public UILabel labelFishTime;
    public UILabel labelRewardTitle;    //奖励描述
    public UILabel labelWish;
    public UILabel labelDescribe;
    public UITexture texBackground;		//背景图
    public UITexture texAnimal;
    public SkeletonAnimation anmPlot;   //钓鱼时的特效
    public GameObject objReward;       //积分奖励界面
    public UILabel labelTitle;
    public UILabel labelRewardDes;
    public GameObject objBuff;			//buff界面
    public GameObject objEmpty;             //空容器
    public UILabel labelFragmentDes;
    public UILabel labelTimeDes;
    public UILabel labelFoodDes;
    public UILabel labelErnieDescribe;
    public UILabel labelErnieMoney;
    public UITexture texBuffAnimal00;
    public UITexture texBuffAnimal01;
    public UITexture texBuffAnimal02;
    public SkeletonAnimation anmRocker;
    public UISlotMachine slotMachine;
    public UITexture texErnieAnimal00;
    public UITexture texErnieAnimal01;
    public UILabel labelAddTime00;
    public UILabel labelAddTime01;
    public UILabel labelAddFragme00;
    public UILabel labelAddFragme01;
    public UILabel labelErnieValue;
    public GameObject objFoodMarket;   //钓饵集市
    public FishFoodMarketItem[] foodMarketItem;
    public GameObject objDrawSucceed;      //抽奖成功
    public GameObject objDrawAnimal;    //抽中动物
    public GameObject objDrawProp;      //获得道具
    public GameObject objShareBtn;
    public GameObject objFragment;  //是否显示碎片增加
    public GameObject objDrawBuff;  //是否显示抽到的buff
    public UITexture texCommon;
    public UITexture texBuff;
    public UILabel labelShare;
    public UILabel labelShareDes;
    public UILabel labelBuffValue;
    public UICommonIcon texRewardIcon;
    public UILabel labelFishReward;   
    public GameObject objPropFrom;      //道具出处
    public GameObject objBtn;
    public GameObject objBtnShare;
    public UICommonIcon[] propNums;     //要显示的道具
    public UIPropIcon[] texProps;       //道具
    public UILabel labelBtn;           //道具按钮文本
    public UILabel labelDesc;          //道具描述文本
    public UILabel labelPropShare;
    public UITexture texPropAnimal;

    /// <summary>
    /// Activity data cached by UpdateInfo; every handler that reads it relies on the Get request
    /// having returned first.
    /// </summary>
    private ClimbTowerData mData;
    /// <summary>
    /// Owned animal for the prop last opened in OnClickProp, or null when the player does not own
    /// it; OnClickPropAnimal branches on this value.
    /// </summary>
    private Animal mAnimal;
    private AnimalDef mAnimalDef;
    /// <summary>
    /// The prop icon currently enlarged by OnClickProp. It goes back to normal scale when another
    /// icon is picked or the popup closes.
    /// </summary>
    private Transform mTfProp;
    /// <summary>
    /// True from the moment a cast is sent until the result is requested or the bite window lapses.
    /// While it is true, the fish button asks for the catch result instead of casting again.
    /// </summary>
    private bool mCanFish;
    /// <summary>
    /// Absolute wait deadline in milliseconds on LogicTime's clock; zero means no cast is running,
    /// and Update only ticks the timer while it is positive.
    /// </summary>
    private long mFishTime;
    /// <summary>
    /// End of the bite window, set when the wait reaches zero and zeroed again by a result or by
    /// the reset in FishingTime.
    /// </summary>
    private long mFinishTime;
    /// <summary>
    /// Milliseconds taken off FISHING_WAIT_TIME, recomputed by ReduceTime from the equipped buffs.
    /// </summary>
    private long mReduceTime;
    /// <summary>
    /// Frame time accumulated in milliseconds, so the timer runs once per DELTA_TIME_THRESHOLD
    /// instead of every frame.
    /// </summary>
    private int mDeltaTime;
    /// <summary>
    /// Base wait before a bite, in milliseconds. A time buff of value 3 becomes 3 s in milliseconds
    /// through ReduceTime, which leaves a 5 s wait.
    /// </summary>
    public const int FISHING_WAIT_TIME = 8000;
    /// <summary>
    /// Counts successful catch results. OnClickOk shows a notice and resets the count when it
    /// reaches exactly ROLL_COUNT.
    /// </summary>
    private int mFishNum;       //抽奖次数
    /// <summary>
    /// Consecutive results whose first display entry is not TYPE_DEFAULT; a default result resets
    /// it, and OnClickOk shows a notice at 2.
    /// </summary>
    private int mFishFragment;  //抛钩获得的碎片个数
    /// <summary>
    /// Used both as the catch-count notice threshold and, in OnErnie, as the slot machine's spin
    /// count and the stop index for position 0.
    /// </summary>
    public const int ROLL_COUNT = 5; //抽奖转动次数

    /// <summary>
    /// Row pools. The Update*List methods reuse, grow and hide their entries instead of destroying
    /// them, and the close handlers clear their data.
    /// </summary>
    private List<FishBuffItem> mBuffItems = new List<FishBuffItem>();
    private List<FishRewardItem> mRewardItems = new List<FishRewardItem>();
    private List<FishBuffMarketItem> mBuffMarketItems = new List<FishBuffMarketItem>();

    #region 分享
    public void OnClickPropShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_QUEST;
        PopupMng.Show(UIState.SHARE);
    }
    #endregion

    #region 道具出处
    /// <summary>
    /// Finds which propNums icon was clicked and uses that same index into the fishing module's
    /// propMenu, so both must be in the same order. The matching texProps icon grows to 1.2 scale,
    /// the popup appears only for jewel props, and the buttons are then set from the prop's animal.
    /// </summary>
    public void OnClickProp(GameObject objProp)
    {
        int index = -1;
        for (int i = 0; i < propNums.Length; i++)
        {
            if (propNums[i].gameObject == objProp)
            {
                index = i;
                // Restores the previously enlarged icon so that only one icon stays highlighted.
                if (mTfProp)
                {
                    mTfProp.localScale = Vector3.one;
                }
                mTfProp = texProps[i].transform;
                mTfProp.localScale = Vector3.one * 1.2f;
                List<DropGroupItem> propMenus = InstanceMng.instance.GetLogicModule<IFishing>().propMenu;
                if (propMenus[index].prop.type == Prop.TYPE_JEWEL)
                {
                    objPropFrom.SetActive(true);
                }
                else
                {
                    objPropFrom.SetActive(false);
                }
            }
        }
        if (index != -1)
        {
            List<DropGroupItem> propMenus = InstanceMng.instance.GetLogicModule<IFishing>().propMenu;
            DropGroupItem propMenuItem = propMenus[index];
            // With no animal definition there is nothing to show, so the method returns without
            // touching the buttons or the portrait.
            if (InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(propMenuItem.prop.animalDefId) == null)
            {
                return;
            }
            objBtn.SetActive(true);
            bool isShareHidden = InstanceMng.instance.GetLogicModule<ISystem>().CheckFunctionHidden(ServerConfig.FUNCTION_SHARE);   //分享功能是否开启
            // With sharing hidden, the single action button is centred; otherwise the action and
            // share buttons sit side by side at −80 and +80.
            if (isShareHidden)
            {
                objBtnShare.SetActive(false);
                objBtn.transform.localPosition = Vector3.zero;
            }
            else
            {
                objBtnShare.SetActive(true);
                objBtn.transform.localPosition = new Vector3(-80, 0, 0);
            }
            // Reset on every call because the owned-and-placed case below moves the share button
            // to the centre.
            objBtnShare.transform.localPosition = new Vector3(80, 0, 0);
            mAnimal = InstanceMng.instance.GetLogicModule<IAnimal>().HasAnimal(propMenuItem.prop.animalDefId);
            // Three cases follow. Not owned: one label pair plus the action button. Stored:
            // another pair plus the action button. Any other state: no action button, the share
            // button centred, and only a description. OnClickPropAnimal relies on the button
            // existing only in the first two cases.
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
            mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(propMenuItem.prop.animalDefId);
            // The portrait loads asynchronously, so the callback checks both the texture and the
            // target for null before assigning.
            InstanceMng.instance.resLoader.GetUITex(mAnimalDef.portrait, (resPath, obj, param) =>
            {
                Texture texture = obj as Texture;
                if (texture != null && texPropAnimal != null)
                {
                    texPropAnimal.mainTexture = texture;
                }
            },null);
        }
    }

    public void OnClickPropAnimal()
    {
        // With no owned animal, switches to the screen that matches the definition's source;
        // sources not listed do nothing. With an owned animal, which can only be a stored one
        // because the button is hidden otherwise, it asks to unfreeze it.
        if (mAnimal == null)
        {
            switch (mAnimalDef.source)
            {
                case AnimalDef.SOURCE_MIX:              //孵化获得
                case AnimalDef.SOURCE_MIX_JEWEL:
                case AnimalDef.SOURCE_MIX_LIMIT:
                    InstanceMng.instance.uiInfo.mixAnimalDefId = mAnimalDef.id;
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
                    break;
                case AnimalDef.SOURCE_MARKET:             //商店获得
                case AnimalDef.SOURCE_MARKET_DIAMOND:
                case AnimalDef.SOURCE_DIAMOND_TWO:
                    InstanceMng.instance.uiInfo.marketAnimalDefId = mAnimalDef.id;
                    InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_ANIMAL;
                    InstanceMng.instance.uiMng.SetState(UIState.MARKET);
                    break;
                case AnimalDef.SOURCE_ACTIVITY:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ACTIVITY);
                    break;
                case AnimalDef.SOURCE_CHEST:              //宝箱获得
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.CHEST);
                    break;
                case AnimalDef.SOURCE_CATEGORY: //图鉴
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.BOOK);
                    break;
                case AnimalDef.SOURCE_FUSION: //祈福
                case AnimalDef.SOURCE_FUSION_LIMIT: //能量
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.FUSION);
                    break;
                case AnimalDef.SOURCE_SHIPPING: //通行证
                    // The shipping screen is opened for the main user's own id, which is written
                    // to uiInfo before the state change.
                    InstanceMng.instance.uiInfo.shippingUserId = User.mainUser.id;
                    InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.SHIPPING);
                    break;
                case AnimalDef.SOURCE_INVITATION:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ISLAND);
                    break;
                default:
                    break;
            }
        }
        else
        {
            //放生
            Island island = InstanceMng.instance.GetLogicModule<IIsland>().island;
            // Usable capacity is the island's base capacity plus the free-room increment for the
            // privilege level. With capacity 20 and increment 5, a grazing count of 24 allows the
            // unfreeze and 25 shows the full alert.
            int privilegeLV = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
            int iIncrement = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_ISLAND_FREE_ROOM, privilegeLV);
            int iCapacity = island.capacity + iIncrement;
            if (island.grazeCountVaule < iCapacity)
            {
                InstanceMng.instance.GetLogicModule<IAnimal>().Unfreeze(mAnimal.id, OnUnfreeze);
            }
            else
            {
                //动物已满
                PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004), InstanceMng.instance.GetDesc(50006), PopupMsgBox.DefaultPriority);
            }
        }
    }

    void OnUnfreeze(int statusCode)
    {
        // Only status 0 closes the source popup; any other code leaves it open without a message.
        if (statusCode == 0)
        {
            OnClickEmety();
        }
    }

    public void OnClickEmety()
    {
        // Clearing mTfProp stops the next OnClickProp from rescaling an icon that is already back
        // to normal.
        if (mTfProp)
        {
            mTfProp.localScale = Vector3.one;
            mTfProp = null;
        }
        objPropFrom.SetActive(false);
    }
    #endregion

    #region 抽奖成功界面
    /// <summary>
    /// 获得动物或者碎片
    /// </summary>
    public void OnClickOk()
    {
        // The counters are checked only after the result panel closes. The catch-count notice wins
        // over the two-in-a-row notice, and only the counter behind the shown notice is reset.
        objDrawSucceed.SetActive(false);
        // Because the test is an equality, the notice fires when the fifth result is closed, and
        // the counter then starts again from 0.
        if (mFishNum == ROLL_COUNT)
        {
            mFishNum = 0;
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(410017),delegate(object obj)
            {
            },null);
        }
        else if (mFishFragment == 2)
        {
            mFishFragment = 0;
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(410016), delegate(object obj) { }, null);
        }
    }

    public void OnCloseShare()
    {
        objDrawSucceed.SetActive(false);
    }
    
    #endregion

    #region 返回
    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }
    #endregion

    #region 奖励界面
    /// <summary>
    /// 奖励界面右按钮
    /// </summary>
    public void OnClickRule()
    {
        // mCanClickBtn is false from a successful cast until its result or timeout, so the side
        // panels cannot open in the middle of a cast.
        if (mCanClickBtn)
        {
            objReward.SetActive(true);
            UpdateRewardList(InstanceMng.instance.GetLogicModule<IFishing>().fishRewards);
        }
    }

    public void CloseRule()
    {
        // Rows are cleared and hidden but stay in mRewardItems, so the next UpdateRewardList
        // reuses them.
        objReward.SetActive(false);
        if (mRewardItems.Count != 0)
        {
            for (int i = 0; i < mRewardItems.Count; i++)
            {
                FishRewardItem rewardItem = mRewardItems[i];
                rewardItem.SetData(null);
                rewardItem.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region 钓饵集市
    /// <summary>
    /// 钓饵集市打开
    /// </summary>
    public void OnClickFood()
    {
        if (mCanClickBtn)
        {
            objFoodMarket.SetActive(true);
            UpdateFoodList();
        }
    }

    public void CloseFoodMarket()
    {
        objFoodMarket.SetActive(false);
        // The market slots are a fixed array; clearing their data leaves them in place for
        // UpdateFoodList to refill.
        for (int i = 0; i < foodMarketItem.Length; i++)
        {
            FishFoodMarketItem foodItem = foodMarketItem[i];
            foodItem.SetData(null);
        }
    }
    #endregion

    public void CloseExchangeFood()
    {
        objExchangeFood.SetActive(false);
    }
    

    #region 钓鱼BUFF界面
    public void OnClickBuff()
    {
        if (mCanClickBtn)
        {
            objBuff.SetActive(true);
            objEmpty.transform.localPosition = new Vector3(0, 90, 0);
            ShowErnieAdd();
        }
    }

    public void CloseBuff()
    {
        // Re-reads the equipped buffs and recomputes mReduceTime before hiding, so any change to
        // userBuffs while the panel was open affects the next cast's wait.
        UpdateBuffList();
        objBuff.SetActive(false);
        ReduceTime();
        if (mBuffMarketItems.Count != 0)
        {
            for (int i = 0; i < mBuffMarketItems.Count; i++)
            {
                FishBuffMarketItem marketItem = mBuffMarketItems[i];
                marketItem.SetData(null);
                marketItem.gameObject.SetActive(false);
            }
        }
    }
    #endregion
    
    #region 钓鱼
    /// <summary>
    /// Gates the side panels and the fragment exchange. OnFish clears it on a successful cast, and
    /// OnFishResult or the timeout reset in FishingTime sets it again.
    /// </summary>
    private bool mCanClickBtn = true;
    public void OnClickFish()
    {
        // During a cast, the click requests the catch result. mCanFish is cleared straight away so
        // another click cannot send a second request before the reply.
        if (mCanFish)
        {
            InstanceMng.instance.GetLogicModule<IFishing>().GetResult(OnFishResult);
            mCanFish = false;
        }
        else if (mData.record.value > 0 && !mCanFish)
        {
            // Both timestamps must be zero, so a new cast cannot start while a wait or a bite
            // window is still counting.
            if (mFishTime <= 0 && mFinishTime <= 0)
            {              
                anmPlot.renderer.enabled = true;
                // Plays the first clip once on track 0 and queues the second to loop after it,
                // before the cast request has been answered.
                anmPlot.state.SetAnimation(0, "shuaigan", false);
                anmPlot.state.AddAnimation(0, "diaoyu", true, 0);
                InstanceMng.instance.GetLogicModule<IFishing>().Fish(OnFish);
                mCanFish = true;
            }
        }
        else if(mData.record.value == 0 && !mCanFish)
        {

            // Remaining daily exchanges are limit − countDay. With limit 3 and one already used,
            // the prompt shows 2; with none left, the bait market opens instead.
            if(mData.activity.limit-mData.record.countDay>0)
            {
                labelValue.text = string.Format(InstanceMng.instance.GetDesc(410005), (mData.activity.limit - mData.record.countDay));
                objExchangeFood.SetActive(true);            
            }
            else
            {
                objFoodMarket.SetActive(true);
                UpdateFoodList();
            }
           
        }

    }

    void OnFish(int statusCode)
    {
        // On success, locks the fish button and the side panels, sets the deadline to now +
        // FISHING_WAIT_TIME − mReduceTime, refreshes the bait count and draws the first countdown
        // at once. ACTIVITY_NO_ITEM shows an alert whose confirm leaves the screen; other codes
        // are ignored.
        if (statusCode == 0)
        {
            anmPlot.renderer.enabled = true;
            btnFish.isEnabled = false;
            mCanClickBtn = false;
            mFishTime = 0;
            labelFishing.gameObject.SetActive(false);
            labelFishTime.gameObject.SetActive(true);
            long now = LogicTime.curTime.AsLong();
            mFishTime = now + FISHING_WAIT_TIME-mReduceTime;
            labelFoodCount.text = string.Format("x{0}", mData.record.value);
            FishingTime();
        }
        else if (statusCode == StatusCode.ACTIVITY_NO_ITEM)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), (obj) =>
            {
                InstanceMng.instance.uiMng.PopState();
            }, null);
        }
    }

    void OnFishResult(int statusCode)
    {
        // Ends the cast: hides the cast animation, reopens the panels, zeroes mFinishTime and
        // shows the prop result. mFishTime stays set, so the next timer tick finds the bite window
        // already over and resets without the missed-bite alert.
        if (statusCode == 0)
        {
            anmPlot.renderer.enabled = false;
            mCanClickBtn = true;
            mFinishTime = 0;
            objDrawSucceed.SetActive(true);
            objDrawAnimal.SetActive(false);
            objDrawProp.SetActive(true);
            objFragment.SetActive(false);
            objDrawBuff.SetActive(false);
            List<DisplayData> displayDatas = InstanceMng.instance.GetLogicModule<IFishing>().fishResult.displayDatas;
            labelBuffValue.text = string.Empty;
            texBuff.mainTexture = null;
            // Only the first display entry is checked. TYPE_DEFAULT shows the activity animal's
            // portrait and breaks the streak; any other type extends mFishFragment.
            if (displayDatas[0].type == DisplayData.TYPE_DEFAULT)
            {
                ShowAnimal(texBuff);
                mFishFragment = 0;
            }
            else
            {
                mFishFragment++;
            }
            texRewardIcon.SetCommonIcon(displayDatas[0]);
            // Equipped buffs, the wait reduction and the fragment progress are read again from the
            // module once the result has arrived.
            UpdateBuffList();
            ReduceTime();
            FragmentValue();
            mFishNum++;
        }
        else if (statusCode == StatusCode.ACTIVITY_NO_ITEM)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), (obj) =>
            {
                InstanceMng.instance.uiMng.PopState();
            }, null);
        }        
    }

    void FishingTime()
    {
        // Called from OnFish, then from Update while mFishTime is positive. Phase one counts down
        // the wait. At zero whole seconds a random bite window opens. Past the deadline it counts
        // that window down and resets the cast when it runs out.
        long deltaCD = mFishTime - LogicTime.curTime.AsLong();
        // Integer division truncates toward zero, so sec is 0 for anything less than a whole
        // second on either side of the deadline, and the branch below can run on more than one
        // tick.
        long sec = deltaCD / LogicTime.MILLISECOND_IN_SECONDS;
        // Shows minutes and seconds within the hour; for example, 75 s shows as 1 and 15.
        labelFishTime.text = string.Format(InstanceMng.instance.GetDesc(410011), (sec % 3600) / 60, sec % 60);
        if (sec == 0)
        {
            // Unity's integer Range excludes the upper bound, so the bite window lasts 3 to 10
            // whole seconds.
            long more = UnityEngine.Random.Range(3, 11);
            long now = LogicTime.curTime.AsLong();
            mFinishTime = now + more * LogicTime.MILLISECOND_IN_SECONDS;
            mCanFish = true;           
        }
        else if (sec < 0)
        {
            btnFish.isEnabled = true;
            long delta = mFinishTime - LogicTime.curTime.AsLong();
            long seconds = delta / LogicTime.MILLISECOND_IN_SECONDS;
            labelFishTime.text = string.Format(InstanceMng.instance.GetDesc(410012), (seconds % 3600) / 60, seconds % 60);
            // seconds turns negative one full second after mFinishTime. It also turns negative at
            // once when OnFishResult has zeroed mFinishTime, because delta is then minus the
            // current time.
            if (seconds < 0)
            {
                mFishTime = 0;
                labelFishing.gameObject.SetActive(true);
                labelFishTime.gameObject.SetActive(false);
                UpdateBuffList();
                // mCanFish still being true means the bite window passed without a pull, so the
                // missed-bite message appears; after a pulled result it is already false.
                if (mCanFish)
                {
                    PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(410015), delegate(object obj) { }, null);
                }
                anmPlot.renderer.enabled = false;
                mCanClickBtn = true;
                mFinishTime = 0;
                mCanFish = false;
            }
        }
    }
    #endregion
        
    #region 转盘
    /// <summary>
    /// 钓鱼转盘
    /// </summary>
    public void OnClickErnie()
    {
        // Refuses the draw with an alert when three buffs are already equipped. It sends the draw
        // when the local diamond balance covers the activity price, and otherwise opens recharge;
        // OnErnie handles the server's own status codes.
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        List<Buff> buffs = InstanceMng.instance.GetLogicModule<IFishing>().userBuffs;
        if (buffs.Count == 3)
        {
            //已经装备iBuff数量已满
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(410013), (obj) =>
            {
            }, null);
        }
        else if (user.diamondValue >= mData.activity.diamond)
        {          
            anmRocker.state.SetAnimation(0, "yaogan", false);
            InstanceMng.instance.GetLogicModule<IFishing>().DrawReward(OnErnie);
        }
        else
        {
            PopupMng.Show(UIState.RECHARGE);
            //钻石不足
        }
    }

    void OnErnie(int statusCode)
    {
        // Spins ROLL_COUNT times and stops at position − 1, so server positions 1, 2 and 3 map to
        // slot indexes 0, 1 and 2, while position 0 maps to index ROLL_COUNT. The result panel
        // waits for the Wait coroutine's fixed 6.9 s delay.
        if (statusCode == 0)
        {
            Buff ernieReward = InstanceMng.instance.GetLogicModule<IFishing>().ernieReward;
            int position = ernieReward.position;
            if (position == 0)
            {
                slotMachine.Roll(ROLL_COUNT, ROLL_COUNT);
            }
            else
            {
                slotMachine.Roll(ROLL_COUNT, position - 1);
            }
            StartCoroutine(Wait(6.9f));
        }
        else if (statusCode == StatusCode.STORAGE_PROP_FULL)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(410013), (obj) =>
            {

            }, null);
        }
        else if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND)
        {
            PopupMng.Show(UIState.RECHARGE);
        }
        else if (statusCode == StatusCode.ACTIVITY_NO_ITEM)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), (obj) =>
            {
                InstanceMng.instance.uiMng.PopState();
            }, null);
        } 
    }
    
    IEnumerator Wait(float waitTime)
    {
        // After the delay, shows the result panel with the buff section and refreshes the buff
        // market. A rate buff shows the activity portrait with a percentage, so value 20 gives
        // "20%". Other buffs load their own icon; a time buff shows seconds, such as "30s", and
        // any other buff leaves the value blank.
        yield return new WaitForSeconds(waitTime);
        objDrawSucceed.SetActive(true);
        objDrawAnimal.SetActive(false);
        objDrawProp.SetActive(true);
        objDrawBuff.SetActive(true);
        UpdateBuffMarketList();
        Buff ernieReward = InstanceMng.instance.GetLogicModule<IFishing>().ernieReward;
        // Cleared so that an earlier catch's reward icon does not stay on the buff result.
        texRewardIcon.SetCommonIcon(null);
        if (ernieReward.type == Buff.TYPE_REWARD_RATE_INCRECED)
        {
            objFragment.SetActive(true);
            ShowAnimal(texBuff);
            labelBuffValue.text = string.Format("{0}%", ernieReward.value);
        }
        else
        {
            objFragment.SetActive(false);
            InstanceMng.instance.resLoader.GetUITex(ernieReward.icon, (resPath, obj, param) =>
            {
                Texture texture = obj as Texture;
                if (texture != null && texBuff != null)
                {
                    texBuff.mainTexture = texture;
                }
            }, null, null);
            if (ernieReward.type == Buff.TYPE_SHIPPING_TIME_SHORTED)
            {
                labelBuffValue.text = string.Format("{0}s", ernieReward.value);
            }
            else
            {
                labelBuffValue.text = string.Empty;
            }
        }
    }
    #endregion
    
    #region 钓饵兑换
    public void ClickExchangeFood()
    {
        // Asks for the exchange price first. OnRequiredDiamond receives no status code and reads
        // the price from getDiamond.
        InstanceMng.instance.GetLogicModule<IFishing>().GetDiamondRequired(OnRequiredDiamond);
    }
    void OnRequiredDiamond()
    {
        int Diamond = InstanceMng.instance.GetLogicModule<IFishing>().getDiamond;       
        // A price above zero needs confirmation and a local balance check before the exchange; a
        // price of zero exchanges at once.
        if (Diamond > 0)
        {
            PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), Diamond), (obj) => 
            {              
                User user = InstanceMng.instance.GetLogicModule<IUser>().user;
                if (user.diamondValue >= Diamond)
                {
                    InstanceMng.instance.GetLogicModule<IFishing>().Exchange(OnExchangeFood);
                }
                else
                {
                    PopupMng.Show(UIState.RECHARGE);
                }
            }, null, null, null, PopupMsgBox.DefaultPriority);
        }
        else
        {
            InstanceMng.instance.GetLogicModule<IFishing>().Exchange(OnExchangeFood);
        }
    }
    void OnExchangeFood(int statusCode)
    {
        // On success, closes the prompt, shows a toast, refreshes the bait count and requests the
        // prop menu again so PropInfo redraws the requirement counts.
        if (statusCode == 0)
        {
            objExchangeFood.SetActive(false);
            PopupMsg.Show(InstanceMng.instance.GetDesc(410014));
            labelFoodCount.text = string.Format("x{0}", mData.record.value);
            InstanceMng.instance.GetLogicModule<IFishing>().GetMenu(PropInfo);
        }
        else if (statusCode == StatusCode.ACTIVITY_NO_ITEM)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), (obj) =>
            {
                InstanceMng.instance.uiMng.PopState();
            }, null);
        } 
    }
    #endregion

    #region 绿点碎片兑换
    public void ClickExchange()
    {
        // Blocked during a cast. HATCH_SHARE first claims the animal from the server and shows it
        // on success. HATCH_SHARE_DRAW only shows the panel, and its server draw happens later
        // through OnClickShare.
        if (mCanClickBtn)
        {
            if (mData.activity.subType == ActivityItem.HATCH_SHARE)
            {
                InstanceMng.instance.GetLogicModule<IFishing>().DrawAnimal(OnExchangeFragment);
            }
            else if (mData.activity.subType == ActivityItem.HATCH_SHARE_DRAW)
            {
                DrawAnimal();
            }
        }
    }
    void OnExchangeFragment(int statusCode)
    {
        // Success shows the animal and redraws the fragment progress. ACTIVITY_NO_ITEM leaves the
        // screen after its alert, and the already-drawn and target-not-reached codes only show a
        // toast.
        if (statusCode == 0)
        {
            DrawAnimal();
            FragmentValue();//碎片全部兑换完毕
        }
        else if (statusCode == StatusCode.ACTIVITY_NO_ITEM)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), (obj) =>
            {
                InstanceMng.instance.uiMng.PopState();
            }, null);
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

    
    public void OnClickShare()
    {
        // For HATCH_SHARE, the draw has already happened in ClickExchange, so it only opens
        // sharing. For HATCH_SHARE_DRAW, it performs the draw first and opens sharing from
        // OnShareDraw only on success.
        if (mData.activity.subType == ActivityItem.HATCH_SHARE)
        {
            InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_HATCH;
            PopupMng.Show(UIState.SHARE);
        }
        else if (mData.activity.subType == ActivityItem.HATCH_SHARE_DRAW)
        {
            InstanceMng.instance.GetLogicModule<IFishing>().DrawAnimal(OnShareDraw);
        }
    }

    void OnShareDraw(int statuscode)
    {
        if (statuscode == 0)
        {
            InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_HATCH;
            PopupMng.Show(UIState.SHARE);
            objDrawSucceed.SetActive(false);
            FragmentValue();//碎片全部兑换完毕
        }
        else if (statuscode == StatusCode.ACTIVITY_NO_ITEM)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), (obj) =>
            {
                InstanceMng.instance.uiMng.PopState();
            }, null);
        }
        else if (statuscode == StatusCode.ACTIVITY_REWARD_DRAWED)
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(350025));
        }
        else if (statuscode == StatusCode.NOT_GET_TARGET)
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(370015));
        }
    }
    #endregion

    #region 周期回调
    void Update()
    {
        // Once the accumulated time passes the threshold, the counter goes back to 0 and drops the
        // excess; the timer is ticked only while a cast deadline is set.
        mDeltaTime += (int)(Time.deltaTime * LogicTime.MILLISECOND_IN_SECONDS);
        if (mDeltaTime > LogicTime.DELTA_TIME_THRESHOLD)
        {
            if (mFishTime > 0)
            {
                FishingTime();
            }
            mDeltaTime = 0;
        }
    }
    #endregion

    #region 生命周期

    void Awake()
    {
        labelFishing.text = InstanceMng.instance.GetDesc((int)DESC.STR_FISHING_01);
        labelRewardTitle.text = InstanceMng.instance.GetDesc((int)DESC.STR_FISHING_02);
        labelWish.text = InstanceMng.instance.GetDesc((int)DESC.STR_FISHING_03);
        labelDescribe.text = InstanceMng.instance.GetDesc((int)DESC.STR_FISHING_04);
        labelFragmentDes.text = InstanceMng.instance.GetDesc((int)DESC.STR_FISHING_06);
        labelTimeDes.text = InstanceMng.instance.GetDesc((int)DESC.STR_FISHING_07);
        labelFoodDes.text = InstanceMng.instance.GetDesc((int)DESC.STR_FISHING_08);
        labelErnieDescribe.text = InstanceMng.instance.GetDesc((int)DESC.STR_FISHING_09);
        labelPropShare.text = InstanceMng.instance.GetDesc((int)DESC.STR_QUEST_7);
        labelFishReward.text = InstanceMng.instance.GetDesc((int)DESC.STR_FISHING_18);
    }

    protected override void OnOpen()
    {
        // Hides the cast animation and sends both requests; the screen content arrives through
        // UpdateInfo and PropInfo in whichever order the replies come back.
        anmPlot.renderer.enabled = false;
        InstanceMng.instance.GetLogicModule<IFishing>().Get(UpdateInfo);
        InstanceMng.instance.GetLogicModule<IFishing>().GetMenu(PropInfo);
    }

    protected override void OnClose()
    {
        // Rows are cleared and hidden but kept in mBuffItems for UpdateBuffList to reuse on the
        // next open.
        if (mBuffItems.Count != 0)
        {
            for (int i = 0; i < mBuffItems.Count; i++)
            {
                FishBuffItem buffItem = mBuffItems[i];
                buffItem.SetData(null);
                buffItem.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region 界面更新
    public void UpdateInfo()
    {
        // Caches the activity data and redraws everything derived from it: the dates, description,
        // slot price, background, bait count, target, four portraits, buff list, fragment progress
        // and wait reduction.
        mData = InstanceMng.instance.GetLogicModule<IFishing>().fishingData;
        // Start and end times go through time_t to DateTime and are shown as year-month-day
        // without zero padding.
        time_t beginTime = new time_t(mData.activity.startTime);
        System.DateTime dt = beginTime.dTime;
        time_t endTime = new time_t(mData.activity.endTime);
        System.DateTime dtendTime = endTime.dTime;
        //活动时长
        labelActTime.text =string.Format("{0}-{1}-{2} —— {3}-{4}-{5}",dt.Year,dt.Month,dt.Day,dtendTime.Year,dtendTime.Month,dtendTime.Day);
        labelRewardDes.text = GameTool.GetStringByLanguage(mData.activity.description);
        labelErnieValue.text = mData.activity.diamond.ToString();
        // The background texture request also passes the activity's md5 value, unlike the other
        // texture loads here.
        InstanceMng.instance.resLoader.GetUITex(mData.activity.icon, (resPath, obj, param) =>
        {
            Texture texture = obj as Texture;
            if (texture != null && texBackground != null)
            {
                texBackground.mainTexture = texture;
            }
        }, null, mData.activity.md5);
        labelFoodCount.text = string.Format("x{0}", mData.record.value);
        labelFragmentTarget.text = string.Format("/" + mData.activity.target);//碎片数量
        ShowAnimal(texAnimal);        
        ShowAnimal(texBuffAnimal00);
        ShowAnimal(texBuffAnimal01);
        ShowAnimal(texBuffAnimal02);
        UpdateBuffList();
        FragmentValue();
        ReduceTime();
    }

    void FragmentValue()
    {
        // Below the target, the total goes to the red label and the exchange button hides; at or
        // above it, the total goes to the green label and the button appears. With a target of 10,
        // a total of 9 shows a red "9", and 10 shows a green "10" with the button.
        if (mData.record.countTotal < mData.activity.target)
        {                   
            labelRedCount.text = mData.record.countTotal.ToString();
            labelGreenCount.text = string.Empty;
            objExchange.SetActive(false);
            
        }
        else
        {            
            labelGreenCount.text = mData.record.countTotal.ToString();
            labelRedCount.text = string.Empty;
            objExchange.SetActive(true);
        }        
    }

    void ReduceTime()
    {
        // Resets the value, then assigns it rather than adding, so with several time buffs
        // equipped the last one in userBuffs decides. Its value in seconds times
        // MILLISECOND_IN_SECONDS gives the milliseconds that OnFish subtracts.
        List<Buff> buffs = InstanceMng.instance.GetLogicModule<IFishing>().userBuffs;
        mReduceTime = 0;
        if (buffs.Count != 0)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i].type == Buff.TYPE_SHIPPING_TIME_SHORTED)
                {
                    mReduceTime = buffs[i].value*LogicTime.MILLISECOND_IN_SECONDS;                    
                }
            }
        }
        else
        {
            mReduceTime = 0;
        }        
    }

    void ShowErnieAdd()
    {
        // Splits the buff catalogue into time buffs and rate buffs, sorts each by value ascending,
        // and labels the two smallest of each. buffData must therefore hold at least two of each
        // type; other types are ignored.
        List<Buff> buffDatas = InstanceMng.instance.GetLogicModule<IFishing>().buffData;
        ShowAnimal(texErnieAnimal00);
        ShowAnimal(texErnieAnimal01);
        List<Buff> buffTime = new List<Buff>();
        List<Buff> buffAnimals = new List<Buff>();
        for (int i = 0; i < buffDatas.Count; i++)
        {
            if (buffDatas[i].type == Buff.TYPE_SHIPPING_TIME_SHORTED)
            {
                buffTime.Add(buffDatas[i]);
            }
            else if (buffDatas[i].type == Buff.TYPE_REWARD_RATE_INCRECED)
            {
                buffAnimals.Add(buffDatas[i]);
            }
        }
        //排序规则：时间道具按照time升序排序，碎片道具按照概率升序排序
        buffTime.Sort((Buff x, Buff y) =>
        {
            return x.value.CompareTo(y.value);
        });
        buffAnimals.Sort((Buff x, Buff y) =>
        {
            return x.value.CompareTo(y.value);
        });

        labelAddTime00.text = string.Format("{0}s", buffTime[0].value);
        labelAddTime01.text = string.Format("{0}s", buffTime[1].value);
        labelAddFragme00.text = string.Format("{0}%", buffAnimals[0].value);
        labelAddFragme01.text = string.Format("{0}%", buffAnimals[1].value);
        UpdateBuffMarketList();
        
    }

    void ShowAnimal(UITexture animalTex)
    {
        // Every call loads the same activity animal's portrait; the definition is used without a
        // null check, so it must exist.
        AnimalDef def = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.activity.animalDefId);
        InstanceMng.instance.resLoader.GetUITex(def.portrait, (resPath, obj, param) =>
        {
            Texture texture = obj as Texture;
            if (texture != null && animalTex != null)
            {
                animalTex.mainTexture = texture;
            }
        }, null);
    }

    void PropInfo()
    {
        // Only the first two menu entries are shown, in the two fixed slots, and a prop the player
        // lacks counts as 0 owned. When enough is owned, the whole "owned/required" text uses one
        // colour tag; when short, the owned count gets a separate tag, so required 5 and owned 3
        // shows a marked "3" followed by "/5".
        texIcon1.gameObject.SetActive(false);
        texIcon2.gameObject.SetActive(false);
        labelPropCount1.text = string.Empty;
        labelPropCount2.text = string.Empty;
        List<DropGroupItem> propMenus = InstanceMng.instance.GetLogicModule<IFishing>().propMenu;
        for (int i = 0; i < propMenus.Count; i++)
        {
            if (i == 0)
            {
                UserProp prop = InstanceMng.instance.GetLogicModule<IProp>().GetProp(propMenus[i].prop.id);
                texIcon1.SetCommonIcon(propMenus[i].displayData);
                texIcon1.gameObject.SetActive(true);
                if (prop != null)
                {
                    if (propMenus[i].count <= prop.count)
                    {
                        labelPropCount1.text = string.Format("[1C5121]{0}/{1}[-]", prop.count, propMenus[i].count);
                    }
                    else
                    {
                        labelPropCount1.text = string.Format("[FF0123]{0}[-][1C5121]/{1}[-]", prop.count, propMenus[i].count);
                    }                    
                }
                else
                {
                    labelPropCount1.text = string.Format("[FF0123]{0}[-][1C5121]/{1}[-]", 0, propMenus[i].count);
                }
            }
            else if (i == 1)
            {
                UserProp prop = InstanceMng.instance.GetLogicModule<IProp>().GetProp(propMenus[i].prop.id);
                texIcon2.SetCommonIcon(propMenus[i].displayData);
                texIcon2.gameObject.SetActive(true);
                if (prop != null)
                {
                    if (propMenus[i].count <= prop.count)
                    {
                        labelPropCount2.text = string.Format("[1C5121]{0}/{1}[-]", prop.count, propMenus[i].count);
                    }
                    else
                    {
                        labelPropCount2.text = string.Format("[FF0123]{0}[-][1C5121]/{1}[-]", prop.count, propMenus[i].count);
                    } 
                }
                else
                {
                    labelPropCount2.text = string.Format("[FF0123]{0}[-][1C5121]/{1}[-]", 0, propMenus[i].count);
                }
            }
        }
    }
    
      

    void DrawAnimal()
    {
        // Shows the animal result and hides the share button when sharing is switched off; the
        // button caption depends on the activity subtype.
        objDrawSucceed.SetActive(true);
        objDrawAnimal.SetActive(true);
        objDrawProp.SetActive(false);
        bool isShareHidden = InstanceMng.instance.GetLogicModule<ISystem>().CheckFunctionHidden(ServerConfig.FUNCTION_SHARE);   //分享功能是否开启
        objShareBtn.SetActive(!isShareHidden);
        labelShareDes.text = GameTool.GetStringByLanguage(mData.activity.information);
        ShowAnimal(texCommon);
        if (mData.activity.subType == ActivityItem.HATCH_SHARE)
        {
            labelShare.text = InstanceMng.instance.GetDesc(40019);
        }
        else if (mData.activity.subType == ActivityItem.HATCH_SHARE_DRAW)
        {
            labelShare.text = InstanceMng.instance.GetDesc(390007);
        }        
    }

    void DrawProp()
    {
        objDrawSucceed.SetActive(true);
    }
   
    public void UpdateBuffList()
    {
        // Reuses and shows pooled rows and instantiates new ones under the grid, named by index as
        // in FishBuffItem003. It then hides the extras, asks the grid to reposition, resets the
        // scroll view and unloads unused assets.
        List<Buff> buffItems = InstanceMng.instance.GetLogicModule<IFishing>().userBuffs;
        for (int i = 0; i < buffItems.Count; i++)
        {
            FishBuffItem buffItem = null;
            if (i < mBuffItems.Count)
            {
                buffItem = mBuffItems[i];
                buffItem.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfFishBuffItem, gridBuffItem.transform);
                buffItem = go.GetComponent<FishBuffItem>();
                buffItem.name = string.Format("FishBuffItem{0:000}", i);
                mBuffItems.Add(buffItem);
            }
            buffItem.SetData(buffItems[i]);
        }
        for (int i = buffItems.Count; i < mBuffItems.Count; i++)
        {
            mBuffItems[i].gameObject.SetActive(false);
        }
        gridBuffItem.repositionNow = true;
        svBuff.ResetPosition();
        Resources.UnloadUnusedAssets();
    }

    public void UpdateRewardList(List<DropGroupItem> reward)
    {
        // The same pooling as UpdateBuffList, applied to the reward list that is passed in; rows
        // beyond its length are hidden.
        for (int i = 0; i < reward.Count; i++)
        {
            FishRewardItem rewardItem = null;
            if (i < mRewardItems.Count)
            {
                rewardItem = mRewardItems[i];
                rewardItem.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfFishRewardItem, gridRewardItem.transform);
                rewardItem = go.GetComponent<FishRewardItem>();
                rewardItem.name = string.Format("FishRewardItem{0:000}", i);
                mRewardItems.Add(rewardItem);
            }
            rewardItem.SetData(reward[i]);
        }
        for (int i = reward.Count; i < mRewardItems.Count; i++)
        {
            mRewardItems[i].gameObject.SetActive(false);
        }
        gridRewardItem.repositionNow = true;
        svRewardProp.ResetPosition();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 更新Buff市场
    /// </summary>
    public void UpdateBuffMarketList()
    {
        // Sorts the list returned by buffData in place, by type ascending and then by price
        // descending. Within one type, buffs costing 50 and 20 diamonds appear as 50 first.
        List<Buff> buffItems = InstanceMng.instance.GetLogicModule<IFishing>().buffData;
        buffItems.Sort((left, right) =>
        {
            int compare = left.type.CompareTo(right.type);
            if (compare != 0)
            {
                return compare;
            }
            return right.diamond.CompareTo(left.diamond);
        });
        for (int i = 0; i < buffItems.Count; i++)
        {
            FishBuffMarketItem buffItem = null;
            if (i < mBuffMarketItems.Count)
            {
                buffItem = mBuffMarketItems[i];
                buffItem.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfFishBuffMarketItem, gridBuffMarketItem.transform);
                buffItem = go.GetComponent<FishBuffMarketItem>();
                // Only newly created rows get Init(this); reused rows keep the panel they were
                // given then.
                buffItem.Init(this);
                buffItem.name = string.Format("FishBuffMarketItem{0:000}", i);
                mBuffMarketItems.Add(buffItem);
            }
            buffItem.SetData(buffItems[i]);
        }
        for (int i = buffItems.Count; i < mBuffMarketItems.Count; i++)
        {
            mBuffMarketItems[i].gameObject.SetActive(false);
        }
        gridBuffMarketItem.repositionNow = true;
        svBuffMarketProp.ResetPosition();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 更新钓像集市
    /// </summary>
    void UpdateFoodList()
    {
        // Sorts the fish foods by currency ascending and fills the fixed foodMarketItem slots in
        // that order. The list must therefore hold at least as many entries as there are slots;
        // Init runs on every refresh.
        List<SpecialMarket> foods = InstanceMng.instance.GetLogicModule<ISpecialMarket>().fishFood;
        //按钻石消耗排升序序
        foods.Sort((SpecialMarket x, SpecialMarket y) =>
        {
            return x.currency.CompareTo(y.currency);
        });
        for (int i = 0; i < foodMarketItem.Length; i++)
        {
            FishFoodMarketItem marketItem= foodMarketItem[i];
            marketItem.Init(this);
            marketItem.SetData(foods[i]);
        }        
    }
    #endregion
}
