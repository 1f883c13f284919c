/*
 * Sends ranking requests to WiiUNexPlugin through WUNC_Core's async flow and draws a fetched
 * ranking list as an immediate-mode GUI scoreboard. The requests are: get ranking, get ranking by
 * list, put score, put, get or delete common data, and get category setting. Each public Async
 * method works on the clone of its argument, lets CoreBefore decide whether to go on, and sends
 * the plugin call. It then records the request for the per-minute rate check and returns
 * CoreAfter's state. innerCoreCallback receives each completion. On an INIT or UNIQUEID success it
 * re-enters the same method; otherwise it reads the plugin result and hands it to the caller's
 * delegate. RankingGUI and the GETRANKING completion share m_GetResultProgress and m_Ranking2Info,
 * and Start must run first because it builds the priority-ordered column list the scoreboard draws
 * from.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// ランキング制御クラス
public class WUNA_Ranking2 : WUNC_Core {
	/// <summary>
	/// Default pixel size of the board, used to seed m_Ranking2BoardSize; the error view always
	/// draws at that pixel size.
	/// </summary>
	private const int MENU_WIDTH = 480;
	private const int MENU_HEIGHT = 440;

	/// <summary>
	/// Default column widths in pixels; UID starts with the wider COLUMN_SIZE_L, the others with
	/// COLUMN_SIZE.
	/// </summary>
	private const int COLUMN_SIZE = 128;		//!< 1列サイズ
	private const int COLUMN_SIZE_L = 192;		//!< 1列サイズ

// ランキング取得オブジェクト
#region GetRankingFunction
	public delegate void GetRankingCB(bool ret, ASYNCRESULT asyncResult, WiiUNexPlugin.WUNP_RANKING2INFO rankInfo);
	/// <summary>
	/// In every completion delegate, ret tells whether the request succeeded; any data argument is
	/// a newly constructed object that is only filled from the plugin result when ret is true.
	/// </summary>
	public delegate void GetRankingByListCB(bool ret, ASYNCRESULT asyncResult, WiiUNexPlugin.WUNP_RANKING2INFO rankInfo);
	public delegate void PutScoreCB(bool ret, ASYNCRESULT asyncResult);
	public delegate void PutCommonCB(bool ret, ASYNCRESULT asyncResult);
	public delegate void GetCommonCB(bool ret, ASYNCRESULT asyncResult, WiiUNexPlugin.WUNP_RANKING2COMMONDATA ranking2CommonData);
	public delegate void DeleteCommonCB(bool ret, ASYNCRESULT asyncResult);
	public delegate void GetCategoryCB(bool ret, ASYNCRESULT asyncResult, WiiUNexPlugin.WUNP_RANKING2CATEGORYSETTING categorySetting);

	/// <summary>
	/// GetRanking2Param casts this straight to WiiUNexPlugin.Ranking2Mode, so these numeric values
	/// must line up with the plugin's enum.
	/// </summary>
	public enum Ranking2Mode : byte
	{
		USER_RANKING = 0,
		NEAR_RANKING = 1,
		RANGE_RANKING = 2,
		FRIEND_RANKING = 3
	}
		
	/**
	 * @brief	ランキングリスト取得する引数の構造体
	 */
	public class GETRANKING_ARG : WUNC_Core.CORE_ARG {
		public WiiUNexPlugin.WUNP_RANKING2GETPARAM	param;					//!< ランキングリスト取得パラメータ
		/// <summary>
		/// When true, GetRankingAsync first returns through CoreGetUID; the UNIQUEID branch of
		/// innerCoreCallback then clears this flag, writes GetUid into param.nexUniqueId and sends
		/// the request.
		/// </summary>
		public bool uniqueIdUseCurrentLogin;
		/// <summary>
		/// When true, param.principalId is overwritten with GetPid on every pass through
		/// GetRankingAsync, including the re-entry after the UID step.
		/// </summary>
		public bool principalIdUseCurrentLogin;
		public int	timeOut;												//!< タイムアウト時間
		public GetRankingCB callback;
	}	

	/**
	 * @brief	指定プリンシパルIDのリスト取得する引数の構造体
	 */
	public class GETRANKINGBYLIST_ARG : WUNC_Core.CORE_ARG {
		public WiiUNexPlugin.WUNP_RANKING2GETBYLISTPARAM	param;				//!< ランキングリスト取得パラメータ
		/// <summary>
		/// Passed by ref unchanged to the plugin; GetRankingByListAsync does no login-based
		/// substitution, so the ids are sent exactly as given.
		/// </summary>
		public List<uint> principalIdList = null;
		public int	timeOut;												//!< タイムアウト時間
		public GetRankingByListCB callback;
	}
	/**
	 * @brief	スコア更新する引数の構造体
	 */
	public class PUTSCORE_ARG : WUNC_Core.CORE_ARG {
		/// <summary>
		/// One entry per score to upload; GetPutParamList, GetPutParamListRange or GetPutParam with
		/// a score can fill it.
		/// </summary>
		public List<WiiUNexPlugin.WUNP_RANKING2SCOREDATA> paramList = null;			//!< スコア更新データ
		public bool uniqueIdUseCurrentLogin;
		/// <summary>
		/// Ignored when uniqueIdUseCurrentLogin is true, because the UNIQUEID callback replaces it
		/// with GetUid before the send.
		/// </summary>
		public ulong uniqueId;
		public int timeOut;							//!< タイムアウト時間
		public PutScoreCB callback;
	}

	/**
	 * @brief	共有データ登録する引数の構造体
	 */
	public class PUTCOMMON_ARG : WUNC_Core.CORE_ARG {
		public WiiUNexPlugin.WUNP_RANKING2COMMONDATA	param;					//!< 共有データ
		public bool uniqueIdUseCurrentLogin;
		public ulong uniqueId;
		public int timeOut;												//!< タイムアウト時間
		public PutCommonCB callback;
	}

	/**
	 * @brief	共有データ取得する引数の構造体
	 */
	public class GETCOMMON_ARG : WUNC_Core.CORE_ARG {
		public WiiUNexPlugin.Ranking2GetOptionFlags optionFlags;
		public bool uniqueIdUseCurrentLogin;
		public ulong uniqueId;
		/// <summary>
		/// When true, principalId below is replaced with GetPid before the request is sent.
		/// </summary>
		public bool principalIdUseCurrentLogin;
		public uint principalId;
		public int timeOut;												//!< タイムアウト時間
		public GetCommonCB callback;
	}


	/**
	 * @brief	共有データ削除する引数の構造体
	 */
	public class DELETECOMMON_ARG : WUNC_Core.CORE_ARG {
		public bool uniqueIdUseCurrentLogin;
		public ulong uniqueId;
		public int timeOut;												//!< タイムアウト時間
		public DeleteCommonCB callback;
	}	

	/**
	 * @brief	カテゴリ設定を取得する引数の構造体
	 */
	public class GETCATEGORY_ARG : WUNC_Core.CORE_ARG {
		/// <summary>
		/// Category number sent as is; GetCategorySettingAsync has no login substitution step.
		/// </summary>
		public uint category;												//!< カテゴリ
		public int timeOut;												//!< タイムアウト時間
		public GetCategoryCB callback;
	}
	
	/// <summary>
	/// Fetch state used by RankingGUI: it moves NONE to NOW when it starts a request, and the
	/// GETRANKING completion sets ERROR, then SUCCESS when ret is true.
	/// </summary>
	private enum GETRANKING2_PROGRESS {
		NONE = 0,			// 未処理
		NOW,				// 取得中
		SUCCESS,			// 正常
		ERROR,				// ソフト異常
		INVALID,			// 無効
	}
	/// <summary>
	/// Set by every GETRANKING completion, even one started by a direct GetRankingAsync call, so
	/// such a call can make RankingGUI display without fetching.
	/// </summary>
	private GETRANKING2_PROGRESS m_GetResultProgress = GETRANKING2_PROGRESS.NONE;	//!< ランキング取得処理のステータス確認用

