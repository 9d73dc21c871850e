/*
 * Drives a player profile panel. On open it fills the name, id, level, experience bar, portrait
 * and a row of icons from the user's level-up tips. It also hosts two side flows. In the
 * redeem-code flow, the typed text is stripped and sent to the ICode module's Convert, and the
 * returned status is reported through OnConvert. In the invitation flow, ShowType copies
 * ICode.invitation into mData and shows either a finished view or the task view; the claim button
 * calls Draw, and OnDraw fills the claimed-gift icons.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelIsland : PanelLogic
{

    #region member data
    public GameObject objDefault;
    public UITexture texUser;
    public UILabel labelName;
    public UILabel labelId;
    public UILabel labelLevel;
    public UISlider sliderExp;
    public UILabel labelNextLevel;
    /// <summary>
    /// Slots filled in order from the user's levelUpTips list; slots beyond the list's length are
    /// hidden.
    /// </summary>
    public UITexture[] texCommons;//常用装备
    public UILabel labelTrue;
    public UILabel labelClose;
    public GameObject objCode;//兑换码
    public UILabel labelInformation;//本地玩家信息
    public UILabel labelUnlock;//解锁下一等级
    public UILabel labelExchange;//兑换码
    public UILabel labelInputNum;//请输入兑换码领奖
    public UILabel labelgameCenter;
    public UILabel labelUngameCenter;

    public GameObject objAdd;//输入兑换码

    public UIInput inputCode;//兑换码

    public GameObject objShare;//分享
    public UILabel labelShare;
    public GameObject objInvite;//邀请码
    public GameObject objShowGift;
    public GameObject objFinish;//显示已结束
    public GameObject objTask;//显示任务

    public UILabel labelInviteTitle;
    public UILabel labelInviteDescribe;
    public UILabel labelTaskDiscribe;
    public UILabel labelInviteLimit;
    public UILabel labelInvite;
    public UILabel labelDraw;
    public UILabel labelSure;

    /// <summary>
    /// Preview slots for the invitation rewards, filled by ShowGift; the 1- and 2-reward layouts
    /// index slots 0 to 2, so at least three are needed.
    /// </summary>
    public UICommonIcon[] icons;
    /// <summary>
    /// Slots for the rewards shown after a successful Draw, filled by OpenGift with the same layout
    /// as icons.
    /// </summary>
    public UICommonIcon[] icons01;

    public UILabel labelCode;
    public UIInput inputCode00;
    public UILabel labelInputCord;
    public UILabel labelFinish;

    public UILabel labelMyCode;
    public UILabel labelDrawReward;
    public UISprite spritePCrown;
    public UILabel labelPLevel;

    /// <summary>
    /// Set only by ShowType; the invitation methods that read it dereference it without a null
    /// check.
    /// </summary>
    InvitationData mData;
    User user;

    #endregion
    #region events
    /// <summary>
    /// Sets the share module to SM_ISLAND before showing the SHARE popup, so the value is in place
    /// when the popup opens.
    /// </summary>
    public void OnClickShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_ISLAND;
        PopupMng.Show(UIState.SHARE); 
    }
    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickAdd()
    {
        objAdd.SetActive(true);
    }

    /// <summary>
    /// After symbols are stripped, an input that ends up empty skips the server call and just
    /// closes the dialog.
    /// </summary>
    public void OnSubmit()
    {
        string code = NGUIText.StripSymbols(inputCode.value);

        if (!string.IsNullOrEmpty(code))
        {
            InstanceMng.instance.GetLogicModule<ICode>().Convert(code, OnConvert);
        }
        else
        {
            OnCancel();
        }
    }
    /// <summary>
    /// Same as OnSubmit but reads the second code field; both paths share OnConvert.
    /// </summary>
    public void OnSubmit00()
    {
        string code = NGUIText.StripSymbols(inputCode00.value);

        if (!string.IsNullOrEmpty(code))
        {
            InstanceMng.instance.GetLogicModule<ICode>().Convert(code, OnConvert);
        }
        else
        {
            OnCancel();
        }
    }

    /// <summary>
    /// Status 0 shows a fixed success text. Any other status is used directly as the GetDesc id, so
    /// server codes double as description ids. Both paths close and clear the input.
    /// </summary>
    private void OnConvert(int statusCode)
    {
        if (statusCode == 0)
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(140003));
            OnCancel();
        }
        else
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(statusCode));
            OnCancel();
        }
    }

    /// <summary>
    /// Clears both code fields, whichever one was used, so neither keeps an old code on the next
    /// open.
    /// </summary>
    public void OnCancel()
    {
        objAdd.SetActive(false);
        inputCode.value = string.Empty;
        inputCode00.value = string.Empty;
    }


    #endregion


    /// <summary>
    /// Fixed label texts are set once, because they do not depend on the user and so need no
    /// refresh on each open.
    /// </summary>
    void Awake()
    {
        labelShare.text = InstanceMng.instance.GetDesc(40019);
        labelInformation.text = InstanceMng.instance.GetDesc(140004);
        labelExchange.text = InstanceMng.instance.GetDesc(140009);
        labelInputNum.text = InstanceMng.instance.GetDesc(140010);
        labelTrue.text = InstanceMng.instance.GetDesc(140011);
        labelClose.text = InstanceMng.instance.GetDesc(10002);
        labelgameCenter.text = InstanceMng.instance.GetDesc(140012);
        labelUngameCenter.text = InstanceMng.instance.GetDesc(140013);

        labelInviteTitle.text = InstanceMng.instance.GetDesc(140014);
        labelInviteDescribe.text = InstanceMng.instance.GetDesc(140015);
        labelSure.text = InstanceMng.instance.GetDesc(140011);
        labelInvite.text = InstanceMng.instance.GetDesc(140021);
        labelInputCord.text = InstanceMng.instance.GetDesc(140022);
        labelFinish.text = InstanceMng.instance.GetDesc(140023);
        labelMyCode.text = InstanceMng.instance.GetDesc(140007);
        labelDrawReward.text = InstanceMng.instance.GetDesc(140025);
    }

    /// <summary>
    /// Profile fields are refreshed on every open, not once, because the user's level, experience
    /// and portrait can change between openings.
    /// </summary>
    protected override void OnOpen()
    {
        UpdateInfo();
        LoginState();
    }

    /// <summary>
    /// Drops the texture references loaded in UpdateInfo so the closed panel does not keep them
    /// alive; they are reloaded on the next open.
    /// </summary>
    protected override void OnClose()
    {
        texUser.mainTexture = null;

        for (int i = 0; i < texCommons.Length; i++)
        {
            texCommons[i].mainTexture = null;
        }
    }

    /// <summary>
    /// Ends with both sign-in labels hidden.
    /// </summary>
    void LoginState()
    {
        labelgameCenter.gameObject.SetActive(true);
        labelUngameCenter.gameObject.SetActive(false);
        labelgameCenter.gameObject.SetActive(false);
		labelUngameCenter.gameObject.SetActive(false);
    }

    /// <summary>
    /// A level of 0 hides the number label, but the crown sprite is still set for every level, 0
    /// included.
    /// </summary>
    void ShowPrivilegeSign()
    {
        int pl = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;

        if(pl != 0)
        {
            labelPLevel.text = pl.ToString();
        }
        else
        {
            labelPLevel.gameObject.SetActive(false);
        }

        spritePCrown.spriteName = GameTool.PrivilegeSign(pl);
    }


    void UpdateInfo()
    {
        // The redeem-code section is hidden when the system module reports FUNCTION_CODE as
        // hidden.
        objCode.SetActive(!InstanceMng.instance.GetLogicModule<ISystem>().CheckFunctionHidden(ServerConfig.FUNCTION_CODE));

        user = InstanceMng.instance.GetLogicModule<IUser>().user;

        List<LevelUpTip> levelUpTips = InstanceMng.instance.GetLogicModule<IUser>().levelUpTips;

        // Requests invitation data with ShowType as the callback, so the invite view refreshes
        // when the module answers.
        InstanceMng.instance.GetLogicModule<ICode>().Get(ShowType);
        

        // Falls back to the numeric id when the name is null or empty, then passes it to
        // GetCutString with 14.
        labelName.text = GameTool.GetCutString(string.IsNullOrEmpty(user.name) ? user.id.ToString() : user.name, 14);
        labelId.text = user.id.ToString();
        labelLevel.text = user.levelValue.ToString();
        // The float cast avoids integer division. For example, 30 experience of 120 needed gives
        // 0.25 rather than 0.
        sliderExp.value = (float)user.expValue / user.expUpgradeValue;
        
        // Formats the description text with the next level number; for example, at level 7 it
        // shows 8.
        labelUnlock.text = string.Format(InstanceMng.instance.GetDesc(140005), (user.levelValue + 1).ToString());
        labelCode.text = user.invitation;

        ShowPrivilegeSign();


        if (string.IsNullOrEmpty(user.portrait))
        {
            objDefault.SetActive(true);
            texUser.gameObject.SetActive(false);
        }
        else
        {
            objDefault.SetActive(false);
            texUser.gameObject.SetActive(true);
            InstanceMng.instance.resLoader.LoadHeadImage(user.id, user.portrait, (bool suc, Texture tex, object param) =>
            {
                // A Unity object destroyed before the load finishes compares equal to null, so a
                // late callback skips the assignment.
                if (suc && texUser != null)
                {
                    texUser.mainTexture = tex;
                }
            });
        }

        for (int i = 0; i < texCommons.Length; i++)
        {
            UITexture texCommon = texCommons[i];

            if ((levelUpTips != null) && (i < levelUpTips.Count))
            {
                texCommon.gameObject.SetActive(true);
                // texCommon is declared inside the loop, so each callback captures its own slot
                // rather than the last one.
                InstanceMng.instance.resLoader.GetUITex(levelUpTips[i].icon, (string path, object obj, object param) =>
                {
                    Texture tex = obj as Texture;
                    if ((tex != null) && (texCommon != null))
                    {
                        texCommon.mainTexture = tex;
                    }
                });
            }
            else
            {
                texCommon.gameObject.SetActive(false);
            }
        }
    }

    int GetPropCount(int type)
    {
        int c = 0;
        Dictionary<long, UserProp> ups = InstanceMng.instance.GetLogicModule<IProp>().GetProps(Prop.TYPE_ALL);
        foreach (UserProp up in ups.Values)
        {
            if (up.prop.type == type)
                c++;
        }
        return c;
    }

    //邀请码
    public void OnClickInvite()
    {
        objInvite.SetActive(true);
        ShowType();
    }

    /// <summary>
    /// At or past the goal it requests the claim by invitation id; below the goal it opens the
    /// share popup instead.
    /// </summary>
    public void OnClickBtn()
    {
        if (mData.target >= mData.invitation.target)
        {
            InstanceMng.instance.GetLogicModule<ICode>().Draw(mData.invitation.id, OnDraw);
        }
        else if (mData.target < mData.invitation.target)
        {
            OnClickShare();
        }
    }

    /// <summary>
    /// Fetches the invitation again after the gift view closes, so the task view reflects the
    /// claimed state.
    /// </summary>
    public void OnClickTrue()//打开奖励界面点击领取
    {
        objShowGift.SetActive(false);
        InstanceMng.instance.GetLogicModule<ICode>().Get(ShowType);
    }

    /// <summary>
    /// A null invitation shows the finished view. Otherwise the task view is shown and UpdateInvite
    /// runs, which is the only path that sets mData before the other invite methods use it.
    /// </summary>
    public void ShowType()
    {
        mData = InstanceMng.instance.GetLogicModule<ICode>().invitation;

        if (mData == null)
        {
            objFinish.SetActive(true);
            objTask.SetActive(false);
        }
        else if(mData != null)
        {

            objFinish.SetActive(false);
            objTask.SetActive(true);
            UpdateInvite();
        }
    }

    /// <summary>
    /// Calls OnDisable directly to clear and hide both reward icon arrays while the panel stays
    /// enabled.
    /// </summary>
    public void OnCloseInvite()
    {
        objInvite.SetActive(false);
        OnDisable();
    }

    //领取邀请码返回
    void OnDraw(int statusCode)
    {
        // On success the rewards now held by the ICode module are laid out in the claimed-gift
        // view. Only three error codes get a message; any other failure shows nothing.
        if (statusCode == 0)
        {
            objShowGift.SetActive(true);
            OpenGift(InstanceMng.instance.GetLogicModule<ICode>().rewards);
        }
        else
        {
            if(statusCode == StatusCode.ACTIVITY_NO_ITEM)
            {
                PopupMsg.Show(InstanceMng.instance.GetDesc(140023));
            }
            else if (statusCode == StatusCode.NOT_GET_TARGET)
            {
                PopupMsg.Show(InstanceMng.instance.GetDesc(140024));
            }
            else if (statusCode == StatusCode.ACTIVITY_REWARD_DRAWED)
            {
                PopupMsg.Show(InstanceMng.instance.GetDesc(350025));
            }
        }
    }

    //更新邀请码信息
    public void UpdateInvite()
    {
        // Reward preview, task text and button label are all drawn from the current mData and
        // module rewards.
        ShowGift(InstanceMng.instance.GetLogicModule<ICode>().rewards);
        TaskDescribe(mData.invitation.type);
        ShowBtnLabel();
    }

    //确定按钮
    public void ShowBtnLabel()
    {
        // For example, 2 of 5 invites shows the share label and passes (2, 5) to the progress
        // format; 5 of 5 switches to the claim label.
        if (mData.target < mData.invitation.target)
        {
            labelDraw.text = InstanceMng.instance.GetDesc(140008);
            labelInviteLimit.text = string.Format(InstanceMng.instance.GetDesc(140020), mData.target, mData.invitation.target);
        }
        else if (mData.target >= mData.invitation.target)
        {
            labelDraw.text = InstanceMng.instance.GetDesc(200017);
            labelInviteLimit.text = string.Format(InstanceMng.instance.GetDesc(140019), mData.target, mData.invitation.target);
        }
    }

    /// <summary>
    /// Every slot is hidden first, so a reward count outside 1 to 3 sets no icon. One reward uses
    /// the middle slot 1; two rewards use the outer slots 0 and 2.
    /// </summary>
    private void ShowGift(List<DropGroupItem> items)
    {
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].gameObject.SetActive(false);
        }

        switch (items.Count)
        {
            case 1:
                icons[1].SetCommonIcon(items[0].displayData);
                break;
            case 2:
                icons[0].SetCommonIcon(items[0].displayData);
                icons[2].SetCommonIcon(items[1].displayData);
                break;
            case 3:
                // Three rewards fill every slot, so this loop requires icons.Length to be at most
                // three; a longer array indexes past items.
                for (int i = 0; i < icons.Length; i++)
                {
                    icons[i].SetCommonIcon(items[i].displayData);
                }
                break;
        }
    }

    //打开礼物
    private void OpenGift(List<DropGroupItem> items)
    {
        for (int i = 0; i < icons01.Length; i++)
        {
            icons01[i].gameObject.SetActive(false);
        }

        switch (items.Count)
        {
            case 1:
                icons01[1].SetCommonIcon(items[0].displayData);
                break;
            case 2:
                icons01[0].SetCommonIcon(items[0].displayData);
                icons01[2].SetCommonIcon(items[1].displayData);
                break;
            case 3:
                // As in ShowGift, three rewards fill every slot, so this loop relies on icons01
                // having at most three entries.
                for (int i = 0; i < icons01.Length; i++)
                {
                    icons01[i].SetCommonIcon(items[i].displayData);
                }
                break;
        }
    }

    /// <summary>
    /// Runs when Unity disables the panel and is also called from OnCloseInvite. SetIcon with null
    /// and -1 resets each slot before it is hidden, so stale rewards are not shown next time.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            UICommonIcon icon = icons[i];
            icon.SetIcon(null, -1);
            icon.gameObject.SetActive(false);
        }
        for (int j = 0; j < icons01.Length; j++)
        {
            UICommonIcon icon = icons01[j];
            icon.SetIcon(null, -1);
            icon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Type 1 also passes target_level to its format. Types other than 0, 1 and 2 leave the
    /// previous text in place.
    /// </summary>
    private void TaskDescribe(int type)
    {
        if (type == 0)
        {
            labelTaskDiscribe.text = string.Format(InstanceMng.instance.GetDesc(140016), mData.invitation.target);
        }
        else if (type == 1)
        {
            labelTaskDiscribe.text = string.Format(InstanceMng.instance.GetDesc(140017), mData.invitation.target, mData.invitation.target_level);
        }
        else if (type == 2)
        {
            labelTaskDiscribe.text = string.Format(InstanceMng.instance.GetDesc(140018), mData.invitation.target);
        }
    }
}
