/*
 * Renders one leaderboard row with rank, name, layer value and a crown for the top three. Clicking
 * the row either leaves the current UI state when the row is the local user, or opens that user's
 * friend lobby.
 */
using UnityEngine;

public class CTRankItem : MonoBehaviour
{
    public UISprite spriteCrown;
    public UILabel labelRank;
    public UILabel labelName;
    public UILabel labelLayer;

    UserRank mData;
    public void OnClickGoto()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        // A row for the local user only pops the current UI state instead of visiting.
        if (user.id == mData.userId)
        {
            InstanceMng.instance.uiMng.PopState();
        }
        else
        {
            // The target id and name are written to uiInfo before SetState, so they are already
            // set when the state switch happens.
            InstanceMng.instance.uiInfo.targetUserId = mData.userId;
            InstanceMng.instance.uiInfo.targetUserName = mData.userBaseInfo.name;
            InstanceMng.instance.uiMng.SetState(UIState.FRIEND_LOBBY);
        }
    }

    public void SetData(UserRank data)
    {
        mData = data;
        if (mData == null)
        {
            return;
        }

        // The crown is hidden first so that a reused row whose rank falls outside 1 to 3 does not
        // keep an earlier crown.
        spriteCrown.gameObject.SetActive(false);
        if (mData.index == 1)
        {
            spriteCrown.spriteName = "general_xiaohuangguan";
            spriteCrown.gameObject.SetActive(true);
        }
        else if (mData.index == 2)
        {
            spriteCrown.spriteName = "general_yinguan";
            spriteCrown.gameObject.SetActive(true);
        }
        else if (mData.index == 3)
        {
            spriteCrown.spriteName = "general_tongguan";
            spriteCrown.gameObject.SetActive(true);
        }
        labelLayer.text = mData.value.ToString();
        // Falls back to the numeric userId when the name is null or empty.
        labelName.text = string.IsNullOrEmpty(mData.userBaseInfo.name) ? mData.userId.ToString() : GameTool.GetStringByLanguage(mData.userBaseInfo.name);
        labelRank.text = mData.index.ToString();
    }
}
