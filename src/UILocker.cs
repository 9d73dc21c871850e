/*
 * Global click lock keyed by name; the UI counts as locked while any key is held. Each LockUI
 * starts a 30-second watchdog coroutine, and if UnlockUI does not stop it first, it calls
 * UnlockAll. UnlockAll clears every key after a one-second delay and ignores repeat calls while
 * that delay is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class UILocker
{
    private const int DELAY_COUNT = 1;
    private const int DELAY_COUNT_AUTO = 30;

    private static Dictionary<string, string> s_Lockers = new Dictionary<string, string>();
    private static bool sUnlocking = false;
    private static IEnumerator sUnlock = null;

    public static void LockUI(string locker)
    {
        // Locking the same key twice stores it once, so a single UnlockUI releases it.
        s_Lockers[locker] = locker;

        sUnlock = AutoUnlock();
        InstanceMng.instance.coroutineMng.StartCoroutine(sUnlock);
    }

    public static bool IsLocked()
    {
        return s_Lockers.Count != 0;
    }

    public static void UnlockUI(string locker)
    {
        // Removing a key that is not held leaves the set as it is; the latest watchdog is stopped
        // whichever key was released.
        s_Lockers.Remove(locker);
        if (sUnlock != null)
        {
            InstanceMng.instance.coroutineMng.StopCoroutine(sUnlock);
        }
    }

    public static void UnlockAll()
    {
        if (sUnlocking)
        {
            return;
        }

        sUnlocking = true;
        InstanceMng.instance.coroutineMng.StartCoroutine(Delay());
    }

    private static IEnumerator AutoUnlock()
    {
        yield return new WaitForSeconds(DELAY_COUNT_AUTO);
        // Cleared before UnlockAll so that a later UnlockUI does not try to stop a coroutine that
        // has already finished.
        sUnlock = null;
        UnlockAll();
    }

    private static IEnumerator Delay()
    {
        yield return new WaitForSeconds(DELAY_COUNT);

        s_Lockers.Clear();
        sUnlocking = false;
    }
}
