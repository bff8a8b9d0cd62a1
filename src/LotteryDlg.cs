/*
 * Runs the lottery dialog: it shows gem and ticket counts, the current camp, a switch countdown
 * and a bonus progress bar, and it sends draw and bonus requests to the server. Awake caches the
 * named controls and wires the buttons and toggles. OnEnable registers a player-data sync
 * callback, so every profile sync calls ShowInfo again until OnDisable removes it. The two toggles
 * pick the normal or the camp tab, and ShowCampInfo shows the matching costs and ticket buttons.
 * Server replies for draws and bonuses open the one- or ten-result panel.
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LotteryDlg : MonoBehaviour
{
    Text gemTxt;
    Text campTicketTxt;
    Text normTicketTxt;
    Text timeTxt;
    Text oneCostTxt;
    Text tenCostTxt;
    Text progressTxt;
    Image campImg;
    Image campImg2;
    Image switchImg;
    Image progressImg;

    Toggle normTg;
    Toggle campTg;

    LotteryOnePanel onePanel;
    LotteryTenPanel tenPanel;

    CountDownCtrl cdCtrl;

    Button BonusBtn;
    Button infoBtn;
    Button oneBtnNormalTicket;
    Button tenBtnNormalTicket;
    Button oneBtnCampTicket;
    Button tenBtnCampTicket;
    private void Awake()
    {
        UICtrlPair ui = GetComponent<UICtrlPair>();
        gemTxt = ui.GetCtrlComponent<Text>("GemTxt");
        campTicketTxt = ui.GetCtrlComponent<Text>("CampTicketTxt");
        normTicketTxt = ui.GetCtrlComponent<Text>("NormTicketTxt");
        timeTxt = ui.GetCtrlComponent<Text>("TimeTxt");
        oneCostTxt = ui.GetCtrlComponent<Text>("OneCostTxt");
        tenCostTxt = ui.GetCtrlComponent<Text>("TenCostTxt");
        progressTxt = ui.GetCtrlComponent<Text>("ProgressTxt");
        campImg = ui.GetCtrlComponent<Image>("CampImg");
        campImg2 = ui.GetCtrlComponent<Image>("CampImg2");
        progressImg = ui.GetCtrlComponent<Image>("ProgressImg");
        switchImg = ui.GetCtrlComponent<Image>("SwitchBtn");

        normTg = ui.GetCtrlComponent<Toggle>("NormTg");
        campTg = ui.GetCtrlComponent<Toggle>("CampTg");

        // The buttons differ only in the arguments they pass to Lottery. Plain buttons send cost
        // type 1, normal-ticket buttons send 2 and camp-ticket buttons send 3, each with a count
        // of 1 or 10.
        ui.GetCtrlComponent<Button>("OneBtn").onClick.AddListener(delegate
        {
            Lottery(1, 1);
        });

        ui.GetCtrlComponent<Button>("TenBtn").onClick.AddListener(delegate
        {
            Lottery(10, 1);
        });

        oneBtnNormalTicket = ui.GetCtrlComponent<Button>("OneBtnNormalTicket");
        oneBtnNormalTicket.onClick.AddListener(delegate
        {
            Lottery(1, 2);
        });

        tenBtnNormalTicket = ui.GetCtrlComponent<Button>("TenBtnNormalTicket");
        tenBtnNormalTicket.onClick.AddListener(delegate
        {
            Lottery(10, 2);
        });

        oneBtnCampTicket = ui.GetCtrlComponent<Button>("OneBtnCampTicket");
        oneBtnCampTicket.onClick.AddListener(delegate
        {
            Lottery(1, 3);
        });

        tenBtnCampTicket = ui.GetCtrlComponent<Button>("TenBtnCampTicket");
        tenBtnCampTicket.onClick.AddListener(delegate
        {
            Lottery(10, 3);
        });


        // Clicking the gem counter's parent shows a tip for loot type 1. If that config entry is
        // missing, the click does nothing.
        EventTriggerListener.Get(gemTxt.transform.parent.gameObject).onPointerClick.AddListener(delegate (UnityEngine.EventSystems.PointerEventData d)
        {
            LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo(1);
            if (info == null)
            {
                return;
            }
            TipDlg td = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle, null).GetComponent<TipDlg>();
            td.SetData(info.name, LanguageMgr.Instance.GetText("LOTTERYDLG_73", "描述：") + info.desc, gemTxt.transform);
        });

        infoBtn = ui.GetCtrlComponent<Button>("InfoBtn");
        // Marks the rules as read before opening them, so later ShowInfo calls keep the red point
        // hidden. Rule page 5 is shown on the normal tab and 6 on the camp tab.
        infoBtn.onClick.AddListener(delegate
        {
            RedPointHelper.Instance.SetKnown("LotteryRuleKnown");
            SetRuleRedPoint(false);

            RuleDlg dlg = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle, null).GetComponent<RuleDlg>();
            if(normTg.isOn)
            {
                dlg.SetData(5);
            }
            else
            {
                dlg.SetData(6);
            }
        });

        ui.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(delegate
        {
            gameObject.SetActive(false);
        });

        ui.GetCtrlComponent<Button>("SwitchBtn").onClick.AddListener(delegate
        {
            DlgMgr.Instance.ShowDlg("LotterySwitchDlg", DlgGroup.Middle, null);
        });

        BonusBtn = ui.GetCtrlComponent<Button>("BonusBtn");
        BonusBtn.onClick.AddListener(GetBonus);

        normTg.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn)
            {
                ShowCampInfo();
            }
        });

        campTg.onValueChanged.AddListener(delegate (bool isOn)
        {
            if (isOn)
            {
                // Below the unlock stage the camp tab refuses to open. Turning normTg on fires its
                // own listener, which redraws the normal tab.
                if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.CampLotteryUnlock)
                {
                    MsgBoxMgr.Instance.ShowTipMessage(string.Format(LanguageMgr.Instance.GetText("LOTTERYDLG_100", "完成{0}可解锁【阵营召唤】"), ConfigHelper.GetLevelName(GlobalConst.CampLotteryUnlock)));
                    normTg.isOn = true;
                }
                else
                {
                    ShowCampInfo();
                }
            }
        });

        onePanel = ui.GetCtrlComponent<LotteryOnePanel>("OnePanel");
        tenPanel = ui.GetCtrlComponent<LotteryTenPanel>("TenPanel");

        // The countdown component is added here because Awake runs before OnEnable, and OnEnable's
        // ShowInfo already uses cdCtrl.
        cdCtrl = gameObject.AddComponent<CountDownCtrl>();
    }

    private void OnEnable()
    {
        // The key is the instance ID, and OnDisable must pass the same key to remove this
        // callback.
        IDirtyObject.RegisterSyncRoutine(0, GetInstanceID().ToString(), OnSyncPlayerData);

        ShowInfo();

    }

    private void OnDisable()
    {
        IDirtyObject.UnregisterSyncRoutine(0, GetInstanceID().ToString());
    }

    private void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase attribits)
    {
        // Only profile syncs trigger a redraw; other dirty objects are ignored.
        if (d is DraroTia.PlayerProfile)
        {
            ShowInfo();
        }
    }

    void ShowInfo()
    {
        PlayerData post = PlayerMgr.Instance.Player;
        gemTxt.text = post.Profile.Gem.ToString();

        // Stuff id 1 feeds the normal ticket count and id 2 the camp ticket count.
        normTicketTxt.text = bnCommonHelper.GetStuffCount(post, 1, false).ToString();
        campTicketTxt.text = bnCommonHelper.GetStuffCount(post, 2, false).ToString();

        ShowCampInfo();
        ShowProgress();

        // ShowInfo runs again on every profile sync, so the running countdown is stopped before a
        // new one is set.
        cdCtrl.Stop();
        // The countdown ends 24 hours (86,400,000 ms) after LotterySwitchTime.
        long endTime = post.Profile.LotterySwitchTime + 24 * 3600 * 1000;
        cdCtrl.SetData(endTime, delegate (long t)
        {
            timeTxt.text = DlgHelper.GetTimeDesc(t);
        }, delegate ()
        {
            cdCtrl.Stop();
        });
        SetRuleRedPoint(!RedPointHelper.Instance.CheckKnown("LotteryRuleKnown"));
    }

    void ShowCampInfo()
    {
        PlayerData model = PlayerMgr.Instance.Player;
        // The same camp sprite, chosen by the player's LotteryType, goes on all three images.
        // campImg2 and the switch image are shown only on the camp tab.
        campImg.sprite = IconMgr.GetCamp(model.Profile.LotteryType.ToString());
        campImg2.sprite = IconMgr.GetCamp(model.Profile.LotteryType.ToString());
        campImg2.gameObject.SetActive(campTg.isOn);
        switchImg.sprite = IconMgr.GetCamp(model.Profile.LotteryType.ToString());
        switchImg.gameObject.SetActive(campTg.isOn);
        // The costs come from fixed constants: camp costs on the camp tab, normal costs otherwise.
        oneCostTxt.text = campTg.isOn ? GlobalConst.LotteryCampOneCost.ToString() : GlobalConst.LotteryOneCost.ToString();
        tenCostTxt.text = campTg.isOn ? GlobalConst.LotteryCampTenCost.ToString() : GlobalConst.LotteryTenCost.ToString();

        ShowTicketState();
    }

    void ShowTicketState()
    {
        // Exactly one pair of ticket buttons is visible at a time, either normal or camp,
        // depending on campTg.
        oneBtnNormalTicket.gameObject.SetActive(!campTg.isOn);
        tenBtnNormalTicket.gameObject.SetActive(!campTg.isOn);
        oneBtnCampTicket.gameObject.SetActive(campTg.isOn);
        tenBtnCampTicket.gameObject.SetActive(campTg.isOn);
    }


    void ShowProgress()
    {
        PlayerData model = PlayerMgr.Instance.Player;
        int bonus = model.Profile.LotteryFreeBonus;
        // Progress counts all draws of both kinds, minus those already used for bonuses, against
        // the target of the config row for LotteryFreeBonus. Example: 35 draws with 20 used gives
        // 15. Against a target of 10 it clamps to 10, so the bar is full, the text reads 10/10 and
        // the bonus button animates. If no config row exists, the bar stays as it was.
        int total = model.Profile.LotteryProTimes + model.Profile.LotteryComTimes;
        LotteryRewardsInfo info = ConfigMgr.Instance.GetLotteryRwdInfo(bonus);
        if(info != null)
        {
            int current = total - model.Profile.LotteryUseTimes;
            if(current > info.times)
            {
                current = info.times;
            }
            progressImg.fillAmount = (float)current / info.times;
            progressTxt.text = string.Format("{0}/{1}", current, info.times);
            SetBonusBtn(current >= info.times);
        }
    }


    void Lottery(int times, int costType)
    {
        PlayerData player = PlayerMgr.Instance.Player;
        // On the normal tab the request sends camp type 0, otherwise the player's current
        // LotteryType. The ten-result panel receives the same value.
        int campType = normTg.isOn ? 0 : player.Profile.LotteryType;
        Dbase dbase = new Dbase();
        dbase.Add("type", campType);
        dbase.Add("times", times);
        dbase.Add("costType", costType);
        GameSession.Instance.SendAsyn(MsgID.CMD_LOTTERY, dbase, delegate (Dbase res)
        {
            // On failure only the server's description is shown, and no result panel opens.
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }

            var bonusList = res.QueryDbaseList("bonusLst");

            // Only counts of 1 and 10 open a panel; any other count shows nothing.
            if (times == 1)
            {
                onePanel.gameObject.SetActive(true);
                onePanel.SetData(bonusList);
            }
            else if (times == 10)
            {
                tenPanel.gameObject.SetActive(true);
                tenPanel.SetData(campType, bonusList);
            }

        }, true, 4000L, false);
    }




    void GetBonus()
    {
        Dbase dbase = new Dbase();
        GameSession.Instance.SendAsyn(MsgID.CMD_LOTTERY_FBONUS, dbase, delegate (Dbase res)
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            // Refreshes the progress bar before showing the rewarded items in the single-result
            // panel.
            ShowProgress();
            List<Dbase> bonusLst = res.QueryDbaseList("bonusLst");
            onePanel.gameObject.SetActive(true);
            onePanel.SetData(bonusLst);
        }, true, 4000L, false);
    }

    void SetBonusBtn(bool full)
    {
        TweenScale ts = BonusBtn.GetComponent<TweenScale>();
        // When progress is full the button's scale tween plays. Otherwise the tween is disabled
        // and the scale is reset to its start value, so the button is not left partly scaled.
        if (full)
        {
            ts.enabled = true;
            ts.PlayForward();
        }
        else
        {
            ts.enabled = false;
            BonusBtn.transform.localScale = ts.from;
        }
    }

    void SetRuleRedPoint(bool active)
    {
        // The red point is a child named "red" under the info button. If it is missing, the call
        // does nothing.
        Transform red = infoBtn.transform.Find("red");
        if(red == null)
        {
            return;
        }
        red.gameObject.SetActive(active);
    }
}
