/*
 * Shows up to four level-reward pages, one per toggle, and lets the player claim a page's reward.
 * UpdateInfo reads the reward list and the user from logic modules, loads each page's background
 * texture, shows one toggle per entry and enters the first page. The levelType setter then clears
 * the pooled item views and fills one of three grids (two, six or twelve slots), chosen by how
 * many drop items the page has. Reward item views call back into the SelectXItem methods and
 * GetDropGroupId to record the chosen item. OnClickDraw sends the claim with that id, and GetDraw
 * either rebuilds the panel or shows a message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelLevelReward : PanelLogic
{
	public GameObject pfTwoRewardItem;
    public GameObject pfSixRewardItem;
    public GameObject pfTwelveRewardItem;
    public UIGrid gridTwoRewardItem;
    public UIScrollView svTwoReward;
    public UIGrid gridSixRewardItem;
    public UIScrollView svSixReward;
    public UIGrid gridTwelveRewardItem;
    public UIScrollView svTwelveReward;
    public UITexture[] texBg;
    public UIToggle toggle01;
    public UIToggle toggle02;
    public UIToggle toggle03;
    public UIToggle toggle04;
    public UILabel labelLevel01;
    public UILabel labelLevel02;
    public UILabel labelLevel03;
    public UILabel labelLevel04;
    public UILabel labelDescribe;
    public UILabel labelAllDraw;
    public UILabel labelDraw;
    public UIButton btnDraw;
    public UISprite spriteBalck;
    public UILabel labelDrawLevel;
    public GameObject objPanelUnLock;
    public Transform tfClose;

	/// <summary>
	/// Item views for each grid size. They are created on demand, reused across page switches, and
	/// hidden rather than destroyed by ClearList.
	/// </summary>
	private List<TwoRewardItem> mTwoRewardItem = new List<TwoRewardItem>();
    private List<SixRewardItem> mSixRewardItem = new List<SixRewardItem>();
    private List<TwelveRewardItem> mTwelveRewardItem = new List<TwelveRewardItem>();

    /// <summary>
    /// Id of the drop item picked on the current page; 0 means nothing is picked, and every
    /// EnterPage call resets it to 0.
    /// </summary>
    private long dropGroupItemId;
    /// <summary>
    /// Level and draw type of the page on screen. EnterPage copies them in, and OnClickDraw and the
    /// SelectXItem methods read them.
    /// </summary>
    private int RewardLevel;
    private int LevelDrawType;

    /// <summary>
    /// Reward entries from the level-reward module. Page N reads index N-1, and UpdateInfo shows
    /// only as many toggles as the list has entries.
    /// </summary>
    private List<LevelReward> mData;

	private User user;

	public enum LevelType
    {
        LT_NULL, LT_01, LT_02, LT_03, LT_04
    }
    private LevelType mLevelType;
    /// <summary>
    /// Pages are switched through this write-only property. Assigning the current value does
    /// nothing; a new value clears all views and enters the matching page. Assigning LT_NULL clears
    /// the views without entering any page.
    /// </summary>
    private LevelType levelType
    {
        set
        {
            if (mLevelType != value)
            {
                mLevelType = value;
                ClearList();

				switch (mLevelType)
				{
					case LevelType.LT_01:
					EnterPage01(mData[0]);
					break;

					case LevelType.LT_02:
					EnterPage02(mData[1]);
					break;

					case LevelType.LT_03:
					EnterPage03(mData[2]);
					break;

					case LevelType.LT_04:
					EnterPage04(mData[3]);
					break;
				}
            }
        }
    }

    /// <summary>
    /// Maps a reward's level to its index in mData, which is also its slot in texBg. For example,
    /// levels 10 and 20 give {10:0, 20:1}; if two entries share a level, the later index wins.
    /// </summary>
    private Dictionary<int, int> bgIndex = new Dictionary<int, int>();




	public void OnClickBack()
	{
		InstanceMng.instance.uiMng.PopState();
    }

	/// <summary>
	/// Each open rebuilds the panel from the modules' current data.
	/// </summary>
	protected override void OnOpen()
    {
		UpdateInfo();
    }

    /// <summary>
    /// Hides the pooled items and backgrounds, so the next open starts from an empty view.
    /// </summary>
    protected override void OnClose()
    {
        ClearList();
    }

	public void UpdateInfo()
	{
		// Both values are re-read on every call, which lets UpdateInfo also serve as the refresh
		// after a successful claim. A null list leaves every view untouched.
		mData = InstanceMng.instance.GetLogicModule<ILevelReward>().levelReward;
        user = InstanceMng.instance.GetLogicModule<IUser>().user;
        bgIndex.Clear();


            if (mData != null)
            {
                for (int i = 0; i < mData.Count; i++)
                {
                    bgIndex[mData[i].level] = i;
                    if (i == 0)
                    {
                        // Textures load asynchronously, and each callback writes into the texBg
                        // slot matching i. A background can therefore appear after its page has
                        // been entered. Only the first four entries get a background.
                        InstanceMng.instance.resLoader.GetUITex(mData[i].backGround,
                        delegate (string url, object obj, object param)
                        {
                            Texture tex = obj as Texture;
                            if (tex != null && texBg != null)
                            {
                                texBg[0].mainTexture = tex;
                            }
                        }, null, mData[i].md5);
                    }

                    else if (i == 1)
                    {
                        InstanceMng.instance.resLoader.GetUITex(mData[i].backGround,
                        delegate (string url, object obj, object param)
                        {
                            Texture tex = obj as Texture;
                            if (tex != null && texBg != null)
                            {
                                texBg[1].mainTexture = tex;
                            }
                        }, null, mData[i].md5);
                    }

                    else if (i == 2)
                    {
                        InstanceMng.instance.resLoader.GetUITex(mData[i].backGround,
                       delegate (string url, object obj, object param)
                       {
                           Texture tex = obj as Texture;
                           if (tex != null && texBg != null)
                           {
                               texBg[2].mainTexture = tex;
                           }
                       }, null, mData[i].md5);
                    }

                    else if (i == 3)
                    {
                        InstanceMng.instance.resLoader.GetUITex(mData[i].backGround,
                      delegate (string url, object obj, object param)
                      {
                          Texture tex = obj as Texture;
                          if (tex != null && texBg != null)
                          {
                              texBg[3].mainTexture = tex;
                          }
                      }, null, mData[i].md5);
                    }
                }

                // Setting the backing field directly, bypassing the setter, makes the next
                // assignment count as a change. The first page is then re-entered with fresh data
                // even if it was already showing.
                mLevelType = LevelType.LT_NULL;
                // If toggle01 is already on, SelectPropType is called directly to enter page one;
                // otherwise toggle01 is switched on instead.
                if (toggle01.value == true)
                {
                    SelectPropType();
                }
                else
                {
                    toggle01.value = true;
                }

                // Shows one toggle per reward entry, up to four. A count of zero or above four
                // leaves the toggles as they were.
                if (mData.Count == 1)
                {
                    toggle01.gameObject.SetActive(true);
                    toggle02.gameObject.SetActive(false);
                    toggle03.gameObject.SetActive(false);
                    toggle04.gameObject.SetActive(false);
                }
                else if (mData.Count == 2)
                {
                    toggle01.gameObject.SetActive(true);
                    toggle02.gameObject.SetActive(true);
                    toggle03.gameObject.SetActive(false);
                    toggle04.gameObject.SetActive(false);
                }
                else if (mData.Count == 3)
                {
                    toggle01.gameObject.SetActive(true);
                    toggle02.gameObject.SetActive(true);
                    toggle03.gameObject.SetActive(true);
                    toggle04.gameObject.SetActive(false);
                }

                else if (mData.Count == 4)
                {
                    toggle01.gameObject.SetActive(true);
                    toggle02.gameObject.SetActive(true);
                    toggle03.gameObject.SetActive(true);
                    toggle04.gameObject.SetActive(true);
                }

                // Labels each existing page's toggle with that page's required level.
                for (int i = 0; i < mData.Count; i++)
                {

                    if (i == 0)
                    {
                        labelLevel01.text = mData[0].level.ToString();
                    }
                    else if (i == 1)
                    {
                        labelLevel02.text = mData[1].level.ToString();
                    }
                    else if (i == 2)
                    {
                        labelLevel03.text = mData[2].level.ToString();
                    }
                    else if (i == 3)
                    {
                        labelLevel04.text = mData[3].level.ToString();
                    }
                }
            }
	}

    /// <summary>
    /// Hides all backgrounds and empties every pooled item in all three grids. The objects stay in
    /// their pools for reuse.
    /// </summary>
    public void ClearList()
    {
        CloseBg();
        RefreshSixReward();
        RefreshTwoReward();
        RefreshTwelveReward();
    }

    /// <summary>
    /// Enters the page of the first toggle that is on, checked from 01 to 04; if none is on,
    /// nothing changes.
    /// </summary>
    public void SelectPropType()
    {
        if (toggle01.value == true)
        {
            levelType = LevelType.LT_01;
        }
        else if (toggle02.value == true)
        {
            levelType = LevelType.LT_02;
        }
        else if (toggle03.value == true)
        {
            levelType = LevelType.LT_03;
        }
        else if (toggle04.value == true)
        {
            levelType = LevelType.LT_04;
        }
    }

    /// <summary>
    /// Resets the picked item, shows this level's background, and stores the level and draw type.
    /// It then fills one grid chosen by the drop group's item count: up to 2 items use the two-slot
    /// grid, 3 to 6 the six-slot grid, 7 to 12 the twelve-slot grid, and more than 12 fill none.
    /// The grid is filled from the module's reward01 list, not from the drop group itself.
    /// </summary>
    void EnterPage01(LevelReward LevelReward01)
    {
        dropGroupItemId = 0;
        texBg[bgIndex[LevelReward01.level]].gameObject.SetActive(true);
        RewardLevel = LevelReward01.level;
        LevelDrawType = LevelReward01.drawType;
        objPanelUnLock.SetActive(false);
        btnDraw.gameObject.SetActive(true);
        labelDescribe.text = GameTool.GetStringByLanguage(LevelReward01.description);

            if (LevelReward01.dropGroup.items.Count <= 2)
            {
                UpdateTwoRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward01);
            }
            else if (LevelReward01.dropGroup.items.Count <= 6 && LevelReward01.dropGroup.items.Count > 2)
            {
                UpdateSixRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward01);
            }
            else if (LevelReward01.dropGroup.items.Count <= 12 && LevelReward01.dropGroup.items.Count > 6)
            {
                UpdateTwelveRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward01);
            }

            // The page is unlocked once the user's level reaches the reward level. For example, a
            // level 8 user on a level 10 page gets the unlock panel, the dark overlay and a level
            // text formatted with 10. A drawType other than 0 or 1 leaves labelDraw's previous
            // text in place.
            if (user.level >= LevelReward01.level)
            {
                if (LevelReward01.drawType == 0)
                {
                    labelDraw.text = InstanceMng.instance.GetDesc(200017);
                }
                else if (LevelReward01.drawType == 1)
                {
                    labelDraw.text = InstanceMng.instance.GetDesc(320001);
                }
                spriteBalck.gameObject.SetActive(false);

            }
            else
            {
                objPanelUnLock.SetActive(true);
                btnDraw.gameObject.SetActive(false);
                spriteBalck.gameObject.SetActive(true);
                labelDrawLevel.text = String.Format(InstanceMng.instance.GetDesc(320005), LevelReward01.level);
            }
    }

    /// <summary>
    /// Same steps as EnterPage01, using mData[1] and the module's reward02 list.
    /// </summary>
    void EnterPage02(LevelReward LevelReward02)
    {
        dropGroupItemId = 0;
        texBg[bgIndex[LevelReward02.level]].gameObject.SetActive(true);
        RewardLevel = LevelReward02.level;
        LevelDrawType = LevelReward02.drawType;
        btnDraw.gameObject.SetActive(true);
        objPanelUnLock.SetActive(false);
        labelDescribe.text = GameTool.GetStringByLanguage(LevelReward02.description);

		if (LevelReward02.dropGroup.items.Count <= 2)
        {
            UpdateTwoRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward02);
        }
        else if (LevelReward02.dropGroup.items.Count <= 6 && LevelReward02.dropGroup.items.Count > 2)
        {
            UpdateSixRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward02);
        }
        else if (LevelReward02.dropGroup.items.Count <= 12 && LevelReward02.dropGroup.items.Count > 6)
        {
            UpdateTwelveRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward02);
        }

        if (user.level >= LevelReward02.level)
        {
            if (LevelReward02.drawType == 0)
            {
                labelDraw.text = InstanceMng.instance.GetDesc(200017);
            }
            else if (LevelReward02.drawType == 1)
            {
                labelDraw.text = InstanceMng.instance.GetDesc(320001);
            }
            spriteBalck.gameObject.SetActive(false);
        }
        else
        {
            objPanelUnLock.SetActive(true);
            btnDraw.gameObject.SetActive(false);
            spriteBalck.gameObject.SetActive(true);
            labelDrawLevel.text = String.Format(InstanceMng.instance.GetDesc(320005), LevelReward02.level);
        }
    }

    /// <summary>
    /// Same steps as EnterPage01, using mData[2] and the module's reward03 list.
    /// </summary>
    void EnterPage03(LevelReward LevelReward03)
    {
        dropGroupItemId = 0;
        texBg[bgIndex[LevelReward03.level]].gameObject.SetActive(true);
        RewardLevel = LevelReward03.level;
        LevelDrawType = LevelReward03.drawType;
        labelDescribe.text = GameTool.GetStringByLanguage(LevelReward03.description);
        btnDraw.gameObject.SetActive(true);
        objPanelUnLock.SetActive(false);

        if (LevelReward03.dropGroup.items.Count <= 2)
        {
            UpdateTwoRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward03);
        }
        else if (LevelReward03.dropGroup.items.Count <= 6 && LevelReward03.dropGroup.items.Count > 2)
        {
            UpdateSixRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward03);
        }
        else if (LevelReward03.dropGroup.items.Count <= 12 && LevelReward03.dropGroup.items.Count > 6)
        {
            UpdateTwelveRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward03);
        }

        if (user.level >= LevelReward03.level)
        {
            if (LevelReward03.drawType == 0)
            {
                labelDraw.text = InstanceMng.instance.GetDesc(200017);
            }
            else if (LevelReward03.drawType == 1)
            {
                labelDraw.text = InstanceMng.instance.GetDesc(320001);
            }
            spriteBalck.gameObject.SetActive(false);
        }
        else
        {
            objPanelUnLock.SetActive(true);
            btnDraw.gameObject.SetActive(false);
            spriteBalck.gameObject.SetActive(true);
            labelDrawLevel.text = String.Format(InstanceMng.instance.GetDesc(320005), LevelReward03.level);
        }
    }

    /// <summary>
    /// Same steps as EnterPage01, using mData[3] and the module's reward04 list.
    /// </summary>
    void EnterPage04(LevelReward LevelReward04)
    {
        dropGroupItemId = 0;
        texBg[bgIndex[LevelReward04.level]].gameObject.SetActive(true);
        RewardLevel = LevelReward04.level;
        LevelDrawType = LevelReward04.drawType;
        btnDraw.gameObject.SetActive(true);
        objPanelUnLock.SetActive(false);
        labelDescribe.text = GameTool.GetStringByLanguage(LevelReward04.description);
        if (LevelReward04.dropGroup.items.Count <= 2)
        {
            UpdateTwoRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward04);
        }
        else if (LevelReward04.dropGroup.items.Count <= 6 && LevelReward04.dropGroup.items.Count > 2)
        {
            UpdateSixRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward04);
        }
        else if (LevelReward04.dropGroup.items.Count <= 12 && LevelReward04.dropGroup.items.Count > 6)
        {
            UpdateTwelveRewardList(InstanceMng.instance.GetLogicModule<ILevelReward>().reward04);
        }

        if (user.level >= LevelReward04.level)
        {
            if (LevelReward04.drawType == 0)
            {
                labelDraw.text = InstanceMng.instance.GetDesc(200017);
            }
            else if (LevelReward04.drawType == 1)
            {
                labelDraw.text = InstanceMng.instance.GetDesc(320001);
            }
            spriteBalck.gameObject.SetActive(false);
        }
        else
        {
            objPanelUnLock.SetActive(true);
            btnDraw.gameObject.SetActive(false);
            spriteBalck.gameObject.SetActive(true);
            labelDrawLevel.text = String.Format(InstanceMng.instance.GetDesc(320005), LevelReward04.level);
        }
    }

    /// <summary>
    /// Hides every background; EnterPage then shows only the current page's background.
    /// </summary>
    void CloseBg()
    {
        for (int i = 0; i < texBg.Length; i++)
        {
            texBg[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called by a reward item view when it is clicked; OnClickDraw sends the stored id.
    /// </summary>
    public void GetDropGroupId(long itemId)
    {
        dropGroupItemId = itemId;
    }

    /// <summary>
    /// Draw type 1 claims without a choice and sends 0 as the item id. Any other type needs an item
    /// picked on the current page; if none is picked, a message is shown and no request is sent.
    /// </summary>
    public void OnClickDraw()
    {
        if (LevelDrawType == 1)
        {
            InstanceMng.instance.GetLogicModule<ILevelReward>().Draw(RewardLevel, 0, new LogicCallback(GetDraw));
        }
        else
        {
            if (dropGroupItemId != 0)
            {
                InstanceMng.instance.GetLogicModule<ILevelReward>().Draw(RewardLevel, dropGroupItemId, new LogicCallback(GetDraw));
            }
            else
            {
                PopupMsg.Show(InstanceMng.instance.GetDesc(320006));
            }
        }
    }

    /// <summary>
    /// Handles the claim result, where 0 means success. On success the panel is rebuilt from the
    /// modules; if the module's list is then null, an alert is shown whose button pops the UI
    /// state. Codes 104 and 1107 each get their own alert, and any other failure code is ignored.
    /// </summary>
    void GetDraw(int statusCode)
    {
        if (statusCode == 0)
        {
            PopupMsg.Show(InstanceMng.instance.GetDesc(280010));
            UpdateInfo();
            if (mData == null)
            {

                PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(320008),
                                  InstanceMng.instance.GetDesc(10001),
                                  delegate (object obj)
                                  {
                                      InstanceMng.instance.uiMng.PopState();
                                  });
            }
        }
        else
        {
            switch (statusCode)
            {
                case 104:
                    PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(320003),
                                      InstanceMng.instance.GetDesc(10001));
                    break;

                case 1107:
                    PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(320004),
                                     InstanceMng.instance.GetDesc(10001));
                    break;
            }
        }
    }




    /// <summary>
    /// Marks the clicked item and clears the mark on every other item in the two-slot pool. With
    /// draw type 1 nothing is marked, because OnClickDraw then ignores the choice. SelectSixItem
    /// and SelectTwelveItem do the same for their pools.
    /// </summary>
    public void SelectTwoItem(TwoRewardItem item)
    {
        if (LevelDrawType == 1) {
            return;
        }
        for (int i = 0; i < mTwoRewardItem.Count; i++)
        {
            TwoRewardItem p = mTwoRewardItem[i];
            if (p.Equals(item) == true)
            {
                p.SelectItem(true);
            }
            else
            {
                p.SelectItem(false);
            }
        }
    }

    public void SelectSixItem(SixRewardItem item)
    {
        if (LevelDrawType == 1) {
            return;
        }
        for (int i = 0; i < mSixRewardItem.Count; i++)
        {
            SixRewardItem p = mSixRewardItem[i];
            if (p.Equals(item) == true)
            {
                p.SelectItem(true);
            }
            else
            {
                p.SelectItem(false);
            }
        }
    }

    public void SelectTwelveItem(TwelveRewardItem item)
    {
        if (LevelDrawType == 1) {
            return;
        }
        for (int i = 0; i < mTwelveRewardItem.Count; i++)
        {
            TwelveRewardItem p = mTwelveRewardItem[i];
            if (p.Equals(item) == true)
            {
                p.SelectItem(true);
            }
            else
            {
                p.SelectItem(false);
            }
        }
    }



    /// <summary>
    /// Clears each item's data and hides it, leaving the item objects in the pool.
    /// </summary>
    void RefreshTwoReward()
    {
        for (int i = 0; i < mTwoRewardItem.Count; i++)
        {
            TwoRewardItem p = mTwoRewardItem[i];
            p.SetData(null);
            p.gameObject.SetActive(false);
        }
    }

    void RefreshSixReward()
    {
        for (int i = 0; i < mSixRewardItem.Count; i++)
        {
            SixRewardItem p = mSixRewardItem[i];
            p.SetData(null);
            p.gameObject.SetActive(false);
        }
    }

    void RefreshTwelveReward()
    {
        for (int i = 0; i < mTwelveRewardItem.Count; i++)
        {
            TwelveRewardItem p = mTwelveRewardItem[i];
            p.SetData(null);
            p.gameObject.SetActive(false);
        }
    }




	/// <summary>
	/// Reuses pooled items by index and creates new ones from the prefab under the grid only when
	/// the pool is shorter than the list. The pool therefore grows to the largest list shown and
	/// never shrinks. New items get Init(this) so their clicks reach this panel.
	/// </summary>
	public void UpdateTwoRewardList(List<DropGroupItem> reward)
    {
        for (int i = 0; i < reward.Count; i++)
        {
            TwoRewardItem item = null;
            if (i < mTwoRewardItem.Count)
            {
                item = mTwoRewardItem[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject obj = GameTool.Inst(pfTwoRewardItem, gridTwoRewardItem.transform);
                item = obj.GetComponent<TwoRewardItem>();
                item.Init(this);
                // Zero-padded index, e.g. i = 7 gives TwoRewardItem007, so alphabetical order
                // matches creation order.
                item.name = string.Format("TwoRewardItem{0:000}", i);
                mTwoRewardItem.Add(item);
            }
            item.SetData(reward[i]);
        }

        for (int i = mTwoRewardItem.Count; i < reward.Count; i++)
        {
            mTwoRewardItem[i].gameObject.SetActive(false);
        }

        // Asks the NGUI grid to lay out its children again, then returns the scroll view to its
        // start so the list is seen from its first item.
        gridTwoRewardItem.repositionNow = true;

        svTwoReward.ResetPosition();

        // Asks Unity to unload assets that nothing references any more, once each time a list is
        // filled.
        UnityEngine.Resources.UnloadUnusedAssets();
    }


	/// <summary>
	/// Same pooling steps as UpdateTwoRewardList, for the six-slot grid.
	/// </summary>
	public void UpdateSixRewardList(List<DropGroupItem> reward)
    {
        for (int i = 0; i < reward.Count; i++)
        {
            SixRewardItem item = null;
            if (i < mSixRewardItem.Count)
            {
                item = mSixRewardItem[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject obj = GameTool.Inst(pfSixRewardItem, gridSixRewardItem.transform);
                item = obj.GetComponent<SixRewardItem>();
                item.Init(this);
                item.name = string.Format("SixRewardItem{0:000}", i);
                mSixRewardItem.Add(item);
            }
            item.SetData(reward[i]);
        }

        for (int i = mSixRewardItem.Count; i < reward.Count; i++)
        {
            mSixRewardItem[i].gameObject.SetActive(false);
        }

		gridSixRewardItem.repositionNow = true;

        svSixReward.ResetPosition();

        UnityEngine.Resources.UnloadUnusedAssets();
    }


	/// <summary>
	/// Same pooling steps as UpdateTwoRewardList, for the twelve-slot grid.
	/// </summary>
	public void UpdateTwelveRewardList(List<DropGroupItem> reward)
    {
        for (int i = 0; i < reward.Count; i++)
        {
            TwelveRewardItem item = null;
            if (i < mTwelveRewardItem.Count)
            {
                item = mTwelveRewardItem[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject obj = GameTool.Inst(pfTwelveRewardItem, gridTwelveRewardItem.transform);
                item = obj.GetComponent<TwelveRewardItem>();
                item.Init(this);
                item.name = string.Format("TwelveRewardItem{0:000}", i);
                mTwelveRewardItem.Add(item);
            }
            item.SetData(reward[i]);
        }

        for (int i = mTwelveRewardItem.Count; i < reward.Count; i++)
        {
            mTwelveRewardItem[i].gameObject.SetActive(false);
        }
        gridTwelveRewardItem.repositionNow = true;

        svTwelveReward.ResetPosition();

        UnityEngine.Resources.UnloadUnusedAssets();
    }
}
