/*
 * Splits icon on ';' and builds a centred, full-texture sprite for each path. The i-th path goes
 * to spriteRender[i], so "a;b" fills renderers 0 and 1. There must be at least as many renderers
 * as paths.
 */
using UnityEngine;

public class DecorateSprite : DecorateBase
{
	public UnityEngine.SpriteRenderer[] spriteRender;
	public override void SetData(string icon)
	{
		string[] icons = icon.Split(';');

		for (int i = 0; i < icons.Length; ++i)
		{
			Texture2D tex = (Texture2D)Resources.Load(icons[i], typeof(Texture2D));
			spriteRender[i].sprite = UnityEngine.Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		}
	}
}
