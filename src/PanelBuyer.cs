/*
 * Runs a shop panel with four sub-views, chosen by a state number read from the IBuyer logic
 * module. It fills pooled list items from that module's data and sends the player's choice back to
 * it. Opening calls UpdataInfo, which reads the state; ShowType then shows one view, clears every
 * list and asks the module to load data. The module's callback (UpdateBuyTypeList, EnterFind,
 * EnterResult or EnterRelax) draws that view. In the find view the level toggles pick a band of
 * props, clicking an item records its id, and OnClickFind passes that id to Choose.
 */
using UnityEngine;
using System;
using System.Collections.Generic;




public class PanelBuyer : PanelLogic
{
    public GameObject pfBuyTypeItem ;
    public GameObject pfBuyPropItem ;
    public GameObject pfBuyResultItem;
    public UIScrollView svBuyProp;
    public UIGrid gridBuyItem;
    public UIScrollView svProp;
    public UIGrid gridPropItem;
    public UIScrollView svResult;
    public UIGrid grideResultItem;
    public GameObject objBuy;
    public GameObject objFind;
    public GameObject objFinded;
    public GameObject objRest;
    public UILabel labelEmploy;
    public UIToggle[] toggleLevels;
    public UILabel labelWantFind ;
    public UILabel labelBeginFind;
    public UILabel labelServiceTime;
    public UILabel labelTime;
    public UILabel labelPropName;
    public UITexture TexIcon;

    public GameObject objClock;
    public UIButton btnFind;
    public UILabel labelChose;
    public UILabel labelBuy;

    public UILabel labelServiceTime01;
    public UILabel labelTime01;
    public UILabel labelRelaxBuy;
    public UILabel labelRest;
    public UILabel labelWait;
    public UILabel labelWaitTime;
    public GameObject objGuideTalk;
    public UILabel labelTalk0;
    public Transform tfThird;

    private long PropId;//特殊购买勾选的物品Id;

    /// <summary>
    /// Copy of the module's state: 0 shows objBuy, 1 objFind, 2 objFinded and 3 objRest; ShowType
    /// does nothing for any other value.
    /// </summary>
    int                         mState;
    /// <summary>
    /// Time of the next possible buy, in the millisecond units of LogicTime.curTime, read in
    /// EnterRelax.
    /// </summary>
    long                        mNextTime;
    long                        mGuideTime;
    HunterEnterData             mEnterData;
    HunterResultData            mResultData;
    /// <summary>
    /// Item pools for the three lists: objects are created once, then hidden and reused, never
    /// destroyed by this class.
    /// </summary>
    List<BuyTypeItem>           mTypeItems = new List<BuyTypeItem>();
    List<BuyPropItem>           mPropItems = new List<BuyPropItem>();
    List<BuyResultItem>         mResultItems = new List<BuyResultItem>();
    /// <summary>
    /// Currently ticked prop item, or null; SelectProp and UnSelectProp keep its highlight and the
    /// find button in step with it.
    /// </summary>
    BuyPropItem                 mSelectProp;
    /// <summary>
    /// Level band whose props are shown; BT_NULL means none, and ClosePropList writes it directly
    /// so the next buyType assignment always reloads.
    /// </summary>
    BuyType mBuyType;

    public BuyPropItem secondPropItem
    {
        get
        {
            return mPropItems.Count != 0 ? mPropItems[7] : null;
        }
    }

    public BuyResultItem thirdBuyPropItem
    {
        get
        {
            // Gives the first result item, or null when the result pool has never been filled.
            return mResultItems.Count != 0? mResultItems [0] : null;
        }

    }

