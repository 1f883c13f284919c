/*
 * Gathers limits, sentinel values and defaults for several networking services (data store,
 * ranking, subscriber content, object cloning, sessions, frame sync and transport) and binds them
 * through P/Invoke to entry points of the native WiiUNexPlugin library. No signature passes a
 * string; apart from two ref parameters of the DisconnectReason and Status types, data crosses
 * only as integers, bools, raw IntPtr addresses and ref out-values. Callers therefore lay out any
 * parameter block in unmanaged memory themselves and read pointer results back with the Marshal
 * class. Many operations take a UInt32 asyncId and return a bool, and many bindings are private,
 * so only members of this partial class can call them.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public partial class WiiUNexPlugin
{
    // Global Variables
    public const Int32 WUNP_VERSION = 151;

    /// <summary>
    /// The six INVALID_DATE_TIME fields together form 9999-12-31 23:59:59, the last second of the
    /// largest four-digit year, so every earlier date compares below it field by field; only the
    /// year needs Int16, because 9999 exceeds a byte's maximum of 255 while each other part fits in
    /// a byte.
    /// </summary>
    public const Int16 INVALID_DATE_TIME_YEAR = 9999;
    public const byte INVALID_DATE_TIME_MONTH = 12;
    public const byte INVALID_DATE_TIME_DAY = 31;
    public const byte INVALID_DATE_TIME_HOUR = 23;
    public const byte INVALID_DATE_TIME_MINUTE = 59;
    public const byte INVALID_DATE_TIME_SECOND = 59;
    
    /// <summary>
    /// 0x80000000 is the top bit of a 32-bit word, and a test such as (value &amp;
    /// QRESULT_ERROR_BIT) != 0 isolates it. Held as UInt32 it stays positive, whereas the same bit
    /// pattern in an Int32 reads as int.MinValue. Being private, it is visible only inside this
    /// class.
    /// </summary>
    private const UInt32 QRESULT_ERROR_BIT = 0x80000000;

    /// <summary>
    /// MAX_PERIOD caps a period at 365, and DEFAULT_PERIOD further down (90) lies inside that cap;
    /// both are UInt16, so the bound comes from this constant and not from the type, whose maximum
    /// is 65535.
    /// </summary>
    public const UInt16 MAX_PERIOD = 365;
    public const UInt32 MAX_METABIN_SIZE = 1024;
    /// <summary>
    /// Caps a recipient id list at 100 entries, the same count as MAX_SEARCH_RESULT_SIZE and
    /// BATCH_PROCESSING_CAPACITY, though nothing here ties the three values together.
    /// </summary>
    public const UInt32 DATASTOREPERMISSION_RECIPIENTIDS_MAX = 100;
    /// <summary>
    /// The principal id, unique id, data id and password sentinels all use 0, so under these
    /// constants a zero in any of those fields means invalid; INVALID_PRINCIPALID is UInt32 while
    /// the other three are UInt64, matching the widths of the principalId, nexUniqueId, dataId and
    /// accessPassword parameters in the bindings below.
    /// </summary>
    public const UInt32 INVALID_PRINCIPALID = 0;
    public const UInt64 INVALID_UNIQUEID = 0;
    public const UInt64 INVALID_DATAID = 0;
    /// <summary>
    /// Unlike the zero sentinels around it, the invalid data type is 0xFFFF, the largest UInt16
    /// (65535), which leaves 0 free as an ordinary type value.
    /// </summary>
    public const UInt16 INVALID_DATA_TYPE = 0xFFFF;
    public const UInt64 INVALID_PASSWORD = 0;
    /// <summary>
    /// MAX_NAME_LENGTH (64) and MAX_TAG_LENGTH (24) are separate limits, so a tag is bounded more
    /// tightly than a name, and NUM_TAG_SLOT allows 16 such tags.
    /// </summary>
    public const UInt32 MAX_NAME_LENGTH = 64;
    /// <summary>
    /// A general search may return up to 100 results and a search of the any kind only 20;
    /// RESULTRANGE_DEFAULT_SIZE is also 20, so a default-sized range already meets the tighter of
    /// the two limits.
    /// </summary>
    public const UInt32 MAX_SEARCH_RESULT_SIZE = 100;
    public const UInt32 MAX_SEARCH_ANY_RESULT_SIZE = 20;
    public const UInt32 NUM_TAG_SLOT = 16;
    /// <summary>
    /// RATING_SLOT_MAX (15) equals NUM_RATING_SLOT (16) minus one, the highest index when 16 slots
    /// are numbered from zero; using one where the other belongs in a loop bound is off by one.
    /// </summary>
    public const UInt32 RATING_SLOT_MAX = 15;
    public const UInt32 NUM_RATING_SLOT = 16;
    public const UInt32 MAX_TAG_LENGTH = 24;
    public const UInt16 DEFAULT_PERIOD = 90;
    public const UInt32 DEFAULT_HTTP_THREAD_PRIORITY = 16;
    /// <summary>
    /// Both buffer defaults are powers of two, 16384 being 2^14 and 32768 being 2^15, and both have
    /// the UInt32 type of the bufferSize parameters of DataStore_SetRelayBufferSizeInt and
    /// DataStore_SetHttpBufferSizeInt.
    /// </summary>
    public const UInt32 DEFAULT_RELAY_BUFFER_SIZE = 16384;
    public const UInt32 DEFAULT_HTTP_BUFFER_SIZE = 32768;
    /// <summary>
    /// These two defaults match, by type and order, the timeoutBytesPerSecond (UInt32) and
    /// minimumTimeoutMilliSecond (Int32) parameters of DataStore_SetDataTransferTimeoutInt; read in
    /// those units, 60000 is a floor of 60 seconds.
    /// </summary>
    public const UInt32 DEFAULT_DATA_TRANSFER_TIMEOUT_BYTES_PER_SECOND = 167;
    public const Int32 DEFAULT_DATA_TRANSFER_MINIMUM_TIMEOUT = 60000;
    /// <summary>
    /// 0xFFFF (65535) lies outside every index 0 to 15 below NUM_PERSISTENCE_SLOT (16), so it
    /// cannot collide with one; both constants are UInt16, the type of the slotId parameters of the
    /// persistence and perpetuate bindings.
    /// </summary>
    public const UInt16 INVALID_PERSISTENCE_SLOT_ID = 0xFFFF;
    public const UInt16 NUM_PERSISTENCE_SLOT = 16;
    /// <summary>
    /// Posting objects in one batch is limited to 16 entries, well below the general batch capacity
    /// of 100.
    /// </summary>
    public const UInt32 BATCH_PROCESSING_CAPACITY_POST_OBJECT = 16;
    public const UInt32 BATCH_PROCESSING_CAPACITY = 100;
    /// <summary>
    /// Despite its UInt64 type, the value is 0xFFFFFFFF, the UInt32 maximum 4294967295, and not
    /// ulong.MaxValue, so a comparison against ulong.MaxValue would not match it.
    /// </summary>
    public const UInt64 RESULTRANGE_ANY_OFFSET = 0xFFFFFFFF;
    public const UInt32 RESULTRANGE_DEFAULT_SIZE = 20;
    /// <summary>
    /// 255 is byte.MaxValue, and this constant is itself a byte, so any byte-typed length already
    /// satisfies the limit.
    /// </summary>
    public const byte MAX_COMMON_DATA_SIZE = 255;

    /// <summary>
    /// Ranking limits allow order ranges up to 1000, at most 20 scores in one multi-put and lists
    /// of up to 100 entries; the username and binary-data limits are Int32 rather than UInt32, so
    /// they compare with int lengths such as string.Length or an array's Length without casts.
    /// </summary>
    public const UInt32 MAX_RANGE_RANKING_ORDER = 1000;
    public const UInt32 MAX_PUT_MULTI_SCORES = 20;
    public const UInt32 MAX_RANKING_LENGTH = 100;
    public const Int32 MAX_USERNAME_LENGTH = 16;
    public const Int32 MAX_BINARY_DATA_LENGTH = 100;
    /// <summary>
    /// Score order is a bool where false means ascending and true descending, so default(bool)
    /// selects ascending.
    /// </summary>
    public const bool SCORE_ORDER_ASC = false;
    public const bool SCORE_ORDER_DESC = true;
    public const UInt32 KEY_SIZE = 16;

    // Constants for Clone
    public const uint PACKET_SIZE_MAX = 1462;
    /// <summary>
    /// The 1462 packet maximum is exactly the 12-unit header plus the 1450 payload maximum (12 +
    /// 1450 = 1462); changing one of the three breaks that sum.
    /// </summary>
    public const uint PACKET_HEADER_SIZE = 12;
    public const uint PACKET_PAYLOAD_SIZE_MAX = 1450;
    /// <summary>
    /// A protocol message fills a whole packet payload: its 1450 maximum equals
    /// PACKET_PAYLOAD_SIZE_MAX, and it splits again into a 20-unit header and a 1430 payload (20 +
    /// 1430 = 1450).
    /// </summary>
    public const uint PROTOCOL_MESSAGE_SIZE_MAX = 1450;
    public const uint PROTOCOL_MESSAGE_HEADER_SIZE = 20;
    public const uint PROTOCOL_MESSGAE_PAYLOAD_SIZE_MAX = 1430;

    // Constants for PIA
    public const uint MAX_STATION_NUM = 32;
    /// <summary>
    /// The default MTU of 1240 lies inside the range 576 to 1364 these constants give, and all
    /// three have the uint type of the mtuSize parameter of Inet_InitializeInt.
    /// </summary>
    public const uint DEFAULT_MTU_SIZE = 1240;
    public const uint MAX_MTU_SIZE = 1364;
    public const uint MIN_MTU_SIZE = 576;

    // Constants for Session
    public const int MODE_INVALID = 0;
    /// <summary>
    /// Mode values use only bits 24 and up and leave the lower bits zero, while the CONDITION
    /// values below use bits 16 to 23, so a mode and a condition can be OR'd without overlap, for
    /// example MODE_SEND | CONDITION_SUCCESS = 0x02030000, and each part comes back by masking with
    /// 0xFF000000 or 0x00FF0000.
    /// </summary>
    public const int MODE_WAIT = 0x1000000;
    public const int MODE_SEND = 0x2000000;
    public const int MODE_RECEIVE = 0x3000000;

    /// <summary>
    /// Condition values step by 0x00010000 from WAIT (1) to FAILURE (4); MODE_INVALID is 0, so a
    /// zero word carries neither a valid mode nor any condition.
    /// </summary>
    public const int CONDITION_WAIT = 0x00010000;
    public const int CONDITION_IN_PROGRESS = 0x00020000;
    public const int CONDITION_SUCCESS = 0x00030000;
    public const int CONDITION_FAILURE = 0x00040000;

    /// <summary>
    /// The join timeout (15000) is three times the destroy and leave timeouts (5000 each), and the
    /// maximum silence time (10000) spans ten keep-alive intervals of 1000; the silence value alone
    /// is a signed int, so mixing it with the uint values needs a cast.
    /// </summary>
    public const uint NN_PIA_SESSION_JOIN_TIMEOUT_DEFAULT = 15000;
    public const uint NN_PIA_SESSION_DESTROY_TIMEOUT_DEFAULT = 5000;
    public const uint NN_PIA_SESSION_LEAVE_TIMEOUT_DEFAULT = 5000;
    public const uint NN_PIA_SESSION_KEEP_ALIVE_INTERVAL_DEFAULT = 1000;
    public const int NN_PIA_SESSION_MAX_SILENCE_TIME_DEFAULT = 10000;

    /// <summary>
    /// -1 lies below any non-negative bit rate, which is why this one limit is signed; stored in a
    /// uint it would wrap to 4294967295.
    /// </summary>
    public const int NN_PIA_SESSION_INVALID_UPLINK_BIT_RATE_LOWER_LIMIT = -1;
    /// <summary>
    /// The default maximum round-trip time of 500 fits easily in a ushort, whose ceiling is 65535.
    /// </summary>
    public const ushort NN_PIA_SESSION_MAX_RTT_DEFAULT = 500;

    /// <summary>
    /// Session attributes are limited to 6 values and search criteria to 2;
    /// Session_ModifyAttributeAsyncInt addresses one attribute through a UInt32 attributeIndex.
    /// </summary>
    public const uint ATTRIBUTE_MAX_SIZE = 6;
    public const uint SEARCH_CRITERIA_MAX_NUM = 2;
    public const uint IDENTIFICATION_TOKEN_MAX_DATA_SIZE = 32;
    /// <summary>
    /// PLAYER_NAME_MAX_DATA_SIZE is one more than MAX_USERNAME_LENGTH (16), leaving one unit of
    /// room past a full-length name.
    /// </summary>
    public const uint PLAYER_NAME_MAX_DATA_SIZE = 17; // 16 + 1

    // Constants for Station
    public const ulong STATION_ID_INVALID = 0xFFFFFFFFFFFFFFFD;
    public const ulong STATION_ID_HOST    = 0xFFFFFFFFFFFFFFFE;
    public const ulong STATION_ID_ALL     = 0xFFFFFFFFFFFFFFFF;

    // Constants for Matchmake
    public const uint INVALID_SESSION_ID = 0;
    /// <summary>
    /// A selection priority tops out at 100, which fits in the byte that
    /// Session_UpdateSelectionPriorityInt and Session_IsUpdatableSelectionPriorityInt take,
    /// although this constant itself is declared uint.
    /// </summary>
    public const uint SESSION_MAX_SELECTION_PRIORITY = 100;
    public const uint SESSION_SYSTEM_PASSWORD_LENGTH = 16;

    // Constants for Sync
    public const uint COMPRESSION_LEVEL_HIGH = 9;
    /// <summary>
    /// Compression levels run NONE 0, LOW 1, MIDDLE 5 and HIGH 9, so the numbers rise in the same
    /// order as the names and levels can be compared with &lt; and &gt;.
    /// </summary>
    public const uint COMPRESSION_LEVEL_LOW = 1;
    public const uint COMPRESSION_LEVEL_MIDDLE = 5;
    public const uint COMPRESSION_LEVEL_NONE = 0;
    /// <summary>
    /// DATA_ID_NUM gives 16 sync data ids, of which RESERVED_DATA_ID_NUM counts 1 as reserved; the
    /// usingDataIdBitmap that Sync_StartInt takes is a UInt32, so even one bit per id leaves 16
    /// bits spare.
    /// </summary>
    public const uint DATA_ID_NUM = 16;
    /// <summary>
    /// FRAME_DELAY_MAX is a byte holding 32, while the delay parameters of Sync_StartInt,
    /// Sync_CalcMaxSyncDataSizeSentInOnePacketInt and Sync_RequestToChangeDelay are UInt32, so the
    /// parameter type alone does not hold a delay to this maximum.
    /// </summary>
    public const byte FRAME_DELAY_MAX = 32;
    public const uint RESERVED_DATA_ID_NUM = 1;

    /// <summary>
    /// s_Sync_Setting is static, so a single value is shared by every user of the class rather than
    /// kept per instance; until something assigns it, it holds the default value of
    /// WUPP_SYNC_SETTING.
    /// </summary>
    static WUPP_SYNC_SETTING s_Sync_Setting;

    #region NEX DLL Call
    // functions

    [DllImport("WiiUNexPlugin", EntryPoint = "SetLibFlag")]
    public extern static void SetLibFlag(UInt32 libFlag = 7);

    /// <summary>
    /// GetLibFlag returns a UInt32 of the type SetLibFlag takes. SetLibFlag's optional argument
    /// defaults to 7, the lowest three bits set, and because C# compiles default arguments into
    /// each call site, a changed default reaches callers only after they are recompiled.
    /// </summary>
    [DllImport("WiiUNexPlugin", EntryPoint = "GetLibFlag")]
    public extern static UInt32 GetLibFlag();

    /// <summary>
    /// With no MarshalAs attribute, each bool result in these bindings is marshalled as a 4-byte
    /// Win32 BOOL, so the native function must return a 32-bit integer, where any nonzero value
    /// reads as true.
    /// </summary>
    [DllImport("WiiUNexPlugin", EntryPoint = "IsInitializedNex")]
    public extern static bool IsInitializedNex();

    [DllImport("WiiUNexPlugin", EntryPoint = "IsNetworkConnected")]
    public extern static bool IsNetworkConnected();

    /// <summary>
    /// InitializeNex and FinalizeNex are private and take the same UInt32 libFlag that SetLibFlag
    /// and GetLibFlag handle, plus an asyncId; the Int32 interval has the type of StartNexThread's
    /// interval, which defaults to 100.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "InitializeNex")]
    private extern static bool InitializeNex(UInt32 libFlag, UInt32 asyncId, Int32 interval);

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "FinalizeNex")]
    private extern static bool FinalizeNex(UInt32 libFlag, UInt32 asyncId);

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "IsNGSLogined")]
    public extern static bool IsNGSLogined();

    /// <summary>
    /// The login parameters go over as a bare IntPtr, so the caller must place them in unmanaged
    /// memory in the layout the native NGSLoginAsync reads and keep that memory alive at least
    /// until the call returns; nothing on this side checks size or layout.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "NGSLoginAsync")]
    private extern static bool NGSLoginAsyncInt(System.IntPtr info, UInt32 asyncId);

    /// <summary>
    /// Only an asyncId is passed, and the result is a bool, so no unique id comes back through this
    /// signature.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "GetNexUniqueIDAsync")]
    private extern static bool GetNexUniqueIDAsyncInt(UInt32 asyncId);

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "NGSLogoutAsync")]
    private extern static bool NGSLogoutAsyncInt(UInt32 asyncId);

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "TestConnectivityAsync")]
    private extern static bool TestConnectivityAsyncInt(UInt32 asyncId);

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "GetGameServerTime")]
    private extern static bool GetGameServerTimeInt(UInt32 asyncId);

    /// <summary>
    /// Enabling, disabling and querying the login-data cache all share one shape, an asyncId in and
    /// a bool out.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "EnableLoginDataCache")]
    private extern static bool EnableLoginDataCacheInt(UInt32 asyncId);

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DisableLoginDataCache")]
    private extern static bool DisableLoginDataCacheInt(UInt32 asyncId);

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "IsAbleLoginDataCache")]
    private extern static bool IsAbleLoginDataCacheInt(UInt32 asyncId);

    /// <summary>
    /// StartNexThread takes two UInt32 memory sizes and an interval that defaults to 100; like
    /// every C# default argument, the 100 is fixed into each calling site at compile time.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "StartNexThread")]
    public extern static bool StartNexThread(UInt32 memSize, UInt32 reserveMemSize, Int32 interval = 100);

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "EndNexThread")]
    public extern static bool EndNexThread();

    /// <summary>
    /// InitAsyncResultByAsyncId takes the same UInt32 asyncId as the asynchronous bindings and
    /// returns nothing, so no failure inside it is visible to the caller.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "InitAsyncResultByAsyncId")]
    private extern static void InitAsyncResultByAsyncId(UInt32 asyncId);

    // DataStore API

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_PostObjectAsync")]
    private extern static bool DataStore_PostObjectAsyncInt(System.IntPtr pParam, System.IntPtr pUpBuf, UInt32 asyncId,Int32 timeOut);
    /// <summary>
    /// Posting an object passes its parameter block and a separate upload buffer (pUpBuf), while
    /// posting only metadata passes the parameter block alone; each DataStore call ends with an
    /// Int32 timeOut.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_PostMetaAsync")]
    private extern static bool DataStore_PostMetaAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    /// <summary>
    /// The ByDataList forms take one pointer for a whole list of requests in place of single-object
    /// parameters, and the same holds for the other ByDataList bindings below.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_PostObjectAsyncByDataList")]
    private extern static bool DataStore_PostObjectAsyncByDataListInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_CompleteSuspendedPostObjectAsync")]
    private extern static bool DataStore_CompleteSuspendedPostObjectAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    /// <summary>
    /// Normal and light searches share one signature, so what separates them is only the native
    /// entry point named by EntryPoint.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_SearchObjectAsync")]
    private extern static bool DataStore_SearchObjectAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_SearchObjectLightAsync")]
    private extern static bool DataStore_SearchObjectLightAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_DeleteObjectAsync")]
    private extern static bool DataStore_DeleteObjectAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_DeleteObjectAsyncByDataList")]
    private extern static bool DataStore_DeleteObjectAsyncByDataListInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_UpdateObjectAsync")]
    private extern static bool DataStore_UpdateObjectAsyncInt(System.IntPtr pParam, System.IntPtr pUpBuf, UInt32 asyncId, Int32 timeOut);
    /// <summary>
    /// GetObject passes getBufSize by value beside the parameter block, so the capacity of the
    /// receiving buffer is given as a number and not through a managed array.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetObjectAsync")]
    private extern static bool DataStore_GetObjectAsyncInt(System.IntPtr pParam, UInt32 getBufSize, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_TouchObjectAsync")]
    private extern static bool DataStore_TouchObjectAsyncInt(System.IntPtr pParam,UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetMetaAsync")]
    private extern static bool DataStore_GetMetaAsyncInt(System.IntPtr pParam, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetMetaAsyncByDataList")]
    private extern static bool DataStore_GetMetaAsyncByDataListInt(System.IntPtr pParam, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_ChangeMetaAsync")]
    private extern static bool DataStore_ChangeMetaAsyncInt(System.IntPtr pParam, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_ChangeMetaAsyncByDataList")]
    private extern static bool DataStore_ChangeMetaAsyncByDataListInt(System.IntPtr pParam, UInt32 asyncId,Int32 timeOut);
    /// <summary>
    /// Rating one object takes two pointers, the target and the rate parameters, whereas the
    /// ByDataList form packs everything behind a single pointer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_RateObjectAsync")]
    private extern static bool DataStore_RateObjectAsyncInt(System.IntPtr pTarget, System.IntPtr pRateParam, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_RateObjectAsyncByDataList")]
    private extern static bool DataStore_RateObjectAsyncByDataListInt(System.IntPtr pParam, UInt32 asyncId,Int32 timeOut);
    /// <summary>
    /// The C# name drops the Async that the native entry point
    /// DataStore_RateObjectsWithPostingAsync carries. useOneParam and transactional are Int32
    /// rather than bool, so they cross as plain 32-bit integers and no BOOL conversion applies.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_RateObjectsWithPostingAsync")]
    private extern static bool DataStore_RateObjectsWithPostingInt(System.IntPtr pParam ,System.IntPtr pObject, System.IntPtr pPostParam ,Int32 useOneParam ,Int32 transactional, UInt32 asyncId, Int32 timeOut);
    /// <summary>
    /// Getting and resetting a single rating pass accessPassword as a UInt64 beside the target
    /// pointer; INVALID_PASSWORD defines 0 as the invalid password value.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetRatingAsync")]
    private extern static bool DataStore_GetRatingAsyncInt(System.IntPtr pParam, UInt64 accessPassword, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetRatingAsyncByDataList")]
    private extern static bool DataStore_GetRatingAsyncByDataListInt(System.IntPtr pParam,UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_ResetRatingAsync")]
    private extern static bool DataStore_ResetRatingAsyncInt(System.IntPtr pParam, UInt64 accessPassword, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_ResetRatingAsyncByDataList")]
    private extern static bool DataStore_ResetRatingAsyncByDataListInt(System.IntPtr pParam,UInt32 asyncId,Int32 timeOut);
    /// <summary>
    /// Persistence lookups take a UInt32 principal id and a UInt16 slot id by value instead of a
    /// parameter block; INVALID_PRINCIPALID (0) and INVALID_PERSISTENCE_SLOT_ID (0xFFFF) are the
    /// sentinels for these widths.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetPersistenceInfoAsync")]
    private extern static bool DataStore_GetPersistenceInfoAsyncInt(UInt32 principalId, UInt16 slotId, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetPersistenceInfoAsyncByDataList")]
    private extern static bool DataStore_GetPersistenceInfoAsyncByDataListInt(System.IntPtr pDataList,UInt32 asyncId,Int32 timeOut);
    /// <summary>
    /// deleteFlag is an Int32 rather than bool, so it crosses as a plain 32-bit integer;
    /// unperpetuating names only the slot, while perpetuating also names the UInt64 dataId to place
    /// in it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_PerpetuateObjectAsync")]
    private extern static bool DataStore_PerpetuateObjectAsyncInt(UInt16 slotId, UInt64 dataId, Int32 deleteFlag, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_UnperpetuateObjectAsync")]
    private extern static bool DataStore_UnperpetuateObjectAsyncInt(UInt16 slotId, Int32 deleteFlag, UInt32 asyncId, Int32 timeOut);
    /// <summary>
    /// Password info for one object is requested by UInt64 dataId alone, with INVALID_DATAID (0) as
    /// the invalid value.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetPasswordInfoAsync")]
    private extern static bool DataStore_GetPasswordInfoAsyncInt(UInt64 dataId, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetPasswordInfoAsyncByDataList")]
    private extern static bool DataStore_GetPasswordInfoAsyncByDataListInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    /// <summary>
    /// The HTTP thread priority, relay buffer size and HTTP buffer size each have a Set binding
    /// that takes the value after the asyncId and a Get binding that takes only the asyncId. The
    /// Get forms return just a bool, so the current value is not among what these signatures hand
    /// back. The matching DEFAULT constants share the UInt32 type.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_SetHttpThreadPriority")]
    private extern static bool DataStore_SetHttpThreadPriorityInt(UInt32 asyncId, UInt32 priority);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetHttpThreadPriority")]
    private extern static bool DataStore_GetHttpThreadPriorityInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_SetRelayBufferSize")]
    private extern static bool DataStore_SetRelayBufferSizeInt(UInt32 asyncId, UInt32 bufferSize);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetRelayBufferSize")]
    private extern static bool DataStore_GetRelayBufferSizeInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_SetHttpBufferSize")]
    private extern static bool DataStore_SetHttpBufferSizeInt(UInt32 asyncId, UInt32 bufferSize);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_GetHttpBufferSize")]
    private extern static bool DataStore_GetHttpBufferSizeInt(UInt32 asyncId);
    /// <summary>
    /// Takes the asyncId first, then bytes per second and the minimum timeout in milliseconds;
    /// passing DEFAULT_DATA_TRANSFER_TIMEOUT_BYTES_PER_SECOND (167) and
    /// DEFAULT_DATA_TRANSFER_MINIMUM_TIMEOUT (60000) supplies the defaults in that order.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DataStore_SetDataTransferTimeout")]
    private extern static bool DataStore_SetDataTransferTimeoutInt(UInt32 asyncId,UInt32 timeoutBytesPerSecond,Int32 minimumTimeoutMilliSecond);

    // Ranking API
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_UploadCommonDataAsync")]
    private extern static bool Ranking_UploadCommonDataAsyncInt(System.IntPtr pParam, UInt64 nexUniqueId, UInt32 asyncId,Int32 timeOut);
    /// <summary>
    /// The first ranking bindings identify the player by a UInt64 nexUniqueId passed by value, with
    /// INVALID_UNIQUEID (0) as the invalid value.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_DeleteCommonDataAsync")]
    private extern static bool Ranking_DeleteCommonDataAsyncInt(UInt64 nexUniqueId, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_GetCommonDataAsync")]
    private extern static bool Ranking_GetCommonDataAsyncInt(UInt64 nexUniqueId, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_UploadScoreAsync")]
    private extern static bool Ranking_UploadScoreAsyncInt(System.IntPtr pParam, UInt64 nexUniqueId, UInt32 asyncId,Int32 timeOut);
    /// <summary>
    /// The UInt32 category is always passed, alongside a separate Int32 useCategory flag that
    /// crosses as a plain integer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_DeleteScoreAsync")]
    private extern static bool Ranking_DeleteScoreAsyncInt(Int32 useCategory, UInt32 category, UInt64 nexUniqueId, UInt32 asyncId,Int32 timeOut);
    /// <summary>
    /// A ranking request names both a UInt32 principalId and a UInt64 nexUniqueId; the list
    /// variants below replace the principal id with a second pointer to a list of ids.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_GetRankingAsync")]
    private extern static bool Ranking_GetRankingAsyncInt(System.IntPtr pParam, UInt32 principalId,UInt64 nexUniqueId,UInt32 asyncId, Int32 timeOut);
    /// <summary>
    /// The PID and UID list variants have identical signatures and differ only in the native entry
    /// point they bind, so swapping the EntryPoint strings would still compile.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_GetRankingByPIDListAsync")]
    private extern static bool Ranking_GetRankingByPIDListAsyncInt(System.IntPtr pParam,System.IntPtr pList, UInt64 nexUniqueId, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_GetRankingByUIDListAsync")]
    private extern static bool Ranking_GetRankingByUIDListAsyncInt(System.IntPtr pParam,System.IntPtr pList, UInt64 nexUniqueId, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_GetApproxOrderAsync")]
    private extern static bool Ranking_GetApproxOrderAsyncInt(System.IntPtr pParam , UInt32 principalId, UInt64 nexUniqueId, UInt32 asyncId,Int32 timeOut);
    /// <summary>
    /// Statistics take only an order pointer, with no principal or unique id.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_GetStatsAsync")]
    private extern static bool Ranking_GetStatsAsyncInt(System.IntPtr pOrder, UInt32 asyncId,Int32 timeOut);
    /// <summary>
    /// Changing attributes uses the same useCategory and category pair as
    /// Ranking_DeleteScoreAsyncInt, plus the parameter block.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_ChangeAttributesAsync")]
    private extern static bool Ranking_ChangeAttributesAsyncInt(System.IntPtr pParam, Int32 useCategory, UInt32 category,  UInt64 nexUniqueId, UInt32 asyncId,Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking_GetCachedTopXRankingsAsync")]
    private extern static bool Ranking_GetCachedTopXRankingsAsyncInt(System.IntPtr pParam, UInt32 asyncId,Int32 timeOut);

    // Ranking2 API
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking2_PutScoreAsync")]
    private extern static bool Ranking2_PutScoreAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    /// <summary>
    /// Ranking2 bindings mostly take a single parameter pointer; only
    /// Ranking2_DeleteCommonDataAsyncInt takes a nexUniqueId by value and
    /// Ranking2_GetCategorySettingAsyncInt a UInt32 category.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking2_PutCommonDataAsync")]
    private extern static bool Ranking2_PutCommonDataAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking2_GetCommonDataAsync")]
    private extern static bool Ranking2_GetCommonDataAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking2_DeleteCommonDataAsync")]
    private extern static bool Ranking2_DeleteCommonDataAsyncInt(UInt64 nexUniqueId, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking2_GetRankingAsync")]
    private extern static bool Ranking2_GetRankingAsyncInt(System.IntPtr pUpParam, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking2_GetRankingByListAsync")]
    private extern static bool Ranking2_GetRankingByListAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Ranking2_GetCategorySettingAsync")]
    private extern static bool Ranking2_GetCategorySettingAsyncInt(UInt32 category, UInt32 asyncId, Int32 timeOut);

    // Subscriber API
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Subscriber_PostContentAsync")]
    private extern static bool Subscriber_PostContentAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    /// <summary>
    /// Subscriber content is posted, fetched and deleted with the same three arguments: a
    /// parameter-block pointer, an asyncId and a timeOut.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Subscriber_GetContentsAsync")]
    private extern static bool Subscriber_GetContentsAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Subscriber_DeleteContentAsync")]
    private extern static bool Subscriber_DeleteContentAsyncInt(System.IntPtr pParam, UInt32 asyncId, Int32 timeOut);

    // Pia API
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "UpdateNexPiaPlugin")]
    private extern static bool UpdateNexPiaPluginInt(ref System.IntPtr pAsyncResult);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "DumpMemory")]
    public extern static void DumpMemory();

    // Clone API
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_Initialize")]
    private extern static bool Clone_InitializeInt(UInt32 asyncId, System.IntPtr pParam);
    /// <summary>
    /// The Clone lifecycle bindings from finalize through clock regulation take only an asyncId.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_Finalize")]
    private extern static bool Clone_FinalizeInt(UInt32 asyncId);
    /// <summary>
    /// Clone_StartCloneInt binds the native Clone_Start; the C# name adds Clone, so searching the
    /// native code for the C# name will not find it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_Start")]
    private extern static bool Clone_StartCloneInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_Stop")]
    private extern static bool Clone_StopInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_RegulateClock")]
    private extern static bool Clone_RegulateClockInt(UInt32 asyncId);

    /// <summary>
    /// Creating, registering, unregistering and deleting one clone take a parameter pointer after
    /// the asyncId, while the All forms take only the asyncId.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_CreateClone")]
    private extern static bool Clone_CreateCloneInt(UInt32 asyncId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_RegisterClone")]
    private extern static bool Clone_RegisterCloneInt(UInt32 asyncId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_UnregisterClone")]
    private extern static bool Clone_UnregisterCloneInt(UInt32 asyncId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_UnregisterAllClone")]
    private extern static bool Clone_UnregisterAllCloneInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_DeleteClone")]
    private extern static bool Clone_DeleteCloneInt(UInt32 asyncId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_DeleteAllClone")]
    private extern static bool Clone_DeleteAllCloneInt(UInt32 asyncId);

    /// <summary>
    /// Element registration follows the same pattern: single-element forms take a pointer and
    /// UnregisterAllElement takes only the asyncId.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_RegisterElement")]
    private extern static bool Clone_RegisterElementInt(UInt32 asyncId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_UnregisterElement")]
    private extern static bool Clone_UnregisterElementInt(UInt32 asyncId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_UnregisterAllElement")]
    private extern static bool Clone_UnregisterAllElementInt(UInt32 asyncId);
    /// <summary>
    /// Lock operations identify a clone by a UInt32 cloneId passed by value rather than through a
    /// parameter block.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_TryLock")]
    private extern static bool Clone_TryLockInt(UInt32 asyncId, UInt32 cloneId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_UnLock")]
    private extern static bool Clone_UnLockInt(UInt32 asyncId, UInt32 cloneId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_GetLockStatus")]
    private extern static bool Clone_GetLockStatusInt(UInt32 asyncId, UInt32 cloneId);

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_IsInitialized")]
    public extern static bool Clone_IsInitialized();
    /// <summary>
    /// The state and protocol-error getters bind native Clone_GetState and Clone_GetProtocolError
    /// under different C# names and return raw Int32 codes with no mapping on this side.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_GetState")]
    private extern static Int32 Clone_GetCloneStateInt();
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_GetProtocolError")]
    private extern static Int32 Clone_GetCloneProtocolErrorInt();

    /// <summary>
    /// Writing an element value takes two pointers, one for the element description and one for the
    /// data, and no length argument.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_SetElementValue")]
    private extern static bool Clone_SetElementValueInt(System.IntPtr pParam,System.IntPtr pData);
    /// <summary>
    /// Clone_GetElement fills seven values through ref parameters, six UInt32 ids and types plus an
    /// Int32 size; its elementType and size outputs have the types that Clone_GetElementValueInt
    /// takes, so one call's outputs can feed the other.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_GetElement")]
    private extern static bool Clone_GetElement(ref UInt32 pElementId,ref UInt32 pCid,ref UInt32 pSid,ref UInt32 pCloneType,ref UInt32 pElementType,ref UInt32 pElementTypeNum, ref Int32 pSize);
    /// <summary>
    /// pData crosses as a bare address, and the only size information beside it is the Int32 size
    /// argument.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Clone_GetElementValue")]
    private extern static bool Clone_GetElementValueInt(System.IntPtr pData,UInt32 elementType,Int32 size);

    // Pia Common API
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "InitializePiaCommon")]
    private extern static bool InitializePiaCommonInt(UInt32 asyncId,Int32 memSize);
    /// <summary>
    /// InitializePiaCommonInt takes its memSize as Int32 while StartNexThread's sizes are UInt32,
    /// so the same value cannot go to both without a cast.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "FinalizePiaCommon")]
    private extern static bool FinalizePiaCommonInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "IsCommonInitialized")]
    public extern static bool IsCommonInitialized();
    /// <summary>
    /// Inet_InitializeInt binds the native InitializePiaInet; its mtuSize has the uint type of
    /// MIN_MTU_SIZE, DEFAULT_MTU_SIZE and MAX_MTU_SIZE.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "InitializePiaInet")]
    private extern static bool Inet_InitializeInt(UInt32 asyncId,UInt32 mtuSize);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "FinalizePiaInet")]
    private extern static bool Inet_FinalizeInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "IsInetInitialized")]
    public extern static bool IsInetInitialized();

    // Session API
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_Initialize")]
    private extern static bool Session_InitializeInt(UInt32 asyncId, System.IntPtr pParam);
    /// <summary>
    /// Session finalize and cleanup take only an asyncId, while initialize and startup also take a
    /// parameter pointer, and startup adds a UInt32 matchMakeGameId.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_Finalize")]
    private extern static bool Session_FinalizeInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_Startup")]
    private extern static bool Session_StartupInt(UInt32 asyncId, UInt32 matchMakeGameId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_Cleanup")]
    private extern static bool Session_CleanupInt(UInt32 asynId);
    /// <summary>
    /// Creating a session takes a parameter pointer; opening and closing the session or
    /// participation, and leaving, take only the asyncId.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_CreateSessionAsync")]
    private extern static bool Session_CreateSessionAsyncInt(UInt32 asyncId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_OpenSessionAsync")]
    private extern static bool Session_OpenSessionAsyncInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_CloseSessionAsync")]
    private extern static bool Session_CloseSessionAsyncInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_OpenParticipationAsync")]
    private extern static bool Session_OpenParticipationAsyncInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_CloseParticipationAsync")]
    private extern static bool Session_CloseParticipationAsyncInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_LeaveSessionAsync")]
    private extern static bool Session_LeaveSessionAsyncInt(UInt32 asyncId);
    /// <summary>
    /// Browsing and joining pass one parameter pointer; CancelJoinSession and
    /// CancelJoinRandomSession take only the asyncId.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_BrowseSessionAsync")]
    private extern static bool Session_BrowseSessionAsyncInt(UInt32 asyncId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_JoinSessionAsync")]
    private extern static bool Session_JoinSessionAsyncInt(UInt32 asyncId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_CancelJoinSessionAsync")]
    private extern static bool Session_CancelJoinSessionAsyncInt(UInt32 asyncId);
    /// <summary>
    /// Random joins take two pointers, the session parameters and a separate search setting, and
    /// Session_JoinRandomJointSessionAsyncInt has the same shape.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_JoinRandomSessionAsync")]
    private extern static bool Session_JoinRandomSessionAsyncInt(UInt32 asyncId, System.IntPtr pParam, System.IntPtr pSearchSetting);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_CancelJoinRandomSessionAsync")]
    private extern static bool Session_CancelJoinRandomSessionAsyncInt(UInt32 asyncId);
    /// <summary>
    /// Changes one attribute by index to a new UInt32 value; with ATTRIBUTE_MAX_SIZE at 6, indexes
    /// counted from zero run 0 to 5.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_ModifyAttributeAsync")]
    private extern static bool Session_ModifyAttributeAsyncInt(UInt32 asyncId, UInt32 attributeIndex, UInt32 newValue);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_UpdateSessionSettingAsync")]
    private extern static bool Session_UpdateSessionSettingAsyncInt(UInt32 asyncId, System.IntPtr pParam);
    /// <summary>
    /// Application data goes across as a bare IntPtr with no length argument.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_UpdateApplicationDataAsync")]
    private extern static bool Session_UpdateApplicationDataAsyncInt(UInt32 asyncId, System.IntPtr appData);
    /// <summary>
    /// Clearing and generating the system password take only an asyncId, so no password comes back
    /// through these bool results.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_ClearSystemPasswordAsync")]
    private extern static bool Session_ClearSystemPasswordAsyncInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_GenerateSystemPasswordAsync")]
    private extern static bool Session_GenerateSystemPasswordAsyncInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_JoinRandomJointSessionAsync")]
    private extern static bool Session_JoinRandomJointSessionAsyncInt(UInt32 asyncId, System.IntPtr pParam, System.IntPtr pSearchSetting);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_DestroyJointSessionAsync")]
    private extern static bool Session_DestroyJointSessionAsyncInt(UInt32 asyncId);
    /// <summary>
    /// Fetching the system password also takes only an asyncId and returns a bool, so the password
    /// itself is not among this signature's outputs.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_GetSessionSystemPassword")]
    private extern static bool Session_GetSessionSystemPasswordInt(UInt32 asyncId);
    /// <summary>
    /// The priority is a single byte; SESSION_MAX_SELECTION_PRIORITY (100) fits within its range of
    /// 0 to 255.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_UpdateSelectionPriority")]
    private extern static bool Session_UpdateSelectionPriorityInt(UInt32 asyncId, byte priority);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_IsUpdatableSelectionPriority")]
    private extern static bool Session_IsUpdatableSelectionPriorityInt(UInt32 asyncId, byte priority);
    /// <summary>
    /// Host and local station ids come back through a ref UInt64 that the native function fills,
    /// comparable with STATION_ID_INVALID, STATION_ID_HOST and STATION_ID_ALL.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_GetHostStationId")]
    public extern static void Session_GetHostStationId(ref UInt64 stationId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_GetLocalStationId")]
    public extern static void Session_GetLocalStationId(ref UInt64 stationId);
    /// <summary>
    /// Session_CheckConnection returns a bool and also fills a UInt32 net value and an Int32 ret
    /// value through ref, the same shape as Transport_CheckTransportStatus.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_CheckConnection")]
    public extern static bool Session_CheckConnection(ref UInt32 net,ref Int32 ret);
    /// <summary>
    /// The disconnect reason and status are filled through ref parameters of the DisconnectReason
    /// and Status types, so their managed layout must match what the native functions write.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_GetSessionDisconnectReason")]
    public extern static void Session_GetSessionDisconnectReason(ref DisconnectReason disconnectReason);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_GetStatus")]
    public extern static void Session_GetStatus(ref Status status);
    /// <summary>
    /// The session id is written into a ref UInt32; INVALID_SESSION_ID marks 0 as the invalid id.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_GetSessionId")]
    public extern static void Session_GetSessionId(ref UInt32 sessionId);
    /// <summary>
    /// Station, participant and valid-station counts each arrive through a ref UInt16, so they
    /// range from 0 to 65535; MAX_STATION_NUM is 32.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_GetStationNum")]
    public extern static void Session_GetStationNum(ref UInt16 stationNum);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_GetMatchmakeSessionParticipantNum")]
    public extern static void Session_GetMatchmakeSessionParticipantNum(ref UInt16 matchmakeSessionParticipantNum);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_GetValidStationIdNum")]
    public extern static void Session_GetValidStationIdNum(ref UInt16 validStationIdNum);
    /// <summary>
    /// These queries take no arguments and return BOOL-marshalled bools.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_IsUsingHostMigration")]
    public extern static bool Session_IsUsingHostMigration();
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_IsInitialized")]
    public extern static bool Session_IsInitialized();
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_IsStartUped")]
    public extern static bool Session_IsStartUped();
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_IsHost")]
    public extern static bool Session_IsHost();
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_IsJointSessionHost")]
    public extern static bool Session_IsJointSessionHost();
    /// <summary>
    /// Session_UpdateInt is private and writes a UInt64 station id and an int type through its two
    /// ref parameters.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Session_Update")]
    private extern static void Session_UpdateInt(ref UInt64 stationId, ref int type);

    // Sync API
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_Initialize")]
    private extern static bool Sync_InitializeInt(UInt32 asyncId, System.IntPtr pParam);
    /// <summary>
    /// Sync_InitializeInt takes a parameter pointer, and the finalize, end and end-alone bindings
    /// take only an asyncId.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_Finalize")]
    private extern static bool Sync_FinalizeInt(UInt32 asyncId);
    /// <summary>
    /// Sync_StartInt takes the data-id bitmap, the delay and the send period by value after the
    /// asyncId, all as UInt32.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_Start")]
    private extern static bool Sync_StartInt(UInt32 asyncId, UInt32 usingDataIdBitmap, UInt32 delay, UInt32 sendPeriod);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_End")]
    private extern static bool Sync_EndInt(UInt32 asyncId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_EndAlone")]
    private extern static bool Sync_EndAloneInt(UInt32 asyncId);

    /// <summary>
    /// Sync_SetSendPeriodInt changes only the send period; Sync_GetSendPeriod and Sync_GetDelay
    /// return their values directly as UInt32, unlike the DataStore getters.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_SetSendPeriod")]
    private extern static bool Sync_SetSendPeriodInt(UInt32 asyncId, UInt32 sendPeriod);
    /// <summary>
    /// Takes a delay and a data-id count, the two inputs whose limits FRAME_DELAY_MAX and
    /// DATA_ID_NUM give.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_CalcMaxSyncDataSizeSentInOnePacket")]
    private extern static bool Sync_CalcMaxSyncDataSizeSentInOnePacketInt(UInt32 asyncId, UInt32 delay, UInt32 dataIdNum);

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_IsInitialized")]
    public extern static bool Sync_IsInitialized();
    /// <summary>
    /// Sync_GetDataIsArrived binds the native Sync_DataIsArrived under a different C# name.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_DataIsArrived")]
    public extern static bool Sync_GetDataIsArrived();
    /// <summary>
    /// The sync state and last end reason come back as raw Int32 codes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_GetSyncState")]
    private extern static Int32 Sync_GetSyncStateInt();
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_GetLastEndReason")]
    private extern static Int32 Sync_GetLastEndReasonInt();
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_GetSendPeriod")]
    public extern static UInt32 Sync_GetSendPeriod();
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_GetDelay")]
    public extern static UInt32 Sync_GetDelay();
    /// <summary>
    /// Requesting a delay change returns nothing, so no success or failure is visible from the
    /// call; Sync_GetDelay returns the delay value.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_RequestToChangeDelay")]
    public extern static void Sync_RequestToChangeDelay(UInt32 delay);

    /// <summary>
    /// Sync_SetSyncDataInt and Sync_GetSyncDataInt bind the native Sync_SetData and Sync_GetData;
    /// each pairs a UInt32 dataId with a buffer pointer, and no buffer length crosses.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_SetData")]
    private extern static bool Sync_SetSyncDataInt(UInt32 dataId, System.IntPtr pBuffer);
    /// <summary>
    /// Station infos come back as a pointer written into a ref IntPtr, so the caller reads the
    /// structures at that address with Marshal methods.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_GetStationInfos")]
    private extern static void Sync_GetStationInfosInt(ref System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Sync_GetData")]
    private extern static bool Sync_GetSyncDataInt(UInt32 dataId, System.IntPtr pParam);

    // Transport
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_Initialize")]
    private extern static bool Transport_InitializeInt(UInt32 asyncId, System.IntPtr pParam, System.IntPtr pProtocol);
    /// <summary>
    /// Transport_InitializeInt takes a parameter pointer and a separate protocol pointer, while
    /// Transport_FinalizeInt takes only the asyncId.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_Finalize")]
    private extern static bool Transport_FinalizeInt(UInt32 asyncId);
    /// <summary>
    /// Unreliable and reliable sends each take one parameter pointer after the asyncId.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_SendUnreliable")]
    private extern static bool Transport_SendUnreliableInt(UInt32 asyncId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_SendReliable")]
    private extern static bool Transport_SendReliableInt(UInt32 asyncId, System.IntPtr pParam);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_StartSend")]
    private extern static bool Transport_StartSendInt(UInt32 asyncId, System.IntPtr pParam);
    /// <summary>
    /// A receive is started for an Int32 transfer handle and a UInt64 station id, with the
    /// destination buffer passed as a bare address and no length.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_StartReceive")]
    private extern static bool Transport_StartReceiveInt(UInt32 asyncId, Int32 handle, UInt64 stationId, System.IntPtr buffer);
    /// <summary>
    /// Rejecting a request names the same handle and station pair; cancel, reset and finishing an
    /// endless send name only the handle.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_RejectRequest")]
    private extern static bool Transport_RejectRequestInt(UInt32 asyncId, Int32 handle, UInt64 stationId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_Cancel")]
    private extern static bool Transport_CancelInt(UInt32 asyncId, Int32 handle);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_Reset")]
    private extern static bool Transport_ResetInt(UInt32 asyncId, Int32 handle);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_FinishSendEndless")]
    private extern static bool Transport_FinishSendEndlesstInt(UInt32 asyncId, Int32 handle);

    /// <summary>
    /// The transfer setting, throughput limit and send progress getters take a handle, plus a
    /// station id for progress, and return just a bool; only Transport_SetThroughputLimitInt passes
    /// a value, a UInt32 limit.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_GetCurrentTransferSetting")]
    private extern static bool Transport_GetCurrentTransferSettingInt(UInt32 asyncId, Int32 handle);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_GetThroughputLimit")]
    private extern static bool Transport_GetThroughputLimitInt(UInt32 asyncId, Int32 handle);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_SetThroughputLimit")]
    private extern static bool Transport_SetThroughputLimitInt(UInt32 asyncId, Int32 handle, UInt32 throughputLimit);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_GetSendProgress")]
    private extern static bool Transport_GetSendProgressInt(UInt32 asyncId, Int32 handle, UInt64 stationId);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_IsSendTarget")]
    private extern static bool Transport_IsSendTargetInt(UInt32 asyncId, Int32 handle, UInt64 stationId);
    /// <summary>
    /// Transport_GetRequest is public and its stationId defaults to STATION_ID_INVALID
    /// (0xFFFFFFFFFFFFFFFD); as a constant default, that value is compiled into each call that
    /// omits the argument.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_GetRequest")]
    public extern static bool Transport_GetRequest(Int32 handle, UInt64 stationId = WiiUNexPlugin.STATION_ID_INVALID);

    /// <summary>
    /// Station data is found either by a UInt32 index or by a UInt64 station id, and in both cases
    /// the native function writes a pointer into the ref IntPtr; note the count from
    /// Transport_GetStationCount is an int while this index is UInt32.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_GetStationDataByStationIndex")]
    private extern static bool Transport_GetStationDataByStationIndexInt(ref System.IntPtr stationData, UInt32 index);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_GetStationData")]
    private extern static bool Transport_GetStationDataInt(ref System.IntPtr stationData, UInt64 stationId);

    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_CheckTransportStatus")]
    public extern static bool Transport_CheckTransportStatus(ref UInt32 net,ref Int32 ret);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_IsTemporaryUnavailable")]
    public extern static bool Transport_IsTemporaryUnavailable();
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_IsInitialized")]
    public extern static bool Transport_IsInitialized();
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_GetStationCount")]
    public extern static int  Transport_GetStationCount();
    /// <summary>
    /// Transport_ReceiveData writes a pointer into a ref IntPtr and returns a bool;
    /// Transport_EraseData takes nothing and returns nothing, so it can act only on state the
    /// native library keeps between calls.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_ReceiveData")]
    private extern static bool Transport_ReceiveData(ref IntPtr data);
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_EraseData")]
    private extern static void Transport_EraseData();

    // StationData
    [System.Runtime.InteropServices.DllImport("WiiUNexPlugin", EntryPoint = "Transport_GetReliableBroadcastInfo")]
    private extern static bool Transport_GetReliableBroadcastInfoInt(System.IntPtr info);

    #endregion
}
