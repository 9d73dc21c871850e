/*
 * Drives the quest panel: a column of QuestItem rows, a detail view for the selected quest, and
 * the reset, expedite, submit and animal-source actions on it. OnOpen fills the rows from the
 * quest module's userQuests and selects the first one. SelectItem makes a row current, and
 * EnterSelect redraws the detail from that row's data. Most actions call a logic module and
 * continue in a status-code callback that refreshes the row or the detail. Update ticks roughly
 * every LogicTime.DELTA_TIME_THRESHOLD milliseconds to run the reset and limited-time countdowns,
 * while OnClickProp and OnClickEmety open and close the prop-source popup whose animal
 * OnClickAnimal acts on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelQuest : PanelLogic
{
    public QuestItem[]			questItems;
    public GameObject			objSelect;
    public GameObject			objUnselect;
    public GameObject			objReset;
    public GameObject			objUnreset;
    public UILabel              labelName;
    public Transform			tfReward;
    public TweenScale[]			tsRewards;
    public TweenPosition[] 		tpRewards;
    public GameObject[]			effRewards;
    public UILabel				labelMoney;
    public UILabel              labelMoneyDouble;
    public UILabel				labelExp;
    public UILabel[]			labelPropNums;
    public UIPropIcon[]			texProps;
    public GameObject[]			objEnoughs;
    public UIButton             btnSubmit;
    public UILabel				labelTitle;
    public UILabel				labelResetTime;
    public UILabel				labelRequiredDiamond;
    public UILabel              labelWait;
    public UILabel              labelSpeed;
    public UILabel              labelNeedDiamond;
    public GameObject           objLimited;
    public UILabel              labelEndTime;

    public GameObject           objPropFrom;
    public GameObject           objBtn;
    public GameObject           objBtnShare;
    public UILabel				labelBtn;
    public UILabel				labelDesc;
    public UITexture			texAnimal;

    public TweenColor			tcSubmit;
    public TweenScale			tsSubmit;

    /// <summary>
    /// Milliseconds accumulated since the last countdown tick in Update. It returns to 0 after each
    /// tick.
    /// </summary>
    int							mDeltaTime = 0;
    /// <summary>
    /// The row whose quest the detail view shows. It is null until OnOpen selects a row and again
    /// after OnClose.
    /// </summary>
    QuestItem					mSelectItem;
    /// <summary>
    /// True while the selected quest's nonzero resetTime has not passed. CheckReset sets it, and
    /// UpdateSelectItem clears it once the deadline passes.
    /// </summary>
    bool						mIsReset;
    /// <summary>
    /// True while the selected quest has a nonzero endTime that has not passed. CheckLimited sets
    /// it, and UpdateSelectItem clears it on expiry.
    /// </summary>
    bool                        mIsLimited;
    /// <summary>
    /// The owned animal matching the last clicked prop, or null when HasAnimal found none.
    /// OnClickAnimal branches on it.
    /// </summary>
    Animal						mAnimal;
    AnimalDef					mAnimalDef;
    /// <summary>
    /// Transform of the prop icon currently enlarged to 1.2x, kept so it can be shrunk back when
    /// another prop is clicked or the popup closes.
    /// </summary>
    Transform					mTfProp;

    public void OnClickShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_QUEST;
        PopupMng.Show(UIState.SHARE);
    }

    /// <summary>
    /// Invoked by name from PlaySubmit 1.2 seconds after the reward animation starts. It releases
    /// the UI lock taken there under the same key, then leaves the panel.
    /// </summary>
    public void OnSubmitAnmEnd()
    {
        UILocker.UnlockUI("PanelQuest::PlaySubmit");
        OnClickBack();
    }

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    public void SelectItem(QuestItem item)
    {
        // Deselects the previous row first, so at most one row shows its selection marker.
        if (this.mSelectItem != null)
        {
            this.mSelectItem.select = false;
        }
        this.mSelectItem = item;
        this.mSelectItem.select = true;
        
        this.EnterSelect();
    }

    public void OnClickProp(GameObject objProp)
    {
        int propIndex = -1;
        // Finds the slot index by matching the clicked object against the prop count labels. The
        // previously enlarged icon is restored before the matched one is scaled up.
        for (int i = 0; i < labelPropNums.Length; i++)
        {
            if (labelPropNums[i].gameObject != objProp)
            {
                continue;
            }
            propIndex = i;

            if (mTfProp)
            {
                mTfProp.localScale = Vector3.one;
            }
            mTfProp = texProps[i].transform;
            mTfProp.localScale = Vector3.one*1.2f;

            objPropFrom.SetActive(true);
        }
        // A click on anything that is not a prop label changes nothing further.
        if (propIndex == -1)
        {
            return;
        }

        UserQuest quest = this.mSelectItem.data;
        // Slot i maps to requiredProps[i], the same order EnterSelect used to lay out the labels.
        PropHolder holder = quest.requiredProps[propIndex];
        AnimalDef adef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(holder.prop.animalDefId);
        if (adef == null)
        {
            return;
        }
        objBtn.SetActive(true);
        // When sharing is hidden, the action button is centred on its own. Otherwise the action
        // and share buttons sit at x = -80 and x = 80.
        bool ishidden = InstanceMng.instance.GetLogicModule<ISystem>().CheckFunctionHidden(ServerConfig.FUNCTION_SHARE);
        if (ishidden)
        {
            objBtnShare.SetActive(false);
            objBtn.transform.localPosition = Vector3.zero;
        }
        else
        {
            objBtnShare.SetActive(true);
            objBtn.transform.localPosition = new Vector3(-80, 0, 0);
        }
        objBtnShare.transform.localPosition = new Vector3(80, 0, 0);
        this.mAnimal = InstanceMng.instance.GetLogicModule<IAnimal>().HasAnimal(holder.prop.animalDefId);
        // Three cases set the button and the description: no owned animal (null), an animal in
        // storage (STATE_STORE), or any other state. In the last case the action button is hidden
        // and the share button moves to the centre.
        if (this.mAnimal == null)
        {
            this.labelBtn.text = InstanceMng.instance.GetDesc(50002);

            labelDesc.text = InstanceMng.instance.GetDesc(50004);
        }
        else if (this.mAnimal.state == Animal.STATE_STORE)
        {
            this.labelBtn.text = InstanceMng.instance.GetDesc(50001);

            labelDesc.text = InstanceMng.instance.GetDesc(50003);
        }
        else
        {
            this.objBtn.SetActive(false);
            objBtnShare.transform.localPosition = Vector3.zero;

            labelDesc.text = InstanceMng.instance.GetDesc(50005);
        }

        this.mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(holder.prop.animalDefId);
        // The portrait loads through a callback, which assigns it only when both the texture and
        // texAnimal are non-null.
        InstanceMng.instance.resLoader.GetUITex(this.mAnimalDef.portrait, delegate(string res, object textureObj, object param)
        {
            Texture texture = textureObj as Texture;
            if (texture != null && texAnimal != null)
            {
                texAnimal.mainTexture = texture;
            }
        }, null, string.Empty);
    }

    /// <summary>
    /// Closes the prop-source popup and restores any enlarged icon. mTfProp is checked first, so it
    /// also works when nothing is open. Row clicks, reset, submit, unfreeze and OnClose all call
    /// it.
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

    public void OnClickAnimal()
    {
        if (this.mAnimal == null)
        {
            // Without an owned animal, the definition's source chooses the screen where the animal
            // can be obtained. Mix and market sources first store the animal id in uiInfo, and
            // shipping stores the main user's id and pushes the current state. Sources not listed
            // do nothing.
            switch (this.mAnimalDef.source)
            {
                case AnimalDef.SOURCE_MIX:
                case AnimalDef.SOURCE_MIX_JEWEL:
                case AnimalDef.SOURCE_MIX_LIMIT:
                    InstanceMng.instance.uiInfo.mixAnimalDefId = this.mAnimalDef.id;

                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.MIX);
                    break;
                case AnimalDef.SOURCE_MARKET:
                case AnimalDef.SOURCE_MARKET_DIAMOND:
                case AnimalDef.SOURCE_DIAMOND_TWO:
                    InstanceMng.instance.uiInfo.marketAnimalDefId = this.mAnimalDef.id;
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
            // With an owned animal, unfreezing is allowed only while the grazing count is below
            // island capacity plus the privilege bonus. For example, capacity 10 with a bonus of 2
            // allows unfreezing while fewer than 12 graze.
            Island island = InstanceMng.instance.GetLogicModule<IIsland>().island;
            int privilegeLv = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
            int incre = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_ISLAND_FREE_ROOM, privilegeLv);
            int capacity = island.capacity + incre;
            if (island.grazeCountVaule < capacity)
            {
				InstanceMng.instance.GetLogicModule<IAnimal>().Unfreeze(this.mAnimal.id, this.OnUnfreeze);
			}
			else
			{
				PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004), InstanceMng.instance.GetDesc(50006), PopupMsgBox.DefaultPriority);
			}
        }
    }

    void OnUnfreeze(int statusCode)
    {
        // A successful unfreeze only closes the prop popup; the detail view is not redrawn here.
        if (statusCode == 0)
        {
            OnClickEmety();
        }
    }

    public void OnClickReset()
    {
        this.OnClickEmety();

        InstanceMng.instance.GetLogicModule<IQuest>().Reset(mSelectItem.data.id, this.OnReset);
    }

    void OnReset(int statusCode)
    {
        // On success, the row and then the detail are redrawn from the updated quest data.
        if (statusCode == 0)
        {
            this.mSelectItem.UpdateData();

            this.EnterSelect();
        }
    }

    public void OnClickSubmit()
    {
        this.OnClickEmety();
        
        // Asks the quest module for the diamond cost of the missing props. The callback reads that
        // cost from data.fillDiamond.
        InstanceMng.instance.GetLogicModule<IQuest>().GetRequiredDiamond(this.mSelectItem.data, this.OnGetRequiredDiamond);
    }

    void OnGetRequiredDiamond()
    {
        // A positive fill cost requires confirmation and a local diamond check before Submit; with
        // too few diamonds, the recharge screen opens instead. A zero cost submits directly.
        if (this.mSelectItem.data.fillDiamond > 0)
        {
            string content = string.Format(InstanceMng.instance.GetDesc(40005), this.mSelectItem.data.fillDiamond);
            PopupMsgBox.Alert(string.Empty, content, delegate(object obj)
            {
                User user = InstanceMng.instance.GetLogicModule<IUser>().user;
                if (user.diamondValue >= this.mSelectItem.data.fillDiamond)
                {
                    InstanceMng.instance.GetLogicModule<IQuest>().Submit(this.mSelectItem.data.id, this.OnSubmit);
                }
                else
                {
                    PopupMng.Show(UIState.RECHARGE);
                }
            });
        }
        else
        {
            InstanceMng.instance.GetLogicModule<IQuest>().Submit(this.mSelectItem.data.id, this.OnSubmit);
        }
    }

    void OnSubmit(int statusCode)
    {
        // On success, uiInfo.questFinished is set and the reward animation plays. A server-side
        // diamond shortfall opens the recharge screen instead.
        if (statusCode == 0)
        {
            InstanceMng.instance.uiInfo.questFinished = true;

            PlaySubmit();
        }
		else if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND)
		{
			PopupMng.Show(UIState.RECHARGE);
		}
    }

    void PlaySubmit()
    {
        // The lock blocks input during the 1.2-second animation, and OnSubmitAnmEnd unlocks with
        // the same key. effRewards is indexed by tsRewards' indices, so it needs at least as many
        // entries.
        UILocker.LockUI("PanelQuest::PlaySubmit");

        for (int i = 0; i < this.tsRewards.Length; i++)
        {
            this.tsRewards[i].PlayForward();
            this.effRewards[i].SetActive(true);
        }
        Invoke("OnSubmitAnmEnd", 1.2f);
	}

	public void OnClickQuicken()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        // Here the diamond check comes before the confirmation popup, and the price shown is
        // resetRequiredDiamond.
        if (user.diamondValue >= this.mSelectItem.data.resetRequiredDiamond)
        {
            string content = string.Format(InstanceMng.instance.GetDesc(40005), this.mSelectItem.data.resetRequiredDiamond);
            PopupMsgBox.Alert(string.Empty, content, delegate(object obj)
            {
                InstanceMng.instance.GetLogicModule<IQuest>().ExpediteReset(this.mSelectItem.data, this.OnExpediteReset);
            });
        }
        else
        {
            PopupMng.Show(UIState.RECHARGE);
        }
    }

    void OnExpediteReset(int statusCode)
    {
        // After a successful expedite, the row is redrawn but the detail refreshes only its reset
        // and limited state.
        if (statusCode == 0)
        {
            this.mSelectItem.UpdateData();

            CheckReset();
            CheckLimited();
        }
		else if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND)
		{
			PopupMng.Show(UIState.RECHARGE);
		}
    }

    /// <summary>
    /// Opens the source popup for the first required-prop slot.
    /// </summary>
    public void SelectFirstProp()
    {
        this.OnClickProp(labelPropNums[0].gameObject);
    }

    #region basic
    void Awake()
    {
        // Each row receives the panel once, so its clicks can call back into SelectItem and
        // OnClickEmety.
        for (int i = 0; i < questItems.Length; i++)
        {
            questItems[i].Init(this);
        }
        
        labelTitle.text				= InstanceMng.instance.GetDesc(50007);
        labelWait.text              = InstanceMng.instance.GetDesc(50008);
        labelSpeed.text             = InstanceMng.instance.GetDesc(50009);
        labelNeedDiamond.text       = InstanceMng.instance.GetDesc(60011); // 所需钻石
	}

    protected override void OnOpen()
    {
        this.EnterUnselect();
        
        List<UserQuest> list = InstanceMng.instance.GetLogicModule<IQuest>().userQuests;

        tcSubmit.enabled = false;
        tsSubmit.enabled = false;
        
        // Rows beyond the quest count are hidden, and quests beyond the number of rows are not
        // shown.
        for (int i = 0; i < questItems.Length; i++)
        {
            QuestItem element = questItems[i];
            if (i < list.Count)
            {
                element.gameObject.SetActive(true);
                element.SetData(list[i]);
            }
            else
            {
                element.gameObject.SetActive(false);
            }
        }

        // With no quests, the panel stays in the unselected view.
        if (list.Count > 0)
        {
            this.SelectItem(questItems[0]);
        }
    }

    protected override void OnClose()
    {
        // Clears the selection, row data, prop icons, animal references, popup and reward effects
        // so the next OnOpen starts fresh.
        if (this.mSelectItem != null)
        {
            this.mSelectItem.select = false;
            this.mSelectItem = null;
        }
        for (int i = 0; i < questItems.Length; i++)
        {
            QuestItem element = questItems[i];
            element.SetData(null);
            element.gameObject.SetActive(false);
        }
        for (int i = 0; i < this.texProps.Length; i++)
        {
            this.texProps[i].SetIcon(null, -1);
        }
        mAnimal = null;
        mAnimalDef = null;
        OnClickEmety();
        for (int i = 0; i < tsRewards.Length; i++)
        {
            tsRewards[i].ResetToBeginning();
            tpRewards[i].ResetToBeginning();
            effRewards[i].SetActive(false);
        }
    }
    #endregion

    #region frame
    void Update()
    {
        // Elapsed frame time is truncated to whole milliseconds and summed. For example, 0.0167 s
        // adds 16, so a threshold of 1000 would be passed after 63 such frames.
        this.mDeltaTime += (int)(Time.deltaTime * 1000);
        if (this.mDeltaTime > LogicTime.DELTA_TIME_THRESHOLD)
        {
            if (this.mSelectItem != null)
            {
                // The selected quest needs a tick only while one of its countdowns runs. Every row
                // still refreshes its own reset state on each tick.
                if (this.mIsReset || mIsLimited)
                {
                    this.UpdateSelectItem();
                }
            }
            for (int i = 0; i < questItems.Length; i++)
            {
                questItems[i].UpdateReset();
            }
            this.mDeltaTime = 0;
        }
    }

    void UpdateSelectItem()
    {
        UserQuest userQuest = this.mSelectItem.data;
        // The reset countdown takes precedence: while a reset is pending, the limited-time
        // countdown is not updated.
        if (this.mIsReset)
        {
            // Once resetTime passes, the flag clears so later ticks skip this branch, and the
            // unreset view returns.
            if (userQuest.resetTime < LogicTime.curTime.AsLong())
            {
                this.mIsReset = false;

                objUnreset.SetActive(true);
                objReset.SetActive(false);
            }
            else
            {
                // The remaining time is clamped at 0 before formatting. For example, resetTime
                // 1000 and curTime 940 give 60.
                long delta = userQuest.resetTime - LogicTime.curTime.AsLong();
                if (delta < 0)
                {
                    delta = 0;
                }
                this.labelResetTime.text = GameTool.TimeStringFromInt(delta);
            }
        }
        else if (mIsLimited)
        {
            // On expiry, the countdown shows zero, the name gets the expired prefix and Submit is
            // disabled. CheckLimited re-enables it on the next redraw.
            if (userQuest.endTime < LogicTime.curTime.AsLong())
            {
                this.mIsLimited = false;

                labelEndTime.text = GameTool.TimeStringFromInt(0);
                labelName.text = String.Format("[57E4F1]({0})[-]{1}", InstanceMng.instance.GetDesc(100025), userQuest.name); // 已到期
                btnSubmit.isEnabled = false;
            }
            else
            {
                long delta = userQuest.endTime - LogicTime.curTime.AsLong();
                if (delta < 0)
                {
                    delta = 0;
                }
                labelEndTime.text = GameTool.TimeStringFromInt(delta);
            }
        }
    }
    #endregion

    void EnterUnselect()
    {
        this.objUnselect.SetActive(true);
        this.objSelect.SetActive(false);

    }

    void EnterSelect()
    {
        this.objUnselect.SetActive(false);
        this.objSelect.SetActive(true);

        UserQuest userQuest = this.mSelectItem.data;
        this.labelRequiredDiamond.text = userQuest.resetRequiredDiamond.ToString();
        bool isDouble = InstanceMng.instance.GetLogicModule<IQuest>().moneyDouble;
        // The money label shows double the reward when the quest module's moneyDouble is set. For
        // example, rewardMoney 150 shows 300.
        if (isDouble)
        {
            this.labelMoney.gameObject.SetActive(false);
            this.labelMoneyDouble.gameObject.SetActive(true);
            this.labelMoneyDouble.text = (userQuest.rewardMoney * 2).ToString();
        }
        else
        {
            this.labelMoney.gameObject.SetActive(true);
            this.labelMoneyDouble.gameObject.SetActive(false);
            this.labelMoney.text = userQuest.rewardMoney.ToString();
        }

        this.labelExp.text = userQuest.rewardExp.ToString();
        // Each prop slot shows owned over required counts and turns on its enough marker when met;
        // a prop the player lacks counts as 0. Slots beyond requiredProps are hidden.
        for (int i = 0; i < this.labelPropNums.Length; i++)
        {
            UILabel element = this.labelPropNums[i];
            if (i < userQuest.requiredProps.Count)
            {
                element.gameObject.SetActive(true);
                
                PropHolder holder = userQuest.requiredProps[i];
                UserProp userProp = InstanceMng.instance.GetLogicModule<IProp>().GetProp(holder.prop.id, Prop.TYPE_ALL);
                int count = userProp == null ? 0 : userProp.count;
                element.text = string.Format(GameTool.RatioString(count >= holder.count, true), count, holder.count); 

                this.objEnoughs[i].SetActive(count >= holder.count);
                this.texProps[i].SetIcon(holder.prop.icon, holder.prop.type);
            }
            else
            {
                element.gameObject.SetActive(false);
            }
        }
        
        // CheckReset and CheckLimited must set their flags first, so UpdateSelectItem fills in the
        // countdown text at once instead of on the next tick.
        this.CheckReset();
        this.CheckLimited();
        this.UpdateSelectItem();
    }

    void CheckReset()
    {
        UserQuest userQuest = this.mSelectItem.data;
        // A resetTime of 0 means no reset is pending. Any other value starts the countdown, even
        // one already past, which the next UpdateSelectItem switches back off.
        if (userQuest.resetTime == 0)
        {
            this.mIsReset = false;

            this.objUnreset.SetActive(true);
            this.objReset.SetActive(false);
        }
        else
        {
            this.mIsReset = true;

            this.objUnreset.SetActive(false);
            this.objReset.SetActive(true);
        }
    }

    void CheckLimited()
    {
        // Submit is re-enabled on every check, which undoes an earlier expiry.
        btnSubmit.isEnabled = true;
        UserQuest userQuest = this.mSelectItem.data;
        // An endTime of 0 marks an ordinary quest. A limited quest gets the prefixed name and the
        // limited marker, and its reward block moves down 36 units.
        if (userQuest.endTime == 0)
        {
            mIsLimited = false;
            objLimited.SetActive(false);
            labelName.text = userQuest.name;
            tfReward.localPosition = Vector3.zero;
        }
        else
        {
            mIsLimited = true;
            objLimited.SetActive(true);
            labelName.text = String.Format("[57E4F1]({0})[-]{1}", InstanceMng.instance.GetDesc(60010), userQuest.name); // 限时任务
            tfReward.localPosition = new Vector3(0, -36f, 0);
        }
    }
}
