/*
 * Exposes three asynchronous content-server operations (post, get, delete) on top of WUNC_Core and
 * inherits its Unity lifecycle unchanged. Each public call clones its argument, asks CoreBefore
 * whether it may start, calls the plugin with the clone and hands the outcome to CoreAfter.
 * Completion comes back through innerCoreCallback, which chooses by asyncNum. A successful INIT
 * case resubmits the same argument; anything else extracts the plugin result and invokes the
 * caller's callback. Each request the plugin accepts is also recorded in the shared list
 * s_SafeGuidelineSubscriberList for a per-minute frequency check.
 */
using UnityEngine;
using System.Collections.Generic;	// List<T>用


// コンテンツ配信サーバ部分
// ・WUNC_Coreのサブクラス
// ・WUNC_Core部分の初期化を引き継いでいる(WUNC_Core無しでは動かない)
public class WUNC_Subscriber : WUNC_Core
{
	/// <summary>
	/// When set, the retrieval frequency check allows one request per minute instead of ten; the
	/// posting and deletion limits are unaffected.
	/// </summary>
	[SerializeField]
	public bool	m_Period;

	// Use this for initialization
	public override void Awake()
	{
		base.Awake();

	}

	// Use this for initialization
	public override void Start()
	{
		base.Start();
	}
	
	// Application終了時
	public override void OnApplicationQuit()
	{
		// 継承先関数へ転送
		base.OnApplicationQuit();
	}
	
	// Update is called once per frame
	public override void Update()
	{
		base.Update();
	}

	// Update is called once per frame
	public override void LateUpdate()
	{
		base.LateUpdate();
	}

	// コンテンツを投稿する
	// 引数はWUNC_Subscriber.POSTCONTENT_ARGを参照下さい
	//
	// 継承先はWUNP_Coreメソッドを直接使用せずに、
	// このメソッドのみを使ってアクセスしてください。
	// 共通処理はここで行います
	//
	public ASYNCSTATE PostContentAsync(POSTCONTENT_ARG arg)
	{
		// 引数コピー生成
		POSTCONTENT_ARG myarg = arg.Clone<POSTCONTENT_ARG>();

		// CoreBeforeの中で共通処理を行います
		ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SUBSCRIBER_POSTCONTENT, myarg);
		// INVALID is the only state that lets the request go ahead; any other state from
		// CoreBefore is returned as is, and the plugin is not called.
		if (ret != ASYNCSTATE.INVALID)
		{
			// 前回のAsyncがまだ完了していない
			return ret;
		}
		
