public class WUNC_Core : UnityEngine.MonoBehaviour
{
    public const int WUNC_VERSION = 140;
    /// <summary>
    /// QSUCCEEDED(uint) treats a code with this top bit set as a failure: 0x80000001 fails and
    /// 0x00000001 succeeds.
    /// </summary>
    private const uint QRESULT_ERROR_BIT = 0x80000000;
    /// <summary>
    /// Scales the inspector memory sizes, which are given in kilobytes, to bytes: the default
    /// m_MemSize of 2448 becomes 2448 * 1024 = 2,506,752.
    /// </summary>
    private const int KILOBYTE   = 1024;
    public bool m_NexFold = false;
    /// <summary>
    /// GetNexInitParam parses this with Convert.ToUInt32(value, 16), which accepts an optional 0x
    /// prefix; text that is not hexadecimal throws FormatException during Awake. Only the value on
    /// the NexInitializer prefab is read.
    /// </summary>
    public string m_GameServerId = "0x00000000";
    public string m_AccessKey = "00000000";
    /// <summary>
    /// Copied into ngsInfo.timeOut with a plain uint cast, so a negative value wraps to a large
    /// unsigned number.
    /// </summary>
    public int m_TimeOut = 60000;
    /// <summary>
    /// A bit mask of NEX_USE_LIB flags cast straight to WiiUNexPlugin.WUNP_LIB; the default SSL |
    /// HTTP is 2 | 4 = 6.
    /// </summary>
    public NEX_USE_LIB m_Uselib = (NEX_USE_LIB.SSL | NEX_USE_LIB.HTTP);
    /// <summary>
    /// In kilobytes. GetNexInitParam multiplies by KILOBYTE in int before the uint cast, and the
    /// byte count goes to StartNexThread whenever a NEX or Pia common init starts the thread.
    /// </summary>
    public int m_MemSize = 2448;
    public int m_ReserveMemSize = 400;
    /// <summary>
    /// Passed to StartNexThread, while m_NexSubThreadInterval below goes to InitializeNexAsync
    /// instead.
    /// </summary>
    public int m_NexThreadInterval = 100;
    public int m_NexSubThreadInterval = 100;
    /// <summary>
    /// When true on the prefab, a successful login reaching CoreLoginCB immediately starts
    /// EnableLoginDataCacheAsync.
    /// </summary>
    public bool m_LoginCache = false;
    [UnityEngine.SerializeField]
    public bool m_PiaFold = false;
    [UnityEngine.SerializeField]
    public bool m_PiaLib = true;
    [UnityEngine.SerializeField]
    public int m_PiaMemSize = 2448;
    [UnityEngine.SerializeField]
    public int m_MtuSize = 1240;
    [UnityEngine.SerializeField]
    public NETWORK_FACTORY m_NetworkFactory = NETWORK_FACTORY.NEX;
    [UnityEngine.SerializeField]
    public bool m_PiaSessionFold = false;
    [UnityEngine.SerializeField]
    public WiiUNexPlugin.NetworkTopology m_PiaTopology;
    [UnityEngine.SerializeField]
    public WiiUNexPlugin.BitRateCheckMode m_BitRateCheckMode;
    [UnityEngine.SerializeField]
    public int m_BrowsedSessionInfoListNum = 100;
    [UnityEngine.SerializeField]
    public bool m_PiaTransportFold = false;
    [UnityEngine.SerializeField]
    public int m_MaxStationNum = 2;
    [UnityEngine.SerializeField]
    public int m_MaxRecvBuf = 32;
    [UnityEngine.SerializeField]
    public int m_MaxSendBuf = 16;
    [UnityEngine.SerializeField]
    public System.Collections.Generic.List<int> m_ReliableProtocolRecvNum = new System.Collections.Generic.List<int>(new int[] { 32 });
    [UnityEngine.SerializeField]
    public System.Collections.Generic.List<int> m_ReliableProtocolSendNum = new System.Collections.Generic.List<int>(new int[] { 32 });
    [UnityEngine.SerializeField]
    public System.Collections.Generic.List<int> m_ReliableProtocolBufferNum = new System.Collections.Generic.List<int>(new int[] { 128 });
    [UnityEngine.SerializeField]
    public System.Collections.Generic.List<int> m_UnreliableProtocolNum = new System.Collections.Generic.List<int>(new int[] { 32 });
    [UnityEngine.SerializeField]
    public int m_ReliableBroadcastNum = 1;
    [UnityEngine.SerializeField]
    public bool m_PiaSyncFold = false;
    [UnityEngine.SerializeField]
    public COMPRESSION_LEVEL m_SyncDataCompressionLevel = COMPRESSION_LEVEL.MIDDLE;
    [UnityEngine.SerializeField]
    public bool m_DataUnitSizeFold = false;
    [UnityEngine.SerializeField]
    public System.Collections.Generic.List<int> m_DataUnitSizeList = new System.Collections.Generic.List<int>(new int[16] {
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00
    });
    [UnityEngine.SerializeField]
    public bool m_IsUsingChangeDelay = false;
    [UnityEngine.SerializeField]
    public int m_MaxDelay = 8;
    [UnityEngine.SerializeField]
    public int m_TimeoutFrame = 0x00;
    [UnityEngine.SerializeField]
    public bool m_PiaCloneFold = false;
    [UnityEngine.SerializeField]
    public int m_ClockPerFrame = 1;
    [UnityEngine.SerializeField]
    public float m_ClockPerSec = 1000.0f;
    [UnityEngine.SerializeField]
    public float m_ClockRegulationRate = 0.1f;
    [UnityEngine.SerializeField]
    public WiiUNexPlugin.ClockType m_ClockType;
    [UnityEngine.SerializeField]
    public COMPRESSION_LEVEL m_CloneDataCompressionLevel = COMPRESSION_LEVEL.MIDDLE;
    [UnityEngine.SerializeField]
    public WiiUNexPlugin.ClockPriorityJudgeMethod m_ClockPriorityJudgeMethod;

    private int m_AnalysisInterval;

    /// <summary>
    /// Set from the result in CoreNexInitCB, CoreLoginCB, CoreGetUIDCB and CorePluginCB. Results
    /// that CoreAsyncCallback hands straight to a caller's own callback leave them as they are.
    /// </summary>
    protected uint m_NetErrCode;
    protected int m_ReturnCode;
    protected int m_ErrCode;

    //GUIDELINE_ACCESS_FREQUENCY Data
    protected static System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY> s_SafeGuidelineCoreList = new System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY>();
    protected static System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY> s_SafeGuidelineDataStoreList = new System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY>();
    protected static System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY> s_SafeGuidelineRankingList = new System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY>();
    protected static System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY> s_SafeGuidelineRanking2List = new System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY>();
    protected static System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY> s_SafeGuidelineSubscriberList = new System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY>();
    protected static System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY> s_SafeGuidelineMatchMakeList = new System.Collections.Generic.List<GUIDELINE_ACCESS_FREQUENCY>();
    /// <summary>
    /// Update does nothing unless UnityEngine.SystemInfo.operatingSystem contains this text, so in
    /// other environments the plugin is never polled.
    /// </summary>
    protected static string s_OperationPlatform = "Cafe OS";
    /// <summary>
    /// Set from Resources.Load of the NexInitializer prefab. GetNexInitParam and GetPiaInitParam
    /// read their wunc_Core values from the component on that prefab, so editing those fields on a
    /// scene instance does not change what they read.
    /// </summary>
    protected static UnityEngine.GameObject s_NexInitializer = null;
    /// <summary>
    /// Zeroed at the start of every LoginAsyncInf. It is filled by NGSLoginResult in
    /// CoreAsyncCallback, which runs only when the login request carries a callback, and read by
    /// GetPid and GetStationIndex.
    /// </summary>
    private static uint s_Pid = 0;
    /// <summary>
    /// Cleared when a unique ID request cannot start, and filled by GetNexUniqueIDResult when the
    /// result arrives with a callback set.
    /// </summary>
    private static ulong s_Uid = 0;

    /// <summary>
    /// Snapshots of the prefab settings taken on each Awake. The only later writes are uselib by
    /// NexInitAsyncInf and useFlag by InitPiaCommonAsyncInf.
    /// </summary>
    private static NEX_INIT_PARAM s_NexInitParam = new NEX_INIT_PARAM();
    private static PIA_INIT_PARAM s_PiaInitParam = new PIA_INIT_PARAM();
    /// <summary>
    /// Static, so when several components of this class run, only the first Update in a frame pumps
    /// the plugin; LateUpdate clears the flag for the next frame.
    /// </summary>
    private static bool s_NexUpdateF = false;
    /// <summary>
    /// These five lists are handed by ref to UpdateNexPiaPlugin on each pumped frame, so the plugin
    /// may fill them or replace the list objects.
    /// </summary>
    protected static System.Collections.Generic.List<WiiUNexPlugin.WUPP_SESSION_UPDATEDATA> s_PiaSessionUpdateList = new System.Collections.Generic.List<WiiUNexPlugin.WUPP_SESSION_UPDATEDATA>();
    protected static System.Collections.Generic.List<WiiUNexPlugin.WUPP_TRANSPORT_RECEIVEDATA> s_PiaTransportList = new System.Collections.Generic.List<WiiUNexPlugin.WUPP_TRANSPORT_RECEIVEDATA>();
    protected static System.Collections.Generic.List<WiiUNexPlugin.WUPP_TRANSPORT_RELIABLEBROADCAST> s_PiaBroadCastList = new System.Collections.Generic.List<WiiUNexPlugin.WUPP_TRANSPORT_RELIABLEBROADCAST>();
    /// <summary>
    /// Preallocated in Awake as 32 lists of 16 entries with null buffers, 512 entries in all.
    /// </summary>
    protected static System.Collections.Generic.List<System.Collections.Generic.List<WiiUNexPlugin.PIA_SYNC_DATA>> s_SyncGetDataList = new System.Collections.Generic.List<System.Collections.Generic.List<WiiUNexPlugin.PIA_SYNC_DATA>>();
    protected static System.Collections.Generic.List<WiiUNexPlugin.WUPP_CLONE_ELEMENTVALUE> s_CloneElementValueList = new System.Collections.Generic.List<WiiUNexPlugin.WUPP_CLONE_ELEMENTVALUE>();

    /// <summary>
    /// Requests awaiting a plugin result, matched by asyncId with List.Find, which returns the
    /// first match. CoreBefore and CoreGetUID add a second entry with the same asyncId after the
    /// stage's own entry, and the order of those two entries matters.
    /// </summary>
    protected static System.Collections.Generic.List<CORE_ARG> s_CoreArgList = new System.Collections.Generic.List<CORE_ARG>();

    /// <summary>
    /// Holds the state of the one UninitNexAssetAll teardown allowed at a time. As a struct in a
    /// static field, it is changed in place through the field.
    /// </summary>
    private static NEXALL_UNINIT s_UninitAllAsyncArg = new NEXALL_UNINIT();

    /// <summary>
    /// s_PiaStationBuffer holds one slot per station index, with empty slots marked by index -1.
    /// s_PiaStationList, rebuilt by UpdatePiaStationInfoList, holds only the filled slots in index
    /// order.
    /// </summary>
    private static System.Collections.Generic.List<WiiUNexPlugin.WUPP_STATION_DATA> s_PiaStationList = new System.Collections.Generic.List<WiiUNexPlugin.WUPP_STATION_DATA>();
    private static WiiUNexPlugin.WUPP_STATION_DATA[] s_PiaStationBuffer = new WiiUNexPlugin.WUPP_STATION_DATA[0];

    /// <summary>
    /// Runs for every instance, so each Awake reloads the prefab, refreshes the static settings and
    /// rebuilds the sync table that all instances share. Pending requests in s_CoreArgList are
    /// kept.
    /// </summary>
    public virtual void Awake()
    {
        //初期化と各パラメータの取得
        s_NexInitializer = UnityEngine.Resources.Load("WiiUNexAssets/NexInitializer")as UnityEngine.GameObject;

        // Both calls need the NexInitializer prefab in a Resources folder with a WUNC_Core
        // attached. If it is missing, Resources.Load yields null and the GetComponent call inside
        // them throws.
        GetNexInitParam(ref s_NexInitParam);
        GetPiaInitParam(ref s_PiaInitParam);

        // m_ErrCode is cleared only here, while the other two fields are also cleared before each
        // request.
        m_NetErrCode = 0;
        m_ReturnCode = 0;
        m_ErrCode = 0;

        //リストの初期化
        s_PiaTransportList.Clear();
        s_SyncGetDataList.Clear();
        // Built fresh on each Awake, since the list was cleared just above; UpdateNexPiaPlugin
        // receives this grid by ref on every pumped frame.
        for (int j = 0; j < 32; j++)
        {
            System.Collections.Generic.List<WiiUNexPlugin.PIA_SYNC_DATA> list = new System.Collections.Generic.List<WiiUNexPlugin.PIA_SYNC_DATA>();
            for (int k = 0; k < 16; k++)
            {
                WiiUNexPlugin.PIA_SYNC_DATA wupp_SYNC_DATA = new WiiUNexPlugin.PIA_SYNC_DATA(0);
                wupp_SYNC_DATA.buffer = null;
                list.Add(wupp_SYNC_DATA);
            }
            s_SyncGetDataList.Add(list);
        }

        // Clearing the flag lets UninitNexAssetAll start again even if an earlier teardown never
        // reached the stage at its chosen depth.
        s_UninitAllAsyncArg.asyncNow = false;
    }

