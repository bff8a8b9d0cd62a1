/*
 * Shows the player's daily activity on a slider and a label, and builds one reward item for each
 * threshold in ActivityReward.lst. It rebuilds whenever the statistic listener registered under
 * key "32" fires. Clicking an item either previews its rewards in BonusDlg or asks the server to
 * grant them. After a grant it rebuilds, so each item recomputes its state from the updated
 * profile.
 */
using System.Collections.Generic;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using DraroTia;
using Swift;
using Swift.Server;
using Game.Config;
using DraroTia.Business;

public class ActivityItemCtrl : MonoBehaviour {
    Slider sldActivity;
    GameObject goRewardItem;
    Transform tfContainer;
    Text txtActivity;
    List<ActivityRewardItem> lstItem;

    private void Awake() {
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        sldActivity = ctrlPair.GetCtrlComponent<Slider>("sldActivity");
        tfContainer = ctrlPair.GetCtrlComponent<Transform>("tfContainer");
        goRewardItem = ctrlPair.GetCtrl("goRewardItem");
        txtActivity = ctrlPair.GetCtrlComponent<Text>("txtActivity");

        lstItem = new List<ActivityRewardItem>();
        // This is paired with the RemoveListener in OnDestroy, which uses the same key and
        // handler, so the profile stops calling back into a destroyed object.
        PlayerMgr.Instance.Player.StatisticProfile.AddListener("32", OnActChanged);
    }

    private void OnDestroy() {
        PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("32", OnActChanged);
    }

    void OnActChanged(object arg1, object arg2) {
        SetData();
    }

    public void SetData() {
        int curActivity = PlayerMgr.Instance.Player.StatisticProfile.Activity_Daily;
        sldActivity.value = curActivity;
        txtActivity.text = "" + curActivity;

        // Items are destroyed and recreated on every call rather than updated, so lstItem is
        // cleared at the same time and holds only the new controls.
        GameObjectUtil.ClearChildren(tfContainer);
        lstItem.Clear();
        foreach (int para in ActivityReward.lst) {
            var item = GameObjectUtil.CreateItem(goRewardItem, tfContainer);
            var ctrl = item.GetComponent<ActivityRewardItem>();
            lstItem.Add(ctrl);
            ctrl.SetData(para, OnItemClick);
        }
        //小红点
        RedPointMgr.Instance.Perform("TaskDlg", null);
    }

    void OnItemClick(ActivityRewardItem item) {
        if (!ActivityReward.dic.ContainsKey(item.para)) return;
        // Items below their threshold, or already claimed, only preview the reward list. A state
        // of -1, from a threshold missing from ActivityReward.lst, matches no branch and the click
        // does nothing.
        if (item.state == ActivityRewardState.incomplete || item.state == ActivityRewardState.received) {
            //still show reward
            List<Dbase> rwds = bnRewardHelper.GetRewards(ActivityReward.dic[item.para]);
            BonusDlg dlg = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle).GetComponent<BonusDlg>();
            dlg.SetData(rwds, "");
        } else if (item.state == ActivityRewardState.unreceive) {
            Dbase args = new Dbase();
            args.Add("para", item.para);
            GameSession.Instance.SendAsyn_Lock(MsgID.CMD_ACTIVITY_RECEIVE, args, delegate (Dbase res) {
                if (!RpcResponseUtil.IsSuccessAll(res)) {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }
                List<Dbase> rwds = res.QueryDbaseList("bonusLst");
                if (rwds.Count > 0) {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(bnRewardHelper.GetRewardStr(rwds));
                }
                // Re-reads the profile so every item recomputes its state after the claim.
                SetData();
            });
        }
    }
}