#endregion

// ランキング表示GUI
#region GUI

	public enum GUIINDEX {
		/// <summary>
		/// Bit flags combined with | into m_GuiIndex; Start tests each bit to set a column's disp
		/// flag. They differ from GUIINDEX_NUM, whose sequential values only identify the column
		/// type in the draw switch.
		/// </summary>
		PID = 1,
		UID = 1 << 1,
		RANK = 1 << 2,
		SCORE = 1 << 3,
		MISC = 1 << 4,
		COMMON = 1 << 5,
	}

	/// <summary>
	/// Identifies which field of a rank entry a column shows; InrRankingGUI switches on it per
	/// cell.
	/// </summary>
	private enum GUIINDEX_NUM {
		RANK,				//!< Rank
		PID,				//!< PlayerID
		UID,				//!< UniqueID
		SCORE,				//!< Score
		MISC,				//!< Misc
		COMMON,				//!< CommonData
		MAX,
	}

	/// <summary>
	/// PIXEL takes m_Ranking2BoardSize directly; PERCENTAGE scales the cached screen size by
	/// m_Ranking2BoardPercentage.
	/// </summary>
	public enum GUISIZE_TYPE {
		PIXEL,				//!< ピクセル指定
		PERCENTAGE,				//!< %指定
	}
	/// <summary>
	/// ALIGN derives the position from the alignment enums and margins; INPUT uses
	/// m_Ranking2BoardPosition as given.
	/// </summary>
	public enum GUIPOSITION_TYPE {
		ALIGN,				//!< 揃え指定
		INPUT,				//!< 座標指定
	}
	public enum GUIPOSITION_ALIGN_V {
		TOP,
		CENTER,
		BOTTOM,
	}
	public enum GUIPOSITION_ALIGN_H {
		LEFT,
		CENTER,
		RIGHT,
	}

	/// <summary>
	/// Per-column settings built in Start; a smaller priority puts the column further left.
	/// </summary>
	private struct COLUMN_ARG {
		public GUIINDEX_NUM indexType;
		public int priority;
		public int param;
		public int size;
		public string title;
		public bool disp;
	}
	/// <summary>
	/// Kept in ascending priority order by CreateColumn; InrRankingGUI draws columns left to right
	/// in this list's order.
	/// </summary>
	private List<COLUMN_ARG> m_ColumnList = new List<COLUMN_ARG>();

#endregion


#region CoreVariableandConstant //WUNC_Coreから参照している変数、定数
    // メンバ変数定義
	private WiiUNexPlugin.WUNP_RANKING2INFO m_Ranking2Info = new WiiUNexPlugin.WUNP_RANKING2INFO();
	/// <summary>
	/// Kept across frames so the scroll view stays where the user left it.
	/// </summary>
	private Vector2 m_ScrollBarPosition;
	/// <summary>
	/// Screen size cached during Repaint events only; both stay 0 until the first Repaint.
	/// </summary>
	private float m_ScreenWidth;
	private float m_ScreenHeight;

	public bool	 	m_GetParamFold;				// GET引数枠
	/// <summary>
	/// The get fields below are text parsed by GetRanking2Param, which falls back to defaults on
	/// unparsable input.
	/// </summary>
	public string	m_GetCategory = "1";	  		// ランキングID
	public string	m_GetBegin = "0";	  			// 取得開始位置
	public string	m_GetLength = "10";	  		// 取得数
	public WiiUNexPlugin.Ranking2GetOptionFlags	m_GetOptionFlag;	// オプションフラグ
	public WiiUNexPlugin.Ranking2SortFlags		m_GetSortFlag;	// ソートフラグ
	public Ranking2Mode m_GetMode;	//!< 取得モード
	/// <summary>
	/// Narrowed to byte when copied into seasonsToGoBack.
	/// </summary>
	public int m_GetPeriod;	//!< 周期

	public bool m_UpParamFold;
	/// <summary>
	/// Text fields parsed by both GetPutParam overloads; unparsable text becomes 0.
	/// </summary>
	public string	m_UpCategory = "1";	  		// ランキングID
	public string	m_UpMisc = "0";	  			// ミスクデータ

	public bool m_GuiFold;   

	public bool	 	m_Ranking2ListObject;		// ランキングデータ表示枠
	public int		m_Ranking2ListObjectCount;	// ランキングデータ表示個数
	/// <summary>
	/// The margins are added to the position for TOP/LEFT and CENTER, and subtracted from the far
	/// edge for BOTTOM/RIGHT.
	/// </summary>
	public int		m_GuiPosMargin_v;		// GUI座標の端からのマージン
	public int		m_GuiPosMargin_h;		// GUI座標の端からのマージン
	public string	m_CommonUserName = string.Empty;// 共通ユーザー名

	/// <summary>
	/// Column priorities are read only in Start, so later changes take effect only when the list is
	/// rebuilt.
	/// </summary>
	public int	m_ColumnPidPriority = 0;		// カラムのプリオリティ
	public int	m_ColumnUidPriority = 1;		// カラムのプリオリティ
	public int	m_ColumnScorePriority = 2;		// カラムのプリオリティ
	public int	m_ColumnRankPriority = 3;		// カラムのプリオリティ
	public int	m_ColumnMiscPriority = 4;		// カラムのプリオリティ
	public int	m_ColumnCommonPriority = 5;		// カラムのプリオリティ

	public string	m_ScoreboardTitle = "title";// テキストボックス
	/// <summary>
	/// The content area starts this many pixels below the board's top and is this much shorter,
	/// leaving the board box's title visible.
	/// </summary>
	public int	m_TitleHeight = 24;				// タイトルの高さ
	/// <summary>
	/// By default only the PID, Rank and Score columns are visible.
	/// </summary>
	public GUIINDEX m_GuiIndex = GUIINDEX.PID | GUIINDEX.RANK | GUIINDEX.SCORE;	//!< 表示する項目
	public GUIPOSITION_TYPE m_GuiPosType = GUIPOSITION_TYPE.INPUT;	//!< 表示位置の指定方法
	public GUIPOSITION_ALIGN_V m_GuiPosAlign_v = GUIPOSITION_ALIGN_V.CENTER;	//!< 縦方向の揃え
	public GUIPOSITION_ALIGN_H m_GuiPosAlign_h = GUIPOSITION_ALIGN_H.CENTER;	//!< 横方向の揃え
	public GUISIZE_TYPE m_GuiSizeType = GUISIZE_TYPE.PIXEL;	//!< サイズの指定方法
	public Vector2 m_Ranking2BoardPosition = new Vector2(0, 0);	//!< ランキング表示GUI位置
	public Vector2 m_Ranking2BoardSize = new Vector2(MENU_WIDTH, MENU_HEIGHT);			//!< ランキング表示GUIサイズ(Pixel指定)
	public Vector2 m_Ranking2BoardPercentage = new Vector2(100.0f, 100.0f);				//!< ランキング表示GUIサイズ(%指定)

	/// <summary>
	/// Widths and titles are copied into m_ColumnList in Start.
	/// </summary>
	public int	m_ColumnPid = COLUMN_SIZE;					//!< 1列サイズ
	public string	m_ColumnPidTitle = "PID";				//!< 1列見出し
	public int	m_ColumnUid = COLUMN_SIZE_L;				//!< 1列サイズ
	public string	m_ColumnUidTitle = "UID";				//!< 1列
	public int	m_ColumnScore = COLUMN_SIZE;				//!< 1列サイズ
	public string	m_ColumnScoreTitle = "Score";			//!< 1列
	public int	m_ColumnRank = COLUMN_SIZE;					//!< 1列
	public string	m_ColumnRankTitle = "Rank";				//!< 1列
	public int	m_ColumnMisc = COLUMN_SIZE;					//!< 1列
	public string	m_ColumnMiscTitle = "Misc";				//!< 1列
	public int	m_ColumnCommon = COLUMN_SIZE;				//!< 1列
	public string	m_ColumnCommonTitle = "Common";			//!< 1列
	public GUISkin m_GuiSkin = null;//!< GUIテクスチャ

	public string	m_CommonText = string.Empty;			//!< 1単語
