/*
 * Lets the player pick one of their skills for a slot. SetData_Hero or SetData_Normal records the
 * slot index, callback and sort mode, shows the skill now in the slot, and rebuilds the list from
 * the player's skill manager. LoadSkillList drops private and excluded gids, sorts the rest and
 * clones one DlgSelectSkill_Item per skill. FilterList then only changes row visibility by
 * category, based on the filter toggles. Awake must run before either SetData call, since it
 * resolves every control and wires the toggles. Picking a row hides the dialog and reports the
 * slot index and the skill's Token through the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Game.Config;
using DraroTia.Business;
using DraroTia;
using System;

public class DlgSelectSkill : MonoBehaviour
{
    Text txtName;
    Text txtType;
    Text txtUnarm;
    SkillItemCtrl icon;
    Button btnClose;
    GameObject goItem;
    Transform tfContainer;
    Text txtEmptyHint;
    GameObject goFilter;

    /// <summary>
    /// One toggle per child of goFilter, in child order; FilterList works from their positions, so
    /// the child order decides which category each toggle selects.
    /// </summary>
    List<Toggle> lstFilters;
    /// <summary>
    /// Rows built by the last LoadSkillList call; cleared and refilled each time, and the only rows
    /// FilterList shows or hides.
    /// </summary>
    List<DlgSelectSkill_Item> lstItems;

    int gid;
    int index;
    /// <summary>
    /// When true, rows of equipped skills show the replace panel instead of the wear button.
    /// </summary>
    bool showOwner;
    /// <summary>
    /// Level-0 skill id of the preceding skill, or 0 when that skill isn't owned; rows show a
    /// trigger rate only when this is above 0.
    /// </summary>
    int preSkillID;

    /// <summary>
    /// Read by the sort in LoadSkillList: 1 puts equipped skills first and then higher rank; any
    /// other value sorts by category and then higher rank.
    /// </summary>
    int SortMode;//0：品阶，1：已装备

    /// <summary>
    /// Receives the slot index and the chosen skill's Token; when null, a selection just closes the
    /// dialog.
    /// </summary>
    Action<int, string> OnSelectEvent;

    // Use this for initialization
    void Awake()
    {
        lstItems = new List<DlgSelectSkill_Item>();

        UICtrlPair pair = GetComponent<UICtrlPair>();

        txtName = pair.GetCtrlComponent<Text>("name");
        txtType = pair.GetCtrlComponent<Text>("type");
        txtUnarm = pair.GetCtrlComponent<Text>("unarm");

        icon = pair.GetCtrlComponent<SkillItemCtrl>("icon");

        btnClose = pair.GetCtrlComponent<Button>("btnclose");
        btnClose.onClick.AddListener(OnBtnClose);

        goItem = pair.GetCtrl("item");
        // The template row stays hidden so that only the clones made by AddListItem appear.
        goItem.SetActive(false);
        tfContainer = pair.GetCtrlComponent<Transform>("container");

        txtEmptyHint = pair.GetCtrlComponent<Text>("txtemptyhint");

        goFilter = pair.GetCtrl("gofilter");
        lstFilters = new List<Toggle>();
        Toggle t = null;
        for (int i = 0; i < goFilter.transform.childCount; i++)
        {
            // Every child must carry a Toggle, or AddListener throws here.
            t = goFilter.transform.GetChild(i).GetComponent<Toggle>();
            t.onValueChanged.AddListener(OnFilterChange);
            lstFilters.Add(t);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Prepares the dialog for a hero slot, with equipped skills first and owner markers shown. pre
    /// is the gid of the preceding skill, skillgid the gid now in the slot (0 or less for an empty
    /// slot), and gidFilter the gids to leave out.
    /// </summary>
    public void SetData_Hero(int Cata, int pre, int skillindex, int skillgid, List<int> gidFilter, Action<int, string> selectedEvent)
    {
        gid = skillgid;
        index = skillindex;
        OnSelectEvent = selectedEvent;

        showOwner = true;
        SortMode = 1;

        // GetSkill_gid gives null for a gid the player doesn't own, which is why preSkillID falls
        // back to 0.
        Skill pSk = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(pre);
        if (pSk != null)
        {
            preSkillID = pSk.GetSkillID(0);
        }
        else
        {
            preSkillID = 0;
        }
        

        //设置当前选择的武功
        if (gid > 0)
        {
            // A filled slot shows its name, category and icon; an empty slot shows only the
            // unarmed text.
            txtName.gameObject.SetActive(true);
            icon.gameObject.SetActive(true);
            txtUnarm.gameObject.SetActive(false);

            SkillInfo sInfo = ConfigHelper.GetSkillGroupInfo(gid);
            RankInfo rank = ConfigMgr.Instance.GetRankInfo(sInfo.rank);
            // rank.color is inserted as a hex code inside a rich-text color tag.
            txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, sInfo.name);
            txtType.text = SkillCategoryDefine.GetName(sInfo.category);
            Skill sk = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(gid);
            if (sk != null)
            {
                // Only an owned skill gets a click handler that opens DlgSkillInfo; the template
                // icon for an unowned gid gets no handler.
                icon.SetData_ID(sk.GetSkillID(0), OnIconClick);
            }
            else
            {
                icon.SetData_Tmp(gid, 0, null);
            }
        }
        else
        {
            txtName.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);
            txtUnarm.gameObject.SetActive(true);
        }

        // Loads every category (-1) so the filter toggles can hide rows later without a rebuild.
        LoadSkillList(-1, gidFilter);

        goFilter.SetActive(true);
        // Applied after loading so that whichever toggle is already on keeps hiding the other
        // categories.
        FilterList();
    }

    /// <summary>
    /// Same as SetData_Hero but sorts by category and hides owner markers. preSkillID is reset to
    /// 0 when pre does not resolve to an owned skill.
    /// </summary>
    public void SetData_Normal(int skillindex, int pre, int skillgid, List<int> gidFilter, Action<int, string> selectedEvent)
    {
        gid = skillgid;
        index = skillindex;
        OnSelectEvent = selectedEvent;

        showOwner = false;
        SortMode = 0;

        Skill pSk = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(pre);
        if (pSk != null)
        {
            preSkillID = pSk.GetSkillID(0);
        }
        else
        {
            preSkillID = 0;
        }

        //设置当前选择的武功
        if (gid > 0)
        {
            txtName.gameObject.SetActive(true);
            icon.gameObject.SetActive(true);
            txtUnarm.gameObject.SetActive(false);

            SkillInfo sInfo = ConfigHelper.GetSkillGroupInfo(gid);
            RankInfo rank = ConfigMgr.Instance.GetRankInfo(sInfo.rank);
            txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, sInfo.name);
            txtType.text = SkillCategoryDefine.GetName(sInfo.category);
            Skill sk = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(gid);
            if (sk != null)
            {
                icon.SetData_ID(sk.GetSkillID(0), OnIconClick);
            }
            else
            {
                icon.SetData_Tmp(gid, 0, null);
            }
        }
        else
        {
            txtName.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);
            txtUnarm.gameObject.SetActive(true);
        }

        LoadSkillList(-1, gidFilter);

        goFilter.SetActive(true);
        FilterList();
    }

    /// <summary>
    /// Rebuilds the rows from the player's skills, leaving out private skills and any gid in
    /// gidFilter, which must not be null. With Cata at 0 or above, only that category and category
    /// 0 are kept; for example, Cata 2 keeps categories 0 and 2.
    /// </summary>
    void LoadSkillList(int Cata, List<int> gidFilter)
    {
        GameObjectUtil.ClearChildren(tfContainer);
        lstItems.Clear();

        List<Skill> lst = new List<Skill>();
        foreach (Skill sk in PlayerMgr.Instance.Player.SkillMgr.Values)
        {
            if (!sk.priv && !gidFilter.Contains(sk.gid))
            {
                if (Cata < 0)
                {
                    lst.Add(sk);
                }
                else
                {
                    if (sk.Info.category == 0 || sk.Info.category == Cata)
                    {
                        lst.Add(sk);
                    }
                }
            }
        }
        // On an empty list the hint takes the place of the rows, and the method returns before
        // sorting, leaving lstItems empty.
        if (lst.Count == 0)
        {
            if (Cata >= 0)
            {
                txtEmptyHint.text = string.Format(LanguageMgr.Instance.GetText("DLGSELECTSKILL_165", "当前没有【{0}】、【奇术】武功"), SkillCategoryDefine.GetName(Cata));
            }
            else
            {
                txtEmptyHint.text = LanguageMgr.Instance.GetText("DLGSELECTSKILL_167", "没有武功可用");
            }

            txtEmptyHint.gameObject.SetActive(true);
            return;
        }
        else
        {
            txtEmptyHint.gameObject.SetActive(false);
        }

        // Example in mode 1: an equipped rank 3 skill, an unequipped rank 5 skill and an
        // unequipped rank 2 skill come out in that order. In mode 0, categories go up and, within
        // one category, ranks go down.
        lst.Sort((Skill a, Skill b) =>
        {
            if (SortMode == 1)//先按装备状态，再按品阶排序
            {
                if (a.Used == b.Used)
                {
                    return b.Info.rank.CompareTo(a.Info.rank);
                }
                else
                {
                    if (a.Used == false)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else//按类型，再按品阶排序
            {
                int r = a.Info.category.CompareTo(b.Info.category);
                if (r == 0)
                {
                    return -a.Info.rank.CompareTo(b.Info.rank);
                }
                else
                {
                    return r;
                }
            }
        });
        for (int i = 0; i < lst.Count; i++)
        {
            AddListItem(lst[i]);
        }

        //锚点默认位置
        Vector2 ver = tfContainer.localPosition;
        ver.y = 0;
        tfContainer.localPosition = ver;
    }

    void AddListItem(Skill sk)
    {
        GameObject go = GameObjectUtil.CreateItem(goItem, tfContainer);
        DlgSelectSkill_Item ctrl = go.GetComponent<DlgSelectSkill_Item>();
        if (ctrl != null)
        {
            // Every row gets the same slot index, owner flag and preceding skill id.
            ctrl.SetData(sk, index, OnSelected, showOwner: showOwner, preskillID: preSkillID);
            lstItems.Add(ctrl);
        }
    }

    void OnIconClick(int sid)
    {
        // Opens the detail popup for the clicked icon's skill id, with slot index 0.
        GameObject go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle);
        DlgSkillInfo dlg = go.GetComponent<DlgSkillInfo>();
        if (dlg != null)
        {
            dlg.SetData_ID(sid, 0);
        }
    }

    /// <summary>
    /// Only the first toggle that is on, checked from position 1 onward, picks a category; toggle
    /// 0, or no toggle on, gives -1 and shows every row. For example, with toggle 2 on, only rows
    /// whose skill category is 1 stay visible.
    /// </summary>
    void FilterList()
    {
        int filter = -1;
        for (int i = 1; i < lstFilters.Count; i++)
        {
            if (lstFilters[i].isOn)
            {
                switch (i)
                {
                    case 1:
                        filter = 2;
                        break;
                    case 2:
                        filter = 1;
                        break;
                    case 3:
                        filter = 3;
                        break;
                    case 4:
                        filter = 0;
                        break;
                    default:
                        filter = -1;
                        break;
                }
                // Stops at the first toggle that is on, so a later toggle never overrides it.
                break;
            }
        }

        for (int i = 0; i < lstItems.Count; i++)
        {
            if (filter == -1)
            {
                lstItems[i].gameObject.SetActive(true);
                continue;
            }

            lstItems[i].gameObject.SetActive(lstItems[i].skill.Info.category == filter);
        }
    }

    //选择某一项
    void OnSelected(Skill sk)
    {
        // The dialog hides before the callback runs, so a callback that reopens it is not undone
        // afterwards.
        gameObject.SetActive(false);

        if (OnSelectEvent != null)
        {
            OnSelectEvent(index, sk.Token);
        }
    }

    void OnBtnClose()
    {
        gameObject.SetActive(false);
    }

    void OnFilterChange(bool val)
    {
        // A toggle turning off does not re-filter on its own; only the toggle turning on does.
        if (val)
        {
            FilterList();
        }
    }
}
