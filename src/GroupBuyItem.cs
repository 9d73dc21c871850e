/*
 * Drives one entry in a group-buy list. SetData derives a state from the current logic time and
 * the entry's totals, and the state setter calls UpdateState only when that state changes.
 * UpdateState switches between the hold layout, where the player can join, and the unhold layout
 * used for upcoming, success and fail. UpdateEx is called periodically by the owning panel; it
 * refreshes countdown labels and moves an upcoming entry to hold once its start time passes. In
 * hold, the add button picks how many shares to buy and can auto-repeat through Update;
 * OnClickJoin confirms the cost and OnJoin applies the server's answer. Init must run before any
 * click handler, because clicks are forwarded to the panel.
 */
using UnityEngine;

public class GroupBuyItem : MonoBehaviour {
    /// <summary>
    /// Seconds between repeated OnClickAdd calls once auto-repeat has begun, measured by mTime in
    /// Update.
    /// </summary>
    const float ADD_INTERVAL = 0.2f;
    /// <summary>
    /// Seconds the add button must stay held before auto-repeat starts; used only while
    /// mChangeBegin is false.
    /// </summary>
    const float ADD_READY = 0.5f;

    /// <summary>
    /// Display state chosen by SetData or UpdateEx. GBS_NONE is the field's default before any data
    /// arrives, and UpdateEx ignores entries in NONE or FAIL.
    /// </summary>
    public enum GroupBuyState {
        GBS_NONE     = 0,
        GBS_FAIL    = 1,
        GBS_HOLD     = 2,
        GBS_SUCCESS  = 3,
        GBS_UPCOMING = 4,
    }

    // HoldInfo
    public GameObject objHold;
    public UILabel labelHoldTime;
    public UILabel labelHoldName;
    public UITexture texHold;
    public UISlider sliderJoin;
    public UILabel labelHoldTotal;
    public UILabel labelAllready;
    public UILabel labelCost;
    public UILabel labelRecord;
    public TweenPosition tpRecord;
    public GameObject objJoin;
    public GameObject objGray;
    public GameObject objHoldCard;
    public GameObject objHoldBg;
    /// <summary>
    /// Entry currently shown, replaced by SetData; UpdateEx returns early when it is null.
    /// </summary>
    private GroupBuyData mData;
    private GroupBuyState mState;
    /// <summary>
    /// Shares the player already holds in this entry, taken from the count of relativeCodes, or 0
    /// when that list is null.
    /// </summary>
    private int mSubmitted;
    private PanelGroupBuy mPanelGroupBuy;
    public UILabel labelCountTime;
    public UILabel labelSpendDiamond;
    public UILabel labelBet;
    public UILabel labelBetGray;
    /// <summary>
    /// Whether the player's diamonds cover at least one more share at the per-share limit;
    /// OnClickAdd requires both this and mCanAdd.
    /// </summary>
    private bool mEnough = true;
    /// <summary>
    /// Diamond cost of the pending purchase, limit times mSubmitNum; OnClickJoin compares it with
    /// the player's diamondValue.
    /// </summary>
    private int mSubmitDiamond = 0;
    /// <summary>
    /// Shares already held plus shares pending; compared with activityItem.point, which caps it.
    /// </summary>
    private int mSubmitCount;
    /// <summary>
    /// Shares selected for the next join. It starts at 1, is raised by OnClickAdd and is reset to 1
    /// only after a successful join.
    /// </summary>
    private int mSubmitNum = 1;
    private bool mCanAdd = true;
    /// <summary>
    /// Auto-repeat flags set by OnAdd and OnChangeEnd and read in Update. mChangeAdd means the add
    /// button is held; mChangeBegin chooses between the ADD_READY wait and repeating every
    /// ADD_INTERVAL.
    /// </summary>
    public bool mChangeBegin = false;
    public bool mChangeAdd = false;
    /// <summary>
    /// Seconds accumulated since the last repeat or phase change; reset to 0 at each step.
    /// </summary>
    public float mTime;

    // UpcomingInfo
    public UILabel labelUpComing;

    public UILabel labelSuccess;
    public UILabel labelWinUser;
    public UILabel labelStart;
    public UILabel labelWinnerNum;

