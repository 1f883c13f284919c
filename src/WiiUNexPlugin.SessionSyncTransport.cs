/*
 * Wraps the native session, PIA_SYNC and transport calls for C# callers. Most asynchronous
 * wrappers share one pattern: convert parameter structs into unmanaged memory while recording
 * every allocation in a local useptr list, obtain a new id from PublishAsyncId and hand it back
 * through the ref asyncId, call the matching Int-suffixed native function, then free everything in
 * useptr before returning that call's bool. Results come back as WUNP_ASYNCRESULT objects whose
 * param1 the Result methods read. Some state outlives one call: s_Sync_Setting, s_UpdateData,
 * s_ReliableBroadcastBuffer and s_BroadcastInfo tie Initialize, Update, receive and Finalize calls
 * together.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

/// <summary>
/// WiiUNexPluginのラッパーの続き
/// </summary>
public partial class WiiUNexPlugin
{
    #region Session
    /// <summary>
    /// セッションを作成
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="pParam"></param>
    /// <returns></returns>
    public static bool Session_CreateSessionAsync(ref uint asyncId, ref WUPP_CREATE_SESSION_SETTING pParam)
    {
        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        // Conversion must come before the call because the native side receives only this pointer;
        // every nested allocation it makes is recorded in useptr.
        var convertedpParam = pParam.ExchangeIntPtr(ref useptr);

        // The id is issued after conversion and written back through the ref parameter before the
        // native call, so the caller holds the same id the native request is tagged with.
        asyncId = PublishAsyncId();
        var res = Session_CreateSessionAsyncInt(asyncId, convertedpParam);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            // Freed only after Session_CreateSessionAsyncInt returns, so the native side must have
            // read or copied the settings by then; freeing earlier would leave it reading released
            // memory.
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// セッションを開く
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Session_OpenSessionAsync(ref uint asyncId) {
        // No parameters need conversion, so only a fresh id is issued and passed through; the
        // other parameterless session calls below have the same shape.
        asyncId = PublishAsyncId();
        return Session_OpenSessionAsyncInt(asyncId);
    }

    /// <summary>
    /// セッションを閉じる
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Session_CloseSessionAsync(ref uint asyncId) {
        asyncId = PublishAsyncId();
        return Session_CloseSessionAsyncInt(asyncId);
    }

    /// <summary>
    /// セッションの参加受付開始
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Session_OpenParticipationAsync(ref uint asyncId) {
        asyncId = PublishAsyncId();
        return Session_OpenParticipationAsyncInt(asyncId);
    }

    /// <summary>
    /// セッションの参加受付停止
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Session_CloseParticipationAsync(ref uint asyncId) {
        asyncId = PublishAsyncId();
        return Session_CloseParticipationAsyncInt(asyncId);
    }

    /// <summary>
    /// セッションから離脱
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Session_LeaveSessionAsync(ref uint asyncId) {
        asyncId = PublishAsyncId();
        return Session_LeaveSessionAsyncInt(asyncId);
    }

    /// <summary>
    /// セッションをブラウズ
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="pParam"></param>
    /// <returns></returns>
    public static bool Session_BrowseSessionAsync(ref uint asyncId, ref WUPP_SESSION_SEARCH_CRITERIA pParam) {
        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        // Search criteria are converted like creation settings and freed once the native call has
        // returned.
        var convertedpParam = pParam.ExchangeIntPtr(ref useptr);

        asyncId = PublishAsyncId();
        var res = Session_BrowseSessionAsyncInt(asyncId, convertedpParam);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// セッションブラウズの結果取得
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <param name="info"></param>
    public static void Session_BrowseSessionResult(ref WUNP_ASYNCRESULT asyncResult, ref List<WUPP_SESSION_SESSIONINFO> info) {
        // info is left unchanged when param1 is not a List of WUPP_SESSION_SESSIONINFO, including
        // when it is null.
        asyncResult.GetAsyncResultParam1(ref info);
    }

    /// <summary>
    /// セッション参加
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="pParam"></param>
    /// <returns></returns>
    public static bool Session_JoinSessionAsync(ref uint asyncId, ref WUPP_JOIN_SESSION_SETTING pParam) {
        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        var convertedpParam = pParam.ExchangeIntPtr(ref useptr);

        asyncId = PublishAsyncId();
        var res = Session_JoinSessionAsyncInt(asyncId, convertedpParam);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// セッション参加の結果取得
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <param name="bitrate"></param>
    public static void Session_JoinSessionResult(ref WUNP_ASYNCRESULT asyncResult, ref int bitrate) {
        // bitrate is overwritten only when param1 holds a boxed int.
        asyncResult.GetAsyncResultParam1(ref bitrate);
    }

    /// <summary>
    /// セッション参加キャンセル
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Session_CancelJoinSessionAsync(ref uint asyncId) {
        // A cancel gets its own new id, distinct from the id of the join it cancels.
        asyncId = PublishAsyncId();
        return Session_CancelJoinSessionAsyncInt(asyncId);
    }

    /// <summary>
    /// ランダムにセッションに参加
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="pParam"></param>
    /// <param name="pSearchSetting"></param>
    /// <returns></returns>
    public static bool Session_JoinRandomSessionAsync(ref uint asyncId, ref WUPP_CREATE_SESSION_SETTING pParam, ref List<WUPP_SESSION_SEARCH_CRITERIA> pSearchSetting) {
        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        var convertedpParam = pParam.ExchangeIntPtr(ref useptr);

        // Each criteria struct becomes its own unmanaged block, and targets collects those
        // pointers so they can be packed into one native array of pointers; an empty
        // pSearchSetting gives an array with no entries.
        var targets = new List<IntPtr>();
        foreach (var srctarget in pSearchSetting) {
            targets.Add(srctarget.ExchangeIntPtr(ref useptr));
        }
        // The pointer array itself is also recorded in useptr, so the loop below frees both the
        // array and each criteria block it points to.
        var convertedpSearchSetting = CppArray.ListToIntPtr<IntPtr>(ref useptr, ref targets);

        asyncId = PublishAsyncId();
        var res = Session_JoinRandomSessionAsyncInt(asyncId, convertedpParam, convertedpSearchSetting);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// ランダムにセッションに参加する結果取得
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <param name="bitrate"></param>
    public static void Session_JoinRandomSessionResult(ref WUNP_ASYNCRESULT asyncResult, ref int bitrate) {
        asyncResult.GetAsyncResultParam1(ref bitrate);
    }

    /// <summary>
    /// ランダムにセッションに参加するのをあきらめる
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Session_CancelJoinRandomSessionAsync(ref uint asyncId) {
        asyncId = PublishAsyncId();
        return Session_CancelJoinRandomSessionAsyncInt(asyncId);
    }

    /// <summary>
    /// セッション募集条件を変更する
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="attributeIndex"></param>
    /// <param name="newValue"></param>
    /// <returns></returns>
    public static bool Session_ModifyAttributeAsync(ref uint asyncId, uint attributeIndex, uint newValue) {
        // attributeIndex and newValue reach native code unchecked.
        asyncId = PublishAsyncId();
        return Session_ModifyAttributeAsyncInt(asyncId, attributeIndex, newValue);
    }

    /// <summary>
    /// セッションの条件を変えて、親になる
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="pParam"></param>
    /// <returns></returns>
    public static bool Session_UpdateSessionSettingAsync(ref uint asyncId, ref WUPP_UPDATE_SESSION_SETTING pParam) {
        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        var convertedpParam = pParam.ExchangeIntPtr(ref useptr);

        asyncId = PublishAsyncId();
        var res = Session_UpdateSessionSettingAsyncInt(asyncId, convertedpParam);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// セッションに付随するアプリケーションデータを変更する
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="appData"></param>
    /// <returns></returns>
    public static bool Session_UpdateApplicationDataAsync(ref uint asyncId, ref Byte[] appData) {
        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        // The bytes are copied into a List because CppArray.ListToIntPtr takes a list; a null
        // appData makes the List constructor throw ArgumentNullException before any id is issued.
        var convertedpParam = new List<byte>(appData);

        var appDataPtr = CppArray.ListToIntPtr<byte>(ref useptr, ref convertedpParam);

        asyncId = PublishAsyncId();
        var res = Session_UpdateApplicationDataAsyncInt(asyncId, appDataPtr);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// システムパスワードをクリアする
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Session_ClearSystemPasswordAsync(ref uint asyncId) {
        asyncId = PublishAsyncId();
        return Session_ClearSystemPasswordAsyncInt(asyncId);
    }

    /// <summary>
    /// システムパスワードを生成する
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Session_GenerateSystemPasswordAsync(ref uint asyncId) {
        asyncId = PublishAsyncId();
        return Session_GenerateSystemPasswordAsyncInt(asyncId);
    }

    /// <summary>
    /// System Password 生成結果取得
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <param name="password"></param>
    public static void Session_GenerateSystemPasswordResult(ref WUNP_ASYNCRESULT asyncResult, ref string password) {
        // password keeps its previous value if param1 is not a string.
        asyncResult.GetAsyncResultParam1(ref password);
    }

    /// <summary>
    /// RTCJoint Rendezvouを使ったランダムマッチング
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="pParam"></param>
    /// <param name="pSearchSetting"></param>
    /// <returns></returns>
    public static bool Session_JoinRandomJointSessionAsync(ref uint asyncId, ref WUPP_CREATE_SESSION_SETTING pParam, ref List<WUPP_SESSION_SEARCH_CRITERIA> pSearchSetting) {
        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        // Same conversion as Session_JoinRandomSessionAsync; only the native entry point differs.
        var convertedpParam = pParam.ExchangeIntPtr(ref useptr);

        var targets = new List<IntPtr>();
        foreach (var srctarget in pSearchSetting) {
            targets.Add(srctarget.ExchangeIntPtr(ref useptr));
        }
        var convertedpSearchSetting = CppArray.ListToIntPtr<IntPtr>(ref useptr, ref targets);

        asyncId = PublishAsyncId();
        var res = Session_JoinRandomJointSessionAsyncInt(asyncId, convertedpParam, convertedpSearchSetting);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// 参加を諦めたかセッションが終了したので、RTCJointセッションを破棄する
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Session_DestroyJointSessionAsync(ref uint asyncId) {
        asyncId = PublishAsyncId();
        return Session_DestroyJointSessionAsyncInt(asyncId);
    }

    /// <summary>
    /// セッションのシステムパスワードを取得する
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Session_GetSessionSystemPassword(ref uint asyncId) {
        asyncId = PublishAsyncId();
        // Though not suffixed Async, this also issues an asyncId, and the password is read later
        // through Session_GetSessionSystemPasswordResult.
        return Session_GetSessionSystemPasswordInt(asyncId);
    }

    // Session_GetSessionSystemPassword の結果取得
    public static void Session_GetSessionSystemPasswordResult(ref WUNP_ASYNCRESULT asyncResult, ref string password) {
        asyncResult.GetAsyncResultParam1(ref password);
    }

    /// <summary>
    /// 親の優先度と近似度の掛け率を変更
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="priority"></param>
    /// <returns></returns>
    public static bool Session_UpdateSelectionPriority(ref uint asyncId, byte priority) {
        asyncId = PublishAsyncId();
        return Session_UpdateSelectionPriorityInt(asyncId, priority);
    }

    /// <summary>
    /// 親の優先度と近似度の掛け率を変更できるかどうかを判定する
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="priority"></param>
    /// <returns></returns>
    public static bool Session_IsUpdatableSelectionPriority(ref uint asyncId, byte priority) {
        asyncId = PublishAsyncId();
        // Whether the priority can be updated is not this return value; it is read later with
        // Session_IsUpdatableSelectionPriorityResult.
        return Session_IsUpdatableSelectionPriorityInt(asyncId, priority);
    }

    /// <summary>
    /// Session_IsUpdatableSelectionPriority の結果取得
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <param name="isUpdatable"></param>
    public static void Session_IsUpdatableSelectionPriorityResult(ref WUNP_ASYNCRESULT asyncResult, ref bool isUpdatable) {
        asyncResult.GetAsyncResultParam1(ref isUpdatable);
    }

    /// <summary>
    /// セッション更新情報を取得(毎フレーム実行する) 
    /// </summary>
    /// <param name="sessionData">コールバック処理結果</param>
    public static void Session_Update(ref List<WUPP_SESSION_UPDATEDATA> sessionData) {
        // Does nothing, leaving sessionData untouched, until both the common layer and the session
        // layer report initialized.
        if (!IsCommonInitialized() || !Session_IsInitialized()) {
            return;
        }
        if (sessionData == null) {
            // A null list is replaced; an existing list is appended to and never cleared, so
            // earlier entries stay unless the caller clears them.
            sessionData = new List<WUPP_SESSION_UPDATEDATA>();
        }

        // Keyed by station id; SortedDictionary makes the output ascend by id rather than follow
        // arrival order.
        var notifications = new SortedDictionary<ulong, List<SessionEventType>>();   // Session Notificationをまとめる

        // loop
        for( ; ; ) {
            ulong stationId = 0;
            int SessionNotify = (int)SessionEventType.NotifyNone;
            // Each native call yields at most one event; the loop drains the queue until
            // NotifyNone comes back.
            Session_UpdateInt(ref stationId, ref SessionNotify);

            if (SessionNotify == (int)SessionEventType.NotifyNone) {		// もうないのでループを抜ける
                break;
            }
            var @event = (SessionEventType)SessionNotify;

            // collect
            // Session Notificationをまとめる
            var prevList = new List<SessionEventType>();
            // Events for one station are appended in arrival order, so the last element is the
            // most recent. Example: (5, a), (3, b), (5, NotifyLeaveSession) gives 3 -> [b] and 5
            // -> [a, NotifyLeaveSession].
            if (notifications.TryGetValue(stationId, out prevList)) {
                prevList.Add(@event);
                notifications[stationId] = prevList;
            } else {
                prevList = new List<SessionEventType>();
                prevList.Add(@event);
                notifications[stationId] = prevList;
            }
        }
        foreach(var n in notifications) {
            foreach (var r in n.Value) {
                WUNP_LOG("SessionEvent stationId : {0} : {1}", n.Key, r);
            }
            // create
            WUPP_SESSION_UPDATEDATA data;
            var stationId = n.Key;
            // Only the last event decides: in the example station 5 ends with NotifyLeaveSession,
            // so its station data is fetched fresh through Transport_GetStationData, while station
            // 3 reuses its cached entry if one exists.
            if (n.Value[n.Value.Count - 1] == SessionEventType.NotifyLeaveSession) {				// 一番重要な理由は最後になる
                WUPP_STATION_DATA stationdata = new WUPP_STATION_DATA();
                stationdata.sId = stationId;
                Transport_GetStationData(ref stationdata);
                data = new WUPP_SESSION_UPDATEDATA();
                data.stationData = stationdata;
            } else if (s_UpdateData.ContainsKey(stationId)) {	// 以前の記述を使う
                data = s_UpdateData[stationId];
            } else {
                data = new WUPP_SESSION_UPDATEDATA();
            }
            // type receives the whole event list gathered this frame, not just the last event.
            data.type = n.Value;
            // The cache entry is overwritten every time, including for a station that just left.
            s_UpdateData[stationId] = data;
            sessionData.Add(data);
        }
    }
    #endregion

    #region Sync
    /// <summary>
    /// PIA_SYNCを初期化
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="pParam"></param>
    /// <returns></returns>
    public static bool Sync_Initialize(ref uint asyncId, WUPP_SYNC_SETTING pParam) {
        // Stored before conversion and regardless of the native result; Sync_GetSyncData and
        // Sync_GetSyncDataSize read dataUnitSize from this copy, so they depend on Sync_Initialize
        // having run.
        s_Sync_Setting = pParam;

        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        var convertedpParam = pParam.ExchangeIntPtr(ref useptr);

        asyncId = PublishAsyncId();
        var res = Sync_InitializeInt(asyncId, convertedpParam);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// PIA_SYNC を終了
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Sync_Finalize(ref uint asyncId) {
        // s_Sync_Setting is not reset here, so size lookups keep using the last settings
        // afterwards.
        asyncId = PublishAsyncId();
        return Sync_FinalizeInt(asyncId);
    }

    /// <summary>
    /// PIA_SYNC でデータ送受信を開始
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="usingDataIdBitmap"></param>
    /// <param name="delay"></param>
    /// <param name="sendPeriod"></param>
    /// <returns></returns>
    public static bool Sync_Start(ref uint asyncId, uint usingDataIdBitmap, uint delay, uint sendPeriod) {
        asyncId = PublishAsyncId();
        // usingDataIdBitmap, delay and sendPeriod go to the native side unchanged.
        return Sync_StartInt(asyncId, usingDataIdBitmap, delay, sendPeriod);
    }

    /// <summary>
    /// PIA_SYNC でデータ送受信を終了
    /// 同期境界で終了する
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Sync_End(ref uint asyncId) {
        asyncId = PublishAsyncId();
        return Sync_EndInt(asyncId);
    }

    /// <summary>
    /// PIA_SYNC でデータ送受信を単独終了
    /// 同期境界を無視して即終了する
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Sync_EndAlone(ref uint asyncId) {
        asyncId = PublishAsyncId();
        return Sync_EndAloneInt(asyncId);
    }

    /// <summary>
    /// データ送受信の周期を設定
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Sync_SetSendPeriod(ref uint asyncId, uint sendPeriod) {
        asyncId = PublishAsyncId();
        return Sync_SetSendPeriodInt(asyncId, sendPeriod);
    }

    /// <summary>
    /// 指定された遅延と登録DataId数から、1パケットで送受信できるデータの最大値を返す
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="delay"></param>
    /// <param name="dataIdNum"></param>
    /// <returns></returns>
    public static bool Sync_CalcMaxSyncDataSizeSentInOnePacket(ref uint asyncId, uint delay, uint dataIdNum) {
        asyncId = PublishAsyncId();
        return Sync_CalcMaxSyncDataSizeSentInOnePacketInt(asyncId, delay, dataIdNum);
    }

    /// <summary>
    /// Sync_CalcMaxSyncDataSizeSentInOnePacket の結果取得
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <param name="size"></param>
    public static void Sync_CalcMaxSyncDataSizeSentInOnePacketResult(ref WUNP_ASYNCRESULT asyncResult, ref uint size) {
        // size keeps its previous value unless param1 holds a boxed uint.
        asyncResult.GetAsyncResultParam1(ref size);
    }

    /// <summary>
    /// PIA_SYNC のデータ送受信実行の状態を取得
    /// </summary>
    /// <returns></returns>
    public static SyncState Sync_GetSyncState() {
        // Synchronous: the native int is cast straight to SyncState, so a value with no named
        // member still comes through as that number.
        return (SyncState)Sync_GetSyncStateInt();
    }

    /// <summary>
    /// PIA_SYNC の最終データ送受信終了理由を取得
    /// </summary>
    /// <returns></returns>
    public static EndReason Sync_GetLastEndReason() {
        return (EndReason)Sync_GetLastEndReasonInt();
    }

    /// <summary>
    /// PIA_SYNCに送信するためのデータを設定
    /// </summary>
    /// <param name="dataId"></param>
    /// <param name="pBuffer"></param>
    /// <returns></returns>
    public static bool Sync_SetSyncData(uint dataId, byte[] pBuffer) {
        var useptr = new List<IntPtr>();

        // pBuffer is copied into unmanaged memory that is freed right after Sync_SetSyncDataInt
        // returns; a null pBuffer makes the List constructor throw.
        var convertedpParam = new List<byte>(pBuffer);

        var dataPtr = CppArray.ListToIntPtr<byte>(ref useptr, ref convertedpParam);

        bool result = Sync_SetSyncDataInt(dataId, dataPtr);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return result;
    }

    /// <summary>
    /// PIA_SYNC 管理対象局情報
    /// </summary>
    /// <param name="stationinfos"></param>
    public static bool Sync_GetStationInfos(ref List<WUPP_SYNC_STATION> stationinfos) {
        IntPtr info = default(System.IntPtr);
        info = IntPtr.Zero;
        // The native side writes a pointer into info; it stays IntPtr.Zero when there is nothing
        // to return, which yields false.
        Sync_GetStationInfosInt(ref info);

        if (info == IntPtr.Zero) {
            return false;
        }
        var mgr = new CppArray(info);
        // The array behind info is read into stationinfos but not freed by this method.
        mgr.ToList(ref stationinfos);
        return true;
    }

    /// <summary>
    /// PIA_SYNC で受信した送受信データを取得
    /// </summary>
    /// <param name="stationIndex"></param>
    /// <param name="dataId"></param>
    /// <param name="syncData"></param>
    /// <returns></returns>
    public static bool Sync_GetSyncData(int stationIndex, uint dataId, ref PIA_SYNC_DATA syncData) {
        // Rejects a dataId outside dataUnitSize and a unit size of zero without calling native
        // code. Example: with dataUnitSize = {16, 0}, dataId 1 and dataId 2 return false, while
        // dataId 0 allocates a 16-byte receive buffer.
        if (dataId >= s_Sync_Setting.dataUnitSize.Length) {
            return false;
        }
        uint dataSize = s_Sync_Setting.dataUnitSize[dataId];
        if (dataSize == 0) {
            return false;
        }
        var useptr = new List<IntPtr>();
        // The request carries the station index and a buffer sized from the settings; the native
        // call writes into its unmanaged copy.
        var data = new PIA_SYNC_DATA(dataSize);
        data.buffer[0] = 0xBB;
        data.stationIdIndex = stationIndex;
        var dataPtr = data.ExchangeIntPtr(ref useptr);

        var result = Sync_GetSyncDataInt(dataId, dataPtr);

        // Read back from dataPtr before the loop below frees it; reading afterwards would see
        // released memory. syncData is replaced even when result is false.
        syncData = new PIA_SYNC_DATA(dataPtr);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }

        return result;
    }

    /// <summary>
    /// PIA_SYNCで受信可能なデータ長を取得
    /// </summary>
    /// <param name="dataId"></param>
    public static uint Sync_GetSyncDataSize(uint dataId) {
        // Indexes without the checks Sync_GetSyncData makes, so dataId must lie within the array
        // given to Sync_Initialize or an IndexOutOfRangeException is thrown.
        return s_Sync_Setting.dataUnitSize[dataId];
    }
    #endregion

    #region Transport
    /// <summary>
    /// 通信モジュールを初期化
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="pParam"></param>
    /// <param name="pProtocol"></param>
    /// <returns></returns>
    public static bool Transport_Initialize(ref uint asyncId, ref WUPP_TRANSPORT_SETTING pParam, ref WUPP_TRANSPORT_PROTOCOL pProtocol) {
        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        // The setting struct is copied as one block with CopyStruct and registered in useptr by
        // hand, unlike pProtocol, which converts itself.
        var convertedpParam = CopyStruct(pParam);
        useptr.Add(convertedpParam);

        var convertedpProtocol = pProtocol.ExchangeIntPtr(ref useptr);

        // 予約通信情報バッファ
        var infoList = new List<WUPP_TRANSPORT_RELIABLEBROADCAST>();
        // One default entry per reliableBroadcastNum gives the native side room to report each
        // reliable broadcast.
        for (int i = 0; i < pProtocol.reliableBroadcastNum; ++i) {
            infoList.Add(new WUPP_TRANSPORT_RELIABLEBROADCAST());
        }
        var _useptr = new List<IntPtr>();
        // Allocated with a separate list that is not freed here: the block lives in
        // s_BroadcastInfo until Transport_Finalize releases it, and
        // Transport_GetReliableBroadcastInfo reads through it in between.
        s_BroadcastInfo = CppArray.ListToIntPtr(ref _useptr, ref infoList);

        asyncId = PublishAsyncId();
        var res = Transport_InitializeInt(asyncId, convertedpParam, convertedpProtocol);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// 通信モジュールの後処理
    /// </summary>
    /// <param name="asyncId"></param>
    /// <returns></returns>
    public static bool Transport_Finalize(ref uint asyncId) {
        asyncId = PublishAsyncId();
        // The native finalize runs first; the buffers below are released whatever it returns.
        var result = Transport_FinalizeInt(asyncId);

        // 保存されているBufferを消す
        foreach(var ptr in s_ReliableBroadcastBuffer.Values) {
            // Each stored receive buffer is freed in two steps, the data block behind CppArray.ptr
            // and then the outer block, as Transport_StartReceiveResult does.
            var release = new CppArray(ptr);
            Util_UnmanagedManager.FreeHGlobal(release.ptr, true);
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        // After clearing, a Transport_StartReceiveResult for any still pending id returns false.
        s_ReliableBroadcastBuffer.Clear();

        // 予約通信情報バッファを消す
        if (s_BroadcastInfo != IntPtr.Zero) {
            var mgr = new CppArray(s_BroadcastInfo);
            Util_UnmanagedManager.FreeHGlobal(mgr.ptr, true);
            // void** を直接Freeしていいことは確認してる
            Util_UnmanagedManager.FreeHGlobal(s_BroadcastInfo, true);
            // Reset so that a repeated Transport_Finalize skips this block.
            s_BroadcastInfo = IntPtr.Zero;
        }

        return result;
    }

    /// <summary>
    /// ノンリライアブル送信
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="pParam"></param>
    /// <returns></returns>
    public static bool Transport_SendUnreliable(ref uint asyncId, ref WUPP_TRANSPORT_SENDDATA pParam) {
        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        // Send data is converted and released on the same schedule as the session calls; the
        // reliable and start-send variants below do the same.
        var convertedpParam = pParam.ExchangeIntPtr(ref useptr);

        asyncId = PublishAsyncId();
        var res = Transport_SendUnreliableInt(asyncId, convertedpParam);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// リライアブル送信
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="pParam"></param>
    /// <returns></returns>
    public static bool Transport_SendReliable(ref uint asyncId, ref WUPP_TRANSPORT_SENDDATA pParam) {
        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        var convertedpParam = pParam.ExchangeIntPtr(ref useptr);

        asyncId = PublishAsyncId();
        var res = Transport_SendReliableInt(asyncId, convertedpParam);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// 予約通信を開始
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="pParam"></param>
    /// <returns></returns>
    public static bool Transport_StartSend(ref uint asyncId, ref WUPP_TRANSPORT_STARTSEND pParam) {
        // DLL に渡す情報、必要な構造体の領域の解放作業の発生が個別ごとに異なる
        var useptr = new List<IntPtr>();

        var convertedpParam = pParam.ExchangeIntPtr(ref useptr);

        asyncId = PublishAsyncId();
        var res = Transport_StartSendInt(asyncId, convertedpParam);

        // 収集した IntPtr を解放
        foreach (var ptr in useptr) {
            Util_UnmanagedManager.FreeHGlobal(ptr, true);
        }
        return res;
    }

    /// <summary>
    /// 予約通信を受け取ろって気持ち
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="handle"></param>
    /// <param name="stationId"></param>
    /// <returns></returns>
    public static bool Transport_StartReceive(ref uint asyncId, int handle, ulong stationId, uint size) {
        var useptr = new List<IntPtr>();
        var bufferList = new List<byte>();
        // バッファ確保
        for(var i = 0u; i < size; ++i) {
            // The receive buffer holds size zero bytes; a size of 0 gives an empty list.
            bufferList.Add(0);
        }

        // useptr is not freed in this method: buffer is kept in s_ReliableBroadcastBuffer and
        // released by Transport_StartReceiveResult or Transport_Finalize.
        var buffer = CppArray.ListToIntPtr(ref useptr, ref bufferList);

        // バッファを保存して非同期が発生した際に取り出す
        asyncId = PublishAsyncId();
        // Stored under the new id before the native call so the result can be matched to it;
        // Dictionary.Add throws if that id is already present. If the native call returns false
        // the buffer stays stored until Transport_Finalize.
        s_ReliableBroadcastBuffer.Add(asyncId, buffer);

        var res = Transport_StartReceiveInt(asyncId, handle, stationId, buffer);

        return res;
    }

    /// <summary>
    /// 結果の取り出し
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="buffer"></param>
    /// <returns></returns>
    public static bool Transport_StartReceiveResult(uint asyncId, ref List<byte> buffer) {
        // Returns false for an unknown or already collected id, leaving buffer untouched.
        if (!s_ReliableBroadcastBuffer.ContainsKey(asyncId)) {
            return false;
        }
        var ptr = s_ReliableBroadcastBuffer[asyncId];
        // Removed before reading, so each buffer is handed out and freed once.
        s_ReliableBroadcastBuffer.Remove(asyncId);
        var result = new CppArray(ptr);
        result.ToList(ref buffer);
        // Marshal.FreeHGlobal は1段目しか消さないので、2段目を消す必要がある
        Util_UnmanagedManager.FreeHGlobal(result.ptr, true);
        Util_UnmanagedManager.FreeHGlobal(ptr, true);
        return true;
    }


    /// <summary>
    /// クライアントからの接続要求を拒否する。Coreを持っていれば無視してもいい
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="handle"></param>
    /// <returns></returns>
    public static bool Transport_RejectRequest(ref uint asyncId, int handle, ulong stationId = NN_NET_SG_INVALID_STATION_ID) {
        // stationId defaults to NN_NET_SG_INVALID_STATION_ID when the caller supplies only a
        // handle.
        asyncId = PublishAsyncId();
        return Transport_RejectRequestInt(asyncId, handle, stationId);
    }

    /// <summary>
    /// 通信を中止する
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="handle"></param>
    /// <returns></returns>
    public static bool Transport_Cancel(ref uint asyncId, int handle) {
        asyncId = PublishAsyncId();
        return Transport_CancelInt(asyncId, handle);
    }

    /// <summary>
    /// 通信をリセットする
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="handle"></param>
    /// <returns></returns>
    public static bool Transport_Reset(ref uint asyncId, int handle) {
        asyncId = PublishAsyncId();
        return Transport_ResetInt(asyncId, handle);
    }

    /// <summary>
    /// 送信データなし通信を終了する
    /// </summary>
    /// <param name="asyncId">PIAUNEXCONNCLASS_EXPORTのasyncIdと対応</param>
    /// <param name="handle">対象の接続ハンドル(呼び出し関数から接続確保時に取得した返値)    ※ Transport_Startの引数のpCloseFunctionから呼び出された時はhandleの値とする </param>
    /// <returns></returns>
    public static bool Transport_FinishSendEndless(ref uint asyncId, int handle) {
        asyncId = PublishAsyncId();
        return Transport_FinishSendEndlesstInt(asyncId, handle);
    }


    /// <summary>
    /// 接続中の帯域制限情報を取得
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="handle"></param>
    /// <returns></returns>
    public static bool Transport_GetCurrentTransferSetting(ref uint asyncId, int handle) {
        asyncId = PublishAsyncId();
        return Transport_GetCurrentTransferSettingInt(asyncId, handle);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <param name="setting"></param>
    public static void Transport_GetCurrentTransferSettingResult(ref WUNP_ASYNCRESULT asyncResult, ref WUPP_TRANSPORT_TRANSFERSETTING setting) {
        // setting keeps its previous value unless param1 holds a WUPP_TRANSPORT_TRANSFERSETTING.
        asyncResult.GetAsyncResultParam1(ref setting);
    }

    /// <summary>
    /// 接続中の帯域制限を取得
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="handle"></param>
    /// <returns></returns>
    public static bool Transport_GetThroughputLimit(ref uint asyncId, int handle) {
        asyncId = PublishAsyncId();
        return Transport_GetThroughputLimitInt(asyncId, handle);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <param name="throughputLimit"></param>
    public static void Transport_GetThroughputLimitResult(ref WUNP_ASYNCRESULT asyncResult, ref uint throughputLimit) {
        // throughputLimit keeps its previous value unless param1 holds a boxed uint.
        asyncResult.GetAsyncResultParam1(ref throughputLimit);
    }

    /// <summary>
    /// 接続中の帯域制限を変更
    /// </summary>
    /// <param name="asyncId"></param>
    /// <param name="handle"></param>
    /// <param name="throughputLimit"></param>
    /// <returns></returns>
    public static bool Transport_SetThroughputLimit(ref uint asyncId, int handle, uint throughputLimit) {
        asyncId = PublishAsyncId();
        return Transport_SetThroughputLimitInt(asyncId, handle, throughputLimit);
    }

    /// <summary>
    /// 送信進捗状況の取得
    /// </summary>
    /// <param name="handle">対象の接続ハンドル</param>
    /// <param name="stationId">予約通信対象局のステーションID</param>
    /// <returns></returns>
    public static bool Transport_GetSendProgress(ref uint asyncId, int handle, ulong stationId) {
        asyncId = PublishAsyncId();
        return Transport_GetSendProgressInt(asyncId, handle, stationId);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <param name="progress"></param>
    public static void Transport_GetSendProgressResult(ref WUNP_ASYNCRESULT asyncResult, ref uint progress) {
        // progress is overwritten only when param1 holds a boxed uint.
        asyncResult.GetAsyncResultParam1(ref progress);
    }

    /// <summary>
    /// 通信が予約の送受信対象かどうか取得
    /// </summary>
    /// <param name="handle">対象の接続ハンドル</param>
    /// <param name="stationId">予約通信対象局のステーションID</param>
    /// <returns></returns>
    public static bool Transport_IsSendTarget(ref uint asyncId, int handle, ulong stationId) {
        asyncId = PublishAsyncId();
        return Transport_IsSendTargetInt(asyncId, handle, stationId);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <param name="isSendTarget"></param>
    public static void Transport_IsSendTargetResult(ref WUNP_ASYNCRESULT asyncResult, ref bool isSendTarget) {
        // isSendTarget is overwritten only when param1 holds a boxed bool.
        asyncResult.GetAsyncResultParam1(ref isSendTarget);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="info"></param>
    static void Transport_GetReliableBroadcastInfo(ref List<WUPP_TRANSPORT_RELIABLEBROADCAST> info) {
        // Reads into the buffer allocated by Transport_Initialize, so it needs that call first and
        // does nothing once Transport_Finalize has zeroed s_BroadcastInfo only if the native call
        // then returns false; info is filled only when the native call returns true and is
        // otherwise left as it was.
        if (Transport_GetReliableBroadcastInfoInt(s_BroadcastInfo)) {
            var mgr = new CppArray(s_BroadcastInfo);
            mgr.ToList(ref info);
        }
    }
    #endregion
}
