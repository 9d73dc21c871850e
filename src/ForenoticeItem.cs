/*
 * Displays one page of the forenotice panel: SetData fills it from a single ActivityItem, and
 * SetLateData fills the final page from the whole Activity. Both methods store the data, request
 * the icon asynchronously and set the localized description. The background texture and its object
 * are switched on only when a loaded texture arrives.
 */
using UnityEngine;

public class ForenoticeItem : MonoBehaviour
{
    public UILabel labelDescription;
    public UITexture texBg;

    private ActivityItem mData;
    private Activity mLateData;

    public void SetData(ActivityItem data)
    {
        mData = data;
        // A null argument, which the panel passes on close, only clears the stored reference. The
        // label and texture keep their last values.
        if (mData == null)
            return;
        if (mData.icon != null)
        {
            // The callback can run after this method returns. It checks texBg because the widget
            // may already be destroyed by then.
            InstanceMng.instance.resLoader.GetUITex(mData.icon, (resPath, obj, param) =>
            {
                Texture tex = obj as Texture;
                if (tex != null && texBg != null)
                {
                    texBg.mainTexture = tex;
                    texBg.gameObject.SetActive(true);
                }
            }, null, mData.md5);
        }
        labelDescription.text = GameTool.GetStringByLanguage(mData.description);
    }

    public void SetLateData(Activity data)
    {
        mLateData = data;
        // This mirrors SetData. The last page takes its icon, md5 and description from the
        // Activity itself instead of from one of its items.
        if (mLateData == null)
            return;
        if (mLateData.icon != null)
        {
            InstanceMng.instance.resLoader.GetUITex(mLateData.icon, (resPath, obj, param) =>
            {
                Texture tex = obj as Texture;
                if (tex != null && texBg != null)
                {
                    texBg.mainTexture = tex;
                    texBg.gameObject.SetActive(true);
                }
            }, null, mLateData.md5);
        }
        labelDescription.text = GameTool.GetStringByLanguage(mLateData.description);
    }
}
