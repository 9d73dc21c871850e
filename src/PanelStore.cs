/*
 * Drives a three-tab store panel for grazing animals, frozen animals and props, plus small item
 * cells and popups that work alongside it. Opening the panel picks a tab from the shared UIInfo.
 * Each tab's Enter method rebuilds its grid from a pool of item objects, instantiating from a
 * prefab only when the list outgrows the pool and hiding any surplus. A capacity slider and label
 * compare the active tab's count with its limit, and storage capacity events refresh them again.
 * Unfreeze, release and upgrade requests go to logic modules, and their callbacks re-enter the tab
 * when the status code is 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelStore : PanelLogic
{
    public GameObject pfGrazeItem;
    public GameObject pfAnimalItem;
    public GameObject pfPropItem;
    public Transform tfClose;
    public Transform tfUnfreeze;
    public UIToggle toggleGraze;
    public UIToggle toggleAnimal;
    public UIToggle toggleProp;
    public UIScrollView svGraze;
    public UIGrid gridGraze;
    public UIScrollView svAnimal;
    public UIGrid gridAnimal;
    public UIScrollView svProp;
    public UIGrid gridProp;
    public UISlider sliderCapacity;
    public UILabel labelCapacity;
    public TweenColor tcFull;
    public GameObject objSpriteBorder;
    public GameObject effUpgrade;
    public GameObject objPropPage;
    public UIToggle toggleAll;
    public UIToggle toggleJewel;
    public UIToggle toggleSJewel;
    public UIToggle toggleCrown;
    public UIToggle togglePetEgg;
    public UIToggle toggleFragment;
    public UIToggle toggleMaterial;
    public UIToggle toggleOthers;
    public GameObject objGrazeUpgrade;
    public UILabel labelGrazeExp;
    public UILabel labelGrazeMoney;
    public UIButton btnOpenUpgrade;
    public UIButton btnGrazeUpgrade;
    public GameObject objAnimal;
    public GameObject objTips;
    public UILabel labelTipsName;
    public UILabel labelTipsDesc;
    public UILabel labelUpgrade;
    public UILabel labelFree;
    public UILabel labelAnimal;
    public UILabel labelGoods;
    public UILabel labelAll;
    public UILabel labelGem;
    public UILabel labelSpecial;
    public UILabel labelCrown;
    public UILabel labelFragment;
    public UILabel labelMaterial;
    public UILabel labelOther;
    public UILabel labelFeed;
    public UILabel labelFreeAnimal;
    public UILabel labelBlackCase;
    public UILabel labelUpLevel;
    public UILabel labelIncrement;

    /// <summary>
    /// Island capacity plus the privilege bonus, recomputed by CapacityAdd and compared against the
    /// grazing count in OnClickUnfreeze.
    /// </summary>
    int mIslandCapacity;
    /// <summary>
    /// Privilege bonus from the last CapacityAdd call; zero means the slider falls back to the
    /// island's plain capacity.
    /// </summary>
    int mIncrement;
    /// <summary>
    /// The three pools only grow: entries past the current list length are deactivated, not
    /// destroyed, and reused by the next rebuild.
    /// </summary>
    List<GrazeItem> mGrazeItems = new List<GrazeItem>();
    List<AnimalItem> mAnimalItems = new List<AnimalItem>();
    List<PropItem> mPropItems = new List<PropItem>();

    /// <summary>
    /// Milliseconds accumulated by Update since the last graze refresh; SelectAnimal also resets it
    /// to zero.
    /// </summary>
    int mDeltaTime;
    Island mIsland;
    /// <summary>
    /// Scroll view position captured in Awake, used as the origin for the offset saved by
    /// SelectGrazeItem.
    /// </summary>
    Vector3 mInitPos = Vector3.zero;

    Storage mAnimalStorage;
    Storage mPropStorage;

    User mUser;
    AnimalItem mSelectAnimal;
    /// <summary>
    /// Returns pool slot 0 even when the last rebuild hid it, and null only when no animal item was
    /// ever created.
    /// </summary>
    public AnimalItem firstAnimalItem
    {
        get
        {
            return mAnimalItems.Count == 0 ? null : mAnimalItems[0];
        }
    }

    /// <summary>
    /// The setter rebuilds only on a change of value, which is why EnterProp resets this field to
    /// TYPE_NULL: the next assignment is then always a change and forces a rebuild.
    /// </summary>
    int mPropType = Prop.TYPE_NULL;
    int propType
    {
        set
        {
            if (mPropType != value)
            {
                mPropType = value;
                UpdatePropByType(mPropType);
            }
        }
    }

    /// <summary>
    /// Needs at least one pooled animal item, since index 0 is read without a check.
    /// </summary>
    public void SelectFirst()
    {
        SelectAnimal(mAnimalItems[0]);
    }

    /// <summary>
    /// The prop is read only when val is true, so hide callers such as PropItem.HideTips pass null.
    /// </summary>
    public void ShowTips(bool val, Prop prop)
    {
        if (val)
        {
            objTips.SetActive(true);
            labelTipsName.text = GameTool.GetStringByLanguage(prop.name);
            labelTipsDesc.text = GameTool.GetStringByLanguage(prop.description);
        }
        else
        {
            objTips.SetActive(false);
        }
    }

    /// <summary>
    /// Selecting the item that is already selected does nothing; otherwise the previous item is
    /// deselected before the new one, so at most one item is marked. The item must not be null,
    /// because SetSelected is called on it.
    /// </summary>
    public void SelectAnimal(AnimalItem item)
    {
        if (mSelectAnimal == item)
        {
            return;
        }

        if (mSelectAnimal != null)
        {
            mSelectAnimal.SetSelected(false);
        }

        mSelectAnimal = item;
        mSelectAnimal.SetSelected(true);
        mDeltaTime = 0;
        objAnimal.SetActive(true);
    }

    /// <summary>
    /// Clears the selection and hides the animal detail object; the Enter methods and OnClose call
    /// it so that switching tabs never leaves a stale selection.
    /// </summary>
    public void OnClickEmpty()
    {
        if (mSelectAnimal != null)
        {
            mSelectAnimal.SetSelected(false);
            mSelectAnimal = null;
        }

        objAnimal.SetActive(false);
    }

    /// <summary>
    /// Recomputes capacity first so the privilege bonus is current. Unfreezing needs capacity
    /// strictly above the grazing count: with capacity 10, bonus 2 and 12 grazing, 12 &gt; 12 fails
    /// and the alert shows; with 11 grazing the request is sent. Requires an animal to be selected.
    /// </summary>
    public void OnClickUnfreeze()
    {
        var island = InstanceMng.instance.GetLogicModule<IIsland>().island;
        CapacityAdd();
        labelIncrement.text = string.Empty;

        if (mIslandCapacity > island.grazeCountVaule)
        {
            InstanceMng.instance.GetLogicModule<IAnimal>().Unfreeze(mSelectAnimal.data.id, OnUnfreeze);
        }
        else
        {
            PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004)
                , InstanceMng.instance.GetDesc(102), PopupMsgBox.DefaultPriority);
        }
    }

    /// <summary>
    /// Worked example: base capacity 10 and a privilege increment of 3 give mIslandCapacity 13 and
    /// the label "+3"; an increment of 0 gives 10 and an empty label.
    /// </summary>
    void CapacityAdd()
    {
        var island = InstanceMng.instance.GetLogicModule<IIsland>().island;
        int privilegeLevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
        mIncrement = GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_ISLAND_FREE_ROOM, privilegeLevel);

        if (mIncrement == 0)
        {
            mIslandCapacity = island.capacity;
            labelIncrement.text = string.Empty;
        }
        else
        {
            mIslandCapacity = island.capacity + mIncrement;
            labelIncrement.text = string.Format("+" + mIncrement);
        }
    }

    /// <summary>
    /// Only status 0 refreshes the animal tab; any other code leaves the list as it was.
    /// </summary>
    private void OnUnfreeze(int statusCode)
    {
        if (statusCode == 0)
        {
            EnterAnimal();
        }
    }

    /// <summary>
    /// The confirm text shows the release money for the animal's age. The lambda reads
    /// mSelectAnimal when the button is pressed, not when the box opens, so a selection made in
    /// between changes which animal is released.
    /// </summary>
    public void OnClickRelease()
    {
        PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004)
            , string.Format(InstanceMng.instance.GetDesc(40003), mSelectAnimal.animalDef.GetReleaseMoney(mSelectAnimal.data.age))
            , (obj) =>
            {
                InstanceMng.instance.GetLogicModule<IAnimal>().Release(mSelectAnimal.data.id, OnRelease);
            }, null, null, null, PopupMsgBox.DefaultPriority);
    }

    private void OnRelease(int statusCode)
    {
        if (statusCode == 0)
        {
            EnterAnimal();
        }
    }

    /// <summary>
    /// Clears the selection and then branches on the active tab. The graze tab shows the inline
    /// upgrade panel. The storage tabs write the storage type into UIInfo before requesting the
    /// diamond cost, so the type is already set when the STORAGE_UPGRADE popup opens.
    /// </summary>
    public void OnClickOpenUpgrade()
    {
        OnClickEmpty();
        UIInfo info = InstanceMng.instance.uiInfo;

        if (toggleGraze.value)
        {
            objGrazeUpgrade.SetActive(true);
            labelGrazeExp.text = string.Format(
                GameTool.RatioString(mUser.levelValue >= mIsland.capacityRule.requiredIslandLevel, true),
                mUser.levelValue, mIsland.capacityRule.requiredIslandLevel);

            labelGrazeMoney.text = string.Format(
                                       GameTool.RatioString(
                                           mUser.moneyValue >= mIsland.capacityRule.requiredMoney,
                                           true), mUser.moneyValue,
                                       mIsland.capacityRule.requiredMoney);

            // Upgrading is possible only when both the level and the money requirement are met;
            // each label above is formatted by the same comparison.
            btnGrazeUpgrade.isEnabled =
                mUser.levelValue >= mIsland.capacityRule.requiredIslandLevel &&
                mUser.moneyValue >= mIsland.capacityRule.requiredMoney;
        }
        else if (toggleAnimal.value)
        {
            info.storageType = mAnimalStorage.type;
            InstanceMng.instance.GetLogicModule<IStorage>().GetRequiredDiamond(mAnimalStorage.type, OnGetRequiredDiamond);
        }
        else
        {
            info.storageType = mPropStorage.type;
            InstanceMng.instance.GetLogicModule<IStorage>().GetRequiredDiamond(mPropStorage.type, OnGetRequiredDiamond);
        }
    }

    private void OnGetRequiredDiamond()
    {
        PopupMng.Show(UIState.STORAGE_UPGRADE);
    }

    public void OnClickUpgradeCapacity()
    {
        OnClickEmpty();
        InstanceMng.instance.GetLogicModule<IIsland>().UpgradeCapacity(0, OnUpgradeCapacity);
    }

    /// <summary>
    /// The open-upgrade button stays enabled only while a further capacity rule exists. The slider
    /// includes the privilege bonus, while the label shows base capacity. Deactivating and then
    /// reactivating the effect runs its components' OnEnable again, so it replays on every upgrade.
    /// </summary>
    private void OnUpgradeCapacity(int statusCode)
    {
        if (statusCode == 0)
        {
            SoundMng.Play("audio/sound/animal_growup");
            btnOpenUpgrade.isEnabled = mIsland.capacityRule != null;

            if (mIncrement == 0)
            {
                UpdateSliderCapacity(mIsland.grazeCountVaule, mIsland.capacityVaule);
            }
            else
            {
                mIslandCapacity = mIsland.capacityVaule + mIncrement;
                UpdateSliderCapacity(mIsland.grazeCountVaule, mIslandCapacity);
            }

            labelCapacity.text = string.Format("{0}/{1}", mIsland.grazeCountVaule, mIsland.capacityVaule);
            OnClickBackToGraze();
            effUpgrade.SetActive(false);
            effUpgrade.SetActive(true);
        }
    }

    public void OnClickBackToGraze()
    {
        objGrazeUpgrade.SetActive(false);
    }

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    /// <summary>
    /// Caches the island, user and both storages, and subscribes to their capacity events;
    /// OnDestroy removes exactly these two handlers. It also fills the localized labels and records
    /// the scroll view's starting position.
    /// </summary>
    void Awake()
    {
        mIsland = InstanceMng.instance.GetLogicModule<IIsland>().island;
        mUser = InstanceMng.instance.GetLogicModule<IUser>().user;

        mAnimalStorage = InstanceMng.instance.GetLogicModule<IStorage>().GetStorage(Storage.TYPE_ANIMAL);
        mPropStorage = InstanceMng.instance.GetLogicModule<IStorage>().GetStorage(Storage.TYPE_PROP);

        mAnimalStorage.CapacityChangeEvent += OnAnimalStorageChange;
        mPropStorage.CapacityChangeEvent += OnPropStorageChange;

        labelUpgrade.text = InstanceMng.instance.GetDesc(220001);
        labelFree.text = InstanceMng.instance.GetDesc(220002);
        labelAnimal.text = InstanceMng.instance.GetDesc(220003);
        labelGoods.text = InstanceMng.instance.GetDesc(220004);
        labelAll.text = InstanceMng.instance.GetDesc(220005);
        labelGem.text = InstanceMng.instance.GetDesc(220006);
        labelSpecial.text = InstanceMng.instance.GetDesc(220007);
        labelCrown.text = InstanceMng.instance.GetDesc(220008);
        labelFragment.text = InstanceMng.instance.GetDesc(220009);
        labelMaterial.text = InstanceMng.instance.GetDesc(220010);
        labelOther.text = InstanceMng.instance.GetDesc(220011);
        labelFeed.text = InstanceMng.instance.GetDesc(220013);
        labelFreeAnimal.text = InstanceMng.instance.GetDesc(40020);
        labelBlackCase.text = InstanceMng.instance.GetDesc(220014);
        labelUpLevel.text = InstanceMng.instance.GetDesc(12002);

        mInitPos = svGraze.transform.localPosition;
    }

    void OnDestroy()
    {
        mAnimalStorage.CapacityChangeEvent -= OnAnimalStorageChange;
        mPropStorage.CapacityChangeEvent -= OnPropStorageChange;
    }

    /// <summary>
    /// Ignored while the panel is inactive or another tab is showing; in that case the next
    /// EnterAnimal reads fresh counts anyway.
    /// </summary>
    void OnAnimalStorageChange(int val)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (toggleAnimal.value)
        {
            UpdateSliderCapacity(mAnimalStorage.ownCountVaule, mAnimalStorage.capacityValue);
            labelCapacity.text = string.Format("{0}/{1}", mAnimalStorage.ownCountVaule, mAnimalStorage.capacityValue);
            effUpgrade.SetActive(false);
            effUpgrade.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the grid with the current filter before updating the slider, because a prop whose
    /// count reached zero must drop out of the list.
    /// </summary>
    void OnPropStorageChange(int val)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (toggleProp.value)
        {
            UpdatePropByType(mPropType);
            UpdateSliderCapacity(mPropStorage.ownCountVaule, mPropStorage.capacityValue);
            labelCapacity.text = string.Format("{0}/{1}", mPropStorage.ownCountVaule, mPropStorage.capacityValue);
            effUpgrade.SetActive(false);
            effUpgrade.SetActive(true);
        }
    }

    protected override void OnOpen()
    {
        SetState(InstanceMng.instance.uiInfo.selectStoreType);
    }

    /// <summary>
    /// Each pooled item is cleared and hidden rather than destroyed, so reopening reuses it.
    /// Clearing the selection also hides the animal detail object.
    /// </summary>
    protected override void OnClose()
    {
        for (int i = 0; i < mGrazeItems.Count; i++)
        {
            GrazeItem item = mGrazeItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }

        for (int i = 0; i < mAnimalItems.Count; i++)
        {
            AnimalItem item = mAnimalItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }

        for (int i = 0; i < mPropItems.Count; i++)
        {
            PropItem item = mPropItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }

        effUpgrade.SetActive(false);
        OnClickEmpty();
    }

    /// <summary>
    /// Runs only on the graze tab. At about 60 fps each frame adds (int)(0.0167 * 1000) = 16 ms;
    /// once the total passes the threshold, every pooled graze item is refreshed and the counter
    /// restarts.
    /// </summary>
    void Update()
    {
        if (!toggleGraze.value)
        {
            return;
        }

        mDeltaTime += (int)(Time.deltaTime * 1000);
        if (mDeltaTime > LogicTime.DELTA_TIME_THRESHOLD)
        {
            for (int i = 0; i < mGrazeItems.Count; i++)
            {
                mGrazeItems[i].UpdateEx();
            }

            mDeltaTime = 0;
        }
    }

    /// <summary>
    /// If the tab's toggle is already on, its Enter method is called directly. Otherwise only the
    /// toggle is switched on, and each Enter method refuses to run unless its own toggle is on.
    /// </summary>
    void SetState(StoreType type)
    {
        switch (type)
        {
            case StoreType.ST_GRAZE:
                if (toggleGraze.value)
                {
                    EnterGraze();
                }
                else
                {
                    toggleGraze.value = true;
                }
                break;
                
            case StoreType.ST_ANIMAL:
                if (toggleAnimal.value)
                {
                    EnterAnimal();
                }
                else
                {
                    toggleAnimal.value = true;
                }
                break;
                
            case StoreType.ST_PROP:
                if (toggleProp.value)
                {
                    EnterProp();
                }
                else
                {
                    toggleProp.value = true;
                }
                break;
        }
    }

    /// <summary>
    /// CapacityAdd runs first so that mIncrement and mIslandCapacity are current for the slider
    /// below. A scroll position saved by SelectGrazeItem is restored once, because the flag is
    /// cleared here. The slider counts the bonus, but the label shows base capacity.
    /// </summary>
    public void EnterGraze()
    {
        if (!toggleGraze.value)
        {
            return;
        }

        CapacityAdd();
        OnClickEmpty();

        objSpriteBorder.SetActive(true);
        btnOpenUpgrade.isEnabled = mIsland.capacityRule != null;
        List<Animal> locations = GetGrazeList();

        for (int i = 0; i < locations.Count; i++)
        {
            GrazeItem item = null;
            if (i < mGrazeItems.Count)
            {
                item = mGrazeItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfGrazeItem, gridGraze.transform);
                item = go.GetComponent<GrazeItem>();
                // The index is padded to three digits: i = 7 gives "GrazeItem007".
                item.name = string.Format("GrazeItem{0:000}", i);
                item.Init(this);

                mGrazeItems.Add(item);
            }

            item.SetData(locations[i]);
        }

        for (int i = locations.Count; i < mGrazeItems.Count; i++)
        {
            mGrazeItems[i].gameObject.SetActive(false);
        }

        gridGraze.repositionNow = true;
        UIInfo info = InstanceMng.instance.uiInfo;

        if (info.saveStorePos)
        {
            info.saveStorePos = false;
            StartCoroutine(SetRecordPos(info.storePos));
        }

        if (mIncrement == 0)
        {
            UpdateSliderCapacity(locations.Count, mIsland.capacity);
        }
        else
        {
            UpdateSliderCapacity(locations.Count, mIslandCapacity);
        }

        labelCapacity.text = string.Format("{0}/{1}", locations.Count, mIsland.capacity);

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Waits one frame so the grid repositioned via repositionNow is laid out, then applies the
    /// saved offset and recomputes bounds so the view stays inside them.
    /// </summary>
    IEnumerator SetRecordPos(Vector3 pos)
    {
        yield return null;
        svGraze.MoveRelative(pos);
        svGraze.InvalidateBounds();
        svGraze.RestrictWithinBounds(false);
    }

    /// <summary>
    /// Stores the scroll offset relative to mInitPos and raises the flag, so the next EnterGraze
    /// moves the view back to the same place.
    /// </summary>
    public void SelectGrazeItem()
    {
        UIInfo info = InstanceMng.instance.uiInfo;
        info.saveStorePos = true;
        info.storePos = svGraze.transform.localPosition - mInitPos;
    }

    /// <summary>
    /// cur is cast to float so the division is not integer division; 7/10 would otherwise give 0.
    /// For example, 8 of 10 gives 0.8, which turns on the warning tween. 7 of 10 gives 0.7, which
    /// stops the tween and sets the bar to white, since a stopped tween leaves its last colour
    /// behind.
    /// </summary>
    void UpdateSliderCapacity(int cur, int max)
    {
        sliderCapacity.value = (float)cur / max;

        if (sliderCapacity.value >= 0.8f)
        {
            tcFull.enabled = true;
        }
        else
        {
            sliderCapacity.foregroundWidget.color = Color.white;
            tcFull.enabled = false;
        }
    }

    /// <summary>
    /// Copies the grazing animals out of the dictionary and sorts them by their definition's
    /// position, then by id. The order is therefore fixed, whatever order the dictionary enumerates
    /// in.
    /// </summary>
    List<Animal> GetGrazeList()
    {
        List<Animal> animalList = new List<Animal>();
        var animals = InstanceMng.instance.GetLogicModule<IAnimal>().animals;

        foreach (var item in animals.Values)
        {
            animalList.Add(item);
        }

        animalList.Sort((left, right) =>
        {
            int cmp = left.animalDef.position.CompareTo(right.animalDef.position);
            return cmp != 0 ? cmp : left.id.CompareTo(right.id);
        });

        return animalList;
    }
    
    /// <summary>
    /// Lists frozen animals rather than grazing ones; the upgrade button here targets animal
    /// storage and is always enabled. The scroll view is kept within bounds one frame later, once
    /// the grid has been repositioned.
    /// </summary>
    public void EnterAnimal()
    {
        if (!toggleAnimal.value)
        {
            return;
        }

        labelIncrement.text = string.Empty;
        OnClickEmpty();

        objSpriteBorder.SetActive(true);
        btnOpenUpgrade.isEnabled = true;
        List<Animal> animals = GetAnimalList();

        for (int i = 0; i < animals.Count; i++)
        {
            AnimalItem item = null;
            if (i < mAnimalItems.Count)
            {
                item = mAnimalItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfAnimalItem, gridAnimal.transform);
                item = go.GetComponent<AnimalItem>();
                item.Init(this);
                item.name = string.Format("AnimalItem{0:000}", i);

                mAnimalItems.Add(item);
            }

            item.SetData(animals[i]);
        }

        for (int i = animals.Count; i < mAnimalItems.Count; i++)
        {
            mAnimalItems[i].gameObject.SetActive(false);
        }

        gridAnimal.repositionNow = true;
        StartCoroutine(RestrictScrollView(svAnimal));
        UpdateSliderCapacity(animals.Count, mAnimalStorage.capacityValue);
        labelCapacity.text = string.Format("{0}/{1}", animals.Count, mAnimalStorage.capacityValue);
        Resources.UnloadUnusedAssets();
    }

    IEnumerator RestrictScrollView(UIScrollView svItem)
    {
        yield return null;
        svItem.InvalidateBounds();
        svItem.RestrictWithinBounds(false);
    }

    /// <summary>
    /// Same ordering as GetGrazeList (position, then id), but read from freezeAnimals.
    /// </summary>
    List<Animal> GetAnimalList()
    {
        List<Animal> animalList = new List<Animal>();
        var animals = InstanceMng.instance.GetLogicModule<IAnimal>().freezeAnimals;

        foreach (var item in animals.Values)
        {
            animalList.Add(item);
        }

        animalList.Sort((left, right) =>
        {
            int cmp = left.animalDef.position.CompareTo(right.animalDef.position);
            return cmp != 0 ? cmp : left.id.CompareTo(right.id);
        });

        return animalList;
    }

    /// <summary>
    /// The border is hidden on this tab, and the slider reads the storage's own counts. mPropType
    /// is reset so the propType assignment in SelectAll always counts as a change.
    /// </summary>
    public void EnterProp()
    {
        if (!toggleProp.value)
        {
            return;
        }

        labelIncrement.text = string.Empty;
        OnClickEmpty();
        objSpriteBorder.SetActive(false);
        btnOpenUpgrade.isEnabled = true;
        UpdateSliderCapacity(mPropStorage.ownCountVaule, mPropStorage.capacityValue);
        labelCapacity.text = string.Format("{0}/{1}", mPropStorage.ownCountVaule, mPropStorage.capacityValue);

        mPropType = Prop.TYPE_NULL;
        StartCoroutine(SelectAll());
    }

    /// <summary>
    /// Deferred one frame. If the "all" toggle is already on, the filter is assigned directly;
    /// otherwise only the toggle is switched on.
    /// </summary>
    IEnumerator SelectAll()
    {
        yield return null;

        if (toggleAll.value)
        {
            propType = Prop.TYPE_ALL;
        }
        else
        {
            toggleAll.value = true;
        }
    }

    /// <summary>
    /// The first toggle that is on, in the order listed, decides the filter. If none is on, the
    /// filter stays the same.
    /// </summary>
    public void SelectPropType()
    {
        if (toggleAll.value)
        {
            propType = Prop.TYPE_ALL;
        }
        else if (toggleJewel.value)
        {
            propType = Prop.TYPE_JEWEL;
        }
        else if (toggleSJewel.value)
        {
            propType = Prop.TYPE_SJEWEL;
        }
        else if (toggleCrown.value)
        {
            propType = Prop.TYPE_CROWM;
        }
        else if (togglePetEgg.value)
        {
            propType = Prop.TYPE_PETEGG;
        }
        else if (toggleFragment.value)
        {
            propType = Prop.TYPE_FRAGMENT;
        }
        else if (toggleMaterial.value)
        {
            propType = Prop.TYPE_MATIERAIL;
        }
        else if (toggleOthers.value)
        {
            propType = Prop.TYPE_OTHERS;
        }
    }

    /// <summary>
    /// Follows the same pool pattern as the other tabs. ResetPosition then returns the prop scroll
    /// view to its start, so a new filter always opens at the top.
    /// </summary>
    void UpdatePropByType(int type)
    {
        List<UserProp> props = GetPropList(type);

        for (int i = 0; i < props.Count; i++)
        {
            PropItem item = null;
            if (i < mPropItems.Count)
            {
                item = mPropItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfPropItem, gridProp.transform);
                item = go.GetComponent<PropItem>();
                item.name = string.Format("PropItem{0:000}", i);
                item.Init(this);

                mPropItems.Add(item);
            }

            item.SetData(props[i]);
        }

        for (int i = props.Count; i < mPropItems.Count; i++)
        {
            mPropItems[i].gameObject.SetActive(false);
        }

        gridProp.repositionNow = true;
        svProp.ResetPosition();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Fetches every prop and filters here: entries with a count of zero or less are skipped, and
    /// TYPE_ALL lets every type through. List.Sort is unstable, so props with equal position may
    /// come out in any order.
    /// </summary>
    List<UserProp> GetPropList(int type)
    {
        List<UserProp> propList = new List<UserProp>();
        var props = InstanceMng.instance.GetLogicModule<IProp>().GetProps(Prop.TYPE_ALL);

        foreach (var pair in props)
        {
            UserProp up = pair.Value;

            if (up.count > 0)
            {
                if (type == Prop.TYPE_ALL || up.prop.type == type)
                {
                    propList.Add(up);
                }
            }
        }

        propList.Sort((left, right) =>
        {
            return left.prop.position.CompareTo(right.prop.position);
        });

        return propList;
    }
}

/// <summary>
/// Grid cell for one owned prop; Init must set the panel before ShowTips or HideTips runs.
/// </summary>
public class PropItem : MonoBehaviour
{
    public UILabel labelNum;
    public UIPropIcon texProp;

    UserProp mData;
    PanelStore mPanelStore;
    
    public void Init(PanelStore panel)
    {
        mPanelStore = panel;
    }

    /// <summary>
    /// Null data clears the icon but leaves the count label as it was. Counts above 999 are capped
    /// in the text: 1500 shows "X999+" and 42 shows "X42".
    /// </summary>
    public void SetData(UserProp data)
    {
        mData = data;

        if (mData == null)
        {
            texProp.SetIcon(null, -1);
        }
        else
        {
            labelNum.text = string.Format("X{0}", mData.count > 999 ? "999+" : mData.count.ToString());
            texProp.SetIcon(mData.prop.icon, mData.prop.type);
        }
    }

    public void ShowTips()
    {
        mPanelStore.ShowTips(true, mData.prop);
    }

    public void HideTips()
    {
        mPanelStore.ShowTips(false, null);
    }

}

/// <summary>
/// Cell for one recharge offer; Init must set the popup before OnClickBuy runs.
/// </summary>
public class MobileRechargeItem : MonoBehaviour
{
    public UILabel labelName;
    public UILabel labelPrice;
    public UILabel labelOut;
    public UILabel labelOutExtra;
    public UITexture texCommon;

    PopupRecharge mMobileRecharge;
    Charge mData;
    public Charge data
    {
        get
        {
            return mData;
        }
    }

    public void Init(PopupRecharge popup)
    {
        mMobileRecharge = popup;
    }

    /// <summary>
    /// Null data clears the texture and returns, leaving the labels as they were. With a gift, the
    /// two labels are centred as one pair: widths 60 and 40 give a total of 100, so labelOut goes
    /// to x = -50 and labelOutExtra to -50 + 60 = 10. Without a gift, a width of 60 puts labelOut
    /// at -30.
    /// </summary>
    public void SetData(Charge data)
    {
        mData = data;

        if (mData == null)
        {
            texCommon.mainTexture = null;
            return;
        }

        labelName.text = GameTool.GetStringByLanguage(mData.name);
        labelPrice.text = mData.amount;
        labelOut.text = string.Format("+{0}", mData.diamond);
        labelOutExtra.text = string.Format("+{0}", mData.gift);

        if (mData.gift > 0)
        {
            labelOutExtra.gameObject.SetActive(true);
            int width = labelOut.width + labelOutExtra.width;
            labelOut.transform.localPosition = new Vector3(-width / 2f, 0, 0);
            labelOutExtra.transform.localPosition = new Vector3(-width / 2f + labelOut.width, 0, 0);
        }
        else
        {
            labelOutExtra.gameObject.SetActive(false);
            labelOut.transform.localPosition = new Vector3(-labelOut.width / 2f, 0, 0);
        }

        // The texture loads asynchronously; the callback assigns it only when the load produced a
        // Texture and the target widget still exists.
        InstanceMng.instance.resLoader.GetUITex(mData.icon, (path, obj, param) =>
            {
                Texture tex = obj as Texture;

                if (tex != null && texCommon != null)
                {
                    texCommon.mainTexture = tex;
                }
            });
    }

    public void OnClickBuy()
    {
        mMobileRecharge.MobileBuyItem(this);
    }

}



//=============================================
//================以下是弹窗界面===============
//=============================================
public class PopupGift : PanelLogic
{
    public UICommonIcon[] icons;
    public UILabel labelBtn;

    public void OnClickBack()
    {
        UIUtility.HidePanelAdditive(UIState.GIFT);
    }

    void Awake()
    {
        labelBtn.text = InstanceMng.instance.GetDesc(10001);
    }

    /// <summary>
    /// Every icon is hidden first, then the rewards are placed in slots chosen by count so the row
    /// looks centred: 1 uses slot 2, 2 use slots 1 and 3, 3 use slots 1 to 3, 4 skip the middle
    /// slot 2, and 5 fill all slots. Any other count assigns nothing.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].gameObject.SetActive(false);
        }

        List<DisplayData> datas = InstanceMng.instance.GetLogicModule<IReward>().datas;

        switch (datas.Count)
        {
            case 1:
                icons[2].SetCommonIcon(datas[0]);
                break;

            case 2:
                icons[1].SetCommonIcon(datas[0]);
                icons[3].SetCommonIcon(datas[1]);
                break;

            case 3:
                icons[1].SetCommonIcon(datas[0]);
                icons[2].SetCommonIcon(datas[1]);
                icons[3].SetCommonIcon(datas[2]);
                break;

            case 4:
                icons[0].SetCommonIcon(datas[0]);
                icons[1].SetCommonIcon(datas[1]);
                icons[3].SetCommonIcon(datas[2]);
                icons[4].SetCommonIcon(datas[3]);
                break;

            case 5:
                for (int i = 0; i < icons.Length; i++)
                {
                    icons[i].SetCommonIcon(datas[i]);
                }
                break;
        }
    }

    /// <summary>
    /// Clears and hides every icon so the next OnEnable starts from an empty row.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            UICommonIcon icon = icons[i];
            icon.SetIcon(null, -1);
            icon.gameObject.SetActive(false);
        }
    }

}

public class PopupLevelUp : PanelLogic
{
    public UITexture[] texCommons;
    public UILabel labelDesc;
    public GameObject objDisplay;
    public UILabel[] labelNews;
    public UILabel labelBtn;
    public UILabel labelUpLevel;

    UITweener[] mTweens;

    /// <summary>
    /// Requests the tips list first; the panel is hidden and the guide triggered only in the
    /// callback.
    /// </summary>
    public void OnClickBack()
    {
        InstanceMng.instance.GetLogicModule<IUser>().ListTips(OnListTips);
    }
    
    private void OnListTips()
    {
        UIUtility.HidePanelAdditive(UIState.LEVEL_UP);
        GuideHandlerBase.TriggerGuide();
    }

    void Awake()
    {
        // true includes inactive children, since objDisplay is deactivated in OnDisable.
        mTweens = objDisplay.GetComponentsInChildren<UITweener>(true);

        for (int i = 0; i < labelNews.Length; i++)
        {
            labelNews[i].text = InstanceMng.instance.GetDesc(12010);
        }

        labelBtn.text = InstanceMng.instance.GetDesc(12011);
        labelUpLevel.text = InstanceMng.instance.GetDesc(12012);
    }

    /// <summary>
    /// Shows one texture per level-up tip, up to the number of slots; unused slots are hidden, and
    /// a null list hides them all. texCommon is declared inside the loop, so each load callback
    /// writes to its own slot.
    /// </summary>
    void OnEnable()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        labelDesc.text = string.Format(InstanceMng.instance.GetDesc(30001), user.levelValue);
        List<LevelUpTip> list = InstanceMng.instance.GetLogicModule<IUser>().levelUpTips;

        for (int i = 0; i < texCommons.Length; i++)
        {
            UITexture texCommon = texCommons[i];

            if (list != null && i < list.Count)
            {
                texCommon.gameObject.SetActive(true);

                InstanceMng.instance.resLoader.GetUITex(list[i].icon, (path, obj, param) =>
                    {
                        Texture tex = obj as Texture;

                        if (tex != null && texCommon != null)
                        {
                            texCommon.mainTexture = tex;
                        }
                    });
            }
            else
            {
                texCommon.gameObject.SetActive(false);
            }
        }

        objDisplay.SetActive(true);

        for (int i = 0; i < mTweens.Length; i++)
        {
            mTweens[i].PlayForward();
        }
    }

    /// <summary>
    /// Clears the textures and rewinds every tween so the next OnEnable plays the display from the
    /// beginning.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < texCommons.Length; i++)
        {
            texCommons[i].mainTexture = null;
        }

        objDisplay.SetActive(false);

        for (int i = 0; i < mTweens.Length; i++)
        {
            mTweens[i].ResetToBeginning();
        }
    }

}

public class PopupNoMoney : PanelLogic
{
    public UILabel labelTitle;
    public UILabel labelDesc;
    public UILabel labelLeft;
    public UILabel labelRight;

    public void OnClickBack()
    {
        UIUtility.HidePanelAdditive(UIState.NO_MONEY);
    }

    /// <summary>
    /// Hides this popup before switching to the lobby, which through UIMng.SetState may load the
    /// Lobby scene instead.
    /// </summary>
    public void OnClickLobby()
    {
        OnClickBack();
        InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
    }

    void Awake()
    {
        labelTitle.text = InstanceMng.instance.GetDesc(12006);
        labelDesc.text = InstanceMng.instance.GetDesc(12007);
        labelLeft.text = InstanceMng.instance.GetDesc(12008);
        labelRight.text = InstanceMng.instance.GetDesc(12009);
    }
}
