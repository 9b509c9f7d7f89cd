// Small working replacement for NGUI's buttons (UIWidgetContainer, UIButtonColor, UIButton): OnPress/OnClick messages run the click delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    protected State mState = State.Normal;

    public State state {
        get { return mState; }
        set { mState = value; }
    }

    public virtual bool isEnabled {
        get { return enabled; }
        set { enabled = value; }
    }

    // message sent by the host (as NGUI's UICamera would)
    protected virtual void OnPress(bool isPressed)
    {
        if (isEnabled) mState = isPressed ? State.Pressed : State.Normal;
    }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    // used only when there is no collider
    bool mOn = true;

    // NGUI's meaning: the button's own collider is on
    public override bool isEnabled {
        get {
            if (!enabled) return false;
            Collider c = GetComponent<Collider>();
            return c != null ? c.enabled : mOn;
        }
        set {
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value; else mOn = value;
            mState = value ? State.Normal : State.Disabled;
        }
    }

    protected virtual void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}
