/*
 * Stretches this bar to fill its anchors, then shows "on/total" and a slider fraction; for
 * example, 3 of 4 gives "3/4" and 0.75.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DraroTia;
using Swift.Lib;
using Game.Config;

public class ProgressItemCtrl : MonoBehaviour
{
    Text txtTip;
    Slider sldProgress;

    void Awake()
    {
        var ui = GetComponent<UICtrlPair>();
        txtTip = ui.GetCtrlComponent<Text>("txtTip");
        sldProgress = ui.GetCtrlComponent<Slider>("sldProgress");
    }

    public void SetData(int total, int on)
    {
        GetComponent<RectTransform>().offsetMax = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;

        txtTip.text = string.Format("{0}/{1}", on, total);
        sldProgress.value = on * 1.0f / total;
    }
}