    // UnholdInfo
    public GameObject objUnhold;
    public UILabel labelUnholdTime;
    public UILabel labelUnholdName;
    public UITexture texUnhold;
    public UILabel labelUnholdTotal;
    public GameObject objUpcoming;
    public GameObject objUnholdCard;

    // SuccessInfo
    public GameObject objSuccess;
    public UILabel labelUser;
    public UILabel labelUserId;
    public UISprite spriteDefault;
    public UITexture texUser;

    //FailInfo
    public GameObject objFail;
    public UILabel labelFail;
    public UILabel labelFailDesc;

    public UISprite spritePSign;
    public UILabel labelPLevel;

    public GameObject objBet;
    public UIButton btnAdd;
    public UILabel labelSubmitNum;
    public UILabel labelRestNum;

    public UILabel labelNumber;

    public GroupBuyData data {
        get { return mData; }
    }

    /// <summary>
    /// Setting a different value rebuilds the layout through UpdateState, while assigning the
    /// current value does nothing. So SetData with new data but an unchanged state does not refresh
    /// the labels.
    /// </summary>
    public GroupBuyState state {
        get { return mState; }
        set {
            if (mState != value)
            {
                mState = value;
                UpdateState();
            }
        }
    }

    /// <summary>
    /// Fills the fixed captions from the description table once, before any data arrives.
    /// </summary>
    void Awake()
    {
        labelCountTime.text = InstanceMng.instance.GetDesc(150012);
        labelFail.text = InstanceMng.instance.GetDesc(150014);
        labelFailDesc.text = InstanceMng.instance.GetDesc(150015);
        labelSpendDiamond.text = InstanceMng.instance.GetDesc(150010);
        labelBet.text = InstanceMng.instance.GetDesc(150008);
        labelBetGray.text = InstanceMng.instance.GetDesc(150008);
        labelUpComing.text = InstanceMng.instance.GetDesc(150011);
        labelSuccess.text = InstanceMng.instance.GetDesc(150006);
        labelWinUser.text = InstanceMng.instance.GetDesc(150007);
        labelNumber.text = InstanceMng.instance.GetDesc(150022);
    }

    /// <summary>
    /// Auto-repeat for a held add button. With mChangeBegin already true, holding for one second at
    /// 60 fps fires OnClickAdd each time mTime passes 0.2 s, about four times. With it false, the
    /// first 0.5 s only switches it on.
    /// </summary>
    void Update()
    {
        if (mChangeAdd)
        {
            mTime += Time.deltaTime;
            if (mChangeBegin && mTime > ADD_INTERVAL)
            {
                OnClickAdd();
                mTime = 0;
            }
            else if (!mChangeBegin && mTime > ADD_READY)
            {
                mChangeBegin = true;
                mTime = 0;
            }
        }
    }

    public void Init(PanelGroupBuy panel)
    {
        mPanelGroupBuy = panel;
    }

    /// <summary>
    /// Forwards to the panel, which saves the scroll offset and opens the card view for this
    /// entry's animal definition.
    /// </summary>
    public void OnClickCard()
    {
        mPanelGroupBuy.SelectCard(this);
    }

    /// <summary>
    /// If the winner shown is the current user, this only pops the UI state. Otherwise it stores
    /// the winner's id and name in the shared UI info before switching state, so both are set when
    /// the friend lobby state starts.
    /// </summary>
    public void OnClickUser()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        if (user.id == mData.winner.id)
        {
            InstanceMng.instance.uiMng.PopState();
            return;
        }
  
