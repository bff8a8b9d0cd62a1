using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Text whose &lt;a href=...&gt;label&lt;/a&gt; parts are links: a click on a label raises onHrefClick with its href.
/// </summary>
public class HyperlinkText : Text, IPointerClickHandler
{
    [Serializable]
    public class HrefClickEvent : UnityEvent<string> { }

    static readonly Regex hrefRegex = new Regex(@"<a href=([^>\n\s]+)>(.*?)</a>", RegexOptions.Singleline);

    public HrefClickEvent onHrefClick = new HrefClickEvent();

    /// <summary>
    /// Finds the link under the click by measuring the shown text (tags left out) from the left edge.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, null, out local);
        float x = local.x - rectTransform.rect.xMin;
        TextGenerationSettings settings = new TextGenerationSettings { fontSize = fontSize };

        string shown = "";
        int last = 0;
        foreach (Match m in hrefRegex.Matches(text))
        {
            shown += text.Substring(last, m.Index - last);
            float start = cachedTextGenerator.GetPreferredWidth(shown, settings);
            shown += m.Groups[2].Value;
            if (x >= start && x < cachedTextGenerator.GetPreferredWidth(shown, settings))
            {
                onHrefClick.Invoke(m.Groups[1].Value);
                return;
            }
            last = m.Index + m.Length;
        }
    }
}
