/*
 * Builds a player from a canned login reply through PlayerMgr and checks each path that changes it
 * afterwards: single and multi-key refreshes, null values deleting keys or container entries, a
 * shop refresh flagged rC replacing its stock, the daily refresh, dirty-field sync on flush, and
 * export back to the same JSON. Each test logs in again, and Dispose puts back the player saved at
 * construction, since xUnit builds a new instance for every test. Update wraps a change as rKey,
 * which names the section, and rInfo, which holds its keys.
 */
using System;
using DraroTia;
using Swift.Lib;
using Xunit;

namespace Tests.Data
{
    /// <summary>
    /// The player's record: loaded from a login reply through PlayerMgr, changed by the server's
    /// refreshes (extraResponse, pushes, the daily refresh), synced on flush and exported back.
    /// </summary>
    [Collection("Engine")]
    public class PlayerDataTests : IDisposable
    {
        /// <summary>
        /// Captured when xUnit constructs the class for a test, so Dispose can restore whatever
        /// player was live before Login replaced it.
        /// </summary>
        readonly PlayerData savedPlayer = PlayerMgr.Instance.Player;

        public void Dispose()
        {
            PlayerMgr.Instance.Player = savedPlayer;
        }

        // The "player" part of a login reply: each part under the key PlayerData loads it from.
        static Dbase Record()
        {
            // Cross-references to check: the hero's equip slot 1 holds st1, whose htoken is h1;
            // its s1 slot holds sk1; item 3001 exists both as st2 with count 7 and as the shop's
            // stock.
            return new Dbase(
                "profile", new Dbase("name", "Lin", "gem", 120, "money", 3000, "age", 16),
                "heroprofile", new Dbase("h1", new Dbase("token", "h1", "id", 1001, "level", 5, "role", true,
                    "s1", "sk1", "s2", "", "s3", "", "equip", new Dbase("1", "st1"))),
                "skillprofile", new Dbase("sk1", new Dbase("token", "sk1", "gid", 30, "htoken", "h1", "priv", false, "lvl", 3)),
                "stuffprofile", new Dbase(
                    "st1", new Dbase("token", "st1", "id", 2001, "htoken", "h1", "count", 1),
                    "st2", new Dbase("token", "st2", "id", 3001, "count", 7)),
                "shop0", new Dbase("1001", new Dbase("item", new Dbase("id", 3001, "count", 2), "so", false)),
                "shop1", new Dbase(),
                "shop2", new Dbase(),
                "growprofile", new Dbase("gfp", 4, "eplist", new Dbase("5", new Dbase("s", 1))),
                "notice", new Dbase("n1", new Dbase("token", "n1", "id", 7, "isR", false)),
                "statprofile", new Dbase("18", 2));
        }

        static PlayerData Login()
        {
            // The record sits under player next to guid, which becomes PlayerData.Guid.
            PlayerMgr.Instance.CreatePlayerData(new Dbase("errType", 0, "guid", "p1", "player", Record()));
            return PlayerMgr.Instance.Player;
        }

        /// <summary>
        /// rKey uses short section names such as playerP, stuffP and shop0, not the record's
        /// profile keys.
        /// </summary>
        static Dbase Update(string rKey, Dbase rInfo)
        {
            return new Dbase("rKey", rKey, "rInfo", rInfo);
        }

        [Fact]
        public void LoginRecordLoadsIntoPlayerData()
        {
            PlayerData p = Login();

            Assert.Equal("p1", p.Guid);
            Assert.Equal("Lin", p.Profile.Name);
            Assert.Equal(120, p.Profile.Gem);
            Hero hero = p.HeroMgr.GetHero();
            Assert.Equal(5, hero.Level);
            Assert.Equal(2001, p.StuffMgr.GetStuff(hero.GetEquip(1)).id);
            Assert.Equal(3, ((Skill)p.SkillMgr.Query(hero.S1)).level);
            Assert.Equal(7, p.StuffMgr.GetStuffTotalCount(3001));
            Assert.Equal(2, ((ShopData)p.Shop0.Query("1001")).Item.QueryInt("count"));
            Assert.NotNull(p.Notice.GetNotice_nid(7));
            Assert.Equal(4, p.GrowProfile.GongfaPoint);
            Assert.Equal(2, p.StatisticProfile.Force);
        }

        [Fact]
        public void ExtraResponseSetsProfileKey()
        {
            PlayerData p = Login();

            ExtraResponseMgr.Instance.ProcessExtraResponse(p, new Dbase("erId", ExtraResponseIds.RefreshSimpleData,
                "para1", Update("playerP", new Dbase("gem", 95))));

            Assert.Equal(95, p.Profile.Gem);
        }

        [Fact]
        public void RefreshWithNullDeletesProfileKey()
        {
            PlayerData p = Login();

            p.Refresh(Update("playerP", new Dbase("name", null)));

            Assert.Null(p.Profile.Name);
            Assert.False(p.ExportToDbase().QueryDbase("profile").ContainsKey("name"));
        }

        [Fact]
        public void ExtraResponseAddsContainerEntity()
        {
            PlayerData p = Login();

            ExtraResponseMgr.Instance.ProcessExtraResponse(p, new Dbase("erId", ExtraResponseIds.RefreshMultiData,
                "para1", new[] { Update("stuffP", new Dbase("st9", new Dbase("id", 3001, "count", 4))) }));

            Stuff added = p.StuffMgr.GetStuff("st9");
            Assert.Equal(4, added.Count);
            // 7 from st2 plus 4 from the new st9 gives 11 for item 3001; st1 is a different item.
            Assert.Equal(11, p.StuffMgr.GetStuffTotalCount(3001));
        }

