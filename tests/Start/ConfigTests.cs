/*
 * Checks the configuration tables that ConfigMgr, LanguageMgr, CsvHelper and GlobalConst read from
 * the shipped package. Each test runs inside a Boot(false), which points persistentDataPath at a
 * new temp folder and loads only the package and the tables, so no StartUp object or frame runs.
 * The tests cover id lookups, references between tables, decimal cells read under a comma-decimal
 * culture, a local patch file winning over the package, and the errors for missing or malformed
 * tables. Files written under ResourcePathUtil.LocalPatchPath are deleted in finally blocks, so
 * later reads in the same test see the shipped rows again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Game.Config;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// Tests in the "Engine" collection run one at a time, because Boot swaps the static
    /// persistentDataPath and Dispose calls Engine.Reset.
    /// </summary>
    [Collection("Engine")]
    public class ConfigTests
    {
        [Fact]
        public void LookupsAnswerFromTheShippedRows()
        {
            using (new Boot(false))
            {
                ConfigMgr cfg = ConfigMgr.Instance;
                // "$$HERO_1001" in the hero table is replaced by the language table's text.
                Assert.Equal("Swordsman", cfg.GetHeroInfo(1001).name);
                Assert.Equal("Swordsman", LanguageMgr.Instance.GetText("HERO_1001"));
                // A key the language table lacks yields the second argument instead of an error.
                Assert.Equal("fallback", LanguageMgr.Instance.GetText("NO_SUCH_KEY", "fallback"));
                // An unknown id gives null, not an exception.
                Assert.Null(cfg.GetHeroInfo(9999));
                Assert.Equal(1002, ConfigHelper.GetNextHeroRank(1, 1));
                StageInfo stage = cfg.GetStageInfo(6002);
                // Npcs holds only the non-zero values among npc_1, npc_2 and npc_3, in column
                // order.
                Assert.Equal(new[] { stage.npc_1, stage.npc_2, stage.npc_3 }.Where(n => n != 0), stage.Npcs);
                // 0 maps to the first main stage, 6001, and 6001 maps to the next one, 6002.
                Assert.Equal(new[] { 6001, 6002 }, new[] { 0, 6001 }.Select(cfg.GetMainNextStage));
                // From 0 the tower chain starts at its own first stage, 6101, separate from the
                // main chain.
                Assert.Equal(6101, cfg.GetTowerNextStage(0));
                // GetCellsBySect returns exactly the grid rows whose section_id is 101, in the
                // order the full table gives them.
                Assert.Equal(cfg.GetMapGridInfos().Values.Where(g => g.section_id == 101), cfg.GetCellsBySect(101));
                Assert.Contains(cfg.GetShopInfo(9002), cfg.GetShopByStage(10, 0)[2]);
                Assert.Equal(new[] { 1, 3 }, cfg.GetTrialInfo(1).Categories);
                Assert.Equal(new[] { 3, 5, 3, 3, 3, 3 }, cfg.GetPhaseInfo(1).growthrates);
            }
        }

        [Fact]
        public void DecimalsReadTheSameUnderACommaDecimalCulture()
        {
            CultureInfo saved = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so a parser that followed the current
            // culture would misread the point in the decimal cells.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Boot is made after the culture switch, so the tables are parsed while de-DE is
                // current.
                using (new Boot(false))
                {
                    Assert.Equal(1.5f, ConfigMgr.Instance.GetHeroInfo(1001).hp_grow);
                    Assert.Equal(0.5f, ConfigMgr.Instance.GetPhaseInfo(1).convertrates[1]);
                }
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave later tests on
                // de-DE.
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void ShippedRowsNameRowsThatExist()
        {
            using (new Boot(false))
            {
                ConfigMgr cfg = ConfigMgr.Instance;
                // The reward and loot ids are collected once, so each reference below is a plain
                // membership check.
                var rewardIds = cfg.GetRewardInfos().Values.Select(r => r.reward_id).ToList();
                var lootIds = cfg.GetLootInfos().Values.Select(l => l.lootid).ToList();
                foreach (HeroInfo h in cfg.GetHeroInfos().Values)
                    Assert.NotNull(cfg.GetSkillInfo(h.skill_1));
                foreach (StageInfo s in cfg.GetStageInfos().Values)
                {
                    // A missing npc row makes GetNpcInfo return null, and reading fight_id then
                    // throws, which also fails the test.
                    Assert.All(s.Npcs, n => Assert.NotNull(cfg.GetFightInfo(cfg.GetNpcInfo(n).fight_id)));
                    Assert.Contains(s.reward_id, rewardIds);
                    Assert.Contains(s.loot_id, lootIds);
                }
                // A trial grid's level is an examine row, every other grid's a stage.
                foreach (MapGridInfo g in cfg.GetMapGridInfos().Values)
                    Assert.NotNull(g.category == GridCataDefine.Trial ? (object)cfg.GetTrialInfo(int.Parse(g.level_id)) : cfg.GetStageInfo(int.Parse(g.level_id)));
                Assert.All(cfg.GetShopInfos().Values, s => Assert.Contains(s.loot_id, lootIds));
                Assert.All(cfg.GetSignInfos().Values, s => Assert.Contains(s.reward_id, rewardIds));
                Assert.All(cfg.GetTaskInfos().Values, t => Assert.Contains(t.reward_id, rewardIds));
                // Each unlock row's condition string must give at least one parsed condition.
                Assert.All(cfg.GetSystemUnlockInfos().Values, u => Assert.NotNull(ConfigHelper.GetFirstCondition(u.condition)));
                // Only equip items are checked; their relation column names an equip-prop row.
                Assert.All(cfg.GetItemInfos().Values.Where(i => i.type == ItemTypeDefine.Equip), i => Assert.NotNull(cfg.GetEquipPropInfo(i.relation)));
                // sub_id is a list of ids split by SplitToIntList, and each of them must name an
                // existing red-point row.
                Assert.All(cfg.GetRedPointInfos().Values, r => Assert.All(ConfigHelper.SplitToIntList(r.sub_id), id => Assert.NotNull(cfg.GetRedPointInfo(id))));
                // Every "$$key" of the tables was found in the language table.
                Assert.DoesNotContain("$$", string.Join(",", cfg.GetItemInfos().Values.Select(i => i.name + i.desc)));
            }
        }

        [Fact]
        public void LocalPatchFileOverridesThePackage()
        {
            using (new Boot(false))
            {
                // The file uses the same relative path as the shipped GlobalConst table, which is
                // what lets it shadow the package copy.
                string file = Path.Combine(ResourcePathUtil.LocalPatchPath, "Configs/SCShare/GlobalConst.txt");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Written with a byte order mark, which the reader strips.
                File.WriteAllText(file, "{\"LoginIp\": \"localhost\", \"AfkMaxTime\": 5}", new UTF8Encoding(true));
                try
                {
                    // The constants are static values, so LoadConstDb has to run again before the
                    // patched file has any effect.
                    GlobalConst.LoadConstDb();
                    Assert.Equal("localhost", GlobalConst.LoginIp);
                    Assert.Equal(5, GlobalConst.AfkMaxTime);
                }
                finally
                {
                    File.Delete(file);
                }
                // Once the file is deleted, reloading brings back the package value 127.0.0.1.
                GlobalConst.LoadConstDb();
                Assert.Equal("127.0.0.1", GlobalConst.LoginIp);
            }
        }

        [Fact]
        public void MissingOrMalformedTablesFailWithTheTableName()
        {
            using (new Boot(false))
            {
                // Assert.Throws matches only System.Exception itself, not a subclass, and the
                // message must carry the table name.
                Assert.Contains("SCShare/missing", Assert.Throws<Exception>(() => CsvHelper.ReadIntCsv<SignInfo>("SCShare/missing")).Message);
                string file = Path.Combine(ResourcePathUtil.LocalPatchPath, "Configs/bad_table.csv");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                try
                {
                    // Three failing cases: a non-numeric value in hp_grow, a repeated id 1, and a
                    // row with more cells than the header. A bad float throws, while a bad int
                    // (below) reads as 0.
                    foreach (string bad in new[] { "id,hp_grow\n1,fast\n", "id,reward_id\n1,5\n1,6\n", "id,reward_id\n1,5,6\n" })
                    {
                        File.WriteAllText(file, bad);
                        // The table is read as HeroInfo so that the hp_grow column maps to a
                        // decimal field.
                        Assert.Contains("bad_table", Assert.Throws<Exception>(() => CsvHelper.ReadIntCsv<HeroInfo>("bad_table")).Message);
                    }
                    // Comment rows are skipped, unknown columns ignored, and a bad int reads as 0.
                    File.WriteAllText(file, "# days\r\nid,reward_id,note\r\n1,none,x\r\n#2,7102,x\r\n3,7103,x\r\n");
                    // Trace: "# days" is skipped, the header is id,reward_id,note, row 1 gives
                    // reward 0 from "none", "#2,7102,x" is skipped, and row 3 gives 7103. The CRLF
                    // line ends are accepted.
                    var signs = CsvHelper.ReadIntCsv<SignInfo>("bad_table");
                    Assert.Equal(new[] { 1, 3 }, signs.Keys);
                    Assert.Equal(new[] { 0, 7103 }, signs.Values.Select(s => s.reward_id));
                }
                finally
                {
                    File.Delete(file);
                }
            }
        }
    }
}
