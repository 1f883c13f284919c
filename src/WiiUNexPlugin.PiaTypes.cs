using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The result queue entry, the station, sync, transport, clone and session types. The *_INT
/// structs are the layouts the native side reads and writes; strings travel as CppArray headers of
/// UTF-16 chars and lists as CppArray headers of their elements.
/// </summary>
public partial class WiiUNexPlugin
{
    #region Async
    /// <summary>
    /// One entry of the plug-in's result queue, as handed by UpdateNexPiaPlugin.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WUNP_ASYNCRESULT_INT
    {
        public uint asyncId;
        public WUNP_ASYNCRESULT_NUM asyncNum;
        public uint netErrCode;
        public int returnCode;
        public uint errorCode;
        public IntPtr pParam1;
        public IntPtr pParam2;
    }

    public delegate void NexAsyncCB(WUNP_ASYNCRESULT result);

    /// <summary>
    /// An alias of STATION_ID_INVALID, so the two names always hold the same value.
    /// </summary>
    public const ulong NN_NET_SG_INVALID_STATION_ID = STATION_ID_INVALID;
    #endregion

    #region Station
    public struct WUPP_STATION_DATA
    {
        public ulong sId;
        public uint pId;
        public int index;           // -1 marks an empty slot
        public string name;
        public byte language;

        /// <summary>
        /// Reads a WUPP_STATION_DATA_INT the native side has filled. A null name pointer gives an
        /// empty string instead of a CppArray read.
        /// </summary>
        public WUPP_STATION_DATA(IntPtr src)
        {
            var raw = ExchangePtrToStruct<WUPP_STATION_DATA_INT>(src);
            sId = raw.sId;
            pId = raw.pId;
            index = raw.index;
            name = raw.name == IntPtr.Zero ? string.Empty : new CppArray(raw.name).ToStr();
            language = raw.language;
        }
    }

    /// <summary>
    /// Fields and their order must match the native struct, because the whole struct is read in a
    /// single copy.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WUPP_STATION_DATA_INT
    {
        public ulong sId;
        public uint pId;
        public int index;
        public IntPtr name;
        public byte language;
    }

    /// <summary>
    /// Fills stationData for the station whose sId is set; false when there is none.
    /// </summary>
    public static bool Transport_GetStationData(ref WUPP_STATION_DATA stationData)
    {
        IntPtr ptr = IntPtr.Zero;
        // sId is read from the passed struct before the struct is replaced, so callers must set it
        // first. When the call fails or returns a null pointer, stationData keeps its old
        // contents.
        if (!Transport_GetStationDataInt(ref ptr, stationData.sId) || ptr == IntPtr.Zero)
        {
            return false;
        }
        stationData = new WUPP_STATION_DATA(ptr);
        return true;
    }

    public static bool Transport_GetStationDataByStationIndex(ref WUPP_STATION_DATA stationData, uint index)
    {
        IntPtr ptr = IntPtr.Zero;
        // Same rule as Transport_GetStationData: stationData is replaced only when the call
        // succeeds and returns a non-null pointer.
        if (!Transport_GetStationDataByStationIndexInt(ref ptr, index) || ptr == IntPtr.Zero)
        {
            return false;
        }
        stationData = new WUPP_STATION_DATA(ptr);
        return true;
    }
    #endregion

    #region Sync
    public struct PIA_SYNC_DATA
    {
        public byte[] buffer;
        public int stationIdIndex;

        public PIA_SYNC_DATA(uint size)
        {
            buffer = new byte[size];
            stationIdIndex = 0;
        }

        /// <summary>
        /// Keeps new PIA_SYNC_DATA(0) a size: a plain int would otherwise pick the IntPtr form.
        /// </summary>
        public PIA_SYNC_DATA(int size) : this((uint)size)
        {
        }

