/*
 * Holds the player's props in three dictionaries keyed by the UserProp id: food, decoration and
 * everything else, chosen by prop.prop.type. UpdateProps rebuilds all three from a full list,
 * while UpdateProp and UpdateNewProps merge single changes; other modules call these after their
 * server replies. It also loads the jewel and decoration definition lists on request.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PropHolder
{
    public Prop prop;
    public int count;
}

[Serializable]
public class Prop
{
    /// <summary>
    /// TYPE_ALL and TYPE_NULL are not stored types; any type other than food or decoration, these
    /// included, selects the general bucket in GetProps and GetProp.
    /// </summary>
    public const int TYPE_NULL = -10;

    public const int TYPE_ALL = -1;
    public const int TYPE_JEWEL = 0; //宝石
    public const int TYPE_SJEWEL = 1; //宇宙宝石
    public const int TYPE_CROWM = 2; //皇冠
    public const int TYPE_PETEGG = 3; //萌宠蛋
    public const int TYPE_FRAGMENT = 4; //碎片
    public const int TYPE_MATIERAIL = 5; //材料
    public const int TYPE_FOOD = 6; //食物
    public const int TYPE_OTHERS = 7; //其他
    public const int TYPE_DECORATION = 8; //装饰物

    public const int SOURCE_DIAMOND = 1; //钻石
    public const int SOURCE_MONEY = 2; //冰晶
    public const int SOURCE_CHEST = 8; //宝箱
    public const int SOURCE_ACTIVITY = 9; //活动
    public const int SOURCE_SHIPPING = 10; //船运
    public const int SOURCE_CATEGORY = 11; //加工厂
    public const int SOURCE_INVITATION = 12; //友情链接
    public const int SOURCE_SYS = 14; //系统

    public long id;
    public string name;
    public int type;
    public int level;
    public int price;
    public int diamond;
    public string icon;
    public string dropIcon;
    public string description;
    public long animalDefId;
    public int value;
    public int source;
    public int position;
}

public class UserProp
{
    public int id;
    public Prop prop;
    public int count;
}

public class PropModule : ModuleBase, IProp
{
    private const string SERVICE_NAME = "userPropService";

    /// <summary>
    /// General bucket for every prop that is neither food nor decoration; propCount sums only this
    /// one.
    /// </summary>
    private Dictionary<long, UserProp> mProps = new Dictionary<long, UserProp>();
    private Dictionary<long, UserProp> mFoodProps = new Dictionary<long, UserProp>();
    private Dictionary<long, UserProp> mDecorateProps = new Dictionary<long, UserProp>();

    /// <summary>
    /// Both stay null until their list replies arrive.
    /// </summary>
    private List<Prop> mJewelDefs;
    private List<Prop> mDecorateDefs;

    public PropModule(ModuleManager modmgr) : base(modmgr)
    {
        
    }

    /// <summary>
    /// Total of the count fields in the general bucket, so 2 of one prop and 3 of another give 5;
    /// food and decoration are not counted.
    /// </summary>
    public int propCount
    {
        get
        {
            int count = 0;
            foreach (UserProp prop in mProps.Values)
            {
                count += prop.count;
            }
            return count;
        }
    }

    public List<Prop> jewelDefs
    {
        get
        {
            return mJewelDefs;
        }
    }

    public List<Prop> decorateDefs
    {
        get
        {
            return mDecorateDefs;
        }
    }

    public void UpdateProps(List<UserProp> props)
    {
        // All three buckets are cleared, so a full refresh replaces food, decoration and
        // general props.
        mProps.Clear();
        mFoodProps.Clear();
        mDecorateProps.Clear();

        if (props == null)
        {
            return;
        }

        // Null entries are skipped, and a later entry with the same id replaces an earlier one.
        for (int i = 0, icnt = props.Count; i < icnt; i++)
        {
            UserProp prop = props[i];
            if (prop != null)
            {
                if (prop.prop.type == Prop.TYPE_FOOD)
                {
                    mFoodProps[prop.id] = prop;
                }
                else if (prop.prop.type == Prop.TYPE_DECORATION)
                {
                    mDecorateProps[prop.id] = prop;
                }
                else
                {
                    mProps[prop.id] = prop;
                }
            }
        }
    }

    /// <summary>
    /// Merges one prop into the bucket for its type. An existing entry keeps its object and takes
    /// the new count, even 0, so it stays listed; a new entry is added only when its count is not
    /// 0. Example: an unknown prop with count 0 is dropped, while the same prop already held is set
    /// to 0.
    /// </summary>
    public void UpdateProp(UserProp prop)
    {
        if (prop == null)
        {
            return;
        }

        UserProp existingProp = null;
        Dictionary<long, UserProp> dic = null;
        if (prop.prop.type == Prop.TYPE_FOOD)
        {
            dic = mFoodProps;
        }
        else if (prop.prop.type == Prop.TYPE_DECORATION)
        {
            dic = mDecorateProps;
        }
        else
        {
            dic = mProps;
        }

        if (dic.TryGetValue(prop.id, out existingProp))
        {
            existingProp.count = prop.count;
        }
        else
        {
            if (prop.count != 0)
            {
                dic[prop.id] = prop;
            }
        }
    }

    public void UpdateNewProps(List<UserProp> props)
    {
        if (props == null)
        {
            return;
        }

        int cnt = props.Count;
        for (int i = 0; i < cnt; ++i)
        {
            UpdateProp(props[i]);
        }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so later updates show through it.
    /// </summary>
    public Dictionary<long, UserProp> GetProps(int type)
    {
        if (type == Prop.TYPE_FOOD)
        {
            return mFoodProps;
        }
        else if (type == Prop.TYPE_DECORATION)
        {
            return mDecorateProps;
        }
        else
        {
            return mProps;
        }
    }

    /// <summary>
    /// Searches by the definition id prop.prop.id, not the dictionary key, with a linear scan of
    /// one bucket; with the default TYPE_ALL only the general bucket is searched, so food and
    /// decoration are not found.
    /// </summary>
    public UserProp GetProp(long propId, int type = Prop.TYPE_ALL)
    {
        Dictionary<long, UserProp> props = null;
        if (type == Prop.TYPE_FOOD)
        {
            props = mFoodProps;
        }
        else if (type == Prop.TYPE_DECORATION)
        {
            props = mDecorateProps;
        }
        else
        {
            props = mProps;
        }

        foreach (UserProp prop in props.Values)
        {
            if (prop.prop.id == propId)
            {
                return prop;
            }
        }

        return null;
    }

    /// <summary>
    /// Looks up by the UserProp id, trying the general bucket and then food; decoration entries and
    /// unknown ids are left alone.
    /// </summary>
    public void UseProp(long id, int count)
    {
        UserProp prop = null;
        if (mProps.TryGetValue(id, out prop))
        {
            prop.count -= count;
        }
        else if (mFoodProps.TryGetValue(id, out prop))
        {
            prop.count -= count;
        }
    }

    public void ListUserProp(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "listUserProps";
        info.type = typeof(List<UserProp>);
        info.cb = ReplyListAllProp;
        info.param = cb;

        this.SendRequest(info);
    }

    private void ReplyListAllProp(System.Object data, System.Object param)
    {
        // A null reply passes the cast and clears all three buckets.
        UpdateProps((List<UserProp>)data);

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// ListJewel and ListDecorate call the same listByType method and differ only in the type
    /// argument and the reply handler that stores the result.
    /// </summary>
    public void ListJewel(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "listByType";
        info.args = new System.Object[] { Prop.TYPE_JEWEL };
        info.type = typeof(List<Prop>);
        info.cb = ReplyListJewel;
        info.param = cb;

        this.SendRequest(info);
    }

    private void ReplyListJewel(System.Object data, System.Object param)
    {
        // Stores the reply list as it arrives; a null reply clears the definitions.
        mJewelDefs = (List<Prop>)data;

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void ListDecorate(LogicEmptyCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "listByType";
        info.args = new System.Object[] { Prop.TYPE_DECORATION };
        info.type = typeof(List<Prop>);
        info.cb = ReplyListDecorate;
        info.param = cb;

        this.SendRequest(info);
    }

    private void ReplyListDecorate(System.Object data, System.Object param)
    {
        mDecorateDefs = (List<Prop>)data;

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }
}
