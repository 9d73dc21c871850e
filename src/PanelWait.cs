/*
 * Toggles a shared waiting indicator, which a set hide flag keeps off.
 */
using UnityEngine;

public class PanelWait : PanelLogic
{
    public GameObject objCommon;

    public static PanelWait instance { get; private set; }
    
    void Awake()
    {
        instance = this;
    }

    public void Show(bool val)
    {
        // Show(true) does nothing visible while hide is set.
        objCommon.SetActive(val && !mHide);
    }

    bool mHide;
    /// <summary>
    /// Write-only; changing it affects only later Show calls.
    /// </summary>
    public bool hide
    {
        set
        {
            if (mHide != value)
            {
                mHide = value;
            }
        }
    }

}
