/*
 * Runs the friend screen, a grid of friend slots followed by recommended users, with add and
 * delete controls. OnOpen refreshes the player's id, the friend cap from privilege level, and the
 * list. UpdateList pads the friends to a multiple of five with empty slots, appends
 * recommendations, and reuses or creates FriendItem slots in one pool. Deleting in a slot calls
 * CheckDelete and then UpdateList back here. The mTargetChange flag set by CheckDelete later makes
 * Back go to the lobby instead of popping the previous state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class PanelFriend : PanelLogic
{
    public GameObject pfFriendItem;

    public UILabel labelNum;
    public UILabel labelId;
    public UIButton btnAdd;
    public UIButton btnDelete;

    public UILabel labelFriendNum;
    public UILabel labelMyID;
    public UILabel labelAdd;
    public UILabel labelDelete;
    public UILabel labelFriend;
    public UILabel labelAddFriend;
    public UILabel labelSure;
    public UILabel labelCancel;

    public UIScrollView svItem;
    public UIGrid gridItem;
    public GameObject objAdd;
    public UIInput inputId;
    public GameObject objGuide;

    public UILabel labelPrivilegeNum;

    /// <summary>
    /// This pool grows as needed and is never shrunk. Slots past the current count are only hidden.
    /// </summary>
    private List<FriendItem> mItems = new List<FriendItem>();
    private List<UserLink> mDatas;
    /// <summary>
    /// This starts true, is cleared on every open, and is set again when the deleted friend is the
    /// remembered target user.
    /// </summary>
    private bool mTargetChange = true;
    private User mUser;
    private bool mIsDelete;

    /// <summary>
    /// privilegeFriend is the friend cap, meaning the base maximum plus any privilege increment. A
    /// non-zero increment also switches which label shows the count.
    /// </summary>
    private int privilegeFriend;
    private int mPrivilegeLevel;
    private int increment;


    /// <summary>
    /// The chosen user is stored in uiInfo before the state change, because the friend lobby screen
    /// reads its target from there.
    /// </summary>
    public void SelectFriend(User user)
    {
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        uiInfo.targetUserId = user.id;
        uiInfo.targetUserName = user.GetName();
        InstanceMng.instance.uiMng.SetState(UIState.FRIEND_LOBBY);
    }

    /// <summary>
    /// This goes to the lobby when the remembered target was deleted or uiInfo flags a delete.
    /// Otherwise it returns to the previous state. The flag is cleared so it affects only one exit.
    /// </summary>
    public void OnClickBack()
    {
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        if (mTargetChange||uiInfo.friendFromDelete)
        {
            uiInfo.friendFromDelete = false;
            InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
        }
        else
            InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickAdd()
    {
        objAdd.SetActive(true);
    }

    /// <summary>
    /// This switches delete mode and applies it to every pooled slot, including empty ones.
    /// SetDelete itself hides the button on slots that do not qualify.
    /// </summary>
    public void OnClickDelete()
    {
        mIsDelete = !mIsDelete;

        for (int i = 0; i < mItems.Count; i++)
        {
            mItems[i].SetDelete(mIsDelete);
        }
    }

    /// <summary>
    /// Symbols are stripped from the input first. Empty input just closes the add box, and anything
    /// else is converted to a 64-bit id for the Add request.
    /// </summary>
    public void OnSubmit()
    {
        string id = NGUIText.StripSymbols(inputId.value);
        if (!string.IsNullOrEmpty(id))
        {
            InstanceMng.instance.GetLogicModule<IUserLink>().Add(Convert.ToInt64(id), OnAdd);
        }
        else
        {
            OnCancel();
        }
    }

    /// <summary>
    /// On failure, the status code itself is used as the description id of the message shown.
    /// </summary>
    private void OnAdd(int statusCode)
    {
        if (statusCode == 0)
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(80003));
            OnCancel();
        }
        else
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(statusCode));
        }
    }

    public void OnCancel()
    {
        objAdd.SetActive(false);
        inputId.value = string.Empty;
    }

    public void CheckDelete(long userId)
    {
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        if(uiInfo.targetUserId == userId)
        {
            mTargetChange = true;
        }
    }

    void Awake()
    {
        mUser = InstanceMng.instance.GetLogicModule<IUser>().user;
        // This uses labelNum's text as it stands at Awake, before UpdateList writes the count.
        labelFriendNum.text = string.Format(InstanceMng.instance.GetDesc(80007), labelNum.text);
        labelAdd.text = InstanceMng.instance.GetDesc(80010);
        labelDelete.text = InstanceMng.instance.GetDesc(80011);
        labelFriend.text = InstanceMng.instance.GetDesc(80006);
        labelAddFriend.text = InstanceMng.instance.GetDesc(80016);
        labelSure.text = InstanceMng.instance.GetDesc(140011);
        labelCancel.text = InstanceMng.instance.GetDesc(10002);
    }

    protected override void OnOpen()
    {
        mTargetChange = false;
        UpdateStatic();
        UpdateList();
    }

    /// <summary>
    /// mDatas is dropped and delete mode is reset, so the next open starts fresh.
    /// </summary>
    protected override void OnClose()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            FriendItem item = mItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }

        mIsDelete = false;
        mDatas = null;
    }

    private void UpdateStatic()
    {
        labelMyID.text = string.Format(InstanceMng.instance.GetDesc(80008), mUser.id.ToString());
        FriendPrivilege();
    }

    private void FriendPrivilege()
    {
        mPrivilegeLevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
        increment = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_USERLINK, mPrivilegeLevel);
        // Both branches come to maxFriend + increment. The zero check matters mainly because
        // UpdateList uses the same increment to choose a label.
        if (increment == 0)
            privilegeFriend = mUser.maxFriend;
        else
            privilegeFriend = increment + mUser.maxFriend;
    }

    public void UpdateList()
    {
        mDatas = GetList(UserLink.TYPE_FRIEND);

        List<UserLink> recommends = GetList(UserLink.TYPE_RECOMMEND);

        int count = mDatas.Count;
        // Friends are rounded up to whole rows of five. For example, 7 friends make 10 slots and 3
        // recommendations make 13 in total: slots 7 to 9 are empty and slots 10 to 12 hold
        // recommendations 0 to 2.
        if (count % 5 > 0)
        {
            count = (count / 5 + 1) * 5;
        }
        count += recommends.Count;

        for (int i = 0; i < count; i++)
        {
            FriendItem item = null;
            if (i < mItems.Count)
            {
                item = mItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfFriendItem, gridItem.transform);
                item = go.GetComponent<FriendItem>();
                item.Init(this);
                item.name = string.Format("FriendItem{0:000}", i);
                mItems.Add(item);
            }

            if (i < mDatas.Count)
            {
                item.SetData(mDatas[i]);
                item.SetDelete(mIsDelete);

                // The first friend slot and the first recommendation slot each get the heading
                // text.
                if (i == 0)
                {
                    item.ViewDesc();
                }
            }
            else if (i < count - recommends.Count)
            {
                item.SetEmpty();
            }
            else
            {
                // This index maps the slot to the suggestion: slot count - recommends.Count is suggestion
                // 0.
                item.SetData(recommends[i - count + recommends.Count]);
                item.SetDelete(mIsDelete);

                if (i == count - recommends.Count)
                {
                    item.ViewDesc();
                }
            }
        }

        // Slots left over from a longer earlier list are hidden rather than destroyed.
        for (int i = count; i < mItems.Count; i++)
        {
            mItems[i].gameObject.SetActive(false);
        }

        gridItem.repositionNow = true;

        // The coroutine waits a frame so the grid's reposition, requested just above, takes effect
        // before the scroll bounds are recomputed.
        StartCoroutine(SetScrollViewPos());

        // Counts are zero-padded to three digits, for example "007/050". With a privilege
        // increment, the colour-tagged privilege label is written instead of labelNum.
        if (increment==0)
        {
            labelNum.text = String.Format("{0:000}/{1:000}", mDatas.Count, privilegeFriend);

        }
        else
        {
            labelPrivilegeNum.text = String.Format("[925B33]{0:000}/[-][FF160F]{1:000}[-]", mDatas.Count, privilegeFriend);

        }
        // Adding is disabled once the friend count reaches the cap, and deleting is disabled with
        // no friends.
        btnAdd.isEnabled = mDatas.Count < privilegeFriend;
        btnDelete.isEnabled = mDatas.Count != 0;
    }

    private IEnumerator SetScrollViewPos()
    {
        yield return null;
        svItem.InvalidateBounds();
        svItem.RestrictWithinBounds(false);
    }

    /// <summary>
    /// Friends come from uiInfo after ResetUserLink. Every other type is treated as recommendations
    /// and collected from the IUserLink map's values into a new list.
    /// </summary>
    private List<UserLink> GetList(int type)
    {
        if (type == UserLink.TYPE_FRIEND)
        {
            UIInfo uiInfo = InstanceMng.instance.uiInfo;
            uiInfo.ResetUserLink();
            return uiInfo.userLinks;
        }
        else
        {
            List<UserLink> recommends = new List<UserLink>();
            Dictionary<long, UserLink> recommendMap = InstanceMng.instance.GetLogicModule<IUserLink>().userLinkRecommends;
            foreach (var userLink in recommendMap.Values)
            {
                recommends.Add(userLink);
            }
            return recommends;
        }
    }

}
