/*
 * Defines the value types passed between the C# side of WiiUNexPlugin and the native layer: a
 * date-time struct, the asynchronous result object, BaaS credentials and a data store result.
 * WUNP_ASYNCRESULT is built from a raw WUNP_ASYNCRESULT_INT and then carries typed payloads in
 * param1 and param2, which the Result helpers of the plugin read through its generic getters.
 * WUNP_NGSINFO converts itself into unmanaged memory and records every allocation in the caller's
 * list, so the caller frees them together after the native call.
 */
using System;
using System.Collections.Generic;

// ネットワークをC#から呼び出すのに使用する、どの通信実装にも依存しない情報

/// <summary>
/// WiiUNexPluginクラスのラッパー
/// WiiUの通信を扱う
/// </summary>
public partial class WiiUNexPlugin {
#region Base
    /// <summary>
    /// Date and time exchanged with native code as plain fields; the constructor taking a pointer
    /// fills all of them at once from native memory.
    /// </summary>
    public struct WUNP_DATETIME
    {
        public short    year;
        public byte     month;
        public byte     day;
        public byte     hour;
        public byte     minute;
        public byte     second;
        /// <summary>
        /// Padding byte that brings the fields to eight bytes (a two-byte year plus six one-byte
        /// fields); the field constructor always sets it to zero.
        /// </summary>
        public byte     pad0;

        public WUNP_DATETIME(short srcYear, byte srcMonth, byte srcDay, byte srcHour, byte srcMinute, byte srcSecond) {
            year    = srcYear;
            month   = srcMonth;
            day     = srcDay;
            hour    = srcHour;
            minute  = srcMinute;
            second  = srcSecond;
            pad0    = 0;
        }
        /// <summary>
        /// Replaces the whole struct with the one copied from src, so src must point at memory laid
        /// out like this struct.
        /// </summary>
        public WUNP_DATETIME(IntPtr src) {
            this = ExchangePtrToStruct<WUNP_DATETIME>(src);
        }

        // 暗証番号などで使う
        public static readonly WUNP_DATETIME InitialInvalid = new WUNP_DATETIME(9999, 12, 31, 23, 59, 59);

        /// <summary>
        /// Numbers are printed without zero padding, so 9:05:00 on 2015/03/07 logs as 2015/3/7
        /// 9:5:0.
        /// </summary>
        public void Trace() {
            WUNP_LOG("*** time = (" + year + "/" + month + "/" + day + " " + hour + ":" + minute + ":" + second + ")");
        }
    }

    /// <summary>
    /// Managed form of an asynchronous completion: the status codes copied from
    /// WUNP_ASYNCRESULT_INT plus two untyped payload slots.
    /// </summary>
    public class WUNP_ASYNCRESULT
    {
        public uint                   asyncId;         // 発行者
        public WUNP_ASYNCRESULT_NUM   asyncNum;        // 結果を渡す別スレッドを起こさずにスタックしている個数
        public uint                   netErrCode;      // ネットワークエラーコード (0 でエラーなし)
        public int                    returnCode;      // 関数の戻り値(通信エラーじゃなかった場合の関数の結果が返る)
        public uint                   errorCode;       // NEXライブラリのError.h準拠
        public object                 param1;          // 結果パラメータ
        public object                 param2;          // 結果パラメータ

        /// <summary>
        /// Only the status fields are copied; param1 and param2 start null, so a getter called
        /// before they are set leaves its output unchanged.
        /// </summary>
        public WUNP_ASYNCRESULT(WUNP_ASYNCRESULT_INT res) {
            asyncId     = res.asyncId;
            asyncNum    = res.asyncNum;
            netErrCode  = res.netErrCode;
            returnCode  = res.returnCode;
            errorCode   = res.errorCode;
            param1      = null;
            param2      = null;
        }
        /// <summary>
        /// Assigns the output only when param1 holds a value of type T; on null or another type the
        /// caller's variable keeps its previous value, so callers should preset a default. Example:
        /// with param1 a boxed int 3 and T int the output becomes 3; with T string it stays as it
        /// was.
        /// </summary>
        public void GetAsyncResultParam1<T>(ref T param1) {
            if (this.param1 is T) {
                param1 = (T)this.param1;
            }
        }
        public void GetAsyncResultParam2<T>(ref T param2) {
            if (this.param2 is T) {
                param2 = (T)this.param2;
            }
        }
    }

    /// <summary>
    /// BaaS用認証情報
    /// </summary>
    public struct WUNP_NGSINFO
    {
        public uint          gameServerId;           // BaaSから取得したID
        public string        accessKey;              // BaaSから取得したアクセスキー
        public uint          timeOut;                // タイムアウト時間

        /// <summary>
        /// The access key string is placed in unmanaged memory through useptr, the converted struct
        /// is copied out, and that copy is also added to useptr, so after the native call the
        /// caller frees the string and the struct together by walking the list.
        /// </summary>
        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr) {
            var to = new WUNP_NGSINFO_INT() { gameServerId = this.gameServerId, timeOut = this.timeOut, accessKey = CppArray.StringToIntPtr(ref useptr, this.accessKey) };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUNP_DATASTORERESULT
    {
        public uint         netErrCode;                                 // ネットワークエラー
        public int          returnErrCode;						        // 結果

        public void Trace() {
            WUNP_LOG("*** netErrCode    : {0}", netErrCode);
            WUNP_LOG("*** returnErrCode : {0}", returnErrCode);
        }
    }
    #endregion
}