        /// <summary>
        /// Reads a PIA_SYNC_DATA_INT the native side has filled.
        /// </summary>
        public PIA_SYNC_DATA(IntPtr src)
        {
            var raw = ExchangePtrToStruct<PIA_SYNC_DATA_INT>(src);
            var list = new List<byte>();
            // A null buffer pointer gives an empty array, so buffer is never null after this
            // constructor.
            if (raw.buffer != IntPtr.Zero)
            {
                new CppArray(raw.buffer).ToList(ref list);
            }
            buffer = list.ToArray();
            stationIdIndex = raw.stationIdIndex;
        }

        /// <summary>
        /// Every block allocated here goes into useptr: first the byte array, then the struct that
        /// holds its pointer. Those blocks must outlive the native call that reads the returned
        /// pointer, since the struct points into the array.
        /// </summary>
        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // A null buffer is sent as an empty list.
            var bytes = new List<byte>(buffer ?? new byte[0]);
            var to = new PIA_SYNC_DATA_INT() { buffer = CppArray.ListToIntPtr(ref useptr, ref bytes), stationIdIndex = stationIdIndex };
            // The struct is copied only after the array pointer exists, because the copy takes the
            // field values as they are at this point.
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct PIA_SYNC_DATA_INT
    {
        public IntPtr buffer;
        public int stationIdIndex;
    }

    public struct WUPP_SYNC_SETTING
    {
        public int dataCompressionLevel;
        public uint[] dataUnitSize;
        public bool isUsingChangeDelay;
        public uint maxDelay;
        public uint timeoutFrame;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // A null dataUnitSize is sent as an empty list.
            var sizes = new List<uint>(dataUnitSize ?? new uint[0]);
            // Bools become 1 or 0 in int fields, which is the 32-bit form the native side reads.
            var to = new WUPP_SYNC_SETTING_INT()
            {
                dataCompressionLevel = dataCompressionLevel,
                dataUnitSize = CppArray.ListToIntPtr(ref useptr, ref sizes),
                isUsingChangeDelay = isUsingChangeDelay ? 1 : 0,
                maxDelay = maxDelay,
                timeoutFrame = timeoutFrame
            };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WUPP_SYNC_STATION
    {
        public ulong stationId;
        public int stationIndex;
        public int isSynchronized;
    }
    #endregion

    #region Transport
    public struct WUPP_TRANSPORT_PROTOCOL
    {
        public int reliableBroadcastNum;
        public List<WUPP_RELIABLEPROTOCOL_SETTING> reliableBufList;
        public List<uint> unreliableRecvBufList;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // reliableBufList lands in the field reliableProtocolNum and unreliableRecvBufList in
            // unreliableProtocolNum. Both are passed by ref as they stand.
            var to = new WUPP_TRANSPORT_PROTOCOL_INT()
            {
                reliableBroadcastNum = reliableBroadcastNum,
                reliableProtocolNum = CppArray.ListToIntPtr(ref useptr, ref reliableBufList),
                unreliableProtocolNum = CppArray.ListToIntPtr(ref useptr, ref unreliableRecvBufList)
            };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    /// <summary>
    /// A received packet; the native layout is WUPP_TRANSPORT_SENDDATA_INT.
    /// </summary>
    public struct WUPP_TRANSPORT_RECEIVEDATA
    {
        public ulong stationId;
        public int handle;
        public byte[] data;

        public WUPP_TRANSPORT_RECEIVEDATA(IntPtr src)
        {
            // Reads the send layout, since a received packet has the same stationId, handle and
            // data fields. A null data pointer gives an empty array, so data is never null.
            var raw = ExchangePtrToStruct<WUPP_TRANSPORT_SENDDATA_INT>(src);
            var list = new List<byte>();
            if (raw.data != IntPtr.Zero)
            {
                new CppArray(raw.data).ToList(ref list);
            }
            stationId = raw.stationId;
            handle = raw.handle;
            data = list.ToArray();
        }
    }

