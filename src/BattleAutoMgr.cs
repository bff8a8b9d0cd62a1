/*
 * Runs a chain of up to ten challenges against the player's next main-line stage. The public Begin
 * checks the unlock stage and the daily cost and asks for confirmation. RequestAuto then sends
 * CMD_AUTO_BATTLE, and on success the private Begin overload handles one stage per step: it
 * simulates the battle locally, reports a win with CMD_STAGE_PASS and collects the bonuses. Each
 * later step starts inside the previous server callback. The chain ends when the count runs out, a
 * battle is lost or no next stage is configured, and ShowResult then opens BonusDlg with the
 * bonuses and the number of stages passed.
 */
using Swift.Server;
using Swift.Lib;
using System.Collections.Generic;
using DraroTia.Battle;
using DraroTia;
using UnityEngine;
using Game.Config;
using DraroTia.Business;
using Swift;

public class BattleAutoMgr
{
    /// <summary>
    /// Shared instance. The class has no fields, so a running chain keeps its data in the private
    /// Begin parameters and the server callbacks.
    /// </summary>
    public static BattleAutoMgr Instance = new BattleAutoMgr();

    public void Begin()
    {
        // Players whose MainStage is below GlobalConst.AutoBatStage only get a tip naming the
        // stage to clear, and nothing is sent.
        if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.AutoBatStage)
        {
            string f = Game.Config.ConfigHelper.GetLevelName(GlobalConst.AutoBatStage);
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(
                string.Format(LanguageMgr.Instance.GetText("BATTLEAUTOMGR_45", "完成{0}可解锁【挑战10次】"), f));
            return;
        }

