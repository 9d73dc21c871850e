/*
 * Keeps one popup open at a time, chosen by priority. mPopupList holds every opened popup sorted
 * by descending priority, and mCurPopup is the one shown. OpenPopup replaces the current popup
 * only when the new one has strictly higher priority. ClosePopup promotes the head of the list
 * when the current popup goes. Show is a static shortcut to UIUtility and touches neither field.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupMng : MonoBehaviour
{
    private PopupBase mCurPopup;
    private List<PopupBase> mPopupList = new List<PopupBase>();

    public static void Show(UIState state)
    {
        UIUtility.ShowPanelAdditive(state);
    }

    public int GetCurShowingPriority()
    {
        // Returns -1 when nothing is open.
        if (mCurPopup == null)
        {
            return -1;
        }
        return mCurPopup.priority;
    }

    public void OpenPopup(PopupBase popup)
    {
        if (popup == null)
        {
            return;
        }
        // Opening the same instance twice is ignored.
        PopupBase tmp_popup = mPopupList.Find(
            delegate(PopupBase p)
            {
                return p == popup;
            });
        if (tmp_popup != null)
        {
            return;
        }
        if ((null == mCurPopup) || (popup.priority > mCurPopup.priority))
        {
            if (null != mCurPopup)
            {
                mCurPopup.Close();
            }
            mCurPopup = popup;
            mCurPopup.Open();
        }
        else
        {
            // An equal or lower priority popup is registered but kept closed, and the current one
            // is opened again.
            popup.Close();
            mCurPopup.Open();
        }
        // Inserting before the first lower-priority entry keeps the list descending with equal
        // priorities in arrival order, e.g. [5,3] plus 4 gives [5,4,3] and plus 3 gives [5,3,3].
        int ix = mPopupList.FindIndex(
            delegate(PopupBase p)
            {
                return p.priority < popup.priority;
            });
        if (ix < 0)
        {
            mPopupList.Add(popup);
        }
        else
        {
            mPopupList.Insert(ix, popup);
        }
    }

    public void ClosePopup(PopupBase popup)
    {
        if (popup == null)
        {
            return;
        }
        popup.Close();
        mPopupList.Remove(popup);
        if (mCurPopup == popup)
        {
            if (mPopupList.Count > 0)
            {
                // Index 0 is the highest priority left.
                mCurPopup = mPopupList[0];
                mCurPopup.Open();
            }
            else
            {
                mCurPopup = null;
            }
        }
        else if (mCurPopup != null)
        {
            mCurPopup.Open();
        }
    }

    public void Clear()
    {
        // Only the current popup gets Close; queued ones are just dropped.
        if (mCurPopup != null)
        {
            mCurPopup.Close();
            mCurPopup = null;
        }
        mPopupList.Clear();
    }
}
