// Stand-in for NGUI: NGUIText.StripSymbols and NGUITools.SetActive.
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUIText
{
    static readonly Regex sSymbols = new Regex(@"\[(?:-|/?(?:b|i|u|s|c|sub|sup)|/url|url=[^\]]*|[0-9a-fA-F]{6}|[0-9a-fA-F]{8})\]");

    // Removes colour ([rrggbb], [rrggbbaa], [-]) and style ([b], [url=...], ...) symbols.
    public static string StripSymbols(string text)
    {
        return text == null ? null : sSymbols.Replace(text, "");
    }
}

public static class NGUITools
{
    // Activating also activates the children, recursively, when none of them is active (NGUI's
    // compatibility mode); deactivating switches off the object only.
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (state) Activate(go.transform);
        else go.SetActive(false);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).gameObject.activeSelf) return;
        for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
    }
}