        int AutoBattleTimesDaily = PlayerMgr.Instance.Player.StatisticProfile.AutoBattleTimes_Daily;
        // The cost depends on how many auto battles were already run today. Zero means free, and
        // the confirm text says the first daily run costs nothing. A negative result matches
        // neither branch below, so no dialog opens.
        int costNum = bnCommonHelper.CalcAutoBattleCost(AutoBattleTimesDaily);
        // Item paid for each run; the same id drives the cost dialog and the stock check in its
        // confirm callback.
        int costId = 3202;
        if (costNum > 0)
        {
            string errorTip = LanguageMgr.Instance.GetText("BATTLEAUTOMGR_54", "<color=#FF696B>（挑战失败，自动停止）</color>");

            ItemInfo itemInfo = Game.Config.ConfigMgr.Instance.GetItemInfo(costId);
            // The item's rank supplies the colour of the item name in the shortage tip.
            RankInfo rankInfo = Game.Config.ConfigMgr.Instance.GetRankInfo(itemInfo.rank);
            SingleInstance<MsgBoxMgr>.Instance.ShowCostMessage(
                LanguageMgr.Instance.GetText("BATTLEAUTOMGR_57", "提示"),
                LanguageMgr.Instance.GetText("BATTLEAUTOMGR_57_1", "连续挑战10次关卡"),
                errorTip,
                costId,
                costNum,
                PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(costId, true),
                () =>
                {
                    // Stock is read again when the player confirms instead of reusing the count
                    // passed to the dialog when it opened.
                    if (PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(costId, true) < costNum)
                    {
                        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(
                            string.Format(LanguageMgr.Instance.GetText("BATTLEAUTOMGR_64", "<color=#{0}>{1}</color>数量不足"), rankInfo.color,itemInfo.name));
                        return;
                    }
                    else
                    {
                        RequestAuto();
                        return;
                    }
                },
                null
                );
            return;
        }
        else if (costNum == 0)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowOKCancelMessage(
                LanguageMgr.Instance.GetText("BATTLEAUTOMGR_72", "提示"),
                LanguageMgr.Instance.GetText("BATTLEAUTOMGR_72_1", "连续挑战10次关卡？\n<color=#cefbde>（每日首次不消耗冲关令）</color>"),
                RequestAuto,
                null,
                "",
                ""
            );
        }
    }

    private void RequestAuto()
    {
        // The player's side holds one entry, the hero token, and this same list is reused for
        // every battle in the chain.
        List<string> lstLeft = new List<string>();
        lstLeft.Add(PlayerMgr.Instance.Player.HeroMgr.GetHeroToken());
        // Sent with empty args; the reply only gates the start, and a failure shows its
        // description before any battle runs.
        GameSession.Instance.SendAsyn(MsgID.CMD_AUTO_BATTLE, new Dbase(), delegate (Dbase res)
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            // Starts the chain with 10 runs left and an empty bonus list that every later step
            // appends to.
            Begin(lstLeft, 10, new List<Dbase>());
        }, true, 4000, false);
    }

    /// <summary>
    /// Recursive step where times is the number of runs left. The target stage is computed again
    /// from Profile.MainStage on every step instead of being passed along.
    /// </summary>
    private void Begin(List<string> lstLeft, int times, List<Dbase> bonusLst)
    {
        PlayerData player = PlayerMgr.Instance.Player;
        int mainNextStage = ConfigMgr.Instance.GetMainNextStage(player.Profile.MainStage);
        StageInfo info = ConfigMgr.Instance.GetStageInfo(mainNextStage);
        // Ends the chain when no runs are left or the next stage has no StageInfo.
        if (times > 0 && info != null)
        {
            bool battleRlt = true;
            // Stages with level_type 2 fight no battle and count as won; other stages are fought
            // locally against the stage's Npcs list.
            if (info.level_type != 2)
            {
                List<string> lstRight = new List<string>();
                for (var i = 0; i < info.Npcs.Count; i++)
                {
                    lstRight.Add(info.Npcs[i].ToString());
                }

                var battle = DraroTia.Battle.BattleMgr.NewBattle(PlayerMgr.Instance.Player, lstLeft, lstRight, false, true);
                battle.RunBattle();

                Dbase rlt = battle.report.GetData();
                // Only a report result code of 1 counts as a win; any other code ends the chain.
                int resultCode = rlt.QueryInt("r");
                battleRlt = resultCode == 1;
            }

            if (battleRlt)
            {
                Dbase args = new Dbase();
                args.Add("stage", mainNextStage);
                // The next step runs inside this callback, so steps are strictly sequential and
                // each one waits for the server's reply.
                GameSession.Instance.SendAsyn(MsgID.CMD_STAGE_PASS, args, delegate (Dbase res)
                {
                    if (RpcResponseUtil.IsSuccessAll(res))
                    {
                        // Bonuses are added only on a successful reply. A failed pass still moves
                        // on with times reduced, so it counts toward the ten.
                        List<Dbase> bonusLstTmp = res.QueryDbaseList("bonusLst");
                        if (bonusLstTmp != null && bonusLstTmp.Count > 0)
                        {
                            bonusLst.AddRange(bonusLstTmp);
                        }
                    }
                    Begin(lstLeft, --times, bonusLst);
                }, true, 4000, false);
            }
            else
            {
                // The passed count is 10 minus the runs left. Example: runs at times 10, 9 and 8
                // win, and the battle at times 7 is lost, giving 10 - 7 = 3.
                ShowResult(bonusLst, 10 - times);
            }
        }
        else
        {
            // When times reaches 0 this gives 10; when the stage list runs out early it gives the
            // runs made so far.
            ShowResult(bonusLst, 10 - times);
        }
    }

    private void ShowResult(List<Dbase> bonusLst, int passCnt)
    {
        string message = string.Format(LanguageMgr.Instance.GetText("BATTLEAUTOMGR_143", "成功挑战{0}关"), passCnt);
        var dlg = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle).GetComponent<BonusDlg>();
        // With zero stages passed, SetData gets an extra true argument.
        if (passCnt > 0)
        {
            dlg.SetData(bonusLst, message);
        }
        else
        {
            dlg.SetData(bonusLst, message, true);
        }
    }
}
