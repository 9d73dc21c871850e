/*
 * Shows one personal reward tier, read from the IGlobalBuy module, in one of three states: not yet
 * reached, reached and claimable, or already claimed. A click on the tier is forwarded to the
 * owning PanelGlobalBuy, so Init must run before OnClickGift.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalBuyGiftItem : MonoBehaviour
{
    public UILabel labelTarget;
    public GameObject objUnDraw;
    public GameObject objDraw;
    public GameObject objFinish;
    public TweenPosition tpGift;
    public GameObject effGift01;
    public GameObject effGift02;

    private GlobalBuyData mGlobalItem;
    private ActivityItem mData;
    private PanelGlobalBuy mPanelGlobalBuy;

    public void Init(PanelGlobalBuy panel)
    {
        mPanelGlobalBuy = panel;
    }

    public void SetData(ActivityItem data)
    {
        mData = data;
        
        if (mData == null)
        {
            return;
        }

        labelTarget.text = mData.target.ToString();
        // Both tween ends get the same x, 12 units right of objDraw's world x, so the gift moves
        // only along the other axes.
        tpGift.from.x = objDraw.transform.position.x + 12;
        tpGift.to.x = objDraw.transform.position.x + 12;
        
        mGlobalItem = InstanceMng.instance.GetLogicModule<IGlobalBuy>().globalBuyPersonalItem;
        if (mGlobalItem.selfTarget >= mData.target)
        {
            // drawState is a bit mask indexed by limit. With limit 2 the mask is 4, so a drawState
            // of 5 (binary 101) gives 4 and the tier counts as claimed, while a drawState of 3
            // gives 0 and the tier stays claimable.
            int finish = mGlobalItem.drawState & (1 << mData.limit);
            if (finish == 0)
            {
                objDraw.SetActive(true);
                objFinish.SetActive(false);
                objUnDraw.SetActive(false);
            }
            else
            {
                objFinish.SetActive(true);
                objDraw.SetActive(false);
                objUnDraw.SetActive(false);
            }
        }
        else
        {
            objUnDraw.SetActive(true);
            objDraw.SetActive(false);
            objFinish.SetActive(false);
        }
    }

    public void OnClickGift()
    {
        List<DropGroupItem> rewards = InstanceMng.instance.GetLogicModule<IGlobalBuy>().personalRewards;
        // limit also indexes personalRewards, so each tier's claim bit and its reward entry share
        // one position.
        mPanelGlobalBuy.ShowGift(rewards[mData.limit].displayData);
        mPanelGlobalBuy.GetActivityId(mData.id);
        mPanelGlobalBuy.Reward();
        mPanelGlobalBuy.CloseEff();
    }

    public void ShowEff(bool val)
    {
        effGift01.SetActive(val);
        effGift02.SetActive(val);
    }
}
