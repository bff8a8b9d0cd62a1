using UnityEngine;

/// <summary>
/// Tweens the local scale from one size to another.
/// </summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float t)
    {
        transform.localScale = Vector3.LerpUnclamped(from, to, t);
    }
}
