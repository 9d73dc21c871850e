/*
 * Icon widget made of a texture loaded asynchronously by path and an extra overlay sprite that
 * marks fragment or crown props. The overlay is kept at 1.25 times the texture's size, and SetIcon
 * hides the whole object when the path is empty.
 */
using UnityEngine;

public class UIPropIcon : MonoBehaviour
{
    private const float FRAGMENT_SCALE = 1.25f;

    public UISprite spriteExtra;
    public UITexture texIcon;

    public virtual Color color
    {
        set
        {
            texIcon.color = value;
            spriteExtra.color = value;
        }
    }

    /// <summary>
    /// Sets the texture to a square of this size and rescales the overlay to match.
    /// </summary>
    public virtual int size
    {
        set
        {
            texIcon.width = value;
            texIcon.height = value;

            UpdateSize();
        }
    }

    public void SetIcon(string icon, int type = -1)
    {
        // Resizes the overlay first; for example, a 100×100 texture gives a 125×125 overlay.
        UpdateSize();
        if (string.IsNullOrEmpty(icon))
        {
            gameObject.SetActive(false);
            texIcon.mainTexture = null;
        }
        else
        {
            gameObject.SetActive(true);

            // Fragment and crown props show the overlay with their own sprite, while every other
            // type, including the default -1, hides it.
            if (type == Prop.TYPE_FRAGMENT || type == Prop.TYPE_CROWM)
            {
                spriteExtra.gameObject.SetActive(true);
                if (type == Prop.TYPE_FRAGMENT)
                {
                    spriteExtra.spriteName = "general_fragment";
                }
                else
                {
                    spriteExtra.spriteName = "general_crown";
                }
            }
            else
            {
                // Only this branch resets the texture's scale to one.
                texIcon.transform.localScale = Vector3.one;
                spriteExtra.gameObject.SetActive(false);
            }

            // 加载图片
            InstanceMng.instance.resLoader.GetUITex(icon, delegate(string path, object obj, object param)
            {
                Texture tex = obj as Texture;
                if (tex != null)
                {
                    // The load can finish after the widget is destroyed, and Unity's null check
                    // skips the assignment in that case.
                    if (texIcon != null)
                    {
                        this.texIcon.mainTexture = tex;
                    }
                }
            });
        }
    }

    private void UpdateSize()
    {
        spriteExtra.width = (int)(texIcon.width * FRAGMENT_SCALE);
        spriteExtra.height = (int)(texIcon.height * FRAGMENT_SCALE);
    }
}
