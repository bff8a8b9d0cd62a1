using UnityEngine;

/// <summary>
/// Base of the tween components: after its delay, moves a value from its start to its end over
/// duration seconds of game time, once or back and forth; it stops itself at the end of a single run.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        PingPong,
    }

    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public float delay = 0f;
    public float duration = 1f;

    float factor = 0f;
    float direction = 1f;
    float waited = 0f;

    void Update()
    {
        float delta = Time.deltaTime;
        if (waited < delay)
        {
            waited += delta;
            if (waited < delay)
            {
                return;
            }
            delta = waited - delay;
        }

        factor += (duration > 0f ? delta / duration : 1f) * direction;
        if (style == Style.PingPong && (factor > 1f || factor < 0f))
        {
            factor = factor > 1f ? 2f - factor : -factor;
            direction = -direction;
        }

        if (style == Style.Once && (direction > 0f ? factor >= 1f : factor <= 0f))
        {
            factor = Mathf.Clamp01(factor);
            Sample(factor);
            enabled = false;
            return;
        }
        Sample(factor);
    }

    public void PlayForward()
    {
        Play(1f);
    }

    public void PlayReverse()
    {
        Play(-1f);
    }

    void Play(float dir)
    {
        direction = dir;
        enabled = true;
    }

    /// <summary>
    /// Puts the value back at the start of the current direction; the delay runs again.
    /// </summary>
    public void ResetToBeginning()
    {
        waited = 0f;
        factor = direction < 0f ? 1f : 0f;
        Sample(factor);
    }

    /// <summary>
    /// Starts the tween over from its beginning, forward (or in reverse).
    /// </summary>
    public void RePlay(bool forward = true)
    {
        direction = forward ? 1f : -1f;
        ResetToBeginning();
        enabled = true;
    }

    void Sample(float f)
    {
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(f) : f);
    }

    /// <summary>
    /// Sets the tweened value at point t (0 = from, 1 = to).
    /// </summary>
    protected abstract void OnUpdate(float t);
}
