/*
 * Tests SignDlg for a player whose registration time rt is now and whose sign bits are 0, so day 1
 * can be claimed and day 2 shows its lock. PutScreens builds two day items and hands them to the
 * dialog's ctrls array. Claiming day 1 sends 3504, and the reply both sets the sign bits and shows
 * one reward in BonusDlg.
 */
using System.Collections.Generic;
using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Items
{
    /// <summary>
    /// The sign-in calendar of a player registered today: day 1 is open, day 2 opens tomorrow.
    /// </summary>
    [Collection("Engine")]
    public class SignTests
    {
        static GameObject Day(string name)
        {
            return D(name, typeof(SignItemCtrl), N("Mask"), T("TimeTxt"), B("LockBtn"), B("GetBtn"), B("HadGetBtn"), N("RewardList"));
        }

        internal static void PutScreens()
        {
            GameObject prefab = N("SignDlg", typeof(SignDlg), Day("day1"), Day("day2"));
            // ctrls is filled from the built children, inactive ones included, so the dialog gets
            // day1 and day2 in that order.
            prefab.GetComponent<SignDlg>().ctrls = prefab.GetComponentsInChildren<SignItemCtrl>(true);
            Put("SignDlg", prefab);
        }

        [Fact]
        public void TheOpenDayIsClaimedAndItsRewardShown()
        {
            using (Client g = Screens.Login("playerP", new Dbase("rt", Swift.TimeUtil.GetTime(), "sign", 0)))
            {
                PutScreens();
                GameObject dlg = Screens.Show("SignDlg");
                dlg.GetComponent<SignDlg>().SetData();
                GameObject day1 = dlg.transform.Find("day1").gameObject, day2 = dlg.transform.Find("day2").gameObject;
                Assert.True(Get<UnityEngine.UI.Button>(day2, "LockBtn").gameObject.activeSelf);
                Assert.False(Get<UnityEngine.UI.Button>(day2, "GetBtn").gameObject.activeSelf);

                g.Reply = (id, a) =>
                {
                    // 1 << 1 is 2, the bit for day 1. The request itself carries sign 1, the day
                    // number.
                    Dbase r = Client.Update("playerP", new Dbase("sign", 1 << 1));
                    r.Add("bonusLst", new List<Dbase> { new Dbase("type", 3, "num", 100) });
                    return r;
                };
                Click(day1, "GetBtn");

                Assert.Equal(1, g.Sent(3504).QueryInt("sign"));
                Assert.True(Get<UnityEngine.UI.Button>(day1, "HadGetBtn").gameObject.activeSelf);
                Assert.False(Get<UnityEngine.UI.Button>(day1, "GetBtn").gameObject.activeSelf);
                Assert.Single(DlgMgr.Instance.FindDlg("BonusDlg").GetComponentsInChildren<BonusCtrl>());
            }
        }
    }
}
