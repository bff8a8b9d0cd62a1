/*
 * Static UI helpers that format second counts as clock text or localized hour-minute text, open a
 * main-line stage through the map grid containing it, and recolor button labels while toggling
 * their lock marker.
 */
using UnityEngine.UI;
using Game;
using Swift.Lib;
using Swift.Lib;
using Game.Config;
using DraroTia;
using Swift;

using UnityEngine;

public class DlgHelper
{
    ///<summary>
    ///转换时分秒
    ///</summary>
    public static string GetTimeDesc(long time)
    {
        // Hours do not wrap at 24: 3725 gives "01:02:05" and 90000 gives "25:00:00". GetTimeDescHM
        // drops the seconds.
        long hour = time / 3600;
        long min = (time - hour * 3600) / 60;
        long sec = (time - hour * 3600) % 60;
        return string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);
    }

    public static string GetTimeDescHM(long time)
    {
        long hour = time / 3600;
        long min = (time - hour * 3600) / 60;
        return string.Format("{0:00}:{1:00}", hour, min);
    }

    public static string GetTimeDescHM_CN(long time)
    {
        int hour = (int)(time / 3600);
        int min = (int)((time - hour * 3600) / 60);
        // For example, 3725 gives 1 hour and 2 minutes in the localized two-part text. Under an
        // hour only the minute text is used, so 59 seconds shows 0 minutes.
        if (hour > 0)
        {
            return string.Format(LanguageMgr.Instance.GetText("DLGHELPER_36","{0}小时{1}分钟"), hour, min);
        }
        else
        {
            return string.Format(LanguageMgr.Instance.GetText("DLGHELPER_38", "{0}分钟"), min);
        }
    }

    /// <summary>
    /// Opens a main-line stage as its map grid does, with the grid whose levels hold the stage.
    /// </summary>
    public static void EnterMainLevel(StageInfo info, bool skip = false)
    {
        int cid = 0;
        // Every grid is checked, and the last one whose levels contain the stage wins. With no
        // match, the grid id passed on stays 0.
        foreach (MapGridInfo grid in ConfigMgr.Instance.GetMapGridInfos().Values)
        {
            if (ConfigHelper.GetCellLevels(grid.id).Contains(info.id))
            {
                cid = grid.id;
            }
        }
        ExploreMgr.Instance.MainLineLevel(cid, info.id, skip);
    }

    public static void ChangeColor(Graphic obj, string strCol)
    {
        // Empty or null input leaves the color unchanged. Otherwise '#' is added when missing, so
        // both hex forms parse.
        if (string.IsNullOrEmpty(strCol))
        {
            return;
        }

        Color col = new Color();
        ColorUtility.TryParseHtmlString(strCol[0] == '#' ? strCol : "#" + strCol,out col);
        obj.color = col;
    }

    public static void LockBtn(Button btn)
    {
        // Locking keeps the button visible, shows its optional "lock" child and recolors the first
        // Text under it. UnlockBtn mirrors this with the other tint.
        btn.gameObject.SetActive(true);

        Transform trans = btn.transform.Find("lock");
        if (trans != null)
        {
            trans.gameObject.SetActive(true);
        }
        ChangeColor(btn.GetComponentInChildren<Text>(), "9e9e9e");
    }

    public static void UnlockBtn(Button btn)
    {
        btn.gameObject.SetActive(true);

        Transform trans = btn.transform.Find("lock");
        if (trans != null)
        {
            trans.gameObject.SetActive(false);
        }
        ChangeColor(btn.GetComponentInChildren<Text>(), "fff773");
    }
}
