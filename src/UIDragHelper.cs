/*
 * Forwards drag deltas received by this object to the subscribers of OnDragEvent, and does nothing
 * when there are none.
 */
using UnityEngine;

public class UIDragHelper : MonoBehaviour
{
    public delegate void OnDragHandler(Vector2 delta);
    public event OnDragHandler OnDragEvent;

    private void OnDrag(Vector2 delta)
    {
        if (OnDragEvent != null)
        {
            OnDragEvent(delta);
        }
    }
}
