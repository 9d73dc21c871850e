/*
 * Holds the player's mailbox from mailService as MailSub entries keyed by mail id. List replaces
 * the whole mailbox. Delete, Draw and DrawAll send requests whose replies either remove mails
 * locally through DeleteMail or rebuild the mailbox, then ask the ISystem module to refresh. Draw
 * and DrawAll pass reward data to the IReward module. Delete and Draw carry the mail id in an
 * object array param so the reply knows which mail to remove.
 */
using System.Collections.Generic;

public class MailModule : ModuleBase, IMail
{
    /// <summary>
    /// Keyed by MailSub.id; when one reply holds a duplicate id, the later mail wins.
    /// </summary>
    private Dictionary<long, MailSub> mMails = new Dictionary<long, MailSub>();

    private const string SERVICE_NAME = "mailService";

    #region 接口
    public Dictionary<long, MailSub> mails
    {
        get { return mMails; }
    }
    #endregion

    #region MailModule
    public MailModule(ModuleManager modmgr) : base(modmgr)
    {
    }

    /// <summary>
    /// Removes the mail locally without sending a request; Dictionary.Remove ignores a missing id,
    /// and the refresh still runs.
    /// </summary>
    public void DeleteMail(long mailId)
    {
        mMails.Remove(mailId);
        this.GetModule<ISystem>().ForceRefresh();
    }

    public void List(LogicEmptyCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "list";
        rinf.type = typeof(List<Mail>);
        rinf.cb = ReplyList;
        rinf.param = cb;
        this.SendRequest(rinf);
    }

    private void ReplyList(object data, object param)
    {
        List<Mail> listMail = data as List<Mail>;
        // Cleared before the null check, so a null reply leaves an empty mailbox.
        mMails.Clear();

        if (listMail != null)
        {
            for (int i = 0; i < listMail.Count; i++)
            {
                MailSub mailSub = new MailSub();
                mailSub.UpdateData(listMail[i]);
                mMails[mailSub.id] = mailSub;
            }
        }

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb.Invoke();
        }
    }

    public void Delete(long mailId, LogicEmptyCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "delete";
        rinf.args = new object[] { mailId };
        rinf.type = typeof(int);
        rinf.cb = ReplyDelete;
        rinf.param = new object[] { cb, mailId };
        this.SendRequest(rinf);
    }

    /// <summary>
    /// The int reply payload is not read; the mail id from param decides what is removed.
    /// </summary>
    private void ReplyDelete(object data, object param)
    {
        object[] objs = param as object[];
        long mailId = (long)objs[1];
        DeleteMail(mailId);

        LogicEmptyCallback cb = objs[0] as LogicEmptyCallback;
        if (cb != null)
        {
            cb.Invoke();
        }
    }

    public void Draw(long mailId, LogicGiftCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "draw";
        rinf.args = new object[] { mailId };
        rinf.type = typeof(InvokeResult<DropGroupData>);
        rinf.cb = ReplyDraw;
        rinf.param = new object[] { cb , mailId };
        this.SendRequest(rinf);
    }

    private void ReplyDraw(object data, object param)
    {
        object[] objs = param as object[];
        InvokeResult<DropGroupData> result = data as InvokeResult<DropGroupData>;
        long mailId = (long)objs[1];
        // Stays false unless the draw succeeds with at least one display entry.
        bool hasGift = false;
        if (result.statusCode == 0)
        {
            DeleteMail(mailId);
            this.GetModule<IReward>().GetGiftData(result.data);

            DropGroupData drop = result.data;
            hasGift = drop.displayDatas != null && drop.displayDatas.Count != 0;

            this.GetModule<ISystem>().ForceRefresh();
        }
        else if (result.statusCode == StatusCode.MAIL_OUT_TIME)
        {
            // An expired mail is also dropped locally, but no reward is handed on and hasGift
            // stays false.
            DeleteMail(mailId);
        }

        LogicGiftCallback cb = objs[0] as LogicGiftCallback;
        if (cb != null)
        {
            cb.Invoke(result.statusCode,hasGift);
        }
    }

    public void DrawAll(LogicEmptyCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "drawAll";
        rinf.type = typeof(DrawAllData);
        rinf.cb = ReplyDrawAll;
        rinf.param = cb;
        this.SendRequest(rinf);
    }

    private void ReplyDrawAll(object data, object param)
    {
        DrawAllData drawAll = data as DrawAllData;
        // The reply's mail list replaces the mailbox entirely, so mails the server no longer
        // returns disappear.
        mMails.Clear();

        if (drawAll.mails != null)
        {
            for (int i = 0; i < drawAll.mails.Count; i++)
            {
                MailSub mailSub = new MailSub();
                mailSub.UpdateData(drawAll.mails[i]);
                mMails[mailSub.id] = mailSub;
            }
        }

        this.GetModule<ISystem>().ForceRefresh();
        // Reward data is passed on after the refresh, with no status check.
        this.GetModule<IReward>().GetGiftData(drawAll.dropGroupData);

        LogicEmptyCallback emptyCall = param as LogicEmptyCallback;
        if (emptyCall != null)
        {
            emptyCall.Invoke();
        }
    }
    #endregion
}
