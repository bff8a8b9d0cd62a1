/*
 * Shows one lottery pool option and lets the player switch to it. While enabled, it is registered
 * for player data sync under its instance id and redraws whenever the profile changes. It
 * highlights itself when Profile.LotteryType equals its type field and counts down from the last
 * switch time. Tapping a non-current option asks for confirmation, then sends the switch request.
 */
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using Swift.Server;
using DraroTia;

public class SwitchItemCtrl : MonoBehaviour
{
    /// <summary>
    /// Pool number this item stands for, compared with Profile.LotteryType; it is set outside this
    /// code.
    /// </summary>
    public int type;
    private GameObject grayOb;
    private GameObject highLightOb;
    private Text timeTxt;
    private CountDownCtrl cdCtrl;

    private string[] typeNames = new string[] { "东", "西", "南", "北", "东" };
    private void Awake()
    {
        UICtrlPair ctrls = GetComponent<UICtrlPair>();
        grayOb = ctrls.GetCtrl("GrayOb");
        highLightOb = ctrls.GetCtrl("HighLightOb");
        timeTxt = ctrls.GetCtrlComponent<Text>("TimeTxt");
        // The button sits on the grey object, which is active only for non-current pools, so the
        // current pool cannot be tapped.
        grayOb.GetComponent<Button>().onClick.AddListener(OnSwitchBtn);
        cdCtrl = gameObject.AddComponent<CountDownCtrl>();
    }


    private void OnEnable()
    {
        // Register and unregister use the same instance-id key, so disabling removes the routine
        // added on enable.
        IDirtyObject.RegisterSyncRoutine(0, this.GetInstanceID().ToString(), OnSyncPlayerData);
        ShowInfo();
    }

    private void OnDisable()
    {
        IDirtyObject.UnregisterSyncRoutine(0, this.GetInstanceID().ToString());
    }

    private void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        if (d is PlayerProfile)
        {
            ShowInfo();
        }
    }

    private void ShowInfo()
    {
        cdCtrl.Stop();
        PlayerData player = PlayerMgr.Instance.Player;
        int curType = player.Profile.LotteryType;

        grayOb.SetActive(curType != type);
        highLightOb.SetActive(curType == type);
        if (curType == type)
        {
            long idleTime = player.Profile.LotterySwitchTime;
            // 86400000 is 24 × 60 × 60 × 1000, so the countdown targets one day after the last
            // switch when times are in milliseconds.
            long nextTime = idleTime + 86400000L;
            cdCtrl.SetData(nextTime, (t) =>
            {
                timeTxt.text = DlgHelper.GetTimeDesc(t);
            }, () =>
            {
                cdCtrl.Stop();
            });
        }
    }

    private void OnSwitchBtn()
    {
        SingleInstance<MsgBoxMgr>.Instance.ShowOKCancelMessage(LanguageMgr.Instance.GetText("SWITCHITEMCTRL_73", "提示"), 
            LanguageMgr.Instance.GetText("SWITCHITEMCTRL_73_1", "是否切换卡池"), () =>
        {
            Dbase req = new Dbase();
            req.Add("type", this.type);
            GameSession.Instance.SendAsyn(MsgID.CMD_LOTTERY_SWITCH, req, res =>
            {
                // Success has no handler here; the highlight moves only when a profile sync runs
                // ShowInfo again.
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                }
            });
        });
    }
}
