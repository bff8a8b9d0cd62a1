/*
 * Runs the SQLite helpers against a new database in a temporary folder that replaces
 * persistentDataPath during each test. The constructor binds game.db and creates the Player,
 * JobQueue and Collection tables, and Dispose restores the path and deletes the folder. The tests
 * cover job saves and updates, player rows, collection entries, and how failing statements are
 * logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ProjectS.Game;
using UnityEngine;
using Xunit;

namespace Tests.Platform
{
    [Collection("Engine")]
    public class SqliteStoreTests : IDisposable
    {
        private readonly string oldPersistent = Application.persistentDataPath;
        /// <summary>
        /// A new GUID for each instance, and so for each test, keeps every test on its own database
        /// file.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "h7-sqlite-" + Guid.NewGuid().ToString("N"));

        public SqliteStoreTests()
        {
            // Must be set before BindConnection so game.db is created under this folder, as the
            // file check in the first test confirms.
            Application.persistentDataPath = dir;
            SQLiteMgr.Instance.BindConnection("game.db");
            SQLiteMgr.Instance.ExecuteNonQuery("CREATE TABLE Player(PlayerID TEXT, NickName TEXT, CreateTime TEXT, LeaveTime TEXT, Level INTEGER)");
            SQLiteMgr.Instance.ExecuteNonQuery("CREATE TABLE JobQueue(JobID TEXT, ClassID INTEGER, BeginTime TEXT, JobType INTEGER, Lasting INTEGER, Status INTEGER)");
            SQLiteMgr.Instance.ExecuteNonQuery("CREATE TABLE Collection(ID INTEGER, Type INTEGER, Collected INTEGER)");
        }

        public void Dispose()
        {
            Application.persistentDataPath = oldPersistent;
            Directory.Delete(dir, true);
        }

        [Fact]
        public void JobSaveIsStoredAndLoadedBack()
        {
            var begin = new DateTime(2020, 5, 6, 7, 8, 9);
            // The token contains a double quote, so the save and load round trip must carry it
            // through the SQL text intact.
            new Job { Token = "job\"1", ClassId = 12, BeginTime = begin, JobType = 3, Lasting = 60, Status = 0 }.Save();

            // LoadJob selects by status; 0 matches the job just saved.
            List<Job> jobs = DBExecute.LoadJob(0);

            Job job = Assert.Single(jobs);
            Assert.Equal("job\"1", job.Token);
            Assert.Equal(12, job.ClassId);
            // The begin time comes back equal, to the second.
            Assert.Equal(begin, job.BeginTime);
            Assert.Equal(3, job.JobType);
            Assert.Equal(60, job.Lasting);
            Assert.True(File.Exists(Path.Combine(dir, "game.db")));
        }

        [Fact]
        public void SavingAgainUpdatesOnlyTheStatus()
        {
            new Job { Token = "j", ClassId = 1, BeginTime = DateTime.Today, JobType = 1, Lasting = 5, Status = 0 }.Save();
            // The same token a second time updates only Status to 2. ClassId and Lasting keep 1
            // and 5, and no status-0 row remains.
            new Job { Token = "j", ClassId = 99, BeginTime = DateTime.Today, JobType = 9, Lasting = 9, Status = 2 }.Save();

            Assert.Empty(DBExecute.LoadJob(0));
            Job job = Assert.Single(DBExecute.LoadJob(2));
            Assert.Equal(1, job.ClassId);
            Assert.Equal(5, job.Lasting);
        }

        [Fact]
        public void PlayerRowsAreCreatedOnceAndUpdated()
        {
            DBExecute.CreatePlayer("p\"1");
            // Creating the same player twice still leaves a single row, which the count of 1 below
            // checks.
            DBExecute.CreatePlayer("p\"1");
            // Quotes inside the nickname must come back unchanged.
            DBExecute.SaveNickName("p\"1", "Li \"Bai\"");
            DBExecute.SaveLevel("p\"1", 7);

            DataTable rows = SQLiteMgr.Instance.ExecuteQuery("SELECT NickName, Level, CreateTime from Player");
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal("Li \"Bai\"", DBExecute.ReadStrVal(rows.Rows[0], "NickName"));
            Assert.Equal(7, DBExecute.ReadIntVal(rows.Rows[0], "Level"));
            // CreatePlayer fills CreateTime with some non-empty value.
            Assert.NotEqual("", DBExecute.ReadStrVal(rows.Rows[0], "CreateTime"));
        }

        [Fact]
        public void CollectionKeepsItsTypeAndMarksRepeatsCollected()
        {
            DBExecute.CreateCollection(1, 10, 0);
            DBExecute.CreateCollection(2, 20, 0);
            // ID 1 again with type 30 keeps the first type 10 and sets Collected to 1 instead of
            // adding a row.
            DBExecute.CreateCollection(1, 30, 0);

            // A type of 10 filters to matching rows only, while 0 returns every type, here {1:10,
            // 2:20}.
            Assert.Equal(new Dictionary<int, int> { { 1, 10 } }, DBExecute.GetCollection(10));
            Assert.Equal(new Dictionary<int, int> { { 1, 10 }, { 2, 20 } }, DBExecute.GetCollection(0));
            DataTable rows = SQLiteMgr.Instance.ExecuteQuery("SELECT Collected from Collection where ID = 1");
            Assert.Equal(1, DBExecute.ReadIntVal(rows.Rows[0], "Collected"));
        }

        [Fact]
        public void AFailingQueryIsLoggedAndGivesNull()
        {
            var errors = new List<string>();
            // Only error-level messages are gathered; the handler is removed in finally so it
            // cannot outlive the test.
            Application.LogCallback onLog = (msg, stack, type) => { if (type == LogType.Error) errors.Add(msg); };
            Application.logMessageReceived += onLog;
            try
            {
                // A failing query logs an error and returns null rather than throwing. The failing
                // non-query logs too, giving two errors, the first naming the table.
                Assert.Null(SQLiteMgr.Instance.ExecuteQuery("SELECT * from Missing"));
                SQLiteMgr.Instance.ExecuteNonQuery("UPDATE Missing SET a = 1");
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            Assert.Equal(2, errors.Count);
            Assert.Contains("Missing", errors[0]);
        }
    }
}
