using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.HeroScreens
{
    /// <summary>
    /// Skill slots of the hero tab: wear from the picker, take off from the skill's details, and
    /// swap two slots by drag and drop.
    /// </summary>
    [Collection("Engine")]
    public class SkillTests
    {
        /// <summary>Skills k1 (group 20), k2 (group 21), k3 (group 22, private); worn as given.</summary>
        static Client Owning(string s1 = "", string s2 = "")
        {
            // Only k1 and k2 can be worn, and only when named in s1 or s2. A worn skill carries
            // htoken "h0", the hero token every sent request is expected to carry. k3 is never
            // worn.
            Dbase skills = new Dbase("k1", Skill("k1", 20, s1 == "k1" || s2 == "k1"), "k2", Skill("k2", 21, s1 == "k2" || s2 == "k2"), "k3", Skill("k3", 22, false));
            // Marking k3 private must keep it out of the picker, so with k1 worn the picker lists
            // k2 alone.
            skills.QueryDbase("k3").Add("priv", true);
            // s1 and s2 fill slots 1 and 2 in that order, so Owning("k1") shows k1 in slot 1.
            return Screens.Login("skillP", skills, "heroP", Screens.Role(new Dbase(), s1, s2));
        }

        static Dbase Skill(string token, int gid, bool worn)
        {
            return new Dbase("token", token, "gid", gid, "lvl", 1, "htoken", worn ? "h0" : "");
        }

        static Transform Slot(GameObject info, int index)
        {
            return Screens.Part(info, "heroskill", "s" + index).transform;
        }

        static string Shown(Transform slot)
        {
            GameObject s = slot.Find("s").gameObject;
            // An inactive "s" child means the slot is empty, and null stands for that.
            return s.activeSelf ? s.GetComponent<SkillItemCtrl>().skillToken : null;
        }

        /// <summary>The player drags slot from onto slot to.</summary>
        static void Drop(Transform from, Transform to)
        {
            // This replays both halves of a real drag: first the drop on the target, then the end
            // of the drag on the source. After both, the dragged slot must be back at its start
            // position.
            to.GetComponent<DropCtrl>().OnDrop(new PointerEventData(null) { pointerDrag = from.gameObject });
            EventTriggerListener.Get(from.gameObject).onEndDrag.Invoke(new PointerEventData(null));
        }

        [Fact]
        public void AnEmptySlotOpensThePickerAndWearingSendsSetSkill()
        {
            using (Client g = Owning())
            {
                // The reply plays the server: the hero now wears k2. The slot then shows k2 only
                // because of this update.
                g.Reply = (id, a) => Client.Update("heroP", Screens.Role(new Dbase(), "k2"));
                Transform slot = Slot(Screens.ShowHeroInfo(), 1);
                Assert.Null(Shown(slot));
                Screens.Press(slot);

                GameObject picker = Screens.Find("Hero/DlgSelectSkill");
                DlgSelectSkill_Item row = null;
                // If no k2 row exists, row stays null and the click below throws.
                foreach (DlgSelectSkill_Item item in Get<Transform>(picker, "container").GetComponentsInChildren<DlgSelectSkill_Item>())
                    row = item.skill.Token == "k2" ? item : row;
                Click(row.gameObject, "btnwear");

                Dbase args = g.Sent(MsgID.CMD_HERO_SETSKILL);
                Assert.Equal("h0", args.QueryString("htoken"));
                Assert.Equal(1, args.QueryInt("index"));
                Assert.Equal("k2", args.QueryString("stoken"));
                Assert.False(picker.activeSelf);
                Assert.Equal("k2", Shown(slot));
            }
        }

        [Fact]
        public void AWornSkillIsTakenOffFromItsDetails()
        {
            using (Client g = Owning("k1"))
            {
                g.Reply = (id, a) => Client.Update("heroP", Screens.Role(new Dbase()));
                Transform slot = Slot(Screens.ShowHeroInfo(), 1);
                Assert.Equal("k1", Shown(slot));
                Screens.Press(slot);
                Click(Screens.Find("CommonInfo/DlgSkillInfo"), "btntakeoff");

                Dbase args = g.Sent(MsgID.CMD_HERO_TAKEOFFSKILL);
                Assert.Equal("h0", args.QueryString("token"));
                Assert.Equal(1, args.QueryInt("index"));
                Assert.Null(Shown(slot));
            }
        }

        [Fact]
        public void DroppingOneSlotOnAnotherSwapsThemAndTheSlotsGoHome()
        {
            using (Client g = Owning("k1", "k2"))
            {
                // The server answers with the two skills in swapped order, and this update is what
                // the slots then show.
                g.Reply = (id, a) => Client.Update("heroP", Screens.Role(new Dbase(), "k2", "k1"));
                GameObject info = Screens.ShowHeroInfo();
                Transform s1 = Slot(info, 1), s2 = Slot(info, 2);
                Vector3 home = s1.localPosition;
                // The slot is moved 40 units off its start, so the check that it went home can
                // fail.
                s1.localPosition = home + new Vector3(40, 0, 0);
                Drop(s1, s2);

                Dbase args = g.Sent(MsgID.CMD_HERO_EXCHANGESKILL);
                Assert.Equal("h0", args.QueryString("token"));
                Assert.Equal(1, args.QueryInt("f"));
                Assert.Equal(2, args.QueryInt("t"));
                Assert.Equal(home, s1.localPosition);
                Assert.Equal("k2", Shown(s1));
                Assert.Equal("k1", Shown(s2));
            }
        }

        [Fact]
        public void APickerListsNeitherPrivateSkillsNorThoseTheHeroWears()
        {
            using (Client g = Owning("k1"))
            {
                // Slot 2 is empty because only k1 is worn.
                Screens.Press(Slot(Screens.ShowHeroInfo(), 2));
                DlgSelectSkill_Item[] rows = Get<Transform>(Screens.Find("Hero/DlgSelectSkill"), "container").GetComponentsInChildren<DlgSelectSkill_Item>();

                // k1 is worn and k3 is private, so only k2 remains.
                Assert.Single(rows);
                Assert.Equal("k2", rows[0].skill.Token);
            }
        }

        [Fact]
        public void ASlotStillLockedTakesNoSwap()
        {
            using (Client g = Owning("k1"))
            {
                // Slots 2 and 3 open with condition 2, which is not met.
                g.Give("growP", new Dbase("cond", new[] { 0, 1, 0 }));
                GameObject info = Screens.ShowHeroInfo();
                Drop(Slot(info, 1), Slot(info, 2));
                // The drops go both ways, so the locked slot is tried as the target and as the
                // source.
                Drop(Slot(info, 2), Slot(info, 1));
                // The client runs on so that a request queued by either drop would be sent before
                // the check.
                g.Net.Run(0.3);

                Assert.DoesNotContain(g.Requests, r => r.Key == MsgID.CMD_HERO_EXCHANGESKILL);
                // The locked slot's button stays hidden.
                Assert.False(Slot(info, 2).Find("btn").gameObject.activeSelf);
            }
        }
    }
}
