/// <summary>
/// Wraps the plugin's DataStore tuning calls (HTTP thread priority, relay and HTTP buffer sizes,
/// data transfer timeout) as asynchronous requests, and keeps inspector-editable defaults for them.
/// Each Async method takes the result of Clone on its argument and passes it through CoreBefore,
/// which can end the call early. Otherwise it starts the plugin call, which writes the clone's
/// asyncId, and hands the plugin's bool to CoreAfter. Completion comes back through
/// innerCoreCallback, which either re-issues the request or calls the user callback, reading the
/// value from the plugin result first for Get requests. GuidelineSafeDataStore records timestamped
/// accesses in s_SafeGuidelineDataStoreList and reports when one access type goes over a per-minute
/// count.
/// </summary>
public class WUNC_DataStore_Core : WUNC_Core
{
	[UnityEngine.SerializeField]
	public bool m_DataStoreCoreFold;
	[UnityEngine.SerializeField]
	public string m_HTTPThreadPriority = 0u.ToString();
	[UnityEngine.SerializeField]
	public string m_RelayBufferSize = 16384u.ToString();
	[UnityEngine.SerializeField]
	public string m_HTTPBufferSize = 32768u.ToString();
	[UnityEngine.SerializeField]
	public string m_TimeoutBytesPerSecond = 167u.ToString();
	[UnityEngine.SerializeField]
	public int m_MinimumTimeoutMilliSecond = 60000;

	#region callback types
	public delegate void SetHTTPThreadPriorityCB(bool ret, ASYNCRESULT asyncResult);
	/// <summary>
	/// In the Get callbacks the value argument is only read from the plugin when ret is true, and
	/// is 0 otherwise.
	/// </summary>
	public delegate void GetHTTPThreadPriorityCB(bool ret, ASYNCRESULT asyncResult, uint priority);
	public delegate void SetRelayBufferSizeCB(bool ret, ASYNCRESULT asyncResult);
	public delegate void GetRelayBufferSizeCB(bool ret, ASYNCRESULT asyncResult, uint bufferSize);
	public delegate void SetHTTPBufferSizeCB(bool ret, ASYNCRESULT asyncResult);
	public delegate void GetHTTPBufferSizeCB(bool ret, ASYNCRESULT asyncResult, uint bufferSize);
	public delegate void SetDataTransferTimeoutCB(bool ret, ASYNCRESULT asyncResult);
	#endregion

	#region arg classes
	/// <summary>
	/// Each arg class adds its request values and a typed callback to CORE_ARG; innerCoreCallback
	/// casts coreArg back to the class that matches its asyncNum.
	/// </summary>
	public class SET_HTTP_THREAD_PRIORITY_ARG : CORE_ARG
	{
		public uint priority;
		public SetHTTPThreadPriorityCB callback;
	}
	public class GET_HTTP_THREAD_PRIORITY_ARG : CORE_ARG
	{
		public GetHTTPThreadPriorityCB callback;
	}
	public class SET_RELAYBUFFER_SIZE_ARG : CORE_ARG
	{
		public uint bufferSize;
		public SetRelayBufferSizeCB callback;
	}
	public class GET_RELAYBUFFER_SIZE_ARG : CORE_ARG
	{
		public GetRelayBufferSizeCB callback;
	}
	public class SET_HTTPBUFFER_SIZE_ARG : CORE_ARG
	{
		public uint bufferSize;
		public SetHTTPBufferSizeCB callback;
	}
	public class GET_HTTPBUFFER_SIZE_ARG : CORE_ARG
	{
		public GetHTTPBufferSizeCB callback;
	}
	public class SET_DATATRANSFER_TIMEOUT_ARG : CORE_ARG
	{
		/// <summary>
		/// Passed to the plugin unchanged, alongside minimumTimeoutMilliSecond.
		/// </summary>
		public uint timeoutBytesPerSecond;
		public int minimumTimeoutMilliSecond;
		public SetDataTransferTimeoutCB callback;
	}
	#endregion

