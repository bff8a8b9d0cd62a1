/*
 * A reusable dialog with three modes: a choice with confirm and cancel buttons, a single confirm,
 * or text input. Each SetData_ call sets the mode, the texts, which widgets are visible and the
 * callbacks. The button handlers then hide the dialog and run the callback that fits the mode.
 * Awake must run before any SetData_ call, because it records the confirm button's RectTransform
 * and starting position, which the modes restore or shift.
 */
using System;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ConfirmDlg : MonoBehaviour {

	public Text txtTitle;
	public Text txtContent;
	
	public Button btnConfirm;
	public Button btnCancel;
    public InputField inputField;

    /// <summary>
    /// Confirm button position captured in Awake; choice and input modes put the button back here.
    /// </summary>
    protected Vector2 OriginalPos;
    protected RectTransform rectConfirm;

    protected Action OnConfirm;
    protected Action OnCancel;
    protected Action<string> OnInput;
    
    /// <summary>
    /// Selects which callback BtnConfirmClick runs; each SetData_ call sets it.
    /// </summary>
    protected ConfirmMode mode;




    // Use this for initialization
    void Awake () {
        btnConfirm.onClick.AddListener(BtnConfirmClick);
        btnCancel.onClick.AddListener(BtnCancelClick);

        rectConfirm = btnConfirm.GetComponent<RectTransform>();
        OriginalPos = rectConfirm.anchoredPosition;
    }

    void Start () {

	}
    void Update () {

    }
     
    /// <summary>
    /// 设定 选择形态 信息
    /// </summary>
    public void SetData_Choice(string title, string content, Action action_confirm, Action action_cancel, string leftStr = "", string rightStr = "")
    {
        mode = ConfirmMode.choice;
        // Only the empty string selects the localized default title; a null title is assigned as
        // is.
        if (title != string.Empty)
        {
            txtTitle.text = title;
        }
        else
        {
            txtTitle.text = LanguageMgr.Instance.GetText("CONFIRMDLG_60", "提示");
        }

        txtContent.text = content;
        txtContent.gameObject.SetActive(true);

        rectConfirm.anchoredPosition = OriginalPos;
        btnCancel.gameObject.SetActive(true);
        inputField.gameObject.SetActive(false);

        OnConfirm = action_confirm;
        OnCancel = action_cancel;
        // leftStr labels the cancel button and rightStr labels the confirm button; empty strings
        // fall back to localized labels.
        if (leftStr != "")
        {
            btnCancel.GetComponentInChildren<Text>().text =leftStr;
        }
        else
        {
            btnCancel.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("NormalConfirmDlg_3", "");
        }
        if (rightStr != "")
        {
            btnConfirm.GetComponentInChildren<Text>().text = rightStr;
        }
        else
        {
            btnConfirm.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("NormalConfirmDlg_2", "");
        }
    }
    
    /// <summary>
    /// 设定 确定形态 信息   可用于提示 比赛开始 等临时通知
    /// </summary>
    public void SetData_Confirm(string title, string content, Action action_confirm)
    {
        mode = ConfirmMode.confirm;
        if (!string.IsNullOrEmpty(title))
        {
            txtTitle.text = title;
        }
        else
        {
            txtTitle.text = LanguageMgr.Instance.GetText("CONFIRMDLG_76", "提示");
        }

        txtContent.text = content;
        txtContent.gameObject.SetActive(true);

        // Centers the lone confirm button horizontally and keeps its height, e.g. an original
        // position of (120, -80) becomes (0, -80).
        rectConfirm.anchoredPosition = new Vector2(0f, OriginalPos.y);
        // OnCancel is not cleared here; because the cancel button is hidden, it cannot fire in
        // this mode.
        btnCancel.gameObject.SetActive(false);
        inputField.gameObject.SetActive(false);

        OnConfirm = action_confirm;
    }


    /// <summary>
    /// 设定 输入形态 信息
    /// </summary>
    public void SetData_Input(string title, Action<string> action_input)
    {
        mode = ConfirmMode.input;
        if (title != string.Empty)
        {
            txtTitle.text = title;
        }
        else
        {
            txtTitle.text = LanguageMgr.Instance.GetText("CONFIRMDLG_91", "提示");
        }

        txtContent.gameObject.SetActive(false);
        btnCancel.gameObject.SetActive(true);
        rectConfirm.anchoredPosition = OriginalPos;
        inputField.gameObject.SetActive(true);
        // OnCancel is cleared here, so Cancel in input mode runs no callback left by an earlier
        // SetData_Choice.
        OnCancel = null;
        inputField.text = string.Empty;

        OnInput = action_input;
    }

    


    protected void BtnConfirmClick()
    {
        // The dialog hides before the callback runs, so a callback that sets up and shows this
        // dialog again is not undone.
        gameObject.SetActive(false);

        if (mode == ConfirmMode.input)
        {
            if (OnInput != null)
            {
                // Passes the field text as typed, which may be empty.
                OnInput(inputField.text);
            }
        }
        else
        {
            if (OnConfirm != null)
            {
                OnConfirm();
            }
        }
    }

    protected void BtnCancelClick()
    {
        gameObject.SetActive(false);

        if (OnCancel != null)
        {
            OnCancel();
        }
    }







}
