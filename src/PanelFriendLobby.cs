/*
 * Shows the lobby of a visited user: name, id, level, portrait, privilege sign, stage decorations,
 * a random reward chest and, for linked friends, focus, delete and last/next buttons. The target's
 * state comes from the user link module's targetData and linkReward, fetched once in Awake.
 * UpdateInfo redraws the panel from them; it runs on open and again as the Visit callback after
 * Last or Next moves the target through uiInfo.userLinks. Focus, delete, add and draw requests
 * report a status code, and each handler treats 0 as success. Opening the chest either shows its
 * reward at once or asks for diamonds first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelFriendLobby : PanelLogic
{
    public Transform tfBack;

    public UILabel labelName;
    public UILabel labelId;
    public UILabel labelLevel;
    public GameObject objStolen;
    public UILabel labelStealNum;

    public GameObject objDefault;
    public UITexture texFriend;

    public UISprite spriteBg;
    public UISprite spriteBorder;

    public GameObject objFriend;
    public GameObject objLast;
    public GameObject objNext;

    public UISprite spriteFocus;
    public UISprite spriteBtnFocus;
    public UIButton btnDelete;

    public GameObject objStranger;

    public TweenTransform tfFocus;
    public TweenScale tsFocus;

    public GameObject objDraw;
    public UILabel labelDiamond;
    public GameObject objOpen;
    public GameObject objClose;
    public UICommonIcon texOut;
    public TweenScale tsOut;

    public UILabel labelAward;
    public UILabel labelOpen;
    public UILabel labelNumber;
    public UILabel labelID;

    public GameObject objGuide;
    public UILabel labelTalk;
    public Transform tfPoint;

    public GameObject objFocus;
    public GameObject objHome;

    public Transform tfAdd;
    public Transform tfHome;

    public UISprite spritePSign;
    public UILabel labelPLevel;

    /// <summary>
    /// Chest whose OpenEvent this panel listens to; it is unhooked before being replaced and on
    /// close, so an old chest stops calling back.
    /// </summary>
    private Chest mCurChest;
    private UserLinkRewardInfo mLinkReward;
    /// <summary>
    /// Link to the target when the target is a friend; null for a stranger, which hides the
    /// friend-only controls.
    /// </summary>
    private UserLink mData;
    private TargetData mTargetData;

    #region Click

    public void OnClickBack()
    {
        // Clears the visited user's animals and sets targetUserId to -1 before returning to the
        // main lobby.
        InstanceMng.instance.GetLogicModule<IAnimal>().otherAnimals = null;
        InstanceMng.instance.uiInfo.targetUserId = -1;
        InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
    }

    public void OnClickFriend()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.LOBBY_FRIENDS);
    }

    public void OnClickFocus()
    {
        // Toggles by the current focus flag; OnFocus plays the animation only on status 0.
        if (mData.focus)
        {
            InstanceMng.instance.GetLogicModule<IUserLink>().CancelFocus(mData.id, OnFocus);
        }
        else
        {
            InstanceMng.instance.GetLogicModule<IUserLink>().Focus(mData.id, OnFocus);
        }
    }

    private void OnFocus(int statusCode)
    {
        if (statusCode == 0)
        {
            PlayFocus();
        }
    }

    public void OnClickDelete()
    {
        PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004), InstanceMng.instance.GetDesc(80001),
            delegate(object obj)
            {
                // The delete request is sent only from the confirm callback of the alert.
                InstanceMng.instance.GetLogicModule<IUserLink>().Delete(mData.id, OnDelete);
            }, null, null, null, PopupMsgBox.DefaultPriority);
    }

    private void OnDelete(int statusCode)
    {
        if (statusCode == 0)
        {
            InstanceMng.instance.uiInfo.friendFromDelete = true;
            InstanceMng.instance.uiMng.SetState(UIState.LOBBY_FRIENDS);
        }
    }

    public void OnClickAdd()
    {
        InstanceMng.instance.GetLogicModule<IUserLink>().Add(mTargetData.userId, OnAdd);
    }

    private void OnAdd(int statusCode)
    {
        if (statusCode == 0)
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(80003));
        }
        else
        {
            // A non-zero status code is used directly as the description id of the message shown.
            PopupMsg.Show(InstanceMng.instance.GetDesc(statusCode));
        }
    }

    public void OnClickLast()
    {
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        if (uiInfo.userLinks.Count > 1)
        {
            // Same wrap-around as the booth panel: the first friend's previous is the last entry;
            // a target not in the list makes the button do nothing.
            int curIndex = uiInfo.userLinks.FindIndex(delegate(UserLink link) { return link.target.id == uiInfo.targetUserId; });
            if (curIndex >= 0)
            {
                UserLink lastData = curIndex == 0 ? uiInfo.userLinks[uiInfo.userLinks.Count - 1] : uiInfo.userLinks[curIndex - 1];
                uiInfo.targetUserId = lastData.target.id;
                uiInfo.targetUserName = lastData.target.GetName();
                // Privilege level and decorations are copied into targetData and drawn at once;
                // the rest of the panel is redrawn when Visit calls UpdateInfo.
                mTargetData.privilegeLevel = lastData.target.privilegeLevel;
                mTargetData.decorationIds = lastData.target.decorationIds;
                ShowPrivilegeSign();
                FriendDecorate();
                InstanceMng.instance.GetLogicModule<IUserLink>().Visit(uiInfo.targetUserId, UpdateInfo);
            }
        }
    }

    public void OnClickNext()
    {
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        if (uiInfo.userLinks.Count > 1)
        {
            int curIndex = uiInfo.userLinks.FindIndex(delegate(UserLink link) { return link.target.id == uiInfo.targetUserId; });
            if (curIndex >= 0)
            {
                UserLink nextData = curIndex == uiInfo.userLinks.Count - 1 ? uiInfo.userLinks[0] : uiInfo.userLinks[curIndex + 1];
                uiInfo.targetUserId = nextData.target.id;
                uiInfo.targetUserName = nextData.target.GetName();
                mTargetData.privilegeLevel = nextData.target.privilegeLevel;
                mTargetData.decorationIds = nextData.target.decorationIds;
                ShowPrivilegeSign();
                FriendDecorate();
                InstanceMng.instance.GetLogicModule<IUserLink>().Visit(uiInfo.targetUserId, UpdateInfo);
            }
        }
    }

    public void OnClickDraw()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        // The local diamond check comes first; the server can still answer NOT_ENOUGH_DIAMOND,
        // which OnDraw also routes to the recharge popup.
        if (user.diamondValue >= mLinkReward.requiredDiamond)
        {
            PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), mLinkReward.requiredDiamond),
                delegate(object obj)
                {
                    InstanceMng.instance.GetLogicModule<IUserLink>().Draw(new DisplayDataCallback(OnDraw));
                }, null, null, null, PopupMsgBox.DefaultPriority);
        }
        else
        {
            PopupMng.Show(UIState.RECHARGE);
        }
    }

    private void OnDraw(int statusCode, DisplayData displayData)
    {
        switch (statusCode)
        {
            case 0:
                ShowOpen(displayData);
                break;
            case StatusCode.NOT_ENOUGH_DIAMOND:
                PopupMng.Show(UIState.RECHARGE);
                break;
            default:
                break;
        }
    }

    public void OnClickClose()
    {
        // Resets the reward icon and its scale tween so the next ShowOpen plays from the
        // beginning.
        objDraw.SetActive(false);
        objOpen.SetActive(false);
        objClose.SetActive(false);
        texOut.SetIcon(null, -1);
        tsOut.ResetToBeginning();
    }

    #endregion

    private void SetGuidePoint(Vector3 pos, PointState state)
    {
        tfPoint.position = pos;
        float rotY = 0f;
        float rotZ = 0f;
        // PS_LEFT mirrors the pointer with a -180 degree turn about Y, PS_TOP turns it 90 degrees
        // about Z, and any other state leaves both angles at 0.
        switch (state)
        {
            case PointState.PS_LEFT:
                rotY = -180f;
                break;
            case PointState.PS_TOP:
                rotZ = 90f;
                break;
            default:
                break;
        }
        tfPoint.localEulerAngles = new Vector3(0f, rotY, rotZ);
    }

    #region Override

    protected override void OnOpen()
    {
        // FriendMain enters the lobby before UpdateInfo fills its chest, animal and stage
        // managers.
        FriendMain.instance.EnterLobby(true);
        Vector3 pos = tfBack.localPosition;
        // All three EffDrop targets are set to the back button's local position.
        EffDrop.sTos[0] = pos;
        EffDrop.sTos[1] = pos;
        EffDrop.sTos[2] = pos;
        UpdateInfo();
    }

    protected override void OnClose()
    {
        if (mCurChest != null)
        {
            mCurChest.OpenEvent -= OnOpenChest;
            mCurChest = null;
        }
        mData = null;
        tsFocus.tweenFactor = 0f;
        FriendMain.instance.EnterLobby(false);
        objGuide.SetActive(false);
    }

    #endregion

    #region Privte

    private void Awake()
    {
        // Both references are kept for the panel's lifetime; UpdateInfo reads them each time
        // instead of receiving the data as arguments.
        mLinkReward = InstanceMng.instance.GetLogicModule<IUserLink>().linkReward;
        mTargetData = InstanceMng.instance.GetLogicModule<IUserLink>().targetData;

        labelAward.text = InstanceMng.instance.GetDesc(80012);
        labelOpen.text = InstanceMng.instance.GetDesc(80013);
        labelNumber.text = InstanceMng.instance.GetDesc(80015);

        // Subscribed in Awake and removed in OnDestroy, so the steal count label follows changes
        // for as long as the panel exists.
        mTargetData.LeftStolenChangeEvent += OnLeftStolenChange;
    }

    void OnDestroy()
    {
        mTargetData.LeftStolenChangeEvent -= OnLeftStolenChange;
    }

    void OnLeftStolenChange(int val)
    {
        labelStealNum.text = string.Format(InstanceMng.instance.GetDesc(80014), val.ToString());
    }

    void OnHaveShippingHelpChange(bool val)
    {
        if (FriendMain.instance != null)
        {
            // Reads haveShippingHelp from mTargetData rather than from the argument, and does
            // nothing when FriendMain has no instance.
            FriendMain.instance.stageEffMng.effShipping.Show(mTargetData.haveShippingHelp);
            FriendMain.instance.friendStageMng.SetShippingHelp(mTargetData.haveShippingHelp);
        }
    }

    private void UpdateInfo()
    {
        // The old chest is unhooked and all chests cleared before a new one is placed at a random
        // point inside AnimalMng.sRect, and only when a reward is pending.
        if (mCurChest != null)
        {
            mCurChest.OpenEvent -= OnOpenChest;
            mCurChest = null;
        }
        FriendMain.instance.chestMng.Clear();

        if (mLinkReward.haveReward)
        {
            mCurChest = FriendMain.instance.chestMng.CreateChest(new Vector3(UnityEngine.Random.Range(AnimalMng.sRect.xMin, AnimalMng.sRect.xMax), UnityEngine.Random.Range(AnimalMng.sRect.yMin, AnimalMng.sRect.yMax), 0f));
            mCurChest.OpenEvent += OnOpenChest;
        }

        FriendMain.instance.animalMng.Clear();
        FriendMain.instance.animalMng.Reset();

        mData = mTargetData.userLink;
        if (mData != null)
        {
            objFriend.SetActive(true);
            spriteFocus.gameObject.SetActive(true);
            objLast.SetActive(true);
            objNext.SetActive(true);
            objStranger.SetActive(false);
            // NPC friends hide the steal count and cannot be deleted.
            objStolen.SetActive(mData.target.type != User.TYPE_NPC);
            btnDelete.isEnabled = mData.target.type != User.TYPE_NPC;
            OnLeftStolenChange(mTargetData.leftStolenCountValue);
            ShowPrivilegeSign();
            FriendDecorate();
        }
        else
        {
            objFriend.SetActive(false);
            spriteFocus.gameObject.SetActive(false);
            objLast.SetActive(false);
            objNext.SetActive(false);
            objStranger.SetActive(true);
            objStolen.SetActive(false);
            // Same rule as ShowPrivilegeSign: level 0 hides the number while the sign sprite is
            // still set.
            if (mTargetData.privilegeLevel != 0)
            {
                labelPLevel.text = mTargetData.privilegeLevel.ToString();
                labelPLevel.gameObject.SetActive(true);
            }
            else
            {
                labelPLevel.gameObject.SetActive(false);
            }
            spritePSign.spriteName = GameTool.PrivilegeSign(mTargetData.privilegeLevel);
            FriendDecorate();
        }
        FriendMain.instance.friendStageMng.SetValidBooth(mTargetData.haveValidBooth);
        OnHaveShippingHelpChange(mTargetData.haveShippingHelp);

        labelID.text = string.Format(InstanceMng.instance.GetDesc(80009), mTargetData.userId.ToString());
        // An empty name falls back to the numeric id; a non-empty name goes through
        // GetStringByLanguage.
        labelName.text = string.Format(InstanceMng.instance.GetDesc(80002), string.IsNullOrEmpty(mTargetData.targetName) ? mTargetData.userId.ToString() : GameTool.GetStringByLanguage(mTargetData.targetName));
        labelLevel.text = mTargetData.targetLevel.ToString();
        if (string.IsNullOrEmpty(mTargetData.targetPortrait))
        {
            objDefault.SetActive(true);
            texFriend.gameObject.SetActive(false);
        }
        else
        {
            objDefault.SetActive(false);
            texFriend.gameObject.SetActive(true);
            InstanceMng.instance.resLoader.LoadHeadImage(mTargetData.userId, mTargetData.targetPortrait,
                delegate(bool suc, Texture tex, object param)
                {
                    if (suc && texFriend != null)
                    {
                        texFriend.mainTexture = tex;
                    }
                }
            );
        }

        UpdateFocus();
    }

    private void FriendDecorate()
    {
        // Null decoration ids fall back to the decorate module's defaults; each returned prop sets
        // the build icon at its own position, and a null prop list changes nothing.
        List<long> ids = mTargetData.decorationIds != null ? mTargetData.decorationIds : InstanceMng.instance.GetLogicModule<IDecorate>().defaultDecorationIds;
        List<Prop> props = InstanceMng.instance.GetLogicModule<IDecorate>().GetDecorateProp(ids);
        if (props != null)
        {
            for (int j = 0; j < props.Count; j++)
            {
                FriendMain.instance.friendStageMng.SetBuildIcon(props[j].position, props[j].dropIcon);
            }
        }
    }
    private void ShowPrivilegeSign()
    {
        if (mTargetData.privilegeLevel != 0)
        {
            labelPLevel.text = mTargetData.privilegeLevel.ToString();
            labelPLevel.gameObject.SetActive(true);
        }
        else
        {
            labelPLevel.gameObject.SetActive(false);
        }
        spritePSign.spriteName = GameTool.PrivilegeSign(mTargetData.privilegeLevel);
    }

    private void PlayFocus()
    {
        // The lock is released by UnlockFocus 1.5 seconds later through Invoke, which also hides
        // the tween object and redraws the focus sprites; both calls must use the same key.
        UILocker.LockUI("PanelFriendLobby::PlayFocus");
        tfFocus.gameObject.SetActive(true);
        if (mData.focus)
        {
            // The true argument registers the handler for one run, so the scale tween plays once
            // after the forward move; unfocusing plays the move in reverse with no scale.
            EventDelegate.Add(tfFocus.onFinished, OnTfFocusForwardEnd, true);
            tfFocus.PlayForward();
        }
        else
        {
            tfFocus.PlayReverse();
        }
        Invoke("UnlockFocus", 1.5f);
    }
    private void OnTfFocusForwardEnd()
    {
        tsFocus.ResetToBeginning();
        tsFocus.PlayForward();
    }

    private void UnlockFocus()
    {
        tfFocus.gameObject.SetActive(false);
        UpdateFocus();
        UILocker.UnlockUI("PanelFriendLobby::PlayFocus");
    }

    private void UpdateFocus()
    {
        // tweenFactor is set straight to the end state, 1 when focused and 0 otherwise, so the
        // sprites match without playback.
        if (mData != null && mData.focus)
        {
            spriteBg.spriteName = "general_schuangban";
            spriteBorder.spriteName = "general_yuanjiao";
            spriteFocus.spriteName = "friend_taoxin";
            spriteBtnFocus.spriteName = "friend_tiaoxinhuise";
            tfFocus.tweenFactor = 1f;
        }
        else
        {
            spriteBg.spriteName = "general_msclankuang";
            spriteBorder.spriteName = "general_yuanjiao";
            spriteFocus.spriteName = "friend_tiaoxinhuise";
            spriteBtnFocus.spriteName = "friend_taoxin";
            tfFocus.tweenFactor = 0f;
        }
    }

    private void OnOpenChest(int statusCode, DisplayData displayData)
    {
        if (statusCode == 0)
        {
            // A non-zero diamond price shows the closed chest with its price and waits for
            // OnClickDraw; a free chest shows its reward at once.
            if (mLinkReward.requiredDiamond != 0)
            {
                objDraw.SetActive(true);
                objClose.SetActive(true);
                objOpen.SetActive(false);
                labelDiamond.text = mLinkReward.requiredDiamond.ToString();
            }
            else
            {
                objDraw.SetActive(true);
                ShowOpen(displayData);
            }
        }
    }

    private void ShowOpen(DisplayData displayData)
    {
        // Swaps the closed state for the open one and plays the reward icon's scale tween, which
        // OnClickClose resets.
        objClose.SetActive(false);
        objOpen.SetActive(true);
        texOut.SetCommonIcon(displayData);
        tsOut.PlayForward();
    }

    #endregion
}
