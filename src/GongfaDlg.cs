/*
 * Shows one gongfa chosen through SetData: its name and score, a list of key-point effects, and
 * then either its activation conditions or the nodes of its current floor. It also shows the
 * material needed for the next step and the action buttons. ShowInfo is the single redraw path.
 * Each Show method reads the player's progress for gfid again from GongfaList, so a redraw always
 * reflects the player data. All three action buttons send the same request. A successful reply
 * redraws, raises OnProgressChanged, and opens a tip dialog when the player's new point is a key
 * point.
 */
using DraroTia.Business;
using Game.Config;
using DraroTia;
using DraroTia;
using System;
using System.Collections.Generic;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GongfaDlg : MonoBehaviour
{
  private Text txtName;
  private Text txtScore;

  private Transform tfKeyList;
  private GameObject goKeyItem;

  private GameObject goCondition;
  private Transform tfConditonList;
  private GameObject goConditionItem;

  private GameObject goProgress;
  private Transform tfNodes;
  /// <summary>
  /// Holds the eleven node slots found in Awake, in order Node1..Node11, with 1-based Index values.
  /// ShowNodes fills them from the current floor's points.
  /// </summary>
  private List<GongfaNodeItem> NodeList;
  private Text txtProgress;

  private GameObject goRequire;
  private Image imgMaterial;
  private Image imgFrame;
  private Text txtCount;

  private Button btnActivate;
  private Button btnUpgrade;
  private Button btnBreakout;
  private Button btnReturn;
  private Button btnBack;

  /// <summary>
  /// The gongfa id set by SetData. Every Show method and the upgrade request read it.
  /// </summary>
  private int gfid;

  /// <summary>
  /// Called after a successful upgrade, once this dialog has redrawn. GongfaItem assigns its own
  /// refresh here.
  /// </summary>
  public Action OnProgressChanged;

  /// <summary>
  /// The item counted as material when the next point is a key point. OnMatClick uses it too.
  /// </summary>
  private const int ItemID = 3201;

  private void Awake()
  {
    UICtrlPair ctrl = GetComponent<UICtrlPair>();
    //基础信息
    txtName = ctrl.GetCtrlComponent<Text>("txtName");
    txtScore = ctrl.GetCtrlComponent<Text>("txtScore");
    //关键点
    tfKeyList = ctrl.GetCtrlComponent<Transform>("tfKeyList");
    goKeyItem = ctrl.GetCtrl("goKeyItem");
    //未激活条件
    goCondition = ctrl.GetCtrl("goCondition");
    tfConditonList = ctrl.GetCtrlComponent<Transform>("tfConditonList");
    goConditionItem = ctrl.GetCtrl("goConditionItem");
    //节点
    goProgress = ctrl.GetCtrl("goProgress");
    tfNodes = ctrl.GetCtrlComponent<Transform>("tfNodes");
    txtProgress = ctrl.GetCtrlComponent<Text>("txtProgress");
    //升级材料
    goRequire = ctrl.GetCtrl("goRequire");
    imgMaterial = ctrl.GetCtrlComponent<Image>("imgMaterial");
    imgFrame = ctrl.GetCtrlComponent<Image>("imgFrame");
    EventTriggerListener.Get(imgFrame.gameObject).onPointerClick.AddListener(OnMatClick);
    txtCount = ctrl.GetCtrlComponent<Text>("txtCount");
    //功能按钮
    btnActivate = ctrl.GetCtrlComponent<Button>("btnActivate");
    btnUpgrade = ctrl.GetCtrlComponent<Button>("btnUpgrade");
    btnBreakout = ctrl.GetCtrlComponent<Button>("btnBreakout");
    // Activate, upgrade and breakout share one handler and one request. ShowFunc decides which of
    // them is visible.
    btnActivate.onClick.AddListener(OnBtnUpgrade);
    btnUpgrade.onClick.AddListener(OnBtnUpgrade);
    btnBreakout.onClick.AddListener(OnBtnUpgrade);
    btnReturn = ctrl.GetCtrlComponent<Button>("btnReturn");
    btnReturn.onClick.AddListener(OnBtnReturn);
    //关闭
    btnBack = ctrl.GetCtrlComponent<Button>("btnBack");
    btnBack.onClick.AddListener(delegate ()
    {
      gameObject.SetActive(false);
    });

    NodeList = new List<GongfaNodeItem>();
    // Each child Node1..Node11 under tfNodes must exist and carry a GongfaNodeItem. If Find
    // returns null, GetComponent throws here.
    for (int i = 1; i <= 11; ++i)
    {
      GongfaNodeItem item = tfNodes.Find(string.Format("Node{0}", i)).GetComponent<GongfaNodeItem>();
      item.Index = i;
      NodeList.Add(item);
    }

    // Registers this dialog under "GongfaDlg". ShowInfo later performs that key with the current
    // gfid.
    RedPointMgr.Instance.Register("GongfaDlg", transform);
  }

  void Start()
  {

  }

  void Update()
  {

  }

  public void SetData(int gongfaid)
  {
    // ShowInfo uses the controls bound in Awake, so SetData works only after Awake has run.
    gfid = gongfaid;
    ShowInfo();
  }

  /// <summary>
  /// 显示信息
  /// </summary>
  private void ShowInfo()
  {
    GongfaInfo gongfaInfo = ConfigMgr.Instance.GetGongfaInfo(gfid);
    txtName.text = gongfaInfo.name;
    int progress = PlayerMgr.Instance.Player.GrowProfile.GongfaList.QueryInt(gfid.ToString());
    // The score is computed from the gongfa's grade and the raw progress, and it is shown only
    // when the gongfa is active.
    if (bnCommonHelper.IsGongfaActive(progress))
    {
      txtScore.text = string.Format(LanguageMgr.Instance.GetText(@"GONGFADLG_111", "心法评分：{0}"), ConfigHelper.GetGongfaScore(gongfaInfo.grade, progress));
    }
    else
    {
      txtScore.text = LanguageMgr.Instance.GetText(@"GONGFADLG_113", "未激活");
    }
    //激活所需关键点效果
    ShowKeyPoint();
    //激活条件
    goCondition.SetActive(progress < 1);
    //节点
    goProgress.SetActive(progress >= 1);
    if (bnCommonHelper.IsGongfaActive(progress))
    {
      ShowNodes();
    }
    else
    {
      ShowCondition();
    }
    //升级
    ShowMaterial();
    ShowFunc();
    //刷新红点
    Dbase ext = new Dbase();
    ext.Add(@"gfid", gfid);
    RedPointMgr.Instance.Perform("GongfaDlg", ext);
  }

  /// <summary>
  /// 显示关键节点信息
  /// </summary>
  private void ShowKeyPoint()
  {
    int progress = PlayerMgr.Instance.Player.GrowProfile.GongfaList.QueryInt(gfid.ToString());
    // Each pair maps a point id (key) to a key-point info id (value). A point counts as reached
    // when its id is not above progress. For example, with progress 105, point 104 is drawn light
    // green and point 110 grey.
    Dictionary<int, int> keyDict = ConfigHelper.GetKeyPoint(gfid);
    GongfaEffectInfo info = null;
    GongfaKeyPInfo keyInfo = null;
    string keyDesc = string.Empty;
    GameObjectUtil.ClearChildren(tfKeyList);
    foreach (KeyValuePair<int, int> pair in keyDict)
    {
      info = ConfigMgr.Instance.GetGongfaEffectInfo(pair.Key);
      keyInfo = ConfigMgr.Instance.GetGongfaKeyPInfo(pair.Value);
      // Floor 0 entries are labelled as activation effects, and the others are labelled with their
      // floor number.
      if (info.floor == 0)
      {
        keyDesc = string.Format(@"{0} {1}", LanguageMgr.Instance.GetText(@"GONGFADLG_145", "领悟激活"), keyInfo.effect_desc);
      }
      else
      {
        keyDesc = string.Format(LanguageMgr.Instance.GetText(@"GONGFADLG_147", "【{0}层激活】 {1}"), info.floor, keyInfo.effect_desc);
      }
      Text txtKeyDesc = GameObjectUtil.CreateItem(goKeyItem, tfKeyList).transform.Find("Prop").GetComponent<Text>();
      txtKeyDesc.text = keyDesc;
      //是否已激活
      if (pair.Key <= progress)
      {
        txtKeyDesc.color = new Color(206f / 255f, 251f / 255f, 222f / 255f, 255f / 255f);
      }
      else
      {
        txtKeyDesc.color = new Color(184f / 255f, 184f / 255f, 184f / 255f, 255f / 255f);
      }
    }
  }

  /// <summary>
  /// 显示条件信息
  /// </summary>
  private void ShowCondition()
  {
    GongfaInfo info = ConfigMgr.Instance.GetGongfaInfo(gfid);
    GameObjectUtil.ClearChildren(tfConditonList);
    List<CondInfo> condList = ConfigHelper.GetConditionsInGp(info.condition);
    GameObject go = null;
    PlayerData player = PlayerMgr.Instance.Player;
    Text txtPoint = null;
    for (int i = 0; i < condList.Count; ++i)
    {
      go = GameObjectUtil.CreateItem(goConditionItem, tfConditonList);
      txtPoint = go.transform.Find("Desc").GetComponent<Text>();
      txtPoint.text = condList[i].desc;
      // A condition state of 1 shows the Sign mark and white text. Any other state hides the mark
      // and tints the text red.
      if (player.GrowProfile.GetCondState(condList[i].id) == 1)
      {
        txtPoint.color = Color.white;
        go.transform.Find("Sign").gameObject.SetActive(true);
      }
      else
      {
        txtPoint.color = new Color(255f / 255f, 105f / 255f, 107f / 255f);
        go.transform.Find("Sign").gameObject.SetActive(false);
      }
    }
  }

  /// <summary>
  /// 显示节点
  /// </summary>
  private void ShowNodes()
  {
    GongfaInfo info = ConfigMgr.Instance.GetGongfaInfo(gfid);
    //当前进度
    int progress = PlayerMgr.Instance.Player.GrowProfile.GongfaList.QueryInt(gfid.ToString());
    //当前最后一个点
    int point = bnCommonHelper.GetNextGongfaPoint(info.grade, progress);
    //升级阶段
    int floor = ConfigMgr.Instance.GetGongfaEffectInfo(point).floor;
    if (floor == 0)
    {
      floor = floor + 1;
    }
    //本层所有节点
    List<GongfaEffectInfo> nodeList = ConfigHelper.GetGongfaPointsOnFloor(info.grade, floor);
    // Sorting by ascending id lines the points up with slots Node1..Node11. Slots past the floor's
    // point count are hidden, and points past the eleventh slot get no slot.
    nodeList.Sort(Sort);
    int cntActive = 0;
    for (int i = 0; i < NodeList.Count; ++i)
    {
      if (i >= nodeList.Count)
      {
        NodeList[i].gameObject.SetActive(false);
        continue;
      }
      NodeList[i].gameObject.SetActive(true);
      NodeList[i].SetData(gfid, nodeList[i]);
      // Points before the next point count as lit. For example, with point 104 on a floor holding
      // 101..105, three of five are counted.
      if (nodeList[i].id < point)
      {
        ++cntActive;
      }
    }
    // Before the gongfa is full the text shows floor and lit/total, for example "3/5" for point
    // 104 on a floor of 101..105. Once full it shows the completion text in green.
    if (!ConfigHelper.IsGongfaFull(gfid, progress))
    {
      txtProgress.text = string.Format(LanguageMgr.Instance.GetText(@"GONGFADLG_209", "当前：{0}层 {1}/{2}"), floor, cntActive, nodeList.Count);
      txtProgress.color = Color.white;
    }
    else
    {
      txtProgress.text = LanguageMgr.Instance.GetText(@"GONGFADLG_214", "心法圆满");
      txtProgress.color = new Color(206f / 255f, 251f / 255f, 222f / 255f);
    }
  }

  private int Sort(GongfaEffectInfo aInfo, GongfaEffectInfo bInfo)
  {
    // Ascending order by point id.
    return aInfo.id.CompareTo(bInfo.id);
  }

  /// <summary>
  /// Set to 1 when the next step costs ItemID and to 0 when it costs gongfa points. OnMatClick
  /// reads the value left by the last ShowMaterial.
  /// </summary>
  private int CurMaterial;
  /// <summary>
  /// 显示材料
  /// </summary>
  private void ShowMaterial()
  {
    int progress = PlayerMgr.Instance.Player.GrowProfile.GongfaList.QueryInt(gfid.ToString());
    if (ConfigHelper.IsGongfaFull(gfid, progress))
    {
      goRequire.SetActive(false);
      return;
    }
    goRequire.SetActive(true);
    GongfaInfo info = ConfigMgr.Instance.GetGongfaInfo(gfid);
    // An active gongfa's next point is progress + 1, so point ids on a path are consecutive, for
    // example 104 then 105. Before activation the first point on floor 0 is used.
    int nextPoint = progress;
    if (bnCommonHelper.IsGongfaActive(progress))
    {
      nextPoint = progress + 1;
    }
    else
    {
      nextPoint = ConfigHelper.GetFirstPointOnFloor(info.grade, 0);
    }
    GongfaEffectInfo epInfo = ConfigMgr.Instance.GetGongfaEffectInfo(nextPoint);
    //当前数量
    int curCount = 0;
    //需求数量
    int needCount = 0;
    // A key point costs item_num of ItemID. Any other point costs gongfa_point from the player's
    // pool, shown with the fixed frame "3".
    if (epInfo.key_point == 1)
    {
      CurMaterial = 1;
      ItemInfo item = ConfigMgr.Instance.GetItemInfo(ItemID);
      imgMaterial.sprite = IconMgr.GetItem(item.icon.ToString());
      imgFrame.sprite = IconMgr.GetComFrame(item.rank.ToString());
      curCount = bnCommonHelper.GetStuffCount(PlayerMgr.Instance.Player, ItemID, false);
      needCount = epInfo.item_num;
    }
    else
    {
      CurMaterial = 0;
      imgMaterial.sprite = IconMgr.GetBonus(BonusType.GongfaPoint.ToString());
      imgFrame.sprite = IconMgr.GetComFrame("3");
      curCount = PlayerMgr.Instance.Player.GrowProfile.GongfaPoint;
      needCount = epInfo.gongfa_point;
    }
    // A shortfall shows the current amount in red, for example "<color=red>3</color> / 5".
    if (curCount < needCount)
    {
      txtCount.text = string.Format(@"<color=red>{0}</color> / {1}", curCount, needCount);
    }
    else
    {
      txtCount.text = string.Format(@"{0} / {1}", curCount, needCount);
    }
  }

  /// <summary>
  /// 显示功能
  /// </summary>
  private void ShowFunc()
  {
    int progress = PlayerMgr.Instance.Player.GrowProfile.GongfaList.QueryInt(gfid.ToString());
    // Inactive shows only Activate. Full shows no button. Otherwise the next point's key_point
    // flag chooses between Upgrade and Breakout, and with a missing effect entry neither is
    // switched on.
    if (!bnCommonHelper.IsGongfaActive(progress))
    {
      btnActivate.gameObject.SetActive(true);
      btnUpgrade.gameObject.SetActive(false);
      btnBreakout.gameObject.SetActive(false);
      return;
    }
    else if (ConfigHelper.IsGongfaFull(gfid, progress))
    {
      btnActivate.gameObject.SetActive(false);
      btnUpgrade.gameObject.SetActive(false);
      btnBreakout.gameObject.SetActive(false);
      return;
    }
    //显示按钮
    btnActivate.gameObject.SetActive(false);
    int point = bnCommonHelper.GetNextGongfaPoint(ConfigMgr.Instance.GetGongfaInfo(gfid).grade, progress);
    GongfaEffectInfo epInfo = ConfigMgr.Instance.GetGongfaEffectInfo(point);
    if (epInfo != null)
    {
      btnUpgrade.gameObject.SetActive(epInfo.key_point != 1);
      btnBreakout.gameObject.SetActive(epInfo.key_point == 1);
    }
  }

  private void OnBtnUpgrade()
  {
    //请求心法突破/升级
    Dbase db = new Dbase();
    // Only gfid is sent. The same message covers activation, upgrade and breakout.
    db.Add(@"gfid", gfid);
    GameSession.Instance.SendAsyn(MsgID.CMD_GONGFA_ACTIVATE, db, OnUpgradeCallback, true, 4000L, false);
  }

  private void OnUpgradeCallback(Dbase db)
  {
    if (RpcResponseUtil.IsSuccessAll(db))
    {
      // The redraw comes before OnProgressChanged, so this dialog is updated before the list
      // item's Refresh runs.
      ShowInfo();
      if (OnProgressChanged != null)
      {
        OnProgressChanged();
      }
      // The progress is read again after the reply. If the point now reached is a key point, the
      // tip dialog opens for it with the flag set to true.
      int progress = PlayerMgr.Instance.Player.GrowProfile.GongfaList.QueryInt(gfid.ToString());
      GongfaEffectInfo ep = ConfigMgr.Instance.GetGongfaEffectInfo(progress);
      if (ep.key_point == 1)
      {
        GameObject dlgGO = DlgMgr.Instance.ShowDlg("GongfaUpgradeTipDlg", DlgGroup.Middle, null);
        if (dlgGO != null)
        {
          GongfaUpgradeTipDlg script = dlgGO.GetComponent<GongfaUpgradeTipDlg>();
          script.SetData(gfid, progress, true);
        }
      }
    }
    else
    {
      Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(db));
    }
  }

  private void OnMatClick(PointerEventData data)
  {
    if (CurMaterial == 1)
    {
      // The item info dialog is opened for ItemID when the shown material is the item.
      DlgItemInfo itemInfoDlg = DlgMgr.Instance.ShowDlg(@"CommonInfo/DlgItemInfo", DlgGroup.Middle, null).GetComponent<DlgItemInfo>();
      if (itemInfoDlg != null)
      {
        itemInfoDlg.SetData_Info(ItemID, string.Empty);
      }
    }
    else
    {
      // If no loot-type entry exists for gongfa points, the click does nothing.
      LootTypeInfo lootInfo = ConfigMgr.Instance.GetLootTypeInfo(BonusType.GongfaPoint);
      if (lootInfo == null)
      {
        return;
      }
      DlgMgr.Instance.ShowDlg(@"TipDlg", DlgGroup.Middle, null).GetComponent<TipDlg>().SetData(lootInfo.name, LanguageMgr.Instance.GetText(@"GONGFADLG_347", "描述：") + lootInfo.desc, imgFrame.transform);
    }
  }

  private void OnBtnReturn()
  {
  }
}
