using System;
using Swift;
using Swift.Lib;
using ProjectS.Game;
using Game.Statistics;

public class AsynLoginRequest
{
	public delegate void EndAsynLoginRequest(AsynLoginRequest request);

	public const int PROCESSING = 1;
	public const int FAILED = 2;
	public const int SUCC = 3;

	public const int WAIT_STARTUP=0; // 未处理
	public const int WAIT_CONNECT_LS = 1; // 等待LS连接完毕
	public const int WAIT_LOAD_ROLE_RESULT = 2; // 等待 Load Role的结果
	public const int WAIT_LOGIN_LS_RESULT = 3; // 等待登陆到登陆服务器的结果
	public const int WAIT_CONNECT_GS = 4; // 等待连接到GS的结果
	public const int WAIT_LOGIN_GS_RESULT = 5; // 等待GS登陆结果
	public const int WAIT_CREATE_PLAYER = 6; // 等待创建角色结果
	public const int WAIT_CHOOSE_PLAYER = 7; // 等待选择角色

	public string Account { get; private set; }
	public string LSIp { get; private set; }
	public int LSPort { get; private set; }
	public string NickName {
		get;
		private set;
	}

	public string Ticket {
		get;
		private set;
	}

	public string Guid {
		get;
		private set;
	}

	public int LoginResult {
		get;
		private set;
	}

	public int CurErrType {
		get;
		private set;
	}

	public string CurErrDesc {
		get;
		private set;
	}
	
	/// <summary>
	/// 错误返回附加内容
	/// </summary>
	public Dbase CurErrResponse
	{
		get; private set;
	}

	private int loginTimerId;
	private EndAsynLoginRequest Callback { get; set; }
	private const int LoginTimeDelay = 10; //10s
	
	public int CurState { get; private set; }
	public static Action onLoginAsynEvent;
	public static Action onEndLoginEvent;
    
	public AsynLoginRequest( string account, string lsIp, int lsPort, string nickname, EndAsynLoginRequest callback )
	{
		this.Account = account;
		this.LSIp = lsIp;
		this.LSPort = lsPort;
		this.NickName = nickname;
		this.CurState = WAIT_STARTUP;
		LoginResult = PROCESSING;
		this.Callback = callback;
		
	}

	private void EndRequestWhenFail( int errType, string errDesc , Dbase response = null )
	{
		MessageDispatcher.UnregisterCallback( 1005, OnBeKicked );
		if ( null != CurClient )
		{
			CurClient.OnConectionLost -= _OnConnectionLost;
			CurClient.Dispose( null );
			CurClient = null;
		}

		LoginResult = FAILED;
		CurErrType = errType;
		CurErrDesc = errDesc;
		CurErrResponse = response;
		LogManager.Instance.Debug( errDesc );
		
		if ( null != Callback )
		{
			Callback( this );
			Callback = null;
		}
		
		if ( onEndLoginEvent != null )
			onEndLoginEvent();
	}

	private void EndRequestWhenSucc()
	{
		MessageDispatcher.UnregisterCallback( 1005, OnBeKicked );
		CurClient.OnConectionLost -= _OnConnectionLost;
		LoginResult = SUCC;
		CurErrDesc = "";
		CurErrResponse = null;
		
		if ( null != Callback )
		{
			Callback( this );
			Callback = null;
		}
		
		if ( onEndLoginEvent != null )
			onEndLoginEvent();
	}

	public void Start()
	{
		this.CurClient = new RpcClient();
		this.CurClient.OnConectionLost += _OnConnectionLost;
		MessageDispatcher.RegisterCallback( MsgID.MSG_KICK_PLAYER, OnBeKicked );
		this.CurState = WAIT_CONNECT_LS;
		this.CurClient.TryToConnect( this.LSIp, this.LSPort, delegate ( bool succ, RpcConnection conn, string errDesc )
			{
				if ( CurState != WAIT_CONNECT_LS )return;
				if ( LoginResult != PROCESSING )return;
				if ( !succ )
				{
					EndRequestWhenFail( FAILED, "Login Fail" );
					return;
				}
				
				TryToLoginLS();
			} );
	}
	

	public RpcClient CurClient { get; private set; }

