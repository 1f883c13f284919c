/*
 * Wraps asynchronous DataStore and Ranking requests for a native layer. Each *Async method turns
 * its managed arguments into unmanaged memory, takes a fresh id from PublishAsyncId, passes both
 * to the matching ...Int call, then frees that memory and returns the call's bool. The caller
 * keeps the id and, once a WUNP_ASYNCRESULT for that request is available, calls the paired
 * *Result method, which reads the typed payload from parameter 1 and, for list requests, a
 * WUNP_DATASTORERESULT list from parameter 2. The unmanaged blocks exist only for the length of
 * the ...Int call, because they are freed as soon as it returns. Calls that take only scalars
 * allocate nothing and only publish an id.
 */
using System;
using System.Collections.Generic;

public partial class WiiUNexPlugin
{
	/// <summary>
	/// Reads the rating info list from result parameter 1 and the per-object result list from
	/// parameter 2, overwriting whatever the two ref lists held before.
	/// </summary>
	public static void DataStore_RateObjectsWithPostingResult(ref WUNP_ASYNCRESULT asyncResult, ref List<WUNP_DATASTORERATINGINFO> info, ref  List<WUNP_DATASTORERESULT> resultList)
	{
		asyncResult.GetAsyncResultParam1<List<WUNP_DATASTORERATINGINFO>>(ref info);
		asyncResult.GetAsyncResultParam2<List<WUNP_DATASTORERESULT>>(ref resultList);
	}
	
	public static bool DataStore_GetRatingAsync(ref uint asyncId, ref WUNP_DATASTORERATINGTARGET pParam, ulong accessPassword = 0, int timeOut = 0)
	{
		// The target struct is copied before the id is published, so an exception in CopyStruct
		// leaves no id issued; the copy is freed below whether the call returns true or false.
		IntPtr pParamInt = CopyStruct<WUNP_DATASTORERATINGTARGET>(pParam);
		asyncId = PublishAsyncId();
		// accessPassword is forwarded unchanged, so the default of 0 reaches the native call as 0.
		bool result = DataStore_GetRatingAsyncInt(pParamInt, accessPassword, asyncId, timeOut);
		
		Util_UnmanagedManager.FreeHGlobal(pParamInt, true);
		return result;
	}
	