#endregion //WUNC_Coreから参照している変数、定数


    /// <summary>
    /// Resetting here makes the first RankingGUI call start a fetch.
    /// </summary>
    public override void Awake()
	{
		base.Awake();
		m_GetResultProgress = GETRANKING2_PROGRESS.NONE;
	}

	/// <summary>
	/// Builds m_ColumnList from the column fields; it must run before any scoreboard is drawn.
	/// </summary>
	public override void Start()
	{
		base.Start();

		// Clearing first keeps a repeated Start from adding duplicate columns.
		m_ColumnList.Clear();
		var column = new COLUMN_ARG();

		column.indexType = GUIINDEX_NUM.RANK;								// 表示インデックスタイプ
		column.priority = m_ColumnRankPriority;							// 順序
		column.size = m_ColumnRank;											// 横サイズ
		column.title = m_ColumnRankTitle;									// 見出し文章
		column.disp = false;												// 表示フラグ
		if ((m_GuiIndex & GUIINDEX.RANK) > 0) {
			column.disp = true;
		}
		// The list is empty at this point, so a plain Add is equivalent to a sorted insert for the
		// first column.
		m_ColumnList.Add(column);

		column = new COLUMN_ARG();
		column.indexType = GUIINDEX_NUM.PID;								// 表示インデックスタイプ
		column.priority = m_ColumnPidPriority;							// 順序
		column.size = m_ColumnPid;											// 横サイズ
		column.title = m_ColumnPidTitle;									// 見出し文章
		column.disp = false;												// 表示フラグ
		if ((m_GuiIndex & GUIINDEX.PID) > 0) {
			column.disp = true;
		}
		// With default priorities the list goes: Rank(3), then PID(0) in front of it, UID(1)
		// before Rank, Score(2) before Rank, then Misc(4) and Common(5) appended, giving PID, UID,
		// Score, Rank, Misc, Common.
		CreateColumn(ref column);

		column = new COLUMN_ARG();
		column.indexType = GUIINDEX_NUM.UID;								// 表示インデックスタイプ
		column.priority = m_ColumnUidPriority;							// 順序
		column.size = m_ColumnUid;											// 横サイズ
		column.title = m_ColumnUidTitle;									// 見出し文章
		column.disp = false;												// 表示フラグ
		if ((m_GuiIndex & GUIINDEX.UID) > 0) {
			column.disp = true;
		}
		CreateColumn(ref column);

		column = new COLUMN_ARG();
		column.indexType = GUIINDEX_NUM.SCORE;								// 表示インデックスタイプ
		column.priority = m_ColumnScorePriority;							// 順序
		column.size = m_ColumnScore;											// 横サイズ
		column.title = m_ColumnScoreTitle;									// 見出し文章
		column.disp = false;												// 表示フラグ
		if ((m_GuiIndex & GUIINDEX.SCORE) > 0) {
			column.disp = true;
		}
		CreateColumn(ref column);

		column = new COLUMN_ARG();
		column.indexType = GUIINDEX_NUM.MISC;								// 表示インデックスタイプ
		column.priority = m_ColumnMiscPriority;							// 順序
		column.size = m_ColumnMisc;											// 横サイズ
		column.title = m_ColumnMiscTitle;									// 見出し文章
		column.disp = false;												// 表示フラグ
		if ((m_GuiIndex & GUIINDEX.MISC) > 0) {
			column.disp = true;
		}
		CreateColumn(ref column);

		column = new COLUMN_ARG();
		column.indexType = GUIINDEX_NUM.COMMON;								// 表示インデックスタイプ
		column.priority = m_ColumnCommonPriority;							// 順序
		column.size = m_ColumnCommon;											// 横サイズ
		column.title = m_ColumnCommonTitle;									// 見出し文章
		column.disp = false;												// 表示フラグ
		if ((m_GuiIndex & GUIINDEX.COMMON) > 0) {
			column.disp = true;
		}
		CreateColumn(ref column);
	}

	/**
	 * @brief	カラムリスト作成
	 */
	private void CreateColumn(ref COLUMN_ARG columnArg)
	{
		// Inserts before the first entry with a strictly greater priority, else appends; ties land
		// after existing equal entries, so equal priorities keep Start's call order.
		var next = false;
		for (var i = 0; i < m_ColumnList.Count; i++) {
			if (m_ColumnList[i].priority > columnArg.priority) {
				m_ColumnList.Insert(i, columnArg);
				next = true;
				break;
			}
		}
		if (!next) {
			m_ColumnList.Add(columnArg);
		}
	}

    /// <summary>
    /// アプリケーション終了時に行われる処理を書く
    /// </summary>
    public override void OnApplicationQuit()
    {
        base.OnApplicationQuit();
    }

    /// <summary>
    /// 毎フレーム呼ばれる
    /// 非同期処理コールバックチェック
    /// 初期ロード処理を行う
    /// </summary>
    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// 内部ロジックの終わり
    /// メインスレッドメソッド呼ばれタスク更新処理を行う
    /// </summary>
    public override void LateUpdate()
    {
        // 基底クラスの処理を呼ぶ
        base.LateUpdate();
    }

	/**
	 * @brief		ランキングリストを取得
	 * @return		処理結果
	 * @exception	なし
	 * @details		ランキングリストを取得する。
	 */
	public ASYNCSTATE GetRankingAsync(GETRANKING_ARG arg)
	{
		// Everything below reads and rewrites innerarg, the value returned by Clone; it is what
		// CoreBefore, CoreGetUID and CoreAfter receive.
		var innerarg = arg.Clone<GETRANKING_ARG>();

		// Any state other than INVALID ends the call here and is returned to the caller; INVALID
		// means the request may go ahead.
		ASYNCSTATE state = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETRANKING, innerarg);
		if (state != ASYNCSTATE.INVALID) {
			return state;
		}

		// パラメータを更新する
		if(innerarg.principalIdUseCurrentLogin == true) {
			innerarg.param.principalId = GetPid();
		}

		// 引数が指定されている場合
		if(innerarg.uniqueIdUseCurrentLogin == true) {
			// Returns at once; the request is sent later, when innerCoreCallback's UNIQUEID branch
			// calls back in with the flag cleared.
			return CoreGetUID(innerarg);
		}

		// 非同期コールを行う
		bool retAsync = WiiUNexPlugin.Ranking2_GetRankingAsync(ref innerarg.asyncId, ref innerarg.param, innerarg.timeOut);

		// ガイドラインチェック
		if (retAsync == true) {
			// Rate check type 5, recorded only when the plugin accepted the call;
			// GetRankingByListAsync records the same type, so both share the 20-per-minute count.
			// The result only drives a log line.
			GuidelineSafeRanking2(5);
		}

		// CoreAfter gets the plugin's return value and decides the state handed back to the
		// caller.
		return CoreAfter(retAsync, innerarg);

	}

	/**
	 * @brief		ランキング情報を取得
	 * @return		処理結果
	 * @exception	なし
	 * @details		ランキング情報を取得する。
	 */
	public ASYNCSTATE GetRankingByListAsync(GETRANKINGBYLIST_ARG arg)
	{
		var innerarg = arg.Clone<GETRANKINGBYLIST_ARG>();

		// Follows GetRankingAsync's flow but without the principal id or unique id substitution
		// steps.
		ASYNCSTATE state = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETRANKINGBYLISTPARAM, innerarg);
		if (state != ASYNCSTATE.INVALID) {
			return state;
		}

		// 非同期コールを行う
		bool retAsync = WiiUNexPlugin.Ranking2_GetRankingByListAsync(ref innerarg.asyncId, ref innerarg.param, ref innerarg.principalIdList, innerarg.timeOut);

		// ガイドラインチェック
		if (retAsync == true) {
			GuidelineSafeRanking2(5);
		}

		return CoreAfter(retAsync, innerarg);

	}

	/**
	 * @brief		スコアを登録
	 * @return		処理結果
	 * @exception	なし
	 * @details		スコアを登録する。
	 */
	public ASYNCSTATE PutScoreAsync(PUTSCORE_ARG arg)
	{
		var innerarg = arg.Clone<PUTSCORE_ARG>();

		// Same flow as GetRankingAsync, except that the unique id is sent as a separate argument
		// rather than inside param.
		ASYNCSTATE state = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_PUTSCORE, innerarg);
		if (state != ASYNCSTATE.INVALID) {
			return state;
		}

		if(innerarg.uniqueIdUseCurrentLogin == true) {
			return CoreGetUID(innerarg);
		}

		// 非同期コールを行う
		bool retAsync = WiiUNexPlugin.Ranking2_PutScoreAsync(ref innerarg.asyncId, ref innerarg.paramList, innerarg.uniqueId, innerarg.timeOut);

		// ガイドラインチェック
		if (retAsync == true) {
			// Type 1: score uploads, limited to 10 per minute.
			GuidelineSafeRanking2(1);
		}

		return CoreAfter(retAsync, innerarg);
	}

	/**
	 * @brief		共有データ登録
	 * @return		処理結果
	 * @exception	なし
	 * @details		共有データを登録する。
	 */
	public ASYNCSTATE PutCommonAsync(PUTCOMMON_ARG arg)
	{
		var innerarg = arg.Clone<PUTCOMMON_ARG>();

		ASYNCSTATE state = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_PUTCOMMONDATA, innerarg);
		if (state != ASYNCSTATE.INVALID) {
			return state;
		}

		if(innerarg.uniqueIdUseCurrentLogin == true) {
			return CoreGetUID(innerarg);
		}

		// 非同期コールを行う
		bool retAsync = WiiUNexPlugin.Ranking2_PutCommonDataAsync(ref innerarg.asyncId, ref innerarg.param, innerarg.uniqueId, innerarg.timeOut);

		// ガイドラインチェック
		if (retAsync == true) {
			// Type 3: common data uploads, limited to 10 per minute.
			GuidelineSafeRanking2(3);
		}

		return CoreAfter(retAsync, innerarg);
	}

	/**
	 * @brief		共有データ取得
	 * @return		処理結果
	 * @exception	なし
	 * @details		共有データを取得する。
	 */
	public ASYNCSTATE GetCommonAsync(GETCOMMON_ARG arg)
	{
		var innerarg = arg.Clone<GETCOMMON_ARG>();

		ASYNCSTATE state = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETCOMMONDATA, innerarg);
		if (state != ASYNCSTATE.INVALID) {
			return state;
		}

		// The principal id is replaced before the UID step, so it is refreshed again on re-entry.
		if(innerarg.principalIdUseCurrentLogin == true) {
			innerarg.principalId = GetPid();
		}

		if(innerarg.uniqueIdUseCurrentLogin == true) {
			return CoreGetUID(innerarg);
		}

		// 非同期コールを行う
		bool retAsync = WiiUNexPlugin.Ranking2_GetCommonDataAsync(ref innerarg.asyncId, innerarg.optionFlags, innerarg.principalId, innerarg.uniqueId, innerarg.timeOut);

		// ガイドラインチェック
		if (retAsync == true) {
			// Type 2: common data retrievals, limited to 10 per minute.
			GuidelineSafeRanking2(2);
		}

		return CoreAfter(retAsync, innerarg);

	}

	/**
	 * @brief		共有データ削除
	 * @return		処理結果
	 * @exception	なし
	 * @details		共有データを削除する。
	 */
	public ASYNCSTATE DeleteCommonAsync(DELETECOMMON_ARG arg)
	{
		var innerarg = arg.Clone<DELETECOMMON_ARG>();

		ASYNCSTATE state = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_DELETECOMMONDATA, innerarg);
		if (state != ASYNCSTATE.INVALID) {
			return state;
		}

		if(innerarg.uniqueIdUseCurrentLogin == true) {
			return CoreGetUID(innerarg);
		}

		// 非同期コールを行う
		bool retAsync = WiiUNexPlugin.Ranking2_DeleteCommonDataAsync(ref innerarg.asyncId, innerarg.uniqueId, innerarg.timeOut);

		// ガイドラインチェック
		if (retAsync == true) {
			// Type 4: common data deletions, limited to 10 per minute.
			GuidelineSafeRanking2(4);
		}

		return CoreAfter(retAsync, innerarg);
	}

	/**
	 * @brief		カテゴリ設定取得
	 * @return		処理結果
	 * @exception	なし
	 * @details		カテゴリ設定を取得する。
	 */
	public ASYNCSTATE GetCategorySettingAsync(GETCATEGORY_ARG arg)
	{
		var innerarg = arg.Clone<GETCATEGORY_ARG>();

		ASYNCSTATE state = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETCATEGORYSETTING, innerarg);
		if (state != ASYNCSTATE.INVALID) {
			return state;
		}

		// 非同期コールを行う
		bool retAsync = WiiUNexPlugin.Ranking2_GetCategorySettingAsync(ref innerarg.asyncId, innerarg.category, innerarg.timeOut);

		// ガイドラインチェック
		if (retAsync == true) {
			// Type 6: category setting retrievals, limited to 20 per minute.
			GuidelineSafeRanking2(6);
		}

		return CoreAfter(retAsync, innerarg);

	}

	// ランキングパラメータ作成
	public void GetRanking2Param(ref WiiUNexPlugin.WUNP_RANKING2GETPARAM pGetParam)
	{
		// Builds a get request from the text fields: category "abc" becomes 0, and begin "abc"
		// becomes offset 0.
		uint categoryUint;
		if(uint.TryParse(m_GetCategory, out categoryUint) == false) {
			categoryUint = 0;			
		}
		pGetParam.category = categoryUint;

		uint beginUint;
		if(uint.TryParse(m_GetBegin, out beginUint) == false) {
			beginUint = 0;			
		}
		pGetParam.offset = beginUint;

		byte lengthUint8;
		// Length must fit a byte, so "300" or "-1" fail and become 1, while "0" parses and is sent
		// as 0.
		if(byte.TryParse(m_GetLength, out lengthUint8) == false) {
			lengthUint8 = 1;			
		}
		pGetParam.length = lengthUint8;
		pGetParam.optionFlags = m_GetOptionFlag;
		pGetParam.sortFlags = m_GetSortFlag;

		// Numeric cast between the local and plugin mode enums.
		pGetParam.mode = (WiiUNexPlugin.Ranking2Mode)m_GetMode;
		// The int is narrowed to byte; in an unchecked context 257 becomes 1.
		pGetParam.seasonsToGoBack = (byte)m_GetPeriod;

	}

	// ランキングアップロードパラメータ作成
	public void GetPutParam(ref WiiUNexPlugin.WUNP_RANKING2SCOREDATA pPutParam)
	{
		// Sets only category and misc; score and any other fields keep whatever the caller's
		// struct held.
		uint categoryUint;
		if(uint.TryParse(m_UpCategory, out categoryUint) == false) {
			categoryUint = 0;			
		}
		pPutParam.category = categoryUint;

		ulong miscUlong;
		if(ulong.TryParse(m_UpMisc, out miscUlong) == false) {
			miscUlong = 0;			
		}
		pPutParam.misc = miscUlong;
	}

	// ランキングアップロードパラメータ作成
	public void GetPutParam(ref List<WiiUNexPlugin.WUNP_RANKING2SCOREDATA> pPutParamList, uint score)
	{
        // Appends one entry built from this object's fields plus the given score; the list is not
        // cleared, so repeated calls accumulate.
        WiiUNexPlugin.WUNP_RANKING2SCOREDATA paramData = new WiiUNexPlugin.WUNP_RANKING2SCOREDATA();

		// カテゴリ
		uint categoryUint;
		if(uint.TryParse(m_UpCategory, out categoryUint) == false) {
			categoryUint = 0;			
		}
		paramData.category = categoryUint;

		// 共通データ
		ulong miscUlong;
		if(ulong.TryParse(m_UpMisc, out miscUlong) == false) {
			miscUlong = 0;			
		}
		paramData.misc = miscUlong;

		// スコア
		paramData.score = score;

		pPutParamList.Add(paramData);
	}

	// ランキングアップロードパラメータリスト
	public bool GetPutParamList(ref List<WiiUNexPlugin.WUNP_RANKING2SCOREDATA> pPutParamList)
	{
		// pPutParamListがnullの場合,falseを返す
		if (pPutParamList == null) {
			// A null list yields false with nothing written.
			WUNC_Core.WUNC_LOG ("WUNA_Ranking2:: pPutParamList = null");
			return false;
		}

		// Only direct children are scanned, in sibling order; grandchildren and this object itself
		// are not included.
		List<WUNA_Ranking2> ranking2List = new List<WUNA_Ranking2> ();

		// 子オブジェクトからGetPutParam(WUNP_RANKING2SCOREDATA型)を呼び出し、pPutParamListに保存する。
		for (var i = 0; i < transform.childCount; i++) {

			// 子オブジェクトのコンポーネントを取得する
			GameObject tObject = transform.GetChild (i).gameObject;
			WUNA_Ranking2 aRanking2 = tObject.GetComponent<WUNA_Ranking2> ();

			// 子オブジェクトにWUNA_Ranking2コンポーネントが存在しない場合、何もしない
			if (aRanking2 != null) {
				ranking2List.Add (aRanking2);
			}
		}
			
		// 子オブジェクトにWUNA_Ranking2コンポーネントが存在しない場合、falseを返す
		if (ranking2List.Count == 0) {
			// On this false return the output list is left as it was.
			WUNC_Core.WUNC_LOG ("WUNA_Ranking2:: Child Object Count = 0");
			return false;
		}

        uint scoreCount = (uint)ranking2List.Count;

        // The list is replaced with one entry per child; GetPutParam does not set score, so each
        // entry's score is left as constructed.
        pPutParamList.Clear();
        for (uint i = 0; i < scoreCount; i++)
        {
            WiiUNexPlugin.WUNP_RANKING2SCOREDATA paramData = new WiiUNexPlugin.WUNP_RANKING2SCOREDATA();
            ranking2List[(int)i].GetPutParam(ref paramData);

            pPutParamList.Add(paramData);
        }

		return true;
	}


	/// <summary>
	/// Copies children offset up to end exclusive; with 5 children, offset 1 and end 3 yield the
	/// entries of children 1 and 2, and the defaults yield only the first child.
	/// </summary>
	public bool GetPutParamListRange(ref List<WiiUNexPlugin.WUNP_RANKING2SCOREDATA> pPutParamList, uint offset = 0, uint end = 1)
	{
		// pPutParamListがnullの場合,falseを返す
		if (pPutParamList == null) {
			WUNC_Core.WUNC_LOG ("WUNA_Ranking2:: pPutParamList = null");
			return false;
		}

		List<WUNA_Ranking2> ranking2List = new List<WUNA_Ranking2> ();

		// 子オブジェクトからGetPutParam(WUNP_RANKING2SCOREDATA型)を呼び出し、pPutParamListに保存する。
		for (var i = 0; i < transform.childCount; i++) {

			// 子オブジェクトのコンポーネントを取得する
			GameObject tObject = transform.GetChild (i).gameObject;
			WUNA_Ranking2 aRanking2 = tObject.GetComponent<WUNA_Ranking2> ();

			// 子オブジェクトにWUNA_Ranking2コンポーネントが存在しない場合、何もしない
			if (aRanking2 != null) {
				ranking2List.Add (aRanking2);
			}
		}

		// 子オブジェクトにWUNA_Ranking2コンポーネントが存在しない場合、falseを返す
		if (ranking2List.Count == 0) {
			WUNC_Core.WUNC_LOG ("WUNA_Ranking2:: Child Object Count = 0");
			return false;
		}

		// An empty or reversed range is rejected, e.g. offset 2 with end 2.
		if (offset >= end) {
			WUNC_Core.WUNC_LOG ("WUNA_Ranking2:: offset >= end");
			return false;
		}

		// 子オブジェクト数がoffset以下の場合
		if (ranking2List.Count <= offset) {
			WUNC_Core.WUNC_LOG ("WUNA_Ranking2:: Child Object Count <= offset");
			return false;
		}

		// 子オブジェクト数がend未満の場合
		if (ranking2List.Count < end) {
			WUNC_Core.WUNC_LOG ("WUNA_Ranking2:: Child Object Count < end");
			return false;
		}


		// The list is cleared only after every check passes, so any false return leaves it
		// untouched.
		pPutParamList.Clear();
		for (uint i = offset; i < end; i++)
		{
			WiiUNexPlugin.WUNP_RANKING2SCOREDATA paramData = new WiiUNexPlugin.WUNP_RANKING2SCOREDATA();
			ranking2List[(int)i].GetPutParam(ref paramData);

			pPutParamList.Add(paramData);
		}

		return true;
	}


	// ユーザー名取得
	public void GetCommonUserName(ref string userName)
	{
		userName = m_CommonUserName;
	}
	// ユーザー名取得
	public string GetCommonUserName()
	{
		return m_CommonUserName;
	}

	/// <summary>
	/// Draws with GUILayout, so callers must call it from OnGUI every frame; the return value
	/// reports the fetch stage.
	/// </summary>
	public ASYNCSTATE RankingGUI(GETRANKING_ARG getArg)
	{
		// ランキング取得処理
		if (m_GetResultProgress == GETRANKING2_PROGRESS.NONE)
		{
			// NOW is set before the request, so later frames do not send again; it stays NOW until
			// a GETRANKING completion arrives.
			m_GetResultProgress = GETRANKING2_PROGRESS.NOW;
			return GetRankingAsync(getArg);
		}
		else if (m_GetResultProgress == GETRANKING2_PROGRESS.NOW)
		{
			return ASYNCSTATE.RANKING2_GUI_RUNNING;
		}
		else if (m_GetResultProgress == GETRANKING2_PROGRESS.ERROR)
		{
			// ERROR draws the fixed error board each frame until ResetGUI.
			InrRankingGUIError(m_Ranking2Info);
			return ASYNCSTATE.RANKING2_GUI_ERROR;
		}
		else if (m_GetResultProgress == GETRANKING2_PROGRESS.SUCCESS)
		{
			// Draws the ranking stored by the last successful GETRANKING completion.
			InrRankingGUI(m_Ranking2Info);

			return ASYNCSTATE.RANKING2_GUI_DISPLAY;
		}

		return ASYNCSTATE.INVALID;
	}

	/// <summary>
	/// Draws the given info directly, without reading or changing m_GetResultProgress.
	/// </summary>
	public void RankingGUI(WiiUNexPlugin.WUNP_RANKING2INFO ranking2Info)
	{
		InrRankingGUI(ranking2Info);
	}

	/** 
	 * @brief	ランキング情報提示
	 * @return		なし
	 * @exception	例外
	 * @details		GUIにてランキン情報を提示する
	 */
	private void InrRankingGUI(WiiUNexPlugin.WUNP_RANKING2INFO ranking2Info)
	{
		// GUIスキン変更
		if (m_GuiSkin != null) {
			// The skin is assigned to GUI.skin and is not restored afterwards.
			GUI.skin = m_GuiSkin;
		}

		// 画面サイズを取得する
		if(Event.current.type == EventType.Repaint) {
			// Layout passes use the size cached by the previous Repaint.
			m_ScreenWidth = Screen.width;
			m_ScreenHeight = Screen.height;
		}

		var BoardSize = new Rect();
		var TitleSize = new Rect();

		var x = 0.0f;
		var y = 0.0f;
		var w = 0.0f;
		var h = 0.0f;

		// GUIのサイズ指定を取得する
		if (m_GuiSizeType == GUISIZE_TYPE.PIXEL) {
			w = m_Ranking2BoardSize.x;
			h = m_Ranking2BoardSize.y;
		}
		else if(m_GuiSizeType == GUISIZE_TYPE.PERCENTAGE) {
			// For example, a 1280x720 screen with percentages (50, 50) gives a 640x360 board.
			w = m_ScreenWidth  * (m_Ranking2BoardPercentage.x / 100f);
			h = m_ScreenHeight * (m_Ranking2BoardPercentage.y / 100f);
		}

		// GUIの表示位置指定を取得する
		if (m_GuiPosType == GUIPOSITION_TYPE.ALIGN) {
			// GUIの表示位置指定(Vertical)を取得する
			if (m_GuiPosAlign_v == GUIPOSITION_ALIGN_V.TOP) {
				y = m_GuiPosMargin_v;
			}
			else if (m_GuiPosAlign_v == GUIPOSITION_ALIGN_V.CENTER) {
				// With screen height 720, h 360 and margin 10, y is 360 - 180 + 10 = 190; the
				// margin shifts a centred board down.
				y = (m_ScreenHeight / 2f) - (h / 2f) + m_GuiPosMargin_v;
			}
			else if (m_GuiPosAlign_v == GUIPOSITION_ALIGN_V.BOTTOM) {
				// With the same numbers, y is 720 - 360 - 10 = 350, so the margin lifts the board
				// off the bottom edge.
				y = m_ScreenHeight - h - m_GuiPosMargin_v;
			}

			// GUIの表示位置指定(Horizontal)を取得する
			if (m_GuiPosAlign_h == GUIPOSITION_ALIGN_H.LEFT) {
				x = m_GuiPosMargin_h;
			}
			else if (m_GuiPosAlign_h == GUIPOSITION_ALIGN_H.CENTER) {
				x = (m_ScreenWidth / 2f) - (w / 2f) + m_GuiPosMargin_h;
			}
			else if (m_GuiPosAlign_h == GUIPOSITION_ALIGN_H.RIGHT) {
				x = m_ScreenWidth - w - m_GuiPosMargin_h;
			}
		}
		else {
			x = m_Ranking2BoardPosition.x;
			y = m_Ranking2BoardPosition.y;
		}
			
		// The full board box shows m_ScoreboardTitle; the content area is then laid over it
		// starting m_TitleHeight lower.
		BoardSize = new Rect (x, y, w, h);
		TitleSize = new Rect (x, y + m_TitleHeight, w, h - m_TitleHeight);

		// GUI表示
		GUILayout.BeginArea (BoardSize);
			// スコアボードサイズ
			GUILayout.Box (m_ScoreboardTitle, GUILayout.Width (w), GUILayout.Height(h));
		GUILayout.EndArea();

		GUILayout.BeginArea (TitleSize);
			// ランキング情報出力
		if (ranking2Info.ranking2RankData.Count > 0) {

				// The scroll view fills the content area; wider or taller columns scroll inside
				// it.
				m_ScrollBarPosition = GUILayout.BeginScrollView(m_ScrollBarPosition, GUILayout.Width(w), GUILayout.Height(h - m_TitleHeight));

				// Columns sit side by side in one horizontal row, each a vertical box of a title
				// and one label per rank entry.
				GUILayout.BeginHorizontal ("box");

				// プライオリティの順番に表示
				for (var i = 0; i < m_ColumnList.Count; i++) {

					var column = m_ColumnList [i];
					// Columns whose GUIINDEX bit was off at Start are skipped entirely.
					if (column.disp == true) {
						GUILayout.BeginVertical ("box", GUILayout.Width((float)m_ColumnList[i].size));

							var titleColumn = m_ColumnList [i];
							GUILayout.Label (titleColumn.title);

							for (var k = 0; k < ranking2Info.ranking2RankData.Count; k++) {	// ランキングデータ
								var paramString = string.Empty;
								var dispColumn = m_ColumnList [i];

								// Maps the column type to the entry's field; COMMON shows the user
								// name from the entry's common data.
								switch (dispColumn.indexType) {
								case (GUIINDEX_NUM.RANK):
									paramString += string.Empty + ranking2Info.ranking2RankData [k].rank;
									break;
								case (GUIINDEX_NUM.PID):
									paramString += string.Empty + ranking2Info.ranking2RankData [k].principalId;
									break;
								case (GUIINDEX_NUM.UID):
									paramString += string.Empty + ranking2Info.ranking2RankData [k].nexUniqueId;
									break;
								case (GUIINDEX_NUM.SCORE):
									paramString += string.Empty + ranking2Info.ranking2RankData [k].score;
									break;
								case (GUIINDEX_NUM.MISC):
									paramString += string.Empty + ranking2Info.ranking2RankData [k].misc;
									break;
								case (GUIINDEX_NUM.COMMON):
									paramString += string.Empty + ranking2Info.ranking2RankData [k].ranking2CommonData.userName;
									break;
								}

								GUILayout.Label (paramString);
							}

						GUILayout.EndVertical ();
					}
				}
				GUILayout.EndHorizontal ();

				GUILayout.EndScrollView ();
		}
		else {
			// Shown when the fetch succeeded but returned no rank entries.
			GUILayout.BeginVertical ("box");
			GUILayout.Label ("None Ranking Result");
			GUILayout.EndVertical ();
		}

		GUILayout.EndArea();
	}

	/**
	 * @brief	ランキング取得エラー提示
	 * @return		なし
	 * @exception	例外
	 * @details		GUIにてランキング取得エラーを提示する
	 */
	private void InrRankingGUIError(WiiUNexPlugin.WUNP_RANKING2INFO ranking2Info)
	{
		// GUIスキン変更
		if (m_GuiSkin != null) {
			GUI.skin = m_GuiSkin;
		}
		// The error view ignores size type and alignment and always uses the pixel position and
		// size fields.
		var BoardSize = new Rect(m_Ranking2BoardPosition.x, m_Ranking2BoardPosition.y, m_Ranking2BoardSize.x, m_Ranking2BoardSize.y);
		var TitleSize = new Rect(m_Ranking2BoardPosition.x, m_Ranking2BoardPosition.y + m_TitleHeight, m_Ranking2BoardSize.x, m_Ranking2BoardSize.y - m_TitleHeight);

		// GUI表示
		GUILayout.BeginArea (BoardSize);
			// スコアボードサイズ
			GUILayout.Box (m_ScoreboardTitle, GUILayout.Width (m_Ranking2BoardSize.x), GUILayout.Height(m_Ranking2BoardSize.y));
		GUILayout.EndArea();

		GUILayout.BeginArea (TitleSize);
		GUILayout.BeginVertical ("box");
		GUILayout.Label ("Error Get Ranking");
		GUILayout.EndVertical ();
		GUILayout.EndArea();
	}

	/**
	 * @brief	ランキングGUIの取得状態をリセット
	 * @return		なし
	 */
	public void ResetGUI()
	{
		// The next RankingGUI call sends a new request; m_Ranking2Info keeps the old result until
		// a new one succeeds.
		m_GetResultProgress = GETRANKING2_PROGRESS.NONE;
	}