        InstanceMng.instance.uiInfo.targetUserId = mData.winner.id;
        InstanceMng.instance.uiInfo.targetUserName = mData.winner.name;
        InstanceMng.instance.uiMng.SetState(UIState.FRIEND_LOBBY);
    }

    /// <summary>
    /// Checks diamondValue against mSubmitDiamond locally, then asks for confirmation. The join
    /// request for mSubmitNum shares is sent only from the confirm callback, and its result arrives
    /// in OnJoin. With too few diamonds the recharge popup opens instead.
    /// </summary>
    public void OnClickJoin()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;

        if (user.diamondValue >= mSubmitDiamond)
        {
            PopupMsgBox.Alert("", string.Format(InstanceMng.instance.GetDesc(40005), mSubmitDiamond), delegate(object obj)
            {
                InstanceMng.instance.GetLogicModule<IGroupBuy>().Join(mData, mSubmitNum, OnJoin);
            });
        }
        else
        {
            PopupMng.Show(UIState.RECHARGE);
        }
    }

    /// <summary>
    /// Uses mEnough and mCanAdd as left by the previous UpdateActInfo or UpdateState, so the check
    /// reflects the state before this increment.
    /// </summary>
    public void OnClickAdd()
    {
        if (mEnough && mCanAdd)
        {
            mSubmitNum++;
            UpdateActInfo();
        }
    }

    /// <summary>
    /// Recomputes cost and limits for the new mSubmitNum. Example: limit 10, mSubmitNum 3,
    /// mSubmitted 1, point 5 and 50 diamonds give cost 30 and mSubmitCount 4. The button stays
    /// enabled because 5 - 4 is not 0, mEnough is 50 - 30 &gt;= 10, true, and mCanAdd is 1 &gt; 0,
    /// true. One more click makes the count 5, disables the button and sets mCanAdd false.
    /// </summary>
    private void UpdateActInfo()
    {
        var user = InstanceMng.instance.GetLogicModule<IUser>().user;
        objGray.SetActive(false);
        objJoin.SetActive(true);
        int diamond = mData.activityItem.limit * mSubmitNum;
        mSubmitDiamond = diamond;
        labelCost.text = diamond.ToString();
        labelSubmitNum.text = mSubmitNum.ToString();
        mSubmitCount = mSubmitted + mSubmitNum;
        btnAdd.isEnabled = mEnough;
        if (mData.activityItem.point - mSubmitCount == 0)
        {
            btnAdd.isEnabled = false;
        }
        // Computed after the button update, so these values gate the next OnClickAdd. One more
        // share must be affordable after the pending cost, and the cap must not yet be reached.
        mEnough = user.diamond - diamond >= mData.activityItem.limit;
        mCanAdd = mData.activityItem.point - mSubmitCount > 0;
    }

    /// <summary>
    /// Press handler for holding the add button. Because mChangeBegin is set true here, repeating
    /// starts at the ADD_INTERVAL pace; OnChangeEnd stops it and clears the timer.
    /// </summary>
    public void OnAdd()
    {
        mChangeBegin = true;
        mChangeAdd = true;
    }

    public void OnChangeEnd()
    {
        mTime = 0;
        mChangeBegin = false;
        mChangeAdd = false;
    }

    /// <summary>
    /// Makes this the panel's selected entry, which lists its codes.
    /// </summary>
    public void OnClickBtn()
    {
        mPanelGroupBuy.SelectItem(this);
    }

    /// <summary>
    /// Handles the join result. On 0 it reads totalTarget and relativeCodes from mData again to
    /// refresh the progress, the remaining count and the selection, and resets the pending purchase
    /// to one share. Other codes open the recharge popup or show a message. ACTIVITY_GET_TARGET
    /// also locks the entry when validDiamond is zero or positive.
    /// </summary>
    private void OnJoin(int statusCode)
    {
        if (statusCode == 0)
        {
            // Target reached: the overlay is shown and adding is disabled.
            if (mData.activityItem.target <= mData.totalTarget)
            {
                objHoldBg.SetActive(true);
                btnAdd.isEnabled = false;
            }

            // Progress fraction; for example, 30 of 40 gives 0.75 and the text "30/40".
            sliderJoin.value = (float)mData.totalTarget / (float)mData.activityItem.target;
            labelHoldTotal.text = string.Format("{0}/{1}", mData.totalTarget, mData.activityItem.target);
            mSubmitted = mData.relativeCodes.Count;

            labelRestNum.text = string.Format(InstanceMng.instance.GetDesc(150024), mData.activityItem.point - mSubmitted);

            // No shares are left for this player, so the join button is swapped for the grey one.
            if(mData.activityItem.point - mSubmitted == 0)
            {
                objGray.SetActive(true);
                objJoin.SetActive(false);
                btnAdd.isEnabled = false;
            }

            mSubmitDiamond = mData.activityItem.limit;
            labelCost.text = mSubmitDiamond.ToString();
            mSubmitNum = 1;
            labelSubmitNum.text = mSubmitNum.ToString();

            // Reselects this entry so the panel's code list shows the new codes.
            OnClickBtn();
        }
        else if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND)
        {
            PopupMng.Show(UIState.RECHARGE);
        }
        else if (statusCode == StatusCode.ACTIVITY_NO_ITEM)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(150019), InstanceMng.instance.GetDesc(10001));
        }
        else if (statusCode == ErrorCode.ERR_BUYER_MAX)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(150021), InstanceMng.instance.GetDesc(10001));
        }
        else if (statusCode == StatusCode.ACTIVITY_GET_TARGET)
        {
            // Zero and positive results both lock the entry with different messages, and only the
            // positive one includes the amount. A negative value changes nothing.
            int result = InstanceMng.instance.GetLogicModule<IGroupBuy>().validDiamond;

            if(result == 0)
            {
                PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(150027), InstanceMng.instance.GetDesc(10001));
                objHoldBg.SetActive(true);
                btnAdd.isEnabled = false;
            }

            else if(result > 0)
            {
                string str = string.Format(InstanceMng.instance.GetDesc(150028), result);
                PopupMsgBox.Alert(null, str, InstanceMng.instance.GetDesc(10001));
                objHoldBg.SetActive(true);
                btnAdd.isEnabled = false;
            }
        }
    }

    /// <summary>
    /// A null value clears the three textures and leaves the state and layout as they were; the
    /// panel does this on close. Otherwise the state is derived from the time. Example: start 1000,
    /// end 5000, now 3000 and 20 of 40 give hold; at now 6000 it is fail, and 40 of 40 gives
    /// success whatever the time. A now equal to startTime is still upcoming.
    /// </summary>
    public void SetData(GroupBuyData data)
    {
        mData = data;
        if (mData == null)
        {
            texHold.mainTexture = null;
            texUnhold.mainTexture = null;
            texUser.mainTexture = null;
            return;
        }

        // Hides the overlay left by a previous entry; UpdateState, UpdateEx and OnJoin may show it
        // again.
        objHoldBg.SetActive(false);

        long curTime = LogicTime.curTime.AsLong();
        if (curTime > mData.activityItem.startTime)
        {
            if (mData.totalTarget < mData.activityItem.target)
            {
                if (curTime < mData.activityItem.endTime)
                {
                    state = GroupBuyState.GBS_HOLD;
                }
                else
                {
                    state = GroupBuyState.GBS_FAIL;
                }
            }

            else
            {
                state = GroupBuyState.GBS_SUCCESS;
            }
        }
        else
        {
            state = GroupBuyState.GBS_UPCOMING;
        }
    }

    /// <summary>
    /// Periodic refresh from the panel. Times are in milliseconds, and the countdown splits the
    /// remaining span into days, hours, minutes and seconds; for example, 90061000 ms gives 1, 1,
    /// 1, 1.
    /// </summary>
    public void UpdateEx()
    {
        if (mState == GroupBuyState.GBS_NONE || mState == GroupBuyState.GBS_FAIL || mData == null)
            return;

        long curTime = LogicTime.curTime.AsLong();
        long start = mData.activityItem.startTime - curTime;
        long end = mData.activityItem.endTime - curTime;

        switch (mState)
        {
            case GroupBuyState.GBS_HOLD:
                // Time ran out while in hold. The join controls give way to the grey button and
                // overlay, but the state stays hold until SetData runs again.
                if(end <= 0)
                {
                    objJoin.SetActive(false);
                    objGray.SetActive(true);
                    objHoldBg.SetActive(true);
                }
                else
                {
                    labelHoldTime.text = string.Format(InstanceMng.instance.GetDesc(150001), end / 1000 / 60 / 60 / 24, (end / 1000 / 60 / 60) % 24, (end / 1000 / 60) % 60, (end / 1000) % 60);
                }
                break;
            case GroupBuyState.GBS_SUCCESS:
                // Success shows the time left until endTime, clamped to zeros once that time has
                // passed.
                if(end <= 0)
                {
                    labelUnholdTime.text = string.Format(InstanceMng.instance.GetDesc(150002), 0, 0, 0, 0);
                }
                else
                {
                    labelUnholdTime.text = string.Format(InstanceMng.instance.GetDesc(150002), end / 1000 / 60 / 60 / 24, (end / 1000 / 60 / 60) % 24, (end / 1000 / 60) % 60, (end / 1000) % 60);
                }
                break;
            case GroupBuyState.GBS_UPCOMING:
                // Once the start time passes, the setter rebuilds the entry as hold. UpdateState
                // then calls UpdateEx again, which takes the hold branch.
                if (start <= 0)
                {
                    state = GroupBuyState.GBS_HOLD;
                }
                else
                {
                    labelUnholdTime.text = string.Format(InstanceMng.instance.GetDesc(150002), start / 1000 / 60 / 60 / 24, (start / 1000 / 60 / 60) % 24, (start / 1000 / 60) % 60, (start / 1000) % 60);
                }
                break;
        }
    }

    /// <summary>
    /// Shows the level number only for a nonzero privilege level, but the sign sprite is set from
    /// the level in every case, including 0.
    /// </summary>
    void ShowPrivilegeSign()
    {
        if(mData.winner.privilegeLevel != 0)
        {
            labelPLevel.gameObject.SetActive(true);
            labelPLevel.text = mData.winner.privilegeLevel.ToString();
        }
        else
        {
            labelPLevel.gameObject.SetActive(false);
        }
        
        spritePSign.spriteName = GameTool.PrivilegeSign(mData.winner.privilegeLevel);
    }

    /// <summary>
    /// Rebuilds the layout for mState. It reads mData without a null check; both callers of the
    /// state setter, SetData and UpdateEx, reach it only with non-null data.
    /// </summary>
    private void UpdateState()
    {
        if (mState == GroupBuyState.GBS_HOLD)
        {
            objHold.SetActive(true);
            objUnhold.SetActive(false);
            objBet.SetActive(true);

            sliderJoin.value = (float)mData.totalTarget / (float)mData.activityItem.target;
            labelHoldTotal.text = string.Format("{0}/{1}",mData.totalTarget, mData.activityItem.target);

            labelAllready.text = string.Format(InstanceMng.instance.GetDesc(150016), mData.activityItem.winnerCount);
            labelCost.text = mData.activityItem.limit.ToString();
            if (mData.relativeCodes == null)
            {
                mSubmitted = 0;
            }
            else
            {
                mSubmitted = mData.relativeCodes.Count;
            }

            // mEnough starts true only if the player's diamonds exceed the cost of one share.
            User user = InstanceMng.instance.GetLogicModule<IUser>().user;
            mEnough = user.diamond > mData.activityItem.limit;
            labelRestNum.text = string.Format(InstanceMng.instance.GetDesc(150024), mData.activityItem.point - mSubmitted);
            mSubmitDiamond = mData.activityItem.limit;
            // Shows the current pending count, which stays the same across SetData calls.
            labelSubmitNum.text = mSubmitNum.ToString();
            
            // Builds one text block from all joiners, with names cut to 8 by GetCutString, then
            // replays the scroll tween from its start.
            if(mData.joiners != null)
            {
                string rm = string.Empty;
                for (int i = 0; i < mData.joiners.Count; i++)
                {
                    rm += string.Format(InstanceMng.instance.GetDesc(150003), GameTool.GetCutString(mData.joiners[i].name, 8), mData.joiners[i].data);
                }
                labelRecord.text = rm;

                tpRecord.ResetToBeginning();
                tpRecord.PlayForward();
            }

            string name;
            string icon;

            // The item shown comes from prop first, then from an animal definition when
            // animalDefId is nonzero, else from the activity's own name and icon. Only the animal
            // case shows the card button.
            if (mData.activityItem.prop != null)
            {
                Prop prop = mData.activityItem.prop;
                name = GameTool.GetStringByLanguage(prop.name);
                icon = prop.icon;
                objHoldCard.SetActive(false);
            }
            else if (mData.activityItem.animalDefId != 0L)
            {
                AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.activityItem.animalDefId);
                name = GameTool.GetStringByLanguage(animalDef.name);
                icon = animalDef.portrait;
                objHoldCard.SetActive(true);
            }
            else
            {
                name = GameTool.GetStringByLanguage(mData.activityItem.name);
                icon = mData.activityItem.icon;
                objHoldCard.SetActive(false);
            }

            labelHoldName.text = name;
            // The texture arrives asynchronously. The callback checks texHold, so it does nothing
            // if the widget has been destroyed by then.
            InstanceMng.instance.resLoader.GetUITex(icon, delegate(string path, object obj, object param)
            {
                Texture tex = obj as Texture;
                if (tex != null && texHold != null)
                {
                    texHold.mainTexture = tex;
                }
            });

            // Join stays available while the player holds fewer shares than point. Add is enabled
            // only when point allows more than one share.
            if (mData.relativeCodes == null)
            {
                if (mData.activityItem.point == 1)
                {
                    btnAdd.isEnabled = false;
                }
                else
                {
                    btnAdd.isEnabled = true;
                }
                objGray.SetActive(false);
                objJoin.SetActive(true);
            }

            else if (mData.activityItem.point > mData.relativeCodes.Count)
            {
                if (mData.activityItem.point == 1)
                {
                    btnAdd.isEnabled = false;
                }
                else
                {
                    btnAdd.isEnabled = true;
                }
                objGray.SetActive(false);
                objJoin.SetActive(true);
            }

            else
            {
                btnAdd.isEnabled = false;
                objGray.SetActive(true);
                objJoin.SetActive(false);

            }
        }
        else
        {
            objHold.SetActive(false);
            objUnhold.SetActive(true);
            objFail.SetActive(false);
            objBet.SetActive(false);

            labelUnholdTotal.text = mData.activityItem.target.ToString();

            // The winner can be null here, and the privilege sign is shown only when there is one.
            if(mData.winner != null)
            {
                ShowPrivilegeSign();
            }

            string name;
            string icon;

            if (mData.activityItem.prop != null)
            {
                Prop prop = mData.activityItem.prop;
                name = GameTool.GetStringByLanguage(prop.name);
                icon = prop.icon;
                objUnholdCard.SetActive(false);
            }
            else if (mData.activityItem.animalDefId != 0L)
            {
                AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.activityItem.animalDefId);
                name = GameTool.GetStringByLanguage(animalDef.name);
                icon = animalDef.portrait;
                objUnholdCard.SetActive(true);
            }
            else
            {
                name = GameTool.GetStringByLanguage(mData.activityItem.name);
                icon = mData.activityItem.icon;
                objUnholdCard.SetActive(false);
            }

            labelUnholdName.text = name;
            InstanceMng.instance.resLoader.GetUITex(icon, delegate(string path, object obj, object param)
            {
                Texture tex = obj as Texture;
                if (tex != null && texUnhold != null)
                {
                    texUnhold.mainTexture = tex;
                }
            });

            // Upcoming shows its own block. Success and fail share a caption and differ only in
            // the success or fail block.
            if (mState == GroupBuyState.GBS_UPCOMING)
            {
                objSuccess.SetActive(false);
                objUpcoming.SetActive(true);
                objFail.SetActive(false);
                labelStart.text = InstanceMng.instance.GetDesc(150017);
            }
            else
            {
                objUpcoming.SetActive(false);
                labelStart.text = InstanceMng.instance.GetDesc(150018);

                if (mState == GroupBuyState.GBS_SUCCESS)
                {
                    objSuccess.SetActive(true);
                    objFail.SetActive(false);
                    // An empty winner name falls back to the id string, and the result is cut to
                    // 8.
                    labelUserId.text = mData.winner.id.ToString();
                    labelUser.text = GameTool.GetCutString(string.IsNullOrEmpty(mData.winner.name) ? mData.winner.id.ToString() : GameTool.GetStringByLanguage(mData.winner.name),8);
                    labelWinnerNum.text = string.Format(InstanceMng.instance.GetDesc(150025), mData.code);

                    if(mData.winner.data != null)
                    {
                        InstanceMng.instance.resLoader.GetUITex(mData.winner.data, delegate(string path, object obj, object param)
                        {
                            Texture tex = obj as Texture;
                            if (tex != null && texUser != null)
                            {
                                texUser.mainTexture = tex;
                            }
                        });
                    }
                }
                else
                {
                    objFail.SetActive(true);
                    objSuccess.SetActive(false);
                    // A failed entry shows a zero countdown; UpdateEx skips FAIL, so this value
                    // stays.
                    labelUnholdTime.text = string.Format(InstanceMng.instance.GetDesc(150002), 0, 0, 0, 0);
                }
            }
        }
        // Fills the countdown labels at once instead of waiting for the panel's next tick.
        UpdateEx();
    }

}
