// Stand-in for NGUI: buttons, toggles, sliders, inputs, the event listener, UIRoot and UICamera.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    bool mIsEnabled = true;

    // A disabled button stays visible but ignores clicks.
    public bool isEnabled { get { return enabled && mIsEnabled; } set { mIsEnabled = value; } }

    void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UIButtonScale : MonoBehaviour
{
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;
    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mValue;

    // Fires onChange at once, and only on a change. Turning a grouped toggle on turns the others of
    // its group (within the same hierarchy) off first, each firing its own onChange.
    public bool value
    {
        get { return mValue; }
        set
        {
            if (mValue == value) return;
            if (value && group != 0)
            {
                Transform root = transform;
                while (root.parent != null) root = root.parent;
                foreach (UIToggle t in root.gameObject.GetComponentsInChildren<UIToggle>(true))
                    if (t != this && t.group == group) t.value = false;
            }
            mValue = value;
            UIToggle prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = prev;
        }
    }

    void OnClick()
    {
        if (enabled && (group == 0 || !mValue)) value = !mValue;
    }
}

public class UIProgressBar : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    UIWidget mFG;
    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = System.Math.Clamp(value, 0f, 1f);
            if (v == mValue) return;
            mValue = v;
            if (gameObject.activeInHierarchy) EventDelegate.Execute(onChange);
        }
    }

    // The bar's fill; a blank one is made on first use when none is set.
    public UIWidget foregroundWidget
    {
        get
        {
            if (mFG == null)
            {
                GameObject go = new GameObject("Foreground");
                go.transform.parent = transform;
                mFG = go.AddComponent<UISprite>();
            }
            return mFG;
        }
        set { mFG = value; }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    string mValue = "";

    public string value { get { return mValue; } set { mValue = value ?? ""; } }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public VectorDelegate onDrag;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = go.GetComponent<UIEventListener>();
        return l != null ? l : go.AddComponent<UIEventListener>();
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

public class UICamera : MonoBehaviour
{
    // The widget under the touch: the host sets it while a finger drags one, as no collider is hit here.
    public static GameObject hoveredObject;

    public static bool Raycast(Vector3 inPos)
    {
        return hoveredObject != null;
    }
}