#region innerCoreCallback

    /// <summary>
    /// Dispatches on the request kind. An INIT or UNIQUEID success re-enters the matching Async
    /// method; any other case delivers the final result to the caller.
    /// </summary>
    protected override void innerCoreCallback(bool ret, WiiUNexPlugin.WUNP_ASYNCRESULT pluginResult, ASYNCRESULT assetResult, CORE_ARG coreArg, CALLBACK_CASE callbackCase)
    {
        switch (coreArg.asyncNum)
        {
			// Every outcome other than INIT or UNIQUEID success reaches the final else, including
			// a successful ordinary completion.
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETRANKING:
				{
					// USERIDを取得し、PRINCIPALIDを取得(手順５)した後呼出す場合
					if ((callbackCase == CALLBACK_CASE.UNIQUEID) && (ret != false))
					{
						GETRANKING_ARG getRankingInnerArg = (GETRANKING_ARG)coreArg;

						// The flag must be cleared first, or GetRankingAsync would return through
						// CoreGetUID again instead of sending.
						getRankingInnerArg.uniqueIdUseCurrentLogin = false;
						// For ranking gets the unique id lives inside param as nexUniqueId, unlike
						// the other argument types.
						getRankingInnerArg.param.nexUniqueId = GetUid();

						GetRankingAsync(getRankingInnerArg);
					}
					// 通常の呼出コールバックの場合
					else if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false)) {

						GetRankingAsync((GETRANKING_ARG)coreArg);
					}
					else
					{
						// ERROR is set first so every failure ends there; only a successful result
						// upgrades it to SUCCESS.
						m_GetResultProgress = GETRANKING2_PROGRESS.ERROR;

                        WiiUNexPlugin.WUNP_RANKING2INFO pInfo = new WiiUNexPlugin.WUNP_RANKING2INFO();

						if(ret == true) {
							WiiUNexPlugin.Ranking2_GetRankingResult(ref pluginResult, ref pInfo);
							// Stored for RankingGUI, which draws it on later frames.
							m_Ranking2Info = pInfo;
							m_GetResultProgress = GETRANKING2_PROGRESS.SUCCESS;
						}

						// pInfo is unfilled when ret is false.
						if (((GETRANKING_ARG)coreArg).callback != null)
						{
							((GETRANKING_ARG)coreArg).callback(ret, assetResult, pInfo);
						}
					}

				}
				break;
			// No UNIQUEID branch here, and the result is only read from the plugin when a callback
			// is set.
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETRANKINGBYLISTPARAM:
				{
					// 通常の呼出コールバックの場合
					if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false)) {

						GetRankingByListAsync((GETRANKINGBYLIST_ARG)coreArg);
					}
					else if (((GETRANKINGBYLIST_ARG)coreArg).callback != null)
					{
                        WiiUNexPlugin.WUNP_RANKING2INFO pInfo = new WiiUNexPlugin.WUNP_RANKING2INFO();

						if(ret == true) {
							WiiUNexPlugin.Ranking2_GetRankingByListResult(ref pluginResult, ref pInfo);
						}
						((GETRANKINGBYLIST_ARG)coreArg).callback(ret, assetResult, pInfo);
					}

				}
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_PUTSCORE:
				{
					// USERIDを取得し、PRINCIPALIDを取得(手順５)した後呼出す場合
					if ((callbackCase == CALLBACK_CASE.UNIQUEID) && (ret != false))
					{
						PUTSCORE_ARG putScoreInnerArg = (PUTSCORE_ARG)coreArg;

						// Same re-entry pattern as the ranking get: clear the flag, take GetUid,
						// and send again.
						putScoreInnerArg.uniqueIdUseCurrentLogin = false;
						putScoreInnerArg.uniqueId = GetUid();

						PutScoreAsync(putScoreInnerArg);
					}
					// 通常の呼出コールバックの場合
					else if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false)) {

						PutScoreAsync((PUTSCORE_ARG)coreArg);
					}
					else if (((PUTSCORE_ARG)coreArg).callback != null)
					{
						((PUTSCORE_ARG)coreArg).callback(ret, assetResult);
					}

				}
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_PUTCOMMONDATA:
				{
					// USERIDを取得し、PRINCIPALIDを取得(手順５)した後呼出す場合
					if ((callbackCase == CALLBACK_CASE.UNIQUEID) && (ret != false))
					{
						PUTCOMMON_ARG putCommonInnerArg = (PUTCOMMON_ARG)coreArg;

						putCommonInnerArg.uniqueIdUseCurrentLogin = false;
						putCommonInnerArg.uniqueId = GetUid();

						PutCommonAsync(putCommonInnerArg);
					}
					// 通常の呼出コールバックの場合
					else if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false)) {

						PutCommonAsync((PUTCOMMON_ARG)coreArg);
					}
					else if (((PUTCOMMON_ARG)coreArg).callback != null)
					{
						((PUTCOMMON_ARG)coreArg).callback(ret, assetResult);
					}

				}
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETCOMMONDATA:
				{
					// USERIDを取得し、PRINCIPALIDを取得(手順５)した後呼出す場合
					if ((callbackCase == CALLBACK_CASE.UNIQUEID) && (ret != false))
					{
						GETCOMMON_ARG getCommonInnerArg = (GETCOMMON_ARG)coreArg;

						getCommonInnerArg.uniqueIdUseCurrentLogin = false;
						getCommonInnerArg.uniqueId = GetUid();

						GetCommonAsync(getCommonInnerArg);
					}
					// 通常の呼出コールバックの場合
					else if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false)) {

						GetCommonAsync((GETCOMMON_ARG)coreArg);
					}
					else if (((GETCOMMON_ARG)coreArg).callback != null)
					{
                        // The common data is read only on success and only when a callback exists
                        // to receive it.
                        WiiUNexPlugin.WUNP_RANKING2COMMONDATA pParam = new WiiUNexPlugin.WUNP_RANKING2COMMONDATA();

						if(ret == true) {
							WiiUNexPlugin.Ranking2_GetCommonDataResult(ref pluginResult, ref pParam);
						}
						((GETCOMMON_ARG)coreArg).callback(ret, assetResult, pParam);
					}

				}
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_DELETECOMMONDATA:
				{
					// USERIDを取得し、PRINCIPALIDを取得(手順５)した後呼出す場合
					if ((callbackCase == CALLBACK_CASE.UNIQUEID) && (ret != false))
					{
						DELETECOMMON_ARG deleteCommonInnerArg = (DELETECOMMON_ARG)coreArg;

						deleteCommonInnerArg.uniqueIdUseCurrentLogin = false;
						deleteCommonInnerArg.uniqueId = GetUid();

						DeleteCommonAsync(deleteCommonInnerArg);
					}
					// 通常の呼出コールバックの場合
					else if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false)) {

						DeleteCommonAsync((DELETECOMMON_ARG)coreArg);
					}
					else if (((DELETECOMMON_ARG)coreArg).callback != null)
					{
						((DELETECOMMON_ARG)coreArg).callback(ret, assetResult);
					}

				}
				break;
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RANKING2_GETCATEGORYSETTING:
				{
					// 通常の呼出コールバックの場合
					if ((callbackCase == CALLBACK_CASE.INIT) && (ret != false)) {

						GetCategorySettingAsync((GETCATEGORY_ARG)coreArg);
					}
					else if (((GETCATEGORY_ARG)coreArg).callback != null)
					{
                        // On failure the callback gets an unfilled category setting object.
                        WiiUNexPlugin.WUNP_RANKING2CATEGORYSETTING pCategory = new WiiUNexPlugin.WUNP_RANKING2CATEGORYSETTING();

						if(ret == true) {
							WiiUNexPlugin.Ranking2_GetCategorySettingResult(ref pluginResult, ref pCategory);
						}
						((GETCATEGORY_ARG)coreArg).callback(ret, assetResult, pCategory);
					}

				}
				break;
		}
    }

