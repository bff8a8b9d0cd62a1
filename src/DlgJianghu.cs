/*
 * Handles the hub dialog with two buttons, each unlocked by the player's main stage progress.
 * SetData shows a red point on a button when its feature is unlocked and not yet marked known. A
 * click below the unlock stage only shows a tip; otherwise it opens the matching dialog. The first
 * open also marks the feature known, hides the point and raises the RedPointRead event.
 */
using UnityEngine;
using UnityEngine.UI;


public class DlgJianghu : MonoBehaviour
{
    public Button btnTower;
    public Button btnTrain;

    GameObject  goTowerRedPoint;
    GameObject  goTrainRedPoint;

    private void Awake()
    {
        btnTower.onClick.AddListener(btnShow_OnClick);
        btnTrain.onClick.AddListener(btnWanted_OnClick);

        // Each button must have a child named "redpoint" or Awake fails.
        goTowerRedPoint = btnTower.transform.Find("redpoint").gameObject;
        goTrainRedPoint = btnTrain.transform.Find("redpoint").gameObject;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    #region API

    public void SetData()
    {
        DealRedPoint(PlayerMgr.Instance.Player.Profile.MainStage);
    }

    #endregion

    /// <summary>
    /// Both points are hidden first, so calling this again never leaves a stale point showing.
    /// </summary>
    void DealRedPoint(int stageid)
    {
        goTowerRedPoint.SetActive(false);
        goTrainRedPoint.SetActive(false);

        // Shown only while the key is not known and the stage has reached the unlock constant;
        // comparing with >= means the unlock stage itself qualifies.
        if (!RedPointHelper.Instance.CheckKnown("towerKnown") && stageid >= GlobalConst.ForceShowUnlock) {
            goTowerRedPoint.SetActive(true);
        }

        if (!RedPointHelper.Instance.CheckKnown("trainKnown") && stageid >= GlobalConst.TrainUnlock) {
            goTrainRedPoint.SetActive(true);
        }
    }

    private void btnShow_OnClick()
    {
        if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.ForceShowUnlock)
        {
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("DLGJIANGHU_63", "完成{0}可解锁【铜人阵】"), Game.Config.ConfigHelper.GetLevelName(GlobalConst.ForceShowUnlock)));
            return;
        }
        DlgMgr.Instance.ShowDlg("TowerDlg", DlgGroup.Middle, null);

        // Once the key is known, later clicks only open the dialog and skip the event.
        if (RedPointHelper.Instance.CheckKnown("towerKnown")) {
            return;
        }

        RedPointHelper.Instance.SetKnown("towerKnown");
        goTowerRedPoint.SetActive(false);
        EventSystemManager.Instance.Execute("RedPointRead", null);
    }

    private void btnWanted_OnClick()
    {
        // Same flow as btnShow_OnClick, using TrainUnlock, "trainKnown" and the trial dialog.
        if (PlayerMgr.Instance.Player.Profile.MainStage <  GlobalConst.TrainUnlock)
        {
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("DLGJIANGHU_77", "完成{0}可解锁【试炼】"), Game.Config.ConfigHelper.GetLevelName(GlobalConst.TrainUnlock)));
            return;
        }
        DlgMgr.Instance.ShowDlg("TrialDlg", DlgGroup.Middle, null);

        if (RedPointHelper.Instance.CheckKnown("trainKnown")) {
            return;
        }

        RedPointHelper.Instance.SetKnown("trainKnown");
        goTrainRedPoint.SetActive(false);
        EventSystemManager.Instance.Execute("RedPointRead", null);
    }
}
