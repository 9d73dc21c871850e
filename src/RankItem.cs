/*
 * Fills one ranking row from a UserRank: name, value, a crown or rank number, a rise, drop or
 * unchanged marker, the portrait and the privilege crown. Clicking the row opens that user's
 * friend lobby, or pops the UI state when the row is the current user's. OnClickUser reads mData,
 * so SetData has to run first.
 */
using System;
using UnityEngine;

public class RankItem : MonoBehaviour
{
    public UISprite     spriteCrown;
    public UILabel      labelCrownRank;
    public UILabel      labelRank;
    public GameObject   objRise;
    public GameObject   objRiseMore;
    public UILabel      labelRise;
    public GameObject   objDrop;
    public GameObject   objDropMore;
    public UILabel      labelDrop;
    public GameObject   objEqual;
    public GameObject   objDefault;
    public UITexture    texUser;
    public UILabel      labelName;
    public UILabel      labelValue;
    public UISprite     spritePCrown;
    public UILabel      labelPLevel;

    /// <summary>
    /// Set by SetData. OnClickUser reads its userId and name.
    /// </summary>
    UserRank            mData;

    public void OnClickUser()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        // Clicking the player's own row leaves the screen. For anyone else, the target id and name
        // go to uiInfo before switching to FRIEND_LOBBY.
        if (user.id == mData.userId)
        {
            InstanceMng.instance.uiMng.PopState();
        }
        else
        {
            InstanceMng.instance.uiInfo.targetUserId = mData.userId;
            InstanceMng.instance.uiInfo.targetUserName = mData.userBaseInfo.name;
            InstanceMng.instance.uiMng.SetState(UIState.FRIEND_LOBBY);
        }
    }

    void ShowCrown()
    {
        // Privilege level 0 hides the level number. The crown sprite name still comes from
        // GameTool.PrivilegeSign for every level, including 0.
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

    public void SetData(UserRank data)
    {
        mData = data;
        // On null, only the portrait texture is cleared, so a pooled row does not keep the
        // previous user's picture. Other widgets keep their values.
        if (this.mData == null)
        {
            this.texUser.mainTexture = null;
            return;
        }
        // The magnitude is what gets displayed, while the sign of mData.change decides between
        // rise and drop.
        int change = Mathf.Abs(mData.change);

        // An empty name falls back to the user id, and the result is passed through GetCutString
        // with a length of 16.
        this.labelName.text = GameTool.GetCutString(
            string.IsNullOrEmpty(mData.userBaseInfo.name) ? mData.userId.ToString() : mData.userBaseInfo.name, 16);
        this.labelValue.text = mData.value.ToString();
        // The crown shows by default and is hidden for ranks outside 1 to 3.
        this.spriteCrown.gameObject.SetActive(true);
        this.labelRank.gameObject.SetActive(false);
        this.labelCrownRank.text = mData.index.ToString();
        // Ranks 1 to 3 get a crown sprite. One random factor is applied to all of the crown's
        // TweenAlpha children, so different rows start their tweens at different points.
        if (mData.index >= 1 && mData.index <= 3)
        {
            TweenAlpha[] alphas = spriteCrown.GetComponentsInChildren<TweenAlpha>();
            float random = UnityEngine.Random.Range(0, 1f);
            for (int i = 0; i < alphas.Length; i++)
            {
                alphas[i].tweenFactor = random;
            }
            if (mData.index == 1)
            {
                this.spriteCrown.spriteName = "general_xiaohuangguan";
            }
            else if (mData.index == 2)
            {
                this.spriteCrown.spriteName = "general_yinguan";
            }
            else if (mData.index == 3)
            {
                this.spriteCrown.spriteName = "general_tongguan";
            }
        }
        else
        {
            this.spriteCrown.gameObject.SetActive(false);
            this.labelRank.gameObject.SetActive(true);
            // Other ranks show as text, capped for display: 10001 shows "10000+", while 10000
            // itself shows "10000".
            this.labelRank.text = mData.index > 10000 ? "10000+" : mData.index.ToString();
        }

        // The movement block runs only when the rise, drop and equal markers are all assigned on
        // this row.
        if (objRise != null && objDrop != null && objEqual != null)
        {
            this.objRise.SetActive(false);
            this.objDrop.SetActive(false);
            this.objEqual.SetActive(false);
            // A negative change shows the rise marker and a positive one the drop marker.
            // Magnitudes of 10000 or more show the "more" variant with fixed text instead of the
            // number. For example, change -25 shows a rise of 25, and change 12000 shows the
            // drop-more text.
            if (mData.change == 0)
            {
                this.objEqual.SetActive(true);
            }
            else if (mData.change < 0)
            {
                this.objRise.SetActive(true);
                if (change >= 10000)
                {
                    objRiseMore.SetActive(true);
                    labelRise.text = InstanceMng.instance.GetDesc(230007);
                }
                else
                {
                    objRiseMore.SetActive(false);
                    labelRise.gameObject.SetActive(true);
                    this.labelRise.text = change.ToString();
                }
            }
            else
            {
                this.objDrop.SetActive(true);
                if (change >= 10000)
                {
                    objDropMore.SetActive(true);
                    labelDrop.text = InstanceMng.instance.GetDesc(230008);
                }
                else
                {
                    objDropMore.SetActive(false);
                    labelDrop.gameObject.SetActive(true);
                    this.labelDrop.text = change.ToString();
                }
            }
        }

        // An empty portrait string shows the default head. Otherwise the head image loads through
        // a callback and is applied only on success while texUser is still non-null.
        if (string.IsNullOrEmpty(this.mData.userBaseInfo.portrait))
        {
            this.objDefault.SetActive(true);
            this.texUser.gameObject.SetActive(false);
        }
        else
        {
            this.objDefault.SetActive(false);
            this.texUser.gameObject.SetActive(true);
            InstanceMng.instance.resLoader.LoadHeadImage(this.mData.userId, this.mData.userBaseInfo.portrait, delegate(bool suc, Texture tex, object param)
            {
                if (suc && texUser != null)
                {
                    this.texUser.mainTexture = tex;
                }
            }, null);
        }
        ShowCrown();
    }
}