        [Fact]
        public void DirtyFieldRunsSyncRoutineOnceOnFlush()
        {
            PlayerData p = Login();
            int calls = 0;
            Dbase dirty = null;
            // The routine is called for dirty objects of the player kind, so it filters down to
            // the profile; unregistering in finally keeps later tests from running it.
            IDirtyObject.RegisterSyncRoutine(SyncConst.PLAYER, "DataTests", (d, db, fields) =>
            {
                if (d == p.Profile)
                {
                    calls++;
                    dirty = fields;
                }
            });
            try
            {
                // Two sets before one flush must collapse into a single call carrying the last
                // value, 2, and the second flush must find nothing dirty.
                p.Profile.Gem = 1;
                p.Profile.Gem = 2;
                p.FlushDirtyObject();
                p.FlushDirtyObject();
            }
            finally
            {
                IDirtyObject.UnregisterSyncRoutine(SyncConst.PLAYER, "DataTests");
            }

            Assert.Equal(1, calls);
            Assert.Equal(2, dirty.QueryInt("gem"));
        }

        [Fact]
        public void ExportToDbaseGivesBackTheLoadedRecord()
        {
            PlayerData p = Login();

            // The export, compared as JSON text, must match the input record exactly, including
            // empty shops and empty skill slots.
            Assert.Equal(Dbase.SaveJson(Record()), Dbase.SaveJson(p.ExportToDbase()));
        }

        [Fact]
        public void RebuildRefreshesTheLivePlayerInPlace()
        {
            PlayerData p = Login();
            // The dispose event is a static field, so it is swapped for a counter and restored in
            // finally.
            Action saved = GameSession.onEvStartDisposePlayer;
            int disposing = 0;
            GameSession.onEvStartDisposePlayer = () => disposing++;
            Dbase record = Record();
            record.QueryDbase("profile").Set("gem", 500);
            record.QueryDbase("heroprofile").Set("h2", new Dbase("token", "h2", "id", 1002));
            try
            {
                PlayerMgr.Instance.ReBuildPlayerData(new Dbase("guid", "p1", "player", record));
            }
            finally
            {
                GameSession.onEvStartDisposePlayer = saved;
            }

            // Rebuild keeps the same PlayerData object yet raises the dispose event once; the new
            // hero h2, sent without a level, reads as 1.
            Assert.Same(p, PlayerMgr.Instance.Player);
            Assert.Equal(1, disposing);
            Assert.Equal(500, p.Profile.Gem);
            Assert.Equal(1, ((Hero)p.HeroMgr.Query("h2")).Level);
        }

        [Fact]
        public void ContainerRefreshWithNullRemovesEntity()
        {
            PlayerData p = Login();
            Stuff st2 = p.StuffMgr.GetStuff("st2");

            p.Refresh(Update("stuffP", new Dbase("st2", null)));

            Assert.Null(p.StuffMgr.Query("st2"));
            // The removed entity is marked Removed, so code still holding the old reference can
            // tell.
            Assert.True(st2.Removed);
            Assert.False(p.ExportToDbase().QueryDbase("stuffprofile").ContainsKey("st2"));
        }

        [Fact]
        public void ShopRefreshMarkedRcReplacesTheWholeStock()
        {
            PlayerData p = Login();
            Dbase update = Update("shop0", new Dbase("2002", new Dbase("item", new Dbase("id", 2001, "count", 1))));
            // rC sits on the update itself, beside rKey and rInfo, not inside the shop data.
            update.Set("rC", 1);

            p.Refresh(update);

            Assert.False(p.Shop0.Contains("1001"));
            Assert.True(p.Shop0.Contains("2002"));
        }

        [Fact]
        public void DailyRefreshAppliesPresentSectionsThenNotifies()
        {
            PlayerData p = Login();
            int notified = 0;
            // The callback reads gem when it is notified, so 7 shows the profile section was
            // applied first; shop0 is absent from the message and keeps its stock.
            DailyRefreshMgr.Instance.onDailyRefresh = () => notified += p.Profile.Gem;
            try
            {
                DailyRefreshMgr.Instance.OnMsgRefreshDaily(new Dbase("profile", Update("playerP", new Dbase("gem", 7)),
                    "shop1", Update("shop1", new Dbase("3003", new Dbase("so", true)))));
            }
            finally
            {
                DailyRefreshMgr.Instance.onDailyRefresh = null;
            }

            Assert.Equal(7, notified);
            Assert.True(((ShopData)p.Shop1.Query("3003")).SellOut);
            Assert.True(p.Shop0.Contains("1001"));
        }

        [Fact]
        public void ExtraResponseWithoutIdThrows()
        {
            PlayerData p = Login();

            // Without erId the call throws exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => ExtraResponseMgr.Instance.ProcessExtraResponse(p, new Dbase("para1", new Dbase())));
        }

        [Fact]
        public void ExpectReachingDoneRecordsItsTime()
        {
            GrowProfile grow = Login().GrowProfile;

            // Setting Done stamps a time above zero; id 6, never set, reads as Lock.
            grow.SetExpectState(5, Game.Config.ExpectStateDefine.Done);

            Assert.Equal(Game.Config.ExpectStateDefine.Done, grow.GetExpectState(5));
            Assert.True(grow.GetExpectATime(5) > 0);
            Assert.Equal(Game.Config.ExpectStateDefine.Lock, grow.GetExpectState(6));
        }
    }
}
