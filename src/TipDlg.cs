using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small tip box: a title and a text shown at the control they explain; a click anywhere closes it.
/// </summary>
public class TipDlg : MonoBehaviour
{
    Text txtTitle;
    Text txtContent;
    Transform tfContent;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtTitle = pair.GetCtrlComponent<Text>("txtTitle");
        txtContent = pair.GetCtrlComponent<Text>("txtContent");
        tfContent = pair.GetCtrlComponent<Transform>("content");
        EventTriggerListener.Get(pair.GetCtrl("bg")).onPointerClick.AddListener(d => gameObject.SetActive(false));
    }

    public void SetData(string title, string content, Transform anchor)
    {
        txtTitle.text = title;
        txtContent.text = content;
        tfContent.position = anchor.position;
    }
}
