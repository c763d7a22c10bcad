/*
 * Runs a static screen fade using a GUI panel found by hierarchy path and cached on first use;
 * every entry point looks it up lazily. Fades use TweenColor on the panel toward a target color.
 * The child black sprite's color sets the starting tint, and its local z, -30 or 0, sets its
 * layering. GetCurrentFade reports the sprite's alpha.
 */
using UnityEngine;

public class CCameraFade {
    static GameObject s_FadePanel;
    static GameObject s_FadePanelBcg;
    static UISprite s_FadePanelBcgSprite;

    static void  StoreFadePanel()
    {
        // GameObject.Find needs these exact paths in the loaded scene. The sprite is set to opaque
        // black and the UIPanel is enabled.
        s_FadePanel = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel Fade");
        s_FadePanel.SetActive(true);
        s_FadePanelBcg = GameObject.Find("_GUIHUD/GUICamera/Anchor/Panel Fade/BlackTile");
        s_FadePanelBcgSprite = s_FadePanelBcg.GetComponent<UISprite>();
        s_FadePanelBcgSprite.color = Color.black;
        s_FadePanel.GetComponent<UIPanel>().enabled = true;

    }

    public static float GetCurrentFade()
    {
        if (s_FadePanel == null )
        {
            StoreFadePanel();
        }

        // Reads the sprite's alpha, not the tweened panel color.
        return s_FadePanelBcgSprite.alpha;
    }

    /* black bcg is made to be always under white bcg
     * fading to black - starts from current color and goes to black
     * if -1, ignore time and show black
     */
    public static void FadeToBlack(float time)
    {
        FadeToBlack(time,false,1f);
    }

    public static void FadeToBlack(float time, bool on_top, float alpha = 1f,bool keepColor = false)
    {
        if (s_FadePanel == null)
        {
            StoreFadePanel();
        }

        s_FadePanelBcgSprite.enabled = true;

        BlackIsOnTop(on_top);

        if (s_FadePanel == null)
        {
            StoreFadePanel();
        }

        s_FadePanel.SetActive(true);

        // A time of -1 shows black instantly with no tween.
        if (time == -1)
            s_FadePanelBcgSprite.color = Color.black;
        else
        {
            // Resets the sprite to transparent black unless keepColor is set, then tweens the
            // panel toward white with the given alpha.
            if(!keepColor)
                s_FadePanelBcgSprite.color = new Color(0, 0, 0, 0);
            TweenColor.Begin(s_FadePanel, time, new Color(1, 1, 1, alpha));
        }
    }

    //show black immidiatelly
    public static void ShowBlack(bool on_top)
    {
        if (s_FadePanel == null)
        {
            StoreFadePanel();
        }

        s_FadePanel.SetActive(true);

        BlackIsOnTop(on_top);

        s_FadePanelBcgSprite.enabled = true;
        // Opaque black with no tween.
        s_FadePanelBcgSprite.color = new Color(0,0,0,1);

    }


    public static void BlackIsOnTop(bool on_top)
    {
        float z_trans = 0;
        // The sprite sits at -30 on its local z when on_top and at 0 otherwise.
        if (on_top)
            z_trans = -30;
        else
            z_trans = 0;
        if (s_FadePanel == null)
        {
            StoreFadePanel();
        }

        s_FadePanelBcgSprite.transform.localPosition = new Vector3(0, 0, z_trans);
    }

    public static void FadeFromBlack(float time)
    {
        FadeFromBlack(time, false);
    }

    /* black bcg is made to be always under white bcg
     * fading from black - starts from current color and goes to black with alpha
     */
    public static void FadeFromBlack(float time, bool on_top, float alpha = 0)
    {
        if (s_FadePanel == null)
        {
            StoreFadePanel();
        }

        s_FadePanelBcgSprite.enabled = true;

        BlackIsOnTop(on_top);

        s_FadePanel.SetActive(true);
        // Tweens toward black with the given alpha; the default 0 ends fully transparent.
        TweenColor.Begin(s_FadePanel, time, new Color(0, 0, 0, alpha));

    }


}
