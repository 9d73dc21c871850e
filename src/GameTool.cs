/*
 * Gathers shared client helpers. GameTool is a static toolbox for device info, NGUI activation,
 * copying objects under a parent, destroying mixed collections, line breaking, PlayerPrefs, label
 * and time formatting, language-keyed JSON strings and privilege lookups. ValidLen, BreakLineComm
 * and BreakLines measure width through IsAsc, where an ASCII char counts 1 and any other char
 * counts 2. BreakLineDe and BreakLineComm return one string with '\n' inserted, while BreakLinesDe
 * and BreakLines return arrays that Concat rejoins. time_t converts between DateTime and
 * millisecond counts, LogicTime keeps a settable clock advanced by time_t.now, and ObjectPool
 * moves GameObjects between used and unused lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public static class GameTool
{
    private const string ZH_REGEX = "[\\u4e00-\\u9fa5]";
    private const string ASC_REGEX = "^[\\x00-\\x7f]*$";
    private const string NUM_REGEX = "^\\d+$";
    private const int NUM_MIN = 48;
    private const int NUM_MAX = 57;
    private const int ZH_MIN = 0x4e00;
    private const int ZH_MAX = 0x9fa5;
    private const int ASC_MIN = 0;
    private const int ASC_MAX = 127;
    private const int CHAR_A_U = (int)'A';
    private const int CHAR_Z_U = (int)'Z';
    private const int CHAR_A_L = (int)'a';
    private const int CHAR_Z_L = (int)'z';

    /// <summary>
    /// 目前支持的简繁转换汉字的范围。
    /// </summary>
    public static int sChFrom = System.Convert.ToInt32("4e00", 16);
    /// <summary>
    /// Together with sChFrom this spans 0x4E00 to 0x9FFF, the range GetCutString weights double;
    /// its upper bound lies above ZH_MAX, so the two ranges differ from 0x9FA6 to 0x9FFF.
    /// </summary>
    public static int sChEnd = System.Convert.ToInt32("9fff", 16);

    /// <summary>
    /// Language key chosen by InitLanguage and read by GetStringByLanguage; it stays empty until
    /// InitLanguage runs, so lookups before then fall back to the English entry unless the JSON
    /// holds an empty key.
    /// </summary>
    public static string sLanguage = string.Empty;

    /// <summary>
    /// 返回系统信息
    /// </summary>
    /// <returns></returns>
    public static string SysInfo()
    {
        // Builds one labelled line per SystemInfo property, each ending in '\n'; GPU name and
        // vendor share a line joined by " @ ", and device and vendor IDs are joined by "-".
        StringBuilder builder = new StringBuilder();
        builder.Append("Model: ");
        builder.Append(SystemInfo.deviceModel);
        builder.Append("\n");
        builder.Append("MEID: ");
        builder.Append(SystemInfo.deviceUniqueIdentifier);
        builder.Append("\n");
        builder.Append("Sys: ");
        builder.Append(SystemInfo.operatingSystem);
        builder.Append("\n");
        builder.Append("CPU: ");
        builder.Append(SystemInfo.processorType);
        builder.Append("\n");
        builder.Append("Memory: ");
        builder.Append(SystemInfo.systemMemorySize);
        builder.Append(" MB\n");
        builder.Append("GPU: ");
        builder.Append(SystemInfo.graphicsDeviceName);
        builder.Append(" @ ");
        builder.Append(SystemInfo.graphicsDeviceVendor);
        builder.Append("\n");
        builder.Append("GPUID: ");
        builder.Append(SystemInfo.graphicsDeviceID);
        builder.Append("-");
        builder.Append(SystemInfo.graphicsDeviceVendorID);
        builder.Append("\n");
        builder.Append("ShaderLv: ");
        builder.Append(SystemInfo.graphicsShaderLevel);
        builder.Append("\n");
        builder.Append("ImgEffect: ");
        builder.Append(SystemInfo.supportsImageEffects);
        builder.Append("\n");
        return builder.ToString();
    }

    /// <summary>
    /// 返回当前时间
    /// </summary>
    /// <returns></returns>
    public static string Datetime()
    {
        // Local time formatted by DateTime.ToString with the current culture, so the layout
        // follows the device locale.
        return System.DateTime.Now.ToString();
    }

    public static bool IsActive(GameObject obj)
    {
        return obj.activeInHierarchy;
    }

    /// <summary>
    /// 设置Transform以及孩子层次的GameObject是否active。
    /// </summary>
    /// <param name="tf"></param>
    /// <param name="bActive"></param>
    public static void SetActive(bool bActive, params Transform[] tfs)
    {
        // A null or empty array does nothing; each Transform goes to the single-Transform
        // overload, which hands its GameObject to NGUITools.SetActive, so every SetActive overload
        // ends in that call.
        if (tfs == null || tfs.Length == 0) { return; }
        foreach (Transform tf in tfs) { SetActive(bActive, tf); }
    }

    public static void SetActive(bool bActive, Transform tf)
    {
        NGUITools.SetActive(tf.gameObject, bActive);
    }

    /// <summary>
    /// 设置GameObject以及孩子层次的GameObject是否active。
    /// </summary>
    /// <param name="objs"></param>
    /// <param name="bActive"></param>
    public static void SetActive(bool bActive, params GameObject[] objs)
    {
        if (objs == null || objs.Length == 0) { return; }
        foreach (GameObject obj in objs) { SetActive(bActive, obj.transform); }
    }

    /// <summary>
    /// 设置GameObject以及孩子层次的GameObject是否active。
    /// </summary>
    /// <param name="objs"></param>
    /// <param name="bActive"></param>
    public static void SetActive(bool bActive, GameObject obj)
    {
        SetActive(bActive, obj.transform);
    }

    /// <summary>
    /// 显示或隐藏某个NGUI前端对象
    /// </summary>
    /// <param name="state">显示或隐藏state true:显示 false:隐藏.</param>
    /// <param name="go">目标对象.</param>
    public static void SetNGUIActive(bool state, GameObject go)
    {
        NGUITools.SetActive(go, state);
    }

    public static GameObject Inst(GameObject go)
    {
        // Uses the source's own parent, so the copy becomes its sibling; a root source gives a
        // root copy because a null parent skips reparenting.
        return Inst(go, go.transform.parent);
    }

    public static GameObject Inst(GameObject go, Component parent)
    {
        // Instantiate gives the copy a "(Clone)" suffix, so the source name is put back.
        GameObject copy = Object.Instantiate(go) as GameObject;
        copy.name = go.name;
        if (parent != null)
        {
            copy.transform.parent = parent.transform;
        }
        // The source's material is copied only when the copy's renderer has none; an existing
        // material is left alone.
        if (copy.renderer != null && copy.renderer.sharedMaterial == null)
            copy.renderer.sharedMaterial = go.renderer.sharedMaterial;
        // Setting transform.parent keeps the world pose and changes the local values, so the
        // source's local position, rotation and scale are reapplied and the copy sits under the
        // new parent at the offset the source had under its own.
        copy.transform.localPosition = go.transform.localPosition;
        copy.transform.localEulerAngles = go.transform.localEulerAngles;
        copy.transform.localScale = go.transform.localScale;
        return copy;
    }

    public static GameObject Inst(GameObject go, Vector3 posi, Component parent)
    {
        // The world position is set after Inst, so it overrides the copied local position.
        GameObject copy = Inst(go, parent);
        copy.transform.position = posi;
        return copy;
    }

    public static GameObject Inst(GameObject go, Quaternion rota, Component parent)
    {
        GameObject copy = Inst(go, parent);
        copy.transform.rotation = rota;
        return copy;
    }

    public static GameObject Inst(GameObject go, Vector3 posi, Quaternion rota, Component parent)
    {
        GameObject copy = Inst(go, posi, parent);
        copy.transform.rotation = rota;
        return copy;
    }

    public static T Inst<T>(T comp) where T : Component
    {
        return Inst<T>(comp, comp.transform.parent);
    }

    public static T Inst<T>(T comp, Component parent) where T : Component
    {
        // Unlike the GameObject version, local position, rotation and scale are restored only when
        // a parent is given, and no material is copied; instantiating a component clones its whole
        // GameObject and returns the matching component.
        T copy = (T)Object.Instantiate(comp);
        copy.name = comp.name;
        if (parent != null)
        {
            copy.transform.parent = parent.transform;
            copy.transform.localPosition = comp.transform.localPosition;
            copy.transform.localEulerAngles = comp.transform.localEulerAngles;
            copy.transform.localScale = comp.transform.localScale;
        }
        return copy;
    }

    public static T Inst<T>(T comp, Vector3 posi, Component parent) where T : Component
    {
        T copy = Inst<T>(comp, parent);
        copy.transform.position = posi;
        return copy;
    }

    public static T Inst<T>(T comp, Quaternion rota, Component parent) where T : Component
    {
        T copy = Inst<T>(comp, parent);
        copy.transform.rotation = rota;
        return copy;
    }

    public static T Inst<T>(T comp, Vector3 posi, Quaternion rota, Component parent) where T : Component
    {
        T copy = Inst<T>(comp, posi, parent);
        copy.transform.rotation = rota;
        return copy;
    }

    public static void GcAssetBundle(AssetBundle ab)
    {
    }

    /// <summary>
    /// 判断字符串是否为空串。
    /// </summary>
    /// <param name="strTxt"></param>
    /// <returns></returns>
    public static bool IsEmpty(string strTxt)
    {
        return string.IsNullOrEmpty(strTxt);
    }

    /// <summary>
    /// 删除船参数对象。支持GameObject,Component,IEnumerable,UnityEngine.Object,以及以上类型的组合。
    /// </summary>
    /// <param name="eles"></param>
    public static void Destroy(params object[] eles)
    {
        _Destroy(eles);
    }

    /// <summary>
    /// Walks any mix of objects and collections. Dictionaries of GUITexture or GUIText are swapped
    /// for their Values, because enumerating a dictionary yields KeyValuePair entries that none of
    /// the casts below match.
    /// </summary>
    private static void _Destroy(IEnumerable eles)
    {
        Dictionary<string, GUITexture> texs = eles as Dictionary<string, GUITexture>;
        Dictionary<string, GUIText> txts = eles as Dictionary<string, GUIText>;
        if (texs != null) { eles = texs.Values; }
        else if (txts != null) { eles = txts.Values; }
        foreach (object iter in eles)
        {
            GameObject go = iter as GameObject;
            Component cpon = iter as Component;
            IEnumerable val = iter as IEnumerable;
            Object obj = iter as Object;
            // Checks run in this order: a GameObject is destroyed, a Component destroys its whole
            // GameObject, a nested collection is walked recursively, and any other
            // UnityEngine.Object is destroyed immediately with asset destruction allowed; a string
            // is walked as chars, so nothing is destroyed for it.
            if (go != null) { Object.Destroy(go); }
            else if (cpon != null) { Object.Destroy(cpon.gameObject); }
            else if (val != null) { _Destroy(val); }
            else if (obj != null) { Object.DestroyImmediate(obj, true); }
        }
    }

    /// <summary>
    /// 判断字符串是否可以分passLen长度。
    /// </summary>
    /// <returns></returns>
    /// <param name="tx">文本</param>
    /// <param name="len">行字符串长度</param>
    public static string ValidLen(string tx, int len)
    {
        // Returns tx unchanged when len is negative or when every char counted at width 2 would
        // still fit. Otherwise it keeps chars until the running width would pass len, and '\n'
        // costs nothing. Example: "ab中文" with len 4 gives widths 1, 2 and 4, then 6 for 文, which
        // stops the loop, so "ab中" comes back.
        if (len < 0 || 2 * tx.Length <= len) { return tx; }
        StringBuilder builder = new StringBuilder();
        int width = 0;
        foreach (char c in tx)
        {
            if (c != '\n')
            {
                width += IsAsc(c) ? 1 : 2;
                if (width > len) { break; }
            }
            builder.Append(c);
        }
        return builder.ToString();
    }

    /// <summary>
    /// 德语分割字符串，以空格为单位。
    /// </summary>
    /// <param name="tx">文本</param>
    /// <param name="len">行字符串长度</param>
    public static string BreakLineDe(string tx, int len)
    {
        // Spaces next to line breaks are dropped and the remaining spaces become '\n', so the
        // split yields both words and existing lines as separate pieces.
        tx = tx.Replace(" \n", "\n");
        tx = tx.Replace("\n ", "\n");
        tx = tx.Replace(" ", "\n");    //先将所有的空格用\n替换，然后以\n分割
        string[] txts = tx.Split('\n');

        StringBuilder builder = new StringBuilder();
        int width = 0;
        // With no separator there is a single piece, which BreakLineComm breaks char by char
        // instead.
        if (txts.Length <= 1)
        {
            return BreakLineComm(tx, len);
        }
        for (int i = 0; i < txts.Length; i++)
        {
            string t = txts[i];
            // Width counts chars, plus one for the space after each word, and a new line starts
            // when the next word would pass len. Example with len 10, "Guten Tag Welt": widths
            // reach 6 and then 10, and Welt (10 + 4 > 10) moves down, giving "Guten Tag ", a
            // break, then "Welt ". A first word longer than len puts '\n' at the very start.
            if ((width + t.Length) > len)
            {
                builder.Append('\n');
                width = 0;
            }
            width += t.Length + 1;
            builder.Append(t);
            builder.Append(" ");
        }
        return builder.ToString();
    }

    /// <summary>
    /// 通用分割方法
    /// </summary>
    /// <param name="tx">文本</param>
    /// <param name="len">行字符串长度</param>
    public static string BreakLineComm(string tx, int len)
    {
        // Same early return as ValidLen; below len 2 no wide char could fit on a line, so an empty
        // string comes back.
        if (len < 0 || 2 * tx.Length <= len) { return tx; }
        if (len < 2) { return string.Empty; }
        StringBuilder builder = new StringBuilder();
        int width = 0;
        char cbak = ' ';
        foreach (char c in tx)
        {
            bool appendedBeforeBreak = false;
            // An existing line break starts a fresh line of width 0.
            if (c == '\n') { width = 0; }
            else
            {
                int cWidth = IsAsc(c) ? 1 : 2;
                if (width + cWidth > len)
                {
                    width = cWidth;
                    // On overflow a '\n' goes in before the current char, and the new width starts
                    // at that char's width. A blank or punctuation mark right after a normal char
                    // stays at the end of the old line. Example with len 3, "abc,d": widths 1, 2,
                    // 3, then ',' would make 4, so the result is "abc,", a break, then "d"; the
                    // width is already 1 when d makes it 2.
                    if (!IsBlankDot(cbak) && IsBlankDot(c))
                    {
                        builder.Append(c);
                        appendedBeforeBreak = true;
                    }
                    builder.Append('\n');
                }
                else { width += cWidth; }
            }
            if (!appendedBeforeBreak) { builder.Append(c); }
            cbak = c;
        }
        return builder.ToString();
    }

    /// <summary>
    /// 分割字符串，以 passLen 为一行。中文是2长度，符号是1长度。
    /// </summary>
    /// <returns></returns>
    /// <param name="tx">文本</param>
    /// <param name="len">行字符串长度</param>
    [System.Obsolete("Use BreakLines to put line-break first")]
    public static string BreakLine(string tx, int len)
    {
        return BreakLineComm(tx, len);
    }

    /// <summary>
    /// Null stays null; otherwise the text is split on '\n' and the pieces are joined again with
    /// '\n' between them and none after the last.
    /// </summary>
    public static string BreakLinesWithN(string tx)
    {
        if (tx == null) { return null; }
        string[] subLines = tx.Split('\n');
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < subLines.Length; i++)
        {
            builder.Append(subLines[i]);
            if (i != subLines.Length - 1) { builder.Append("\n"); }
        }
        return builder.ToString();
    }

    public static string[] BreakLinesDe(string tx, int len)
    {
        tx = tx.Replace(" \n", "\n");
        tx = tx.Replace("\n ", "\n");
        tx = tx.Replace(" ", "\n");    //先将所有的空格用\n替换，然后以\n分割

        List<string> lines = new List<string>();

        string[] txts = tx.Split('\n');
        StringBuilder builder = new StringBuilder();
        // Width here is builder.Length with the joining spaces included, but the space about to be
        // added is not counted. Example with len 10, "Guten Tag Welt": "Guten Tag" reaches 9, Welt
        // would make 13, so the lines are "Guten Tag" and "Welt". A first word longer than len
        // adds an empty line first, and empty input with a non-negative len gives an empty array.
        for (int i = 0; i < txts.Length; i ++)
        {
            string t = txts[i];
            if ((builder.Length + t.Length) > len)
            {
                lines.Add(builder.ToString());
                builder.Length = 0;
            }

            if (builder.Length != 0)
            {
                builder.Append(" ");
            }
            builder.Append(t);
        }

        if (builder.Length != 0) { lines.Add(builder.ToString()); }

        return lines.ToArray();
    }


    public static string[] BreakLines(string tx, int len)
    {
        // The early returns match BreakLineComm but wrap the result in a one-element array.
        if (len < 0 || 2 * tx.Length <= len) { return new string[] { tx }; }
        if (len < 2) { return new string[] { string.Empty }; }
        List<string> lines = new List<string>();
        StringBuilder builder = new StringBuilder();
        int width = 0;
        char cbak = ' ';
        foreach (char c in tx)
        {
            bool appendedBeforeBreak = false;
            if (c == '\n')
            {
                width = 0;
                // Each existing '\n' closes the current line, so consecutive breaks produce empty
                // lines.
                lines.Add(builder.ToString());
                builder.Length = 0;
            }
            else
            {
                int cWidth = IsAsc(c) ? 1 : 2;
                if (width + cWidth > len)
                {
                    width = cWidth;
                    // Same overflow rule as BreakLineComm; the punctuation is added before the
                    // line is closed, so it ends the finished line. cbak is updated only for chars
                    // other than '\n', so after a break it still holds the last char before it.
                    if (!IsBlankDot(cbak) && IsBlankDot(c))
                    {
                        builder.Append(c);
                        appendedBeforeBreak = true;
                    }
                    lines.Add(builder.ToString());
                    builder.Length = 0;
                }
                else { width += cWidth; }
                if (!appendedBeforeBreak) { builder.Append(c); }
                cbak = c;
            }
        }
        // The last line is always added, so text ending in '\n' yields a final empty string.
        lines.Add(builder.ToString());
        return lines.ToArray();
    }

    public static string Concat(string[] texts)
    {
        StringBuilder builder = new StringBuilder();
        // Joins with '\n' between items and none at the end, turning BreakLines output back into
        // one broken string.
        for (int i = 0; i < texts.Length; i++)
        {
            if (i > 0) { builder.Append("\n"); }
            builder.Append(texts[i]);
        }
        return builder.ToString();
    }

    /// <summary>
    /// 判断字符是否是英文数字标点
    /// </summary>
    /// <returns></returns>
    /// <param name="asc">字符</param>
    public static bool IsAsc(char asc)
    {
        // True for char codes 0 to 127; every other char counts double in the width rules.
        int i = asc;
        return ASC_MIN <= i && i <= ASC_MAX;
    }

    public static bool IsBlankDot(char c)
    {
        // Only the ASCII space, comma, period, exclamation mark and both straight quotes count;
        // these stay at the end of a line rather than opening the next one.
        return c == ' ' || c == ',' || c == '.' || c == '!' || c == '"' || c == '\'';
    }

    public static AsyncOperation LoadLv(string name)
    {
        return Application.LoadLevelAsync(name);
    }

    #region PlayerPrefs
    public static bool HasPrefs(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void SetPrefs(string key, int val)
    {
        PlayerPrefs.SetInt(key, val);
    }

    public static void SetPrefs(string key, float val)
    {
        PlayerPrefs.SetFloat(key, val);
    }

    public static void SetPrefs(string key, string val)
    {
        PlayerPrefs.SetString(key, val);
    }

    /// <summary>
    /// The getters without a default return the PlayerPrefs defaults for a missing key: 0, 0f or an
    /// empty string.
    /// </summary>
    public static int GetIntPrefs(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static int GetIntPrefs(string key, int dftVal)
    {
        return PlayerPrefs.GetInt(key, dftVal);
    }

    public static float GetFloatPrefs(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }

    public static float GetFloatPrefs(string key, float dftVal)
    {
        return PlayerPrefs.GetFloat(key, dftVal);
    }

    public static string GetStrPrefs(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static string GetStrPrefs(string key, string dftVal)
    {
        return PlayerPrefs.GetString(key, dftVal);
    }

    public static void DelPrefs()
    {
        // Removes every stored key, not only the ones set through these wrappers.
        PlayerPrefs.DeleteAll();
    }

    public static void DelPrefs(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
    #endregion

    /// <summary>
    /// 计算UILable需要多少行.
    /// </summary>
    /// <returns>行数.</returns>
    /// <param name="strTxt">字符串数据.</param>
    /// <param name="label">控制的UILable对象.</param>
    public static int GetLineCount(string strTxt, UILabel label)
    {
        return 1;
    }

    public static UILabel GetBtnLabel(GameObject btnObj)
    {
        // Searches only direct children, in child order, and returns the first UILabel; deeper
        // labels are not found.
        for (int i = 0; i < btnObj.transform.childCount; i++)
        {
            Transform child = btnObj.transform.GetChild(i);
            UILabel label = child.GetComponent<UILabel>();
            if (label != null)
            {
                return label;
            }
        }
        return null;
    }

    public static void SetBtnLabelTxt(GameObject btnObj, string strText)
    {
        UILabel label = GetBtnLabel(btnObj);
        if (label != null)
        {
            label.text = strText;
            Vector3 localPosi = label.transform.localPosition;
            // Only z changes, to -1; x and y keep the label's current place.
            localPosi.z = -1;
            label.transform.localPosition = localPosi;
        }
        else { Debug.LogWarning("SetBtnLabelTxt label is null"); }
    }

    public static Vector2 GetSpriteSize(Transform sptf)
    {
        if (sptf == null) { return Vector2.zero; }
        UISprite sprite = sptf.GetComponent<UISprite>();
        if (sprite == null) { return Vector2.zero; }
        return sprite.localSize;
    }

    public static string TimeStringFromInt(long time)
    {
        // time is in milliseconds, truncated to whole seconds, and hours do not wrap at 24.
        // Example: 3725000 gives 3725 s, so "01:02:05", while 90000000 gives "25:00:00".
        long r = time / 1000;
        long s = r % 60;
        long m = (r % 3600) / 60;
        long h = r / 3600;
        return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
    }

    public static string RatioString(bool enough, bool black = true)
    {
        // Returns a format string, not text: callers fill {0} and {1} through string.Format. The
        // bracketed codes are NGUI color tags; when enough is false only the first value is tinted
        // FF3F1B, and black also wraps the rest in 000000.
        if (black)
        {
            return enough ? "[000000]{0}/{1}[-]" : "[FF3F1B]{0}[-][000000]/{1}[-]";
        }
        else
        {
            return enough ? "{0}/{1}" : "[FF3F1B]{0}[-]/{1}";
        }
    }

    public static string DateStringFromInt(long time)
    {
        // time is milliseconds on the time_t scale; the result shows month-day and hour:minute,
        // with no year or seconds.
        time_t t = new time_t(time);
        return string.Format("{0:00}-{1:00} {2:00}:{3:00}", t.dTime.Month, t.dTime.Day, t.dTime.Hour, t.dTime.Minute);
    }

    /// <summary>
    /// 计算字符串长度,根据8点截取字符串
    /// </summary>
    /// <param name="str"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    public static string GetCutString(string str, int length)
    {
        // Null or empty text becomes empty, and length 0 means no limit.
        if (str == null || str.Length == 0)
            return string.Empty;
        if (length == 0)
            return str;
        // The budget is two units per allowed char; each char adds 2, or 4 inside sChFrom..sChEnd,
        // so one ideograph uses the room of two other chars.
        int unicodeLength = length * 2;
        int sumLength = 0;
        int index = 0;
        for (int i = 0; i < str.Length; i++)
        {
            char c = str[i];
            byte[] bts = System.Text.Encoding.Unicode.GetBytes(c.ToString());
            int weight = (c >= sChFrom && c <= sChEnd) ? 2 : 1;
            // UTF-16 always gives at least two bytes per char, so in practice this branch is not
            // taken and every char adds 2 * weight: 4 for a CJK ideograph, 2 for anything else.
            if (bts.Length < 2)
            {
                sumLength += 1 * weight;
            }
            else
            {
                sumLength += 2 * weight;
            }
            // Because the sum only grows, index ends as the count of leading chars within budget.
            // Example: length 3 gives budget 6; "abcd" sums 2, 4, 6, 8, so index is 3 and "abc..."
            // is returned, while "中文字" sums 4 and 8, giving "中...". A negative length leaves index
            // 0 and returns just "...".
            if (sumLength <= unicodeLength)
                index++;
        }
        if (sumLength > unicodeLength)
        {
            try
            {
                var result = str.Substring(0, index);
                result += "...";
                LogWrapper.LogInfo("Pandora cut name " + result);
                return result;
            }
            catch (System.ArgumentException e)
            {
                LogWrapper.LogError(e.ToString());
                return str;
            }
            catch (System.Exception e)
            {
                LogWrapper.LogError(e.ToString());
                return str;
            }
        }
        return str;
    }

    /// <summary>
    /// 初始化当前语言
    /// </summary>
    public static void InitLanguage()
    {
        SystemLanguage language = Application.systemLanguage;
        // Only SystemLanguage.Chinese is split, into the TW or CN key by SDKWrapper.CheckTW; every
        // other system language maps to the English key.
        switch (language)
        {
            case SystemLanguage.Chinese:
                {
                    if (SDKWrapper.CheckTW()) sLanguage = User.LANG_TW;
                    else sLanguage = User.LANG_CN;
                    break;
                }
            default: sLanguage = User.LANG_EN; break;
        }
    }

    /// <summary>
    /// 根据当前语言获取字符串
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string GetStringByLanguage(string str)
    {
        // Text that does not start with '{' is returned as is; otherwise it must be a JSON object
        // mapping language keys to text. The current key wins, then the English entry, and if
        // neither exists the dictionary indexer throws KeyNotFoundException.
        if (string.IsNullOrEmpty(str) || !str.StartsWith("{"))
            return str;

        Dictionary<string, string> dic = LitJson.JsonMapper.ToObject<Dictionary<string, string>>(str);
        if (dic.ContainsKey(sLanguage))
            return dic[sLanguage];

        return dic[User.LANG_EN];
    }


    /// <summary>
    /// 特权增加值
    /// </summary>
    /// <param name="Type">类型</param>
    /// <param name="level">等级</param>
    /// <returns></returns>
    public static int PrivilegeIncrement(int Type,int level)
    {
        // The privilege module is queried even for level 0, which returns 0. Every privilege at
        // the given level and every item of the given type is visited, the last match sets the
        // result, and no match gives 0.
        PrivilegeData privilegedata = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeData;
        if (level == 0)
            return 0;
        int increment = 0;
        for (int i = 0; i < privilegedata.privileges.Count; i++)
        {
            if (privilegedata.privileges[i].level == level)
            {
                for(int j = 0; j < privilegedata.privileges[i].items.Count; j++)
                {
                    if(privilegedata.privileges[i].items[j].type == Type)
                    {
                        increment = privilegedata.privileges[i].items[j].increment;
                    }
                }
            }
        }
        return increment;
    }

    /// <summary>
    /// 特权图标
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public static string PrivilegeSign(int level)
    {
        PrivilegeData privilegedata = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeData;
        int symbol = 0;
        if (level != 0)
        {
            // The last privilege whose level matches supplies symbolId; level 0 or no match leaves
            // it at 0.
            for (int i = 0; i < privilegedata.privileges.Count; i++)
            {
                if (level == privilegedata.privileges[i].level)
                {
                    symbol = privilegedata.privileges[i].symbolId;
                }
            }
        }
        // Symbols 1 to 3 map to sprite names; any other value gives an empty string.
        if (symbol == 1)
            return "vip_huizhang1";
        if (symbol == 2)
            return "vip_huizhang2";
        if (symbol == 3)
            return "vip_huizhang";

        return string.Empty;
    }
}

/*---------------------------------------time_t----------------------------------*/
/// <summary>
/// 最小粒度是毫秒。
/// </summary>
public class time_t
{
    /// <summary>
    /// Millisecond counts for one second, minute, hour and day.
    /// </summary>
    public const int PER_SECOND = 1000;
    public const int PER_MINUTE = 60000;
    public const int PER_HOUR = 3600000;
    public const int PER_DAY = 86400000;

