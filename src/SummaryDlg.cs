/*
 * Shows a battle's result: the win or lose panel, a tip on idle income gains after a win, and the
 * chapter progress bar. SetData chooses the Dbase for the outcome, copies its type, stage, cid and
 * pvp into fields and fills the matching panel. ShowGoProgress then reads those fields, so they
 * must be set before it runs. ShowAFKAddition runs only on a win.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift.Lib;
using Game.Config;
using DraroTia;
using DraroTia.Business;

public class SummaryDlg : MonoBehaviour
{
    private WinPanel winPanel;
    private LosePanel losePanel;
    private Text txtAfkTip;
    private ProgressItemCtrl goProgress;
    private Button btnBack;

    //参数
    private int stageType;      //关卡类型
    private int stageid;        //关卡id
    private int cid;            //章节
    private int pvp;


    void Awake()
    {
        UICtrlPair pair = this.GetComponent<UICtrlPair>();
        winPanel = pair.GetCtrlComponent<WinPanel>("Win");
        losePanel = pair.GetCtrlComponent<LosePanel>("Lose");
        txtAfkTip = pair.GetCtrlComponent<Text>("txtAfkTip");
        btnBack = pair.GetCtrlComponent<Button>("btnBack");
        btnBack.onClick.AddListener(delegate ()
        {
            this.gameObject.SetActive(false);
        });

        // Registers this dialog's transform with RedPointMgr under the "SummaryDlg" key.
        RedPointMgr.Instance.Register("SummaryDlg", this.transform);
    }

    public void SetData(bool isWin, Dbase wpDb, Dbase lpDb)
    {
        winPanel.gameObject.SetActive(isWin);
        losePanel.gameObject.SetActive(!isWin);

        // Only the Dbase for the actual outcome is read. The other may be null without harm.
        if (isWin)
        {
            stageType = wpDb.QueryInt("type");
            stageid = wpDb.QueryInt("stage");
            cid = wpDb.QueryInt("cid");
            pvp = wpDb.QueryInt("pvp");

            winPanel.SetData(wpDb);
            ShowAFKAddition(stageid, stageType);
        }
        else
        {
            stageType = lpDb.QueryInt("type");
            stageid = lpDb.QueryInt("stage");
            cid = lpDb.QueryInt("cid");
            pvp = lpDb.QueryInt("pvp");

            losePanel.SetData(lpDb);
        }
        ShowGoProgress(isWin);
    }

    /// <summary>
    /// 显示进度
    /// </summary>
    private void ShowGoProgress(bool isWin)
    {
        if (goProgress == null) {
            goProgress = DlgMgr.Instance.LoadDlg("Ctrl/ProgressItem", transform).GetComponent<ProgressItemCtrl>();
        }
        // A pvp value of 0 shows the progress bar. A value of 1 hides it and skips the update.
        goProgress.gameObject.SetActive(pvp==0);
        if (pvp == 1) return;

        List<int> list = ConfigHelper.GetCellLevels(cid);
        int index = list.IndexOf(stageid);
        // A win counts the cleared stage as done. For list [a, b, c] with stage b, a loss shows 1
        // and a win shows 2.
        index = isWin ? index+1 : index;

        goProgress.SetData(list.Count,index);
    }

    /// <summary>
    /// Builds the idle income text from the stage's reward list. Stage type 1 reports silver and
    /// gold, and stage type 2 reports prestige. Any other type leaves the text empty.
    /// </summary>
    private void ShowAFKAddition(int stageid, int stageType) {
        string sInfo = string.Empty;

        StageInfo sinfo = ConfigMgr.Instance.GetStageInfo(stageid);

        int type = 0;
        List<Dbase> rewardlist;
        //三种资源
        if (stageType == 1) {
            rewardlist = bnRewardHelper.GetRewards(sinfo.reward_id);
            for (int i = 0; i < rewardlist.Count; i++) {
                type = rewardlist[i].QueryInt("type");
                if (type == (int)enumBonusType.SIVLER_COIN) {
                    // Reward num is divided by 10000 for display, so a num of 25000 shows 2.5. The
                    // silver line ends with a newline so a gold line can follow it.
                    sInfo = string.Format("银币收益提升 <color=#43965e>{0}/分</color>\n", rewardlist[i].QueryInt("num")/10000f);
                }
                else if (type == (int)enumBonusType.GOLD_COIN) {
                    sInfo += string.Format("金币收益提升 <color=#43965e>{0}/分</color>", rewardlist[i].QueryInt("num")/10000f);
                }
            }
        }
        if (stageType == 2) {
            rewardlist = bnRewardHelper.GetRewards(sinfo.reward_id);
            for (int i = 0; i < rewardlist.Count; i++) {
                type = rewardlist[i].QueryInt("type");
                if (type == (int)enumBonusType.PRESTIGE) {
                    // Only the first prestige reward is used, because the loop stops once it is
                    // found.
                    sInfo = string.Format("声望收益提升 <color=#43965e>{0}/分</color>", rewardlist[i].QueryInt("num")/10000f);
                    break;
                }
            }
        }

        // When no matching reward was found, the tip is explicitly cleared so text from a previous
        // result does not remain.
        if (!string.IsNullOrEmpty(sInfo)) {
            txtAfkTip.text = sInfo;
        }
        else {
            txtAfkTip.text = string.Empty;
        }
    }

}
