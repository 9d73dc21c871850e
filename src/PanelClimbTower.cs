using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen logic for the climb tower activity. UpdataInfo pulls the activity data from the
/// IClimbTower module and redraws the stairs, power, market and timer. The click handlers open
/// sub-popups and send requests. The callbacks read each status code and either refresh the screen
/// or show an alert or the recharge screen.
/// </summary>
public class PanelClimbTower : PanelLogic
{
    #region GameObject
    /// <summary>
    /// Root of the activity screen. UpdataInfo shows it once climb tower data exists and hides it
    /// when the data is null.
    /// </summary>
    public GameObject objBackGroup;

    /// <summary>
    /// Scene slots for the floors. UpdateStairList binds the type-1 activity items to these in
    /// order, so mStairItems[i] is the StairItem on objStairItem[i], and OnClickProp relies on that
    /// shared index.
    /// </summary>
    public GameObject[] objStairItem;
    /// <summary>
    /// Scene slots for the discount market entries, filled by index from record.relativeItemIds;
    /// slots past that count are hidden.
    /// </summary>
    public GameObject[] objMarket;
    public GameObject pfCTRankItem;
    public GameObject objMain;
    public GameObject objVice;
    public GameObject objRanks;
    public GameObject objRankList;
    public GameObject objActivityExplain;
    public GameObject objRankExplain;
    public GameObject objBuyPower;
    public GameObject objSubmit;
    public GameObject objRewards;
    public GameObject objDiscount;
    public GameObject objAddPower;
    #endregion

    #region UI
    public UIScrollView svUser;
    public UIGrid gridItem;

    public UILabel labelActivityTitle;
    public UILabel labelActivityTime;
    public UILabel labelActivityDescription;
    public UILabel labelActivityRanks;
    public UILabel labelActivityStart;
    public UILabel labelActivityMyName;
    public UILabel labelActivityMyRanks;
    public UILabel labelActivityMyLayer;
    public UILabel labelActivityExplainTitle;
    public UILabel labelActivityExplain;
    public UILabel labelRankExplainTitle;
    public UILabel labelRankExplain;

    public UISprite spriteActivityCrown;

    public UITexture texMainBg;
    public UITexture texViceGg;

    public UILabel labelBuyPowerTitle;
    public UILabel labelBuyPowerSpend;
    public UILabel labelBuyPowerPower;
    public UILabel labelBuyPowerMoney;
    public UILabel labelBuyPowerCount;
    public UILabel labelBuyPowerSubmit;
    public UILabel labelBuyPowerClose;

    public UILabel labelDiscountTitle;
    public UILabel labelDiscountDescription;
    public UILabel labelDiscountOriginal;
    public UILabel labelDiscountCurrent;
    public UILabel labelDiscountBuy;
    public UILabel labelDiscountCount;
    public UILabel labelDiscountClose;
    public UIPropIcon texDiscountProp;
    public UITexture texDiscountAnimal;

    public UILabel labelSubmitDescription;
    public UILabel labelSubmitCount;
    public UILabel labelSubmit;
    public UILabel labelSubmitClose;
    public UIPropIcon texSubmitProp;

    public UILabel labelRewardsTitle;
    public UILabel labelRewardsDescription;
    public UILabel labelRewardsOK;
    public UISprite spriteRewardsCommon;
    public UIPropIcon texRewardsProp;
    public UITexture TexRewardsAnimal;

    public UISprite spriteBottom;
    public UISprite spriteBottomIcon;
    public UITexture texUser;

    public UIButton btnBuyPower;
    public UIButton btnGoahead;

    public UILabel labelPower;
    public UILabel labelPowerRecover;
    public UILabel labelAccumulative;
    public UILabel labelBuyPower;
    public UILabel labelAdvance;
    public UILabel labelNoAdvance;

    public GameObject objPropFrom;
    public GameObject objBtn;
    public UILabel labelBtn;
    public UILabel labelDesc;
    public UITexture texAnimal;
     
    #endregion


    #region Member
    /// <summary>
    /// Seconds a +/- button must be held before auto-repeat starts (see Update).
    /// </summary>
    private const float ADD_READY = 0.5f;
    /// <summary>
    /// Seconds between repeated steps once auto-repeat has started.
    /// </summary>
    private const float ADD_INTERVAL = 0.1f;

    /// <summary>
    /// Number of power units to buy. It is reset to 1 when the buy popup opens and by UpdataInfo.
    /// UpdatePowerInfo clamps it so record.value plus this count stays at or below 9999.
    /// </summary>
    private int mAddCount = 0;

    /// <summary>
    /// Pooled rank rows. They grow on demand in UpdateRankList and are hidden rather than
    /// destroyed.
    /// </summary>
    private List<CTRankItem> mItems = new List<CTRankItem>();
    /// <summary>
    /// StairItem components bound to objStairItem in order; OnClose clears and hides them for
    /// reuse.
    /// </summary>
    private List<StairItem> mStairItems = new List<StairItem>();

    /// <summary>
    /// countTotal % 7, set in UpdateStairList. SelectItem and OnClickGoahead use it together with
    /// record.drawState to decide which floors show as passed.
    /// </summary>
    private int mFloorInCycle = 0;

    /// <summary>
    /// Index passed to IClimbTower.Buy for the discount currently on screen; DrawDiscountMarket
    /// sets it.
    /// </summary>
    private int mIndex = 0;
    /// <summary>
    /// Discount shown in the discount popup text and in the close confirmation; DrawDiscountMarket
    /// computes it.
    /// </summary>
    private float mDiscount = 0f;

    /// <summary>
    /// Id of the activity item shown in the discount popup, sent with mIndex by
    /// OnClickBuyOfDiscount.
    /// </summary>
    private long mActivityId = 0;
    /// <summary>
    /// Icon of the last vice background requested, so UpdateStairList starts a new texture load
    /// only when a type-0 item carries a different icon.
    /// </summary>
    private string bgIcon = String.Empty;

    /// <summary>
    /// Snapshot of IClimbTower.climbTowerData. UpdataInfo and OnBuyOfDiscount refresh it, and most
    /// handlers read activity.endTime and record values from it.
    /// </summary>
    private ClimbTowerData mClimbTowerData = null;
    private List<UserRank> mRanks;
    private UserRank myselfRank;
    private User mUser;
    /// <summary>
    /// Floor the next submit targets. SelectItem sets it, and OnClickGoahead, OnClickSubmit,
    /// OnGetRequiredDiamond, OnSubmit and DrawRewards read it.
    /// </summary>
    private ActivityItem mSelectStair;
    /// <summary>
    /// The player's copy of the animal from the floor last tapped in OnClickProp, or null if the
    /// player has none; OnClickAnimal branches on it.
    /// </summary>
    private Animal mAnimal;
    private AnimalDef mAnimalDef;
    /// <summary>
    /// True while the diamond balance covers one more unit of power; OnClickAddPower refuses to
    /// increment when it is false.
    /// </summary>
    private bool mEnough = true;

