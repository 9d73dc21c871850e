// Stand-in for NGUI: the widgets (UIRect, UIWidget, sprites, textures, labels) as plain state holders.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    protected Color mColor = Color.white;
    protected int mWidth = 100;
    protected int mHeight = 100;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
    public virtual int width { get { return mWidth; } set { mWidth = value; } }
    public virtual int height { get { return mHeight; } set { mHeight = value; } }
    public Vector2 localSize { get { return new Vector2(width, height); } }
    // No camera culling here: a widget shows when it is enabled, active and not fully transparent.
    public bool isVisible { get { return enabled && gameObject.activeInHierarchy && mColor.a > 0.001f; } }
}

public class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    public Flip flip = Flip.Nothing;
}

public class UISprite : UIBasicSprite
{
    public string spriteName;
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D;
}

public class UILabel : UIWidget
{
    public bool supportEncoding = true;
    public int fontSize = 20;
    string mText = "";

    // The label resizes to its printed text: half the font size per character (a full one for
    // wide CJK characters), one font size per line.
    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            string[] lines = (supportEncoding ? NGUIText.StripSymbols(mText) : mText).Split('\n');
            int w = 0;
            foreach (string line in lines)
            {
                int lw = 0;
                foreach (char ch in line) lw += ch >= '\u2e80' ? fontSize : fontSize / 2;
                if (lw > w) w = lw;
            }
            mWidth = w;
            mHeight = lines.Length * fontSize;
        }
    }
}
