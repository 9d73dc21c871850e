/*
 * Runs the decoration screen: a pooled market list of DecorateItem entries, a pooled checkout list
 * of DecorateShopItem entries and the currency labels. Opening puts the stage into decorate mode
 * and locks buildings, and closing, saving or a successful checkout unlocks them. Trying an item
 * adds a DecorateTry to mDecorateTrys and fills three id lists: market ids to buy, prop ids to put
 * on and equipped prop ids to take off. mExpend is then recomputed as the diamond total. Checkout
 * buys mDecorateIds and, on success, calls Decorate with the two prop lists, and deleting an item
 * undoes the same bookkeeping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

//装饰皮肤
public class PanelDecorate : PanelLogic {
    public GameObject pfDecorateItem;
    public GameObject pfShopItem;
    public UIGrid gridItem;
    public UIScrollView svItem;
    public UIGrid gridShopItem;
    public UIScrollView svShopItem;
    /// <summary>
    /// Pools that grow on demand. Spare entries are hidden, not destroyed.
    /// </summary>
    private List<DecorateItem> mItems = new List<DecorateItem>();
    private List<DecorateShopItem> mShopItems = new List<DecorateShopItem>();
    public GameObject objMarket;
    public GameObject objShopping;
    public GameObject objBuyBtn;
    public GameObject objSaveBtn;
    public UILabel labelShopExpend;
    public UILabel labelShopFinish;
    public UILabel labelFinish;
    public UILabel labelTitle;
    public UILabel labelDiamond;
    public UILabel labelMoney;
    public UILabel labelShopDiamond;
    public UILabel labelShopping;
    public UILabel labelSave;
    public UILabel labelTotal;

    private DecorateItem mSelectItem;
    /// <summary>
    /// Market item ids sent in one BuyDecoration call at checkout.
    /// </summary>
    private List<long> mDecorateIds = new List<long>();
    /// <summary>
    /// Prop ids to put on after the purchase succeeds.
    /// </summary>
    private List<long> mDecoratePropIds = new List<long>();
    /// <summary>
    /// Equipped prop ids to take off, one for each equipped prop that shares a position with a
    /// tried single decoration.
    /// </summary>
    private List<long> mUserDecorateId = new List<long>();
    private List<Prop> mDecorateItems = new List<Prop>();
    /// <summary>
    /// Pending tries. Singles are keyed by prop value, and a suit try is keyed by its market id
    /// when suitProp is empty. DecorateItem reads this same object through GetDecorateTryList.
    /// </summary>
    private Dictionary<long , DecorateTry> mDecorateTrys = new Dictionary<long, DecorateTry>();
    
    private User mUser;

    /// <summary>
    /// Diamond total of the pending tries, rebuilt from zero on every add or remove.
    /// </summary>
    private int mExpend;

    /// <summary>
    /// Returns the live dictionary, not a copy, so callers see later adds and removes.
    /// </summary>
    public Dictionary<long, DecorateTry> GetDecorateTryList
    {
        get 
        {
            if(mDecorateTrys == null)
            {
                return null;
            }
            return mDecorateTrys; 
        }
    }

    /// <summary>
    /// Sets the fixed texts and subscribes to the user's currency events. OnDestroy unsubscribes so
    /// the user object stops holding delegates to a destroyed panel.
    /// </summary>
    void Awake()
    {
        labelFinish.text = InstanceMng.instance.GetDesc(400001);
        labelShopping.text = InstanceMng.instance.GetDesc(400006);
        labelSave.text = InstanceMng.instance.GetDesc(400007);
        labelTotal.text = InstanceMng.instance.GetDesc(400008);
        labelShopFinish.text = InstanceMng.instance.GetDesc(280066);
        mUser = InstanceMng.instance.GetLogicModule<IUser>().user;
        mUser.DiamondChangeEvent += OnDiamondChange;
        mUser.MoneyChangeEvent += OnMoneyChange;
        
    }
    void OnDestroy()
    {
        mUser.DiamondChangeEvent -= OnDiamondChange;
        mUser.MoneyChangeEvent -= OnMoneyChange;
    }

    void OnDiamondChange(long val)
    {
        labelDiamond.text = val.ToString();
        labelShopDiamond.text = val.ToString();
    }

    void OnMoneyChange(long val)
    {
        labelMoney.text = val.ToString();
    }

    #region 事件
    /// <summary>
    /// With no pending tries, the screen closes and buildings unlock at once. Otherwise the
    /// checkout list opens with the buy or save button.
    /// </summary>
    public void OnClickFinish()
    {
        List<DecorateTry> shopData = GetShopItems();
        if(shopData.Count==0)
        {
            InstanceMng.instance.uiMng.PopState();
            BuildHandler.sLockAll = false;
        }
        else
        {
            objShopping.SetActive(true);
            UpdateShopList();
            ShowBuyBtn();
        }
       
    }   
    /// <summary>
    /// Shows the buy button with the cost when the total is positive. It shows the save button at
    /// zero, for example after every try was removed.
    /// </summary>
    public void ShowBuyBtn()
    {
        int fee = mExpend;
        if (fee > 0)
        {
            objBuyBtn.SetActive(true);
            objSaveBtn.SetActive(false);
            labelShopExpend.text = fee.ToString();
        }
        else
        {
            objBuyBtn.SetActive(false);
            objSaveBtn.SetActive(true);
        }
    }
    /// <summary>
    /// Closes without sending any request. Tried previews are not applied here.
    /// </summary>
    public void OnClickSave()
    {
        InstanceMng.instance.uiMng.PopState();
        BuildHandler.sLockAll = false;
    }
    public void CloseShop()
    {
        objShopping.SetActive(false);
        CleanShopItem();
    }
    /// <summary>
    /// Hides the market and returns every entry to the pool by clearing its data and hiding it. The
    /// entries need UpdateDecorateList before they show again.
    /// </summary>
    public void CloseMarket()
    {
        objMarket.SetActive(false);
        if (mItems.Count != 0)
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                DecorateItem item = mItems[i];
                item.SetData(null);
                item.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// The GetSuit request is not awaited. The list is built from whatever the market module holds
    /// at this moment.
    /// </summary>
    public void OnClickSuit()
    {
        objMarket.SetActive(true);
        InstanceMng.instance.GetLogicModule<IMarket>().GetSuit();
        UpdateDecorateList();
    }
    public void ShowMarket(bool val)
    {
        objMarket.SetActive(val);
    }
    /// <summary>
    /// Checks the balance locally against mExpend before sending anything. Example: a balance of 50
    /// against a cost of 80 opens the recharge screen with no request.
    /// </summary>
    public void OnClickBuy()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        if (user.diamondValue >= mExpend)
        {
            InstanceMng.instance.GetLogicModule<IMarket>().BuyDecoration(mDecorateIds, new LogicCallback(OnBuy));
        }
        else
        {
            PopupMng.Show(UIState.RECHARGE);
        }        
    }
    void OnBuy(int statusCode)
    {
        if (statusCode == 0)
        {
            // Equipping runs only after the purchase succeeds, taking off mUserDecorateId and
            // putting on mDecoratePropIds.
            InstanceMng.instance.GetLogicModule<IDecorate>().Decorate(mUserDecorateId, mDecoratePropIds, new LogicCallback(OnSave));
        }
        else
        {
            // Failure codes other than these two show nothing.
            switch (statusCode)
            {
                case StatusCode.MARKET_BUY_TOO_MANY:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(400009));
                    break;
                case StatusCode.NOT_ENOUGH_DIAMOND:
                    PopupMng.Show(UIState.RECHARGE);
                    break;
            }
        }
    }
    /// <summary>
    /// On success it closes the screen, unlocks buildings, clears the tries so they do not carry
    /// over to the next opening, sets the stage icon for every prop that was put on and shows a
    /// message. On failure the panel stays open and its lists stay intact.
    /// </summary>
    void OnSave(int statusCode)
    {
        if (statusCode==0)
        {
            InstanceMng.instance.uiMng.PopState();
            BuildHandler.sLockAll = false;       
            List<Prop> userData = InstanceMng.instance.GetLogicModule<IDecorate>().GetDecorateProp(mDecoratePropIds);
            mDecorateTrys.Clear();
            for (int i = 0; i < userData.Count; i++)
            {
                LobbyMain.instance.stageMng.SetBuildIcon(userData[i].position, userData[i].dropIcon);
            }
            PopupMsg.Show(InstanceMng.instance.GetDesc(400003));
        }
    }
    #endregion

    /// <summary>
    /// The currency labels are filled here because the change events fire only when a value
    /// changes. The cached definitions are used by SelectItem and the delete methods.
    /// </summary>
    protected override void OnOpen()
    {
        LobbyMain.instance.stageMng.SetDecorate(true);
        BuildHandler.sLockAll = true;
        OnDiamondChange(mUser.diamondValue);
        OnMoneyChange(mUser.moneyValue);
        mDecorateItems = InstanceMng.instance.GetLogicModule<IProp>().decorateDefs;
    }

    /// <summary>
    /// Reverses OnOpen, clears the tries and the pooled checkout entries, then unloads unused
    /// assets and forces a collection so that icon textures no longer referenced can be freed.
    /// </summary>
    protected override void OnClose()
    {
        LobbyMain.instance.stageMng.SetDecorate(false);
        BuildHandler.sLockAll = false;
        mDecorateTrys.Clear();
        CleanShopItem();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }



    /// <summary>
    /// 获取已选择皮肤列表
    /// </summary>
    /// <param name="value"></param>
    public void GetTryList(long value,DecorateTry tryInfo)
    {
        // Adds the try under its key and then recomputes the total. The sum adds the diamond price
        // of every definition whose id equals a try's value. Dictionary.Add throws when the key
        // already exists, so one decoration cannot be tried twice until it is removed. Example:
        // tries valued 4 and 9 with definitions priced 30 and 50 give 80.
        mExpend = 0;
        mDecorateTrys.Add(value,tryInfo);
        List<Prop> lists = InstanceMng.instance.GetLogicModule<IProp>().decorateDefs;
        foreach (DecorateTry tryItem in mDecorateTrys.Values)
        {
            for (int i = 0; i < lists.Count; i++)
            {
                if (tryItem.value == lists[i].id)
                {
                    mExpend += lists[i].diamond;
                }
            }
        }
    }

    /// <summary>
    /// 删除皮肤
    /// </summary>
    /// <param name="value"></param>
    public void GetDeleteTryList(long value)
    {
        // Removing a missing key does nothing, and the total is still recomputed. The empty branch
        // gives the same zero the loop would give.
        mExpend = 0;
        mDecorateTrys.Remove(value);
        List<Prop> lists = InstanceMng.instance.GetLogicModule<IProp>().decorateDefs;
        if (mDecorateTrys.Count == 0)
        {
            mExpend = 0;
        }
        else
        {
            foreach (DecorateTry tryItem in mDecorateTrys.Values)
            {
                for (int i = 0; i < lists.Count; i++)
                {
                    if (tryItem.value == lists[i].id)
                    {
                        mExpend += lists[i].diamond;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 选择的装饰
    /// </summary>
    /// <param name="item"></param>
    public void SelectItem(DecorateItem item)
    {
        // For a single decoration, the try is keyed by the entry's value. The definition matched
        // by value (the last match wins) adds its market id to the buy list and its prop id to the
        // put-on list. Every equipped prop sharing its position goes into the take-off list.
        // Example: trying a roof entry while roof prop 12 is equipped adds 12 to mUserDecorateId.
        mSelectItem = item;
        DecorateTry tryInfo = new DecorateTry();
        if (mSelectItem.data.type == 2)
        {
            tryInfo.SelectData(mSelectItem.data);
            GetTryList(mSelectItem.data.value, tryInfo);
            Prop propData = null;
            for (int i = 0; i < mDecorateItems.Count; i++)
            {
                if (mSelectItem.data.value == mDecorateItems[i].id)
                {
                    propData = mDecorateItems[i];
                }
            }
            mDecorateIds.Add(mSelectItem.data.id);
            mDecoratePropIds.Add(propData.id);
            List<Prop> userProps = InstanceMng.instance.GetLogicModule<IDecorate>().GetDecorateProp(mUser.decorationIds);
            for (int i = 0; i < userProps.Count; i++)
            {
                if(userProps[i].position == propData.position)
                {
                    mUserDecorateId.Add(userProps[i].id);
                }
            }
        }
        else
        {
            // For a suit, when suitProp is empty, one try keyed by the suit's market id is added
            // and that id is bought. Otherwise each noneProp is matched against the market's
            // decoration items, and each match adds a market id and its own try. In both cases
            // every noneProp id joins the put-on list.
            List<UserProp> suitProps = InstanceMng.instance.GetLogicModule<IDecorate>().suitProp;
            List<Prop> noneProps = InstanceMng.instance.GetLogicModule<IDecorate>().noneProp;
            if (suitProps.Count == 0)
            {
                tryInfo.SelectData(mSelectItem.data);
                GetTryList(mSelectItem.data.id, tryInfo);
                mDecorateIds.Add(mSelectItem.data.id);                  
            }
            else
            {
                List<MarketItem> marketDecorateItems = InstanceMng.instance.GetLogicModule<IMarket>().decorateItems;
                for (int i = 0; i < noneProps.Count; i++)
                {
                    for (int j = 0; j < marketDecorateItems.Count; j++)
                    {
                        if (noneProps[i].id == marketDecorateItems[j].value)
                        {
                            mDecorateIds.Add(marketDecorateItems[j].id);
                            // Each matched market item gets its own try entry.
                            DecorateTry noneTry = new DecorateTry();
                            noneTry.SelectData(marketDecorateItems[j]);
                            GetTryList(marketDecorateItems[j].value, noneTry);
                        }
                    }                       
                }
            }
            for (int i = 0; i < noneProps.Count; i++)
            {
                mDecoratePropIds.Add(noneProps[i].id);
            }
        }
    }
    /// <summary>
    /// itme中删除Shopitem
    /// </summary>
    /// <param name="shopItem"></param>
    public void DeleteShopItem(DecorateShopItem shopItem)
    {

        // Undoes the type 2 half of SelectItem. List.Remove drops only the first occurrence, so an
        // id added twice stays once.
        if (shopItem.data.type == 2)
        {           
            Prop propData = null;
            for (int i = 0; i < mDecorateItems.Count; i++)
            {
                if (shopItem.data.value == mDecorateItems[i].id)
                {
                    propData = mDecorateItems[i];
                }
            }
            mDecorateIds.Remove(shopItem.data.id);
            mDecoratePropIds.Remove(propData.id);
            List<Prop> userProps = InstanceMng.instance.GetLogicModule<IDecorate>().GetDecorateProp(mUser.decorationIds);
            for (int i = 0; i < userProps.Count; i++)
            {
                if (userProps[i].position == propData.position)
                {
                    mUserDecorateId.Remove(userProps[i].id);
                }
            }
        }
        else if(shopItem.data.type==3)
        {
            // A suit is undone only when suitProp is empty, which mirrors the first suit branch of
            // SelectItem.
            List<UserProp> suitProps = InstanceMng.instance.GetLogicModule<IDecorate>().suitProp;
            if (suitProps.Count == 0)
            {
                mDecorateIds.Remove(shopItem.data.id);
                List<Prop> noneProps = InstanceMng.instance.GetLogicModule<IDecorate>().noneProp;
                for (int i = 0; i < noneProps.Count; i++)
                {
                    mDecoratePropIds.Remove(noneProps[i].id);
                }
            }
        }
    }
    /// <summary>
    /// itemid中删除
    /// </summary>
    /// <param name="item"></param>
    public void DeleteItemId(DecorateItem item)
    {
        // Same bookkeeping as the single branch of DeleteShopItem, used after DecorateItem buys
        // one decoration on its own so checkout does not buy it again. The try entry is removed
        // separately through GetDeleteTryList.
        if (item.data.type == 2)
        {
            Prop propData = null;
            for (int i = 0; i < mDecorateItems.Count; i++)
            {
                if (item.data.value == mDecorateItems[i].id)
                {
                    propData = mDecorateItems[i];
                }
            }
            mDecorateIds.Remove(item.data.id);
            mDecoratePropIds.Remove(propData.id);
            List<Prop> userProps = InstanceMng.instance.GetLogicModule<IDecorate>().GetDecorateProp(mUser.decorationIds);
            for (int i = 0; i < userProps.Count; i++)
            {
                if (userProps[i].position == propData.position)
                {
                    mUserDecorateId.Remove(userProps[i].id);
                }
            }
        }
    }

    /// <summary>
    /// Returns checkout entries to the pool by clearing and hiding them.
    /// </summary>
    void CleanShopItem()
    {
        if (mShopItems.Count != 0)
        {
            for (int i = 0; i < mShopItems.Count; i++)
            {
                DecorateShopItem item = mShopItems[i];
                item.SetData(null);
                item.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Market entries fill the first slots and system props follow, with j indexing sysData.
    /// Example: 3 market entries, 2 system props and 7 pooled items give items 0–2 through SetData,
    /// items 3–4 through SetPropData, and items 5–6 hidden. Item 4 is named DecorateItem004.
    /// </summary>
    public void UpdateDecorateList()
    {
        List<MarketItem> datas = InstanceMng.instance.GetLogicModule<IMarket>().decorateList;
        List<Prop> sysData = InstanceMng.instance.GetLogicModule<IMarket>().sysDecorate;
        int j = 0;
        for (int i = 0; i < datas.Count + sysData.Count; i++)
        {            
            DecorateItem item = null;
            if (i < mItems.Count)
            {
                item = mItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfDecorateItem, gridItem.transform);
                item = go.GetComponent<DecorateItem>();
                item.Init(this);
                item.name = string.Format("DecorateItem{0:000}", i);
                mItems.Add(item);
            }
            if (i >= datas.Count)
            {
                item.SetPropData(sysData[j]);
                j++;
            }
            else
            {
                item.SetData(datas[i]);
            }
                                    
        }
        for (int i = datas.Count+sysData.Count; i < mItems.Count; i++)
        {
            mItems[i].gameObject.SetActive(false);
        }
        // Asks the grid to lay out the shown items again and scrolls back to the start.
        gridItem.repositionNow = true;
        svItem.ResetPosition();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 获取商城选用装饰
    /// </summary>
    /// <returns></returns>
    List<DecorateTry> GetShopItems()
    {
        // Copies the tries and sorts them by id, so the checkout order does not depend on
        // dictionary enumeration order.
        List<DecorateTry> trys = new List<DecorateTry>();
        foreach (DecorateTry tryItem in mDecorateTrys.Values)
        {           
            trys.Add(tryItem);
        }        
        trys.Sort((x, y) => x.id.CompareTo(y.id));
        return trys;
    }

    public void UpdateShopList()
    {
        List<DecorateTry> datas = GetShopItems();
        for (int i = 0; i < datas.Count; i++)
        {
            DecorateShopItem item = null;
            if (i < mShopItems.Count)
            {
                item = mShopItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfShopItem, gridShopItem.transform);
                item = go.GetComponent<DecorateShopItem>();
                item.Init(this);
                item.name = string.Format("DecorateShopItem{0:000}", i);
                mShopItems.Add(item);
            }
            item.SetData(datas[i]);
        }
        for (int i = datas.Count; i < mShopItems.Count; i++)
        {
            mShopItems[i].gameObject.SetActive(false);
        }
        gridShopItem.repositionNow = true;
        // Bounds are fixed a frame later in RestrictScrollView.
        StartCoroutine(RestrictScrollView(svShopItem));
        Resources.UnloadUnusedAssets();
    }

    IEnumerator RestrictScrollView(UIScrollView svItem)
    {
        // Waits one frame so the grid's reposition request takes effect before the scroll bounds
        // are recomputed and the view is pulled back inside them.
        yield return null;
        svItem.InvalidateBounds();
        svItem.RestrictWithinBounds(false);
    }
}
