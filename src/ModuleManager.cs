/*
 * Holds modules in registration order, ticks each one in that order and finds one by type.
 */
using System.Collections.Generic;


public class ModuleManager
{
    NetWrapper mNet;
    List<ModuleBase> mModules = new List<ModuleBase>();
    public ModuleManager(NetWrapper net)
    {
        mNet = net;
    }

    public NetWrapper net { get { return mNet; } }

    public void AddModule(ModuleBase mod)
    {
        mModules.Add(mod);
    }

    public void Update(int dt,long curTime)
    {
        for (int i = 0; i < mModules.Count; ++i)
        {
            mModules[i].Update(dt,curTime);
        }
    }

    public T GetModule<T>() where T : class
    {
        for (int i = 0; i < mModules.Count; ++i)
        {
            // The cast matches subclasses too, so the first registered module assignable to T
            // wins; if none matches, the result is null.
            T mod = mModules[i] as T;
            if (mod != null)
            {
                return mod;
            }
        }
        return null;
    }

    public void Clear()
    {
        mModules.Clear();
    }
}
