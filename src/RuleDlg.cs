using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rules page of a feature: SetData(RuleType id) shows that id's text from the language table
/// ("rule_desc_{id}"), with the numbers given filled into its {0}, {1}... places.
/// </summary>
public class RuleDlg : MonoBehaviour
{
    Text txtContent;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtContent = pair.GetCtrlComponent<Text>("txtContent");
        pair.GetCtrlComponent<Button>("btnClose").onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void SetData(int ruleType, params int[] args)
    {
        string text = LanguageMgr.Instance.GetText("rule_desc_" + ruleType);
        txtContent.text = string.Format(text, Array.ConvertAll(args, a => (object)a));
    }
}
