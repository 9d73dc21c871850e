// Stand-in for NGUI: UITweener and the tweens the game uses (linear, played once forward or back).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Samples each tween by a factor every frame and runs onFinished when the factor reaches the end
/// of its direction. NGUI's Play also runs one Update step at once, while this stub only samples
/// the current factor.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float mFactor;
    float mDir = 1f;

    // Its sign is the last play direction.
    public float amountPerDelta { get { return duration > 0f ? mDir / duration : mDir * 1000f; } }

    public float tweenFactor { get { return mFactor; } set { mFactor = System.Math.Clamp(value, 0f, 1f); OnUpdate(mFactor, false); } }

    void Update()
    {
        mFactor += amountPerDelta * Time.deltaTime;
        if (duration <= 0f || mFactor >= 1f && mDir > 0f || mFactor <= 0f && mDir < 0f)
        {
            mFactor = System.Math.Clamp(mFactor, 0f, 1f);
            OnUpdate(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else OnUpdate(mFactor, false);
    }

    public void PlayForward() { Play(1f); }
    public void PlayReverse() { Play(-1f); }

    void Play(float dir)
    {
        mDir = dir;
        enabled = true;
        OnUpdate(mFactor, false);
    }

    // Snaps to the start of the current direction.
    public void ResetToBeginning() { tweenFactor = mDir < 0f ? 1f : 0f; }

    protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float f, bool isFinished) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float f, bool isFinished) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float f, bool isFinished) { transform.localEulerAngles = Vector3.Lerp(from, to, f); }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    UIRect mRect;

    // The widget faded: its own, else the first one below it, unless set.
    public UIRect cachedRect
    {
        get
        {
            if (mRect == null) mRect = GetComponent<UIRect>();
            if (mRect == null) mRect = GetComponentInChildren<UIRect>();
            return mRect;
        }
        set { mRect = value; }
    }

    protected override void OnUpdate(float f, bool isFinished)
    {
        if (cachedRect != null) cachedRect.alpha = from + (to - from) * f;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float f, bool isFinished)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.color = new Color(from.r + (to.r - from.r) * f, from.g + (to.g - from.g) * f, from.b + (to.b - from.b) * f, from.a + (to.a - from.a) * f);
    }
}

public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;
    Vector3 mPos, mScale;
    bool mHasStart;

    // Without a from, the pose the object had when it first moved is the start.
    protected override void OnUpdate(float f, bool isFinished)
    {
        if (to == null) return;
        if (!mHasStart) { mPos = transform.position; mScale = transform.localScale; mHasStart = true; }
        // Only position and scale are tweened. NGUI's TweenTransform also turns the rotation
        // toward the target's.
        transform.position = Vector3.Lerp(from != null ? from.position : mPos, to.position, f);
        transform.localScale = Vector3.Lerp(from != null ? from.localScale : mScale, to.localScale, f);
    }
}
