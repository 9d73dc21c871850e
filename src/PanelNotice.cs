/*
 * Shows the notice board: a scrolling list of notices, each with title, text and start time,
 * stacked top to bottom with the height of each entry following its text length. Leaving the
 * screen goes to the lobby or the check-in screen depending on the player's check-in state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NoticeItem : MonoBehaviour
{
    public UILabel labelTitle;
    public UILabel labelDesc;
    public UILabel labelTime;
    public Transform tfOffset;
    public BoxCollider2D bcItem;

    private Notice mData;

    /// <summary>
    /// Null only stores the empty data and returns, leaving the old label texts in place.
    /// </summary>
    public void SetData(Notice data)
    {
        mData = data;

        if (mData == null)
        {
            return;
        }
        labelTitle.text = mData.name;
        labelDesc.text = mData.value;
        time_t time = new time_t(mData.startTime);
        labelTime.text = string.Format(InstanceMng.instance.GetDesc(90001), 
            time.dTime.Year, time.dTime.Month, time.dTime.Day, time.dTime.Hour, time.dTime.Minute);

        // The offset and collider follow the text height; a description 60 high gives 152, so the
        // collider spans 152 with its center at -76.
        float height = GetHeight();
        tfOffset.localPosition = new Vector3(0, -height);
        bcItem.center = new Vector2(0, -height / 2);
        bcItem.size = new Vector2(bcItem.size.x, height);
    }

    /// <summary>
    /// The description height plus a fixed 92 for the title and time rows.
    /// </summary>
    public float GetHeight()
    {
        return labelDesc.height + 92;
    }
}

public class PanelNotice : PanelLogic
{
    public GameObject pfNoticeItem;
    public UIScrollView svItem;
    public Transform tfOffset;
    public UILabel lableNotic;

    private List<NoticeItem> mItems = new List<NoticeItem>();

    public void OnClickBack()
    {
        CheckinInfo checkinInfo = InstanceMng.instance.GetLogicModule<ICheckin>().checkinInfo;
        // Players who have checked in return to the lobby; the rest go to the check-in screen.
        if (checkinInfo.checkin == true)
        {
            InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
        }
        else
        {
            InstanceMng.instance.uiMng.SetState(UIState.CHECKIN);
        }
    }

    protected override void OnOpen()
    {
        UpdateInfo();
    }

    protected override void OnClose()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            NoticeItem item = mItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        lableNotic.text = InstanceMng.instance.GetDesc(250001);
    }

    private void OnEffEnd()
    {
        this.gameObject.SetActive(true);
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        // Running total of heights going downward: each item is placed at the sum so far, so items
        // 100 and 152 high sit at 0 and -100, and a third at -252.
        float height = 0;
        List<Notice> notices = InstanceMng.instance.GetLogicModule<INotice>().notices;
        for (int i = 0; i < notices.Count; i++)
        {
            NoticeItem item = null;
            if (i < mItems.Count)
            {
                item = mItems[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameTool.Inst(pfNoticeItem, tfOffset);
                item = go.GetComponent<NoticeItem>();
                item.name = string.Format("NoticeItem{0:000}", i);
                mItems.Add(item);
            }
            item.SetData(notices[i]);
            item.transform.localPosition = new Vector3(0, height, 0);
            height -= item.GetHeight();
        }

        for (int i = notices.Count; i < mItems.Count; i++)
        {
            mItems[i].gameObject.SetActive(false);
        }

        svItem.ResetPosition();
    }
}
