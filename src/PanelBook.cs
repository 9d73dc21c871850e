/*
 * Shows the collection book one animal category at a time, in up to eighteen BookItem slots spread
 * over a left and a right page. Awake creates the slots, and UpdateList fills them from the
 * current category, counts collected and crowned animals, and runs the reward effects when a
 * category is complete but its reward is undrawn. Tapping an uncollected animal opens a popup
 * naming its source; a collected one opens the card view. The reward buttons open a draw popup
 * whose claim goes through the category module, and OnDraw reacts to the status code it returns.
 * The category index is kept in uiInfo so that reopening returns to it.
 */
using UnityEngine;

using System.Collections.Generic;

public class BookItem : MonoBehaviour
{
    public UISprite spritePhoto;
    public GameObject objGray;
    public GameObject objCrown;
    public UITexture texAnimal;
    public GameObject objBorder;
    public GameObject objNew;

    /// <summary>
    /// Tilt for each of the 18 book slots, indexed by slot number in PanelBook.Awake; it needs at
    /// least as many entries as the slots created there.
    /// </summary>
    public static Vector3[] sEulerAngles = new Vector3[]
    {
        Vector3.zero,
        Vector3.zero,
        Vector3.zero,
        Vector3.zero,
        new Vector3(0, 0, 2.4f),
        new Vector3(0, 0, 0.8f),

        Vector3.zero,
        new Vector3(0, 0, 1.6f),
        new Vector3(0, 0, 1.4f),
        Vector3.zero,
        Vector3.zero,
        new Vector3(0, 0, 0.3f),
        Vector3.zero,
        Vector3.zero,
        Vector3.zero,
        new Vector3(0, 0, 0.3f),
        new Vector3(0, 0, 2.1f),
        new Vector3(0, 0, 1.2f),
    };

    /// <summary>
    /// Per-slot flag passed to SetBorderView in PanelBook.Awake, indexed like sEulerAngles.
    /// </summary>
    public static bool[] sVisiables = new bool[]
    {
        false,
        false,
        true,
        false,
        true,
        false,

        false,
        true,
        false,
        true,
        false,
        false,
        true,
        false,
        false,
        false,
        false,
        true,
    };

    private static Color[] sPhotoColors = new Color[]
    {
       new Color(255/255.0f, 213/255.0f, 34/255.0f),
       new Color(121/255.0f, 116/255.0f, 255/255.0f),
       new Color(133/255.0f, 247/255.0f, 255/255.0f),
       new Color(233/255.0f, 255/255.0f, 133/255.0f),
       new Color(133/255.0f, 255/255.0f, 139/255.0f)
    };

    /// <summary>
    /// Shared by all BookItem instances, so SetData calls on any items draw from one sequence.
    /// </summary>
    private static int sColorIndex = 0;

    private static Color GetRandomColor()
    {
        // Steps forward by 1 to Length - 1 places and wraps, so the same colour never comes twice
        // in a row: from index 2 with a step of 3, (2 + 3) % 5 gives 0.
        sColorIndex += Random.Range(0, int.MaxValue) % (sPhotoColors.Length - 1) + 1;
        sColorIndex %= sPhotoColors.Length;
        return sPhotoColors[sColorIndex];
    }

    private AnimalDef mData;

    private PanelBook mPanelBook;

    public AnimalDef data
    {
        get
        {
            return mData;
        }
    }

    public void Init(PanelBook panel)
    {
        mPanelBook = panel;
    }

    public void SetBorderView(bool val)
    {
        objBorder.SetActive(val);
    }

