/*
 * Exposes the plugin's data store operations as static wrappers. Each one copies its managed
 * request structures into unmanaged memory, passes those pointers and a freshly published async id
 * to a native entry point, and frees the memory once the call returns. A request wrapper that gets
 * past its argument checks reports the id through its ref asyncId argument and returns the native
 * call's bool. When the operation finishes, the caller passes its WUNP_ASYNCRESULT to the matching
 * Result method, which copies result parameter 1 and, for some list operations, parameter 2 into
 * the caller's ref arguments. The list variants build a container struct whose flags tell the
 * native side whether one parameter is shared by all ids or each entry carries its own.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

public partial class WiiUNexPlugin
{
    //	Post Object Meta & Data
    //入力したメタ情報そのものをデータ蓄積サーバに送信して、存在確認のある決められたタイプのオブジェクトに対し、メタ情報をデータベース上に書き込む関数。
    //DataStorePostObjectAsyncの場合は、送信したメタ情報そのものをデータ蓄積サーバに送信して決められたタイプのオブジェクトに対し、メタ情報をデータベース上に書き込む関数。送信したデータ自身は書き込まない。
    public static bool DataStore_PostMetaAsync(ref uint asyncId, ref WUNP_DATASTOREPOSTPARAM pParam, int timeOut = 0)
    {
        // Collects every unmanaged block that ExchangeIntPtr allocates for the parameter and
        // anything it references, so that the loop after the native call can free all of them
        // together.
        List<IntPtr> td = new List<IntPtr>();

        IntPtr param = pParam.ExchangeIntPtr(ref td);

        // The id is published before the native call so the caller can match the later
        // WUNP_ASYNCRESULT to this request; asyncId stays assigned even when the call returns
        // false.
        asyncId = PublishAsyncId();
        bool ret = DataStore_PostMetaAsyncInt(param, asyncId, timeOut);

        // The unmanaged copies live only for the length of the native call; they are released as
        // soon as it returns, whatever it returned.
        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }
    /// <summary>
    /// Copies the first parameter of a completed post result into dataId, read as a ulong.
    /// </summary>
    public static void DataStore_PostMetaResult(ref WUNP_ASYNCRESULT asyncResult, ref ulong dataId)
    {
        asyncResult.GetAsyncResultParam1<ulong>(ref dataId);
    }

    /// <summary>
    /// Marshals and sends pParam exactly as the overload above does, through the same native entry
    /// point and with the same cleanup.
    /// </summary>
    public static bool DataStore_PostMetaAsync(ref uint asyncId, ulong dataId, ref WUNP_DATASTOREPOSTPARAM pParam, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        IntPtr param = pParam.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_PostMetaAsyncInt(param, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }

    //入力したメタ情報そのものをデータ蓄積サーバに送信して、存在確認のある決められたタイプのオブジェクトに対し、メタ情報をデータベース上に書き込む関数。
    //DataStorePostObjectAsyncByDataListの場合は、入力したデータ本体をデータ蓄積サーバに送信して、決められたタイプのオブジェクトに対し、メタ情報をデータベース上に書き込む関数。送信したデータ自身は書き込まない。
    public static bool DataStore_PostMetaAsyncByDataList(ref uint asyncId, ref Dictionary<ulong, WUNP_DATASTOREPOSTPARAM> pParam, bool transactional = true, int timeOut = 0)
    {
        // Every allocation made while flattening the container and its nested lists lands here so
        // it can be freed after the call.
        List<IntPtr> tds = new List<IntPtr>();

        WUNP_DATASTOREDATALIST dataList = new WUNP_DATASTOREDATALIST();

        dataList.transactional = transactional;
        // False marks that dataStorePostParams holds one entry per id rather than a single shared
        // parameter.
        dataList.useOneDataStorePostParam = false;

        // Keys and Values of a Dictionary enumerate in matching order, so dataIds[i] and
        // dataStorePostParams[i] come from the same pair; for example {5: A, 9: B} becomes ids [5,
        // 9] with params [A, B].
        dataList.dataIds = new List<ulong>(pParam.Keys);
        dataList.dataStorePostParams = new List<WUNP_DATASTOREPOSTPARAM>(pParam.Values);

        IntPtr dataListPtr = dataList.ExchangeIntPtr(ref tds);

        asyncId = PublishAsyncId();
        // List posts go through the native post-object list entry; the container's flag and lists
        // carry the difference from a single post.
        bool ret = DataStore_PostObjectAsyncByDataListInt(dataListPtr, asyncId, timeOut);

        foreach (var td in tds)
            Util_UnmanagedManager.FreeHGlobal(td);

        return ret;
    }

    //入力したメタ情報そのものをデータ蓄積サーバに送信して、存在確認のある決められたタイプのオブジェクトに対し、メタ情報をデータベース上に書き込む関数。
    //DataStorePostObjectAsyncByDataListの場合は、入力したデータ本体をデータ蓄積サーバに送信して、決められたタイプのオブジェクトに対し、メタ情報をデータベース上に書き込む関数。送信したデータ自身は書き込まない。
    public static bool DataStore_PostMetaAsyncByDataList(ref uint asyncId, ref List<ulong> dataIds, ref WUNP_DATASTOREPOSTPARAM pParam, bool transactional = true, int timeOut = 0)
    {
        List<IntPtr> tds = new List<IntPtr>();

        // A null id list returns false before any id is published or memory is allocated, so
        // asyncId keeps whatever value the caller passed in.
        if (dataIds == null)
            return false;

        WUNP_DATASTOREDATALIST dataList = new WUNP_DATASTOREDATALIST();

        dataList.transactional = transactional;
        // True marks that the single entry added below is shared by every id in dataIds.
        dataList.useOneDataStorePostParam = true;

        // The caller's list reference is assigned directly, not copied.
        dataList.dataIds = dataIds;
        // Holds exactly one parameter, so ids [5, 9] are paired with the one entry A instead of
        // one entry per id.
        dataList.dataStorePostParams = new List<WUNP_DATASTOREPOSTPARAM>();
        dataList.dataStorePostParams.Add(pParam);

        IntPtr dataListPtr = dataList.ExchangeIntPtr(ref tds);

        asyncId = PublishAsyncId();
        bool ret = DataStore_PostObjectAsyncByDataListInt(dataListPtr, asyncId, timeOut);

        foreach (var td in tds)
            Util_UnmanagedManager.FreeHGlobal(td);

        return ret;
    }
    /// <summary>
    /// Copies the first parameter of a completed list post into resultList.
    /// </summary>
    public static void DataStore_PostMetaByDataListResult(ref WUNP_ASYNCRESULT asyncResult, ref List<WUNP_DATASTORERESULT> resultList)
    {
        asyncResult.GetAsyncResultParam1<List<WUNP_DATASTORERESULT>>(ref resultList);
    }

    //	Suspended Model
    public static bool DataStore_CompleteSuspendedPostObjectAsync(ref uint asyncId, ref List<ulong> dataIds, int timeOut = 0)
    {
        List<IntPtr> tds = new List<IntPtr>();
        // Turns the id list into one contiguous unmanaged array; CppArray records its allocations
        // in tds so the loop below can free them.
        IntPtr param = CppArray.ListToIntPtr(ref tds, ref dataIds);

        asyncId = PublishAsyncId();
        bool ret = DataStore_CompleteSuspendedPostObjectAsyncInt(param, asyncId, timeOut);

        foreach (var td in tds)
            Util_UnmanagedManager.FreeHGlobal(td);

        return ret;
    }

    //	Search Objects by Metadata
    public static bool DataStore_SearchObjectAsync(ref uint asyncId, ref WUNP_DATASTORESEARCHPARAM pParam, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        // ExchangeIntPtr flattens the search parameter and whatever it references into unmanaged
        // memory and adds each block to td.
        IntPtr param = pParam.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_SearchObjectAsyncInt(param, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }
    /// <summary>
    /// A search result is read from the first result parameter as one WUNP_DATASTORESEARCHRESULT.
    /// </summary>
    public static void DataStore_SearchObjectResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_DATASTORESEARCHRESULT result)
    {
        asyncResult.GetAsyncResultParam1<WUNP_DATASTORESEARCHRESULT>(ref result);
    }

    /// <summary>
    /// Takes the same parameter type and marshaling as DataStore_SearchObjectAsync; the wrapper
    /// differs only in the native entry it calls, and its result is read the same way.
    /// </summary>
    public static bool DataStore_SearchObjectLightAsync(ref uint asyncId, ref WUNP_DATASTORESEARCHPARAM pParam, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        IntPtr param = pParam.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_SearchObjectLightAsyncInt(param, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }
    public static void DataStore_SearchObjectLightResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_DATASTORESEARCHRESULT result)
    {
        asyncResult.GetAsyncResultParam1<WUNP_DATASTORESEARCHRESULT>(ref result);
    }

    //	Delete Object
    public static bool DataStore_DeleteObjectAsync(ref uint asyncId, ref WUNP_DATASTOREDELETEPARAM pParam, int timeOut = 0)
    {
        // The delete parameter is copied as one flat block by CopyStruct, so a single FreeHGlobal
        // after the call releases it.
        IntPtr param = CopyStruct(pParam);

        asyncId = PublishAsyncId();
        bool ret = DataStore_DeleteObjectAsyncInt(param, asyncId, timeOut);

        Util_UnmanagedManager.FreeHGlobal(param);

        return ret;
    }
    public static bool DataStore_DeleteObjectAsync(ref uint asyncId, ulong dataId, int timeOut = 0)
    {
        // Builds a delete parameter with only dataId set; every other field keeps its default
        // value.
        IntPtr param = CopyStruct(new WUNP_DATASTOREDELETEPARAM { dataId = dataId });

        asyncId = PublishAsyncId();
        bool ret = DataStore_DeleteObjectAsyncInt(param, asyncId, timeOut);

        Util_UnmanagedManager.FreeHGlobal(param);

        return ret;
    }

    public static bool DataStore_DeleteObjectAsyncByDataList(ref uint asyncId, ref List<WUNP_DATASTOREDELETEPARAM> pParam, bool transactional = true, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        WUNP_DATASTOREDELETEDATALIST deleteList = new WUNP_DATASTOREDELETEDATALIST();

        deleteList.transactional = transactional;
        // The caller's list is used directly as the container's parameter list, one delete
        // parameter per entry.
        deleteList.dataStoreDeleteParams = pParam;

        IntPtr deleteListPtr = deleteList.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_DeleteObjectAsyncByDataListInt(deleteListPtr, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }
    public static bool DataStore_DeleteObjectAsyncByDataList(ref uint asyncId, ref List<ulong> dataIds, bool transactional = true, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        WUNP_DATASTOREDELETEDATALIST deleteList = new WUNP_DATASTOREDELETEDATALIST();
        List<WUNP_DATASTOREDELETEPARAM> pParams = new List<WUNP_DATASTOREDELETEPARAM>();
        // Wraps each id in its own delete parameter. An empty list sends an empty batch, and a
        // null list throws from the foreach before any id is published.
        foreach (var id in dataIds)
            pParams.Add(new WUNP_DATASTOREDELETEPARAM(id));

        deleteList.transactional = transactional;
        deleteList.dataStoreDeleteParams = pParams;

        IntPtr deleteListPtr = deleteList.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_DeleteObjectAsyncByDataListInt(deleteListPtr, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }
    /// <summary>
    /// Copies the first parameter of a completed list delete into resultList.
    /// </summary>
    public static void DataStore_DeleteObjectByDataListResult(ref WUNP_ASYNCRESULT asyncResult, ref List<WUNP_DATASTORERESULT> resultList)
    {
        asyncResult.GetAsyncResultParam1<List<WUNP_DATASTORERESULT>>(ref resultList);
    }

    //	Update Object Data
    public static bool DataStore_UpdateObjectAsync<T>(ref uint asyncId, ref WUNP_DATASTOREUPDATEPARAM pParam, ref T[] array, int timeOut = 0) where T : struct
    {
        List<IntPtr> td = new List<IntPtr>();
        // The payload array is copied into unmanaged memory, and the pointer is tracked so it is
        // freed together with the parameter.
        IntPtr data = CopyStruct(array);
        td.Add(data);

        // The payload size in bytes is the element size times the element count, multiplied as
        // uint; for example, 10 four-byte elements give 40.
        uint size = (uint)Marshal.SizeOf(typeof(T)) * (uint)(array.Length);

        // The size is set before CopyStruct so the unmanaged copy carries it. Because pParam is
        // passed by ref, the caller's struct keeps the new size too.
        pParam.size = size;

        IntPtr param = CopyStruct(pParam);
        td.Add(param);

        asyncId = PublishAsyncId();
        // The parameter and the payload reach the native side as two separate pointers.
        bool ret = DataStore_UpdateObjectAsyncInt(param, data, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }

    //	Get Object Data
    public static bool DataStore_GetObjectAsync(ref uint asyncId, ref WUNP_DATASTOREGETPARAM pParam, uint getBufSize, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        IntPtr param = pParam.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        // getBufSize goes to the native call as its own argument, not inside the marshaled
        // parameter.
        bool ret = DataStore_GetObjectAsyncInt(param, getBufSize, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }
    public static void DataStore_GetObjectResult(ref WUNP_ASYNCRESULT asyncResult, ref byte[] data)
    {
        // The object's contents are read from the first result parameter as a byte array.
        asyncResult.GetAsyncResultParam1<byte[]>(ref data);
    }

    //	Touch Object
    public static bool DataStore_TouchObjectAsync(ref uint asyncId, ref WUNP_DATASTORETOUCHPARAM pParam, int timeOut = 0)
    {
        // The touch parameter is a flat copy, released by the single FreeHGlobal after the call.
        IntPtr param = CopyStruct(pParam);

        asyncId = PublishAsyncId();
        bool ret = DataStore_TouchObjectAsyncInt(param, asyncId, timeOut);

        Util_UnmanagedManager.FreeHGlobal(param);

        return ret;
    }

    //	Get Metadata
    public static bool DataStore_GetMetaAsync(ref uint asyncId, ref WUNP_DATASTOREGETMETAPARAM pParam, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        IntPtr param = pParam.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_GetMetaAsyncInt(param, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }
    public static void DataStore_GetMetaResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_DATASTOREMETAINFO info)
    {
        // A single meta read returns one WUNP_DATASTOREMETAINFO in the first result parameter.
        asyncResult.GetAsyncResultParam1<WUNP_DATASTOREMETAINFO>(ref info);
    }

    public static bool DataStore_GetMetaAsyncByDataList(ref uint asyncId, ref List<ulong> dataIds, ref WUNP_DATASTOREGETMETAPARAM pParam, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        WUNP_DATASTOREGETMETADATALIST getList = new WUNP_DATASTOREGETMETADATALIST();
        getList.dataIds = dataIds;
        getList.dataStoreGetMetaParams = new List<WUNP_DATASTOREGETMETAPARAM>();
        getList.dataStoreGetMetaParams.Add(pParam);
        // True marks the request as keyed by dataIds, with the one entry in dataStoreGetMetaParams
        // shared across those ids.
        getList.useDataId = true;

        IntPtr getListPtr = getList.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_GetMetaAsyncByDataListInt(getListPtr, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }

    public static bool DataStore_GetMetaAsyncByDataList(ref uint asyncId, ref List<WUNP_DATASTOREGETMETAPARAM> pParam, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        WUNP_DATASTOREGETMETADATALIST getList = new WUNP_DATASTOREGETMETADATALIST();
        getList.dataStoreGetMetaParams = pParam;
        // False marks that each entry in pParam stands on its own; dataIds is not assigned on this
        // path.
        getList.useDataId = false;

        IntPtr getListPtr = getList.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_GetMetaAsyncByDataListInt(getListPtr, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }
    public static void DataStore_GetMetaByDataListResult(ref WUNP_ASYNCRESULT asyncResult, ref List<WUNP_DATASTOREMETAINFO> info, ref List<WUNP_DATASTORERESULT> resultList)
    {
        // List meta reads use two result parameters: parameter 1 holds the meta info list and
        // parameter 2 the result list.
        asyncResult.GetAsyncResultParam1<List<WUNP_DATASTOREMETAINFO>>(ref info);
        asyncResult.GetAsyncResultParam2<List<WUNP_DATASTORERESULT>>(ref resultList);
    }

    //	Change Metadata
    public static bool DataStore_ChangeMetaAsync(ref uint asyncId, ref WUNP_DATASTORECHANGEMETAPARAM pParam, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        IntPtr param = pParam.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_ChangeMetaAsyncInt(param, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;

    }
    public static bool DataStore_ChangeMetaAsyncByDataList(ref uint asyncId, ref List<ulong> dataIds, ref WUNP_DATASTORECHANGEMETAPARAM pParam, bool transactional = true, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        WUNP_DATASTORECHANGEMETADATALIST getList = new WUNP_DATASTORECHANGEMETADATALIST();
        getList.dataIds = dataIds;
        getList.dataStoreChangeMetaParams = new List<WUNP_DATASTORECHANGEMETAPARAM>();
        getList.dataStoreChangeMetaParams.Add(pParam);
        getList.transactional = transactional;
        // As with the meta read, useDataId true pairs every id in dataIds with the single change
        // parameter; transactional is passed through unchanged.
        getList.useDataId = true;

        IntPtr getListPtr = getList.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_ChangeMetaAsyncByDataListInt(getListPtr, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }

    public static bool DataStore_ChangeMetaAsyncByDataList(ref uint asyncId, ref List<WUNP_DATASTORECHANGEMETAPARAM> pParam, bool transactional = true, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        WUNP_DATASTORECHANGEMETADATALIST getList = new WUNP_DATASTORECHANGEMETADATALIST();
        getList.dataStoreChangeMetaParams = pParam;
        getList.transactional = transactional;
        // False sends the caller's change parameters as they are, without dataIds.
        getList.useDataId = false;

        IntPtr getListPtr = getList.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_ChangeMetaAsyncByDataListInt(getListPtr, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }

    public static void DataStore_ChangeMetaByDataListResult(ref WUNP_ASYNCRESULT asyncResult, ref List<WUNP_DATASTORERESULT> resultList)
    {
        // Copies the first parameter of a completed list change into resultList.
        asyncResult.GetAsyncResultParam1<List<WUNP_DATASTORERESULT>>(ref resultList);
    }

    //	Rate Object
    public static bool DataStore_RateObjectAsync(ref uint asyncId, ref WUNP_DATASTORERATINGTARGET pTarget, ref WUNP_DATASTORERATEOBJECTPARAM pRateParam, int timeOut = 0)
    {
        // The rating parameter and the target are copied into separate flat blocks; the native
        // call receives the target first, then the parameter.
        IntPtr param = CopyStruct(pRateParam);
        IntPtr target = CopyStruct(pTarget);

        asyncId = PublishAsyncId();
        bool ret = DataStore_RateObjectAsyncInt(target, param, asyncId, timeOut);

        Util_UnmanagedManager.FreeHGlobal(param);
        Util_UnmanagedManager.FreeHGlobal(target);

        return ret;
    }
    public static void DataStore_RateObjectResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_DATASTORERATINGINFO info)
    {
        // A single rating returns one WUNP_DATASTORERATINGINFO in the first result parameter.
        asyncResult.GetAsyncResultParam1<WUNP_DATASTORERATINGINFO>(ref info);
    }

    public static bool DataStore_RateObjectAsyncByDataList(ref uint asyncId, ref List<WUNP_DATASTORERATINGTARGET> pTargets, ref WUNP_DATASTORERATEOBJECTPARAM pParam, bool transactional = true, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        WUNP_DATASTORERATEOBJECTDATALIST getList = new WUNP_DATASTORERATEOBJECTDATALIST();
        getList.dataStoreRatingTargets = pTargets;
        getList.dataStoreRateObjectParams = new List<WUNP_DATASTORERATEOBJECTPARAM>();
        getList.dataStoreRateObjectParams.Add(pParam);
        getList.transactional = transactional;
        // True marks that the one rating parameter added above is shared by every target in
        // dataStoreRatingTargets.
        getList.useOneDataStoreRateObjectParam = true;

        IntPtr getListPtr = getList.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_RateObjectAsyncByDataListInt(getListPtr, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }

    public static bool DataStore_RateObjectAsyncByDataList(ref uint asyncId, ref List<WUNP_DATASTORERATINGTARGET> pTargets, ref List<WUNP_DATASTORERATEOBJECTPARAM> pParam, bool transactional = true, int timeOut = 0)
    {
        List<IntPtr> td = new List<IntPtr>();

        WUNP_DATASTORERATEOBJECTDATALIST getList = new WUNP_DATASTORERATEOBJECTDATALIST();
        getList.dataStoreRatingTargets = pTargets;
        getList.dataStoreRateObjectParams = pParam;
        getList.transactional = transactional;
        // False marks that the caller's rating parameter list is used as given rather than shared.
        getList.useOneDataStoreRateObjectParam = false;

        IntPtr getListPtr = getList.ExchangeIntPtr(ref td);

        asyncId = PublishAsyncId();
        bool ret = DataStore_RateObjectAsyncByDataListInt(getListPtr, asyncId, timeOut);

        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;
    }
    public static void DataStore_RateObjectByDataListResult(ref WUNP_ASYNCRESULT asyncResult, ref List<WUNP_DATASTORERATINGINFO> info, ref List<WUNP_DATASTORERESULT> resultList)
    {
        // Rating info comes from result parameter 1 and the result list from parameter 2, the same
        // layout as list meta reads.
        asyncResult.GetAsyncResultParam1<List<WUNP_DATASTORERATINGINFO>>(ref info);
        asyncResult.GetAsyncResultParam2<List<WUNP_DATASTORERESULT>>(ref resultList);
    }

    public static bool DataStore_RateObjectsWithPosting(ref uint asyncId, ref List<WUNP_DATASTORERATINGTARGET> pParam, ref List<WUNP_DATASTORERATEOBJECTPARAM> pObject, ref List<WUNP_DATASTOREPOSTPARAM> pPostParam, bool transactional = true, int timeOut = 0)
    {
        // Passes the caller's lists unchanged with useOneParam false; the private overload is
        // chosen because it is the only one taking two bools.
        return DataStore_RateObjectsWithPosting(ref asyncId, ref pParam, ref pObject, ref pPostParam, false, transactional, timeOut);
    }

    public static bool DataStore_RateObjectsWithPosting(ref uint asyncId, ref List<WUNP_DATASTORERATINGTARGET> pParam, ref WUNP_DATASTORERATEOBJECTPARAM pObject, ref WUNP_DATASTOREPOSTPARAM pPostParam, bool transactional = true, int timeOut = 0)
    {
        // Wraps the single rating parameter and the single post parameter in one-element lists.
        // useOneParam is then true so the native side gets them flagged as shared entries.
        List<WUNP_DATASTORERATEOBJECTPARAM> pObjects = new List<WUNP_DATASTORERATEOBJECTPARAM>();
        pObjects.Add(pObject);

        List<WUNP_DATASTOREPOSTPARAM> pPostParams = new List<WUNP_DATASTOREPOSTPARAM>();
        pPostParams.Add(pPostParam);

        return DataStore_RateObjectsWithPosting(ref asyncId, ref pParam, ref pObjects, ref pPostParams, true, transactional, timeOut);
    }

    /// <summary>
    /// Shared worker for both public overloads. It marshals targets and rating parameters as flat
    /// arrays, marshals post parameters as an array of pointers, calls the native entry, then frees
    /// everything recorded in td.
    /// </summary>
    private static bool DataStore_RateObjectsWithPosting(ref uint asyncId, ref List<WUNP_DATASTORERATINGTARGET> pParam, ref List<WUNP_DATASTORERATEOBJECTPARAM> pObject, ref List<WUNP_DATASTOREPOSTPARAM> pPostParam, bool useOneParam, bool transactional, int timeOut = 0)
    {
        bool ret;
        List<IntPtr> td = new List<IntPtr>();

        // Targets and rating parameters are each marshaled as one contiguous unmanaged array, with
        // the blocks recorded in td.
        IntPtr paramsPtr = CppArray.ListToIntPtr<WUNP_DATASTORERATINGTARGET>(ref td, ref pParam);
        IntPtr objectsPtr = CppArray.ListToIntPtr<WUNP_DATASTORERATEOBJECTPARAM>(ref td, ref pObject);

        List<IntPtr> postParamPtr = new List<IntPtr>();
        // Each post parameter is marshaled into its own block, with 0 as the extra ExchangeIntPtr
        // argument. The returned pointer is kept, and its allocations are recorded in td.
        foreach (var pPost in pPostParam)
            postParamPtr.Add(pPost.ExchangeIntPtr(ref td, 0));

        // The gathered pointers become an unmanaged array of pointers, so the native side gets one
        // pointer per post parameter rather than the structs inline. This array is tracked in td
        // as well.
        IntPtr postParamsPtr = CppArray.ListToIntPtr<IntPtr>(ref td, ref postParamPtr);

        asyncId = PublishAsyncId();
        // Both flags are passed as ints, 1 for true and 0 for false.
        ret = DataStore_RateObjectsWithPostingInt(paramsPtr, objectsPtr, postParamsPtr, useOneParam ? 1 : 0, transactional ? 1 : 0, asyncId, timeOut);

        // Frees the per-post blocks, the pointer array and both flat arrays only after the native
        // call has returned.
        foreach (var t in td)
            Util_UnmanagedManager.FreeHGlobal(t);

        return ret;

    }
}
