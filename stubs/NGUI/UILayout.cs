// Stand-in for NGUI: UIGrid (lays out its children) and UIScrollView (offset bookkeeping, no clipping).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out a grid's children and tracks a scroll view's offset, and the scroll view moves only its
/// own transform. Unlike NGUI's UIGrid, the grid sorts by name on every reposition, which NGUI does
/// only when its sorting option asks. Unlike NGUI, the scroll view shifts no panel clip offset and
/// updates no scroll bars.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public bool repositionNow;

    void Start() { Reposition(); }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    // Places the children cell by cell, in the order of their names; inactive ones leave no gap.
    public void Reposition()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeInHierarchy) list.Add(t);
        }
        list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        int x = 0, y = 0;
        foreach (Transform t in list)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, 0f - cellHeight * y, z)
                : new Vector3(cellWidth * y, 0f - cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    Vector3 mStart;
    bool mHasStart;
    Vector2? mExtent;

    Vector3 start
    {
        get
        {
            if (!mHasStart) { mStart = transform.localPosition; mHasStart = true; }
            return mStart;
        }
    }

    void Awake() { mStart = start; }

    public void ResetPosition() { transform.localPosition = start; }

    public void MoveRelative(Vector3 relative)
    {
        mStart = start;
        transform.localPosition = transform.localPosition + relative;
    }

    // A world-space move, turned into local units through the scales up the hierarchy.
    public void MoveAbsolute(Vector3 absolute)
    {
        Vector3 s = Vector3.one;
        for (Transform t = transform; t != null; t = t.parent)
            s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
        MoveRelative(new Vector3(Div(absolute.x, s.x), Div(absolute.y, s.y), Div(absolute.z, s.z)));
    }

    static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

    public void InvalidateBounds() { mExtent = null; }

    // The content may move left by its width and up by its height from the start, no further.
    public bool RestrictWithinBounds(bool instant)
    {
        if (mExtent == null)
        {
            float w = 0f, h = 0f;
            foreach (UIGrid grid in GetComponentsInChildren<UIGrid>())
                for (int i = 0; i < grid.transform.childCount; i++)
                {
                    Transform t = grid.transform.GetChild(i);
                    if (!t.gameObject.activeInHierarchy) continue;
                    w = System.Math.Max(w, System.Math.Abs(t.localPosition.x));
                    h = System.Math.Max(h, System.Math.Abs(t.localPosition.y));
                }
            mExtent = new Vector2(w, h);
        }
        Vector3 p = transform.localPosition, s = start;
        Vector3 c = new Vector3(System.Math.Clamp(p.x, s.x - mExtent.Value.x, s.x), System.Math.Clamp(p.y, s.y, s.y + mExtent.Value.y), p.z);
        // The instant argument is ignored and the content snaps into bounds at once. NGUI, when
        // instant is false, springs it back over several frames.
        if (c.x == p.x && c.y == p.y) return false;
        transform.localPosition = c;
        return true;
    }
}
