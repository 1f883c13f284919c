/*
 * Declares the interop types of the partial WiiUNexPlugin class: an enum numbering each
 * asynchronous operation, a bit-flag enum for library selection, and sequential structs laid out
 * to match native memory. The private structs all carry an _INT suffix, and most hold IntPtr
 * fields where strings, lists or nested structs would go, so each pointer must reference unmanaged
 * memory that stays valid for the native call. The public structs are either blittable as they
 * stand or, like those with List or object fields, usable only on the managed side. Explicit Size
 * values assume eight-byte pointers, and structs without one change size with the platform's
 * pointer width.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
public partial class WiiUNexPlugin
{
    #region Definition
    /// <summary>
    /// Values are grouped by hundreds: 90s for INITIALIZENEX and FINALIZENEX, 100s for login and
    /// connectivity, 300s for object and meta operations, 400s and 500s for ranking, 600s for
    /// subscriber content, then from 1001 the WUPP_ families at 1100, 1200, 1300 and 1400. NONE is
    /// -1, so it cannot clash with any positive code. The gaps between blocks mean one code cannot
    /// be derived from another by adding an offset.
    /// </summary>
    public enum WUNP_ASYNCRESULT_NUM
    {
        WUNP_ASYNCRESULT_NUM_NONE = -1,
        WUNP_ASYNCRESULT_NUM_INITIALIZENEX = 90,
        WUNP_ASYNCRESULT_NUM_FINALIZENEX = 91,
        WUNP_ASYNCRESULT_NUM_NGSLOGIN = 100,
        WUNP_ASYNCRESULT_NUM_ACQUIRENEXUNIQUEID = 101,
        WUNP_ASYNCRESULT_NUM_NGSLOGOUT = 102,
        WUNP_ASYNCRESULT_NUM_TESTCONNECTIVITY = 103,
        WUNP_ASYNCRESULT_NUM_GETGAMESERVERTIME = 104,
        WUNP_ASYNCRESULT_NUM_ENABLELOGINDATACACHE = 105,
        WUNP_ASYNCRESULT_NUM_DISABLELOGINDATACACHE = 106,
        WUNP_ASYNCRESULT_NUM_ISABLELOGINDATACACHE = 107,
        WUNP_ASYNCRESULT_NUM_POSTMETA = 300,
        WUNP_ASYNCRESULT_NUM_POSTOBJECT = 301,
        WUNP_ASYNCRESULT_NUM_COMPLETEPOSTOBJECT = 302,
        WUNP_ASYNCRESULT_NUM_SEARCHOBJECT = 303,
        WUNP_ASYNCRESULT_NUM_DELETEOBJECT = 304,
        WUNP_ASYNCRESULT_NUM_UPDATEOBJECT = 305,
        WUNP_ASYNCRESULT_NUM_GETOBJECT = 306,
        WUNP_ASYNCRESULT_NUM_TOUCHOBJECT = 307,
        WUNP_ASYNCRESULT_NUM_GETMETA = 308,
        WUNP_ASYNCRESULT_NUM_CHANGEMETA = 309,
        WUNP_ASYNCRESULT_NUM_RATEOBJECT = 310,
        WUNP_ASYNCRESULT_NUM_GETRATING = 311,
        WUNP_ASYNCRESULT_NUM_RESETRATING = 312,
        WUNP_ASYNCRESULT_NUM_GETPERSISTENCEINFO = 313,
        WUNP_ASYNCRESULT_NUM_PERPETUATEOBJECT = 314,
        WUNP_ASYNCRESULT_NUM_UNPERPETUATEOBJECT = 315,
        WUNP_ASYNCRESULT_NUM_GETPASSWORDINFO = 316,
        WUNP_ASYNCRESULT_NUM_POSTMETA_DATALIST = 317,
        WUNP_ASYNCRESULT_NUM_DELETEOBJECT_DATALIST = 318,
        WUNP_ASYNCRESULT_NUM_GETMETA_DATALIST = 319,
        WUNP_ASYNCRESULT_NUM_CHANGEMETA_DATALIST = 320,
        WUNP_ASYNCRESULT_NUM_RATEOBJECT_DATALIST = 321,
        WUNP_ASYNCRESULT_NUM_RESETRATING_DATALIST = 322,
        WUNP_ASYNCRESULT_NUM_GETPERSISTENCEINFO_DATALIST = 323,
        WUNP_ASYNCRESULT_NUM_GETPASSWORDINFO_DATALIST = 324,
        WUNP_ASYNCRESULT_NUM_RATEOBJECTSWITHPOSTING = 325,
        WUNP_ASYNCRESULT_NUM_GETRATING_DATALIST = 326,
        WUNP_ASYNCRESULT_NUM_SEARCHOBJECTLIGHT = 327,
        WUNP_ASYNCRESULT_NUM_SETHTTPTHREADPRIORITY = 328,
        WUNP_ASYNCRESULT_NUM_GETHTTPTHREADPRIORITY = 329,
        WUNP_ASYNCRESULT_NUM_SETRELAYBUFFERSIZE = 330,
        WUNP_ASYNCRESULT_NUM_GETRELAYBUFFERSIZE = 331,
        WUNP_ASYNCRESULT_NUM_SETHTTPBUFFERSIZE = 332,
        WUNP_ASYNCRESULT_NUM_GETHTTPBUFFERSIZE = 333,
        WUNP_ASYNCRESULT_NUM_SETDATATRANSFERTIMEOUT = 334,
        WUNP_ASYNCRESULT_NUM_UPLOADCOMMONDATA = 400,
        WUNP_ASYNCRESULT_NUM_DELETECOMMONDATA = 401,
        WUNP_ASYNCRESULT_NUM_GETCOMMONDATA = 402,
        WUNP_ASYNCRESULT_NUM_UPLOADSCORE = 403,
        WUNP_ASYNCRESULT_NUM_DELETESCORE = 404,
        WUNP_ASYNCRESULT_NUM_GETRANKING = 405,
        WUNP_ASYNCRESULT_NUM_GETRANKINGBYPIDLIST = 406,
        WUNP_ASYNCRESULT_NUM_GETRANKINGBYUIDLIST = 407,
        WUNP_ASYNCRESULT_NUM_GETAPPROXORDER = 408,
        WUNP_ASYNCRESULT_NUM_GETSTATS = 409,
        WUNP_ASYNCRESULT_NUM_CHANGEATTRIBUTES = 410,
        WUNP_ASYNCRESULT_NUM_GETCACHEDTOPXRANKINGS = 411,
        WUNP_ASYNCRESULT_NUM_RANKING2_PUTSCORE = 501,
        WUNP_ASYNCRESULT_NUM_RANKING2_PUTCOMMONDATA = 502,
        WUNP_ASYNCRESULT_NUM_RANKING2_GETCOMMONDATA = 503,
        WUNP_ASYNCRESULT_NUM_RANKING2_DELETECOMMONDATA = 504,
        WUNP_ASYNCRESULT_NUM_RANKING2_GETRANKING = 505,
        WUNP_ASYNCRESULT_NUM_RANKING2_GETRANKINGBYLISTPARAM = 506,
        WUNP_ASYNCRESULT_NUM_RANKING2_GETCATEGORYSETTING = 507,
        WUNP_ASYNCRESULT_NUM_SUBSCRIBER_POSTCONTENT = 601,
        WUNP_ASYNCRESULT_NUM_SUBSCRIBER_GETCONTENTS = 602,
        WUNP_ASYNCRESULT_NUM_SUBSCRIBER_DELETECONTENT = 603,
        /// <summary>
        /// The prefix changes from WUNP_ to WUPP_ here, but the members belong to the same enum, so
        /// both families share one value space and one switch can cover them.
        /// </summary>
        WUPP_ASYNCRESULT_NUM_COMMON_INITIALIZE = 1001,
        WUPP_ASYNCRESULT_NUM_COMMON_FINALIZE = 1002,
        WUPP_ASYNCRESULT_NUM_INET_INITIALIZE = 1003,
        WUPP_ASYNCRESULT_NUM_INET_FINALIZE = 1004,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_INITIALIZE = 1100,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_FINALIZE = 1101,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_SEND_UNRELIABLE = 1102,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_SEND_RELIABLE = 1103,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_START_SEND = 1104,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_START_RECEIVE = 1105,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_REJECT_REQUEST = 1106,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_CANCEL = 1107,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_RESET = 1108,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_FINISH_SENDENDLESS = 1109,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_GET_CURRENT_TRANSFERSETTING = 1110,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_GET_THROUGHPUTLIMIT = 1111,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_SET_THROUGHPUTLIMIT = 1112,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_GET_SENDPROGRESS = 1113,
        WUPP_ASYNCRESULT_NUM_TRANSPORT_IS_SENDTARGET = 1114,
        WUPP_ASYNCRESULT_NUM_SESSION_INITIALIZE = 1200,
        WUPP_ASYNCRESULT_NUM_SESSION_FINALIZE = 1201,
        WUPP_ASYNCRESULT_NUM_SESSION_STARTUP = 1202,
        WUPP_ASYNCRESULT_NUM_SESSION_CLEANUP = 1203,
        WUPP_ASYNCRESULT_NUM_SESSION_CREATE = 1204,
        WUPP_ASYNCRESULT_NUM_SESSION_LEAVE = 1205,
        WUPP_ASYNCRESULT_NUM_SESSION_OPEN = 1206,
        WUPP_ASYNCRESULT_NUM_SESSION_CLOSE = 1207,
        WUPP_ASYNCRESULT_NUM_SESSION_OPENPARTICIPATION = 1208,
        WUPP_ASYNCRESULT_NUM_SESSION_CLOSEPARTICIPATION = 1209,
        WUPP_ASYNCRESULT_NUM_SESSION_BROWSE = 1210,
        WUPP_ASYNCRESULT_NUM_SESSION_JOIN = 1211,
        WUPP_ASYNCRESULT_NUM_SESSION_CANCELJOIN = 1212,
        WUPP_ASYNCRESULT_NUM_SESSION_JOINRANDOM = 1213,
        WUPP_ASYNCRESULT_NUM_SESSION_CANCELJOINRANDOM = 1214,
        WUPP_ASYNCRESULT_NUM_SESSION_MODIFYATTRIBUTE = 1215,
        WUPP_ASYNCRESULT_NUM_SESSION_UPDATESESSIONSETTING = 1216,
        WUPP_ASYNCRESULT_NUM_SESSION_UPDATEAPPLICATIONDATA = 1217,
        WUPP_ASYNCRESULT_NUM_SESSION_CLEAR_SYSTEMPASSWORD = 1218,
        WUPP_ASYNCRESULT_NUM_SESSION_GENERATE_SYSTEMPASSWORD = 1219,
        WUPP_ASYNCRESULT_NUM_SESSION_JOINRANDOMJOINTSESSION = 1220,
        WUPP_ASYNCRESULT_NUM_SESSION_DESTROYJOINTSESSION = 1221,
        WUPP_ASYNCRESULT_NUM_SESSION_GET_SYSTEMPASSWORD = 1222,
        WUPP_ASYNCRESULT_NUM_SESSION_UPDATESELECTIONPRIORITY = 1223,
        WUPP_ASYNCRESULT_NUM_SESSION_ISUPDATABLESELECTIONPRIORITY = 1224,
        WUPP_ASYNCRESULT_NUM_SYNC_INITIALIZE = 1300,
        WUPP_ASYNCRESULT_NUM_SYNC_FINALIZE = 1301,
        WUPP_ASYNCRESULT_NUM_SYNC_START = 1302,
        WUPP_ASYNCRESULT_NUM_SYNC_END = 1303,
        WUPP_ASYNCRESULT_NUM_SYNC_END_ALONE = 1304,
        WUPP_ASYNCRESULT_NUM_SYNC_SET_SENDPERIOD = 1305,
        WUPP_ASYNCRESULT_NUM_SYNC_CALC_PACKET = 1306,
        WUPP_ASYNCRESULT_NUM_CLONE_INITIALIZE = 1400,
        WUPP_ASYNCRESULT_NUM_CLONE_FINALIZE = 1401,
        WUPP_ASYNCRESULT_NUM_CLONE_START = 1402,
        WUPP_ASYNCRESULT_NUM_CLONE_STOP = 1403,
        WUPP_ASYNCRESULT_NUM_CLONE_REGULATECLOCK = 1404,
        WUPP_ASYNCRESULT_NUM_CLONE_CREATE = 1405,
        WUPP_ASYNCRESULT_NUM_CLONE_REGISTER = 1406,
        WUPP_ASYNCRESULT_NUM_CLONE_UNREGISTER = 1407,
        WUPP_ASYNCRESULT_NUM_CLONE_UNREGISTER_ALL = 1408,
        WUPP_ASYNCRESULT_NUM_CLONE_DELETE = 1409,
        WUPP_ASYNCRESULT_NUM_CLONE_DELETEALL = 1410,
        WUPP_ASYNCRESULT_NUM_CLONE_ELEMENT_REGISTER = 1411,
        WUPP_ASYNCRESULT_NUM_CLONE_ELEMENT_UNREGISTER = 1412,
        WUPP_ASYNCRESULT_NUM_CLONE_ELEMENT_UNREGISTER_ALL = 1413,
        WUPP_ASYNCRESULT_NUM_CLONE_TRYLOCK = 1414,
        WUPP_ASYNCRESULT_NUM_CLONE_UNLOCK = 1415,
        WUPP_ASYNCRESULT_NUM_CLONE_GET_LOCKSTATUS = 1416
    };

    /// <summary>
    /// Each member is a single bit, so members combine with |: WUNP_LIB_SO | WUNP_LIB_HTTP is 0x1 |
    /// 0x4 = 0x5, and ALL is 0x7. A library is tested with (value &amp; WUNP_LIB_SSL) != 0. The
    /// enum has no [Flags] attribute, so ToString on 0x5 yields "5", while 0x7 prints as
    /// WUNP_LIB_ALL because one member has exactly that value.
    /// </summary>
    public enum WUNP_LIB
    {
        WUNP_LIB_NONE = 0x0000,
        WUNP_LIB_SO = 0x0001,
        WUNP_LIB_SSL = 0x0002,
        WUNP_LIB_HTTP = 0x0004,
        WUNP_LIB_ALL = WUNP_LIB_SO | WUNP_LIB_SSL | WUNP_LIB_HTTP,
    };

    /// <summary>
    /// gameServerId sits at 0 and is padded to 8, accessKey fills 8 to 16, and timeOut at 16 is
    /// padded to 24. The key bytes have to sit in unmanaged memory for as long as this struct is in
    /// use.
    /// </summary>
    private struct WUNP_NGSINFO_INT
    {
        public uint gameServerId;
        public IntPtr accessKey;
        public uint timeOut;
    }

    /// <summary>
    /// The two uints and two UInt16 fields fill 12 bytes, padded to 16 so the seven pointers start
    /// aligned, giving 72 bytes. Every pointer field addresses a separate block that the caller
    /// fills before the call.
    /// </summary>
    private struct WUNP_DATASTOREPOSTPARAM_INT
    {
        public uint size;
        public uint dataFlag;
        public UInt16 dataType;
        public UInt16 period;
        public IntPtr accessPermission;
        public IntPtr updatePermission;
        public IntPtr persistence;
        public IntPtr name;
        public IntPtr tags;
        public IntPtr ratingInit;
        public IntPtr meta;
    }

    /// <summary>
    /// The explicit Size pins the struct to the native layout: two ints and two eight-byte IntPtr
    /// fields come to 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    private struct WUNP_DATASTOREDATALIST_INT
    {
        /// <summary>
        /// Here and in the other structs, flags such as useDataId, transactional and isSuccess are
        /// ints rather than bools, which keeps each field four bytes wide and the struct blittable.
        /// </summary>
        public int useOneDataStorePostParam;
        public int transactional;
        public IntPtr dataIds;
        public IntPtr dataStorePostParams;
    }

    /// <summary>
    /// transactional is padded to eight bytes, so dataStoreDeleteParams sits at offset 8, for 16
    /// bytes in total.
    /// </summary>
    private struct WUNP_DATASTOREDELETEDATALIST_INT
    {
        public int transactional;
        public IntPtr dataStoreDeleteParams;
    }

    /// <summary>
    /// Two UInt64 fields take 16 bytes, the pointer 8 and the int 4 more, padded to the declared
    /// 32.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    private struct WUNP_DATASTOREGETPARAM_INT
    {
        public UInt64 dataId;
        public UInt64 accessPassword;
        public IntPtr persistenceTarget;
        public int useDataId;
    }

    /// <summary>
    /// 16 bytes for the two UInt64 fields plus 16 for the pointer and two ints gives the declared
    /// 32.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    private struct WUNP_DATASTOREGETMETAPARAM_INT
    {
        public UInt64 dataId;
        public UInt64 accessPassword;
        public IntPtr persistenceTarget;
        public uint resultOption;
        public int useDataId;
    }

    /// <summary>
    /// useDataId is padded to eight bytes and followed by two pointers at 8 and 16, which matches
    /// the declared 24.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    private struct WUNP_DATASTOREGETMETADATALIST_INT
    {
        public int useDataId;
        public IntPtr dataIds;
        public IntPtr dataStoreGetMetaParams;
    }

    /// <summary>
    /// pid at 0, four padding bytes, then persistenceSlotIds at 8, for 16 bytes.
    /// </summary>
    private struct WUNP_DATASTOREGETPERSISTENCEINFODATALIST_INT
    {
        public uint pid;
        public IntPtr persistenceSlotIds;
    }

    /// <summary>
    /// 16 for the UInt64 pair, 8 for the two uints, 4 for the two UInt16 fields (padded to 8) and
    /// 48 for six eight-byte pointers add up to the declared 80; changing any field order breaks
    /// that sum.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 80)]
    private struct WUNP_DATASTORECHANGEMETAPARAM_INT
    {
        public UInt64 dataId;
        public UInt64 updatePassword;
        public uint modificationFlag;
        public uint dataStatus;
        public UInt16 dataType;
        public UInt16 period;
        public IntPtr accessPermission;
        public IntPtr updatePermission;
        public IntPtr name;
        public IntPtr tags;
        public IntPtr meta;
        public IntPtr compareParam;
    }

    /// <summary>
    /// Holds the same fields as WUNP_DATASTORECHANGEMETAPARAM_INT from dataStatus through meta,
    /// with comparisonFlag in place of modificationFlag. Its 12 bytes of scalars are padded to 16,
    /// and the five pointers bring it to 56.
    /// </summary>
    private struct WUNP_DATASTORECHANGEMETACOMPAREPARAM_INT
    {
        public uint comparisonFlag;
        public uint dataStatus;
        public UInt16 dataType;
        public UInt16 period;
        public IntPtr accessPermission;
        public IntPtr updatePermission;
        public IntPtr name;
        public IntPtr tags;
        public IntPtr meta;
    }

    /// <summary>
    /// It has the same shape as WUNP_DATASTOREDATALIST_INT: two ints, then pointers at 8 and 16,
    /// for 24 bytes, here without an explicit Size.
    /// </summary>
    private struct WUNP_DATASTORECHANGEMETADATALIST_INT
    {
        public int useDataId;
        public int transactional;
        public IntPtr dataIds;
        public IntPtr dataStoreChangeMetaParams;
    }

    /// <summary>
    /// Two UInt64 fields make 16 bytes with no pointers, so this public struct is blittable as it
    /// is.
    /// </summary>
    public struct WUNP_DATASTORETOUCHPARAM
    {
        public UInt64 dataId;
        public UInt64 accessPassword;
    }

    /// <summary>
    /// The trailing uint at 16 is padded to 24, because the UInt64 fields align the struct to
    /// eight.
    /// </summary>
    public struct WUNP_DATASTOREUPDATEPARAM
    {
        public UInt64 dataId;
        public UInt64 updatePassword;
        public uint size;
    }
    #endregion

    #region WUNP_DATASTORERATING_STRUCT
    public struct WUNP_DATASTORERESULTRANGE
    {
        public uint offset;
        public uint size;
    };
    /// <summary>
    /// Its total of 104 bytes counts eight-byte pointers aligned to eight; the trailing UInt16
    /// field is followed by padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 104)]
    private struct WUNP_DATASTORESEARCHPARAM_INT
    {
        public uint searchType;
        public uint ownerType;
        /// <summary>
        /// ownerIds starts at 8, directly after the two uints, so no padding is needed before the
        /// first pointer; the six pointers run from 8 to 56.
        /// </summary>
        public IntPtr ownerIds;
        public IntPtr destinationIds;
        public IntPtr createdAfter;
        public IntPtr createdBefore;
        public IntPtr updatedAfter;   
        public IntPtr updatedBefore;   
        /// <summary>
        /// sortOrderColumn and sortOrder take 56 to 64, which leaves resultRange aligned at 64.
        /// </summary>
        public uint sortOrderColumn;   
        public uint sortOrder;           
        public IntPtr resultRange;     
        /// <summary>
        /// resultOption at 72 is followed by four padding bytes, so tags starts at 80. From
        /// minimalRatingFrequency at 88 the fields run without gaps to dataType at 100.
        /// </summary>
        public uint resultOption;       
        public IntPtr tags;             
        public uint minimalRatingFrequency; 
        public int totalCountEnabled;       
        public int useCache;               
        public UInt16 dataType;         
    }

    /// <summary>
    /// dataId fills offsets 0 to 8 and slot takes offset 8; the seven bytes after slot are padding
    /// up to the declared 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct WUNP_DATASTORERATINGTARGET
    {
        public UInt64 dataId;
        public sbyte slot;
    };

    /// <summary>
    /// ratingValue at offset 8 is followed by four padding bytes to reach 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct WUNP_DATASTORERATEOBJECTPARAM
    {
        public UInt64 accessPassword;
        public int ratingValue;
    }

    /// <summary>
    /// Two ints, then pointers at 8 and 16, for 24 bytes, the same pattern as the post data list.
    /// </summary>
    private struct WUNP_DATASTORERATEOBJECTDATALIST_INT
    {
        public int useOneDataStoreRateObjectParam;
        public int transactional;
        public IntPtr dataStoreRatingTargets;
        public IntPtr dataStoreRateObjectParams;
    }

    /// <summary>
    /// transactional is padded to eight, and dataIds follows at 8, for 16 bytes.
    /// </summary>
    private struct WUNP_DATASTORERESETRATINGDATALIST_INT
    {
        public int transactional;
        public IntPtr dataIds;
    }
    
    /// <summary>
    /// initialValue is a 64-bit long at 0, min and max sit at 8 and 12, and flag starts at 16.
    /// Where key lands after flag depends on the underlying type of RatingFlag.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct WUNP_DATASTORERATINGINIT
    {
        public long initialValue;
        public int min;
        public int max;
        public RatingFlag flag;
        public sbyte key;
    }

    /// <summary>
    /// The fields take six bytes, with ownerId at 0 and persistenceSlotId at 4; the rest of the
    /// declared 16 is padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct WUNP_DATASTOREPERSISTENCETARGET
    {
        public uint ownerId;
        public UInt16 persistenceSlotId;
    };
    
	#endregion

    #region WUNP_RANKING2_STRUCT
    /// <summary>
    /// nexUniqueId at 0 and the list pointer at 8 fill the declared 16 exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    private struct WUNP_RANKING2PUTSCOREPARAM_INT
    {
        public UInt64 nexUniqueId;
        public IntPtr	ranking2ScoreDataList;	        //!< 送信スコアリスト(WUNP_RANKING2SCOREDATA_LIST構造体)へのポインタ
    }

    /// <summary>
    /// category at 0, score at 4 and misc at 8 make exactly 16 bytes, so an array of these has a
    /// stride of 16 with no gaps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct WUNP_RANKING2SCOREDATA
    {
        public uint category;     //!< カテゴリ
        public uint score;            //!< スコア値
        public UInt64 misc;           //!< 任意のデータ
    }

    /// <summary>
    /// Without pointers the layout does not depend on pointer size: 8 + 4 + 4 = 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    private struct WUNP_GETCOMMONDATAPARAM_INT
    {
        public UInt64 nexUniqueId;
        public UInt32 principalId;
        public UInt32 optionFlags;
    }

    /// <summary>
    /// Two eight-byte pointers, which is why the declared size is 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    private struct WUNP_GETRANKINGBYLISTPARAM_INT
    {
        public IntPtr ranking2GetByListParam;
        public IntPtr principalIdList;
    };

    /// <summary>
    /// The UInt64 at 0 and the pointer at 8 fill the declared 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    private struct WUNP_PUTCOMMONDATAPARAM_INT
    {
        public UInt64 nexUniqueId;
        public IntPtr	ranking2CommonData;		//!< 送信データ(WUNP_RANKING2COMMONDATA構造体)へのポインタ
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    private struct WUNP_GETCACHEDTOPXRANKINGSPARAM_INT
    {
        public int useOneRankingOrderParam;
        public IntPtr categories;
        public IntPtr rankingOrderParams;
    }
    #endregion

    #region WUNP_SUBSCRIBER_STRUCT
    /// <summary>
    /// Three pointers and no scalars make 24 bytes with eight-byte pointers and 12 with four-byte
    /// ones, because no Size is fixed.
    /// </summary>
    private struct WUNP_POSTCONTENT_PARAM_INT
    {
        public IntPtr topics;
        public IntPtr contentBinary;
        public IntPtr contentMessage;
    }

    /// <summary>
    /// A single eight-byte pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    private struct WUNP_GETCONTENTS_PARAM_INT
    {
        public IntPtr getContentParams;
    }

    /// <summary>
    /// size at 0, offset at 4, minimumContentId at 8, topic at 16; the four bytes after topic are
    /// padding up to 24.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct WUNP_GETCONTENT_PARAM
    {
        public int size;
        public int offset;
        public UInt64 minimumContentId;
        public uint topic;
    }

    /// <summary>
    /// The List&lt;UInt32&gt; is a reference type the marshaler cannot place inline, so this form
    /// stays managed. WUNP_DELETECONTENT_PARAM_INT carries the same contentId with a pointer where
    /// the list is, and the topic values have to be copied to unmanaged memory to fill that
    /// pointer.
    /// </summary>
    public struct WUNP_DELETECONTENT_PARAM
    {
        public UInt64 contentId;
        public List<UInt32> topics;
    }

    /// <summary>
    /// contentId at 0 and the topics pointer at 8 make 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    private struct WUNP_DELETECONTENT_PARAM_INT
    {
        public UInt64 contentId;
        public IntPtr topics;
    }
    #endregion

    #region WUNP_NETWORK_STRUCT
    /// <summary>
    /// The offsets depend on the underlying types of NetworkTopology and BitRateCheckMode; with
    /// int-sized enums the four fields fill the declared 16 exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct WUPP_SESSION_SETTING
    {
        public NetworkTopology networkTopology;
        public int networkFactory;
        public int browsedSessionInfoListNum;
        public BitRateCheckMode bitRateCheckMode;
    }

    /// <summary>
    /// Five four-byte fields take 20 bytes, and the declared 24 adds four trailing padding bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct WUPP_TRANSPORT_SETTING
    {
        public int networkFactory;
        public int analysisInterval;
        public uint maxReceiveThreadBufferNum;
        public uint maxSendThreadBufferNum;
        public uint maxStationNum;
    }

    /// <summary>
    /// dataCompressionLevel at 0 is padded so dataUnitSize sits at 8; isUsingChangeDelay, maxDelay
    /// and timeoutFrame follow at 16, 20 and 24, and the struct pads to 32.
    /// </summary>
    private struct WUPP_SYNC_SETTING_INT
    {
        public int dataCompressionLevel;
        public IntPtr dataUnitSize;
        public int isUsingChangeDelay;
        public uint maxDelay;
        public uint timeoutFrame;
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    private struct WUPP_TRANSPORT_PROTOCOL_INT
    {
        public int reliableBroadcastNum;
        public IntPtr reliableProtocolNum;
        public IntPtr unreliableProtocolNum;
    }

    /// <summary>
    /// stationId at 0 and handle at 8, then four padding bytes so data is aligned at 16, which
    /// gives the declared 24.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    private struct WUPP_TRANSPORT_SENDDATA_INT
    {
        public UInt64 stationId;
        public int handle;
        public IntPtr data;
    }
    
    /// <summary>
    /// Three uints take 12 bytes of the declared 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct WUPP_RELIABLEPROTOCOL_SETTING
    {
        public uint send;
        public uint recv;
        public uint bufferSize;
    }

    /// <summary>
    /// The three four-byte fields take 12 of the declared 16 bytes. isSuccess is an int, so it is
    /// tested against zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct WUPP_RESULT
    {
        public uint netErrCode;
        public int returnCode;
        public int isSuccess;
    }

    /// <summary>
    /// handle at 0 is padded so data sits at 8; userData at 16 and config at 20 end at 22, and the
    /// struct pads to 24.
    /// </summary>
    private struct WUPP_TRANSPORT_STARTSEND_INT
    {
        public int handle;
        public IntPtr data;
        public uint userData;
        public UInt16 config;
    }

    /// <summary>
    /// stationId at 0 and eventType at 8 use 12 of the 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct WUPP_SESSION_EVENT
    {
        public UInt64 stationId;
        public int eventType;
    }

    /// <summary>
    /// The members take implicit values 0 to 3. WUPP_SESSION_ATTRIBUTE_INT stores the mode as a
    /// uint, so (uint)ATTRIBUTEMODE_RANGE is 2.
    /// </summary>
    public enum WUPP_SESSION_ATTRIBUTEMODE
    {
        ATTRIBUTEMODE_NONE = 0x0,
        ATTRIBUTEMODE_NORMAL,
        ATTRIBUTEMODE_RANGE,
        ATTRIBUTEMODE_LIST
    }

    /// <summary>
    /// attributeRangeMax comes before attributeRangeMin in memory, and swapping the declarations
    /// would swap what the other side reads. The two uints take 0 to 8, attributes sits at 8, and
    /// attributeMode at 16 is padded to 24.
    /// </summary>
    private struct WUPP_SESSION_ATTRIBUTE_INT
    {
        public uint attributeRangeMax;
        public uint attributeRangeMin;
        public IntPtr attributes;
        public uint attributeMode;
    }
    /// <summary>
    /// The members take implicit values 0 to 2 and reach
    /// WUPP_SESSION_PARTICIPANTS_INT.participantsMode as a uint.
    /// </summary>
    public enum WUPP_SESSION_PARTICIPANTSMODE
    {
        PARTICIPANTSMODE_NONE = 0x0,
        PARTICIPANTSMODE_NORMAL,
        PARTICIPANTSMODE_RANGE
    }

    /// <summary>
    /// Four uints with no pointers fill 16 bytes exactly, and max comes before min as in the
    /// attribute struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    private struct WUPP_SESSION_PARTICIPANTS_INT
    {
        public uint participantsRangeMax;
        public uint participantsRangeMin;
        public uint participants;
        public uint participantsMode;
    }

    /// <summary>
    /// Nine four-byte fields fill 36 bytes, padded to 40 so that token and playerName land aligned
    /// at 40 and 48, for 56 bytes in total.
    /// </summary>
    private struct WUPP_SESSION_STARTUPSETTING_INT
    {
        public int bitRateCheckPacketSize;
        public int bitRateMeasuringSpan;
        public int isSkipBitRateCheck;
        public uint matchMakeGameId;
        public int cryptoMode;
        public uint maxSilenceTime;
        public uint keepAliveSendingInterval;
        public int uplinkBitRateLowerLimit;
        public int isUsingHostMigration;
        public IntPtr token;
        public IntPtr playerName;
    }

    /// <summary>
    /// Each of the fourteen value fields has exactly one isSet byte, though the names differ for
    /// userPassword, whose flag is isSetSessionUserPassword. The four pointers take 0 to 32, the
    /// five uints 32 to 52 and the two UInt16 52 to 56, and the seventeen bytes end at 73, padded
    /// to 80.
    /// </summary>
    private struct WUPP_UPDATE_SESSION_SETTING_INT
    {
        public IntPtr attributes;
        public IntPtr description;
        public IntPtr userPassword;
        public IntPtr applicationData;
        public uint disconnectionRate;
        public uint nintendoCountryCode;
        public uint ratingValue;
        public uint sessionType;
        public uint violationRate;
        public UInt16 maxParticipants;
        public UInt16 minParticipants;
        public byte selectionPriority;
        public byte openParticipation;
        public byte geoIp;
        public byte isSetAttributes;
        public byte isSetDescription;
        public byte isSetApplicationData;
        public byte isSetDisconnectionRate;
        public byte isSetMaxParticipants;
        public byte isSetMinParticipants;
        public byte isSetNintendoCountryCode;
        public byte isSetOpenParticipation;
        public byte isSetRatingValue;
        public byte isSetSelectionPriority;
        public byte isSetSessionType;
        public byte isSetSessionUserPassword;
        public byte isSetGeoIp;
        public byte isSetViolationRate;
    }

    /// <summary>
    /// Three eight-byte pointers, six uints, four flag bytes, five uints and seven bytes come to 79
    /// bytes, which the declared 80 rounds up.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 80)]
    private struct WUPP_SESSION_SEARCH_CRITERIA_INT
    {
        /// <summary>
        /// maxParticipants and minParticipants are pointers here, whereas the create and update
        /// settings hold them as UInt16 values.
        /// </summary>
        public IntPtr maxParticipants;
        public IntPtr minParticipants;
        public IntPtr attributeList;
        public uint gameMode;
        public uint communityId;
        public uint sessionType;
        public uint selectionMethod;
        public uint resultRangeOffset;
        public uint resultRangeSize;
        public byte excludeNonHostPid;
        public byte excludeUserPasswordSet;
        public byte openedOnly;
        public byte vacantOnly;
        public uint disconnectionRate;
        public uint nintendoCountryCode;
        public uint ratingValue;
        public uint scoreSettingIndex;
        public uint violationRate;
        public byte geoIp;
        public byte isSetDisconnectionRate;
        public byte isSetGeoIp;
        public byte isSetNintendoCountryCode;
        public byte isSetRatingValue;
        public byte isSetScoreSettingIndex;
        public byte isSetViolationRate;
    }

    /// <summary>
    /// The four pointers take 32 bytes, the seven uints bring it to 60, the two UInt16 to 64 and
    /// the eight bytes to 72. Only five fields have an isSet byte (disconnectionRate, geoIp, the
    /// country code, ratingValue and violationRate), so every other field is always read as
    /// written.
    /// </summary>
    private struct WUPP_CREATE_SESSION_SETTING_INT
    {
        public IntPtr attributes;
        public IntPtr description;
        public IntPtr userPassword;
        public IntPtr applicationData;
        public uint disconnectionRate;
        public uint nintendoCountryCode;
        public uint ratingValue;
        public uint sessionType;
        public uint violationRate;
        public uint gameMode;
        public uint communityId;
        public UInt16 maxParticipants;
        public UInt16 minParticipants;
        public byte selectionPriority;
        public byte openParticipation;
        public byte geoIp;
        public byte isSetDisconnectionRate;
        public byte isSetGeoIp;
        public byte isSetNintendoCountryCode;
        public byte isSetRatingValue;
        public byte isSetViolationRate;
    }

    /// <summary>
    /// An eight-byte pointer and the language byte are padded to 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    private struct WUPP_SESSION_PLAYERNAME_INT
    {
        public IntPtr name;
        public byte language;
    }

    /// <summary>
    /// The List field makes this struct managed-only, so it cannot be passed to native code as it
    /// stands.
    /// </summary>
    public struct WUPP_SESSION_UPDATEDATA
    {
        public WUPP_STATION_DATA stationData;
        public List<SessionEventType> type;
    }

    /// <summary>
    /// sessionId at 0 is padded to eight, and the two password pointers sit at 8 and 16, for 24
    /// bytes.
    /// </summary>
    private struct WUPP_JOIN_SESSION_SETTING_INT
    {
        public uint sessionId;
        public IntPtr userPassword;
        public IntPtr systemPassword;
    }
    #endregion
    #region WUPP_CLONE_STRUCT
    /// <summary>
    /// value is typed object, so a number stored in it is boxed and must be unboxed to its exact
    /// type; a boxed uint, for example, cannot be unboxed as int. The object field also makes the
    /// struct non-blittable, which keeps it on the managed side.
    /// </summary>
    public struct WUPP_CLONE_ELEMENTVALUE
    {
        public CloneKind cloneType;
        public uint cloneId;
        public uint stationIdx;
        public uint elementId;
        public CloneElementKind elementType;
        public WiiUNexPluginUser.WUPP_USERCLONE_TYPENUM elementTypeNo;
        public object value;
    }
    #endregion
}
