/*
 * Page indicator dot: the light sprite shows when the page is selected, the dark one otherwise.
 */
using UnityEngine;

public class SelectItem : MonoBehaviour
{
    public UISprite spriteLight;
    public UISprite spriteDark;

    public void  Show(bool val)
    {
        spriteLight.gameObject.SetActive(val);
        spriteDark.gameObject.SetActive(!val);
    }

}
