using System;

/// <summary>
/// The plug-in's enums. All are int-sized, as the native side reads and writes them as 32-bit
/// values inside its structs and through ref arguments.
/// </summary>
public partial class WiiUNexPlugin
{
    #region Session
    /// <summary>
    /// Values count up from 0 by position and travel as 32-bit ints, so inserting or reordering a
    /// member shifts every later value the native side sees. The same holds for every enum here
    /// without explicit values.
    /// </summary>
    public enum SessionEventType
    {
        NotifyNone = 0,
        NotifyLeaveSession,
        EVENT_JOIN,
        EVENT_LEAVE,
        EVENT_JOINT_SESSION_HOST_CHANGED,
        EVENT_HOST_MIGRATION_FAILED,
        EVENT_SESSION_MIGRATION_FAILED,
        EVENT_SET_SESSION_SYSTEM_PASSWORD,
        EVENT_CLEAR_SESSION_SYSTEM_PASSWORD,
    }

    public enum Status
    {
        STATUS_NOT_CONNECTED = 0,
        STATUS_CONNECTING,
        STATUS_CONNECTED,
        STATUS_DISCONNECTING,
        STATUS_MIGRATING_SESSION,
    }

    public enum DisconnectReason
    {
        UNKNOWN_REASON = 0,
        SESSION_LEFT,
        HOST_LEFT,
        NETWORK_ERROR,
    }

    public enum Mode
    {
        MODE_NOTHING = 0,
        MODE_AES128,
    }

    public enum SessionType
    {
        SESSION_TYPE_PUBLIC = 0,
        SESSION_TYPE_FRIEND,
    }

    public enum SelectionMethod
    {
        SELECTION_METHOD_RANDOM = 0,
        SELECTION_METHOD_NEAREST_NEIGHBOR,
        SELECTION_METHOD_BROADEN_RANGE,
    }

    public enum NetworkTopology
    {
        TOPOLOGY_PEER_TO_PEER = 0,
        TOPOLOGY_CLIENT_SERVER,
    }

    public enum BitRateCheckMode
    {
        BITRATE_CHECK_NONE = 0,
        BITRATE_CHECK_HOST,
        BITRATE_CHECK_ALL,
    }
    #endregion

    #region Sync
    public enum SyncState
    {
        STATE_NOT_SYNCHRONIZED = 0,
        STATE_WAITING,
        STATE_SYNCHRONIZED,
        STATE_ENDING,
    }

    public enum EndReason
    {
        END_REASON_NONE = 0,
        END_REASON_END,
        END_REASON_END_ALONE,
        END_REASON_TIMEOUT,
    }
    #endregion

    #region Clone
    public enum ClockType
    {
        CLOCK_TYPE_FRAME = 0,
        CLOCK_TYPE_TIME,
    }

    public enum ClockPriorityJudgeMethod
    {
        JUDGE_METHOD_STATION_INDEX = 0,
        JUDGE_METHOD_HOST,
    }

    public enum CloneKind
    {
        CLONE_KIND_SEND = 0,
        CLONE_KIND_RECEIVE,
        CLONE_KIND_ATOMIC,
    }

    public enum CloneElementKind
    {
        ELEMENT_KIND_UNRELIABLE = 0,
        ELEMENT_KIND_RELIABLE,
        ELEMENT_KIND_EVENT,
    }

    public enum LockStatus
    {
        LOCK_STATUS_UNLOCKED = 0,
        LOCK_STATUS_LOCKED,
        LOCK_STATUS_LOCKED_BY_OTHER,
    }

    public enum CloneState
    {
        CLONE_STATE_STOPPED = 0,
        CLONE_STATE_STARTING,
        CLONE_STATE_RUNNING,
    }

    public enum CloneProtocolError
    {
        CLONE_ERROR_NONE = 0,
        CLONE_ERROR_BUFFER_FULL,
        CLONE_ERROR_INVALID_ELEMENT,
    }
    #endregion

    #region Ranking
    public enum RankingMode
    {
        RANKING_MODE_RANGE = 0,
        RANKING_MODE_NEAR,
        RANKING_MODE_FRIEND_RANGE,
        RANKING_MODE_FRIEND_NEAR,
        RANKING_MODE_USER,
    }

    [Flags]
    public enum StatsFlag
    {
        STATS_FLAG_NONE = 0x00,
        STATS_FLAG_NUM = 0x01,
        STATS_FLAG_TOTAL = 0x02,
        STATS_FLAG_MIN = 0x04,
        STATS_FLAG_MAX = 0x08,
        STATS_FLAG_AVERAGE = 0x10,
        /// <summary>
        /// ALL is the OR of the five single flags: 0x01 | 0x02 | 0x04 | 0x08 | 0x10 = 0x1F. A new
        /// flag is not part of ALL until it is added here by hand.
        /// </summary>
        STATS_FLAG_ALL = 0x1F,
    }

    public enum FilterGroupIndex
    {
        FILTER_GROUP_INDEX_0 = 0,
        FILTER_GROUP_INDEX_1 = 1,
        /// <summary>
        /// NONE is 255, well outside the 0-1 range of real group indexes, so it cannot be mistaken
        /// for a group.
        /// </summary>
        FILTER_GROUP_INDEX_NONE = 255,
    }

