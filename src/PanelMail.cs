/*
 * Shows the player's mailbox as a pooled list of rows, newest first, plus a detail view for one
 * system mail. PanelMail rebuilds the list from the mail module's dictionary in UpdateList,
 * reusing MailItem rows and hiding any extras. Each MailItem renders one MailSub and sends its
 * button actions to the mail or user-link modules. Server callbacks such as OnUpdate, OnAccept,
 * OnDraw and OnFinish refresh the list through the owning panel, so every row must get Init with
 * that panel before its buttons are used. Full-storage answers start a required-diamond lookup
 * that ends in the storage-full popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One mail row. Init must run before any click, because every callback reports back through the
/// owning panel. The click handlers read mData fields directly, so the row needs a non-null mail
/// from SetData first.
/// </summary>
public class MailItem : MonoBehaviour
{
    public UILabel labelDesc;
    public UILabel labelTime;
    public GameObject objSystem;
    public GameObject objFriend;
    public GameObject objDefault;
    public UITexture texFriend;
    public GameObject objDraw;
    public UILabel labelLeft;
    public UILabel labelRight;
    public UILabel labelInform;
    public UILabel labelFriendApply;
    public UICommonIcon texIcon;
    public UISprite spritePCrown;
    public UILabel labelPLevel;

    private MailSub mData;
    PanelMail mPanelMail;

    public void Init(PanelMail panel)
    {
        mPanelMail = panel;
    }

    /// <summary>
    /// A null mail only clears the friend avatar texture. Hiding the row is left to the caller, as
    /// UpdateList and OnClose do.
    /// </summary>
    public void SetData(MailSub data)
    {
        mData = data;

        if (mData == null)
        {
            texFriend.mainTexture = null;
            return;
        }

        texIcon.SetCommonIcon(mData.displayData);

        // Days left are the whole days until the deadline plus one, with a floor of one. For
        // example, 2.5 days gives 2+1=3, while a deadline 3.2 days past gives -3+1=-2, which is
        // shown as 1.
        time_t createTime = new time_t(mData.createTime);
        time_t deadline = new time_t(mData.deadline);
        TimeSpan ts = deadline.dTime - LogicTime.curTime.dTime;
        int daysLeft = (int)ts.TotalDays + 1;
        if (daysLeft < 1)
        {
            daysLeft = 1;
        }
        labelTime.text = string.Format(InstanceMng.instance.GetDesc(90003), createTime.dTime.Year, createTime.dTime.Month, createTime.dTime.Day, createTime.dTime.Hour, createTime.dTime.Minute, daysLeft);

        // System mails show a preview cut to 26 by GetCutString. The draw marker appears only when
        // the attachment type is not none and the mail still contains it.
        if (mData.type == Mail.TYPE_SYSTEM)
        {
            objSystem.SetActive(true);
            objFriend.SetActive(false);
            labelDesc.text = GameTool.GetCutString(mData.value, 26);
            labelLeft.text = InstanceMng.instance.GetDesc(90006);
            labelRight.text = InstanceMng.instance.GetDesc(90007);
            labelInform.text = InstanceMng.instance.GetDesc(90011);
            if (mData.displayData.type == DisplayData.TYPE_NONE)
            {
                objDraw.SetActive(false);
            }
            else
            {
                objDraw.SetActive(mData.contain);
            }
        }

        if (mData.type == Mail.TYPE_FRIEDND)
        {
            objSystem.SetActive(false);
            objFriend.SetActive(true);
            // The sender's name is used, or the numeric sender id when the name is empty, cut to
            // 10 before formatting.
            labelDesc.text = string.Format(InstanceMng.instance.GetDesc(90004), GameTool.GetCutString(string.IsNullOrEmpty(mData.userBaseInfo.name) ? mData.senderId.ToString() : mData.userBaseInfo.name, 10));
            labelLeft.text = InstanceMng.instance.GetDesc(90008);
            labelRight.text = InstanceMng.instance.GetDesc(90009);
            labelFriendApply.text = InstanceMng.instance.GetDesc(90010);
            objDraw.SetActive(mData.contain);

            // An empty value shows the default avatar. Otherwise the value goes to the head image
            // loader, and the callback checks that the texture component still exists, because the
            // load can finish after the row is destroyed.
            if (string.IsNullOrEmpty(mData.value))
            {
                objDefault.SetActive(true);
                texFriend.gameObject.SetActive(false);
            }
            else
            {
                objDefault.SetActive(false);
                texFriend.gameObject.SetActive(true);
                InstanceMng.instance.resLoader.LoadHeadImage(mData.senderId, mData.value, (bool suc, Texture tex, object param) =>
                 {
                     if (suc && texFriend != null)
                     {
                         texFriend.mainTexture = tex;
                     }
                 });
            }

            ShowCrown();
        }

    }

    /// <summary>
    /// For a system mail, this opens the detail view and, when nothing is left to draw, requests
    /// deletion at once. For a friend mail, it accepts the request using the mail id.
    /// </summary>
    public void OnClickLeft()
    {
        if (mData.type == Mail.TYPE_SYSTEM)
        {
            mPanelMail.OpenMail(mData);
            if (mData.contain == false)
            {
                InstanceMng.instance.GetLogicModule<IMail>().Delete(mData.id, OnUpdate);
            }

        }

        if (mData.type == Mail.TYPE_FRIEDND)
        {
            InstanceMng.instance.GetLogicModule<IUserLink>().Accept(mData.id, OnAccept);
        }
    }

    /// <summary>
    /// A mail that still holds an attachment asks for confirmation before deletion. On either path
    /// the list refreshes through OnUpdate.
    /// </summary>
    public void OnClickRight()
    {
        if (mData.contain)
        {
            PopupMsgBox.Alert("", InstanceMng.instance.GetDesc(90005),
                (obj) =>
                {
                    InstanceMng.instance.GetLogicModule<IMail>().Delete(mData.id, OnUpdate);
                });
        }
        else
        {
            InstanceMng.instance.GetLogicModule<IMail>().Delete(mData.id, OnUpdate);
        }
    }

    /// <summary>
    /// The number label shows only for a non-zero privilege level. The crown sprite name is set
    /// from the level in every case.
    /// </summary>
    void ShowCrown()
    {
        if (mData.userBaseInfo.privilegeLevel != 0)
        {
            labelPLevel.gameObject.SetActive(true);
            labelPLevel.text = mData.userBaseInfo.privilegeLevel.ToString();
        }
        else
        {
            labelPLevel.gameObject.SetActive(false);
        }

        spritePCrown.spriteName = GameTool.PrivilegeSign(mData.userBaseInfo.privilegeLevel);
    }

    /// <summary>
    /// Status 0 and the friend-limit, target-full and already-friended codes all refresh the list;
    /// the last three first show an alert with the code's own description. A missing mail refreshes
    /// without a message, and a wrong argument only shows a message.
    /// </summary>
    void OnAccept(int statusCode)
    {
        if (statusCode == 0)
        {
            mPanelMail.UpdateList();
        }
        else if (statusCode == StatusCode.USER_MAX_FRIEND || statusCode == StatusCode.USER_LINK_TARGET_FULL || statusCode == StatusCode.USER_LINK_FRIENDED)
        {
            PopupMsgBox.Alert("", InstanceMng.instance.GetDesc(statusCode), PopupMsgBox.DefaultPriority);
            mPanelMail.UpdateList();
        }
        else if (statusCode == StatusCode.MAIL_NO_THIS_MAIL)
        {
            mPanelMail.UpdateList();
        }
        else if (statusCode == StatusCode.WRONG_ARGUMENT)
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(statusCode));
        }

    }

    void OnUpdate()
    {
        mPanelMail.UpdateList();
    }

    /// <summary>
    /// Stores the sender id and name in uiInfo before switching to the friend lobby state.
    /// </summary>
    public void OnClickUser()
    {
        InstanceMng.instance.uiInfo.targetUserId = mData.senderId;
        InstanceMng.instance.uiInfo.targetUserName = mData.userBaseInfo.name;
        InstanceMng.instance.uiMng.SetState(UIState.FRIEND_LOBBY);
    }
}

/// <summary>
/// Owns the mail list and the detail view. mData is the mail open in the detail view, and it is
/// null while the view is closed.
/// </summary>
public class PanelMail : PanelLogic
{
    public enum MixType
    {
        MT_ALL,
        MT_NEW,
        MT_ABLE,
        MT_JEWEL,
        MT_CROWN,
    }

    public GameObject pfMailItem;
    public UIScrollView svItem;
    public UIGrid gridItem;
    public GameObject objEmpty;
    public GameObject objDetail;
    public UISprite spriteDrawProp;
    public UILabel labelDesc;
    public UILabel labelTime;
    public UICommonIcon texDraw;
    public UIButton btnDraw;
    public UIButton btnDrawAll;
    public UILabel labelInform;
    public UILabel labelExtract;
    public UILabel labelDrawAll;
    public UILabel labelNotice;
    public UILabel labelTitle;
    public UILabel labelNoneInformation;
    public UILabel labelDelete;
    public UILabel labelWarn;


    /// <summary>
    /// Row pool. UpdateList grows it and nothing here shrinks it; rows beyond the current mail
    /// count are hidden, not destroyed.
    /// </summary>
    private List<MailItem> mItems = new List<MailItem>();
    private MailSub mData;

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    /// <summary>
    /// Fills the detail view with the full text and the creation time. The draw button and draw
    /// icon follow the contain flag, and the prop sprite is hidden when the attachment type is
    /// none.
    /// </summary>
    public void OpenMail(MailSub mail)
    {
        objDetail.SetActive(true);
        mData = mail;
        labelDesc.text = mData.value;
        time_t createTime = new time_t(mData.createTime);
        labelTime.text = string.Format(InstanceMng.instance.GetDesc(90001), createTime.dTime.Year, createTime.dTime.Month, createTime.dTime.Day, createTime.dTime.Hour, createTime.dTime.Minute);
        btnDraw.isEnabled = mData.contain;
        texDraw.gameObject.SetActive(mData.contain);

        if (mData.displayData.type == DisplayData.TYPE_NONE)
        {
            spriteDrawProp.gameObject.SetActive(false);
        }
        else if (mData.contain)
        {
            spriteDrawProp.gameObject.SetActive(true);
            texDraw.SetCommonIcon(mData.displayData);
        }
    }

    /// <summary>
    /// Clears the open mail and the draw icon, so no earlier mail remains behind the hidden detail
    /// view.
    /// </summary>
    public void OnClickClose()
    {
        mData = null;
        texDraw.SetIcon(null, -1);
        objDetail.SetActive(false);
    }

    public void OnClickNotice()
    {
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.NOTICE);
    }

    public void OnClickDrawAll()
    {
        InstanceMng.instance.GetLogicModule<IMail>().DrawAll(OnDrawAll);
    }

    /// <summary>
    /// Refreshes the list after drawing all. If mails remain, the first system mail in newest-first
    /// order picks the storage to check: a non-zero animal def id means animal storage, otherwise
    /// prop storage. The required-diamond lookup then opens the storage-full popup. If only friend
    /// mails remain, no lookup happens.
    /// </summary>
    void OnDrawAll()
    {
        UpdateList();
        List<MailSub> ls = GetList();
        if (ls.Count == 0)
        {
            for (int k = 0; k < mItems.Count; k++)
            {
                MailItem li = mItems[k];
                li.SetData(null);
                li.gameObject.SetActive(false);
            }
            return;
        }

        for (int i = 0; i < ls.Count; ++i)
        {
            if (ls[i].type == Mail.TYPE_SYSTEM)
            {
                if (ls[i].animalDefId != 0)
                {
                    InstanceMng.instance.uiInfo.storageType = Storage.TYPE_ANIMAL;
                    InstanceMng.instance.GetLogicModule<IStorage>().GetRequiredDiamond(Storage.TYPE_ANIMAL, EnterNoCapacity);
                    return;
                }
                else
                {
                    InstanceMng.instance.uiInfo.storageType = Storage.TYPE_PROP;
                    InstanceMng.instance.GetLogicModule<IStorage>().GetRequiredDiamond(Storage.TYPE_PROP, EnterNoCapacity);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Uses the mail that OpenMail set as mData.
    /// </summary>
    public void OnClickDraw()
    {
        InstanceMng.instance.GetLogicModule<IMail>().Draw(mData.id, OnDraw);
    }

    /// <summary>
    /// Only a mail that still holds an attachment is deleted here, after confirmation. Without one,
    /// this just closes the view, because OnClickLeft already requested that mail's deletion when
    /// opening it.
    /// </summary>
    public void OnClickDelete()
    {
        if (mData.contain)
        {
            PopupMsgBox.Alert("", InstanceMng.instance.GetDesc(90005),
                (obj) =>
                {
                    InstanceMng.instance.GetLogicModule<IMail>().Delete(mData.id, OnFinish);
                });
        }
        else
        {
            OnClickClose();
        }
    }

    /// <summary>
    /// On success it refreshes, closes the view and opens the gift popup if the server flagged a
    /// gift. Already-friended alerts first and then does the same refresh and close. Full animal or
    /// prop storage records the storage type and runs the required-diamond lookup. Any other code
    /// leaves the detail view open.
    /// </summary>
    void OnDraw(int statusCode, bool gift)
    {
        if (statusCode == 0)
        {
            UpdateList();
            OnClickClose();

            if (gift)
            {
                PopupMng.Show(UIState.GIFT);
            }
        }
        else if (statusCode == StatusCode.USER_LINK_FRIENDED)
        {
            PopupMsgBox.Alert("", InstanceMng.instance.GetDesc(statusCode), PopupMsgBox.DefaultPriority);
            UpdateList();
            OnClickClose();
        }
        else if (statusCode == StatusCode.STORAGE_ANIMAL_FULL)
        {
            InstanceMng.instance.uiInfo.storageType = Storage.TYPE_ANIMAL;
            InstanceMng.instance.GetLogicModule<IStorage>().GetRequiredDiamond(Storage.TYPE_ANIMAL, EnterNoCapacity);
        }
        else if (statusCode == StatusCode.STORAGE_PROP_FULL)
        {
            InstanceMng.instance.uiInfo.storageType = Storage.TYPE_PROP;
            InstanceMng.instance.GetLogicModule<IStorage>().GetRequiredDiamond(Storage.TYPE_PROP, EnterNoCapacity);
        }
    }
    void OnFinish()
    {
        UpdateList();
        OnClickClose();
    }

    /// <summary>
    /// Each open rebuilds the rows from the mail module. OnClose clears and hides them and closes
    /// the detail view, so the next open starts fresh.
    /// </summary>
    protected override void OnOpen()
    {
        UpdateList();
    }

    protected override void OnClose()
    {
        for (int k = 0; k < mItems.Count; k++)
        {
            MailItem li = mItems[k];
            li.SetData(null);
            li.gameObject.SetActive(false);
        }

        OnClickClose();
    }

    void Awake()
    {
        labelExtract.text = InstanceMng.instance.GetDesc(90013);
        labelInform.text = InstanceMng.instance.GetDesc(90011);
        labelDrawAll.text = InstanceMng.instance.GetDesc(90014);
        labelNotice.text = InstanceMng.instance.GetDesc(90015);
        labelTitle.text = InstanceMng.instance.GetDesc(90016);
        labelNoneInformation.text = InstanceMng.instance.GetDesc(90017);
        labelDelete.text = InstanceMng.instance.GetDesc(90007);
        labelWarn.text = InstanceMng.instance.GetDesc(90018);
    }

    /// <summary>
    /// Row i shows the i-th mail from GetList. Existing rows are reused and reactivated, and
    /// missing rows are created under the grid and bound to this panel. For example, three mails
    /// with five pooled rows reuse rows 0 to 2 and hide rows 3 and 4. No mails hides every row,
    /// shows the empty marker and disables draw-all.
    /// </summary>
    public void UpdateList()
    {
        List<MailSub> ls = GetList();
        if (ls.Count > 0)
        {
            objEmpty.SetActive(false);
            btnDrawAll.isEnabled = true;
            for (int i = 0; i < ls.Count; i++)
            {
                MailItem li = null;
                if (i < mItems.Count)
                {
                    li = mItems[i];
                    li.gameObject.SetActive(true);
                }
                else
                {
                    GameObject go = GameTool.Inst(pfMailItem, gridItem.transform);
                    li = go.GetComponent<MailItem>();
                    li.Init(this);
                    // The name carries the index padded to three digits, for example MailItem007
                    // for i = 7.
                    li.name = string.Format("MailItem{0:000}", i);
                    mItems.Add(li);
                }
                li.SetData(ls[i]);
            }

            for (int k = ls.Count; k < mItems.Count; k++)
            {
                mItems[k].gameObject.SetActive(false);
            }

            // The grid is flagged for repositioning, and the scroll view is clamped a frame later,
            // once the new layout exists.
            gridItem.repositionNow = true;
            StartCoroutine(RestrictScrollView(svItem));
        }
        else
        {
            for (int k = 0; k < mItems.Count; k++)
            {
                MailItem li = mItems[k];
                li.SetData(null);
                li.gameObject.SetActive(false);
            }
            objEmpty.SetActive(true);
            btnDrawAll.isEnabled = false;
        }
    }

    /// <summary>
    /// Waiting one frame lets the grid apply repositionNow before the bounds are recalculated and
    /// the view is pulled back inside them.
    /// </summary>
    IEnumerator RestrictScrollView(UIScrollView svItem)
    {
        yield return null;
        svItem.InvalidateBounds();
        svItem.RestrictWithinBounds(false);
    }

    /// <summary>
    /// Copies the module's dictionary values into a new list, so sorting never reorders the
    /// module's own data. Negating the ascending comparison sorts newest first: create times 100,
    /// 300, 200 come out as 300, 200, 100. An empty dictionary gives an empty list.
    /// </summary>
    List<MailSub> GetList()
    {
        Dictionary<long, MailSub> ms = InstanceMng.instance.GetLogicModule<IMail>().mails;

        List<MailSub> ls = new List<MailSub>();
        foreach (MailSub s in ms.Values)
        {
            ls.Add(s);
        }
        ls.Sort((left, right) =>
                {
                    return -left.createTime.CompareTo(right.createTime);
                });

        return ls;
    }

    /// <summary>
    /// Shared callback for every required-diamond lookup on this panel. It only opens the
    /// storage-full popup.
    /// </summary>
    void EnterNoCapacity()
    {
        PopupMng.Show(UIState.STORAGE_FULL);
    }
}
