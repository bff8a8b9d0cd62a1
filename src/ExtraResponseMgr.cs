/*
 * Routes extra response entries to player-refresh handlers by their erId. The constructor
 * registers the two handlers. ProcessExtraResponse reads erId and calls the matching handler,
 * which passes para1 to player.Refresh, either as an array or as a single Dbase.
 */
using System;
using System.Collections.Generic;
using DraroTia;
using Swift.Lib;

public class ExtraResponseMgr
{
    public static ExtraResponseMgr Instance = new ExtraResponseMgr();

    /// <summary>
    /// Public, so callers can register more ids; Dictionary.Add throws if an id is registered
    /// twice.
    /// </summary>
    public Dictionary<int, Action<PlayerData, Dbase>> extraResponseDic =
        new Dictionary<int, Action<PlayerData, Dbase>>();

    protected ExtraResponseMgr()
    {
        extraResponseDic.Add(ExtraResponseIds.RefreshMultiData,
            ER_RefreshPlayerMultiData);
        extraResponseDic.Add(ExtraResponseIds.RefreshSimpleData,
            ER_RefreshPlayerSimpleData);
    }

    public void ProcessExtraResponse(PlayerData player, Dbase db)
    {
        int erId = db.QueryInt("erId");
        // An erId of 0 throws with the whole entry in the message. An id with no registered
        // handler makes the indexer below throw KeyNotFoundException.
        if (erId == 0)
        {
            throw new Exception(string.Format("err extraResponseDb {0}", db.ToString()));
        }

        extraResponseDic[erId](player, db);
    }

    public void Init()
    {
    }

    private void ER_RefreshPlayerMultiData(PlayerData player, Dbase data)
    {
        Dbase[] dbarray = data.QueryDbaseArray("para1");
        player.Refresh(dbarray);
    }

    private void ER_RefreshPlayerSimpleData(PlayerData player, Dbase data)
    {
        Dbase db = data.QueryDbase("para1");
        player.Refresh(db);
    }
}
