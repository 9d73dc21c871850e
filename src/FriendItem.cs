/*
 * Shows one slot in the friend grid, which holds a friend link, a recommended user, or an empty
 * placeholder. PanelFriend calls Init once when it creates the slot, then SetData, SetDelete,
 * SetEmpty or ViewDesc while rebuilding the list. A click either opens the target user through the
 * panel or, after a confirmation, deletes the link. A successful delete makes the panel check
 * whether its current target was removed and then rebuild the whole list.
 */
using UnityEngine;

public class FriendItem : MonoBehaviour
{
    public GameObject objGroup;

    public UILabel labelDesc;
    public UILabel labelName;
    public UILabel labelLevel;

    public GameObject objDefault;
    public UITexture texFriend;
    public UISprite spriteBg;
    public UISprite spriteTop;
    public UISprite spriteBorder;
    public UISprite spriteFocus;

    public GameObject objDelete;
    public GameObject objHelp;

    public UISprite spritePCrown;
    public UILabel labelPLevel;

    /// <summary>
    /// Null for a reused slot that has been cleared. The click handlers assume it is set.
    /// </summary>
    private UserLink mData;
    private PanelFriend mPanelFriend;

    public UserLink data
    {
        get { return mData; }
    }

    public void Init(PanelFriend panel)
    {
        mPanelFriend = panel;
    }

    public void OnClickFriend()
    {
        mPanelFriend.SelectFriend(mData.target);
    }

    public void OnClickDelete()
    {
        // The link id is passed to Delete only after the user confirms in the alert box.
        PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004),InstanceMng.instance.GetDesc(80001),obj =>
        {
            InstanceMng.instance.GetLogicModule<IUserLink>().Delete(mData.id, OnDelete);
        });
    }

    /// <summary>
    /// A non-zero status leaves the list as it is. On success, CheckDelete must run before
    /// UpdateList so the panel knows whether its remembered target user was the one removed.
    /// </summary>
    private void OnDelete(int statusCode)
    {
        if(statusCode == 0)
        {
            mPanelFriend.CheckDelete(mData.target.id);
            mPanelFriend.UpdateList();
        }
    }

    /// <summary>
    /// The delete button shows only when delete mode is on, the slot has data, the link is a
    /// friendship rather than a recommendation, and the target is not an NPC.
    /// </summary>
    public void SetDelete(bool val)
    {
        objDelete.SetActive(val && mData != null && mData.type == UserLink.TYPE_FRIEND && mData.target.type != User.TYPE_NPC);
    }

    public void SetEmpty()
    {
        objGroup.SetActive(false);
    }

    /// <summary>
    /// The panel calls this only on the first friend and the first recommendation. Those slots
    /// carry a heading chosen by the link type.
    /// </summary>
    public void ViewDesc()
    {
        labelDesc.text = InstanceMng.instance.GetDesc(mData.type==UserLink.TYPE_FRIEND?80004:80005);
    }

    public void SetData(UserLink data)
    {
        mData = data;
        // A cleared slot only drops its portrait texture. SetEmpty is what hides the group.
        if (mData == null)
        {
            texFriend.mainTexture = null;
            return;
        }
        //获取援助标记
        objHelp.SetActive(mData.haveShippingHelp);

        // This turns the group back on, because a pooled slot may have been hidden by SetEmpty
        // during an earlier rebuild.
        objGroup.SetActive(true);

        labelDesc.text = string.Empty;
        // An empty name falls back to the numeric user id. Either way the text is cut to 8 with
        // GameTool.GetCutString.
        labelName.text = GameTool.GetCutString(string.IsNullOrEmpty(mData.target.GetName()) ? mData.target.id.ToString() : mData.target.GetName(), 8);
        labelLevel.text = mData.target.level.ToString();

        // With no portrait string, a default head is shown and nothing is loaded.
        if (string.IsNullOrEmpty(mData.target.portrait))
        {
            objDefault.SetActive(true);
            texFriend.gameObject.SetActive(false);
        }
        else
        {
            objDefault.SetActive(false);
            texFriend.gameObject.SetActive(true);
            InstanceMng.instance.resLoader.LoadHeadImage(mData.target.id, mData.target.portrait, (suc, tex, param) =>
            {
                if (suc && texFriend != null)
                {
                    texFriend.mainTexture = tex;
                }
            }, null);
        }

        // The level number is hidden at privilege level 0, but the crown sprite is still set from
        // the level below.
        if (mData.target.privilegeLevel!=0)
        {
            labelPLevel.gameObject.SetActive(true);
            labelPLevel.text = mData.target.privilegeLevel.ToString();
        }
        else
        {
            labelPLevel.gameObject.SetActive(false);
        }
        spritePCrown.spriteName = GameTool.PrivilegeSign(mData.target.privilegeLevel);
        
        // Focused links get the "general_schuangban" background and border with a warm top tint.
        // The others get gray-blue styling, for example a top colour of 201/255, 206/255, 214/255.
        if (mData.focus)
        {
            spriteBg.spriteName = "general_schuangban";
            spriteTop.color = new Color(220f/ 255f, 204f/ 255f, 170f/ 255f, 255f/ 255f);
            spriteBorder.spriteName = "general_schuangban";
            spriteFocus.spriteName = "friend_taoxin";
        }
        else
        {
            spriteBg.spriteName = "general_msclankuang";
            spriteTop.color = new Color(201f/ 255f, 206f/ 255f, 214f/ 255f, 255f/ 255f);
            spriteBorder.spriteName = "scbaiban";
            spriteFocus.spriteName = "friend_tiaoxinhuise";
        }
    }
}
