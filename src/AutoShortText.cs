/*
 * Shortens a UI label to fit its RectTransform width: each text assignment is measured with the
 * label's own generation settings and, when too wide, cut and suffixed with "..." before it
 * reaches the base Text.
 */
using Game;
using UnityEngine.UI;

using System;
using UnityEngine;
using Swift.Lib;
using Swift;

public class AutoShortText : Text
{
    string originTxt = string.Empty;

    public override string text
    {
        get
        {
            return base.text;
        }
        set
        {
            ChangeText(value);
        }
    }

    void ChangeText(string txt)
    {
        originTxt = txt;

        string showTxt = txt;
        float txtWidth = CalcTextWidth(originTxt);
        RectTransform rectTrans = GetComponent<RectTransform>();
        if (txtWidth > rectTrans.rect.width)
        {
            int strLen = originTxt.Length;
            // Assumes an even average glyph width. For example, 30 chars measuring 300 in a
            // 100-wide rect give 10 per char, so 10 fit, and 3 are reserved for the dots, leaving
            // 7 chars.
            float charWidth = txtWidth / strLen;
            int maxCount = Math.Max(0, (int)Math.Floor(rectTrans.rect.width / charWidth));
            if (maxCount > 3)
                maxCount -= 3;

            showTxt = txt.Substring(0, maxCount);
            showTxt += "...";
        }

        base.text = showTxt;
    }

    float CalcTextWidth(string txt)
    {
        var gen = cachedTextGenerator;
        var setting = GetGenerationSettings(new Vector2(0, 0));
        float txtWidth = gen.GetPreferredWidth(txt, setting) / pixelsPerUnit;
        return txtWidth;
    }
}
