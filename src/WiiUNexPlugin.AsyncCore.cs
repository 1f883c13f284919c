using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public partial class WiiUNexPlugin
{
    private static Dictionary<uint, NexAsyncCB> s_NexAsyncCall = new Dictionary<uint, NexAsyncCB>();
    private static uint m_AsyncId = 0;
    private static SortedDictionary<ulong, WUPP_SESSION_UPDATEDATA> s_UpdateData = new SortedDictionary<ulong, WUPP_SESSION_UPDATEDATA>();
    private static IntPtr s_BroadcastInfo = IntPtr.Zero;
    private static Dictionary<uint, IntPtr> s_ReliableBroadcastBuffer = new Dictionary<uint, IntPtr>();

    public static T ExchangePtrToStruct<T>(IntPtr src)
    {
        return (T)Marshal.PtrToStructure(src, typeof(T));
    }

    public static IntPtr CopyStruct<T>(T param)
    {
        if (param == null)
        {
            return IntPtr.Zero;
        }

        IntPtr src = Util_UnmanagedManager.AllocHGlobal(Marshal.SizeOf(param), true);

        Marshal.StructureToPtr(param, src, false);

        return src;
    }

    public static IntPtr CopyStruct<T>(List<T> param)
    {
        return CopyStruct<T>(param.ToArray());
    }

    public static IntPtr CopyStruct<T>(T[] param)
    {
        if (param == null || param.Length == 0)
        {
            return IntPtr.Zero;
        }

        IntPtr dst = IntPtr.Zero;
        int iStructSize = Marshal.SizeOf(typeof(T));

        if (param.Length > 0)
        {
            dst = Util_UnmanagedManager.AllocHGlobal(iStructSize * param.Length, true);
        }

        IntPtr startPos = new IntPtr(dst.ToInt64());
        for (int i = 0; i < param.Length; i++)
        {
            Marshal.StructureToPtr(param[i], startPos, false);
            startPos = new IntPtr(startPos.ToInt64() + iStructSize);
        }

        return dst;
    }

    public static void AddNexResultCallback(uint asyncId, NexAsyncCB callback)
    {
        s_NexAsyncCall.Add(asyncId, callback);
    }

    private static void AsyncResultCallback(ref List<WUNP_ASYNCRESULT_INT> AsyncResultList)
    {
        NexAsyncCB callback = null;

        if (AsyncResultList.Count < 1)
            return;

        // Result
        foreach (WUNP_ASYNCRESULT_INT res in AsyncResultList)
        {
            WUNP_LOG(string.Format("res.asyncNum:{0}", res.asyncNum));

            if (!Enum.IsDefined(typeof(WUNP_ASYNCRESULT_NUM), res.asyncNum))
            {
                WUNP_LOG("Undefined num {0} res.asyncId:{1}", res.asyncNum, res.asyncId);
                continue;
            }

            WUNP_LOG("{0} res.asyncId:{1}", res.asyncNum, res.asyncId);

            if ((res.netErrCode != 0) || ((res.returnCode & 0x80000000L) != 0) || ((res.errorCode & QRESULT_ERROR_BIT) != 0))
            {
                WUNP_LOG("*** NetworkErrorCode:{0}", res.netErrCode);
                WUNP_LOG("*** ReturnCode      :0x{0:x}", res.returnCode);
                WUNP_LOG("*** ErrorCode       :0x{0:x}", res.errorCode);
            }

            if (s_NexAsyncCall.ContainsKey(res.asyncId))
            {
                callback = s_NexAsyncCall[res.asyncId];
            }
            else
            {
                InitAsyncResultByAsyncId(res.asyncId);
                continue;
            }

            WUNP_ASYNCRESULT asyncArg;
            AsyncResult(res, out asyncArg);

            if (callback != null)
            {
                WUNP_LOG("AsyncResultCallback :{0} :{1}", res.asyncNum, res.asyncId);
                callback(asyncArg);
            }

            s_NexAsyncCall.Remove(res.asyncId);
            InitAsyncResultByAsyncId(res.asyncId);
        }
    }

    private static void AsyncResult(WUNP_ASYNCRESULT_INT res, out WUNP_ASYNCRESULT asyncArg)
    {
        asyncArg = new WUNP_ASYNCRESULT(res);

        switch (res.asyncNum)
        {
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETHTTPTHREADPRIORITY:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRELAYBUFFERSIZE:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETHTTPBUFFERSIZE:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETAPPROXORDER:
                if (res.pParam1.ToInt64() != 0)
                {
                   asyncArg.param1 = (uint)Marshal.ReadInt32(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_POSTMETA:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_POSTOBJECT:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = (ulong)Marshal.ReadInt64(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RATEOBJECT:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRATING:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUNP_DATASTORERATINGINFO(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETPERSISTENCEINFO:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUNP_DATASTOREPERSISTENCEINFO(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETPASSWORDINFO:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUNP_DATASTOREPASSWORDINFO(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETOBJECT:
                if (res.pParam1.ToInt64() != 0 && res.pParam2.ToInt64() != 0)
                {
                    uint dataSize = (uint)Marshal.ReadInt32(res.pParam2);
                    if (dataSize > 0)
                    {
                        byte[] data = new byte[dataSize];
                        Marshal.Copy(res.pParam1, data, 0, (int)dataSize);
                        asyncArg.param1 = data;
                    }
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SEARCHOBJECT:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SEARCHOBJECTLIGHT:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUNP_DATASTORESEARCHRESULT(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETMETA:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUNP_DATASTOREMETAINFO(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_POSTMETA_DATALIST:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_DELETEOBJECT_DATALIST:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_CHANGEMETA_DATALIST:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RESETRATING_DATALIST:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = DataStore_ExchangeResults(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RATEOBJECT_DATALIST:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RATEOBJECTSWITHPOSTING:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = DataStore_ExchangeRatingInfoList(res.pParam1);
                }
                if (res.pParam2.ToInt64() != 0)
                {
                    asyncArg.param2 = DataStore_ExchangeResults(res.pParam2);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETPERSISTENCEINFO_DATALIST:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = DataStore_ExchangePersistenceInfoList(res.pParam1);
                }
                if (res.pParam2.ToInt64() != 0)
                {
                    asyncArg.param2 = DataStore_ExchangeResults(res.pParam2);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETPASSWORDINFO_DATALIST:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = DataStore_ExchangePasswordInfoList(res.pParam1);
                }
                if (res.pParam2.ToInt64() != 0)
                {
                    asyncArg.param2 = DataStore_ExchangeResults(res.pParam2);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETMETA_DATALIST:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = DataStore_ExchangeMetaInfoList(res.pParam1);
                }
                if (res.pParam2.ToInt64() != 0)
                {
                    asyncArg.param2 = DataStore_ExchangeResults(res.pParam2);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRATING_DATALIST:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = DataStore_ExchangeRatingInfosList(res.pParam1);
                }
                if (res.pParam2.ToInt64() != 0)
                {
                    asyncArg.param2 = DataStore_ExchangeResults(res.pParam2);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETSTATS:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUNP_RANKINGSTATS(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETCOMMONDATA:
                if (res.pParam1.ToInt64() != 0)
                {
                    List<byte> commonData = new List<byte>();
                    CppArray commonArray = new CppArray(res.pParam1);
                    commonArray.ToList<byte>(ref commonData);
                    asyncArg.param1 = commonData;
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRANKING:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRANKINGBYPIDLIST:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRANKINGBYUIDLIST:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUNP_RANKINGRESULT(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETCACHEDTOPXRANKINGS:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = Ranking_ExchangeRankingCacheResults(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_NGSLOGIN:
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_CALC_PACKET:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = (uint)Marshal.ReadInt32(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETGAMESERVERTIME:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUNP_DATETIME(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_ACQUIRENEXUNIQUEID:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SUBSCRIBER_POSTCONTENT:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = (ulong)Marshal.ReadInt64(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_GENERATE_SYSTEMPASSWORD:
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_GET_SYSTEMPASSWORD:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = Session_ExchangeGeneratedSystemPassword(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_TRANSPORT_IS_SENDTARGET:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_ISABLELOGINDATACACHE:
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_ISUPDATABLESELECTIONPRIORITY:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = Marshal.ReadInt32(res.pParam1) == 1 ? true : false;
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_JOIN:
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_JOINRANDOM:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = Marshal.ReadInt32(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_TRANSPORT_GET_THROUGHPUTLIMIT:
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_TRANSPORT_GET_SENDPROGRESS:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = (uint)Marshal.ReadInt32(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETCOMMONDATA:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUNP_RANKING2COMMONDATA(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETRANKING:
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETRANKINGBYLISTPARAM:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUNP_RANKING2INFO(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETCATEGORYSETTING:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUNP_RANKING2CATEGORYSETTING(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_TRANSPORT_GET_CURRENT_TRANSFERSETTING:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = new WUPP_TRANSPORT_TRANSFERSETTING(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SESSION_BROWSE:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = Session_ExchangeSessionInfoList(res.pParam1);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_CLONE_TRYLOCK:
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_CLONE_UNLOCK:
            case WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_CLONE_GET_LOCKSTATUS:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = (uint)Marshal.ReadInt32(res.pParam1);
                }
                if (res.pParam2.ToInt64() != 0)
                {
                    asyncArg.param2 = Marshal.ReadInt32(res.pParam2);
                }
                break;
            case WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SUBSCRIBER_GETCONTENTS:
                if (res.pParam1.ToInt64() != 0)
                {
                    asyncArg.param1 = Subscriber_ExchangeSubscriberContentsList(res.pParam1);
                }
                break;
        }
    }

    private static uint PublishAsyncId()
    {
        m_AsyncId++;
        if (m_AsyncId >= uint.MaxValue)
        {
            m_AsyncId = 1;
        }

        return m_AsyncId;
    }

    public static bool InitializeNexAsync(uint libFlag, ref uint asyncId, int interval = 100)
    {
        asyncId = PublishAsyncId();
        return InitializeNex(libFlag, asyncId, interval);
    }

    public static bool FinalizeNexAsync(uint libFlag, ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return FinalizeNex(libFlag, asyncId);
    }

    // NGS
    public static bool NGSLoginAsync(WUNP_NGSINFO info, ref uint asyncId)
    {
        bool ret;

        List<IntPtr> memList = new List<IntPtr>(); 
        IntPtr ptrInfo = info.ExchangeIntPtr(ref memList);

        asyncId = PublishAsyncId();

        ret = NGSLoginAsyncInt(ptrInfo, asyncId);

        foreach (IntPtr mem in memList)
        {
            Util_UnmanagedManager.FreeHGlobal(mem, true);
        }

        return ret;
    }

    public static void NGSLoginResult(ref WUNP_ASYNCRESULT asyncResult, ref uint principalId)
    {
        asyncResult.GetAsyncResultParam1<uint>(ref principalId);
    }

    public static bool GetNexUniqueIDAsync(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        bool ret = GetNexUniqueIDAsyncInt(asyncId);

        return ret;
    }

    public static void GetNexUniqueIDResult(ref WUNP_ASYNCRESULT asyncResult, ref ulong nexUniqueId)
    {
        asyncResult.GetAsyncResultParam1<ulong>(ref nexUniqueId);
    }

    public static bool NGSLogoutAsync(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return NGSLogoutAsyncInt(asyncId);
    }

    // NASC
    public static bool TestConnectivityAsync(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return TestConnectivityAsyncInt(asyncId);
    }

    public static void TestConnectivityResult(ref WUNP_ASYNCRESULT asyncResult, ref bool result)
    {
        result = (asyncResult.netErrCode == 0);
    }

    // NCCcommon
    public static bool GetGameServerTime(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return GetGameServerTimeInt(asyncId);
    }

    public static void GetGameServerTimeResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_DATETIME time)
    {
        asyncResult.GetAsyncResultParam1<WUNP_DATETIME>(ref time);
    }

    public static bool EnableLoginDataCache(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return EnableLoginDataCacheInt(asyncId);
    }

    public static bool DisableLoginDataCache(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return DisableLoginDataCacheInt(asyncId);
    }

    public static bool IsAbleLoginDataCache(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return IsAbleLoginDataCacheInt(asyncId);
    }

    public static void IsAbleLoginDataCacheResult(ref WUNP_ASYNCRESULT asyncResult, ref bool isAble)
    {
        asyncResult.GetAsyncResultParam1<bool>(ref isAble);
    }

    // Debug
    public static void DumpNexAsyncCallList()
    {
    }

    private static void WUNP_LOG(string str)
    {
#if WIIU_NEXPLUGIN_LOG
        UnityEngine.Debug.Log(str);
#endif
    }

    private static void WUNP_LOG(string format, params object[] arg)
    {
#if WIIU_NEXPLUGIN_LOG
        UnityEngine.Debug.LogFormat(format, arg);
#endif
    }

    // NEX::DataStore
    private static List<WUNP_DATASTORERESULT> DataStore_ExchangeResults(IntPtr src)
    {
        List<WUNP_DATASTORERESULT> res = new List<WUNP_DATASTORERESULT>();

        CppArray_INT array = new CppArray_INT(src);
        CppArray temp = new CppArray(array.ptr);
        temp.ToList(ref res);

        return res;
    }

    private static List<WUNP_DATASTORERATINGINFO> DataStore_ExchangeRatingInfoList(IntPtr src)
    {
        List<WUNP_DATASTORERATINGINFO> res = new List<WUNP_DATASTORERATINGINFO>();

        CppArray_INT array = new CppArray_INT(src);
        CppArray temp = new CppArray(array.ptr);
        temp.ToList(ref res);

        return res;
    }

    private static List<List<WUNP_DATASTORERATINGINFO>> DataStore_ExchangeRatingInfosList(IntPtr src)
    {
        List<List<WUNP_DATASTORERATINGINFO>> res = new List<List<WUNP_DATASTORERATINGINFO>>();
        List<IntPtr> ptrList = new List<IntPtr>();

        CppArray array = new CppArray(src);
        array.ToList<IntPtr>(ref ptrList);
        foreach (IntPtr sub in ptrList)
        {
            List<WUNP_DATASTORERATINGINFO> subList= new List<WUNP_DATASTORERATINGINFO>();
            CppArray_INT subArray = new CppArray_INT(sub);
            CppArray temp = new CppArray(subArray.ptr);
            temp.ToList(ref subList);
            res.Add(subList);
        }

        return res;
    }

    private static List<WUNP_DATASTOREPERSISTENCEINFO> DataStore_ExchangePersistenceInfoList(IntPtr src)
    {
        List<WUNP_DATASTOREPERSISTENCEINFO> res = new List<WUNP_DATASTOREPERSISTENCEINFO>();

        CppArray_INT array = new CppArray_INT(src);
        CppArray temp = new CppArray(array.ptr);
        temp.ToList(ref res);

        return res;
    }

    private static List<WUNP_DATASTOREPASSWORDINFO> DataStore_ExchangePasswordInfoList(IntPtr src)
    {
        List<WUNP_DATASTOREPASSWORDINFO> res = new List<WUNP_DATASTOREPASSWORDINFO>();

        CppArray_INT array = new CppArray_INT(src);
        CppArray temp = new CppArray(array.ptr);
        temp.ToList(ref res);

        return res;
    }

    private static List<WUNP_DATASTOREMETAINFO> DataStore_ExchangeMetaInfoList(IntPtr src)
    {
        List<WUNP_DATASTOREMETAINFO> res = new List<WUNP_DATASTOREMETAINFO>();
        List<IntPtr> ptrList = new List<IntPtr>();
        
        CppArray_INT array = new CppArray_INT(src);
        CppArray temp = new CppArray(array.ptr);
        temp.ToList<IntPtr>(ref ptrList);
        foreach (IntPtr sub in ptrList)
        {
            res.Add(new WUNP_DATASTOREMETAINFO(sub));
        }

        return res;
    }

    public static bool DataStore_PostObjectAsync<T>(ref uint asyncId, ref WUNP_DATASTOREPOSTPARAM pParam, ref T[] array, int timeOut = 0) where T : struct
    {
        bool ret;

        List<IntPtr> memList = new List<IntPtr>();

        IntPtr ptrArray = CopyStruct<T>(array);
        memList.Add(ptrArray);

        // Exchange int
        uint arraySize = (uint)(Marshal.SizeOf(typeof(T)) * array.Length);
        IntPtr ptrInfo = pParam.ExchangeIntPtr(ref memList, arraySize);

        // PostAsyncCall
        asyncId = PublishAsyncId();
        ret = DataStore_PostObjectAsyncInt(ptrInfo, ptrArray, asyncId, timeOut);

        foreach (IntPtr mem in memList)
        {
            Util_UnmanagedManager.FreeHGlobal(mem, true);
        }

        return ret;
    }

    public static void DataStore_PostObjectResult(ref WUNP_ASYNCRESULT asyncResult, ref ulong dataId)
    {
        asyncResult.GetAsyncResultParam1<ulong>(ref dataId);
    }
}
