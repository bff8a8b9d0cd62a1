/*
 * Opens the matching dialog when the player explores a map cell. ExploreCell checks bag space, the
 * grid config and the required NeiliID, then dispatches on the grid category. Main-line cells go
 * through MainLine, which picks the level from the player's stored progress on that cell. Elite,
 * trial and conversation cells open TowerDlg, TrialDlg or DlgConversation directly. Every path
 * only shows a dialog; no server request is sent here.
 */
using System;
using System.Collections.Generic;
using Game.Config;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;

public class ExploreMgr
{
    public static ExploreMgr Instance = new ExploreMgr();

    public void ExploreCell(int cellid)
    {
        // Checked before the config lookup, so a full bag blocks every kind of cell, including
        // unknown ones.
        if (PlayerMgr.Instance.Player.StuffMgr.IsFull())
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(
                LanguageMgr.Instance.GetText("MAPDLG_421", "背包容量已达上限，无法探索!"));
            return;
        }
        MapGridInfo gridInfo = ConfigMgr.Instance.GetMapGridInfo(cellid);
        // An unknown cell id returns without any message.
        if (gridInfo == null)
        {
            return;
        }
        // Example: with level_require 5 and NeiliID 4, the tip shows the description of level 5.
        if (PlayerMgr.Instance.Player.Profile.NeiliID < gridInfo.level_require)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(
                string.Format(
                    LanguageMgr.Instance.GetText("EXPLOREMGR_31", "魔力境界不足，需要达到{0}"),
                    Game.Config.ConfigHelper.GetNeiliDesc(gridInfo.level_require)));
            return;
        }

        // Categories other than the four handled below do nothing.
        switch (gridInfo.category)
        {
            //主线
            case (int)EmExploreType.TYPE_STAGE:
                MainLine(cellid, gridInfo.level_id);
                break;

            //精英
            case (int)EmExploreType.TYPE_ELITE:
                Tower(cellid);
                break;

            case (int)EmExploreType.TYPE_TRIAL:
                // For trial and conversation cells, level_id must be a single integer; int.Parse
                // throws on anything else.
                Trial(cellid, int.Parse(gridInfo.level_id));
                break;
            case (int)EmExploreType.TYPE_TLK:
                Conversation(cellid, int.Parse(gridInfo.level_id));
                break;

            default:
                break;
        }
    }

    public void MainLine(int cellid, string lstlevelID)
    {
        // For main-line cells, level_id holds the stage ids joined by '&', for example
        // "101&102&103".
        List<int> list = ConfigHelper.SplitToIntList(lstlevelID, '&');
        if (list == null || list.Count == 0)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(
                string.Format(LanguageMgr.Instance.GetText("EXPLOREMGR_39", "找不到关卡信息cellID={0}"), cellid));
            return;
        }
        
        // The stored value is either a status code or the id of the last stage cleared in this
        // cell.
        int progress = PlayerMgr.Instance.Player.Profile.Cells.QueryInt(cellid.ToString());
        if (progress == (int)EmPassProgress.PSS_OVER)
        {
            // At PSS_OVER the cell's first stage is shown again.
            MainLineLevel(cellid, list[0], false);
            return;
        }
        else if (progress == (int)EmPassProgress.PSS_PASSED)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(
                LanguageMgr.Instance.GetText("EXPLOREMGR_49", "该关卡已经通过！"));
            return;
        }
        else
        {
            // Example: with stages 101, 102 and 103, progress 101 gives i=0, so stage 102 opens.
            // Progress 103 is the last index, so nothing opens.
            int i = list.IndexOf(progress);
            if (i == -1)
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(
                    LanguageMgr.Instance.GetText("EXPLOREMGR_55", "关卡进度信息错误！"));
                return;
            }

            // 检验通过
            if (i < list.Count - 1)
            {
                MainLineLevel(cellid, list[i + 1]);
            }
        }
    }

    public void MainLineLevel(int cid, int levelID, bool skip = false)
    {
        // stageInfo is passed to the dialog without a null check.
        StageInfo stageInfo = ConfigMgr.Instance.GetStageInfo(levelID);
        StageViewDlg dlg = DlgMgr.Instance.ShowDlg("StageViewDlg", DlgGroup.Middle).GetComponent<StageViewDlg>();
        dlg.SetData(cid, stageInfo, skip);
    }

    private void Tower(int cid)
    {
        TowerDlg dlg = DlgMgr.Instance.ShowDlg("TowerDlg", DlgGroup.Middle).GetComponent<TowerDlg>();
        dlg.SetData(cid);
    }

    private void Conversation(int cid, int levelid)
    {
        var dlg = DlgMgr.Instance.ShowDlg("DlgConversation", DlgGroup.Middle).GetComponent<DlgConversation>();
        dlg.SetData(cid, levelid);
    }

    private void Trial(int cid, int trialID)
    {
        TrialDlg dlg = DlgMgr.Instance.ShowDlg("TrialDlg", DlgGroup.Middle).GetComponent<TrialDlg>();
        dlg.SetData(cid, trialID);
    }
}
