/*
 * Lists the player's notices, newest first, and handles reading one, collecting all attachments
 * and deleting all. UpdateNotice rebuilds the list from the player's notice container in three
 * cases: when SetData runs, when a synced player change touches a NoticeData while the dialog is
 * active, and after a successful delete-all. Opening a notice either reuses a locally written copy
 * or asks the server and then stores the reply locally. Awake and OnDestroy register and
 * unregister the sync routine under the same instance-id key.
 */
using System;
using System.Collections.Generic;
using Game.Config;
using DraroTia.Business;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using Swift.Data.Log;
using UnityEngine;
using UnityEngine.UI;


public class NoticeListDlg : MonoBehaviour 
{
    private Text txtUnReadNum;
    private Text txtNoNotice;
    private Transform tfItemContent;
    private GameObject goNoticeItem;

    private Button btnBack;
    private Button btnGetAllRewards;
    private Button btnDeleteAllNotice;

    /// <summary>
    /// Recounted from zero on each rebuild; it counts only notices that are listed and not yet
    /// read.
    /// </summary>
    int unreadNum;

	void Awake() 
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtUnReadNum = pair.GetCtrlComponent<Text>("txtNum");
        txtNoNotice = pair.GetCtrlComponent<Text>("txtEmpty");
        tfItemContent = pair.GetCtrlComponent<Transform>("tfContent");
        goNoticeItem = pair.GetCtrl("goItem");
        btnBack = pair.GetCtrlComponent<Button>("btnBack");
        btnGetAllRewards = pair.GetCtrlComponent<Button>("btnGet");
        btnDeleteAllNotice = pair.GetCtrlComponent<Button>("btnDelete");
        btnBack.onClick.AddListener(OnBtnBack);
        btnGetAllRewards.onClick.AddListener(OnBtnGet);
        btnDeleteAllNotice.onClick.AddListener(OnBtnDelete);
        // Keyed by this component's instance id, which OnDestroy uses to unregister the same
        // routine.
        IDirtyObject.RegisterSyncRoutine(SyncConst.PLAYER, GetInstanceID().ToString(), OnSyncPlayerData);
    }

	void OnDestroy()
    {
		IDirtyObject.UnregisterSyncRoutine(SyncConst.PLAYER, GetInstanceID().ToString());
	}


    void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        // While hidden, sync changes are ignored, so SetData must run again to catch up when the
        // dialog is shown.
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        if (d is NoticeData)
        {
            SetData();
        }
    }

	public void SetData() 
    {
        UpdateNotice();
    }

    /// <summary>
    /// 更新消息列表
    /// </summary>
    private void UpdateNotice()
    {
        unreadNum = 0;
        PlayerData player = PlayerMgr.Instance.Player;
        NoticeContainer nc = player.Notice;
        //清空格子内容
        GameObjectUtil.ClearChildren(tfItemContent);
        //显示列表内容
        List<NoticeData> tempNdList = new List<NoticeData>();
        foreach (NoticeData nd in nc.Values)
        {
            // Notices flagged as deleted are passed to NoticeHelper.DeleteNotice and skipped. The
            // others appear only when their condition group is active for the player.
            if(nd.isDelete)
            {
                NoticeHelper.DeleteNotice(nd.id);
            }
            else if (bnCommonHelper.IsCondGpActive(player, nd.condition))
            {
                tempNdList.Add(nd);
                if (!nd.isRead)
                    unreadNum++;
            }
        }
        txtUnReadNum.text = unreadNum.ToString();
        // With nothing to show, the empty text appears and no rows are created; the unread count
        // has already been set.
        if(tempNdList.Count==0)
        {
            txtNoNotice.gameObject.SetActive(true);
            return;
        }
        else
        {
            txtNoNotice.gameObject.SetActive(false);
        }
        //降序排列
        tempNdList.Sort((a, b) => -DateTime.Compare(TimeUtil.GetDateTime(a.receiveTime), TimeUtil.GetDateTime(b.receiveTime)));
        for (int i = 0; i < tempNdList.Count; i++)
        {
            GameObject go = GameObjectUtil.CreateItem(goNoticeItem, tfItemContent);
            go.GetComponent<NoticeItemCtrl>().SetData(tempNdList[i], OnBtnItem);
        }
    }


    #region 按钮点击处理

    /// <summary>
    /// 返回键点击处理
    /// </summary>
    private void OnBtnBack()
    {
        this.gameObject.SetActive(false);
    }


    /// <summary>
    /// 单个邮件点击处理
    /// </summary>
    private void OnBtnItem(int id)
    {
        NoticeData nd = PlayerMgr.Instance.Player.Notice.GetNotice_nid(id);
        // Time left before expiry is the receive time plus the duration in hours, minus now. A
        // notice received at 10:00 with duration 24, checked at 11:00 the same day, gives 23
        // hours; a negative span means it has expired.
        TimeSpan ts = TimeUtil.GetDateTime(nd.receiveTime) + System.TimeSpan.FromHours(nd.duration) - DateTime.Now;
        // The local copy is used only when the notice is already read, a local copy exists and it
        // has not expired; every other case asks the server.
        if (nd.isRead)
        {
            if (NoticeHelper.HaveWritten(id) && ts.Ticks >= 0)
            {
                DlgMgr.Instance.ShowDlg("NoticeInfoDlg", DlgGroup.Middle).GetComponent<NoticeInfoDlg>().SetData(NoticeHelper.ReadNoticeByLocal(id));
                return;
            }
        }

        Dbase req = new Dbase();
        req.Add("id", id);
        GameSession.Instance.SendAsyn(MsgID.CMD_NOTICE_READ, req, OnReadCallBack);
    }

    /// <summary>
    /// 读取邮件回调
    /// </summary>
    private void OnReadCallBack(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            // Stored locally before showing, which lets a later click on this read notice skip the
            // server request.
            NoticeHelper.WriteNotice(db);
            DlgMgr.Instance.ShowDlg("NoticeInfoDlg", DlgGroup.Middle).GetComponent<NoticeInfoDlg>().SetData(db);
        }
        else
        {
            MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(db));
        }
    }


    /// <summary>
    /// 全部领取按钮点击处理
    /// </summary>
    private void OnBtnGet()
    {
        // A non-empty bonusLst is shown as a reward summary, and an empty one shows the
        // no-attachments tip. Failures use an OK box with the server's description.
        GameSession.Instance.SendAsyn(MsgID.CMD_NOTICE_GETALLREWARDS, null, (Dbase args) =>
        {
            if (RpcResponseUtil.IsSuccessAll(args))
            {
                List<Dbase> result = args.QueryDbaseList("bonusLst");
                if (result.Count > 0)
                {
                    MsgBoxMgr.Instance.ShowTipMessage(bnRewardHelper.GetRewardStr(result));
                }
                else
                {
                    MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("NOTICELISTDLG_154", "没有可领取的附件！"));
                }
            }
            else
            {
                MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(args));
            }
        });
    }


    /// <summary>
    /// 全部删除按钮点击处理
    /// </summary>
    private void OnBtnDelete()
    {
        GameSession.Instance.SendAsyn(MsgID.CMD_NOTICE_DELETEALL, null, (Dbase args) =>
        {
            if (RpcResponseUtil.IsSuccessAll(args))
            {
                MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("NOTICELISTDLG_169", "删除成功！"));
                // On success the list is rebuilt from the player's notice container.
                SetData();
            }
            else
            {
                MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("NOTICELISTDLG_173", "删除失败！"));
            }
        });
    }
    #endregion

}
