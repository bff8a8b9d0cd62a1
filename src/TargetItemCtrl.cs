/*
 * Keeps a single summary row for the player's first unreceived expect entry and lets the player
 * either open its details or claim its reward. ShowInfo recomputes the row from player data on
 * enable and whenever any watched GrowProfile or StatisticProfile key changes. The button acts by
 * entry state. State 1 opens TargetInfoDlg with OnGoEvent as its go callback, and state 2 sends a
 * receive request and refreshes on success. epid is reset by every ShowInfo call, and the button
 * uses that value.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia;
using Swift;
using Swift.Lib;
using DraroTia.Business;

public class TargetItemCtrl : MonoBehaviour
{
    private Text txtTip;
    private Text txtComplete;
    private Text txtProgress;
    private Slider sldProgress;
    private Button btnReceive;
    private GameObject goCompleteBG;
    /// <summary>
    /// Id of the entry currently shown. It is set only in ShowInfo and read by OnItemClick.
    /// </summary>
    private int epid = 0;

    void Awake()
    {
        UICtrlPair pair = this.GetComponent<UICtrlPair>();

        txtTip = pair.GetCtrlComponent<Text>("txtTip");
        txtComplete = pair.GetCtrlComponent<Text>("txtComplete");
        txtProgress = pair.GetCtrlComponent<Text>("txtProgress");
        sldProgress = pair.GetCtrlComponent<Slider>("sldProgress");
        btnReceive = pair.GetCtrlComponent<Button>("btnReceive");
        goCompleteBG = pair.GetCtrl("goCompleteBG");

        btnReceive.onClick.AddListener(OnItemClick);

        // The listeners are added in Awake and removed in OnDestroy.
        PlayerMgr.Instance.Player.GrowProfile.AddListener("eplist", OnExpectChanged);

        // A change to any of these statistic keys, or to the growth keys below, reruns ShowInfo so
        // the row stays current.
        PlayerMgr.Instance.Player.StatisticProfile.AddListener("45", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.AddListener("35", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.AddListener("24", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.AddListener("21", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.AddListener("22", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.AddListener("47", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.AddListener("48", OnExpectChanged);

        PlayerMgr.Instance.Player.GrowProfile.AddListener("bmlvl", OnExpectChanged);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("bglvl", OnExpectChanged);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("bdlvl", OnExpectChanged);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("bgflvl", OnExpectChanged);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("brdlvl", OnExpectChanged);
    }

    /// <summary>
    /// Each listener added in Awake is removed with the same key and handler, so a destroyed row is
    /// no longer called.
    /// </summary>
    private void OnDestroy()
    {
        PlayerMgr.Instance.Player.GrowProfile.RemoveListener("eplist", OnExpectChanged);

        PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("45", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("35", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("24", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("21", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("22", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("47", OnExpectChanged);
        PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("48", OnExpectChanged);

        PlayerMgr.Instance.Player.GrowProfile.RemoveListener("bmlvl", OnExpectChanged);
        PlayerMgr.Instance.Player.GrowProfile.RemoveListener("bglvl", OnExpectChanged);
        PlayerMgr.Instance.Player.GrowProfile.RemoveListener("bdlvl", OnExpectChanged);
        PlayerMgr.Instance.Player.GrowProfile.RemoveListener("bgflvl", OnExpectChanged);
        PlayerMgr.Instance.Player.GrowProfile.RemoveListener("brdlvl", OnExpectChanged);
    }

    private void OnEnable()
    {
        ShowInfo();
    }

    /// <summary>
    /// The old and new values are ignored, because the row is always rebuilt from the current
    /// player data.
    /// </summary>
    private void OnExpectChanged(object oldVal, object newVal) {
        ShowInfo();
    }    

    private void ShowInfo() {
        PlayerData player = PlayerMgr.Instance.Player;
        epid = player.GrowProfile.GetFirstUnreceivedExpect();
        ExpectInfo info = ConfigMgr.Instance.GetExpectInfo(epid);
        // A null info gives a null condition and an empty tip, which the block below then
        // replaces.
        CondInfo condItem = info != null ? ConfigHelper.GetFirstCondition(info.conditionfinish) : null;
        txtTip.text = condItem != null ? condItem.desc : string.Empty;

        // No unreceived entry is left, so progress and complete marks are hidden and a finished
        // message is shown instead.
        if (info == null) {
            txtComplete.gameObject.SetActive(false);
            sldProgress.gameObject.SetActive(false);
            goCompleteBG.SetActive(false);
            txtTip.text = LanguageMgr.Instance.GetText("TARGETITEMCTRL_76", "目标已全部完成");
            return;
        }

        // State 1 shows the progress bar and uses the same rules as TargetInfoDlg: fixed 0/1 for
        // CondShowDefine.One types, otherwise current value against the first '#' number.
        if (player.GrowProfile.GetExpectState(epid) == 1)
        {
            goCompleteBG.SetActive(false);

            txtComplete.gameObject.SetActive(false);
            sldProgress.gameObject.SetActive(true);

            int type = ConfigHelper.GetConditionType(info.conditionfinish);
            int curValue = player.StatisticProfile.GetPropValue(type, info.conditionfinish);

            if (!CondShowDefine.One.Contains(type))
            {
                // For condition_value "10#3" the target is 10. A current value of 4 shows "4/10"
                // and fills the slider to 4.
                List<int> condList = ConfigHelper.SplitToIntList(condItem.condition_value, '#');
                int finishValue = 1;
                if (condList.Count > 0) {
                    finishValue = condList[0];
                }
                txtProgress.text = string.Format("{0}/{1}", Math.Max(0,curValue), finishValue);
                sldProgress.maxValue = finishValue;
                sldProgress.value = curValue;
            }
            else {
                sldProgress.maxValue = 1;
                sldProgress.value = 0;
                txtProgress.text = string.Format("{0}/{1}", 0, 1);
            }
        }
        else if (player.GrowProfile.GetExpectState(epid) == 2)
        {
            
            // State 2 shows the complete text and background and hides the progress bar.
            txtComplete.gameObject.SetActive(true);
            goCompleteBG.SetActive(true);
            sldProgress.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The state is checked again at click time, so the action always matches the entry's current
    /// state.
    /// </summary>
    private void OnItemClick()
    {
        PlayerData player = PlayerMgr.Instance.Player;
        if (player.GrowProfile.GetExpectState(epid) == 1)
        {
            GameObject goModel = DlgMgr.Instance.ShowDlg("TargetInfoDlg", DlgGroup.Middle);
            if (goModel != null) {
                goModel.GetComponent<TargetInfoDlg>().SetData(epid, OnGoEvent);
            }
        }
        // 完成
        else if (player.GrowProfile.GetExpectState(epid) == 2)
        {
            Dbase db = new Dbase();
            db.Add("id", this.epid);
            // The id is copied into a local, so the callback uses the entry that was sent even if
            // ShowInfo has changed epid by then.
            int id = this.epid;
            GameSession.Instance.SendAsyn(MsgID.CMD_EXPECT_RECEIVE, db, delegate (Dbase res)
            {
                // On full success, the rewards for the sent id are shown and then the row moves on
                // to the next entry. Otherwise, the server's description is shown as a tip.
                if (Swift.Server.RpcResponseUtil.IsSuccessAll(res)) {
                    ShowRewardTip(id);
                    ShowInfo();
                }
                else {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(Swift.Server.RpcResponseUtil.Desc(res));
                }
            });
        }
    }

    /// <summary>
    /// Called by TargetInfoDlg's go button. It returns without doing anything when the expect or
    /// route config is missing.
    /// </summary>
    private void OnGoEvent(int id) {
        ExpectInfo info = ConfigMgr.Instance.GetExpectInfo(id);
        if (info == null) return;

        RouteTypeInfo rInfo = ConfigMgr.Instance.GetRouteTypeInfo(info.route_id);
        if (rInfo == null) return;
        // Any route_Dlg other than "0&4" is passed to JumpTo. That exact value jumps to the
        // entry's grid instead.
        if (rInfo.route_Dlg != "0&4") {
            JumpMgr.Instance.JumpTo(rInfo.route_Dlg);
        }
        else {
            JumpMgr.Instance.JumpToGrid(info.grid);
        }
    }

    //------------------------------------------------
    // 显示期待提示
    private void ShowRewardTip(int expid)
    {
        // Builds one tip message from the entry's reward list, using the same reward id that
        // TargetInfoDlg uses.
        ExpectInfo eInfo = ConfigMgr.Instance.GetExpectInfo(expid);
        List<Dbase> rewardList = bnRewardHelper.GetRewards(eInfo.reward);
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(bnRewardHelper.GetRewardStr(rewardList));
    }
}
