/*
 * Drives a hub panel of four entry buttons plus an idle-reward button. Awake looks up controls by
 * name, wires the clicks, registers jump ids and subscribes to player profile changes; OnDestroy
 * removes those subscriptions. SetData does the initial fill: lock icons, main-line and tower
 * progress text, which entries are visible and which unlock hint shows, and then a refresh of the
 * panel's red point. After that, the profile listeners re-run SetMainInfo, SetTowerInfo and
 * SetLineActive when the main stage, the tower stage or the watched statistic changes. Entry
 * clicks open other dialogs and, on first entry, a guide dialog tracked by a RedPointHelper flag,
 * so later clicks skip it while the flag stays set.
 */
using Game.Config;
using DraroTia;
using ProjectS.Game;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

public class DlgBishi : MonoBehaviour
{
    Button btnMainLine;
    Button btnTower;
    Button btnTrial;
    Button btnArena;

    Text txtMoney;
    Text txtGold;
    Text txtGongfaPoint;
    Text txtCard;

    Button btnGet;

    /// <summary>
    /// goOpenTip and its two texts form one shared unlock hint. SetLineActive hides it before
    /// either Show*Coming method may fill it, so at most one hint shows at a time.
    /// </summary>
    GameObject goOpenTip;
    Text txtOpentip_Msg;
    Text txtOpentip_Name;

    private const string csIncomeFloat = "+{0:F2}/分";
    private const string csIncomeVal = "+{0}/分";
    // Use this for initialization
    void Awake()
    {
        UICtrlPair uiPair = base.GetComponent<UICtrlPair>();
        btnMainLine = uiPair.GetCtrlComponent<Button>("btnMainLine");
        btnTower = uiPair.GetCtrlComponent<Button>("btnTower");
        btnTrial = uiPair.GetCtrlComponent<Button>("btnTrial");
        btnArena = uiPair.GetCtrlComponent<Button>("btnArena");
        btnGet = uiPair.GetCtrlComponent<Button>("btnGet");
        btnMainLine.onClick.AddListener(OnBtnMainLine);
        btnTower.onClick.AddListener(OnBtnTower);
        btnTrial.onClick.AddListener(OnBtnTrial);
        btnArena.onClick.AddListener(OnBtnArena);
        btnGet.onClick.AddListener(OnBtnGet);

        txtMoney = uiPair.GetCtrlComponent<Text>("txtMoney");
        txtGold = uiPair.GetCtrlComponent<Text>("txtGold");
        txtGongfaPoint = uiPair.GetCtrlComponent<Text>("txtGongfaPoint");
        txtCard = uiPair.GetCtrlComponent<Text>("txtCard");

        goOpenTip = uiPair.GetCtrl("goOpentip");
        txtOpentip_Msg = uiPair.GetCtrlComponent<Text>("opentipmsg");
        txtOpentip_Name = uiPair.GetCtrlComponent<Text>("opentipname");

        // Registers this transform under the "DlgBishi" key. SetData later calls Perform with the
        // same key to refresh this panel's red point.
        RedPointMgr.Instance.Register("DlgBishi", transform);

        // These subscriptions keep the panel live after SetData. OnDestroy removes each one with
        // the same handler, so the profile holds no reference to a destroyed panel.
        PlayerMgr.Instance.Player.Profile.AddListener("mstage", OnMainStageChange);
        PlayerMgr.Instance.Player.Profile.AddListener("tstage", OnTowerChange);
        PlayerMgr.Instance.Player.Profile.AddListener("trial", OnTrialChange);
        PlayerMgr.Instance.Player.StatisticProfile.AddListener("103", OnChallengeTimesChange);

        JumpRegister();
    }
    private void OnDestroy()
    {
        PlayerMgr.Instance.Player.Profile.RemoveListener("mstage", OnMainStageChange);
        PlayerMgr.Instance.Player.Profile.RemoveListener("tstage", OnTowerChange);
        PlayerMgr.Instance.Player.Profile.RemoveListener("trial", OnTrialChange);
        PlayerMgr.Instance.Player.StatisticProfile.RemoveListener("103", OnChallengeTimesChange);
    }
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void JumpRegister()
    {
        // Ids 401 to 404 let JumpMgr open these entries from elsewhere. Note that 404 maps to the
        // idle-reward handler, not to the arena button.
        JumpMgr.Instance.Register(400 + 1, OnBtnMainLine);//主线
        JumpMgr.Instance.Register(400 + 2, OnBtnTower);//闯塔
        JumpMgr.Instance.Register(400 + 3, OnBtnTrial);//武动乾坤
        JumpMgr.Instance.Register(400 + 4, OnBtnGet);//闯荡江湖
    }

