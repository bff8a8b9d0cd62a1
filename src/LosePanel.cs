/*
 * Shows the result screen after a lost battle. SetData reads the loss record and fills each
 * enemy's remaining-health line and the inner-power contest result; for non-pvp fights it also
 * starts an auto countdown that re-enters the next stage of the same cell. Awake binds the
 * controls and wires five shortcut buttons, each of which jumps elsewhere and marks a red-point
 * key as known; those buttons stay hidden until SystemUnlockMgr runs their unlock callbacks.
 * OnBtnAgainClick and OnBattle run the retry: they look up the next stage, simulate the battle at
 * once and hand its report, tagged with stage and cell data, to BattleDlg.
 */
using System.Collections.Generic;
using Game.Config;
using DraroTia.Battle;
using DraroTia.Business;
using DraroTia;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;


public class LosePanel : MonoBehaviour
{
    private GameObject redP;

    /// <summary>
    /// Shown and armed only when pvp is 0; SetData gives it OnBtnAgainClick and OnCountDown as its
    /// callbacks.
    /// </summary>
    private SkipCtrl goSkip;                //倒计时自动跳转挂件
    private Transform tfNPCLst;             //NPC列表

    private Text txtNeiliResult;            //内力比拼结果
    private Text txtContinue;
    private Text txtFullRoundTip;

    private Button btnAgain;                //继续挑战按钮
    private Button btnJumpNeili;            //内力修炼跳转按钮
    private Button btnJumpHero;             //修炼内功
    private Button btnJumpEquip;            //强化装备
    private Button btnJumpCompose;          //锻造
    private Button btnJumpXinfa;            //修炼功夫

    /// <summary>
    /// 0 means a normal stage: NPC names and max health come from config and the retry countdown
    /// runs. Any other value takes names and max health from the loss record and hides the
    /// countdown.
    /// </summary>
    private int pvp;                        //是否只狼门战斗结果
    /// <summary>
    /// Kept from SetData; OnBattle copies cType and cid into the retry's report, and cid also
    /// selects the cell whose next stage is retried.
    /// </summary>
    private int cType;                      //cell类型
    private int cid;                        //cell id
    private int stage;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        redP = pair.GetCtrl("RedP");
        goSkip = pair.GetCtrlComponent<SkipCtrl>("goSkip");
        txtContinue = pair.GetCtrlComponent<Text>("txtContinue");
        txtNeiliResult = pair.GetCtrlComponent<Text>("txtnl");
        txtFullRoundTip = pair.GetCtrlComponent<Text>("txtFullRoundTip");
        tfNPCLst = pair.GetCtrlComponent<Transform>("npcLst");
        btnAgain = pair.GetCtrlComponent<Button>("AgainBtn");
        btnJumpNeili = pair.GetCtrlComponent<Button>("btnjumpneili");
        btnJumpHero = pair.GetCtrlComponent<Button>("btnjumphero");
        btnJumpEquip = pair.GetCtrlComponent<Button>("btnjumpequip");
        btnJumpCompose = pair.GetCtrlComponent<Button>("btnjumpcompose");
        btnJumpXinfa = pair.GetCtrlComponent<Button>("btnjumpxinfa");

