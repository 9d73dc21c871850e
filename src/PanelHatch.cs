/*
 * Runs the hatch activity panel. UpdataInfo (called from OnOpen) reads HatchData from the IHatch
 * module, loads the activity's animated model, background and portrait, rebuilds the step-sorted
 * task rows, and fills the achievement and point-progress sections. Picking a row opens a popup of
 * the props that step needs, and confirming goes through OnClickTrue, OnRequiredDiamond, Submit
 * and OnSubmit. The draw, share and achievement buttons call IHatch.Draw with a callback; each
 * callback treats status 0 as success and then refreshes the affected sections. The handlers share
 * mData and mSelectItem, and Update drives task cooldowns and the timed task dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 砸蛋活动界面
/// </summary>
public class PanelHatch : PanelLogic
{
	/// <summary>
	/// Lifetime of the task dialog shown after a successful submit: 15 * 1000 = 15000 ms, added to
	/// the current logic time to get mShowTime.
	/// </summary>
	public const int SHOW_DIALOG_TIME = 15 * 1000;
	public GameObject pfHatchTaskItem;
	public Transform tfAnimalRoot;
	public UIGrid gridItem;
	public UIScrollView svTask;
	public UILabel labelActDescribe;
	public UILabel labelTime;
	public UILabel labelActTime;
	public UITexture texAnimal;
	public UILabel labelAnimalCount;
	public UITexture texBackground;
	public GameObject objContinue;
	public GameObject objDraw;
	public UISlider sliderProgress;
	public UILabel labelProgress;
	public UILabel labelRewardCount;
	public UILabel labelContinue;
	public UILabel labelDraw;
	public GameObject objAchieve;
	public UILabel labelAchieve;
	public UITexture TexIcon;
	public UISprite Fragment;
	public UISprite Crowm;
	public UILabel labelAReward;
	public UIButton btnAchieve;
	public UILabel labelAchieveBtn;
	public GameObject objPopup;
	public GameObject objTrueBtn;
	public GameObject objBuyFood;
    public GameObject objDialogBg;
    public UILabel labelTaskDialog;
	public UICommonIcon texIconOne;
	public UICommonIcon texIconTwo;
	public UILabel labelPropCount1;
	public UILabel labelPropCount2;
	public UILabel labelPropDescribe;
	public UILabel labelPropReduce;
	public GameObject objDrawSucceed;
	public GameObject objShareBtn;
	public UITexture texCommon;
	public UILabel labelShare;
	public UILabel labelShareDes;
	public UILabel labelTitle;
	public GameObject objPropFrom;
	public GameObject objBtn;
	public GameObject objBtnShare;
	public UICommonIcon[] propNums;
	public UIPropIcon[] texProps;
	public UILabel labelBtn;
	public UILabel labelDesc;
	public UILabel labelPropShare;
	public UITexture texPropAnimal;

	/// <summary>
	/// Replaced on every open by UpdataInfo; nearly every handler reads it, so they rely on OnOpen
	/// having run first.
	/// </summary>
	private HatchData mData;
	private List<ActivityItem> mAchieveItem;
	private HatchTaskItem mSelectItem;
	/// <summary>
	/// HatchAchieve sets mAchieveType, mAchieveItemId and mAchieveStep to describe the currently
	/// claimable achievement, and OnClickAchieve passes them to Draw.
	/// </summary>
	private int mAchieveType;
	private long mAchieveItemId;
	private AnimalDef animalDef;
	/// <summary>
	/// The prop icon currently scaled up to 1.2; it is put back to scale 1 before another icon is
	/// enlarged and in OnClickEmety.
	/// </summary>
	private Transform mTfProp;
	/// <summary>
	/// The user's animal for the clicked prop, or null when HasAnimal finds none; this choice
	/// selects the branch taken in OnClickPropAnimal.
	/// </summary>
	private Animal mAnimal;
	private AnimalDef mAnimalDef;
	/// <summary>
	/// Milliseconds accumulated by Update since task cooldowns last ran.
	/// </summary>
	private int mDeltaTime = 0;
	private int mAchieveStep;
	private SkeletonAnimation mSkeAnm;

    /// <summary>
    /// When true, Update hides objDialogBg once mShowTime (absolute logic time in ms) has been
    /// reached.
    /// </summary>
    private bool mShowDialog;
    private long mShowTime;

    /// <summary>
    /// Pool of task rows. It only grows; rows beyond the current task count are hidden, not
    /// destroyed, and reused on the next rebuild.
    /// </summary>
    private List<HatchTaskItem> mItems = new List<HatchTaskItem>();

	public void OnClickBack()
	{
		InstanceMng.instance.uiMng.PopState();
	}

	public void OnClickPropShare()
	{
		InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_QUEST;
		PopupMng.Show (UIState.SHARE);
	}

	/// <summary>
	/// Finds which propNums entry was clicked and enlarges the texProps icon at the same index, so
	/// propNums, texProps and the step's prop list must share index order. objPropFrom is shown
	/// only for TYPE_JEWEL props. The second block fills the source panel for the prop's animal.
	/// </summary>
	public void OnClickProp(GameObject objProp)
	{
		int index = -1;
		for(int i = 0;i < propNums.Length;i++)
		{
			if(propNums[i].gameObject == objProp)
			{
				index = i;
				if(mTfProp)
				{
					mTfProp.localScale = Vector3.one;
				}			
				mTfProp = texProps[i].transform;
				mTfProp.localScale = Vector3.one * 1.2f;
				var item = mSelectItem.data;
				List<DropGroupItem> list = InstanceMng.instance.GetLogicModule<IHatch>().GetProps(item.step);
				if(list[i].prop.type == Prop.TYPE_JEWEL)
				{
					objPropFrom.SetActive(true);
				}else
				{
					objPropFrom.SetActive(false);
				}
			}
		}
		// If objProp matched no entry, index stays -1 and nothing else changes.
		if(index != -1)
		{
			var item = mSelectItem.data;
			List<DropGroupItem> list = InstanceMng.instance.GetLogicModule<IHatch>().GetProps(item.step);		
			var drop = list [index];
			AnimalDef def = InstanceMng.instance.GetLogicModule<IAnimal> ().GetAnimalDef (drop.prop.animalDefId);
			if(def == null)
			{
				return;
			}
			objBtn.SetActive (true);
			// With sharing hidden, the action button is centred; otherwise the two buttons sit at
			// x = -80 and x = 80.
			bool b = InstanceMng.instance.GetLogicModule<ISystem> ().CheckFunctionHidden (ServerConfig.FUNCTION_SHARE);
			if(b)
			{
				objBtnShare.SetActive (false);
				objBtn.transform.localPosition = Vector3.zero;
			}else
			{
				objBtnShare.SetActive (true);
				objBtn.transform.localPosition = new Vector3(-80, 0, 0);
			}
			objBtnShare.transform.localPosition = new Vector3(80, 0, 0);
			mAnimal = InstanceMng.instance.GetLogicModule<IAnimal>().HasAnimal(drop.prop.animalDefId);
			// Three cases: the animal is not owned, it is owned in STATE_STORE (OnClickPropAnimal
			// will unfreeze it), or it is in any other state, where the action button is hidden
			// and the share button centred.
			if(mAnimal == null)
			{
				labelBtn.text = InstanceMng.instance.GetDesc(50002);
				labelDesc.text = InstanceMng.instance.GetDesc(50004);
			}else if(mAnimal.state == Animal.STATE_STORE)
			{
				labelBtn.text = InstanceMng.instance.GetDesc(50001);
				labelDesc.text = InstanceMng.instance.GetDesc(50003);
			}else
			{
				objBtn.SetActive(false);
				objBtnShare.transform.localPosition = Vector3.zero;
				labelDesc.text = InstanceMng.instance.GetDesc(50005);
			}
			// Same id as def above, which was already checked for null, so mAnimalDef.portrait can
			// be read here.
			mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal> ().GetAnimalDef (drop.prop.animalDefId);		
			InstanceMng.instance.resLoader.GetUITex(mAnimalDef.portrait, delegate(string path, object obj, object param)
				{
					Texture tex = obj as Texture;
					if(tex != null && texPropAnimal != null)
					{
						texPropAnimal.mainTexture = tex;
					}
				});
		}
	}

	/// <summary>
	/// Uses mAnimalDef and mAnimal set by OnClickProp. Without an owned animal, it switches to the
	/// UI state matching the definition's source, and sources not listed do nothing. With an owned
	/// animal, it unfreezes it only if the island has free room.
	/// </summary>
	public void OnClickPropAnimal()
	{
		if(mAnimal == null)
		{
			switch(mAnimalDef.source)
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
		}else
		{
			Island island = InstanceMng.instance.GetLogicModule<IIsland>().island;
			int playerPrivilegeLevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
			// Room limit is the island capacity plus the privilege bonus. For example, capacity 10
			// and bonus 2 give 12: a count of 11 allows the unfreeze, while 12 shows the alert.
			int roomBonus = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_ISLAND_FREE_ROOM,playerPrivilegeLevel);
			int roomCapacity = island.capacity + roomBonus;
			if(island.grazeCountVaule < roomCapacity)
			{
				InstanceMng.instance.GetLogicModule<IAnimal>().Unfreeze(mAnimal.id, OnUnfreeze);
			}else
			{
				PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004), InstanceMng.instance.GetDesc(50006));
			}
		}
	}

	/// <summary>
	/// Only status 0 closes the prop source panel; other codes leave the panel as it is.
	/// </summary>
	void OnUnfreeze(int statusCode)
	{
		if(statusCode == 0)
		{
			OnClickEmety();
		}
	}

	public void OnClickEmety()
	{
		if(mTfProp)
		{
			mTfProp.localScale = Vector3.one;
			mTfProp = null;
		}
		objPropFrom.SetActive(false);
	}

	/// <summary>
	/// Plays "act" once on track 0 and queues a looping "idle" after it with no delay. It does
	/// nothing until the model from UpdataInfo has loaded.
	/// </summary>
	public void OnClickAnimal()
	{
		if(mSkeAnm == null)
		{
			return ;
		}
		mSkeAnm.state.SetAnimation(0, "act", false);
		mSkeAnm.state.AddAnimation(0, "idle", true, 0);
	}

	public void OnCloseShare()
	{
		objDrawSucceed.SetActive(false);
	}

	/// <summary>
	/// For limit 0 the share popup opens directly. For limit 1 a server draw happens first and
	/// OnShareDraw opens the popup. Other limit values do nothing.
	/// </summary>
	public void OnClickShare()
	{
		if(mData.activity.limit == 0)
		{
			InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_HATCH;
			PopupMng.Show (UIState.SHARE);
		}else if(mData.activity.limit == 1)
		{
			InstanceMng.instance.GetLogicModule<IHatch>().Draw(0,1,0,OnShareDraw);
		}
	}

	public void OnClickBuyFood()
	{
		InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_FOOD;
		InstanceMng.instance.uiMng.SetState (UIState.MARKET);
	}

	/// <summary>
	/// Sets only the fixed label texts once per component; data-dependent content is filled in
	/// OnOpen.
	/// </summary>
	void Awake()
	{
		labelTime.text = string.Format(InstanceMng.instance.GetDesc(260001));
		labelDraw.text = InstanceMng.instance.GetDesc(200017);
		labelContinue.text = InstanceMng.instance.GetDesc(390002);
		labelAchieveBtn.text = InstanceMng.instance.GetDesc(140025);
		labelPropShare.text = InstanceMng.instance.GetDesc (60011);
		labelTitle.text = InstanceMng.instance.GetDesc (410018);

	}

    protected override void  OnOpen()
    {
	   UpdataInfo ();
    }

	/// <summary>
	/// Clears each pooled row's data and hides it, but keeps the objects in mItems for the next
	/// UpdateTaskList, then clears the resource loader.
	/// </summary>
	protected override void OnClose()
	{
		if(mItems.Count != 0)
		{
			for(int i = 0; i < mItems.Count; i++)
			{
				HatchTaskItem item = mItems[i];
				item.SetData(null);
				item.gameObject.SetActive(false);
			}
		}
		InstanceMng.instance.resLoader.Clear ();
	}

	/// <summary>
	/// For limit 0 the server draw runs now and DrawSucceed follows in OnDraw. For limit 1 the
	/// success panel shows without a request, and the actual draw comes from its share button
	/// through OnClickShare and OnShareDraw.
	/// </summary>
	public void OnClickDraw()
	{
		if(mData.activity.limit == 0)
		{
			InstanceMng.instance.GetLogicModule<IHatch>().Draw(0, 1, 0, OnDraw);
		}else if (mData.activity.limit == 1)
		{
			DrawSucceed();
		}
	}
	
	/// <summary>
	/// On success, shows the success panel and switches from the draw button back to the continue
	/// button with the reward count hidden.
	/// </summary>
	void OnDraw(int statusCode)
	{
		if(statusCode == 0)
		{
			DrawSucceed();
			labelRewardCount.gameObject.SetActive(false);
			objContinue.SetActive(true);
			objDraw.SetActive (false);
		}else
		{
			// Only these three codes get feedback, and any other failure code is ignored. For
			// ACTIVITY_NO_ITEM, dismissing the alert pops the panel.
			switch (statusCode)
			{
			case StatusCode.ACTIVITY_NO_ITEM:
				PopupMsgBox.Alert(null,InstanceMng.instance.GetDesc(340032),InstanceMng.instance.GetDesc(10001),
				                  delegate(object obj)
				                 {
				                 	InstanceMng.instance.uiMng.PopState();
				                 });
				break;
			case StatusCode.ACTIVITY_REWARD_DRAWED:
				PopupMsg.Show(InstanceMng.instance.GetDesc(350025)); 
				break;
			case StatusCode.NOT_GET_TARGET:
				PopupMsg.Show(InstanceMng.instance.GetDesc(370015)); 
				break;

			}
		}
	}

	/// <summary>
	/// Success path for the limit-1 flow: opens the share popup, closes the success panel, and
	/// resets the buttons as OnDraw does. Errors are handled the same way as in OnDraw.
	/// </summary>
	void OnShareDraw(int statusCode)
	{
		if(statusCode == 0)
		{
			InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_HATCH;
			PopupMng.Show (UIState.SHARE);
			labelRewardCount.gameObject.SetActive(false);
			objContinue.SetActive(true);
			objDraw.SetActive (false);
			objDrawSucceed.SetActive(false);
		}else
		{
			switch (statusCode)
			{
			case StatusCode.ACTIVITY_NO_ITEM:
				PopupMsgBox.Alert(null,InstanceMng.instance.GetDesc(340032),InstanceMng.instance.GetDesc(10001),
				                  delegate(object obj)
				                  {
					InstanceMng.instance.uiMng.PopState();
				});
				break;
			case StatusCode.ACTIVITY_REWARD_DRAWED:
				PopupMsg.Show(InstanceMng.instance.GetDesc(350025)); 
				break;
			case StatusCode.NOT_GET_TARGET:
				PopupMsg.Show(InstanceMng.instance.GetDesc(370015)); 
				break;
				
			}
		}
	}

	public void OnClickAchieve()
	{
		InstanceMng.instance.GetLogicModule<IHatch>().Draw(mAchieveStep,mAchieveType,mAchieveItemId,OnAchieveDraw);
	}

	/// <summary>
	/// On success, HatchAchieve runs again; the claimed step's drawState bit is now set, so it
	/// moves on to the next unclaimed entry or hides the section.
	/// </summary>
	void OnAchieveDraw(int statusCode)
	{
		if(statusCode == 0)
		{
			PopupMsg.Show(InstanceMng.instance.GetDesc(280010));
			HatchAchieve();
		}else
		{
			switch (statusCode)
			{
			case StatusCode.ACTIVITY_NO_ITEM:
				PopupMsgBox.Alert(null,InstanceMng.instance.GetDesc(340032),InstanceMng.instance.GetDesc(10001),
				                  delegate(object obj)
				                  {
					InstanceMng.instance.uiMng.PopState();
				});
				break;
			case StatusCode.ACTIVITY_REWARD_DRAWED:
				PopupMsg.Show(InstanceMng.instance.GetDesc(350025)); 
				break;
			case StatusCode.NOT_GET_TARGET:
				PopupMsg.Show(InstanceMng.instance.GetDesc(370015)); 
				break;
				
			}
		}
	}

	/// <summary>
	/// Asks the module for the selected task's diamond cost. The result is read from getDiamond in
	/// OnRequiredDiamond, not passed as an argument.
	/// </summary>
	public void OnClickTrue()
	{
		InstanceMng.instance.GetLogicModule<IHatch>().GetDiamondRequired(mSelectItem.data.id, OnRequiredDiamond);
	}

	public void OnClickCancel()
	{
		objPopup.SetActive(false);
		labelPropDescribe.text = string.Empty;
		labelPropReduce.text = string.Empty;
		PropIconClear();
	}

	/// <summary>
	/// A positive cost asks for confirmation first. On confirm, the user's diamonds are compared
	/// locally and it either submits or opens recharge; for example, a cost of 30 with 25 diamonds
	/// opens recharge. A cost of 0 submits at once.
	/// </summary>
	void OnRequiredDiamond()
	{
		int Diamond = InstanceMng.instance.GetLogicModule<IHatch>().getDiamond;
		if(Diamond > 0)
		{
			PopupMsgBox.Alert(string.Empty,string.Format(InstanceMng.instance.GetDesc(40005),Diamond),
			                  delegate(object obj)
			                  {
				User user = InstanceMng.instance.GetLogicModule<IUser>().user;
				
				if (user.diamondValue >= Diamond)
				{
					InstanceMng.instance.GetLogicModule<IHatch>().Submit(mSelectItem.data.step,mSelectItem.data.id,OnSubmit);
				}
				else
				{
					PopupMng.Show (UIState.RECHARGE);
				}
			});
		}else
		{
			InstanceMng.instance.GetLogicModule<IHatch>().Submit(mSelectItem.data.step,mSelectItem.data.id,OnSubmit);
		}
	}

    /// <summary>
    /// On success, updates the row and dialog text, closes the popup, refreshes achievement and
    /// progress, and starts the 15 s task dialog timer read by Update.
    /// </summary>
    void OnSubmit(int statusCode)
    {
        if (statusCode == 0)
        {
            if(mSelectItem != null)
            {
                labelTaskDialog.text = GameTool.GetStringByLanguage(mSelectItem.data.description);
                mSelectItem.UpdataInfo();
            }

            OnClickCancel();
			HatchAchieve();
			Progress();

            mShowDialog = true;
            long time = LogicTime.curTime.AsLong();
            mShowTime = time + SHOW_DIALOG_TIME;
            objDialogBg.SetActive(true);
        }else
        {
			switch (statusCode)
			{
			case StatusCode.ACTIVITY_NO_ITEM:
				PopupMsgBox.Alert(null,InstanceMng.instance.GetDesc(340032),InstanceMng.instance.GetDesc(10001),
				                  delegate(object obj)
				                  {
							InstanceMng.instance.uiMng.PopState();
						});
					break;
			// Status 3 is matched as a literal number. NOT_ENOUGH_DIAMOND opens recharge, and
			// other codes are ignored.
			case 3:
					PopupMsg.Show(InstanceMng.instance.GetDesc(380013)); 
					break;
			case StatusCode.NOT_ENOUGH_DIAMOND:
					PopupMng.Show (UIState.RECHARGE); 
					break;

			}
        }
    }

	/// <summary>
	/// UpdateTaskList gives each row this panel through Init(this). This method stores the row for
	/// the later submit and opens the prop popup for it.
	/// </summary>
	public void SelectItem(HatchTaskItem item)
	{
		mSelectItem = item;
		EnterSelect ();

	}

    void Update()
    {
		// Adds frame time in milliseconds and runs the task cooldowns only once per
		// DELTA_TIME_THRESHOLD. Every task item in mItems is updated.
		mDeltaTime += (int)(Time.deltaTime * LogicTime.MILLISECOND_IN_SECONDS);
		if (mDeltaTime > LogicTime.DELTA_TIME_THRESHOLD)
		{
			for (int i = 0; i < mItems.Count; i++)
			{
				mItems[i].CDTime();
			}
			mDeltaTime = 0;
		}

        // remainingMs is truncated to whole seconds, so the dialog hides as soon as less than one
        // second remains. For example, 999 ms becomes 0 and the dialog hides, while 1500 ms
        // becomes 1 and it stays.
        if (mShowDialog)
        {
            long time = LogicTime.curTime.AsLong();
            long remainingMs = mShowTime - time;
            long remainingSeconds = remainingMs / LogicTime.MILLISECOND_IN_SECONDS;

            if(remainingSeconds <= 0)
            {
                objDialogBg.SetActive(false);
                mShowDialog = false;
            }
        }
    }

	/// <summary>
	/// Loads the activity model, choosing the md5 for Android or iOS by platform. The model is
	/// parented under tfAnimalRoot on its layer, its transform is reset, and it starts looping
	/// "idle". Texture callbacks check their target for null because loading is asynchronous.
	/// </summary>
	private void UpdataInfo()
	{
		mData = InstanceMng.instance.GetLogicModule<IHatch>().hatchData;
        InstanceMng.instance.resLoader.GetRes<GameObject>(mData.activity.information, delegate(string path, object obj, object param)
        {
            GameObject go = (GameObject)obj;

            if (go != null)
            {
                go.layer = tfAnimalRoot.gameObject.layer;
                go.transform.parent = tfAnimalRoot;
                go.transform.ClearPRS();

                mSkeAnm = go.GetComponent<SkeletonAnimation>();
                if (mSkeAnm != null)
                {
                    mSkeAnm.state.SetAnimation(0, "idle", true);
                }
            }
        }, null, InstanceMng.instance.platform == LogicPlatform.LP_ANDROID ? mData.activity.md5Information : mData.activity.iosMd5);

		DateTime sTime = new time_t(mData.activity.startTime).dTime;
		DateTime eTime = new time_t(mData.activity.endTime).dTime;
		// Only month and day of the start and end times are shown.
		labelActTime.text = string.Format(InstanceMng.instance.GetDesc(390001),sTime.Month,sTime.Day, eTime.Month,eTime.Day);
		labelActDescribe.text = GameTool.GetStringByLanguage(mData.activity.description);
		labelAnimalCount.text = mData.activity.count.ToString();
		InstanceMng.instance.resLoader.GetUITex(mData.activity.icon, delegate(string path, object obj, object param) 
		{
			Texture tex = obj as Texture;
			if(tex != null && texBackground != null)
			{
				texBackground.mainTexture = tex;
			}
		}, null, mData.activity.md5);
		animalDef = InstanceMng.instance.GetLogicModule<IAnimal> ().GetAnimalDef(mData.activity.animalDefId);
		// The portrait is requested only for a nonzero animal id. animalDef may still be null for
		// id 0, which is why DrawSucceed checks it.
		if(mData.activity.animalDefId != 0)
		{
			InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, delegate(string path, object obj, object param) 
			{
				Texture tex = obj as Texture;
				if(tex != null && texAnimal != null)
				{
					texAnimal.mainTexture = tex;
				}
			});
		}
		// Hides all popups before the sections are rebuilt, so a reopened panel starts closed.
		objDialogBg.SetActive (false);
		objPopup.SetActive(false);
		objDrawSucceed.SetActive (false);
		objBuyFood.SetActive (false);
		UpdateTaskList();
		HatchAchieve ();
		Progress();
	}

	/// <summary>
	/// Walks achieveItem in order. For types 2 and 3 it sets the remaining-count label and enables
	/// the button once countTotal has reached target. The first entry whose step bit in drawState
	/// is clear becomes the claimable reward and the loop stops. Entries with their bit set hide
	/// the section, so it stays hidden when all are claimed.
	/// </summary>
	void HatchAchieve()
	{
		mAchieveItem = InstanceMng.instance.GetLogicModule<IHatch>().achieveItem;
		if (mAchieveItem.Count == 0) 
		{
			objAchieve.SetActive (false);
		}else
		{
			objAchieve.SetActive (true);
		}
		for(int i = 0;i < mAchieveItem.Count;i++)
		{
			if(mAchieveItem[i].type == 2)
			{
				// For example, target 50 and countTotal 38 show 12 with the button disabled, while
				// countTotal 60 shows 0 with the button enabled.
				int value = (int)(mAchieveItem[i].target - mData.countTotal);
				if(value > 0)
				{
					labelAchieve.text = string.Format(InstanceMng.instance.GetDesc(390003),mAchieveItem[i].target - mData.countTotal);
					btnAchieve.isEnabled = false;
				}else
				{
					labelAchieve.text = string.Format(InstanceMng.instance.GetDesc(390003),0);
					btnAchieve.isEnabled = true;
				}
				mAchieveType = 2;
			}else if (mAchieveItem[i].type == 3)
			{
				int value = (int)(mAchieveItem[i].target - mData.countTotal);
				if(value > 0)
				{
					labelAchieve.text = string.Format(InstanceMng.instance.GetDesc(390004), mAchieveItem[i].target - mData.countTotal);
					btnAchieve.isEnabled = false;
				}else
				{
					labelAchieve.text = string.Format(InstanceMng.instance.GetDesc(390004),0);
					btnAchieve.isEnabled = true;
				}
				mAchieveType = 3;
			}		
			// Bit test: with drawState 0b0010, step 1 (mask 2) counts as claimed, and step 2 (mask
			// 4) is unclaimed and is selected.
			if((mData.drawState & (1 << mAchieveItem[i].step)) != (1 << mAchieveItem[i].step))
			{
				objAchieve.SetActive (true);
				mAchieveItemId = mAchieveItem[i].id;
				mAchieveStep = mAchieveItem[i].step;
				labelAReward.text = string.Format("x" + mAchieveItem[i].count);
				AnimalDef def = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mAchieveItem[i].animalDefId);
				// Both badges are reset first. An animal reward shows only its portrait; a prop
				// reward shows the badge matching rewardProp.type.
				Fragment.gameObject.SetActive(false);
				Crowm.gameObject.SetActive(false);
				if (mAchieveItem[i].animalDefId != 0)
				{
					InstanceMng.instance.resLoader.GetUITex(def.portrait, delegate(string path, object obj, object param) 
					{
						Texture tex = obj as Texture;
						if(tex != null && TexIcon != null)
						{
							TexIcon.mainTexture = tex;
						}
					});
				}else
				{
					if(mAchieveItem[i].rewardProp.type == Prop.TYPE_FRAGMENT)
					{
						Fragment.gameObject.SetActive(true);
					}else
					{
						Fragment.gameObject.SetActive(false);
					}
					if(mAchieveItem[i].rewardProp.type == Prop.TYPE_CROWM)
					{
						Crowm.gameObject.SetActive(true);
					}else
					{
						Crowm.gameObject.SetActive(false);
					}
					InstanceMng.instance.resLoader.GetUITex(mAchieveItem[i].prop.icon, delegate(string path, object obj, object param) 
					{
						Texture tex = obj as Texture;
						if(tex != null && TexIcon != null)
						{
							TexIcon.mainTexture = tex;
						}
					});
				}
				break;			
			}else
			{
				objAchieve.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Splits points into completed cycles and the remainder of the current cycle. For example,
	/// point 230 and target 100 give count 2, slider 0.3 and label "30/100".
	/// </summary>
	private void Progress()
	{
		int count = Convert.ToInt32(mData.point / mData.activity.target);
		int rewardCount;
		rewardCount = count * mData.activity.count;
		labelRewardCount.text = rewardCount.ToString();
		sliderProgress.value = (float)(mData.point - count * (int)mData.activity.target) / (float)mData.activity.target;
		labelProgress.text = string.Format((mData.point - count * (int)mData.activity.target) + "/" + mData.activity.target);
		// With at least one full cycle, the label shows "x" plus the cycle count and the draw
		// button replaces the continue button.
		if(count >= 1)
		{
			objContinue.SetActive(false);
			objDraw.SetActive(true);
			labelRewardCount.text = string.Format("x" + count);
			labelRewardCount.gameObject.SetActive(true);
		}else
		{
			objContinue.SetActive(true);
			objDraw.SetActive(false);
			labelRewardCount.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Opens the popup for mSelectItem, so SelectItem must have set it first.
	/// </summary>
	private void EnterSelect()
	{
		objPopup.SetActive(true);
		labelPropDescribe.text = mSelectItem.data.gift.description;
		PropInfo(mSelectItem.data.step);
	}

	/// <summary>
	/// Shows up to two required props for the step, with owned and needed counts in NGUI colour
	/// tags: green when owned is at least needed, red otherwise. For example, needing 5 and owning
	/// 3 gives "[FF0123]3[-][1C5121]/5[-]". A missing owned entry counts as 0.
	/// </summary>
	private void PropInfo(int step)
	{
		PropIconClear();
		labelPropCount1.text = string.Empty;
		labelPropCount2.text = string.Empty;
		List<DropGroupItem> propList = InstanceMng.instance.GetLogicModule<IHatch>().GetProps(step);
		UserProp userPropOne = null;
		UserProp userPropTwo = null;
		for(int i = 0;i < propList.Count;i++)
		{
			// GetProp looks up the user's holding by prop id and type; a null result is treated as
			// owning none.
			userPropOne = InstanceMng.instance.GetLogicModule<IProp>().GetProp(propList[0].prop.id,propList[0].prop.type);
			if(propList.Count == 2)
			{
				userPropTwo = InstanceMng.instance.GetLogicModule<IProp>().GetProp(propList[1].prop.id,propList[1].prop.type);
			}
			if(i == 0)
			{
				texIconOne.SetCommonIcon(propList[i].displayData);
				texIconOne.gameObject.SetActive(true);
				if(userPropOne != null)
				{
					if(propList[i].count <= userPropOne.count)
					{
						labelPropCount1.text = string.Format("[1C5121]{0}/{1}[-]",userPropOne.count,propList[i].count);
					}else
					{
						labelPropCount1.text = string.Format("[FF0123]{0}[-][1C5121]/{1}[-]",userPropOne.count,propList[i].count);
					}
				}else
				{
					labelPropCount1.text = string.Format("[FF0123]{0}[-][1C5121]/{1}[-]",0,propList[i].count);
				}
			}else if(i == 1)
			{
				texIconTwo.SetCommonIcon(propList[i].displayData);
				texIconTwo.gameObject.SetActive(true);
				if(userPropTwo != null)
				{
					if(propList[i].count <= userPropTwo.count)
					{
						labelPropCount2.text = string.Format("[1C5121]{0}/{1}[-]",userPropTwo.count,propList[i].count);
					}else
					{
						labelPropCount2.text = string.Format("[FF0123]{0}[-][1C5121]/{1}[-]",userPropTwo.count,propList[i].count);
					}
				}else
				{
					labelPropCount2.text = string.Format("[FF0123]{0}[-][1C5121]/{1}[-]",0,propList[i].count);
				}
			}
			// ShowType runs on every pass, and the last call decides the button state. If either
			// owned entry is missing, both owned counts are passed as 0.
			if(propList.Count == 2)
			{
				if(userPropOne != null && userPropTwo != null)
				{
					ShowType(propList[0].prop.type,propList[0].count,userPropOne.count,propList[1].count,userPropTwo.count);
				}else if(userPropOne == null || userPropTwo == null)
				{
					ShowType(propList[0].prop.type,propList[0].count,0,propList[1].count,0);
				}
			}else if(propList.Count == 1)
			{
				if(userPropOne != null)
				{
					ShowType(propList[0].prop.type,propList[0].count,userPropOne.count);
				}else
				{
					ShowType(propList[0].prop.type,propList[0].count,0);
				}
			}
		}
	}

	/// <summary>
	/// Only the first prop's type is checked. For food, any shortfall swaps the confirm button for
	/// the buy-food button; for example, needing 3 and 2 while owning 3 and 1 shows buy food. Every
	/// other type allows confirm.
	/// </summary>
	public void ShowType(int type, int count1, int userCount1,int count2 = 0,int userCount2 = 0)
	{
		if(type == Prop.TYPE_FOOD)
		{
			if(count1 > userCount1 || count2 > userCount2)
			{
				labelPropReduce.text = InstanceMng.instance.GetDesc(390008); 
				objTrueBtn.SetActive(false);
				objBuyFood.SetActive(true);
			}else
			{
				labelPropReduce.text = InstanceMng.instance.GetDesc(390006); 	
				objTrueBtn.SetActive(true);
				objBuyFood.SetActive(false);
			}
		}else
		{
			labelPropReduce.text = InstanceMng.instance.GetDesc(390005); 	
			objTrueBtn.SetActive(true);
			objBuyFood.SetActive(false);
		}
	}

	private void PropIconClear()
	{
		texIconOne.gameObject.SetActive(false);
		texIconTwo.gameObject.SetActive(false);
	}

	/// <summary>
	/// The share button follows the server's function-hidden flag, and the share text depends on
	/// the activity's limit value (0 or 1).
	/// </summary>
	private void DrawSucceed()
	{
		objDrawSucceed.SetActive (true);
		objShareBtn.SetActive (!InstanceMng.instance.GetLogicModule<ISystem> ().CheckFunctionHidden (ServerConfig.FUNCTION_SHARE));
		labelShareDes.text = GameTool.GetStringByLanguage (mData.activity.name);
		if(animalDef != null)
		{
			InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, delegate(string path, object obj, object param) 
			{
				Texture tex = obj as Texture;
				if(tex != null && texCommon != null)
				{
					texCommon.mainTexture = tex;
				}
			});
		}
		if(mData.activity.limit == 0)
		{
			labelShare.text = InstanceMng.instance.GetDesc(40019);
		}else if(mData.activity.limit == 1)
		{
			labelShare.text = InstanceMng.instance.GetDesc(390007);
		}
	}

    /// <summary>
    /// Copies HATCH_TASK items into a new list, so the sort in UpdateTaskList does not reorder the
    /// activity's own item list.
    /// </summary>
    private List<ActivityItem> GetTaskItems()
    {
		List<ActivityItem> list = new List<ActivityItem>();
        List<ActivityItem> items = mData.activity.items;

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].type == HatchData.HATCH_TASK)
            {
                list.Add(items[i]);
            }
        }
        return list;
    }

	/// <summary>
	/// Sorts tasks by ascending step and binds them to pooled rows, creating new rows only when the
	/// pool is too small. Leftover rows are hidden, then the grid and scroll view are reset.
	/// </summary>
	public void UpdateTaskList()
	{
        List<ActivityItem> listData = GetTaskItems();
        listData.Sort((x,y)=>x.step.CompareTo(y.step));
		for (int i = 0;i < listData.Count; i++)
        {
			HatchTaskItem item;
			if (i < mItems.Count)
			{
				item = mItems[i];
				item.gameObject.SetActive(true);
			}
			else
			{
				GameObject go = GameTool.Inst(pfHatchTaskItem, gridItem.transform);
				item = go.GetComponent<HatchTaskItem>();
                item.Init(this);
				// Zero-padded to three digits, so i = 7 gives "HatchTaskItem007".
				item.name = string.Format("HatchTaskItem{0:000}", i);
				
				mItems.Add(item);
			}

			item.SetData(listData[i]);
        }
        for (int i = listData.Count; i < mItems.Count; i++)
		{
			mItems[i].gameObject.SetActive(false);
		}
		// Flags the grid to lay out its active children again, since rows were just shown, hidden
		// or added.
		gridItem.repositionNow = true;

		svTask.ResetPosition();
		Resources.UnloadUnusedAssets();
	}
}