    /// <summary>
    /// Initial fill, called after Awake. The main-line lock icon shows below age 10; tower and
    /// trial are never locked here, and the arena is always locked. SetLineActive then decides
    /// visibility, and tower info is refreshed only if that button ended up visible.
    /// </summary>
    public void SetData()
    {
        // Hands the idle-reward button to FuncActivateMgr under this function view id.
        FuncActivateMgr.Instance.RegisterFunc(btnGet.gameObject, (int)Swift.Lib.FuncView.eFuncViewOnlineReward);//离线收益
        int age = PlayerMgr.Instance.Player.Profile.Age;
        SetLock(btnMainLine.transform, age >= 10);

        SetLock(btnTower.transform, true);
        SetLock(btnTrial.transform, true);
        SetLock(btnArena.transform, false);
        SetMainInfo();
        SetLineActive();

        if (btnTower.gameObject.activeSelf)
        {
            SetTowerInfo();
        }
        if (btnTrial.gameObject.activeSelf)
        {
            SetTrialInfo();
        }

        RedPointMgr.Instance.Perform("DlgBishi");
    }

    /// <summary>
    /// Shows each entry only once its threshold is reached: tower at main stage 261 or more, trial
    /// at tower stage 10020 or more, arena at main stage 1085 or more. At exactly 261 (or exactly
    /// 10020) the matching info is also filled here. For example, mstage 260 hides the tower and
    /// shows its unlock hint, while 261 shows the tower with fresh counts.
    /// </summary>
    void SetLineActive()
    {
        int mstage = PlayerMgr.Instance.Player.Profile.MainStage;
        int tstage = PlayerMgr.Instance.Player.Profile.TowerStage;
        SetVisible(btnTower.gameObject, mstage >= 261);
        // The hint is hidden first so it reflects only the current state. ShowTrialComing returns
        // early while the tower hint is active, so the tower hint wins when both entries are
        // hidden.
        goOpenTip.SetActive(false);
        if (btnTower.gameObject.activeSelf)
        {
            if (mstage == 261)
            {
                SetTowerInfo();
            }
        }
        else
        {
            ShowTowerComing();
        }
        SetVisible(btnTrial.gameObject, tstage >= 10020);
        if (btnTrial.gameObject.activeSelf)
        {
            if (tstage == 10020)
            {
                SetTrialInfo();
            }
        }
        else
        {
            ShowTrialComing();
        }
        SetVisible(btnArena.gameObject, mstage >= 1085);
    }

    /// <summary>
    /// Stage 0 means no main stage is recorded, so the first stage is looked up through
    /// GetMainNextStage(0) only to confirm config exists. The tip shows the next stage's
    /// process_desc, and only at age 10 or above; below that age the text is left as it was. A
    /// missing config entry clears the tip.
    /// </summary>
    void SetMainInfo()
    {
        PlayerData data = PlayerMgr.Instance.Player;
        int age = data.Profile.Age;
        StageInfo info = null;
        if (data.Profile.MainStage == 0)
        {
            info = ConfigMgr.Instance.GetStageInfo(ConfigMgr.Instance.GetMainNextStage(0));
        }
        else
        {
            info = ConfigMgr.Instance.GetStageInfo(data.Profile.MainStage);
        }

        if (info != null)
        {
            if (age >= 10)
            {
                StageInfo nextInfo = ConfigMgr.Instance.GetStageInfo(ConfigMgr.Instance.GetMainNextStage(data.Profile.MainStage));
                if (nextInfo != null)
                {
                    btnMainLine.transform.Find("Title/Tip").GetComponent<Text>().text = string.Format(LanguageMgr.Instance.GetText("DLGBISHI_131", "当前: {0}"), nextInfo.process_desc);
                }
            }
        }
        else
        {
            btnMainLine.transform.Find("Title/Tip").GetComponent<Text>().text = string.Empty;
        }
    }

