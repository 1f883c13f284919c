using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The ranking, Ranking2 and subscriber parameter and result types, with the native layouts they
/// turn into or are read from.
/// </summary>
public partial class WiiUNexPlugin
{
    #region Ranking
    public struct WUNP_RANKINGORDER
    {
        public OrderCalculation orderCalc;
        public FilterGroupIndex groupIndex;
        public byte groupNum;
        public TimeScope timeScope;
        public uint offset;
        public byte length;

        /// <summary>
        /// The mode, category, score and flags of the request travel in the same block.
        /// </summary>
        public IntPtr ExchangeIntPtr(RankingMode mode, uint category, uint score, StatsFlag flags, ref List<IntPtr> useptr)
        {
            // Each field widens to a uint, so the block is ten consecutive 32-bit words, 40 bytes:
            // mode, category, score and flags first, then the order fields. The field order of
            // WUNP_RANKINGORDER_INT is that layout, so reordering it moves every field in the
            // block.
            var to = new WUNP_RANKINGORDER_INT()
            {
                rankingMode = (uint)mode,
                category = category,
                score = score,
                flags = (uint)flags,
                orderCalc = (uint)orderCalc,
                groupIndex = (uint)groupIndex,
                groupNum = groupNum,
                timeScope = (uint)timeScope,
                offset = offset,
                length = length
            };
            var result = CopyStruct(to);
            // The block joins useptr with every other block built for the same request, so one
            // list holds all of them.
            useptr.Add(result);
            return result;
        }
    }

    /// <summary>
    /// Sequential layout fixes the field order of the copied block; the byte and enum fields of the
    /// public struct are all uint here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_RANKINGORDER_INT
    {
        public uint rankingMode;
        public uint category;
        public uint score;
        public uint flags;
        public uint orderCalc;
        public uint groupIndex;
        public uint groupNum;
        public uint timeScope;
        public uint offset;
        public uint length;
    }

    public struct WUNP_GETCACHEDTOPXRANKINGSPARAM
    {
        public bool useOneRankingOrderParam;
        public List<uint> categories;
        public List<WUNP_RANKINGORDER> rankingOrderParams;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            var orders = new List<IntPtr>();
            // A null rankingOrderParams is sent as an empty array rather than failing.
            foreach (var o in rankingOrderParams ?? new List<WUNP_RANKINGORDER>())
            {
                // Categories travel in their own list, so each order is sent in RANGE mode with
                // category, score and flags at 0.
                orders.Add(o.ExchangeIntPtr(RankingMode.RANKING_MODE_RANGE, 0, 0, 0, ref useptr));
            }
            // The order blocks are built first because the array holds their pointers; the bool
            // travels as 1 or 0.
            var to = new WUNP_GETCACHEDTOPXRANKINGSPARAM_INT() { useOneRankingOrderParam = useOneRankingOrderParam ? 1 : 0, categories = CppArray.ListToIntPtr(ref useptr, ref categories), rankingOrderParams = CppArray.ListToIntPtr(ref useptr, ref orders) };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUNP_RANKINGSCORE
    {
        public uint category;
        public uint score;
        public OrderBy orderBy;
        public UpdateMode updateMode;
        public byte group0;
        public byte group1;
        public ulong param;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // orderBy and updateMode widen to uint, but the two group fields stay single bytes.
            var to = new WUNP_RANKINGSCORE_INT() { category = category, score = score, orderBy = (uint)orderBy, updateMode = (uint)updateMode, group0 = group0, group1 = group1, param = param };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    /// <summary>
    /// With default packing, category, score, orderBy and updateMode take bytes 0 to 15 and the
    /// group bytes 16 and 17. param, aligned to 8, starts at 24 after six padding bytes, giving 32
    /// bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_RANKINGSCORE_INT
    {
        public uint category;
        public uint score;
        public uint orderBy;
        public uint updateMode;
        public byte group0;
        public byte group1;
        public ulong param;
    }

    /// <summary>
    /// Unlike the others, this struct is copied as it stands, so its own field order is the layout:
    /// group0 and group1 at bytes 0 and 1, and param at 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WUNP_RANKINGCHANGEATTRB
    {
        public byte group0;
        public byte group1;
        public ulong param;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            var result = CopyStruct(this);
            useptr.Add(result);
            return result;
        }
    }

