/*
 * Holds decoration suit data from the "decorationService" remote service, plus helpers that match
 * decoration ids against the prop module's decoration definitions. ListSuits stores the suit list.
 * Decorate swaps ids in the user's decorationIds when the call succeeds. defaultDecorationIds
 * builds, once, a cached list of system decorations indexed by position. GetDecorateProp and
 * SuitProp share mDecorateDatas: SuitProp reads the definitions that GetDecorateProp last loaded.
 * Results gather in shared lists that these methods return or fill, so earlier results change on
 * the next call.
 */
using System;
using System.Collections.Generic;

public class DecorationSuit
{
    public long id;
    public String name;
    public String description;
    public List<long> decorations;
    public int money;
    public int diamond;
    public String icon;
}

public class BuyDecorationData
{
    public const int TYPE_SAVE_SINGLE = 1;
    public const int TYPE_SAVE_GROUP = 2;
    public long money;
    public long diamond;
    public List<UserProp> userProps;
}

/// <summary>
/// Copies type, value, saleType and id from a MarketItem through SelectData.
/// </summary>
public class DecorateTry
{
    public int type;
    public long value;
    public int saleType;
    public long id;

    public void SelectData(MarketItem item)
    {
        type = item.type;
        value = item.value;
        saleType = item.saleType;
        id = item.id;
    }
}

public class DecorateModule : ModuleBase, IDecorate
{
    const string SERVICE_NAME = "decorationService";
    /// <summary>
    /// Number of decoration positions; default ids are placed by position in an array of this
    /// length.
    /// </summary>
    const int DECORATE_NUM = 16;

    List<DecorationSuit> mDecorateSuits = new List<DecorationSuit>();
    int mExpend;
    List<Prop> mDecorateProp = new List<Prop>();
    /// <summary>
    /// Starts empty and is replaced by the prop module's decorateDefs list on each GetDecorateProp
    /// call; SuitProp reads it.
    /// </summary>
    List<Prop> mDecorateDatas = new List<Prop>();
    List<UserProp> mSuitProp = new List<UserProp>();
    List<Prop> mNoneProp = new List<Prop>();
    /// <summary>
    /// Null until defaultDecorationIds is first read, then cached.
    /// </summary>
    List<long> mDefaultDecorationIds;

    public DecorateModule(ModuleManager modmgr)
        : base(modmgr)
    {
        
    }

    public List<DecorationSuit> decorateSuits
    {
        get { return mDecorateSuits; }
    }

    public int expend
    {
        get { return mExpend; }
    }

    public List<UserProp> suitProp
    {
        get { return mSuitProp; }
    }

    public List<Prop> noneProp
    {
        get { return mNoneProp; }
    }

    public List<long> defaultDecorationIds
    {
        get
        {
            // Built only once, so later changes to decorateDefs do not show up here.
            if (mDefaultDecorationIds == null)
            {
                mDefaultDecorationIds = new List<long>();
                // Positions with no system decoration stay 0. Example: if only positions 0 and 3
                // have SOURCE_SYS definitions, the list holds 16 entries, with ids at indexes 0
                // and 3 and zeros elsewhere. A later definition at the same position overwrites an
                // earlier one, and a position of 16 or more throws IndexOutOfRangeException.
                long[] ids = new long[DECORATE_NUM];
                List<Prop> decorateProps = GetModule<IProp>().decorateDefs;
                for (int i = 0; i < decorateProps.Count; i++)
                {
                    Prop d = decorateProps[i];
                    if (d.source == Prop.SOURCE_SYS)
                        ids[d.position] = d.id;
                }
                mDefaultDecorationIds.AddRange(ids);
            }
            return mDefaultDecorationIds;
        }
    }

    /// <summary>
    /// Returns the shared mDecorateProp list, cleared and refilled on each call. Matches come out
    /// in definition order, not in the order of decoratePropIds, and an id repeated in
    /// decoratePropIds adds its definition once for each repeat.
    /// </summary>
    public List<Prop> GetDecorateProp(List<long> decoratePropIds)
    {
        mDecorateProp.Clear();
        mDecorateDatas = InstanceMng.instance.GetLogicModule<IProp>().decorateDefs;
        for (int i = 0; i < mDecorateDatas.Count; i++)
        {
            for (int j = 0; j < decoratePropIds.Count; j++)
            {
                if (mDecorateDatas[i].id == decoratePropIds[j])
                {
                    mDecorateProp.Add(mDecorateDatas[i]);                    
                }
            }
        }

        return mDecorateProp;
    }

    /// <summary>
    /// For each id in the suit, a prop the user owns (found by GetProp as TYPE_DECORATION) goes to
    /// mSuitProp; otherwise its definition goes to mNoneProp. Both lists only grow, so a caller
    /// reusing them for another suit has to clear them first.
    /// </summary>
    public void SuitProp(DecorationSuit suit)
    {
        for (int i = 0; i < suit.decorations.Count; i++)
        {
            UserProp prop = InstanceMng.instance.GetLogicModule<IProp>().GetProp(suit.decorations[i], Prop.TYPE_DECORATION);
            if (prop != null)
                mSuitProp.Add(prop);
            else
            {
                // Uses mDecorateDatas from the last GetDecorateProp call. Before any such call the
                // list is empty, so unowned ids are left out.
                for (int j = 0; j < mDecorateDatas.Count; j++)
                { 
                    if(suit.decorations[i] == mDecorateDatas[j].id)                      
                        mNoneProp.Add(mDecorateDatas[j]);
                }
            }
        }
    }

    public void ListSuits(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "listSuits";
        info.type = typeof(List<DecorationSuit>);
        info.cb = ReplySuits;
        info.param = cb;

        SendRequest(info);
    }

    void ReplySuits(object data, object param)
    {
        // A reply that is not a List<DecorationSuit> leaves mDecorateSuits null.
        mDecorateSuits = data as List<DecorationSuit>;
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
            cb();
    }

    /// <summary>
    /// Only decorationIds is sent. userDecorateIds travels in param with the callback so the reply
    /// can update the user's list.
    /// </summary>
    public void Decorate(List<long> userDecorateIds, List<long> decorationIds, LogicCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "decorate";
        info.args = new object[] { decorationIds};
        info.type = typeof(InvokeResult<int>);
        info.cb = ReplyDecorate;
        info.param = new object[] { cb, decorationIds ,userDecorateIds };

        SendRequest(info);
    }

    void ReplyDecorate(object data, object param)
    {
        object[] pms = (object[])param;
        InvokeResult<int> result = data as InvokeResult<int>;
        if (result.statusCode == 0)
        {
            List<long> decorateIds = (List<long>)pms[1];
            List<long> decorates = (List<long>)pms[2];
            User user = GetModule<IUser>().user;

            // Pairs the two lists by index: decorateIds[i] is added and decorates[i] removed.
            // Example: new ids [5, 7] and old ids [2, 3] add 5 and 7 and remove 2 and 3.
            // userDecorateIds needs at least as many entries as decorationIds, and Remove deletes
            // only the first match.
            for (int i = 0; i < decorateIds.Count; i ++)
            {
                user.decorationIds.Add(decorateIds[i]);
                user.decorationIds.Remove(decorates[i]);
            }
        }

        LogicCallback cb = pms[0] as LogicCallback;
        if (cb != null)
            cb(result.statusCode);
      
    }
}
