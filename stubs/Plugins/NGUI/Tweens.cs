// Stand-in for NGUI: TweenColor, TweenPosition and TweenScale, and NGUITools.
// Nothing animates here: Begin puts the end value in place at once and leaves the finished tween disabled.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    protected static T Begin<T>(GameObject go) where T : UITweener
    {
        T comp = NGUITools.AddMissingComponent<T>(go);
        comp.enabled = false;
        return comp;
    }
}

public class TweenColor : UITweener
{
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        UIWidget widget = go.GetComponentInChildren<UIWidget>();
        if (widget != null)
        {
            widget.color = color;
        }
        return Begin<TweenColor>(go);
    }
}

public class TweenPosition : UITweener
{
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        go.transform.localPosition = pos;
        return Begin<TweenPosition>(go);
    }
}

public class TweenScale : UITweener
{
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        go.transform.localScale = scale;
        return Begin<TweenScale>(go);
    }
}

public static class NGUITools
{
    public static T AddMissingComponent<T>(GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        return comp;
    }
}
