// Small working replacement for NGUI's UIProgressBar, UISlider and UIToggle: values that run onChange when they change.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected float mValue = 1f;

    public float value {
        get { return mValue; }
        set {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIToggle : UIWidgetContainer
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public bool startsActive;

    bool mValue, mStarted;

    // before Start the value is startsActive; Start adopts it without running onChange
    public bool value {
        get { return mStarted ? mValue : startsActive; }
        set {
            if (!mStarted) {
                startsActive = value;
            } else if (mValue != value) {
                mValue = value;
                EventDelegate.Execute(onChange);
            }
        }
    }

    protected void Start()
    {
        mValue = startsActive;
        mStarted = true;
    }
}