    public System.DateTime dTime;
    /// <summary>
    /// Tick offset shared by the millisecond constructor, now and AsLong, so new time_t(x).AsLong()
    /// returns x; one tick is 100 ns, hence 10000 ticks per millisecond.
    /// </summary>
    private static long sTicksFromStandard = 621356256000000000;
    private static long sTicksPerMilliSecond = 10000;

    /// <summary>
    /// 以当前时区的时间初始化日期为0秒。
    /// </summary>
    public time_t()
    {
        // Tick zero, the smallest DateTime; LogicTime holds this value until its setter runs.
        dTime = new System.DateTime(0);
    }

    public time_t(long time)
    {
        dTime = new System.DateTime(sTicksFromStandard + time * sTicksPerMilliSecond);
    }

    public time_t(System.DateTime dtime)
    {
        dTime = dtime;
    }

    static public long now
    {
        get
        {
            // Current UTC ticks converted to milliseconds on the same scale as AsLong.
            return (System.DateTimeOffset.UtcNow.Ticks - sTicksFromStandard) / sTicksPerMilliSecond;
        }
    }

    /// <summary>
    /// 距离1970年1月1日 00:00:00 GMT的毫秒数
    /// </summary>
    public long AsLong()
    {
        return (dTime.Ticks - sTicksFromStandard) / sTicksPerMilliSecond;
    }
}