    /// <summary>
    /// Follows the SetMainInfo pattern for the tower, without the age check and with an added daily
    /// count line. It returns at once while the tower button is hidden, so listener calls before
    /// unlock change nothing.
    /// </summary>
    void SetTowerInfo()
    {
        if (!btnTower.gameObject.activeSelf) return;

        PlayerData data = PlayerMgr.Instance.Player;
        int age = data.Profile.Age;
        StageInfo info = null;
        if (data.Profile.TowerStage == 0)
        {
            info = ConfigMgr.Instance.GetStageInfo(ConfigMgr.Instance.GetTowerNextStage(0));
        }
        else
        {
            info = ConfigMgr.Instance.GetStageInfo(data.Profile.TowerStage);
        }

        if (info != null)
        {
            StageInfo nextInfo = ConfigMgr.Instance.GetStageInfo(ConfigMgr.Instance.GetTowerNextStage(data.Profile.TowerStage));
            if (nextInfo != null)
            {
                btnTower.transform.Find("Title/Tip").GetComponent<Text>().text = string.Format(LanguageMgr.Instance.GetText("DLGBISHI_156", "当前: {0}"), nextInfo.process_desc);
            }

            //今日闯塔次数未满
            int left = PlayerMgr.Instance.Player.StatisticProfile.TowerPassTime_Daily;
            // The remaining count is 50 minus today's passes: 12 passes give 38. At 50 or more
            // passes the result is zero or negative, which ShowChallengeTimes prints as 0 with the
            // reset note.
            ShowChallengeTimes(btnTower.transform.Find("Title/Count").GetComponent<Text>(), 50 - left);
        }
        else
        {
            btnTower.transform.Find("Title/Tip").GetComponent<Text>().text = string.Empty;
            btnTower.transform.Find("Title/Count").GetComponent<Text>().text = string.Empty;
        }
    }

    void SetTrialInfo()
    {

    }

    /// <summary>
    /// A positive value prints the number. Zero or below uses a fixed text containing 0, so a
    /// negative count never appears.
    /// </summary>
    void ShowChallengeTimes(Text txtTimes, int left)
    {
        if (left > 0)
        {
            txtTimes.text = string.Format(LanguageMgr.Instance.GetText("DLGBISHI_201", "剩余过关次数：<color=#cefbde>{0}</color>"), left);
        }
        else
        {
            txtTimes.text = LanguageMgr.Instance.GetText("DLGBISHI_205", "剩余过关次数：<color=#FF696B>0</color>（每日8点重置）");
        }
    }

    /// <summary>
    /// Builds the tower unlock hint from stage 261's process_desc. If that stage has no config, the
    /// hint stays hidden because SetLineActive already turned it off.
    /// </summary>
    void ShowTowerComing()
    {
        StageInfo stageInfo = ConfigMgr.Instance.GetStageInfo(261);
        if (stageInfo == null) return;
        string strTip = string.Format(LanguageMgr.Instance.GetText("DLGBISHI_213", "闯荡江湖通过<color=#FF696B>{0}</color>，可开启"), stageInfo.process_desc);
        txtOpentip_Msg.text = strTip;
        txtOpentip_Name.text = LanguageMgr.Instance.GetText("DLGBISHI_215", "『拜山踢馆』");
        goOpenTip.SetActive(true);
    }

    void ShowTrialComing()
    {
        if (goOpenTip.activeSelf) return;
        // The 20 is written into the hint as a fixed number; it is not read from config.
        string strTip = string.Format(LanguageMgr.Instance.GetText("DLGBISHI_225", "拜山踢馆通过<color=#FF696B>{0}层</color>，可开启"), 20);
        txtOpentip_Msg.text = strTip;
        txtOpentip_Name.text = LanguageMgr.Instance.GetText("DLGBISHI_227", "『武动乾坤』");
        goOpenTip.SetActive(true);
    }

