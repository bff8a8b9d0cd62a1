/*
 * Sect menu panel whose buttons open the rank-up, shop, lottery and skill list dialogs, plus an
 * external research page, with red point markers. The buttons are public fields, and Awake finds
 * each button's "redpoint" child. SetData sets the stage-gated red points, the skill red point and
 * the research button's visibility; RefreshData recomputes only the skill red point. Each gated
 * click handler checks the same stage threshold as the red point logic, opens its dialog, then
 * marks the feature known once and broadcasts "RedPointRead".
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using Swift;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

public class DlgMenpai : MonoBehaviour {

  /// <summary>
  /// These must be assigned before Awake runs, because Awake dereferences them. Each of the bar,
  /// market, skill and upgrade buttons needs a child named "redpoint"; otherwise Find returns null
  /// and reading .gameObject throws.
  /// </summary>
  public Button btnUpgrade;
  public Button btnMarket;
  public Button btnBar;
  public Button btnHorse;
  public Button btnSkill;
  public Button btnJoinResearch;
  private GameObject goWineRedPoint;//红点
  private GameObject goMarketRedPoint;
  private GameObject goSkillRedPoint;
  private GameObject goUpgradeRedPoint;

  void Awake() {
    btnUpgrade.onClick.AddListener(btnUpgrade_OnClick);
    btnMarket.onClick.AddListener(btnMarket_OnClick);
    btnBar.onClick.AddListener(btnBar_OnClick);
    btnHorse.onClick.AddListener(btnHorse_OnClick);
    btnSkill.onClick.AddListener(btnSkill_OnClick);
    btnJoinResearch.onClick.AddListener(btnJoinReseach_OnClick);

    goWineRedPoint = btnBar.transform.Find("redpoint").gameObject;
    goMarketRedPoint = btnMarket.transform.Find("redpoint").gameObject;
    goSkillRedPoint = btnSkill.transform.Find("redpoint").gameObject;
    goUpgradeRedPoint = btnUpgrade.transform.Find("redpoint").gameObject;
    
  }

  void OnDestroy() {
  }

  // Use this for initialization
  void Start() {

  }

  // Update is called once per frame
  void Update() {

  }

  public void SetData() {
    DealRedPoint(PlayerMgr.Instance.Player.Profile.MainStage);
    DealTempRedPoint();

    DealResearchEnable();
  }

  public void RefreshData() {
    DealTempRedPoint();
  }

  /// <summary>
  /// 处理红点
  /// </summary>
  private void DealRedPoint(int stageid) {
    goWineRedPoint.SetActive(false);
    goMarketRedPoint.SetActive(false);
    goUpgradeRedPoint.SetActive(false);
    if (!RedPointHelper.Instance.CheckKnown("wineKnown") && stageid >= GlobalConst.WineShopUnlock) {
      goWineRedPoint.SetActive(true);
    }
    if (!RedPointHelper.Instance.CheckKnown("marketKnown") && stageid >= GlobalConst.MarketUnlock) {
      goMarketRedPoint.SetActive(true);
    }
    if (!RedPointHelper.Instance.CheckKnown("upgradeKnown") && stageid >= GlobalConst.UpgradeUnlock) {
      goUpgradeRedPoint.SetActive(true);
    }
  }

  /// <summary>
  /// 处理临时红点数据：技能飘红等等
  /// </summary>
  private void DealTempRedPoint() {
    //技能采用读取技能列表，只要有技能未读则显示红点
    foreach (Skill si in PlayerMgr.Instance.Player.SkillMgr.Values) {
      if (!si.priv && !si.IsCheck) {
        goSkillRedPoint.gameObject.SetActive(true);
        return;
      }
    }
    goSkillRedPoint.gameObject.SetActive(false);
  }

  /// <summary>
  /// The research button is visible from ResearchUnlock onward.
  /// </summary>
  private void DealResearchEnable() {
    if (PlayerMgr.Instance.Player.Profile.MainStage >= GlobalConst.ResearchUnlock) {
      btnJoinResearch.gameObject.SetActive(true);
    } else {
      btnJoinResearch.gameObject.SetActive(false);
    }
  }

  private void btnUpgrade_OnClick() {
    // The lock test here uses <, the opposite of DealRedPoint's >=, so the button opens exactly
    // when its red point could be shown.
    if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.UpgradeUnlock) {
      MsgBoxMgr.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("DLGMENPAI_123", "完成{0}可解锁【进阶】"), Game.Config.ConfigHelper.GetLevelName(GlobalConst.UpgradeUnlock)));
      return;
    }

    DlgMgr.Instance.ShowDlg("HeroRankUpDlg", DlgGroup.Middle);

    //红点已读
    if (RedPointHelper.Instance.CheckKnown("upgradeKnown")) {
      return;
    }
    RedPointHelper.Instance.SetKnown("upgradeKnown");
    goUpgradeRedPoint.SetActive(false);
    EventSystemManager.Instance.Execute("RedPointRead", null);
  }

  private void btnMarket_OnClick() {
    if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.MarketUnlock) {
      MsgBoxMgr.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("DLGMENPAI_137", "完成{0}可解锁【集市】"), Game.Config.ConfigHelper.GetLevelName(GlobalConst.MarketUnlock)));
      return;
    }

    DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Middle);

    //红点已读
    if (RedPointHelper.Instance.CheckKnown("marketKnown")) {
      return;
    }
    RedPointHelper.Instance.SetKnown("marketKnown");
    goMarketRedPoint.SetActive(false);
    EventSystemManager.Instance.Execute("RedPointRead", null);
  }

  private void btnBar_OnClick() {
    if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.WineShopUnlock) {
      MsgBoxMgr.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("DLGMENPAI_151", "完成{0}可解锁【酒馆】"), Game.Config.ConfigHelper.GetLevelName(GlobalConst.WineShopUnlock)));
      return;
    }
    
      DlgMgr.Instance.ShowDlg("LotteryDlg", DlgGroup.Middle);
      //红点已读
      if (RedPointHelper.Instance.CheckKnown("wineKnown")) {
        return;
      }
      RedPointHelper.Instance.SetKnown("wineKnown");
      goWineRedPoint.SetActive(false);
      EventSystemManager.Instance.Execute("RedPointRead", null);

    
    
  }

  private void btnHorse_OnClick() {
  }

  private void btnSkill_OnClick() {
    // Only the marker is hidden here; DealTempRedPoint recomputes it from each skill's IsCheck on
    // the next SetData or RefreshData.
    goSkillRedPoint.SetActive(false);
    GameObject obj = DlgMgr.Instance.ShowDlg("SkillListDlg", DlgGroup.Middle);
    SkillListDlg dlg = obj.GetComponent<SkillListDlg>();
    if (dlg != null) {
      dlg.SetData();
    }
  }

  private void btnJoinReseach_OnClick() {
    // Opens the survey page in the system browser and, at the same time, sends the DoneResearch
    // request without waiting for the page.
    Application.OpenURL("https://survey.example/jq/research.aspx");
    GameSession.Instance.SendAsyn((int)RpcRequest.DoneResearch, null, DoneResearch);
  }

  /// <summary>
  /// On success, reapplies the MainStage-based visibility rule to the research button. On failure,
  /// shows the response's description as a tip.
  /// </summary>
  private void DoneResearch(Swift.Lib.Dbase args) {
    if (RpcResponseUtil.IsSuccess(args)) {
      DealResearchEnable();
    } else {
      MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(args));
    }
  }

}
