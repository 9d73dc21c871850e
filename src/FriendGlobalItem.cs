/*
 * Fills one row of a friend or global ranking list from a UserRank record. It stores the record,
 * swaps between a default placeholder and a downloaded portrait, shows the privilege level and
 * sign, and picks how the rank is drawn. Ranks 1 to 3 use the front sprite and label. Index 0
 * stands for the viewer's own unranked row. Larger ranks use the later sprite, and anything above
 * 200 is shown as the text "200+".
 */
using UnityEngine;

public class FriendGlobalItem : MonoBehaviour
{
    public GameObject objDefault;
    public UITexture texUser;

    public UISprite spriteRankingFront;
    public UISprite spriteRanlingLater;
    public UILabel labelRankingFront;
    public UILabel labelRankingLater;
    public UILabel labelLevel;
    public UILabel labelName;

    public UISprite spritePSign;
    public UILabel labelPLevel;

    private UserRank mData;

    public void SetData(UserRank data)
    {
        mData = data;

        // A null record is stored, but every widget keeps whatever it showed last.
        if (mData == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(mData.userBaseInfo.portrait))
        {
            objDefault.SetActive(true);
            texUser.gameObject.SetActive(false);    
        }
        else
        {
            objDefault.SetActive(false);
            texUser.gameObject.SetActive(true);
            // The image arrives later through a callback, so the texUser check keeps a texture
            // from being assigned once that widget has been destroyed.
            InstanceMng.instance.resLoader.LoadHeadImage(mData.userId, mData.userBaseInfo.portrait, (bool suc, Texture tex, object param) =>
                                                         {
                if (suc && texUser != null)
                {
                    texUser.mainTexture = tex;
                }
            }, null);
        }

        // 特权等级
        if (mData.userBaseInfo.privilegeLevel != 0)
        {
            labelPLevel.text = mData.userBaseInfo.privilegeLevel.ToString();
            labelPLevel.gameObject.SetActive(true);
        }
        else
        {
            labelPLevel.gameObject.SetActive(false);
        }
        // The sign sprite is set even at level 0, where only the number label is hidden.
        spritePSign.spriteName = GameTool.PrivilegeSign(mData.userBaseInfo.privilegeLevel);

        if (data.index <= 3 && data.index > 0)
        {
            spriteRankingFront.gameObject.SetActive(true);    
            spriteRanlingLater.gameObject.SetActive(false);
            labelRankingFront.text = data.index.ToString();
            labelLevel.text = data.level.ToString();
            labelName.text = data.userBaseInfo.name;
      }
        else
        {
            spriteRankingFront.gameObject.SetActive(false);    
            spriteRanlingLater.gameObject.SetActive(true);
            // Index 0 takes the level and name from the IUser module's user instead of the record,
            // and shows "-" as the rank.
            if (data.index == 0)
            {
                labelLevel.text = InstanceMng.instance.GetLogicModule<IUser>().user.level.ToString();
                labelName.text = InstanceMng.instance.GetLogicModule<IUser>().user.name;
                labelRankingLater.text = "-";
            }
            else if (data.index <= 200)
            {
                labelLevel.text = data.level.ToString();
                labelName.text = data.userBaseInfo.name;
                labelRankingLater.text = data.index.ToString();
            }
            else if (data.index > 200)
            {
                labelLevel.text = data.level.ToString();
                labelName.text = data.userBaseInfo.name;
                labelRankingLater.text = "200+";
            }
        }
    }
}
