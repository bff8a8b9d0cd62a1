/*
 * An entry in a gongfa list. It shows either an active view with floor progress or a full tip, or
 * an inactive view saying whether activation is currently affordable. SetData stores the id and
 * the caller's callback, and then draws. A click opens GongfaDlg for this id and hooks Refresh
 * into that dialog's OnProgressChanged. After an upgrade this entry therefore redraws itself and
 * passes its id to UpgradeEvent. Every draw also re-evaluates this entry's red point.
 */
using DraroTia.Business;
using Game.Config;
using DraroTia;
using System;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

public class GongfaItem : MonoBehaviour
{
  private GameObject goActive;
  private Text txtName_Active;
  private GameObject goFullTip;
  private Slider sdProgress;
  private Text txtProgress;

  private GameObject goInactive;
  private Text txtName_Inactive;
  private GameObject goActivateTip;
  private GameObject goInactiveTip;

  public int gfID;

  /// <summary>
  /// The caller's callback, stored by SetData. It is invoked with gfID after the opened dialog
  /// reports a progress change.
  /// </summary>
  public Action<int> UpgradeEvent;

  private const int ItemID = 3201;

  private void Awake()
  {
    UICtrlPair ctrl = GetComponent<UICtrlPair>();
    goActive = ctrl.GetCtrl("goActive");
    txtName_Active = ctrl.GetCtrlComponent<Text>("txtName_Active");
    goFullTip = ctrl.GetCtrl("goFullTip");
    sdProgress = ctrl.GetCtrlComponent<Slider>("sdProgress");
    txtProgress = ctrl.GetCtrlComponent<Text>("txtProgress");
    goInactive = ctrl.GetCtrl("goInactive");
    txtName_Inactive = ctrl.GetCtrlComponent<Text>("txtName_Inactive");
    goActivateTip = ctrl.GetCtrl("goActivateTip");
    goInactiveTip = ctrl.GetCtrl("goInactiveTip");
    goActive.GetComponent<Button>().onClick.AddListener(OnItemClick);
    goInactive.GetComponent<Button>().onClick.AddListener(OnItemClick);
  }

  void Start()
  {

  }

  void Update()
  {

  }

  public void SetData(int gongfaID, Action<int> OnUpgrade)
  {
    gfID = gongfaID;
    UpgradeEvent = OnUpgrade;
    ShowInfo();
  }

  public void RefreshState()
  {
    ShowInfo();
  }

  private void ShowInfo()
  {
    GongfaInfo info = ConfigMgr.Instance.GetGongfaInfo(gfID);
    // Progress comes from GetGongfaProgress, while GongfaDlg reads the GongfaList entry directly.
    int progress = PlayerMgr.Instance.Player.GrowProfile.GetGongfaProgress(gfID);
    txtName_Active.text = info.name;
    txtName_Inactive.text = info.name;
    if (bnCommonHelper.IsGongfaActive(progress))
    {
      goActive.SetActive(true);
      goInactive.SetActive(false);
      if (ConfigHelper.IsGongfaFull(gfID, progress))
      {
        goFullTip.SetActive(true);
        sdProgress.gameObject.SetActive(false);
        txtProgress.gameObject.SetActive(false);
      }
      else
      {
        goFullTip.SetActive(false);
        sdProgress.gameObject.SetActive(true);
        txtProgress.gameObject.SetActive(true);
        int total = ConfigHelper.GetTotalFloorCnt(gfID);
        int nextPoint = bnCommonHelper.GetNextGongfaPoint(info.grade, progress);
        int floor = ConfigMgr.Instance.GetGongfaEffectInfo(nextPoint).floor;
        // The float cast avoids integer division. For example, floor 2 of 5 total gives a slider
        // value of 0.4 and the text "2/5".
        sdProgress.value = (float)floor / total;
        txtProgress.text = string.Format(@"{0}/{1}", floor, total);
      }
    }
    else
    {
      goActive.SetActive(false);
      goInactive.SetActive(true);
      // The entry counts as activatable only when the condition group holds and the first point's
      // cost is covered. That cost is the ItemID count for a key point and gongfa points
      // otherwise, the same rule GongfaDlg uses to display material.
      bool bCouldActive = bnCommonHelper.IsCondGpActive(PlayerMgr.Instance.Player, info.condition);
      if (bCouldActive)
      {
        //是否材料满足
        int nextPoint = bnCommonHelper.GetNextGongfaPoint(info.grade, progress);
        GongfaEffectInfo nextEp = ConfigMgr.Instance.GetGongfaEffectInfo(nextPoint);
        if (nextEp.key_point == 1)
        {
          bCouldActive = nextEp.item_num <= bnCommonHelper.GetStuffCount(PlayerMgr.Instance.Player, ItemID, false);
        }
        else
        {
          bCouldActive = nextEp.gongfa_point <= PlayerMgr.Instance.Player.GrowProfile.GongfaPoint;
        }
      }
      goActivateTip.SetActive(bCouldActive);
      goInactiveTip.SetActive(!bCouldActive);
    }
    RefreshRedPoint();
  }

  public void RefreshRedPoint()
  {
    Dbase ext = new Dbase();
    ext.Add(@"gfid", gfID);
    // Red point 3031 is evaluated for this gfid, and the mark is shown or hidden on this entry's
    // transform.
    if (RedPointMgr.Instance.Perform(3031, ext))
    {
      RedPointHelper.Instance.ShowRedPoint(transform);
    }
    else
    {
      RedPointHelper.Instance.HideRedPoint(transform);
    }
  }

  private void OnItemClick()
  {
    GameObject go = DlgMgr.Instance.ShowDlg(@"GongfaDlg", DlgGroup.Middle, null);
    if (go != null)
    {
      GongfaDlg script = go.GetComponent<GongfaDlg>();
      script.SetData(gfID);
      // Plain assignment leaves this entry's Refresh as the dialog's only progress handler and
      // replaces any handler set before.
      script.OnProgressChanged = Refresh;
    }
  }

  private void Refresh()
  {
    ShowInfo();
    if (UpgradeEvent != null)
    {
      UpgradeEvent(gfID);
    }
  }
}
