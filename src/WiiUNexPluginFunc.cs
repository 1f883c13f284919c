/*
 * Wraps the native ranking, subscriber, clone, network and session calls for managed callers.
 * Wrappers that take structured arguments copy them into unmanaged memory and record every block
 * in a list. They then take a new id from PublishAsyncId, call the matching native function with
 * that id, and free every recorded block before returning the native success flag. Outcomes come
 * back later: UpdateNexPiaPlugin pulls the batch of finished results from native code and hands it
 * to AsyncResultCallback, and the *Result methods then read typed values out of a
 * WUNP_ASYNCRESULT. The same update call also fills the caller's lists with received transport
 * packets, session updates, synchronized data and changed clone elements.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// NEXpia関連のWii UのネイティブAPIを呼び出すC#関数
/// （Common）
/// </summary>
public partial class WiiUNexPlugin
{
    /// <summary>
    /// [C#] Ranking2_GetCommonDataResult関数
    /// </summary>
    public static void Ranking2_GetCommonDataResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_RANKING2COMMONDATA data)
    {
        // Reads the first parameter of a finished result into data; nothing here checks the
        // result's id, so the caller must pass the result that belongs to the matching request.
        asyncResult.GetAsyncResultParam1(ref data);
    }
    
    /// <summary>
    /// [C#] Ranking2_DeleteCommonDataAsync関数
    /// （非同期で実行されます）
    /// </summary>
    public static bool Ranking2_DeleteCommonDataAsync(ref uint asyncId, ulong nexUniqueId = 0, int timeOut = 0)
    {
        // The id reaches the caller through the ref before the native call is made, so it is set
        // even when the call returns false; it is the key the caller keeps to recognise the later
        // result.
        asyncId = PublishAsyncId();
        return Ranking2_DeleteCommonDataAsyncInt(nexUniqueId, asyncId, timeOut);
    }
    
    /// <summary>
    /// [C#] Ranking2_GetRankingAsync関数
    /// （非同期で実行されます）
    /// </summary>
    public static bool Ranking2_GetRankingAsync(ref uint asyncId, ref WUNP_RANKING2GETPARAM pParam, int timeOut = 0)
    {
        bool ret;

        // Every unmanaged block that ExchangeIntPtr allocates for the parameter and its nested
        // data is added to pointers, so the loop below can free them all in one pass.
        List<System.IntPtr> pointers = new List<System.IntPtr>();
        System.IntPtr ptrInParam = pParam.ExchangeIntPtr(ref pointers);

        // The id is taken only after marshalling, so an exception while copying the parameter
        // leaves asyncId unchanged.
        asyncId = PublishAsyncId();
        ret = Ranking2_GetRankingAsyncInt(ptrInParam, asyncId, timeOut);

        // Buffers are released right after the native call returns, so they exist only for the
        // span of that synchronous call; the result is held in ret so freeing happens before it is
        // returned.
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);

        return ret;
    }
    
    /// <summary>
    /// [C#] Ranking2_GetRankingResult関数
    /// </summary>
    public static void Ranking2_GetRankingResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_RANKING2INFO info)
    {
        // Ranking data comes from the first result parameter, read the same way as for by-list
        // requests.
        asyncResult.GetAsyncResultParam1(ref info);
    }
    
    /// <summary>
    /// [C#] Ranking2_GetRankingByListAsync関数
    /// （非同期で実行されます）
    /// </summary>
    public static bool Ranking2_GetRankingByListAsync(ref uint asyncId, ref WUNP_RANKING2GETBYLISTPARAM pParam, ref List<uint> principalIdList, int timeOut = 0)
    {
        bool ret;

        List<System.IntPtr> pointers = new List<System.IntPtr>();
        System.IntPtr ptrInParam = pParam.ExchangeIntPtr(ref pointers);
        
        // Two layers are marshalled: the ranking parameter and the principal id list each become
        // unmanaged blocks recorded in pointers, then a wrapper struct holds the two addresses.
        WUNP_GETRANKINGBYLISTPARAM_INT arg = new WUNP_GETRANKINGBYLISTPARAM_INT();
        arg.ranking2GetByListParam = ptrInParam;
        arg.principalIdList = CppArray.ListToIntPtr(ref pointers, ref principalIdList);
        
        // The wrapper is copied to unmanaged memory too and added to pointers, so the final loop
        // frees it together with the blocks it points to.
        System.IntPtr ptrArg = CopyStruct(arg);
        pointers.Add(ptrArg);
        
        asyncId = PublishAsyncId();
        ret = Ranking2_GetRankingByListAsyncInt(ptrArg, asyncId, timeOut);
        
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);
        
        return ret;
    }
    
    /// <summary>
    /// [C#] Ranking2_GetRankingByListResult関数
    /// </summary>
    public static void Ranking2_GetRankingByListResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_RANKING2INFO info)
    {
        asyncResult.GetAsyncResultParam1(ref info);
    }
    
    /// <summary>
    /// [C#] Ranking2_GetCategorySettingAsync関数
    /// （非同期で実行されます）
    /// </summary>
    public static bool Ranking2_GetCategorySettingAsync(ref uint asyncId, uint category, int timeOut = 0)
    {
        // Only the category number is sent by value; no unmanaged memory is needed, so there is
        // nothing to free.
        asyncId = PublishAsyncId();
        return Ranking2_GetCategorySettingAsyncInt(category, asyncId, timeOut);
    }
    
    /// <summary>
    /// [C#] Ranking2_GetCategorySettingResult関数
    /// </summary>
    public static void Ranking2_GetCategorySettingResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_RANKING2CATEGORYSETTING setting)
    {
        asyncResult.GetAsyncResultParam1(ref setting);
    }
    
    /// <summary>
    /// [C#] Subscriber_ExchangeSubscriberContentsList関数
    /// </summary>
    private static List<List<WUNP_SUBSCRIBERCONTENT>> Subscriber_ExchangeSubscriberContentsList(System.IntPtr src)
    {
        List<List<WUNP_SUBSCRIBERCONTENT>> ret = new List<List<WUNP_SUBSCRIBERCONTENT>>();
        
        // src points at a native array header whose ptr field leads to an array of pointers, each
        // of them the header of one inner list; an outer array of 2 pointers yields 2 inner lists,
        // each parsed by Subscriber_ExchangeSubscriberContents.
        CppArray_INT arrayOuter = new CppArray_INT(src);
        List<System.IntPtr> listOuter = new List<System.IntPtr>();
        CppArray array = new CppArray(arrayOuter.ptr);
        array.ToList(ref listOuter);
        
        foreach(var lo in listOuter)
        {
          ret.Add(Subscriber_ExchangeSubscriberContents(lo));
        }
        
        return ret;
    }
    
    /// <summary>
    /// [C#] Subscriber_ExchangeSubscriberContents関数
    /// </summary>
    private static List<WUNP_SUBSCRIBERCONTENT> Subscriber_ExchangeSubscriberContents(System.IntPtr src)
    {
        List<WUNP_SUBSCRIBERCONTENT> ret = new List<WUNP_SUBSCRIBERCONTENT>();
        
        // Same header-then-array layout as the outer list, but each element pointer goes to the
        // WUNP_SUBSCRIBERCONTENT constructor, which reads one content from it. Nothing here frees
        // src or the arrays it leads to.
        CppArray_INT arrayOuter = new CppArray_INT(src);
        
        CppArray array = new CppArray(arrayOuter.ptr);
        List<System.IntPtr> list = new List<System.IntPtr>();
        array.ToList(ref list);

        foreach (var li in list)
        {
            WUNP_SUBSCRIBERCONTENT c = new WUNP_SUBSCRIBERCONTENT(li);
            ret.Add(c);
        }
        
        return ret;
    }
    
    /// <summary>
    /// [C#] WUNP_Subscriber_PostContentAsync関数
    /// （非同期で実行されます）
    /// </summary>
    public static bool Subscriber_PostContentAsync(ref uint asyncId, ref WUNP_POSTCONTENT_PARAM pParam, int timeOut = 0)
    {
        bool ret;

        List<System.IntPtr> pointers = new List<System.IntPtr>();
        // Same marshal, call and free sequence as Ranking2_GetRankingAsync.
        System.IntPtr ptrInParam = pParam.ExchangeIntPtr(ref pointers);

        asyncId = PublishAsyncId();
        ret = Subscriber_PostContentAsyncInt(ptrInParam, asyncId, timeOut);

        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);

        return ret;
    }
    
    /// <summary>
    /// [C#] Subscriber_PostContentResult関数
    /// </summary>
    public static void Subscriber_PostContentResult(ref WUNP_ASYNCRESULT asyncResult, ref ulong contentId)
    {
        // The new content's id is the first result parameter.
        asyncResult.GetAsyncResultParam1(ref contentId);
    }
    
    /// <summary>
    /// [C#] Subscriber_GetContentsAsync関数
    /// （非同期で実行されます）
    /// </summary>
    public static bool Subscriber_GetContentsAsync(ref uint asyncId, ref List<WUNP_GETCONTENT_PARAM> pParam, int timeOut = 0)
    {
        bool ret;
        List<System.IntPtr> pointers = new List<System.IntPtr>();
        
        // The request list becomes one unmanaged array whose address is stored in the wrapper; the
        // wrapper then goes into unmanaged memory as well, and both sit in pointers for freeing.
        WUNP_GETCONTENTS_PARAM_INT arg = new WUNP_GETCONTENTS_PARAM_INT();
        arg.getContentParams = CppArray.ListToIntPtr(ref pointers, ref pParam);
        
        System.IntPtr ptrArg = CopyStruct(arg);
        pointers.Add(ptrArg);
        asyncId = PublishAsyncId();
        ret = Subscriber_GetContentsAsyncInt(ptrArg, asyncId, timeOut);
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);

        return ret;
    }
    
    /// <summary>
    /// [C#] Subscriber_GetContentsResult関数
    /// </summary>
    public static void Subscriber_GetContentsResult(ref WUNP_ASYNCRESULT asyncResult, ref List<List<WUNP_SUBSCRIBERCONTENT>> contents)
    {
        asyncResult.GetAsyncResultParam1(ref contents);
    }
    
    /// <summary>
    /// [C#] Subscriber_DeleteContentAsync関数
    /// （非同期で実行されます）
    /// </summary>
    public static bool Subscriber_DeleteContentAsync(ref uint asyncId, ref List<uint> topics, ulong contentId, int timeOut = 0)
    {
        bool ret;
        List<System.IntPtr> pointers = new List<System.IntPtr>();
        
        // contentId is stored by value in the wrapper, while topics are copied into an unmanaged
        // array whose address goes alongside it.
        WUNP_DELETECONTENT_PARAM_INT arg = new WUNP_DELETECONTENT_PARAM_INT();
        arg.contentId = contentId;
        arg.topics = CppArray.ListToIntPtr(ref pointers, ref topics);
        
        System.IntPtr ptrArg = CopyStruct(arg);
        pointers.Add(ptrArg);
        asyncId = PublishAsyncId();
        ret = Subscriber_DeleteContentAsyncInt(ptrArg, asyncId, timeOut);
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);

        return ret;
    }
    
    /// <summary>
    /// [C#] WUPP_UpdateNexPiaPlugin関数
    /// 返された非同期処理結果を元に、NexPiaプラグイン内部での非同期処理を開始する。
    /// </summary>
    public static bool UpdateNexPiaPlugin(
            ref List<WUPP_SESSION_UPDATEDATA> sessionData
          , ref List<WUPP_TRANSPORT_RECEIVEDATA> transportData
          , ref List<WUPP_TRANSPORT_RELIABLEBROADCAST> transportInfo
          , ref List<List<PIA_SYNC_DATA>> syncData, ref List<WUPP_CLONE_ELEMENTVALUE> cloneElement)
    {
        bool ret = false;

        System.IntPtr ptrAsyncResult = System.IntPtr.Zero;
        // ptrAsyncResult starts at zero and is set by the native update to the address of the
        // finished-results array; if it stays zero that is handled below.
        ret = UpdateNexPiaPluginInt(ref ptrAsyncResult);
        
        // If the native update fails, nothing else is processed: no results are dispatched and
        // none of the caller's lists are touched by this call.
        if(!ret)
        {
            return ret;
        }
        
        List<WUNP_ASYNCRESULT_INT> lAsyncResult = new List<WUNP_ASYNCRESULT_INT>();
        // A zero pointer still leads to AsyncResultCallback being called, only with an empty list.
        if(ptrAsyncResult != System.IntPtr.Zero)
        {
            CppArray arrayAsyncResult = new CppArray(ptrAsyncResult);
            arrayAsyncResult.ToList(ref lAsyncResult);
        }
        // Results are dispatched before transport, session, sync and clone data are collected, so
        // callbacks run ahead of the list updates below.
        AsyncResultCallback(ref lAsyncResult);
        
        // Transport lists are refreshed only while the transport layer is initialised; otherwise
        // transportData and transportInfo keep whatever they held.
        if(Transport_IsInitialized())
        {
            // The list holds only this frame's packets: it is emptied before receiving, so old
            // packets are not handled again and the list does not grow without end.
            if(transportData == null) transportData = new List<WUPP_TRANSPORT_RECEIVEDATA>();
            transportData.Clear();
            
            System.IntPtr ptr = System.IntPtr.Zero;
            // The loop ends when Transport_ReceiveData returns false; Transport_EraseData is
            // called on every pass, even when the pointer is zero, so each pass removes one entry
            // before asking for the next.
            while(Transport_ReceiveData(ref ptr))
            {
                if(ptr != System.IntPtr.Zero)
                {
                    transportData.Add(new WUPP_TRANSPORT_RECEIVEDATA(ptr));
                }
                Transport_EraseData();
            }
            // Unlike transportData, this list is replaced by a new instance rather than cleared,
            // so a caller holding the old reference keeps the previous info.
            transportInfo = new List<WUPP_TRANSPORT_RELIABLEBROADCAST>();
            Transport_GetReliableBroadcastInfo(ref transportInfo);
        }
        
        // Session data is updated on every successful call, whatever the transport, sync or clone
        // state.
        Session_Update(ref sessionData);

        // Sync data is read only while synchronisation is in the synchronized state; before that,
        // syncData keeps its previous contents.
        if(Sync_IsInitialized() && Sync_GetSyncState() == SyncState.STATE_SYNCHRONIZED)
        {
            if(syncData == null) syncData = new List<List<PIA_SYNC_DATA>>();
            
            // syncData is indexed by station, then by data unit, and only ever grows: with 3
            // stations and 2 units it ends up with at least 3 lists of up to 2 entries. The
            // station count is read again on each loop test.
            for(int st = 0; st < Transport_GetStationCount(); st++)
            {
                while(syncData.Count <= st) syncData.Add(new List<PIA_SYNC_DATA>());
                for(int u = 0; u < s_Sync_Setting.dataUnitSize.Length; u++)
                {
                    // The value is stored only when Sync_GetSyncData succeeds, so a unit that
                    // yields nothing keeps the value it had from an earlier call.
                    PIA_SYNC_DATA syncdata = new PIA_SYNC_DATA(0);
                    
                    if(Sync_GetSyncData(st, (uint)u, ref syncdata))
                    {
                        while(syncData[st].Count <= u) syncData[st].Add(new PIA_SYNC_DATA(0));
                        // Entries built with 0 pad any gap below u, so if unit 0 fails and unit 1
                        // succeeds, index 0 holds a placeholder and index 1 the real data.
                        syncData[st][u] = syncdata;
                    }
                }
            }
        }
        
        if(Clone_IsInitialized())
        {
            // These locals receive each element's ids and types from Clone_GetElement; size is
            // passed on unchanged to Clone_GetElementValue.
            uint cloneElementId = 0;
            uint cloneId = 0;
            uint stationIdx = 0;
            uint cloneType = 0;
            uint elementType = 0;
            uint elementTypeNo = 0;
            int size = 0;
            
            if(cloneElement == null) cloneElement = new List<WUPP_CLONE_ELEMENTVALUE>();
            cloneElement.Clear();
            
            // The list holds only this frame's elements: every pending element changed this frame
            // is drained. The raw ids are cast straight to enums with no range check.
            while(Clone_GetElement(ref cloneElementId, ref cloneId, ref stationIdx, ref cloneType, ref elementType, ref elementTypeNo, ref size))
            {
                WUPP_CLONE_ELEMENTVALUE element = new WUPP_CLONE_ELEMENTVALUE();
                element.elementId = cloneElementId;
                element.cloneType = (CloneKind)cloneType;
                element.elementType = (CloneElementKind)elementType;
                element.elementTypeNo = (WiiUNexPluginUser.WUPP_USERCLONE_TYPENUM)elementTypeNo;
                element.cloneId = cloneId;
                element.stationIdx = stationIdx;
                
                // The value is read only after elementTypeNo is set, because Clone_GetElementValue
                // picks the buffer size and the decoder from it.
                Clone_GetElementValue(ref element, size);
                
                cloneElement.Add(element);
            }
        }
        // Reaching this point means the native update succeeded, so this always returns true.
        return ret;
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_Initialize関数
    /// WUNP_Clone_Initializeを行います。引数以外での設定値の保持は行いません。
    /// 返された非同期処理結果から異常を検知した場合は、処理を中断する可能性があります。
    /// </summary>
    public static bool Clone_Initialize(ref uint asyncId, ref WUPP_CLONE_SETTING pParam)
    {
        bool ret;
        List<System.IntPtr> pointers = new List<System.IntPtr>();

        // The setting and any nested data go through ExchangeIntPtr; the clone native calls take
        // the id first, whereas the ranking and subscriber calls take it after the parameter.
        System.IntPtr ptr = pParam.ExchangeIntPtr(ref pointers);
        
        asyncId = PublishAsyncId();
        ret = Clone_InitializeInt(asyncId, ptr);
        
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);
        return ret;
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_Finalize関数
    /// WUNP_Clone_Finalizeを実行します。WUPP_Clone_Finalize関数内でクローンネットワークのクローン状態整合性確認のための通信を行います。
    /// </summary>
    public static bool Clone_Finalize(ref uint asyncId)
    {
        // There are no parameters to marshal, so the id is issued and the native call is made
        // directly.
        asyncId = PublishAsyncId();
        return Clone_FinalizeInt(asyncId);
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_StartCloneNetwork関数
    /// 返された非同期処理結果から異常を検知した場合は、処理を中断する可能性があります。
    /// </summary>
    public static bool Clone_Start(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return Clone_StartCloneInt(asyncId);
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_Stop関数
    /// </summary>
    public static bool Clone_Stop(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return Clone_StopInt(asyncId);
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_RegulateClock関数
    /// ネットワーククロックの計測を開始する際に実行する関数。セッション上にいる全ステーションで呼び出す必要があります。
    /// </summary>
    public static bool Clone_RegulateClock(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return Clone_RegulateClockInt(asyncId);
    }

    /// <summary>
    /// [C#] WUPP_Clone_CreateClone関数
    /// 各クローンを生成する関数。SY(マスターステーション以下、MSと呼ぶ)は生成予定リストに追加したクローンが、
    /// INとNEOは生成リストとして受け取ったクローンを生成します。
    /// </summary>
    public static bool Clone_CreateClone(ref uint asyncId, List<WUPP_CLONE_PARAM> pParam)
    {
        bool ret;
        List<System.IntPtr> pointers = new List<System.IntPtr>();
        
        // Each managed parameter is converted to its native-layout counterpart before the whole
        // list is copied as one unmanaged array.
        List<WUPP_CLONE_PARAM_INT> plist = new List<WUPP_CLONE_PARAM_INT>();
        foreach(WUPP_CLONE_PARAM p in pParam)
        {
            plist.Add(new WUPP_CLONE_PARAM_INT(p));
        }
        
        System.IntPtr ptr = CppArray.ListToIntPtr(ref pointers, ref plist);
        
        asyncId = PublishAsyncId();
        ret = Clone_CreateCloneInt(asyncId, ptr);
        
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);
        
        return ret;
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_RegisterClone関数
    /// 指定したIDの配列で指定されたクローンをクローン管理に登録します。
    /// 引数で受け取った配列にクローンが無かった場合、クローン管理への登録が行われない場合があります。
    /// </summary>
    public static bool Clone_RegisterClone(ref uint asyncId, List<WUPP_CLONE_PARAM> pParam)
    {
        bool ret;
        List<System.IntPtr> pointers = new List<System.IntPtr>();
        
        // Same conversion as Clone_CreateClone; only the native function called differs.
        List<WUPP_CLONE_PARAM_INT> plist = new List<WUPP_CLONE_PARAM_INT>();
        foreach(WUPP_CLONE_PARAM p in pParam)
        {
            plist.Add(new WUPP_CLONE_PARAM_INT(p));
        }
        
        System.IntPtr ptr = CppArray.ListToIntPtr(ref pointers, ref plist);
        
        asyncId = PublishAsyncId();
        ret = Clone_RegisterCloneInt(asyncId, ptr);
        
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);
        
        return ret;
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_UnregisterClone関数
    /// 指定したIDの配列で指定されたクローンをクローン管理から解除します。
    /// 配列で指定されたクローンの中で存在しないクローンがあった場合、クローン管理への登録解除が行われない場合があります。
    /// </summary>
    public static bool Clone_UnregisterClone(ref uint asyncId, List<WUPP_CLONE_PARAM> pParam)
    {
        bool ret;
        List<System.IntPtr> pointers = new List<System.IntPtr>();
        
        // Same conversion as Clone_CreateClone; only the native function called differs.
        List<WUPP_CLONE_PARAM_INT> plist = new List<WUPP_CLONE_PARAM_INT>();
        foreach(WUPP_CLONE_PARAM p in pParam)
        {
            plist.Add(new WUPP_CLONE_PARAM_INT(p));
        }
        
        System.IntPtr ptr = CppArray.ListToIntPtr(ref pointers, ref plist);
        
        asyncId = PublishAsyncId();
        ret = Clone_UnregisterCloneInt(asyncId, ptr);
        
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);
        
        return ret;
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_UnregisterAllClone関数
    /// クローン管理に登録しているクローンを、全て登録解除します。
    /// </summary>
    public static bool Clone_UnregisterAllClone(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return Clone_UnregisterAllCloneInt(asyncId);
    }

    /// <summary>
    /// [C#] WUPP_Clone_DeleteClone関数
    /// 指定したクローンを削除する関数。
    /// </summary>
    public static bool Clone_DeleteClone(ref uint asyncId, ref List<WUPP_CLONE_PARAM> pParam)
    {
        bool ret;
        List<System.IntPtr> pointers = new List<System.IntPtr>();
        
        // Same conversion as Clone_CreateClone; only the native function called differs.
        List<WUPP_CLONE_PARAM_INT> plist = new List<WUPP_CLONE_PARAM_INT>();
        foreach(WUPP_CLONE_PARAM p in pParam)
        {
            plist.Add(new WUPP_CLONE_PARAM_INT(p));
        }
        
        System.IntPtr ptr = CppArray.ListToIntPtr(ref pointers, ref plist);
        
        asyncId = PublishAsyncId();
        ret = Clone_DeleteCloneInt(asyncId, ptr);
        
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);
        
        return ret;
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_DeleteAllClone関数
    /// ステーションが生成したクローンを任意に削除します。
    /// </summary>
    public static bool Clone_DeleteAllClone(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return Clone_DeleteAllCloneInt(asyncId);
    }

    /// <summary>
    /// [C#] WUPP_Clone_RegisterElement関数
    /// 既存クローンに任意のエレメントを生成する関数。
    /// </summary>
    public static bool Clone_RegisterElement(ref uint asyncId, ref List<WUPP_CLONE_ELEMENT_PARAM> pParam)
    {
        bool ret;
        List < System.IntPtr > pointers = new List<System.IntPtr>();
        
        List<WUPP_CLONE_ELEMENT_PARAM_INT> plist = new List<WUPP_CLONE_ELEMENT_PARAM_INT>();
        foreach(WUPP_CLONE_ELEMENT_PARAM p in pParam)
        {
            plist.Add(new WUPP_CLONE_ELEMENT_PARAM_INT(p));
        }
        
        System.IntPtr ptr = CppArray.ListToIntPtr(ref pointers, ref plist);
        
        asyncId = PublishAsyncId();
        ret = Clone_RegisterElementInt(asyncId, ptr);
        
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);
        
        return ret;
    }
    
    
    /// <summary>
    /// [C#] WUPP_Clone_UnregisterElement関数
    /// 既存クローンに任意のエレメントを取り消す関数。
    /// </summary>
    public static bool Clone_UnregisterElement(ref uint asyncId, ref List<WUPP_CLONE_UNREGISTERELEMENT_PARAM> pParam)
    {
        bool ret;
        List < System.IntPtr > pointers = new List<System.IntPtr>();
        
        // Unregister parameters are converted into the same native element struct that
        // registration uses, so both calls share one layout.
        List<WUPP_CLONE_ELEMENT_PARAM_INT> plist = new List<WUPP_CLONE_ELEMENT_PARAM_INT>();
        foreach(WUPP_CLONE_UNREGISTERELEMENT_PARAM p in pParam)
        {
            plist.Add(new WUPP_CLONE_ELEMENT_PARAM_INT(p));
        }
        
        System.IntPtr ptr = CppArray.ListToIntPtr(ref pointers, ref plist);
        
        asyncId = PublishAsyncId();
        ret = Clone_UnregisterElementInt(asyncId, ptr);
        
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);
        
        return ret;
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_UnregisterAllElement関数
    /// ステーションが、生成したクローンの任意のエレメントを全て取り消します。
    /// </summary>
    public static bool Clone_UnregisterAllElement(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return Clone_UnregisterAllElementInt(asyncId);
    }

    /// <summary>
    /// [C#] WUPP_Clone_TryLock関数
    /// 指定したクローンのロックを獲得を試みます。
    /// </summary>
    public static bool Clone_TryLock(ref uint asyncId, uint cloneId)
    {
        // Only the request is sent here; the lock outcome is read later with Clone_TryLockResult.
        asyncId = PublishAsyncId();
        return Clone_TryLockInt(asyncId, cloneId);
    }
    
    /// <summary>
    /// [C#] Clone_TryLockResult関数
    /// </summary>
    public static void Clone_TryLockResult(ref WUNP_ASYNCRESULT asyncResult, ref uint cloneId, ref LockStatus status)
    {
        // The first result parameter is the clone id, and the second is an int cast straight to
        // LockStatus with no range check.
        asyncResult.GetAsyncResultParam1(ref cloneId);

        int i = 0;
        asyncResult.GetAsyncResultParam2(ref i);
        status = (LockStatus)i;

    }

    /// <summary>
    /// [C#] WUPP_Clone_Unlock関数
    /// 指定したクローンのロックを解除します。
    /// </summary>
    public static bool Clone_UnLock(ref uint asyncId, uint cloneId)
    {
        asyncId = PublishAsyncId();
        return Clone_UnLockInt(asyncId, cloneId);
    }

    /// <summary>
    /// [C#] Clone_UnLockResult関数
    /// </summary>
    public static void Clone_UnLockResult(ref WUNP_ASYNCRESULT asyncResult, ref uint cloneId, ref LockStatus status)
    {
        // Same two-parameter layout as Clone_TryLockResult.
        asyncResult.GetAsyncResultParam1(ref cloneId);

        int i = 0;
        asyncResult.GetAsyncResultParam2(ref i);
        status = (LockStatus)i;
    }

    /// <summary>
    /// [C#] WUPP_Clone_GetLockStatus関数
    /// 指定したクローンの現在の状態を取得します。
    /// </summary>
    public static bool Clone_GetLockStatus(ref uint asyncId, uint cloneId)
    {
        asyncId = PublishAsyncId();
        return Clone_GetLockStatusInt(asyncId, cloneId);
    }

    /// <summary>
    /// [C#] Clone_GetLockStatusResult関数
    /// </summary>
    public static void Clone_GetLockStatusResult(ref WUNP_ASYNCRESULT asyncResult, ref uint cloneId, ref LockStatus status)
    {
        // Same two-parameter layout as Clone_TryLockResult.
        asyncResult.GetAsyncResultParam1(ref cloneId);

        int i = 0;
        asyncResult.GetAsyncResultParam2(ref i);
        status = (LockStatus)i;
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_GetCloneState関数
    /// </summary>
    public static CloneState Clone_GetCloneState()
    {
        // The raw native value is cast to CloneState as is.
        return (CloneState)Clone_GetCloneStateInt();
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_GetCloneProtocolError関数
    /// </summary>
    public static CloneProtocolError Clone_GetCloneProtocolError()
    {
        return (CloneProtocolError)Clone_GetCloneProtocolErrorInt();
    }

    /// <summary>
    /// [C#] WUPP_Clone_SetElementValue関数
    /// クローンの任意のエレメントを操作します。
    /// </summary>
    public static bool Clone_SetElementValue<T>(WUPP_CLONE_SETELEMENT_PARAM pParam, T data) where T : struct
    {
        bool ret;
        
        // The element description and the value go into separate unmanaged blocks; T must be a
        // struct so CopyStruct can copy it. No async id is used, so the return value is the whole
        // outcome.
        WUPP_CLONE_ELEMENT_PARAM_INT cep = new WUPP_CLONE_ELEMENT_PARAM_INT(pParam);
        System.IntPtr param = CopyStruct(cep);
        
        System.IntPtr val = CopyStruct(data);
        
        ret = Clone_SetElementValueInt(param, val);
        
        // Both blocks are freed right after the call, whether it succeeded or not.
        Util_UnmanagedManager.FreeHGlobal(param, true);
        Util_UnmanagedManager.FreeHGlobal(val, true);
        
        return ret;
    }
    
    /// <summary>
    /// [C#] WUPP_Clone_GetElementValue関数
    /// クローンの任意のエレメントの取得します。
    /// </summary>
    private static bool Clone_GetElementValue(ref WUPP_CLONE_ELEMENTVALUE element, int size)
    {
        // The buffer is sized from the element's type number, and the same number tells the native
        // call what to write and GetData how to read it back.
        System.IntPtr val = Util_UnmanagedManager.AllocHGlobal(WiiUNexPluginUser.GetDataSize(element.elementTypeNo), false);
        bool ret = Clone_GetElementValueInt(val, (uint)element.elementTypeNo, size);

        // The value is decoded whether or not ret is true.
        element.value = WiiUNexPluginUser.GetData(val, element.elementTypeNo);
        
        // This block is allocated and freed with the false flag, unlike the other buffers in this
        // class, which use true.
        if (val != System.IntPtr.Zero)
        {
            Util_UnmanagedManager.FreeHGlobal(val, false);
            val = System.IntPtr.Zero;
        }
        
        return ret;
    }

    /// <summary>
    /// [C#] WUPP_InitializePiaCommon
    /// </summary>
    public static bool InitializePiaCommon(ref uint asyncId, int memSize)
    {
        asyncId = PublishAsyncId();
        // The native result is returned; false means no asynchronous result will arrive under
        // this id.
        return InitializePiaCommonInt(asyncId, memSize);
    }

    /// <summary>
    /// [C#] WUPP_FinalizePiaCommon
    /// </summary>
    public static bool FinalizePiaCommon(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return FinalizePiaCommonInt(asyncId);
    }

    /// <summary>
    /// [C#] WUPP_Inet_InitializeAsync関数
    /// NEXpiaのネットワーク層を初期化します。
    /// mtuSize（最大転送単位）は、MIN_MTU_SIZEからMAX_MTU_SIZEの範囲に制限されます。
    /// </summary>
    public static bool Inet_InitializeAsync(ref uint asyncId, uint mtuSize = 1240)
    {
        asyncId = PublishAsyncId();

        // Clamped to the allowed range: a request above MAX_MTU_SIZE becomes MAX_MTU_SIZE, one
        // below MIN_MTU_SIZE becomes MIN_MTU_SIZE, and the default 1240 passes through unchanged
        // when it lies between them.
        mtuSize = System.Math.Min(MAX_MTU_SIZE, mtuSize);
        mtuSize = System.Math.Max(MIN_MTU_SIZE, mtuSize);

        return Inet_InitializeInt(asyncId, mtuSize);
    }

    /// <summary>
    /// [C#] WUPP_Inet_FinalizeAsync関数
    /// NEXpiaのネットワーク層の終了処理を行います。
    /// </summary>
    public static bool Inet_FinalizeAsync(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return Inet_FinalizeInt(asyncId);
    }

    /// <summary>
    /// [C#] Session_ExchangeSessionInfoList関数
    /// </summary>
    private static List<WUPP_SESSION_SESSIONINFO> Session_ExchangeSessionInfoList(System.IntPtr src)
    {
        List<WUPP_SESSION_SESSIONINFO> ret = new List<WUPP_SESSION_SESSIONINFO>();
        
        // Unlike the subscriber readers, src is itself the array header, with no outer wrapper to
        // step through; each element pointer becomes one session info.
        CppArray array = new CppArray(src);
        List<System.IntPtr> list = new List<System.IntPtr>();

        array.ToList(ref list);

        foreach (var li in list)
        {
            WUPP_SESSION_SESSIONINFO c = new WUPP_SESSION_SESSIONINFO(li);
            ret.Add(c);
        }
        
        return ret;
    }
    
    /// <summary>
    /// [C#] Session_ExchangeGeneratedSystemPassword関数
    /// </summary>
    private static string Session_ExchangeGeneratedSystemPassword(System.IntPtr src)
    {
        // The native array at src is read back as text by CppArray.ToStr.
        CppArray array = new CppArray(src);
        return array.ToStr();
    }
    
    /// <summary>
    /// [C#] WUPP_Session_Initialize関数
    /// WUNP_Session_Initializeを実行します。
    /// </summary>
    public static bool Session_Initialize(ref uint asyncId, WUPP_SESSION_SETTING pParam)
    {
        bool ret;

        // The setting is copied as a single block with CopyStruct, so only this one pointer has to
        // be freed.
        System.IntPtr ptr = CopyStruct(pParam);
        
        asyncId = PublishAsyncId();
        ret = Session_InitializeInt(asyncId, ptr);
        
        Util_UnmanagedManager.FreeHGlobal(ptr, true);
        return ret;
    }
    
    /// <summary>
    /// [C#] WUPP_Session_Finalize関数
    /// WUNP_Session_Finalizeを実行します。
    /// </summary>
    public static bool Session_Finalize(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return Session_FinalizeInt(asyncId);
    }
    
    /// <summary>
    /// [C#] WUPP_Session_Startup関数
    /// ホスト実行のみ有効。MatchMakeで作成した部屋をリンクさせる。
    /// </summary>
    public static bool Session_Startup(ref uint asyncId, uint matchMakeGameId, ref WUPP_SESSION_STARTUPSETTING pParam)
    {
        bool ret;
        List<System.IntPtr> pointers = new List<System.IntPtr>();

        // The startup setting goes through ExchangeIntPtr, which may add nested blocks to
        // pointers; matchMakeGameId is passed by value between the id and the setting.
        System.IntPtr ptr = pParam.ExchangeIntPtr(ref pointers);
        
        asyncId = PublishAsyncId();
        ret = Session_StartupInt(asyncId, matchMakeGameId, ptr);
        
        foreach (var p in pointers) Util_UnmanagedManager.FreeHGlobal(p, true);
        return ret;
    }
    
    /// <summary>
    /// [C#] WUPP_Session_Cleanup関数
    /// ホスト実行のみ有効。Sessionを解散する。
    /// </summary>
    public static bool Session_Cleanup(ref uint asyncId)
    {
        asyncId = PublishAsyncId();
        return Session_CleanupInt(asyncId);
    }
}