    //終了処理
    public virtual void OnApplicationQuit()
    {
        WUNC_LOG("WUNC:: *** OnApplicationQuit");
    }

    public virtual void Start()
    {

    }

    /// <summary>
    /// Pumps the plugin at most once per frame across all instances of this class, passing it the
    /// shared notification lists.
    /// </summary>
    public virtual void Update()
    {
        //プラグインの各通知を受けるための更新

        if (!UnityEngine.SystemInfo.operatingSystem.Contains(s_OperationPlatform))
        {
            return;
        }

        if (s_NexUpdateF)
        {
            //多重に通知を受け取らないため
            return;
        }

        s_NexUpdateF = true;

        WiiUNexPlugin.UpdateNexPiaPlugin(ref s_PiaSessionUpdateList, ref s_PiaTransportList, ref s_PiaBroadCastList, ref s_SyncGetDataList, ref s_CloneElementValueList);
    }

    /// <summary>
    /// Clearing the flag after all Updates of the frame have run lets the first Update of the next
    /// frame pump again.
    /// </summary>
    public virtual void LateUpdate()
    {
        if (s_NexUpdateF)
        {
            //多重に通知を受け取らないため
            s_NexUpdateF = false;
        }
    }

    //非同期処理用パブリック関数群

    //NEX初期化処理非同期通知関数
    public ASYNCSTATE NexInitAsync(NEXINIT_ARG arg)
    {
        // MemberwiseClone gives the request its own asyncId and coreCallback fields, so the
        // caller's argument is left untouched and may be reused. Reference-type fields such as the
        // callback delegate are shared with it.
        NEXINIT_ARG tmp = arg.Clone<NEXINIT_ARG>();
        return NexInitAsyncInf(tmp);
    }

