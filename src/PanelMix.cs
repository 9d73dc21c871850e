/*
 * Drives the mixing screen, which lists mix rules under four tabs (ones the player can afford now,
 * jewel, crown and fragment) and runs a mix when an item asks for one. The active tab reaches the
 * list through SelectType, the mixType setter and EnterByType, which fills pooled item views from
 * GetRules. uiInfo.mixAnimalDefId is state shared with other screens: when it is set,
 * CheckAndEnter picks the tab and SetSelectAnimalPos scrolls to the rule that yields that animal,
 * then clears it. A prop selection opens a side panel that can unfreeze an owned animal or send
 * the player to where the animal is obtained.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelMix : PanelLogic
{
    /// <summary>
    /// MT_NULL is the default of mMixType, so the first tab chosen after the panel is created
    /// always counts as a change.
    /// </summary>
    public enum MixType
    {
        MT_NULL = 0,
        MT_ABLE = 1,
        MT_JEWEL = 2,
        MT_CROWN = 3,
        MT_FRAGMENT = 4,
    }

    public MixItem guideMixItem { get; private set; }
    /// <summary>
    /// Reads the first pooled common item directly, so it needs at least one item to have been
    /// built by EnterByType.
    /// </summary>
    public MixItem guideAbleMixItem { get { return mItems[0]; } }
    public GameObject pfMixItem;
    public GameObject pfFragmentMixItem;
    public Transform tfClose;

    public GameObject objCommon;
    public GameObject objFragment;

    public UIToggle toggleAble;
    public UIToggle toggleJewel;
    public UIToggle toggleCrown;
    public UIToggle toggleFragment;

    public UILabel labelCanCompound;
    public UILabel labelDiamondCompound;
    public UILabel labelFragmentCompound;
    public UILabel labelCrownCompound;
    public UILabel labelReturn;
    public UILabel labelSuccess;
    public UILabel labelEmpty;
    public UILabel labelAskBuy;

    public UIScrollView svItem;
    public UIGrid gridItem;
    public UIScrollView svItemFragment;
    public UIGrid gridItemFragment;
    
    public GameObject objDraw;
    public UILabel labelDraw;
    public UITexture texCommon;
    public GameObject objDrawShare;
    public UILabel labelDrawShare;

    public GameObject objPropFrom;
    public GameObject objBtn;
    public GameObject objBtnShare;
    public UILabel labelBtn;
    public UILabel labelDesc;
    public UITexture texAnimal;
    public GameObject objEmpty;

    private Animal mAnimal;
    private AnimalDef mAnimalDef;
    private Transform mTfProp;

    private MixType mMixType;
    /// <summary>
    /// Rebuilds the list only when the type really changes; assigning the current type again does
    /// nothing.
    /// </summary>
    private MixType mixType
    {
        set
        {
            if (mMixType != value)
            {
                mMixType = value;
                EnterByType(mMixType);
            }
        }
    }
    private FragmentMixItem mFragment;

    /// <summary>
    /// Pools of item views reused across tab switches and openings; they grow as needed and are
    /// never removed, only hidden.
    /// </summary>
    private List<MixItem> mItems = new List<MixItem>();
    private List<FragmentMixItem> mFragmentItems = new List<FragmentMixItem>();

    public void OnClickDrawShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_MIX;
        PopupMng.Show(UIState.SHARE);
    }
    
    public void OnClickPropShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_QUEST;
        PopupMng.Show(UIState.SHARE);
    }

    /// <summary>
    /// Only one prop is shown as selected: the previous one returns to normal scale and the new one
    /// is scaled to 1.2.
    /// </summary>
    public void SelectProp(Prop prop, Transform tfProp)
    {
        if (mTfProp)
        {
            mTfProp.localScale = Vector3.one;
        }
        mTfProp = tfProp;
        mTfProp.localScale = Vector3.one * 1.2f;

        objPropFrom.SetActive(true);
        objBtn.SetActive(true);
        bool isHidden = InstanceMng.instance.GetLogicModule<ISystem>().CheckFunctionHidden(ServerConfig.FUNCTION_SHARE);
        // Without sharing, the action button is centered; with it, the two buttons sit side by
        // side at -80 and +80.
        if(isHidden)
        {
            objBtnShare.SetActive(false);
            objBtn.transform.localPosition = Vector3.zero;
        }
        else
        {
            objBtnShare.SetActive(true);
            objBtn.transform.localPosition = new Vector3(-80, 0, 0);
        }
        objBtnShare.transform.localPosition = new Vector3(80, 0, 0);

        // The side panel has three states: animal not owned (button leads to where it is
        // obtained), owned and in storage (button unfreezes it), or owned and out, where the
        // action button is hidden and the share button is centered.
        mAnimal = InstanceMng.instance.GetLogicModule<IAnimal>().HasAnimal(prop.animalDefId);
        if (mAnimal == null)
        {
            labelBtn.text = InstanceMng.instance.GetDesc(50002);
            labelDesc.text = InstanceMng.instance.GetDesc(50004);
        }
        else if (mAnimal.state == Animal.STATE_STORE)
        {
            labelBtn.text = InstanceMng.instance.GetDesc(50001);
            labelDesc.text = InstanceMng.instance.GetDesc(50003);
        }
        else
        {
            objBtn.SetActive(false);
            objBtnShare.transform.localPosition = Vector3.zero;
            labelDesc.text = InstanceMng.instance.GetDesc(50005);
        }

        mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(prop.animalDefId);
        // The portrait loads asynchronously; the callback checks texAnimal because the panel may
        // be destroyed before the load finishes.
        InstanceMng.instance.resLoader.GetUITex(mAnimalDef.portrait,
            delegate(string path, object obj, object param)
            {
                Texture tex = obj as Texture;
                if (tex != null && texAnimal != null)
                {
                    texAnimal.mainTexture = tex;
                }
            }, null);
    }

    /// <summary>
    /// Uses mAnimal and mAnimalDef as set by the last SelectProp call.
    /// </summary>
    public void OnClickAnimal()
    {
        if (mAnimal == null)
        {
            switch (mAnimalDef.source)
            {
                // Mix sources stay on this screen: the target id is stored and CheckAndEnter
                // switches to its tab, after which the list scrolls to the matching rule.
                case AnimalDef.SOURCE_MIX:
                case AnimalDef.SOURCE_MIX_JEWEL:
                case AnimalDef.SOURCE_MIX_LIMIT:
                    objPropFrom.SetActive(false);
                    InstanceMng.instance.uiInfo.mixAnimalDefId = mAnimalDef.id;
                    CheckAndEnter();
                    break;
                case AnimalDef.SOURCE_MARKET:
                case AnimalDef.SOURCE_MARKET_DIAMOND:
                case AnimalDef.SOURCE_DIAMOND_TWO:
                    InstanceMng.instance.uiInfo.marketAnimalDefId = mAnimalDef.id;
                    InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_ANIMAL;
                    InstanceMng.instance.uiMng.SetState(UIState.MARKET);
                    break;
                case AnimalDef.SOURCE_ACTIVITY:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ACTIVITY);
                    break;
                case AnimalDef.SOURCE_CHEST:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.CHEST);
                    break;
                case AnimalDef.SOURCE_CATEGORY:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.BOOK);
                    break;
                case AnimalDef.SOURCE_FUSION:
                case AnimalDef.SOURCE_FUSION_LIMIT:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.FUSION);
                    break;
                case AnimalDef.SOURCE_SHIPPING:
                    InstanceMng.instance.uiInfo.shippingUserId = User.mainUser.id;
                    InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.SHIPPING);
                    break;
                case AnimalDef.SOURCE_INVITATION:
                    InstanceMng.instance.uiMng.SetStateWithCheck(UIState.ISLAND);
                    // A source not listed here leaves the click with no effect.
                    break;
            }
        }
        else
        {
            Island island = InstanceMng.instance.GetLogicModule<IIsland>().island;
            int privilegeLevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
            // Room is the island's capacity plus the privilege bonus; for example capacity 10 with
            // bonus 2 allows an unfreeze while fewer than 12 animals graze, and at 12 the alert is
            // shown instead.
            int increment = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_ISLAND_FREE_ROOM, privilegeLevel);
            int capacity = island.capacity + increment;
            if (island.grazeCountVaule < capacity)
            {
                InstanceMng.instance.GetLogicModule<IAnimal>().Unfreeze(mAnimal.id,
                    delegate(int statusCode) { OnUnfreeze(statusCode); });
            }
            else
            {
                PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004), 
                InstanceMng.instance.GetDesc(50006), PopupMsgBox.DefaultPriority);
            }
        }
    }

    /// <summary>
    /// Only a zero status, taken as success, closes the side panel; on other codes it stays open.
    /// </summary>
    void OnUnfreeze(int statusCode)
    {
        if (statusCode == 0)
        {
            OnClickEmety();
        }
    }

    /// <summary>
    /// Clears the prop selection and hides the side panel; the mix, unfreeze and close paths all
    /// reuse it.
    /// </summary>
    public void OnClickEmety()
    {
        if (mTfProp)
        {
            mTfProp.localScale = Vector3.one;
            mTfProp = null;
        }
        objPropFrom.SetActive(false);
    }

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickClose()
    {
        // Drops the result texture reference before hiding the result popup.
        texCommon.mainTexture = null;
        objDraw.SetActive(false);
    }

    public void OnClickStore()
    {
        InstanceMng.instance.uiMng.SetState(UIState.STORE);
    }

    public void SendMix(long id)
    {
        // The prop selection is cleared before the request so the side panel does not stay open
        // over the result.
        OnClickEmety();
        InstanceMng.instance.GetLogicModule<IMix>().Mix(id,
            delegate(int statusCode, string name, string icon) { OnMix(statusCode, name, icon); });
    }

    private void OnMix(int statusCode, string name, string icon)
    {
        if (statusCode == 0)
        {
            // A successful mix changes prop counts, so each visible item refreshes whether it can
            // still be mixed; hidden pooled items are skipped.
            for(int i=0; i<mItems.Count; i++)
            {
                MixItem item = mItems[i];
                if (item.IsActive())
                {
                    item.UpdateAble();
                }
            }
            ShowDraw(name, icon);
        }
    }

    public void SendFragmentMix(FragmentMixItem item)
    {
        // The item is kept so the reply can refresh it; on failure it is left set until the next
        // fragment mix replaces it.
        mFragment = item;
        InstanceMng.instance.GetLogicModule<IMix>().Mix(mFragment.data.id,
            delegate(int statusCode, string name, string icon) { OnFragmentMix(statusCode, name, icon); });
    }

    private void OnFragmentMix(int statusCode, string name, string icon)
    {
        if (statusCode == 0)
        {
            mFragment.UpdateAble();
            mFragment = null;
            ShowDraw(name, icon);
        }
    }

    /// <summary>
    /// With no target animal and at least one affordable rule, the panel opens on the affordable
    /// tab; otherwise CheckAndEnter chooses jewel or crown.
    /// </summary>
    protected override void OnOpen()
    {
        bool toggle = false;

        if (InstanceMng.instance.uiInfo.mixAnimalDefId == 0)
        {
            List<PropMixRule> rules = GetRules(MixType.MT_ABLE);
            if (rules.Count > 0)
            {
                toggle = true;
                // If the toggle is already on, SelectType runs directly, since setting it on again
                // would change nothing; otherwise the toggle is switched on instead.
                if (toggleAble.value)
                {
                    SelectType();
                }
                else
                {
                    toggleAble.value = true;
                }
            }
        }

        if (!toggle)
        {
            CheckAndEnter();
        }
    }

    /// <summary>
    /// Empties and hides every pooled item and resets the shared target id so the next opening
    /// starts from its default tab.
    /// </summary>
    protected override void OnClose()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            MixItem item = mItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }

        for (int i = 0; i < mFragmentItems.Count; i++)
        {
            FragmentMixItem item = mFragmentItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }

        mAnimal = null;
        mAnimalDef = null;

        OnClickEmety();

        InstanceMng.instance.uiInfo.mixAnimalDefId = 0;
    }

    /// <summary>
    /// Fills the static label texts once, when the component is created.
    /// </summary>
    void Awake()
    {
        labelEmpty.text = InstanceMng.instance.GetDesc(60002);
        labelCanCompound.text = InstanceMng.instance.GetDesc(60003);
        labelDiamondCompound.text = InstanceMng.instance.GetDesc(60004);
        labelCrownCompound.text = InstanceMng.instance.GetDesc(60005);
        labelFragmentCompound.text = InstanceMng.instance.GetDesc(60006);
        labelReturn.text = InstanceMng.instance.GetDesc(60008);
        labelSuccess.text = InstanceMng.instance.GetDesc(60007);
        labelAskBuy.text = InstanceMng.instance.GetDesc(60011);
        labelDraw.text = InstanceMng.instance.GetDesc(11004);
        labelDrawShare.text = InstanceMng.instance.GetDesc(40019);
    }

    /// <summary>
    /// Defaults to the jewel tab and switches to crown when a rule whose outputs include the target
    /// animal has a crown prop as its first input.
    /// </summary>
    private void CheckAndEnter()
    {
        UIToggle toggle = toggleJewel;
        long animalDefId = InstanceMng.instance.uiInfo.mixAnimalDefId;
        List<PropMixRule> rules = InstanceMng.instance.GetLogicModule<IMix>().rules;
        for (int i = 0; i < rules.Count; i++)
        {
            PropMixRule rule = rules[i];
            for (int j = 0; j < rule.outputs.Count; j++)
            {
                PropMixOut output = rule.outputs[j];
                if (output.animalDefId == animalDefId)
                {
                    // The break leaves only the output loop, so later rules are still checked;
                    // once crown has been chosen a later match does not switch it back.
                    if (rule.inputs[0].prop.type == Prop.TYPE_CROWM)
                    {
                        toggle = toggleCrown;
                    }
                    break;
                }
            }
        }

        // Same pattern as OnOpen: an already active toggle needs a direct SelectType call.
        if (toggle.value)
        {
            SelectType();
        }
        else
        {
            toggle.value = true;
        }
    }

    /// <summary>
    /// Opens the result popup; its share part shows only when sharing is enabled, and the result
    /// icon loads asynchronously into texCommon.
    /// </summary>
    private void ShowDraw(string name, string icon)
    {
        objDraw.SetActive(true);
        objDrawShare.SetActive(!InstanceMng.instance.GetLogicModule<ISystem>().CheckFunctionHidden(ServerConfig.FUNCTION_SHARE));

        InstanceMng.instance.resLoader.GetUITex(icon,
            delegate(string path, object obj, object param)
            {
                Texture tex = obj as Texture;
                if (tex != null && texCommon != null)
                {
                    texCommon.mainTexture = tex;
                }
            }, null);
    }

    /// <summary>
    /// Maps the first active toggle, checked in order able, jewel, crown, fragment, to a mix type;
    /// with none active the type stays unchanged.
    /// </summary>
    public void SelectType()
    {
        if (toggleAble.value)
        {
            mixType = MixType.MT_ABLE;
        }
        else if (toggleJewel.value)
        {
            mixType = MixType.MT_JEWEL;
        }
        else if (toggleCrown.value)
        {
            mixType = MixType.MT_CROWN;
        }
        else if (toggleFragment.value)
        {
            mixType = MixType.MT_FRAGMENT;
        }
    }

    /// <summary>
    /// Fragment rules use their own list and item prefab; every other type fills the common list.
    /// </summary>
    private void EnterByType(MixType type)
    {
        objEmpty.SetActive(false);
        if (type == MixType.MT_FRAGMENT)
        {
            objCommon.SetActive(false);
            objFragment.SetActive(true);

            EnterFragment();
        }
        else
        {
            objCommon.SetActive(true);
            objFragment.SetActive(false);

            List<PropMixRule> list = GetRules(type);
            for (int i = 0; i < list.Count; i++)
            {
                MixItem item = null;
                // Existing views are reused by index; only when the pool is short is a new one
                // instantiated, placed one cell height below the previous and named by index, such
                // as MixItem003.
                if (i < mItems.Count)
                {
                    item = mItems[i];
                    item.gameObject.SetActive(true);
                }
                else
                {
                    GameObject go = GameTool.Inst(pfMixItem, gridItem.transform);
                    go.transform.localPosition = new Vector3(0, -gridItem.cellHeight * i, 0);
                    item = go.GetComponent<MixItem>();
                    item.Init(this);
                    item.name = string.Format("MixItem{0:000}", i);
                    mItems.Add(item);
                }
                item.SetData(list[i]);
            }

            // Views beyond the rule count are hidden; for example 5 rules with 8 pooled views hide
            // views 5 to 7.
            for (int i = list.Count; i < mItems.Count; i++)
            {
                mItems[i].gameObject.SetActive(false);
            }

            gridItem.repositionNow = true;
            svItem.ResetPosition();

            // The empty hint appears only on the affordable tab, when nothing can be mixed.
            objEmpty.SetActive(type == MixType.MT_ABLE && list.Count == 0);

            Resources.UnloadUnusedAssets();

            // Scrolling to the target waits for the coroutine, so the layout requested above has a
            // frame to apply first.
            if (InstanceMng.instance.uiInfo.mixAnimalDefId != 0)
            {
                StartCoroutine(SetSelectAnimalPos());
            }
        }
    }

    /// <summary>
    /// Scrolls to the tutorial rule by its row index and remembers its item; needs at least one
    /// pooled item for the fallback to the first.
    /// </summary>
    public void SelectGuideMix()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            MixItem item = mItems[i];
            if (item.data.id == PropMixRule.GUIDE_MIX_ID)
            {
                guideMixItem = item;
                svItem.MoveRelative(new Vector3(0, gridItem.cellHeight * i, 0));
                break;
            }
        }
        // A guide item found by an earlier call is kept, since the fallback applies only while
        // none is set.
        if(guideMixItem == null)
        {
            guideMixItem = mItems[0];
        }
    }

    /// <summary>
    /// Scrolls down by one cell height per row to the first item whose rule outputs the target
    /// animal; zero output ids never match.
    /// </summary>
    System.Collections.IEnumerator SetSelectAnimalPos()
    {
        yield return null;

        long animalDefId = InstanceMng.instance.uiInfo.mixAnimalDefId;
        bool find = false;
        for (int i = 0; i < mItems.Count; i++)
        {
            MixItem item = mItems[i];
            if(item.data != null)
            {
                for(int j = 0; j < item.data.outputs.Count; j++)
                {
                    PropMixOut output = item.data.outputs[j];
                    if (output.animalDefId != 0 && output.animalDefId == animalDefId)
                    {
                        svItem.MoveRelative(new Vector3(0, gridItem.cellHeight * i, 0));
                        find = true;
                        break;
                    }
                }
            }
            if(find)
            {
                break;
            }
        }
        // The target is cleared whether or not a row matched, so later tab switches do not scroll
        // again.
        InstanceMng.instance.uiInfo.mixAnimalDefId = 0;
    }

    /// <summary>
    /// Same pooling as the common list, except new views are positioned only by the grid's
    /// reposition.
    /// </summary>
    private void EnterFragment()
    {
        List<PropMixRule> list = GetRules(MixType.MT_FRAGMENT);
        for (int i = 0; i < list.Count; i++)
        {
            FragmentMixItem item = null;
            if (i < mFragmentItems.Count)
            {
                item = mFragmentItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfFragmentMixItem, gridItemFragment.transform);
                item = go.GetComponent<FragmentMixItem>();
                item.Init(this);
                item.name = string.Format("FragmentMixItem{0:000}", i);
                mFragmentItems.Add(item);
            }
            item.SetData(list[i]);
        }

        for (int i = list.Count; i < mFragmentItems.Count; i++)
        {
            mFragmentItems[i].gameObject.SetActive(false);
        }

        gridItemFragment.repositionNow = true;
        svItemFragment.ResetPosition();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Builds a new filtered list on each call, in the order of the module's rules, judging each
    /// rule by its first input; every rule must have at least one input.
    /// </summary>
    private List<PropMixRule> GetRules(MixType type)
    {
        List<PropMixRule> rules = InstanceMng.instance.GetLogicModule<IMix>().rules;
        List<PropMixRule> list = new List<PropMixRule>();
        switch (type)
        {
            case MixType.MT_ABLE:
                bool able = true;
                for (int i = 0; i < rules.Count; i++)
                {
                    PropMixRule rule = rules[i];
                    if (rule.inputs[0].prop.type == Prop.TYPE_FRAGMENT)
                    {
                        continue;
                    }
                    able = true;
                    for (int j = 0; j < rule.inputs.Count; j++)
                    {
                        PropHolder ph = rule.inputs[j];
                        UserProp up = InstanceMng.instance.GetLogicModule<IProp>().GetProp(ph.prop.id);
                        // A rule is affordable only if the player holds at least the required
                        // count of every input; needing 3 of a prop while holding 2 excludes it,
                        // and a prop not held at all excludes it too.
                        able = up != null && up.count >= ph.count;
                        if(!able)
                        {
                            break;
                        }
                    }
                    if (able)
                    {
                        list.Add(rule);
                    }
                }
                break;
            case MixType.MT_JEWEL:
                for (int i = 0; i < rules.Count; i++)
                {
                    PropMixRule rule = rules[i];
                    if(rule.inputs[0].prop.type == Prop.TYPE_JEWEL)
                    {
                        list.Add(rules[i]);
                    }
                }
                break;
            case MixType.MT_CROWN:
                for (int i = 0; i < rules.Count; i++)
                {
                    PropMixRule rule = rules[i];
                    if (rule.inputs[0].prop.type == Prop.TYPE_CROWM)
                    {
                        list.Add(rule);
                    }
                }
                break;
            case MixType.MT_FRAGMENT:
                // Fragment rules are all listed, affordable ones first and the rest after, each
                // group keeping rule order.
                List<PropMixRule> unaffordableRules = new List<PropMixRule>();
                for (int i = 0; i < rules.Count; i++)
                {
                    PropMixRule rule = rules[i];
                    if (rule.inputs[0].prop.type == Prop.TYPE_FRAGMENT)
                    {
                        able = true;
                        for (int j = 0; j < rule.inputs.Count; j++)
                        {
                            PropHolder ph = rule.inputs[j];
                            UserProp up = InstanceMng.instance.GetLogicModule<IProp>().GetProp(ph.prop.id);
                            able = up != null && up.count >= ph.count;
                            if (!able)
                            {
                                break;
                            }
                        }
                        if (able)
                        {
                            list.Add(rule);
                        }
                        else
                        {
                            unaffordableRules.Add(rule);
                        }
                    }
                }
                list.AddRange(unaffordableRules);
                break;
        }
        return list;
    }
}
