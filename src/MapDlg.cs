/*
 * Drives the exploration map dialog, which shows either a chapter's section map or a section's
 * grid map in the same panel. SetData picks the view and reloads everything. LoadMap rebuilds the
 * cells through MapCreateMgr, whose callbacks register each cell and give it its state, and the
 * progress, idle income, button and red point displays follow. Clicking a section cell opens that
 * section's grid map, clicking an unlocked grid cell starts exploration, and the enter button
 * switches between the two views. While the explore tab is selected, profile listeners refresh
 * grid states, progress and red points as the profile data changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using System.Collections.Generic;
using Game.Config;
using DraroTia;
/// <summary>
/// Values for nowMapType; passing Default to SetData keeps the current view.
/// </summary>
public class MapType
{
    public const int SectionMap = 1;
    public const int GridMap = 2;
    public const int Default = -1;
}
public class MapDlg : MonoBehaviour
{
    private const int StateInvisible = 0;
    private const int StateLocked = 1;
    private const int StateUnlocked = 2;
    private const int StateCompleted = 3;
    private const int CategoryTower = 2;
    private const int CategoryTrial = 3;
    /// <summary>
    /// FuncEnter gates the enter button; the Jump ids connect outside jump requests to the handlers
    /// registered in JumpRegister.
    /// </summary>
    private const int FuncEnter = 407;
    private const int JumpGet = 404;
    private const int JumpSectionMap = 405;
    private const int JumpGridMap = 406;
    private const int RuleMapID = 11;
    private const int LampGroup = 1;
    private const int RedPointMap = 4;
    private const int MapDlgState = 0;
    private const int ExploreTabID = 4;
    /// <summary>
    /// NewSectionKey in PlayerPrefs holds the id of a newly unlocked section, or NewSectionNone
    /// once that section's grid map has been opened.
    /// </summary>
    private const int NewSectionNone = 1;
    private const string NewSectionKey = "NewSection";

    private bool first = true;//是否首次加载，加载当前章节的网格地图
    private Dictionary<int, int> dicSectionState = new Dictionary<int, int>();//章节的值和状态的映射
    private Dictionary<int, int> dicGridState = new Dictionary<int, int>();//网格地图的值和状态的映射
    /// <summary>
    /// Cell objects by config id for the current view. The create callbacks fill them, and
    /// PlaceToCenter and ChangeGridState read them.
    /// </summary>
    private Dictionary<int, GameObject> dicSectionCells = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> dicGridCells = new Dictionary<int, GameObject>();

    private Text txtTitle;
    private Text txtProgress;
    private Text txtGold;
    private Text txtMoney;
    private Text txtCard;
    private Text txtGongfa;
    private Text txtTrialTip;
    private Text txtTowerTip;
    private GameObject goSectionMap;
    private GameObject goGridMap;
    private GameObject goSectionContent;
    private GameObject goGridContent;
    private GameObject goSMBigItem;//章节地图大item
    private GameObject goSMSmallItem;//章节地图小item
    private GameObject goGMItem;//网格地图item
    private Button btnEnter;
    private Button btnGet;
    private Button btnInfo;
    private CountDownCtrl cdCtrl;
    private int nowMapType;//-1：默认，1：章节地图，2：网格地图
    /// <summary>
    /// Holds a chapter id in section map mode and a section id in grid map mode.
    /// </summary>
    private int nowID;//当前的地图id，当前的网格地图id
    /// <summary>
    /// Set when a section or grid cell is clicked; OnCellsChanged and ShowLamp read it to know
    /// which grid a profile change concerns.
    /// </summary>
    private int clickID; //用于占时确定点击的id

    /// <summary>
    /// Profile listeners are not added here; OnMapSelected adds and removes them as the explore tab
    /// is toggled.
    /// </summary>
    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtTitle = pair.GetCtrlComponent<Text>("txtTitle");
        txtProgress = pair.GetCtrlComponent<Text>("txtProgress");
        txtGold = pair.GetCtrlComponent<Text>("txtGold");
        txtMoney = pair.GetCtrlComponent<Text>("txtMoney");
        txtCard = pair.GetCtrlComponent<Text>("txtCard");
        txtGongfa = pair.GetCtrlComponent<Text>("txtGongfa");
        txtTrialTip = pair.GetCtrlComponent<Text>("txtTrialTip");
        txtTowerTip = pair.GetCtrlComponent<Text>("txtTowerTip");
        goSectionMap = pair.GetCtrl("goSectionMap");
        goGridMap = pair.GetCtrl("goGridMap");
        goSectionContent = pair.GetCtrl("goSectionContent");
        goGridContent = pair.GetCtrl("goGridContent");
        goSMBigItem = pair.GetCtrl("goSMBigItem");
        goSMSmallItem = pair.GetCtrl("goSMSmallItem");
        goGMItem = pair.GetCtrl("goGMItem");
        btnEnter = pair.GetCtrlComponent<Button>("btnEnter");
        btnGet = pair.GetCtrlComponent<Button>("btnGet");
        btnInfo = pair.GetCtrlComponent<Button>("btnInfo");
        btnEnter.onClick.AddListener(OnBtnEnter);
        btnGet.onClick.AddListener(OnBtnGet);
        btnInfo.onClick.AddListener(OnBtnInfo);
        cdCtrl = gameObject.AddComponent<CountDownCtrl>();
        RedPointMgr.Instance.Register("MapDlg", transform);
        JumpRegister();
        SetFuncActive();
        DlgStateMgr.Instance.AddListener(MapDlgState, ExploreTabID, OnMapSelected);
        DlgMgr.Instance.LoadDlg("Ctrl/TargetBrief", this.transform);
    }

    /// <summary>
    /// Handles changes to the profile's "cls" entry, a Dbase keyed by grid id as a string, and does
    /// nothing while the section map is shown.
    /// </summary>
    private void OnCellsChanged(object oldval, object newval)
    {
        if(nowMapType == MapType.SectionMap){
            return;
        }
        LoadAFKInfo();
        Dbase oldCells = (Dbase)oldval;
        Dbase newCells = (Dbase)newval;
        // A clicked grid counts as finished when its value goes from positive to zero; only then
        // are all cell states, progress and first-time flags refreshed.
        if(oldCells.QueryInt($"{clickID}") > 0 && newCells.QueryInt($"{clickID}") == 0)
        {
            ChangeGridState();
            LoadProgressInfo();
            MapGridInfo info = ConfigMgr.Instance.GetMapGridInfo(clickID);
            // Finishing a tower grid announces it on a bullet screen and marks FirstTower as seen;
            // the known checks mean each flag is set only once.
            if (info.category == CategoryTower)
            {
                ShowLamp();
                if (!RedPointHelper.Instance.CheckKnown("FirstTower"))
                {
                    RedPointHelper.Instance.SetKnown("FirstTower");
                }
            }
            if(info.category == CategoryTrial && !RedPointHelper.Instance.CheckKnown("FirstTrial"))
            {
                RedPointHelper.Instance.SetKnown("FirstTrial");
            }
            if (info.category == CategoryTower || info.category == CategoryTrial)
            {
                LoadLastTimes();
            }
        }
    }

    /// <summary>
    /// Re-renders the section map only while it is showing, but always updates the enter button and
    /// the new-section red point.
    /// </summary>
    private void OnSectionChanged(object oldval, object newval)
    {
        if(nowMapType == MapType.SectionMap)
        {
            SetData(MapType.SectionMap, nowID);
        }
        LoadBtnInfo();
        CheckMapRedPoint((Dbase)oldval, (Dbase)newval);
    }

    private void OnTimesChanged(object oldval, object newva)
    {
        LoadLastTimes();
    }

    /// <summary>
    /// The very first call ignores its arguments and opens the grid map of the player's last
    /// conquering section. Later calls with Default keep the current view and id, so they only
    /// reload it.
    /// </summary>
    public void SetData(int mapType = MapType.Default, int id = -1)
    {
        if(first){
            nowMapType = MapType.GridMap;
            nowID = DraroTia.Business.bnCommonHelper.GetLastConqueringSection(PlayerMgr.Instance.Player);
            first = false;
        }
        else if(mapType != MapType.Default)
        {
            nowMapType = mapType;
            nowID = id;
        }
        // Every load path rebuilds all cells, which makes SetData the full refresh used after view
        // changes and section changes.
        LoadMap();
        LoadAFKInfo();
        LoadProgressInfo();
        LoadBtnInfo();
        LoadLastTimes();
        DealRedPoint();
    }

    private void LoadMap()
    {
        goGridMap.SetActive(false);
        goSectionMap.SetActive(false);
        if(nowMapType == MapType.SectionMap) {
            LoadSectionMap(nowID);
        }
        else if(nowMapType == MapType.GridMap) {
            LoadGridMap(nowID);
        }
    }

    /// <summary>
    /// Size 1 entries are laid out as small cells on the grid, and size 2 entries are added
    /// afterwards as large items; other sizes are not shown. Large items are positioned with the
    /// small cell's pitch, so their coordinates are in small-cell units.
    /// </summary>
    private void LoadSectionMap(int chapterID)
    {
        goSectionMap.SetActive(true);
        MapChapterInfo chapterInfo = ConfigMgr.Instance.GetMapChapterInfo(chapterID);
        if(chapterInfo == null){
            return;
        }
        txtTitle.text = chapterInfo.name;
        GameObjectUtil.ClearChildren(goSectionContent.transform);
        dicSectionCells.Clear();
        dicSectionState.Clear();
        // This mapping must contain every section id in the chapter list, because OnSectionCreate
        // indexes it for each created cell.
        dicSectionState = DraroTia.Business.bnCommonHelper.GetSectionStateDic(PlayerMgr.Instance.Player, chapterID);
        List<MapSectionInfo> list = ConfigHelper.GetSectionListByChapter(chapterID);
        Dictionary<int, Vector2> smallDic = new Dictionary<int, Vector2>();//位置信息，小块
        Dictionary<int, Vector2> bigDic = new Dictionary<int, Vector2>();//位置信息，大块
        foreach(MapSectionInfo info in list)
        {
            if(info.size == 1)
            {
                smallDic.Add(info.id, new Vector2(info.pos_x, info.pos_y));
            }
            else if(info.size == 2)
            {
                bigDic.Add(info.id, new Vector2(info.pos_x, info.pos_y));
            }
        }
        // Offset 1 adds one empty column and row of margin, and intervals of 10 separate the
        // cells.
        MapCreateMgr.Instance.CreateMap(goSectionContent, goSMSmallItem, smallDic, OnSectionCreate, 1, 10, 10);
        foreach(KeyValuePair<int, Vector2> pair in bigDic)
        {
            MapCreateMgr.Instance.CreateSpecial(goSectionContent, goSMSmallItem,goSMBigItem, pair, OnSectionCreate, 10, 10);
        }
        int lastID = DraroTia.Business.bnCommonHelper.GetLastConqueringSection(PlayerMgr.Instance.Player);
        // Brings the last conquering section into view; if that section is not in this chapter,
        // PlaceToCenter finds no cell and returns.
        PlaceToCenter(lastID);
    }

    private void LoadGridMap(int sectionID)
    {
        goGridMap.SetActive(true);
        MapSectionInfo sectionInfo = ConfigMgr.Instance.GetMapSectionInfo(sectionID);
        if(sectionInfo == null){
            return;
        }
        txtTitle.text = sectionInfo.name;
        PlayerData playerD = PlayerMgr.Instance.Player;
        GameObjectUtil.ClearChildren(goGridContent.transform);
        dicGridState.Clear();
        dicGridCells.Clear();
        dicGridState = DraroTia.Business.bnCommonHelper.GetGridStateDic(playerD, sectionID);
        List<MapGridInfo> list = ConfigHelper.GetCellsListBySectID(sectionID);
        Dictionary<int, Vector2> posDic = new Dictionary<int, Vector2>();//位置信息
        foreach(MapGridInfo info in list)
        {
            posDic.Add(info.id, new Vector2(info.pos_x, info.pos_y));
        }
        // Grid cells sit edge to edge with no interval, and offset 2 adds two empty columns and
        // rows.
        MapCreateMgr.Instance.CreateMap(goGridContent, goGMItem, posDic, OnGridCreate, 2, 0, 0);
        int lastID = DraroTia.Business.bnCommonHelper.GetLastConqueringGrid(playerD, sectionID);
        PlaceToCenter(lastID);
    }

    /// <summary>
    /// Progress ratios are scaled to percent with two decimals, so 0.4567 shows 45.67%. The chapter
    /// progress call is passed 1, not nowID.
    /// </summary>
    private void LoadProgressInfo()
    {
        float per;
        PlayerData playerD = PlayerMgr.Instance.Player;
        if(nowMapType == MapType.SectionMap)
        {
            per = DraroTia.Business.bnCommonHelper.GetPlayerChapterProgress(playerD, 1) * 100;
            txtProgress.text = string.Format(LanguageMgr.Instance.GetText("MAPDLG_272", "总进度：{0:F2}%"), per);
        }
        else if(nowMapType == MapType.GridMap)
        {
            per = DraroTia.Business.bnCommonHelper.GetPlayerSectionProgress(playerD, nowID) * 100;
            txtProgress.text = string.Format(LanguageMgr.Instance.GetText("MAPDLG_277", "进度：{0:F2}%"), per);
        }
    }

    private void LoadAFKInfo()
    {
        PlayerData playerD = PlayerMgr.Instance.Player;
        // Idle rates are stored scaled by 10000, so an AFK_Gem of 12345 shows as +1.23; money is
        // formatted with no decimals.
        txtGold.text = string.Format(LanguageMgr.Instance.GetText("MAPDLG_282", "+{0:F2}/分"), (float)playerD.GrowProfile.AFK_Gem / 10000);
        txtMoney.text = string.Format(LanguageMgr.Instance.GetText("MAPDLG_284", "+{0:F0}/分"), (float)playerD.GrowProfile.AFK_Money / 10000);
        txtCard.text = string.Format(LanguageMgr.Instance.GetText("MAPDLG_282", "+{0:F2}/分"), (float)playerD.GrowProfile.AFK_DisbandCoin / 10000);
        txtGongfa.text = string.Format(LanguageMgr.Instance.GetText("MAPDLG_282", "+{0:F2}/分"), (float)playerD.GrowProfile.AFK_GongfaPoint / 10000);
    }

    private void LoadBtnInfo()
    {
        PlayerData playerD = PlayerMgr.Instance.Player;
        if(nowMapType == MapType.SectionMap)
        {
            int lastSectionID = DraroTia.Business.bnCommonHelper.GetLastConqueringSection(playerD);
            string name = ConfigMgr.Instance.GetMapSectionInfo(lastSectionID).name;
            btnEnter.transform.GetComponentInChildren<Text>().text = string.Format(LanguageMgr.Instance.GetText("MAPDLG_302", "进入【{0}】"), name);
        }
        else if(nowMapType == MapType.GridMap)
        {
            btnEnter.transform.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("MAPDLG_306", "查看地图");
        }
    }

    /// <summary>
    /// Both tip texts end up hidden for every caller, including OnTimesChanged.
    /// </summary>
    private void LoadLastTimes()
    {
        txtTowerTip.gameObject.SetActive(false);
        txtTrialTip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opening the grid map of the section saved under NewSectionKey clears the marker, and the map
    /// red point group is then re-evaluated.
    /// </summary>
    private void DealRedPoint()
    {
        if(nowMapType == MapType.GridMap && PlayerPrefs.GetInt(NewSectionKey) == nowID)
        {
            PlayerPrefs.SetInt(NewSectionKey, NewSectionNone);
        }
        RedPointMgr.Instance.Perform(RedPointMap, null);
    }

    /// <summary>
    /// A duplicate id throws on Add, and an id missing from the state map throws on lookup.
    /// </summary>
    private void OnSectionCreate(int id, GameObject go)
    {
        dicSectionCells.Add(id, go);
        go.GetComponent<SectionCell>().SetData(id, OnSectionBtnDown, dicSectionState[id]);
    }

    private void OnGridCreate(int id, GameObject go)
    {
        dicGridCells.Add(id, go);
        go.GetComponent<GridCell>().SetData(id, OnGridBtnDown, dicGridState[id]);
    }

    private void OnSectionBtnDown(int id, int state)
    {
        // Clicking a locked region does nothing: a region's state 2 (the value of StateUnlocked) means
        // locked. Other states go on to the power check.
        if(state == StateUnlocked){
            return;
        }
        PlayerData playerD = PlayerMgr.Instance.Player;
        MapSectionInfo sectInfo = ConfigMgr.Instance.GetMapSectionInfo(id);
        if(sectInfo == null){
            return;
        }
        long reachTime = DraroTia.Business.bnCommonHelper.GetNeiliReachTime(playerD, sectInfo.require);
        // Sections require a minimum NeiliID, and a player below it gets a tip instead of the map.
        // With a non-negative reach time the tip includes reachTime + 60 formatted as a time;
        // otherwise it shows the other message.
        if(playerD.Profile.NeiliID < sectInfo.require)
        {
            if(reachTime >= 0)
            {
                MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("MAPDLG_397", $"魔力境界不足\n预计还需{DlgHelper.GetTimeDescHM_CN(reachTime + 60)}"));
            }
            else
            {
                MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("MAPDLG_399", $"魔力足够，请提升境界"));
            }
            return;
        }
        clickID = id;
        SetData(MapType.GridMap, id);
    }

    private void OnGridBtnDown(int id, int state)
    {
        switch (state)
        {
            // Completed grids only show a tip; invisible and locked grids ignore the click.
            case StateCompleted:
                MsgBoxMgr.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("MAPDLG_414", "此地已摆平!"));
                break;
            case StateInvisible:
            case StateLocked:
                break;
            case StateUnlocked:
                // clickID is set before exploring so the later "cls" change can be matched to this
                // grid.
                clickID = id;
                PlaceToCenter(id);
                ExploreMgr.Instance.ExploreCell(id);
                break;
            default:
                break;
        }
    }

    private void OnBtnGet()
    {
        DlgMgr.Instance.ShowDlg("AFKDlg", DlgGroup.Middle, null);
    }

    /// <summary>
    /// A click stops at the activation check while the function is not active. The first click that
    /// passes marks it known and shows its guide arrow. The button then switches views: from a
    /// section map to the last conquering section's grid map, or from a grid map to the section map
    /// of the player's current chapter.
    /// </summary>
    private void OnBtnEnter()
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(FuncEnter, true))
        {
            return;
        }
        if (!SystemUnlockMgr.Instance.CheckKnown(FuncEnter))
        {
            SystemUnlockMgr.Instance.SetKnown(FuncEnter);
            SystemUnlockMgr.Instance.ShowFuncArrow(FuncEnter);
        }
        PlayerData playerD = PlayerMgr.Instance.Player;
        if (nowMapType == MapType.SectionMap)
        {
            int lastID = DraroTia.Business.bnCommonHelper.GetLastConqueringSection(playerD);
            SetData(MapType.GridMap, lastID);
        }
        else if(nowMapType == MapType.GridMap)
        {
            SetData(MapType.SectionMap, playerD.Profile.Chapter);
        }
    }

    private void OnBtnInfo()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle, null);
        go.GetComponent<RuleDlg>().SetData(RuleMapID);
    }

    /// <summary>
    /// Watches only the section after the current id. For nowID 5, key "6" changing from 1 (locked)
    /// to 2 (unlocked) stores 6 under NewSectionKey, for DealRedPoint to clear later.
    /// </summary>
    private void CheckMapRedPoint(Dbase oldval, Dbase newval)
    {
        int key = nowID + 1;
        if(oldval.QueryInt($"{key}") == StateLocked && newval.QueryInt($"{key}") == StateUnlocked)
        {
            PlayerPrefs.SetInt(NewSectionKey, key);
        }
        RedPointMgr.Instance.Perform(RedPointMap, null);
    }

    /// <summary>
    /// 将指定id的块块，放置在中心位置
    /// </summary>
    /// <param name="cid">块块id</param>
    public void PlaceToCenter(int cid)
    {
        RectTransform itemRTF, contentRTF;
        float width, height;
        if (nowMapType == MapType.SectionMap)
        {
            if(!dicSectionCells.ContainsKey(cid))
            {
                return;
            }
            itemRTF = dicSectionCells[cid].GetComponent<RectTransform>();
            contentRTF = goSectionContent.GetComponent<RectTransform>();
            width = goSMSmallItem.GetComponent<RectTransform>().rect.width;
            height = goSMSmallItem.GetComponent<RectTransform>().rect.height;
        }
        else
        {
            if (!dicGridCells.ContainsKey(cid))
            {
                return;
            }
            itemRTF = dicGridCells[cid].GetComponent<RectTransform>();
            contentRTF = goGridContent.GetComponent<RectTransform>();
            width = goGMItem.GetComponent<RectTransform>().rect.width;
            height = goGMItem.GetComponent<RectTransform>().rect.height;
        }
        if(itemRTF == null){
            return;
        }
        Vector2 pos = itemRTF.localPosition;
        pos += new Vector2(width / 2, height / 2);
        // MapCreateMgr leaves the content's anchors and pivot centred, so shifting it by minus the
        // cell's middle puts that cell at the centre of the content's parent. A grid cell at (220,
        // 110) with 100 by 100 cells gives an anchored position of (-270, -160).
        contentRTF.anchoredPosition = -pos;
    }

    /// <summary>
    /// Re-reads the states for the current section and reapplies them to the existing cells without
    /// rebuilding them; the state map must hold every cell id.
    /// </summary>
    private void ChangeGridState()
    {
        PlayerData playerD = PlayerMgr.Instance.Player;
        dicGridState = DraroTia.Business.bnCommonHelper.GetGridStateDic(playerD, nowID);
        foreach(KeyValuePair<int, GameObject> pair in dicGridCells)
        {
            pair.Value.GetComponent<GridCell>().SetData(pair.Key, OnGridBtnDown, dicGridState[pair.Key]);
        }
    }

    private void ShowLamp()
    {
        string destination = ConfigMgr.Instance.GetMapGridInfo(this.clickID).name;
        List<string> textList = ConfigHelper.GetLampTextByGroup(LampGroup);
        // The placeholders are filled in for every entry before one is picked at random. Integer
        // Range excludes Count, so any entry can be chosen, but the group must yield at least one
        // text because Range(0, 0) returns 0.
        for(int i = 0; i < textList.Count; i++)
        {
            textList[i] = textList[i].Replace("[menpaiming]", destination);
            textList[i] = textList[i].Replace("[wanjiaming]", ProjectS.Game.Player.Instance.NickName);
        }
        int textIndex = UnityEngine.Random.Range(0, textList.Count);
        GameObject bullet = DlgMgr.Instance.LoadDlg("Ctrl/BulletScreen", DlgMgr.Instance.TopCanvas);
        bullet.GetComponent<BulletScreenCtrl>().SetData(textList[textIndex]);
    }

    private void JumpToSectionMap()
    {
        SetData(MapType.SectionMap, PlayerMgr.Instance.Player.Profile.Chapter);
    }

    private void JumpToGridMap()
    {
        int lastID = DraroTia.Business.bnCommonHelper.GetLastConqueringSection(PlayerMgr.Instance.Player);
        SetData(MapType.GridMap, lastID);
    }

    /// <summary>
    /// These jump ids let other screens open the get dialog or either map view.
    /// </summary>
    private void JumpRegister()
    {
        JumpMgr.Instance.Register(JumpGet, OnBtnGet);
        JumpMgr.Instance.Register(JumpSectionMap, JumpToSectionMap);
        JumpMgr.Instance.Register(JumpGridMap, JumpToGridMap);
    }

    /// <summary>
    /// The get button stays hidden and the enter button stays locked until SystemUnlockMgr calls
    /// OnEnterUnlock for FuncEnter.
    /// </summary>
    private void SetFuncActive()
    {
        btnGet.gameObject.SetActive(false);
        DlgHelper.LockBtn(btnEnter);
        SystemUnlockMgr.Instance.RegisterFunc(FuncEnter, OnEnterUnlock);
    }

    private void OnEnterUnlock()
    {
        DlgHelper.UnlockBtn(btnEnter);
        RedPointMgr.Instance.Perform(RedPointMap, null);
    }

    /// <summary>
    /// Profile listeners exist only while the explore tab is selected, so changes made while
    /// another tab is showing reach the map only at the next SetData.
    /// </summary>
    private void OnMapSelected(bool isOn)
    {
        if(isOn)
        {
            PlayerMgr.Instance.Player.Profile.AddListener("cls", OnCellsChanged);
            PlayerMgr.Instance.Player.Profile.AddListener("sts", OnSectionChanged);
            PlayerMgr.Instance.Player.StatisticProfile.AddListener("103", OnTimesChanged);
        }
        else
        {
            PlayerMgr.Instance.Player.Profile.RemoveListener("cls", OnCellsChanged);
            PlayerMgr.Instance.Player.Profile.RemoveListener("sts", OnSectionChanged);
            PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("103", OnTimesChanged);
        }
    }

    /// <summary>
    /// Removes the profile listeners as well, in case the dialog is destroyed while its tab is
    /// still selected.
    /// </summary>
    void OnDestroy()
    {
        OnMapSelected(false);
        DlgStateMgr.Instance.RemoveListener(MapDlgState, ExploreTabID, OnMapSelected);
    }
}