    public void SetData(AnimalDef data)
    {
        mData = data;
        // Null clears the portrait, as OnClose does; the overlays and photo colour keep their last
        // state.
        if (mData == null)
        {
            texAnimal.mainTexture = null;
            return;
        }

        spritePhoto.color = GetRandomColor();

        // lightCount 1 shows the plain photo, 2 adds the crown, and any other value, 0 included,
        // grays it out.
        if (mData.lightCount == 1)
        {
            objGray.SetActive(false);
            objCrown.SetActive(false);
        }
        else if (mData.lightCount == 2)
        {
            objGray.SetActive(false);
            objCrown.SetActive(true);
        }
        else
        {
            objGray.SetActive(true);
            objCrown.SetActive(false);
        }

        objNew.SetActive(InstanceMng.instance.GetLogicModule<IAnimalCategory>().CheckNew(mData.id));

        // The portrait loads through a callback; the null check skips the assignment if the widget
        // is gone when it runs.
        InstanceMng.instance.resLoader.GetUITex(mData.portrait, delegate(string path, object obj, object param)
        {
            Texture texture = obj as Texture;
            if (texture != null && null != texAnimal)
            {
                texAnimal.mainTexture = texture;
            }
        }, null, string.Empty);
    }

    public void OnClickBook()
    {
        // lightCount 0 opens the source popup in the panel, which needs Init to have run. Any
        // other value opens the card view for this definition with cardAnimalId 0, pushing the
        // current state so the view can return to it.
        if (mData.lightCount == 0)
        {
            mPanelBook.SelectBook(this);
        }
        else
        {
            UIInfo uiInfo = InstanceMng.instance.uiInfo;
            uiInfo.cardAnimalId = 0;
            uiInfo.cardAnimalDefId = mData.id;
            InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.CARD);
        }
    }
}

public class PanelBook : PanelLogic
{
    public GameObject pfBookItem;
    public Transform tfLeftGroup;
    public Transform tfRightGroup;
    public UILabel labelTitle;
    public UISlider sliderLight;
    public UILabel labelLightNum;
    public UISprite spriteCrown;
    public UILabel labelDesc;
    public GameObject objBtnFirst;
    public GameObject objBtnSecond;
    public GameObject objDisableFirst;
    public GameObject objDisableSecond;

    public GameObject effFirst;
    public TweenScale tsFirst;
    public TweenPosition tpFirst;
    public GameObject effSecond;
    public TweenScale tsSecond;
    public TweenPosition tpSecond;

    public GameObject objFrom;
    public UILabel labelAnimalName;
    public UILabel labelAnimalFrom;
    public UITexture texAnimal;

    public GameObject objDraw;
    public UILabel labelDrawNum;
    public UITexture texDraw;
    public UIButton btnDraw;
    public GameObject objBtnShare;
    public UILabel labelDrawDesc;
    public UILabel labelDrawReward;
    public UILabel labelDrawShare;
    public UILabel labelDraw;

    private AnimalCategory mCategory;
    private int mCategoryIndex;
    private int mCategoryCount;

    private int mLightType;
    private bool mDrawed;
    private bool mFirstGift;
    private bool mSecondGift;

    private List<BookItem> mItems = new List<BookItem>();
	
    public void OnClickBack()
    {
        InstanceMng.instance.uiInfo.categoryIndex = 0;
        InstanceMng.instance.uiMng.PopState();
    }

    /// <summary>
    /// Categories wrap around at both ends, and each switch first closes the source popup.
    /// </summary>
    public void OnClickNext()
    {
        this.OnClickEmety();
        this.mCategoryIndex++;
        if (this.mCategoryIndex >= this.mCategoryCount)
        {
            this.mCategoryIndex = 0;
        }
        this.UpdateList();
    }

    public void OnClickLast()
    {
        this.OnClickEmety();
        this.mCategoryIndex--;
        if (this.mCategoryIndex < 0)
        {
            this.mCategoryIndex = this.mCategoryCount - 1;
        }
        this.UpdateList();
    }

