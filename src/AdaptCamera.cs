/*
 * When GameHelper.IsIPadResolutionMode() is true, narrows this camera's viewport at startup to the
 * vertical band from 0.1 to 0.9.
 */
using UnityEngine;

public class AdaptCamera : MonoBehaviour
{
    private void Start()
    {
        if (GameHelper.IsIPadResolutionMode())
        {
            Rect rect = camera.rect;
            camera.rect = new Rect(rect.x, 0.099999994f, rect.width, 0.8f);
        }
    }
}
