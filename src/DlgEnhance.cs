/*
 * Drives the equipment enhancement dialog. SetData looks up the item by token and ShowInfo redraws
 * everything: name, stars, the four property slots, the experience bar and cost, and a freshly
 * built list of material items. Clicking materials or the quick-select button changes lstSelected,
 * and EnhancePreview redraws the bar and cost for the experience those items would add.
 * OnBtnEnhance sends the selected tokens to the server, and a successful reply calls
 * ShowInfo(true). That call rebuilds the list and shows a tip with the stat gains since the level
 * stored in preLevel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia;

/// <summary>
/// Most fields are looked up by name from UICtrlPair in Awake, so the prefab must carry every named
/// control or later calls will fail.
/// </summary>
public class DlgEnhance : MonoBehaviour {
    Text txtName;
    Transform tsNowStars;
    Transform tsNextStars;
    Transform tsProp1;
    Transform tsProp2;
    Transform tsProp3;
    Transform tsProp4;
    Slider sdExp;
    Text txtNowLevel;
    Text txtNextlevel;
    Transform tsMatList;
    GameObject goMatItem;
    Text txtMoney;
    StuffItemCtrl icon;
    Text txtProgress;

    Button btnEnhance;
    Button btnQuickSelect;
    Button btnBack;

    List<Transform> lstNowStar;//现在星级
    List<Transform> lstNextStar;//下一星级
    List<Transform> lstProp;//属性表

    /// <summary>
    /// Item being enhanced; every method after SetData reads it, so SetData must run before any
    /// button or item click.
    /// </summary>
    Stuff st;
    int levellimit;
    int respectlevel;

    /// <summary>
    /// lstSelected holds only controls from lstItems, and ShowInfo empties it whenever the material
    /// list is rebuilt so no destroyed control stays selected.
    /// </summary>
    List<StuffItemCtrl> lstSelected;
    List<StuffItemCtrl> lstItems;

    void Awake() {
        lstSelected = new List<StuffItemCtrl>();
        lstItems = new List<StuffItemCtrl>();
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtName = pair.GetCtrlComponent<Text>("name");
        tsNowStars = pair.GetCtrlComponent<Transform>("nowstar");
        tsNextStars = pair.GetCtrlComponent<Transform>("nextstar");
        tsProp1 = pair.GetCtrlComponent<Transform>("prop1");
        tsProp2 = pair.GetCtrlComponent<Transform>("prop2");
        tsProp3 = pair.GetCtrlComponent<Transform>("prop3");
        tsProp4 = pair.GetCtrlComponent<Transform>("prop4");
        sdExp = pair.GetCtrlComponent<Slider>("exp");
        txtNowLevel = pair.GetCtrlComponent<Text>("nowlevel");
        txtNextlevel = pair.GetCtrlComponent<Text>("nextlevel");
        tsMatList = pair.GetCtrlComponent<Transform>("matlist");
        goMatItem = pair.GetCtrl("matitem");
        txtMoney = pair.GetCtrlComponent<Text>("money");
        icon = pair.GetCtrlComponent<StuffItemCtrl>("icon");
        txtProgress = pair.GetCtrlComponent<Text>("progressTxt");

        btnEnhance = pair.GetCtrlComponent<Button>("btnenhance");
        btnEnhance.onClick.AddListener(OnBtnEnhance);
        btnQuickSelect = pair.GetCtrlComponent<Button>("btnquickselect");
        btnQuickSelect.onClick.AddListener(OnBtnQuickSelect);
        btnBack = pair.GetCtrlComponent<Button>("BackBtn");
        btnBack.onClick.AddListener(OnBtnBack);

        // The order added here is the slot fill order used by SetProps: flat bonuses first, then
        // percent bonuses in the slots left over.
        lstProp = new List<Transform>();
        lstProp.Add(tsProp1);
        lstProp.Add(tsProp2);
        lstProp.Add(tsProp3);
        lstProp.Add(tsProp4);
    }

    void Start() {

    }

    void Update() {

    }

    public void SetData(string token) {
        st = PlayerMgr.Instance.Player.StuffMgr.Query(token) as Stuff;
        ShowInfo();
    }

    /// <summary>
    /// Level recorded at the end of each ShowInfo, so the tip after a successful enhance compares
    /// the level before the request with the level after it.
    /// </summary>
    int preLevel;
    /// <summary>
    /// Order matters: levellimit is set before SetProps uses it to decide whether to show
    /// next-level values, and the material list is rebuilt after lstSelected is cleared.
    /// </summary>
    void ShowInfo(bool showPropTip = false) {
        lstSelected.Clear();
        //set stuff name
        RankInfo ri = ConfigMgr.Instance.GetRankInfo(st.stInfo.rank);
        // Colours the name with the rank's colour from config using rich-text markup.
        txtName.text = string.Format("<color=#{0}>{1}</color>", ri.color, st.stInfo.name);
        icon.SetData_Ins(st.Token, null, false, true, true);
        //set stars
        levellimit = ConfigHelper.GetEquipEnhanceLimit(st.stInfo.rank, st.stInfo.level_id);
        // Example: Level 3 with a limit of 5 shows "3" and "4/5"; at Level 5 it shows "5/5" and
        // hides the next-star block.
        SetStars(st.Level, levellimit);
        //set props
        SetProps(st.stInfo.relation, st.Level, levellimit == st.Level);
        //set enhance info
        SetEnhanceInfo(st.Exp, 0);
        //get material list
        SetMaterialList();

        if (!RedPointHelper.Instance.CheckKnown("enhanceQ")) {
            RedPointHelper.Instance.ShowRedPoint(btnQuickSelect.transform);
        }

        if (showPropTip) {
            //设置属性提示框
            ShowEnhancePropTip(st.stInfo.relation, preLevel, st.Level);
        }

        preLevel = st.Level;
    }

    /// <summary>
    /// Below the cap the current count stands alone and the next block shows "now+1/total"; at or
    /// above the cap the current block carries "now/total" and the next block and its arrow are
    /// hidden.
    /// </summary>
    void SetStars(int now, int total) {
        if (now < total) {
            tsNowStars.Find("num").GetComponent<Text>().text = now.ToString();
            tsNextStars.gameObject.SetActive(true);
            tsNextStars.Find("num").GetComponent<Text>().text = string.Format("{0}/{1}", now + 1, total);
            tsNextStars.parent.Find("Arrow").gameObject.SetActive(true);
        } else {
            tsNowStars.Find("num").GetComponent<Text>().text = string.Format("{0}/{1}", now, total);
            tsNextStars.gameObject.SetActive(false);
            tsNextStars.parent.Find("Arrow").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds two queues, flat bonuses and percent bonuses, keeping only stats greater than zero.
    /// Flat entries fill slots from the first, and the first loop hides every slot it doesn't fill.
    /// Percent entries then start at the slot after the last flat entry. With four slots, any
    /// entries beyond four are not shown.
    /// </summary>
    void SetProps(int epropid, int star, bool full) {
        List<KeyValuePair<string, int>> lst1 = new List<KeyValuePair<string, int>>();
        List<KeyValuePair<string, int>> lst2 = new List<KeyValuePair<string, int>>();

        EquipPropInfo epi = ConfigMgr.Instance.GetEquipPropInfo(epropid);

        if (epi.add_hp > 0) {
            lst1.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("DLGENHANCE_167", "气血"), epi.add_hp));
        }

        if (epi.add_attack > 0) {
            lst1.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("DLGENHANCE_168", "攻击"), epi.add_attack));
        }

        if (epi.add_defend > 0) {
            lst1.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("DLGENHANCE_169", "防御"), epi.add_defend));
        }

        if (epi.add_agi > 0) {
            lst1.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("DLGENHANCE_170", "兵器"), epi.add_agi));
        }

        if (epi.add_str > 0) {
            lst1.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("DLGENHANCE_171", "外功"), epi.add_str));
        }

        if (epi.add_mag > 0) {
            lst1.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("DLGENHANCE_172", "内功"), epi.add_mag));
        }

        if (epi.add_hp_percent > 0) {
            lst2.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("", "气血"), epi.add_hp_percent));
        }

        if (epi.add_attack_percent > 0) {
            lst2.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("", "攻击"), epi.add_attack_percent));
        }

        if (epi.add_defend_percent > 0) {
            lst2.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("", "防御"), epi.add_defend_percent));
        }

        if (epi.add_agi_percent > 0) {
            lst2.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("", "兵器"), epi.add_agi_percent));
        }

        if (epi.add_str_percent > 0) {
            lst2.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("", "外功"), epi.add_str_percent));
        }

        if (epi.add_mag_percent > 0) {
            lst2.Add(new KeyValuePair<string, int>(LanguageMgr.Instance.GetText("", "内功"), epi.add_mag_percent));
        }

        // Remember how many flat entries there were before the first loop drains lst1, so percent
        // entries start right after them.
        int index = lst1.Count;

        for (int i = 0; i < lstProp.Count; i++) {
            Transform ts = lstProp[i];
            if (lst1.Count > 0) {
                SetProp_Add(ts, lst1[0].Key, lst1[0].Value, star, full);
                lst1.RemoveAt(0);
                ts.gameObject.SetActive(true);
            } else {
                ts.gameObject.SetActive(false);
            }
        }

        // Slots left empty here were already hidden by the first loop, so no else branch is
        // needed.
        for (int i = index; i < lstProp.Count; i++) {
            Transform ts = lstProp[i];
            if (lst2.Count > 0) {
                SetProp_Percent(ts, lst2[0].Key, lst2[0].Value, star, full);
                lst2.RemoveAt(0);
                ts.gameObject.SetActive(true);
            }
        }
    }

    //英雄属性加成
    void SetProp_Add(Transform ts, string title, int val, int star, bool full) {
        // The ratio is a percentage bonus for a star level. Example: val 100 with ratio 15 shows
        // 115, and with ratio1 20 the upgrade shows 120, each rounded to a whole number.
        float ratio = ConfigHelper.GetEquipEnhanceRatio(st.id, star);
        float ratio1 = ConfigHelper.GetEquipEnhanceRatio(st.id, star + 1);

        ts.Find("Txt").GetComponent<Text>().text = title;
        ts.Find("Now").GetComponent<Text>().text = ((int)Math.Round(1f * val * (100 + ratio) / 100)).ToString();
        ts.Find("Upgrade").gameObject.SetActive(!full);
        ts.Find("Arrow").gameObject.SetActive(!full);

        // When full, the upgrade text keeps whatever it last held but is hidden above, so it is
        // not refreshed.
        if (!full) {
            ts.Find("Upgrade").GetComponent<Text>().text = ((int)Math.Round(1f * val * (100 + ratio1) / 100)).ToString();
        }
    }

    //英雄属性加成有小数
    void SetProp_Percent(Transform ts, string title, int val, int star, bool full) {
        // val is in hundredths of a percent. Example: val 250 with ratio 10 gives 2.5 * 110 / 100
        // = 2.75, shown as "2.75%".
        float ratio = ConfigHelper.GetEquipEnhanceRatio(st.id, star);
        float ratio1 = ConfigHelper.GetEquipEnhanceRatio(st.id, star + 1);

        ts.Find("Txt").GetComponent<Text>().text = title;
        ts.Find("Now").GetComponent<Text>().text = string.Format("{0:F2}%", (1f * val / 100) * (100 + ratio) / 100);
        ts.Find("Upgrade").gameObject.SetActive(!full);
        ts.Find("Arrow").gameObject.SetActive(!full);

        if (!full) {
            ts.Find("Upgrade").GetComponent<Text>().text = string.Format("{0:F2}%", (1f * val / 100) * (100 + ratio1) / 100);
        }
    }

    /// <summary>
    /// Returns early when the level did not change, so a successful request that added experience
    /// without a level-up shows no tip.
    /// </summary>
    void ShowEnhancePropTip(int epropid, int oldstars, int newstars) {
        if (newstars == oldstars) {
            return;
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        float oldRatio = ConfigHelper.GetEquipEnhanceRatio(st.id, oldstars);
        float newRatio = ConfigHelper.GetEquipEnhanceRatio(st.id, newstars);
        EquipPropInfo epi = ConfigMgr.Instance.GetEquipPropInfo(epropid);

        float preVal = 0, nowVal = 0;
        int iOldPreVal = 0;
        float val = 0;

        // Flat gains are new scaled value minus old scaled value, rounded once to a whole number.
        if (epi.add_hp > 0) {
            preVal = 1f * epi.add_hp * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_hp * (100 + newRatio) / 100;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("DLGENHANCE_209", "气血 + {0}"), (int)Math.Round(nowVal - preVal)));
        }

        if (epi.add_attack > 0) {
            preVal = 1f * epi.add_attack * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_attack * (100 + newRatio) / 100;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("DLGENHANCE_215", "攻击 + {0}"), (int)Math.Round(nowVal - preVal)));
        }

        if (epi.add_defend > 0) {
            preVal = 1f * epi.add_defend * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_defend * (100 + newRatio) / 100;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("DLGENHANCE_221", "防御 + {0}"), (int)Math.Round(nowVal - preVal)));
        }

        if (epi.add_agi > 0) {
            preVal = 1f * epi.add_agi * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_agi * (100 + newRatio) / 100;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("DLGENHANCE_227", "兵器 + {0}"), (int)Math.Round(nowVal - preVal)));
        }

        if (epi.add_str > 0) {
            preVal = 1f * epi.add_str * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_str * (100 + newRatio) / 100;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("DLGENHANCE_233", "外功 + {0}"), (int)Math.Round(nowVal - preVal)));
        }

        if (epi.add_mag > 0) {
            preVal = 1f * epi.add_mag * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_mag * (100 + newRatio) / 100;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("DLGENHANCE_239", "内功 + {0}"), (int)Math.Round(nowVal - preVal)));
        }

        // Percent gains round each side to thousandths before subtracting, so the delta matches
        // the difference of the rounded values. Example: add_hp_percent 500, oldRatio 10, newRatio
        // 20 gives 5.5 and 6.0, so 5500 and 6000, and the delta 0.5 shows as "0.50%".
        if (epi.add_hp_percent > 0) {
            preVal = 1f * epi.add_hp_percent / 100 * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_hp_percent / 100 * (100 + newRatio) / 100;
            iOldPreVal = (int)Math.Round(preVal * 1000);
            val = (((int)Math.Round(nowVal * 1000)) - iOldPreVal) / 1000f;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("", "气血 + {0:F2}%"), val));
        }

        if (epi.add_attack_percent > 0) {
            preVal = 1f * epi.add_attack_percent / 100 * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_attack_percent / 100 * (100 + newRatio) / 100;
            iOldPreVal = (int)Math.Round(preVal * 1000);
            val = (((int)Math.Round(nowVal * 1000)) - iOldPreVal) / 1000f;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("", "攻击 + {0:F2}%"), val));
        }

        if (epi.add_defend_percent > 0) {
            preVal = 1f * epi.add_defend_percent / 100 * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_defend_percent / 100 * (100 + newRatio) / 100;
            iOldPreVal = (int)Math.Round(preVal * 1000);
            val = (((int)Math.Round(nowVal * 1000)) - iOldPreVal) / 1000f;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("", "防御 + {0:F2}%"), val));
        }

        if (epi.add_agi_percent > 0) {
            preVal = 1f * epi.add_agi_percent / 100 * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_agi_percent / 100 * (100 + newRatio) / 100;
            iOldPreVal = (int)Math.Round(preVal * 1000);
            val = (((int)Math.Round(nowVal * 1000)) - iOldPreVal) / 1000f;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("", "兵器 + {0:F2}%"), val));
        }

        if (epi.add_str_percent > 0) {
            preVal = 1f * epi.add_str_percent / 100 * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_str_percent / 100 * (100 + newRatio) / 100;
            iOldPreVal = (int)Math.Round(preVal * 1000);
            val = (((int)Math.Round(nowVal * 1000)) - iOldPreVal) / 1000f;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("", "外功 + {0:F2}%"), val));
        }

        if (epi.add_mag_percent > 0) {
            preVal = 1f * epi.add_mag_percent / 100 * (100 + oldRatio) / 100;
            nowVal = 1f * epi.add_mag_percent / 100 * (100 + newRatio) / 100;
            iOldPreVal = (int)Math.Round(preVal * 1000);
            val = (((int)Math.Round(nowVal * 1000)) - iOldPreVal) / 1000f;
            sb.AppendLine(string.Format(LanguageMgr.Instance.GetText("", "内功 + {0:F2}%"), val));
        }

        // An empty builder means no stat above zero, and then no tip is shown.
        if (sb.Length > 0) {
            sb.Remove(sb.Length - 1, 1);//移掉最后一个\n
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(sb.ToString());
        }
    }

    /// <summary>
    /// Shows the bar and cost as if exp_add more experience were applied on top of curexp; ShowInfo
    /// passes 0 and EnhancePreview passes the selected materials' total. EquipLevelCalc turns the
    /// combined total into a level and returns res through its out parameter. res is drawn against
    /// the next level's requirement. Example: res 150 with res2 600 gives a slider of 0.25 and the
    /// text "150 / 600".
    /// </summary>
    void SetEnhanceInfo(int curexp, int exp_add) {
        int total = curexp + exp_add;
        int res;
        int lvl = DraroTia.Business.bnCommonHelper.EquipLevelCalc(st.stInfo.rank, st.stInfo.level_id, total, out res);

        txtNowLevel.text = string.Format(LanguageMgr.Instance.GetText("DLGENHANCE_255", "强化等级：{0}"), lvl);

        // Local copy that hides the field of the same name; it is read again from config here.
        int levellimit = ConfigHelper.GetEquipEnhanceLimit(st.stInfo.rank, st.stInfo.level_id);

        int lvl2;
        int res2;

        // At the cap there is no next level, so the bar is full and the progress text shows the
        // cap level's requirement over itself.
        if (levellimit == lvl) {
            lvl2 = levellimit;
            res2 = ConfigHelper.GetEquipEnhanceExp(st.stInfo.rank, st.stInfo.level_id, lvl2);
            sdExp.value = 1f;
            txtProgress.text = string.Format("{0} / {1}", res2, res2);
            txtNextlevel.text = string.Format(LanguageMgr.Instance.GetText("DLGENHANCE_265", "强化等级：{0}(MAX)"), lvl2);
        } else {
            lvl2 = lvl + 1;
            res2 = ConfigHelper.GetEquipEnhanceExp(st.stInfo.rank, st.stInfo.level_id, lvl2);
            sdExp.value = 1f * res / res2;
            txtProgress.text = string.Format("{0} / {1}", res, res2);
            txtNextlevel.text = string.Format(LanguageMgr.Instance.GetText("DLGENHANCE_273", "强化等级：{0}"), lvl2);
        }

        // Cost depends only on the added experience. It is drawn red when the player's money is
        // below it, as "cost/money".
        int cost = DraroTia.Business.bnCommonHelper.CalcMoneyOnEnhance(exp_add);
        if (PlayerMgr.Instance.Player.Profile.Money < cost) {
            txtMoney.text = string.Format("<color=red>{0}</color>/{1}", cost, PlayerMgr.Instance.Player.Profile.Money);
        } else {
            txtMoney.text = string.Format("{0}/{1}", cost, PlayerMgr.Instance.Player.Profile.Money);
        }
    }

    //set material list
    void SetMaterialList() {
        // Materials of ids 7 and 8 come first, sorted by rank, then equipment ordered by Sort; the
        // item being enhanced is taken out so it cannot feed itself.
        List<Stuff> lst = PlayerMgr.Instance.Player.StuffMgr.GetStuffs(new int[] { 7, 8 }, true);
        lst.Sort((a, b) => {
            return a.stInfo.rank.CompareTo(b.stInfo.rank);
        });

        List<Stuff> lst1 = PlayerMgr.Instance.Player.StuffMgr.GetEquips(true);
        if (lst1.Contains(st)) {
            lst1.Remove(st);
        }

        lst1.Sort(Sort);

        GameObjectUtil.ClearChildren(tsMatList);
        lstItems.Clear();
        for (int i = 0; i < lst.Count; i++) {
            AddListItem(lst[i]);
        }

        for (int i = 0; i < lst1.Count; i++) {
            AddListItem(lst1[i]);
        }
    }

    /// <summary>
    /// Orders by the config sort field, then by rank, then by id, all ascending.
    /// </summary>
    int Sort(Stuff a, Stuff b) {
        int r = a.stInfo.sort.CompareTo(b.stInfo.sort);
        if (r == 0) {
            r = a.stInfo.rank.CompareTo(b.stInfo.rank);
        }
        if (r == 0) {
            r = a.id.CompareTo(b.id);
        }
        return r;
    }

    /// <summary>
    /// Each row is a new control under tsMatList with OnItemClick as its click handler. Rows whose
    /// component can't be found are skipped and never reach lstItems.
    /// </summary>
    void AddListItem(Stuff st) {
        StuffItemCtrl nv = DlgMgr.Instance.LoadDlg("Ctrl/StuffItem", tsMatList).GetComponent<StuffItemCtrl>();
        if (nv != null) {
            nv.SetData_Ins(st.Token, OnItemClick, true, true, true);
            lstItems.Add(nv);
        }
    }

    /// <summary>
    /// Deselecting is always allowed, but selecting is refused once the item is at its level cap.
    /// Either way the preview is redrawn from the new selection.
    /// </summary>
    void OnItemClick(StuffItemCtrl ctrl) {
        bool fl = ctrl.IsSelected;
        if (fl) {
            lstSelected.Remove(ctrl);
            ctrl.SetSelect(false);
        } else {
            if (IsFullLevel()) {
                Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGENHANCE_339", "已强化至最高级"));
                return;
            }

            lstSelected.Add(ctrl);
            ctrl.SetSelect(true);
        }

        EnhancePreview();
    }

    void EnhancePreview() {
        int exp = ExpCalc();
        SetEnhanceInfo(st.Exp, exp);
    }

    /// <summary>
    /// Id 7 counts 10 per unit and id 8 counts 1000 per unit; any other item adds its own
    /// GetEnhanceValue. Example: 3 of id 7 plus 1 of id 8 gives 30 + 1000 = 1030. Each token is
    /// looked up again, so the counts are current ones.
    /// </summary>
    int ExpCalc() {
        if (lstSelected.Count == 0) {
            return 0;
        }

        int res = 0;
        Stuff st1;
        for (int i = 0; i < lstSelected.Count; i++) {
            st1 = PlayerMgr.Instance.Player.StuffMgr.Query(lstSelected[i].stuffToken) as Stuff;
            if (st1.id == 7) {
                res += st1.Count * 10;
            } else if (st1.id == 8) {
                res += st1.Count * 1000;
            } else {
                res += st1.GetEnhanceValue();
            }
        }

        return res;
    }

    //enhance
    void OnBtnEnhance() {
        if (lstSelected.Count == 0) {
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGENHANCE_384", "请选择强化材料！"));
            return;
        }

        // Joins the selected tokens with "&", for example "a&b&c", with no trailing separator.
        StringBuilder mat = new StringBuilder();
        for (int i = 0; i < lstSelected.Count; i++) {
            mat.Append(lstSelected[i].stuffToken);
            if (i != lstSelected.Count - 1) {
                mat.Append("&");
            }
        }

        Dbase args = new Dbase();
        args.Add("etoken", st.Token);
        args.Add("mat", mat.ToString());

        GameSession.Instance.SendAsyn(MsgID.CMD_EQUIP_ENHANCE, args, Enchance_Callback, true, 4000, false);
    }

    /// <summary>
    /// Success redraws with the property tip, which reads preLevel from the previous ShowInfo. On
    /// failure the dialog is not redrawn and the selection stays as it was.
    /// </summary>
    void Enchance_Callback(Dbase args) {
        if (RpcResponseUtil.IsSuccessAll(args)) {
            ShowInfo(true);
        } else {
            //提示错误
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(args), null);
        }
    }

    /// <summary>
    /// The first use marks the hint as seen and removes the red point that ShowInfo adds to this
    /// button.
    /// </summary>
    void OnBtnQuickSelect() {
        if (!RedPointHelper.Instance.CheckKnown("enhanceQ")) {
            RedPointHelper.Instance.SetKnown("enhanceQ");
            RedPointHelper.Instance.HideRedPoint(btnQuickSelect.transform);
        }

        if (IsFullLevel()) {
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGENHANCE_417", "已强化至最高级"));
            return;
        }

        StuffItemCtrl sic = null;
        // Experience still needed to reach the next level. Example: if Level + 1 needs 500 in
        // total and st.Exp is 200, items are picked until they add at least 300.
        int totalexp = ConfigHelper.GetEquipEnhanceExp_Total(st.stInfo.rank, st.stInfo.level_id, st.Level + 1) - st.Exp;
        int nowexp = 0;
        Stuff tmpst = null;
        int money = PlayerMgr.Instance.Player.Profile.Money;
        // Walks the list in display order and clears any earlier selection as it goes. An item is
        // picked only while the player's money is strictly above the cost for the running total.
        // The walk stops once the picked items cover totalexp, so the last pick may overshoot.
        for (int i = 0; i < lstItems.Count; i++) {
            sic = lstItems[i];
            if (sic == null) {
                continue;
            }

            if (sic.IsSelected) {
                sic.SetSelect(false);
                lstSelected.Remove(sic);
            }

            tmpst = PlayerMgr.Instance.Player.StuffMgr.Query(lstItems[i].stuffToken) as Stuff;
            if (tmpst.id == 7) {
                nowexp += tmpst.Count * 10;
            } else if (tmpst.id == 8) {
                nowexp += tmpst.Count * 1000;
            } else {
                nowexp += tmpst.GetEnhanceValue();
            }

            // The item's experience is already in nowexp when this break stops the loop, but the
            // item is not selected; the preview below uses ExpCalc, which counts only selected
            // items.
            if (money <= DraroTia.Business.bnCommonHelper.CalcMoneyOnEnhance(nowexp)) {
                break;
            }

            sic.SetSelect(true);
            lstSelected.Add(sic);

            if (totalexp <= nowexp) {
                break;
            }
        }

        EnhancePreview();
    }

    //check if the equipment's level is full
    bool IsFullLevel() {
        // Compares against config each time, since st.Level changes after a successful enhance.
        int levellimit = ConfigHelper.GetEquipEnhanceLimit(st.stInfo.rank, st.stInfo.level_id);
        return st.Level >= levellimit;
    }

    void OnBtnBack() {
        gameObject.SetActive(false);
    }
}
