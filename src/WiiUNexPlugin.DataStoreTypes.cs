using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The data store parameter and result types. Parameters turn into their *_INT layout through
/// ExchangeIntPtr, which records every allocation in useptr for the caller to free; results are
/// read back from the native layouts by their IntPtr constructors.
/// </summary>
public partial class WiiUNexPlugin
{
    #region Parameters
    public struct WUNP_DATASTOREPERMISSION
    {
        public Permission permission;
        public List<uint> recipientIds;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // CppArray.ListToIntPtr records the recipient array in useptr, so the caller frees
            // this block and the array it points to together.
            var to = new WUNP_DATASTOREPERMISSION_INT() { permission = (uint)permission, recipientIds = CppArray.ListToIntPtr(ref useptr, ref recipientIds) };
            var result = CopyStruct(to);
            // The outer block goes into useptr after the blocks it points to. The caller frees
            // everything in useptr once the native call returns, so no pointer in it may be used
            // after that.
            useptr.Add(result);
            return result;
        }

        public WUNP_DATASTOREPERMISSION(IntPtr src)
        {
            // A zero recipient pointer gives an empty list, never a null one.
            var raw = ExchangePtrToStruct<WUNP_DATASTOREPERMISSION_INT>(src);
            permission = (Permission)raw.permission;
            recipientIds = new List<uint>();
            if (raw.recipientIds != IntPtr.Zero)
            {
                new CppArray(raw.recipientIds).ToList(ref recipientIds);
            }
        }
    }

    /// <summary>
    /// The field order and sizes must match the native layout exactly, because whole blocks are
    /// copied byte for byte with CopyStruct and PtrToStructure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_DATASTOREPERMISSION_INT
    {
        public uint permission;
        public IntPtr recipientIds;
    }

    /// <summary>
    /// slotId INVALID_PERSISTENCE_SLOT_ID (0xFFFF) means no persistence.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WUNP_DATASTOREPERSISTENCE
    {
        public ushort slotId;
        public bool deleteLastObj;
    }

    /// <summary>
    /// deleteLastObj is an int here because the native side reads a 4-byte flag; ExchangeIntPtr
    /// writes only 0 or 1 into it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_DATASTOREPERSISTENCE_INT
    {
        public ushort slotId;
        public int deleteLastObj;
    }

    public struct WUNP_DATASTOREPOSTPARAM
    {
        public string name;
        public ushort dataType;
        public ushort period;
        public DataFlag dataFlag;
        public WUNP_DATASTOREPERMISSION accessPermission;
        public WUNP_DATASTOREPERMISSION updatePermission;
        public WUNP_DATASTOREPERSISTENCE persistence;
        public List<string> tags;
        public List<WUNP_DATASTORERATINGINIT> ratingInits;
        public List<byte> metaBinary;

        /// <summary>
        /// size is the byte size of the data posted with the meta data (0 for meta only).
        /// </summary>
        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr, uint size = 0)
        {
            // The persistence block is allocated and recorded first, so it is freed with the rest
            // even though it is not one of the CppArray helpers' own allocations.
            var persist = CopyStruct(new WUNP_DATASTOREPERSISTENCE_INT() { slotId = persistence.slotId, deleteLastObj = persistence.deleteLastObj ? 1 : 0 });
            useptr.Add(persist);
            // The permissions, name, tags, ratings and meta are each allocated through helpers
            // that record into useptr. Only this outer block is added here.
            var to = new WUNP_DATASTOREPOSTPARAM_INT()
            {
                size = size,
                dataFlag = (uint)dataFlag,
                dataType = dataType,
                period = period,
                accessPermission = accessPermission.ExchangeIntPtr(ref useptr),
                updatePermission = updatePermission.ExchangeIntPtr(ref useptr),
                persistence = persist,
                name = CppArray.StringToIntPtr(ref useptr, name),
                tags = CppArray.StringToIntPtr(ref useptr, ref tags),
                ratingInit = CppArray.ListToIntPtr(ref useptr, ref ratingInits),
                meta = CppArray.ListToIntPtr(ref useptr, ref metaBinary)
            };
            // CopyStruct on a struct never returns zero, so the caller always receives a block to
            // pass on.
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUNP_DATASTOREDATALIST
    {
        public bool useOneDataStorePostParam;
        public bool transactional;
        public List<ulong> dataIds;
        public List<WUNP_DATASTOREPOSTPARAM> dataStorePostParams;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // Each post parameter is turned into its own native block first, so the list passes
            // native an array of pointers, not of structs. A null list is treated as empty. Every
            // parameter goes through with size 0, which makes each one a meta-only post.
            var paramPtrs = new List<IntPtr>();
            foreach (var p in dataStorePostParams ?? new List<WUNP_DATASTOREPOSTPARAM>())
            {
                paramPtrs.Add(p.ExchangeIntPtr(ref useptr));
            }
            var to = new WUNP_DATASTOREDATALIST_INT()
            {
                useOneDataStorePostParam = useOneDataStorePostParam ? 1 : 0,
                transactional = transactional ? 1 : 0,
                dataIds = CppArray.ListToIntPtr(ref useptr, ref dataIds),
                dataStorePostParams = CppArray.ListToIntPtr(ref useptr, ref paramPtrs)
            };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WUNP_DATASTOREDELETEPARAM
    {
        public ulong dataId;
        public ulong updatePassword;

        /// <summary>
        /// Starting updatePassword at INVALID_PASSWORD makes a delete by id alone carry no
        /// password. A default-constructed struct carries 0 instead.
        /// </summary>
        public WUNP_DATASTOREDELETEPARAM(ulong id)
        {
            dataId = id;
            updatePassword = INVALID_PASSWORD;
        }
    }

    public struct WUNP_DATASTOREDELETEDATALIST
    {
        public bool transactional;
        public List<WUNP_DATASTOREDELETEPARAM> dataStoreDeleteParams;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // The delete parameters go across as a plain array of sequential structs, since they
            // hold no pointers.
            var to = new WUNP_DATASTOREDELETEDATALIST_INT() { transactional = transactional ? 1 : 0, dataStoreDeleteParams = CppArray.ListToIntPtr(ref useptr, ref dataStoreDeleteParams) };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUNP_DATASTORESEARCHPARAM
    {
        public uint searchType;
        public uint ownerType;
        public List<uint> ownerIds;
        public List<uint> destinationIds;
        public WUNP_DATETIME? createdAfter;
        public WUNP_DATETIME? createdBefore;
        public WUNP_DATETIME? updatedAfter;
        public WUNP_DATETIME? updatedBefore;
        public uint sortOrderColumn;
        public uint sortOrder;
        public WUNP_DATASTORERESULTRANGE resultRange;
        public uint resultOption;
        public List<string> tags;
        public uint minimalRatingFrequency;
        public bool totalCountEnabled;
        public bool useCache;
        public ushort dataType;           // INVALID_DATA_TYPE searches every type

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // resultRange is always copied, so a default range is still sent as a real block.
            var range = CopyStruct(resultRange);
            useptr.Add(range);
            var to = new WUNP_DATASTORESEARCHPARAM_INT()
            {
                searchType = searchType,
                ownerType = ownerType,
                ownerIds = CppArray.ListToIntPtr(ref useptr, ref ownerIds),
                destinationIds = CppArray.ListToIntPtr(ref useptr, ref destinationIds),
                createdAfter = DateToIntPtr(ref useptr, createdAfter),
                createdBefore = DateToIntPtr(ref useptr, createdBefore),
                updatedAfter = DateToIntPtr(ref useptr, updatedAfter),
                updatedBefore = DateToIntPtr(ref useptr, updatedBefore),
                sortOrderColumn = sortOrderColumn,
                sortOrder = sortOrder,
                resultRange = range,
                resultOption = resultOption,
                tags = CppArray.StringToIntPtr(ref useptr, ref tags),
                minimalRatingFrequency = minimalRatingFrequency,
                totalCountEnabled = totalCountEnabled ? 1 : 0,
                useCache = useCache ? 1 : 0,
                dataType = dataType
            };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }

        /// <summary>
        /// A missing date becomes a zero pointer and adds nothing to useptr, so native code sees
        /// that bound as unset.
        /// </summary>
        private static IntPtr DateToIntPtr(ref List<IntPtr> useptr, WUNP_DATETIME? date)
        {
            if (!date.HasValue)
            {
                return IntPtr.Zero;
            }
            var result = CopyStruct(date.Value);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUNP_DATASTOREGETPARAM
    {
        public ulong dataId;
        public ulong accessPassword;
        public WUNP_DATASTOREPERSISTENCETARGET persistenceTarget;
        public bool useDataId;      // false looks the object up by its persistence target

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // The target is copied even when useDataId is true and the target goes unused.
            var target = CopyStruct(persistenceTarget);
            useptr.Add(target);
            var result = CopyStruct(new WUNP_DATASTOREGETPARAM_INT() { dataId = dataId, accessPassword = accessPassword, persistenceTarget = target, useDataId = useDataId ? 1 : 0 });
            useptr.Add(result);
            return result;
        }
    }

    public struct WUNP_DATASTOREGETMETAPARAM
    {
        public ulong dataId;
        public ulong accessPassword;
        public WUNP_DATASTOREPERSISTENCETARGET persistenceTarget;
        public uint resultOption;
        public bool useDataId;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // GetMetaParamToInt records the target allocation, and this outer block is recorded as
            // well.
            var result = CopyStruct(GetMetaParamToInt(ref useptr, this));
            useptr.Add(result);
            return result;
        }
    }

    public struct WUNP_DATASTOREGETMETADATALIST
    {
        public bool useDataId;
        public List<ulong> dataIds;
        public List<WUNP_DATASTOREGETMETAPARAM> dataStoreGetMetaParams;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            var parameters = new List<WUNP_DATASTOREGETMETAPARAM_INT>();
            // Unlike the post and change-meta lists, this list passes the _INT structs by value.
            // Each one still holds its own pointer to a separately allocated persistence target.
            // With three parameters, three target blocks are recorded in useptr before the arrays
            // are built.
            foreach (var p in dataStoreGetMetaParams ?? new List<WUNP_DATASTOREGETMETAPARAM>())
            {
                parameters.Add(GetMetaParamToInt(ref useptr, p));
            }
            var to = new WUNP_DATASTOREGETMETADATALIST_INT() { useDataId = useDataId ? 1 : 0, dataIds = CppArray.ListToIntPtr(ref useptr, ref dataIds), dataStoreGetMetaParams = CppArray.ListToIntPtr(ref useptr, ref parameters) };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    /// <summary>
    /// This is shared by the single and list forms of get-meta. The persistence target is always
    /// copied and recorded, even when useDataId is set, so the native side never sees a zero
    /// pointer here.
    /// </summary>
    private static WUNP_DATASTOREGETMETAPARAM_INT GetMetaParamToInt(ref List<IntPtr> useptr, WUNP_DATASTOREGETMETAPARAM p)
    {
        var target = CopyStruct(p.persistenceTarget);
        useptr.Add(target);
        return new WUNP_DATASTOREGETMETAPARAM_INT() { dataId = p.dataId, accessPassword = p.accessPassword, persistenceTarget = target, resultOption = p.resultOption, useDataId = p.useDataId ? 1 : 0 };
    }

    public struct WUNP_DATASTORECHANGEMETACOMPAREPARAM
    {
        public ComparisonFlag comparisonFlag;
        public DataStatus dataStatus;
        public ushort dataType;
        public ushort period;
        public WUNP_DATASTOREPERMISSION accessPermission;
        public WUNP_DATASTOREPERMISSION updatePermission;
        public string name;
        public List<string> tags;
        public List<byte> metaBinary;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // The compare block and its permissions are built before the change-meta block that
            // points to them. They are freed through the same useptr.
            var to = new WUNP_DATASTORECHANGEMETACOMPAREPARAM_INT()
            {
                comparisonFlag = (uint)comparisonFlag,
                dataStatus = (uint)dataStatus,
                dataType = dataType,
                period = period,
                accessPermission = accessPermission.ExchangeIntPtr(ref useptr),
                updatePermission = updatePermission.ExchangeIntPtr(ref useptr),
                name = CppArray.StringToIntPtr(ref useptr, name),
                tags = CppArray.StringToIntPtr(ref useptr, ref tags),
                meta = CppArray.ListToIntPtr(ref useptr, ref metaBinary)
            };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUNP_DATASTORECHANGEMETAPARAM
    {
        public ulong dataId;
        public ulong updatePassword;
        public ModificationFlag modificationFlag;
        public DataStatus dataStatus;
        public ushort dataType;
        public ushort period;
        public WUNP_DATASTOREPERMISSION accessPermission;
        public WUNP_DATASTOREPERMISSION updatePermission;
        public string name;
        public List<string> tags;
        public List<byte> metaBinary;
        public WUNP_DATASTORECHANGEMETACOMPAREPARAM compareParam;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            var to = new WUNP_DATASTORECHANGEMETAPARAM_INT()
            {
                dataId = dataId,
                updatePassword = updatePassword,
                modificationFlag = (uint)modificationFlag,
                dataStatus = (uint)dataStatus,
                dataType = dataType,
                period = period,
                accessPermission = accessPermission.ExchangeIntPtr(ref useptr),
                updatePermission = updatePermission.ExchangeIntPtr(ref useptr),
                name = CppArray.StringToIntPtr(ref useptr, name),
                tags = CppArray.StringToIntPtr(ref useptr, ref tags),
                meta = CppArray.ListToIntPtr(ref useptr, ref metaBinary),
                compareParam = compareParam.ExchangeIntPtr(ref useptr)
            };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUNP_DATASTORECHANGEMETADATALIST
    {
        public bool useDataId;
        public bool transactional;
        public List<ulong> dataIds;
        public List<WUNP_DATASTORECHANGEMETAPARAM> dataStoreChangeMetaParams;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // Like the post list, this becomes an array of pointers to per-parameter blocks. A
            // null list is treated as empty.
            var paramPtrs = new List<IntPtr>();
            foreach (var p in dataStoreChangeMetaParams ?? new List<WUNP_DATASTORECHANGEMETAPARAM>())
            {
                paramPtrs.Add(p.ExchangeIntPtr(ref useptr));
            }
            var to = new WUNP_DATASTORECHANGEMETADATALIST_INT() { useDataId = useDataId ? 1 : 0, transactional = transactional ? 1 : 0, dataIds = CppArray.ListToIntPtr(ref useptr, ref dataIds), dataStoreChangeMetaParams = CppArray.ListToIntPtr(ref useptr, ref paramPtrs) };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUNP_DATASTORERATEOBJECTDATALIST
    {
        public bool useOneDataStoreRateObjectParam;
        public bool transactional;
        public List<WUNP_DATASTORERATINGTARGET> dataStoreRatingTargets;
        public List<WUNP_DATASTORERATEOBJECTPARAM> dataStoreRateObjectParams;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            var to = new WUNP_DATASTORERATEOBJECTDATALIST_INT()
            {
                useOneDataStoreRateObjectParam = useOneDataStoreRateObjectParam ? 1 : 0,
                transactional = transactional ? 1 : 0,
                dataStoreRatingTargets = CppArray.ListToIntPtr(ref useptr, ref dataStoreRatingTargets),
                dataStoreRateObjectParams = CppArray.ListToIntPtr(ref useptr, ref dataStoreRateObjectParams)
            };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }
    #endregion

    #region Results
    /// <summary>
    /// One rating slot of an object.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WUNP_DATASTORERATINGINFO
    {
        public long totalValue;
        public uint count;
        public long initialValue;

        public WUNP_DATASTORERATINGINFO(IntPtr src)
        {
            // The whole native block is copied over this struct, so the managed field order must
            // stay in step with the native one.
            this = ExchangePtrToStruct<WUNP_DATASTORERATINGINFO>(src);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WUNP_DATASTOREPERSISTENCEINFO
    {
        public uint ownerId;
        public ushort slotId;
        public ulong dataId;

        public WUNP_DATASTOREPERSISTENCEINFO(IntPtr src)
        {
            this = ExchangePtrToStruct<WUNP_DATASTOREPERSISTENCEINFO>(src);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WUNP_DATASTOREPASSWORDINFO
    {
        public ulong dataId;
        public ulong accessPassword;
        public ulong updatePassword;

        public WUNP_DATASTOREPASSWORDINFO(IntPtr src)
        {
            this = ExchangePtrToStruct<WUNP_DATASTOREPASSWORDINFO>(src);
        }
    }

    /// <summary>
    /// The meta data of one stored object; ratings hold one entry per initialised slot.
    /// </summary>
    public class WUNP_DATASTOREMETAINFO
    {
        public ulong dataId;
        public uint ownerId;
        public uint size;
        public string name = string.Empty;
        public ushort dataType;
        public ushort period;
        public DataStatus status;
        public DataFlag flag;
        public uint referredCnt;
        public List<byte> metaBinary = new List<byte>();
        public WUNP_DATASTOREPERMISSION accessPermission;
        public WUNP_DATASTOREPERMISSION updatePermission;
        public WUNP_DATETIME createdTime;
        public WUNP_DATETIME updatedTime;
        public List<string> tags = new List<string>();
        public List<WUNP_DATASTORERATINGINFO> ratings = new List<WUNP_DATASTORERATINGINFO>();

        public WUNP_DATASTOREMETAINFO()
        {
        }

        public WUNP_DATASTOREMETAINFO(IntPtr src)
        {
            // Every pointer field below may be zero. In that case name stays empty and metaBinary,
            // tags and ratings stay empty lists. The permissions stay default, with a null
            // recipientIds.
            var raw = ExchangePtrToStruct<WUNP_DATASTOREMETAINFO_INT>(src);
            dataId = raw.dataId;
            ownerId = raw.ownerId;
            size = raw.size;
            dataType = raw.dataType;
            period = raw.period;
            // status and flag are cast straight from the native uints. A value outside the enums
            // is kept as is, not rejected.
            status = (DataStatus)raw.status;
            flag = (DataFlag)raw.flag;
            referredCnt = raw.referredCnt;
            createdTime = raw.createdTime;
            updatedTime = raw.updatedTime;
            // Strings come back through CppArray.ToStr, one native string per pointer.
            if (raw.name != IntPtr.Zero) name = new CppArray(raw.name).ToStr();
            if (raw.meta != IntPtr.Zero) new CppArray(raw.meta).ToList(ref metaBinary);
            if (raw.accessPermission != IntPtr.Zero) accessPermission = new WUNP_DATASTOREPERMISSION(raw.accessPermission);
            if (raw.updatePermission != IntPtr.Zero) updatePermission = new WUNP_DATASTOREPERMISSION(raw.updatePermission);
            // Ratings are stored in native memory as structs, so they are copied directly. Tags
            // are pointers to strings and need a second pass.
            if (raw.ratings != IntPtr.Zero) new CppArray(raw.ratings).ToList(ref ratings);
            if (raw.tags != IntPtr.Zero)
            {
                var tagPtrs = new List<IntPtr>();
                // Each entry is a pointer to one tag string, read in turn.
                new CppArray(raw.tags).ToList(ref tagPtrs);
                foreach (var t in tagPtrs)
                {
                    tags.Add(new CppArray(t).ToStr());
                }
            }
        }
    }

    /// <summary>
    /// This must keep the same order as the native meta info. Changing any field shifts the
    /// pointers after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_DATASTOREMETAINFO_INT
    {
        public ulong dataId;
        public uint ownerId;
        public uint size;
        public ushort dataType;
        public ushort period;
        public uint status;
        public uint flag;
        public uint referredCnt;
        public WUNP_DATETIME createdTime;
        public WUNP_DATETIME updatedTime;
        public IntPtr name;
        public IntPtr meta;
        public IntPtr accessPermission;
        public IntPtr updatePermission;
        public IntPtr tags;
        public IntPtr ratings;
    }

    public class WUNP_DATASTORESEARCHRESULT
    {
        public uint totalCount;
        public List<WUNP_DATASTOREMETAINFO> result = new List<WUNP_DATASTOREMETAINFO>();

        public WUNP_DATASTORESEARCHRESULT()
        {
        }

        /// <summary>
        /// The result array holds pointers to meta blocks. A zero pointer gives an empty result
        /// list while totalCount is still copied.
        /// </summary>
        public WUNP_DATASTORESEARCHRESULT(IntPtr src)
        {
            var raw = ExchangePtrToStruct<WUNP_DATASTORESEARCHRESULT_INT>(src);
            totalCount = raw.totalCount;
            var metaPtrs = new List<IntPtr>();
            if (raw.result != IntPtr.Zero)
            {
                // Each meta block is converted in its own constructor, which reads its own nested
                // arrays.
                new CppArray(raw.result).ToList(ref metaPtrs);
            }
            foreach (var p in metaPtrs)
            {
                result.Add(new WUNP_DATASTOREMETAINFO(p));
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_DATASTORESEARCHRESULT_INT
    {
        public uint totalCount;
        public IntPtr result;
    }
    #endregion
}
