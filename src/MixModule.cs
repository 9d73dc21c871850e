/*
 * Keeps the mix rules sorted by position, refreshes them from the server at most once an hour,
 * answers whether any rule can be mixed from the props held, and sends mix requests. A refresh
 * first goes through the animal module's CheckAnimalDef with ReplyListCheck as its callback;
 * ReplyListCheck then issues the list request, and ReplyList replaces and sorts the rules before
 * calling the caller's callback. A successful mix replaces the prop store and may add an animal.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class MixModule : ModuleBase, IMix
{
    private const string SERVICE_NAME = "propMixService";

    private List<PropMixRule> mRules = new List<PropMixRule>();
    /// <summary>
    /// Time of the last refresh, set when a refresh starts rather than when its reply arrives.
    /// </summary>
    private long mDeltaTime = 0;

    public MixModule(ModuleManager modmgr) : base(modmgr)
    {

    }

    public List<PropMixRule> rules
    {
        get
        {
            return mRules;
        }
    }

    /// <summary>
    /// Keeps the given list object and sorts it in place by position; null leaves the current rules
    /// unchanged.
    /// </summary>
    public void InitRules(List<PropMixRule> rules)
    {
        if (rules == null)
        {
            return;
        }

        mRules = rules;
        mRules.Sort((PropMixRule v1, PropMixRule v2) =>
        {
            return v1.position.CompareTo(v2.position);
        });       
    }

    /// <summary>
    /// True as soon as one rule has every input held in at least the required count, and a rule
    /// with no inputs counts as mixable. GetProp runs with its default type, which searches only
    /// the general prop bucket, so food or decoration inputs are never found. Example: an input
    /// needing 3 of a prop held 2 times fails that rule.
    /// </summary>
    public bool CheckMixAble()
    {
        bool hasMixAble = false;
        bool mixAble = true;
        for (int i = 0; i < mRules.Count; i++)
        {
            PropMixRule rule = mRules[i];
            mixAble = true;
            for (int j = 0; j < rule.inputs.Count; j++)
            {
                PropHolder holder = rule.inputs[j];
                UserProp prop = InstanceMng.instance.GetLogicModule<IProp>().GetProp(holder.prop.id);
                if (prop == null || prop.count < holder.count)
                {
                    mixAble = false;
                    break;
                }
                else
                {
                    mixAble = true;
                    continue;
                }
            }
            if (mixAble == true)
            {
                hasMixAble = true;
                break;
            }
        }
        return hasMixAble;
    }

    public void List(LogicEmptyCallback cb)
    {
        // Refreshes only when more than an hour has passed since the last refresh; otherwise cb
        // runs at once with the cached rules.
        if ((LogicTime.curTime.AsLong() - mDeltaTime) > time_t.PER_HOUR)
        {
            mDeltaTime = LogicTime.curTime.AsLong();
            this.GetModule<IAnimal>().CheckAnimalDef(new SimpleCall(ReplyListCheck), cb);
        }
        else
        {
            if (cb != null)
            {
                cb.Invoke();
            }
        }
    }

    private void ReplyListCheck(object param)
    {
        // Whatever param arrives here is passed on untouched, and ReplyList calls it if it is a
        // LogicEmptyCallback.
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "list";
        info.type = typeof(List<PropMixRule>);
        info.cb = ReplyList;
        info.param = param;
        this.SendRequest(info);
    }

    private void ReplyList(System.Object data, System.Object param)
    {
        mRules = data as List<PropMixRule>;

        mRules.Sort((PropMixRule v1, PropMixRule v2) =>
        {
            return v1.position.CompareTo(v2.position);
        });

        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    public void Mix(long ruleId, MixCallback cb)
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "mix";
        info.args = new object[] { ruleId };
        info.type = typeof(InvokeResult<PropMixData>);
        info.cb = ReplyMix;
        info.param = cb;

        SendRequest(info);
    }

    private void ReplyMix(System.Object data, System.Object param)
    {
        MixCallback mcb = param as MixCallback;
        InvokeResult<PropMixData> result = data as InvokeResult<PropMixData>;
        if (result.statusCode == 0)
        {
            PropMixData mixData = result.data;

            // UpdateProps clears every bucket first, so mixData.userProps becomes the whole
            // held-prop set.
            this.GetModule<IProp>().UpdateProps(mixData.userProps);
            if (mixData.animal != null)
            {
                this.GetModule<IAnimal>().AddAnimal(mixData.animal);
            }

            if (mcb != null)
            {
                mcb(result.statusCode, mixData.name, mixData.icon);
            }
        }
        else
        {
            if (mcb != null)
            {
                mcb(result.statusCode, null, null);
            }
        }
    }
}