	/// <summary>
	/// The lifecycle overrides only forward to WUNC_Core.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
	}

	public override void OnApplicationQuit()
	{
		base.OnApplicationQuit();
	}

	public override void Update()
	{
		base.Update();
	}

	public override void LateUpdate()
	{
		base.LateUpdate();
	}

	#region public function
	public ASYNCSTATE SetHTTPThreadPriorityAsync(SET_HTTP_THREAD_PRIORITY_ARG arg)
	{
		// The object from Clone, not arg, gets its asyncId written by the plugin and is the one
		// passed to CoreBefore and CoreAfter, so later callbacks receive this object.
		SET_HTTP_THREAD_PRIORITY_ARG localArg = arg.Clone<SET_HTTP_THREAD_PRIORITY_ARG>();

		// INVALID from CoreBefore means carry on; any other state is returned to the caller and
		// the plugin is not called.
		ASYNCSTATE acceptStatus = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SETHTTPTHREADPRIORITY, localArg);
		if (acceptStatus != ASYNCSTATE.INVALID)
		{
			return acceptStatus;
		}

		// The plugin writes the id of the started request into localArg.asyncId through the ref.
		bool pluginRet = WiiUNexPlugin.DataStore_SetHttpThreadPriority(ref localArg.asyncId, localArg.priority);

		// CoreAfter turns the plugin's bool into the state returned to the caller.
		return CoreAfter(pluginRet, localArg);
	}
	public ASYNCSTATE GetHTTPThreadPriorityAsync(GET_HTTP_THREAD_PRIORITY_ARG arg)
	{
		GET_HTTP_THREAD_PRIORITY_ARG localArg = arg.Clone<GET_HTTP_THREAD_PRIORITY_ARG>();

		ASYNCSTATE acceptStatus = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETHTTPTHREADPRIORITY, localArg);
		if (acceptStatus != ASYNCSTATE.INVALID)
		{
			return acceptStatus;
		}

		// Get requests send only the id; the value is read in innerCoreCallback once the request
		// completes.
		bool pluginRet = WiiUNexPlugin.DataStore_GetHttpThreadPriority(ref localArg.asyncId);

		return CoreAfter(pluginRet, localArg);
	}
	public ASYNCSTATE SetRelayBufferSizeAsync(SET_RELAYBUFFER_SIZE_ARG arg)
	{
		SET_RELAYBUFFER_SIZE_ARG localArg = arg.Clone<SET_RELAYBUFFER_SIZE_ARG>();

		ASYNCSTATE acceptStatus = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SETRELAYBUFFERSIZE, localArg);
		if (acceptStatus != ASYNCSTATE.INVALID)
		{
			return acceptStatus;
		}

		bool pluginRet = WiiUNexPlugin.DataStore_SetRelayBufferSize(ref localArg.asyncId, localArg.bufferSize);

		return CoreAfter(pluginRet, localArg);
	}
	public ASYNCSTATE GetRelayBufferSizeAsync(GET_RELAYBUFFER_SIZE_ARG arg)
	{
		GET_RELAYBUFFER_SIZE_ARG localArg = arg.Clone<GET_RELAYBUFFER_SIZE_ARG>();

		ASYNCSTATE acceptStatus = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRELAYBUFFERSIZE, localArg);
		if (acceptStatus != ASYNCSTATE.INVALID)
		{
			return acceptStatus;
		}

		bool pluginRet = WiiUNexPlugin.DataStore_GetRelayBufferSize(ref localArg.asyncId);

		return CoreAfter(pluginRet, localArg);
	}
	public ASYNCSTATE SetHTTPBufferSizeAsync(SET_HTTPBUFFER_SIZE_ARG arg)
	{
		SET_HTTPBUFFER_SIZE_ARG localArg = arg.Clone<SET_HTTPBUFFER_SIZE_ARG>();

		ASYNCSTATE acceptStatus = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SETHTTPBUFFERSIZE, localArg);
		if (acceptStatus != ASYNCSTATE.INVALID)
		{
			return acceptStatus;
		}

		bool pluginRet = WiiUNexPlugin.DataStore_SetHttpBufferSize(ref localArg.asyncId, localArg.bufferSize);

		return CoreAfter(pluginRet, localArg);
	}
	public ASYNCSTATE GetHTTPBufferSizeAsync(GET_HTTPBUFFER_SIZE_ARG arg)
	{
		GET_HTTPBUFFER_SIZE_ARG localArg = arg.Clone<GET_HTTPBUFFER_SIZE_ARG>();

		ASYNCSTATE acceptStatus = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETHTTPBUFFERSIZE, localArg);
		if (acceptStatus != ASYNCSTATE.INVALID)
		{
			return acceptStatus;
		}

		bool pluginRet = WiiUNexPlugin.DataStore_GetHttpBufferSize(ref localArg.asyncId);

		return CoreAfter(pluginRet, localArg);
	}
	public ASYNCSTATE SetDataTransferTimeoutAsync(SET_DATATRANSFER_TIMEOUT_ARG arg)
	{
		SET_DATATRANSFER_TIMEOUT_ARG localArg = arg.Clone<SET_DATATRANSFER_TIMEOUT_ARG>();

		ASYNCSTATE acceptStatus = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SETDATATRANSFERTIMEOUT, localArg);
		if (acceptStatus != ASYNCSTATE.INVALID)
		{
			return acceptStatus;
		}

		bool pluginRet = WiiUNexPlugin.DataStore_SetDataTransferTimeout(ref localArg.asyncId, localArg.timeoutBytesPerSecond, localArg.minimumTimeoutMilliSecond);

		return CoreAfter(pluginRet, localArg);
	}

	public uint GetHTTPThreadPrioritySetting()
	{
		uint ret;
		// TryParse fails on empty, negative, non-numeric or too-large text, e.g. "-1" or
		// "4294967296", and 0 is returned instead.
		if (!uint.TryParse(m_HTTPThreadPriority, out ret))
		{
			ret = 0;
		}
		return ret;
	}
	public uint GetRelayBufferSizeSetting()
	{
		uint ret;
		if (!uint.TryParse(m_RelayBufferSize, out ret))
		{
			ret = 0;
		}
		return ret;
	}
	public uint GetHTTPBufferSizeSetting()
	{
		uint ret;
		if (!uint.TryParse(m_HTTPBufferSize, out ret))
		{
			ret = 0;
		}
		return ret;
	}

	public uint GetTimeoutBytesPerSecondSetting()
	{
		uint ret;
		if (!uint.TryParse(m_TimeoutBytesPerSecond, out ret))
		{
			ret = 0;
		}
		return ret;
	}

	public int GetMinimumTimeoutMilliSecondSetting()
	{
		return m_MinimumTimeoutMilliSecond;
	}

	#endregion

	// implement inner callback
	protected override void innerCoreCallback(bool ret, WiiUNexPlugin.WUNP_ASYNCRESULT pluginResult, ASYNCRESULT assetResult, CORE_ARG coreArg, CALLBACK_CASE callbackCase)
	{
		// Chooses the request by asyncNum; an asyncNum with no case here does nothing.
		switch (coreArg.asyncNum)
		{
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SETHTTPTHREADPRIORITY:
				// An INIT case with ret true starts the same request again with this coreArg,
				// which Clone runs on again; a failed INIT, or any other case, goes to the user
				// callback instead.
				if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false))
				{
					SetHTTPThreadPriorityAsync((SET_HTTP_THREAD_PRIORITY_ARG)coreArg);
				}
				else if (((SET_HTTP_THREAD_PRIORITY_ARG)coreArg).callback != null)
				{
					((SET_HTTP_THREAD_PRIORITY_ARG)coreArg).callback(ret, assetResult);
				}
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETHTTPTHREADPRIORITY:
				if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false))
				{
					GetHTTPThreadPriorityAsync((GET_HTTP_THREAD_PRIORITY_ARG)coreArg);
				}
				else if (((GET_HTTP_THREAD_PRIORITY_ARG)coreArg).callback != null)
				{
					// Stays 0 when ret is false, since the plugin result is only read on success.
					uint priority = 0;
					if (ret)
					{
						// Reads the priority out of pluginResult through the ref.
						WiiUNexPlugin.DataStore_GetHttpThreadPriorityResult(ref pluginResult, ref priority);
					}
					((GET_HTTP_THREAD_PRIORITY_ARG)coreArg).callback(ret, assetResult, priority);
				}
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SETRELAYBUFFERSIZE:
				if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false))
				{
					SetRelayBufferSizeAsync((SET_RELAYBUFFER_SIZE_ARG)coreArg);
				}
				else if (((SET_RELAYBUFFER_SIZE_ARG)coreArg).callback != null)
				{
					((SET_RELAYBUFFER_SIZE_ARG)coreArg).callback(ret, assetResult);
				}
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRELAYBUFFERSIZE:
				if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false))
				{
					GetRelayBufferSizeAsync((GET_RELAYBUFFER_SIZE_ARG)coreArg);
				}
				else if (((GET_RELAYBUFFER_SIZE_ARG)coreArg).callback != null)
				{
					uint bufferSize = 0;
					if (ret)
					{
						// Same pattern as the priority read: bufferSize is filled from
						// pluginResult only when ret is true.
						WiiUNexPlugin.DataStore_GetRelayBufferSizeResult(ref pluginResult, ref bufferSize);
					}
					((GET_RELAYBUFFER_SIZE_ARG)coreArg).callback(ret, assetResult, bufferSize);

				}
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SETHTTPBUFFERSIZE:
				if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false))
				{
					SetHTTPBufferSizeAsync((SET_HTTPBUFFER_SIZE_ARG)coreArg);
				}
				else if (((SET_HTTPBUFFER_SIZE_ARG)coreArg).callback != null)
				{
					((SET_HTTPBUFFER_SIZE_ARG)coreArg).callback(ret, assetResult);
				}
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETHTTPBUFFERSIZE:
				if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false))
				{
					GetHTTPBufferSizeAsync((GET_HTTPBUFFER_SIZE_ARG)coreArg);
				}
				else if (((GET_HTTPBUFFER_SIZE_ARG)coreArg).callback != null)
				{
					uint bufferSize = 0;
					if (ret)
					{
						WiiUNexPlugin.DataStore_GetHttpBufferSizeResult(ref pluginResult, ref bufferSize);
					}
					((GET_HTTPBUFFER_SIZE_ARG)coreArg).callback(ret, assetResult, bufferSize);

				}
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SETDATATRANSFERTIMEOUT:
				// Set requests have no value to read, so the callback gets only ret and
				// assetResult; with a null callback nothing happens.
				if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false))
				{
					SetDataTransferTimeoutAsync((SET_DATATRANSFER_TIMEOUT_ARG)coreArg);
				}
				else if (((SET_DATATRANSFER_TIMEOUT_ARG)coreArg).callback != null)
				{
					((SET_DATATRANSFER_TIMEOUT_ARG)coreArg).callback(ret, assetResult);
				}
				break;
		}
	}

	/// <summary>
	/// Returns true when the calls of this type seen in the last 60 seconds, this one included, go
	/// over the limit: 5 for type 14, 10 for every other type.
	/// </summary>
	protected bool GuidelineSafeDataStore(int type)
	{
		bool ret = false;

		GUIDELINE_ACCESS_FREQUENCY access = default(GUIDELINE_ACCESS_FREQUENCY);
		access.type = type;
		access.time = UnityEngine.Time.realtimeSinceStartup;
		// Newest entries go to index 0, so the list runs from newest to oldest as long as
		// realtimeSinceStartup does not go backwards.
		s_SafeGuidelineDataStoreList.Insert(0, access);
		// delete out of date data
		for (int i = 0; i < s_SafeGuidelineDataStoreList.Count; i++)
		{
			// Index 0 is the entry just inserted, so ages are measured from the current call.
			GUIDELINE_ACCESS_FREQUENCY head = s_SafeGuidelineDataStoreList[0];
			// The first entry more than 60 s older than the head starts the stale tail, so it and
			// everything after it are removed together. With head time 100, an entry at 39.5 (60.5
			// s older) is removed, while one at 40 (exactly 60 s) is kept.
			if (head.time - s_SafeGuidelineDataStoreList[i].time > 60f)
			{
				s_SafeGuidelineDataStoreList.RemoveRange(i, s_SafeGuidelineDataStoreList.Count - i);
				break;
			}
		}

		// check access frequency
		int cntMatch = 0;
		// The count includes the entry added by this call.
		for (int i = 0; i < s_SafeGuidelineDataStoreList.Count; i++)
		{
			if (s_SafeGuidelineDataStoreList[i].type == type)
			{
				cntMatch++;
			}
		}
		// For type 14 the sixth call within the window returns true.
		if ((type == 14) &&
			(cntMatch > 5))
 		{
			ret = true;
			WUNC_LOG("Object search frequency exceeds five times per minute.");
		}
		else if (cntMatch > 10)
		{
			ret = true;
			// Only types 1 to 13 have a log line; other types over the limit still return true but
			// log nothing.
			switch (type)
			{
				case 1:
					WUNC_LOG("Rating retrieval frequency exceeds 10 times per minute.");
					break;
				case 2:
					WUNC_LOG("Rating initialization frequency exceeds 10 times per minute.");
					break;
				case 3:
					WUNC_LOG("Data deletion frequency exceeds 10 times per minute.");
					break;
				case 4:
					WUNC_LOG("Metadata retrieval frequency exceeds 10 times per minute.");
					break;
				case 5:
					WUNC_LOG("Metadata modification frequency exceeds 10 times per minute.");
					break;
				case 6:
					WUNC_LOG("Data retrieval frequency exceeds 10 times per minute.");
					break;
				case 7:
					WUNC_LOG("Data posting frequency exceeds 10 times per minute.");
					break;
				case 8:
					WUNC_LOG("Data update frequency exceeds 10 times per minute.");
					break;
				case 9:
					WUNC_LOG("Rating frequency exceeds 10 times per minute.");
					break;
				case 10:
					WUNC_LOG("Expiration update frequency exceeds 10 times per minute.");
					break;
				case 11:
					WUNC_LOG("Data perpetuation frequency exceeds 10 times per minute.");
					break;
				case 12:
					WUNC_LOG("Data unperpetuation frequency exceeds 10 times per minute.");
					break;
				case 13:
					WUNC_LOG("Persistence information retrieval frequency exceeds 10 times per minute.");
					break;
			}
		}

		// The access stays recorded even when true is returned, so calls keep counting toward the
		// limit until they age out.
		return ret;
	}
}
