/*
 * A ConfirmDlg variant that keeps the content text shown in input mode and registers OnBtnQQ for
 * pointer clicks on that text, which opens the URL held in GlobalConst.QQLink.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CDKDlg : ConfirmDlg {
	
	// Use this for initialization
	private void Awake ()
    {
        btnConfirm.onClick.AddListener(BtnConfirmClick);
        btnCancel.onClick.AddListener(BtnCancelClick);

        rectConfirm = btnConfirm.GetComponent<RectTransform>();
        OriginalPos = rectConfirm.anchoredPosition;
        EventTriggerListener.Get(txtContent.gameObject).onPointerClick.AddListener(OnBtnQQ);
    }
    /// <summary>
    /// Hides the base method rather than overriding it, so only calls made through a CDKDlg
    /// reference show txtContent again.
    /// </summary>
    public void SetData_Input(string title, Action<string> action_input)
    {
        base.SetData_Input(title, action_input);
        txtContent.gameObject.SetActive(true);

    }

    private  void OnBtnQQ(PointerEventData data)
    {
        Application.OpenURL(GlobalConst.QQLink);
    }



}