        redP.SetActive(false);
        // Each shortcut first jumps to its own target and then marks its own red-point key as
        // known.
        btnJumpNeili.onClick.AddListener(() =>
        {
            JumpMgr.Instance.JumpTo("0&3&301");
            RedPointHelper.Instance.SetKnown("failMlKnown");
        });
        btnJumpXinfa.onClick.AddListener(() =>
        {
            JumpMgr.Instance.JumpTo("0&3&303");
            RedPointHelper.Instance.SetKnown("failXinfaKnown");
        });
        btnJumpHero.onClick.AddListener(() =>
        {
            JumpMgr.Instance.JumpTo("0&3&307");
            RedPointHelper.Instance.SetKnown("failSkillKnown");
        });
        btnJumpEquip.onClick.AddListener(() =>
        {
            JumpMgr.Instance.JumpTo("0&1");
            RedPointHelper.Instance.SetKnown("failEquipKnown");
        });
        btnJumpCompose.onClick.AddListener(() =>
        {
            JumpMgr.Instance.JumpTo("0&3&309");
            RedPointHelper.Instance.SetKnown("failComposeKnown");
        });
        // Runs after the listeners are wired, so the buttons start hidden and appear only through
        // their unlock callbacks.
        SetFuncActive();
    }


    /// <summary>
    /// Reads pvp, stage, type and cid first, because SetNPCLeftHp branches on pvp and must see the
    /// new value rather than the one from a previous result.
    /// </summary>
    public void SetData(Dbase lpDb)
    {
        pvp = lpDb.QueryInt("pvp");
        stage = lpDb.QueryInt("stage");
        cType = lpDb.QueryInt("type");
        cid = lpDb.QueryInt("cid");
        SetNPCLeftHp(lpDb);
        SetNeiliResult(lpDb);
        // An isfr value of 1 shows the full-round tip; any other value hides it.
        txtFullRoundTip.gameObject.SetActive(lpDb.QueryInt("isfr") == 1);
        goSkip.gameObject.SetActive(pvp == 0);
        if (pvp == 0)
        {
            goSkip.SetData_AutoSkip(OnBtnAgainClick, OnCountDown, 5);
        }
        // Re-evaluates the five red-point ids after the data is set. The unlock callbacks call it
        // too, so a newly revealed button also gets its red points refreshed.
        ShowRedPoint();
    }

    /// <summary>
    /// 显示红点
    /// </summary>
    private void ShowRedPoint()
    {
        RedPointMgr.Instance.Perform(40601, null);
        RedPointMgr.Instance.Perform(40602, null);
        RedPointMgr.Instance.Perform(40603, null);
        RedPointMgr.Instance.Perform(40604, null);
        RedPointMgr.Instance.Perform(40605, null);
    }

    /// <summary>
    /// 继续挑战倒计时
    /// </summary>
    private void OnCountDown(int time)
    {
        // time is inserted into the localized template; the fallback template reads it as seconds
        // until the retry.
        txtContinue.text = string.Format(LanguageMgr.Instance.GetText("LOSEPANEL_103_1", "（ <color=#FFF773FF><size=40>{0}</size></color> 秒后重新挑战 ）"), time.ToString());
    }

    /// <summary>
    /// 继续挑战按钮点击处理
    /// </summary>
    private void OnBtnAgainClick()
    {
        // The summary dialog is hidden first. If no next stage exists for cid, nothing more
        // happens.
        DlgMgr.Instance.HideDlg("SummaryDlg");
        StageInfo stageInfo = bnCommonHelper.GetNextStageInfoInCell(PlayerMgr.Instance.Player, cid);
        if (stageInfo != null)
        {
            OnBattle(stageInfo);
        }
    }

    /// <summary>
    /// 战斗处理逻辑
    /// </summary>
    private void OnBattle(StageInfo stageInfo)
    {
        PlayerData player = PlayerMgr.Instance.Player;
        // Without a loaded player, no battle is started.
        if (player == null)
        {
            return;
        }
        //处理主角方
        List<string> hrStrList = new List<string>();
        // The player side is a single hero token; the enemy side has one string per NPC, in the
        // stage's order.
        hrStrList.Add(player.HeroMgr.GetHeroToken());
        //处理对方阵营
        List<string> npcStrList = new List<string>();
        for (int i = 0; i < stageInfo.Npcs.Count; i++)
        {
            npcStrList.Add(stageInfo.Npcs[i].ToString());
        }
        //创建战斗对象
        Battle battle = BattleMgr.NewBattle(PlayerMgr.Instance.Player, hrStrList, npcStrList);
        //战斗开始
        battle.RunBattle();
        //获取战报对象
        Dbase resultDic = battle.report.GetData();
        // Adds the stage id, cell type, cell id and jump flag so the report records where the
        // battle came from.
        resultDic.Add("stageId", stageInfo.id);
        resultDic.Add("type", cType);
        resultDic.Add("cid", cid);
        resultDic.Add("forbid_jump", stageInfo.forbid_jump);
        //跳转战场
        DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle).GetComponent<BattleDlg>().SetData(resultDic);
    }

    /// <summary>
    /// NPC剩余血量处理
    /// </summary>
    private void SetNPCLeftHp(Dbase db)
    {
        // Each entry in npc fills the child of tfNPCLst named by its position: the first NPC goes
        // to child "0", the second to "1", and so on.
        List<Dbase> list = db.QueryDbaseList("npc");
        //清空NPC组
        for (int i = 0; i < 3; i++)
        {
            SetNPCActive(i, false);
        }
        int index = 0;
        foreach (Dbase npcDb in list)
        {
            GameObject go = tfNPCLst.Find(index.ToString()).gameObject;
            go.SetActive(true);
            float percent;
            if (pvp == 0)
            {
                NpcInfo npcInfo = ConfigMgr.Instance.GetNpcInfo(npcDb.QueryInt("id"));
                go.transform.Find("Name").GetComponent<Text>().text = npcInfo.name;
                // left is a float, so the division is done in floating point. For example, 300
                // left of a 1200 max gives 300 / 1200 * 100 = 25, which {0:F} shows as 25.00.
                float left = npcDb.QueryInt("left");
                FightInfo fi = ConfigMgr.Instance.GetFightInfo(npcInfo.fight_id);
                percent = left / fi.hp * 100;
            }
            else
            {
                //狼门内名称赋值
                float left = npcDb.QueryInt("left");
                go.transform.Find("Name").GetComponent<Text>().text = npcDb.QueryString("name");
                // In this branch the max health comes from the record's own hp field instead of
                // config.
                percent = left / npcDb.QueryInt("hp") * 100;
            }
            // A zero or negative remaining value shows the defeated text instead of a percentage.
            if (npcDb.QueryInt("left") > 0)
            {
                go.transform.Find("Resulet").GetComponent<Text>().text = string.Format(LanguageMgr.Instance.GetText("LOSEPANEL_189", "气血剩余<color=#FF696B>{0:F}%</color>"), percent); ;
            }
            else
            {
                go.transform.Find("Resulet").GetComponent<Text>().text = LanguageMgr.Instance.GetText("LOSEPANEL_191", "已击败");
            }
            index++;
        }
    }

    private void SetNPCActive(int index, bool active)
    {
        tfNPCLst.Find(index.ToString()).gameObject.SetActive(active);
    }

    /// <summary>
    /// 内力结果处理
    /// </summary>
    private void SetNeiliResult(Dbase db)
    {
        // Without an nl entry the text is cleared and nlcamp is never read.
        if (!db.ContainsKey("nl"))
        {
            txtNeiliResult.text = string.Empty;
            return;
        }
        int nlRes = db.QueryInt("nlcamp");
        List<Dbase> nl = db.QueryDbaseList("nl");
        // Only the first entry's ratio is used, and it feeds both the win and the loss message.
        float ratio = nl[0].QueryFloat("ratio");
        // nlcamp is compared with three BiefieldResultType values; the draw message shows no
        // ratio, and any other value leaves the text as it was.
        if (nlRes == (int)BiefieldResultType.WIN)
        {
            txtNeiliResult.text = string.Format(LanguageMgr.Instance.GetText("LOSEPANEL_211", "<color=#CEFBDE>内力比拼胜利：</color>敌方内力耗尽，元气大伤，气血损失{0:F}%！"), ratio);
        }
        else if (nlRes == (int)BiefieldResultType.LOST)
        {
            txtNeiliResult.text = string.Format(LanguageMgr.Instance.GetText("LOSEPANEL_216", "<color=#FF696B>内力比拼失败：</color>【主角】内力耗尽，元气大伤，气血损失<color=#FF696B>{0:F}</color>%！"), ratio);
        }
        else if (nlRes == (int)BiefieldResultType.DUCE)
        {
            txtNeiliResult.text = string.Format(LanguageMgr.Instance.GetText("LOSEPANEL_221", "内力比拼平局：双方内力耗尽，元气大伤，气血各有损失！"));
        }
    }

    /// <summary>
    /// 功能激活处理
    /// </summary>
    private void SetFuncActive()
    {
        // All five buttons start hidden. Each RegisterFunc callback reveals one button and
        // refreshes red points, so a button shows only once its callback has run.
        btnJumpNeili.gameObject.SetActive(false);
        btnJumpHero.gameObject.SetActive(false);
        btnJumpEquip.gameObject.SetActive(false);
        btnJumpCompose.gameObject.SetActive(false);
        btnJumpXinfa.gameObject.SetActive(false);

        // 内力修炼系统ID:1019
        SystemUnlockMgr.Instance.RegisterFunc(1019, () =>
        {
            btnJumpNeili.gameObject.SetActive(true);
            ShowRedPoint();
        });
        // 英雄系统ID:1020
        SystemUnlockMgr.Instance.RegisterFunc(1020, () =>
        {
            btnJumpHero.gameObject.SetActive(true);
            ShowRedPoint();
        });
        // 装备系统ID:1021
        SystemUnlockMgr.Instance.RegisterFunc(1021, () =>
        {
            btnJumpEquip.gameObject.SetActive(true);
            ShowRedPoint();
        });
        // 锻造系统ID:1022
        SystemUnlockMgr.Instance.RegisterFunc(1022, () =>
        {
            btnJumpCompose.gameObject.SetActive(true);
            ShowRedPoint();
        });
        // 武学系统ID:1023
        SystemUnlockMgr.Instance.RegisterFunc(1023, () =>
        {
            btnJumpXinfa.gameObject.SetActive(true);
            ShowRedPoint();
        });
    }
}
