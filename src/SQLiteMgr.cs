/*
 * Wraps one SqliteDatabase connection behind a shared instance. BindConnection must run before
 * either execute method, and each call replaces the connection.
 */
using System;
using UnityEngine;

public class SQLiteMgr
{
    public static SQLiteMgr Instance = new SQLiteMgr();

    private SqliteDatabase connection;

    public void BindConnection(string dbName)
    {
        connection = new SqliteDatabase(dbName);
    }

    public void ExecuteNonQuery(string command)
    {
        try
        {
            connection.ExecuteNonQuery(command);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    public DataTable ExecuteQuery(string command)
    {
        // On failure the error is logged and null is returned, so callers must check for null.
        DataTable recordSet = null;
        try
        {
            recordSet = connection.ExecuteQuery(command);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        return recordSet;
    }
}