    /// <summary>
    /// Selects which reward the draw popup refers to, 0 for first and 1 for second; ShowDraw,
    /// OnClickDraw and OnDraw read mLightType, so it is set first.
    /// </summary>
    public void OnClickFirst()
    {
        this.OnClickEmety();
        mLightType = 0;
        mDrawed = mCategory.firstDrawed;
        ShowDraw();
    }

    public void OnClickSecond()
    {
        this.OnClickEmety();
        mLightType = 1;
        mDrawed = mCategory.secondDrawed;
        ShowDraw();
    }

    public void OnClickEmety()
    {
        objFrom.SetActive(false);
        texAnimal.mainTexture = null;
    }

    public void OnClickDraw()
    {
        // The claim is handled by the category module, which reports back through OnDraw.
        InstanceMng.instance.GetLogicModule<IAnimalCategory>().Draw(mCategory, mLightType, OnDraw);
    }

    private void OnDraw(int statusCode)
    {
        // Only status 0 closes the popup and hides the effect and rewinds the tweens of the reward
        // type drawn; other codes leave the popup open.
        if (statusCode == 0)
        {
            OnClickClose();

            if (mLightType == 0)
            {
                effFirst.SetActive(false);
                tsFirst.ResetToBeginning();
                tsFirst.enabled = false;
                tpFirst.ResetToBeginning();
                tpFirst.enabled = false;
            }
            else
            {
                effSecond.SetActive(false);
                tsSecond.ResetToBeginning();
                tsSecond.enabled = false;
                tpSecond.ResetToBeginning();
                tpSecond.enabled = false;
            }
        }
    }

