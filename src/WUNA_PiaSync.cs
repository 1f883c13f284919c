using UnityEngine;
using System.Collections.Generic;

/// @file WUNA_PiaSync.cs
///  
/// @brief Pia sync using


//
//  WUNA  同期関連　クラス　（アセット）
//
public class WUNA_PiaSync : WUNC_Core
{
   #region 定義

   static private SyncReceiveCB s_ReceiveSyncCallback = null;

   /// 以下は WUNA_PiaLogin での同期を行う際に必要なパラメータの設定と、
   ///  WUNA_PiaLogin ログイン同期時点での同期を行う際に必要な ID、delay、送信頻度の設定を行います。
   ///  アセットの Inspector から設定を行ってください。

   /// Inspector から設定された使用する送信データ ID がセットされます。
   [SerializeField]
   public SYNC_USE_ID_FLAG m_UsingDataIdBitmap = SYNC_USE_ID_FLAG.ID_01;

   /// Inspector から設定された送信遅延 がセットされます。
   [SerializeField]
   public int m_Delay = 8;

   /// Inspector から設定された1フレーム間の送信頻度 がセットされます。
   [SerializeField]
   public int m_SendPeriod = 2;

   #endregion 定義

   #region 外部からコールされるインターフェース

   /**
    * Awake
    */
    public override void Awake()
    {
        // 親側
        base.Awake();
    }

    /**
     * Start
     */
    public override void Start()
    {
        // 親側
        base.Start();
    }

    /**
     * OnApplicationQuit
     */
    public override void OnApplicationQuit()
    {
        // 親側
        base.OnApplicationQuit();
    }

    /**
     * Update
     */
    public override void Update()
    {
        // 親側
        base.Update();

        // The receive callback is static, so one handler serves every instance of this component,
        // and each instance's Update passes it the full received list once per frame. Nothing is
        // passed until SetSyncReceiveCallback has been given a non-null delegate.
        if (s_ReceiveSyncCallback != null)
        {
            // The list comes from the base class Update that ran just above, so this call must
            // stay after base.Update to deliver the current frame's data.
            s_ReceiveSyncCallback(WUNC_Core.s_SyncGetDataList);
        }
    }

    /**
     * LateUpdate
     */
    public override void LateUpdate()
    {
        // 親側
        base.LateUpdate();
    }
    #endregion 外部からコールされるインターフェース

    #region 外部からコールされるインターフェース
    /// <summary>
    /// 同期データ受信コールバック設定関数
    /// </summary>
    /// <param name="callback">Sync receive call back</param>
    public static void SetSyncReceiveCallback(SyncReceiveCB callback)
    {
        // Setting a new delegate replaces any earlier one; passing null stops delivery.
        s_ReceiveSyncCallback = callback;
    }
    #endregion 外部からコールされるインターフェース

    #region Pia同期対応

