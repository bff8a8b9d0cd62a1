/*
 * Popup shown after a Neili step. SetData reads the config rows for curNeili - 1 and curNeili,
 * writes the earlier level name into the "Now" child and the later one into the "Next" child of
 * tfLevel, and fills in the growth description. Tapping the background image hides the popup.
 */
using Game.Config;
using System;
using UnityEngine;
using UnityEngine.UI;

public class NeiliLevelUpTip : MonoBehaviour
{
    private Transform tfLevel;
    private Transform tfHP;
    private Transform tfAttack;
    private Transform tfDefend;
    private Image imgBg;
    private Text txtGrow;

    void Awake()
    {
        var tUICtrlPair = GetComponent<UICtrlPair>();

        tfLevel = tUICtrlPair.GetCtrlComponent<Transform>("tfLevel");
        tfHP = tUICtrlPair.GetCtrlComponent<Transform>("tfHP");
        tfAttack = tUICtrlPair.GetCtrlComponent<Transform>("tfAttack");
        tfDefend = tUICtrlPair.GetCtrlComponent<Transform>("tfDefend");

        txtGrow = tUICtrlPair.GetCtrlComponent<Text>("txtGrow");
        imgBg = tUICtrlPair.GetCtrlComponent<Image>("imgBg");

        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener((d) => gameObject.SetActive(false));
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void SetData(int curNeili)
    {
        // The row for curNeili - 1 feeds the "Now" text and the row for curNeili feeds the "Next"
        // text, so the caller passes the value already reached.
        var nextNeiliInfo = ConfigMgr.Instance.GetNeiliInfo(curNeili - 1);
        var curNeiliInfo = ConfigMgr.Instance.GetNeiliInfo(curNeili);

        var oText = GetNowText(tfLevel);
        var oNextText = GetNextText(tfLevel);

        // 名称
        if (nextNeiliInfo.sub_level_name.Equals("0"))
        {
            oText.text = nextNeiliInfo.level_name;
        }
        else if (nextNeiliInfo.sub_level_progress_name.Equals("0"))
        {
            oText.text = $"{nextNeiliInfo.level_name}{nextNeiliInfo.sub_level_name}";
        }
        else
        {
            oText.text = $"{nextNeiliInfo.level_name}{nextNeiliInfo.sub_level_name}·{nextNeiliInfo.sub_level_progress_name}";
        }

        if (curNeiliInfo.sub_level_progress_name.Equals("0"))
        {
            oNextText.text = $"{curNeiliInfo.level_name}{curNeiliInfo.sub_level_name}";
        }
        else
        {
            oNextText.text = $"{curNeiliInfo.level_name}{curNeiliInfo.sub_level_name}·{curNeiliInfo.sub_level_progress_name}";
        }

        // The config text stores line breaks as a backslash followed by n; this turns each such
        // pair into a real newline.
        txtGrow.text = curNeiliInfo.add_prop_desc.Replace(@"\n", "\n");
    }

    private Text GetNowText(Transform tf)
    {
        // Transform.Find searches only direct children and paths, so tfLevel needs a child named
        // "Now", and one named "Next", each with a Text component.
        return tf.Find("Now").GetComponent<Text>();
    }

    private Text GetNextText(Transform tf)
    {
        return tf.Find("Next").GetComponent<Text>();
    }
}
