/*
 * Runs the forenotice screen, a pager of activity pages with a row of indicator dots and a rewards
 * popup. OnOpen reads the forenotice data and rewards from IForenotice, then rebuilds one
 * ForenoticeItem per activity item, sorted by step, plus one final page for the activity itself.
 * Each page has a SelectItem dot at the same index, and both pools are kept for reuse across
 * openings. The left and right buttons move a clamped index and call SelectItem, which shows only
 * the chosen page and lights its dot. The draw and get buttons choose their text and action from
 * the activity target and the low bit of drawState.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class PanelForenotice : PanelLogic
{
    public GameObject pfForenoticeItem;
    public GameObject pfSelectItem;

    public GameObject objPosition;
    public GameObject objRewards;

    public UIScrollView svTex;
    public UIGrid gridItem;
    public UISprite spriteGift;

    public UILabel labelVersion;
    public UILabel labelGet;
    public UILabel labelDescription;

    public UICommonIcon[] icons;

    private ChargeActivityData mData;
    /// <summary>
    /// This list and mSelects stay parallel: entry i in each belongs to the same page, and
    /// SelectItem relies on that.
    /// </summary>
    private List<ForenoticeItem> mItems = new List<ForenoticeItem>();
    private List<SelectItem> mSelects = new List<SelectItem>();
    private ForenoticeItem mSelectItem;
    /// <summary>
    /// This is the index of the page currently shown. The arrow buttons clamp it to 0 through
    /// mItems.Count - 1.
    /// </summary>
    private int index;

    private List<DropGroupItem> mRewards = new List<DropGroupItem>();
    
    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    /// <summary>
    /// A target above 7 gets one fixed text pair. Otherwise bit 0 of drawState decides between the
    /// text for the draw-request case and the text for the already-set case.
    /// </summary>
    public void OnClickDraw()
    {
        if (mData.activity.target>7)
        {
            labelDescription.text = InstanceMng.instance.GetDesc(330002);
            labelGet.text = InstanceMng.instance.GetDesc(330005);

        }
        else
        {
            int state = mData.drawState & 0x01;
            if (state == 0)
            {
                labelDescription.text = InstanceMng.instance.GetDesc(330003);
                labelGet.text = InstanceMng.instance.GetDesc(200017);
            }
            else
            {
                labelDescription.text = InstanceMng.instance.GetDesc(330006);
                labelGet.text = InstanceMng.instance.GetDesc(330005);
            }
        }

        ShowGift(mRewards);
        objRewards.SetActive(true);
    }

    /// <summary>
    /// These branches match OnClickDraw. A target above 7 only closes the popup. A clear bit 0
    /// sends Draw, and OnGet leaves the screen on success. A set bit 0 leaves the screen at once.
    /// </summary>
    public void OnClickGet()
    {
        if (mData.activity.target>7)
        {
            objRewards.SetActive(false);
            return;
        }

        int state = mData.drawState & 0x01;
        if (state == 0)
            InstanceMng.instance.GetLogicModule<IForenotice>().Draw(OnGet);
        else
            InstanceMng.instance.uiMng.PopState();
    }

    private void OnGet(int statusCode)
    {
        if (statusCode == 0)
            InstanceMng.instance.uiMng.PopState();
    }
    

    /// <summary>
    /// At index 0 this reselects the first page rather than wrapping around.
    /// </summary>
    public void OnClickLeft()
    {
        if (index>0)
        {
            index--;
            SelectItem(mItems[index]);
        }
        else
        {
            index = 0;
            SelectItem(mItems[index]);
        }

    }

    /// <summary>
    /// On the last page this reselects that page. For example, with 3 activity items there are 4
    /// pages, and Right at index 3 stays at 3.
    /// </summary>
    public void OnClickRight()
    {
        if (index<mItems.Count-1)
        {
            index++;
            SelectItem(mItems[index]);
        }
        else
        {
            index = mItems.Count - 1;
            SelectItem(mItems[index]);
        }
    }

    protected override void OnOpen()
    {
        UpdateInfo();
    }

    /// <summary>
    /// Pooled pages and dots are only cleared and hidden here, not destroyed. UpdateList reuses
    /// them on the next open.
    /// </summary>
    protected override void OnClose()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            ForenoticeItem item = mItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
        for (int i = 0; i < mSelects.Count; i++)
        {
            SelectItem item = mSelects[i];
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Every page except the chosen one is hidden. The gift sprite and version label end up visible
    /// only when the chosen page is the last one, the page built from the activity itself.
    /// </summary>
    public void SelectItem(ForenoticeItem item)
    {
        mSelectItem = item;

        for (int i = 0; i < mItems.Count; i++)
        {
            ForenoticeItem fitem = mItems[i];
            if (fitem.Equals(item))
            {
                fitem.gameObject.SetActive(true);
                mSelects[i].Show(true);
                if (i == mItems.Count - 1)
                {
                    spriteGift.gameObject.SetActive(true);
                    labelVersion.gameObject.SetActive(true);
                }
                else
                {
                    spriteGift.gameObject.SetActive(false);
                    labelVersion.gameObject.SetActive(false);
                }
            }
            else
            {
                spriteGift.gameObject.SetActive(false);
                labelVersion.gameObject.SetActive(false);
                fitem.gameObject.SetActive(false);
                mSelects[i].Show(false);
            }
            
        }
    }
    private void UpdateInfo()
    {
        mData = InstanceMng.instance.GetLogicModule<IForenotice>().forenotice;
        mRewards = InstanceMng.instance.GetLogicModule<IForenotice>().rewards;
        labelVersion.text = InstanceMng.instance.GetDesc(330001);
        UpdateList();
    }

    private void UpdateList()
    {
        // With no item list, the screen shows an alert whose button leaves the screen, and nothing
        // is built.
        List<ActivityItem> items = mData.activity.items;
        if (items == null)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(150019),
                    InstanceMng.instance.GetDesc(10001), obj =>
                    {
                        InstanceMng.instance.uiMng.PopState();
                    }, null, 0);
            return;
        }
        // The sort works on the activity's own list, so its order changes for every holder of that
        // list.
        items.Sort((ActivityItem x, ActivityItem y) =>
        {
            return x.step.CompareTo(y.step);
        });

        // The loop runs one step past the item count to make the extra final page. Existing pool
        // entries are reactivated, and new ones are created with zero-padded names such as
        // "ForenoticeItem003".
        for (int i = 0; i < items.Count + 1; i++)
        {
            ForenoticeItem item = null;
            SelectItem sitem = null;
            if (i < mItems.Count)
            {
                item = mItems[i];
                item.gameObject.SetActive(true);

                sitem = mSelects[i];
                sitem.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfForenoticeItem, objPosition.transform);
                item = go.GetComponent<ForenoticeItem>();
                item.name = string.Format("ForenoticeItem{0:000}", i);
                mItems.Add(item);

                GameObject gos = GameTool.Inst(pfSelectItem, gridItem.transform);
                sitem = gos.GetComponent<SelectItem>();
                sitem.name = string.Format("SelectItem{0:000}", i);
                mSelects.Add(sitem);
            }
            if (i != items.Count)
            {
                item.SetData(items[i]);

            }
            else
            {
                item.SetLateData(mData.activity);
            }
        }

        // The view always starts on the first page after a rebuild.
        SelectItem(mItems[0]);

        // The grid and scroll view are re-laid out after the dots are added. Unused assets are
        // then released, such as textures that pages no longer reference.
        gridItem.repositionNow = true;

        svTex.ResetPosition();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// All icons are hidden first, then slots are filled by reward count, placed symmetrically
    /// around index 2. For example, 4 rewards use slots 0, 1, 3 and 4 and leave the middle one
    /// empty. A count of 0 or above 5 leaves every icon hidden.
    /// </summary>
    private void ShowGift(List<DropGroupItem> items)
    {
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].gameObject.SetActive(false);
        }

        switch (items.Count)
        {
            case 1:
                icons[2].SetCommonIcon(items[0].displayData);
                break;
            case 2:
                icons[1].SetCommonIcon(items[0].displayData);
                icons[3].SetCommonIcon(items[1].displayData);
                break;
            case 3:
                icons[1].SetCommonIcon(items[0].displayData);
                icons[2].SetCommonIcon(items[1].displayData);
                icons[3].SetCommonIcon(items[2].displayData);
                break;
            case 4:
                icons[0].SetCommonIcon(items[0].displayData);
                icons[1].SetCommonIcon(items[1].displayData);
                icons[3].SetCommonIcon(items[2].displayData);
                icons[4].SetCommonIcon(items[3].displayData);
                break;
            case 5:
                for (int i = 0; i < icons.Length; i++)
                {
                    icons[i].SetCommonIcon(items[i].displayData);
                }
                break;
        }

    }
}