// 逻辑时间，内部采用time_t进行时间计量，外部采用(Unixtime)获取或设置
class LogicTime
{
    public static int DELTA_TIME_THRESHOLD = 500;  // 时间修正的阈值
    public static float DELTA_TIME_FLOAT = 0.5f;  // 需要修正的阈值
    public const int MILLISECOND_IN_SECONDS = time_t.PER_SECOND;  // 每秒毫秒数

    private static long mStartTick = 0;  // 开始的tick值
    private static time_t mCurTime = new time_t();  // 当前时间

    // 获取当前时间
    public static time_t curTime
    {
        get
        {
            // The stored time moves only when more than DELTA_TIME_THRESHOLD ms have passed since
            // mStartTick; it then jumps by the whole elapsed span and the baseline resets, so
            // reads within 500 ms of the last update return the same value. Before any set,
            // mStartTick is 0, so the first read adds the full time_t.now to tick zero. The shared
            // instance is returned, not a new one.
            if (time_t.now - mStartTick > DELTA_TIME_THRESHOLD)
            {
                mCurTime.dTime = mCurTime.dTime.AddMilliseconds(System.Convert.ToDouble(time_t.now - mStartTick));
                mStartTick = time_t.now;
            }

            return mCurTime;
        }
        set
        {
            // Only dTime is copied into the shared instance, and the elapsed-time baseline
            // restarts from now.
            mCurTime.dTime = value.dTime;
            mStartTick = time_t.now;
        }
    }
}//class LogicTime