	public static void DataStore_GetRatingResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_DATASTORERATINGINFO info)
	{
		// Pairs with DataStore_GetRatingAsync and copies the single rating info out of result
		// parameter 1.
		asyncResult.GetAsyncResultParam1<WUNP_DATASTORERATINGINFO>(ref info);
	}
	
	public static bool DataStore_GetRatingAsyncByDataList(ref uint asyncId, ref List<ulong> pParam, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// ListToIntPtr receives retainAddr by ref; every block it adds to that list is released by
		// the loop after the call.
		IntPtr pParamInt = CppArray.ListToIntPtr<ulong>(ref retainAddr, ref pParam);
		asyncId = PublishAsyncId();
		bool result = DataStore_GetRatingAsyncByDataListInt(pParamInt, asyncId, timeOut);
		foreach(IntPtr addr in retainAddr)
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		return result;
	}
	
	public static void DataStore_GetRatingByDataListResult(ref WUNP_ASYNCRESULT asyncResult, ref List<List<WUNP_DATASTORERATINGINFO>> info, ref List<WUNP_DATASTORERESULT> resultList)
	{
		// The payload is a list of lists, one inner list of ratings for each requested data id,
		// and parameter 2 carries the matching result list.
		asyncResult.GetAsyncResultParam1<List<List<WUNP_DATASTORERATINGINFO>>>(ref info);
		asyncResult.GetAsyncResultParam2<List<WUNP_DATASTORERESULT>>(ref resultList);
	}
	
	public static bool DataStore_ResetRatingAsync(ref uint asyncId, ref WUNP_DATASTORERATINGTARGET pParam, ulong accessPassword = 0, int timeOut = 0)
	{
		// Uses the same copy, publish, call and free sequence as DataStore_GetRatingAsync, with
		// the reset call in place of the get call.
		IntPtr pParamInt = CopyStruct<WUNP_DATASTORERATINGTARGET>(pParam);
		asyncId = PublishAsyncId();
		bool result = DataStore_ResetRatingAsyncInt(pParamInt, accessPassword, asyncId, timeOut);
		
		Util_UnmanagedManager.FreeHGlobal(pParamInt, true);
		return result;
	}
	
	public static bool DataStore_ResetRatingAsyncByDataList(ref uint asyncId, ref List<ulong> dataIds, bool transactional = true, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// The bool is narrowed to 1 or 0 for the native struct. The dataIds array is allocated
		// inside the initializer and recorded in retainAddr before CopyStruct runs.
		IntPtr pParamInt = CopyStruct<WUNP_DATASTORERESETRATINGDATALIST_INT>(new WUNP_DATASTORERESETRATINGDATALIST_INT{ transactional = transactional ? 1 : 0, dataIds = CppArray.ListToIntPtr<ulong>(ref retainAddr, ref dataIds) });
		// CopyStruct does not record its block in retainAddr, so the wrapper is added by hand to
		// let the single loop below free both the wrapper and the id array.
		retainAddr.Add(pParamInt);
		asyncId = PublishAsyncId();
		bool result = DataStore_ResetRatingAsyncByDataListInt(pParamInt, asyncId, timeOut);
		foreach(IntPtr addr in retainAddr)
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		return result;
	}

	public static void DataStore_ResetRatingByDataListResult(ref WUNP_ASYNCRESULT asyncResult, ref List<WUNP_DATASTORERESULT> resultList)
	{
		// A reset returns no payload beyond the per-id result list, so that list is read from
		// parameter 1 rather than parameter 2.
		asyncResult.GetAsyncResultParam1<List<WUNP_DATASTORERESULT>>(ref resultList);
	}
	
	public static bool DataStore_GetPersistenceInfoAsync(ref uint asyncId,
										 uint principalId,
										 ushort  slotId,
									 int timeOut = 0)
	{
		// Only scalars are passed, so nothing is allocated and nothing needs freeing after the
		// call.
		asyncId = PublishAsyncId();
		
		bool result = DataStore_GetPersistenceInfoAsyncInt(principalId, slotId, asyncId, timeOut);
		
		return result;
	}
	
	public static void DataStore_GetPersistenceInfoResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_DATASTOREPERSISTENCEINFO info)
	{
		asyncResult.GetAsyncResultParam1<WUNP_DATASTOREPERSISTENCEINFO>(ref info);
	}
	
	public static bool DataStore_GetPersistenceInfoAsyncByDataList(ref uint asyncId,
										 uint pid,
										 List<ushort> persistenceSlotIds,
									 int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// The wrapper holds pid by value and a pointer to the marshalled slot id array. Both
		// blocks end up in retainAddr, the array through ListToIntPtr and the wrapper through the
		// Add below.
		IntPtr pParamInt = CopyStruct<WUNP_DATASTOREGETPERSISTENCEINFODATALIST_INT>(new WUNP_DATASTOREGETPERSISTENCEINFODATALIST_INT{ pid=pid, persistenceSlotIds = CppArray.ListToIntPtr<ushort>(ref retainAddr, ref persistenceSlotIds) });
		retainAddr.Add(pParamInt);
		asyncId = PublishAsyncId();
		bool result = DataStore_GetPersistenceInfoAsyncByDataListInt(pParamInt, asyncId, timeOut);
		foreach(IntPtr addr in retainAddr)
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		return result;
	}
	
	public static void DataStore_GetPersistenceInfoByDataListResult(ref WUNP_ASYNCRESULT asyncResult, ref List<WUNP_DATASTOREPERSISTENCEINFO> info, ref List<WUNP_DATASTORERESULT> resultList)
	{
		// Parameter 1 holds one persistence info per requested slot id, and parameter 2 holds the
		// matching result list.
		asyncResult.GetAsyncResultParam1<List<WUNP_DATASTOREPERSISTENCEINFO>>(ref info);
		asyncResult.GetAsyncResultParam2<List<WUNP_DATASTORERESULT>>(ref resultList);
	}
	
	public static bool DataStore_PerpetuateObjectAsync(ref uint asyncId,
										 ushort  slotId,
										 ulong dataId,
										 bool deleteLastObject = true,
									 int timeOut = 0)
	{
		asyncId = PublishAsyncId();
		
		// deleteLastObject defaults to true here but to false in
		// DataStore_UnperpetuateObjectAsync; in both methods it is sent to the native call as 1 or
		// 0.
		bool result = DataStore_PerpetuateObjectAsyncInt(slotId, dataId, deleteLastObject ? 1 : 0, asyncId, timeOut);
		
		return result;
	}
	
	public static bool DataStore_UnperpetuateObjectAsync(ref uint asyncId,
										 ushort slotId,
										 bool deleteLastObject = false,
									 int timeOut = 0)
	{
		asyncId = PublishAsyncId();
		
		// No data id is passed, only the slot and the 1 or 0 flag, which defaults to 0 for this
		// call.
		bool result = DataStore_UnperpetuateObjectAsyncInt(slotId, deleteLastObject ? 1 : 0, asyncId, timeOut);
		
		return result;
	}
	
	public static bool DataStore_GetPasswordInfoAsync(ref uint asyncId,
										 ulong dataId,
									 int timeOut = 0)
	{
		asyncId = PublishAsyncId();
		
		// The id and the data id are the only inputs, so no unmanaged memory is involved.
		bool result = DataStore_GetPasswordInfoAsyncInt(dataId, asyncId, timeOut);
		
		return result;
	}
	
	public static void DataStore_GetPasswordInfoResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_DATASTOREPASSWORDINFO info)
	{
		// Copies the password info for the single data id requested by
		// DataStore_GetPasswordInfoAsync.
		asyncResult.GetAsyncResultParam1<WUNP_DATASTOREPASSWORDINFO>(ref info);
	}
	
	public static bool DataStore_GetPasswordInfoAsyncByDataList(ref uint asyncId, ref List<ulong> dataIds, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// The same single-list marshalling as DataStore_GetRatingAsyncByDataList, sent to the
		// password info call.
		IntPtr pParamInt = CppArray.ListToIntPtr<ulong>(ref retainAddr, ref dataIds);
		asyncId = PublishAsyncId();
		bool result = DataStore_GetPasswordInfoAsyncByDataListInt(pParamInt, asyncId, timeOut);
		foreach(IntPtr addr in retainAddr)
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		return result;
	}
	
	public static void DataStore_GetPasswordInfoByDataListResult(ref WUNP_ASYNCRESULT asyncResult, ref List<WUNP_DATASTOREPASSWORDINFO> info, ref List<WUNP_DATASTORERESULT> resultList)
	{
		// Parameter 1 holds the password info list and parameter 2 holds the per-id result list.
		asyncResult.GetAsyncResultParam1<List<WUNP_DATASTOREPASSWORDINFO>>(ref info);
		asyncResult.GetAsyncResultParam2<List<WUNP_DATASTORERESULT>>(ref resultList);
	}
	
	public static bool DataStore_SetHttpThreadPriority(ref uint asyncId, uint priority)
	{
		// The settings calls take no timeout, but each one still publishes an id, so its
		// completion can be matched like any other request.
		asyncId = PublishAsyncId();
		return DataStore_SetHttpThreadPriorityInt(asyncId, priority);
	}

	public static bool DataStore_GetHttpThreadPriority(ref uint asyncId)
	{
		asyncId = PublishAsyncId();
		// The priority value does not come back from this call; it arrives later through
		// DataStore_GetHttpThreadPriorityResult.
		return DataStore_GetHttpThreadPriorityInt(asyncId);
	}

	public static void DataStore_GetHttpThreadPriorityResult(ref WUNP_ASYNCRESULT asyncResult, ref uint priority)
	{
		// Reads the priority as a uint from result parameter 1.
		asyncResult.GetAsyncResultParam1<uint>(ref priority);
	}
	
	public static bool DataStore_SetRelayBufferSize(ref uint asyncId, uint bufferSize)
	{
		asyncId = PublishAsyncId();
		// Forwards the size unchanged; any limits on it are applied only by the native call.
		return DataStore_SetRelayBufferSizeInt(asyncId, bufferSize);
	}

	public static bool DataStore_GetRelayBufferSize(ref uint asyncId)
	{
		asyncId = PublishAsyncId();
		return DataStore_GetRelayBufferSizeInt(asyncId);
	}

	public static void DataStore_GetRelayBufferSizeResult(ref WUNP_ASYNCRESULT asyncResult, ref uint size)
	{
		// Reads the relay buffer size as a uint from result parameter 1.
		asyncResult.GetAsyncResultParam1<uint>(ref size);
	}
	
	public static bool DataStore_SetHttpBufferSize(ref uint asyncId, uint bufferSize)
	{
		asyncId = PublishAsyncId();
		// Uses the same id-then-forward pattern as the relay buffer setter.
		return DataStore_SetHttpBufferSizeInt(asyncId, bufferSize);
	}

	public static bool DataStore_GetHttpBufferSize(ref uint asyncId)
	{
		asyncId = PublishAsyncId();
		return DataStore_GetHttpBufferSizeInt(asyncId);
	}
	
	public static void DataStore_GetHttpBufferSizeResult(ref WUNP_ASYNCRESULT asyncResult, ref uint size)
	{
		// Reads the HTTP buffer size as a uint from result parameter 1.
		asyncResult.GetAsyncResultParam1<uint>(ref size);
	}
	
	public static bool DataStore_SetDataTransferTimeout(ref uint asyncId, uint timeoutBytesPerSecond, int minimumTimeoutMilliSecond = 60000)
	{
		asyncId = PublishAsyncId();
		// Both values are forwarded as given; when the caller omits the second argument, 60000 is
		// passed.
		return DataStore_SetDataTransferTimeoutInt(asyncId, timeoutBytesPerSecond, minimumTimeoutMilliSecond);
	}

	/// <summary>
	/// Turns a native array of element pointers into managed cached ranking results. The source is
	/// read as a CppArray_INT, its ptr field is wrapped in a CppArray, the array is expanded into a
	/// list of IntPtr, and one WUNP_RANKINGCACHEDRESULT is built from each pointer in order. An
	/// empty array yields an empty list. Nothing is freed here.
	/// </summary>
	private static List<WUNP_RANKINGCACHEDRESULT> Ranking_ExchangeRankingCacheResults(IntPtr src)
	{
		List<WUNP_RANKINGCACHEDRESULT> list = new List<WUNP_RANKINGCACHEDRESULT>();
		
		List<IntPtr> temp = new List<IntPtr>();
		CppArray_INT ptr = new CppArray_INT(src);
		
		CppArray cppArray = new CppArray(ptr.ptr);
		
		cppArray.ToList<IntPtr>(ref temp);
		
		foreach (IntPtr ptr2 in temp)
		{
			list.Add(new WUNP_RANKINGCACHEDRESULT(ptr2));
		}
		
		return list;
	}

	public static bool Ranking_UploadCommonDataAsync(ref uint asyncId, ref List<byte> pParam, ulong nexUniqueId = 0, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// The byte list is marshalled as a native array, and the blocks recorded in retainAddr are
		// freed after the call.
		IntPtr pParamInt = CppArray.ListToIntPtr<byte>(ref retainAddr, ref pParam);
		asyncId = PublishAsyncId();
		bool result = Ranking_UploadCommonDataAsyncInt(pParamInt, nexUniqueId, asyncId, timeOut);
		foreach(IntPtr addr in retainAddr)
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		return result;
	}
	
	public static bool Ranking_DeleteCommonDataAsync(ref uint asyncId, ulong nexUniqueId = 0, int timeOut = 0)
	{
		asyncId = PublishAsyncId();
		// Deleting common data needs only the unique id, so no buffers are built.
		return Ranking_DeleteCommonDataAsyncInt(nexUniqueId, asyncId, timeOut);
	}
	
	public static bool Ranking_GetCommonDataAsync(ref uint asyncId, ulong nexUniqueId = 0, int timeOut = 0)
	{
		asyncId = PublishAsyncId();
		return Ranking_GetCommonDataAsyncInt(nexUniqueId, asyncId, timeOut);
	}
	
	public static void Ranking_GetCommonDataResult(ref WUNP_ASYNCRESULT asyncResult, ref List<byte> data)
	{
		// Reads the common data bytes as a List<byte> from result parameter 1.
		asyncResult.GetAsyncResultParam1<List<byte>>(ref data);
	}
	
	public static bool Ranking_UploadScoreAsync(ref uint asyncId, ref WUNP_RANKINGSCORE pParam, ulong nexUniqueId = 0, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// ExchangeIntPtr builds the score's unmanaged form and records each block it allocates in
		// retainAddr, so the loop below releases all of them.
		IntPtr pParamInt = pParam.ExchangeIntPtr(ref retainAddr);
		asyncId = PublishAsyncId();
		
		bool result = Ranking_UploadScoreAsyncInt(pParamInt, nexUniqueId, asyncId, timeOut);
		
		foreach (IntPtr addr in retainAddr)
		{
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		}
		
		return result;
	}
	
	public static bool Ranking_DeleteScoreAsync(ref uint asyncId, uint category, ulong nexUniqueId = 0, int timeOut = 0)
	{
		asyncId = PublishAsyncId();
		// The leading 1 goes with the caller's category. The overload below sends 0 and a category
		// of 0, so the two overloads differ only in these two arguments.
		return Ranking_DeleteScoreAsyncInt(1, category, nexUniqueId, asyncId, timeOut);
	}
	
	public static bool Ranking_DeleteScoreAsync(ref uint asyncId, ulong nexUniqueId = 0, int timeOut = 0)
	{
		asyncId = PublishAsyncId();
		return Ranking_DeleteScoreAsyncInt(0, 0, nexUniqueId, asyncId, timeOut);
	}
	
	public static bool Ranking_GetRankingAsync(ref uint asyncId, RankingMode rankingMode, uint category, ref WUNP_RANKINGORDER pParam, ulong nexUniqueId = 0, uint principalId = 0, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// The third and fourth ExchangeIntPtr slots are zeroed here. Ranking_GetApproxOrderAsync
		// fills the third slot with a score, and Ranking_GetStatsAsync fills the fourth with
		// flags.
		IntPtr pParamInt = pParam.ExchangeIntPtr(rankingMode, category, 0, 0, ref retainAddr);

		asyncId = PublishAsyncId();
		
		bool result = Ranking_GetRankingAsyncInt(pParamInt, principalId, nexUniqueId, asyncId, timeOut);
		
		foreach (IntPtr addr in retainAddr)
		{
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		}
		
		return result;
	}
	
	public static void Ranking_GetRankingResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_RANKINGRESULT info)
	{
		// Reads the ranking result struct from result parameter 1; the PID and UID list variants
		// below read the same type.
		asyncResult.GetAsyncResultParam1<WUNP_RANKINGRESULT>(ref info);
	}
	
	public static bool Ranking_GetRankingByPIDListAsync(ref uint asyncId, ref List<uint> principalIdList, RankingMode rankingMode, uint category, ref WUNP_RANKINGORDER pParam, ulong nexUniqueId = 0, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// The order block and the principal id array share one retainAddr, so a single loop frees
		// both.
		IntPtr pParamInt = pParam.ExchangeIntPtr(rankingMode, category, 0, 0, ref retainAddr);
		IntPtr ptr = CppArray.ListToIntPtr<uint>(ref retainAddr, ref principalIdList);

		asyncId = PublishAsyncId();
		
		bool result = Ranking_GetRankingByPIDListAsyncInt(pParamInt, ptr, nexUniqueId, asyncId, timeOut);
		
		foreach (IntPtr addr in retainAddr)
		{
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		}
		
		return result;
	}
	
	public static void Ranking_GetRankingByPIDListResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_RANKINGRESULT info)
	{
		asyncResult.GetAsyncResultParam1<WUNP_RANKINGRESULT>(ref info);
	}
	
	public static bool Ranking_GetRankingByUIDListAsync(ref uint asyncId, ref List<ulong> nexUniqueIdList, RankingMode rankingMode, uint category, ref WUNP_RANKINGORDER pParam, ulong nexUniqueId = 0, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		IntPtr pParamInt = pParam.ExchangeIntPtr(rankingMode, category, 0, 0, ref retainAddr);
		// Same as the PID list variant, except the ids are 64-bit unique ids marshalled as ulong.
		IntPtr ptr = CppArray.ListToIntPtr<ulong>(ref retainAddr, ref nexUniqueIdList);
		
		asyncId = PublishAsyncId();
		
		bool result = Ranking_GetRankingByUIDListAsyncInt(pParamInt, ptr, nexUniqueId, asyncId, timeOut);
		
		foreach (IntPtr addr in retainAddr)
		{
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		}
		
		return result;
	}
	
	public static void Ranking_GetRankingByUIDListResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_RANKINGRESULT info)
	{
		asyncResult.GetAsyncResultParam1<WUNP_RANKINGRESULT>(ref info);
	}
	
	public static bool Ranking_GetApproxOrderAsync(ref uint asyncId, uint category, ref WUNP_RANKINGORDER pParam, uint score, ulong nexUniqueId = 0, uint principalId = 0, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// The mode is fixed to RANKING_MODE_RANGE, and the caller's score goes in the third slot.
		// For example, score 1500 in category 2 builds an order block carrying RANGE, 2, 1500 and
		// 0.
		IntPtr pParamInt = pParam.ExchangeIntPtr(RankingMode.RANKING_MODE_RANGE, category, score, 0, ref retainAddr);
		asyncId = PublishAsyncId();
		
		bool result = Ranking_GetApproxOrderAsyncInt(pParamInt, principalId, nexUniqueId, asyncId, timeOut);
		
		foreach (IntPtr addr in retainAddr)
		{
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		}
		
		return result;
	}
	
	public static void Ranking_GetApproxOrderResult(ref WUNP_ASYNCRESULT asyncResult, ref uint rank)
	{
		// The approximate rank arrives as a uint in result parameter 1.
		asyncResult.GetAsyncResultParam1<uint>(ref rank);
	}
	
	public static bool Ranking_GetStatsAsync(ref uint asyncId, uint category, ref WUNP_RANKINGORDER pParam, StatsFlag flags, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// The mode is fixed to RANGE with score 0, and the flags go in the fourth slot. No unique
		// id or principal id is sent for stats.
		IntPtr pParamInt = pParam.ExchangeIntPtr(RankingMode.RANKING_MODE_RANGE, category, 0, flags, ref retainAddr);

		asyncId = PublishAsyncId();
		
		bool result = Ranking_GetStatsAsyncInt(pParamInt, asyncId, timeOut);
		
		foreach (IntPtr addr in retainAddr)
		{
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		}
		
		return result;
	}
	
	public static void Ranking_GetStatsResult(ref WUNP_ASYNCRESULT asyncResult, ref WUNP_RANKINGSTATS stats)
	{
		// Reads the stats struct from result parameter 1.
		asyncResult.GetAsyncResultParam1<WUNP_RANKINGSTATS>(ref stats);
	}
	
	public static bool Ranking_ChangeAttributesAsync(ref uint asyncId, uint category, ref WUNP_RANKINGCHANGEATTRB pParam, ulong nexUniqueId = 0, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		IntPtr pParamInt = pParam.ExchangeIntPtr(ref retainAddr);

		asyncId = PublishAsyncId();
		
		// Sends 1 with the caller's category; the overload below sends 0 and 0, following the same
		// pattern as Ranking_DeleteScoreAsync.
		bool result = Ranking_ChangeAttributesAsyncInt(pParamInt, 1, category, nexUniqueId, asyncId, timeOut);
		
		foreach (IntPtr addr in retainAddr)
		{
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		}
		
		return result;
	}
	
	public static bool Ranking_ChangeAttributesAsync(ref uint asyncId, ref WUNP_RANKINGCHANGEATTRB pParam, ulong nexUniqueId = 0, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		IntPtr pParamInt = pParam.ExchangeIntPtr(ref retainAddr);
		
		asyncId = PublishAsyncId();
		
		bool result = Ranking_ChangeAttributesAsyncInt(pParamInt, 0, 0, nexUniqueId, asyncId, timeOut);
		
		foreach (IntPtr addr in retainAddr)
		{
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		}
		
		return result;
	}
	
	public static bool Ranking_GetCachedTopXRankingsAsync(ref uint asyncId, ref List<uint> categories, ref WUNP_RANKINGORDER pParam, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		
		WUNP_GETCACHEDTOPXRANKINGSPARAM param = new WUNP_GETCACHEDTOPXRANKINGSPARAM();
		// The categories list is assigned by reference, so the param struct holds the caller's
		// list rather than a copy.
		param.categories = categories;
		param.rankingOrderParams = new List<WUNP_RANKINGORDER>();
		param.rankingOrderParams.Add(pParam);
		// With this flag set, the order list always has exactly one entry whatever the number of
		// categories; for example, three categories still give an order list of length 1.
		param.useOneRankingOrderParam = true;
		
		IntPtr pParamInt = param.ExchangeIntPtr(ref retainAddr);

		asyncId = PublishAsyncId();
		
		bool result = Ranking_GetCachedTopXRankingsAsyncInt(pParamInt, asyncId, timeOut);
		
		foreach (IntPtr addr in retainAddr)
		{
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		}
		
		return result;
	}
	
	public static bool Ranking_GetCachedTopXRankingsAsync(ref uint asyncId, ref List<uint> categories, ref List<WUNP_RANKINGORDER> pParam, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		
		WUNP_GETCACHEDTOPXRANKINGSPARAM param = new WUNP_GETCACHEDTOPXRANKINGSPARAM();
		param.categories = categories;
		param.rankingOrderParams = pParam;
		// The caller's order list is used as is, with the flag cleared; how the entries pair with
		// the categories is left to the native side.
		param.useOneRankingOrderParam = false;
		
		IntPtr pParamInt = param.ExchangeIntPtr(ref retainAddr);

		asyncId = PublishAsyncId();
		
		bool result = Ranking_GetCachedTopXRankingsAsyncInt(pParamInt, asyncId, timeOut);
		
		foreach (IntPtr addr in retainAddr)
		{
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		}
		
		return result;
	}
	
	public static void Ranking_GetCachedTopXRankingsResult(ref WUNP_ASYNCRESULT asyncResult, ref List<WUNP_RANKINGCACHEDRESULT> info)
	{
		// Both overloads return their data through this method, as a list of cached results read
		// from parameter 1.
		asyncResult.GetAsyncResultParam1<List<WUNP_RANKINGCACHEDRESULT>>(ref info);
	}

	public static bool Ranking2_PutScoreAsync(ref uint asyncId, ref List<WUNP_RANKING2SCOREDATA> pParam, ulong nexUniqueId = 0, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// The score data structs are marshalled as one array whose pointer is placed in the
		// wrapper beside nexUniqueId. The wrapper is then added to retainAddr so it is freed along
		// with the array.
		IntPtr pParamInt = CopyStruct<WUNP_RANKING2PUTSCOREPARAM_INT>(new WUNP_RANKING2PUTSCOREPARAM_INT{ nexUniqueId = nexUniqueId, ranking2ScoreDataList = CppArray.ListToIntPtr<WUNP_RANKING2SCOREDATA>(ref retainAddr, ref pParam) });
		retainAddr.Add(pParamInt);
		asyncId = PublishAsyncId();
		bool result = Ranking2_PutScoreAsyncInt(pParamInt, asyncId, timeOut);
		foreach (IntPtr addr in retainAddr)
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		return result;
	}
	
	public static bool Ranking2_PutCommonDataAsync(ref uint asyncId, ref WUNP_RANKING2COMMONDATA pParam, ulong nexUniqueId = 0, int timeOut = 0)
	{
		List<IntPtr> retainAddr = new List<IntPtr>();
		// ExchangeIntPtr builds the common data's unmanaged form first, and its pointer is stored
		// in the wrapper that CopyStruct then copies.
		IntPtr pParamInt = CopyStruct<WUNP_PUTCOMMONDATAPARAM_INT>(new WUNP_PUTCOMMONDATAPARAM_INT{ nexUniqueId = nexUniqueId, ranking2CommonData = pParam.ExchangeIntPtr(ref retainAddr) });
		retainAddr.Add(pParamInt);
		asyncId = PublishAsyncId();
		bool result = Ranking2_PutCommonDataAsyncInt(pParamInt, asyncId, timeOut);
		foreach (IntPtr addr in retainAddr)
			Util_UnmanagedManager.FreeHGlobal(addr, true);
		return result;
	}
	
	public static bool Ranking2_GetCommonDataAsync(ref uint asyncId, Ranking2GetOptionFlags optionFlags = Ranking2GetOptionFlags.NOTHING, uint principalId = 0, ulong nexUniqueId = 0, int timeOut = 0)
	{
		// The local is not created with new, so each field must be assigned before the copy; a
		// field added to this struct would need an assignment here as well.
		WUNP_GETCOMMONDATAPARAM_INT param;
		// The flags enum is cast to uint, so combined flag values pass as their bitwise OR.
		param.optionFlags = (uint)optionFlags;
		param.principalId = principalId;
		param.nexUniqueId = nexUniqueId;
		IntPtr pParamInt = CopyStruct<WUNP_GETCOMMONDATAPARAM_INT>(param);
		asyncId = PublishAsyncId();
		bool result = Ranking2_GetCommonDataAsyncInt(pParamInt, asyncId, timeOut);
		// Only the single CopyStruct block exists here, so it is freed directly without a
		// retainAddr list.
		Util_UnmanagedManager.FreeHGlobal(pParamInt, true);
		return result;
	}
}
