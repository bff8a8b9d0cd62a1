/*
 * Shows or hides UI objects by the player's age and progress values, and answers whether a
 * configured feature is unlocked. Callers register GameObjects with an age threshold or a cell id.
 * Each object is shown or hidden at once, then kept in a dictionary that the profile listeners set
 * up in Init revisit when "age" or "cls" changes. CheckFuncActive looks up the feature's unlock
 * condition in config and reads its state from the player's grow profile, with fixed fallbacks for
 * some sub-feature ids. Init has to run after PlayerMgr.Instance.Player exists and before any
 * Register call, because it creates the dictionaries.
 */
using DraroTia;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FuncActivateMgr
{
    public static FuncActivateMgr Instance = new FuncActivateMgr();

    /// <summary>
    /// Age thresholds in the same units as Profile.Age; in this class only Age_Sign, Age_YingSheng,
    /// Age_Neili, Age_EndlessPlan and Age_Plan are read, as keys of the tip list.
    /// </summary>
    public const int Age_Plan = 0;
    public const int Age_Learn = 4;
    public const int Age_Expect = 0;
    public const int Age_Bishi = 10;
    public const int Age_Pack = 5;
    public const int Age_MainStage = 10;
    public const int Age_Hero = 7;
    public const int Age_Neili = 11;
    public const int Age_Skill = 10;
    public const int Age_Gongfa = 13;
    public const int Age_Tower = 14;
    public const int Age_YingSheng = 15;
    public const int Age_AFK = 15;
    public const int Age_Chat = 18;
    public const int Age_Gift = 10;
    public const int Age_Trial = 16;
    public const int Age_Sign = 16;
    /// <summary>
    /// Stage, cell and tower ids kept next to the ages; none of them is read inside this class.
    /// </summary>
    public const int Stage_Tower = 261;
    public const int Stage_Trial = 10020;
    public const int Cell_Shop = 102036;
    public const int Stage_PVP = 1085;
    public const int Tower_AutoBat = 10010;
    public const int Age_EndlessPlan = 10;

    public System.Action OnFuncActivated;

    /// <summary>
    /// Localized tips, fetched from LanguageMgr once when the class is first used, so LanguageMgr
    /// must be usable by then and a later language switch leaves these strings unchanged.
    /// </summary>
    public static string Tip_Plan = LanguageMgr.Instance.GetText("FUNCACTIVATEMGR_58", "十岁开启永无止境的自动练功");
    public static string Tip_Neili = LanguageMgr.Instance.GetText("FUNCACTIVATEMGR_60", "十一岁开启『内力』");
    public static string Tip_Gongfa = LanguageMgr.Instance.GetText("FUNCACTIVATEMGR_62", "十三岁开启『心法』");
    public static string Tip_YingSheng = LanguageMgr.Instance.GetText("FUNCACTIVATEMGR_64", "十五岁开启『集市』");
    public static string Tip_Sign = LanguageMgr.Instance.GetText("FUNCACTIVATEMGR_66", "十六岁开启『签到』");
    public static string Tip_Gift = LanguageMgr.Instance.GetText("FUNCACTIVATEMGR_68", "十岁开启『任务』");
    public static string Tip_MainStage = LanguageMgr.Instance.GetText("FUNCACTIVATEMGR_70", "十岁开启『闯荡江湖』");
    public static string Tip_StageTower = LanguageMgr.Instance.GetText("FUNCACTIVATEMGR_72", "闯荡江湖通过<color=#FF696B>关卡2-11</color>开启拜山踢馆");
    public static string Tip_Trial = LanguageMgr.Instance.GetText("FUNCACTIVATEMGR_74", "拜山踢馆通过<color=#FF696B>20层</color>开启武动乾坤");
    public static string Tip_AFK = LanguageMgr.Instance.GetText("FUNCACTIVATEMGR_76", "十五岁开启『收取供奉』");


    /// <summary>
    /// Registered objects mapped to the minimum age at which each is shown.
    /// </summary>
    private Dictionary<GameObject, int> DicCheck;
    /// <summary>
    /// Registered objects mapped to a cell id; an entry can be dropped once OnCellChangedFunc has
    /// activated its object.
    /// </summary>
    private Dictionary<GameObject, int> DicCheckCells;

    /// <summary>
    /// Pairs of age threshold and tip, kept in descending age order so GetFuncTip can stop at the
    /// first match.
    /// </summary>
    private List<KeyValuePair<int, string>> LstFuncTip;



    /// <summary>
    /// Inserts or overwrites, so registering the same object again replaces its earlier value
    /// instead of throwing on a duplicate key.
    /// </summary>
    private void AddToDic(GameObject obj, int para, Dictionary<GameObject, int> dic)
    {
        if (!dic.ContainsKey(obj))
        {
            dic.Add(obj, para);
            return;
        }

        dic[obj] = para;
    }

    public void Init()
    {
        // Created here rather than at declaration, so RegisterFunc or RegisterFuncCells called
        // before Init fail on a null dictionary.
        DicCheck = new Dictionary<GameObject, int>();
        DicCheckCells = new Dictionary<GameObject, int>();
        // Both listeners hang off the current Player.Profile, which is why Init must follow player
        // creation.
        PlayerMgr.Instance.Player.Profile.AddListener("age", OnAgeChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("cls", OnCellChangedFunc);

        // Each entry pairs a threshold with the tip for the next feature to unlock: the tip is
        // empty from 16, Tip_Sign from 15, Tip_Gongfa from 11, Tip_Neili from 10 and Tip_Plan from
        // 0.
        LstFuncTip = new List<KeyValuePair<int, string>>();
        LstFuncTip.Add(new KeyValuePair<int, string>(Age_Sign, string.Empty));
        LstFuncTip.Add(new KeyValuePair<int, string>(Age_YingSheng, Tip_Sign));
        LstFuncTip.Add(new KeyValuePair<int, string>(Age_Neili, Tip_Gongfa));
        LstFuncTip.Add(new KeyValuePair<int, string>(Age_EndlessPlan, Tip_Neili));
        LstFuncTip.Add(new KeyValuePair<int, string>(Age_Plan, Tip_Plan));
    }

    /// <summary>
    /// Runs when the "cls" profile value changes; both snapshots are cast to Dbase and read by cell
    /// id as a string key.
    /// </summary>
    private void OnCellChangedFunc(object oldval, object newval)
    {
        if (DicCheckCells.Count == 0)
            return;

        Dbase oldVal = (Dbase)oldval;
        Dbase newVal = (Dbase)newval;

        int id;
        GameObject replaceKey = null;

        foreach (KeyValuePair<GameObject, int> kv in DicCheckCells)
        {
            id = kv.Value;
            // Destroyed Unity objects compare equal to null and are skipped, but their entries
            // stay in the dictionary.
            if (kv.Key == null)
                continue;

            // An object is revealed when its cell value goes from above zero to zero. For example,
            // old 1 and new 0 activates it, while old 0 and new 0 does not.
            if (oldVal.QueryInt(id.ToString()) > 0 && newVal.QueryInt(id.ToString()) == 0)
            {
                kv.Key.SetActive(true);
                replaceKey = kv.Key;
            }
        }

        // Removal waits until after the loop because changing a Dictionary during foreach throws.
        // Only the last matched object is removed, so others activated in the same pass stay
        // registered and are checked again on the next change.
        if (replaceKey != null)
            DicCheckCells.Remove(replaceKey);
    }
    
    /// <summary>
    /// Stores the object under a cell id and sets its first visibility from
    /// bnCommonHelper.CheckCellPassed; later reveals come only from OnCellChangedFunc.
    /// </summary>
    public void RegisterFuncCells(GameObject obj, int cid)
    {
        if (obj == null)
            return;
        AddToDic(obj, cid, DicCheckCells);
        obj.SetActive(bnCommonHelper.CheckCellPassed(PlayerMgr.Instance.Player, cid));
    }

    /// <summary>
    /// Ignores the passed values and re-reads Profile.Age, then shows or hides every live
    /// registered object. These entries are never removed, so a lower age can hide them again.
    /// </summary>
    private void OnAgeChanged(object oldval, object newval)
    {
        foreach (KeyValuePair<GameObject, int> kv in DicCheck)
        {
            if (kv.Key != null)
                kv.Key.SetActive(PlayerMgr.Instance.Player.Profile.Age >= kv.Value);
        }
    }

    /// <summary>
    /// Shows the object at once when the age reaches the threshold (threshold 11 with age 10 hides
    /// it) and keeps it in DicCheck for later age changes.
    /// </summary>
    public void RegisterFunc(GameObject obj, int age)
    {
        if (obj == null)
            return;
        obj.SetActive(PlayerMgr.Instance.Player.Profile.Age >= age);
        AddToDic(obj, age, DicCheck);
    }

    /// <summary>
    /// Returns the tip of the first threshold not above the given age. For example, age 12 fails 16
    /// and 15, then matches 11 and yields Tip_Gongfa. A negative age matches nothing and gets an
    /// empty string.
    /// </summary>
    public string GetFuncTip(int age)
    {
        for (int i = 0; i < LstFuncTip.Count; i++)
        {
            if (age >= LstFuncTip[i].Key)
                return LstFuncTip[i].Value;
        }

        return string.Empty;
    }

    public bool CheckFuncActive(int dlgID, bool showTip = false)
    {
        PlayerData player = PlayerMgr.Instance.Player;
        int age = player.Profile.Age;
        Dbase cells = player.Profile.Cells;
        Dbase sections = player.Profile.Sections;

        // 获取配置
        Game.Config.SystemUnlockInfo info = Game.Config.ConfigMgr.Instance.GetSystemUnlockInfo(dlgID);
        bool active = false;
        // With a config row, only its first condition counts, and the feature is active only while
        // the grow profile reports state 1 for it. A row without a first condition means the
        // feature is locked.
        if (info != null)
        {
            Game.Config.CondInfo cond = Game.Config.ConfigHelper.GetFirstCondition(info.condition);
            if (cond == null)
                return false;

            active = player.GrowProfile.GetCondState(cond.id) == 1;
            if(showTip && !active)
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(cond.desc);
        }
        else
        {
            // Without a config row, the listed sub-ids defer to their parent id with the same
            // showTip, so 202 is answered by CheckFuncActive(2). Any other unconfigured id counts
            // as unlocked.
            switch (dlgID)
            {
                case 201:
                case 202:
                case 203:
                    active = CheckFuncActive(2, showTip);
                    break;
                case 501:
                case 502:
                case 503:
                    active = CheckFuncActive(5, showTip);
                    break;
                case 30501:
                case 30502:
                    active = CheckFuncActive(305, showTip);
                    break;
                default:
                    active = true;
                    break;
            }
        }

        return active;
    }
}
