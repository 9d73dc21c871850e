// Stand-in for NGUI: EventDelegate, the callback lists of buttons, toggles, sliders, inputs and tweens.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public bool oneShot;
    Callback mCallback;
    MonoBehaviour mTarget;
    string mMethodName;
    GameObject mParam;

    EventDelegate() { }
    public EventDelegate(Callback call) { mCallback = call; }

    // Prefab-style wiring: a public handler found by name, optionally given a GameObject argument.
    public EventDelegate(MonoBehaviour target, string methodName, GameObject param = null)
    {
        mTarget = target;
        mMethodName = methodName;
        mParam = param;
    }

    public void Execute()
    {
        if (mCallback != null) { mCallback(); return; }
        if (mTarget == null) return;
        MethodInfo mi = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (mi != null) mi.Invoke(mTarget, mi.GetParameters().Length == 1 ? new object[] { mParam } : null);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        foreach (EventDelegate d in list)
            if (d.mCallback != null && d.mCallback.Equals(callback)) return d;
        EventDelegate del = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(del);
        return del;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        return list.RemoveAll(d => d.mCallback != null && d.mCallback.Equals(callback)) > 0;
    }

    // Runs a snapshot, so callbacks may add to or remove from the list; removed ones are skipped.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (!list.Contains(d)) continue;
            if (d.oneShot) list.Remove(d);
            d.Execute();
        }
    }
}
