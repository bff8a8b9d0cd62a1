using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens the alpha of the object's canvas group, or else of its graphic (image or text).
/// </summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float t)
    {
        float alpha = Mathf.LerpUnclamped(from, to, t);
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group != null)
        {
            group.alpha = alpha;
            return;
        }
        Graphic graphic = GetComponent<Graphic>();
        if (graphic != null)
        {
            Color c = graphic.color;
            c.a = alpha;
            graphic.color = c;
        }
    }
}