    public enum OrderCalculation
    {
        ORDER_CALCULATION_STANDARD = 0,
        ORDER_CALCULATION_ORDINAL,
    }

    public enum TimeScope
    {
        TIME_SCOPE_CUSTOM_0 = 0,
        TIME_SCOPE_CUSTOM_1,
        /// <summary>
        /// ALL is pinned to 2, the value that follows the two custom scopes.
        /// </summary>
        TIME_SCOPE_ALL = 2,
    }

    /// <summary>
    /// DESCENDING keeps higher scores first, the order SCORE_ORDER_DESC (true) names.
    /// </summary>
    public enum OrderBy
    {
        ORDER_BY_DESCENDING = 0,
        ORDER_BY_ASCENDING,
    }

    public enum UpdateMode
    {
        UPDATE_MODE_NORMAL = 0,
        UPDATE_MODE_DELETE_ALL,
    }

    [Flags]
    public enum Ranking2GetOptionFlags
    {
        NOTHING = 0x00,
        COMMON_DATA = 0x01,
        MISC = 0x02,
    }

    public enum Ranking2SortFlags
    {
        SORT_NOTHING = 0x00,
        SORT_MOVE_TO_TOP = 0x01,
    }

    /// <summary>
    /// Values 0-3, matching WUNA_Ranking2.Ranking2Mode cast by value.
    /// </summary>
    public enum Ranking2Mode
    {
        USER_RANKING = 0,
        NEAR_RANKING = 1,
        RANGE_RANKING = 2,
        FRIEND_RANKING = 3,
    }
    #endregion

    #region DataStore
    public enum Permission
    {
        PERMISSION_PUBLIC = 0,
        PERMISSION_FRIEND,
        PERMISSION_SPECIFIED,
        PERMISSION_PRIVATE,
        PERMISSION_SPECIFIED_FRIEND,
    }

    public enum DataStatus
    {
        DATA_STATUS_NONE = 0,
        DATA_STATUS_PENDING,
        DATA_STATUS_REJECTED = 2,
    }

    [Flags]
    public enum RatingFlag
    {
        RATING_FLAG_NONE = 0x00,
        /// <summary>
        /// Flags start at 0x04. The bits 0x01 and 0x02 have no member here.
        /// </summary>
        RATING_FLAG_MODIFIABLE = 0x04,
        RATING_FLAG_ROUND_MINUS = 0x08,
        RATING_FLAG_DISABLE_SELF_RATING = 0x10,
    }

    /// <summary>
    /// The same values as WUNC_DataStore_Upload.DataFlag, which is cast into this type.
    /// </summary>
    [Flags]
    public enum DataFlag
    {
        DATA_FLAG_NONE = 0x00,
        DATA_FLAG_NEED_REVIEW = 0x01,
        DATA_FLAG_PERIOD_FROM_LAST_REFERRED = 0x02,
        DATA_FLAG_USE_NOTIFICATION_ON_POST = 0x08,
        /// <summary>
        /// Bits 0x04, 0x10 and 0x20 have no member. Casting a native value that carries them keeps
        /// the bits, but they have no name.
        /// </summary>
        DATA_FLAG_NEED_COMPLETION = 0x40,
    }

    /// <summary>
    /// The same values as WUNC_DataStore_Upload.ModificationFlag.
    /// </summary>
    [Flags]
    public enum ModificationFlag
    {
        MODIFICATION_FLAG_NONE = 0x00,
        MODIFICATION_FLAG_NAME = 0x01,
        MODIFICATION_FLAG_ACCESS_PERMISSION = 0x02,
        MODIFICATION_FLAG_UPDATE_PERMISSION = 0x04,
        MODIFICATION_FLAG_PERIOD = 0x08,
        MODIFICATION_FLAG_METABINARY = 0x10,
        MODIFICATION_FLAG_TAGS = 0x20,
        MODIFICATION_FLAG_UPDATED_TIME = 0x40,
        MODIFICATION_FLAG_DATA_TYPE = 0x80,
        /// <summary>
        /// 0x100 has no member, so STATUS sits at 0x200.
        /// </summary>
        MODIFICATION_FLAG_STATUS = 0x200,
    }

    /// <summary>
    /// The same values as WUNC_DataStore_Upload.ComparisonFlag.
    /// </summary>
    [Flags]
    public enum ComparisonFlag
    {
        COMPARISON_FLAG_NONE = 0x00,
        COMPARISON_FLAG_NAME = 0x01,
        COMPARISON_FLAG_ACCESS_PERMISSION = 0x02,
        COMPARISON_FLAG_UPDATE_PERMISSION = 0x04,
        COMPARISON_FLAG_PERIOD = 0x08,
        COMPARISON_FLAG_METABINARY = 0x10,
        COMPARISON_FLAG_TAGS = 0x20,
        /// <summary>
        /// From DATA_TYPE on, the bits differ from ModificationFlag: DATA_TYPE is 0x40 here against
        /// 0x80, and STATUS is 0x100 against 0x200. A value of one type therefore cannot be cast to
        /// the other by number.
        /// </summary>
        COMPARISON_FLAG_DATA_TYPE = 0x40,
        COMPARISON_FLAG_STATUS = 0x100,
        /// <summary>
        /// ALL sets all 16 low bits, including bits that have no named member.
        /// </summary>
        COMPARISON_FLAG_ALL = 0xFFFF,
    }
    #endregion
}