    public struct WUPP_TRANSPORT_SENDDATA
    {
        public ulong stationId;
        public int handle;
        public byte[] data;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // A null data array is sent as an empty list. The array block is recorded in useptr
            // before the struct that points at it.
            var bytes = new List<byte>(data ?? new byte[0]);
            var to = new WUPP_TRANSPORT_SENDDATA_INT() { stationId = stationId, handle = handle, data = CppArray.ListToIntPtr(ref useptr, ref bytes) };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUPP_TRANSPORT_STARTSEND
    {
        public int handle;
        public byte[] data;
        public uint userData;
        public ushort config;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // A null data array is sent as an empty list.
            var bytes = new List<byte>(data ?? new byte[0]);
            var to = new WUPP_TRANSPORT_STARTSEND_INT() { handle = handle, data = CppArray.ListToIntPtr(ref useptr, ref bytes), userData = userData, config = config };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WUPP_TRANSPORT_TRANSFERSETTING
    {
        public uint throughputLimit;
        public uint sendBufferSize;

        public WUPP_TRANSPORT_TRANSFERSETTING(IntPtr src)
        {
            // Two uints with sequential layout are their own native form, so the struct is read in
            // one copy with no _INT twin.
            this = ExchangePtrToStruct<WUPP_TRANSPORT_TRANSFERSETTING>(src);
        }
    }

    /// <summary>
    /// One reliable broadcast slot; state is a MODE_* value ORed with a CONDITION_* value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WUPP_TRANSPORT_RELIABLEBROADCAST
    {
        public int handle;
        public int state;
        public ulong stationId;
        public uint userData;
        public uint progress;
    }
    #endregion

    #region Clone
    [StructLayout(LayoutKind.Sequential)]
    public struct WUPP_CLONE_SETTING
    {
        public uint clockPerFrame;
        public uint dataCompressionLevel;
        public float clockPerSec;
        public float clockRegulationRate;
        public ClockType clockType;
        public ClockPriorityJudgeMethod clockPriorityJudgeMethod;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // Copied as is: the two enum fields are int-sized, so this struct is already the
            // native layout.
            var result = CopyStruct(this);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUPP_CLONE_PARAM
    {
        public CloneKind cloneType;
        public uint cloneId;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WUPP_CLONE_PARAM_INT
    {
        public uint cloneType;
        public uint cloneId;

        public WUPP_CLONE_PARAM_INT(WUPP_CLONE_PARAM src)
        {
            // The enum goes by its numeric value as a uint.
            cloneType = (uint)src.cloneType;
            cloneId = src.cloneId;
        }
    }

    public struct WUPP_CLONE_ELEMENT_PARAM
    {
        public CloneKind cloneType;
        public uint cloneId;
        public uint elementId;
        public CloneElementKind elementType;
        public WiiUNexPluginUser.WUPP_USERCLONE_TYPENUM elementTypeNo;
    }

    public struct WUPP_CLONE_UNREGISTERELEMENT_PARAM
    {
        public CloneKind cloneType;
        public uint cloneId;
        public uint elementId;
    }

    public struct WUPP_CLONE_SETELEMENT_PARAM
    {
        public CloneKind cloneType;
        public uint cloneId;
        public uint elementId;
        public WiiUNexPluginUser.WUPP_USERCLONE_TYPENUM elementTypeNo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WUPP_CLONE_ELEMENT_PARAM_INT
    {
        public uint cloneType;
        public uint cloneId;
        public uint elementId;
        public uint elementType;
        public uint elementTypeNo;

        public WUPP_CLONE_ELEMENT_PARAM_INT(WUPP_CLONE_ELEMENT_PARAM src)
        {
            cloneType = (uint)src.cloneType;
            cloneId = src.cloneId;
            elementId = src.elementId;
            elementType = (uint)src.elementType;
            elementTypeNo = (uint)src.elementTypeNo;
        }

        /// <summary>
        /// Unregistering needs neither a kind nor a type number, so both are sent as 0.
        /// </summary>
        public WUPP_CLONE_ELEMENT_PARAM_INT(WUPP_CLONE_UNREGISTERELEMENT_PARAM src)
        {
            cloneType = (uint)src.cloneType;
            cloneId = src.cloneId;
            elementId = src.elementId;
            elementType = 0;
            elementTypeNo = 0;
        }

        /// <summary>
        /// Setting an element sends its type number but not its kind, which is sent as 0.
        /// </summary>
        public WUPP_CLONE_ELEMENT_PARAM_INT(WUPP_CLONE_SETELEMENT_PARAM src)
        {
            cloneType = (uint)src.cloneType;
            cloneId = src.cloneId;
            elementId = src.elementId;
            elementType = 0;
            elementTypeNo = (uint)src.elementTypeNo;
        }
    }
    #endregion

    #region Session
    public struct WUPP_SESSION_STARTUPSETTING
    {
        public int bitRateCheckPacketSize;
        public int bitRateMeasuringSpan;
        public bool isSkipBitRateCheck;
        public uint matchMakeGameId;
        public Mode cryptoMode;
        public uint maxSilenceTime;
        public uint keepAliveSendingInterval;
        public int uplinkBitRateLowerLimit;
        public bool isUsingHostMigration;
        public List<byte> token;
        public string playerName;
        public byte language;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // The player-name struct is built and recorded first, because the startup struct
            // stores its pointer in playerName.
            var name = CopyStruct(new WUPP_SESSION_PLAYERNAME_INT() { name = CppArray.StringToIntPtr(ref useptr, playerName), language = language });
            useptr.Add(name);
            // Bools go as 1 or 0 ints and cryptoMode as its int value, matching the native 32-bit
            // fields.
            var to = new WUPP_SESSION_STARTUPSETTING_INT()
            {
                bitRateCheckPacketSize = bitRateCheckPacketSize,
                bitRateMeasuringSpan = bitRateMeasuringSpan,
                isSkipBitRateCheck = isSkipBitRateCheck ? 1 : 0,
                matchMakeGameId = matchMakeGameId,
                cryptoMode = (int)cryptoMode,
                maxSilenceTime = maxSilenceTime,
                keepAliveSendingInterval = keepAliveSendingInterval,
                uplinkBitRateLowerLimit = uplinkBitRateLowerLimit,
                isUsingHostMigration = isUsingHostMigration ? 1 : 0,
                token = CppArray.ListToIntPtr(ref useptr, ref token),
                playerName = name
            };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUPP_SESSION_PARTICIPANTS
    {
        public uint participantsRangeMax;
        public uint participantsRangeMin;
        public uint participants;
        public WUPP_SESSION_PARTICIPANTSMODE participantsMode;

        internal IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // Returns a pointer to a new copy that is recorded in useptr.
            // WUPP_SESSION_SEARCH_CRITERIA holds two of these by pointer, not inline.
            var result = CopyStruct(new WUPP_SESSION_PARTICIPANTS_INT() { participantsRangeMax = participantsRangeMax, participantsRangeMin = participantsRangeMin, participants = participants, participantsMode = (uint)participantsMode });
            useptr.Add(result);
            return result;
        }
    }

    public struct WUPP_SESSION_ATTRIBUTE
    {
        public uint attributeRangeMax;
        public uint attributeRangeMin;
        public List<uint> attributes;
        public WUPP_SESSION_ATTRIBUTEMODE attributeMode;
    }

    /// <summary>
    /// Attributes is allocated with ATTRIBUTE_MAX_SIZE entries, as callers index it directly.
    /// </summary>
    public class WUPP_CREATE_SESSION_SETTING
    {
        public uint GameMode;
        public uint CommunityId;
        public ushort MaxParticipants;
        public ushort MinParticipants;
        public SessionType SessionType;
        public string UserPassword = string.Empty;
        public string Description = string.Empty;
        public uint[] Attributes = new uint[ATTRIBUTE_MAX_SIZE];
        public List<byte> ApplicationData;
        public byte SelectionPriority;
        public bool OpenParticipation;
        public bool? GeoIp;
        public uint? DisconnectionRate;
        public uint? NintendoCountryCode;
        public uint? RatingValue;
        public uint? ViolationRate;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // A null Attributes array is sent as an empty list. Otherwise every entry is sent,
            // zero entries included.
            var attributes = new List<uint>(Attributes ?? new uint[0]);
            // Each nullable setting travels as a value plus an isSet byte, and null sends 0 with
            // isSet 0. For example, DisconnectionRate = 0 sends (0, 1) while null sends (0, 0), so
            // a set zero stays distinct from an unset one. GeoIp false and null both send geoIp 0
            // and differ only in isSetGeoIp.
            var to = new WUPP_CREATE_SESSION_SETTING_INT()
            {
                attributes = CppArray.ListToIntPtr(ref useptr, ref attributes),
                description = CppArray.StringToIntPtr(ref useptr, Description),
                userPassword = CppArray.StringToIntPtr(ref useptr, UserPassword),
                applicationData = CppArray.ListToIntPtr(ref useptr, ref ApplicationData),
                disconnectionRate = DisconnectionRate ?? 0,
                nintendoCountryCode = NintendoCountryCode ?? 0,
                ratingValue = RatingValue ?? 0,
                sessionType = (uint)SessionType,
                violationRate = ViolationRate ?? 0,
                gameMode = GameMode,
                communityId = CommunityId,
                maxParticipants = MaxParticipants,
                minParticipants = MinParticipants,
                selectionPriority = SelectionPriority,
                openParticipation = (byte)(OpenParticipation ? 1 : 0),
                geoIp = (byte)(GeoIp == true ? 1 : 0),
                isSetDisconnectionRate = (byte)(DisconnectionRate.HasValue ? 1 : 0),
                isSetGeoIp = (byte)(GeoIp.HasValue ? 1 : 0),
                isSetNintendoCountryCode = (byte)(NintendoCountryCode.HasValue ? 1 : 0),
                isSetRatingValue = (byte)(RatingValue.HasValue ? 1 : 0),
                isSetViolationRate = (byte)(ViolationRate.HasValue ? 1 : 0)
            };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    /// <summary>
    /// AttributeList is allocated with ATTRIBUTE_MAX_SIZE entries, as callers index it directly.
    /// </summary>
    public class WUPP_SESSION_SEARCH_CRITERIA
    {
        public WUPP_SESSION_PARTICIPANTS MaxParticipants;
        public WUPP_SESSION_PARTICIPANTS MinParticipants;
        public WUPP_SESSION_ATTRIBUTE[] AttributeList = new WUPP_SESSION_ATTRIBUTE[ATTRIBUTE_MAX_SIZE];
        public uint GameMode;
        public uint CommunityId;
        public SessionType SessionType;
        public SelectionMethod SelectionMethod;
        public uint ResultRangeOffset;
        public uint ResultRangeSize;
        public bool ExcludeNonHostPid;
        public bool ExcludeUserPasswordSet;
        public bool OpenedOnly;
        public bool VacantOnly;
        public bool? GeoIp;
        public uint? DisconnectionRate;
        public uint? NintendoCountryCode;
        public uint? RatingValue;
        public uint? ScoreSettingIndex;
        public uint? ViolationRate;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // Each attribute's value list is allocated before the array of _INT entries that point
            // at those lists, and a null list is sent as empty. Every entry is sent, including
            // default ones left in the ATTRIBUTE_MAX_SIZE allocation.
            var attributeList = new List<WUPP_SESSION_ATTRIBUTE_INT>();
            foreach (var a in AttributeList ?? new WUPP_SESSION_ATTRIBUTE[0])
            {
                var values = a.attributes ?? new List<uint>();
                attributeList.Add(new WUPP_SESSION_ATTRIBUTE_INT() { attributeRangeMax = a.attributeRangeMax, attributeRangeMin = a.attributeRangeMin, attributes = CppArray.ListToIntPtr(ref useptr, ref values), attributeMode = (uint)a.attributeMode });
            }
            // The participants settings are copied into their own blocks, and only their pointers
            // go into the criteria. isSet bytes follow the same value-plus-flag rule as
            // WUPP_CREATE_SESSION_SETTING.
            var to = new WUPP_SESSION_SEARCH_CRITERIA_INT()
            {
                maxParticipants = MaxParticipants.ExchangeIntPtr(ref useptr),
                minParticipants = MinParticipants.ExchangeIntPtr(ref useptr),
                attributeList = CppArray.ListToIntPtr(ref useptr, ref attributeList),
                gameMode = GameMode,
                communityId = CommunityId,
                sessionType = (uint)SessionType,
                selectionMethod = (uint)SelectionMethod,
                resultRangeOffset = ResultRangeOffset,
                resultRangeSize = ResultRangeSize,
                excludeNonHostPid = (byte)(ExcludeNonHostPid ? 1 : 0),
                excludeUserPasswordSet = (byte)(ExcludeUserPasswordSet ? 1 : 0),
                openedOnly = (byte)(OpenedOnly ? 1 : 0),
                vacantOnly = (byte)(VacantOnly ? 1 : 0),
                disconnectionRate = DisconnectionRate ?? 0,
                nintendoCountryCode = NintendoCountryCode ?? 0,
                ratingValue = RatingValue ?? 0,
                scoreSettingIndex = ScoreSettingIndex ?? 0,
                violationRate = ViolationRate ?? 0,
                geoIp = (byte)(GeoIp == true ? 1 : 0),
                isSetDisconnectionRate = (byte)(DisconnectionRate.HasValue ? 1 : 0),
                isSetGeoIp = (byte)(GeoIp.HasValue ? 1 : 0),
                isSetNintendoCountryCode = (byte)(NintendoCountryCode.HasValue ? 1 : 0),
                isSetRatingValue = (byte)(RatingValue.HasValue ? 1 : 0),
                isSetScoreSettingIndex = (byte)(ScoreSettingIndex.HasValue ? 1 : 0),
                isSetViolationRate = (byte)(ViolationRate.HasValue ? 1 : 0)
            };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUPP_JOIN_SESSION_SETTING
    {
        public uint sessionId;
        public string userPassword;
        public string systemPassword;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            var to = new WUPP_JOIN_SESSION_SETTING_INT() { sessionId = sessionId, userPassword = CppArray.StringToIntPtr(ref useptr, userPassword), systemPassword = CppArray.StringToIntPtr(ref useptr, systemPassword) };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    /// <summary>
    /// Only the values that are set (non-null) are applied to the session.
    /// </summary>
    public struct WUPP_UPDATE_SESSION_SETTING
    {
        public uint[] Attributes;
        public string Description;
        public string UserPassword;
        public List<byte> ApplicationData;
        public uint? DisconnectionRate;
        public uint? NintendoCountryCode;
        public uint? RatingValue;
        public SessionType? SessionType;
        public uint? ViolationRate;
        public ushort? MaxParticipants;
        public ushort? MinParticipants;
        public byte? SelectionPriority;
        public bool? OpenParticipation;
        public bool? GeoIp;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            var attributes = new List<uint>(Attributes ?? new uint[0]);
            // Reference fields count as set when they are non-null. An empty Description or
            // UserPassword is still set, while null leaves the session value alone. A null
            // Attributes sends an empty list with isSetAttributes 0. UserPassword's flag is named
            // isSetSessionUserPassword.
            var to = new WUPP_UPDATE_SESSION_SETTING_INT()
            {
                attributes = CppArray.ListToIntPtr(ref useptr, ref attributes),
                description = CppArray.StringToIntPtr(ref useptr, Description),
                userPassword = CppArray.StringToIntPtr(ref useptr, UserPassword),
                applicationData = CppArray.ListToIntPtr(ref useptr, ref ApplicationData),
                disconnectionRate = DisconnectionRate ?? 0,
                nintendoCountryCode = NintendoCountryCode ?? 0,
                ratingValue = RatingValue ?? 0,
                sessionType = (uint)(SessionType ?? 0),
                violationRate = ViolationRate ?? 0,
                maxParticipants = MaxParticipants ?? 0,
                minParticipants = MinParticipants ?? 0,
                selectionPriority = SelectionPriority ?? 0,
                openParticipation = (byte)(OpenParticipation == true ? 1 : 0),
                geoIp = (byte)(GeoIp == true ? 1 : 0),
                isSetAttributes = (byte)(Attributes != null ? 1 : 0),
                isSetDescription = (byte)(Description != null ? 1 : 0),
                isSetApplicationData = (byte)(ApplicationData != null ? 1 : 0),
                isSetDisconnectionRate = (byte)(DisconnectionRate.HasValue ? 1 : 0),
                isSetMaxParticipants = (byte)(MaxParticipants.HasValue ? 1 : 0),
                isSetMinParticipants = (byte)(MinParticipants.HasValue ? 1 : 0),
                isSetNintendoCountryCode = (byte)(NintendoCountryCode.HasValue ? 1 : 0),
                isSetOpenParticipation = (byte)(OpenParticipation.HasValue ? 1 : 0),
                isSetRatingValue = (byte)(RatingValue.HasValue ? 1 : 0),
                isSetSelectionPriority = (byte)(SelectionPriority.HasValue ? 1 : 0),
                isSetSessionType = (byte)(SessionType.HasValue ? 1 : 0),
                isSetSessionUserPassword = (byte)(UserPassword != null ? 1 : 0),
                isSetGeoIp = (byte)(GeoIp.HasValue ? 1 : 0),
                isSetViolationRate = (byte)(ViolationRate.HasValue ? 1 : 0)
            };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    /// <summary>
    /// One session found by a browse.
    /// </summary>
    public struct WUPP_SESSION_SESSIONINFO
    {
        public uint sessionId;
        public uint gameMode;
        public SessionType sessionType;
        public ushort maxParticipants;
        public ushort minParticipants;
        public ushort participantNum;
        public bool openParticipation;
        public string description;
        public List<uint> attributes;

        public WUPP_SESSION_SESSIONINFO(IntPtr src)
        {
            // Null description and attribute pointers give an empty string and an empty list, so
            // neither field is null afterwards.
            var raw = ExchangePtrToStruct<WUPP_SESSION_SESSIONINFO_INT>(src);
            sessionId = raw.sessionId;
            gameMode = raw.gameMode;
            // Cast by value, so a native value with no SessionType member is kept as a bare
            // number.
            sessionType = (SessionType)raw.sessionType;
            maxParticipants = raw.maxParticipants;
            minParticipants = raw.minParticipants;
            participantNum = raw.participantNum;
            // Any nonzero byte reads as true.
            openParticipation = raw.openParticipation != 0;
            description = raw.description == IntPtr.Zero ? string.Empty : new CppArray(raw.description).ToStr();
            attributes = new List<uint>();
            if (raw.attributes != IntPtr.Zero)
            {
                new CppArray(raw.attributes).ToList(ref attributes);
            }
        }
    }

    /// <summary>
    /// Field order and sizes must match the native struct. openParticipation is a single byte,
    /// unlike the int-sized bools elsewhere.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WUPP_SESSION_SESSIONINFO_INT
    {
        public uint sessionId;
        public uint gameMode;
        public uint sessionType;
        public ushort maxParticipants;
        public ushort minParticipants;
        public ushort participantNum;
        public byte openParticipation;
        public IntPtr description;
        public IntPtr attributes;
    }
    #endregion
}
