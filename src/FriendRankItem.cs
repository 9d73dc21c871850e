/*
 * Fills one row of a friend ranking from a UserRank: the name, the formatted point value, a
 * one-based rank number and a medal for the top three. The index is zero-based, so index 0 shows
 * "1" with the first medal.
 */
using UnityEngine;

public class FriendRankItem : MonoBehaviour
{
    public UILabel		                labelName;
    public UILabel		                labelPoint;
    public UILabel						labelRank;
    public UISprite						spriteFirst;
    public UISprite                     spriteSecond;
    public UISprite                     spriteThird;

    UserRank                            mData;

    public void SetData(UserRank data)
    {
        mData = data;
        if (mData == null)
        {
            return;
        }

        // All medals are hidden first because a reused row may still show the medal of its
        // previous entry. At most one is switched back on below.
        HideMedals();

        labelName.text				= mData.userBaseInfo.name;
        labelPoint.text				= string.Format(InstanceMng.instance.GetDesc(290006), mData.value);
        // For example, index 4 displays rank 5 with no medal.
        labelRank.text				= (mData.index + 1).ToString();
        if (mData.index == 0)
        {
            spriteFirst.gameObject.SetActive(true);
        }
        else if (mData.index == 1)
        {
            spriteSecond.gameObject.SetActive(true);
        }
        else if (mData.index == 2)
        {
            spriteThird.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Resets the three medal sprites to hidden.
    /// </summary>
    void HideMedals()
    {
        spriteFirst.gameObject.SetActive(false);
        spriteSecond.gameObject.SetActive(false);
        spriteThird.gameObject.SetActive(false);
    }
}
