// Small working replacement for NGUI's tweens (UITweener, TweenScale/Position/Alpha/Rotation): they animate on unscaled time and call their finish callbacks.
using System.Collections.Generic;
using UnityEngine;
using AnimationOrTween;

namespace AnimationOrTween
{
    public enum Direction { Reverse = -1, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, BounceIn, BounceOut }

    public Method method = Method.Linear;
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted, mReverse;
    float mFactor, mWait;

    public Direction direction { get { return mReverse ? Direction.Reverse : Direction.Forward; } }

    // unscaled time, so tweens run while Time.timeScale is 0
    protected void Update()
    {
        float dt = Time.unscaledDeltaTime;
        if (!mStarted) {
            mStarted = true;
            mWait = delay;
        }
        if (mWait > 0f) {
            mWait -= dt;
            if (mWait > 0f) return;
            dt = -mWait;
        }
        float step = duration > 0f ? dt / duration : 1f;
        mFactor += mReverse ? -step : step;
        bool done = mReverse ? mFactor <= 0f : mFactor >= 1f;
        mFactor = Mathf.Clamp01(mFactor);
        Sample();
        // Each play ends here and runs only once, because this stub has no tween style; in NGUI
        // the Loop and PingPong styles restart the tween instead of finishing it.
        if (done) {
            // disabled first so a callback may play it again
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mReverse ? 1f : 0f;
        Sample();
    }

    public void PlayForward()
    {
        mReverse = false;
        enabled = true;
    }

    public void PlayReverse()
    {
        mReverse = true;
        enabled = true;
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        onFinished.Clear();
        EventDelegate.Add(onFinished, del);
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }

    void Sample()
    {
        OnUpdate(Ease(mFactor));
    }

    // f is the eased 0..1 position between from and to
    protected abstract void OnUpdate(float f);

    float Ease(float f)
    {
        switch (method) {
            case Method.EaseIn: return 1f - Mathf.Cos(f * Mathf.PI * 0.5f);
            case Method.EaseOut: return Mathf.Sin(f * Mathf.PI * 0.5f);
            case Method.BounceIn: return 1f - Bounce(1f - f);
            case Method.BounceOut: return Bounce(f);
        }
        return f;
    }

    // rises to 1 with three shrinking bounces
    static float Bounce(float f)
    {
        const float k = 7.5625f, d = 2.75f;
        if (f < 1f / d) return k * f * f;
        if (f < 2f / d) { f -= 1.5f / d; return k * f * f + 0.75f; }
        if (f < 2.5f / d) { f -= 2.25f / d; return k * f * f + 0.9375f; }
        f -= 2.625f / d;
        return k * f * f + 0.984375f;
    }

    // gets or adds T on go and sets it to play forward from the start; finish callbacks are cleared
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T t = go.GetComponent<T>();
        if (t == null) t = go.AddComponent<T>();
        t.duration = duration;
        t.delay = 0f;
        t.mStarted = false;
        t.mReverse = false;
        t.mFactor = 0f;
        t.onFinished.Clear();
        t.enabled = true;
        return t;
    }

    // after from/to are set: a zero duration applies the end at once
    protected T Launch<T>() where T : UITweener
    {
        if (duration <= 0f) {
            mFactor = 1f;
            Sample();
            enabled = false;
        }
        return (T)this;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float f)
    {
        value = Vector3.Lerp(from, to, f);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale t = Begin<TweenScale>(go, duration);
        t.from = t.value;
        t.to = scale;
        return t.Launch<TweenScale>();
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float f)
    {
        value = Vector3.Lerp(from, to, f);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition t = Begin<TweenPosition>(go, duration);
        t.from = t.value;
        t.to = pos;
        return t.Launch<TweenPosition>();
    }
}

// fades the UIWidget on its object; without one it does nothing
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value {
        get {
            UIWidget w = GetComponent<UIWidget>();
            return w != null ? w.alpha : 1f;
        }
        set {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) w.alpha = value;
        }
    }

    protected override void OnUpdate(float f)
    {
        value = Mathf.Lerp(from, to, f);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha t = Begin<TweenAlpha>(go, duration);
        t.from = t.value;
        t.to = alpha;
        return t.Launch<TweenAlpha>();
    }
}

// from and to are Euler angles, interpolated as angles (0 to 359 turns almost fully)
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion value {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    protected override void OnUpdate(float f)
    {
        value = Quaternion.Euler(Vector3.Lerp(from, to, f));
    }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation t = Begin<TweenRotation>(go, duration);
        t.from = t.value.eulerAngles;
        t.to = rot.eulerAngles;
        return t.Launch<TweenRotation>();
    }
}
