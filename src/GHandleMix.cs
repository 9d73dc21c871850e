/*
 * Defines the step handlers that lead a player through lobby features with on-screen pointers:
 * mixing, the prop store upgrade, quests, the shake hint, shipping and the animal store. Each
 * class is a GuideHandlerBase whose attributed StepN methods are polled once per frame by the base
 * Update; a step returning true moves the guide to the attribute's next step, and -1 ends it.
 * Inside a step the flag field runs 0, 1, 2: at 0 the step finds its panel and shows a pointer,
 * setting flag to 1, the pointer's click callback raises it to 2, and the next poll resets it to 0
 * and returns true. Returning true while flag is still 0 skips the step without showing anything,
 * and returning false waits for a later frame.
 */
using UnityEngine;

/// <summary>
/// Serves both the Mix and Mix_Able entries, because GetHandleScripteName keeps only the text
/// before the underscore; guideEntry picks the prompts and branches that differ between them.
/// </summary>
public class GHandleMix : GuideHandlerBase
{
	const int STEP_0 = 0;
	const int STEP_1 = 1;
	const int STEP_2 = 2;
	const int STEP_3 = 3;

	/// <summary>
	/// Shared by the steps and their callbacks: 0 idle, 1 pointer shown and waiting for the click,
	/// 2 clicked and ready to advance; each step resets it to 0 before returning true so the next
	/// step starts from its idle branch.
	/// </summary>
	int flag = 0;
	/// <summary>
	/// Looked up in Step0 and reused by ViewUpDown, so Step1 relies on Step0 having found the lobby
	/// panel; it is assigned even when Step0 skips.
	/// </summary>
	PanelLobby mPanelLobby;
	PanelMix mPanelMix;

	public GHandleMix()
	{

	}

