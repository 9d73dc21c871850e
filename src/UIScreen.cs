/*
 * A single UI layer that owns its panels by UIState. ShowPanel opens a cached panel or loads its
 * prefab from Resources, instantiates it under this object and registers its PanelLogic. HidePanel
 * closes and destroys the panel and then releases UI resources. The optional callback runs just
 * before the panel opens, and UIUtility uses it to hide the previous panel. A state listed in
 * loadingPanels is mid-load; Show or Hide calls during that window only flip its flag, which
 * decides whether the arriving panel is kept and opened or destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIScreen : MonoBehaviour {

    public int handle = -1;

    /// <summary>
    /// Open panels keyed by state; only these count toward panelCount.
    /// </summary>
    Dictionary<UIState, PanelLogic> panelMap = new Dictionary<UIState, PanelLogic>();
    /// <summary>
    /// States being loaded, each mapped to whether its panel should be open once loading finishes.
    /// </summary>
    Dictionary<UIState, bool> loadingPanels = new Dictionary<UIState, bool>();

    public int panelCount{
        get{
            return panelMap.Count;
        }
    }

    public void ShowPanel(UIState state, Action cb = null)
    {
        if (loadingPanels.ContainsKey(state))
        {
            loadingPanels[state] = true;
            return;
        }

        PanelLogic panel = null;

        // An already open panel gets the callback and Open again, and no new instance is created.
        if(panelMap.TryGetValue(state, out panel))
        {
            if(cb != null)
            {
                cb();
            }

            panel.Open();
        }
        else
        {
            LoadPanel(state, cb);
        }
    }

    public void Destroy()
    {
        foreach (var panel in panelMap.Values)
        {
            panel.Close();
            GameObject.Destroy(panel.gameObject);
        }
        panelMap.Clear();
        loadingPanels.Clear();
    }

    public void HidePanel(UIState state)
    {
        if (loadingPanels.ContainsKey(state))
        {
            loadingPanels[state] = false;
            return;
        }

        PanelLogic panel = null;

        if(panelMap.TryGetValue(state, out panel))
        {
            panel.Close();
            panelMap.Remove(state);
            GameObject.Destroy(panel.gameObject);

            InstanceMng.instance.resMng.ClearUIRes();
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
    }

    #region Load&Create
    void LoadPanel(UIState state, Action cb)
    {
        string path = UIUtility.GetUIPath(state);
        // A state with no mapped path loads nothing but still runs the callback, so a pending hide
        // of the previous panel happens anyway.
        if (string.IsNullOrEmpty(path)) {
            if (cb != null) {
                cb();
            }
            return;
        }

        loadingPanels[state] = true;

        UnityEngine.Object panelRes = Resources.Load(path, typeof(GameObject));
        GameObject panel = (GameObject)GameObject.Instantiate(panelRes);

        OnPanelAssetLoaded(state, panel, cb);
    }

    void OnPanelAssetLoaded(UIState state, GameObject panel, Action cb)
    {
        panel.transform.AttachTo(gameObject.transform, true);

        PanelLogic script = panel.GetComponent<PanelLogic>();

        bool open = loadingPanels[state];

        // The entry is removed before the panel is opened, so a Show or Hide call made from the
        // callback or from Open acts on the registered panel.
        loadingPanels.Remove(state);

        if (open)
        {
            if (cb != null)
            {
                cb();
            }
            panelMap[state] = script;

            script.Open();
        }
        else{
            GameObject.Destroy(script.gameObject);
        }
    }

    #endregion

    #region Utility
    public T GetPanelScript<T>(UIState state) where T : PanelLogic
    {
        PanelLogic script = null;

        if (panelMap.TryGetValue(state, out script))
        {
            return script as T;
        }

        return null;
    }
    #endregion
}