    public enum BuyType
    {
        BT_NULL,
        BT_lv15,
        BT_lv30,
        BT_lv45,
        BT_lv80,
    }
    /// <summary>
    /// Write-only; reloads the prop list only when the band changes, with bands 0-15, 16-30, 31-45
    /// and 46-80 inclusive on prop level, and BT_NULL loading nothing.
    /// </summary>
    BuyType buyType
    {
        set
        {
            if (mBuyType!=value)
            {
                mBuyType = value;

                switch (mBuyType)
                {
                    case BuyType.BT_lv15:
                        UpdataPropList(0, 15);
                        break;
                    case BuyType.BT_lv30:
                        UpdataPropList(16,30);
                        break;
                    case BuyType.BT_lv45:
                        UpdataPropList(31,45);
                        break;
                    case BuyType.BT_lv80:
                        UpdataPropList(46,80);
                        break;
                }
            }
        }
    }

    public void SelectProp ()
    {
        SelectProp( mPropItems[7] );
    }

    public void SelectBuyProp()
    {
        // Clicks buy on the third result item, and only when the pool holds at least three.
        if (mResultItems.Count < 3)
            return;
        BuyResultItem buyResultItem = mResultItems [2];
        buyResultItem.OnClickBuy ();
    }

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    //=========================================================================
    protected override void OnOpen()
    {
        UpdataInfo();
    }

    public void GuideInfo()
    {
        // Same toggle handling as EnterFind, then shows the remaining service time in two labels.
        mEnterData = InstanceMng.instance.GetLogicModule<IBuyer>().enterData ;
        UnSelectProp () ;
        // Setting a UIToggle to the value it already has reports no change, so when the first
        // toggle is already on the band is applied here directly.
        if (toggleLevels [0].value)
        {
            SelectLevelType ();
        }
        else
        {
            toggleLevels [0].value = true;
        }

        long leftTime = mEnterData.endTime - LogicTime.curTime.AsLong ();

        // One hour is added before dividing by days: 82,800,000 ms left gives 82,800 + 3,600 =
        // 86,400 s, shown as 1 day instead of 0.
        long leftSecondsRoundedUp = leftTime/1000 + 3600;
        labelTalk0.text = string.Format(InstanceMng.instance.GetDesc(170036),leftSecondsRoundedUp/(3600*24) );
        long leftSeconds = leftTime / 1000 ;
        // Days and hours of the unrounded time: 90,061 s gives 90,061 / 86,400 = 1 day and (90,061
        // / 3,600) % 24 = 25 % 24 = 1 hour.
        labelTime.text = (string.Format (InstanceMng.instance.GetDesc (380005), leftSeconds/86400, (leftSeconds/3600) % 24));
    }

    protected override void OnClose()
    {
        ClearList();
    }

    //=========================================================================

    // 更新界面数据
    public void UpdataInfo()
    {
        // Each branch of ShowType clears the lists before requesting data, so old items stay
        // hidden until the callback refills them.
        mState = InstanceMng.instance.GetLogicModule<IBuyer>().state;
        ShowType();
    }

    public void ShowType()
    {
        if (mState == 0)//购买1
        {
            objBuy.SetActive(true);
            objFind.SetActive(false);
            objFinded.SetActive(false);
            objRest.SetActive(false);

            ClearList();

            // The module loads asynchronously and then calls back, so the list is built only once
            // data is there.
            InstanceMng.instance.GetLogicModule<IBuyer>().ListHunters (new LogicEmptyCallback (UpdateBuyTypeList));
        }
        else if (mState ==  1)
        {
            objBuy.SetActive(false);
            objFind.SetActive(true);
            objFinded.SetActive(false);
            objRest.SetActive(false);
            ClearList();
            // Entering the find view drops any earlier choice, leaving the find button disabled
            // until a prop is ticked.
            UnSelectProp ();

            InstanceMng.instance.GetLogicModule<IBuyer>().ListProps (new LogicEmptyCallback (EnterFind));
        }
        else if ( mState == 2 )
        {
            objBuy.SetActive(false);
            objFind.SetActive(false);
            objFinded.SetActive(true);
            objRest.SetActive(false);

            ClearList();
            InstanceMng.instance.GetLogicModule<IBuyer>().GetResult (new LogicEmptyCallback (EnterResult));
        }
        else if ( mState == 3 )
        {
            objBuy.SetActive(false);
            objFind.SetActive(false);
            objFinded.SetActive(false);
            objRest.SetActive(true);
            ClearList();
            InstanceMng.instance.GetLogicModule<IBuyer>().GetNextTime (new LogicEmptyCallback (EnterRelax));
        }
    }

