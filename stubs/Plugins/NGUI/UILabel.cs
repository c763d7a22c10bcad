// Stand-in for NGUI: UILabel, UISprite (with the NGUI 2 UISlicedSprite and UIFilledSprite) and UITexture.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    public string text = string.Empty;
    public Effect effectStyle = Effect.None;
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public UIFont bitmapFont;
}

public class UISprite : UIWidget
{
    public string spriteName;
    public UIAtlas atlas;
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
    float m_FillAmount = 1f;

    public float fillAmount
    {
        get { return m_FillAmount; }
        set { m_FillAmount = Mathf.Clamp01(value); }
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
