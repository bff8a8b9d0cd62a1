/*
 * Checks map configuration. CheckMap starts a reachability check on the first section of a
 * chapter. CheckMapGrid finds the section's initial grid, follows unlock links depth-first through
 * CheckCheck, and shows the expected and reached grid counts in an OK dialog. Pressing OK moves
 * the shared sid field to the next id and checks again, one dialog per section, for as long as
 * config exists for that id. CheckLevelRepeat and CheckPosRepeat scan a chapter for duplicate
 * level ids or coordinates and stop at the first one found.
 */
using System.Collections.Generic;
using Game.Config;
using UnityEngine;

/// <summary>
/// 地图配置检查助手
/// </summary>
public class MapInfoChecker
{
    /// <summary>
    /// This is the shared instance. The OK-dialog chain depends on its sid field keeping the
    /// current section between calls.
    /// </summary>
    public static MapInfoChecker instance = new MapInfoChecker();

    int sid;

    /// <summary>
    /// 检查章节 主要检查各种Grid是否错误！！
    /// </summary>
    /// <param name="chapterID"></param>
    public void CheckMap(int chapterID)
    {
        List<MapSectionInfo> mapsectionList = Game.Config.ConfigHelper.GetSectionListByChapter(chapterID);

        // Only the first section is checked directly. The rest are reached through OnBtnOk, which
        // steps through consecutive ids without checking which chapter they belong to.
        CheckMapGrid(mapsectionList[0].id);
    }

    /// <summary>
    /// 检查可达性！！
    /// </summary>
    /// <param name="sectionID"></param>
    public void CheckMapGrid(int sectionID)
    {
        List<MapGridInfo> gridList = Game.Config.ConfigHelper.GetCellsListBySectID(sectionID);
        MapSectionInfo info = Game.Config.ConfigMgr.Instance.GetMapSectionInfo(sectionID);
        // sid is stored before the empty check. An empty section shows only a tip with no OK
        // dialog, so the chain ends there.
        this.sid = sectionID;
        if (gridList == null || gridList.Count == 0)
        {
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("检查失败!");
            return;
        }

        // If no grid has initial == 1, startID stays 0. CheckCheck then returns at once and the
        // reported reached count is 0.
        int startID = 0;
        foreach (var item in gridList)
        {
            if (item.initial == 1)
            {
                startID = item.id;
                break;
            }
        }
        // This set holds the visited grid ids. Its count is the reached total, so 10 listed grids
        // with 8 reached shows 10 and 8.
        HashSet<int> hashSet = new HashSet<int>() ;
        CheckCheck(startID, hashSet);
        
        string title = string.Format("{0} 检查结果", info.name);
        string message = string.Format("本次应到格子{0}个\n本次实到格子{1}个",gridList.Count,hashSet.Count);
        Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(title, message, OnBtnOk);
    }

    // 迭代
    private void OnBtnOk()
    {
        // Advances to the next numeric id, for example from 1002 to 1003. The chain stops when no
        // config is found for that id.
        sid++;
        if(Game.Config.ConfigMgr.Instance.GetMapSectionInfo(sid) != null)
        {
            this.CheckMapGrid(sid);
        }
    }

    /// <summary>
    /// 检查不可达格子
    /// </summary>
    /// <param name="cid"></param>
    /// <param name="set"></param>
    void CheckCheck(int cid, HashSet<int> set)
    {
        // Id 0 counts as no grid and ends the branch. The visited check lets unlock cycles end
        // instead of recursing forever.
        if(set.Contains(cid) || cid==0)
        {
            return;
        }
        set.Add(cid);
        List<int> unlockList = Game.Config.ConfigHelper.GetUnlockGridCells(cid);
        foreach (int item in unlockList)
        {
            CheckCheck(item, set);
        }
    }

    /// <summary>
    /// 检查关卡重复
    /// </summary>
    /// <param name="chapterID"></param>
    public void CheckLevelRepeat(int chapterID)
    {
        List<MapSectionInfo> mapsectionList = Game.Config.ConfigHelper.GetSectionListByChapter(chapterID);
        // One set covers the whole chapter, so a level id used in two different sections is also
        // reported.
        HashSet<int> levelSet = new HashSet<int>();
        foreach (MapSectionInfo info in mapsectionList)
        {
            int sectionID = info.id;
            List<MapGridInfo> gridList = Game.Config.ConfigHelper.GetCellsListBySectID(sectionID);
            foreach (MapGridInfo gridInfo in gridList)
            {
                List<int> lidList = Game.Config.ConfigHelper.GetCellLevels(gridInfo.id);
                foreach (int lid in lidList)
                {
                    if(levelSet.Contains(lid))
                    {
                        Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, string.Format("{0}格出现关卡错误！", gridInfo.id), null);
                        return;
                    }
                    levelSet.Add(lid);
                }
            }
        }
        Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("wow关卡没有重复！但有没有漏就不知道了~");
    }

    public void CheckPosRepeat(int chapterID)
    {
        List<MapSectionInfo> mapsectionList = Game.Config.ConfigHelper.GetSectionListByChapter(chapterID);
        
        foreach (MapSectionInfo info in mapsectionList)
        {
            // A new set is made for each section, so the same coordinates in different sections
            // are not reported.
            HashSet<Vector2> posSet = new HashSet<Vector2>();
            int sectionID = info.id;
            List<MapGridInfo> gridList = Game.Config.ConfigHelper.GetCellsListBySectID(sectionID);
            foreach (MapGridInfo gridInfo in gridList)
            {
                // Duplicates are detected through Vector2 equality on the two float components.
                Vector2 pos = new Vector2(gridInfo.pos_x, gridInfo.pos_y);
                if(posSet.Contains(pos))
                {
                    Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, string.Format("{0}格出现坐标错误！", gridInfo.id), null);
                    return;
                }
                posSet.Add(pos);
            }
        }
        Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("wow坐标没有重复呢！");
    }
}
