/*
 * Owns the current PlayerData and builds it from a server response Dbase that holds a "guid"
 * string and a "player" sub-Dbase. CreatePlayerData replaces Player outright, while
 * ReBuildPlayerData refreshes an existing instance in place.
 */
using Ixvera;
using Swift;
using Swift.Lib;
using DraroTia;

public class PlayerMgr
{
    public PlayerData Player
    {
        get;
        set;
    }
    
    public Dbase LoginData = new Dbase();

    public static PlayerMgr Instance = new PlayerMgr();



    public void CreatePlayerData(Dbase response)
    {
        Dbase player = response.QueryDbase("player");

        Player = new PlayerData(response.QueryString("guid"), player);
        Player.Init();
        Player.FlushDirtyObject();
    }

    public void ReBuildPlayerData(Dbase response)
    {
        Dbase player = response.QueryDbase("player");

        // Both dispose events fire one after the other before the new data is built; each is
        // null-checked, so no subscriber is required.
        if (GameSession.onEvStartDisposePlayer != null)
            GameSession.onEvStartDisposePlayer();

        if(GameSession.onEvEndDisposePlayer != null)
            GameSession.onEvEndDisposePlayer();

        PlayerData pData = new PlayerData(response.QueryString("guid"), player);
        pData.Init();

        // Refreshing keeps the same PlayerData instance for holders of Player; pData is assigned
        // directly only when no player exists yet.
        if (Player != null)
            Player.Refresh(pData.ExportToRefreshDb());
        else
            Player = pData;

        Player.FlushDirtyObject();
    }
}