    /// <summary>
    /// CTMarketItem components bound to objMarket by index, rebuilt on every UpdateMarketList.
    /// </summary>
    private List<CTMarketItem> mMarketItem = new List<CTMarketItem>();

    /// <summary>
    /// Hold-to-repeat state driven from Update. mChangePower is set while a +/- button is held, and
    /// mChangeBegin becomes true once the ADD_READY delay has passed.
    /// </summary>
    private bool mChangeBegin = false;
    private bool mChangePower = false;
    private bool mAdd = false;
    /// <summary>
    /// Seconds accumulated since the last hold-repeat step or since the hold began; OnChangeEnd and
    /// each step reset it.
    /// </summary>
    private float mDeltaTime = 0f;
    #endregion

    #region UI
    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickRankList()
    {        
        // Once the activity end time is reached, this alert is shown instead of the action and
        // closing it pops the whole screen state. The same check guards the other entry points
        // below.
        if (LogicTime.curTime.AsLong() >= mClimbTowerData.activity.endTime)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), InstanceMng.instance.GetDesc(10001), obj =>
            {
                InstanceMng.instance.uiMng.PopState();
            });
        }
        else
        {
            // The rank request is asynchronous. UpdateRankInfo fills the list when the module
            // calls back, while the panel is shown right away.
            InstanceMng.instance.GetLogicModule<IClimbTower>().ListRanks(UpdateRankInfo);
            objRankList.SetActive(true);
        }
    }

    public void OnClickCloseRankList()
    {
        objRankList.SetActive(false);
    }

    public void OnClickEnter()
    {
        if (LogicTime.curTime.AsLong() >= mClimbTowerData.activity.endTime)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), InstanceMng.instance.GetDesc(10001), obj =>
            {
                InstanceMng.instance.uiMng.PopState();
            });
        }
        else
        {
            // Switches from the activity summary to the stair view; OnClickCloseEnter reverses it.
            objMain.SetActive(false);
            objVice.SetActive(true);
        }
    }

    public void OnClickCloseEnter()
    {
        objMain.SetActive(true);
        objVice.SetActive(false);
    }

    public void OnClickActivityExplain()
    {
        if (LogicTime.curTime.AsLong() >= mClimbTowerData.activity.endTime)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), InstanceMng.instance.GetDesc(10001), obj =>
            {
                InstanceMng.instance.uiMng.PopState();
            });
        }
        else
        {
            objActivityExplain.SetActive(true);
        }
    }

    public void OnClickCloseActivityExplain()
    {
        objActivityExplain.SetActive(false);
    }

    public void OnClickRankExplain()
    {
        if (LogicTime.curTime.AsLong() >= mClimbTowerData.activity.endTime)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), InstanceMng.instance.GetDesc(10001), obj =>
            {
                InstanceMng.instance.uiMng.PopState();
            });
        }
        else
        {
            objRankExplain.SetActive(true);
        }
    }

    public void OnClickCloseRankExplain()
    {
        objRankExplain.SetActive(false);
    }

    public void OnClickGoahead()
    {            
        if (LogicTime.curTime.AsLong() >= mClimbTowerData.activity.endTime)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), InstanceMng.instance.GetDesc(10001), obj =>
            {
                InstanceMng.instance.uiMng.PopState();
            });
        }
        else if(mFloorInCycle == 0 && mClimbTowerData.record.drawState == 1)
        {
            // A finished cycle with its reward drawn: the pooled items are cleared, and the data
            // is requested again with true before UpdataInfo redraws.
            OnClose();
            InstanceMng.instance.GetLogicModule<IClimbTower>().List(true,UpdataInfo);
        }
        else if (mClimbTowerData.record.value <= 0)
        {
            // No power left, so no submit confirmation is opened.
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340019), InstanceMng.instance.GetDesc(10001));
        }
        else
        {
            // Builds the submit confirmation from the selected floor's target count and required
            // prop. Confirming goes through OnClickSubmit.
            labelSubmitDescription.text = InstanceMng.instance.GetDesc(340022);
            labelSubmitCount.text = string.Format(InstanceMng.instance.GetDesc(340023), mSelectStair.target);

            texSubmitProp.SetIcon(mSelectStair.prop.icon,mSelectStair.prop.type);
            
            labelSubmit.text = InstanceMng.instance.GetDesc(340024);
            labelSubmitClose.text = InstanceMng.instance.GetDesc(10002);
            objSubmit.SetActive(true);
        }
    }

    public void OnClickSubmit()
    {
        // The server first reports how many diamonds the submit would cost; OnGetRequiredDiamond
        // decides whether to ask the player before submitting.
        InstanceMng.instance.GetLogicModule<IClimbTower>().GetDiamondRequired(mSelectStair.id,OnGetRequiredDiamond);        
    }

    public void OnClickCloseSubmit()
    {
        objSubmit.SetActive(false);
    }

    public void OnCLickBuyPower()
    {        
        if (LogicTime.curTime.AsLong() >= mClimbTowerData.activity.endTime)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), InstanceMng.instance.GetDesc(10001), obj =>
            {
                InstanceMng.instance.uiMng.PopState();
            });
        }
        else
        {
            // The count starts at 1 on every open, and UpdatePowerInfo then clamps it and updates
            // the cost label.
            mAddCount = 1;
            UpdatePowerInfo();
            objBuyPower.SetActive(true);
            // The +/- controls appear only for activities whose limit is not 0.
            if (mClimbTowerData.activity.limit == 0)
            {
                objAddPower.SetActive(false);
            }
            else
            {
                objAddPower.SetActive(true);
            }
        }
    }

    public void OcClickBuy()
    {
        // At or above the 9999 ceiling the request is sent with a count of 0.
        if (9999 - mClimbTowerData.record.value <= 0)
        {
            mAddCount = 0;
        }
        InstanceMng.instance.GetLogicModule<IClimbTower>().AddStrength(mAddCount, OnBuyPower);
    }

    public void OnClickCloseBuy()
    {
        objBuyPower.SetActive(false);
    }

    public void OnClickAddPower()
    {
        // mEnough was computed for the current count, so the count increases only while the
        // balance still covers one more unit.
        if (mEnough)
        {
            ++mAddCount;
            UpdatePowerInfo();
        }
    }

    public void OnClickSubtractPower()
    {
        // The count never drops below 1 through this button.
        if (mAddCount > 1)
        {
            --mAddCount;
            UpdatePowerInfo();
        }
    }

    /// <summary>
    /// Held-button handlers: OnAdd and OnSubtract only choose the direction and start timing,
    /// Update performs the repeated steps, and OnChangeEnd stops them.
    /// </summary>
    public void OnAdd()
    {
        mAdd = true;
        mChangePower = true;
    }

    public void OnSubtract()
    {
        mAdd = false;
        mChangePower = true;
    }

    public void OnChangeEnd()
    {
        mDeltaTime = 0;
        mChangePower = false;
        mChangeBegin = false;
    }

    public void OnClickCloseRewards()
    {
        objRewards.SetActive(false);
    }

    public void OnClickDiscountMarket()
    {
        // Opens the discount popup without redrawing it, so it shows whatever DrawDiscountMarket
        // last filled in.
        objDiscount.SetActive(true);
    }

    public void OnClickCloseDiscountMarket()
    {
        // Closing asks for confirmation, showing the discount value.
        PopupMsgBox.Alert(String.Empty,string.Format(InstanceMng.instance.GetDesc(340031),mDiscount),obj =>
        {
            objDiscount.SetActive(false);
        });
    }

    public void OnClickBuyOfDiscount()
    {
        if (LogicTime.curTime.AsLong() >= mClimbTowerData.activity.endTime)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), InstanceMng.instance.GetDesc(10001), obj =>
            {
                InstanceMng.instance.uiMng.PopState();
            });
        }
        else
        {
            // Buys the discount prepared by the last DrawDiscountMarket call (mActivityId,
            // mIndex); the result is handled in OnBuyOfDiscount.
            InstanceMng.instance.GetLogicModule<IClimbTower>().Buy(mActivityId, mIndex, OnBuyOfDiscount);
        }
    }

    /// <summary>
    /// Shows where a floor's reward animal can be obtained. The tapped object is matched against
    /// objStairItem, and the same index reads the floor data in mStairItems.
    /// </summary>
    public void OnClickProp(GameObject objProp)
    {
        int key = -1;
        for (int i = 0; i < objStairItem.Length; i++)
        {
            if (objStairItem[i].gameObject == objProp)
            {
                // Floors whose prop has no animal def id return before the popup opens.
                if (mStairItems[i].stairData.prop.animalDefId == 0)
                {
                    return;
                }
                key = i;
                objPropFrom.SetActive(true);
            }
        }
        // key stays -1 when the tapped object is not one of the stair slots, and then nothing more
        // happens.
        if (key != -1)
        {
            // The popup is already active at this point; an unknown animal def leaves it open
            // without filling the button or description.
            if (InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mStairItems[key].stairData.prop.animalDefId) == null)
            {
                return;
            }
            objBtn.SetActive(true);
            mAnimal = InstanceMng.instance.GetLogicModule<IAnimal>().HasAnimal(mStairItems[key].stairData.prop.animalDefId);
            // No owned animal: the button leads to its source. A stored one: the button unfreezes
            // it. In any other state the button is hidden and only a description is shown.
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
            mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mStairItems[key].stairData.prop.animalDefId);
            // The portrait loads asynchronously, and the callback checks texAnimal for null in
            // case the panel has been destroyed by the time the load finishes.
            InstanceMng.instance.resLoader.GetUITex(mAnimalDef.portrait, (path, obj, param) =>
            {
                Texture tt = obj as Texture;
                if (tt != null)
                {
                    if (texAnimal != null)
                    {
                        texAnimal.mainTexture = tt;
                    }
                }
            }, null, string.Empty);
        }
    }

    public void OnClickEmety()
    {
        objPropFrom.SetActive(false);
    }

    /// <summary>
    /// Acts on the animal picked in OnClickProp. Without one it jumps to the screen matching
    /// mAnimalDef.source; sources not listed do nothing. With one it tries to unfreeze it.
    /// </summary>
    public void OnClickAnimal()
    {
        if(mAnimal == null)
        {
            switch(mAnimalDef.source)
            {
                case AnimalDef.SOURCE_MIX:
                case AnimalDef.SOURCE_MIX_JEWEL:
                case AnimalDef.SOURCE_MIX_LIMIT:
                    {
                        InstanceMng.instance.uiInfo.mixAnimalDefId = mAnimalDef.id;
                        InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
                        break;
                    }
                case AnimalDef.SOURCE_MARKET:
                case AnimalDef.SOURCE_MARKET_DIAMOND:
                case AnimalDef.SOURCE_DIAMOND_TWO:
                    {
                        InstanceMng.instance.uiInfo.marketAnimalDefId = mAnimalDef.id;
                        InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_ANIMAL;
                        InstanceMng.instance.uiMng.SetState(UIState.MARKET);
                        break;
                    }
                case AnimalDef.SOURCE_ACTIVITY:           
                    {
                        InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ACTIVITY);
                        break;
                    }
                case AnimalDef.SOURCE_CHEST:
                    {
                        InstanceMng.instance.uiMng.SetStateWithCheck(UIState.CHEST);
                        break;
                    }
                case AnimalDef.SOURCE_CATEGORY:
                    {
                        InstanceMng.instance.uiMng.SetStateWithCheck(UIState.BOOK);
                        break;
                    }
                case AnimalDef.SOURCE_FUSION:
                case AnimalDef.SOURCE_FUSION_LIMIT:
                    {
                        InstanceMng.instance.uiMng.SetStateWithCheck(UIState.FUSION);
                        break;
                    }
                case AnimalDef.SOURCE_SHIPPING:
                    {
                        InstanceMng.instance.uiInfo.shippingUserId = User.mainUser.id;
                        InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.SHIPPING);
                        break;
                    }
                case AnimalDef.SOURCE_INVITATION:
                    {
                        InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ISLAND);
                        break;
                    }
            }
        }
        else
        {
            // Unfreezing needs a free slot. The island capacity plus the privilege bonus must
            // exceed the current graze count. Example: capacity 10 and bonus 2 give 12, so a count
            // of 11 unfreezes and 12 shows the full alert.
            Island island = InstanceMng.instance.GetLogicModule<IIsland>().island;
            int userPrivilegeLevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
            int nCapacity = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_ISLAND_FREE_ROOM, userPrivilegeLevel);
            int targetCount = island.capacity + nCapacity;
            if(island.grazeCountVaule < targetCount)
            {
                InstanceMng.instance.GetLogicModule<IAnimal>().Unfreeze(mAnimal.id, OnUnfreeze);
            }
            else
            {
                PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004), InstanceMng.instance.GetDesc(50006), PopupMsgBox.DefaultPriority);
            }
        }
    }

    public void OnClickShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_QUEST;
        PopupMng.Show(UIState.SHARE);
    }
    #endregion

    #region Callback
    /// <summary>
    /// A successful unfreeze just closes the source popup; failures leave it open.
    /// </summary>
    private void OnUnfreeze(int statusCode)
    {
        if (statusCode == 0)
        {
          OnClickEmety();            
        }
    }
    /// <summary>
    /// Result of AddStrength. On success the popup closes and the whole screen is redrawn from the
    /// module's data.
    /// </summary>
    private void OnBuyPower(int statusCode)
    {
        if (statusCode == 0)
        {

            objBuyPower.SetActive(false);
            UpdataInfo();
        }
      else  if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND) // 余额不足，跳转至充值界面
        {
            PopupMng.Show(UIState.RECHARGE);
        }
      else if(statusCode == StatusCode.ACTIVITY_NO_ITEM)
      {
          // The item is gone, so closing the alert leaves the screen.
          PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340021), InstanceMng.instance.GetDesc(10001), obj =>
          {
              InstanceMng.instance.uiMng.PopState();
          });
      }
    }

    /// <summary>
    /// On success only the market list is redrawn, after re-reading the module data so the purchase
    /// is reflected.
    /// </summary>
    private void OnBuyOfDiscount(int statusCode)
    {
        if (statusCode == 0)
        {
            mClimbTowerData = InstanceMng.instance.GetLogicModule<IClimbTower>().climbTowerData;
            UpdateMarketList();
            objDiscount.SetActive(false);
        }
        else if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND) // 余额不足，跳转至充值界面
        {
            PopupMng.Show(UIState.RECHARGE);
        }
        else if (statusCode == StatusCode.ACTIVITY_NO_ITEM)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340021), InstanceMng.instance.GetDesc(10001), obj =>
            {
                InstanceMng.instance.uiMng.PopState();
            });
        }
        else if(statusCode == StatusCode.ACTIVITY_REWARD_DRAWED)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340030), InstanceMng.instance.GetDesc(10001), obj =>
            {
                InstanceMng.instance.uiMng.PopState();
            });
        }
    }
    
    /// <summary>
    /// Called after GetDiamondRequired. With a positive getDiamond the player confirms the cost
    /// first; with 0 or less the submit is sent right away.
    /// </summary>
    private void OnGetRequiredDiamond()
    {
        if(InstanceMng.instance.GetLogicModule<IClimbTower>().getDiamond>0)
        {
            PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005),
              InstanceMng.instance.GetLogicModule<IClimbTower>().getDiamond), obj =>
              {
                  // The balance is read when the confirm button is pressed, not when the prompt
                  // opened.
                  User selfUser = InstanceMng.instance.GetLogicModule<IUser>().user;
                  // Compares the balance with the getDiamond amount shown in the prompt.
                  if (selfUser.diamondValue >= InstanceMng.instance.GetLogicModule<IClimbTower>().getDiamond)
                  {
                      InstanceMng.instance.GetLogicModule<IClimbTower>().Submit(mSelectStair.id,
                           this.OnSubmit);
                  }
                  else
                  {
                      PopupMng.Show(UIState.RECHARGE);
                  }
              });
        }
        else
        {
            InstanceMng.instance.GetLogicModule<IClimbTower>().Submit(mSelectStair.id,
                           this.OnSubmit);
        }
    }
    /// <summary>
    /// The submit popup is closed whatever the status code; codes not listed here show nothing
    /// more.
    /// </summary>
    private void OnSubmit(int statusCode)
    {
        objSubmit.SetActive(false);
        if (statusCode == 0)
        {
            // Clears the pooled items before UpdataInfo rebinds them.
            OnClose();

            // DrawRewards and DrawDiscountMarket read mSelectStair, so they run before UpdataInfo,
            // which calls SelectItem through UpdateStairList and can move mSelectStair to the next
            // floor. A floor with point 0 grants a reward; otherwise it offers a discount, bought
            // with index 5.
            if (mSelectStair.point == 0)
            {
                DrawRewards();
                UpdataInfo();
                objRewards.SetActive(true);
            }
            else
            {
                DrawDiscountMarket(mSelectStair, 5);
                UpdataInfo();
                objDiscount.SetActive(true);
            }
        }
        else if (statusCode == StatusCode.ACTIVITY_NOT_ENOUGH_STRENGTH)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340020), InstanceMng.instance.GetDesc(10001), obj =>
            {
                objRewards.SetActive(false);
                objDiscount.SetActive(false);
            });
        }
        else if (statusCode == StatusCode.ACTIVITY_NO_ITEM)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340021), InstanceMng.instance.GetDesc(10001), obj =>
            {
                objRewards.SetActive(false);
                objDiscount.SetActive(false);
            });
        }
        else if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND) // 余额不足，跳转至充值界面
        {
            PopupMng.Show(UIState.RECHARGE);
        }
        else if (statusCode == StatusCode.NOT_ENOUGH_PROP)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340019), InstanceMng.instance.GetDesc(10001), obj =>
            {
                objRewards.SetActive(false);
                objDiscount.SetActive(false);
            });
        }
    }
    #endregion

    #region Method
    protected override void OnOpen()
    {
        UpdataInfo();
    }

    /// <summary>
    /// Unbinds data from every pooled rank, stair and market item and hides them. The components
    /// stay in their lists for the next bind.
    /// </summary>
    protected override void OnClose()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            CTRankItem item = mItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }

        for (int i = 0; i < mStairItems.Count; i++)
        {
            StairItem item = mStairItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }

        for (int i = 0; i < mMarketItem.Count; i++)
        {
            CTMarketItem item = mMarketItem[i];
            item.SetData(null, 0);
            item.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Static label texts are set once here; the data-driven texts are set in UpdataInfo and the
    /// draw methods.
    /// </summary>
    void Awake()
    {        
        labelBuyPowerTitle.text = InstanceMng.instance.GetDesc(340003);
        labelBuyPowerSpend.text = InstanceMng.instance.GetDesc(340004);
        labelBuyPowerPower.text = InstanceMng.instance.GetDesc(340005);
        labelBuyPowerSubmit.text = InstanceMng.instance.GetDesc(10001);
        labelBuyPowerClose.text = InstanceMng.instance.GetDesc(10002);

        labelDiscountTitle.text = InstanceMng.instance.GetDesc(340006);
        labelDiscountBuy.text = InstanceMng.instance.GetDesc(340010);
        labelDiscountClose.text = InstanceMng.instance.GetDesc(10002);

        labelBuyPower.text = InstanceMng.instance.GetDesc(340012);
        labelAdvance.text = InstanceMng.instance.GetDesc(340013);
        labelNoAdvance.text = InstanceMng.instance.GetDesc(340013);
        labelActivityExplainTitle.text = InstanceMng.instance.GetDesc(340014);
        labelRankExplainTitle.text = InstanceMng.instance.GetDesc(340015);
        labelRankExplain.text = InstanceMng.instance.GetDesc(340016);
    }

    /// <summary>
    /// Hold-to-repeat: after more than ADD_READY (0.5 s) of holding, mChangeBegin flips, and each
    /// following interval over ADD_INTERVAL (0.1 s) performs one step. Holding for one second gives
    /// the delay and then roughly four steps, each still limited by mEnough and the minimum of 1.
    /// UpdateTime also runs every frame to refresh the countdown.
    /// </summary>
    void Update()
    {
        if (mChangePower)
        {
            mDeltaTime += Time.deltaTime;
            if (mChangeBegin && mDeltaTime > ADD_INTERVAL)
            {
                if (mAdd)
                {
                    OnClickAddPower();
                }
                else
                {
                    OnClickSubtractPower();
                }
                mDeltaTime = 0;
            }
            else if (!mChangeBegin && mDeltaTime > ADD_READY)
            {
                // The timer restarts here so the first repeat waits a full interval after the
                // delay.
                mChangeBegin = true;
                mDeltaTime = 0;
            }
        }
        UpdateTime();
    }

    /// <summary>
    /// Sets the highlighted floor and the next target. With null the first floor becomes the
    /// target, every floor is shown unselected and the player's own portrait or default icon marks
    /// the bottom. With an item, floors below it are marked passed.
    /// </summary>
    public void SelectItem(StairItem item)
    {
        // The null path reads mStairItems[0], so at least one stair must be bound first.
        if (item == null)
        {
            mSelectStair = mStairItems[0].stairData;
            User selfUser = InstanceMng.instance.GetLogicModule<IUser>().user;

            if (String.IsNullOrEmpty(selfUser.portrait))
            {
                spriteBottomIcon.gameObject.SetActive(true);
                texUser.gameObject.SetActive(false);
            }
            else
            {
                spriteBottomIcon.gameObject.SetActive(false);
                texUser.gameObject.SetActive(true);
                // Head image loading is asynchronous; texUser is checked again when it completes.
                InstanceMng.instance.resLoader.LoadHeadImage(selfUser.id,selfUser.portrait, (bool suc, Texture tex, object param) =>
                {
                    if (suc && texUser != null)
                    {
                        texUser.mainTexture = tex;
                    }
                }, null);
            }
            spriteBottom.gameObject.SetActive(true);
            for (int i = 0; i < mStairItems.Count; i++)
            {
                mStairItems[i].SelectItem(false);
            }
        }
        else
        {
            // The bottom marker is hidden because a floor, not the ground, is now the current
            // position.
            spriteBottom.gameObject.SetActive(false);
            for (int i = 0; i < mStairItems.Count; i++)
            {
                StairItem stairItem = mStairItems[i];
                // Full cycle already drawn: every floor except the top one shows as passed, and
                // the top one is highlighted.
                if (mFloorInCycle == 0 && mClimbTowerData.record.drawState == 1) //全开
                {
                    if (i == mStairItems.Count - 1)
                    {
                        stairItem.SelectItem(true);
                    }
                    else
                    {
                        stairItem.Pass();
                    }
                 
                }
                else
                {
                    // Floors below mFloorInCycle-1 are passed. Only the given item is highlighted, and the
                    // target becomes the next floor unless this is the top one.
                    if (mFloorInCycle <= i + 1)
                    {
                        // Example: mFloorInCycle 2 and item mStairItems[1]. i=0 is passed; i=1
                        // matches, so mSelectStair becomes mStairItems[2].stairData and it is
                        // highlighted; later floors are unselected. On the top floor mSelectStair
                        // is not changed.
                        if (stairItem.Equals(item))
                        {
                            if (i != mStairItems.Count - 1)
                            {
                                mSelectStair = mStairItems[i + 1].stairData;
                            }
                            stairItem.SelectItem(true);
                        }
                        else
                        {
                            stairItem.SelectItem(false);
                        }
                    }
                    else
                    {
                        stairItem.Pass();
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// Full redraw. It re-reads module data and the user, sets activity texts and button states,
    /// then rebuilds stairs, power, market and timer in that order. UpdateStairList sets
    /// mFloorInCycle and mSelectStair, and UpdatePowerInfo needs mUser and the reset mAddCount.
    /// </summary>
    private void UpdataInfo()
    {
        mClimbTowerData = InstanceMng.instance.GetLogicModule<IClimbTower>().climbTowerData;
        mUser = InstanceMng.instance.GetLogicModule<IUser>().user;

        if (mClimbTowerData != null)
        { 
            // The main background texture is requested only when an md5 is present; otherwise the
            // texture is left as it was.
            if(!String.IsNullOrEmpty(mClimbTowerData.activity.md5))
            {
                InstanceMng.instance.resLoader.GetUITex(mClimbTowerData.activity.icon, (path, obj, param) =>
                {
                    Texture tt = obj as Texture;
                    if (tt != null)
                    {
                        if (texMainBg != null)
                        {
                            texMainBg.mainTexture = tt;
                            texMainBg.gameObject.SetActive(true);
                        }
                    }
                }, null, mClimbTowerData.activity.md5);                
            }
                labelActivityTitle.text = GameTool.GetStringByLanguage(mClimbTowerData.activity.name);
                labelActivityDescription.text = GameTool.GetStringByLanguage(mClimbTowerData.activity.description);

                labelActivityRanks.text = InstanceMng.instance.GetDesc(340001);
                labelActivityStart.text = InstanceMng.instance.GetDesc(340002);
                // start and end times are converted through time_t and shown as year, month and
                // day only.
                DateTime time_startTime = new time_t(mClimbTowerData.activity.startTime).dTime;
                DateTime time_endTime = new time_t(mClimbTowerData.activity.endTime).dTime;
                labelActivityTime.text = String.Format(InstanceMng.instance.GetDesc(290001), time_startTime.Year,
                    time_startTime.Month, time_startTime.Day, time_endTime.Year, time_endTime.Month, time_endTime.Day);

                labelPower.text = string.Format(InstanceMng.instance.GetDesc(340011), mClimbTowerData.record.value, mClimbTowerData.activity.target);
                labelAccumulative.text = string.Format(InstanceMng.instance.GetDesc(340018), mClimbTowerData.record.countTotal);
                labelActivityExplain.text = GameTool.GetStringByLanguage(mClimbTowerData.activity.information);
                // Initial check that the balance covers at least one unit; UpdatePowerInfo
                // recomputes it for the current count.
                mEnough = mUser.diamondValue >= mClimbTowerData.activity.diamond;
                mAddCount = 1;

                // For limit 0, buying is open until record.value equals activity.target, and going
                // ahead needs a non-zero value. A countTotal of exactly 7 disables both buttons.
                if (mClimbTowerData.activity.limit == 0)
                {
                    if (mClimbTowerData.record.value != mClimbTowerData.activity.target)
                    {
                        if (mClimbTowerData.record.value == 0)
                        {
                            btnGoahead.isEnabled = false;
                        }
                        else
                        {
                            btnGoahead.isEnabled = true;
                        }
                        labelNoAdvance.gameObject.SetActive(true);
                        labelAdvance.gameObject.SetActive(false);
                        btnBuyPower.isEnabled = true;
                        
                    }
                    else
                    {
                        btnBuyPower.isEnabled = false;
                        btnGoahead.isEnabled = true;
                        labelNoAdvance.gameObject.SetActive(false);
                        labelAdvance.gameObject.SetActive(true);
                        btnBuyPower.isEnabled = false;
                    }
                    btnBuyPower.gameObject.SetActive(true);
                    labelPowerRecover.gameObject.SetActive(false);
                    if (mClimbTowerData.record.countTotal == 7)
                    {
                        btnBuyPower.isEnabled = false;
                        btnGoahead.isEnabled = false;
                    }
                }
                else
                {
                    btnBuyPower.gameObject.SetActive(true);
                }
                // The rank entry is shown only for activities whose limit is not 0.
                if (mClimbTowerData.activity.limit == 0)
                {
                    objRanks.SetActive(false);
                }
                else
                {
                    objRanks.SetActive(true);
                }
                // Order matters: UpdateStairList needs the fresh mClimbTowerData, and
                // UpdatePowerInfo uses the mAddCount reset to 1 above.
                UpdateStairList();
                UpdatePowerInfo();
                UpdateMarketList();
                UpdateTime();
                objBackGroup.SetActive(true);
        }
        else
        {
            objBackGroup.SetActive(false);
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340032), InstanceMng.instance.GetDesc(10001), obj =>
            {
                InstanceMng.instance.uiMng.PopState();
            });
        }
    }

    

    /// <summary>
    /// Rank callback. It fills the player's own row, then the list. index 0 shows "-", 1 to 3 add a
    /// crown sprite, up to 200 shows the number, and above 200 shows "200+". A negative index
    /// matches no branch and leaves the label and crown as they were.
    /// </summary>
    private void UpdateRankInfo()
    {
        mRanks = InstanceMng.instance.GetLogicModule<IClimbTower>().ranks;
        myselfRank = InstanceMng.instance.GetLogicModule<IClimbTower>().myselfRank;

        labelActivityMyName.text = String.IsNullOrEmpty(myselfRank.userBaseInfo.name) ? myselfRank.userId.ToString() : GameTool.GetStringByLanguage(myselfRank.userBaseInfo.name);
        labelActivityMyLayer.text = myselfRank.value.ToString();
        if (myselfRank.index == 0)
        {
            labelActivityMyRanks.text = "-";
            spriteActivityCrown.gameObject.SetActive(false);
        }
        else if (myselfRank.index > 0 && myselfRank.index <= 200)
        {
            if (myselfRank.index == 1)
            {
                spriteActivityCrown.spriteName = "general_xiaohuangguan";
                spriteActivityCrown.gameObject.SetActive(true);
            }
            else if (myselfRank.index == 2)
            {
                spriteActivityCrown.spriteName = "general_yinguan";
                spriteActivityCrown.gameObject.SetActive(true);
            }
            else if (myselfRank.index == 3)
            {
                spriteActivityCrown.spriteName = "general_tongguan";
                spriteActivityCrown.gameObject.SetActive(true);
            }
            else
            {
                spriteActivityCrown.gameObject.SetActive(false);
            }
            labelActivityMyRanks.text = myselfRank.index.ToString();
        }
        else if (myselfRank.index > 200)
        {
            labelActivityMyRanks.text = "200+";
            spriteActivityCrown.gameObject.SetActive(false);
        }
        UpdateRankList();
    }

    /// <summary>
    /// Binds mRanks to pooled rows: existing rows are reused and re-shown, missing ones are
    /// instantiated under the grid with a zero-padded name, and rows beyond the list are hidden.
    /// </summary>
    private void UpdateRankList()
    {
        List<UserRank> list = mRanks;
        for (int i = 0; i < list.Count; i++)
        {
            CTRankItem item = null;
            // Example: 3 pooled rows and 5 ranks reuse rows 0 to 2 and create CTRankItem003 and
            // CTRankItem004.
            if (i < mItems.Count)
            {
                item = mItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject obj1 = GameTool.Inst(pfCTRankItem, gridItem.transform);
                item = obj1.GetComponent<CTRankItem>();
                item.name = string.Format("CTRankItem{0:000}", i);
                mItems.Add(item);
            }
            item.SetData(list[i]);
        }

        // Surplus rows stay pooled but hidden when the list shrinks.
        for (int i = list.Count; i < mItems.Count; i++)
        {
            mItems[i].gameObject.SetActive(false);
        }
        gridItem.repositionNow = true;

        svUser.ResetPosition();
        // The grid is repositioned and the scroll view reset to the top after the rows change;
        // unused assets are then released.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Binds the floors and the vice background from the module's data dictionary, then chooses the
    /// selected floor from countTotal and drawState.
    /// </summary>
    private void UpdateStairList()
    {
        // Keys are read as 0 to Count-1, and type-1 entries fill the stair slots in that key
        // order.
        Dictionary<int,ActivityItem> items = InstanceMng.instance.GetLogicModule<IClimbTower>().data;
        // mFloorInCycle is the position within the current 7-floor cycle. Example: countTotal=9 gives mFloorInCycle=2.
        // mFloorInCycle=0 means either no floor climbed yet or a full cycle finished; drawState tells the
        // two apart.
        mFloorInCycle = mClimbTowerData.record.countTotal % 7;
        if (items != null)
        {
            int stairIndex = 0;
            for (int i = 0; i < items.Count; i++)
            {
                // stairIndex counts only type-1 entries, so type-0 entries do not leave gaps in
                // the slots.
                if(items[i].type == 1)
                {
                    StairItem item = null;
                    if (stairIndex < mStairItems.Count)
                    {
                        item = mStairItems[stairIndex];
                        item.gameObject.SetActive(true);
                    }
                    else
                    {
                        item = objStairItem[stairIndex].GetComponent<StairItem>();
                        item.name = string.Format("StairItem{0:000}", stairIndex);
                        mStairItems.Add(item);
                    }
                    item.SetData(items[i]);
                    stairIndex++;
                }
                else if (items[i].type == 0 && bgIcon != items[i].icon)
                {
                    // The icon is cached before the load starts. A later type-0 entry with the
                    // same icon skips the request, and an empty md5 hides the texture.
                    bgIcon = items[i].icon;
                    if (!String.IsNullOrEmpty(items[i].md5))
                    {
                        InstanceMng.instance.resLoader.GetUITex(items[i].icon, (path, obj, param) =>
                        {
                            Texture tt = obj as Texture;
                            if (tt != null)
                            {
                                if (texViceGg != null)
                                {
                                    texViceGg.mainTexture = tt;
                                    texViceGg.gameObject.SetActive(true);
                                }
                            }
                        }, null, items[i].md5);
                    }
                    else
                    {
                        texViceGg.gameObject.SetActive(false);
                    }
                }
            }

            // Slots with no bound stair are hidden.
            for (int i = mStairItems.Count; i < objStairItem.Length; i++)
            {
                objStairItem[i].SetActive(false);
            }
        }

        // A finished cycle (drawState 1) highlights the last floor. Otherwise mFloorInCycle==0 means nothing
        // has been climbed yet, and null selects the first floor as the next target.
        if (mFloorInCycle == 0)
        {
            if (mClimbTowerData.record.drawState != 1)
            {
                this.SelectItem(null);
            }
            else
            {
                this.SelectItem(mStairItems[mStairItems.Count - 1]);
            }
        }
        else
        {
            this.SelectItem(mStairItems[mFloorInCycle - 1]);
        }

    }

    /// <summary>
    /// Binds each id in record.relativeItemIds to the objMarket slot of the same index, looking the
    /// item up in relativeItem, and hides the remaining slots.
    /// </summary>
    private void UpdateMarketList()
    {
        Dictionary<long, ActivityItem> items = InstanceMng.instance.GetLogicModule<IClimbTower>().relativeItem;
        // Because the list is cleared here, each bind takes the component from objMarket[i],
        // initializes it with this panel and adds it again.
        mMarketItem.Clear();
        if (mClimbTowerData.record.relativeItemIds != null)
        {
            for (int i = 0; i < mClimbTowerData.record.relativeItemIds.Count; i++)
            {
                CTMarketItem item = null;
                if (i < mMarketItem.Count)
                {
                    item = mMarketItem[i];
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item = objMarket[i].GetComponent<CTMarketItem>();
                    item.gameObject.SetActive(true);
                    item.Init(this);
                    item.name = string.Format("CTMarketItem{0:000}", i);
                    mMarketItem.Add(item);
                }
                // The id must be present in relativeItem; the index i is passed so the item knows
                // its position.
                item.SetData(items[mClimbTowerData.record.relativeItemIds[i]], i);
            }
        }

        for (int i = mMarketItem.Count; i < objMarket.Length; i++)
        {
            objMarket[i].SetActive(false);
        }
    }

    /// <summary>
    /// Recomputes affordability and clamps the buy count against the 9999 ceiling on record.value,
    /// then shows count and total cost.
    /// </summary>
    private void UpdatePowerInfo()
    {
        // True when one more unit is still affordable after paying for the current count. Example:
        // balance 100 and price 20: count 4 leaves 20, so it is true; count 5 leaves 0, so it is
        // false. The count therefore tops out at 5.
        mEnough = mUser.diamondValue - mAddCount * mClimbTowerData.activity.diamond >= mClimbTowerData.activity.diamond;
        if (mClimbTowerData.record.value != 9999)
        {
            // Example: value 9995 and count 6 overshoot to 10001, so the count drops to 4 and an
            // alert is shown.
            if (mClimbTowerData.record.value + mAddCount > 9999)
            {
                if (9999 - mClimbTowerData.record.value <= 0)
                {
                    mAddCount = 0;
                }
                else
                {
                    mAddCount = 9999 - mClimbTowerData.record.value;
                }
                PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(340034), InstanceMng.instance.GetDesc(10001));
            }
            labelBuyPowerCount.text = mAddCount.ToString();
        }
        else
        {
            mAddCount = 0;
            labelBuyPowerCount.text = mAddCount.ToString();
        }
        // The cost shown is count times the per-unit diamond price.
        labelBuyPowerMoney.text = String.Format("x{0}", mAddCount * mClimbTowerData.activity.diamond);
    }

    /// <summary>
    /// Fills the reward popup for mSelectStair. Only the first non-zero reward is shown, in the
    /// order diamond, money, exp, animal; otherwise rewardProp is shown with the count.
    /// </summary>
    private void DrawRewards()
    {
        labelRewardsTitle.text = InstanceMng.instance.GetDesc(340025);
        labelRewardsOK.text = InstanceMng.instance.GetDesc(10001);

        // Diamond, money and exp use the common sprite and hide the prop and animal textures.
        if(mSelectStair.diamond!=0)
        {
            spriteRewardsCommon.spriteName = "general_06";
            labelRewardsDescription.text = String.Format(InstanceMng.instance.GetDesc(340026),
                InstanceMng.instance.GetDesc(340028),mSelectStair.diamond);
            spriteRewardsCommon.gameObject.SetActive(true);
            texRewardsProp.gameObject.SetActive(false);
            TexRewardsAnimal.gameObject.SetActive(false);
        }
        else if(mSelectStair.money!=0)
        {
            spriteRewardsCommon.spriteName = "general_05";
            labelRewardsDescription.text = String.Format(InstanceMng.instance.GetDesc(340026),
                InstanceMng.instance.GetDesc(340027), mSelectStair.money);
            spriteRewardsCommon.gameObject.SetActive(true);
            texRewardsProp.gameObject.SetActive(false);
            TexRewardsAnimal.gameObject.SetActive(false);
        }
        else if(mSelectStair.exp != 0)
        {
            spriteRewardsCommon.spriteName = "general_01";
            labelRewardsDescription.text = String.Format(InstanceMng.instance.GetDesc(340026),
                InstanceMng.instance.GetDesc(340033), mSelectStair.exp);
            spriteRewardsCommon.gameObject.SetActive(true);
            texRewardsProp.gameObject.SetActive(false);
            TexRewardsAnimal.gameObject.SetActive(false);
        }
        else if(mSelectStair.animalDefId != 0)
        {
            texRewardsProp.gameObject.SetActive(false);
            spriteRewardsCommon.gameObject.SetActive(false);
            AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mSelectStair.animalDefId);
            labelRewardsDescription.text = String.Format(InstanceMng.instance.GetDesc(340026),
                GameTool.GetStringByLanguage(animalDef.name), mSelectStair.count);
            // The animal texture is shown only after its portrait has loaded, so the popup may
            // first appear without it.
            InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, (path, obj, param) =>
            {
                Texture tt = obj as Texture;
                if (tt != null)
                {
                    if (TexRewardsAnimal != null)
                    {
                        TexRewardsAnimal.mainTexture = tt;
                        TexRewardsAnimal.gameObject.SetActive(true);
                    }
                }
            }, null, String.Empty);
        }
        else
        {
            spriteRewardsCommon.gameObject.SetActive(false);
            TexRewardsAnimal.gameObject.SetActive(false);
            texRewardsProp.SetIcon(mSelectStair.rewardProp.icon,mSelectStair.rewardProp.type);
            labelRewardsDescription.text = String.Format(InstanceMng.instance.GetDesc(340026),
                    GameTool.GetStringByLanguage(mSelectStair.rewardProp.name), mSelectStair.count);
            texRewardsProp.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Fills the discount popup for an activity item and opens it. It stores mIndex and mActivityId
    /// so OnClickBuyOfDiscount can buy it.
    /// </summary>
    public void DrawDiscountMarket(ActivityItem sale,int index)
    {
        mIndex = index;
        if (sale.animalDefId != 0)
        {           
            texDiscountProp.gameObject.SetActive(false);
            AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(sale.animalDefId);
            // In the animal branch the price labels, discount and description are set only inside
            // the load callback, so they stay unchanged until the portrait arrives.
            InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, (path, obj, param) =>
            {
                Texture tt = obj as Texture;
                if (tt != null)
                {
                    if (texDiscountAnimal != null)
                    {
                        texDiscountAnimal.mainTexture = tt;
                        labelDiscountOriginal.text = String.Format(InstanceMng.instance.GetDesc(340008), animalDef.saleDiamond * sale.count);
                        labelDiscountCurrent.text = String.Format(InstanceMng.instance.GetDesc(340009), sale.point * sale.count);
                        // Discount is the price ratio times 10. Example: point 60 and saleDiamond
                        // 100 give 6.0. The prop branch uses rewardProp.diamond the same way.
                        mDiscount = (float)sale.point / animalDef.saleDiamond * 10;
                        labelDiscountDescription.text = String.Format(InstanceMng.instance.GetDesc(340007),
                            GameTool.GetStringByLanguage(animalDef.name), mDiscount);
                        texDiscountAnimal.gameObject.SetActive(true);
                    }
                }
            }, null, String.Empty);
        }
        else
        {
            texDiscountAnimal.gameObject.SetActive(false);
            texDiscountProp.SetIcon(sale.rewardProp.icon, sale.rewardProp.type);
            labelDiscountOriginal.text = String.Format(InstanceMng.instance.GetDesc(340008), sale.rewardProp.diamond * sale.count);
            labelDiscountCurrent.text = String.Format(InstanceMng.instance.GetDesc(340009), sale.point * sale.count);
            mDiscount = (float)sale.point / sale.rewardProp.diamond * 10;
            labelDiscountDescription.text = String.Format(InstanceMng.instance.GetDesc(340007),
                            GameTool.GetStringByLanguage(sale.rewardProp.name), mDiscount);
            texDiscountProp.gameObject.SetActive(true);
        }
        mActivityId = sale.id;
        labelDiscountCount.text = String.Format("x{0}", sale.count);
        objDiscount.SetActive(true);
    }

    /// <summary>
    /// Refreshes the power recovery countdown every frame. It is hidden when power has reached the
    /// target or the limit is 0, and skipped entirely when the target is 1 or no data is loaded.
    /// </summary>
    private void UpdateTime()
    {
        if (mClimbTowerData != null && mClimbTowerData.activity.target != 1)
        {
            if (mClimbTowerData.record.value >= mClimbTowerData.activity.target || mClimbTowerData.activity.limit == 0)
            {
                labelPowerRecover.gameObject.SetActive(false);
            }
            else
            {
                #region GetTime
                labelPowerRecover.gameObject.SetActive(true);
                // The remaining time is record.time minus resetTime for each unit still missing
                // beyond the next one, minus now. Example: target 10 and value 8 subtract one
                // resetTime.
                Int64 timeLeft = mClimbTowerData.record.time - mClimbTowerData.activity.resetTime * (mClimbTowerData.activity.target - mClimbTowerData.record.value - 1) - LogicTime.curTime.AsLong();
                if (timeLeft <= 0)
                {
                    labelPowerRecover.text = String.Format(InstanceMng.instance.GetDesc(340017), 0, 0);
                }
                else
                {
                    // timeLeft is divided by 1000 into seconds and shown as hours modulo 24 and
                    // minutes. Example: 5,430,000 gives 5430 s, shown as 1 and 30.
                    Int64 secondsLeft = timeLeft / 1000;
                    labelPowerRecover.text = String.Format(InstanceMng.instance.GetDesc(340017), secondsLeft / 3600 % 24, secondsLeft % 3600 / 60);
                }
                #endregion
            }
        }
    }
    #endregion
}