    void Awake ()
    {
        // Fixed captions are filled once from the description table; dynamic texts are set later
        // by the Enter methods.
        labelEmploy.text =   InstanceMng.instance.GetDesc (380001);
        labelWantFind.text = InstanceMng.instance.GetDesc (380003);
        labelBeginFind.text = InstanceMng.instance.GetDesc (380004);
        labelChose.text = InstanceMng.instance.GetDesc (380008);
        labelRelaxBuy.text = InstanceMng.instance.GetDesc (380009);
        labelServiceTime.text  = InstanceMng.instance.GetDesc (380010);
        labelServiceTime01.text  = InstanceMng.instance.GetDesc (380010);
        labelWait.text  = InstanceMng.instance.GetDesc (380011);
        labelRest.text = InstanceMng.instance.GetDesc (380012);

    }



    //=========================================================================

    /// <summary>
    /// 更新时长菜单和时长
    /// </summary>
    public void EnterFind()
    {
        mEnterData = InstanceMng.instance.GetLogicModule<IBuyer>().enterData ;
        if (toggleLevels [0].value)
        {
            SelectLevelType ();
        }
        else
        {
            toggleLevels [0].value = true;
        }
        // An end time of 0 with uses left means a count-based service, so the count is shown and
        // the clock icon is hidden.
        if (mEnterData.endTime == 0 && mEnterData.leftCount != 0)
        {
            labelTime.text = string.Format(InstanceMng.instance.GetDesc(380007),mEnterData.leftCount);
            objClock.SetActive(false);
        }
        else
        {
            objClock.SetActive (true);
            long leftTime = mEnterData.endTime - LogicTime.curTime.AsLong ();
            long leftSeconds = leftTime / 1000;
            // Expired time shows zeros; a day or more shows days and hours; less than a day shows
            // hours and minutes, e.g. 5,400,000 ms gives 1 h 30 min.
            if (leftTime <= 0)
            {
                labelTime.text = (string.Format (InstanceMng.instance.GetDesc (380014), 0, 0));
            }
            else if (leftSeconds / 86400 != 0)
            {
                labelTime.text = (string.Format (InstanceMng.instance.GetDesc (380005), leftSeconds / 86400, (leftSeconds / 3600) % 24));
            }
            else
            {
                labelTime.text = (string.Format (InstanceMng.instance.GetDesc (380014), (leftSeconds / 3600) % 24, (leftSeconds % 3600) / 60));
            }
        }
    }

    private void EnterResult()
    {
        mResultData = InstanceMng.instance.GetLogicModule<IBuyer>().resultData;

        // Same count-or-time display as EnterFind, written to labelTime01 without the clock icon,
        // followed by a rebuild of the result list.
        if (mResultData.endTime == 0 && mResultData.leftCount != 0)
        {
            labelTime01.text = (string.Format (InstanceMng.instance.GetDesc (380007), mResultData.leftCount));
        }
        else
        {
            long leftTime = mResultData.endTime - LogicTime.curTime.AsLong ();
            long leftSeconds = leftTime / 1000;
            if (leftTime <= 0)
            {
                labelTime01.text = (string.Format (InstanceMng.instance.GetDesc (380014), 0, 0));
            }
            else if (leftSeconds / 86400 != 0)
            {
                labelTime01.text = (string.Format (InstanceMng.instance.GetDesc (380005), leftSeconds / 86400, (leftSeconds / 3600) % 24));
            }
            else
            {
                labelTime01.text = (string.Format (InstanceMng.instance.GetDesc (380014), (leftSeconds / 3600) % 24, (leftSeconds % 3600) / 60));
            }
        }
        UpdataResultList ();
    }