	    // asyncId and param are passed by reference on the clone, so whatever the plugin writes
	    // back never touches the caller's arg.
	    bool tret = WiiUNexPlugin.Subscriber_PostContentAsync(ref myarg.asyncId, ref myarg.param, myarg.timeOut);
		// Type 1 marks a post for the frequency check, which runs only when the plugin accepted
		// the request.
		if (true == tret)
		{
			// ガイドライン準拠チェック
			GuidelineSafeSubscriber(1);
		}
		// CoreAfter receives both the plugin's acceptance flag and the clone that now carries the
		// asyncId.
		return CoreAfter(tret, myarg);
	}

	// コンテンツを取得する
	// 引数はWUNC_Subscriber.GETCONTENTS_ARGを参照下さい
	//
	// 継承先はWUNP_Coreメソッドを直接使用せずに、
	// このメソッドのみを使ってアクセスしてください。
	// 共通処理はここで行います
	//
	public ASYNCSTATE GetContentsAsync(GETCONTENTS_ARG arg)
	{
		// 引数コピー生成
		GETCONTENTS_ARG myarg = arg.Clone<GETCONTENTS_ARG>();

		// CoreBeforeの中で共通処理を行います
		ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SUBSCRIBER_GETCONTENTS, myarg);
		if (ret != ASYNCSTATE.INVALID)
		{
			// 前回のAsyncがまだ完了していない
			return ret;
		}

		
	    bool tret = WiiUNexPlugin.Subscriber_GetContentsAsync(ref myarg.asyncId, ref myarg.paramList, myarg.timeOut);
		// Type 3 marks a retrieval, the only kind whose limit depends on m_Period.
		if (true == tret)
		{
			// ガイドライン準拠チェック
			GuidelineSafeSubscriber(3);
		}
		return CoreAfter(tret, myarg);
	}

	// コンテンツを削除する
	// 引数はWUNC_Subscriber.DELETECONTENT_ARGを参照下さい
	//
	// 継承先はWUNP_Coreメソッドを直接使用せずに、
	// このメソッドのみを使ってアクセスしてください。
	// 共通処理はここで行います
	//
	public ASYNCSTATE DeleteContentAsync(DELETECONTENT_ARG arg)
	{
		// 引数コピー生成
		DELETECONTENT_ARG myarg = arg.Clone<DELETECONTENT_ARG>();

		// CoreBeforeの中で共通処理を行います
		ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SUBSCRIBER_DELETECONTENT, myarg);
		if (ret != ASYNCSTATE.INVALID)
		{
			// 前回のAsyncがまだ完了していない
			return ret;
		}

	    bool tret = WiiUNexPlugin.Subscriber_DeleteContentAsync(ref myarg.asyncId,
		                                                        ref myarg.topics,
		                                                        myarg.contentId,
		                                                        myarg.timeOut);
		// Type 2 marks a deletion, which shares the fixed ten-per-minute limit with posting.
		if (true == tret)
		{
			// ガイドライン準拠チェック
			GuidelineSafeSubscriber(2);
		}
		return CoreAfter(tret, myarg);
	}



	// 継承先でASYNC完了処理をフックするため
	// 呼び先メソッド
	protected override void innerCoreCallback(bool ret, 
	                                          WiiUNexPlugin.WUNP_ASYNCRESULT pluginResult,
	                                          ASYNCRESULT assetResult,
	                                          CORE_ARG coreArg,
	                                          CALLBACK_CASE callbackCase)
	{
		// 値はobject渡しでないと反映されないその想定で
		// 引数を更新する(なので引数はコピーいらない)
		
	    if (WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SUBSCRIBER_POSTCONTENT == coreArg.asyncNum)
		{
			// A successful INIT callback resubmits the same argument object rather than reporting
			// to the caller; every other case (failure or any other callback case) falls to the
			// caller's callback.
			if (ret != false &&
			    callbackCase == CALLBACK_CASE.INIT)
			{
				// The argument is resubmitted as is; PostContentAsync clones it again, so the
				// stored callback and parameters carry over to the new request.
				POSTCONTENT_ARG narg = (POSTCONTENT_ARG)coreArg;

				// 再実行する
				PostContentAsync(narg);
			}
			// 旧実行者へコールバック
			else
			{
				POSTCONTENT_ARG narg = (POSTCONTENT_ARG)coreArg;
				if (null != narg.callback)
				{
					// コールバックに渡す引数の抽出
					ulong pcontentId = 0;
					// On failure the callback still runs, with contentId left at 0.
					if (ret != false)
					{
				        WiiUNexPlugin.Subscriber_PostContentResult(ref pluginResult, 
				                                                   ref pcontentId);
					}
					
					// 呼び出しもとへのコールバック呼び出し
	            	narg.callback(ret, assetResult, pcontentId);
				}
			}
		}
	    else if (WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SUBSCRIBER_GETCONTENTS == coreArg.asyncNum)
		{
			if (ret != false &&
			    callbackCase == CALLBACK_CASE.INIT)
			{
				GETCONTENTS_ARG narg = (GETCONTENTS_ARG)coreArg;

				// 再実行する
				GetContentsAsync(narg);
			}
			// 旧実行者へコールバック
			else
			{
				GETCONTENTS_ARG narg = (GETCONTENTS_ARG)coreArg;
				if (null != narg.callback)
				{
					// コールバックに渡す引数の抽出
					List<List<WiiUNexPlugin.WUNP_SUBSCRIBERCONTENT>> contents = new List<List<WiiUNexPlugin.WUNP_SUBSCRIBERCONTENT>>();
					if (ret != false)
					{
				        // On failure the caller receives an empty outer list rather than null.
				        WiiUNexPlugin.Subscriber_GetContentsResult(ref pluginResult, ref contents);
					}
					
					// 呼び出しもとへのコールバック呼び出し
	            	narg.callback(ret, assetResult, contents);
				}
			}
		}
	    else if (WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_SUBSCRIBER_DELETECONTENT == coreArg.asyncNum)
		{
			if (ret != false &&
			    callbackCase == CALLBACK_CASE.INIT)
			{
				DELETECONTENT_ARG narg = (DELETECONTENT_ARG)coreArg;

				// 再実行する
				DeleteContentAsync(narg);
			}
			// 旧実行者へコールバック
			else
			{
				DELETECONTENT_ARG narg = (DELETECONTENT_ARG)coreArg;
				if (null != narg.callback)
				{
					// Deletion reports only the success flag and the result, with no further
					// payload.
					narg.callback(ret, assetResult);
				}
			}
		}
	}
	
	/// <summary>
	/// Caller callbacks invoked from innerCoreCallback; when ret is false they are still called,
	/// with default payloads.
	/// </summary>
	public delegate void PostContentCB(bool ret, ASYNCRESULT asyncResult, ulong contentId);
	public delegate void GetContentsCB(bool ret, ASYNCRESULT asyncResult, List<List<WiiUNexPlugin.WUNP_SUBSCRIBERCONTENT>> contents);
	public delegate void DeleteContentCB(bool ret, ASYNCRESULT asyncResult);

	public class POSTCONTENT_ARG : CORE_ARG
	{
		public WiiUNexPlugin.WUNP_POSTCONTENT_PARAM	param;		// 1M以下
		public int									timeOut;
		public PostContentCB						callback;
	
	}

	public class GETCONTENTS_ARG : CORE_ARG
	{
		public List<WiiUNexPlugin.WUNP_GETCONTENT_PARAM>	paramList;		// 特に制約なし
		public int											timeOut;
		public GetContentsCB								callback;
	
	}

	public class DELETECONTENT_ARG : CORE_ARG
	{
		public List<uint>			topics;		// 1個以上
		public ulong				contentId;
		public int					timeOut;
		public DeleteContentCB		callback;
	}


	/// <summary>
	/// Records a request of the given type and returns true when the requests of that type within
	/// the last 60 seconds exceed its limit.
	/// </summary>
	private bool GuidelineSafeSubscriber(int type)
	{
		bool ret = false;

		GUIDELINE_ACCESS_FREQUENCY now = new GUIDELINE_ACCESS_FREQUENCY();
		now.type = type;
		now.time = Time.realtimeSinceStartup;
		// Inserting at index 0 keeps the list newest first, which the pruning loop relies on.
		s_SafeGuidelineSubscriberList.Insert(0, now);

		// 60秒以上前を削除
		for (int i = 0; i < s_SafeGuidelineSubscriberList.Count; i++)
		{
			GUIDELINE_ACCESS_FREQUENCY start = s_SafeGuidelineSubscriberList[0];
			// The first entry more than 60 seconds older than the newest marks the cut: it and
			// every later entry are older still, so all are removed in one call.
			if ((start.time - s_SafeGuidelineSubscriberList[i].time) > 60)
			{
				s_SafeGuidelineSubscriberList.RemoveRange(i, s_SafeGuidelineSubscriberList.Count - i);
				break;
			}
		}

		int cnt = 0;
		for (int i = 0; i < s_SafeGuidelineSubscriberList.Count; i++)
		{
			if (s_SafeGuidelineSubscriberList[i].type == type)
			{
				cnt++;
			}

		}
		if (type < 3)
		{
			// 10回/minの制限
			if (cnt > 10)
			{
				switch (type)
				{
				case 1:
					WUNC_LOG("Content posting frequency exceeds 10 times per minute.");
					break;

				case 2:
					WUNC_LOG("Content deletion frequency exceeds 10 times per minute.");
					break;
				}

				// アプリ実装ガイドライン非準拠
				ret = true;
			}
		}
		else
		{
			// 10回/minの制限 , 1回/minの制限
			int limit = 10;
			if (m_Period != false)
			{
				limit = 1;
			}
			// With m_Period set, a second retrieval within 60 seconds already exceeds the limit of
			// 1.
			if (cnt > limit)
			{
				if (3 == type)
				{
					WUNC_LOG("Content retrieval frequency exceeds 10 times per minute.");
				}

				// アプリ実装ガイドライン非準拠
				ret = true;
			}
		}

		return ret;
	}

}
