/*
 * Detail view for one notice. SetData first resets every optional part in Init, then ShowInfo
 * fills in the title, body and receive time, and ShowReward builds the attachment icons, chooses
 * between the claim and delete buttons and masks attachments that are already claimed. The notice
 * id and row are stored so the claim, delete and link buttons can send requests or rebuild the
 * view later. After a successful claim SetData runs again with the stored row, so the whole view
 * is rebuilt from the player's updated notice record. Passing null shows only a fallback message.
 */
using DraroTia;
using DraroTia.Business;
using Swift;
using Swift.Data.Log;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * 公告详情界面管理类
*/
public class NoticeInfoDlg : MonoBehaviour
{
    // 显示标题
    private Text txtTitle;
    // 显示时间
    private Text txtTime;
    // 领取附件文字
    private Text txtHaveReward;
    // 领取按钮
    private Button btnGet;
    // 返回按钮
    private Button btnBack;
    // 删除按钮
    private Button btnDelete;
    // 前往按钮
    private Button btnGo;
    // 附件容器
    private Transform tfContainer;
    // 附件遮罩容器
    private Transform tfMask;

    private GameObject goMask;
    // 附加道具展示
    private GameObject goBonus;
    // 正文显示
    private GameObject goContent;
    // 正文显示（无附件）
    private GameObject goContentNB;

    /// <summary>
    /// Holds one bonus row per attachment built by ShowReward, used after a claim to compose the
    /// reward tip; Init replaces it with a new list on every SetData.
    /// </summary>
    private List<Dbase> lstReward;
    private Dbase noticeDb;

    /// <summary>
    /// Updated only when SetData receives a non-null row, so after a null row it still holds the
    /// previous notice's id.
    /// </summary>
    private int nid = 0;
    void Awake()
    {
        var tUICtrlPair = GetComponent<UICtrlPair>();

        txtTitle = tUICtrlPair.GetCtrlComponent<Text>("txtTitle");
        txtTime = tUICtrlPair.GetCtrlComponent<Text>("txtTime");
        txtHaveReward = tUICtrlPair.GetCtrlComponent<Text>("txtHaveReward");

        btnBack = tUICtrlPair.GetCtrlComponent<Button>("btnBack");
        btnGet = tUICtrlPair.GetCtrlComponent<Button>("btnGet");
        btnDelete = tUICtrlPair.GetCtrlComponent<Button>("btnDelete");
        btnGo = tUICtrlPair.GetCtrlComponent<Button>("btnGo");

        tfContainer = tUICtrlPair.GetCtrlComponent<Transform>("tfContainer");
        tfMask = tUICtrlPair.GetCtrlComponent<Transform>("tfMask");

        goMask = tUICtrlPair.GetCtrl("goMask");
        goBonus = tUICtrlPair.GetCtrl("goBonus");
        goContent = tUICtrlPair.GetCtrl("goContent");
        goContentNB = tUICtrlPair.GetCtrl("goContentNB");

        btnBack.onClick.AddListener(OnBtnBack);
        btnGet.onClick.AddListener(OnBtnGet);
        btnDelete.onClick.AddListener(OnBtnDelete);

        // Both body variants forward link clicks to OnHrefClick, which hands the clicked href to
        // Application.OpenURL.
        goContent.transform.GetComponentInChildren<HyperlinkText>().onHrefClick.AddListener(OnHrefClick);
        goContentNB.transform.GetComponentInChildren<HyperlinkText>().onHrefClick.AddListener(OnHrefClick);

        btnGo.onClick.AddListener(OnBtnAddress);
    }

    /// <summary>
    /// 设置公告详情数据
    /// </summary>
    /// <param name="db">db公告数据</param>
    public void SetData(Dbase db)
    {
        Init(db);
        ShowInfo(db);
        ShowReward(db);
    }

    private void Init(Dbase db)
    {
        if (db != null)
        {
            nid = db.QueryInt("id");
            noticeDb = db;
        }

        // Every optional part starts hidden so that each SetData shows only what the current
        // notice needs.
        lstReward = new List<Dbase>();

        goContent.SetActive(false);
        goContentNB.SetActive(false);
        goBonus.SetActive(false);

        btnGet.gameObject.SetActive(false);
        btnDelete.gameObject.SetActive(false);
        btnGo.gameObject.SetActive(false);
    }

    /// <summary>
    /// 展示公告数据
    /// </summary>
    /// <param name="db">db公告数据</param>
    private void ShowInfo(Dbase db)
    {
        if (db != null)
        {
            int id = db.QueryInt("id");
            NoticeData tData = PlayerMgr.Instance.Player.Notice.GetNotice_nid(id);

            // 标题
            txtTitle.text = db.QueryString("title");

            GameObject gTextContent;

            // An empty reward_type marks a notice without attachments, which uses the body layout
            // without the attachment area; ShowReward applies the same test.
            if (string.IsNullOrEmpty(db.QueryString("reward_type")))
            {
                gTextContent = goContentNB;
            }
            else
            {
                gTextContent = goContent;
            }

            gTextContent.SetActive(true);
            // Line breaks stored as a backslash followed by n are turned into real newlines before
            // display.
            gTextContent.transform.GetComponentInChildren<HyperlinkText>().text = db.QueryString("content").Replace(@"\n", "\n");

            // The time and link button come from the player's notice record with the same id, not
            // from the passed row, so that record must exist.
            txtTime.text = TimeUtil.GetDateTime(tData.receiveTime).ToString();

            if (tData.haveAddress)
            {
                btnGo.gameObject.SetActive(true);
            }
        }
        else
        {
            goContent.SetActive(true);
            // With no row, the fallback text goes into the first Text found under goContent.
            goContent.transform.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("NOTICEINFODLG_112", "啊哦，公告走丢了呢~");
        }
    }

