/*
 * Renders one day of a sign-in calendar and claims it. SetData compares the day number with the
 * days since registration, and checks a per-day bit in the profile's Sign mask, to pick the
 * locked, claimable or claimed state. It then rebuilds the reward icons from config. The claim
 * button sends the stored sign value; on success it raises the refresh events and shows any
 * returned bonuses. A CountDownCtrl added in Awake ticks until midnight when the day unlocks
 * tomorrow.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Game.Config;
using DraroTia;
using Swift.Lib;
using Swift.Server;

public class SignItemCtrl : MonoBehaviour
{
    private Button lockBtn;
    private Button getBtn;
    private Button hadGetBtn;
    private Transform rewardLst;
    private GameObject bonusPrefab;
    private GameObject maskOb;
    private Text timeTxt;
    private CountDownCtrl cdCtrl;

    /// <summary>
    /// Day index of this entry; it doubles as the bit position in Profile.Sign.
    /// </summary>
    private int sign;

    private void Awake()
    {
        UICtrlPair ctrls = GetComponent<UICtrlPair>();
        maskOb = ctrls.GetCtrl("Mask");
        timeTxt = ctrls.GetCtrlComponent<Text>("TimeTxt");
        lockBtn = ctrls.GetCtrlComponent<Button>("LockBtn");
        getBtn = ctrls.GetCtrlComponent<Button>("GetBtn");
        hadGetBtn = ctrls.GetCtrlComponent<Button>("HadGetBtn");
        rewardLst = ctrls.GetCtrlComponent<Transform>("RewardList");

        bonusPrefab = Resources.Load<GameObject>("Prefabs/Ctrl/BonusItem");
       // Added at runtime so each sign entry owns its own countdown.
       cdCtrl = gameObject.AddComponent<CountDownCtrl>();

         getBtn.onClick.AddListener(() =>
         {
            Dbase req = new Dbase();
            // Uses the value stored by the latest SetData, so SetData must run before the button
            // is pressed.
            req.Add("sign", this.sign);
            GameSession.Instance.SendAsyn(MsgID.CMD_SIGN, req, res =>
            {
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                }
                else
                {
                    // These events let listeners redraw the calendar and its red dot; this item
                    // does not update itself here.
                    EventSystemManager.Instance.Execute("RefreshSign");
                    //红点 刷新
                    EventSystemManager.Instance.Execute("RefreshSignPoint");

                    List<Dbase> rewardList = res.QueryList<Dbase>("bonusLst");
                    if (rewardList.Count > 0)
                    {
                        DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle).GetComponent<BonusDlg>().SetData(rewardList);
                    }
                }
            });
        });
       
    }

    public void SetData(int sign)
    {
         this.sign = sign;

        PlayerData player = PlayerMgr.Instance.Player;

        DateTime today = TimeUtil.GetTodayDate();
        int day = TimeUtil.DaysBetweenTwoDateTime(TimeUtil.GetDateTime(player.Profile.RegisterTime), today, 0);//从注册到今天地第几天 
        // Stopping first keeps a reused entry from running a countdown left over from earlier
        // data.
        cdCtrl.Stop();
        // t is how many days remain before this entry unlocks. With day 0, sign 1 gives t 0
        // (open), and sign 3 gives t 2 (locked, shown as 2 days later).
        int t = sign - (day + 1);//该签到多少天后刷新
        lockBtn.gameObject.SetActive(t > 0);
        // Bit sign of Profile.Sign marks a claimed day; for sign 3 the mask is 1 << 3 = 8.
        // Unlocked and unset shows the claim button, while unlocked and set shows the claimed
        // button and the mask.
        getBtn.gameObject.SetActive(t <= 0 && (player.Profile.Sign & (1 << (sign))) == 0);
        hadGetBtn.gameObject.SetActive(t <= 0 && (player.Profile.Sign & (1 << (sign))) != 0);
        maskOb.SetActive(t <= 0 && (player.Profile.Sign & (1 << (sign))) != 0);
        if (t > 0)
        {
            // When the entry opens tomorrow, the countdown runs to the next midnight. When it
            // ends, it raises the same refresh events so the calendar redraws.
            if (t == 1)
            {
                long nextTime = TimeUtil.GetTime(today.Date.AddDays(1));
                cdCtrl.SetData(nextTime, (time) =>
                {
                    timeTxt.text = DlgHelper.GetTimeDesc(time);
                }, () =>
                {
                    cdCtrl.Stop();
                    //刷新签到红点
                    EventSystemManager.Instance.Execute("RefreshSign");
                    EventSystemManager.Instance.Execute("RefreshSignPoint");
                });
                    
            }
            else
            {
                timeTxt.text = string.Format(LanguageMgr.Instance.GetText("SIGNITEMCTRL_94", "{0}天后"), t);
            }

        }
        

        // Old reward icons are cleared before rebuilding, so repeated SetData calls do not stack
        // them.
        GameObjectUtil.ClearChildren(rewardLst);
        SignInfo info = ConfigMgr.Instance.GetSignInfo(sign);
        if (info != null)
        {
            List<RewardInfo> rewardList = ConfigHelper.GetRewardList(info.reward_id);
            for(int i=0;i<rewardList.Count;i++)
            {
                RewardInfo reward = rewardList[i];
                GameObject itemOb = GameObjectUtil.CreateItem(bonusPrefab, rewardLst);
                if(itemOb != null)
                {
                    BonusCtrl bonus = itemOb.GetComponent<BonusCtrl>();
                    // Each config reward row becomes a bonus Dbase in the form BonusCtrl.SetData
                    // takes.
                    Dbase data = BonusUtil.BuildBonus(reward.reward_type, reward.reward_count,reward.reward_result_id);
                    bonus.SetData(data);
                }
            }
        }
    }
    
}
