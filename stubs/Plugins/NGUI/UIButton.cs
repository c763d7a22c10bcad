// Stand-in for NGUI: UIButtonColor, UIButton, UIButtonKeys, UIButtonMessage, UIPlayAnimation and UIEventListener,
// the components that answer the events UICamera sends to a button.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
}

public class UIButton : UIButtonColor
{
}

public class UIButtonKeys : MonoBehaviour
{
    public bool startsSelected;
    public UIButtonKeys selectOnUp;
    public UIButtonKeys selectOnDown;
    public UIButtonKeys selectOnLeft;
    public UIButtonKeys selectOnRight;

    void Start()
    {
        if (startsSelected && (UICamera.selectedObject == null || !UICamera.selectedObject.activeInHierarchy))
        {
            UICamera.selectedObject = gameObject;
        }
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    void OnHover(bool isOver)
    {
        if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
        {
            Send();
        }
    }

    void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
        {
            Send();
        }
    }

    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            Send();
        }
    }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName))
        {
            return;
        }
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIPlayAnimation : MonoBehaviour
{
    public Animation target;
    public string clipName;

    void OnClick()
    {
        if (enabled)
        {
            Play(true);
        }
    }

    /// <summary>Plays the target's clip forward, or backward from its end.</summary>
    public void Play(bool forward)
    {
        if (target == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(clipName))
        {
            target.Play();
            return;
        }
        AnimationState state = target[clipName];
        if (state != null)
        {
            state.speed = forward ? 1f : -1f;
            state.time = forward ? 0f : state.length;
        }
        target.Play(clipName);
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public BoolDelegate onHover;

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    void OnHover(bool isOver)
    {
        if (onHover != null)
        {
            onHover(gameObject, isOver);
        }
    }

    public static UIEventListener Get(GameObject go)
    {
        return NGUITools.AddMissingComponent<UIEventListener>(go);
    }
}
