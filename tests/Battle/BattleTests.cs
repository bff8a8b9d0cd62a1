using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DraroTia.Battle;
using Game.Config;
using Swift.Lib;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>Battles computed from the shipped config rows, as the stage, duel and team screens start them.</summary>
    [Collection("Engine")]
    public class BattleTests : IDisposable
    {
        readonly string savedPath = Application.persistentDataPath;
        readonly DraroTia.PlayerData savedPlayer = PlayerMgr.Instance.Player;
        readonly string dir = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));

        public BattleTests()
        {
            // The tables and the buff scripts, loaded as StartUp loads them.
            Application.persistentDataPath = Directory.CreateDirectory(dir).FullName;
            MileTro.ResourceMgr.Instance.InitApk();
            GlobalConst.LoadConstDb();
            ConfigMgr.Instance = new ConfigMgr();
            ConfigMgr.Instance.Init();
            ScriptMgr.Instance.Init();
        }

        public void Dispose()
        {
            PlayerMgr.Instance.Player = savedPlayer;
            Engine.Reset();
            Application.persistentDataPath = savedPath;
            Directory.Delete(dir, true);
        }

        /// <summary>A fighter record as the server sends an opponent for a duel.</summary>
        static Dbase Fighter(int id, int hp, int atk, int dfd, int quick, int nlid = 0, int nl = 0, int s1 = 0)
        {
            return new Dbase("id", id, "name", "p" + id, "hp", hp, "atk", atk, "dfd", dfd, "quick", quick, "nlid", nlid, "nl", nl, "s1", s1);
        }

        static List<Dbase> Seq(Dbase report, int fight, int round)
        {
            return report.QueryDbase("f" + fight).QueryDbase("r" + round).QueryDbaseList("seq");
        }

        [Fact]
        public void StageBattleOfTheLoggedInHeroRunsFightByFight()
        {
            // A login reply: the main hero 1001 with skills 2001 (group 20) and 2101 (group 21).
            Dbase player = new Dbase(
                "profile", new Dbase("name", "Lin", "qx", 2000, "gj", 200, "fy", 40, "af", 20, "neili", 1),
                "heroprofile", new Dbase("h1", new Dbase("token", "h1", "id", 1001, "level", 5, "role", true, "s1", "sk1", "s2", "sk2", "s3", "")),
                "skillprofile", new Dbase(
                    "sk1", new Dbase("token", "sk1", "gid", 20, "htoken", "h1", "lvl", 1),
                    "sk2", new Dbase("token", "sk2", "gid", 21, "htoken", "h1", "lvl", 1)));
            PlayerMgr.Instance.CreatePlayerData(new Dbase("errType", 0, "guid", "p1", "player", player));
            DraroTia.PlayerData p = PlayerMgr.Instance.Player;

            // Stage 6002 sends two bandits, one fight each, as StageViewDlg starts it.
            var npcs = ConfigMgr.Instance.GetStageInfo(6002).Npcs.Select(n => n.ToString()).ToList();
            var b = BattleMgr.NewBattle(p, new List<string> { p.HeroMgr.GetHeroToken() }, npcs, false, true);
            Assert.Equal(2001, b.lstLeftHero[0].skillid_1);
            Assert.Equal(5000, b.lstLeftHero[0].skillcombo_2);
            b.RunBattle();
            Dbase r = b.report.GetData();

            Assert.Equal(1, r.QueryInt("r"));
            Assert.Equal(2, r.QueryInt("fcnt"));
            Assert.All(b.lstRightHero, npc => Assert.False(npc.alive));
            for (int f = 0; f < 2; f++)
            {
                Dbase fight = r.QueryDbase("f" + f);
                Assert.Equal(f, fight.QueryDbase("r_hero").QueryInt("index"));
                Assert.True(fight.QueryInt("rcnt") > 0);
                Assert.NotEmpty(Seq(r, f, fight.QueryInt("rcnt") - 1));
            }
            Assert.Equal("Swordsman VS Bandit", BattleMoD.BeginFight(1001, 4001));
        }

        [Fact]
        public void FireCrossbowHitsHarderOnlyAgainstZhongdu()
        {
            // The logged-in hero wears skill group 22 (2201) and enters stage 6002 able to use it at once.
            Dbase player = new Dbase(
                "profile", new Dbase("name", "Lin", "qx", 2000, "gj", 200, "fy", 40, "af", 20, "neili", 1),
                "heroprofile", new Dbase("h1", new Dbase("token", "h1", "id", 1001, "level", 5, "role", true, "s1", "sk1", "s2", "", "s3", "")),
                "skillprofile", new Dbase("sk1", new Dbase("token", "sk1", "gid", 22, "htoken", "h1", "lvl", 1)));
            PlayerMgr.Instance.CreatePlayerData(new Dbase("errType", 0, "guid", "p1", "player", player));
            var npcs = ConfigMgr.Instance.GetStageInfo(6002).Npcs.Select(n => n.ToString()).ToList();
            int FirstSkillHit(int enemyBuff)
            {
                var b = BattleMgr.NewBattle(PlayerMgr.Instance.Player, new List<string> { "h1" }, npcs, false, true);
                b.lstLeftHero[0].energy = b.lstLeftHero[0].skillcost_1;
                b.buffmgr.AddBuff(enemyBuff, null, b.lstRightHero[0]);
                b.RunBattle();
                List<Dbase> seq = Seq(b.report.GetData(), 0, 0);
                int skill = seq.FindIndex(e => e.QueryInt("type") == (int)BATTLEEFFECT.PLAYER_SKILL && e.QueryInt("skill") == 2201);
                return seq.Skip(skill).First(e => e.QueryInt("type") == (int)BATTLEEFFECT.HP_DAMAGE && e.QueryInt("camp") == 2).QueryInt("dmg");
            }
            // Grade 1 adds 120 to 100%: well over 1.8 times the plain hit after the 95..105% rolls.
            Assert.True(FirstSkillHit(BuffID.Zhongdu) * 10 > FirstSkillHit(BuffID.Poisoning) * 18);
        }

        [Fact]
        public void DuelRunsToAWinnerWithSkills()
        {
            // Both in realm row 1, so neither side is pressed.
            var b = PVPBattleMgr.NewBattle(Fighter(1001, 3000, 300, 50, 20, 1, s1: 2001), Fighter(1101, 2500, 250, 60, 10, nl: 50, s1: 2101), true, false);
            b.RunBattle();
            Dbase r = b.report.GetData();

            int winner = r.QueryInt("r");
            Assert.Equal(winner == 1, b.lstLeftHero[0].alive);
            Assert.Equal(winner == 2, b.lstRightHero[0].alive);
            Assert.Equal(1, r.QueryInt("fcnt"));
            Dbase f0 = r.QueryDbase("f0");
            var events = Enumerable.Range(0, f0.QueryInt("rcnt")).SelectMany(i => Seq(r, 0, i)).ToList();
            Assert.Contains(events, e => e.QueryInt("type") == (int)BATTLEEFFECT.PLAYER_SKILL && e.QueryInt("skill") == 2001);
            // Skill 2001 puts bleed on the enemy.
            Assert.Contains(events, e => e.QueryInt("type") == (int)BATTLEEFFECT.PLAYER_BUFF && e.QueryInt("buff") == BuffID.Bleed && e.QueryInt("camp") == 2);

            // The first step, as BattleDlg plays it back and prints it: the faster left side attacks.
            List<Dbase> step = Seq(r, 0, 0).TakeWhile(e => e.QueryInt("type") != 0).ToList();
            int dmg = step.First(e => e.QueryInt("type") == (int)BATTLEEFFECT.HP_DAMAGE).QueryInt("dmg");
            Assert.Equal("Swordsman attacks,deals " + dmg + " damage.", BattleMoD.ParseAction(step));
        }

        [Fact]
        public void DamageIsAttackAfterDefenceScaledByRealm()
        {
            // The right side's 50 neili is realm row 1 (level 1); the left has no realm (level 0).
            // A level gap of 1 gives the higher side 1*25+25 = +50% and the lower side -30%.
            var b = PVPBattleMgr.NewBattle(Fighter(1, 100000, 2000, 1000, 20), Fighter(2, 100000, 2000, 1000, 10, nl: 50));
            b.RunBattle();
            Assert.Equal(-30, b.lstLeftHero[0].damageadd);
            Assert.Equal(50, b.lstRightHero[0].damageadd);

            List<Dbase> seq = Seq(b.report.GetData(), 0, 0);
            // The realm buffs mark both sides in round 0.
            Assert.Contains(seq, e => e.QueryInt("type") == (int)BATTLEEFFECT.PLAYER_BUFF && e.QueryInt("camp") == 1 && e.QueryInt("buff") == 2);
            Assert.Contains(seq, e => e.QueryInt("type") == (int)BATTLEEFFECT.PLAYER_BUFF && e.QueryInt("camp") == 2 && e.QueryInt("buff") == 1);
            // 2000*0.5 - 1000*0.3 = 700, rolled 95..105%: the left hits for 700*0.7 (466..514),
            // the right for 700*1.5 (998..1102).
            List<Dbase> hurts = seq.Where(e => e.QueryInt("type") == (int)BATTLEEFFECT.HP_DAMAGE).ToList();
            Assert.Equal(2, hurts[0].QueryInt("camp"));
            Assert.InRange(hurts[0].QueryInt("dmg"), 466, 514);
            Assert.Equal(1, hurts[1].QueryInt("camp"));
            Assert.InRange(hurts[1].QueryInt("dmg"), 998, 1102);
        }

        [Fact]
        public void RoundCapKillsTheSecondActorBetweenPlayers()
        {
            // Hits of 1 against a million hp: the fight reaches the 30-round cap.
            var b = PVPBattleMgr.NewBattle(Fighter(1, 1000000, 1, 1000, 20), Fighter(2, 1000000, 1, 1000, 10));
            b.RunBattle();
            Dbase r = b.report.GetData();

            Assert.Equal(30, r.QueryDbase("f0").QueryInt("rcnt"));
            Assert.Equal(1, r.QueryInt("isfr"));
            // The slower right side acted second and loses.
            Assert.Equal(1, r.QueryInt("r"));
            Assert.Equal(0, b.lstRightHero[0].hp);
            Assert.Equal(1000000 - 30, b.lstLeftHero[0].hp);
        }

        [Fact]
        public void EverySkillTheRowsNameFindsItsClassAndEveryBuffItsScript()
        {
            ConfigMgr cfg = ConfigMgr.Instance;
            var named = cfg.GetFightInfos().Values.SelectMany(f => new[] { f.skill_1, f.skill_2, f.skill_3 })
                .Concat(cfg.GetHeroInfos().Values.Select(h => h.skill_1)).Where(id => id > 0).Distinct();
            foreach (int id in named)
            {
                SkillInfo s = cfg.GetSkillInfo(id);
                BattleSkill skill = SkillFactory.Instance.CreateSkill(s.script, id);
                Assert.Equal(s.script == 0 ? "BattleSkill" : "SkillGp" + s.script, skill.GetType().Name);
                foreach (int buff in ConfigHelper.SplitToIntList(s.self_buff).Concat(ConfigHelper.SplitToIntList(s.enemy_buff)))
                    Assert.NotNull(cfg.GetBuffInfo(buff));
            }
            foreach (BuffInfo buff in cfg.GetBuffInfos().Values)
            {
                foreach (int effect in buff.Effects.Keys)
                {
                    Assert.NotNull(cfg.GetBuffEffectInfo(effect));
                    Assert.NotNull(typeof(Scripts).GetMethod("Script_" + effect));
                }
            }
        }

        [Fact]
        public void BuffsStackTickAndAdjustStats()
        {
            var b = PVPBattleMgr.NewBattle(Fighter(1, 1000, 100, 1000, 20), Fighter(2, 1000, 100, 1000, 10));
            BattleHeroData hero = b.lstRightHero[0];
            b.report.NewFight(0);
            b.report.NewRound(0);

            // Poison stacks up to its multiple of 3 and then deals 8 per stack each round.
            for (int i = 0; i < 4; i++)
                b.AddBuff(hero, BuffID.Poisoning);
            Assert.Equal(3, b.GetBuffTimes(hero, BuffID.Poisoning));
            Assert.True(b.HasBuff(hero, BuffID.Poisoning));
            Assert.False(b.HasBuff(hero, BuffID.Bleed));
            b.buffmgr.UpdataAllBuff(1);
            Assert.Equal(1000 - 24, hero.hp);

            // A deep wound takes 20% off defence while it lasts (2 rounds).
            b.AddBuff(hero, BuffID.ShangHenJiaShen);
            Assert.Equal(800, hero.GetAttrib(b, "defence"));
            b.buffmgr.UpdataAllBuff(1);
            b.buffmgr.UpdataAllBuff(1);
            Assert.Equal(1000, hero.GetAttrib(b, "defence"));
            Assert.False(b.HasBuff(hero, BuffID.Poisoning));
        }

        [Fact]
        public void ComboChanceComesFromTheSkillRows()
        {
            // 2101 follows the combo table: costs 200 then 300 give row (2, 3) = 5000; the third
            // link is scaled by 0.8.
            Assert.Equal(5000, BattleCalc.CalcSkillProb(2001, 2101));
            Assert.Equal(4000, BattleCalc.CalcSkillProb(2001, 2101, 0.8f));
            // 2001 names no combo rule, so nothing follows into it.
            Assert.Equal(0, BattleCalc.CalcSkillProb(2101, 2001));
            Assert.Equal(0, BattleCalc.CalcSkillProb(2001, 0));
        }

        [Fact]
        public void NpcSidesAreCheckedBeforeTheFight()
        {
            var bandit = new List<string> { "4001" };
            Exception e = Assert.ThrowsAny<Exception>(() => BattleMgr.NewBattle(null, bandit, new List<string> { "9999" }, true, true));
            Assert.Contains("9999", e.Message);

            // No enemy at all: the left side wins without a fight.
            var b = BattleMgr.NewBattle(null, bandit, new List<string>(), true, true);
            b.RunBattle();
            Assert.Equal(1, b.report.GetWinnerCamp());
            Assert.False(b.report.GetData().ContainsKey("f0"));
        }
    }
}
