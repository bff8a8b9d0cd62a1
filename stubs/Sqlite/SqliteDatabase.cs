// Stand-in for the Unity SQLite plug-in's SqliteDatabase: a database file under
// persistentDataPath, copied on first use from the one the game ships in StreamingAssets, the SQL
// run by Microsoft.Data.Sqlite.
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// One open SQLite database. Text literals in double quotes are taken as strings, as the plug-in's
/// SQLite build does.
/// </summary>
public class SqliteDatabase
{
    const int SQLITE_DBCONFIG_DQS_DML = 1013;
    const int SQLITE_DBCONFIG_DQS_DDL = 1014;

    private readonly SqliteConnection connection;

    public SqliteDatabase(string dbName)
    {
        string path = Path.Combine(Application.persistentDataPath, dbName);
        if (!File.Exists(path))
        {
            WWW shipped = new WWW(Application.streamingAssetsPath + "/" + dbName);
            while (!shipped.isDone) { }
            if (shipped.bytes != null)
                File.WriteAllBytes(path, shipped.bytes);
        }
        connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        connection.Open();
        int unused;
        SQLitePCL.raw.sqlite3_db_config(connection.Handle, SQLITE_DBCONFIG_DQS_DML, 1, out unused);
        SQLitePCL.raw.sqlite3_db_config(connection.Handle, SQLITE_DBCONFIG_DQS_DDL, 1, out unused);
    }

    public void ExecuteNonQuery(string query)
    {
        using (SqliteCommand cmd = new SqliteCommand(query, connection))
            cmd.ExecuteNonQuery();
    }

    public DataTable ExecuteQuery(string query)
    {
        DataTable table = new DataTable();
        using (SqliteCommand cmd = new SqliteCommand(query, connection))
        using (SqliteDataReader reader = cmd.ExecuteReader())
            table.Load(reader);
        return table;
    }
}
