/*
 * Reads and writes game state in SQLite tables through SQLiteMgr.Instance, building each statement
 * as text with string.Format. Strings go through Quote before being spliced in, while integers are
 * inserted bare. Players, jobs and collection entries use a check-then-write pattern: a SELECT 1
 * decides between an UPDATE and an INSERT. Rows read back become objects by parsing each cell's
 * text with the Read helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Swift;

namespace ProjectS.Game
{
    public static class DBExecute
    {

        /// <summary>
        /// Turns a value into a double-quoted SQL literal by doubling inner quotes, e.g. a"b
        /// becomes "a""b"; null is formatted as an empty pair of quotes.
        /// </summary>
        public static string Quote(string str){
            return string.Format("\"{0}\"", str == null ? null : str.Replace("\"", "\"\""));
        }

        /// <summary>
        /// Parses the cell's text, so a DBNull or non-numeric cell throws instead of yielding a
        /// default.
        /// </summary>
        public static int ReadIntVal(DataRow dr, string ColName)
        {
            return int.Parse(dr[ColName].ToString());
        }

        public static string ReadStrVal(DataRow dr, string ColName)
        {
            return dr[ColName].ToString();
        }

        /// <summary>
        /// Parses with the current culture, which matches the BeginTime.ToString() text that
        /// SaveJob stores.
        /// </summary>
        private static DateTime ReadDateTimeVal(DataRow dr, string ColName)
        {
            return DateTime.Parse(dr[ColName].ToString());
        }

        /// <summary>
        /// An existing player keeps its row but has CreateTime reset to the database's current
        /// time; otherwise a new row is inserted.
        /// </summary>
        public static void CreatePlayer(string PlayerID)
        {
            string sql = string.Format("SELECT 1 from Player where PlayerID = {0}", Quote(PlayerID));

            if (SQLiteMgr.Instance.ExecuteQuery(sql).Rows.Count > 0)
                sql = "UPDATE  Player SET CreateTime = datetime() where PlayerID = {0}";
            else
                sql = "INSERT INTO Player(PlayerID, CreateTime) VALUES ({0}, datetime())";

            sql = string.Format(sql, Quote(PlayerID));
            SQLiteMgr.Instance.ExecuteNonQuery(sql);
        }

        public static void SaveNickName(string PlayerID, string NickName)
        {
            string sql = "UPDATE  Player SET NickName = {0} where PlayerID = {1}";

            sql = string.Format(sql, Quote(NickName), Quote(PlayerID));
            SQLiteMgr.Instance.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// The time is stored as quoted dt.ToString() text, so its layout follows the current
        /// culture.
        /// </summary>
        public static void SaveLeaveTime(string PlayerID, DateTime dt)
        {
            string sql = "UPDATE  Player SET LeaveTime = {0} where PlayerID = {1}";

            sql = string.Format(sql, Quote(dt.ToString()), Quote(PlayerID));
            SQLiteMgr.Instance.ExecuteNonQuery(sql);
        }

        public static void SaveLevel(string PlayerID, int Level)
        {
            string sql = "UPDATE  Player SET Level = {0} where PlayerID = {1}";

            sql = string.Format(sql, Level, Quote(PlayerID));
            SQLiteMgr.Instance.ExecuteNonQuery(sql);
        }


        /// <summary>
        /// For a Token already in JobQueue, only Status is updated; ClassId, BeginTime, JobType and
        /// Lasting are written once, on the first save. A null job is ignored.
        /// </summary>
        public static void SaveJob(Job jb)
        {
            if (jb == null)
                return;

            string sql = string.Format("SELECT 1 from JobQueue where JobID = {0}", Quote(jb.Token));
            if (SQLiteMgr.Instance.ExecuteQuery(sql).Rows.Count > 0)
            {
                sql = "UPDATE  JobQueue SET Status = {0} where JobID = {1}";

                sql = string.Format(sql, jb.Status, Quote(jb.Token));
                SQLiteMgr.Instance.ExecuteNonQuery(sql);
            }
            else
            {
                sql = "INSERT INTO JobQueue(JobID, ClassID, BeginTime, JobType, Lasting, Status) VALUES ({0}, {1}, {2}, {3}, {4}, {5})";


                sql = string.Format(sql, Quote(jb.Token), jb.ClassId, Quote(jb.BeginTime.ToString()), jb.JobType, jb.Lasting, jb.Status);
                SQLiteMgr.Instance.ExecuteNonQuery(sql);
            }

        }
        
        /// <summary>
        /// Returns each JobQueue row with the given Status as a new Job, reading back the columns
        /// SaveJob writes; no match gives an empty list.
        /// </summary>
        public static List<Job> LoadJob(int Status)
        {
            List<Job> jbs = new List<Job>();
            string sql = string.Format("SELECT * from JobQueue where Status = {0}",Status);
            DataTable dt = SQLiteMgr.Instance.ExecuteQuery(sql);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Job jb = new Job();
                jb.Token = ReadStrVal(dt.Rows[i], "JobID");
                jb.ClassId = ReadIntVal(dt.Rows[i], "ClassID");
                jb.BeginTime = ReadDateTimeVal(dt.Rows[i], "BeginTime");
                jb.JobType = ReadIntVal(dt.Rows[i], "JobType");
                jb.Lasting = ReadIntVal(dt.Rows[i], "Lasting");
                jb.Status = ReadIntVal(dt.Rows[i], "Status");
                jbs.Add(jb);
            }
            return jbs;
        }

        /// <summary>
        /// For an existing ID, the row is set to Collected = 1 and the type and collected arguments
        /// are ignored; only a new ID stores them.
        /// </summary>
        public static void CreateCollection(int id, int type, int collected)
        {
            string sql = string.Format("SELECT 1 from Collection where ID = {0}", id);
            if (SQLiteMgr.Instance.ExecuteQuery(sql).Rows.Count > 0)
            {
                sql = "UPDATE  Collection SET Collected = 1 where ID = {0}";
                sql = string.Format(sql, id);
            }
            else
            {
                sql = "INSERT INTO Collection(ID, Type, Collected) VALUES ({0}, {1}, {2})";
                sql = string.Format(sql, id, type, collected);
            }
            SQLiteMgr.Instance.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// A type of zero or less selects all rows. The result maps each row's ID to its Type, and
        /// Dictionary.Add throws if two rows share an ID.
        /// </summary>
        public static Dictionary<int, int> GetCollection(int type)
        {
            Dictionary<int, int> collection = new Dictionary<int, int>();
            var sql = string.Empty;
            if (type > 0)
                sql = string.Format("SELECT * from Collection where Type = {0}", type);
            else
                sql = "SELECT * from Collection";
            DataTable dt = SQLiteMgr.Instance.ExecuteQuery(sql);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var row = dt.Rows[i];
                collection.Add(ReadIntVal(row, "ID"), ReadIntVal(row, "Type"));
            }

            return collection;
        }


    }
}