    /// <summary>
    /// One ranked score.
    /// </summary>
    public struct WUNP_RANKINGRANKDATA
    {
        public uint order;
        public uint principalId;
        public ulong nexUniqueId;
        public uint category;
        public uint score;
        public byte group0;
        public byte group1;
        public ulong param;
        public List<byte> commonData;
    }

    /// <summary>
    /// The order differs from WUNP_RANKINGRANKDATA: the 8-byte fields come first, then the uints,
    /// the group bytes and the pointer. Fields are copied by name, so only this order has to match
    /// the data read. commonData starts at byte 40 where pointers are 8 bytes and at 36 where they
    /// are 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_RANKINGRANKDATA_INT
    {
        public ulong nexUniqueId;
        public ulong param;
        public uint principalId;
        public uint order;
        public uint category;
        public uint score;
        public byte group0;
        public byte group1;
        public IntPtr commonData;
    }

    public class WUNP_RANKINGRESULT
    {
        public uint totalCount;
        public List<WUNP_RANKINGRANKDATA> rankDataList = new List<WUNP_RANKINGRANKDATA>();

        public WUNP_RANKINGRESULT()
        {
        }

        public WUNP_RANKINGRESULT(IntPtr src)
        {
            var raw = ExchangePtrToStruct<WUNP_RANKINGRESULT_INT>(src);
            totalCount = raw.totalCount;
            var list = new List<WUNP_RANKINGRANKDATA_INT>();
            // A null list gives an empty rankDataList; totalCount is kept as read either way, so
            // it can be nonzero with no entries.
            if (raw.rankDataList != IntPtr.Zero)
            {
                new CppArray(raw.rankDataList).ToList(ref list);
            }
            foreach (var r in list)
            {
                var common = new List<byte>();
                // A null commonData becomes an empty list, never null.
                if (r.commonData != IntPtr.Zero)
                {
                    new CppArray(r.commonData).ToList(ref common);
                }
                rankDataList.Add(new WUNP_RANKINGRANKDATA() { order = r.order, principalId = r.principalId, nexUniqueId = r.nexUniqueId, category = r.category, score = r.score, group0 = r.group0, group1 = r.group1, param = r.param, commonData = common });
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_RANKINGRESULT_INT
    {
        public uint totalCount;
        public IntPtr rankDataList;
    }

    /// <summary>
    /// The figures of one category; only those asked for by StatsFlag are filled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WUNP_RANKINGSTATS
    {
        public double num;
        public double total;
        public double min;
        public double max;
        public double average;

        public WUNP_RANKINGSTATS(IntPtr src)
        {
            // Read as it stands: the five doubles in this order are the layout, 40 bytes.
            this = ExchangePtrToStruct<WUNP_RANKINGSTATS>(src);
        }
    }

    public class WUNP_RANKINGCACHEDRESULT
    {
        public uint category;
        public WUNP_RANKINGRESULT result = new WUNP_RANKINGRESULT();

        public WUNP_RANKINGCACHEDRESULT(IntPtr src)
        {
            var raw = ExchangePtrToStruct<WUNP_RANKINGCACHEDRESULT_INT>(src);
            category = raw.category;
            // A null result keeps the empty default, so result is never null.
            if (raw.result != IntPtr.Zero)
            {
                result = new WUNP_RANKINGRESULT(raw.result);
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_RANKINGCACHEDRESULT_INT
    {
        public uint category;
        public IntPtr result;
    }
    #endregion

    #region Ranking2
    public struct WUNP_RANKING2GETPARAM
    {
        public ulong nexUniqueId;
        public uint principalId;
        public uint category;
        public uint offset;
        public byte length;
        public Ranking2SortFlags sortFlags;
        public Ranking2GetOptionFlags optionFlags;
        public Ranking2Mode mode;
        public byte seasonsToGoBack;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            var to = new WUNP_RANKING2GETPARAM_INT() { nexUniqueId = nexUniqueId, principalId = principalId, category = category, offset = offset, length = length, sortFlags = (uint)sortFlags, optionFlags = (uint)optionFlags, mode = (uint)mode, seasonsToGoBack = seasonsToGoBack };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    /// <summary>
    /// The ulong comes first, so the eight uints follow with no padding, 40 bytes in all; the byte
    /// and enum fields widen to uint.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_RANKING2GETPARAM_INT
    {
        public ulong nexUniqueId;
        public uint principalId;
        public uint category;
        public uint offset;
        public uint length;
        public uint sortFlags;
        public uint optionFlags;
        public uint mode;
        public uint seasonsToGoBack;
    }

    public struct WUNP_RANKING2GETBYLISTPARAM
    {
        public uint category;
        public uint offset;
        public byte length;
        public Ranking2SortFlags sortFlags;
        public Ranking2GetOptionFlags optionFlags;
        public byte seasonsToGoBack;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            var to = new WUNP_RANKING2GETBYLISTPARAM_INT() { category = category, offset = offset, length = length, sortFlags = (uint)sortFlags, optionFlags = (uint)optionFlags, seasonsToGoBack = seasonsToGoBack };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_RANKING2GETBYLISTPARAM_INT
    {
        public uint category;
        public uint offset;
        public uint length;
        public uint sortFlags;
        public uint optionFlags;
        public uint seasonsToGoBack;
    }

    public struct WUNP_RANKING2COMMONDATA
    {
        public string userName;
        public List<byte> binaryData;

        public WUNP_RANKING2COMMONDATA(IntPtr src)
        {
            // Null fields come back as an empty string and an empty list.
            this = FromInt(ExchangePtrToStruct<WUNP_RANKING2COMMONDATA_INT>(src));
        }

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // The string and the list are copied to blocks of their own, added to useptr, before
            // the block that points to them.
            var to = new WUNP_RANKING2COMMONDATA_INT() { userName = CppArray.StringToIntPtr(ref useptr, userName), binaryData = CppArray.ListToIntPtr(ref useptr, ref binaryData) };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }

        private static WUNP_RANKING2COMMONDATA FromInt(WUNP_RANKING2COMMONDATA_INT raw)
        {
            var data = new WUNP_RANKING2COMMONDATA() { userName = string.Empty, binaryData = new List<byte>() };
            if (raw.userName != IntPtr.Zero) data.userName = new CppArray(raw.userName).ToStr();
            if (raw.binaryData != IntPtr.Zero) new CppArray(raw.binaryData).ToList(ref data.binaryData);
            return data;
        }

        /// <summary>
        /// Ranking2 rank data carries the name and binary pointers inline rather than a pointer to
        /// a common-data block, so they are wrapped here to get the same null handling.
        /// </summary>
        internal static WUNP_RANKING2COMMONDATA FromPtrs(IntPtr userName, IntPtr binaryData)
        {
            return FromInt(new WUNP_RANKING2COMMONDATA_INT() { userName = userName, binaryData = binaryData });
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_RANKING2COMMONDATA_INT
    {
        public IntPtr userName;
        public IntPtr binaryData;
    }

    public struct WUNP_RANKING2RANKDATA
    {
        public ulong misc;
        public ulong nexUniqueId;
        public uint principalId;
        public uint rank;
        public uint score;
        public WUNP_RANKING2COMMONDATA ranking2CommonData;
    }

    /// <summary>
    /// The common data is flattened into its two pointers after score. With 8-byte pointers,
    /// userName starts at byte 32 after four padding bytes; with 4-byte pointers it starts at 28.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_RANKING2RANKDATA_INT
    {
        public ulong misc;
        public ulong nexUniqueId;
        public uint principalId;
        public uint rank;
        public uint score;
        public IntPtr userName;
        public IntPtr binaryData;
    }

    public class WUNP_RANKING2INFO
    {
        public uint lowestRank;
        public uint numEntries;
        public int season;
        public List<WUNP_RANKING2RANKDATA> ranking2RankData = new List<WUNP_RANKING2RANKDATA>();

        public WUNP_RANKING2INFO()
        {
        }

        public WUNP_RANKING2INFO(IntPtr src)
        {
            var raw = ExchangePtrToStruct<WUNP_RANKING2INFO_INT>(src);
            lowestRank = raw.lowestRank;
            numEntries = raw.numEntries;
            season = raw.season;
            var list = new List<WUNP_RANKING2RANKDATA_INT>();
            // A null rankData gives an empty list; numEntries is kept as read either way.
            if (raw.rankData != IntPtr.Zero)
            {
                new CppArray(raw.rankData).ToList(ref list);
            }
            foreach (var r in list)
            {
                ranking2RankData.Add(new WUNP_RANKING2RANKDATA() { misc = r.misc, nexUniqueId = r.nexUniqueId, principalId = r.principalId, rank = r.rank, score = r.score, ranking2CommonData = WUNP_RANKING2COMMONDATA.FromPtrs(r.userName, r.binaryData) });
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_RANKING2INFO_INT
    {
        public uint lowestRank;
        public uint numEntries;
        public int season;
        public IntPtr rankData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WUNP_RANKING2CATEGORYSETTING
    {
        public uint category;
        public uint minimumScore;
        public uint maximumScore;
        public uint lowestRank;
        public uint resetMonth;
        public uint resetDay;
        public uint resetHour;
        public uint resetMode;
        public uint maxSeasonsToGoBack;
        public int scoreOrder;

        public WUNP_RANKING2CATEGORYSETTING(IntPtr src)
        {
            // Read as it stands, so the field order here is the layout.
            this = ExchangePtrToStruct<WUNP_RANKING2CATEGORYSETTING>(src);
        }
    }
    #endregion

    #region Subscriber
    public struct WUNP_POSTCONTENT_PARAM
    {
        public List<uint> topics;
        public List<byte> contentBinary;
        public string contentMessage;

        public IntPtr ExchangeIntPtr(ref List<IntPtr> useptr)
        {
            // Both lists and the string are copied to blocks of their own, added to useptr, before
            // the block that points to them.
            var to = new WUNP_POSTCONTENT_PARAM_INT() { topics = CppArray.ListToIntPtr(ref useptr, ref topics), contentBinary = CppArray.ListToIntPtr(ref useptr, ref contentBinary), contentMessage = CppArray.StringToIntPtr(ref useptr, contentMessage) };
            var result = CopyStruct(to);
            useptr.Add(result);
            return result;
        }
    }

    public struct WUNP_SUBSCRIBERCONTENT
    {
        public ulong contentId;
        public uint principalId;
        public List<uint> topics;
        public List<byte> contentBinary;
        public string contentMessage;

        public WUNP_SUBSCRIBERCONTENT(IntPtr src)
        {
            var raw = ExchangePtrToStruct<WUNP_SUBSCRIBERCONTENT_INT>(src);
            contentId = raw.contentId;
            principalId = raw.principalId;
            // Defaults are set before the null checks, so topics, contentBinary and contentMessage
            // are never null.
            topics = new List<uint>();
            contentBinary = new List<byte>();
            contentMessage = string.Empty;
            if (raw.topics != IntPtr.Zero) new CppArray(raw.topics).ToList(ref topics);
            if (raw.contentBinary != IntPtr.Zero) new CppArray(raw.contentBinary).ToList(ref contentBinary);
            if (raw.contentMessage != IntPtr.Zero) contentMessage = new CppArray(raw.contentMessage).ToStr();
        }
    }

    /// <summary>
    /// With 8-byte pointers, principalId is followed by four padding bytes and topics starts at
    /// byte 16; with 4-byte pointers it starts at 12.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WUNP_SUBSCRIBERCONTENT_INT
    {
        public ulong contentId;
        public uint principalId;
        public IntPtr topics;
        public IntPtr contentBinary;
        public IntPtr contentMessage;
    }
    #endregion
}
