/*
 * Holds a settable priority and virtual no-op Open and Close methods that subclasses override for
 * actual display.
 */
using UnityEngine;

public class PopupBase
{
    private int mPriority;

    public PopupBase(int priority)
    {
        mPriority = priority;
    }

    public int priority
    {
        get
        {
            return mPriority;
        }

        set
        {
            mPriority = value;
        }
    }

    public virtual void Open()
    {

    }

    public virtual void Close()
    {

    }
}
