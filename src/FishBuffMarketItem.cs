/*
 * Shows one buff that can be bought in the fishing market and handles buying it. Init stores the
 * owning panel, and SetData stores the buff and fills in the price, the icon and the visuals for
 * its type. ShowBtn enables the buy button only while the player holds no buff of the same type. A
 * purchase asks for confirmation, checks the player's diamonds locally and then asks the fishing
 * module to buy; on success the panel's market list is refreshed.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishBuffMarketItem : MonoBehaviour
{
    public UITexture texAnimal;

    public UITexture texBuff;

    //UILabel
    public UILabel labelAddition;
    public GameObject objAdd;
    public GameObject objReduce;

    public UILabel labelDiamond;

    public UIButton btnBuy;

    /// <summary>
    /// Set only by Init. OnBuy calls into it on success, so Init has to run before a purchase can
    /// complete.
    /// </summary>
    private PanelFishing mPanelFishing;

    private Buff mData;

    public void Init(PanelFishing panel)
    {
        mPanelFishing = panel;
    }

    public void SetData(Buff data)
    {
        mData = data;
        if (mData == null)
        {
            return;
        }
        labelDiamond.text = mData.diamond.ToString();
        InstanceMng.instance.resLoader.GetUITex(mData.icon, delegate(string path, object obj, object param)
        {
            Texture t = obj as Texture;
            if (t != null && texBuff != null)
            {
                texBuff.mainTexture = t;
            }
        }, null, null);
        // Must run after mData is set; UpdateInfo and ShowBtn both read it.
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        ShowBtn();
        ClimbTowerData actData = InstanceMng.instance.GetLogicModule<IFishing>().fishingData;
        if (mData.type == Buff.TYPE_REWARD_RATE_INCRECED)
        {
            labelAddition.text = string.Format("{0}%", mData.value);
            objAdd.SetActive(true);
            objReduce.SetActive(false);
            AnimalDef def = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(actData.activity.animalDefId);
            InstanceMng.instance.resLoader.GetUITex(def.portrait, delegate(string path, object obj, object param)
            {
                Texture t = obj as Texture;
                if (t != null && texAnimal != null)
                {
                    texAnimal.mainTexture = t;
                }
            }, null, string.Empty);
            // Only the rate buff resizes the icon to 100 by 100; the other types leave its size as
            // it was.
            texBuff.width = 100;
            texBuff.height = 100;
        }
        else if (mData.type == Buff.TYPE_SHIPPING_TIME_SHORTED)
        {
            labelAddition.text = string.Format("{0}s", mData.value);
            objAdd.SetActive(false);
            objReduce.SetActive(true);
        }
        else if (mData.type == Buff.TYPE_REWARD_COUNT_INCRECED)
        {
            labelAddition.text = string.Empty;
            objAdd.SetActive(true);
            objReduce.SetActive(false);
        }
    }

    /// <summary>
    /// Reads mData.type, so mData must be set first. For example, if the player holds only a
    /// shipping-time buff and this item is a reward-rate buff, nothing matches and the button ends
    /// enabled. Any match disables the button and returns at once.
    /// </summary>
    public void ShowBtn()
    {
        List<Buff> buffs = InstanceMng.instance.GetLogicModule<IFishing>().userBuffs;
        if (buffs.Count != 0)
        {
            for (int i = 0; i < buffs.Count; ++i)
            {
                if (buffs[i].type == mData.type)
                {
                    btnBuy.isEnabled = false;
                    return;
                }
                else
                {
                    btnBuy.isEnabled = true;
                }
            }
        }
        else
        {
            btnBuy.isEnabled = true;
        }
    }

    //onClick
    public void OnClickBuy()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;

        PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), mData.diamond),
            (obj) =>
            {
                // The diamond check runs when the player confirms, against the user object fetched
                // at click time. Too few diamonds opens the recharge screen instead of sending the
                // purchase.
                if (user.diamondValue >= mData.diamond)
                {
                    InstanceMng.instance.GetLogicModule<IFishing>().BuyBuff(mData.id, OnBuy);
                }
                else
                {
                    PopupMng.Show(UIState.RECHARGE);
                }
            }, null, null, null, PopupMsgBox.DefaultPriority);
    }

    private void OnBuy(int statusCode)
    {
        if (statusCode == 0)
        {
            mPanelFishing.UpdateBuffMarketList();
            PopupMsg.Show(InstanceMng.instance.GetDesc(20007));
        }
        else
        {
            // A diamond shortage reported by the purchase also leads to recharge; other non-zero
            // codes show nothing.
            switch (statusCode)
            {
                case StatusCode.NOT_ENOUGH_DIAMOND:
                    PopupMng.Show(UIState.RECHARGE);
                    break;
            }
        }
    }
}