    /// <summary>
    /// The flag means unlocked: the Title/Lock icon is shown when isactive is false.
    /// </summary>
    void SetLock(Transform tf, bool isactive)
    {
        tf.Find("Title/Lock").gameObject.SetActive(!isactive);
    }

    void SetVisible(GameObject go, bool isactive)
    {
        go.SetActive(isactive);
    }

    void OnBtnMainLine()
    {
        // Uses the same age-10 gate as the lock icon in SetData; a locked click only shows a tip.
        if (PlayerMgr.Instance.Player.Profile.Age < 10)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("DLGBISHI_246", "{0}岁开启"), 10));
            return;
        }
        DlgMgr.Instance.ShowDlg("ChallengeDlg", DlgGroup.Middle, null);
        // On first entry, the main-line guide also opens over ChallengeDlg and the flag is set, so
        // later clicks skip the guide.
        if (!RedPointHelper.Instance.CheckKnown("EnterMainStage"))
        {
            GameObject go = DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle, null);
            GuideDlg gd = go.GetComponent<GuideDlg>();
            gd.SetData((int)GuideId.MainLine);
            RedPointHelper.Instance.SetKnown("EnterMainStage");
        }
    }

    void OnBtnTower()
    {
        DlgMgr.Instance.ShowDlg("TowerDlg", DlgGroup.Middle, null);

        if (!RedPointHelper.Instance.CheckKnown("TowerKnown"))
        {
            RedPointHelper.Instance.SetKnown("TowerKnown");
        }
        
        // Stores the visit time under "TowerDaily", then refreshes red point 4 so its state can be
        // recomputed.
        RedPointHelper.Instance.SetTime("TowerDaily");
        RedPointMgr.Instance.Perform(4);//日常

        if (!RedPointHelper.Instance.CheckKnown("EnterTower"))
        {
            GameObject go = DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle, null);
            GuideDlg gd = go.GetComponent<GuideDlg>();
            gd.SetData((int)GuideId.Tower);
            RedPointHelper.Instance.SetKnown("EnterTower");
        }
    }

    void OnBtnTrial()
    {
        DlgMgr.Instance.ShowDlg("TrialDlg", DlgGroup.Middle, null);

        if (!RedPointHelper.Instance.CheckKnown("TrialKnown"))
        {
            RedPointHelper.Instance.SetKnown("TrialKnown");
        }
      
        // Refreshes the same red point as the tower handler, but stores no visit time for the
        // trial.
        RedPointMgr.Instance.Perform(4);//日常

        if (!RedPointHelper.Instance.CheckKnown("EnterTrial"))
        {
            GameObject go = DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle, null);
            GuideDlg gd = go.GetComponent<GuideDlg>();
            gd.SetData((int)GuideId.Trial);
            RedPointHelper.Instance.SetKnown("EnterTrial");
        }
    }

    /// <summary>
    /// The arena click only shows a tip; no dialog opens.
    /// </summary>
    void OnBtnArena()
    {
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGBISHI_321", "敬请期待"));
    }

    void OnBtnGet()
    {
        DlgMgr.Instance.ShowDlg("AFKDlg", DlgGroup.Middle, null);
    }

    /// <summary>
    /// The main stage drives both the main tip and which entries unlock, so both are refreshed.
    /// </summary>
    void OnMainStageChange(object oldval, object newval)
    {
        SetMainInfo();
        SetLineActive();
    }

    /// <summary>
    /// A tower stage change alters the tower text and can unlock the trial entry, so visibility is
    /// recomputed too.
    /// </summary>
    void OnTowerChange(object oldval, object newval)
    {
        SetTowerInfo();
        SetLineActive();
    }

    void OnTrialChange(object oldval, object newval)
    {
        SetTrialInfo();
    }

    /// <summary>
    /// Fires when statistic "103" changes and refreshes the daily tower count.
    /// </summary>
    void OnChallengeTimesChange(object oldval, object newval)
    {
        SetTowerInfo();
        SetTrialInfo();
    }
}
