/*
 * Lists the player's non-role heroes sorted by level, quality and id, with a capacity count, camp
 * filter toggles and red points on each item. Awake wires the buttons and filters and registers a
 * sync routine under the instance ID, which OnDestroy removes. SetData and the hero button rebuild
 * the list through ShowHeroList: it clears the old items, creates one HeroItem per hero, then sets
 * the red points. Clicking an item opens the skill info dialog and marks that skill as checked.
 * The top bar is shown while the panel is enabled and hidden when it is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DraroTia;
using Swift;
using Swift.Server;
using Game.Config;
using Swift.Lib;
using DraroTia.Business;

public class DlgHeroList : MonoBehaviour
{
    private Button btnHero;
    private Button btnBook;
    private Text txtCount;
    private Button btnPlus;
    private Button btnUpgrade;
    private GameObject goList;
    private GameObject goFilter;
    private Transform tsContent;
    private Button btnGift;
    /// <summary>
    /// Items in display order, rebuilt by ShowHeroList. Filtering, red points and previous/next
    /// navigation all index into this list.
    /// </summary>
    private List<HeroItemCtrl> ItemList;

    void Awake()
    {
        ItemList = new List<HeroItemCtrl>();

        UICtrlPair ucp = GetComponent<UICtrlPair>();
        btnHero = ucp.GetCtrlComponent<Button>("btnHero");
        btnHero.onClick.AddListener(OnBtnHeroClick);
        btnBook = ucp.GetCtrlComponent<Button>("btnBook");
        btnBook.onClick.AddListener(OnBtnBookClick);
        txtCount = ucp.GetCtrlComponent<Text>("txtCount");
        btnPlus = ucp.GetCtrlComponent<Button>("btnPlus");
        btnPlus.onClick.AddListener(OnBtnPlusClick);
        btnUpgrade = ucp.GetCtrlComponent<Button>("btnUpgrade");
        btnUpgrade.onClick.AddListener(OnBtnUpgrade);
        goList = ucp.GetCtrl("goList");
        goFilter = ucp.GetCtrl("goFilter");
        tsContent = ucp.GetCtrlComponent<Transform>("tsContent");
        btnGift = ucp.GetCtrlComponent<Button>("btnGift");
        btnGift.onClick.AddListener(OnBtnGift);
        Button btnBackBtn = ucp.GetCtrlComponent<Button>("BackBtn");
        // Back only hides the panel, which runs OnDisable and hides the top bar. The object and
        // its sync routine remain.
        btnBackBtn.onClick.AddListener(()=>
        {
            this.gameObject.SetActive(false);
        });
        InitFilter();

        // Keyed by this instance's ID, so each panel instance registers on its own. OnDestroy
        // removes the routine with the same key.
        IDirtyObject.RegisterSyncRoutine(
            0,
            base.GetInstanceID().ToString(),
            new IDirtyObject.SyncRoutine(this.OnSyncPlayerData)
            );
    }

    private void OnDestroy()
    {
        IDirtyObject.UnregisterSyncRoutine(
                0,
                base.GetInstanceID().ToString());
    }

    private void OnEnable()
    {
        EventSystemManager.Instance.Execute("ShowMainTopBar");
    }

    private void OnDisable()
    {
        EventSystemManager.Instance.Execute("HideMainTopBar");
    }

    void Start()
    {

    }

    void Update()
    {
    }

    public void SetData()
    {
        ShowInfo();
    }

    private void ShowInfo()
    {
        OnBtnHeroClick();
    }

    private void ShowHeroList()
    {
        // The count is HeroMgr.Count minus one, e.g. 11 entries show 10 against MaxHeroCount.
        txtCount.text = string.Format(LanguageMgr.Instance.GetText("DLGHEROLIST_83", "容量：{0}/{1}"), PlayerMgr.Instance.Player.HeroMgr.Count - 1, GlobalConst.MaxHeroCount);

        // Both the list and the child objects are cleared, so old items do not stay in ItemList.
        ItemList.Clear();
        GameObjectUtil.ClearChildren(tsContent);

        List<Hero> heros = new List<Hero>();
        foreach (Hero h in PlayerMgr.Instance.Player.HeroMgr.Values)
        {
            if (!h.IsRole)
            {
                heros.Add(h);
            }
        }
        heros.Sort(ListSort);

        GameObject uiHeroItemObj = Resources.Load<GameObject>("Prefabs/Ctrl/HeroItem");
        for (int j = 0; j < heros.Count; j++)
        {
            GameObject obj = GameObjectUtil.CreateItem(uiHeroItemObj, tsContent);
            if (obj != null)
            {
                HeroItemCtrl cell = obj.GetComponent<HeroItemCtrl>();
                ItemList.Add(cell);
                cell.SetData_Ins(heros[j].Token, OnItemClick);
            }
        }
        SetRedPoint();
    }
    
    /// <summary>
    /// Higher level comes first, then higher quality, then lower id. E.g. a level-10 hero sorts
    /// before a level-8 one, and two level-10 heroes of equal quality with ids 5 and 3 sort 3
    /// before 5.
    /// </summary>
    private int ListSort(Hero a, Hero b)
    {
        int c = b.Level.CompareTo(a.Level);
        if (c == 0)
        {
            c = b.Quality.CompareTo(a.Quality);
            if (c == 0)
            {
                c = a.id.CompareTo(b.id);
            }
        }
        return c;
    }

    /// <summary>
    /// 设置 "技能解锁" 红点
    /// </summary>
    private void SetRedPoint()
    {
        Hero hero;
        Skill skill;
        // One Dbase is reused for every item; Set replaces its token for each skill.
        Dbase param = new Dbase();
        param.Add("token", "");
        for (int i = 0; i < ItemList.Count; i++)
        {
            hero = ItemList[i].Hero;
            skill = bnCommonHelper.GetPublicSkill(PlayerMgr.Instance.Player,hero.hInfo.skill_1);
            // A hero whose first skill has no public skill keeps its current item state.
            if (skill != null)
            {
                param.Set("token", skill.Token);
                // Red point rule 3021 picks RedPoint or Normal from the skill token.
                if (RedPointMgr.Instance.Perform(3021, param))
                {
                    ItemList[i].SetState(HeroItemState.RedPoint);
                }
                else
                {
                    ItemList[i].SetState(HeroItemState.Normal);
                }
            }
        }
    }

    /// <summary>
    /// 战士
    /// </summary>
    private void OnBtnHeroClick()
    {
        ShowHeroList();
        // Turning the first toggle on applies filter 0, which shows all camps. If that toggle is
        // already on, no change event fires.
        goFilter.transform.GetChild(0).GetComponent<Toggle>().isOn=true;
    }

    private void OnBtnBookClick()
    {
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGHEROLIST_151", "功能暂未开放"));
    }

    private void OnBtnPlusClick()
    {
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGHEROLIST_155", "功能暂未开放"));
    }

    private void OnBtnUpgrade()
    {
        GameObject obj = DlgMgr.Instance.ShowDlg("HeroRankUpDlg", DlgGroup.Middle);
    }

    private void OnItemClick(string token, int id)
    {
        // The token passed in by the item is looked up as a public skill. If none is found, a tip
        // is shown and nothing else happens.
        Skill skill = bnCommonHelper.GetPublicSkill(PlayerMgr.Instance.Player, token);
        if (skill == null)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGHEROLIST_177", "找不到技能"));
            return;
        }

        DlgSkillInfo dlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle).GetComponent<DlgSkillInfo>();
        if (dlg != null)
        {
            dlg.SetData_ID(skill.GetSkillID(0), 0);
        }

        // The checked flag is set before SetRedPoint, so the refresh that follows sees it. Rule
        // 302 is then run again with no parameters.
        skill.IsCheck = true;
        SetRedPoint();
        RedPointMgr.Instance.Perform(302, null);
    }

    private void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
    }

    /// <summary>
    /// Opens the item before the one holding nowToken. Nothing happens on the first item or when no
    /// item matches.
    /// </summary>
    private void OnPreHero(string nowToken)
    {
        for (int i = 0; i < ItemList.Count; i++)
        {
            if (nowToken.Equals(ItemList[i].heroToken))
            {
                if (i > 0)
                {
                    OnItemClick(ItemList[i - 1].heroToken, 0);
                }
            }
        }
    }

    /// <summary>
    /// Opens the item after the one holding nowToken. Nothing happens on the last item or when no
    /// item matches.
    /// </summary>
    private void OnNextHero(string nowToken)
    {
        for (int i = 0; i < ItemList.Count; i++)
        {
            if (nowToken.Equals(ItemList[i].heroToken))
            {
                if (i != ItemList.Count - 1)
                {
                    OnItemClick(ItemList[i + 1].heroToken, 0);
                }
            }
        }
    }

    /// <summary>
    /// 任务奖励按钮
    /// </summary>
    private void OnBtnGift()
    {
        GameObject obj = DlgMgr.Instance.ShowDlg("TaskDlg", DlgGroup.Middle);
        if (obj != null)
        {
            TaskDlg dlg = obj.GetComponent<TaskDlg>(); 
            dlg.SetData();
        }
    }

    #region 筛选
    /// <summary> 初始化筛选 </summary>
    private void InitFilter()
    {
        // Child 0 shows all heroes, and children 1 to 6 filter by camps 1 to 6 through
        // ApplyFilter.
        goFilter.transform.GetChild(0).GetComponent<Toggle>().onValueChanged.AddListener(OnFilterClick_1);
        goFilter.transform.GetChild(1).GetComponent<Toggle>().onValueChanged.AddListener(OnFilterClick_2);
        goFilter.transform.GetChild(2).GetComponent<Toggle>().onValueChanged.AddListener(OnFilterClick_3);
        goFilter.transform.GetChild(3).GetComponent<Toggle>().onValueChanged.AddListener(OnFilterClick_4);
        goFilter.transform.GetChild(4).GetComponent<Toggle>().onValueChanged.AddListener(OnFilterClick_5);
        goFilter.transform.GetChild(5).GetComponent<Toggle>().onValueChanged.AddListener(OnFilterClick_6);
        goFilter.transform.GetChild(6).GetComponent<Toggle>().onValueChanged.AddListener(OnFilterClick_7);
    }

    /// <summary>
    /// Filter 0 shows every item. Any other value shows only the items whose Camp equals it.
    /// </summary>
    private void ApplyFilter(int filter)
    {
        for (int i = 0; i < ItemList.Count; i++)
        {
            ItemList[i].gameObject.SetActive(filter == 0 || filter == ItemList[i].Camp);
        }
    }

    private void OnFilterClick_1(bool val)
    {
        // Only the toggle being switched on applies a filter; its off events are ignored.
        if (!val) { return; }
        ApplyFilter(0);
    }

    private void OnFilterClick_2(bool val)
    {
        if (!val) { return; }
        ApplyFilter(1);
    }

    private void OnFilterClick_3(bool val)
    {
        if (!val) { return; }
        ApplyFilter(2);
    }

    private void OnFilterClick_4(bool val)
    {
        if (!val) { return; }
        ApplyFilter(3);
    }

    private void OnFilterClick_5(bool val)
    {
        if (!val) { return; }
        ApplyFilter(4);
    }

    private void OnFilterClick_6(bool val)
    {
        if (!val) { return; }
        ApplyFilter(5);
    }

    private void OnFilterClick_7(bool val)
    {
        if (!val) { return; }
        ApplyFilter(6);
    }
    #endregion
}
