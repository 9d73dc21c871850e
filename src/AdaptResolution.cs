/*
 * In iPad resolution mode, spawns a cover prefab that survives scene loads, shrinks this object to
 * 80%, and passes that scale to its children.
 */
using UnityEngine;
 
public class AdaptResolution : MonoBehaviour
{
    private void Start()
    {
        if (GameHelper.IsIPadResolutionMode())
        {
            Object prefab = Resources.Load("art/ui/global/IPadCover", typeof(GameObject));
            GameObject.DontDestroyOnLoad(Instantiate(prefab));

            gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

            // Children that define OnAdaptResolution receive 0.8; objects without that method are
            // skipped.
            BroadcastMessage("OnAdaptResolution", 0.8f, SendMessageOptions.DontRequireReceiver);
        }
    }
}