    public void EnterRelax()
    {
        mNextTime = InstanceMng.instance.GetLogicModule<IBuyer>().nextTime;
        long leftTime = mNextTime - LogicTime.curTime.AsLong ();
        // Adding 60 s before splitting bumps the shown minutes by one: 30 s left gives 90 s, shown
        // as 0 h 1 min rather than 0 h 0 min; 3,630 s gives 3,690 s, shown as 1 h 1 min.
        long leftSecondsRoundedUp = leftTime/1000 + 60;
        labelWaitTime.text = string.Format(InstanceMng.instance.GetDesc(380006), (leftSecondsRoundedUp/3600)%24,(leftSecondsRoundedUp%3600)/60);
    }

    /// <summary>
    /// 选择类型时
    /// </summary>
    public void SelectLevelType()
    {
        // Only the first toggle found on is used; ClosePropList runs before each assignment, which
        // resets mBuyType so the setter reloads even for the same band.
        if (toggleLevels[0].value == true)
        {
            ClosePropList ();
            UnSelectProp ();
            buyType = BuyType.BT_lv15;
        }
        else if (toggleLevels[1].value == true)
        {
            ClosePropList ();
            UnSelectProp ();
            buyType = BuyType.BT_lv30;
        }
        else if (toggleLevels[2].value == true)
        {
            ClosePropList ();
            UnSelectProp ();
            buyType = BuyType.BT_lv45;
        }
        else if (toggleLevels[3].value == true)
        {
            ClosePropList ();
            UnSelectProp ();
            buyType = BuyType.BT_lv80;
        }
    }

    public void OnClickFind()
    {
        mEnterData = InstanceMng.instance.GetLogicModule<IBuyer>().enterData ;
        long leftTime = mEnterData.endTime - LogicTime.curTime.AsLong ();
        // Refuses to send a choice when the time has run out and no uses remain, clearing the
        // selection and showing a message instead.
        if (leftTime < 0 && mEnterData.leftCount == 0)
        {
            UnSelectProp ();
            PopupMsg.Show(InstanceMng.instance.GetDesc(380013));
            return;
        }

        // PropId holds the last ticked prop; UnSelectProp does not reset it.
        InstanceMng.instance.GetLogicModule<IBuyer>().Choose(PropId, new LogicCallback(OnFind));
    }

    void OnFind(int statusCode)
    {
        // Status 0 closes the panel and sets tomLeave; status 3 shows the same message used for an
        // expired service; any other code is ignored.
        switch( statusCode )
        {
            case 0:
            {
                InstanceMng.instance.uiMng.PopState();
                InstanceMng.instance.uiInfo.tomLeave = true;

                break;
            }
            case 3:
            {
                PopupMsg.Show(InstanceMng.instance.GetDesc(380013));
                break;
            }
        }
    }

    public void OnClickGiveUp()
    {
        InstanceMng.instance.GetLogicModule<IBuyer>().Giveup(new LogicCallback(OnGiveUp));
    }

    void OnGiveUp(int statusCode)
    {
        // Status 0 closes the panel and 3 shows a message; other codes change nothing.
        switch( statusCode )
        {
            case 0:
            {
                InstanceMng.instance.uiMng.PopState();
                break;
            }
            case 3:
            {
                PopupMsg.Show(InstanceMng.instance.GetDesc(380013));
                break;
            }
        }
    }

    //选勾
    public void SelectProp(BuyPropItem item)
    {
        // Clicking the ticked item again is ignored; otherwise the old tick is removed before the
        // new one is set.
        if (mSelectProp ==  item) { return ; }
        if ( mSelectProp != null ) { mSelectProp.SetSelected(false); }
        mSelectProp = item;
        mSelectProp.SetSelected(true);
        btnFind.isEnabled = true;

        var prop = mSelectProp.data ;
        labelPropName.text = GameTool.GetStringByLanguage (prop.name);

        // The icon loads through a callback and is assigned only if the result is a Texture, so a
        // failed load leaves the previous icon.
        InstanceMng.instance.resLoader.GetUITex(prop.icon, new ResCallback ((string path,object obj,object param)=>{
            Texture tex =  obj as Texture;
            if( tex != null )
            {
                TexIcon.mainTexture = tex;
            }
            }),null,String.Empty);

        PropId = prop.id;
    }

