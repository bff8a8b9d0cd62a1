/*
 * Drives the course-planning dialog: it lists the player's available courses, lets the player fill
 * six schedule slots, and sends that schedule to the server. SetData rebuilds the view in a fixed
 * order: it clears the picks, loads the pool, restores the saved picks from PlayerPrefs, refreshes
 * the guide marker and the mode panels, and can start an endless run at once. Picked course ids
 * live in lstCourseIds, and the slot widgets in lstSelected are redrawn from that list after every
 * change. Executing needs six picks and fatigue below the limit, and the server reply opens the
 * execution dialog with the ids, upgraded skills and run mode.
 */
using Game.Config;
using Swift;
using Swift.Lib;
using DraroTia.Business;
using Swift.Server;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlanDlg : MonoBehaviour
{
    Transform tfPool;
    GameObject goItem;
    Toggle tgBase;
    Toggle tgSkill;
    GameObject goInfo;
    Image imgIcon;
    Text txtName;
    Text txtType;
    Transform tfPropList;
    GameObject goPropItem;
    GameObject goGetPanel;
    Button btnJumpMain;
    Button btnJumpCardShop;
    Button btnJumpSkill;
    Transform tfSelected;
    Button btnClear;
    Button btnExecute;
    Text txtCount;
    Button btnSkillInfo;
    Text txtEndlessTip;
    Button btnEndless;
    Button btnClose;

    /// <summary>
    /// Pool entries created by AddItem, in the sorted order of LoadCourseList; FirstGuide treats
    /// the first entry specially.
    /// </summary>
    List<PlanItemDlg> lstItems;
    /// <summary>
    /// Fixed slot widgets found under tfSelected in Awake; their count is how many slots
    /// RefreshSelectedItems can draw.
    /// </summary>
    List<PlanItemDlg> lstSelected;
    /// <summary>
    /// Picked course ids in pick order; PickCourse adds an id each time it is picked, so one course
    /// can fill several slots.
    /// </summary>
    List<int> lstCourseIds;

    /// <summary>
    /// Set while an Execute request is in flight so repeated clicks send one request; cleared by
    /// SetData and by the reply.
    /// </summary>
    bool Executing;
    /// <summary>
    /// Course last shown in the info panel, read by the skill info button.
    /// </summary>
    int CurCid;

    /// <summary>
    /// 0 for a normal run and 1 for an endless run; passed on to PlanExecuteDlg with the reply.
    /// </summary>
    int ExecuteMode;

    /// <summary>
    /// Creates the lists and binds every named control from UICtrlPair; SetData uses these fields,
    /// so it can only work after Awake has run.
    /// </summary>
    void Awake()
    {
        lstItems = new List<PlanItemDlg>();
        lstSelected = new List<PlanItemDlg>();
        lstCourseIds = new List<int>();

        UICtrlPair pair = GetComponent<UICtrlPair>();
        tfPool = pair.GetCtrlComponent<Transform>("tfPool");
        goItem = pair.GetCtrl("goItem");

        tgBase = pair.GetCtrlComponent<Toggle>("BaseTg");
        // Each toggle acts only when it turns on, so the change event that fires when the other
        // toggle turns off is ignored.
        tgBase.onValueChanged.AddListener((ison) =>
        {
            if (ison) SetFilter(0);
        });

        tgSkill = pair.GetCtrlComponent<Toggle>("SkillTg");
        tgSkill.onValueChanged.AddListener((ison) =>
        {
            if (ison) SetFilter(1);
        });

        goInfo = pair.GetCtrl("goInfo");
        imgIcon = pair.GetCtrlComponent<Image>("imgIcon");
        txtName = pair.GetCtrlComponent<Text>("txtName");
        txtType = pair.GetCtrlComponent<Text>("txtType");
        tfPropList = pair.GetCtrlComponent<Transform>("tfPropList");
        goPropItem = pair.GetCtrl("goPropItem");

        tfSelected = pair.GetCtrlComponent<Transform>("tfSelected");
        txtCount = pair.GetCtrlComponent<Text>("txtCount");
        btnClear = pair.GetCtrlComponent<Button>("btnClear");
        btnExecute = pair.GetCtrlComponent<Button>("btnExecute");
        btnClose = pair.GetCtrlComponent<Button>("btnClose");
        btnClear.onClick.AddListener(OnBtnClear);
        btnExecute.onClick.AddListener(OnBtnExecute);
        btnClose.onClick.AddListener(OnBtnClose);

        goGetPanel = pair.GetCtrl("getPanel");
        btnJumpMain = pair.GetCtrlComponent<Button>("btnJumpMain");
        btnJumpMain.onClick.AddListener(OnBtnJumpMain);
        btnJumpCardShop = pair.GetCtrlComponent<Button>("btnJumpCardShop");
        btnJumpCardShop.onClick.AddListener(OnBtnJumpCardShop);
        btnJumpSkill = pair.GetCtrlComponent<Button>("btnJumpSkill");
        btnJumpSkill.onClick.AddListener(OnBtnJumpSkill);

        btnSkillInfo = pair.GetCtrlComponent<Button>("btnSkill");
        btnSkillInfo.onClick.AddListener(OnBtnSkillInfo);

        txtEndlessTip = pair.GetCtrlComponent<Text>("txtEndless");
        btnEndless = pair.GetCtrlComponent<Button>("btnEndless");
        btnEndless.onClick.AddListener(OnBtnEndlessClick);

        // Each slot widget under tfSelected cancels its own pick when clicked; OnItemCancel parses
        // the slot's GameObject name as an index into lstCourseIds, so the children are expected
        // to be named 0, 1, 2 and so on in slot order.
        for (int i = 0; i < tfSelected.childCount; i++)
        {
            PlanItemDlg item = tfSelected.GetChild(i).GetComponent<PlanItemDlg>();
            item.OnItemSelected = OnItemCancel;
            lstSelected.Add(item);
        }

        SetFuncActive();
    }

    /// <summary>
    /// Starts with the skill jump hidden and the endless button locked, then registers callbacks
    /// with SystemUnlockMgr for functions 302 and 1014 that show and unlock them.
    /// </summary>
    private void SetFuncActive()
    {
        btnJumpSkill.gameObject.SetActive(false);
        DlgHelper.LockBtn(btnEndless);
        SystemUnlockMgr.Instance.RegisterFunc(302, OnWugongUnlock);
        SystemUnlockMgr.Instance.RegisterFunc(1014, OnEndlessUnlock);
    }

    private void OnWugongUnlock()
    {
        btnJumpSkill.gameObject.SetActive(true);
    }

    private void OnEndlessUnlock()
    {
        DlgHelper.UnlockBtn(btnEndless);
    }

    /// <summary>
    /// Resets state and rebuilds the dialog each time it is shown. The order matters: OnBtnClear
    /// empties the picks before LoadCourseList rebuilds the pool, AutoPick needs the pool to match
    /// saved ids, and FirstGuide and ShowMode need lstItems filled. With autoExe true, as passed
    /// from PlanEndTipDlg's countdown, the restored picks go straight to an endless run.
    /// </summary>
    public void SetData(bool autoExe = false)
    {
        // Clearing the flag here lets a new request go out even if an earlier reply never arrived.
        Executing = false;
        OnBtnClear();
        LoadCourseList();
        AutoPick();
        FirstGuide();
        ShowMode(lstItems.Count > 0);
        ShowEndlessPlan();

        if (autoExe)
        {
            OnBtnEndlessClick();
        }
    }

    /// <summary>
    /// Builds the pool from the profile's CourseList, whose keys are course ids as strings; entries
    /// with value 0 are skipped. A course shows only inside its age window, age_appear inclusive
    /// and age_disappear exclusive: with appear 6 and disappear 10, ages 6 to 9 show it. The group
    /// filter then keeps one course per group before sorting.
    /// </summary>
    void LoadCourseList()
    {
        lstItems.Clear();
        GameObjectUtil.ClearChildren(tfPool);
        Swift.Lib.Dbase db = PlayerMgr.Instance.Player.Profile.CourseList;
        int cid = 0;
        CourseInfo info = null;

        int age = PlayerMgr.Instance.Player.Profile.Age;
        List<CourseInfo> lst = new List<CourseInfo>();
        foreach (var v in db)
        {
            if ((int)v.Value == 0)
            {
                continue;
            }
            cid = int.Parse(v.Key);
            info = ConfigMgr.Instance.GetCourseInfo(cid);
            if (info.age_appear <= age && age < info.age_disappear)
            {
                lst.Add(info);
            }
        }

        CourseGroupFilter(lst);

        // Sort orders by config sort value, then for skill courses by skill level and progress,
        // then by id.
        lst.Sort(Sort);
        for (int i = 0; i < lst.Count; i++)
        {
            AddItem(lst[i].id);
        }
    }

    /// <summary>
    /// Shows the endless button only from age 10. rest counts runs left out of 15 from
    /// ScheduleTimes, so after 12 runs the tip reads 3. Once function 1014 is active the tip is
    /// cleared and the execute button's scale tween is stopped with its scale reset to one. The
    /// button stays locked until OnEndlessUnlock runs, even while visible.
    /// </summary>
    void ShowEndlessPlan()
    {
        if (PlayerMgr.Instance.Player.Profile.Age >= 10)
        {
            btnEndless.gameObject.SetActive(true);

            int rest = 15 - PlayerMgr.Instance.Player.StatisticProfile.ScheduleTimes;
            if (FuncActivateMgr.Instance.CheckFuncActive(1014, false))
            {
                txtEndlessTip.text = string.Empty;
                btnExecute.GetComponent<TweenScale>().enabled = false;
                btnExecute.transform.localScale = Vector3.one;
            }
            else
            {
                txtEndlessTip.text = string.Format(LanguageMgr.Instance.GetText("PLANDLG_172", "再练功{0}轮，可开启<color=#CEFBDE>【连续练功】</color>功能"), rest);
            }
        }
        else
        {
            txtEndlessTip.text = string.Empty;
            btnEndless.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps only the highest id in each group, e.g. ids 101 and 103 in group 2 plus 205 in group 4
    /// leave 103 and 205. The list is refilled in place in dictionary order, which is not a defined
    /// order, so LoadCourseList sorts afterwards.
    /// </summary>
    void CourseGroupFilter(List<CourseInfo> lst)
    {
        if (lst == null || lst.Count == 0)
        {
            return;
        }

        Dictionary<int, CourseInfo> dict = new Dictionary<int, CourseInfo>();
        CourseInfo v;
        for (int i = 0; i < lst.Count; i++)
        {
            v = lst[i];
            if (!dict.ContainsKey(v.group))
            {
                dict.Add(v.group, v);
            }
            else
            {
                if (v.id > dict[v.group].id)
                {
                    dict[v.group] = v;
                }
            }
        }
        lst.Clear();
        foreach (var v1 in dict.Values)
        {
            lst.Add(v1);
        }
    }

    /// <summary>
    /// Comparer for List.Sort: lower sort values come first. For a skill course with equal sort,
    /// the higher skill level comes first, then the skill closer to its next level as the fraction
    /// Exp over Info.exp, so 80/100 comes before 30/100, then the lower id. Other courses fall back
    /// straight to the id.
    /// </summary>
    int Sort(CourseInfo a, CourseInfo b)
    {
        int comp = 0;
        if (a.category == CourseCataDefine.Skill)
        {
            comp = a.sort.CompareTo(b.sort);
            if (comp == 0)
            {
                var sk1 = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(a.para);
                var sk2 = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(b.para);
                comp = sk2.level.CompareTo(sk1.level);
                if (comp == 0)
                {
                    // Multiplying by 1f forces float division; with integers, any skill below its
                    // exp threshold would give 0 and every tie would fall through to the id.
                    comp = (sk2.Exp * 1f / sk2.Info.exp).CompareTo((sk1.Exp * 1f / sk1.Info.exp));
                    if (comp == 0)
                    {
                        comp = a.id.CompareTo(b.id);
                    }
                }
            }
        }
        else
        {
            comp = a.sort.CompareTo(b.sort);
            if (comp == 0)
            {
                comp = a.id.CompareTo(b.id);
            }
        }

        return comp;
    }

    /// <summary>
    /// With at least one course the info panel shows; with none, the get panel shows instead, and
    /// each jump button appears only if function 4 or 2 is active.
    /// </summary>
    void ShowMode(bool hasCourse)
    {
        if (hasCourse)
        {
            goInfo.SetActive(true);
            goGetPanel.SetActive(false);
        }
        else
        {
            goInfo.SetActive(false);
            goGetPanel.SetActive(true);
            btnJumpMain.gameObject.SetActive(FuncActivateMgr.Instance.CheckFuncActive(4, false));
            btnJumpCardShop.gameObject.SetActive(FuncActivateMgr.Instance.CheckFuncActive(2, false));
        }
    }

    /// <summary>
    /// Clones the item template under tfPool; pool items pick a course when clicked, while slot
    /// items cancel one. SetData gets false here and true for the slots in RefreshSelectedItems.
    /// </summary>
    void AddItem(int cid)
    {
        GameObject goItem1 = GameObjectUtil.CreateItem(goItem, tfPool);
        if (goItem1 != null)
        {
            PlanItemDlg p = goItem1.GetComponent<PlanItemDlg>();
            p.OnItemSelected = OnItemPick;
            p.SetData(cid, false);
            p.SetUsed(cid);
            lstItems.Add(p);
        }
    }

    /// <summary>
    /// Restores the picks that SavePick stored under the PlayerPrefs key course, a comma-separated
    /// id list such as 12,12,15. Saved order is kept, ids no longer in the pool are skipped, and
    /// PickCourse stops adding at six. The picks are silent, so the info panel and the pool
    /// highlight stay as they are.
    /// </summary>
    void AutoPick()
    {
        string str = PlayerPrefs.GetString("course");
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        List<int> lstIds = ConfigHelper.SplitToIntList(str, ',');
        for (int i = 0; i < lstIds.Count; i++)
        {
            for (int j = 0; j < lstItems.Count; j++)
            {
                if (lstItems[j].Cid == lstIds[i])
                {
                    PickCourse(lstItems[j], true);
                }
            }
        }
    }

    /// <summary>
    /// Joins lstCourseIds with commas, e.g. [3,7,7] becomes 3,7,7, and stores it under course; an
    /// empty list stores an empty string, which AutoPick treats as nothing saved.
    /// </summary>
    void SavePick()
    {
        string str = string.Empty;
        for (int i = 0; i < lstCourseIds.Count; i++)
        {
            if (i == 0)
            {
                str = lstCourseIds[i].ToString();
            }
            else
            {
                str = str + "," + lstCourseIds[i].ToString();
            }
        }
        PlayerPrefs.SetString("course", str);
    }

    void SetFilter(int filter)
    {
    }

    void OnItemPick(PlanItemDlg item)
    {
        PickCourse(item);
    }

    /// <summary>
    /// 选中功课
    /// </summary>
    /// <param name="item"></param>
    /// <param name="silence">静默操作，不刷新其它UI</param>
    void PickCourse(PlanItemDlg item, bool silence = false)
    {
        // At six picks the tip shows and nothing is added, but the info panel still updates and
        // FirstGuide still runs.
        if (lstCourseIds.Count >= 6)
        {
            MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("PLANDLG_317", "已经添加了6个练功安排！"));
        }
        else
        {
            lstCourseIds.Add(item.Cid);
            RefreshSelectedItems();
        }

        if (!silence)
        {
            ShowCourseInfo(item.Cid);
            SetSelectState(item.Cid);
        }

        // Refreshes the first-item guide marker, which is hidden once six courses are picked.
        FirstGuide();
    }

    /// <summary>
    /// Fills the info panel for one course and records it as CurCid. Skill courses show level, max
    /// level and exp still needed (level 3 with 40 of 100 exp shows 60), take rewards for the
    /// current level and color the name by the skill's rank. Other courses show the category name
    /// and level-1 rewards. Type 24 rewards get the profile's SkillExpAdd added, and positive
    /// fatigue adds a red line under bonus type 100.
    /// </summary>
    void ShowCourseInfo(int cid)
    {
        CurCid = cid;
        CourseInfo c = ConfigMgr.Instance.GetCourseInfo(cid);
        int rewardId = 0;
        // Hidden first and shown again only when the skill is found.
        btnSkillInfo.gameObject.SetActive(false);
        if (c.category == CourseCataDefine.Skill)
        {
            var sk = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(c.para);
            if (sk == null)
            {
                txtType.text = LanguageMgr.Instance.GetText("PLANDLG_353", "找不到技能信息");
            }
            else
            {
                btnSkillInfo.gameObject.SetActive(true);
                int max = ConfigHelper.GetSkillMaxLevel(sk.GetSkillID(0));
                txtType.text = string.Format(LanguageMgr.Instance.GetText("PLANDLG_347", "{0}级 / {1}级\n（升级还需经验<color=red>{2}</color>）"), sk.level, max, sk.Info.exp - sk.Exp);
                rewardId = ConfigHelper.GetCourseReward(c.id, sk.level);
                RankInfo ri = ConfigMgr.Instance.GetRankInfo(sk.Info.rank);
                txtName.text = string.Format("<color=#{0}>{1}</color>", ri.color, c.name);
            }
        }
        else
        {
            txtType.text = CourseCataDefine.GetName(c.category);
            rewardId = ConfigHelper.GetCourseReward(c.id, 1);
            txtName.text = c.name;
        }

        GameObjectUtil.ClearChildren(tfPropList);
        // With reward id 0 nothing is listed, not even the fatigue line.
        if (rewardId == 0)
        {
            return;
        }
        List<RewardInfo> lst = ConfigHelper.GetRewardList(rewardId);
        if (lst.Count > 0)
        {
            RewardInfo ri = null;
            int add = 0;
            for (int i = 0; i < lst.Count; i++)
            {
                ri = lst[i];
                add = ri.reward_count;
                if (ri.reward_type == 24)
                {
                    add += PlayerMgr.Instance.Player.Profile.SkillExpAdd;
                }
                GameObject goItem1 = GameObjectUtil.CreateItem(goPropItem, tfPropList);
                if (goItem1 != null)
                {
                    goItem1.GetComponent<Text>().text = string.Format("{0} <color=#cefbde>+{1}</color>", BonusType.GetBonusName(ri.reward_type), add);
                }
            }
        }

        if (c.add_fatigue > 0)
        {
            GameObject goItem1 = GameObjectUtil.CreateItem(goPropItem, tfPropList);
            if (goItem1 != null)
            {
                goItem1.GetComponent<Text>().text = string.Format("{0} <color=red>+{1}</color>", BonusType.GetBonusName(100), c.add_fatigue);
            }
        }
    }

    void ClearCourseInfo()
    {
        txtName.text = string.Empty;
        txtType.text = string.Empty;
        btnSkillInfo.gameObject.SetActive(false);
        GameObjectUtil.ClearChildren(tfPropList);
    }

    /// <summary>
    /// Passes the shown course id to every pool item's SetSelected.
    /// </summary>
    void SetSelectState(int cid)
    {
        for (int i = 0; i < lstItems.Count; i++)
        {
            lstItems[i].SetSelected(cid);
        }
    }

    /// <summary>
    /// Removes the pick at the slot's index, parsed from the slot's GameObject name, and redraws;
    /// later picks shift down, so picks [5,8,9] with slot 1 cancelled become [5,9]. Clicks on empty
    /// slots are ignored.
    /// </summary>
    void OnItemCancel(PlanItemDlg item)
    {
        if (item.IsEmpty)
        {
            return;
        }
        int index = int.Parse(item.gameObject.name);
        lstCourseIds.RemoveAt(index);
        RefreshSelectedItems();
    }

    /// <summary>
    /// Redraws every slot from lstCourseIds: slot i shows the i-th pick and slots past the end get
    /// id 0. The counter reads e.g. (4/6), and execute is enabled only at six.
    /// </summary>
    void RefreshSelectedItems()
    {
        txtCount.text = string.Format("({0}/6)", lstCourseIds.Count);
        for (int i = 0; i < lstSelected.Count; i++)
        {
            if (i < lstCourseIds.Count)
            {
                lstSelected[i].SetData(lstCourseIds[i], true);
            }
            else
            {
                lstSelected[i].SetData(0, true);
            }
        }

        SetExecuteEnable(lstCourseIds.Count == 6);
    }

    /// <summary>
    /// Toggles interactivity and tints the button label and the counter alike: RGB 255,247,115 when
    /// ready, white otherwise. The scale tween is reset to its beginning before it is enabled or
    /// disabled.
    /// </summary>
    void SetExecuteEnable(bool enable)
    {
        btnExecute.interactable = enable;
        var txtBtn = btnExecute.transform.Find("Text").GetComponent<Text>();
        if (enable)
        {
            txtBtn.color = new Color(1, 247f / 255, 115f / 255, 1);
        }
        else
        {
            txtBtn.color = Color.white;
        }

        txtCount.color = txtBtn.color;

        var ts = btnExecute.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.enabled = enable;
    }

    /// <summary>
    /// When the top pool course has id 1 and no schedule has run yet, a red point from config 3071
    /// marks that item, offset by the config's dev_x and dev_y, until six picks are made.
    /// </summary>
    void FirstGuide()
    {
        if (lstItems.Count == 0)
        {
            return;
        }
        if (lstItems[0].Cid == 1)
        {
            if (PlayerMgr.Instance.Player.StatisticProfile.ScheduleTimes == 0)
            {
                RedPointInfo info = ConfigMgr.Instance.GetRedPointInfo(3071);
                RedPointHelper.Instance.SetRedPointActive(lstItems[0].transform, lstCourseIds.Count < 6, new Vector2(info.dev_x, info.dev_y));
            }
        }
    }

    #region Button Callbacks

    /// <summary>
    /// Empties the picks, redraws the slots, disables execute through RefreshSelectedItems and
    /// clears the info panel.
    /// </summary>
    void OnBtnClear()
    {
        lstCourseIds.Clear();
        RefreshSelectedItems();
        ClearCourseInfo();
    }

    void OnBtnExecute()
    {
        ExecuteMode = 0;
        OnExecute();
    }

    /// <summary>
    /// Returns without executing unless function 1014 is active; otherwise runs in mode 1 with the
    /// current picks.
    /// </summary>
    void OnBtnEndlessClick()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1014, true))
        {
            return;
        }
        ExecuteMode = 1;
        OnExecute();
    }

    /// <summary>
    /// Checks the six-pick rule, then the fatigue limit, then the in-flight flag before sending.
    /// Fatigue at or over the phase's fatigue_limit plus FatigueLimitAdd opens PlanUseDrugDlg
    /// instead: with limit 100 and add 20, fatigue 120 blocks and 119 passes. Picks are saved for
    /// AutoPick only from age 10, and the request carries the ids under cidlist with
    /// OnExecuteReturn as the callback.
    /// </summary>
    private void OnExecute()
    {
        if (lstCourseIds.Count < 6)
        {
            MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("PLANDLG_480", "练功安排数量不足！"));
            return;
        }
        var p = PlayerMgr.Instance.Player;
        var pi = ConfigMgr.Instance.GetPhaseInfo(p.Profile.Phase);
        if (p.Profile.Fatigue >= (pi.fatigue_limit + p.Profile.FatigueLimitAdd))
        {
            var dlg = DlgMgr.Instance.ShowDlg("PlanUseDrugDlg", DlgGroup.Middle);
            if (dlg != null)
            {
                dlg.GetComponent<DlgPlanUseDrug>().SetData(null);
            }
            return;
        }

        // The flag is checked after the tips, so a blocked attempt never sets it.
        if (Executing)
        {
            return;
        }
        Executing = true;
        if (PlayerMgr.Instance.Player.Profile.Age >= 10)
        {
            SavePick();
        }
        Dbase db = new Dbase();
        db.Add("cidlist", lstCourseIds);
        GameSession.Instance.SendAsyn((int)MapiType.Execute, db, OnExecuteReturn, true, 4000L, false);
    }

    /// <summary>
    /// Clears the flag first so a failed call can be retried. On success the dialog closes and
    /// PlanExecuteDlg gets lstCourseIds, the upgraded skills read from key sk and ExecuteMode; on
    /// failure the reply's description is shown.
    /// </summary>
    void OnExecuteReturn(Dbase db)
    {
        Executing = false;
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            OnBtnClose();
            var dlg = DlgMgr.Instance.ShowDlg("PlanExecuteDlg", DlgGroup.Middle);
            List<int> lstupgrade = db.QueryList<int>("sk");
            dlg.GetComponent<PlanExecuteDlg>().SetData(lstCourseIds, lstupgrade, ExecuteMode);
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    /// <summary>
    /// Get-panel shortcuts; each hands JumpMgr a route string.
    /// </summary>
    void OnBtnJumpMain()
    {
        JumpMgr.Instance.JumpTo("0&4", true);
    }

    void OnBtnJumpCardShop()
    {
        JumpMgr.Instance.JumpTo("0&2&202", true);
    }

    void OnBtnJumpSkill()
    {
        JumpMgr.Instance.JumpTo("0&3&302", true);
    }

    /// <summary>
    /// Uses CurCid from the last ShowCourseInfo and returns quietly if the course or its skill is
    /// missing or the course is not a skill course.
    /// </summary>
    void OnBtnSkillInfo()
    {
        CourseInfo info = ConfigMgr.Instance.GetCourseInfo(CurCid);
        if (info == null)
        {
            return;
        }
        if (info.category == CourseCataDefine.Skill)
        {
            var sk = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(info.para);
            if (sk == null)
            {
                return;
            }
            DlgSkillInfo dlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle).GetComponent<DlgSkillInfo>();
            if (dlg != null)
            {
                dlg.SetData_ID(sk.GetSkillID(0), 0, false);
            }
        }
    }

    /// <summary>
    /// Only hides the dialog; picks and pool stay until the next SetData rebuilds them.
    /// </summary>
    void OnBtnClose()
    {
        gameObject.SetActive(false);
    }
    #endregion
}
