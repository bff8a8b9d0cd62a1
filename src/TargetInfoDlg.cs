/*
 * Shows the details of one expect entry: its condition text, its progress, its rewards and the
 * player's chosen final expect. SetData stores the id and a callback and rebuilds everything
 * through ShowInfo. The go button hides the dialog and then passes the stored id back to the
 * caller.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia;
using Swift.Lib;
using DraroTia.Business;

public class TargetInfoDlg : MonoBehaviour
{
    private Text txtDesc;
    private Text txtProgress;
    private Text txtFinalExpect;
    private Slider sldProgress;
    private Button btnGo;
    private Button btnBack;
    private Transform tfBonusLst;
    private GameObject goBonusItem;

    private int epID;
    /// <summary>
    /// Callback supplied by the opener. It receives epID when the go button is pressed.
    /// </summary>
    private System.Action<int> onBtnGo;

    void Awake()
    {
        UICtrlPair pair = this.GetComponent<UICtrlPair>();
        txtDesc = pair.GetCtrlComponent<Text>("txtDesc");
        txtProgress = pair.GetCtrlComponent<Text>("txtProgress");
        txtFinalExpect = pair.GetCtrlComponent<Text>("txtFinalExpect");
        sldProgress = pair.GetCtrlComponent<Slider>("sldProgress");
        tfBonusLst = pair.GetCtrlComponent<Transform>("tfBonusLst");

        btnGo = pair.GetCtrlComponent<Button>("btnGo");
        btnGo.onClick.AddListener(OnBtnGo);

        btnBack = pair.GetCtrlComponent<Button>("btnBack");
        btnBack.onClick.AddListener(delegate ()
        {
            this.gameObject.SetActive(false);
        });


        goBonusItem = Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem");
    }

    public void SetData(int epID, System.Action<int> onBtnGo)
    {
        this.epID = epID;
        this.onBtnGo = onBtnGo;
        ShowInfo();
    }

    /// <summary>
    /// 显示信息
    /// </summary>
    private void ShowInfo() {
        // The bonus list is cleared before it is refilled, so reopening the dialog does not
        // duplicate rewards.
        SetFinalExpect();
        GameObjectUtil.ClearChildren(tfBonusLst);

        PlayerData player = PlayerMgr.Instance.Player;
        ExpectInfo info = ConfigMgr.Instance.GetExpectInfo(epID);

        // Only the first condition of conditionfinish supplies the description and the target
        // value.
        CondInfo condItem = ConfigHelper.GetFirstCondition(info.conditionfinish);

        sldProgress.gameObject.SetActive(true);

        txtDesc.text = condItem.desc;

        int conditiontype = ConfigHelper.GetConditionType(info.conditionfinish);
        // The player's current value is read by the condition type together with the full
        // condition.
        int curValue = player.StatisticProfile.GetPropValue(conditiontype,info.conditionfinish);

        // Condition types listed in CondShowDefine.One always show a fixed 0/1. All others show
        // the current value against a target.
        if (!CondShowDefine.One.Contains(conditiontype))
        {
            // The target is the first '#'-separated number of condition_value, or 1 when there is
            // none. For "5#2" the target is 5, so a current value of 3 shows "3/5".
            List<int> condList = ConfigHelper.SplitToIntList(condItem.condition_value, '#');
            int finishValue = 1;
            if (condList.Count > 0) {
                finishValue = condList[0];
            }

            // The text never shows a negative current value, while the slider receives the raw
            // value.
            txtProgress.text = string.Format("{0}/{1}", Math.Max(0, curValue), finishValue);
            sldProgress.maxValue = finishValue;
            sldProgress.value = curValue;
        }
        else {
            sldProgress.maxValue = 1;
            sldProgress.value = 0;
            txtProgress.text = string.Format("{0}/{1}", 0, 1);
        }
        
        // Each configured reward is converted to a bonus Dbase first, then one BonusItem is
        // created per bonus.
        List<RewardInfo> rewardLst = ConfigHelper.GetRewardList(info.reward);
        List<Dbase> bonus_list = new List<Dbase>();
        for (int i = 0; i < rewardLst.Count; i++) {
            RewardInfo rInfo = rewardLst[i];
            bonus_list.Add(BonusUtil.BuildBonus(rInfo.reward_type, rInfo.reward_count, rInfo.reward_result_id));
        }

        for (int i = 0; i < bonus_list.Count; i++) {
            Dbase bon_db = bonus_list[i];
            GameObject go = GameObjectUtil.CreateItem(goBonusItem, tfBonusLst);
            BonusCtrl ctrl = go.GetComponent<BonusCtrl>();
            ctrl.SetData(bon_db);
        }
    }

    /// <summary>
    /// 设置玩家最终期待选择
    /// </summary>
    private void SetFinalExpect()
    {
        // Choice answer 0 selects one of three texts by value. Any other value shows the default
        // text.
        int IdExp = PlayerMgr.Instance.Player.GrowProfile.GetChoiceAnswer(0);
        switch (IdExp)
        {
            case 0:
                txtFinalExpect.text = LanguageMgr.Instance.GetText("EXPECTDLG_99", "成为独一无二的首席巫师");
                break;
            case 1:
                txtFinalExpect.text = LanguageMgr.Instance.GetText("EXPECTDLG_102", "成为出类拔萃的白袍巫师");
                break;
            case 2:
                txtFinalExpect.text = LanguageMgr.Instance.GetText("EXPECTDLG_105", "成为无拘无束的自由巫师");
                break;
            default:
                txtFinalExpect.text = LanguageMgr.Instance.GetText("EXPECTDLG_108", "我把你说啥给忘了-_-!");
                break;
        }
    }

    private void OnBtnGo()
    {
        this.gameObject.SetActive(false);
        // Hides the dialog first, then calls the callback only when one was supplied.
        onBtnGo?.Invoke(epID);
    }

}
