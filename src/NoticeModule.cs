/*
 * Fetches the notice list from the server, stores it newest first by startTime, then calls the
 * caller's callback.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class Notice
{
    public string name;
    public string value;
    public long startTime;
}

public class NoticeModule : ModuleBase, INotice
{
    private const string SERVICE_NAME = "noticeService";

    private List<Notice> mNotices = new List<Notice>();

    public List<Notice> notices
    {
        get
        {
            return mNotices;
        }
    }

    public NoticeModule(ModuleManager modmgr) : base(modmgr)
    {

    }

    public void List(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "list";
        info.type = typeof(List<Notice>);
        info.cb = ReplyList;
        info.param = cb;

        this.SendRequest(info);
    }

    private void ReplyList(System.Object data, System.Object param)
    {
        List<Notice> notices = data as List<Notice>;
        // The old list object is cleared before being replaced, so a reply with no list leaves
        // notices empty, and code still holding the old list sees it emptied too.
        mNotices.Clear();
        if (notices != null)
        {
            mNotices = notices;
            // Descending comparer: startTimes 100 and 200 sort as 200, then 100.
            mNotices.Sort((Notice left, Notice right) =>
           {
               if (left.startTime < right.startTime)
               {
                   return 1;
               }
               else if (left.startTime == right.startTime)
               {
                   return 0;
               }
               else
               {
                   return -1;
               }
           });
        }

        // The callback runs whether or not a list arrived.
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }
}
