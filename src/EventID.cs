using UnityEngine;

/// <summary>
/// 事件id
/// </summary>
public class EventID
{
    // 外部的一秒时间变化
    public const string TimeStep = "TimeStep";
    // 点击英雄
    public const string OpenHeroDlg = "OpenHeroDlg";

    // 有红点立刻
    public const string RedPointRead = "RedPointRead";
    // 英雄表改动
    public const string OnSyncHeroData = "OnSyncHeroData";
    // 刷新签到
    public const string RefreshSign = "RefreshSign";
    // 刷新签到红点
    public const string RefreshSignPoint = "RefreshSignPoint";
    // 显示主界面顶部工具栏
    public const string ShowMainTopBar = "ShowMainTopBar";
    // 隐藏主界面顶部工具栏
    public const string HideMainTopBar = "HideMainTopBar";
}
