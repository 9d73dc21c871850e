/*
 * Panel that lists the group-buy entries. On open, UpdateInfo reuses or instantiates one
 * GroupBuyItem per data entry and hides the spare ones. After one frame it scrolls either to a
 * saved offset or to the first entry in hold or upcoming. Update ticks every item's UpdateEx at a
 * fixed interval. Items call SelectItem to show their codes and SelectCard to open the card view,
 * and OnClose clears the items' data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelGroupBuy : PanelLogic {
    public GameObject pfGroupBuyItem;
    public UILabel labelLimitBuy;
    public UIScrollView svItem;
    public UIGrid gridItem;
    public GameObject objHelp;
    public UILabel labelHelpTitle;
    public UILabel labelHelp0;
    public UILabel labelHelp1;
    public UILabel labelHelp2;
    public UILabel labelHelp3;
    public UILabel labelHelp4;
    public UILabel labelHelp5;

    public UILabel labelMyNum;
    public UILabel labelNum;
    public TweenPosition tpNum;

    /// <summary>
    /// Pooled items in grid order. The list never shrinks; spare items are deactivated instead.
    /// </summary>
    private List<GroupBuyItem> mItems = new List<GroupBuyItem>();
    /// <summary>
    /// Milliseconds accumulated since the last UpdateEx sweep.
    /// </summary>
    private float mDeltaTime = 0;
    /// <summary>
    /// Scroll view position captured in Awake; saved offsets are relative to it.
    /// </summary>
    Vector3 mInitPos = Vector3.zero;
    private GroupBuyItem mSelectItem;

    static BtnClickCallBack rm;

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickHelp()
    {
        objHelp.SetActive(true);
    }

    public void OnClickCloseHelp()
    {
        objHelp.SetActive(false);
    }

    void Awake()
    {
        labelLimitBuy.text = InstanceMng.instance.GetDesc(150005);
        labelHelpTitle.text = InstanceMng.instance.GetDesc(151001);
        labelHelp0.text = InstanceMng.instance.GetDesc(151002);
        labelHelp1.text = InstanceMng.instance.GetDesc(151003);
        labelHelp2.text = InstanceMng.instance.GetDesc(151004);
        labelHelp3.text = InstanceMng.instance.GetDesc(151005);
        labelHelp4.text = InstanceMng.instance.GetDesc(151007);
        labelHelp5.text = InstanceMng.instance.GetDesc(151006);
        labelMyNum.text = InstanceMng.instance.GetDesc(150023);
        objHelp.SetActive(false);
        mInitPos = svItem.transform.localPosition;
    }

    protected override void OnOpen()
    {
        UpdateInfo();
    }

    protected override void OnClose()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            GroupBuyItem item = mItems[i];
            item.SetData(null);
        }
    }

    /// <summary>
    /// Saves the scroll offset from mInitPos so SetHoldPos can restore it when the panel opens
    /// again, then pushes the card state. The animal id is set to 0 and the definition id is taken
    /// from the item.
    /// </summary>
    public void SelectCard(GroupBuyItem item)
    {
        UIInfo info = InstanceMng.instance.uiInfo;
        info.saveGroupBuyPos = true;
        info.groupBuyPos = svItem.transform.localPosition - mInitPos;
        info.cardAnimalId = 0;
        info.cardAnimalDefId = item.data.activityItem.animalDefId;

        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.CARD);
    }

    /// <summary>
    /// Each frame adds its time in whole milliseconds, truncated, so 16.7 ms adds 16. Every item's
    /// countdown refreshes once the sum exceeds DELTA_TIME_THRESHOLD.
    /// </summary>
    void Update()
    {
        mDeltaTime += (int)(Time.deltaTime * LogicTime.MILLISECOND_IN_SECONDS);
        if (mDeltaTime > LogicTime.DELTA_TIME_THRESHOLD)
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                mItems[i].UpdateEx();
            }

            mDeltaTime = 0;
        }
    }

    /// <summary>
    /// Lists the item's codes, each followed by ";", or a fixed message when it has none, then
    /// replays the tween.
    /// </summary>
    public void SelectItem(GroupBuyItem item)
    {
        mSelectItem = item;

        string str = string.Empty;
        if (mSelectItem.data.relativeCodes != null)
        {
            for (int i = 0; i < mSelectItem.data.relativeCodes.Count; i++)
            {
                str += string.Format("{0};", (mSelectItem.data.relativeCodes[i]));
            }
        }
        else
        {
            str = InstanceMng.instance.GetDesc(150026);
        }

        labelNum.text = str;

        tpNum.ResetToBeginning();
        tpNum.PlayForward();
    }

    public void UpdateInfo()
    {
        List<GroupBuyData> datas = InstanceMng.instance.GetLogicModule<IGroupBuy>().datas;

        // Without data the panel shows a message and leaves once the message is confirmed.
        if (datas == null)
        {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(150021), InstanceMng.instance.GetDesc(10001),
                delegate(object obj)
                {
                    InstanceMng.instance.uiMng.PopState();
                });
            return;
        }

        for (int i = 0; i < datas.Count; i++)
        {
            GroupBuyItem gb = null;
            // Existing items are reactivated and reused before any new ones are instantiated.
            if (i < mItems.Count)
            {
                gb = mItems[i];
                gb.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfGroupBuyItem, gridItem.transform);
                gb = go.GetComponent<GroupBuyItem>();
                // Index padded to three digits, for example "GroupBuyItem007".
                gb.name = string.Format("GroupBuyItem{0:000}", i);
                gb.Init(this);
                mItems.Add(gb);
            }

            gb.SetData(datas[i]);
        }

        for (int i = datas.Count; i < mItems.Count; i++)
        {
            mItems[i].gameObject.SetActive(false);
        }

        // Requests a grid reposition, then starts the coroutine that waits a frame before moving
        // the scroll view.
        gridItem.repositionNow = true;
        StartCoroutine(SetHoldPos());
    }

    /// <summary>
    /// A saved offset is used once and then cleared. Otherwise the view scrolls left by i cell
    /// widths to the first item in hold or upcoming; index 2 with cell width 300 moves it by -600.
    /// </summary>
    private IEnumerator SetHoldPos()
    {
        yield return null;

        UIInfo info = InstanceMng.instance.uiInfo;
        if (info.saveGroupBuyPos)
        {
            info.saveGroupBuyPos = false;
            svItem.MoveRelative(info.groupBuyPos);
        }
        else
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                GroupBuyItem item = mItems[i];
                if (item.state == GroupBuyItem.GroupBuyState.GBS_HOLD)
                {
                    svItem.MoveRelative(new Vector3(-gridItem.cellWidth * (float)i, 0, 0));
                    break;
                }
                else if (item.state == GroupBuyItem.GroupBuyState.GBS_UPCOMING)
                {
                    svItem.MoveRelative(new Vector3(-gridItem.cellWidth * (float)i, 0, 0));
                    break;
                }
            }
        }
    }
}