    /// <summary>
    /// Pia同期　開始
    /// </summary>
    /// <param name="arg">START_SYNC_ARG Structure</param>
    /// <returns>asynState</returns>
    public ASYNCSTATE PiaSyncStartAsync(START_SYNC_ARG arg)
    {
        // Each request works on its own clone, so the asyncId and asyncNum written below never
        // change the caller's object, and one argument object can be reused for later calls.
        START_SYNC_ARG dp = arg.Clone<START_SYNC_ARG>();
        
        // asyncNum must be set before CoreAfter, because innerCoreCallback switches on it to
        // choose which argument type to cast to and which callback to invoke.
        dp.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_START;
        // The plugin writes the request id into dp.asyncId through ref, and CoreAfter then
        // receives the updated copy.
        bool ret = WiiUNexPlugin.Sync_Start(ref dp.asyncId, dp.usingDataIdBitmap, dp.delay, dp.sendPeriod);
        return CoreAfter(ret, dp);
    }
    /// <summary>
    /// Pia同期　終了
    /// </summary>
    /// <param name="arg">END_SYNC_ARG Structure</param>
    /// <returns>asynState</returns>
    public ASYNCSTATE PiaSyncEndAsync(END_SYNC_ARG arg)
    {
        END_SYNC_ARG dp = arg.Clone<END_SYNC_ARG>();
        
        dp.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_END;
        bool ret = WiiUNexPlugin.Sync_End(ref dp.asyncId);
        return CoreAfter(ret, dp);
    }
    /// <summary>
    /// Pia同期　自前送信のみ終了
    /// </summary>
    /// <param name="arg">ENDALONE_SYNC_ARG Structure</param>
    /// <returns>asynState</returns>
    public ASYNCSTATE PiaSyncEndAloneAsync(ENDALONE_SYNC_ARG arg)
    {
        ENDALONE_SYNC_ARG dp = arg.Clone<ENDALONE_SYNC_ARG>();
        
        dp.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_END_ALONE;
        bool ret = WiiUNexPlugin.Sync_EndAlone(ref dp.asyncId);
        return CoreAfter(ret, dp);
    }
    /// <summary>
    /// Pia同期時間設定
    /// </summary>
    /// <param name="arg">SET_PERIOD_ARG Structure</param>
    /// <returns>asynState</returns>
    public ASYNCSTATE PiaSyncSetPeriodAsync(SET_PERIOD_ARG arg)
    {
        SET_PERIOD_ARG dp = arg.Clone<SET_PERIOD_ARG>();
        
        dp.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_SET_SENDPERIOD;
        bool ret = WiiUNexPlugin.Sync_SetSendPeriod(ref dp.asyncId, dp.sendPeriod);
        return CoreAfter(ret, dp);
    }
    /// <summary>
    /// Pia1パケットあたりの同期サイズを計算する。
    /// </summary>
    /// <param name="arg">CALC_PACKET_ARG Structure</param>
    /// <returns>asynState</returns>
    public ASYNCSTATE PiaSyncCalcPacketAsync(CALC_PACKET_ARG arg)
    {
        CALC_PACKET_ARG dp = arg.Clone<CALC_PACKET_ARG>();
        
        dp.asyncNum = WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_CALC_PACKET;
        bool ret = WiiUNexPlugin.Sync_CalcMaxSyncDataSizeSentInOnePacket(
            ref dp.asyncId, dp.delay, dp.dataIdNum);
        return CoreAfter(ret, dp);
    }

    /// <summary>
    /// Pia同期 接続後の送信遅延数変更リクエスト
    /// </summary>
    /// <param name="delay">遅延数(フレーム)</param>
    public bool ChangePiaSyncDelay(uint delay)
    {
        // This assumes s_NexInitializer is set and carries a WUNC_Core; if it does not, the lookup
        // or the read below fails before any check.
        WUNC_Core com = WUNC_Core.s_NexInitializer.GetComponent<WUNC_Core>();
        // The limit is the m_MaxDelay that the shared WUNC_Core on s_NexInitializer holds, not
        // this component's m_Delay, so a request may rise above the start delay as long as it
        // stays within that maximum.
        uint delayMax = (uint)com.m_MaxDelay;
        // A delay equal to the maximum is accepted and only a larger one is refused. When it is
        // refused, the plugin is never called and false is returned.
        if (delay > delayMax)
        {
            WUNC_LOG(
                string.Format("WUNA_Pia::Input delay[{0}] > Initialized delay[{1}] ",
                 delay, delayMax));
            return false;
        }
        // The request is sent without waiting, so true means only that it passed the range check,
        // not that the new delay has taken effect; read GetPiaSyncDelay for the value actually in
        // use.
        WiiUNexPlugin.Sync_RequestToChangeDelay(delay);

        return true;
    }

    /// <summary>
    /// 送信データの登録 byte[]用
    /// </summary>
    /// <param name="setSyncDataArg">SETDATA_SYNC_ARG Structure</param>
    public void SetPiaSyncData(SETDATA_SYNC_ARG setSyncDataArg)
    {
        // The data is sent under whichever dataId the caller gives; only the ID values 1 to 16
        // have enum names here.
        WiiUNexPlugin.Sync_SetSyncData(setSyncDataArg.dataId, setSyncDataArg.buffer);
    }

    /// <summary>
    /// PIA同期受信チェック
    /// </summary>
    public static bool IsPiaSyncArrived()
    {
        return WiiUNexPlugin.Sync_GetDataIsArrived();
    }

    /// <summary>
    /// Sync state 取得
    /// </summary>
    public static WiiUNexPlugin.SyncState GetPiaSyncState()
    {
        return WiiUNexPlugin.Sync_GetSyncState();
    }

