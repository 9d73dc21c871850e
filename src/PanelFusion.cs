/*
 * Drives the fusion screen, where three props of one kind are combined over a timed process. In
 * the empty state the player fills three slots from a picker filtered by prop type and level band.
 * Once all three are set, Prepare fetches time and cost, and OnClickFusion starts the fusion. In
 * the process state, Update refreshes the countdown, bar and expedite cost at a throttled rate and
 * asks for the result when time runs out. The state, propType and levelIndex setters act only on a
 * change, rerunning UpdateState or rebuilding the prop list, and CheckResult shows the last result
 * in a popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelFusion : PanelLogic
{
    /// <summary>
    /// FS_NULL also acts as a pause while a result request is pending, so Update stops polling.
    /// </summary>
    public enum FusionState
    {
        FS_NULL,
        FS_EMPTY,
        FS_PROCESS,
    }

    [System.Serializable]
    public class FusionProp
    {
        public UIButton btnProp;
        public UIPropIcon texProp;
        public UILabel labelProp;
        public GameObject objOther;
    }

    public GameObject pfFusionPropItem;
    public FusionProp[] fusionProps;
    public GameObject objBtnOut;
    public GameObject objBtnIn;
    public TweenPosition tpLimited;
    public UITexture texLimited0;
    public UITexture texLimited1;
    public TweenAlpha taCommon;
    public UISprite spriteRandom;
    public UITexture texAnimal;
    public GameObject objEmpty;
    public UILabel labelEmptyTime;
    public UILabel labelEmptyCost;
    public UIButton btnFusion;
    public GameObject objProcess;
    public UILabel labelProcessTime;
    public UISlider sliderProcess;
    public UILabel labelProcessCost;
    public GameObject objSelectProp;
    public BoxCollider2D colliderJewel;
    public BoxCollider2D colliderCrown;
    public UIToggle toggleJewel;
    public UIToggle toggleCrown;
    public UIToggle[] toggleLevels;
    public UILabel[] labelLevels;
    public UIScrollView svProp;
    public UIGrid gridProp;
    public GameObject objDraw;
    public UITexture texCommon;
    public GameObject objDrawShare;
    public UILabel labelTitle;
    public UILabel labelEmpty;
    public UILabel labelFusion;
    public UILabel labelProcess;
    public UILabel labelExpedite;
    public UILabel labelDrawTop;
    public UILabel labelDraw;
    public UILabel labelDrawShare;
    public UILabel labelJewel;
    public UILabel labelCrown;
    public GameObject objBottle;

    /// <summary>
    /// Only the state setter reruns the enter methods; writing mState directly changes behaviour
    /// without touching the widgets.
    /// </summary>
    private FusionState mState;
    private FusionData mFusionData;
    /// <summary>
    /// Index into the record's animals, cycled by OnChangeOut; the value equal to animals.Count
    /// stands for the random sprite.
    /// </summary>
    private int mOutIndex;
    private int mPropType = Prop.TYPE_NULL;
    /// <summary>
    /// -1 means no level band is chosen, and UpdateProp builds nothing until both this and the type
    /// are set.
    /// </summary>
    private int mLevelIndex = -1;
    private List<FusionPropItem> mItems = new List<FusionPropItem>();
    private int mSelectPropIndex = -1;
    /// <summary>
    /// Type of the props already chosen. It locks the picker to that type so all three slots match.
    /// </summary>
    private int mSelectPropType = Prop.TYPE_NULL;
    /// <summary>
    /// Prop ids for the three slots, with 0 meaning empty. All three must be nonzero before Prepare
    /// or CreateFusion is called.
    /// </summary>
    private long[] mSelectProps = new long[3];

    // 用于在控制Update帧率 表达时间信息
    private int mDeltaTime = 0;

    /// <summary>
    /// The setter ignores repeated values, so assigning the current state does not rerun EnterEmpty
    /// or EnterProcess.
    /// </summary>
    private FusionState state
    {
        set
        {
            if (mState != value)
            {
                mState = value;
                UpdateState();
            }
        }
    }

    /// <summary>
    /// Changing either the type or the level band rebuilds the picker list through UpdateProp.
    /// </summary>
    private int propType
    {
        set
        {
            if (mPropType != value)
            {
                mPropType = value;
                UpdateProp();
            }
        }
    }

    private int levelIndex
    {
        set
        {
            if (mLevelIndex != value)
            {
                mLevelIndex = value;
                UpdateProp();
            }
        }
    }

    public void OnClickShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_FUSION;
        PopupMng.Show(UIState.SHARE);
    }

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickCloseDraw()
    {
        objDraw.SetActive(false);
    }

    /// <summary>
    /// Slides the limited-prop panel out and hides the bottle; OnClickIn plays the tween back and
    /// restores both.
    /// </summary>
    public void OnClickOut()
    {
        objBtnOut.SetActive(false);
        tpLimited.PlayForward();
        objBottle.SetActive(false);
    }

    public void OnClickIn()
    {
        objBtnOut.SetActive(true);
        tpLimited.PlayReverse();
        objBottle.SetActive(true);
    }

    public void OnClickFusion()
    {
        // Does nothing until every slot holds a prop. The money check uses the cost last returned
        // by Prepare.
        if (mSelectProps[0] != 0L && mSelectProps[1] != 0L && mSelectProps[2] != 0L)
        {
            FusionTipData fusionTipData = InstanceMng.instance.GetLogicModule<IFusion>().fusionTipData;
            if (fusionTipData.money <= User.mainUser.moneyValue)
            {
                InstanceMng.instance.GetLogicModule<IFusion>().CreateFusion(mSelectProps[0], mSelectProps[1], mSelectProps[2], OnCreateFusion);
            }
            else
            {
                PopupMng.Show(UIState.NO_MONEY);
            }
        }
    }

    /// <summary>
    /// On success the setter switches to the process view; status codes other than missing money
    /// are ignored.
    /// </summary>
    void OnCreateFusion(int statusCode)
    {
        switch (statusCode)
        {
            case 0:
                state = FusionState.FS_PROCESS;
                break;
            case StatusCode.NOT_ENOUGH_MONEY:
                PopupMng.Show(UIState.NO_MONEY);
                break;
        }
    }

    public void OnClickExpedite()
    {
        // The cost is one diamond per started 15 minutes (900,000 ms) left. For example, 20
        // minutes left gives 1.33, which rounds up to 2.
        long remainTime = mFusionData.record.endTime - LogicTime.curTime.AsLong();
        double remainTimeD = remainTime * 1.0 / (15 * 1000 * 60);
        int diamond = (int)System.Math.Ceiling(remainTimeD);
        PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), diamond), delegate(object obj)
        {
            // The balance is checked again when the confirm callback runs, using the cost computed
            // when the dialog opened.
            if (User.mainUser.diamondValue >= diamond)
            {
                InstanceMng.instance.GetLogicModule<IFusion>().Expdite(OnExpedite);
            }
            else
            {
                PopupMng.Show(UIState.RECHARGE);
            }
        }, null, null, null, PopupMsgBox.DefaultPriority);
    }

    void OnExpedite(int statusCode)
    {
        switch (statusCode)
        {
            // Expediting finishes at once, so the view resets to empty and the result popup is
            // checked.
            case 0:
                state = FusionState.FS_EMPTY;
                CheckResult();
                break;
            case StatusCode.NOT_ENOUGH_DIAMOND:
                PopupMng.Show(UIState.RECHARGE);
                break;
        }
    }

    public void OnClickOpenProp(GameObject obj)
    {
        for (int i = 0; i < fusionProps.Length; ++i)
        {
            FusionProp prop = fusionProps[i];
            if (prop.objOther == obj)
            {
                mSelectPropIndex = i;
                EnterSelectProp();
            }
        }
    }

    /// <summary>
    /// The fields are reset without their setters so that the next assignment in EnterSelectProp
    /// counts as a change and rebuilds the list.
    /// </summary>
    public void OnClickCloseProp()
    {
        objSelectProp.SetActive(false);
        mPropType = Prop.TYPE_NULL;
        mLevelIndex = -1;
    }

    public void SelectPropType()
    {
        // Only the first toggle found on is used; if neither is on, nothing changes.
        if (toggleJewel.value)
        {
            propType = Prop.TYPE_JEWEL;
        }
        else if (toggleCrown.value)
        {
            propType = Prop.TYPE_CROWM;
        }
    }

    public void SelectLevelType()
    {
        // Maps the first active level toggle to its band index; six bands at most have toggles
        // here.
        if (toggleLevels[0].value)
        {
            levelIndex = 0;

        }
        else if (toggleLevels[1].value)
        {
            levelIndex = 1;
        }
        else if (toggleLevels[2].value)
        {
            levelIndex = 2;
        }
        else if (toggleLevels[3].value)
        {
            levelIndex = 3;
        }
        else if (toggleLevels[4].value)
        {
            levelIndex = 4;
        }
        else if (toggleLevels[5].value)
        {
            levelIndex = 5;
        }
    }

    /// <summary>
    /// Returns the count left after what the filled slots will consume. With 10 owned, the same
    /// jewel in two slots and a jewel requirement of 3, it returns 10 - 2 * 3 = 4. Crowns use
    /// countC instead of count.
    /// </summary>
    public int GetPropCount(UserProp userProp)
    {
        int count = 0;
        for (int i = 0; i < mSelectProps.Length; ++i)
        {
            if (userProp.prop.id == mSelectProps[i])
            {
                count++;
            }
        }

        return userProp.count - count * (userProp.prop.type == Prop.TYPE_JEWEL ? mFusionData.count : mFusionData.countC);
    }

    public void SelectProp(FusionPropItem item)
    {
        // Closing first hides the picker and clears the filter fields before the slot is filled.
        OnClickCloseProp();
        FusionProp prop = fusionProps[mSelectPropIndex];
        prop.texProp.SetIcon(item.data.prop.icon, item.data.prop.type);
        prop.labelProp.text = string.Format("X{0}", item.data.prop.type == Prop.TYPE_JEWEL ? mFusionData.count : mFusionData.countC);
        mSelectProps[mSelectPropIndex] = item.data.prop.id;
        mSelectPropType = item.data.prop.type;
        // Once all three slots are set, this triggers Prepare, whose callback OnPrepare enables
        // the fusion button.
        CheckSelectAllProp();
    }

    public void OnChangeOut()
    {
        // Skipped before data is loaded or while the panel is hidden.
        if (mFusionData == null || !gameObject.activeInHierarchy)
        {
            return;
        }

        // Steps through every animal, then one extra index for the random sprite. With 2 animals
        // the order is 0, 1, 2, 0.
        mOutIndex = mOutIndex + 1;
        if (mOutIndex >= mFusionData.record.animals.Count + 1)
        {
            mOutIndex = 0;
        }

        UpdateTex();
        taCommon.ResetToBeginning();
        taCommon.PlayForward();
    }

    void Awake()
    {
        // The fusion data is fetched once here and reused by every later method.
        mFusionData = InstanceMng.instance.GetLogicModule<IFusion>().fusionData;
        objSelectProp.SetActive(false);
        objDraw.SetActive(false);

        // -------------------------------------------------
        // 初始化文案数据
        labelTitle.text = InstanceMng.instance.GetDesc(360001);
        labelEmpty.text = InstanceMng.instance.GetDesc(360002);
        labelFusion.text = InstanceMng.instance.GetDesc(360003);
        labelProcess.text = InstanceMng.instance.GetDesc(360004);
        labelExpedite.text = InstanceMng.instance.GetDesc(10006);
        labelDrawTop.text = InstanceMng.instance.GetDesc(360005);
        labelDraw.text = InstanceMng.instance.GetDesc(11015);
        labelDrawShare.text = InstanceMng.instance.GetDesc(40019);
        labelJewel.text = InstanceMng.instance.GetDesc(220006);
        labelCrown.text = InstanceMng.instance.GetDesc(220008);
        // -------------------------------------------------
    }

    /// <summary>
    /// Each open reloads the static textures and labels, derives the state from the server record,
    /// and checks for a pending result.
    /// </summary>
    protected override void OnOpen()
    {
        UpdateInfo();
    }

    protected override void OnClose()
    {
    }

    void Update()
    {
        if (mState != FusionState.FS_PROCESS)
        {
            return;
        }

        // Elapsed milliseconds are summed so that UpdateDynamic runs once per DELTA_TIME_THRESHOLD
        // ms rather than every frame.
        mDeltaTime += (int)(Time.deltaTime * 1000f);
        if (mDeltaTime < LogicTime.DELTA_TIME_THRESHOLD)
        {
            return;
        }

        mDeltaTime = 0;
        UpdateDynamic();
    }

    void UpdateDynamic()
    {
        if (mState != FusionState.FS_PROCESS)
        {
            return;
        }

        // Times are in milliseconds, and allTime is the full span of the record.
        long remainTime = mFusionData.record.endTime - LogicTime.curTime.AsLong();
        long allTime = mFusionData.record.endTime - mFusionData.record.startTime;
        if (remainTime > 0)
        {
            // Seconds go through TimeSpan, so 3,725,000 ms left shows as 01:02:05. The bar fills
            // as time passes: 15,000 left of 60,000 gives 0.75.
            labelProcessTime.text = System.TimeSpan.FromSeconds(remainTime / 1000L).ToString();
            sliderProcess.value = 1.0f - remainTime * 1.0f / allTime;
            double remainTimeD = remainTime * 1.0 / (15 * 1000 * 60);
            labelProcessCost.text = ((int)System.Math.Ceiling(remainTimeD)).ToString();
        }
        else if (remainTime < -LogicTime.DELTA_TIME_FLOAT)
        {
            // Past the grace of DELTA_TIME_FLOAT the result is requested. mState is written
            // directly so Update stops polling without rerunning any enter method.
            mState = FusionState.FS_NULL;
            InstanceMng.instance.GetLogicModule<IFusion>().GetResult(OnGetResult);
        }
        else
        {
            // Inside the grace window the view holds at zero and a full bar while it waits.
            labelProcessTime.text = System.TimeSpan.FromSeconds(0).ToString();
            sliderProcess.value = 1.0f;
        }
    }

    /// <summary>
    /// Success goes through the setter, so the change from FS_NULL runs EnterEmpty. Failure writes
    /// FS_PROCESS back directly, so polling resumes and the request is retried on a later tick.
    /// </summary>
    void OnGetResult(int statusCode)
    {
        if (statusCode == 0)
        {
            state = FusionState.FS_EMPTY;
            CheckResult();
        }
        else
        {
            mState = FusionState.FS_PROCESS;
        }
    }

    void UpdateInfo()
    {
        UpdateStatic();
        // Because the setter ignores unchanged values, reopening in the same state as last time
        // does not rerun the enter method.
        state = mFusionData.record.state == FusionRecord.STATE_NULL ? FusionState.FS_EMPTY : FusionState.FS_PROCESS;
        CheckResult();
    }

    void UpdateStatic()
    {
        // Both textures load asynchronously, and the null checks skip the assignment if the widget
        // no longer exists when the load completes.
        InstanceMng.instance.resLoader.GetUITex(mFusionData.icons, delegate (string path, object obj, object param)
        {
            Texture tex = obj as Texture;
            if (tex != null && texLimited0 != null)
            {
                texLimited0.mainTexture = tex;
            }
        }, null, mFusionData.md5);
        InstanceMng.instance.resLoader.GetUITex(mFusionData.iconsC, delegate (string path, object obj, object param)
        {
            Texture tex = obj as Texture;
            if (tex != null && texLimited1 != null)
            {
                texLimited1.mainTexture = tex;
            }
        }, null, mFusionData.md5C);
        // levels holds the upper bound of each band, and band i starts one above the previous
        // bound, so [10, 20] gives lv.1-10 and lv.11-20. Labels beyond the list stay unset.
        for (int i = 0; i < labelLevels.Length && i < mFusionData.levels.Count; ++i)
        {
            labelLevels[i].text = string.Format("lv.{0}-{1}", i == 0 ? 1 : mFusionData.levels[i - 1] + 1, mFusionData.levels[i]);
        }
    }

    void UpdateState()
    {
        switch (mState)
        {
            case FusionState.FS_EMPTY:
                EnterEmpty();
                break;
            case FusionState.FS_PROCESS:
                EnterProcess();
                break;
        }
    }

    /// <summary>
    /// Resets the slots to empty placeholders and clears the selections and the type lock. It also
    /// puts the random sprite back at full alpha with the tween stopped. The fusion button stays
    /// disabled until OnPrepare.
    /// </summary>
    void EnterEmpty()
    {
        objEmpty.SetActive(true);
        objProcess.SetActive(false);
        for (int i = 0; i < fusionProps.Length; ++i)
        {
            FusionProp prop = fusionProps[i];
            prop.btnProp.isEnabled = true;
            prop.texProp.gameObject.SetActive(false);
            prop.objOther.SetActive(true);
        }
        mSelectPropType = Prop.TYPE_NULL;
        mSelectProps[0] = 0L;
        mSelectProps[1] = 0L;
        mSelectProps[2] = 0L;
        taCommon.cachedRect = spriteRandom;
        // The tween is rewound only when amountPerDelta is positive, then disabled so the random
        // sprite stays still.
        if (taCommon.amountPerDelta > 0f)
        {
            taCommon.ResetToBeginning();
        }
        taCommon.enabled = false;
        spriteRandom.alpha = 1.0f;
        texAnimal.alpha = 0f;
        labelEmptyTime.text = System.TimeSpan.FromSeconds(0).ToString();
        btnFusion.isEnabled = false;
    }

    void EnterProcess()
    {
        objEmpty.SetActive(false);
        objProcess.SetActive(true);
        for (int i = 0; i < fusionProps.Length; ++i)
        {
            FusionProp prop = fusionProps[i];
            prop.btnProp.isEnabled = false;
            prop.texProp.gameObject.SetActive(true);
            prop.objOther.SetActive(false);

            // Slots show the record's props when present; slots beyond the record's list keep
            // their previous icon.
            if (i < mFusionData.record.props.Count)
            {
                Prop data = mFusionData.record.props[i];
                prop.texProp.SetIcon(data.icon, data.type);
                prop.labelProp.text = string.Format("X{0}", data.type == Prop.TYPE_JEWEL ? mFusionData.count : mFusionData.countC);
            }
        }

        // Starts the animal cycle from the first animal and draws the labels at once instead of
        // waiting for the first throttled tick.
        mOutIndex = 0;
        UpdateTex();
        taCommon.ResetToBeginning();
        taCommon.PlayForward();
        UpdateDynamic();
    }

    void UpdateTex()
    {
        // The index past the last animal, or any index when the list is empty, shows the random
        // sprite. The alpha tween is retargeted to whichever widget is visible.
        if (mOutIndex >= mFusionData.record.animals.Count)
        {
            spriteRandom.alpha = 1.0f;
            texAnimal.alpha = 0f;
            taCommon.cachedRect = spriteRandom;
        }
        else
        {
            spriteRandom.alpha = 0f;
            texAnimal.alpha = 1.0f;
            taCommon.cachedRect = texAnimal;
            AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mFusionData.record.animals[mOutIndex]);
            if (animalDef != null)
            {
                InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, delegate (string path, object obj, object param)
                {
                    Texture tex = obj as Texture;
                    if (tex != null && texAnimal != null)
                    {
                        texAnimal.mainTexture = tex;
                    }
                }, null, string.Empty);
            }
        }
    }

    void EnterSelectProp()
    {
        // The type colliders lock the picker. After a crown is chosen only the crown tab can be
        // clicked, and after a jewel only the jewel tab. Both stay open while no slot is filled.
        objSelectProp.SetActive(true);
        if (mSelectPropType == Prop.TYPE_CROWM)
        {
            // If the toggle is already on, the property is assigned directly. The fields were
            // reset on close, so this assignment is a change and rebuilds the list.
            if (toggleCrown.value)
            {
                propType = Prop.TYPE_CROWM;
            }
            else
            {
                toggleCrown.value = true;
            }
            colliderJewel.enabled = false;
            colliderCrown.enabled = true;
        }
        else
        {
            if (toggleJewel.value)
            {
                propType = Prop.TYPE_JEWEL;
            }
            else
            {
                toggleJewel.value = true;
            }
            colliderJewel.enabled = true;
            colliderCrown.enabled = mSelectPropType == Prop.TYPE_NULL;
        }

        // The level band restarts at the first band each time the picker opens.
        if (toggleLevels[0].value)
        {
            levelIndex = 0;
        }
        else
        {
            toggleLevels[0].value = true;
        }
    }

    void UpdateProp()
    {
        // Returns while the type is -1, no band is chosen, or the band index is past the level
        // list.
        if (mPropType == -1 || mLevelIndex == -1 || mLevelIndex >= mFusionData.levels.Count)
        {
            return;
        }

        List<UserProp> userProps = GetPropList();
        for (int i = 0; i < userProps.Count; ++i)
        {
            FusionPropItem item = null;
            // Existing items are reused and shown, and new ones are instantiated only when the
            // list grows; extra items are hidden below. Names get a three-digit index such as
            // FusionPropItem007.
            if (i < mItems.Count)
            {
                item = mItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject subItem = GameTool.Inst(pfFusionPropItem, gridProp.transform);
                item = subItem.GetComponent<FusionPropItem>();
                item.Init(this);
                item.name = string.Format("FusionPropItem{0:000}", i);
                mItems.Add(item);
            }
            item.SetData(userProps[i]);
        }

        for (int i = userProps.Count; i < mItems.Count; ++i)
        {
            mItems[i].gameObject.SetActive(false);
        }

        gridProp.repositionNow = true;
        svProp.ResetPosition();
    }

    List<UserProp> GetPropList()
    {
        // Uses the same banding as the level labels, so band 1 with levels [10, 20] covers levels
        // 11 to 20.
        int minLevel = mLevelIndex == 0 ? 1 : mFusionData.levels[mLevelIndex - 1] + 1;
        int maxLevel = mFusionData.levels[mLevelIndex];
        List<UserProp> props = new List<UserProp>();
        Dictionary<long, UserProp> userProps = InstanceMng.instance.GetLogicModule<IProp>().GetProps(Prop.TYPE_ALL);
        foreach (UserProp userProp in userProps.Values)
        {
            // Keeps only props the player owns, of the chosen type and inside the band; they are
            // then sorted by their position field.
            if (userProp.count > 0 && userProp.prop.type == mPropType && userProp.prop.level >= minLevel &&
                userProp.prop.level <= maxLevel)
            {
                props.Add(userProp);
            }
        }

        props.Sort((left, right) =>
        {
            return left.prop.position.CompareTo(right.prop.position);
        });
        return props;
    }

    void CheckSelectAllProp()
    {
        if (mSelectProps[0] != 0L && mSelectProps[1] != 0L && mSelectProps[2] != 0L)
        {
            InstanceMng.instance.GetLogicModule<IFusion>().Prepare(mSelectProps[0], mSelectProps[1], mSelectProps[2], OnPrepare);
        }
    }

    void OnPrepare()
    {
        FusionTipData fusionTipData = InstanceMng.instance.GetLogicModule<IFusion>().fusionTipData;
        // interval is in milliseconds and is shown through TimeSpan like the process countdown.
        labelEmptyTime.text = System.TimeSpan.FromSeconds(fusionTipData.interval / 1000L).ToString();
        labelEmptyCost.text = fusionTipData.money.ToString();
        btnFusion.isEnabled = true;
    }

    void CheckResult()
    {
        // A null or empty icon means there is no result to show. Otherwise the draw popup opens,
        // its share button is hidden if the share function is switched off, and the icon loads
        // asynchronously.
        string resultIcon = InstanceMng.instance.GetLogicModule<IFusion>().GetLastResult();
        if (string.IsNullOrEmpty(resultIcon))
        {
            return;
        }

        objDraw.SetActive(true);
        objDrawShare.SetActive(!InstanceMng.instance.GetLogicModule<ISystem>().CheckFunctionHidden(ServerConfig.FUNCTION_SHARE));
        InstanceMng.instance.resLoader.GetUITex(resultIcon, delegate (string path, object obj, object param)
        {
            Texture tex = obj as Texture;
            if (tex != null && texCommon != null)
            {
                texCommon.mainTexture = tex;
            }
        }, null, string.Empty);
    }
}