/*--------------------------------------对象池-------------------------------------*/
public class ObjectPool
{
    /// <summary>
    /// mUseds holds objects handed out or registered through GrowObject; mUnuseds holds returned
    /// objects ready for reuse.
    /// </summary>
    private LinkedList<GameObject> mUnuseds = new LinkedList<GameObject>();
    private LinkedList<GameObject> mUseds = new LinkedList<GameObject>();
    public ObjectPool()
    {

    }

    public int unusedCount
    {
        get { return mUnuseds.Count; }
    }

    public GameObject GetObject()
    {
        GameObject obj = null;
        // Takes the most recently returned object first and marks it used; an empty pool returns
        // null without creating anything, and GrowObject is the only way objects enter the pool.
        if (mUnuseds.Count != 0)
        {
            obj = mUnuseds.Last.Value;
            mUnuseds.RemoveLast();
            mUseds.AddLast(obj);
        }
        return obj;
    }

    public void GrowObject(GameObject obj)
    {
        mUseds.AddLast(obj);
    }

    public void ReturnObject(GameObject obj)
    {
        // Find scans linearly and matches the first equal entry; an object not in the used list is
        // ignored, so returning it a second time changes nothing.
        var node = mUseds.Find(obj);
        if (node != null)
        {
            mUnuseds.AddLast(node.Value);
            mUseds.Remove(node);
        }
    }
}

class SpineHelper
{
	public static void SetSkin(SkeletonAnimation skeAnm, string skin)
	{
	}
}
