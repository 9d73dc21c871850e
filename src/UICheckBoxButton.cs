/*
 * Two-state toggle that shows onObj or offObj to match isOn.
 */
using UnityEngine;

public class UICheckBoxButton : MonoBehaviour
{
    public GameObject onObj;
    public GameObject offObj;

    private bool mIsOn = true;
    public bool isOn
    {
        get 
        {
            return mIsOn;
        }
        set
        {
            // The objects are switched only when the value changes, so setting true at the start
            // changes nothing and the scene must already show the on state.
            if (mIsOn != value)
            {
                mIsOn = value;
                onObj.SetActive(isOn);
                offObj.SetActive(!isOn);
            }
        }
    }
}
