/*
 * Switches scenes and refuses to start while another switch is in progress. It clears the shared
 * resource caches, loads the level, frees unused assets and then passes the scene name to the
 * background music manager.
 */
using System;
using UnityEngine;

public static class Scene
{
    private static UIState sAutoPanel;

    /// <summary>
    /// Read-once value: each get returns the stored state and resets it to INVALID, so a second
    /// read gives INVALID until the value is set again.
    /// </summary>
    public static UIState autoPanel
    {
        get
        {
            UIState state = sAutoPanel;
            sAutoPanel = UIState.INVALID;
            return state;
        }
        set
        {
            sAutoPanel = value;
        }
    }

    public static bool isLoading = false;
    public static void LoadScene(string sceneName)
    {
        if (isLoading)
        {
            LogWrapper.LogError("Can't load scene " + sceneName + " when another is loading.");
            return;
        }

        InstanceMng.instance.resMng.Clear();
        InstanceMng.instance.resLoader.Clear();
        isLoading = true;
        Application.LoadLevel(sceneName);
        // Calling this here clears isLoading before LoadScene returns.
        OnSceneLoaded();
        InstanceMng.instance.bgmMng.SetState(sceneName);
    }

    static void OnSceneLoaded()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
        isLoading = false;
    }
}
