/*
 * Shows one entry in the decoration market list and handles its try, buy and use buttons. The
 * panel fills the entry in one of two ways: SetData takes a market entry, finds the matching prop
 * definition or suit and then runs UpdataInfo, while SetPropData takes a bare prop. InUse and
 * OnTrial pick which buttons and whether the in-use shadow are visible. They read the user's
 * equipped ids, the props the user owns and the panel's shared try dictionary. The button handlers
 * call the market and decorate modules, and their callbacks update the stage icons and tell the
 * owning PanelDecorate to remove the entry from its pending lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecorateItem : MonoBehaviour
{
    /// <summary>
    /// 道具名字
    /// </summary>
    public UILabel labelName;
    /// <summary>
    /// 阴影物体
    /// </summary>
    public GameObject objShadow;
    /// <summary>
    /// new标记
    /// </summary>
    public GameObject objNew;
    /// <summary>
    /// hot标记
    /// </summary>
    public GameObject objHot;
    /// <summary>
    /// 使用按钮
    /// </summary>
    public GameObject objUseBtn;
    /// <summary>
    /// 购买按钮
    /// </summary>
    public GameObject objBuyBtn;
    /// <summary>
    /// 试用按钮
    /// </summary>
    public GameObject objTryBtn;
    /// <summary>
    /// “热卖”文字
    /// </summary>
    public UILabel labelHot;
    /// <summary>
    /// “在用”文字
    /// </summary>
    public UILabel labelInUse;
    /// <summary>
    /// 描述文字
    /// </summary>
    public UILabel labelDescribe;

    /// <summary>
    /// “试用”文字
    /// </summary>
    public UILabel labelTry;

    /// <summary>
    /// “使用”文字
    /// </summary>
    public UILabel labelUse;

    /// <summary>
    /// 道具价格
    /// </summary>
    public UILabel labelPrice;
    /// <summary>
    /// 货币图标
    /// </summary>
    public UISprite spriteMoney;

    /// <summary>
    /// 装饰物icon
    /// </summary>
    public UITexture texDecoration;

    /// <summary>
    /// 道具来源
    /// </summary>
    public UILabel labelSource;

    /// <summary>
    /// "来源"
    /// </summary>
    public UILabel labelSourceTitle;

    /// <summary>
    /// Market entry on display. The panel's CloseMarket sets it back to null when it returns the
    /// item to the pool, and InUse, OnTrial and the click handlers all read it.
    /// </summary>
    private MarketItem mData;

    /// <summary>
    /// Scratch list for requests. It is cleared and refilled with a single id before each buy or
    /// use call.
    /// </summary>
    private List<long> mDecorateIds = new List<long>();
    /// <summary>
    /// Suit matched in UpdataInfo for a type 3 entry. OnClickTry walks its decorations to preview
    /// each one.
    /// </summary>
    private DecorationSuit mSelectSuit;
    private List<DecorationSuit> mSuitData = new List<DecorationSuit>();
    /// <summary>
    /// Reassigned from the panel in OnTrial, so it holds the same dictionary object that the panel
    /// edits.
    /// </summary>
    private Dictionary<long, DecorateTry> mTryData = new Dictionary<long, DecorateTry>();
    /// <summary>
    /// Result of the owned-prop lookup in InUse. A non-null value means the user already holds this
    /// decoration.
    /// </summary>
    private UserProp mDecorateProp;
    private List<Prop> mDecorateItems = new List<Prop>();
    /// <summary>
    /// Coin and diamond prices, copied from the prop definition only in the type 2 branch of
    /// UpdataInfo. InUse shows one of them according to the sale type.
    /// </summary>
    private int money;
    private int diamond;

    private PanelDecorate mPanelDecorate;
    private Prop mPropData;


    public MarketItem data
    {
        get { return mData; }
    }
    /// <summary>
    /// Must run before any handler fires, because OnTrial and every click path call back into this
    /// panel.
    /// </summary>
    public void Init(PanelDecorate panel)
    {
        mPanelDecorate = panel;
    }
    /// <summary>
    /// Fills the entry from a prop definition with no market entry. It hides the hot, new and try
    /// widgets and then lets InUse choose the buttons. A null prop only clears the field and leaves
    /// the widgets showing the previous contents.
    /// </summary>
    public void SetPropData(Prop data)
    {
        mPropData = data;
        if(mPropData==null)
        {
            return;
        }
        BaseInfo();
        objHot.SetActive(false);
        objNew.SetActive(false);
        objTryBtn.SetActive(false);
        labelName.text = GameTool.GetStringByLanguage(mPropData.name);
        labelDescribe.text = GameTool.GetStringByLanguage(mPropData.description);
        // The icon arrives through a callback. It is applied only when the loaded object is a
        // Texture and the texture widget is still assigned.
        InstanceMng.instance.resLoader.GetUITex(mPropData.icon, (path, obj, param) =>
        {
            Texture texture = obj as Texture;
            if (texture != null && texDecoration != null)
            {
                texDecoration.mainTexture = texture;
            }
        }, null, string.Empty);
        InUse();
        DecorateSource(mPropData.source);
    }

    /// <summary>
    /// Clears the icon first, so a reused pooled item does not show the previous entry's texture
    /// while the new one loads. For a non-null entry, mPropData becomes the definition whose id
    /// equals the entry's value. The loop keeps the last match, and if nothing matches, mPropData
    /// keeps its earlier value.
    /// </summary>
    public void SetData(MarketItem data)
    {
        mData = data;
        texDecoration.mainTexture = null;
        if (mData == null)
        {
            return;
        }
        BaseInfo();
        mSuitData = InstanceMng.instance.GetLogicModule<IDecorate>().decorateSuits;
        mDecorateItems = InstanceMng.instance.GetLogicModule<IProp>().decorateDefs;
        for (int i = 0; i < mDecorateItems.Count; i++)
        {
            if(mData.value == mDecorateItems[i].id)
            {
                mPropData = mDecorateItems[i];
            }
        }
        UpdataInfo();
    }
    /// <summary>
    /// Resets the shared texts and hides all three buttons and the shadow. Each fill therefore
    /// starts blank before UpdataInfo or InUse turns the right widgets back on.
    /// </summary>
    public void BaseInfo()
    {
        labelHot.text = InstanceMng.instance.GetDesc(70015);
        labelUse.text = InstanceMng.instance.GetDesc(400002);
        labelInUse.text = InstanceMng.instance.GetDesc(400004);
        labelSourceTitle.text = InstanceMng.instance.GetDesc(400026);
        objTryBtn.SetActive(false);
        objUseBtn.SetActive(false);
        objBuyBtn.SetActive(false);
        objShadow.SetActive(false);
    }
    /// <summary>
    /// Type 2 entries use the resolved prop definition, and type 3 entries use a suit. Any other
    /// type only gets the hot and new flags.
    /// </summary>
    public void UpdataInfo()
    {
        objHot.SetActive(mData.hotsale);
        objNew.SetActive(mData.newone);
        if (mData.type == 2)
        {
            labelName.text = GameTool.GetStringByLanguage(mPropData.name);
            labelDescribe.text = GameTool.GetStringByLanguage(mPropData.description);
            money = mPropData.price;
            diamond = mPropData.diamond;
            InstanceMng.instance.resLoader.GetUITex(mPropData.icon, (path, obj, param) =>
            {
                Texture texture = obj as Texture;
                if (texture != null && texDecoration != null)
                {
                    texDecoration.mainTexture = texture;
                }
            }, null, string.Empty);
            InUse();
            DecorateSource(mPropData.source);
        }
        else if (mData.type == 3)
        {
            User user = InstanceMng.instance.GetLogicModule<IUser>().user;
            // Every suit whose id equals the entry's value is written to the widgets, so the last
            // match wins, and that match is also the one kept in mSelectSuit.
            for (int i = 0; i < mSuitData.Count; i++)
            {                
                if (mData.value == mSuitData[i].id)
                {
                    mSelectSuit = mSuitData[i];
                    labelName.text = GameTool.GetStringByLanguage(mSuitData[i].name);
                    labelDescribe.text = GameTool.GetStringByLanguage(mSuitData[i].description);
                    labelPrice.text = mSuitData[i].diamond.ToString();
                    spriteMoney.spriteName = "general_06";
                    InstanceMng.instance.resLoader.GetUITex(mSuitData[i].icon,(path, obj, param)=>
                    {
                        Texture texture = obj as Texture;
                        if (texture != null && texDecoration != null)
                        {
                            texDecoration.mainTexture = texture;
                        }
                    }, null, string.Empty);
                }
            }
            List<UserProp> suitDecorateData = InstanceMng.instance.GetLogicModule<IDecorate>().suitProp;
            // When the suit's decoration count equals the number of suitProp entries, only the use
            // button shows. Otherwise the buy and try buttons show, and the price label is
            // overwritten with the diamond field.
            if (mSelectSuit.decorations.Count == suitDecorateData.Count)
            {
                objUseBtn.SetActive(true);
                objBuyBtn.SetActive(false);
                objTryBtn.SetActive(false);
                objShadow.SetActive(false);
            }
            else
            {
                labelPrice.text = diamond.ToString();
                spriteMoney.spriteName = "general_06";
                objUseBtn.SetActive(false);
                objBuyBtn.SetActive(true);
                objTryBtn.SetActive(true);
                objShadow.SetActive(false);
            }
            // Runs after the choice above and overrides it. When the suitProp count equals the
            // number of equipped ids, every button hides and the in-use shadow shows.
            if (suitDecorateData.Count == user.decorationIds.Count)
            {
                objUseBtn.SetActive(false);
                objBuyBtn.SetActive(false);
                objTryBtn.SetActive(false);
                objShadow.SetActive(true);
            }
            OnTrial();
        }       
    }
    /// <summary>
    /// Decides the state in three steps. If the prop id is among the user's equipped ids, the
    /// shadow shows and the method returns early. If the user owns the prop, the use button shows.
    /// Otherwise the entry is buyable, and its price and currency icon depend on the sale type.
    /// Example: for prop 7, equipped ids [3, 7] give shadow only, while equipped [3] with GetProp
    /// returning a value gives the use button.
    /// </summary>
    void InUse()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        for (int i = 0; i < user.decorationIds.Count;i++ )
        {
            if(mPropData.id == user.decorationIds[i]) 
            {
                objUseBtn.SetActive(false);
                objBuyBtn.SetActive(false);
                objTryBtn.SetActive(false);
                objShadow.SetActive(true);
                return;
            }
        }        
        mDecorateProp = InstanceMng.instance.GetLogicModule<IProp>().GetProp(mPropData.id, Prop.TYPE_DECORATION);
        if (mDecorateProp != null)
        {
            objUseBtn.SetActive(true);
            objBuyBtn.SetActive(false);
            objTryBtn.SetActive(false);
            objShadow.SetActive(false);
        }
        else
        {
            //data.saleType 0游戏币，1钻石
            if(mData.saleType ==MarketItem.SALETYPE_DIAMOND)
            {
                objTryBtn.SetActive(true);
                labelPrice.text = diamond.ToString();
                spriteMoney.spriteName = "general_06";
            }
            else if(mData.saleType ==MarketItem.SALETYPE_MONEY)
            {
                objTryBtn.SetActive(false);
                labelPrice.text = money.ToString();
                spriteMoney.spriteName = "general_05";
            }
            
            // A sale type other than the two constants leaves the try button and price label
            // untouched. The buy button shows in every case, and OnTrial may change the try button
            // afterwards.
            objUseBtn.SetActive(false);
            objBuyBtn.SetActive(true);
            objShadow.SetActive(false);
            OnTrial();
        }       
    }
    /// <summary>
    /// Goes through the panel's tries. The first entry whose value equals this entry's value hides
    /// the try button and stops the loop; when this entry sells for coins, any entry at all does
    /// the same. Every other pass shows the button. An empty dictionary leaves the button as the
    /// caller set it.
    /// </summary>
    void OnTrial()
    {
        mTryData = mPanelDecorate.GetDecorateTryList;
        
        foreach(DecorateTry tryItem in mTryData.Values)
        {
            if (mData.value == tryItem.value || mData.saleType == MarketItem.SALETYPE_MONEY)
            {
                objTryBtn.SetActive(false);
                return;
            }
            else
            {
                objTryBtn.SetActive(true);
            }
        }       
    }
    /// <summary>
    /// 道具来源
    /// </summary>
    /// <param name="type"></param>
    void DecorateSource(int type)
    {
        // Codes 1 and 2 share one text. A code not listed leaves the label unchanged, which on a
        // pooled item may still show the earlier entry's source.
        switch (type)
        {
            case 14:
                labelSource.text = InstanceMng.instance.GetDesc(400028);
                return;
            case 1:
            case 2:
                labelSource.text = InstanceMng.instance.GetDesc(400027);
                return;
            case 9:
                labelSource.text = InstanceMng.instance.GetDesc(400029);
                return;
            case 10:
                labelSource.text = InstanceMng.instance.GetDesc(400030);
                return;
            case 8:
                labelSource.text = InstanceMng.instance.GetDesc(400031);
                return;
            case 12:
                labelSource.text = InstanceMng.instance.GetDesc(400032);
                return;
            case 11:
                labelSource.text = InstanceMng.instance.GetDesc(400033);
                return;
        }        
    }
    /// <summary>
    /// Previews on the stage without buying. A single decoration sets the icon for its own
    /// position. A suit sets the icon for every decoration id found among the definitions cached by
    /// SetData. SelectItem reads this item's data, so it has to run before CloseMarket, which
    /// clears every list item through SetData(null).
    /// </summary>
    public void OnClickTry()
    {
        if(mData.type==2)
        {
            LobbyMain.instance.stageMng.SetBuildIcon(mPropData.position, mPropData.dropIcon);
        }
        else
        {
            for (int i = 0; i < mSelectSuit.decorations.Count;i++ )
            {
                for (int j = 0; j < mDecorateItems.Count; j++)
                {
                    if(mSelectSuit.decorations[i]==mDecorateItems[j].id)
                    {
                        LobbyMain.instance.stageMng.SetBuildIcon(mDecorateItems[j].position, mDecorateItems[j].dropIcon);
                    }
                }
            }            
        }
        mPanelDecorate.SelectItem(this);
        mPanelDecorate.CloseMarket();
    }

    /// <summary>
    /// Only type 2 entries do anything here. A diamond sale first shows a confirmation with the
    /// price filled in, and the balance is checked only after the user confirms; a shortfall opens
    /// the recharge screen. A coin sale sends the purchase directly, and a coin shortfall comes
    /// back as a status code in OnBuy.
    /// </summary>
    public void OnClickBuy()
    {
        mDecorateIds.Clear();
        mDecorateIds.Add(mData.id);
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        if (mData.type == 2)
        {
            //hint 点击购买钻石打开钻石提示
            if (mData.saleType == MarketItem.SALETYPE_DIAMOND)
            {
                PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), mPropData.diamond), (obj) =>
                {
                    if (user.diamondValue >= mPropData.diamond)
                    {
                        InstanceMng.instance.GetLogicModule<IMarket>().BuyDecoration(mDecorateIds, new LogicCallback(OnBuy));
                    }
                    else
                    {
                        PopupMng.Show(UIState.RECHARGE);
                    }
                }, null, null, null, PopupMsgBox.DefaultPriority);
            }
            else
            {
                InstanceMng.instance.GetLogicModule<IMarket>().BuyDecoration(mDecorateIds, new LogicCallback(OnBuy));
            }
        }      
    }

    /// <summary>
    /// On success the buttons switch to Use. The stage icon at this position is reset to the
    /// equipped prop there (the last match wins), undoing a preview, because buying does not equip.
    /// The decoration is then dropped from the panel's tries and id lists, so checkout does not
    /// charge for it again. Failure codes other than the three below show nothing.
    /// </summary>
    void OnBuy(int statusCode)
    {
        if (statusCode == 0)
        {
            
            objUseBtn.SetActive(true);
            objBuyBtn.SetActive(false);
            objTryBtn.SetActive(false);
            User user = InstanceMng.instance.GetLogicModule<IUser>().user;
            Prop propData = null;
            List<Prop> userProps = InstanceMng.instance.GetLogicModule<IDecorate>().GetDecorateProp(user.decorationIds);
            for (int i = 0; i < userProps.Count; i++)
            {
                if (mPropData.position == userProps[i].position)
                {
                    propData = userProps[i];
                }
            }
            if (propData != null)
            {
                LobbyMain.instance.stageMng.SetBuildIcon(mPropData.position, propData.dropIcon);
            }
            mPanelDecorate.GetDeleteTryList(mData.value);
            mPanelDecorate.DeleteItemId(this);
        }
        else
        {
            switch (statusCode)
            {
                case StatusCode.MARKET_BUY_TOO_MANY:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(400009));
                    break;
                case StatusCode.NOT_ENOUGH_MONEY:
                    PopupMng.Show(UIState.NO_MONEY);
                    break;
                case StatusCode.NOT_ENOUGH_DIAMOND:
                    PopupMng.Show(UIState.RECHARGE);
                    break;
            }
        }
    }    
    /// <summary>
    /// Builds a swap request. Every equipped prop at the same position goes into the take-off list,
    /// and this prop goes into the put-on list. Example: equipped [3, 8], where 8 shares the
    /// position, sends Decorate([8], [this id]). When the slot is empty, the take-off list is
    /// empty.
    /// </summary>
    public void OnClickUse()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        List<Prop> userProps = InstanceMng.instance.GetLogicModule<IDecorate>().GetDecorateProp(user.decorationIds);
        List<long> decorateId = new List<long>();
        mDecorateIds.Clear();
        decorateId.Clear();
        mDecorateIds.Add(mPropData.id);
        for (int i = 0; i < userProps.Count; i++)
        {
            if(userProps[i].position == mPropData.position)
            {
                decorateId.Add(userProps[i].id);
            }
        }
        InstanceMng.instance.GetLogicModule<IDecorate>().Decorate(decorateId,mDecorateIds, new LogicCallback(OnUse));
    }
    /// <summary>
    /// On success it sets the stage icon, reruns InUse against the user's equipped ids to refresh
    /// the buttons and hides the market. On failure nothing changes.
    /// </summary>
    void OnUse(int statusCode)
    {
        if (statusCode == 0)
        {
            LobbyMain.instance.stageMng.SetBuildIcon(mPropData.position, mPropData.dropIcon);
            InUse();
            mPanelDecorate.objMarket.SetActive(false);
        }
    }
}
