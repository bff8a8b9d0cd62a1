/*
 * Shows a growth summary read from a Dbase record: a time, the age and seven stat values. SetData
 * fills the texts and stores the record along with a close callback. Pressing OK hands the same
 * record back to that callback and hides the dialog. A null or empty record just hides it.
 */
using System;
using ProjectS.Game;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

public class GrowTipDlg : MonoBehaviour
{
    Text txtTime;
    Text txtAge;
    Text txtNeili;
    Text txtQixue;
    Text txtGongji;
    Text txtFangyu;
    Text txtBingqi;
    Text txtWaigong;
    Text txtNeigong;
    Button btnOK;

    /// <summary>
    /// Kept from the last SetData that passed the empty check and read back only by OnBtnOK.
    /// </summary>
    Action<Dbase> closeEvent;
    Dbase db;

    void Awake()
    {
        UICtrlPair ctrlpair = GetComponent<UICtrlPair>();
        txtTime = ctrlpair.GetCtrlComponent<Text>("txtTime");
        txtAge = ctrlpair.GetCtrlComponent<Text>("txtAge");
        txtNeili = ctrlpair.GetCtrlComponent<Text>("txtNeili");
        txtQixue = ctrlpair.GetCtrlComponent<Text>("txtQixue");
        txtGongji = ctrlpair.GetCtrlComponent<Text>("txtGongji");
        txtFangyu = ctrlpair.GetCtrlComponent<Text>("txtFangyu");
        txtBingqi = ctrlpair.GetCtrlComponent<Text>("txtBingqi");
        txtWaigong = ctrlpair.GetCtrlComponent<Text>("txtWaigong");
        txtNeigong = ctrlpair.GetCtrlComponent<Text>("txtNeigong");
        btnOK = ctrlpair.GetCtrlComponent<Button>("btnOK");

        btnOK.onClick.AddListener(OnBtnOK);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetData(Dbase db, Action<Dbase> closeEvent)
    {
        // The early return leaves any earlier closeEvent and db in place.
        if (db == null || db.Count == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        this.closeEvent = closeEvent;
        this.db = db;

        // "time" is divided by 1000 with integer division before formatting, so 125999 becomes
        // 125.
        txtTime.text = DlgHelper.GetTimeDescHM_CN(db.QueryLong("time") / 1000);

        int year = db.QueryInt("age");
        int day = db.QueryInt("agecycle");
        // With age 2 and agecycle 30, the year-and-day template is used. With age 0 and agecycle
        // 12, only the day template is used. Each GetText call supplies a fallback string.
        if (year > 0)
        {
            txtAge.text = string.Format(LanguageMgr.Instance.GetText("GROWTIPDLG_54", "{0}年{1}天"), year, day);
        }
        else
        {
            txtAge.text = string.Format(LanguageMgr.Instance.GetText("EXPECTITEM_76", "{0}天"), day);
        }

        txtNeili.text = db.QueryInt("neili").ToString();
        txtQixue.text = db.QueryInt("qixue").ToString();
        txtGongji.text = db.QueryInt("gj").ToString();
        txtFangyu.text = db.QueryInt("fy").ToString();
        txtBingqi.text = db.QueryInt("bq").ToString();
        txtWaigong.text = db.QueryInt("wg").ToString();
        txtNeigong.text = db.QueryInt("ng").ToString();
    }

    private void OnBtnOK()
    {
        // The callback is optional and runs before the dialog is hidden.
        closeEvent?.Invoke(db);

        gameObject.SetActive(false);
    }
}
