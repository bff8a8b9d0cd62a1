/*
 * Singleton front for common pop-ups: each method asks DlgMgr for a prefab in the Top group and
 * fills its component. Plain, choice and input boxes share the NormalConfirmDlg prefab and differ
 * only in which ConfirmDlg setter is called.
 */
using DraroTia.Business;
using Swift;
using Swift.Lib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MsgBoxMgr : SingleInstance<MsgBoxMgr>
{
    /// <summary>
    /// Private, so callers cannot write new MsgBoxMgr().
    /// </summary>
    private MsgBoxMgr()
    {
    }

    public void ShowTipMessage(string msg)
    {
        GameObject gameObject = DlgMgr.Instance.ShowDlg("NoticePopup", DlgGroup.Top);
        // Relies on this exact child path in the NoticePopup prefab; if the path changes, Find
        // returns null and the chained call throws.
        gameObject.transform.Find("Content/Bg/Text").GetComponent<Text>().text = msg;
        // Plays the prefab's default animation each time a tip is shown.
        gameObject.GetComponent<Animation>().Play();
    }

    public void ShowOKMessage(string title, string msg, Action action = null)
    {
        GameObject obj = DlgMgr.Instance.ShowDlg("NormalConfirmDlg", DlgGroup.Top);
        obj.GetComponent<ConfirmDlg>().SetData_Confirm(title, msg, action);
    }

    public void ShowOKCancelMessage(string title, string msg, Action action_OK, Action action_Cancel = null, string leftStr = "", string rightStr = "")
    {
        GameObject obj = DlgMgr.Instance.ShowDlg("NormalConfirmDlg", DlgGroup.Top);
        obj.GetComponent<ConfirmDlg>().SetData_Choice(title, msg, action_OK, action_Cancel, leftStr, rightStr);
    }

    public void ShowInputMessage(string title, Action<string> action_Input)
    {
        GameObject obj = DlgMgr.Instance.ShowDlg("NormalConfirmDlg", DlgGroup.Top);
        obj.GetComponent<ConfirmDlg>().SetData_Input(title, action_Input);
    }

    public void ShowCDKeyMessage(string title, Action<string> action_Input)
    {
        GameObject obj = DlgMgr.Instance.ShowDlg("ExchangeCodeDlg", DlgGroup.Top);
        obj.GetComponent<CDKDlg>().SetData_Input(title, action_Input);
    }

    public void ShowCostMessage(string title, string msg, string tip, int spindex, int cost, int total, Action action_OK, Action action_Cancel)
    {
        DlgMgr.Instance.ShowDlg("ConfirmWnd", DlgGroup.Top).GetComponent<CostConfirmDlg>().SetData_Item(title, msg, tip, spindex, cost, total, action_OK, action_Cancel);
    }

    public void ShowRewardMessage(List<Dbase> BonusList)
    {
        // Bonuses are shown as a short tip, not as a dialog that needs confirming.
        string rewardStr = bnRewardHelper.GetRewardStr(BonusList);
        ShowTipMessage(rewardStr);
    }

    public void ShowExceptionMessage(Exception ex)
    {
        // The text comes from LanguageMgr by key, with the Chinese string passed alongside.
        string text = ex.Message + "\n" + LanguageMgr.Instance.GetText("MSGBOXMGR_68", "点击确认退出游戏！");
        GameObject gameObject = DlgMgr.Instance.ShowDlg("NormalConfirmDlg", DlgGroup.Top);
        ConfirmDlg component = gameObject.GetComponent<ConfirmDlg>();
        // Confirming calls Application.Quit, so this box ends the app.
        component.SetData_Confirm(LanguageMgr.Instance.GetText("MSGBOXMGR_70", "游戏崩溃啦！QAQ"), text, Application.Quit);
    }
}