    /// <summary>
    /// Shared by NexInitAsync and InitializeNexsInf. It takes ownership of arg, which stays in
    /// s_CoreArgList until the result arrives.
    /// </summary>
    private ASYNCSTATE NexInitAsyncInf(NEXINIT_ARG arg)
    {
        // The NEX thread is started before the init request and whatever the request's outcome.
        WiiUNexPlugin.StartNexThread(arg.memSize, arg.reserveMemSize, arg.nexThreadInterval);
        //初期化
        m_NetErrCode = 0;
        m_ReturnCode = 0;
        // On success the plugin writes the request's id into arg.asyncId, which is the key for
        // both the registered callback and the s_CoreArgList entry.
        bool ret = WiiUNexPlugin.InitializeNexAsync((uint)arg.uselib, ref arg.asyncId, arg.nexSubThreadInterval);
        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            // Recorded so that the teardown started by UninitNexAssetAll finalizes the same
            // library set through CorePiaUninitInetCallBack.
            s_NexInitParam.uselib = arg.uselib;
            // The delegate is kept on arg, which stays in s_CoreArgList while the request is
            // pending, so a managed reference to it exists for as long as the plugin may call it.
            // The same register-then-list steps follow every accepted request in this class.
            arg.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(arg.asyncId, arg.coreCallback);
            s_CoreArgList.Add(arg);
            result = ASYNCSTATE.INIT_NEX_START;
        }
        else
        {
            // Failure is reported synchronously, before this method returns, and arg.callback must
            // be non-null because it is called without a check. Unlike the ErrResult-based
            // failures elsewhere, the asyncId here is whatever the plugin call left in arg.
            ASYNCRESULT asyncResult = new ASYNCRESULT(arg.asyncId, 0, 0, 0, WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_INITIALIZENEX);
            arg.callback(ret, asyncResult);
            result = ASYNCSTATE.INIT_NEX_ERROR;
        }
        return result;
    }

    //NEX解放処理非同期通知関数
    public ASYNCSTATE NexEndAsync(NEXEND_ARG arg)
    {
        NEXEND_ARG tmp = arg.Clone<NEXEND_ARG>();
        m_NetErrCode = 0;
        m_ReturnCode = 0;

        // tmp.uselib must name the libraries to finalize; the teardown chain passes
        // s_NexInitParam.uselib, the set last used for init.
        bool ret = WiiUNexPlugin.FinalizeNexAsync((uint)tmp.uselib, ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            // Success here means only that the plugin accepted the request. The outcome arrives
            // later in CoreAsyncCallback, which also ends the NEX thread when Pia is not in use.
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            ASYNCRESULT asyncResult = new ASYNCRESULT(tmp.asyncId, 0, 0, 0, WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_FINALIZENEX);
            tmp.callback(ret, asyncResult);
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //ログイン非同期通知関数
    public ASYNCSTATE LoginAsync(LOGIN_ARG arg)
    {
        LOGIN_ARG tmp = arg.Clone<LOGIN_ARG>();
        return LoginAsyncInf(tmp);
    }
    private ASYNCSTATE LoginAsyncInf(LOGIN_ARG arg)
    {
        // Zeroing first means every failure path reports pid 0, and GetPid returns 0 until a new
        // login result arrives.
        s_Pid = 0;
        m_NetErrCode = 0;
        m_ReturnCode = 0;
        ASYNCSTATE result = ASYNCSTATE.INVALID;
        // Login needs NEX to be initialized; without it, the callback runs at once and NOT_LOGIN
        // is returned without calling the plugin.
        if (!WiiUNexPlugin.IsInitializedNex())
        {
            arg.callback(false, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_NGSLOGIN), s_Pid);
            return ASYNCSTATE.NOT_LOGIN;
        }
        bool ret = WiiUNexPlugin.NGSLoginAsync(arg.ngsInfo, ref arg.asyncId);
        if (ret)
        {
            //アプリケーションガイドラインFacadeカウントアップ
            GuidelineSafeCore(GUIDELINE_FACADE.TEST_CONNECTIVITY);
            // The count is recorded before the callback is registered. The bool GuidelineSafeCore
            // returns is discarded, so exceeding its limit does not stop the login.
            arg.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(arg.asyncId, arg.coreCallback);
            s_CoreArgList.Add(arg);
            result = ASYNCSTATE.NGS_LOGIN_START;
        }
        else
        {
            //Inet_UnInitializeAsyncしか受け付けない状態と判断し、アプリケーションガイドラインカウントアップ
            if (0 != m_NetErrCode)
            {
                GuidelineSafeCore(GUIDELINE_FACADE.TEST_CONNECTIVITY);
            }

            // The pid passed here is the 0 written at the start of this method.
            arg.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_NGSLOGIN), s_Pid);
            result = ASYNCSTATE.NGS_LOGIN_ERROR;
        }
        return result;
    }

    //ログインデータキャッシュ機能を有効にする非同期通知関数
    public ASYNCSTATE EnableLoginDataCacheAsync(ENABLE_LOGINCACHE_ARG arg)
    {
        // The enable, disable and availability requests for the login cache follow the same
        // pattern as NexEndAsync. They differ only in the plugin call, the asyncNum of the failure
        // result and any extra callback argument.
        ENABLE_LOGINCACHE_ARG tmp = arg.Clone<ENABLE_LOGINCACHE_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;

        bool ret = WiiUNexPlugin.EnableLoginDataCache(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;

        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_ENABLELOGINDATACACHE));
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //ログインデータキャッシュ機能を無効にする非同期通知関数
    public ASYNCSTATE DisableLoginDataCacheAsync(DISABLE_LOGINCACHE_ARG arg)
    {
        DISABLE_LOGINCACHE_ARG tmp = arg.Clone<DISABLE_LOGINCACHE_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;

        bool ret = WiiUNexPlugin.DisableLoginDataCache(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;

        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_DISABLELOGINDATACACHE));
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //ログインキャッシュを利用可能であるかどうかを調べる非同期通知関数
    public ASYNCSTATE IsAbleLoginDataCacheAsync(IS_ABLE_LOGINCACHE_ARG arg)
    {
        IS_ABLE_LOGINCACHE_ARG tmp = arg.Clone<IS_ABLE_LOGINCACHE_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;
        // Only this request stores its asyncNum on the argument; CoreAsyncCallback dispatches on
        // the asyncNum reported in the plugin result, not on this field.
        tmp.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_ISABLELOGINDATACACHE;

        bool ret = WiiUNexPlugin.IsAbleLoginDataCache(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;

        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            // A request that fails to start reports the cache as unavailable, with false.
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_ISABLELOGINDATACACHE), false);
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //ログアウト非同期通知関数
    public ASYNCSTATE LogoutAsync(LOGOUT_ARG arg)
    {
        LOGOUT_ARG tmp = arg.Clone<LOGOUT_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;

        // When called from UninitNexAssetAll, CoreNGSLogoutCallBack receives either the immediate
        // failure call below or the later result.
        bool ret = WiiUNexPlugin.NGSLogoutAsync(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_NGSLOGOUT));
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //ユニークID取得処理非同期通知関数
    public ASYNCSTATE GetUniqueIDAsync(GETUID_ARG arg)
    {
        GETUID_ARG tmp = arg.Clone<GETUID_ARG>();
        return GetUniqueIDAsyncInf(tmp);
    }

    /// <summary>
    /// Shared by GetUniqueIDAsync and CoreGetUID. s_Uid is cleared only when the request cannot
    /// start, so a successful start keeps the previous id until the new result arrives.
    /// </summary>
    private ASYNCSTATE GetUniqueIDAsyncInf(GETUID_ARG arg)
    {
        m_NetErrCode = 0;
        m_ReturnCode = 0;
        bool ret = WiiUNexPlugin.GetNexUniqueIDAsync(ref arg.asyncId);
        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            //アプリケーションガイドラインFacadeカウントアップ
            GuidelineSafeCore(GUIDELINE_FACADE.ACQUIRE_NEX_UNIQUEID);
            arg.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(arg.asyncId, arg.coreCallback);
            s_CoreArgList.Add(arg);
            result = ASYNCSTATE.GET_UID_START;
        }
        else
        {
            //ログイン必須とわかり、アプリケーションガイドラインカウントアップ

            s_Uid = 0;

            if (0 != m_NetErrCode)
            {
                GuidelineSafeCore(GUIDELINE_FACADE.ACQUIRE_NEX_UNIQUEID);
            }

            // On failure the uid passed is 0, matching the cleared s_Uid.
            arg.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_ACQUIRENEXUNIQUEID), s_Uid);
            result = ASYNCSTATE.GET_UID_ERROR;
        }
        return result;
    }

    //共通処理初期化処理非同期通知関数
    public ASYNCSTATE InitPiaCommonAsync(PIACOMMON_INIT_ARG arg)
    {
        PIACOMMON_INIT_ARG tmp = arg.Clone<PIACOMMON_INIT_ARG>();
        return InitPiaCommonAsyncInf(tmp);
    }

    /// <summary>
    /// Starts the NEX thread with the NEX memory settings, as NexInitAsyncInf does;
    /// InitializeNexsInf runs this stage before NEX, so in that sequence the thread is first
    /// started here.
    /// </summary>
    private ASYNCSTATE InitPiaCommonAsyncInf(PIACOMMON_INIT_ARG arg)
    {
        WiiUNexPlugin.StartNexThread(arg.memSize, arg.reserveMemSize, arg.nexThreadInterval);
        //初期化
        m_NetErrCode = 0;
        m_ReturnCode = 0;
        bool ret = WiiUNexPlugin.InitializePiaCommon(ref arg.asyncId, arg.piaMemSize);
        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            // Setting useFlag here turns on the Pia stages in InitializeNexsInf and moves the
            // thread stop from NEX finalize to Pia common finalize, even when m_PiaLib was false.
            s_PiaInitParam.useFlag = true;
            arg.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(arg.asyncId, arg.coreCallback);
            s_CoreArgList.Add(arg);
            result = ASYNCSTATE.INIT_PIACOMMON_START;
        }
        else
        {
            arg.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_COMMON_INITIALIZE));
            result = ASYNCSTATE.INIT_PIACOMMON_ERROR;
        }
        return result;
    }

    //共通処理解放処理非同期通知関数
    public ASYNCSTATE UninitPiaCommonAsync(PIACOMMON_UNINIT_ARG arg)
    {
        PIACOMMON_UNINIT_ARG tmp = arg.Clone<PIACOMMON_UNINIT_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;

        bool ret = WiiUNexPlugin.FinalizePiaCommon(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_COMMON_FINALIZE));
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //INET初期化処理非同期通知関数
    public ASYNCSTATE InitPiaInetAsync(PIAINET_INIT_ARG arg)
    {
        PIAINET_INIT_ARG tmp = arg.Clone<PIAINET_INIT_ARG>();
        return InitPiaInetAsyncInf(tmp);
    }

    private ASYNCSTATE InitPiaInetAsyncInf(PIAINET_INIT_ARG arg)
    {
        //初期化
        m_NetErrCode = 0;
        m_ReturnCode = 0;

        // When called from InitializeNexsInf, mtuSize is m_MtuSize from the prefab, cast to uint.
        bool ret = WiiUNexPlugin.Inet_InitializeAsync(ref arg.asyncId, arg.mtuSize);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            arg.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(arg.asyncId, arg.coreCallback);
            s_CoreArgList.Add(arg);
            result = ASYNCSTATE.INIT_PIAINET_START;
        }
        else
        {
            arg.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_INET_INITIALIZE));
            result = ASYNCSTATE.INIT_PIAINET_ERROR;
        }
        return result;
    }

    //INET解放処理非同期通知関数
    public ASYNCSTATE UninitPiaInetAsync(PIAINET_UNINIT_ARG arg)
    {
        PIAINET_UNINIT_ARG tmp = arg.Clone<PIAINET_UNINIT_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;

        bool ret = WiiUNexPlugin.Inet_FinalizeAsync(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_INET_FINALIZE));
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //トランスポート初期化処理非同期通知関数
    public ASYNCSTATE InitPiaTransportAsync(PIATRANSPORT_INIT_ARG arg)
    {
        PIATRANSPORT_INIT_ARG tmp = arg.Clone<PIATRANSPORT_INIT_ARG>();
        return InitPiaTransportAsyncInf(tmp);
    }
    private ASYNCSTATE InitPiaTransportAsyncInf(PIATRANSPORT_INIT_ARG arg)
    {
        bool ret = false;
        //初期化
        m_NetErrCode = 0;
        m_ReturnCode = 0;
        // Both settings go by ref, so the plugin may write back into arg's fields.
        ret = WiiUNexPlugin.Transport_Initialize(ref arg.asyncId, ref arg.transportSetting, ref arg.transportProtocol);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            arg.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(arg.asyncId, arg.coreCallback);
            s_CoreArgList.Add(arg);
            result = ASYNCSTATE.INIT_PIATRANSPORT_START;
        }
        else
        {
            arg.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_TRANSPORT_INITIALIZE));
            result = ASYNCSTATE.INIT_PIATRANSPORT_ERROR;
        }
        return result;
    }

    //トランスポート解放処理非同期通知関数
    public ASYNCSTATE UninitPiaTransportAsync(PIATRANSPORT_UNINIT_ARG arg)
    {
        PIATRANSPORT_UNINIT_ARG tmp = arg.Clone<PIATRANSPORT_UNINIT_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;

        bool ret = WiiUNexPlugin.Transport_Finalize(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_TRANSPORT_FINALIZE));
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //セッション初期化処理非同期通知関数
    public ASYNCSTATE InitPiaSessionAsync(PIASESSION_INIT_ARG arg)
    {
        PIASESSION_INIT_ARG tmp = arg.Clone<PIASESSION_INIT_ARG>();
        return InitPiaSessionAsyncInf(tmp);
    }
    private ASYNCSTATE InitPiaSessionAsyncInf(PIASESSION_INIT_ARG arg)
    {
        //初期化
        m_NetErrCode = 0;
        m_ReturnCode = 0;
        bool ret = WiiUNexPlugin.Session_Initialize(ref arg.asyncId, arg.sessionSetting);
        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            arg.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(arg.asyncId, arg.coreCallback);
            s_CoreArgList.Add(arg);
            result = ASYNCSTATE.INIT_PIASESSION_START;
        }
        else
        {
            arg.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_INITIALIZE));
            result = ASYNCSTATE.INIT_PIASESSION_ERROR;
        }
        return result;
    }

    //セッション解放処理非同期通知関数
    public ASYNCSTATE UninitPiaSessionAsync(PIASESSION_UNINIT_ARG arg)
    {
        PIASESSION_UNINIT_ARG tmp = arg.Clone<PIASESSION_UNINIT_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;

        bool ret = WiiUNexPlugin.Session_Finalize(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_FINALIZE));
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //同期処理初期化処理非同期通知関数
    public ASYNCSTATE InitPiaSyncAsync(PIASYNC_INIT_ARG arg)
    {
        PIASYNC_INIT_ARG tmp = arg.Clone<PIASYNC_INIT_ARG>();
        return InitPiaSyncAsyncInf(tmp);
    }
    private ASYNCSTATE InitPiaSyncAsyncInf(PIASYNC_INIT_ARG arg)
    {
        //初期化
        m_NetErrCode = 0;
        m_ReturnCode = 0;
        bool ret = WiiUNexPlugin.Sync_Initialize(ref arg.asyncId, arg.syncSetting);
        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            arg.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(arg.asyncId, arg.coreCallback);
            s_CoreArgList.Add(arg);
            result = ASYNCSTATE.INIT_PIASYNC_START;
        }
        else
        {
            arg.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_INITIALIZE));
            result = ASYNCSTATE.INIT_PIASYNC_ERROR;
        }
        return result;
    }

    //同期処理解放処理非同期通知関数
    public ASYNCSTATE UninitPiaSyncAsync(PIASYNC_UNINIT_ARG arg)
    {
        PIASYNC_UNINIT_ARG tmp = arg.Clone<PIASYNC_UNINIT_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;

        bool ret = WiiUNexPlugin.Sync_Finalize(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_FINALIZE));
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //クローン初期化処理非同期通知関数
    public ASYNCSTATE InitPiaCloneAsync(PIACLONE_INIT_ARG arg)
    {
        PIACLONE_INIT_ARG tmp = arg.Clone<PIACLONE_INIT_ARG>();
        return InitPiaCloneAsyncInf(tmp);
    }

    private ASYNCSTATE InitPiaCloneAsyncInf(PIACLONE_INIT_ARG arg)
    {
        //初期化
        m_NetErrCode = 0;
        m_ReturnCode = 0;
        bool ret = WiiUNexPlugin.Clone_Initialize(ref arg.asyncId, ref arg.cloneSetting);
        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            arg.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(arg.asyncId, arg.coreCallback);
            s_CoreArgList.Add(arg);
            result = ASYNCSTATE.INIT_PIACLONE_START;
        }
        else
        {
            arg.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_CLONE_INITIALIZE));
            result = ASYNCSTATE.INIT_PIACLONE_ERROR;
        }
        return result;
    }

    //クローン解放処理非同期通知関数
    public ASYNCSTATE UninitPiaCloneAsync(PIACLONE_UNINIT_ARG arg)
    {
        PIACLONE_UNINIT_ARG tmp = arg.Clone<PIACLONE_UNINIT_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;

        bool ret = WiiUNexPlugin.Clone_Finalize(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_CLONE_FINALIZE));
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //接続テスト非同期通知関数
    public ASYNCSTATE TestConnectivityAsync(TEST_CONNECTIVITY_ARG arg)
    {
        TEST_CONNECTIVITY_ARG tmp = arg.Clone<TEST_CONNECTIVITY_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;

        bool ret = WiiUNexPlugin.TestConnectivityAsync(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            // A request that fails to start reports false for the connectivity flag.
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_TESTCONNECTIVITY), false);
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //サーバー接続時刻取得非同期通知関数
    public ASYNCSTATE GetGameServerTimeAsync(GET_SERVERTIME_ARG arg)
    {
        GET_SERVERTIME_ARG tmp = arg.Clone<GET_SERVERTIME_ARG>();

        m_NetErrCode = 0;
        m_ReturnCode = 0;

        // This default WUNP_DATETIME is what a request that fails to start reports as the server
        // time.
        WiiUNexPlugin.WUNP_DATETIME wunp_result = new WiiUNexPlugin.WUNP_DATETIME();

        bool ret = WiiUNexPlugin.GetGameServerTime(ref tmp.asyncId);

        ASYNCSTATE result = ASYNCSTATE.INVALID;
        if (ret)
        {
            tmp.coreCallback = new WiiUNexPlugin.NexAsyncCB(CoreAsyncCallback);
            WiiUNexPlugin.AddNexResultCallback(tmp.asyncId, tmp.coreCallback);
            s_CoreArgList.Add(tmp);
            result = ASYNCSTATE.PLUGINCALL_SUCCESS;
        }
        else
        {
            tmp.callback(ret, ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETGAMESERVERTIME), wunp_result);
            result = ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return result;
    }

    //他のモジュールで生成したNEXオブジェクトのUninit用に使用してください
    public ASYNCSTATE UninitNexAssetAll(NEXALL_UNINIT_ARG uninitArg)
    {
        //すでに動作中の検知
        if (s_UninitAllAsyncArg.asyncNow)
        {
            // A second call while a teardown is running is refused without touching the state of
            // the first.
            WUNC_LOG("WUNC_Core::UninitNexAssetAll::Uninit all now!");
            return ASYNCSTATE.UNINIT_ALL_RUNNING;
        }

        WUNC_LOG("WUNC_Core::UninitNexAssetAll:: Start");

        //戻り値のサイズを作成
        s_UninitAllAsyncArg.rets = new bool[(int)FINALIZE_DEPTH.ALL + 1];
        // The arrays are sized ALL + 1, which is 8 since ALL equals PIACOMMON (7), giving one slot
        // per stage indexed by FINALIZE_DEPTH. Fresh arrays on each run mean that stages past the
        // chosen depth report false and 0.
        s_UninitAllAsyncArg.netErrCodes = new uint[(int)FINALIZE_DEPTH.ALL + 1];
        s_UninitAllAsyncArg.returnCodes = new int[(int)FINALIZE_DEPTH.ALL + 1];

        // Only depth and callback are taken from uninitArg; its asyncId and coreCallback are not
        // used.
        s_UninitAllAsyncArg.callback = uninitArg.callback;
        s_UninitAllAsyncArg.depth = uninitArg.depth;

        // If the flag were set after the call, a chain that fails synchronously all the way to its
        // depth would finish first, and the flag would be left at true.
        s_UninitAllAsyncArg.asyncNow = true;

        // Logout is always the first stage, whatever depth is asked for, and each stage's callback
        // starts the next.
        LOGOUT_ARG logoutArg = new LOGOUT_ARG();
        logoutArg.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_NGSLOGOUT;
        logoutArg.callback = new NGSLogoutCB(CoreNGSLogoutCallBack);

        // The returned state covers only the logout request; the results of the whole teardown
        // reach uninitArg.callback.
        return LogoutAsync(logoutArg);
    }

    public static uint GetPid()
    {
        return s_Pid;
    }

    public static ulong GetUid()
    {
        return s_Uid;
    }

    /// <summary>
    /// Reads from the prefab's WUNC_Core into pParam, a ref to the static s_NexInitParam.
    /// </summary>
    private void GetNexInitParam(ref NEX_INIT_PARAM pParam)
    {
        //オブジェクトから各パラメータを取得
        s_NexInitializer = UnityEngine.Resources.Load("WiiUNexAssets/NexInitializer")as UnityEngine.GameObject;
        WUNC_Core wunc_Core = s_NexInitializer.GetComponent<WUNC_Core>();

        //WUNP_3つのパラメータ
        pParam.ngsInfo.gameServerId = System.Convert.ToUInt32(wunc_Core.m_GameServerId, 16);
        pParam.ngsInfo.accessKey = wunc_Core.m_AccessKey;
        pParam.ngsInfo.timeOut = (uint)wunc_Core.m_TimeOut;

        //WUNC_Core一つのパラメータ
        pParam.uselib = (WiiUNexPlugin.WUNP_LIB)wunc_Core.m_Uselib;

        //KBName単位にすることで呼び出し時に使い勝手を上げています
        pParam.memSize = (uint)(wunc_Core.m_MemSize * KILOBYTE);
        // The product is computed in int before the uint cast. 400 KB gives 409,600 bytes, and any
        // value above 2,097,151 overflows int before the cast.
        pParam.reserveMemSize = (uint)(wunc_Core.m_ReserveMemSize * KILOBYTE);

        pParam.nexThreadInterval = wunc_Core.m_NexThreadInterval;
        pParam.nexSubThreadInterval = wunc_Core.m_NexSubThreadInterval;

        pParam.loginCacheEnable = wunc_Core.m_LoginCache;
    }

    /// <summary>
    /// Builds every Pia settings structure anew on each call. InitializeNexsInf later copies these
    /// settings into its stage arguments.
    /// </summary>
    private void GetPiaInitParam(ref PIA_INIT_PARAM pParam)
    {
        //オブジェクトから各パラメータを取得
        s_NexInitializer = UnityEngine.Resources.Load("WiiUNexAssets/NexInitializer")as UnityEngine.GameObject;
        WUNC_Core wunc_Core = s_NexInitializer.GetComponent<WUNC_Core>();

        //PIACOMMON_INIT_ARG用のパラメーター
        pParam.useFlag = wunc_Core.m_PiaLib;
        pParam.memSize = wunc_Core.m_PiaMemSize * KILOBYTE;
        pParam.mtuSize = (uint)wunc_Core.m_MtuSize;

        //PIASESSION_INIT_ARG用のパラメーター
        pParam.sessionSetting = new WiiUNexPlugin.WUPP_SESSION_SETTING();

        pParam.sessionSetting.networkFactory = (int)wunc_Core.m_NetworkFactory;

        pParam.sessionSetting.networkTopology = wunc_Core.m_PiaTopology;
        pParam.sessionSetting.browsedSessionInfoListNum = wunc_Core.m_BrowsedSessionInfoListNum;
        pParam.sessionSetting.bitRateCheckMode = wunc_Core.m_BitRateCheckMode;

        //PIATRANSPORT_INIT_ARG用のパラメーター
        pParam.transportSetting = new WiiUNexPlugin.WUPP_TRANSPORT_SETTING();

        pParam.transportSetting.networkFactory = (int)wunc_Core.m_NetworkFactory;

        pParam.transportSetting.analysisInterval = m_AnalysisInterval;
        pParam.transportSetting.maxReceiveThreadBufferNum = (uint)wunc_Core.m_MaxRecvBuf;
        pParam.transportSetting.maxSendThreadBufferNum = (uint)wunc_Core.m_MaxSendBuf;

        pParam.transportSetting.maxStationNum = (uint)wunc_Core.m_MaxStationNum;

        pParam.transportProtocol = new WiiUNexPlugin.WUPP_TRANSPORT_PROTOCOL();

        pParam.transportProtocol.reliableBufList = new System.Collections.Generic.List<WiiUNexPlugin.WUPP_RELIABLEPROTOCOL_SETTING>();

        // Example: with 3 recv, 2 send and 4 buffer entries, maxnum ends at 2, so the third recv
        // entry and the third and fourth buffer entries are dropped.
        int maxnum = wunc_Core.m_ReliableProtocolRecvNum.Count;
        if (maxnum > wunc_Core.m_ReliableProtocolSendNum.Count)
            maxnum = wunc_Core.m_ReliableProtocolSendNum.Count;
        if (maxnum > wunc_Core.m_ReliableProtocolBufferNum.Count)
            maxnum = wunc_Core.m_ReliableProtocolBufferNum.Count;

        for (int h = 0; h < maxnum; h++)
        {
            WiiUNexPlugin.WUPP_RELIABLEPROTOCOL_SETTING wupp_S = new WiiUNexPlugin.WUPP_RELIABLEPROTOCOL_SETTING();
            wupp_S.send = (uint)wunc_Core.m_ReliableProtocolSendNum[h];
            wupp_S.recv = (uint)wunc_Core.m_ReliableProtocolRecvNum[h];
            wupp_S.bufferSize = (uint)wunc_Core.m_ReliableProtocolBufferNum[h];
            pParam.transportProtocol.reliableBufList.Add(wupp_S);
        }

        pParam.transportProtocol.unreliableRecvBufList = new System.Collections.Generic.List<uint>();
        for (int i = 0; i < wunc_Core.m_UnreliableProtocolNum.Count; i++)
        {
            pParam.transportProtocol.unreliableRecvBufList.Add((uint)wunc_Core.m_UnreliableProtocolNum[i]);
        }

        pParam.transportProtocol.reliableBroadcastNum = wunc_Core.m_ReliableBroadcastNum;

        //PIASYNC_INIT_ARG用のパラメーター
        pParam.syncSetting = new WiiUNexPlugin.WUPP_SYNC_SETTING();
        pParam.syncSetting.dataCompressionLevel = (int)m_SyncDataCompressionLevel;
        pParam.syncSetting.dataUnitSize = new uint[16];
        for (int i = 0; i < 16; i++)
        {
            pParam.syncSetting.dataUnitSize[i] = (uint)wunc_Core.m_DataUnitSizeList[i];
        }
        pParam.syncSetting.isUsingChangeDelay = wunc_Core.m_IsUsingChangeDelay;
        pParam.syncSetting.maxDelay = (uint)wunc_Core.m_MaxDelay;
        pParam.syncSetting.timeoutFrame = (uint)wunc_Core.m_TimeoutFrame;

        //PIACLONE_INIT_ARG用のパラメーター
        pParam.cloneSetting = new WiiUNexPlugin.WUPP_CLONE_SETTING();
        pParam.cloneSetting.clockPerFrame = (uint)wunc_Core.m_ClockPerFrame;
        pParam.cloneSetting.clockPerSec = wunc_Core.m_ClockPerSec;
        pParam.cloneSetting.clockRegulationRate = wunc_Core.m_ClockRegulationRate;
        pParam.cloneSetting.clockType = wunc_Core.m_ClockType;
        pParam.cloneSetting.dataCompressionLevel = (uint)wunc_Core.m_CloneDataCompressionLevel;
        pParam.cloneSetting.clockPriorityJudgeMethod = wunc_Core.m_ClockPriorityJudgeMethod;
    }
    //ここまでフィールド用取得Set関数系

    //各Updateの情報取得関数
    public static int GetStationCount()
    {
        return WiiUNexPlugin.Transport_GetStationCount();
    }

    //セッション参加数
    public static ushort GetStationNum()
    {
        // Stays 0 if the plugin leaves the ref unwritten; the same holds for the two participant
        // counts below.
        ushort result = 0;
        WiiUNexPlugin.Session_GetStationNum(ref result);
        return result;
    }

    //マッチメイクセッション参加数
    public static ushort GetMatchmakeSessionParticipantNum()
    {
        ushort result = 0;
        WiiUNexPlugin.Session_GetMatchmakeSessionParticipantNum(ref result);
        return result;
    }

    public static ushort GetValidStationIdNum()
    {
        ushort result = 0;
        WiiUNexPlugin.Session_GetValidStationIdNum(ref result);
        return result;
    }

    //ステーション情報
    public ulong GetStationID()
    {
        //ローカルステーションIDを取得
        ulong lStationID = 0xFFFFFFFFFFFFFFFD;
        // Preset to the same value that InitPiaStationInfoList writes into empty slots, so that
        // value comes back if the plugin leaves the ref unwritten.
        WiiUNexPlugin.Session_GetLocalStationId(ref lStationID);
        return lStationID;
    }

    public ulong GetHostStationID()
    {
        //ホストステーションIDを取得
        ulong lStationID = 0xFFFFFFFFFFFFFFFD;
        WiiUNexPlugin.Session_GetHostStationId(ref lStationID);
        return lStationID;
    }

    //ローカルステーションデータ取得
    public WiiUNexPlugin.WUPP_STATION_DATA GetStationData()
    {
        // Looks up the local station id, then asks the transport layer to fill in the rest of the
        // struct for that sId.
        ulong lStationID = 0xFFFFFFFFFFFFFFFD;
        WiiUNexPlugin.Session_GetLocalStationId(ref lStationID);
        //ステーションデータの取得
        WiiUNexPlugin.WUPP_STATION_DATA stationData = new WiiUNexPlugin.WUPP_STATION_DATA();
        stationData.sId = lStationID;

        WiiUNexPlugin.Transport_GetStationData(ref stationData);

        return stationData;
    }

    public WiiUNexPlugin.WUPP_STATION_DATA GetHostStationData()
    {
        //ホストステーションIDを取得
        ulong lStationID = 0xFFFFFFFFFFFFFFFD;
        WiiUNexPlugin.Session_GetHostStationId(ref lStationID);
        //ホストステーションデータの取得
        WiiUNexPlugin.WUPP_STATION_DATA stationData = new WiiUNexPlugin.WUPP_STATION_DATA();
        stationData.sId = lStationID;

        WiiUNexPlugin.Transport_GetStationData(ref stationData);

        return stationData;
    }

    public static WiiUNexPlugin.WUPP_STATION_DATA GetStationDataByStationIndex(uint index)
    {
        WiiUNexPlugin.WUPP_STATION_DATA stationData = new WiiUNexPlugin.WUPP_STATION_DATA();
        WiiUNexPlugin.Transport_GetStationDataByStationIndex(ref stationData, index);
        return stationData;
    }

    //ローカルユーザーのステーションインデックス取得
    public static uint GetStationIndex()
    {
        // Linear search for the slot whose pId equals GetPid(); the loop index is the station
        // index.
        for (int i = 0; i < s_PiaStationBuffer.Length; ++i)
        {
            if (WUNC_Core.GetPid() == s_PiaStationBuffer[i].pId)
            {
                return (uint)i;
            }
        }

        // 32 means not found; it is also returned while the buffer is still empty, before
        // InitPiaStationInfoList runs.
        return 32;
    }

    //ステーションID指定でPIAステーション情報を取得
    public static WiiUNexPlugin.WUPP_STATION_DATA GetPiaStationInfoFromSID(ulong stationId)
    {
        for (int i = 0; i < s_PiaStationBuffer.Length; ++i)
        {
            if (stationId == s_PiaStationBuffer[i].sId)
            {
                return s_PiaStationBuffer[i];
            }
        }

        // Not found yields a freshly constructed struct, not the marked empty-slot values that
        // InitPiaStationInfoList writes.
        return new WiiUNexPlugin.WUPP_STATION_DATA();
    }

    //プリンシパルID指定でPIAステーション情報を取得
    public static WiiUNexPlugin.WUPP_STATION_DATA GetPiaStationInfoFromPID(uint principalId)
    {
        for (int i = 0; i < s_PiaStationBuffer.Length; ++i)
        {
            // A principalId of 0 also matches empty slots, which carry pId 0.
            if (principalId == s_PiaStationBuffer[i].pId)
            {
                return s_PiaStationBuffer[i];
            }
        }

        return new WiiUNexPlugin.WUPP_STATION_DATA();
    }

    //PIAステーション情報一覧を初期化
    protected static void InitPiaStationInfoList()
    {
        // The buffer takes its size from the transport's current station count, so this must run
        // after transport init. Until it runs, lookups see the zero-length array from the field
        // initializer.
        s_PiaStationBuffer = new WiiUNexPlugin.WUPP_STATION_DATA[WiiUNexPlugin.Transport_GetStationCount()];
        // The list stays empty until UpdatePiaStationInfoList rebuilds it.
        s_PiaStationList.Clear();

        for (int i = 0; i < s_PiaStationBuffer.Length; ++i)
        {
            // index -1 is the marker UpdatePiaStationInfoList uses to leave a slot out of
            // s_PiaStationList.
            WiiUNexPlugin.WUPP_STATION_DATA dummyData = new WiiUNexPlugin.WUPP_STATION_DATA();
            dummyData.sId = 0xFFFFFFFFFFFFFFFD;
            dummyData.pId = 0;
            dummyData.index = -1;
            dummyData.name = string.Empty;
            dummyData.language = 0;
            s_PiaStationBuffer[i] = dummyData;
        }
    }

    //PIAステーション情報一覧を更新
    protected static void UpdatePiaStationInfoList(WiiUNexPlugin.WUPP_SESSION_UPDATEDATA newData)
    {
        // An out-of-range index is logged and the whole update dropped, leaving the list
        // unchanged: with a 4-slot buffer, an index of 4 or -1 is ignored.
        if (newData.stationData.index < 0 || s_PiaStationBuffer.Length <= newData.stationData.index)
        {
            WUNC_LOG("WUNA_Core:: s_PiaStationBuffer.Length : " + s_PiaStationBuffer.Length + "  < newData.stationData.index: " + newData.stationData.index + "!");
            return;
        }

        //考えられる様式に合わせてデータを変換
        for (int i = 0; i < newData.type.Count; ++i)
        {
            // A fresh empty marker for each event, used only by EVENT_LEAVE.
            WiiUNexPlugin.WUPP_STATION_DATA dummyData = new WiiUNexPlugin.WUPP_STATION_DATA();
            dummyData.sId = 0xFFFFFFFFFFFFFFFD;
            dummyData.pId = 0;
            dummyData.index = -1;
            dummyData.name = string.Empty;
            dummyData.language = 0;

            // All events in newData.type apply to the same slot, so the last matching one wins:
            // [EVENT_JOIN, EVENT_LEAVE] leaves the slot empty. Event types without a case leave
            // the slot as it was.
            switch (newData.type[i])
            {
                case WiiUNexPlugin.SessionEventType.EVENT_JOIN:
                    {
                        // The stored data passed the bounds check, so its index is at least 0 and
                        // the slot will appear in s_PiaStationList.
                        s_PiaStationBuffer[newData.stationData.index] = newData.stationData;
                        break;
                    }
                case WiiUNexPlugin.SessionEventType.EVENT_LEAVE:
                    {
                        s_PiaStationBuffer[newData.stationData.index] = dummyData;
                        break;
                    }
                case WiiUNexPlugin.SessionEventType.EVENT_JOINT_SESSION_HOST_CHANGED:
                    {
                        s_PiaStationBuffer[newData.stationData.index] = newData.stationData;
                        break;
                    }
                case WiiUNexPlugin.SessionEventType.EVENT_HOST_MIGRATION_FAILED:
                    {
                        s_PiaStationBuffer[newData.stationData.index] = newData.stationData;
                        break;
                    }
                case WiiUNexPlugin.SessionEventType.EVENT_SESSION_MIGRATION_FAILED:
                    {
                        s_PiaStationBuffer[newData.stationData.index] = newData.stationData;
                        break;
                    }
                case WiiUNexPlugin.SessionEventType.EVENT_SET_SESSION_SYSTEM_PASSWORD:
                    {
                        s_PiaStationBuffer[newData.stationData.index] = newData.stationData;
                        break;
                    }
                case WiiUNexPlugin.SessionEventType.EVENT_CLEAR_SESSION_SYSTEM_PASSWORD:
                    {
                        s_PiaStationBuffer[newData.stationData.index] = newData.stationData;
                        break;
                    }
            }
        }

        // Rebuilt from scratch after every update, in slot order, keeping slots whose index is at
        // least 0.
        s_PiaStationList.Clear();
        for (int i = 0; i < s_PiaStationBuffer.Length; ++i)
        {
            if (s_PiaStationBuffer[i].index >= 0)
            {
                s_PiaStationList.Add(s_PiaStationBuffer[i]);
            }
        }
    }

    /// <summary>
    /// First link of the teardown chain: it records the logout result and, unless depth was
    /// NGSLOGOUT, starts the Pia session finalize. A failed logout is logged and still passed on,
    /// so the later stages run.
    /// </summary>
    private void CoreNGSLogoutCallBack(bool ret, ASYNCRESULT asyncResult)
    {
        if (!ret) WUNC_LOG("WUNC_Core::CoreNGSLogoutCallBack::netErrCode " + asyncResult.netErrCode + " : returnCode " + asyncResult.returnCode);

        if (!CheckAllEndDepth(ret, asyncResult, FINALIZE_DEPTH.NGSLOGOUT))
        {
            WUNC_LOG("CheckAllEndDepth( ret, asyncResult, FINALIZE_DEPTH.NGSLOGOUT )");
            return;
        }

        PIASESSION_UNINIT_ARG sesArg = new PIASESSION_UNINIT_ARG();
        sesArg.callback = new PiaSessionUninitCB(CorePiaUninitSessionCallBack);

        UninitPiaSessionAsync(sesArg);
    }

    /// <summary>
    /// Each link records its own stage and starts the next one. The order is session, sync, clone,
    /// transport, inet, NEX and Pia common, the same as FINALIZE_DEPTH.
    /// </summary>
    private void CorePiaUninitSessionCallBack(bool ret, ASYNCRESULT asyncResult)
    {
        WUNC_LOG("WUNC:: CorePiaUninitSessionCallBack");

        if (!ret) WUNC_LOG("WUNC_Core::CorePiaUninitSessionCallBack::netErrCode " + asyncResult.netErrCode + " : returnCode " + asyncResult.returnCode);

        if (!CheckAllEndDepth(ret, asyncResult, FINALIZE_DEPTH.PIASESSION))
        {
            WUNC_LOG("CheckAllEndDepth( ret, asyncResult, FINALIZE_DEPTH.PIASESSION )");
            return;
        }
        PIASYNC_UNINIT_ARG syncArg = new PIASYNC_UNINIT_ARG();
        syncArg.callback = new PiaSyncUninitCB(CorePiaUninitSyncCallBack);

        UninitPiaSyncAsync(syncArg);

    }

    private void CorePiaUninitSyncCallBack(bool ret, ASYNCRESULT asyncResult)
    {
        WUNC_LOG("WUNC:: CorePiaUninitSyncCallBack");

        if (!ret) WUNC_LOG("WUNC_Core::CorePiaUninitSyncCallBack::netErrCode " + asyncResult.netErrCode + " : returnCode " + asyncResult.returnCode);

        if (!CheckAllEndDepth(ret, asyncResult, FINALIZE_DEPTH.PIASYNC))
        {
            WUNC_LOG("CheckAllEndDepth( ret, asyncResult, FINALIZE_DEPTH.PIASYNC )");
            return;
        }

        PIACLONE_UNINIT_ARG cloneArg = new PIACLONE_UNINIT_ARG();
        cloneArg.callback = new PiaCloneUninitCB(CorePiaUninitCloneCallBack);

        UninitPiaCloneAsync(cloneArg);
    }

    private void CorePiaUninitCloneCallBack(bool ret, ASYNCRESULT asyncResult)
    {
        WUNC_LOG("WUNC:: CorePiaUninitCloneCallBack");

        if (!ret) WUNC_LOG("WUNC_Core::CorePiaUninitCloneCallBack::netErrCode " + asyncResult.netErrCode + " : returnCode " + asyncResult.returnCode);

        if (!CheckAllEndDepth(ret, asyncResult, FINALIZE_DEPTH.PIACLONE))
        {
            WUNC_LOG("CheckAllEndDepth( ret, asyncResult, FINALIZE_DEPTH.PIACLONE )");
            return;
        }

        PIATRANSPORT_UNINIT_ARG transportArg = new PIATRANSPORT_UNINIT_ARG();
        transportArg.callback = new PiaTransportUninitCB(CorePiaUninitTransportCallBack);

        UninitPiaTransportAsync(transportArg);
    }

    private void CorePiaUninitTransportCallBack(bool ret, ASYNCRESULT asyncResult)
    {
        WUNC_LOG("WUNC:: CorePiaUninitTransportCallBack");

        if (!ret) WUNC_LOG("WUNC_Core::CorePiaUninitTransportCallBack::netErrCode " + asyncResult.netErrCode + " : returnCode " + asyncResult.returnCode);

        if (!CheckAllEndDepth(ret, asyncResult, FINALIZE_DEPTH.PIATRANSPORT))
        {
            WUNC_LOG("CheckAllEndDepth( ret, asyncResult, FINALIZE_DEPTH.PIATRANSPORT )");
            return;
        }

        PIAINET_UNINIT_ARG inetArg = new PIAINET_UNINIT_ARG();
        inetArg.callback = new PiaInetUninitCB(CorePiaUninitInetCallBack);

        UninitPiaInetAsync(inetArg);
    }

    /// <summary>
    /// After inet, NEX is finalized with the library set recorded at init.
    /// </summary>
    private void CorePiaUninitInetCallBack(bool ret, ASYNCRESULT asyncResult)
    {
        if (!ret) WUNC_LOG("WUNC_Core::CorePiaUninitInetCallBack::netErrCode " + asyncResult.netErrCode + " : returnCode " + asyncResult.returnCode);

        if (!CheckAllEndDepth(ret, asyncResult, FINALIZE_DEPTH.PIAINET)) return;

        NEXEND_ARG nexArg = new NEXEND_ARG();
        nexArg.uselib = s_NexInitParam.uselib;
        nexArg.callback = new NexEndCB(CoreNexEndCallBack);

        NexEndAsync(nexArg);
    }

    /// <summary>
    /// Pia common comes after NEX, and its result in CoreAsyncCallback ends the NEX thread.
    /// </summary>
    private void CoreNexEndCallBack(bool ret, ASYNCRESULT asyncResult)
    {
        if (!ret) WUNC_LOG("WUNC_Core::CoreNexEndCallBack::netErrCode " + asyncResult.netErrCode + " : returnCode " + asyncResult.returnCode);

        if (!CheckAllEndDepth(ret, asyncResult, FINALIZE_DEPTH.NEX)) return;

        PIACOMMON_UNINIT_ARG comArg = new PIACOMMON_UNINIT_ARG();
        comArg.callback = new PiaCommonUninitCB(CorePiaCommonEndCallBack);

        UninitPiaCommonAsync(comArg);
    }

    /// <summary>
    /// Last link. PIACOMMON equals ALL, the largest depth, so for any declared depth the check
    /// reports the end here and nothing further starts.
    /// </summary>
    private void CorePiaCommonEndCallBack(bool ret, ASYNCRESULT asyncResult)
    {
        if (!ret) WUNC_LOG("WUNC_Core::CorePiaCommonEndCallBack::netErrCode " + asyncResult.netErrCode + " : returnCode " + asyncResult.returnCode);

        if (!CheckAllEndDepth(ret, asyncResult, FINALIZE_DEPTH.PIACOMMON)) return;
    }

    /// <summary>
    /// Returns true when the chain should go on. Once finDepth has reached the requested depth, it
    /// hands the collected results to the callback and returns false.
    /// </summary>
    private bool CheckAllEndDepth(bool ret, ASYNCRESULT asyncResult, FINALIZE_DEPTH finDepth)
    {
        // The entry is normally gone already, because CoreAsyncCallback removes it before calling
        // the stage callback; this removes one still listed under the same id.
        CORE_ARG ret_arg = s_CoreArgList.Find(
                     delegate (CORE_ARG item)
                     {
                         return item.asyncId == asyncResult.asyncId;
                     }
                 );
        if (ret_arg != null)
        {
            s_CoreArgList.Remove(ret_arg);
        }

        // Each stage writes its own slot: PIASYNC, value 2, fills index 2 of all three arrays.
        s_UninitAllAsyncArg.rets[(int)finDepth] = ret;
        s_UninitAllAsyncArg.netErrCodes[(int)finDepth] = asyncResult.netErrCode;
        s_UninitAllAsyncArg.returnCodes[(int)finDepth] = asyncResult.returnCode;

        // With depth PIACLONE (3), logout, session and sync return true and the chain goes on.
        // Clone reaches 3, fires the callback and stops, so transport, inet, NEX and Pia common
        // stay initialized.
        if (s_UninitAllAsyncArg.depth <= finDepth)
        {
            if ( s_UninitAllAsyncArg.callback != null )
            {
                // The first argument is always false; the per-stage outcomes are in rets,
                // netErrCodes and returnCodes.
                s_UninitAllAsyncArg.callback(false, s_UninitAllAsyncArg.rets, s_UninitAllAsyncArg.netErrCodes, s_UninitAllAsyncArg.returnCodes);
            }

            // The teardown is over at its depth, with or without a callback, so the next one may start.
            s_UninitAllAsyncArg.asyncNow = false;



            return false;
        }

        return true;
    }

    /// -------非同期処理---------
    /// -------アセットでのコールバック----
    private void CoreAsyncCallback(WiiUNexPlugin.WUNP_ASYNCRESULT result)
    {
        // A result with no pending entry under its asyncId is ignored.
        CORE_ARG ret_arg = s_CoreArgList.Find(
                     delegate (CORE_ARG item)
                     {
                         return item.asyncId == result.asyncId;
                     }
                 );
        if (ret_arg != null)
        {
            // Removed before the caller's callback runs, so a callback that starts a new request,
            // as the teardown chain does, cannot find this entry again.
            s_CoreArgList.Remove(ret_arg);

            ASYNCRESULT assetResult = new ASYNCRESULT(result);

            bool assetRet = IsAsyncSuccess(assetResult);

            // Dispatch follows the asyncNum in the plugin's result, and each case casts the
            // pending entry to its argument type; an entry of another type throws
            // InvalidCastException.
            switch (result.asyncNum)
            {
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_INITIALIZENEX:
                    {
                        if (((NEXINIT_ARG)ret_arg).callback != null)
                        {
                            ((NEXINIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_FINALIZENEX:
                    {
                        if (((NEXEND_ARG)ret_arg).callback != null)
                        {
                            ((NEXEND_ARG)ret_arg).callback(assetRet, assetResult);
                        }
                        // With Pia in use, the NEX thread outlives NEX itself and is stopped by
                        // the Pia common finalize instead.
                        if (!s_PiaInitParam.useFlag)
                        {
                            WiiUNexPlugin.EndNexThread();
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_NGSLOGIN:
                    {
                        if (((LOGIN_ARG)ret_arg).callback != null)
                        {
                            // The pid is read only when a callback is set, so a login without one
                            // leaves s_Pid at 0.
                            WiiUNexPlugin.NGSLoginResult(ref result, ref s_Pid);
                            ((LOGIN_ARG)ret_arg).callback(assetRet, assetResult, s_Pid);
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_ACQUIRENEXUNIQUEID:
                    {
                        if (((GETUID_ARG)ret_arg).callback != null)
                        {
                            WiiUNexPlugin.GetNexUniqueIDResult(ref result, ref s_Uid);
                            ((GETUID_ARG)ret_arg).callback(assetRet, assetResult, s_Uid);
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_NGSLOGOUT:
                    {
                        if (((LOGOUT_ARG)ret_arg).callback != null)
                        {
                            ((LOGOUT_ARG)ret_arg).callback(assetRet, assetResult);
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_COMMON_INITIALIZE:
                    {
                        if (((PIACOMMON_INIT_ARG)ret_arg).callback != null)
                        {
                            ((PIACOMMON_INIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }

                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_COMMON_FINALIZE:
                    {
                        if (((PIACOMMON_UNINIT_ARG)ret_arg).callback != null)
                        {
                            ((PIACOMMON_UNINIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }

                        // Runs whether or not the finalize succeeded.
                        WiiUNexPlugin.EndNexThread();
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_INET_INITIALIZE:
                    {
                        if (((PIAINET_INIT_ARG)ret_arg).callback != null)
                        {
                            ((PIAINET_INIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }

                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_INET_FINALIZE:
                    {
                        if (((PIAINET_UNINIT_ARG)ret_arg).callback != null)
                        {
                            ((PIAINET_UNINIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }

                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_TRANSPORT_INITIALIZE:
                    {
                        if (((PIATRANSPORT_INIT_ARG)ret_arg).callback != null)
                        {
                            ((PIATRANSPORT_INIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }

                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_TRANSPORT_FINALIZE:
                    {
                        if (((PIATRANSPORT_UNINIT_ARG)ret_arg).callback != null)
                        {
                            ((PIATRANSPORT_UNINIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }

                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_INITIALIZE:
                    {
                        if (((PIASESSION_INIT_ARG)ret_arg).callback != null)
                        {
                            ((PIASESSION_INIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_FINALIZE:
                    {
                        if (((PIASESSION_UNINIT_ARG)ret_arg).callback != null)
                        {
                            ((PIASESSION_UNINIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }

                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_INITIALIZE:
                    {
                        if (((PIASYNC_INIT_ARG)ret_arg).callback != null)
                        {
                            ((PIASYNC_INIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_FINALIZE:
                    {
                        if (((PIASYNC_UNINIT_ARG)ret_arg).callback != null)
                        {
                            ((PIASYNC_UNINIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }

                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_CLONE_INITIALIZE:
                    {
                        if (((PIACLONE_INIT_ARG)ret_arg).callback != null)
                        {
                            ((PIACLONE_INIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_CLONE_FINALIZE:
                    {
                        if (((PIACLONE_UNINIT_ARG)ret_arg).callback != null)
                        {
                            ((PIACLONE_UNINIT_ARG)ret_arg).callback(assetRet, assetResult);
                        }

                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_TESTCONNECTIVITY:
                    {
                        if (((TEST_CONNECTIVITY_ARG)ret_arg).callback != null)
                        {
                            bool connect = false;
                            // The connectivity flag is read even on failure, unlike the server
                            // time and cache queries below, which fill their value only when
                            // assetRet is true.
                            WiiUNexPlugin.TestConnectivityResult(ref result, ref connect);

                            ((TEST_CONNECTIVITY_ARG)ret_arg).callback(assetRet, assetResult, connect);
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETGAMESERVERTIME:
                    {
                        if (((GET_SERVERTIME_ARG)ret_arg).callback != null)
                        {
                            WiiUNexPlugin.WUNP_DATETIME wunp_result = new WiiUNexPlugin.WUNP_DATETIME();

                            if (assetRet)
                            {
                                WiiUNexPlugin.GetGameServerTimeResult(ref result, ref wunp_result);
                            }

                            ((GET_SERVERTIME_ARG)ret_arg).callback(assetRet, assetResult, wunp_result);
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_ENABLELOGINDATACACHE:
                    {
                        if (((ENABLE_LOGINCACHE_ARG)ret_arg).callback != null)
                        {
                            ((ENABLE_LOGINCACHE_ARG)ret_arg).callback(assetRet, assetResult);
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_DISABLELOGINDATACACHE:
                    {
                        if (((DISABLE_LOGINCACHE_ARG)ret_arg).callback != null)
                        {
                            ((DISABLE_LOGINCACHE_ARG)ret_arg).callback(assetRet, assetResult);
                        }
                        break;
                    }
                case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_ISABLELOGINDATACACHE:
                    {
                        if (((IS_ABLE_LOGINCACHE_ARG)ret_arg).callback != null)
                        {
                            bool tf = false;
                            if (assetRet)
                            {
                                WiiUNexPlugin.IsAbleLoginDataCacheResult(ref result, ref tf);
                            }

                            ((IS_ABLE_LOGINCACHE_ARG)ret_arg).callback(assetRet, assetResult, tf);
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Callback for every init stage started through CoreBefore. CoreAsyncCallback has already
    /// removed the stage's own entry, so the Find below reaches the caller's coreArg, which
    /// CoreBefore listed under the same asyncId.
    /// </summary>
    private void CoreNexInitCB(bool ret, ASYNCRESULT asyncResult)
    {
        m_NetErrCode = asyncResult.netErrCode;
        m_ReturnCode = asyncResult.returnCode;

        AsyncResultLog("Core:: NexInit Async End", ret, asyncResult);

        CORE_ARG ret_arg = s_CoreArgList.Find(
                     delegate (CORE_ARG item)
                     {
                         return item.asyncId == asyncResult.asyncId;
                     }
                 );
        if (ret_arg != null)
        {
            s_CoreArgList.Remove(ret_arg);

            innerCoreCallback(ret, null, asyncResult, ret_arg, CALLBACK_CASE.INIT);
        }
    }

    /// <summary>
    /// Login stage callback for CoreBefore. It reports INIT like the other stages; then, if the
    /// prefab enabled the login cache and login succeeded, it starts EnableLoginDataCacheAsync,
    /// whose result is only logged.
    /// </summary>
    private void CoreLoginCB(bool ret, ASYNCRESULT asyncResult, uint pid)
    {
        m_NetErrCode = asyncResult.netErrCode;
        m_ReturnCode = asyncResult.returnCode;

        AsyncResultLog("Core:: Login Async End", ret, asyncResult);

        WUNC_LOG("WUNC:: PID             : {0}", pid);

        CORE_ARG core_arg = s_CoreArgList.Find(
                     delegate (CORE_ARG item)
                     {
                         return item.asyncId == asyncResult.asyncId;
                     }
                 );
        if (core_arg != null)
        {
            s_CoreArgList.Remove(core_arg);

            innerCoreCallback( ret, null, asyncResult, core_arg, CALLBACK_CASE.INIT );

            if (s_NexInitParam.loginCacheEnable)
            {
                if (ret)
                {
                    //ログインキャッシュ機能を有効にする

                    WUNC_LOG("WUNC::EnableLoginDataCacheAsync Start");
                    ENABLE_LOGINCACHE_ARG cacheArg = new ENABLE_LOGINCACHE_ARG();

                    cacheArg.callback = new EnableLoginDataCacheCB(CoreEnableCacheCB);
                    EnableLoginDataCacheAsync(cacheArg);
                }
            }
        }
    }

    private void CoreEnableCacheCB(bool ret, ASYNCRESULT asyncResult)
    {
        AsyncResultLog("Core::EnableLoginCache Async End", ret, asyncResult);
    }

    /// <summary>
    /// Result of CoreGetUID; reports the UNIQUEID case to the subclass with the coreArg listed
    /// under the uid request's asyncId.
    /// </summary>
    private void CoreGetUIDCB(bool ret, ASYNCRESULT asyncResult, ulong uid)
    {
        m_NetErrCode = asyncResult.netErrCode;
        m_ReturnCode = asyncResult.returnCode;

        AsyncResultLog("Core:: GetUID Async End", ret, asyncResult);

        WUNC_LOG("WUNC:: UID             : {0}", uid);

        CORE_ARG ret_arg = s_CoreArgList.Find(
                     delegate (CORE_ARG item)
                     {
                         return item.asyncId == asyncResult.asyncId;
                     }
                 );
        if (ret_arg != null)
        {
            s_CoreArgList.Remove(ret_arg);
            innerCoreCallback( ret, null, asyncResult, ret_arg, CALLBACK_CASE.UNIQUEID );
        }
    }

    /// <summary>
    /// Registered by CoreAfter for requests a subclass starts itself; passes both the raw plugin
    /// result and its managed copy to innerCoreCallback.
    /// </summary>
    private void CorePluginCB(WiiUNexPlugin.WUNP_ASYNCRESULT result)
    {
        m_NetErrCode = result.netErrCode;
        m_ReturnCode = result.returnCode;

        CORE_ARG ret_arg = s_CoreArgList.Find(
                     delegate (CORE_ARG item)
                     {
                         return item.asyncId == result.asyncId;
                     }
                 );
        if (ret_arg != null)
        {
            s_CoreArgList.Remove(ret_arg);

            ASYNCRESULT assetResult = new ASYNCRESULT(result);

            innerCoreCallback(IsAsyncSuccess(assetResult), result, assetResult, ret_arg, CALLBACK_CASE.PLUGIN);
        }
    }

    /// <summary>
    /// Subclass hook with an empty base body. Each CoreBefore call starts at most one stage, so
    /// full init and login take one call per INIT callback until CoreBefore returns INVALID.
    /// callbackCase tells which path delivered the result.
    /// </summary>
    protected virtual void innerCoreCallback(bool ret, WiiUNexPlugin.WUNP_ASYNCRESULT pluginResult, ASYNCRESULT assetResult, CORE_ARG coreArg, CALLBACK_CASE callbackCase)
    {
    }

    /// <summary>
    /// Success needs all three conditions: netErrCode 0, and neither returnCode nor errorCode with
    /// the top bit set. Example: netErrCode 0, returnCode 0x10 and errorCode 0 succeeds, while
    /// returnCode -1 fails.
    /// </summary>
    protected bool IsAsyncSuccess(ASYNCRESULT result)
    {
        bool ret = true;
        if (result.netErrCode != 0 || !QSUCCEEDED(result.returnCode) || !QSUCCEEDED(result.errorCode))
        {
            ret = false;

            WUNC_LOG("WUNC:: *** NetworkErrorCode:{0}", result.netErrCode);
            WUNC_LOG("WUNC:: *** ReturnCode      :0x{0:x}", result.returnCode);
        }

        return ret;
    }

    private bool QSUCCEEDED(int returncode)
    {
        // 0x80000000 is a uint literal, so the int and the uint are both widened to long and the
        // int is sign-extended: any negative returncode has the bit set and fails.
        if ((returncode & 0x80000000) == 0)
        {
            return true;
        }
        return false;
    }

    private bool QSUCCEEDED(uint returncode)
    {
        if ((returncode & QRESULT_ERROR_BIT) == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a failure result with every code 0 and asyncId 0. IsAsyncSuccess would accept these
    /// codes, so the false that callers pass beside it is the only failure signal.
    /// </summary>
    private ASYNCRESULT ErrResult(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM asyncNum)
    {
        return new ASYNCRESULT(0, 0, 0, 0, asyncNum);
    }

    private ASYNCRESULT ErrResult(uint sync_id, WiiUNexPlugin.WUNP_ASYNCRESULT_NUM asyncNum)
    {
        return new ASYNCRESULT(sync_id, 0, 0, 0, asyncNum);
    }

    /// <summary>
    /// Starts the next missing init stage for a subclass request and parks coreArg under that
    /// stage's asyncId, or reports ERROR at once. INVALID means everything is already initialized
    /// and logged in; coreArg is then neither listed nor called back.
    /// </summary>
    protected ASYNCSTATE CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM asyncNum, CORE_ARG coreArg)
    {
        uint asyncId = 0;
        coreArg.asyncNum = asyncNum;
        // Every init stage reports through CoreNexInitCB; only login uses CoreLoginCB, which
        // carries the pid.
        ASYNCSTATE asyncState = InitializeNexsInf(coreArg.asyncNum, ref asyncId
            , CoreNexInitCB   //CB_Pia_CommonInit
            , CoreNexInitCB   //CB_Nex_Init
            , CoreNexInitCB   //CB_Pia_InetInit
            , CoreNexInitCB   //CB_Pia_TransportInit
            , CoreNexInitCB   //CB_Pia_SyncInit
            , CoreNexInitCB   //CB_Pia_CloneInit
            , CoreNexInitCB   //CB_Pia_SessionInit
            , CoreLoginCB
            );

        switch (asyncState)
        {
            case ASYNCSTATE.INIT_PIACOMMON_START:
            case ASYNCSTATE.INIT_NEX_START:
            case ASYNCSTATE.INIT_PIAINET_START:
            case ASYNCSTATE.INIT_PIASESSION_START:
            case ASYNCSTATE.INIT_PIATRANSPORT_START:
            case ASYNCSTATE.INIT_PIASYNC_START:
            case ASYNCSTATE.INIT_PIACLONE_START:
            case ASYNCSTATE.NGS_LOGIN_START:
                {
                    coreArg.asyncId = asyncId;
                    // Must come after the stage listed its own arg under the same asyncId inside
                    // InitializeNexsInf. List.Find returns the first match, so CoreAsyncCallback
                    // takes the stage arg and CoreNexInitCB then finds this one. In the reverse
                    // order, CoreAsyncCallback would cast coreArg to the stage's argument type.
                    s_CoreArgList.Add(coreArg);
                    break;
                }
            case ASYNCSTATE.INIT_PIACOMMON_ERROR:
            case ASYNCSTATE.INIT_NEX_ERROR:
            case ASYNCSTATE.INIT_PIAINET_ERROR:
            case ASYNCSTATE.INIT_PIASESSION_ERROR:
            case ASYNCSTATE.INIT_PIATRANSPORT_ERROR:
            case ASYNCSTATE.INIT_PIASYNC_ERROR:
            case ASYNCSTATE.INIT_PIACLONE_ERROR:
            case ASYNCSTATE.NGS_LOGIN_ERROR:
                {
                    // The stage's own callback has already run with a zeroed result; this call
                    // also tells the subclass, through innerCoreCallback.
                    CoreErrorCB(coreArg);
                    break;
                }
        }
        return asyncState;
    }

    /// <summary>
    /// Checks the stages in order and starts the first one not yet done, writing its asyncId into
    /// async_id: Pia common (Pia only), NEX, then Pia inet, transport, sync, clone and session,
    /// then login. Example: with Pia on and only common and NEX ready, inet starts and
    /// INIT_PIAINET_START is returned.
    /// </summary>
    private ASYNCSTATE InitializeNexsInf(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM async_num, ref uint async_id
        , PiaCommonInitCB commonInitCB, NexInitCB nexInitCB, PiaInetInitCB inetInitCB
        , PiaTransportInitCB transportInitCB, PiaSyncInitCB syncInitCB, PiaCloneInitCB cloneInitCB
        , PiaSessionInitCB sessionInitCB, NGSLoginCB loginCB)
    {
        //piaを使用する場合
        if (s_PiaInitParam.useFlag)
        {
            if (!WiiUNexPlugin.IsCommonInitialized())
            {
                PIACOMMON_INIT_ARG arg = new PIACOMMON_INIT_ARG();
                // Pia common is given the NEX thread settings because its init starts the NEX
                // thread.
                arg.memSize = s_NexInitParam.memSize;
                arg.reserveMemSize = s_NexInitParam.reserveMemSize;
                arg.nexThreadInterval = s_NexInitParam.nexThreadInterval;
                arg.piaMemSize = s_PiaInitParam.memSize;
                arg.asyncNum = async_num;
                arg.callback = commonInitCB;
                if (InitPiaCommonAsyncInf(arg) == ASYNCSTATE.INIT_PIACOMMON_START)
                {
                    async_id = arg.asyncId;
                    return ASYNCSTATE.INIT_PIACOMMON_START;
                }
                else
                {
                    return ASYNCSTATE.INIT_PIACOMMON_ERROR;
                }
            }
        }

        if (!WiiUNexPlugin.IsInitializedNex())
        {
            NEXINIT_ARG arg = new NEXINIT_ARG();
            arg.uselib = s_NexInitParam.uselib;
            arg.memSize = s_NexInitParam.memSize;
            arg.reserveMemSize = s_NexInitParam.reserveMemSize;
            arg.nexThreadInterval = s_NexInitParam.nexThreadInterval;
            arg.nexSubThreadInterval = s_NexInitParam.nexSubThreadInterval;
            arg.asyncNum = async_num;
            arg.callback = nexInitCB;
            if (NexInitAsyncInf(arg) == ASYNCSTATE.INIT_NEX_START)
            {
                async_id = arg.asyncId;
                return ASYNCSTATE.INIT_NEX_START;
            }
            else
            {
                return ASYNCSTATE.INIT_NEX_ERROR;
            }
        }
        //piaを使用する場合
        if (s_PiaInitParam.useFlag)
        {
            if (!WiiUNexPlugin.IsInetInitialized())
            {
                PIAINET_INIT_ARG arg = new PIAINET_INIT_ARG();
                arg.mtuSize = s_PiaInitParam.mtuSize;
                arg.asyncNum = async_num;
                arg.callback = inetInitCB;
                if (InitPiaInetAsyncInf(arg) == ASYNCSTATE.INIT_PIAINET_START)
                {
                    async_id = arg.asyncId;
                    return ASYNCSTATE.INIT_PIAINET_START;
                }
                else
                {
                    return ASYNCSTATE.INIT_PIAINET_ERROR;
                }
            }
            if (!WiiUNexPlugin.Transport_IsInitialized())
            {
                PIATRANSPORT_INIT_ARG arg = new PIATRANSPORT_INIT_ARG();
                // The stage arguments take their settings from s_PiaInitParam, so they reflect the
                // prefab as of the last Awake.
                arg.transportSetting = s_PiaInitParam.transportSetting;
                arg.transportProtocol = s_PiaInitParam.transportProtocol;
                arg.asyncNum = async_num;
                arg.callback = transportInitCB;
                if (InitPiaTransportAsyncInf(arg) == ASYNCSTATE.INIT_PIATRANSPORT_START)
                {
                    async_id = arg.asyncId;
                    return ASYNCSTATE.INIT_PIATRANSPORT_START;
                }
                else
                {
                    return ASYNCSTATE.INIT_PIATRANSPORT_ERROR;
                }
            }
            if (!WiiUNexPlugin.Sync_IsInitialized())
            {
                PIASYNC_INIT_ARG arg = new PIASYNC_INIT_ARG();
                arg.syncSetting = s_PiaInitParam.syncSetting;
                arg.asyncNum = async_num;
                arg.callback = new PiaSyncInitCB(syncInitCB);
                if (InitPiaSyncAsyncInf(arg) == ASYNCSTATE.INIT_PIASYNC_START)
                {
                    async_id = arg.asyncId;
                    return ASYNCSTATE.INIT_PIASYNC_START;
                }
                else
                {
                    return ASYNCSTATE.INIT_PIASYNC_ERROR;
                }
            }
            if (!WiiUNexPlugin.Clone_IsInitialized())
            {
                PIACLONE_INIT_ARG arg = new PIACLONE_INIT_ARG();
                arg.cloneSetting = s_PiaInitParam.cloneSetting;
                arg.asyncNum = async_num;
                arg.callback = new PiaCloneInitCB(cloneInitCB);
                if (InitPiaCloneAsyncInf(arg) == ASYNCSTATE.INIT_PIACLONE_START)
                {
                    async_id = arg.asyncId;
                    return ASYNCSTATE.INIT_PIACLONE_START;
                }
                else
                {
                    return ASYNCSTATE.INIT_PIACLONE_ERROR;
                }
            }
            if (!WiiUNexPlugin.Session_IsInitialized())
            {
                PIASESSION_INIT_ARG arg = new PIASESSION_INIT_ARG();
                arg.sessionSetting = s_PiaInitParam.sessionSetting;
                arg.asyncNum = async_num;
                arg.callback = sessionInitCB;
                if (InitPiaSessionAsyncInf(arg) == ASYNCSTATE.INIT_PIASESSION_START)
                {
                    async_id = arg.asyncId;
                    return ASYNCSTATE.INIT_PIASESSION_START;
                }
                else
                {
                    return ASYNCSTATE.INIT_PIASESSION_ERROR;
                }
            }
        }
        // Login comes last, after every enabled stage reports initialized.
        if (!WiiUNexPlugin.IsNGSLogined())
        {
            LOGIN_ARG arg = new LOGIN_ARG();
            arg.ngsInfo = s_NexInitParam.ngsInfo;
            arg.asyncNum = async_num;
            arg.callback = loginCB;
            if (LoginAsyncInf(arg) == ASYNCSTATE.NGS_LOGIN_START)
            {
                async_id = arg.asyncId;
                return ASYNCSTATE.NGS_LOGIN_START;
            }
            else
            {
                return ASYNCSTATE.NGS_LOGIN_ERROR;
            }
        }
        // INVALID here means nothing needed starting; it is not an error.
        return ASYNCSTATE.INVALID;
    }

    /// <summary>
    /// Works like CoreBefore, but for the unique ID: coreArg goes into s_CoreArgList after the uid
    /// request's own entry under the same asyncId, and CoreGetUIDCB later finds it.
    /// </summary>
    protected ASYNCSTATE CoreGetUID(CORE_ARG coreArg)
    {
        GETUID_ARG guiArg = new GETUID_ARG();
        guiArg.asyncNum = coreArg.asyncNum;
        guiArg.callback = new GetUIDCB(CoreGetUIDCB);
        ASYNCSTATE asyncState = GetUniqueIDAsyncInf(guiArg);
        if (asyncState == ASYNCSTATE.GET_UID_START)
        {
            coreArg.asyncId = guiArg.asyncId;
            s_CoreArgList.Add(coreArg);
        }
        else
        {
            CoreErrorCB(coreArg);
        }
        return asyncState;
    }

    /// <summary>
    /// For subclass requests issued straight to the plugin. coreArg.asyncId must already hold the
    /// id the plugin returned, and ret is the plugin call's own result.
    /// </summary>
    protected ASYNCSTATE CoreAfter(bool ret, CORE_ARG coreArg)
    {
        // Check is it Plugin call success or not?
        if (ret)
        {
            coreArg.coreCallback = new WiiUNexPlugin.NexAsyncCB(CorePluginCB);
            WiiUNexPlugin.AddNexResultCallback(coreArg.asyncId, coreArg.coreCallback);
            s_CoreArgList.Add(coreArg);
        }
        else
        {
            CoreErrorCB(coreArg);
            return ASYNCSTATE.PLUGINCALL_ERROR;
        }
        return ASYNCSTATE.PLUGINCALL_SUCCESS;
    }

    /// <summary>
    /// Reports a start failure to the subclass synchronously, with zeroed codes but the arg's own
    /// asyncId and asyncNum.
    /// </summary>
    protected void CoreErrorCB(CORE_ARG coreArg)
    {
        ASYNCRESULT assetResult = ErrResult(coreArg.asyncId, coreArg.asyncNum);
        innerCoreCallback(false, null, assetResult, coreArg, CALLBACK_CASE.ERROR);
    }

    //APP_GUIDELINEカウント関数
    //指定数以上のアクセス禁止機能
    private static bool GuidelineSafeCore(GUIDELINE_FACADE type)
    {
        bool result = false;

        // The new entry goes to index 0, so the list stays ordered newest first.
        GUIDELINE_ACCESS_FREQUENCY dat = new GUIDELINE_ACCESS_FREQUENCY();
        dat.type = (int)type;
        dat.time = UnityEngine.Time.realtimeSinceStartup;
        s_SafeGuidelineCoreList.Insert(0, dat);

        // Cuts the list at the first entry more than 60 seconds older than the newest. With times
        // 130, 100, 71 and 69, the differences are 0, 30, 59 and 61, so 69 and everything after it
        // are removed.
        for (int i = 0; i < s_SafeGuidelineCoreList.Count; ++i)
        {
            GUIDELINE_ACCESS_FREQUENCY head = s_SafeGuidelineCoreList[0];
            if ((head.time - s_SafeGuidelineCoreList[i].time) > 60.0f)
            {
                s_SafeGuidelineCoreList.RemoveRange(i, s_SafeGuidelineCoreList.Count - i);
                break;
            }
        }

        int countApplicationGuideline = 0;
        // Counts only entries of the same type, though the window holds entries of all types.
        for (int i = 0; i < s_SafeGuidelineCoreList.Count; ++i)
        {
            if (s_SafeGuidelineCoreList[i].type == (int)type) ++countApplicationGuideline;
        }

        // More than 10 means the 11th call of one type within 60 seconds returns true; the callers
        // in this class ignore that result.
        if (countApplicationGuideline > 10)
        {
            result = true;
            switch (type)
            {
                case GUIDELINE_FACADE.TEST_CONNECTIVITY:
                    {
                        WUNC_LOG("TEST_CONNECTIVITY");
                        break;
                    }
                case GUIDELINE_FACADE.ACQUIRE_NEX_UNIQUEID:
                    {
                        WUNC_LOG("ACQUIRE_NEX_UNIQUEID");
                        break;
                    }
            }
        }

        return result;
    }

    /// <summary>
    /// Both overloads have empty bodies, so log calls write nothing, though their arguments,
    /// including string concatenations, are still evaluated.
    /// </summary>
    protected static void WUNC_LOG(string format, params object[] arg)
    {
    }

    protected static void WUNC_LOG(string str)
    {
    }

    protected static void AsyncResultLog(string msg, bool ret, ASYNCRESULT asyncResult)
    {
        WUNC_LOG("WUNC:: " + msg);
        WUNC_LOG("WUNC:: ret             :" + ret);
        WUNC_LOG("WUNC:: Async Num       :" + asyncResult.asyncNum);
        WUNC_LOG("WUNC:: NetworkErrorCode:{0}", asyncResult.netErrCode);
        WUNC_LOG("WUNC:: ReturnCode      :0x{0:x}", asyncResult.returnCode);
        WUNC_LOG("WUNC:: Async ID        :{0}", asyncResult.asyncId);
    }

    /// <summary>
    /// Managed copy of a plugin result. IsAsyncSuccess reads netErrCode, returnCode and errorCode,
    /// and asyncId links the result back to its pending request.
    /// </summary>
    public class ASYNCRESULT
    {
        public uint asyncId = 0;    

        public WiiUNexPlugin.WUNP_ASYNCRESULT_NUM asyncNum;

        public uint netErrCode = 0;

        public int returnCode = 0;

        public uint errorCode = 0;

        public ASYNCRESULT()
        {

        }

        public ASYNCRESULT(uint asyncId, uint netErrCode, int returnCode, uint errorCode, WiiUNexPlugin.WUNP_ASYNCRESULT_NUM asyncNum)
        {
            this.asyncId = asyncId;
            this.asyncNum = asyncNum;
            this.netErrCode = netErrCode;
            this.returnCode = returnCode;
            this.errorCode = errorCode;
        }

        public ASYNCRESULT(WiiUNexPlugin.WUNP_ASYNCRESULT result)
        {
            this.asyncId = result.asyncId;
            this.asyncNum = result.asyncNum;
            this.netErrCode = result.netErrCode;
            this.returnCode = result.returnCode;
            this.errorCode = result.errorCode;
        }
    }

    /// <summary>
    /// Base of every request argument. asyncId is the key in s_CoreArgList, and coreCallback keeps
    /// the registered delegate referenced.
    /// </summary>
    public class CORE_ARG
    {
        public WiiUNexPlugin.WUNP_ASYNCRESULT_NUM asyncNum;
        public uint asyncId = 0;
        public WiiUNexPlugin.NexAsyncCB coreCallback = null;

        public CORE_ARG()
        {
        }

        /// <summary>
        /// MemberwiseClone is shallow, so reference-type fields such as the callback delegates are
        /// shared with the original. T must be the argument's own type or a base of it, or the cast
        /// throws InvalidCastException.
        /// </summary>
        public T Clone<T>()
        {
            return (T)MemberwiseClone();
        }
    }

    /// <summary>
    /// memSize and reserveMemSize are in bytes, already scaled by KILOBYTE when filled from
    /// s_NexInitParam.
    /// </summary>
    public class NEXINIT_ARG : CORE_ARG
    {
        public WiiUNexPlugin.WUNP_LIB uselib;
        public uint memSize;
        public uint reserveMemSize;
        public int nexThreadInterval;
        public int nexSubThreadInterval;
        public NexInitCB callback = null;

        public NEXINIT_ARG()
            : base()
        {
        }
    }

    public class NEXEND_ARG : CORE_ARG
    {
        public WiiUNexPlugin.WUNP_LIB uselib;
        public NexEndCB callback = null;

        public NEXEND_ARG()
            : base()
        {
        }
    }

    public class LOGIN_ARG : CORE_ARG
    {
        public WiiUNexPlugin.WUNP_NGSINFO ngsInfo;
        public NGSLoginCB callback = null;

        public LOGIN_ARG()
            : base()
        {
        }
    }

    public class ENABLE_LOGINCACHE_ARG : CORE_ARG
    {
        public EnableLoginDataCacheCB callback = null;

        public ENABLE_LOGINCACHE_ARG()
            : base()
        {
        }
    }

    public class DISABLE_LOGINCACHE_ARG : CORE_ARG
    {
        public DisableLoginDataCacheCB callback = null;

        public DISABLE_LOGINCACHE_ARG()
            : base()
        {
        }
    }

    public class IS_ABLE_LOGINCACHE_ARG : CORE_ARG
    {
        public IsAbleLoginDataCacheCB callback = null;

        public IS_ABLE_LOGINCACHE_ARG()
            : base()
        {
        }
    }

    public class LOGOUT_ARG : CORE_ARG
    {
        public NGSLogoutCB callback = null;

        public LOGOUT_ARG()
            : base()
        {
        }
    }

    public class GETUID_ARG : CORE_ARG
    {
        public GetUIDCB callback = null;

        public GETUID_ARG()
            : base()
        {
        }
    }

    /// <summary>
    /// memSize, reserveMemSize and nexThreadInterval feed StartNexThread, while piaMemSize feeds
    /// InitializePiaCommon.
    /// </summary>
    public class PIACOMMON_INIT_ARG : CORE_ARG
    {
        public uint memSize;
        public uint reserveMemSize;
        public int nexThreadInterval;
        public int piaMemSize;
        public PiaCommonInitCB callback = null;

        public PIACOMMON_INIT_ARG()
            : base()
        {
        }
    }

    public class PIACOMMON_UNINIT_ARG : CORE_ARG
    {
        public PiaCommonUninitCB callback = null;

        public PIACOMMON_UNINIT_ARG()
            : base()
        {
        }
    }

    public class PIAINET_INIT_ARG : CORE_ARG
    {
        public uint mtuSize = 0;
        public PiaInetInitCB callback = null;

        public PIAINET_INIT_ARG()
            : base()
        {
        }
    }

    public class PIAINET_UNINIT_ARG : CORE_ARG
    {
        public PiaInetUninitCB callback = null;

        public PIAINET_UNINIT_ARG()
            : base()
        {
        }
    }

    public class PIATRANSPORT_INIT_ARG : CORE_ARG
    {
        public WiiUNexPlugin.WUPP_TRANSPORT_SETTING transportSetting;
        public WiiUNexPlugin.WUPP_TRANSPORT_PROTOCOL transportProtocol;
        public PiaTransportInitCB callback = null;

        public PIATRANSPORT_INIT_ARG()
            : base()
        {
        }
    }

    public class PIATRANSPORT_UNINIT_ARG : CORE_ARG
    {
        public PiaTransportUninitCB callback = null;

        public PIATRANSPORT_UNINIT_ARG()
            : base()
        {
        }
    }

    public class PIASESSION_INIT_ARG : CORE_ARG
    {
        public WiiUNexPlugin.WUPP_SESSION_SETTING sessionSetting;
        public PiaSessionInitCB callback = null;

        public PIASESSION_INIT_ARG()
            : base()
        {
        }
    }

    public class PIASESSION_UNINIT_ARG : CORE_ARG
    {
        public PiaSessionUninitCB callback = null;

        public PIASESSION_UNINIT_ARG()
            : base()
        {
        }
    }

    public class PIASYNC_INIT_ARG : CORE_ARG
    {
        public WiiUNexPlugin.WUPP_SYNC_SETTING syncSetting;
        public PiaSyncInitCB callback = null;

        public PIASYNC_INIT_ARG()
            : base()
        {
        }
    }

    public class PIASYNC_UNINIT_ARG : CORE_ARG
    {
        public PiaSyncUninitCB callback = null;

        public PIASYNC_UNINIT_ARG()
            : base()
        {
        }
    }

    public class PIACLONE_INIT_ARG : CORE_ARG
    {
        public WiiUNexPlugin.WUPP_CLONE_SETTING cloneSetting;
        public PiaCloneInitCB callback = null;

        public PIACLONE_INIT_ARG()
            : base()
        {
        }
    }

    public class PIACLONE_UNINIT_ARG : CORE_ARG
    {
        public PiaCloneUninitCB callback = null;

        public PIACLONE_UNINIT_ARG()
            : base()
        {
        }
    }

    public class TEST_CONNECTIVITY_ARG : CORE_ARG
    {
        public TestConnectivityCB callback = null;

        public TEST_CONNECTIVITY_ARG()
            : base()
        {
        }
    }

    public class GET_SERVERTIME_ARG : CORE_ARG
    {
        public GetGameServerTimeCB callback = null;

        public GET_SERVERTIME_ARG()
            : base()
        {
        }
    }

    public class NEXALL_UNINIT_ARG : CORE_ARG
    {
        public FINALIZE_DEPTH depth;
        public UninitAllCB callback = null;

        public NEXALL_UNINIT_ARG()
            : base()
        {
        }
    }

    /// <summary>
    /// Lives in the static s_UninitAllAsyncArg and is changed only through that field, so the
    /// writes persist. asyncNow is true from UninitNexAssetAll until CheckAllEndDepth reaches the
    /// depth.
    /// </summary>
    private struct NEXALL_UNINIT
    {
        public bool asyncNow;
        public WUNC_Core.FINALIZE_DEPTH depth;
        public bool[] rets;
        public uint[] netErrCodes;
        public int[] returnCodes;
        public WUNC_Core.UninitAllCB callback;
    }

    private enum NEX_INIT_RESULT
    {
        RETURN = 0,
        ERROR = -1, //初期化で失敗が発生した場合のみ発行
        START = 1         //初期化開始
    }


    /// <summary>
    /// In this class, a START state or PLUGINCALL_SUCCESS means a request is pending and its
    /// callback comes later, while an ERROR state, PLUGINCALL_ERROR or NOT_LOGIN means the callback
    /// has already run.
    /// </summary>
    public enum ASYNCSTATE
    {
        INVALID,
        IRREGULAR_PARAMETER,    //不正なパラメーター渡され
        PLUGINCALL_SUCCESS,
        PLUGINCALL_ERROR,
        NOT_LOGIN,

        INIT_PIACOMMON_START,
        INIT_PIACOMMON_ERROR,

        INIT_NEX_START,
        INIT_NEX_ERROR,

        INIT_PIAINET_START,
        INIT_PIAINET_ERROR,

        INIT_PIASESSION_START,
        INIT_PIASESSION_ERROR,

        INIT_PIATRANSPORT_START,
        INIT_PIATRANSPORT_ERROR,

        INIT_PIASYNC_START,
        INIT_PIASYNC_ERROR,

        INIT_PIACLONE_START,
        INIT_PIACLONE_ERROR,

        NGS_LOGIN_START,
        NGS_LOGIN_ERROR,

        GET_UID_START,
        GET_UID_ERROR,

        UNINIT_ALL_RUNNING,

        RANKING_GUI_RUNNING,
        RANKING_GUI_DISPLAY,
        RANKING_GUI_ERROR,

        RANKING2_GUI_RUNNING,
        RANKING2_GUI_DISPLAY,
        RANKING2_GUI_ERROR,

        PIASESSION_STARTUP,
        PIASESSION_STARTUP_ERROR,
    }

    /// <summary>
    /// Flags for a bit mask: SO is 1, SSL 2 and HTTP 4, so SSL | HTTP is 6.
    /// </summary>
    public enum NEX_USE_LIB
    {
        SO = 1,
        SSL = 2,
        HTTP = 4,
    }

    public enum NETWORK_FACTORY
    {
        LAN,
        NEX
    }

    /// <summary>
    /// Passed as ints to the sync setting and as uints to the clone setting.
    /// </summary>
    public enum COMPRESSION_LEVEL
    {
        NONE = 0,
        LOW = 1,
        MIDDLE = 5,
        HIGH = 9,
    }

    //-----------------------------
    //アプリケーションガイドライン用
    protected enum GUIDELINE_FACADE
    {
        INVALID = 0,
        TEST_CONNECTIVITY = 1,
        ACQUIRE_NEX_UNIQUEID = 2,
    }

    protected enum GUIDELINE_DATASTORE
    {
        INVALID = 0,
        GET_RATING = 1,
        RESET_RATING = 2,
        DELETE_OBJECT = 3,
        GET_META = 4,
        CHANGE_META = 5,
        GET_OBJECT = 6,
        POST_OBJECT = 7,
        UPDATE_OBJECT = 8,
        RATE_OBJECT = 9,
        TOUCH_OBJECT = 10,
        PERPETUATE_OBJECT = 11,
        UNPERPETUATE_OBJECT = 12,
        GET_PERSISTENCE_INFO = 13,
        SEARCH_OBJECT = 14,
    }

    protected enum GUIDELINE_RANKING
    {
        INVALID = 0,
        RANKING_CLIENT = 1,
    }

    protected enum GUIDELINE_RANKING2
    {
        INVALID = 0,
        PUT_SCORE = 1,
        GET_COMMON_DATA = 2,
        PUT_COMMON_DATA = 3,
        DELETE_COMMON_DATA = 4,
        GET_RANKING = 5,
        GET_CATEGORY_SETTING = 6,
    }

    protected enum GUIDELINE_SUBSCRIBER
    {
        INVALID = 0,
        POST_CONTENT = 1,
        DELETE_CONTENT = 2,
        GET_CONTENT = 3,
    }

    protected enum GUIDELINE_MATCHMAKE
    {
        INVALID = 0,
        UNREGISTER_GATHERING = 1,
        END_PARTICIPATION = 2,
        FIND_BY_ID = 3,
        FIND_BY_OWNER = 4,
        GET_SESSION_URLS = 5,
        GET_DETAILED_PARTICIPANTS = 6,
        UPDATE_SESSION_HOST = 7,
        MIGRATE_GATHERING_OWNERSHIP = 8,
        GET_PARTICIPANTS_URLS = 9,
        AUTO_MATCHMAKE = 10,
        CREATE_MATCHMAKE_SESSION = 11,
        CREATE_PERSISTENT_GATHERING = 12,
        BROWSE_MATCHMAKE_SESSION = 13,
        JOIN_MATCHMAKE_SESSION = 14,
        JOIN_PERSISTENT_GATHERING = 15,
        CLOSE_PARTICIPATION = 16,
        OPEN_PARTICIPATION = 17,
        MODIFY_MATCHMAKESESSION_ATTRIBUTE = 18,
        UPDATE_MATCHMAKESESSION_ATTRIBUTE = 19,
        UPDATE_APPLICATION_BUFFER = 20,
        UPDATE_MATCHMAKESESSION = 21,
        UPDATE_NOTIFICATION_DATA = 22,
        UPDATE_PERSISTENT_GATHERING = 23,
        GET_FRIEND_NOTIFICATION_DATA = 24,
        GET_PLAYING_SESSION = 25,
        UPDATE_PRIVACY_SETTING = 26,
        FIND_OFFICIAL_PERSISTENT_GATHERING = 27,
        FIND_PERSISTENT_GATHERING_BY_GATHERINGID = 28,
        FIND_PERSISTENT_GATHERING_BY_PARTICIPANT = 29,
    }


    /// <summary>
    /// type holds a GUIDELINE_* value as int; time is seconds from Time.realtimeSinceStartup,
    /// compared against a 60-second window.
    /// </summary>
    protected struct GUIDELINE_ACCESS_FREQUENCY
    {
        public int type;
        public float time;
    }

    /// <summary>
    /// The values follow the teardown chain order, which CheckAllEndDepth relies on when it
    /// compares depth with each stage; ALL is an alias for PIACOMMON.
    /// </summary>
    public enum FINALIZE_DEPTH
    {
        NGSLOGOUT = 0,
        PIASESSION,
        PIASYNC,
        PIACLONE,
        PIATRANSPORT,
        PIAINET,
        NEX,
        PIACOMMON,
        ALL = PIACOMMON,
    }

    /// <summary>
    /// Sizes are in bytes; uselib is overwritten each time the plugin accepts a NEX init request.
    /// </summary>
    public struct NEX_INIT_PARAM
    {
        public WiiUNexPlugin.WUNP_NGSINFO ngsInfo;
        public WiiUNexPlugin.WUNP_LIB uselib;
        public uint memSize;
        public uint reserveMemSize;
        public int nexThreadInterval;
        public int nexSubThreadInterval;
        public bool loginCacheEnable;
    }

    /// <summary>
    /// useFlag starts as m_PiaLib and becomes true whenever the plugin accepts a Pia common init
    /// request.
    /// </summary>
    public struct PIA_INIT_PARAM
    {
        public bool useFlag;
        public int memSize;
        public uint mtuSize;
        public WiiUNexPlugin.WUPP_SESSION_SETTING sessionSetting;
        public WiiUNexPlugin.WUPP_TRANSPORT_SETTING transportSetting;
        public WiiUNexPlugin.WUPP_TRANSPORT_PROTOCOL transportProtocol;
        public WiiUNexPlugin.WUPP_SYNC_SETTING syncSetting;
        public WiiUNexPlugin.WUPP_CLONE_SETTING cloneSetting;
    }

    /// <summary>
    /// INIT covers all init stages and login, UNIQUEID the id request, PLUGIN the results of
    /// CoreAfter requests, and ERROR the start failures from CoreErrorCB.
    /// </summary>
    protected enum CALLBACK_CASE
    {
        INIT,
        PLUGIN,
        UNIQUEID,
        SESSION_LEAVE,
        ERROR
    }

    //NEXコールバック
    public delegate void NexInitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void NexEndCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void NGSLoginCB(bool ret, ASYNCRESULT asyncResult, uint pid);
    public delegate void NGSLogoutCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void GetUIDCB(bool ret, ASYNCRESULT asyncResult, ulong uid);
    public delegate void PiaCommonInitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void PiaCommonUninitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void PiaInetInitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void PiaInetUninitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void PiaTransportInitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void PiaTransportUninitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void PiaSessionInitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void PiaSessionUninitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void PiaSyncInitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void PiaSyncUninitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void PiaCloneInitCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void PiaCloneUninitCB(bool ret, ASYNCRESULT asyncResult);

    public delegate void TestConnectivityCB(bool ret, ASYNCRESULT asyncResult, bool connectiv);
    public delegate void GetGameServerTimeCB(bool ret, ASYNCRESULT asyncResult, WiiUNexPlugin.WUNP_DATETIME time);
    /// <summary>
    /// The arrays have one slot per FINALIZE_DEPTH, and ret is always false when called from
    /// CheckAllEndDepth.
    /// </summary>
    public delegate void UninitAllCB(bool ret, bool[] retList, uint[] neterrcodeList, int[] returncodeList);

    public delegate void EnableLoginDataCacheCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void DisableLoginDataCacheCB(bool ret, ASYNCRESULT asyncResult);
    public delegate void IsAbleLoginDataCacheCB(bool ret, ASYNCRESULT asyncResult, bool able);
}