	private void TryToLoginLS()
	{
        LogHelper.Log("begin TryToLoginLS");

        Dbase args = new Dbase();
		args.Add( "account", Account );
		args.Add( "channel", Global.Chanel );
		args.Add("deviceId", UnityEngine.SystemInfo.deviceUniqueIdentifier);
		args.Add("OS", UnityEngine.SystemInfo.operatingSystem);
		args.Add("DevModel", UnityEngine.SystemInfo.deviceModel);
		args.Add("Ver", 208);
		args.Add("ltoken", Player.Instance.LTToken);
		#if UNITY_WEBGL
		args.Add("client", (int)MibelorSDKHelper.eSDKVersion.H5);
		#else
		args.Add("client", MibelorSDKHelper.GetSDKInfo());
		#endif
		args.Add("language", (int)GlobalConst.myLanguage);
		this.CurState = WAIT_LOGIN_LS_RESULT;
		LogManager.Instance.Debug( "start login loginserver..." );
		NetworkBehaviour.Instance.SendAsyn( CurClient, 1000, args, ReplyLoginLS, LoginTimeDelay*1000 );
	}

	private void ReplyLoginLS( Dbase response )
	{
		if ( CurState != WAIT_LOGIN_LS_RESULT )return;
		if ( LoginResult != PROCESSING )return;
		int errType = response.QueryInt( "errType" );
		if ( 0 != errType )
		{
			string errDesc = response.QueryString( "errDesc" );
			EndRequestWhenFail( errType, errDesc, response );
			return;
		}

		this.Account = response.QueryString( "account" );
		string gsIp = response.QueryString( "ip" );
		int gsPort = response.QueryInt( "port" );
		string logincookie = response.QueryString( "logincookie" );
		string seed = response.QueryString( "seed" );
		this.Ticket = response.QueryString( "tkt" );
		Dbase Dbwallow = response.QueryDbase("wlw");

		LogManager.Instance.Debug( "disconnect login server" );
		CurClient.OnConectionLost -= _OnConnectionLost;
		CurClient.Dispose( null );
		CurClient = new RpcClient();
		CurClient.OnConectionLost += _OnConnectionLost;
		this.CurState = WAIT_CONNECT_GS;
		LogManager.Instance.Debug( "start connect game server {0}:{1}" , gsIp, gsPort );
		CurClient.TryToConnect( gsIp, gsPort, delegate ( bool succ, RpcConnection conn, string errDesc )
			{
				if ( CurState != WAIT_CONNECT_GS )return;
				if ( LoginResult != PROCESSING )return;
				if ( !succ )
				{
					EndRequestWhenFail( FAILED, "连接GS失败" );
					return;
				}
				
				CurClient.SetMaxRecvPktLen( 16384 );
				TryToAuthLogin( logincookie, seed, Dbwallow );
			} );
	}

	private void TryToAuthLogin( string logincookie, string seed, Dbase Dbwallow = null)
	{
		Dbase args = new Dbase();
		args.Add("distId", Global.DistId);
		args.Add( "logincookie", logincookie );
		args.Add( "seed", seed );
		args.Add( "account", Account );
		args.Add( "channel", Global.Chanel );
		args.Add("OS", UnityEngine.SystemInfo.operatingSystem);
		args.Add("DevModel", UnityEngine.SystemInfo.deviceModel);
		args.Add( "deviceId", UnityEngine.SystemInfo.deviceUniqueIdentifier );
		args.Add( "name", NickName );
#if UNITY_WEBGL
		args.Add("client", (int)MibelorSDKHelper.eSDKVersion.H5);
#else
		args.Add("client", MibelorSDKHelper.GetSDKInfo());
#endif
		args.Add( "wlw", Dbwallow );
		this.CurState = WAIT_LOGIN_GS_RESULT;
		LogManager.Instance.Debug( "start login game server {0}:{1}" );
		NetworkBehaviour.Instance.SendAsyn( CurClient, 1002, args, ReplyLoginGs, LoginTimeDelay*1000 );
	}

	private void ReplyLoginGs( Dbase response )
	{
		if ( CurState != WAIT_LOGIN_GS_RESULT )return;
		if ( LoginResult != PROCESSING )return;
		int errType = response.QueryInt( "errType" );
		if ( 0 != errType )
		{
			string errDesc = response.QueryString( "errDesc" );
			EndRequestWhenFail( errType, errDesc, response );
			return;
		}

		long tz = response.QueryLong("timeZone");
		GameTime.Instance.SetServerTime(tz.ToString());
		PlayerMgr.Instance.CreatePlayerData( response );
		Guid = response.QueryString( "guid" );
		EndRequestWhenSucc();
	}

	private void _OnConnectionLost()
	{
		EndRequestWhenFail( FAILED, "连接丢失" );
	}
	
	private void OnBeKicked( ushort msgId, Dbase args )
	{
		LogManager.Instance.Info("登陆失败");
	}
}
