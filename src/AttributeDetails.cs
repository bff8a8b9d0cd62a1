/*
 * Shows the player's aptitude values and the current hero's combat stats in a panel of Text
 * labels, and pops up a tip for a stat when its label is clicked. Awake looks up every label by
 * control name, makes the Back button hide the panel, and builds dic, which maps each label's
 * GameObject to a numeric config id. OnPropClick uses dic to find which label was clicked and
 * loads the matching LootTypeInfo. SetData fills the labels from PlayerMgr's player and hero, so
 * it has to run after Awake has assigned the labels.
 */
using Game.Config;
using DraroTia;
using Swift;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AttributeDetails : MonoBehaviour {
  /// <summary>
  /// The six aptitude labels are filled from the player's Profile; the labels below them are filled
  /// from the hero.
  /// </summary>
  private Text txtQXZZ;//气血资质
  private Text txtGJZZ;//攻击资质
  private Text txtFYZZ;//防御资质
  private Text txtBQZZ;//兵器资质
  private Text txtWGZZ;//外功资质
  private Text txtNGZZ;//内功资质

  private Text txtQX;//气血
  private Text txtNeili;//内力
  private Text txtQuick;//先攻
  private Text txtEnergy;//初始怒气
  private Text txtGJ;//攻击
  private Text txtCritical;//暴击
  private Text txtHit;//命中
  private Text txtBQ;//兵器
  private Text txtWG;//外功
  private Text txtNG;//内功
  private Text txtFY;//防御
  private Text txtDodge;//闪避
  private Text txtBlock;//格挡
  private Text txtCtcp;//暴击击破
  private Text txtBQProtect;//兵器防御
  private Text txtWGProtect;//外功防御
  private Text txtNGProtect;//内功防御

  private Button BackBtn;

  /// <summary>
  /// Maps each stat label's GameObject to the id passed to ConfigMgr.GetLootTypeInfo on click. Its
  /// keys are also the set of objects that receive click listeners. Dictionary.Add throws on a
  /// duplicate key, so every label must be a distinct GameObject.
  /// </summary>
  private Dictionary<GameObject, int> dic;

  void Awake() {
    // Every control is resolved by name through UICtrlPair, so these names must match the control
    // entries on the panel.
    var px = GetComponent<UICtrlPair>();
    txtQXZZ = px.GetCtrlComponent<Text>("txtQXZZ");
    txtGJZZ = px.GetCtrlComponent<Text>("txtGJZZ");

    txtFYZZ = px.GetCtrlComponent<Text>("txtFYZZ");

    txtBQZZ = px.GetCtrlComponent<Text>("txtBQZZ");

    txtWGZZ = px.GetCtrlComponent<Text>("txtWGZZ");

    txtNGZZ = px.GetCtrlComponent<Text>("txtNGZZ");

    txtQX = px.GetCtrlComponent<Text>("txtQX");
    txtNeili = px.GetCtrlComponent<Text>("txtNeili");

    txtQuick = px.GetCtrlComponent<Text>("txtQuick");

    txtEnergy = px.GetCtrlComponent<Text>("txtEnergy");
    txtGJ = px.GetCtrlComponent<Text>("txtGJ");

    txtCritical = px.GetCtrlComponent<Text>("txtCritical");

    txtHit = px.GetCtrlComponent<Text>("txtHit");

    txtBQ = px.GetCtrlComponent<Text>("txtBQ");

    txtWG = px.GetCtrlComponent<Text>("txtWG");

    txtNG = px.GetCtrlComponent<Text>("txtNG");
    txtFY = px.GetCtrlComponent<Text>("txtFY");

    txtDodge = px.GetCtrlComponent<Text>("txtDodge");

    txtBlock = px.GetCtrlComponent<Text>("txtBlock");

    txtCtcp = px.GetCtrlComponent<Text>("txtCtcp");

    txtBQProtect = px.GetCtrlComponent<Text>("txtBQProtect");

    txtWGProtect = px.GetCtrlComponent<Text>("txtWGProtect");

    txtNGProtect = px.GetCtrlComponent<Text>("txtNGProtect");
    // Back only deactivates the panel. The label texts stay as they were until SetData runs again.
    px.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(() => {
      this.gameObject.SetActive(false);
    });

    // Only the label-to-id pairs matter here; the order of the Add calls has no effect on lookups.
    dic = new Dictionary<GameObject, int>();
    dic.Add(txtQXZZ.gameObject, 101);
    dic.Add(txtGJZZ.gameObject, 102);
    dic.Add(txtFYZZ.gameObject, 103);
    dic.Add(txtBQZZ.gameObject, 104);
    dic.Add(txtWGZZ.gameObject, 105);
    dic.Add(txtNGZZ.gameObject, 106);

    dic.Add(txtQX.gameObject, 111);
    dic.Add(txtNeili.gameObject, 200);
    dic.Add(txtQuick.gameObject, 201);
    dic.Add(txtEnergy.gameObject, 310);
    dic.Add(txtGJ.gameObject, 112);
    dic.Add(txtCritical.gameObject, 208);
    dic.Add(txtHit.gameObject, 205);
    dic.Add(txtBQ.gameObject, 114);
    dic.Add(txtWG.gameObject, 115);
    dic.Add(txtNG.gameObject, 116);
    dic.Add(txtFY.gameObject, 113);
    dic.Add(txtDodge.gameObject, 206);
    dic.Add(txtBlock.gameObject, 207);
    dic.Add(txtCtcp.gameObject, 209);
    dic.Add(txtBQProtect.gameObject, 202);
    dic.Add(txtWGProtect.gameObject, 203);
    dic.Add(txtNGProtect.gameObject, 204);

    //为每个属性添加鼠标事件
    foreach (GameObject go in dic.Keys) {
      // All labels share one handler, which tells them apart through the dictionary rather than
      // through separate closures.
      EventTriggerListener.Get(go).onPointerClick.AddListener(OnPropClick);
    }

  }

  // Start is called before the first frame update
  void Start() {

  }

  // Update is called once per frame
  void Update() {

  }

  /// <summary>
  /// Returns before touching any label when the player has no hero, so the aptitude labels also
  /// keep their old text even though they come only from Profile. Each label uses a localized
  /// format string with an empty fallback; if a key is missing, string.Format("") yields an empty
  /// label instead of throwing.
  /// </summary>
  public void SetData() {
    var info = PlayerMgr.Instance.Player;
    Hero hero = info.HeroMgr.GetHero();
    if(hero == null) {
      return;
    }
    //四维先出来
    txtQXZZ.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_3", ""), info.Profile.QiXueZiZhi.ToString());
    txtGJZZ.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_4", ""), info.Profile.GongJiZiZhi.ToString());
    txtFYZZ.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_5", ""), info.Profile.FangYuZiZhi.ToString());
    txtBQZZ.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_6", ""), info.Profile.BingQiZiZhi.ToString());
    txtWGZZ.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_7", ""), info.Profile.WaiGongZiZhi.ToString());
    txtNGZZ.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_8", ""), info.Profile.NeiGongZiZhi.ToString());
    //属性值
    txtQX.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_10", ""), hero.HP.ToString());
    txtNeili.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_11", ""), hero.Neili.ToString());
    txtQuick.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_12", ""), hero.Quick.ToString());
    // The initial-energy label takes the text key 28, which falls outside the run used by the
    // neighbouring labels.
    txtEnergy.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_28", ""), hero.InitEnergy.ToString());
    txtGJ.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_14", ""), hero.Attack.ToString());
    txtCritical.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_15", ""), hero.Critical.ToString());
    txtHit.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_16", ""), hero.Hit.ToString());
    // The weapon, outer and inner skill labels show hero.Agi, hero.Str and hero.Mag respectively.
    txtBQ.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_17", ""), hero.Agi.ToString());
    txtWG.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_18", ""), hero.Str.ToString());
    txtNG.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_19", ""), hero.Mag.ToString());
    txtFY.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_21", ""), hero.Defend.ToString());
    txtDodge.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_22", ""), hero.Dodge.ToString());
    txtBlock.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_23", ""), hero.Block.ToString());
    txtCtcp.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_24", ""), hero.CriticalProtect.ToString());
    txtBQProtect.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_25", ""), hero.Weapon_resistance.ToString());
    txtWGProtect.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_26", ""), hero.Surgery_resistance.ToString());
    txtNGProtect.text = string.Format(LanguageMgr.Instance.GetText("AttributeDetails_27", ""), hero.Magic_resistance.ToString());
  }
  //点击每个属性显示属性明细对话框
  private void OnPropClick(UnityEngine.EventSystems.PointerEventData data) {
    // pointerPress is the object that received the press. Returning early on null or on an object
    // that is not a dic key keeps clicks on anything other than a registered label silent.
    GameObject currentClickObject = data.pointerPress;
    if(currentClickObject == null) {
      return;
    }

    if(!dic.ContainsKey(currentClickObject)) {
      return;
    }
    // A stat id with no LootTypeInfo entry opens no tip.
    LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo(dic[currentClickObject]);
    if(info == null) {
      return;
    }

    // The tip is anchored to the clicked label's transform, so it appears next to the stat that
    // was tapped.
    GameObject obj = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
    TipDlg dlg = obj.GetComponent<TipDlg>();
    dlg.SetData(info.name, info.desc, currentClickObject.transform);
  }
}