    /// <summary>
    /// 展示公告附件
    /// </summary>
    /// <param name="db">db公告数据</param>
    private void ShowReward(Dbase db)
    {
        if (db == null)
        {
            return;
        }
        // 没有附件显示删除按钮
        if (string.IsNullOrEmpty(db.QueryString("reward_type")))
        {
            goBonus.SetActive(false);
            btnGet.gameObject.SetActive(false);
            btnDelete.gameObject.SetActive(true);

            return;
        }

        var player = PlayerMgr.Instance.Player;

        // Both containers are cleared first so that rebuilding after a claim does not duplicate
        // icons or masks.
        GameObjectUtil.ClearChildren(tfContainer);
        GameObjectUtil.ClearChildren(tfMask);

        var goBonusItem = Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem");
        GameObject goItem;
        goBonus.SetActive(true);

        // 附件列表
        Dbase dbItem = bnCommonHelper.GetNoticeRewardLst(db);

        var rewardTypeLst = dbItem.QueryIntList("rT");
        var rewardIDLst = dbItem.QueryIntList("rR");
        var rewardCountLst = dbItem.QueryIntList("rC");

        // The type, id and count lists are read by the same index, so the id and count lists need
        // at least as many entries as the type list. Example: rT [1,2], rR [10,20], rC [5,1]
        // builds bonuses (type 1, count 5, id 10) and (type 2, count 1, id 20). If rT is empty,
        // neither claim nor delete button appears, because Init hid both.
        for (var i = 0; i < rewardTypeLst.Count; i++)
        {
            goItem = GameObjectUtil.CreateItem(goBonusItem, tfContainer);
            if (goItem != null)
            {
                var bonusItem = goItem.GetComponent<BonusCtrl>();

                var db2 = BonusUtil.BuildBonus(rewardTypeLst[i], rewardCountLst[i], rewardIDLst[i]);
                bonusItem.SetData(db2);
                lstReward.Add(db2);
            }


            // 已领取显示遮罩
            if (player.Notice.GetNotice_nid(nid).isGet)
            {
                goItem = GameObjectUtil.CreateItem(goMask, tfMask);
                btnGet.gameObject.SetActive(false);
                btnDelete.gameObject.SetActive(true);
                txtHaveReward.text = LanguageMgr.Instance.GetText("NOTICEINFODLG_158", "<color=#9e9e9e>附件（已领取）</color>");
            }
            // 否则不显示遮罩
            else
            {
                btnGet.gameObject.SetActive(true);
                btnDelete.gameObject.SetActive(false);
                txtHaveReward.text = LanguageMgr.Instance.GetText("NOTICEINFODLG_164", "附件");
            }
        }
    }

    /// <summary>
    /// 返回按钮点击回调
    /// </summary>
    void OnBtnBack()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 领取按钮点击回调
    /// </summary>
    void OnBtnGet()
    {
        Dbase dbArgs = new Dbase();
        dbArgs.Add("id", nid);

        // The view refreshes only when the server reports success and the local record already
        // shows the notice as claimed; on failure the server's description is shown in an OK box.
        GameSession.Instance.SendAsyn(MsgID.CMD_NOTICE_GETREWARD, dbArgs, (args) =>
        {
            // 领取成功
            if (RpcResponseUtil.IsSuccessAll(args))
            {
                if (PlayerMgr.Instance.Player.Notice.GetNotice_nid(nid).isGet)
                {
                    MsgBoxMgr.Instance.ShowTipMessage(bnRewardHelper.GetRewardStr(lstReward));

                    SetData(noticeDb);
                }
            }
            // 领取失败
            else
            {
                MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(args), null);
            }
        }, true, 4000, false);
    }

    void OnBtnDelete()
    {
        Dbase dbArgs = new Dbase();
        dbArgs.Add("id", nid);

        // On success a tip is shown and the dialog hides itself; the list it was opened from is
        // not touched here.
        GameSession.Instance.SendAsyn(MsgID.CMD_NOTICE_DELETE, dbArgs, (args) =>
        {
            // 删除成功
            if (RpcResponseUtil.IsSuccessAll(args))
            {
                MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("NOTICEINFODLG_198", "公告删除成功！"));
                gameObject.SetActive(false);
            }
            // 删除失败
            else
            {
                MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(args));
            }
        }, true, 4000, false);
    }

    void OnBtnAddress()
    {
        NoticeData tData = PlayerMgr.Instance.Player.Notice.GetNotice_nid(nid);

        // The address is read again from the player's record at click time, and nothing opens
        // unless haveAddress is set.
        if (tData.haveAddress)
        {
            Application.OpenURL(tData.address);
        }
    }

    void OnHrefClick(string hrefName)
    {
        Application.OpenURL(hrefName);
    }
}
