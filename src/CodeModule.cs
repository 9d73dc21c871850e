/*
 * Handles invitation codes through codeService. Get caches the invitation and copies its drop
 * group items into the rewards list. Convert submits a code and only reports the status. Draw
 * claims an invitation's reward; on success it overwrites the user's balances, level and
 * experience, merges props and animals and forces a refresh.
 */
using System;
using System.Collections.Generic;

public class InvitationData
{
    public Invitation invitation;
    public int target;
}

/// <summary>
/// The items of dropGroup are what CodeModule.Get copies into its rewards list.
/// </summary>
public class Invitation
{
    public const int DAY = 0;
    public const int LEVEL = 1;
    public const int FRIEND = 2;
    public long id;
    public int type;
    public int target;
    public int target_level;
    public DropGroup dropGroup;
}

public class CodeModule : ModuleBase, ICode
{
    const string SERVICE_NAME = "codeService";
    private InvitationData mInvitation = new InvitationData();
    private List<DropGroupItem> mRewards = new List<DropGroupItem>();

    public CodeModule(ModuleManager modmgr)
        : base(modmgr)
    {
    }

    #region implemented abstract members of ICode

    public InvitationData invitation { get { return mInvitation; } }
    public List<DropGroupItem> rewards { get { return mRewards; } }

    public void Get(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "get";
        info.type = typeof(InvitationData);
        info.cb = ReplyGet;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyGet(object data, object param)
    {
        // A missing or mistyped reply sets invitation to null and still runs cb, leaving the
        // previous rewards list untouched.
        mInvitation = data as InvitationData;
        if (mInvitation == null)
        {
            LogicEmptyCallback cb = param as LogicEmptyCallback;
            if (cb != null)
            {
                cb();
            }
            return;
        }
        // Rewards are rebuilt from copies of the drop group items, not from the reply's own
        // objects.
        mRewards.Clear();
        List<DropGroupItem> items = mInvitation.invitation.dropGroup.items;
        for (int i = 0; i < items.Count; i++)
        {
            DropGroupItem item = new DropGroupItem();
            item.UpdateData(items[i]);
            mRewards.Add(item);
        }
        LogicEmptyCallback cb2 = param as LogicEmptyCallback;
        if (cb2 != null)
        {
            cb2();
        }
    }

    public void Convert(string code, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "convert";
        info.args = new object[]{ code };
        info.type = typeof(int);
        info.cb = ReplyConvert;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyConvert(object data, object param)
    {
        // The reply is a bare int status, and no local state changes whatever the code.
        int statusCode = (int)data;
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(statusCode);
        }
    }

    public void Draw(long invitationId, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "draw";
        info.args = new object[]{ invitationId };
        info.type = typeof(InvokeResult<DropGroupData>);
        info.cb = ReplyDraw;
        info.param = cb;
        SendRequest(info);
    }

    void ReplyDraw(object data, object param)
    {
        InvokeResult<DropGroupData> hd = data as InvokeResult<DropGroupData>;
        // Status 0 is the only path that changes local state; on failure only the status reaches
        // cb.
        if (hd.statusCode == 0)
        {
            DropGroupData dd = hd.data;
            User user = GetModule<IUser>().user;
            user.diamondValue = hd.data.diamond;
            user.moneyValue = hd.data.money;
            user.SetExpInfo(hd.data.exp, hd.data.expUpgrade);
            user.levelValue = hd.data.level;
            // A null props or animals list is skipped rather than clearing the existing
            // collection.
            if (dd.userProps != null)
            {
                GetModule<IProp>().UpdateNewProps(dd.userProps);
            }
            if (dd.animals != null)
            {
                GetModule<IAnimal>().UpdateAnimals(dd.animals);
            }
            // The refresh comes after all user and inventory updates, so it reflects the final
            // values.
            GetModule<ISystem>().ForceRefresh();
        }
        LogicCallback cb = param as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(hd.statusCode);
        }
    }

    #endregion
}
