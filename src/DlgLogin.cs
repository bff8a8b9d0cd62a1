/*
 * Drives the login screen: picking a display name, logging in through MibelorSDKHelper, then
 * logging in to the game server and running the setup that follows. Start wires the buttons and
 * either restores a saved name from PlayerPrefs or draws a random one from a name list. The login
 * button locks itself, and the SDK callback stores the player id and token before starting an
 * AsynLoginRequest. When that request ends, the button is unlocked, session data is saved, this
 * dialog is hidden and the main dialog opens. The firstLogin flag links the name setup in Start to
 * DealNameAfterLogin, which stores the name only on a first login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MileTro;
using ProjectS.Game;
using Swift;
using Swift.Lib;
using Swift.Server;
using Swift.Data.Log;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game.Statistics;


public class DlgLogin : MonoBehaviour
{
	public Button btnLogin;
	public InputField ipfMyID;
	public InputField ipfTempID;

	public Button btnTest;
    public BattleDlg battleDlg;

    #region 名字处理

    public Button btnGiveName;
    public InputField ipfMyName;

    /// <summary>
    /// True when no non-empty name is stored under namekey. It decides whether the name button is
    /// shown, and whether the name is saved after a successful login.
    /// </summary>
    private bool firstLogin = true;

    #endregion

    public Button btnAgeTip;

    public GameObject goLoginTip;

    AsynLoginRequest loginReq = null;
	void Start(){
		btnLogin.onClick.AddListener(BtnLoginClick);
        btnGiveName.onClick.AddListener(OnBtnGiveNameClick);
        btnTest.onClick.AddListener(OnTest);
        btnAgeTip.onClick.AddListener(OnAgeTip);
        DlgMgr.Instance.SetTextInChildren(gameObject);


        #region 名字处理

        string myName = PlayerPrefs.GetString(namekey);
        // A missing key and a stored empty string both count as a first login.
        firstLogin = !PlayerPrefs.HasKey(namekey);
        if (!firstLogin)
        {
            firstLogin = string.IsNullOrEmpty(myName);
        }
        btnGiveName.gameObject.SetActive(firstLogin);
        if (!firstLogin)
        {
            ipfMyName.text = myName;
            ipfMyName.enabled = false;
        }
        else
        {
            OnBtnGiveNameClick();
        }

        #endregion

        // The temp id field is shown only when FrozenFlag is 1. Any text in it later replaces the
        // player id in LoginToGameServer.
        if (GlobalConst.FrozenFlag == 1) {
            ipfTempID.gameObject.SetActive(true);
        }
	}
    

    const string namekey = "username";

    public void OnBtnGiveNameClick()
    {
        byte[] dataByte = ResourceMgr.Instance.ReadBytes("Configs/name.txt");
        if (dataByte == null)
        {
            return;
        }
        // The bytes are decoded as UTF-8 and split on both CR and LF, with empty entries removed.
        // So CRLF and LF files both give one name per line.
        string strGBK = System.Text.Encoding.UTF8.GetString(dataByte);

        char[] split = new char[] { '\r', '\n' };
        string[] retStr = strGBK.Split(split, StringSplitOptions.RemoveEmptyEntries);
        int beLength = retStr.Length;

        // With int arguments, Random.Range excludes the upper bound, so the index falls between 0
        // and Length-1.
        int idx1 = (int)UnityEngine.Random.Range(0, beLength);

        ipfMyName.text = retStr[idx1];
    }

    void LTLogin() {
        MibelorSDKHelper.Login(LTLoginCallBack);
    }

    IEnumerator DelayUnlock()
    {
        yield return new WaitForSeconds(10);

        UnlockDlg();
    }

    /// <summary>
    /// The SDK result arrives as JSON text. The button is unlocked first, so the success, failure
    /// and exception paths all leave it pressable.
    /// </summary>
    void LTLoginCallBack(string data) {
        try
        {
            LogHelper.Log("LTLoginCallBack:" + data);

            UnlockDlg();

            Dbase db = new Dbase();
            db.ImportJson(data);
            int status = 0;
            // A missing or non-numeric status makes TryParse give 0, which takes the failure
            // branch. Only status 1 goes on to the game server.
            int.TryParse(db.QueryString("status"), out status);
            if (status == 1)
            {
                Player.Instance.PlayerID = db.QueryString("userId");
                Player.Instance.LTToken = db.QueryString("token");

                LoginToGameServer();
            }
            else
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("登录失败");
            }
        }
        catch
        {
            UnlockDlg();
        }
    }

    void BtnLoginClick()
    {
        if (string.IsNullOrEmpty(ipfMyName.text) == true)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("DLGLOGIN_96", "先取个名字吧"));
            return;
        }

        LockDlg();

        try
        {
            LTLogin();
        }
        catch
        {
            UnlockDlg();
        }
    }

    void LoginToGameServer()
    {
        try
        {
            LogHelper.Log("LoginToGameServer");
            // A non-empty temp id overrides the id the SDK returned.
            if (!string.IsNullOrEmpty(ipfTempID.text))
            {
                Player.Instance.PlayerID = ipfTempID.text;
            }

            // The completion lambda passes back the request it belongs to, so
            // OnEndAsynLoginRequest can compare it with loginReq.
            loginReq = new AsynLoginRequest(Player.Instance.PlayerID, Global.LoginIp, Global.LoginPort, ipfMyName.text, (AsynLoginRequest req) => { OnEndAsynLoginRequest(req); });
            loginReq.Start();
        }
        catch
        {
            UnlockDlg();
        }
    }

    void OnEndAsynLoginRequest(AsynLoginRequest req)
    {
        UnlockDlg();

        LogHelper.Log("OnEndAsynLoginRequest");
        // Every completion unlocks the button, but only the request still held in loginReq is
        // processed. A reply for a request that has been replaced or cleared is dropped.
        if (loginReq != req)
        {
            return;
        }

        int result = loginReq.LoginResult;
        // LoginResult 2 is handled as failure and clears loginReq. Every other value takes the
        // success path.
        if (result == 2)
        { //fail
            loginReq = null;
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(req.CurErrDesc);
        }
        else
        { //success
            Dbase data = PlayerMgr.Instance.LoginData;
            data.Set("account", loginReq.Account);
            data.Set("ticket", loginReq.Ticket);
            data.Set("guid", loginReq.Guid);
            data.Set("lsIp", loginReq.LSIp);
            data.Set("lsPort", loginReq.LSPort);

            GameSession gameSession = new GameSession(req.CurClient);
            // The name is stored before the dialog is hidden and the managers are initialised.
            DealNameAfterLogin();
            gameObject.SetActive(false);
            SingleInstance<TalkingDataHelper>.Instance.UserLogin(Player.Instance.PlayerID, PlayerMgr.Instance.Player.Profile.Name, 0);

            FuncActivateMgr.Instance.Init();

            SystemUnlockMgr.Instance.Init();
            RedPointMgr.Instance.Init();

            DlgMgr.Instance.ShowDlg("MainDlg", DlgGroup.Normal);
            if (PlayerMgr.Instance.Player.GrowProfile.GetChoicePro() != -1)
            {
                DlgMgr.Instance.ShowDlg("InitialDlg", DlgGroup.Top);
            }

            // Registration and the pay call run only for new players when the language is not
            // English. Pay additionally needs Profile.num divisible by 5: num 10 or 15 calls it,
            // num 12 does not.
            if (GlobalConst.myLanguage != LanguageType.English && DraroTia.Business.bnCommonHelper.IsNewPlayer(PlayerMgr.Instance.Player))
            {
                MibelorSDKHelper.Register();
                LogHelper.Log(LanguageMgr.Instance.GetText("DLGLOGIN_148", "新用户注册！"));

                // Simulation of consumption
                if (PlayerMgr.Instance.Player.Profile.num % 5 == 0)
                {
                    MibelorSDKHelper.Pay();
                    LogHelper.Log(LanguageMgr.Instance.GetText("DLGLOGIN_153", "模拟付费！"));
                }
            }

            if (DraroTia.Business.bnCommonHelper.IsNewPlayer(PlayerMgr.Instance.Player))
            {
                NoticeHelper.DeleteAllNotice();
            }

            ChatMgr.Instance.Init();
        }
    }

    /// <summary>
    /// Prefers the profile name when a player object exists, otherwise keeps the typed text. An
    /// exception while reading it is only logged, so the name is still saved.
    /// </summary>
    private void DealNameAfterLogin()
    {
        if (firstLogin)
        {
            string myName = ipfMyName.text;
            try
            {
                if (PlayerMgr.Instance.Player != null)
                {
                    myName = PlayerMgr.Instance.Player.Profile.Name;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(ex.Message);
            }
            PlayerPrefs.SetString(namekey, myName);
        }
    }

    void OnBtnUserCenter()
    {
        MibelorSDKHelper.UserCenter();
    }

    /// <summary>
    /// 战斗模拟
    /// </summary>
    void OnTest()
    {
        // The unit id lists are fixed. Note that right is passed to NewBattle before left. The
        // battle runs synchronously, and its report goes both into the id field as text and to
        // battleDlg.
        List<string> left = new List<string>();
        left.Add("1111");
        left.Add("1411");
        left.Add("1711");

        List<string> right = new List<string>();
        right.Add("1211");
        right.Add("1511");
        right.Add("1811");
        DraroTia.Battle.Battle b = DraroTia.Battle.BattleMgr.NewBattle(PlayerMgr.Instance.Player, right, left, false, true);
        b.RunBattle();

        Dbase data = b.report.GetData();

        ipfMyID.text = data.ToString();
        battleDlg.gameObject.SetActive(true);
        battleDlg.SetData(data);
    }

    private void OnAgeTip()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
        go.GetComponent<RuleDlg>().SetData(16);
    }

    /// <summary>
    /// LockDlg and UnlockDlg change the label, interactivity and label color together. Every
    /// failure path calls UnlockDlg so the button can be pressed again.
    /// </summary>
    private void LockDlg()
    {
        btnLogin.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("DLGLOGIN_273", "登录中");
        btnLogin.interactable = false;
        DlgHelper.ChangeColor(btnLogin.GetComponentInChildren<Text>(), "FFFFFF");
    }

    private void UnlockDlg()
    {
        btnLogin.GetComponentInChildren<Text>().text = LanguageMgr.Instance.GetText("DLGLOGIN_280", "开始");
        btnLogin.interactable = true;
        DlgHelper.ChangeColor(btnLogin.GetComponentInChildren<Text>(), "FFF773");
    }
}
