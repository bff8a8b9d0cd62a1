/*
 * Equipment detail dialog with two ways in. SetData shows an owned item looked up by token in the
 * player's StuffMgr and can offer enhance, take-off, replace and compose buttons. SetData_Tmp
 * shows an item from its config id alone and can offer only Buy. Both paths fill the name, rank,
 * type and guide, then call LoadEquipForce and LoadEquipProp, which scale values by the enhance
 * ratio for a level. The buttons report through public Action fields, using the index, id, tag or
 * token stored by the last SetData call.
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using Swift;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 装备详情对话框
/// </summary>
public class DlgEquipInfo : MonoBehaviour {

  private Text txtName;
  private Text txtRank;
  private StuffItemCtrl equipCtrl;
  private Text txtScore;
  private Text txtType;

  private Transform tsPropList;
  private GameObject goPropItem;
  private Text txtDesc;
  private Text txtGuide;
  private Button btnTakeOff;
  private Button btnReplace;
  private Button btnClose;
  private Button btnUpgrade;
  private Button btnBuy;
  private Button btnCompose;

  //非静态数据
  private int eindex;
  private string etoken;
  private int eid;//装备typeid
  private string itag;
  //操作路由
  public Action<int> OnTakeOffEvent;
  public Action<int> OnReplaceEvent;
  public Action<int, string> OnBuyEvent;
  public Action<int, string> OnComposeEvent;

  void Awake() {
    var px = GetComponent<UICtrlPair>();
    txtName = px.GetCtrlComponent<Text>("name");
    txtRank = px.GetCtrlComponent<Text>("rank");
    equipCtrl = px.GetCtrlComponent<StuffItemCtrl>("icon");
    txtScore = px.GetCtrlComponent<Text>("score");
    txtType = px.GetCtrlComponent<Text>("type");
    tsPropList = px.GetCtrlComponent<Transform>("proplist");
    goPropItem = px.GetCtrl("propitem");
    txtDesc = px.GetCtrlComponent<Text>("desc");
    txtGuide = px.GetCtrlComponent<Text>("guide");
    btnTakeOff = px.GetCtrlComponent<Button>("btntakeoff");
    btnReplace = px.GetCtrlComponent<Button>("btnreplace");
    btnClose = px.GetCtrlComponent<Button>("btnclose");
    btnUpgrade = px.GetCtrlComponent<Button>("btnupgrade");
    btnBuy = px.GetCtrlComponent<Button>("btnbuy");
    btnCompose = px.GetCtrlComponent<Button>("btncompose");

    btnTakeOff.onClick.AddListener(OnBtnTakeOff);
    btnReplace.onClick.AddListener(OnBtnReplace);
    btnClose.onClick.AddListener(OnBtnClose);
    btnUpgrade.onClick.AddListener(OnBtnUpgrade);
    btnBuy.onClick.AddListener(OnBtnBuy);
    btnCompose.onClick.AddListener(OnBtnCompose);
    EventTriggerListener.Get(px.GetCtrl("bg")).onPointerClick.AddListener(d => {
      this.gameObject.SetActive(false);
    });
  }

  // Use this for initialization
  void Start() {

  }

  // Update is called once per frame
  void Update() {
  }

  /// <summary>
  /// The token's item is cast to Stuff and dereferenced without a check, so the token must name a
  /// Stuff the player holds. The three flags decide which action buttons appear.
  /// </summary>
  public void SetData(string token, int index = 0,
    bool hasEnhancefunc = false,
    bool hasUpDownfunc = false,
    bool hasComposefunc = false
    ) {
    etoken = token;
    eindex = index;
    Stuff stuff = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(token);
    eid = stuff.id;
    //装备头像
    equipCtrl.SetData_Ins(etoken);
    //装备其它信息
    ItemInfo info = stuff.stInfo;
    RankInfo rank = ConfigMgr.Instance.GetRankInfo(info.rank);

    //没有强化，去掉强化功能
    if (ConfigHelper.GetEquipEnhanceLimit(info.rank, info.level_id) == 0) {
      hasEnhancefunc = false;
    }

    // rank.color is placed right after '#' in a rich-text color tag, so it is expected to be a hex
    // colour without the '#'.
    txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, info.name);
    txtRank.text = string.Format("<color=#{0}>{1}</color>", rank.color, rank.name);

    //装备战力计算
    int equipScore = bnCommonHelper.ForceScoreCalc_Equip(stuff.id);

    txtType.text = string.Format(LanguageMgr.Instance.GetText("DLGEQUIPINFO_93", "装备类型：{0}"), Game.Config.EquipSubtypeDefine.GetName(info.sub_type));
    txtGuide.text = info.desc;

    //装备属性组
    LoadEquipForce(eid, stuff.Level);
    LoadEquipProp(info.relation, stuff.Level);

    btnTakeOff.gameObject.SetActive(hasUpDownfunc);
    btnReplace.gameObject.SetActive(hasUpDownfunc);
    btnUpgrade.gameObject.SetActive(hasEnhancefunc);
    btnBuy.gameObject.SetActive(false);
    // Compose needs both the caller's flag and FuncActivateMgr reporting function 309 as active.
    btnCompose.gameObject.SetActive(hasComposefunc && FuncActivateMgr.Instance.CheckFuncActive(309, false));

    // Red points are updated only on visible buttons. A hidden button keeps whatever red point
    // state it last had.
    if (btnReplace.gameObject.activeSelf) {
      if (bnCommonHelper.HasBetterEquipForHero(PlayerMgr.Instance.Player, index, equipScore)) {
        RedPointHelper.Instance.ShowRedPoint(btnReplace.transform);
      } else {
        RedPointHelper.Instance.HideRedPoint(btnReplace.transform);
      }
    }
    if (btnUpgrade.gameObject.activeSelf) {
      bool show = false;
      //未达到强化上限
      if (stuff.Level < ConfigHelper.GetEquipEnhanceLimit(info.rank, info.level_id)) {
        show = bnCommonHelper.HasEnhanceMat(PlayerMgr.Instance.Player);
      }
      if (show) {
        RedPointHelper.Instance.ShowRedPoint(btnUpgrade.transform);
      } else {
        RedPointHelper.Instance.HideRedPoint(btnUpgrade.transform);
      }
    }
  }

  /// <summary>
  /// Used for items the player may not own; nothing is read from StuffMgr. OnBuy replaces any
  /// earlier OnBuyEvent, even when it is null. With the default level 0, no enhancement bonus is
  /// shown.
  /// </summary>
  public void SetData_Tmp(int itemId, string itemtag = "", bool canBuy = false, Action<int, string> OnBuy = null,
    bool canGet = true, int level = 0) {
    eid = itemId;
    itag = itemtag;
    OnBuyEvent = OnBuy;
    //装备头像
    ItemInfo info = ConfigMgr.Instance.GetItemInfo(eid);
    equipCtrl.SetData_Tmp(eid, 0, null, false, level);
    //装备其它信息
    RankInfo rank = ConfigMgr.Instance.GetRankInfo(info.rank);
    txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, info.name);
    txtRank.text = string.Format("<color=#{0}>{1}</color>", rank.color, rank.name);

    txtType.text = string.Format(LanguageMgr.Instance.GetText("DLGEQUIPINFO_132", "装备类型：{0}"), Game.Config.EquipSubtypeDefine.GetName(info.sub_type));
    //装备功能描述
    txtGuide.text = info.desc;
    //装备属性组
    LoadEquipForce(eid, level);
    LoadEquipProp(info.relation, level);

    btnTakeOff.gameObject.SetActive(false);
    btnReplace.gameObject.SetActive(false);
    btnUpgrade.gameObject.SetActive(false);
    // In this mode Buy is the only action button that can be visible.
    btnBuy.gameObject.SetActive(canBuy);
    btnCompose.gameObject.SetActive(false);
  }

  /// <summary>
  /// The bonus is round(base × ratio / 100) and is shown as "base + bonus". For example, base 250
  /// with ratio 12 gives 30, shown as "250 + 30". Math.Round rounds halves to even, so base 25 with
  /// ratio 10 gives 2.5, which rounds to 2.
  /// </summary>
  private void LoadEquipForce(int itemId, int level) {
    string equipScore = string.Empty;
    //强化增幅比例
    float raito = ConfigHelper.GetEquipEnhanceRatio(itemId, level);
    int baseScore = bnCommonHelper.ForceScoreCalc_Equip(itemId);
    // At level 0 only the base score is shown, whatever the ratio.
    if (level == 0) {
      equipScore = baseScore.ToString();
    } else {
      int enhanceBonus = (int)Math.Round(baseScore * raito / 100f);
      equipScore = string.Format("{0} <color=#cefbde>+ {1}</color>", baseScore,
      enhanceBonus);
    }

    txtScore.text = string.Format(LanguageMgr.Instance.GetText("DLGEQUIPINFO_131", "战斗力：{0}"), equipScore);
  }

  /// <summary>
  /// Clears the previous rows first, so repeated SetData calls do not stack rows. A missing
  /// EquipPropInfo throws, which ends the SetData call before the buttons are configured. Flat rows
  /// come first, then percentage rows, then quick. The quick row always passes level 0, so it never
  /// shows a bonus.
  /// </summary>
  private void LoadEquipProp(int ePropID, int level) {
    GameObjectUtil.ClearChildren(tsPropList);
    EquipPropInfo ePropInfo = ConfigMgr.Instance.GetEquipPropInfo(ePropID);
    if (ePropInfo == null) {
      throw new Exception(string.Format(LanguageMgr.Instance.GetText("DLGEQUIPINFO_146", "找不到装备属性id={0}"), ePropID));
    }
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_147", "气血加成"), ePropInfo.add_hp, level, false);
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_148", "攻击加成"), ePropInfo.add_attack, level, false);
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_149", "防御加成"), ePropInfo.add_defend, level, false);
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_150", "兵器加成"), ePropInfo.add_agi, level, false);
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_151", "外功加成"), ePropInfo.add_str, level, false);
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_152", "内功加成"), ePropInfo.add_mag, level, false);
    //其它属性加成指按百分比增加
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_153", "气血加成"), ePropInfo.add_hp_percent, level, true);
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_154", "攻击加成"), ePropInfo.add_attack_percent, level, true);
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_155", "防御加成"), ePropInfo.add_defend_percent, level, true);
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_156", "兵器加成"), ePropInfo.add_agi_percent, level, true);
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_157", "外功加成"), ePropInfo.add_str_percent, level, true);
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_158", "内功加成"), ePropInfo.add_mag_percent, level, true);
    AddEPropItem(LanguageMgr.Instance.GetText("DLGEQUIPINFO_194 ", "先攻加成"), ePropInfo.quick, 0, false);
  }

  /// <summary>
  /// Values of zero produce no row, so only the properties the item actually grants are listed.
  /// Percentage values are stored in hundredths: 1250 is shown as "12.50%". At a level with ratio
  /// 10, the bonus is round(1250 × 10 / 100) = 125, shown as "+ 1.25%".
  /// </summary>
  private void AddEPropItem(string title, int val, int level, bool ratio) {
    if (val == 0) {
      return;
    }
    string pro = string.Empty;
    //增幅
    float raito = ConfigHelper.GetEquipEnhanceRatio(eid, level);
    if (ratio) {
      if (level == 0) {
        pro = string.Format("{0}：{1:F2}%", title, val / 100f);
      } else {
        int bonus = (int)Math.Round(val * raito / 100f);
        pro = string.Format("{0}：{1:F2}% <color=#cefbde>+ {2:F2}%</color>", title, val / 100f,
          bonus / 100f);
      }
    } else {
      if (level == 0) {
        pro = string.Format("{0}：{1}", title, val);
      } else {
        int bonus = (int)Math.Round(val * raito / 100f);
        pro = string.Format("{0}：{1} <color=#cefbde>+ {2}</color>", title, val, bonus);
      }
    }
    // Each row is a clone of the goPropItem template under tsPropList, so the template must carry
    // a Text component.
    var go = GameObjectUtil.CreateItem(goPropItem, tsPropList);
    go.GetComponent<Text>().text = pro;
  }

  #region 操作方法

  /// <summary>
  /// The dialog closes only if EnhanceDlg opened and has a DlgEnhance component; otherwise it stays
  /// open. The enhance dialog receives etoken, so this path depends on SetData having been used.
  /// </summary>
  private void OnBtnUpgrade() {
    var obj = DlgMgr.Instance.ShowDlg("EnhanceDlg", DlgGroup.Middle);
    if (obj != null) {
      DlgEnhance dlg = obj.GetComponent<DlgEnhance>();
      if (dlg != null) {
        dlg.SetData(etoken);
        this.gameObject.SetActive(false);
      }
    }
  }

  private void OnBtnBuy() {
    OnBuyEvent?.Invoke(eid, itag);
  }

  private void OnBtnClose() {
    this.gameObject.SetActive(false);
  }

  /// <summary>
  /// Hiding happens before the callback, so a handler that reopens this dialog leaves it visible.
  /// </summary>
  private void OnBtnReplace() {
    this.gameObject.SetActive(false);
    OnReplaceEvent?.Invoke(eindex);
  }

  private void OnBtnTakeOff() {
    this.gameObject.SetActive(false);
    OnTakeOffEvent?.Invoke(eindex);
  }

  private void OnBtnCompose() {
    this.gameObject.SetActive(false);
    // Compose passes both the config id and the instance token.
    OnComposeEvent?.Invoke(eid, etoken);
  }
  #endregion
}