    void UnSelectProp()
    {
        if (mSelectProp != null)
        {
            mSelectProp.SetSelected(false);
            mSelectProp = null;
        }
        // Clears the name and icon and disables the find button even when nothing was ticked.
        TexIcon.mainTexture = null;
        labelPropName.text = string.Empty;
        btnFind.isEnabled = false;
    }

    //=========================================================================
    void ClearList()
    {
        CloseTypeList();
        ClosePropList();
        CloseResultList();
    }

    void CloseTypeList()
    {
        // Hiding keeps the objects in the pool; clearing their data leaves no stale entries once
        // they are shown again.
        if (mTypeItems.Count != 0)
        {
            for (int i = 0 ; i < mTypeItems.Count ; i++)
            {
                var v = mTypeItems[i];
                v.SetData(null);
                v.gameObject.SetActive(false);
            }
        }
    }

    void ClosePropList()
    {
        // Reset here so the buyType setter's change check passes on the next band assignment.
        mBuyType = BuyType.BT_NULL;
        if (mPropItems.Count != 0)
        {
            for (int i = 0 ; i < mPropItems.Count ; i++)
            {
                var v = mPropItems[i];
                v.SetData(null);
                v.gameObject.SetActive(false);
            }
        }
    }




    void CloseResultList()
    {
        if (mResultItems.Count != 0)
        {
            for (int i = 0 ; i < mResultItems.Count ; i++)
            {
                var v = mResultItems[i];
                v.SetData(null);
                v.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Copies the result data into a new list of CommonData so callers do not work on
    /// mResultData.datas itself.
    /// </summary>
    List<CommonData> GetCommonDataItems()
    {
        var items = new List<CommonData>();
        var datas = mResultData.datas;
        for (int i = 0; i < datas.Count; i++)
        {
            items.Add(datas[i]);
        }
        return items;
    }

    public void UpdataResultList()
    {
        var items = GetCommonDataItems();
        // Reuses pooled items by index, creating and initialising new ones when the data
        // outnumbers the pool; names get a three-digit index such as BuyResultItem007.
        for (int i = 0; i < items.Count; i++)
        {
            BuyResultItem comp = null;
            if (i < mResultItems.Count)
            {
                comp = mResultItems[i];
                comp.gameObject.SetActive(true);
            }
            else
            {
                var go = GameTool.Inst(pfBuyResultItem, grideResultItem.transform);
                comp = go.GetComponent<BuyResultItem>();
                comp.name = string.Format("BuyResultItem{0:000}", i);
                comp.Init (this);
                mResultItems.Add(comp);
            }
            comp.SetData(items[i]);
        }
        for (int i = mResultItems.Count; i < items.Count; i++)
        {
            mResultItems[i].gameObject.SetActive(false);
        }
        // Asks the grid to lay out again and scrolls the view back to its start, then frees assets
        // no longer referenced.
        grideResultItem.repositionNow = true;
        svResult.ResetPosition();

        Resources.UnloadUnusedAssets();
    }

    List<Prop> GetItems(int minLevel = 0, int maxLevel = int.MaxValue)
    {
        var defs = InstanceMng.instance.GetLogicModule<IProp>().jewelDefs;
        List<Prop> temps = new List<Prop>();

        for (int i = 0; i < defs.Count; i++)
        {
            Prop prop = defs[i];
            // Null definitions are skipped; both level bounds are inclusive, so the defaults keep
            // every prop of level 0 or more.
            if( prop != null && prop.level >= minLevel && prop.level <= maxLevel )
            {
                temps.Add(prop);
            }
        }
        return temps;
    }


    public void UpdataPropList(int minLevel = 0, int maxLevel = int.MaxValue)
    {
        var items = GetItems(minLevel,maxLevel);
        // Orders by level, then by id, so props of equal level keep a fixed order between
        // refreshes.
        items.Sort((Prop x, Prop y) =>
        {
            int diff = x.level.CompareTo(y.level);
            return diff != 0 ? diff : x.id.CompareTo(y.id);
        });
	
        for (int i = 0 ; i < items.Count ; i++)
        {
            BuyPropItem comp = null;
            if (i < mPropItems.Count)
            {
                comp = mPropItems[i];
                comp.gameObject.SetActive(true);
            }
            else
            {
                var go = GameTool.Inst(pfBuyPropItem , gridPropItem.transform);
                comp = go.GetComponent<BuyPropItem>();
                comp.name = string.Format("BuyPropItem{0:000}", i);
                comp.Init(this);
                mPropItems.Add(comp);
            }
            comp.SetData(items[i]);
        }
        for (int i = mPropItems.Count ; i < items.Count ; i++)
        {
            mPropItems[i].gameObject.SetActive(false);
        }
        gridPropItem.repositionNow = true;
        svProp.ResetPosition();

        Resources.UnloadUnusedAssets();
    }

    System.Collections.IEnumerator RestrictScrollView()
    {
        yield return null;
        // Waits one frame, then scrolls down by whole cells to the first prop whose animalDefId is
        // 4, e.g. index 3 moves by three cell heights.
        for (int i = 0; i < mPropItems.Count; i++)
        {
            BuyPropItem item = mPropItems[i];
            if (item.data.animalDefId == 4)
            {
                svProp.MoveRelative(new Vector3(0f, gridPropItem.cellHeight * i, 0f));
                break;
            }
        }
    }

    public void SelectGuideProp()
    {
        // Same scroll as RestrictScrollView but done at once: it stops at the first matching prop
        // and does nothing if none matches.
        for (int i = 0; i < mPropItems.Count; i++)
        {
            BuyPropItem item = mPropItems[i];
            if (item.data.animalDefId == 4)
            {
                svProp.MoveRelative(new Vector3(0f, gridPropItem.cellHeight * i, 0f));
                break;
            }
        }
    }

    //============
    List<Hunter> GetHunterItems()
    {
        var items = new List<Hunter>();

        var datas = InstanceMng.instance.GetLogicModule<IBuyer>().hunterData ;
        for (int i = 0; i < datas.Count; i++)
        {
            // Only hunter entries of the day or time type are listed; all other types are left
            // out.
            if (datas[i].type == Hunter.TYPE_DAY || datas[i].type == Hunter.TYPE_TIME)
            {
                items.Add(datas[i]);
            }
        }

        return items;
    }

    public void UpdateBuyTypeList()
    {
        var items = GetHunterItems();

        // Sorts by type ascending, then by value descending, so within a type the largest value
        // comes first.
        items.Sort((Hunter x,Hunter y)=>{
            int diff = x.type.CompareTo(y.type);
            return diff != 0 ? diff : y.value.CompareTo(x.value);
        });

        // Same pooling as the other lists: reuse items by index, instantiate more only when
        // needed, then lay out, reset the scroll and unload unused assets.
        for (int i = 0 ; i < items.Count ; i++)
        {
            BuyTypeItem comp = null;
            if (i < mTypeItems.Count)
            {
                comp = mTypeItems[i];
                comp.gameObject.SetActive(true);
            }
            else
            {
                var go = GameTool.Inst(pfBuyTypeItem, gridBuyItem.transform);
                comp = go.GetComponent<BuyTypeItem>();
                comp.name = string.Format("BuyTypeItem{0:000}", i);
                comp.Init(this);
                mTypeItems.Add(comp);
            }
            comp.SetData(items[i]);
        }
        for (int i = mTypeItems.Count ; i < items.Count ; i++)
        {
            mTypeItems[i].gameObject.SetActive(false);
        }
        gridBuyItem.repositionNow = true;
        svBuyProp.ResetPosition();

        Resources.UnloadUnusedAssets();
    }
}
