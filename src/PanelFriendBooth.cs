/*
 * Shows a friend's booth: the items the friend sells, up to two buy requests, and the friends
 * before and after the current target in the shared link list. The target's id and name live in
 * UIInfo. The Last and Next buttons rewrite them, ask the booth module to list that user's items,
 * and pass UpdateAll as the callback that redraws everything. UpdateFriend fills mLastData and
 * mNextData, which the click handlers and the privilege sign methods read. Item views are pooled,
 * reset and hidden on close, not destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelFriendBooth : PanelLogic
{
    public GameObject pfFriendStallItem;
    public GameObject pfFriendPurchaseItem;
    public UIScrollView svItem;
    public UIGrid gridItem;
    public TweenRotation trLantern;

    public UILabel labelName;
    public Transform tfPurchaseGroup;

    public GameObject objFriend;
    public UILabel labelNameLast;
    public GameObject objDefaultLast;
    public UITexture texLast;
    public UILabel labelNameNext;
    public GameObject objDefaultNext;
    public UITexture texNext;
    public UILabel labelAskBuy;

    public UISprite spritePCrownLast;
    public UILabel labelPLevelLast;

    public UISprite spritePCrownNext;
    public UILabel labelPLevelNext;

    public Transform tfBackBtn;
    /// <summary>
    /// Stall rows are created on demand in UpdateStallList and reused; rows beyond the current item
    /// count stay hidden.
    /// </summary>
    private List<FriendStallItem> mItems = new List<FriendStallItem>();
    private List<FriendPurchaseItem> mPurchaseItems = new List<FriendPurchaseItem>();

    /// <summary>
    /// Neighbours of the target in uiInfo.userLinks, wrapping at both ends; set by UpdateFriend and
    /// cleared on close.
    /// </summary>
    private UserLink mLastData;
    private UserLink mNextData;

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.SetState(UIState.FRIEND_LOBBY);
    }

    public void OnClickLantern()
    {
        trLantern.ResetToBeginning();
        trLantern.PlayForward();
    }

    public void OnClickLast()
    {
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        // With zero or one link there is no other friend to move to, so the click does nothing.
        if (uiInfo.userLinks.Count > 1)
        {
            // The target fields in UIInfo are set before the list request because UpdateAll, run
            // as its callback, reads targetUserId and targetUserName to find the new neighbours
            // and the title.
            uiInfo.targetUserId = mLastData.target.id;
            uiInfo.targetUserName = mLastData.target.GetName();
            InstanceMng.instance.GetLogicModule<IBooth>().List(mLastData.target.id, new LogicEmptyCallback(UpdateAll));
            uiInfo.targetPrivilegeLevel = mLastData.target.privilegeLevel;
            // Reads mLastData, which still holds the user just chosen until UpdateAll recomputes
            // the neighbours.
            PrivilegeSignLast();
        }
    }

    public void OnClickNext()
    {
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        if (uiInfo.userLinks.Count > 1)
        {
            uiInfo.targetUserId = mNextData.target.id;
            uiInfo.targetUserName = mNextData.target.GetName();
            InstanceMng.instance.GetLogicModule<IBooth>().List(mNextData.target.id, new LogicEmptyCallback(UpdateAll));
            uiInfo.targetPrivilegeLevel = mNextData.target.privilegeLevel;
            PrivilegeSignNext();
        }
    }

    #region Unity Callback

    private void Awake()
    {
        GameObject go = null;
        // Exactly two buy-request views are built once, placed 163 units apart vertically;
        // UpdatePurchaseList never shows more than this pool holds.
        for (int i = 0; i < 2; i++)
        {
            go = GameTool.Inst(pfFriendPurchaseItem, tfPurchaseGroup);
            go.transform.localPosition = new Vector3(0, -163 * i, 0);
            go.name = string.Format("PurchaseItem{0}", i);
            go.SetActive(false);
            FriendPurchaseItem item = go.GetComponent<FriendPurchaseItem>();
            mPurchaseItems.Add(item);
        }
        labelAskBuy.text = InstanceMng.instance.GetDesc(100016);
    }

    #endregion

    #region Override

    protected override void OnOpen()
    {
        UpdateAll();
    }

    protected override void OnClose()
    {
        // Views get null data and are hidden rather than destroyed, so both pools are reused on
        // the next open.
        for (int i = 0; i < mItems.Count; i++)
        {
            FriendStallItem item = mItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
        for (int i=0; i<mPurchaseItems.Count; i++)
        {
            FriendPurchaseItem item = mPurchaseItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }

        mLastData = null;
        mNextData = null;
        texLast.mainTexture = null;
        texNext.mainTexture = null;
        trLantern.ResetToBeginning();
    }
    #endregion

    private void UpdateAll()
    {
        UpdateFriend();
        UpdateStallList();
        UpdatePurchaseList();
    }

    private void UpdateFriend()
    {
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        // An empty target name falls back to the numeric id, cut by GetCutString to 8 before it is
        // formatted into the title.
        labelName.text = string.Format(InstanceMng.instance.GetDesc(100001), GameTool.GetCutString(string.IsNullOrEmpty(uiInfo.targetUserName) ? uiInfo.targetUserId.ToString() : uiInfo.targetUserName, 8));

        bool validFriendInfo =uiInfo.userLinks.Count > 0;
        objFriend.SetActive(validFriendInfo);
        if (validFriendInfo)
        {
            // Example with links [A, B, C]: target B gives last A and next C; target A wraps so
            // last is C; target C wraps so next is A.
            int curIndex = uiInfo.userLinks.FindIndex(delegate(UserLink link) { return link.target.id == uiInfo.targetUserId; });
            if (curIndex >= 0)
            {
                mLastData = curIndex == 0 ? uiInfo.userLinks[uiInfo.userLinks.Count - 1] : uiInfo.userLinks[curIndex - 1];
                mNextData = curIndex == uiInfo.userLinks.Count - 1 ? uiInfo.userLinks[0] : uiInfo.userLinks[curIndex + 1];
            }
            else
            {
                // A target that is not in the list (curIndex -1) gets the last entry as its
                // previous and the first entry as its next.
                mLastData = uiInfo.userLinks[uiInfo.userLinks.Count - 1];
                mNextData = uiInfo.userLinks[0];
            }
            labelNameLast.text = GameTool.GetCutString(string.IsNullOrEmpty(mLastData.target.GetName()) ? mLastData.target.id.ToString() : mLastData.target.GetName(),10);
            if (string.IsNullOrEmpty(mLastData.target.portrait))
            {
                objDefaultLast.SetActive(true);
                texLast.gameObject.SetActive(false);
            }
            else
            {
                objDefaultLast.SetActive(false);
                texLast.gameObject.SetActive(true);
                // The head image arrives through a callback; the null check skips the assignment
                // when the texture object has been destroyed by then.
                InstanceMng.instance.resLoader.LoadHeadImage(mLastData.target.id, mLastData.target.portrait,
                    delegate(bool suc, Texture tex, object param)
                    {
                        if (suc && texLast != null)
                        {
                            texLast.mainTexture = tex;
                        }
                    });
            }

            PrivilegeSignLast();

            labelNameNext.text = GameTool.GetCutString(string.IsNullOrEmpty(mNextData.target.GetName()) ? mNextData.target.id.ToString() : mNextData.target.GetName(),10);
            if (string.IsNullOrEmpty(mNextData.target.portrait))
            {
                objDefaultNext.SetActive(true);
                texNext.gameObject.SetActive(false);
            }
            else
            {
                objDefaultNext.SetActive(false);
                texNext.gameObject.SetActive(true);
                InstanceMng.instance.resLoader.LoadHeadImage(mNextData.target.id, mNextData.target.portrait,
                    delegate(bool suc, Texture tex, object param)
                    {
                        if (suc && texNext != null)
                        {
                            texNext.mainTexture = tex;
                        }
                    });
            }

            PrivilegeSignNext();
        }
    }

    private void UpdateStallList()
    {
        // Sell items come sorted by position, so row i shows the item with the i-th lowest
        // position.
        List<BoothItem> sellItems = GetItems(BoothItem.TYPE_SELL);
        for (int i = 0; i < sellItems.Count; i++)
        {
            FriendStallItem item = null;
            if (i < mItems.Count)
            {
                item = mItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                // A new row is instantiated under the grid only when the pool is shorter than the
                // item list.
                GameObject go = GameTool.Inst(pfFriendStallItem, gridItem.transform);
                item = go.GetComponent<FriendStallItem>();
                item.name = string.Format("StallItem{0:000}", i);
                mItems.Add(item);
            };
            item.SetData(sellItems[i]);
        }
        for (int i = sellItems.Count; i < mItems.Count; i++)
        {
            mItems[i].gameObject.SetActive(false);
        }
        // Reposition and scroll reset come after rows are shown or hidden, so the layout matches
        // the new row count.
        gridItem.repositionNow = true;
        svItem.ResetPosition();
    }

    private void PrivilegeSignLast()
    {
        // Level 0 hides the number, but the crown sprite is still set from GameTool.PrivilegeSign
        // for every level, 0 included.
        if (mLastData.target.privilegeLevel!= 0)
        {
            labelPLevelLast.gameObject.SetActive(true);
            labelPLevelLast.text = mLastData.target.privilegeLevel.ToString();
        }
        else
        {
            labelPLevelLast.gameObject.SetActive(false);
        }
        spritePCrownLast.spriteName =  GameTool.PrivilegeSign(mLastData.target.privilegeLevel);
    }

    private void PrivilegeSignNext()
    {
        if (mNextData.target.privilegeLevel != 0)
        {
            labelPLevelNext.gameObject.SetActive(true);
            labelPLevelNext.text = mNextData.target.privilegeLevel.ToString();
        }
        else
        {
            labelPLevelNext.gameObject.SetActive(false);
        }
        spritePCrownNext.spriteName = GameTool.PrivilegeSign(mNextData.target.privilegeLevel);
    }

    private void UpdatePurchaseList()
    {
        List<BoothItem> purchaseItems = GetItems(BoothItem.TYPE_BUY);
        // Loops over the fixed pool of two, so buy requests past the second are not shown, and a
        // pool view without a request is hidden.
        for (int i = 0; i < mPurchaseItems.Count; i++)
        {
            if (i < purchaseItems.Count)
            {
                FriendPurchaseItem item = mPurchaseItems[i];
                item.gameObject.SetActive(true);
                item.SetData(purchaseItems[i]);
            }
            else
            {
                mPurchaseItems[i].gameObject.SetActive(false);
            }
        }
    }

    private List<BoothItem> GetItems(int type)
    {
        // Any type other than TYPE_SELL reads buyItems; the values are copied into a new list that
        // the caller owns.
        Dictionary<int, BoothItem> d = type == BoothItem.TYPE_SELL ? InstanceMng.instance.GetLogicModule<IBooth>().sellItems
                                                 : InstanceMng.instance.GetLogicModule<IBooth>().buyItems;

        List<BoothItem> boothItems = new List<BoothItem>();
        foreach (var item in d.Values)
        {
            boothItems.Add(item);
        }
        // Ascending by position; equal positions compare as 0, and List.Sort does not keep their
        // original order.
        boothItems.Sort(
            delegate(BoothItem left, BoothItem right)
            {
                if (left.position > right.position)
                {
                    return 1;
                }
                else if (left.position == right.position)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        );

        return boothItems;
    }
}