#endregion innerCoreCallback

    /// <summary>
    /// 1分以内の指定処理の回数が推奨回数を超える場合はtrueを返す
    /// </summary>
	/// <param name="type">指定する処理番号</param>
    /// <returns>1分以内に推奨回数を超えたかどうか</returns>
    private bool GuidelineSafeRanking2(int type)
    {
        // ガイドライン規約
        // スコア：1分間に10回まで （WUNA_Ranking2::PutScoreAsync）
        // 共有データ：1分間に10回まで （WUNA_Ranking2::PutCommonAsync、GetCommonAsync、DeleteCommonAsync）
        // ランキング取得、カテゴリ設定取得：1分間に20回まで

        bool ret = false;

        // Records this request's type with real time since startup, which keeps advancing while
        // time scale is 0.
        WUNC_Core.GUIDELINE_ACCESS_FREQUENCY guidelineAccess = new WUNC_Core.GUIDELINE_ACCESS_FREQUENCY();
        guidelineAccess.type = type;
        guidelineAccess.time = Time.realtimeSinceStartup;

        // Newest first; the list is static in WUNC_Core, so all WUNA_Ranking2 instances share one
        // history.
        WUNC_Core.s_SafeGuidelineRanking2List.Insert(0, guidelineAccess);

        // Compares each entry with the newest at index 0; the first one more than 60 s older is
        // removed along with everything after it, since those are older still. Times 100, 70, 39,
        // 20 drop 39 and 20.
        for (var i = 0; i < WUNC_Core.s_SafeGuidelineRanking2List.Count; i++)
        {
            var guideline = WUNC_Core.s_SafeGuidelineRanking2List[0];
            if (guideline.time - WUNC_Core.s_SafeGuidelineRanking2List[i].time > 60f)
            {
                WUNC_Core.s_SafeGuidelineRanking2List.RemoveRange(i, WUNC_Core.s_SafeGuidelineRanking2List.Count - i);
                break;
            }
        }
        // The count includes the entry just added.
        var num = 0;
        for (var i = 0; i < WUNC_Core.s_SafeGuidelineRanking2List.Count; i++)
        {
            if (WUNC_Core.s_SafeGuidelineRanking2List[i].type == type)
            {
                num++;
            }
        }

        // Types 1 to 4 allow 10 per minute and types 5 and 6 allow 20; an 11th score upload within
        // 60 s gives num 11 and logs a warning.
        if (type < 5)
        {
            if (num > 10)
            {
                ret = true;

                switch (type)
                {
                    case 1: { WUNC_Core.WUNC_LOG("Score upload frequency exceeds 10 times per minute."); } break;
                    case 2: { WUNC_Core.WUNC_LOG("Common data retrieval frequency exceeds 10 times per minute."); } break;
                    case 3: { WUNC_Core.WUNC_LOG("Common data upload frequency exceeds 10 times per minute."); } break;
                    case 4: { WUNC_Core.WUNC_LOG("Common data deletion frequency exceeds 10 times per minute."); } break;
                }
            }
        }
        else {

            if (num > 20)
            {
                ret = true;

                switch (type)
                {
                    case 5: { WUNC_Core.WUNC_LOG("Ranking data retrieval frequency exceeds 20 times per minute."); } break;
                    case 6: { WUNC_Core.WUNC_LOG("Category retrieval frequency setting exceeds 20 times per minute."); } break;
                }
            }
        }

        // True means the limit for this type was exceeded within the last minute.
        return ret;
    }
}