	[AttrGuideHandleMethod(STEP_0, STEP_1)]
	public bool Step0()
	{
		if (flag == 0)
		{
			mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
			if (mPanelLobby == null)
				return false;

			// A missing lobby panel keeps the guide on step 0 by returning false; when isDown is
			// false the step is skipped and the flow goes straight to Step1.
			if (!mPanelLobby.isDown)
				return true;

			flag++;
			// The text id is the first value for the Mix entry and the second for any other entry.
			PanelGuide.instance.ShowGuide(mPanelLobby.spriteUpDown.transform, PointState.PS_TOP_LEFT, (guideEntry == GuideHandleEntry.Mix) ? 170028 : 170046,
				() =>
			{
				mPanelLobby.OnClickUpDown();

				flag++;
			}, NpcShowState.SS_NONE, TalkState.TS_TOP);
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	[AttrGuideHandleMethod(STEP_1, STEP_2)]
	bool Step1()
	{
		if (flag == 0)
		{
			// Delays the pointer by 0.3 seconds through MonoBehaviour.Invoke; flag is raised at
			// once so polls during the delay do not schedule a second call.
			Invoke("ViewUpDown", 0.3f);
			flag++;
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Called by name from Step1, so its name must match that string; its click opens the mix panel
	/// through OnClickMix and raises flag to 2 for Step1 to finish.
	/// </summary>
	void ViewUpDown()
	{
		PanelGuide.instance.ShowGuide(mPanelLobby.tfBtnMix, PointState.PS_TOP, (guideEntry == GuideHandleEntry.Mix) ? 170028 : 170046,
			() =>
		{
			mPanelLobby.OnClickMix();

			flag++;
		}, NpcShowState.SS_NONE, TalkState.TS_TOP);
	}

	[AttrGuideHandleMethod(STEP_2, STEP_3)]
	bool Step2()
	{
		if (flag == 0)
		{
			mPanelMix = UIUtility.GetPanelScript<PanelMix>(UIState.MIX, UIUtility.DEFAULT_SCREEN);
			// Returning false keeps polling across the panel change until the mix panel can be
			// found.
			if (mPanelMix == null)
				return false;

			flag++;
			// The Mix entry selects the guide recipe and points at its second prop, clicking that
			// prop's count label, so texProps and labelPropNums need at least two entries; other
			// entries point at guideAbleMixItem and trigger its OnClickMix.
			if (guideEntry == GuideHandleEntry.Mix)
			{
				mPanelMix.SelectGuideMix();
				MixItem mixItem = mPanelMix.guideMixItem;

				PanelGuide.instance.ShowGuide(mixItem.texProps[1].transform, PointState.PS_RIGHT, 170044,
					() =>
				{
					mixItem.OnClickProp(mixItem.labelPropNums[1].gameObject);

					flag++;
				}, NpcShowState.SS_NONE, TalkState.TS_BOTTOM);
			}
			else
			{
				MixItem mixItem = mPanelMix.guideAbleMixItem;

				PanelGuide.instance.ShowGuide(mixItem.texCommon.transform, PointState.PS_RIGHT, 170044,
					() =>
				{
					mixItem.OnClickMix();

					flag++;
				}, NpcShowState.SS_NONE, TalkState.TS_NONE);
			}
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	[AttrGuideHandleMethod(STEP_3, -1)]
	bool Step3()
	{
		if (flag == 0)
		{
			// For Mix_Able the panel is left open: true moves to step -1, which the base Update
			// turns into FinishGuide on the next frame.
			if (guideEntry == GuideHandleEntry.Mix_Able)
				return true;

			flag++;
			// Other entries point at the close transform and call OnClickBack on the panel found
			// in Step2.
			PanelGuide.instance.ShowGuide(mPanelMix.tfClose, PointState.PS_RIGHT, 0,
				() =>
			{
				mPanelMix.OnClickBack();
				flag++;
			}, NpcShowState.SS_NONE, TalkState.TS_NONE);
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}
}

/// <summary>
/// Four steps in fixed order: open the store from the lobby, switch to the prop tab, open the
/// upgrade view, then press upgrade in the storage upgrade popup.
/// </summary>
public class GHandlePropStore : GuideHandlerBase
{
	const int STEP_0 = 0;
	const int STEP_1 = 1;
	const int STEP_2 = 2;
	const int STEP_3 = 3;

	int flag = 0;
	PanelLobby mPanelLobby;
	PanelStore mPanelStore;
	PopupStorageUpgrade mPopupStorageUpgrade;

	public GHandlePropStore()
	{

	}

	[AttrGuideHandleMethod(STEP_0, STEP_1)]
	public bool Step0()
	{
		if (flag == 0)
		{
			mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
			if (mPanelLobby == null)
				return false;

			flag++;
			PanelGuide.instance.ShowGuide(mPanelLobby.tfBtnStore, PointState.PS_RIGHT, 170043,
				() =>
			{
				mPanelLobby.OnClickGraze();

				flag++;
			}, NpcShowState.SS_LEI, TalkState.TS_BOTTOM);

		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	[AttrGuideHandleMethod(STEP_1, STEP_2)]
	bool Step1()
	{
		if (flag == 0)
		{
			mPanelStore = UIUtility.GetPanelScript<PanelStore>(UIState.STORE, UIUtility.DEFAULT_SCREEN);
			if (mPanelStore == null)
				return false;

			flag++;
			PanelGuide.instance.ShowGuide(mPanelStore.toggleProp.transform, PointState.PS_RIGHT, 0,
				() =>
			{
				// The prop tab is chosen by setting the toggle's value directly rather than
				// through a panel method.
				mPanelStore.toggleProp.value = true;

				flag++;
			}, NpcShowState.SS_NONE, TalkState.TS_NONE);
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	[AttrGuideHandleMethod(STEP_2, STEP_3)]
	bool Step2()
	{
		if (flag == 0)
		{
			flag++;
			// Uses mPanelStore from Step1 without a fresh lookup, so Step1 must have run in this
			// handler first.
			PanelGuide.instance.ShowGuide(mPanelStore.btnOpenUpgrade.transform, PointState.PS_LEFT, 0,
				() =>
			{
				mPanelStore.OnClickOpenUpgrade();

				flag++;
			}, NpcShowState.SS_NONE, TalkState.TS_NONE);

		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	[AttrGuideHandleMethod(STEP_3, -1)]
	bool Step3()
	{
		if (flag == 0)
		{
			// The popup is looked up on ADDITIVE_SCREEN instead of DEFAULT_SCREEN; false keeps
			// polling until it appears after OnClickOpenUpgrade.
			mPopupStorageUpgrade = UIUtility.GetPanelScript<PopupStorageUpgrade>(UIState.STORAGE_UPGRADE, UIUtility.ADDITIVE_SCREEN);
			if (mPopupStorageUpgrade == null)
				return false;

			flag++;
			PanelGuide.instance.ShowGuide(mPopupStorageUpgrade.tfBtnUpgrade, PointState.PS_RIGHT, 0,
				() =>
			{
				mPopupStorageUpgrade.OnClickUpgradeStorage();

				flag++;
			}, NpcShowState.SS_NONE, TalkState.TS_NONE);
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}
}

/// <summary>
/// For the Quest entry Step1 returns true at once, so the flow goes from opening the quest panel
/// straight to the submit pointer.
/// </summary>
public class GHandleQuest : GuideHandlerBase
{
	const int STEP_0 = 0;
	const int STEP_1 = 1;
	const int STEP_2 = 2;

	int flag = 0;
	PanelLobby mPanelLobby;
	PanelQuest mPanelQuest;

	public GHandleQuest()
	{

	}

	[AttrGuideHandleMethod(STEP_0, STEP_1)]
	public bool Step0()
	{
		if (flag == 0)
		{
			mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
			if (mPanelLobby == null)
				return false;

			flag++;
            // Both branches run EnterGuide with sQuestPos and show the pointer from its callback;
            // the pending-guide branch adds an NPC prompt and advances through flag, while the
            // other shows a bare pointer and ends the guide from inside its callback.
            if (User.mainUser.NeedGuide(User.GUIDE_QUEST_AGAIN))
            {
				//第一次进入，才需要走路
                LobbyMain.instance.EnterGuide(LobbyMain.sQuestPos, () =>
                {
                    PanelGuide.instance.ShowGuide(PanelGuide.instance.objMain.transform, PointState.PS_RIGHT, (guideEntry == GuideHandleEntry.Quest) ? 170010 : 170051,
                    () =>
                	{
                		InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.QUEST);

                		flag++;
                	}, NpcShowState.SS_FENG, TalkState.TS_BOTTOM);
                });
			}
			else
			{
                // FinishGuide clears current here, so the true returned only changes guideStep on
                // a handler already scheduled for destruction.
                if (InstanceMng.instance.net.isNetBusy)
                {
                    FinishGuide();
                    return true;
                }

				LobbyMain.instance.EnterGuide(LobbyMain.sQuestPos, () =>
				{
					if (mPanelLobby == null)
					{
						FinishGuide();
						return;
					}

					PanelGuide.instance.ShowGuide(PanelGuide.instance.objMain.transform, PointState.PS_RIGHT, 0, () =>
					{
						InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.QUEST);
						// This branch never raises flag, so Step0 keeps returning false until
						// FinishGuide destroys the handler.
						FinishGuide();
					}, NpcShowState.SS_NONE, TalkState.TS_NONE);
				});
			}
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	[AttrGuideHandleMethod(STEP_1, STEP_2)]
	public bool Step1()
	{
		if (flag == 0)
		{
			mPanelQuest = UIUtility.GetPanelScript<PanelQuest>(UIState.QUEST, UIUtility.DEFAULT_SCREEN);
			if (mPanelQuest == null)
				return false;

            if (guideEntry == GuideHandleEntry.Quest)
                return true;

			flag++;
			// Points at the first quest prop, index 0, and the click selects it through
			// SelectFirstProp.
			PanelGuide.instance.ShowGuide(mPanelQuest.texProps[0].transform, PointState.PS_RIGHT, 170039,
				() =>
			{
				mPanelQuest.SelectFirstProp();

				flag++;
			}, NpcShowState.SS_NONE, TalkState.TS_NONE);
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	[AttrGuideHandleMethod(STEP_2, -1)]
	public bool Step2()
	{
		if (flag == 0)
		{
			// When CheckFunction reports the quest function off, true leads to step -1 and the
			// guide finishes without a submit pointer.
			if (!InstanceMng.instance.GetLogicModule<IUser>().CheckFunction(FunctionLevelData.TYPE_QUEST))
				return true;

			if (!InstanceMng.instance.GetLogicModule<IUser>().CheckFunction(FunctionLevelData.TYPE_QUEST))
				return true;

			// tcSubmit and tsSubmit are enabled only while the pointer is shown and are disabled
			// again before OnClickSubmit runs in the callback.
			mPanelQuest.tcSubmit.enabled = true;
			mPanelQuest.tsSubmit.enabled = true;
			flag++;
			PanelGuide.instance.ShowGuide(mPanelQuest.btnSubmit.transform, PointState.PS_LEFT, 0,
				() =>
			{
				mPanelQuest.tcSubmit.enabled = false;
				mPanelQuest.tsSubmit.enabled = false;

				mPanelQuest.OnClickSubmit();

				flag++;
			}, NpcShowState.SS_NONE, TalkState.TS_NONE);
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}
}

/// <summary>
/// One step: with the Shake guide pending it plays the shake hint with an NPC prompt; otherwise it
/// replays it bare, first ending the guide if the network is busy or the lobby panel is missing.
/// </summary>
public class GHandleShake : GuideHandlerBase
{
	const int STEP_0 = 0;
	const int STEP_1 = 1;

	int flag = 0;

	public GHandleShake()
	{

	}

	[AttrGuideHandleMethod(STEP_0, -1)]
	public bool Step0()
	{
		if (flag == 0)
		{
			// flag is raised before either branch, so the early FinishGuide exits leave it at 1 on
			// a handler that is being destroyed.
			flag++;
            if (User.mainUser.NeedGuide(User.GUIDE_SHAKE))
            {
                PanelGuide.instance.GuideShake();
                // A null target with PS_NONE shows the prompt without pointing at a control; the
                // callback only raises flag.
                PanelGuide.instance.ShowGuide(null, PointState.PS_NONE, 170023,
                               () =>
                               {

                                   flag++;
                               }, NpcShowState.SS_FENG, TalkState.TS_BOTTOM);
            }
            else
            {
                if (InstanceMng.instance.net.isNetBusy)
                {
                    FinishGuide();
                    return true;
                }

                PanelLobby panelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
                if (panelLobby == null)
                {
                    FinishGuide();
                    return true;
                }

                PanelGuide.instance.GuideShake();
                PanelGuide.instance.ShowGuide(null, PointState.PS_NONE, 0,
                               () =>
                               {

                                   flag++;
                               }, NpcShowState.SS_NONE, TalkState.TS_NONE);
            }
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}
}

public class GHandleShipping : GuideHandlerBase
{
	const int STEP_0 = 0;

	int flag = 0;
	PanelLobby mPanelLobby;

	public GHandleShipping()
	{

	}

	[AttrGuideHandleMethod(STEP_0, -1)]
	public bool Step0()
	{
		if (flag == 0)
		{
			mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
			if (mPanelLobby == null)
				return false;

			flag++;
			LobbyMain.instance.EnterGuide(LobbyMain.sShippingPos, () =>
			{
				PanelGuide.instance.ShowGuide(PanelGuide.instance.objMain.transform, PointState.PS_RIGHT, 170032,
				() =>
				{
					// The shipping user id is set to the main user's id before the state change
					// opens the shipping view.
					InstanceMng.instance.uiInfo.shippingUserId = User.mainUser.id;
					InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.SHIPPING);

					flag++;
				}, NpcShowState.SS_FENG, TalkState.TS_BOTTOM);
			});
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}
}

/// <summary>
/// Steps 1 to 3 each return true at once when IAnimal.freezeAnimals is empty, so with no frozen
/// animals the flow goes from opening the store directly to Step4.
/// </summary>
public class GHandleStore : GuideHandlerBase
{
	const int STEP_0 = 0;
	const int STEP_1 = 1;
	const int STEP_2 = 2;
	const int STEP_3 = 3;
	const int STEP_4 = 4;
	const int STEP_5 = 5;


	int flag = 0;
	PanelLobby mPanelLobby;
	PanelStore mPanelStore;

	public GHandleStore()
	{

	}

	[AttrGuideHandleMethod(STEP_0, STEP_1)]
	public bool Step0()
	{
		if (flag == 0)
		{
			mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
			if (mPanelLobby == null)
				return false;

			flag++;
			PanelGuide.instance.ShowGuide(mPanelLobby.tfBtnStore, PointState.PS_LEFT, 170008,
				() =>
			{
				mPanelLobby.OnClickGraze();

				flag++;
			}, NpcShowState.SS_LEI, TalkState.TS_BOTTOM);

		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	[AttrGuideHandleMethod(STEP_1, STEP_2)]
	bool Step1()
	{
		if (flag == 0)
		{
			// The store panel is stored before the frozen-animal check, so Step4 can use it even
			// when Steps 1 to 3 are skipped.
			mPanelStore = UIUtility.GetPanelScript<PanelStore>(UIState.STORE, UIUtility.DEFAULT_SCREEN);
			if (mPanelStore == null)
				return false;

			//不是冰冻
			if (InstanceMng.instance.GetLogicModule<IAnimal>().freezeAnimals.Count == 0)
				return true;

			flag++;
			PanelGuide.instance.ShowGuide(mPanelStore.toggleAnimal.transform, PointState.PS_RIGHT, 0,
				() =>
			{
				mPanelStore.toggleAnimal.value = true;

				flag++;
			}, NpcShowState.SS_NONE, TalkState.TS_NONE);
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	[AttrGuideHandleMethod(STEP_2, STEP_3)]
	bool Step2()
	{
		if (flag == 0)
		{
			//不是冰冻
			if (InstanceMng.instance.GetLogicModule<IAnimal>().freezeAnimals.Count == 0)
				return true;

			flag++;
			// firstAnimalItem is pointed at after Step1 switched the animal tab on; the click
			// selects it through SelectFirst.
			PanelGuide.instance.ShowGuide(mPanelStore.firstAnimalItem.transform, PointState.PS_RIGHT, 0,
				() =>
			{
				mPanelStore.SelectFirst();

				flag++;
			}, NpcShowState.SS_NONE, TalkState.TS_NONE);

		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	[AttrGuideHandleMethod(STEP_3, STEP_4)]
	bool Step3()
	{
		if (flag == 0)
		{
			//不是冰冻
			if (InstanceMng.instance.GetLogicModule<IAnimal>().freezeAnimals.Count == 0)
				return true;

			flag++;
			PanelGuide.instance.ShowGuide(mPanelStore.tfUnfreeze, PointState.PS_RIGHT, 0,
				() =>
			{
				mPanelStore.OnClickUnfreeze();

				flag++;
			}, NpcShowState.SS_NONE, TalkState.TS_NONE);
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}

	[AttrGuideHandleMethod(STEP_4, -1)]
	bool Step4()
	{
		if (flag == 0)
		{
			flag++;
			// Runs in every case and points at the close transform; its next step is -1, so the
			// guide finishes after OnClickBack.
			PanelGuide.instance.ShowGuide(mPanelStore.tfClose, PointState.PS_LEFT, 0,
				() =>
			{
				mPanelStore.OnClickBack();

				flag++;
			}, NpcShowState.SS_NONE, TalkState.TS_NONE);
		}
		else if (flag == 2)
		{
			flag = 0;
			return true;
		}

		return false;
	}
}
