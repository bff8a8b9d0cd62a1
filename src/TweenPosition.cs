using UnityEngine;

/// <summary>
/// Tweens the local position from one point to another.
/// </summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float t)
    {
        transform.localPosition = Vector3.LerpUnclamped(from, to, t);
    }
}
