/// <summary>
/// Base for logic modules, reaching sibling modules and the network through the owning
/// ModuleManager; Update is an empty per-tick hook to override.
/// </summary>
public abstract class ModuleBase
{

    protected ModuleManager mMng;
    protected  ModuleBase(ModuleManager mng)
    {
        mMng = mng;
    }

    public T GetModule<T>() where T : class
    {
        return mMng.GetModule<T>();
    }

    public void SendRequest(RequestInfo req)
    {
        mMng.net.SendRequest(req);
    }

    public virtual void Update(int dt, long curTime)
    {
    }

}