    public void OnClickShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_BOOK;
        PopupMng.Show(UIState.SHARE);
    }

    public void OnClickClose()
    {
        objDraw.SetActive(false);
        texDraw.mainTexture = null;
    }

	void Awake()
    {
        GameObject obj = null;
        for (int i = 0; i < 18; i++)
        {
            // Slots fill rows of six: the first three of each row go to the left page, the next
            // three to the right. Slot 10, for example, goes right (10 % 6 = 4), with x = 1 * 140
            // and y = 1 * -145.
            obj = GameTool.Inst(pfBookItem, (i % 6) < 3 ? tfLeftGroup : tfRightGroup);
            obj.transform.localPosition = new Vector3((i % 3) * 140.0f, (i / 6) * -145.0f, 0.0f);
            obj.transform.localEulerAngles = BookItem.sEulerAngles[i];
            obj.name = string.Format("BookItem{0}", i);
            obj.SetActive(false);

            BookItem item = obj.GetComponent<BookItem>();
            item.Init(this);
            item.SetBorderView(BookItem.sVisiables[i]);
            mItems.Add(item);
        }

        labelDrawReward.text = InstanceMng.instance.GetDesc(120010);
        labelDrawShare.text = InstanceMng.instance.GetDesc(40019);
        labelDraw.text = InstanceMng.instance.GetDesc(200017);

        // Read once, so OnClickNext and OnClickLast wrap using the count present at Awake.
        mCategoryCount = InstanceMng.instance.GetLogicModule<IAnimalCategory>().animalCategorys.Count;
    }

    protected override void OnOpen()
    {
        // Resumes at the category stored by the last UpdateList, or at 0 after OnClickBack.
        mCategoryIndex = InstanceMng.instance.uiInfo.categoryIndex;
        UpdateList();
        if (User.mainUser.NeedGuide(User.GUIDE_BOOK))
        {
            GuideHandlerBase.CreateHandler(GuideHandleEntry.Book, GuideEndType.NONE, 0);
        }
    }
    protected override void OnClose()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            BookItem item = mItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }

        // Clearing the items and popups on close drops their textures; UpdateList sets mCategory
        // again on the next open.
        mCategory = null;
        OnClickEmety();
        OnClickClose();
    }

    void UpdateList()
    {
        // Stored at once so the category survives closing the panel or opening the card view.
        InstanceMng.instance.uiInfo.categoryIndex = mCategoryIndex;
        mCategory = InstanceMng.instance.GetLogicModule<IAnimalCategory>().animalCategorys[mCategoryIndex];
        labelTitle.text = GameTool.GetStringByLanguage(mCategory.name);

        labelDesc.text = GameTool.GetStringByLanguage(mCategory.discription);

        // lightCount counts collected animals (lightCount 1 or 2); lightCount2 counts only those
        // at 2.
        int lightCount = 0;
        int lightCount2 = 0;
        for (int i = 0; i < mItems.Count; i++)
        {
            BookItem item = mItems[i];
            // Slots beyond the category's animal count are hidden.
            if (i < mCategory.animalDefIds.Count)
            {
                item.gameObject.SetActive(true);
                AnimalDef def = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mCategory.animalDefIds[i]);
                item.SetData(def);

                // 现在光的概念变成了图签获得了
                if (def.lightCount == 1)
                {
                    lightCount++;
                }
                else if (def.lightCount == 2)
                {
                    lightCount++;
                    lightCount2++;
                }
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }

        sliderLight.value = (float)lightCount / (float)mCategory.animalDefIds.Count;
        // Shown padded to two digits: 7 of 12 collected gives 07/12, with the slider at 7 / 12 ≈
        // 0.58.
        labelLightNum.text = string.Format("{0:00}/{1:00}", lightCount, mCategory.animalDefIds.Count);

        // The first reward unlocks when every animal in the category is collected, the second when
        // every one has lightCount 2.
        mFirstGift = lightCount == mCategory.animalDefIds.Count;
        mSecondGift = lightCount2 == mCategory.animalDefIds.Count;
        // The effect and its tweens run only while a reward is unlocked and not yet drawn;
        // otherwise the tweens are rewound to their start so they replay from the beginning when
        // shown again.
        if (mFirstGift && !mCategory.firstDrawed)
        {
            effFirst.SetActive(true);
            tsFirst.enabled = true;
            tpFirst.enabled = true;
        }
        else
        {
            effFirst.SetActive(false);
            tsFirst.ResetToBeginning();
            tsFirst.enabled = false;
            tpFirst.ResetToBeginning();
            tpFirst.enabled = false;
        }
        if (mSecondGift && !mCategory.secondDrawed)
        {
            effSecond.SetActive(true);
            tsSecond.enabled = true;
            tpSecond.enabled = true;
        }
        else
        {
            effSecond.SetActive(false);
            tsSecond.ResetToBeginning();
            tsSecond.enabled = false;
            tpSecond.ResetToBeginning();
            tpSecond.enabled = false;
        }

        // Frees textures from the previous category's portraits that are no longer referenced.
        Resources.UnloadUnusedAssets();
    }

    public void SelectBook(BookItem item)
    {
        objFrom.SetActive(true);
        // Places the popup at the slot's position in panel space, the page group's offset plus the
        // slot's, shifted by (29, 107).
        objFrom.transform.localPosition = item.transform.parent.localPosition + item.transform.localPosition + new Vector3(29.0f, 107.0f, 0);
        AnimalDef def = item.data;
        labelAnimalName.text = GameTool.GetStringByLanguage(def.name);
        // Sources not listed below keep description 120002; market and market diamond share
        // 120003.
        string sourceText = InstanceMng.instance.GetDesc(120002);
        if (def.source == AnimalDef.SOURCE_MARKET || def.source == AnimalDef.SOURCE_MARKET_DIAMOND)
        {
            sourceText = InstanceMng.instance.GetDesc(120003);
        }
        else if (def.source == AnimalDef.SOURCE_MIX)
        {
            sourceText = InstanceMng.instance.GetDesc(120004);
        }
        else if (def.source == AnimalDef.SOURCE_MIX_JEWEL)
        {
            sourceText = InstanceMng.instance.GetDesc(120008);
        }
        else if (def.source == AnimalDef.SOURCE_MIX_LIMIT)
        {
            sourceText = InstanceMng.instance.GetDesc(120009);
        }
        else if (def.source == AnimalDef.SOURCE_FUSION)
        {
            sourceText = InstanceMng.instance.GetDesc(120011);
        }
        else if (def.source == AnimalDef.SOURCE_FUSION_LIMIT)
        {
            sourceText = InstanceMng.instance.GetDesc(120012);
        }
        else if (def.source == AnimalDef.SOURCE_SHIPPING)
        {
            sourceText = InstanceMng.instance.GetDesc(120013);
        }
        else if (def.source == AnimalDef.SOURCE_INVITATION)
        {
            sourceText = InstanceMng.instance.GetDesc(120014);
        }
        else if (def.source == AnimalDef.SOURCE_DIAMOND_TWO)
        {
            sourceText = InstanceMng.instance.GetDesc(120015);
        }

        labelAnimalFrom.text = string.Format(InstanceMng.instance.GetDesc(120001), sourceText);
        InstanceMng.instance.resLoader.GetUITex(def.portrait, delegate(string path, object obj, object param)
        {
            Texture texture = obj as Texture;
            if (texture != null && null != texAnimal)
            {
                texAnimal.mainTexture = texture;
            }
        }, null, string.Empty);
    }

    private void ShowDraw()
    {
        objDraw.SetActive(true);
        // With sharing available the draw button sits at -127; an undrawn reward moves the share
        // button to 127 beside it, while a drawn one hides the draw button and centres the share
        // button. With sharing hidden the draw button is centred alone.
        bool share_hidden = InstanceMng.instance.GetLogicModule<ISystem>().CheckFunctionHidden(ServerConfig.FUNCTION_SHARE);
        if (share_hidden)
        {
            objBtnShare.SetActive(false);
            btnDraw.transform.localPosition = Vector3.zero;
        }
        else
        {
            objBtnShare.SetActive(true);
            btnDraw.transform.localPosition = new Vector3(-127.0f, 0.0f, 0.0f);
        }

        if (!mDrawed)
        {
            objBtnShare.transform.localPosition = new Vector3(127.0f, 0.0f, 0.0f);
            btnDraw.gameObject.SetActive(true);
        }
        else
        {
            objBtnShare.transform.localPosition = Vector3.zero;
            btnDraw.gameObject.SetActive(false);
        }

        string icon = string.Empty;
        if (mLightType == 0)
        {
            // The draw button is clickable only once the matching reward is unlocked, and the
            // description switches between 120005 when unlocked and 120006 or 120007 otherwise.
            btnDraw.isEnabled = mFirstGift;
            labelDrawDesc.text = InstanceMng.instance.GetDesc(mFirstGift ? 120005 : 120006);
            labelDrawNum.text = string.Format("+{0}", mCategory.count1);
            // A reward is shown by its prop's icon when a prop is set, otherwise by the portrait
            // of its animal definition.
            if (mCategory.prop1 != null)
            {
                icon = mCategory.prop1.icon;
            }
            else
            {
                AnimalDef def = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mCategory.animalDefId1);
                icon = def.portrait;
            }
        }
        else
        {
            btnDraw.isEnabled = mSecondGift;
            labelDrawDesc.text = InstanceMng.instance.GetDesc(mSecondGift ? 120005 : 120007);
            labelDrawNum.text = string.Format("+{0}", mCategory.count2);
            if (mCategory.prop2 != null)
            {
                icon = mCategory.prop2.icon;
            }
            else
            {
                AnimalDef def = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mCategory.animalDefId2);
                icon = def.portrait;
            }
        }

        InstanceMng.instance.resLoader.GetUITex(icon, delegate(string path, object obj, object param)
        {
            Texture texture = obj as Texture;
            if (texture != null && null != texAnimal)
            {
                texDraw.mainTexture = texture;
            }
        }, null, string.Empty);
    }
}
