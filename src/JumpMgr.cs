/*
 * Sends the UI to a screen by walking a path of DlgID values and running the action registered for
 * each one. JumpTo splits a DlgRoute string on '&' and runs the actions in order. It stops at an
 * unregistered ID, or when the route's last ID is not active. JumpToGrid uses it to open the map
 * centred on a grid.
 */
using System.Collections.Generic;
using Game.Config;
using UnityEngine;
using Swift;
using System;
using System.Linq;
using UnityEngine.UI;

public class JumpMgr
{
    public static JumpMgr Instance = new JumpMgr();

    private Dictionary<int, Action> jumpDic = new Dictionary<int, Action>();

    public void JumpTo(string destination, bool showTip = true)
    {
        List<int> route = ConfigHelper.SplitToIntList(destination, '&');
        foreach (var d in route)
        {
            if (!FuncActivateMgr.Instance.CheckFuncActive(route.LastOrDefault(), showTip))
            {
                break;
            }

            if (jumpDic.ContainsKey(d))
            {
                jumpDic[d]?.Invoke();
            }
            else
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("JUMPMGR_26", "界面不存在或路径错误！"));
                break;
            }
        }
    }

    public void JumpToGrid(int gridID)
    {
        if (!jumpDic.ContainsKey(DlgID.DlgMap))
        {
            return;
        }

        JumpTo(DlgRoute.DlgBishi);
        MapGridInfo gInfo = ConfigMgr.Instance.GetMapGridInfo(gridID);
        MapDlg mapDlg = DlgMgr.Instance.ShowDlg("MapDlg", DlgGroup.Bottom).GetComponent<MapDlg>();
        if (mapDlg != null)
        {
            mapDlg.SetData(2, gInfo.section_id);
            mapDlg.PlaceToCenter(gridID);
        }
    }


    public void Register(int destination, Action JumpAct)
    {
        // The first registration for an ID is kept; later ones are ignored.
        if (jumpDic.ContainsKey(destination))
        {
            return;
        }
        jumpDic.Add(destination, JumpAct);
    }
}