    /// <summary>
    /// Getting PIA Delay
    /// </summary>
    public uint GetPiaSyncDelay()
    {
        return WiiUNexPlugin.Sync_GetDelay();
    }

    /// <summary>
    /// Getting PIA Start sync parameter
    /// </summary>
    public void GetPiaSyncStartParam(ref START_SYNC_ARG syncStartArg)
    {
        // The Inspector flags are copied as a raw bitmask; when several IDs are ticked, the
        // combined value is passed on unchanged.
        syncStartArg.usingDataIdBitmap = (uint)m_UsingDataIdBitmap;
        WUNC_LOG("WUNA_Pia::GetPiaSyncStartParam usingDataIdBitmap       : " +
            syncStartArg.usingDataIdBitmap);

        // A negative m_Delay wraps in the same way when cast, so the Inspector value should stay
        // at zero or above.
        syncStartArg.delay = (uint) m_Delay;

        syncStartArg.sendPeriod = (uint) m_SendPeriod;
        // sendPeriod is a uint, so only 0 can fall below 1; a 0 from the Inspector is raised to 1
        // so the plugin is never asked to send with a zero period. A negative m_SendPeriod is not
        // caught here, because the cast wraps it to a large uint (-1 becomes 4294967295).
        if (syncStartArg.sendPeriod < 1) syncStartArg.sendPeriod = 1;
        WUNC_LOG("WUNA_Pia::GetPiaSyncStartParam sendPeriod       : " +
            syncStartArg.sendPeriod);
    }

    #endregion Pia同期対応

    #region WUNC_Coreにて定義された内部仮想関数
    /// <summary>
    /// コアからのコールバック前処理
    /// </summary>
    /// <param name="coreArg">CORE_ARG</param>
    protected override void innerCoreCallback(
        bool ret, WiiUNexPlugin.WUNP_ASYNCRESULT pluginResult, ASYNCRESULT assetResult,
        CORE_ARG coreArg, CALLBACK_CASE callbackCase)
    {
        // asyncNum alone picks the cast, so it must always match the argument type that was cloned
        // in the Async method that issued the request. Any other asyncNum is ignored.
        switch (coreArg.asyncNum)
        {
            // 同期開始
            case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_START:
                if (((START_SYNC_ARG)coreArg).callback != null)
                {
                    ((START_SYNC_ARG)coreArg).callback(ret, assetResult);
                }
            break;
            // 同期終了
            case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_END:
                if (((END_SYNC_ARG)coreArg).callback != null)
                {
                    ((END_SYNC_ARG)coreArg).callback(ret, assetResult);
                }
            break;
            // 自前送信のみ終了
            case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_END_ALONE:
                if (((ENDALONE_SYNC_ARG)coreArg).callback != null)
                {
                    ((ENDALONE_SYNC_ARG)coreArg).callback(ret, assetResult);
                }
            break;
            // 同期時間設定
            case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_SET_SENDPERIOD:
                if (((SET_PERIOD_ARG)coreArg).callback != null)
                {
                    ((SET_PERIOD_ARG)coreArg).callback(ret, assetResult);
                }
            break;
            // 1パケットあたりの同期サイズ計算
            case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUPP_ASYNCRESULT_NUM_SYNC_CALC_PACKET:
                if (((CALC_PACKET_ARG)coreArg).callback != null)
                {
                    // size stays 0 when the request failed, so the callback always receives a
                    // value, and on failure it is 0.
                    uint size = 0;
                    if (ret)
                    {
                        // The size is fetched only when the request succeeded, and it is fetched
                        // only if a callback is there to receive it.
                        WiiUNexPlugin.Sync_CalcMaxSyncDataSizeSentInOnePacketResult(
                            ref pluginResult, ref size);
                    }
                    ((CALC_PACKET_ARG)coreArg).callback(ret, assetResult, size);
                }
            break;
            default:
            break;
        }
    }
    #endregion WUNC_Coreにて定義された内部仮想関数


    /*---- 定義 -------------*/

