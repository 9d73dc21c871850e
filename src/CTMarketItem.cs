/*
 * Shows one discount-market entry: either an animal portrait or a prop icon, with a label computed
 * from the entry's point against the item's diamond price. The owning PanelClimbTower is stored
 * through Init, and SetData fills in the visuals. A click hands the entry and its slot index back
 * to that panel.
 */
using UnityEngine;

public class CTMarketItem : MonoBehaviour
{
    public UILabel labelNum;
    public UITexture texAnimal;
    public UIPropIcon texMarketProp;
    public TweenScale tweenScale;

    /// <summary>
    /// Starts as an empty ActivityItem so markeData is not null before the first SetData, but
    /// SetData(null) replaces it with null.
    /// </summary>
    ActivityItem mData = new ActivityItem();
    int mIndex;
    public ActivityItem markeData
    {
        get
        {
            return mData;
        }
    }

    PanelClimbTower panelClimbTower;
    /// <summary>
    /// Must be called before OnClickMarket, which calls into this panel with no null check.
    /// </summary>
    public void Init(PanelClimbTower panel)
    {
        panelClimbTower = panel;
    }

    public void SetData(ActivityItem data, int index)
    {
        // The null is stored before the early return, so markeData then reports null while mIndex
        // keeps the previous slot.
        mData = data;
        if (mData == null)
        {
            return;
        }
        
        mIndex = index;
        
        gameObject.SetActive(true);
        // Disabling and then re-enabling the scale tween makes it enabled again on every refresh,
        // even if it had switched itself off.
        tweenScale.enabled = false;
        tweenScale.enabled = true;
        if (mData.animalDefId != 0)
        {
            texMarketProp.gameObject.SetActive(false);
            AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
            // The same formula as the prop branch, scaled by the animal's saleDiamond: point 80
            // with saleDiamond 100 gives 80 / 100 * 10 = 8, passed to description 340029 as its
            // format argument.
            labelNum.text = string.Format(InstanceMng.instance.GetDesc(340029), mData.point / (float)animalDef.saleDiamond * 10f);
            InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, delegate(string path, object ao, object param)
            {
                Texture tex = ao as Texture;
                // The texture arrives asynchronously, so the item may already be destroyed;
                // Unity's null check on texAnimal stops writes to a dead component.
                if (tex != null && texAnimal != null)
                {
                    texAnimal.mainTexture = tex;
                    texAnimal.gameObject.SetActive(true);
                }
            });
        }
        else
        {
            texAnimal.gameObject.SetActive(false);
            texMarketProp.SetIcon(mData.rewardProp.icon, mData.rewardProp.type);
            texMarketProp.gameObject.SetActive(true);
            labelNum.text = string.Format(InstanceMng.instance.GetDesc(340029), mData.point / (float)mData.rewardProp.diamond * 10f);
        }
    }

    public void OnClickMarket()
    {
        panelClimbTower.DrawDiscountMarket(mData, mIndex);
    }
}
