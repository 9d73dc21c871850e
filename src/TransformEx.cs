/*
 * Transform extensions for resetting local placement, re-parenting, and finding a component on a
 * child path.
 */
using UnityEngine;

public static class TransformEx
{
    public static void ClearPRS(this Transform t)
    {
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }

    public static void AttachTo(this Transform t, Transform parent, bool clearPRS = true)
    {
        // Assigning parent keeps the world pose, so the local values are cleared afterwards to put
        // the child at the parent's origin with unit scale.
        t.parent = parent;
        if (clearPRS)
        {
            t.ClearPRS();
        }
    }

    public static T FindComponent<T>(this Transform t, string path) where T : Component
    {
        Transform pt = t.Find(path);
        if (pt == null)
        {
            // A missing path gives null; a found child without a T also gives null, via
            // GetComponent.
            return null;
        }
        return pt.GetComponent<T>();
    }
}