    /// <summary>
    /// Use Data ID
    /// </summary>
    public enum SYNC_USE_ID_FLAG
    {
        /// <summary>
        /// Each ID takes its own bit, so IDs can be ORed into the usingDataIdBitmap of
        /// START_SYNC_ARG; ID_01 | ID_03 gives 1 + 4 = 5.
        /// </summary>
        ID_01 = 1,
        ID_02 = 1 << 1,
        ID_03 = 1 << 2,
        ID_04 = 1 << 3,
        ID_05 = 1 << 4,
        ID_06 = 1 << 5,
        ID_07 = 1 << 6,
        ID_08 = 1 << 7,
        ID_09 = 1 << 8,
        ID_10 = 1 << 9,
        ID_11 = 1 << 10,
        ID_12 = 1 << 11,
        ID_13 = 1 << 12,
        ID_14 = 1 << 13,
        ID_15 = 1 << 14,
        /// <summary>
        /// ID_16 is 1 &lt;&lt; 15 = 32768, so every defined combination fits in the low 16 bits of
        /// the uint bitmap.
        /// </summary>
        ID_16 = 1 << 15,
    }

    /// <summary>
    /// Argument Structure
    /// </summary>
    public class START_SYNC_ARG : CORE_ARG
    {
        public uint usingDataIdBitmap;
        public uint delay;
        public uint sendPeriod;

        /// <summary>
        /// コールバックデリゲート
        /// </summary>
        public WUNA_PiaSync.StartSyncCB callback;
    }

    /// <summary>
    /// Argument Structure
    /// </summary>
    public class END_SYNC_ARG : CORE_ARG
    {
        /// <summary>
        /// コールバックデリゲート
        /// </summary>
        public WUNA_PiaSync.EndSyncCB callback;
    }

    /// <summary>
    /// Argument Structure
    /// </summary>
    public class ENDALONE_SYNC_ARG : CORE_ARG
    {
        /// <summary>
        /// コールバックデリゲート
        /// </summary>
        public WUNA_PiaSync.EndAloneSyncCB callback;
    }

    /// <summary>
    /// Argument Structure
    /// </summary>
    public class SET_PERIOD_ARG : CORE_ARG
    {
        public uint sendPeriod;

        /// <summary>
        /// コールバックデリゲート
        /// </summary>
        public WUNA_PiaSync.SetSyncPeriodCB callback;
    }

    /// <summary>
    /// Argument Structure
    /// </summary>
    public class CALC_PACKET_ARG : CORE_ARG
    {
        public uint delay;
        public uint dataIdNum;

        /// <summary>
        /// コールバックデリゲート
        /// </summary>
        public WUNA_PiaSync.PiaSyncCalcPacketCB callback;
    }

    /// <summary>
    /// Argument Structure
    /// </summary>
    public struct SETDATA_SYNC_ARG
    {
        public uint dataId;
        public byte[] buffer;
    }

    /// <summary>
    /// Delegate function for Start PIA sync
    /// </summary>
    /// <param name="ret">Returned value</param>
    /// <param name="asyncResult">Failuer reason</param>
    public delegate void StartSyncCB(bool ret, ASYNCRESULT asyncResult);

    /// <summary>
    /// Delegate function for end PIA sync
    /// </summary>
    /// <param name="ret">Returned value</param>
    /// <param name="asyncResult">Failuer reason</param>
    public delegate void EndSyncCB(bool ret, ASYNCRESULT asyncResult);

    /// <summary>
    /// Delegate function for end PIA sync alone
    /// </summary>
    /// <param name="ret">Returned value</param>
    /// <param name="asyncResult">Failuer reason</param>
    public delegate void EndAloneSyncCB(bool ret, ASYNCRESULT asyncResult);

    /// <summary>
    /// Delegate function for setting send period
    /// </summary>
    /// <param name="ret">Returned value</param>
    /// <param name="asyncResult">Failuer reason</param>
    public delegate void SetSyncPeriodCB(bool ret, ASYNCRESULT asyncResult);

    /// <summary>
    /// Delegate function for calculating packet
    /// </summary>
    /// <param name="ret">Returned value</param>
    /// <param name="asyncResult">Failuer reason</param>
    /// <param name="size">Packet data size</param>
    public delegate void PiaSyncCalcPacketCB(bool ret, ASYNCRESULT asyncResult, uint size);

    /// <summary>
    /// Delegate function for sync receive
    /// </summary>
    /// <param name="syncGetDataList">Sync received datas</param>
    public delegate void SyncReceiveCB(List<List<WiiUNexPlugin.PIA_SYNC_DATA>> syncGetDataList);

    /*---- 定義 -------------*/
}
