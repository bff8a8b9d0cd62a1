/*
 * Applies the server's daily refresh to the current player. The profile section and the shop0,
 * shop1 and shop2 sections of the message are each passed to player.Refresh when present. After
 * that, the onDailyRefresh subscribers run and see the updated data.
 */
using System;
using Swift.Lib;

//服务器通知每日刷新数据
public class DailyRefreshMgr
{
    public static DailyRefreshMgr Instance = new DailyRefreshMgr();

    /// <summary>
    /// Runs only after the present sections are refreshed, and is skipped entirely when args or the
    /// player is null.
    /// </summary>
    public System.Action onDailyRefresh;

    public void OnMsgRefreshDaily(Dbase args)
    {
        if (args == null) return;
        var player = PlayerMgr.Instance.Player;
        if (player == null) return;

        Dbase profile = args.QueryDbase("profile");
        Dbase playerShop = args.QueryDbase("shop0");
        Dbase activeShop = args.QueryDbase("shop1");
        Dbase expShop = args.QueryDbase("shop2");
        if (profile != null)
            player.Refresh(profile);
        if (playerShop != null)
            player.Refresh(playerShop);
        if (activeShop != null)
            player.Refresh(activeShop);
        if (expShop != null)
            player.Refresh(expShop);

        //刷新完数据之后的相关改动
        if (onDailyRefresh != null)
            onDailyRefresh();
    }
}
