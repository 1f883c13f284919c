/*
 * Wraps the native session plugin's matchmaking calls for a Unity component. Inspector fields are
 * parsed into start-up, create and search structs. Each PiaSession…Async method starts one plugin
 * request, and innerCoreCallback later routes the result to the caller's delegate by its asyncNum.
 * Create, browse, join and random join first make sure the session layer is started; if it is not,
 * innerSessionStartUp issues Session_Startup, parks the caller's argument in s_CoreArgList under
 * the startup's asyncId, and the startup result re-enters the original method with
 * CALLBACK_CASE.INIT. Leave-and-clean uses the same parking to chain a leave request into a
 * cleanup request, while session update data queued in s_PiaSessionUpdateList is drained once per
 * frame in Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class WUNA_PiaSession : WUNC_Core
{
	//=========================================================================
	public const int MAX_ATTRIBUTE = 6;

	//=========================================================================
	//SessionStrartUp

	public struct PIASESSIONSTART_UP_SETTING
	{
	    /// <summary>
	    /// Start-up values held between Awake and a startup request. GetSessionStartUpParam fills
	    /// them from the inspector fields, and SetUpStartUpSetting copies only some of them into
	    /// the plugin struct; token is never filled or read in the code shown.
	    /// </summary>
	    public string		sessionName;
        public byte			language;
        public uint			matchMakeGameId;
		public bool			bUsingHostMigration;
        public uint			keepAliveSendingInterval;
        public uint			maxSilenceTime;
        public int			bitRateCheckPacketSize;
        public int			bitRateMeasuringSpan;
        public bool			isSkipBitRateCheck;
        public int			uplinkBitRateLowerLimit;
		public WiiUNexPlugin.Mode cryptoMode;
		public List<byte>	token;
	}

	/// <summary>
	/// Static, so every instance shares one copy. The most recent Awake, SetSessionStartUpParam or
	/// ResetSessionStartUpParam call wins, whichever component made it, and the next startup from
	/// any instance uses that copy.
	/// </summary>
	private static PIASESSIONSTART_UP_SETTING s_StartUpSetting;
	/// <summary>
	/// One listener for session update data, shared by all instances. SetSessionUpdateCallback
	/// replaces it, and so do create, join and random join when their argument carries a
	/// sessionUpdateCB, so only the last one registered is called.
	/// </summary>
	private static SessionUpdateCB	s_SessionUpdateCallback = null;

	//=========================================================================
	[SerializeField]
	public bool m_FoldStartUpParam;
	[SerializeField]
	public string m_UseName = "Player Name";
	[SerializeField]
	public byte m_Language;
	[SerializeField]
	public bool m_HostMigrationMode;
	[SerializeField]
	public int m_SessionKeepAliveInterval = 1000;
	[SerializeField]
	public int m_SessionMaxSilenceTime = 10000;
	[SerializeField]
	public int m_BitRateCheckPacketSize;
	[SerializeField]
	public int m_BitRateMeasuringSpan = 1000;
	[SerializeField]
    public int m_UplinkBitRateLowerLimit = -1;
	[SerializeField]
	public bool m_IsSkipBitRateCheck;
	[SerializeField]
	public WiiUNexPlugin.Mode m_CryptoMode;
	//=========================================================================
	//Create
	[SerializeField]
	public bool m_FoldMatchParam;

	[SerializeField]
	public string              m_GameMode = "0";
	[SerializeField]
	public bool                m_AttributeFlag;
	[SerializeField]
	public List<string>        m_Attribute = new List<string>() { "0" , "0" , "0" , "0" , "0" , "0" };
	[SerializeField]
	public WiiUNexPlugin.SessionType m_SystemType;
	[SerializeField]
	public bool                m_OpenParticipation = true;
	[SerializeField]
	public string              m_Description = string.Empty;
	/// <summary>
	/// Cast to ushort in GetCreateParam without a range check: 70000 becomes 4464 and -1 becomes
	/// 65535.
	/// </summary>
	[SerializeField]
	public int                 m_MinParticipants = 1;
	[SerializeField]
	public int                 m_MaxParticipants = 4;
	[SerializeField]
	public string              m_UserPassword = string.Empty;
	[SerializeField]
	public bool                m_GeoIp;
	[SerializeField]
	public string              m_DisconnectionRate = "0";
	[SerializeField]
	public string              m_NintendoCountryCode = "0";
	[SerializeField]
	public string              m_RatingValue = "0";
	[SerializeField]
	public string              m_ViolationRate = "0";

	//=========================================================================
	//Search

	[SerializeField]
	public bool                m_FoldSearchParam;

	[SerializeField]
	public bool             m_UseGameMode;
    [SerializeField]
	public string           m_SearchGameMode = "0";
    /// <summary>
    /// Copied as participantsMode of the minimum-participant criterion. The three ints below fill
    /// participants, participantsRangeMin and participantsRangeMax of that same criterion and are
    /// sent whatever the mode.
    /// </summary>
    [SerializeField]
	public WiiUNexPlugin.WUPP_SESSION_PARTICIPANTSMODE m_MinParticipantsType;
    /// <summary>
    /// Cast to uint in GetSearchParam, so -1 is sent as 4294967295; the same holds for every
    /// participant count in this group.
    /// </summary>
    [SerializeField]
	public int m_SearchMinParticipants = 1;
    [SerializeField]
	public int m_SearchMin0Participants = 1;
    [SerializeField]
	public int m_SearchMin1Participants = 1;
    /// <summary>
    /// Mode of the maximum-participant criterion, paired with the three ints that follow in the
    /// same way as the minimum group.
    /// </summary>
    [SerializeField]
	public WiiUNexPlugin.WUPP_SESSION_PARTICIPANTSMODE m_MaxParticipantsType;
    [SerializeField]
	public int m_SearchMaxParticipants = 4;
    [SerializeField]
	public int m_SearchMax0Participants = 4;
    [SerializeField]
	public int m_SearchMax1Participants = 4;
    [SerializeField]
	public bool m_SearchAttributeFlag;

	[SerializeField]
	public List<bool>    m_UseSearchAttr = new List<bool>() { false, false, false, false, false, false };
	/// <summary>
	/// Per-slot search mode. NORMAL reads one value from m_SearchAttr, LIST reads the matching row
	/// of m_SearchAttributeList, and any other mode sends an empty attribute list.
	/// </summary>
	[SerializeField]
	public List<WiiUNexPlugin.WUPP_SESSION_ATTRIBUTEMODE> m_SearchAttrType = new List<WiiUNexPlugin.WUPP_SESSION_ATTRIBUTEMODE>() { WiiUNexPlugin.WUPP_SESSION_ATTRIBUTEMODE.ATTRIBUTEMODE_NONE, WiiUNexPlugin.WUPP_SESSION_ATTRIBUTEMODE.ATTRIBUTEMODE_NONE, WiiUNexPlugin.WUPP_SESSION_ATTRIBUTEMODE.ATTRIBUTEMODE_NONE, WiiUNexPlugin.WUPP_SESSION_ATTRIBUTEMODE.ATTRIBUTEMODE_NONE, WiiUNexPlugin.WUPP_SESSION_ATTRIBUTEMODE.ATTRIBUTEMODE_NONE, WiiUNexPlugin.WUPP_SESSION_ATTRIBUTEMODE.ATTRIBUTEMODE_NONE };
	
	[SerializeField]
	public List<string>   m_SearchAttr = new List<string>() { "0", "0", "0", "0", "0", "0" } ;
	/// <summary>
	/// Per-slot range bounds: m_SearchAttr0 supplies attributeRangeMin and m_SearchAttr1 supplies
	/// attributeRangeMax. Both are parsed for every slot whatever its mode.
	/// </summary>
	[SerializeField]
	public List<string>   m_SearchAttr0 = new List<string>() { "0", "0", "0", "0", "0", "0" } ;
	[SerializeField]
	public List<string>   m_SearchAttr1 = new List<string>() { "0", "0", "0", "0", "0", "0" } ;
	/// <summary>
	/// Indexed as [slot][value]. In LIST mode all six values of the slot's row are sent, so
	/// untouched "0" entries still add 0 to the list.
	/// </summary>
	[SerializeField]
	public List<List<string>>   m_SearchAttributeList = new List<List<string>>() 
	{	new List<string>() { "0", "0", "0", "0", "0", "0" } , 
		new List<string>() { "0", "0", "0", "0", "0", "0" } , 
		new List<string>() { "0", "0", "0", "0", "0", "0" } , 
		new List<string>() { "0", "0", "0", "0", "0", "0" } , 
		new List<string>() { "0", "0", "0", "0", "0", "0" } , 
		new List<string>() { "0", "0", "0", "0", "0", "0" } 
	};
    [SerializeField]
	public WiiUNexPlugin.SessionType m_SearchSystemType;
    [SerializeField]
	public bool       m_ExcludeLock;
    [SerializeField]
	public bool       m_VacantOnly;
    [SerializeField]
	public bool       m_ExcludeNonHostPrincipalId;
    /// <summary>
    /// Sent as ExcludeUserPasswordSet in the search criterion.
    /// </summary>
    [SerializeField]
	public bool       m_UseUserPassword;

	/// <summary>
	/// An unparsable size gives 0, not this default of 10.
	/// </summary>
	[SerializeField]
	public string     m_ResultRangeSize = "10";
	[SerializeField]
	public string     m_ResultRangeOffset = "0";
    
    [SerializeField]
	public bool       m_JointSession;
	[SerializeField]
	public WiiUNexPlugin.SelectionMethod m_SelectionMethod;
	[SerializeField]
	public bool m_SearchGeoIp;
	[SerializeField]
	public string m_ScoreSettingIndex = "0";
	[SerializeField]
	public string m_SearchDisconnectionRate = "0";
	[SerializeField]
	public string m_SearchNintendoCountryCode = "0";
	[SerializeField]
	public string m_SearchRatingValue = "0";
	[SerializeField]
	public string m_SearchViolationRate = "0";

	//=========================================================================
	public override void Awake()
	{
		// The base setup runs before s_StartUpSetting is filled. GetSessionStartUpParam parses
		// m_GameServerId as hexadecimal, so text that is not hex throws here and stops Awake.
		base.Awake();

		GetSessionStartUpParam( ref s_StartUpSetting );
	}

	public override void Start()
	{
		base.Start();
	}
	
	public override void OnApplicationQuit()
	{
		base.OnApplicationQuit();
	}
	
	public override void Update()
	{
		base.Update();

		// Each queued update is handled in order and then the whole list is cleared. Count is read
		// on each iteration, so an entry added by a callback during the loop is handled in this
		// same pass and then cleared with the rest.
		if( s_PiaSessionUpdateList.Count > 0 )
		{
			WUNC_LOG( "session update.count " + s_PiaSessionUpdateList.Count );
			for( int i=0;i<s_PiaSessionUpdateList.Count;i++)
			{
				PiaSessionUpdateCallback( s_PiaSessionUpdateList[i] );
			}
			s_PiaSessionUpdateList.Clear();
			WUNC_LOG( "session update.end " + s_PiaSessionUpdateList.Count );
		}
	}
	
	public override void LateUpdate()
	{
		base.LateUpdate();
	}

	/// <summary>
	/// Passing null removes the current listener, and PiaSessionUpdateCallback then only updates
	/// the station list.
	/// </summary>
	public static void SetSessionUpdateCallback( SessionUpdateCB callback )
	{
		s_SessionUpdateCallback = callback;
	}

	/// <summary>
	/// Replaces the whole shared struct; later startups from any instance use it until
	/// ResetSessionStartUpParam reads the inspector fields again.
	/// </summary>
	public void SetSessionStartUpParam( PIASESSIONSTART_UP_SETTING startUpArg)
	{
		s_StartUpSetting = startUpArg;
	}

	/// <summary>
	/// Starts the session layer directly, without the CoreBefore check and without the parking done
	/// by innerSessionStartUp. Its asyncNum selects the SESSION_STARTUP case in innerCoreCallback.
	/// </summary>
	public ASYNCSTATE PiaSessionStartUpAsync( PIASESSION_START_ARG arg )
	{
		//引数の登録
		WiiUNexPlugin.WUPP_SESSION_STARTUPSETTING startUpSetting = SetUpStartUpSetting();
		// Work is done on the object Clone returns. That object receives the asyncId written by
		// the plugin and the asyncNum that innerCoreCallback switches on.
		PIASESSION_START_ARG startUpArg = arg.Clone<PIASESSION_START_ARG>();
		startUpArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_STARTUP;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_Startup( ref startUpArg.asyncId, startUpSetting.matchMakeGameId, ref startUpSetting );
		return CoreAfter( ret, startUpArg );
	}

    public ASYNCSTATE PiaSessionCleanUpAsync( PIASESSION_CLEAN_ARG arg )
    {
		//引数の登録
		PIASESSION_CLEAN_ARG cleanUpArg = arg.Clone<PIASESSION_CLEAN_ARG>();
		cleanUpArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CLEANUP;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_Cleanup( ref cleanUpArg.asyncId );
		return CoreAfter( ret, cleanUpArg );
    }

    /// <summary>
    /// Runs twice when the session layer is not started yet. The first call parks randomJoinArg
    /// behind a startup request and returns PIASESSION_STARTUP. After a successful startup,
    /// innerCoreCallback calls this method again with the same argument, and that second pass
    /// reaches the plugin's random join request.
    /// </summary>
    public ASYNCSTATE PiaSessionRandomJoinAsync( RANDOM_SESSION_ARG arg )
    {
		RANDOM_SESSION_ARG	randomJoinArg = arg.Clone<RANDOM_SESSION_ARG>();

		// INVALID from CoreBefore means go ahead; any other state is returned to the caller as it
		// is.
		ASYNCSTATE preCore = CoreBefore( WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_JOINRANDOM, randomJoinArg );
		if( preCore != ASYNCSTATE.INVALID )
			return preCore;

		// A startup that is already done also yields INVALID, while PIASESSION_STARTUP or
		// PIASESSION_STARTUP_ERROR end this call here.
		preCore = innerSessionStartUp( randomJoinArg );

		if( preCore != ASYNCSTATE.INVALID )
			return preCore;

		// The listener is installed before the request so that updates produced by the join are
		// forwarded. It is wrapped around the caller's Invoke and replaces any listener set
		// earlier by any instance.
		if( randomJoinArg.sessionUpdateCB != null )
			s_SessionUpdateCallback = new SessionUpdateCB( randomJoinArg.sessionUpdateCB.Invoke );

		//非同期処理開始
		bool ret = WiiUNexPlugin.Session_JoinRandomSessionAsync( ref randomJoinArg.asyncId, ref randomJoinArg.createSetting, ref randomJoinArg.searchSettingList );
		
        return CoreAfter( ret, randomJoinArg );
    }

	public ASYNCSTATE PiaSessionRandomJoinCancelAsync( RANDOM_SESSION_CANCEL_ARG arg )
    {
		//引数の登録
		RANDOM_SESSION_CANCEL_ARG randomJoinCancelArg = arg.Clone<RANDOM_SESSION_CANCEL_ARG>();
		randomJoinCancelArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CANCELJOINRANDOM;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_CancelJoinRandomSessionAsync( ref randomJoinCancelArg.asyncId );
		return CoreAfter( ret, randomJoinCancelArg );
    }

	/// <summary>
	/// Follows the same two-pass pattern as random join: it parks behind a startup if needed, and
	/// innerCoreCallback re-enters it on INIT success.
	/// </summary>
	public ASYNCSTATE PiaSessionCreateAsync( CREATE_SESSION_ARG arg )
	{
		CREATE_SESSION_ARG	createArg = arg.Clone<CREATE_SESSION_ARG>();

		ASYNCSTATE preCore = CoreBefore( WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CREATE, createArg );
		if( preCore != ASYNCSTATE.INVALID )
			return preCore;

		preCore = innerSessionStartUp( createArg );

		if( preCore != ASYNCSTATE.INVALID )
			return preCore;

		if( createArg.sessionUpdateCB != null )
			s_SessionUpdateCallback = new SessionUpdateCB( createArg.sessionUpdateCB.Invoke );

		//非同期処理開始
		bool ret = WiiUNexPlugin.Session_CreateSessionAsync( ref createArg.asyncId, ref createArg.createSetting );
		
		return CoreAfter( ret, createArg );
	}

	/// <summary>
	/// Two-pass like create and join, but installs no session update listener, so a browse leaves
	/// s_SessionUpdateCallback unchanged.
	/// </summary>
	public ASYNCSTATE PiaSessionBrowseAsync( BROWSE_SESSION_ARG arg )
	{
		BROWSE_SESSION_ARG	browseArg = arg.Clone<BROWSE_SESSION_ARG>();

		ASYNCSTATE preCore = CoreBefore( WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_BROWSE, browseArg );
		if( preCore != ASYNCSTATE.INVALID )
			return preCore;

		preCore = innerSessionStartUp( browseArg );

		if( preCore != ASYNCSTATE.INVALID )
			return preCore;

		//非同期処理開始
		bool ret = WiiUNexPlugin.Session_BrowseSessionAsync( ref browseArg.asyncId, ref browseArg.searchSetting );
		
		return CoreAfter( ret, browseArg );
	}

	/// <summary>
	/// Two-pass like create; joinSetting is passed to the plugin by ref, so the clone's copy is the
	/// one the plugin sees.
	/// </summary>
	public ASYNCSTATE PiaSessionJoinAsync( JOIN_SESSION_ARG arg )
	{
		JOIN_SESSION_ARG	joinArg = arg.Clone<JOIN_SESSION_ARG>();

		ASYNCSTATE preCore = CoreBefore( WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_JOIN, joinArg );
		if( preCore != ASYNCSTATE.INVALID )
			return preCore;

		preCore = innerSessionStartUp( joinArg );

		if( preCore != ASYNCSTATE.INVALID )
			return preCore;

		if( joinArg.sessionUpdateCB != null )
			s_SessionUpdateCallback = new SessionUpdateCB( joinArg.sessionUpdateCB.Invoke );

		//非同期処理開始
		bool ret = WiiUNexPlugin.Session_JoinSessionAsync( ref joinArg.asyncId, ref joinArg.joinSetting );
		
		return CoreAfter( ret, joinArg );
	}

	public ASYNCSTATE PiaSessionJoinCancelAsync( JOIN_CANCEL_ARG arg)
	{
		//引数の登録
		JOIN_CANCEL_ARG joinCancelArg = arg.Clone<JOIN_CANCEL_ARG>();
		joinCancelArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CANCELJOIN;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_CancelJoinSessionAsync( ref joinCancelArg.asyncId );
		return CoreAfter( ret, joinCancelArg );
	}

	public ASYNCSTATE PiaSessionLeaveAsync( LEAVE_SESSION_ARG arg)
	{
		//引数の登録
		LEAVE_SESSION_ARG leaveArg = arg.Clone<LEAVE_SESSION_ARG>();
		leaveArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_LEAVE;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_LeaveSessionAsync( ref leaveArg.asyncId );
		return CoreAfter( ret, leaveArg );
	}

	/// <summary>
	/// Chains leave into cleanup. Both argument objects are parked in s_CoreArgList under the leave
	/// request's asyncId. The leave result reaches innerPiaSessionFromLeaveToCleanCallBack through
	/// innerSessionPluginCB, which hands the cleanup argument to innerCoreCallback with
	/// SESSION_LEAVE, and that branch calls PiaSessionCleanUpAsync. Cleanup is requested whether or
	/// not the leave succeeded.
	/// </summary>
	public ASYNCSTATE PiaSessionLeaveAndCleanAsync( PIASESSION_CLEAN_ARG cleanUpArg)
	{
		PIASESSION_CLEAN_ARG cleanUp = cleanUpArg.Clone<PIASESSION_CLEAN_ARG>();

		//退出が必要な場合（switchStationID == 0xFFFFFFFFFFFFFFFDならいらない）
		if( GetStationID() != 18446744073709551613 )
		{
			WUNC_LOG( "U::Pia PiaSessionLeaveAndCleanAsync. Leave." );
			//セッションLeaveを呼ぶ
			LEAVE_SESSION_ARG leaveArg = new LEAVE_SESSION_ARG();
			// innerSessionPluginCB switches on the asyncNum in the plugin's result, not on this
			// field, and its LEAVE case is what invokes leaveArg.callback.
			leaveArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CLEANUP;
			leaveArg.callback = new LeaveSessionCB( innerPiaSessionFromLeaveToCleanCallBack );

			// If this request returns false, nothing is registered or parked and the code falls
			// through to a plain cleanup request.
			bool leaveRequested = WiiUNexPlugin.Session_LeaveSessionAsync( ref leaveArg.asyncId );
			if( leaveRequested == true )
			{
				// Registered only after the request succeeds, because asyncId is known only then.
				// The leave entry is added before the cleanup entry, so List.Find on their shared
				// asyncId returns the leave entry first.
				leaveArg.coreCallback = new WiiUNexPlugin.NexAsyncCB( innerSessionPluginCB );
				WiiUNexPlugin.AddNexResultCallback( leaveArg.asyncId, leaveArg.coreCallback );
				s_CoreArgList.Add( leaveArg );

				//coreCallBack_Cleanup -> coreCallBack_SessionLeave -> coreCallback_Leave -> coreCallback_Cleanup
				cleanUp.asyncId = leaveArg.asyncId;
				// cleanUp keeps asyncNum CLEANUP, so innerCoreCallback takes its cleanup branch
				// once the leave callback forwards it.
				cleanUp.asyncNum = leaveArg.asyncNum;
				s_CoreArgList.Add( cleanUp );

				// Returned without CoreAfter, since the plugin callback and list entries were set
				// up by hand above.
				return ASYNCSTATE.PLUGINCALL_SUCCESS;
			}
		}

		//セッションCleanUpを呼ぶ
		return PiaSessionCleanUpAsync( cleanUp );
	}

	public ASYNCSTATE PiaSessionOpenParticipationAsync( OPEN_PARTICIPATION_ARG arg )
	{
		//引数の登録
		OPEN_PARTICIPATION_ARG openArg = arg.Clone<OPEN_PARTICIPATION_ARG>();
		openArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_OPENPARTICIPATION;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_OpenParticipationAsync( ref openArg.asyncId );
		return CoreAfter( ret, openArg );
	}

	public ASYNCSTATE PiaSessionCloseParticipationAsync( CLOSE_PARTICIPATION_ARG arg )
	{
		//引数の登録
		CLOSE_PARTICIPATION_ARG closeArg = arg.Clone<CLOSE_PARTICIPATION_ARG>();
		closeArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CLOSEPARTICIPATION;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_CloseParticipationAsync( ref closeArg.asyncId );
		return CoreAfter( ret, closeArg );
	}

	public ASYNCSTATE PiaSessionOpenAsync( OPEN_ARG arg)
	{
		//引数の登録
		OPEN_ARG openArg = arg.Clone<OPEN_ARG>();
		openArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_OPEN;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_OpenSessionAsync( ref openArg.asyncId );
		return CoreAfter( ret, openArg );
	}

	public ASYNCSTATE PiaSessionCloseAsync( CLOSE_ARG arg)
	{
		//引数の登録
		CLOSE_ARG closeArg = arg.Clone<CLOSE_ARG>();
		closeArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CLOSE;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_CloseSessionAsync( ref closeArg.asyncId );
		return CoreAfter( ret, closeArg );
	}

	/// <summary>
	/// param is handed to the plugin by ref as given; nothing here checks its contents.
	/// </summary>
	public ASYNCSTATE PiaSessionUpdateSettingAsync( UPDATE_SESSION_SETTING_ARG arg )
	{
		//引数の登録
		UPDATE_SESSION_SETTING_ARG updateSettingArg = arg.Clone<UPDATE_SESSION_SETTING_ARG>();
		updateSettingArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_UPDATESESSIONSETTING;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_UpdateSessionSettingAsync( ref updateSettingArg.asyncId, ref updateSettingArg.param );
		return CoreAfter( ret, updateSettingArg );
	}

	/// <summary>
	/// attributeIndex and newValue go to the plugin unchanged; no range check against MAX_ATTRIBUTE
	/// is made here.
	/// </summary>
	public ASYNCSTATE PiaSessionModifyAttributeAsync( MODIFY_ATTRIBUTE_ARG arg )
	{
		//引数の登録
		MODIFY_ATTRIBUTE_ARG modifyAttributeArg = arg.Clone<MODIFY_ATTRIBUTE_ARG>();
		modifyAttributeArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_MODIFYATTRIBUTE;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_ModifyAttributeAsync( ref modifyAttributeArg.asyncId, modifyAttributeArg.attributeIndex, modifyAttributeArg.newValue );
		return CoreAfter( ret, modifyAttributeArg );
	}

	/// <summary>
	/// appData is passed by ref to the plugin from the cloned argument.
	/// </summary>
	public ASYNCSTATE PiaSessionUpdateApplicationDataAsync( UPDATE_APPLICATIONDATA_ARG arg )
	{
		//引数の登録
		UPDATE_APPLICATIONDATA_ARG updateDataArg = arg.Clone<UPDATE_APPLICATIONDATA_ARG>();
		updateDataArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_UPDATEAPPLICATIONDATA;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_UpdateApplicationDataAsync( ref updateDataArg.asyncId, ref updateDataArg.appData );
		return CoreAfter( ret, updateDataArg );
	}
	
	public ASYNCSTATE PiaSessionGenerateSystemPasswordAsync( GENERATE_SYSTEM_PASSWORD_ARG arg )
	{
		//引数の登録
		GENERATE_SYSTEM_PASSWORD_ARG generateArg = arg.Clone<GENERATE_SYSTEM_PASSWORD_ARG>();
		generateArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_GENERATE_SYSTEMPASSWORD;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_GenerateSystemPasswordAsync( ref generateArg.asyncId );
		return CoreAfter( ret, generateArg );
	}

	public ASYNCSTATE PiaSessionClearSystemPasswordAsync( CLEAR_SYSTEM_PASSWORD_ARG arg )
	{
		//引数の登録
		CLEAR_SYSTEM_PASSWORD_ARG clearArg = arg.Clone<CLEAR_SYSTEM_PASSWORD_ARG>();
		clearArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CLEAR_SYSTEMPASSWORD;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_ClearSystemPasswordAsync( ref clearArg.asyncId );
		return CoreAfter( ret, clearArg );
	}

	public ASYNCSTATE PiaSessionGetSystemPasswordAsync( GET_SYSTEM_PASSWORD_ARG arg )
	{
		//引数の登録
		GET_SYSTEM_PASSWORD_ARG getArg = arg.Clone<GET_SYSTEM_PASSWORD_ARG>();
		getArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_GET_SYSTEMPASSWORD;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_GetSessionSystemPassword( ref getArg.asyncId );
		return CoreAfter( ret, getArg );
	}

	public ASYNCSTATE PiaSessionUpdateSelectionPriorityAsync( UPDATE_PRIORITY_ARG arg )
	{
		//引数の登録
		UPDATE_PRIORITY_ARG updateArg = arg.Clone<UPDATE_PRIORITY_ARG>();
		updateArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_UPDATESELECTIONPRIORITY;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_UpdateSelectionPriority( ref updateArg.asyncId, updateArg.priority );
		return CoreAfter( ret, updateArg );
	}
	
	public ASYNCSTATE PiaSessionIsUpdateSelectionPriorityAsync( IS_UPDATE_PRIORITY_ARG arg )
	{
		//引数の登録
		IS_UPDATE_PRIORITY_ARG isUpdateArg = arg.Clone<IS_UPDATE_PRIORITY_ARG>();
		isUpdateArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_ISUPDATABLESELECTIONPRIORITY;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_IsUpdatableSelectionPriority( ref isUpdateArg.asyncId, isUpdateArg.priority );
		return CoreAfter( ret, isUpdateArg );
	}

	/// <summary>
	/// Unlike the non-joint random join, this sends its request without CoreBefore or a startup
	/// check and installs no update listener, so nothing here starts the session layer first.
	/// </summary>
	public ASYNCSTATE PiaSessionJointRandomJoinAsync( RANDOM_JOINTSESSION_ARG arg )
	{
		//引数の登録
		RANDOM_JOINTSESSION_ARG randomJoinArg = arg.Clone<RANDOM_JOINTSESSION_ARG>();
		randomJoinArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_JOINRANDOMJOINTSESSION;
		
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_JoinRandomJointSessionAsync( ref randomJoinArg.asyncId, ref randomJoinArg.createSetting, ref randomJoinArg.searchSettingList);
		return CoreAfter( ret, randomJoinArg );
	}

	public ASYNCSTATE PiaSessionDestroyJointAsync( DESTORY_JOINTSESSION_ARG arg )
	{
		//引数の登録
		DESTORY_JOINTSESSION_ARG destroyJointArg = arg.Clone<DESTORY_JOINTSESSION_ARG>();
		destroyJointArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_DESTROYJOINTSESSION;
		// 非同期処理開始
		bool ret = WiiUNexPlugin.Session_DestroyJointSessionAsync( ref destroyJointArg.asyncId);
		return CoreAfter( ret, destroyJointArg );		
	}

	//=========================================================================
	public bool IsSessionHost()
	{
		return WiiUNexPlugin.Session_IsHost();
	}

	public uint GetSessionID()
	{
		// Stays 0 if the plugin leaves the ref untouched.
		uint	sessionid = 0;
		WiiUNexPlugin.Session_GetSessionId(ref sessionid);
		return sessionid;
	}

	public static WiiUNexPlugin.Status GetSessionStatus()
	{
		// STATUS_NOT_CONNECTED is returned when the plugin does not write the ref.
		WiiUNexPlugin.Status	stat = WiiUNexPlugin.Status.STATUS_NOT_CONNECTED;
		WiiUNexPlugin.Session_GetStatus(ref stat);
		return stat;
	}

	public static bool IsUsingHostMigration()
	{
		return WiiUNexPlugin.Session_IsUsingHostMigration();
	}

	public static WiiUNexPlugin.DisconnectReason GetSessionDisconnectReason()
	{
		// UNKNOWN_REASON is returned when the plugin does not write the ref.
		WiiUNexPlugin.DisconnectReason reason = WiiUNexPlugin.DisconnectReason.UNKNOWN_REASON;
		WiiUNexPlugin.Session_GetSessionDisconnectReason(ref reason);
		return reason;
	}

    public static bool IsJointSessionHost()
	{
		return WiiUNexPlugin.Session_IsJointSessionHost();
	}

	//セッションCreate時のstartUpSettingセット
	private WiiUNexPlugin.WUPP_SESSION_STARTUPSETTING SetUpStartUpSetting()
	{
		// A new plugin struct is built on each call from s_StartUpSetting, so changes made through
		// SetSessionStartUpParam are picked up by the next startup.
		WiiUNexPlugin.WUPP_SESSION_STARTUPSETTING ss = new WiiUNexPlugin.WUPP_SESSION_STARTUPSETTING();
		// Both bit-rate fields are fixed at 0 here. The stored bitRateCheckPacketSize,
		// bitRateMeasuringSpan, isSkipBitRateCheck and uplinkBitRateLowerLimit are not read.
		ss.bitRateCheckPacketSize = 0;
		// m_GameServerId is read as hexadecimal text: "1A2B" gives 6699 (1*4096 + 10*256 + 2*16 +
		// 11). Text that is not hex, or too large for 32 bits, throws instead of falling back to
		// 0.
		ss.matchMakeGameId = System.Convert.ToUInt32( m_GameServerId, 16) ; //変更箇所（GameServerIDから置き換え）
		ss.cryptoMode = s_StartUpSetting.cryptoMode;
		ss.maxSilenceTime = s_StartUpSetting.maxSilenceTime;
		ss.keepAliveSendingInterval = s_StartUpSetting.keepAliveSendingInterval;
		ss.uplinkBitRateLowerLimit = 0 ;
		ss.isUsingHostMigration = s_StartUpSetting.bUsingHostMigration;
		ss.playerName = s_StartUpSetting.sessionName;
		ss.language = s_StartUpSetting.language;
		return ss;
	}

	public void ResetSessionStartUpParam()
	{
		// Reads this instance's inspector fields again, which discards any values set through
		// SetSessionStartUpParam.
		GetSessionStartUpParam( ref s_StartUpSetting );
	}

	//セッションスタートアップの引数を取得(スプリットせいで削除する場所ができたので、引数にしました。)
	//json→asset
	public void GetSessionStartUpParam( ref PIASESSIONSTART_UP_SETTING startUpArg )
	{
		// Same hex parse as in SetUpStartUpSetting. The value stored here is not what startup
		// sends, because SetUpStartUpSetting parses m_GameServerId again itself.
		startUpArg.matchMakeGameId					= System.Convert.ToUInt32( m_GameServerId, 16) ;
		startUpArg.bUsingHostMigration				= m_HostMigrationMode;
		startUpArg.sessionName						= m_UseName;
		startUpArg.language							= m_Language;
		// int-to-uint casts: a negative inspector value wraps to a large unsigned number.
		startUpArg.maxSilenceTime					= (uint)m_SessionMaxSilenceTime;
		startUpArg.keepAliveSendingInterval			= (uint)m_SessionKeepAliveInterval;
		startUpArg.bitRateCheckPacketSize			= m_BitRateCheckPacketSize;
		startUpArg.bitRateMeasuringSpan				= m_BitRateMeasuringSpan;
		startUpArg.uplinkBitRateLowerLimit			= m_UplinkBitRateLowerLimit;
		startUpArg.isSkipBitRateCheck				= m_IsSkipBitRateCheck;
		startUpArg.cryptoMode = m_CryptoMode;
	}

	//ランダムセッションパラメータ（アセットに設備していたランダムセッションを開始するための設定）
	public void GetRandomSessionParam( ref RANDOM_SESSION_ARG randomSessionArg )
	{
		// Overwrites both fields of the passed argument. The search list always holds exactly one
		// criterion, built from the search fields.
		WiiUNexPlugin.WUPP_CREATE_SESSION_SETTING cs = new WiiUNexPlugin.WUPP_CREATE_SESSION_SETTING();
		List<WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA> ss = new List<WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA>();
		//CreateSessionSetting
		GetCreateParam( ref cs );
		randomSessionArg.createSetting = cs;

		//SearchSetting
		WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA search = new WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA ();
		randomSessionArg.searchSettingList = new List<WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA>();
		
		GetSearchParam( ref search );
		ss.Add( search );
		randomSessionArg.searchSettingList = ss;
	}

    /// <summary>
    /// Same layout as GetRandomSessionParam, filling a joint random join argument from the same
    /// create and search fields.
    /// </summary>
    public void GetJointRandomSessionParam( ref RANDOM_JOINTSESSION_ARG jointRandomSessionArg ) 
    {
		WiiUNexPlugin.WUPP_CREATE_SESSION_SETTING cs = new WiiUNexPlugin.WUPP_CREATE_SESSION_SETTING();
		List<WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA> ss = new List<WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA>();
		//CreateSessionSetting
		GetCreateParam( ref cs );
		jointRandomSessionArg.createSetting = cs;

		//SearchSetting
		WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA search = new WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA ();
		jointRandomSessionArg.searchSettingList = new List<WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA>();
		
		GetSearchParam( ref search );
		ss.Add( search );
		jointRandomSessionArg.searchSettingList = ss;
	}

	//Create時のD座標パース処理
	//テキストから変換処理
	public void GetCreateParam( ref WiiUNexPlugin.WUPP_CREATE_SESSION_SETTING createSetting )
	{
		//ゲームモード
		uint uGameMode = 0;
		// Example: "12" gives 12, while "abc", "-3" or "4294967296" fail TryParse and give 0.
		if( !uint.TryParse( m_GameMode, out uGameMode ) ) 
		{
			uGameMode = 0;
		}
		createSetting.GameMode = uGameMode;
		
		//参加者数
		createSetting.MaxParticipants = (ushort)m_MaxParticipants;
		// A negative minimum wraps the same way as the maximum: -1 becomes 65535.
		createSetting.MinParticipants = (ushort)m_MinParticipants;
		
		//タイプの設定
		createSetting.SessionType = m_SystemType;

		//パスワード
		createSetting.UserPassword = m_UserPassword;

		//メモ
		createSetting.Description = m_Description;

		//カスタマイズ属性
		for( int i=0; i<MAX_ATTRIBUTE; i++ )
		{
			uint attribute = 0;
			
			if( !uint.TryParse( m_Attribute[i], out attribute ) )
				attribute = 0;

			// Writes by index, so createSetting.Attributes must already hold at least six slots
			// when it is passed in.
			createSetting.Attributes[i] = attribute;
		}

		//参加可能設定
		createSetting.OpenParticipation = m_OpenParticipation;
		// Each optional field is always sent with a value, never left null; a parse failure gives
		// 0 rather than leaving the field unset.
		createSetting.GeoIp = new bool?( m_GeoIp );
		uint disconnectionRate = 0;
		if( !uint.TryParse( m_DisconnectionRate, out disconnectionRate ) )
			disconnectionRate = 0;
		createSetting.DisconnectionRate = new uint?( disconnectionRate );
		uint nintendoCountryCode = 0;
		if( !uint.TryParse( m_NintendoCountryCode, out nintendoCountryCode ) )
			nintendoCountryCode = 0;
		createSetting.NintendoCountryCode = new uint?( nintendoCountryCode );
		uint ratingValue = 0;
		if( !uint.TryParse( m_RatingValue, out ratingValue ) )
			ratingValue = 0;
		createSetting.RatingValue = new uint?( ratingValue );
		uint violationRate = 0;
		if( !uint.TryParse( m_ViolationRate, out violationRate ) )
			violationRate = 0;
		createSetting.ViolationRate = new uint?( violationRate );
	}
	
	//検索設定を取得
	public void GetSearchParam( ref WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA searchSetting )
	{
		//検索方法
		uint uSearchGMode =0;
		if( !uint.TryParse( m_SearchGameMode, out uSearchGMode ) ) 
		{
			uSearchGMode = 0;
		}
		// Same parse rule as the create fields: anything TryParse rejects becomes 0.
		searchSetting.GameMode = uSearchGMode;

		uint sessionResultOffset = 0;
		if( !uint.TryParse( m_ResultRangeOffset, out sessionResultOffset ) )
			sessionResultOffset = 0;
		searchSetting.ResultRangeOffset = sessionResultOffset;
		uint sessionResultSize = 0;
		if( !uint.TryParse( m_ResultRangeSize, out sessionResultSize ) )
			sessionResultSize = 0;
		searchSetting.ResultRangeSize = sessionResultSize;

		//タイプ
		searchSetting.SessionType = m_SearchSystemType;

		//参加者数範囲指定（Min)
		searchSetting.MinParticipants.participantsMode = m_MinParticipantsType;
		// int-to-uint cast without a check: -1 is sent as 4294967295.
		searchSetting.MinParticipants.participants = (uint)m_SearchMinParticipants;
		searchSetting.MinParticipants.participantsRangeMin = (uint)m_SearchMin0Participants;
		searchSetting.MinParticipants.participantsRangeMax = (uint)m_SearchMin1Participants;

		//参加者数範囲指定（Max)
		searchSetting.MaxParticipants.participantsMode = m_MaxParticipantsType;
		searchSetting.MaxParticipants.participants = (uint)m_SearchMaxParticipants;
		searchSetting.MaxParticipants.participantsRangeMin = (uint)m_SearchMax0Participants;
		searchSetting.MaxParticipants.participantsRangeMax = (uint)m_SearchMax1Participants;

		//カスタマイズ属性
		for( int i=0; i<MAX_ATTRIBUTE; i++ )
		{
			// attributes is replaced with a new list for every slot, so any values already in the
			// passed criterion are discarded.
			searchSetting.AttributeList[i].attributeMode = m_SearchAttrType[i];
			searchSetting.AttributeList[i].attributes = new List<uint>();
			if( searchSetting.AttributeList[i].attributeMode == WiiUNexPlugin.WUPP_SESSION_ATTRIBUTEMODE.ATTRIBUTEMODE_NORMAL ) 
			{	
				uint attribute = 0;
				
				// NORMAL mode sends exactly one value, taken from m_SearchAttr for this slot.
				if( !uint.TryParse( m_SearchAttr[i], out attribute ) )
					attribute = 0;
	
				searchSetting.AttributeList[i].attributes.Clear();
				searchSetting.AttributeList[i].attributes.Add( attribute );
			}
			else if( searchSetting.AttributeList[i].attributeMode == WiiUNexPlugin.WUPP_SESSION_ATTRIBUTEMODE.ATTRIBUTEMODE_LIST ) 
			{
				searchSetting.AttributeList[i].attributes.Clear();

				// Always adds six values, so a LIST criterion carries every entry of the row, with
				// unparsable or default entries sent as 0.
				for( int j=0; j<MAX_ATTRIBUTE; j++ )
				{
					uint attribute = 0;
					
					if( !uint.TryParse( m_SearchAttributeList[i][j], out attribute ) )
						attribute = 0;

					searchSetting.AttributeList[i].attributes.Add( attribute );
				}
			}

			//検索範囲指定td,i)
			uint searchAttrRangeMin0 = 0;
			// Parsed for every slot whatever its mode, with unparsable text giving 0 for either
			// bound.
			if( !uint.TryParse( m_SearchAttr0[i], out searchAttrRangeMin0 ) )
				searchAttrRangeMin0 = 0;
			uint searchAttrRangeMax1 = 0;
			if( !uint.TryParse( m_SearchAttr1[i], out searchAttrRangeMax1 ) )
				searchAttrRangeMax1 = 0;

			searchSetting.AttributeList[i].attributeRangeMax = searchAttrRangeMax1;
			searchSetting.AttributeList[i].attributeRangeMin = searchAttrRangeMin0;
		}

		searchSetting.ExcludeUserPasswordSet = m_UseUserPassword;

		searchSetting.OpenedOnly = m_ExcludeLock;
		searchSetting.VacantOnly = m_VacantOnly;
		searchSetting.ExcludeNonHostPid = m_ExcludeNonHostPrincipalId;

		searchSetting.SelectionMethod = m_SelectionMethod;
		// As with the create settings, every optional search field is sent with a value, using 0
		// when its text does not parse.
		searchSetting.GeoIp = new bool?(m_SearchGeoIp);
		uint scoreSettingIndex = 0;
		if( !uint.TryParse( m_ScoreSettingIndex, out scoreSettingIndex ) )
			scoreSettingIndex = 0;
		searchSetting.ScoreSettingIndex = new uint?(scoreSettingIndex);
		uint disconnectionRate = 0;
		if( !uint.TryParse( m_SearchDisconnectionRate, out disconnectionRate ) )
			disconnectionRate = 0;
		searchSetting.DisconnectionRate = new uint?(disconnectionRate);
		uint nintendoCountryCode = 0;
		if( !uint.TryParse( m_SearchNintendoCountryCode, out nintendoCountryCode ) )
			nintendoCountryCode = 0;
		searchSetting.NintendoCountryCode = new uint?(nintendoCountryCode);
		uint ratingValue = 0;
		if( !uint.TryParse( m_SearchRatingValue, out ratingValue ) )
			ratingValue = 0;
		searchSetting.RatingValue = new uint?(ratingValue);
		uint violationRate = 0;
		if( !uint.TryParse( m_SearchViolationRate, out violationRate ) )
			violationRate = 0;
		searchSetting.ViolationRate = new uint?(violationRate);

	}

	//SessionStartUp
	private ASYNCSTATE innerSessionStartUp( CORE_ARG coreArg )
	{
		// Parks coreArg behind a startup request when the session layer is down. Two entries are
		// added to s_CoreArgList with the same asyncId: first the startup argument, whose callback
		// is innerStartUpCallBack, then coreArg. When the plugin reports, innerSessionPluginCB
		// finds and removes the startup entry, innerStartUpCallBack finds and removes coreArg, and
		// innerCoreCallback with INIT re-enters the original method.
		bool ret = false;
		//最初にUPされているか
		if( !WiiUNexPlugin.Session_IsStartUped() )
		{
			//引数の登録
			//退避が必要なので、AssetArg作って退避しておく
			PIASESSION_START_ARG assetArg = new PIASESSION_START_ARG();
			// Copied from the caller's argument for bookkeeping. Dispatch in innerSessionPluginCB
			// uses the plugin result's asyncNum, not this field.
			assetArg.asyncNum = coreArg.asyncNum;
			assetArg.callback = new PiaSessionStartUpCB( innerStartUpCallBack );
			
			// 非同期処理開始
			WiiUNexPlugin.WUPP_SESSION_STARTUPSETTING setStartUpSet = SetUpStartUpSetting();
			
			// When this returns false, the if below is skipped and nothing is added to the list;
			// control reaches CoreErrorCB at the end.
			ret = WiiUNexPlugin.Session_Startup( ref assetArg.asyncId, setStartUpSet.matchMakeGameId, ref setStartUpSet );
			//コールバックを覚えておく
			if( ret ) 
			{
				assetArg.coreCallback = new WiiUNexPlugin.NexAsyncCB( innerSessionPluginCB );
				WiiUNexPlugin.AddNexResultCallback( assetArg.asyncId, assetArg.coreCallback );
				s_CoreArgList.Add( assetArg );

				//呼び出し方退避
				coreArg.asyncId = assetArg.asyncId;
				s_CoreArgList.Add( coreArg );

				return ASYNCSTATE.PIASESSION_STARTUP;
			}
		}
		else
		{
			// INVALID means startup is already done, the same "ready" that CoreBefore returns, so
			// create, browse and join go on with their own plugin call.
			return ASYNCSTATE.INVALID;
		}

		// Reached only when Session_Startup returned false; the caller's argument is reported
		// through CoreErrorCB.
		CoreErrorCB( coreArg );
		return ASYNCSTATE.PIASESSION_STARTUP_ERROR;
	}

	//セッションスタートアップコールバック
	private void innerStartUpCallBack( bool ret, ASYNCRESULT asyncResult )
	{
		//アセッサー
		m_NetErrCode = asyncResult.netErrCode;
		m_ReturnCode = asyncResult.returnCode;

		//スタティックメッセージを初期化
		InitPiaStationInfoList();

		// The station list is initialised again on every startup result, success or failure,
		// before the parked call is resumed.
		AsyncResultLog( "PiaSession:: StartUp Async End", ret, asyncResult );
		
		//コールバック呼び出し処理
		CORE_ARG coreArg = s_CoreArgList.Find( item => item.asyncId == asyncResult.asyncId );
		//native2Asset用コアコール
		if( coreArg != null )
		{
			// Removed before innerCoreCallback so a re-entered method cannot find this entry
			// again. Null is passed as pluginResult: with ret true the INIT branch re-enters, and
			// with ret false the result readers in innerCoreCallback are skipped, so it is never
			// read.
			s_CoreArgList.Remove( coreArg );
			innerCoreCallback( ret, null, asyncResult, coreArg , CALLBACK_CASE.INIT );
		}
	}

	//セッションLeaveからCleanupの時に呼ばれるコールバック
	private void innerPiaSessionFromLeaveToCleanCallBack( bool ret, ASYNCRESULT asyncResult )
	{
		//アセッサー
		m_NetErrCode = asyncResult.netErrCode;
		// The leave's error codes are stored even though the chain moves on to cleanup regardless.
		m_ReturnCode = asyncResult.returnCode;

		AsyncResultLog( "PiaSession:: From Leave To Clean Async End", ret, asyncResult );
		
		//コールバック呼び出し処理
		CORE_ARG coreArg = s_CoreArgList.Find( item => item.asyncId == asyncResult.asyncId );
		//native2Asset用コアコール
		if( coreArg != null )
		{
			// ret from the leave is passed on, but the CLEANUP branch taken with SESSION_LEAVE
			// ignores it and requests cleanup either way.
			s_CoreArgList.Remove( coreArg );
			innerCoreCallback( ret, null, asyncResult, coreArg , CALLBACK_CASE.SESSION_LEAVE );
		}
	}
	
	//	コールバック
	private void innerSessionPluginCB( WiiUNexPlugin.WUNP_ASYNCRESULT result )
	{
		// First match wins. For both parked pairs the startup or leave entry was added before the
		// waiting argument, so that entry is found here and the waiting one is left for the inner
		// callback.
		CORE_ARG coreArg = s_CoreArgList.Find( item => item.asyncId == result.asyncId );
		if( coreArg != null )
		{
			s_CoreArgList.Remove( coreArg );
			ASYNCRESULT myResult = new ASYNCRESULT( result );
			bool ret = IsAsyncSuccess( myResult );
			
			// Only the startup and leave results of the two chains are handled. Their callbacks
			// are called without a null check because both chains set them before registering this
			// handler.
			WiiUNexPlugin.WUNP_ASYNCRESULT_NUM asyncNum = result.asyncNum;
			switch( asyncNum )
			{
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_STARTUP:
				//レスポンス処理
				//呼び出し方
				((PIASESSION_START_ARG)coreArg).callback( ret, myResult );
				
				//コールバック呼び出し
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_LEAVE:
				//コールバックがあった場合レスポンス処理
				//呼び出し方
				((LEAVE_SESSION_ARG)coreArg).callback( ret, myResult );
				
				//コールバック呼び出し
				break;
			}
		}
	}

	//sessionがUpdateされているか、おかしなメッセージが来ているならここで処理する
	private void PiaSessionUpdateCallback( WiiUNexPlugin.WUPP_SESSION_UPDATEDATA newData )
	{
		// During host migration the station list is left as it is, but the update is still
		// forwarded to the listener below.
		if( GetSessionStatus() != WiiUNexPlugin.Status.STATUS_MIGRATING_SESSION )
		{
			UpdatePiaStationInfoList( newData );
		}

		if( s_SessionUpdateCallback != null )
		{
			s_SessionUpdateCallback( newData );
		}
	}

	//****************************************************************************************
	//* コールバックの変換（ネイティブ→アセットの受け渡し）
	//****************************************************************************************
	//-->NEXの非同期結果内容を取得する
	// Plugin非同期VS Asset非同期の決着がためここに記述
	protected override void innerCoreCallback( bool ret, WiiUNexPlugin.WUNP_ASYNCRESULT pluginResult, ASYNCRESULT assetResult, CORE_ARG coreArg, CALLBACK_CASE callbackCase )
	{
		// Called with CALLBACK_CASE.INIT after a parked startup and with SESSION_LEAVE from the
		// leave-to-clean chain. For create, browse, join and random join, INIT with success
		// re-enters the public method with the same argument. INIT with failure falls to the else
		// branch, so the caller hears about a failed startup through its own callback.
		switch(coreArg.asyncNum)
		{
		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_JOINRANDOM:
			//初期処理がきたら次　（次に呼び出してからコールバックを呼ぶ）
			if( callbackCase == CALLBACK_CASE.INIT && ret != false )
			{
				PiaSessionRandomJoinAsync( (RANDOM_SESSION_ARG)coreArg );
			}
			else //こづくりCB
			{	
				if( ((RANDOM_SESSION_ARG)coreArg).callback != null )
				{
					// bitrate stays 0 on failure; the result is read only when ret is true,
					// because pluginResult is null on the path from a failed startup.
					int bitrate = 0;
					if( ret )
					WiiUNexPlugin.Session_JoinRandomSessionResult( ref pluginResult, ref bitrate );
					((RANDOM_SESSION_ARG)coreArg).callback( ret, assetResult, bitrate );
				}
			}
			break;
		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CANCELJOINRANDOM:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((RANDOM_SESSION_CANCEL_ARG)coreArg).callback != null )
			{
				((RANDOM_SESSION_CANCEL_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		// There is no INIT branch here, which matches PiaSessionJointRandomJoinAsync never parking
		// behind a startup.
		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_JOINRANDOMJOINTSESSION:
			//初期処理がきたら次　（次に呼び出してからコールバックを呼ぶ）
			if( ((RANDOM_JOINTSESSION_ARG)coreArg).callback != null )
			{
				((RANDOM_JOINTSESSION_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_DESTROYJOINTSESSION:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((DESTORY_JOINTSESSION_ARG)coreArg).callback != null )
			{
				((DESTORY_JOINTSESSION_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CREATE:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			//初期処理がきたら次　（次に呼び出してからコールバックを呼ぶ）
			if( callbackCase == CALLBACK_CASE.INIT && ret != false )
			{
				PiaSessionCreateAsync( (CREATE_SESSION_ARG)coreArg );
			}
			else //こづくりCB
			{	
				if( ((CREATE_SESSION_ARG)coreArg).callback != null )
				{
					((CREATE_SESSION_ARG)coreArg).callback( ret, assetResult );
				}
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_BROWSE:
			//初期処理がきたら次　（次に呼び出してからコールバックを呼ぶ）
			if( callbackCase == CALLBACK_CASE.INIT && ret != false )
			{
				PiaSessionBrowseAsync( (BROWSE_SESSION_ARG)coreArg );
			}
			else	// running
			{	
				if( ((BROWSE_SESSION_ARG)coreArg).callback != null )
				{
					// On failure the callback receives an empty list, never null.
					List<WiiUNexPlugin.WUPP_SESSION_SESSIONINFO> infoList = new List<WiiUNexPlugin.WUPP_SESSION_SESSIONINFO>();
					if( ret )
						WiiUNexPlugin.Session_BrowseSessionResult( ref pluginResult, ref infoList );
					((BROWSE_SESSION_ARG)coreArg).callback( ret, assetResult, infoList );
				}
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_JOIN:
			//初期処理がきたら次　（次に呼び出してからコールバックを呼ぶ）
			if( callbackCase == CALLBACK_CASE.INIT && ret != false )
			{
				PiaSessionJoinAsync( (JOIN_SESSION_ARG)coreArg );
			}
			else //こづくりCB
			{	
				if( ((JOIN_SESSION_ARG)coreArg).callback != null )
				{
					int bitrate = 0;
					if( ret )
					WiiUNexPlugin.Session_JoinSessionResult( ref pluginResult, ref bitrate );
					((JOIN_SESSION_ARG)coreArg).callback( ret, assetResult, bitrate );
				}
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CANCELJOIN:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((JOIN_CANCEL_ARG)coreArg).callback != null )
			{
				((JOIN_CANCEL_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_LEAVE:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((LEAVE_SESSION_ARG)coreArg).callback != null )
			{
				((LEAVE_SESSION_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_OPENPARTICIPATION:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((OPEN_PARTICIPATION_ARG)coreArg).callback != null )
			{
				((OPEN_PARTICIPATION_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CLOSEPARTICIPATION:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((CLOSE_PARTICIPATION_ARG)coreArg).callback != null )
			{
				((CLOSE_PARTICIPATION_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_OPEN:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((OPEN_ARG)coreArg).callback != null )
			{
				((OPEN_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CLOSE:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((CLOSE_ARG)coreArg).callback != null )
			{
				((CLOSE_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_STARTUP:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((PIASESSION_START_ARG)coreArg).callback != null )
			{
				((PIASESSION_START_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		// A cleanup reached from the leave chain issues the actual cleanup request here. The
		// caller's callback is only reached on a later pass whose callbackCase is not
		// SESSION_LEAVE.
		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CLEANUP:
			if(callbackCase == CALLBACK_CASE.SESSION_LEAVE)//セッションLeaveのコールバックから進んできた場合
	        {
	            //この場合セッションCleenUp
	            PiaSessionCleanUpAsync( (PIASESSION_CLEAN_ARG)coreArg );
	        }
			else
			{
				//コールバックがあった場合レスポンス処理
				//呼び出し方
				if( ((PIASESSION_CLEAN_ARG)coreArg).callback != null )
				{
					((PIASESSION_CLEAN_ARG)coreArg).callback( ret, assetResult );
				}
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_UPDATESESSIONSETTING:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((UPDATE_SESSION_SETTING_ARG)coreArg).callback != null )
			{
				((UPDATE_SESSION_SETTING_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_MODIFYATTRIBUTE:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((MODIFY_ATTRIBUTE_ARG)coreArg).callback != null )
			{
				((MODIFY_ATTRIBUTE_ARG)coreArg).callback( ret, assetResult );
			}
			break;
		
		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_UPDATEAPPLICATIONDATA:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((UPDATE_APPLICATIONDATA_ARG)coreArg).callback != null )
			{
				((UPDATE_APPLICATIONDATA_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_CLEAR_SYSTEMPASSWORD:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((CLEAR_SYSTEM_PASSWORD_ARG)coreArg).callback != null )
			{
				((CLEAR_SYSTEM_PASSWORD_ARG)coreArg).callback( ret, assetResult );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_GENERATE_SYSTEMPASSWORD:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((GENERATE_SYSTEM_PASSWORD_ARG)coreArg).callback != null )
			{
				// The callback gets an empty string when the request failed, since the result is
				// read only on success.
				string systemPassword = string.Empty;
				if( ret )
					WiiUNexPlugin.Session_GenerateSystemPasswordResult( ref pluginResult, ref systemPassword );
				((GENERATE_SYSTEM_PASSWORD_ARG)coreArg).callback( ret, assetResult, systemPassword );
			}
			break;

		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_GET_SYSTEMPASSWORD:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((GET_SYSTEM_PASSWORD_ARG)coreArg).callback != null )
			{
				// Same rule as generate: an empty string on failure, the plugin's password only on
				// success.
				string systemPassword = string.Empty;
				if( ret )
					WiiUNexPlugin.Session_GetSessionSystemPasswordResult( ref pluginResult, ref systemPassword );
				((GET_SYSTEM_PASSWORD_ARG)coreArg).callback( ret, assetResult, systemPassword );
			}
			break;
		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_UPDATESELECTIONPRIORITY:
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((UPDATE_PRIORITY_ARG)coreArg).callback != null )
			{
				((UPDATE_PRIORITY_ARG)coreArg).callback( ret, assetResult );
			}
			break;
		
		case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_ISUPDATABLESELECTIONPRIORITY://ハタキャンチェックなので、ハタキャンしてなければ成功が返る
			//コールバックがあった場合レスポンス処理
			//呼び出し方
			if( ((IS_UPDATE_PRIORITY_ARG)coreArg).callback != null )
			{
				((IS_UPDATE_PRIORITY_ARG)coreArg).callback( ret, assetResult );
			}
			break;
		}
	}

	//=========================================================================
	public delegate void PiaSessionStartUpCB( bool ret, ASYNCRESULT asyncResult );
	/// <summary>
	/// Used both for direct startups and for the internal startup entry built by
	/// innerSessionStartUp, where callback is innerStartUpCallBack.
	/// </summary>
	public class PIASESSION_START_ARG : CORE_ARG
	{
		public PiaSessionStartUpCB callback;
	}
	
	public delegate void PiaSessionCleanupCB( bool ret, ASYNCRESULT asyncResult );
	/// <summary>
	/// Also carries the cleanup half of the leave-and-clean chain, with asyncNum CLEANUP and the
	/// leave request's asyncId.
	/// </summary>
	public class PIASESSION_CLEAN_ARG : CORE_ARG
	{
		public PiaSessionCleanupCB callback;
	}
	public delegate void RandomSessionCB( bool ret, ASYNCRESULT asyncResult, int bitrate );
	/// <summary>
	/// Argument for random join. A null sessionUpdateCB leaves the current shared listener in
	/// place.
	/// </summary>
	public class RANDOM_SESSION_ARG : CORE_ARG
	{
		public WiiUNexPlugin.WUPP_CREATE_SESSION_SETTING createSetting;
        /// <summary>
        /// Sent to the plugin by ref; the Get…Param helpers fill it with a single criterion.
        /// </summary>
        public List<WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA> searchSettingList;
		public RandomSessionCB callback;
		public SessionUpdateCB sessionUpdateCB;
	}

	public delegate void RandomSessionCancelCB( bool ret, ASYNCRESULT asyncResult );
	public class RANDOM_SESSION_CANCEL_ARG : CORE_ARG
	{
		public RandomSessionCancelCB callback;
	}

	public delegate void CreateSessionCB( bool ret, ASYNCRESULT asyncResult );
	public class CREATE_SESSION_ARG : CORE_ARG
	{
		public WiiUNexPlugin.WUPP_CREATE_SESSION_SETTING createSetting;
		public CreateSessionCB callback;
		public SessionUpdateCB sessionUpdateCB;
	}
	
	public delegate void BrowseSessionCB( bool ret, ASYNCRESULT asyncResult, List<WiiUNexPlugin.WUPP_SESSION_SESSIONINFO> infoList );
	/// <summary>
	/// Argument for browse. The callback's list is filled from the plugin result only when the
	/// browse succeeded.
	/// </summary>
	public class BROWSE_SESSION_ARG : CORE_ARG
	{
		public WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA searchSetting;
		public BrowseSessionCB callback;
	}
	
	public delegate void JoinSessionCB( bool ret, ASYNCRESULT asyncResult, int bitrate );
	/// <summary>
	/// Argument for join. bitrate in the callback is 0 unless the join succeeded.
	/// </summary>
	public class JOIN_SESSION_ARG : CORE_ARG
	{
		public WiiUNexPlugin.WUPP_JOIN_SESSION_SETTING joinSetting;
		public JoinSessionCB callback;
		public SessionUpdateCB sessionUpdateCB;
	}
	
	public delegate void JoinCancelCB( bool ret, ASYNCRESULT asyncResult );
	public class JOIN_CANCEL_ARG : CORE_ARG
	{
		public JoinCancelCB callback;
	}
	
	public delegate void LeaveSessionCB( bool ret, ASYNCRESULT asyncResult );
	/// <summary>
	/// Its callback is also used internally by leave-and-clean, where it is set to
	/// innerPiaSessionFromLeaveToCleanCallBack.
	/// </summary>
	public class LEAVE_SESSION_ARG : CORE_ARG
	{
		public LeaveSessionCB callback;
	}
	
	public delegate void OpenParticipationCB( bool ret, ASYNCRESULT asyncResult );
	public class OPEN_PARTICIPATION_ARG : CORE_ARG
	{
		public OpenParticipationCB callback;
	}
	
	public delegate void CloseParticipationCB( bool ret, ASYNCRESULT asyncResult );
	public class CLOSE_PARTICIPATION_ARG : CORE_ARG
	{
		public CloseParticipationCB callback;
	}
	
	public delegate void OpenCB( bool ret, ASYNCRESULT asyncResult );
	public class OPEN_ARG : CORE_ARG
	{
		public OpenCB callback;
	}

	public delegate void CloseCB( bool ret, ASYNCRESULT asyncResult );
	public class CLOSE_ARG : CORE_ARG
	{
		public CloseCB callback;
	}

	public delegate void UpdateSettingpCB( bool ret, ASYNCRESULT asyncResult );
	public class UPDATE_SESSION_SETTING_ARG : CORE_ARG
	{
		public WiiUNexPlugin.WUPP_UPDATE_SESSION_SETTING param;
		public UpdateSettingpCB callback;
	}
	
	public delegate void ModifyAttributeCB( bool ret, ASYNCRESULT asyncResult );
	public class MODIFY_ATTRIBUTE_ARG : CORE_ARG
	{
		public uint attributeIndex;
		public uint newValue;
		public ModifyAttributeCB callback;
	}

	public delegate void UpdateApplicationDataCB( bool ret, ASYNCRESULT asyncResult );
	public class UPDATE_APPLICATIONDATA_ARG : CORE_ARG
	{
		public byte[] appData;
		public UpdateApplicationDataCB callback;
	}

	/// <summary>
	/// systemPassword is empty when the request failed.
	/// </summary>
	public delegate void GenerateSystemPasswordCB( bool ret, ASYNCRESULT asyncResult, string systemPassword );
	public class GENERATE_SYSTEM_PASSWORD_ARG : CORE_ARG
	{
		public GenerateSystemPasswordCB callback;
	}

	public delegate void ClearSystemPasswordCB( bool ret, ASYNCRESULT asyncResult );
	public class CLEAR_SYSTEM_PASSWORD_ARG : CORE_ARG
	{
		public ClearSystemPasswordCB callback;
	}
	
	public delegate void GetSystemPasswordCB( bool ret, ASYNCRESULT asyncResult, string systemPassword );
	public class GET_SYSTEM_PASSWORD_ARG : CORE_ARG
	{
		public GetSystemPasswordCB callback;
	}

	public delegate void UpdatePriorityCB( bool ret, ASYNCRESULT asyncResult );
	public class UPDATE_PRIORITY_ARG : CORE_ARG
	{
		public byte priority;
		public UpdatePriorityCB callback;
	}

	public delegate void IsUpdatePriorityCB( bool ret, ASYNCRESULT asyncResult );
	public class IS_UPDATE_PRIORITY_ARG : CORE_ARG
	{
		public byte priority;
		public IsUpdatePriorityCB callback;
	}

	public delegate void RandomJointSessionCB( bool ret, ASYNCRESULT asyncResult);
	/// <summary>
	/// Argument for joint random join. It has no sessionUpdateCB field, unlike RANDOM_SESSION_ARG,
	/// so this join never changes the shared listener.
	/// </summary>
	public class RANDOM_JOINTSESSION_ARG : CORE_ARG
	{
		public WiiUNexPlugin.WUPP_CREATE_SESSION_SETTING	createSetting;
        public List<WiiUNexPlugin.WUPP_SESSION_SEARCH_CRITERIA>		searchSettingList;
		public RandomJointSessionCB callback;
	}

	public delegate void DestroyJointSessionCB( bool ret, ASYNCRESULT asyncResult);
	public class DESTORY_JOINTSESSION_ARG : CORE_ARG
	{
		public DestroyJointSessionCB callback;
	}

	/// <summary>
	/// Receives each queued update after the station list has been updated, except during host
	/// migration, when the list update is skipped.
	/// </summary>
	public delegate void SessionUpdateCB( WiiUNexPlugin.WUPP_SESSION_UPDATEDATA newData );
}
