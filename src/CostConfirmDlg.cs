/*
 * Dialog that asks the player to confirm a cost paid in one item type. Awake binds the named child
 * controls through UICtrlPair and wires both buttons and both icons. SetData_Item must run after
 * that, since it writes those controls and stores the callbacks. Each button hides the dialog
 * before calling its callback, and clicking either icon swaps this dialog for an item-info one.
 */
using Newtonsoft.Json;
using Swift;
using Swift.Lib;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CostConfirmDlg : MonoBehaviour
{
    private Text txtTitle;

    private Text txtMsg;

    private Text txtTip;

    private Image imgIcon1;

    private Image imgIcon2;

    private Text txtNum;

    private Text txtTotal;

    private Button btnConfirm;

    private Button btnCancel;

    private Action OnConfirm;

    private Action OnCancel;

    /// <summary>
    /// Item ID set by SetData_Item and reused by the icon click to open item info.
    /// </summary>
    private int itemID;

    private void Awake()
    {
        UICtrlPair component = base.GetComponent<UICtrlPair>();
        txtTitle = component.GetCtrlComponent<Text>("txtTitle");
        txtMsg = component.GetCtrlComponent<Text>("txtMsg");
        txtTip = component.GetCtrlComponent<Text>("txtTip");
        imgIcon1 = component.GetCtrlComponent<Image>("imgIcon1");
        imgIcon2 = component.GetCtrlComponent<Image>("imgIcon2");
        txtNum = component.GetCtrlComponent<Text>("txtNum");
        txtTotal = component.GetCtrlComponent<Text>("txtTotal");
        btnConfirm = component.GetCtrlComponent<Button>("btnConfirm");
        btnConfirm.onClick.AddListener(BtnConfirmClick);
        btnCancel = component.GetCtrlComponent<Button>("btnCancel");
        btnCancel.onClick.AddListener(BtnCancelClick);
        // Both icons show the same item, so they share one handler.
        EventTriggerListener.Get(imgIcon1.gameObject).onPointerClick.AddListener(OnCostClick);
        EventTriggerListener.Get(imgIcon2.gameObject).onPointerClick.AddListener(OnCostClick);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void SetData_Item(string title, string msg, string tip, int spindex, int cost, int total, Action action_OK, Action action_Cancel)
    {
        txtTitle.text = title;
        txtMsg.text = msg;
        txtTip.text = tip;
        itemID = spindex;
        // The item icon is looked up by the ID as text, and the second icon reuses the same
        // sprite.
        imgIcon1.sprite = IconMgr.GetItem(itemID.ToString());
        imgIcon2.sprite = imgIcon1.sprite;
        txtNum.text = cost.ToString();
        txtTotal.text = total.ToString();
        OnConfirm = action_OK;
        OnCancel = action_Cancel;
    }

    private void OnCostClick(PointerEventData arg0)
    {
        GameObject gameObject = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle);
        DlgItemInfo component = gameObject.GetComponent<DlgItemInfo>();
        if (component != null)
        {
            component.SetData_Info(itemID, string.Empty);
        }

        // Neither callback runs on this path.
        base.gameObject.SetActive(false);
    }

    private void BtnConfirmClick()
    {
        // The dialog is hidden before the callback runs; a null callback just closes it.
        base.gameObject.SetActive(false);
        if (OnConfirm != null)
        {
            OnConfirm();
        }
    }

    private void BtnCancelClick()
    {
        base.gameObject.SetActive(false);
        if (OnCancel != null)
        {
            OnCancel();
        }
    }
}
