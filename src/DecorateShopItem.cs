/*
 * Shows one pending try in the checkout list that PanelDecorate.UpdateShopList builds, with its
 * name, icon and diamond price. SetData resolves the try against the prop definitions or the suit
 * list. OnClickDelete undoes the stage preview and asks the panel to remove the try, rebuild this
 * list and choose between the buy and save buttons from the new total.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecorateShopItem : MonoBehaviour {
    /// <summary>
    /// 名字
    /// </summary>
    public UILabel labelName;
    /// <summary>
    /// 贴图
    /// </summary>
    public UITexture texDecorate;
    /// <summary>
    /// 价格
    /// </summary>
    public UILabel labelPrice;

    private DecorateTry mData;
    public DecorateTry data
    {
        get { return mData; }
    }
    private PanelDecorate mPanelDecorate;
    private List<DecorationSuit> mSuitData = new List<DecorationSuit>();
    private List<Prop> mDecorateItems = new List<Prop>();
    private Prop mPropData;
    public void Init(PanelDecorate panel)
    {
        mPanelDecorate = panel;    
    }
    /// <summary>
    /// Clears the texture first so a pooled item does not show a stale icon, and stops on null. The
    /// prop lookup by value keeps the last match. Type 2 shows that prop. Other types show a
    /// matching suit only when suitProp is empty; otherwise the name, price and icon keep whatever
    /// they held before.
    /// </summary>
    public void SetData(DecorateTry data)
    {
        mData = data;
        texDecorate.mainTexture = null;
        if (mData==null)
        {
            return;
        }
        mDecorateItems = InstanceMng.instance.GetLogicModule<IProp>().decorateDefs;
        for (int i = 0; i < mDecorateItems.Count; i++)
        {
            if(mData.value == mDecorateItems[i].id)
            {
                mPropData = mDecorateItems[i];
            }
        }
        mSuitData = InstanceMng.instance.GetLogicModule<IDecorate>().decorateSuits;
        if(mData.type==2)
        {
            labelName.text = GameTool.GetStringByLanguage(mPropData.name);
            labelPrice.text = mPropData.diamond.ToString();
            InstanceMng.instance.resLoader.GetUITex(mPropData.icon, (resPath, obj, param) =>
            {
                Texture texture = obj as Texture;
                if (texture != null && texDecorate != null)
                {
                    texDecorate.mainTexture = texture;
                }
            }, null, string.Empty);
        }
        else
        {
            List<UserProp> suitDecorateData = InstanceMng.instance.GetLogicModule<IDecorate>().suitProp;
            if(suitDecorateData.Count==0)
            {
                for (int i = 0; i < mSuitData.Count; i++)
                {
                    if (mData.value == mSuitData[i].id)
                    {
                        labelName.text = GameTool.GetStringByLanguage(mSuitData[i].name);
                        labelPrice.text = mSuitData[i].diamond.ToString();
                        InstanceMng.instance.resLoader.GetUITex(mSuitData[i].icon, (resPath, obj, param) =>
                        {
                            Texture tex = obj as Texture;
                            if (tex != null && texDecorate != null)
                            {
                                texDecorate.mainTexture = tex;
                            }
                        }, null, string.Empty);
                    }
                }
            }
        }
    }
    /// <summary>
    /// For a single decoration it sets the stage icon at the prop's position to the equipped prop
    /// there, which undoes the preview. It then removes the try by value, which makes the panel
    /// recompute its total. For every type, the panel then drops the ids, rebuilds the list, where
    /// this item may be hidden or refilled, and picks the button from the recomputed cost.
    /// </summary>
    public void OnClickDelete()
    {
        if(mData.type==2)
        {
            User user = InstanceMng.instance.GetLogicModule<IUser>().user;
            Prop userProp = null;
            List<Prop> userProps = InstanceMng.instance.GetLogicModule<IDecorate>().GetDecorateProp(user.decorationIds);
            for (int i = 0; i < userProps.Count; i++)
            {
               if(mPropData.position == userProps[i].position )
               {
                   userProp = userProps[i];
               }
            }
            if (userProp != null)
            {
                LobbyMain.instance.stageMng.SetBuildIcon(mPropData.position, userProp.dropIcon);
            }
            mPanelDecorate.GetDeleteTryList(mData.value);
        }        
        mPanelDecorate.DeleteShopItem(this);
        mPanelDecorate.UpdateShopList();
        mPanelDecorate.ShowBuyBtn();
    }
}
