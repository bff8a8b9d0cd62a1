/*
 * Boots the client. Awake sets the singleton, keeps the screen awake, routes Unity log messages to
 * LogHelper and a file appender, calls StartGame on a helper singleton and initializes the
 * managers in a fixed order. Each frame, Update drives the global timer, runs work queued on
 * MainLooper, including NetworkBehaviour's callbacks, and then raises OnFrame.
 */
using Game;
using Game.Statistics;
using Net_Message;
using ProjectS;
using Swift;
using System;
using UnityEngine;


public class StartUp : MonoBehaviour {
    public static StartUp Instance;
    public bool IsStart {
        get; private set;
    }
    public static Action OnFrame;

    void Awake() {
        Instance = this;
        IsStart = false;

        // The numbered log markers show in the log how far startup got.
        LogHelper.Log( "-1" );

        //设置屏幕常亮
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        //记录日志写到文件中
        Application.logMessageReceived += LogHelper.LogFromUnity;
        LogManager.Instance.BindAppend( new LogAppend_ToFile() );

        LogHelper.Log( "0" );
        SingleInstance<TalkingDataHelper>.Instance.StartGame();

        //管理器初始化
        InitMngrs();
    }

    void Start() {
        // A failing SDK init is only logged, so startup continues.
        try {
            MibelorSdk.Instance.Init();
        } catch (System.Exception e) {
            LogHelper.Log( e.Message );
        }
    }

    void Update() {
        Global.ScheduleTimer();

        MainLooper.Instance.Scan();

        if (OnFrame != null) {
            OnFrame();
        }
    }

    void OnApplicationQuit() {
        SingleInstance<TalkingDataHelper>.Instance.EndGame();
    }

    /// <summary>
    /// 管理器初始化
    /// </summary>
    void InitMngrs() {
        // Resources and constants load before ConfigMgr is created, and the scripts and the
        // message manager start after it. IsStart becomes true only if every step returns without
        // throwing.
        MileTro.ResourceLoadMgr.Instance.Init();
        MileTro.ResourceMgr.Instance.InitApk();

        //加载常用的数据表
        GlobalConst.LoadConstDb();


        LogHelper.Log( "1" );

        //初始化配置表
        Game.Config.ConfigMgr.Instance = new Game.Config.ConfigMgr();
        Game.Config.ConfigMgr.Instance.Init();
        LogHelper.Log( "1.5" );

        ScriptMgr.Instance.Init();

        LogHelper.Log( "2" );

        MsgManager.Instance.Start( ProjectS.Game.Player.Instance.PlayerID );//玩家的ID

        LogHelper.Log( "3" );

        IsStart = true;
    }

}
