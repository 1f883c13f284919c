/*
 * Wraps the plugin's ranking calls (fetch by range, by principal-ID list or by unique-ID list,
 * approximate order, score upload and delete, common data, statistics, attribute changes and
 * cached top rankings) as request methods. Each method clones its argument, passes it through
 * CoreBefore, may divert to a unique-ID lookup, calls WiiUNexPlugin, records the access for a
 * five-minute frequency check and finishes with CoreAfter. Completions return through
 * innerCoreCallback, which either reissues the request or reads the plugin result and hands it to
 * the caller's delegate. Alongside this, Start builds a priority-sorted column list, and
 * RankingGUI drives a fetch-and-show state that it shares with the GETRANKING completion so
 * InrRankingGUI can draw an IMGUI scoreboard.
 */
using UnityEngine;
using static WiiUNexPlugin;
using System;
using System.Collections.Generic;

/// <summary>
/// Component derived from WUNC_Core whose lifecycle overrides call the base first. It holds one GUI
/// progress state and one last result, so an instance tracks a single scoreboard fetch at a time.
/// </summary>
public class WUNA_Ranking : WUNC_Core{

	/// <summary>
	/// The three ranking-result delegates share a signature but are distinct types. On failure the
	/// result passed is a freshly constructed empty WUNP_RANKINGRESULT from innerCoreCallback, not
	/// a value read from the plugin.
	/// </summary>
	public delegate void RankingGetCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult, WUNP_RANKINGRESULT result);
	public delegate void RankingGetByPIDListCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult, WUNP_RANKINGRESULT result);
	public delegate void RankingGetByUIDListCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult, WUNP_RANKINGRESULT result);
	/// <summary>
	/// rank stays 0 when ret is false, because innerCoreCallback reads the plugin result only on
	/// success.
	/// </summary>
	public delegate void GetApproxOrderCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult, uint rank);
	public delegate void RankingUploadCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);
	public delegate void RankingDeleteCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);
	public delegate void UploadCommonCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);
	/// <summary>
	/// On failure, common is a new empty list rather than null.
	/// </summary>
	public delegate void GetCommonCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult, List<byte> common);
	public delegate void DeleteCommonCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);
	/// <summary>
	/// On failure, result is a default-constructed WUNP_RANKINGSTATS.
	/// </summary>
	public delegate void GetStatsCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult, WUNP_RANKINGSTATS result);
	public delegate void ChangeAttributeCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);
	/// <summary>
	/// On failure, info is a new empty list rather than null.
	/// </summary>
	public delegate void GetCachedTopXRankingsCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult, List<WUNP_RANKINGCACHEDRESULT> info);
	
	//Ranking Result get moduleのオプション
	public enum GUIINDEX{
		/// <summary>
		/// Bit values combined in m_GuiIndex. InrRankingGUI tests each column with a bitwise AND,
		/// so PID|ORDER|SCORE (1 + 8 + 16 = 25) shows exactly those three columns, whatever order
		/// they are drawn in.
		/// </summary>
		PID=1<<0,
		UID=1<<1,
		CATEGORY=1<<2,
		ORDER=1<<3,
		SCORE=1<<4,
		GROUP0=1<<5,
		GROUP1=1<<6,
		PARAM=1<<7,
		COMMON=1<<8,
	}
	
	//内部でのインデックス(並び変えみたいなことをやってるので)
	private enum GUIINDEX_NUM{
		/// <summary>
		/// Column identifiers stored in m_ColumnList. These are plain indices, not bits; the switch
		/// in InrRankingGUI maps each one back to its GUIINDEX flag.
		/// </summary>
		ORDER=0,		//1<<3
		PID=1,			//1
		UID=2,			//1<<1
		CATEGORY=3,		//1<<2
		SCORE=4,		//1<<4
		GROUP0=5,		//1<<5
		GROUP1=6,		//1<<6
		PARAM=7,		//1<<7
		COMMON=8,		//1<<8
		MAX=9,
	}

	//その他
	public enum GUISIZE_TYPE{
		/// <summary>
		/// PIXEL takes m_RnkBoardSize as is; PERCENTAGE scales the cached screen size by
		/// m_RnkBoardPercentage.
		/// </summary>
		PIXEL,
		PERCENTAGE,
	}
	
	public enum GUIPOSITION_TYPE{
		/// <summary>
		/// ALIGN derives the position from the align enums plus the margins; INPUT takes
		/// m_RnkBoardPosition directly.
		/// </summary>
		ALIGN,
		INPUT,
	}
	
	/// <summary>
	/// LEFT adds m_GuiPosMargin_h, CENTER adds it as an offset, and RIGHT subtracts it, so the
	/// margin always pushes the board away from the chosen edge.
	/// </summary>
	public enum GUIPOSITION_ALIGN_H{
		LEFT,
		CENTER,
		RIGHT,
	}

	/// <summary>
	/// TOP adds m_GuiPosMargin_v, CENTER adds it as an offset, and BOTTOM subtracts it.
	/// </summary>
	public enum GUIPOSITION_ALIGN_V{
		TOP,
		CENTER,
		BOTTOM,
	}

	/// <summary>
	/// NONE after Awake and ResetGUI, NOW once RankingGUI issues a fetch, and SUCCESS or ERROR once
	/// the GETRANKING completion arrives. No code here assigns INVALID; RankingGUI answers
	/// ASYNCSTATE.INVALID for it.
	/// </summary>
	private enum GETRANKING_PROGRESS{
		NONE,
		NOW,
		SUCCESS,
		ERROR,
		INVALID,
	}

	//カラム引数
	private struct COLUMN_ARG{
		/// <summary>
		/// One m_ColumnList entry: the column to draw and the priority used to sort it, where lower
		/// priorities are drawn further left.
		/// </summary>
		public GUIINDEX_NUM indexType;
		public int	priority;
	}

	
	//メニューの境界線
	private const int MENU_WIDTH=480;			//WiiUgetdataProfileformatに比率を合わせてある
	/// <summary>
	/// MENU_WIDTH and MENU_HEIGHT give the default m_RnkBoardSize of 480 by 440 pixels.
	/// </summary>
	private const int MENU_HEIGHT=440;			//WiiUgetdataProfileformatに比率を合わせてある
	
	//カラムの画面上のサイズ
	private const int COLUMN_SIZE = 128;
	/// <summary>
	/// Default width of the UID column, which shows 64-bit nexUniqueId values; the other columns
	/// default to COLUMN_SIZE, 128.
	/// </summary>
	private const int COLUMN_SIZE_L = 192;
	
	/// <summary>
	/// Kept across calls so the scroll view in InrRankingGUI keeps its offset from one GUI pass to
	/// the next.
	/// </summary>
	private Vector2 m_ScrollBarPosition;
	/// <summary>
	/// Written only by GetInspectorPID, which stores the last parsed inspector PID here.
	/// </summary>
	private uint	m_GetRankPid;
	/// <summary>
	/// Screen size captured only in Repaint events. Until the first Repaint both values are 0, so
	/// PERCENTAGE sizes and ALIGN positions are computed from 0 before then.
	/// </summary>
	private float	m_ScreenWidth;
	private float	m_ScreenHeight;
	/// <summary>
	/// Last successful GETRANKING result, drawn by RankingGUI in SUCCESS state. It is replaced only
	/// when a GETRANKING completion succeeds on an argument that has a callback.
	/// </summary>
	private WUNP_RANKINGRESULT m_RankResult = new WUNP_RANKINGRESULT();
	/// <summary>
	/// Shared by RankingGUI, which moves it from NONE to NOW, innerCoreCallback, which sets SUCCESS
	/// or ERROR, and ResetGUI, which returns it to NONE.
	/// </summary>
	private GETRANKING_PROGRESS	m_GetResultProgress;

	//カラムリスト
	private List<COLUMN_ARG> m_ColumnList = new List<COLUMN_ARG>();

	//GetRankingArg
	#region GetRankingArg
	
	/// <summary>
	/// For GetRankAsync argument
	/// </summary>
	public class GETRANK_ARG : WUNC_Core.CORE_ARG{
		public RankingMode							rankingMode;				// Ranking mode
		public uint									category;					// Ranking category ID
		public WUNP_RANKINGORDER					param;						// Ranking order parameter
		/// <summary>
		/// When true, the first pass starts a unique-ID lookup instead of the plugin call.
		/// innerCoreCallback then stores the unique ID in uniqueId, clears this flag and reissues
		/// GetRankAsync.
		/// </summary>
		public bool									uniqueIdUseCurrentLogin;	// Use connected login user
		public UInt64								uniqueId;					// Unique ID
		/// <summary>
		/// When true, principalId is overwritten with WUNC_Core.GetPid() on every pass, before the
		/// unique-ID check.
		/// </summary>
		public bool									principalIdUseCurrentLogin;	// principalId is UseCurrentLogin
		public uint									principalId;				// Target Princile ID
		public Int32								timeOut;					// Time out
		public RankingGetCB							callback;					// Callback function
	}
	
	/// <summary>
	/// Public field for GetRankAsync argument
	/// </summary>
	public string m_GetCategory= "0";

	/// <summary>
	/// Public field for ordering rankings
	/// </summary>
	public FilterGroupIndex	m_GetGroupindex	= FilterGroupIndex.FILTER_GROUP_INDEX_NONE;
	
	/// <summary>
	/// Public field for ordering rankings
	/// </summary>
	public string		m_GetOffset		= "0";
	
	/// <summary>
	/// Public field for ordering rankings
	/// </summary>
	public int		m_GetLength		= 10;
	
	/// <summary>
	/// Public field for GetRankAsync argument
	/// </summary>
	public bool	m_GetParamFold			= false;

	/// <summary>
	/// Public field for ordering rankings
	/// </summary>
	public OrderCalculation		m_GetOrdercalc;
	
	/// <summary>
	/// Public field for ordering rankings
	/// </summary>
	public int		m_GetGroupnum	= 0;
	
	/// <summary>
	/// Public field for ordering rankings
	/// </summary>
	public TimeScope		m_GetTimescope;
	
	/// <summary>
	/// Public field for GetRankAsync argument
	/// </summary>
	public RankingMode m_GetMode;
	
	/// <summary>
	/// Public field for GetRankAsync argument
	/// </summary>
	public string m_StrGetRankPid;

	#endregion
	
	//UploadRankingArg
	#region UploadRankingArg
	
	/// <summary>
	/// For UploadRankingAsync argument
	/// </summary>
	public class UPLOADRANK_ARG : WUNC_Core.CORE_ARG{
		/// <summary>
		/// Passed by ref to Ranking_UploadScoreAsync. GetScoreParam can fill it from the inspector
		/// fields, but the score must be set separately.
		/// </summary>
		public WUNP_RANKINGSCORE		param;					// Ranking score data
		public bool						uniqueIdUseCurrentLogin;// Use connected login user
		public UInt64					uniqueId;				// Unique ID
		public Int32					timeOut;				// Time out
		public RankingUploadCB			callback;				// Callback function
	}
	
	/// <summary>
	/// Public field for UploadRankingAsync argument
	/// </summary>
	public bool	m_UpParamFold				= false;
	
	/// <summary>
	/// Public field for WUNP_RANKINGSCORE structure ,used for argument
	/// </summary>
	public string m_UpCategory;
	
	/// <summary>
	/// Public field for WUNP_RANKINGSCORE structure ,used for argument
	/// </summary>
	public OrderBy m_UpOrderby;
	
	/// <summary>
	/// Public field for WUNP_RANKINGSCORE structure ,used for argument
	/// </summary>
	public UpdateMode m_UpMode;
	
	/// <summary>
	/// Public field for WUNP_RANKINGSCORE structure ,used for argument
	/// </summary>
	public int m_UpGroup0				= 0;
	
	/// <summary>
	/// Public field for WUNP_RANKINGSCORE structure ,used for argument
	/// </summary>
	public int m_UpGroup1				= 0;
	
	/// <summary>
	/// Public field for WUNP_RANKINGSCORE structure ,used for argument
	/// </summary>
	public string m_UpParam				= "0";

	#endregion

	//DeleteRankingArg
	#region DeleteRankingArg

	/// <summary>
	/// For DeleteRankingAsync argument
	/// </summary>
	public class DELETERANK_ARG : WUNC_Core.CORE_ARG{
		public bool					uniqueIdUseCurrentLogin;// Use connected login user
		public UInt64				uniqueId;				// Unique ID
		/// <summary>
		/// null selects the Ranking_DeleteScoreAsync overload that takes no category; a value
		/// selects the overload that takes that category.
		/// </summary>
		public uint?				category;				// Ranking category ID or null
		public Int32				timeOut;				// Time out
		public RankingDeleteCB		callback;				// Callback function
	}

	#endregion

	//UploadCommonArg
	#region UploadCommonArg

	/// <summary>
	/// For UploadCommonDataAsync argument
	/// </summary>
	public class UPLOADCOMMON_ARG : WUNC_Core.CORE_ARG{
		/// <summary>
		/// Bytes sent as common data. GetCommonParam fills such a list with UTF-16 text, and the
		/// COMMON column decodes it the same way.
		/// </summary>
		public List<byte>		param;					// Ranking common data
		public bool				uniqueIdUseCurrentLogin;// Use connected login user
		public UInt64			uniqueId;				// Unique ID
		public Int32			timeOut;				// Time out
		public UploadCommonCB	callback;				// Callback function
	}
	
	/// <summary>
	/// Public field for UploadCommonDataAsync argument
	/// </summary>
	public string m_CommonText			= string.Empty;
	
	#endregion

	//GetCommonDataResult
	#region GetCommonDataResult
	
	/// <summary>
	/// For GetCommonDataAsync argument
	/// </summary>
	public class GETCOMMON_ARG : WUNC_Core.CORE_ARG{
		public bool				uniqueIdUseCurrentLogin;// Use connected login user
		public UInt64			uniqueId;				// Unique ID
		public Int32			timeOut;				// Time out
		public GetCommonCB		callback;				// Callback function
	}

	#endregion

	//DeleteCommonDataAsync
	#region DeleteCommonDataAsync

	/// <summary>
	/// For DeleteCommonDataAsync argument
	/// </summary>
	public class DELETECOMMON_ARG : WUNC_Core.CORE_ARG{
		public bool				uniqueIdUseCurrentLogin;// Use connected login user
		public UInt64			uniqueId;				// Unique ID
		public Int32			timeOut;				// Time out
		public DeleteCommonCB	callback;				// Callback function
	}

	#endregion

	//GetStatsAsync
	#region GetStatsAsync

	/// <summary>
	/// For GetStatsAsync argument
	/// </summary>
	public class GETSTATS_ARG : WUNC_Core.CORE_ARG{
		public uint				category;					// Ranking category ID
		public WUNP_RANKINGORDER param;						// Ranking order parameter
		public StatsFlag		flags;						// Calculation type for analysis
		public Int32			timeOut;					// Time out
		public GetStatsCB		callback;					// Callback function
	}

	/// <summary>
	/// Public field for StatsFlag structure ,used for argument
	/// </summary>
	public StatsFlag m_GetFlag;

	#endregion

	//ChangeAttributeAsync
	#region ChangeAttributeAsync

	/// <summary>
	/// For ChangeAttributesAsync argument
	/// </summary>
	public class CHANGE_ATTRIBUTE_ARG : WUNC_Core.CORE_ARG{
		/// <summary>
		/// Same null rule as DELETERANK_ARG.category: null picks the overload without a category.
		/// </summary>
		public	uint?					category;			// Ranking category ID or null
		public	WUNP_RANKINGCHANGEATTRB	param;				// Attribute update data
		public bool						uniqueIdUseCurrentLogin;			// Use connected login user
		public	UInt64					uniqueId;			// Unique ID
		public	Int32					timeOut;			// Time out
		public ChangeAttributeCB		callback;			// Callback function
	}
	
	#endregion

	//GetCachedTopXRankAsync
	#region GetCachedTopXRankAsync

	/// <summary>
	/// For GetCachedTopXRankingsAsync argument
	/// </summary>
	public class GET_CACHERANK_ARG : WUNC_Core.CORE_ARG{
		/// <summary>
		/// Must be non-null and non-empty. It is either paired one-to-one with paramList or used
		/// with a single shared paramList entry; see GetCachedTopXRankingsAsync.
		/// </summary>
		public	List<uint>					categorieList;		// Ranking category ID map
		public	List<WUNP_RANKINGORDER>		paramList;			// Ranking order parameter map
		public	Int32						timeOut;			// Time out
		public	GetCachedTopXRankingsCB		callback;			// Callback function
	}

	#endregion
	
	//GetApproxOrderAsync
	#region GetApproxOrderAsync

	/// <summary>
	/// For GetApproxOrderAsync argument
	/// </summary>
	public class GET_APPROX_ARG : WUNC_Core.CORE_ARG{
		public uint					category;							// Ranking category ID
		public WUNP_RANKINGORDER	param;								// Ranking order parameter
		/// <summary>
		/// Score whose approximate position is requested; the answer reaches GetApproxOrderCB as a
		/// uint rank.
		/// </summary>
		public uint					score;								// Ranking score
		public bool							uniqueIdUseCurrentLogin;	// Use connected login user
		public UInt64						uniqueId;					// Unique ID
		public bool							principalIdUseCurrentLogin;	// Use connected login user
		public uint							principalId;				// principalId,Player's principalId
		public Int32				timeOut;							// Time out
		public GetApproxOrderCB		callback;							// Callback function
	}
	
	#endregion
	
	//GetRankByPIDListAsync
	#region GetRankByPIDListAsync

	/// <summary>
	/// For GetRankByPIDListAsync argument
	/// </summary>
	public class GETRANK_BYPIDLIST_ARG : WUNC_Core.CORE_ARG{
		public RankingMode				rankingMode;				// Ranking mode
		public uint						category;					// Ranking category ID
		public WUNP_RANKINGORDER		param;						// Ranking order parameter
		public bool						uniqueIdUseCurrentLogin;	// Use connected login user
		public UInt64					uniqueId;					// Unique ID
		/// <summary>
		/// Target principal IDs, passed by ref to Ranking_GetRankingByPIDListAsync.
		/// </summary>
		public List<uint>				principalIdList;			// Ranking principalId list
		public Int32					timeOut;					// Time out
		public RankingGetByPIDListCB	callback;					// Callback function
	}
	
	#endregion
	
	//GetRankByUIDListAsync
	#region GetRankByUIDListAsync

	/// <summary>
	/// For GetRankByUIDListAsync argument
	/// </summary>
	public class GETRANK_BYUIDLIST_ARG : WUNC_Core.CORE_ARG{
		public RankingMode				rankingMode;				// Ranking mode
		public uint						category;					// Ranking category ID
		public WUNP_RANKINGORDER		param;						// Ranking order parameter
		public bool						uniqueIdUseCurrentLogin;	// Use connected login user
		public UInt64					uniqueId;					// Unique ID
		/// <summary>
		/// Target unique IDs, passed by ref to Ranking_GetRankingByUIDListAsync.
		/// </summary>
		public List<UInt64>				nexUniqueIdList;			// Ranking unique ID list
		public Int32					timeOut;					// Time out
		public RankingGetByUIDListCB	callback;					// Callback function
	}
	
	#endregion

	public override void Awake(){
		base.Awake();
		// Starting from NONE makes the first RankingGUI call issue a fetch.
		m_GetResultProgress = GETRANKING_PROGRESS.NONE;
	}

	public override void Start(){
		base.Start();

		//オーダーだけ特別扱い
		{
			// Clearing first means a second Start rebuilds the list instead of adding a duplicate
			// set of columns.
			m_ColumnList.Clear();
			{
				COLUMN_ARG col_arg = new COLUMN_ARG();
				col_arg.indexType	= GUIINDEX_NUM.ORDER;
				// ORDER is added directly as the seed entry, not through CreateColumn. Columns
				// with the same priority therefore land after it, and columns with a lower
				// priority are inserted before it.
				col_arg.priority	= m_ColumnOrderPriority;
				m_ColumnList.Add(col_arg);
			}
		}

		//各カラムをプライオリティ順に登録
		{
			// One struct is reused for every column. COLUMN_ARG is a value type, so each Insert or
			// Add stores a copy, and changing col_arg afterwards leaves the stored entries as they
			// are.
			COLUMN_ARG col_arg = new COLUMN_ARG();
			//PID
			col_arg.indexType = GUIINDEX_NUM.PID;
			col_arg.priority  = m_ColumnPidPriority;
			// Registration order decides ties. With every priority at its default of 0, the final
			// order is ORDER, PID, UID, CATEGORY, SCORE, GROUP0, GROUP1, PARAM, COMMON.
			CreateColumn(ref col_arg);
			//UID
			col_arg.indexType = GUIINDEX_NUM.UID;
			col_arg.priority  = m_ColumnUidPriority;
			CreateColumn(ref col_arg);
			//Category
			col_arg.indexType = GUIINDEX_NUM.CATEGORY;
			col_arg.priority = m_ColumnCategoryPriority;
			CreateColumn(ref col_arg);
			//Score
			col_arg.indexType = GUIINDEX_NUM.SCORE;
			col_arg.priority = m_ColumnScorePriority;
			CreateColumn(ref col_arg);
			//Group0
			col_arg.indexType = GUIINDEX_NUM.GROUP0;
			col_arg.priority = m_ColumnGroup0Priority;
			CreateColumn(ref col_arg);
			//Group1
			col_arg.indexType = GUIINDEX_NUM.GROUP1;
			col_arg.priority = m_ColumnGroup1Priority;
			CreateColumn(ref col_arg);
			//Param
			col_arg.indexType = GUIINDEX_NUM.PARAM;
			col_arg.priority = m_ColumnParamPriority;
			CreateColumn(ref col_arg);
			//Common
			col_arg.indexType = GUIINDEX_NUM.COMMON;
			col_arg.priority = m_ColumnCommonPriority;
			CreateColumn(ref col_arg);
		}
	}
	
	//カラム作成
	private void CreateColumn(ref COLUMN_ARG columnArg){
		bool flag=false;
		int cnt;
		
		// Inserts before the first entry whose priority is strictly greater, so equal priorities
		// keep registration order. Example: from [ORDER 0, PID 2], adding UID 1 stops at index 1
		// and gives [ORDER 0, UID 1, PID 2]; adding SCORE 2 finds no greater entry and is
		// appended.
		for(cnt=0;cnt<m_ColumnList.Count;cnt++){
			if(m_ColumnList[cnt].priority > columnArg.priority){
				m_ColumnList.Insert(cnt,columnArg);
				flag=true;
				break;
			}
		}
		
		// No greater priority was found, including when the list is empty, so the column goes at
		// the end.
		if(flag==false){
			m_ColumnList.Add(columnArg);
		}
	}

	//guiskin
	public GUISkin		m_GuiSkin = null;

	/// <summary>
	/// These lifecycle overrides only forward to WUNC_Core.
	/// </summary>
	public override void OnApplicationQuit(){
		base.OnApplicationQuit();
	}

	public override void Update(){
		base.Update();
	}

	public override void LateUpdate(){
		base.LateUpdate();
	}

	/// <summary>
	/// Public field for RankGUI fold setting
	/// </summary>
	public bool		m_GuiFold;

	//メニューの位置(左上が原点)
	/// <summary>
	/// Public field for RankGUI Position setting
	/// </summary>
	public int		m_GuiPosMargin_v		= 0;

	/// <summary>
	/// Public field for RankGUI Position setting
	/// </summary>
	public int		m_GuiPosMargin_h		= 0;
	
	//表示するインデックス
	/// <summary>
	/// Public field for "GetRankModule"
	/// </summary>
	public GUIINDEX m_GuiIndex = GUIINDEX.PID | GUIINDEX.ORDER | GUIINDEX.SCORE;
	
	//メニューサイズの種類
	/// <summary>
	/// Public field for RankGUI Position setting
	/// </summary>
	public GUISIZE_TYPE		m_GuiSizeType			= GUISIZE_TYPE.PIXEL;
	
	//位置の設定方法
	/// <summary>
	/// Public field for RankGUI Position setting
	/// </summary>
	public GUIPOSITION_TYPE	m_GuiPosType			= GUIPOSITION_TYPE.INPUT;	//入力から読み取るか、ボタンで大体の位置を合わせるか
	
	//位置合わせの設定
	/// <summary>
	/// Public field for RankGUI Position setting
	/// </summary>
	public GUIPOSITION_ALIGN_V	m_GuiPosAlign_v			= GUIPOSITION_ALIGN_V.CENTER;
	
	//位置合わせの設定
	/// <summary>
	/// Public field for RankGUI Position setting
	/// </summary>
	public GUIPOSITION_ALIGN_H	m_GuiPosAlign_h			= GUIPOSITION_ALIGN_H.CENTER;

	/// <summary>
	/// Public field for RankGUI Position setting
	/// </summary>
	public Vector2 m_RnkBoardPosition = new Vector2(0f,0f);
	
	/// <summary>
	/// Public field for RankGUI Position setting
	/// </summary>
	public Vector2 m_RnkBoardSize = new Vector2(MENU_WIDTH,MENU_HEIGHT);
	
	/// <summary>
	/// Public field for RankGUI Position setting
	/// </summary>
	public Vector2 m_RnkBoardPercentage = new Vector2(100f,100f);
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public string m_ScoreboardTitle = "title";
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int		m_TitleHeight	= 24;
	
	
	//カラムの幅
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnPidPriority=0;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnPid = COLUMN_SIZE;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public string m_ColumnPidTitle = "PID";
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnUidPriority=0;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnUid = COLUMN_SIZE_L;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public string m_ColumnUidTitle = "UID";
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnCategoryPriority=0;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnCategory = COLUMN_SIZE;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public string m_ColumnCategoryTitle = "Category";
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnOrderPriority=0;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnOrder = COLUMN_SIZE;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public string m_ColumnOrderTitle = "Order";
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnScorePriority=0;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnScore = COLUMN_SIZE;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public string m_ColumnScoreTitle = "Score";
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnGroup0Priority=0;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnGroup0 = COLUMN_SIZE;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public string m_ColumnGroup0Title = "Group0";
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnGroup1Priority=0;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnGroup1 = COLUMN_SIZE;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public string m_ColumnGroup1Title = "Group1";
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnParamPriority=0;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnParam = COLUMN_SIZE;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public string m_ColumnParamTitle = "Param";
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnCommonPriority=0;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public int m_ColumnCommon = COLUMN_SIZE;
	
	/// <summary>
	/// Public field for RankGUI Skin setting
	/// </summary>
	public string m_ColumnCommonTitle = "Common";
	
	//Async
	
	public WUNC_Core.ASYNCSTATE GetRankAsync(WUNA_Ranking.GETRANK_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRANKING;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		// Every later read and write goes to getArg, the Clone result. That object travels to the
		// base and comes back as coreArg in innerCoreCallback, where it may be modified and passed
		// in again.
		WUNA_Ranking.GETRANK_ARG getArg = arg.Clone<WUNA_Ranking.GETRANK_ARG>();

		do{
			//UID取り出しが出来る場合は取り出す
			ret = CoreBefore(asyncNum,getArg);
			
			// CoreBefore returning INVALID means go ahead. Any other state ends the request here
			// and is returned to the caller unchanged, with no plugin call and no frequency count.
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			// This runs on every pass, so when the unique-ID round trip reissues this method,
			// principalId is read from GetPid again.
			if(getArg.principalIdUseCurrentLogin){
				getArg.principalId = WUNC_Core.GetPid();
			}
			
			// The plugin call is deferred. CoreGetUID starts the lookup, and the state returned
			// now is the lookup's. Its UNIQUEID completion fills uniqueId, clears the flag and
			// calls GetRankAsync again with the same object.
			if(getArg.uniqueIdUseCurrentLogin){
				ret = CoreGetUID(getArg);
				callStatus = false;
				break;
			}
			
			// asyncId and param are passed by ref, so the plugin may write into this argument
			// object, which is the one innerCoreCallback later receives.
			callStatus = WiiUNexPlugin.Ranking_GetRankingAsync(ref getArg.asyncId,getArg.rankingMode,getArg.category,ref getArg.param,getArg.uniqueId,getArg.principalId,getArg.timeOut);
			
			if(callStatus){
				// Counts the access toward the five-minute frequency check only when the plugin
				// accepted the call. The warning result is ignored, so the request goes ahead
				// either way.
				GuidelineSafeRanking(1);
			}
			
			// CoreAfter turns callStatus into the returned state, and it runs even when the plugin
			// refused the call.
			ret = CoreAfter(callStatus,getArg);
			
		}while(false);
		
		return ret;
	}
	
	/// <summary>
	/// Same path as GetRankAsync without the principal-ID step; the list of principal IDs is passed
	/// to the plugin by ref.
	/// </summary>
	public WUNC_Core.ASYNCSTATE GetRankByPIDListAsync(WUNA_Ranking.GETRANK_BYPIDLIST_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRANKINGBYPIDLIST;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		WUNA_Ranking.GETRANK_BYPIDLIST_ARG getByPIDArg = arg.Clone<WUNA_Ranking.GETRANK_BYPIDLIST_ARG>();
		
		do{
			//UID取り出しが出来る場合は取り出す
			ret = CoreBefore(asyncNum,getByPIDArg);
			
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			if(getByPIDArg.uniqueIdUseCurrentLogin){
				ret = CoreGetUID(getByPIDArg);
				callStatus = false;
				break;
			}
			
			callStatus = WiiUNexPlugin.Ranking_GetRankingByPIDListAsync(ref getByPIDArg.asyncId,ref getByPIDArg.principalIdList,getByPIDArg.rankingMode,getByPIDArg.category,ref getByPIDArg.param,getByPIDArg.uniqueId,getByPIDArg.timeOut);
			
			if(callStatus){
				GuidelineSafeRanking(1);
			}
			
			ret = CoreAfter(callStatus,getByPIDArg);
			
		}while(false);
		
		return ret;
	}

	/// <summary>
	/// Same path as GetRankByPIDListAsync, with a list of unique IDs as the targets.
	/// </summary>
	public WUNC_Core.ASYNCSTATE GetRankByUIDListAsync(WUNA_Ranking.GETRANK_BYUIDLIST_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRANKINGBYUIDLIST;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		WUNA_Ranking.GETRANK_BYUIDLIST_ARG getByUIDArg = arg.Clone<WUNA_Ranking.GETRANK_BYUIDLIST_ARG>();
		
		do{
			//UID取り出しが出来る場合は取り出す
			ret = CoreBefore(asyncNum,getByUIDArg);
			
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			if(getByUIDArg.uniqueIdUseCurrentLogin){
				ret = CoreGetUID(getByUIDArg);
				callStatus = false;
				break;
			}
			
			callStatus = WiiUNexPlugin.Ranking_GetRankingByUIDListAsync(ref getByUIDArg.asyncId,ref getByUIDArg.nexUniqueIdList,getByUIDArg.rankingMode,getByUIDArg.category,ref getByUIDArg.param,getByUIDArg.uniqueId,getByUIDArg.timeOut);
			
			if(callStatus){
				GuidelineSafeRanking(1);
			}
			
			ret = CoreAfter(callStatus,getByUIDArg);
			
		}while(false);
		
		return ret;
	}
	
	/// <summary>
	/// Like GetRankAsync, resolves principalId before the unique-ID check, so both values are
	/// current when the plugin call is made.
	/// </summary>
	public WUNC_Core.ASYNCSTATE GetApproxOrderAsync(WUNA_Ranking.GET_APPROX_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETAPPROXORDER;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		WUNA_Ranking.GET_APPROX_ARG approxArg = arg.Clone<WUNA_Ranking.GET_APPROX_ARG>();
		
		do{
			//UID取り出しが出来る場合は取り出す
			ret = CoreBefore(asyncNum,approxArg);
			
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			if(approxArg.principalIdUseCurrentLogin){
				approxArg.principalId = WUNC_Core.GetPid();
			}
			
			if(approxArg.uniqueIdUseCurrentLogin){
				ret = CoreGetUID(approxArg);
				callStatus = false;
				break;
			}
			// The rank this call produces is read in innerCoreCallback through
			// Ranking_GetApproxOrderResult.
			callStatus = WiiUNexPlugin.Ranking_GetApproxOrderAsync(ref approxArg.asyncId,approxArg.category,ref approxArg.param,approxArg.score,approxArg.uniqueId,approxArg.principalId,approxArg.timeOut);
			
			if(callStatus){
				GuidelineSafeRanking(1);
			}
			
			ret = CoreAfter(callStatus,approxArg);
			
		}while(false);
		
		return ret;
	}

	/// <summary>
	/// Same path as the others; the score struct travels by ref, and a successful completion
	/// reports only ret and the async result.
	/// </summary>
	public WUNC_Core.ASYNCSTATE UploadAsync(WUNA_Ranking.UPLOADRANK_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_UPLOADSCORE;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		WUNA_Ranking.UPLOADRANK_ARG uploadArg = arg.Clone<WUNA_Ranking.UPLOADRANK_ARG>();
		
		do{
			//UID取り出しが出来る場合は取り出す
			ret = CoreBefore(asyncNum,uploadArg);
			
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			if(uploadArg.uniqueIdUseCurrentLogin){
				ret = CoreGetUID(uploadArg);
				callStatus = false;
				break;
			}
			
			callStatus = WiiUNexPlugin.Ranking_UploadScoreAsync(ref uploadArg.asyncId,ref uploadArg.param,uploadArg.uniqueId,uploadArg.timeOut);
			
			if(callStatus){
				GuidelineSafeRanking(1);
			}
			
			ret = CoreAfter(callStatus,uploadArg);
			
		}while(false);
		
		return ret;
	}

	/// <summary>
	/// Same path as the others, with the overload picked by whether category is set.
	/// </summary>
	public WUNC_Core.ASYNCSTATE DeleteAsync(WUNA_Ranking.DELETERANK_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_DELETESCORE;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		WUNA_Ranking.DELETERANK_ARG deleteArg = arg.Clone<WUNA_Ranking.DELETERANK_ARG>();
		
		do{
			//UID取り出しが出来る場合は取り出す
			ret = CoreBefore(asyncNum,deleteArg);
			
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			if(deleteArg.uniqueIdUseCurrentLogin){
				ret = CoreGetUID(deleteArg);
				callStatus = false;
				break;
			}

			if(deleteArg.category == null){
				callStatus = WiiUNexPlugin.Ranking_DeleteScoreAsync(ref deleteArg.asyncId,deleteArg.uniqueId,deleteArg.timeOut);
			}else{
				// The cast reads the nullable's value, which is present on this branch because
				// null was tested just above.
				callStatus = WiiUNexPlugin.Ranking_DeleteScoreAsync(ref deleteArg.asyncId,(UInt32)deleteArg.category,deleteArg.uniqueId,deleteArg.timeOut);
			}

			if(callStatus){
				GuidelineSafeRanking(1);
			}
			
			ret = CoreAfter(callStatus,deleteArg);
			
		}while(false);
		
		return ret;
	}

	/// <summary>
	/// Same path as the others; uploadArg.param is passed by ref as the common-data bytes.
	/// </summary>
	public WUNC_Core.ASYNCSTATE UploadCommonAsync(WUNA_Ranking.UPLOADCOMMON_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_UPLOADCOMMONDATA;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		WUNA_Ranking.UPLOADCOMMON_ARG uploadArg = arg.Clone<WUNA_Ranking.UPLOADCOMMON_ARG>();
		
		do{
			//UID取り出しが出来る場合は取り出す
			ret = CoreBefore(asyncNum,uploadArg);
			
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			if(uploadArg.uniqueIdUseCurrentLogin){
				ret = CoreGetUID(uploadArg);
				callStatus = false;
				break;
			}
			
			callStatus = WiiUNexPlugin.Ranking_UploadCommonDataAsync(ref uploadArg.asyncId,ref uploadArg.param,uploadArg.uniqueId,uploadArg.timeOut);
			
			if(callStatus){
				GuidelineSafeRanking(1);
			}
			
			ret = CoreAfter(callStatus,uploadArg);
			
		}while(false);
		
		return ret;
	}

	/// <summary>
	/// Same path as the others; the fetched bytes are read in innerCoreCallback through
	/// Ranking_GetCommonDataResult.
	/// </summary>
	public WUNC_Core.ASYNCSTATE GetCommonAsync(WUNA_Ranking.GETCOMMON_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETCOMMONDATA;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		WUNA_Ranking.GETCOMMON_ARG getArg = arg.Clone<WUNA_Ranking.GETCOMMON_ARG>();
		
		do{
			//UID取り出しが出来る場合は取り出す
			ret = CoreBefore(asyncNum,getArg);
			
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			if(getArg.uniqueIdUseCurrentLogin){
				ret = CoreGetUID(getArg);
				callStatus = false;
				break;
			}
			
			callStatus = WiiUNexPlugin.Ranking_GetCommonDataAsync(ref getArg.asyncId,getArg.uniqueId,getArg.timeOut);
			
			if(callStatus){
				GuidelineSafeRanking(1);
			}
			
			ret = CoreAfter(callStatus,getArg);
			
		}while(false);
		
		return ret;
	}

	/// <summary>
	/// Same path as the others, with only the unique ID and timeout sent.
	/// </summary>
	public WUNC_Core.ASYNCSTATE DeleteCommonAsync(WUNA_Ranking.DELETECOMMON_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_DELETECOMMONDATA;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		WUNA_Ranking.DELETECOMMON_ARG deleteArg = arg.Clone<WUNA_Ranking.DELETECOMMON_ARG>();
		
		do{
			//UID取り出しが出来る場合は取り出す
			ret = CoreBefore(asyncNum,deleteArg);
			
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			if(deleteArg.uniqueIdUseCurrentLogin){
				ret = CoreGetUID(deleteArg);
				callStatus = false;
				break;
			}
			
			callStatus = WiiUNexPlugin.Ranking_DeleteCommonDataAsync(ref deleteArg.asyncId,deleteArg.uniqueId,deleteArg.timeOut);
			
			if(callStatus){
				GuidelineSafeRanking(1);
			}
			
			ret = CoreAfter(callStatus,deleteArg);
			
		}while(false);
		
		return ret;
	}

	/// <summary>
	/// There is no unique-ID step, because GETSTATS_ARG has no unique-ID fields and
	/// innerCoreCallback has no UNIQUEID branch for this request.
	/// </summary>
	public WUNC_Core.ASYNCSTATE GetStatsAsync(WUNA_Ranking.GETSTATS_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETSTATS;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		WUNA_Ranking.GETSTATS_ARG getArg = arg.Clone<WUNA_Ranking.GETSTATS_ARG>();
		
		do{
			ret = CoreBefore(asyncNum,getArg);
			
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			callStatus = WiiUNexPlugin.Ranking_GetStatsAsync(ref getArg.asyncId,getArg.category,ref getArg.param,getArg.flags,getArg.timeOut);
			
			if(callStatus){
				GuidelineSafeRanking(1);
			}
			
			ret = CoreAfter(callStatus,getArg);
			
		}while(false);
		
		return ret;
	}

	public WUNC_Core.ASYNCSTATE ChangeAttributesAsync(WUNA_Ranking.CHANGE_ATTRIBUTE_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_CHANGEATTRIBUTES;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		WUNA_Ranking.CHANGE_ATTRIBUTE_ARG changeArg = arg.Clone<WUNA_Ranking.CHANGE_ATTRIBUTE_ARG>();
		
		do{
			//UID取り出しが出来る場合は取り出す
			ret = CoreBefore(asyncNum,changeArg);
			
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			if(changeArg.uniqueIdUseCurrentLogin){
				ret = CoreGetUID(changeArg);
				callStatus = false;
				break;
			}
			
			// Same null rule as DeleteAsync: null calls the overload without a category.
			if(changeArg.category == null){
				callStatus = WiiUNexPlugin.Ranking_ChangeAttributesAsync(ref changeArg.asyncId,ref changeArg.param,changeArg.uniqueId,changeArg.timeOut);
			}else{
				callStatus = WiiUNexPlugin.Ranking_ChangeAttributesAsync(ref changeArg.asyncId,(UInt32)changeArg.category,ref changeArg.param,changeArg.uniqueId,changeArg.timeOut);
			}
			
			if(callStatus){
				GuidelineSafeRanking(1);
			}
			
			ret = CoreAfter(callStatus,changeArg);
			
		}while(false);
		
		return ret;
	}
	
	/// <summary>
	/// Neither argument type nor completion has a unique-ID step. The list checks run after
	/// CoreBefore and return IRREGULAR_PARAMETER directly, without CoreAfter or a frequency count.
	/// </summary>
	public WUNC_Core.ASYNCSTATE GetCachedTopXRankingsAsync(WUNA_Ranking.GET_CACHERANK_ARG arg){
		WUNP_ASYNCRESULT_NUM asyncNum = WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETCACHEDTOPXRANKINGS;
		WUNC_Core.ASYNCSTATE ret = WUNC_Core.ASYNCSTATE.INVALID;
		bool callStatus = false;
		WUNA_Ranking.GET_CACHERANK_ARG cacheArg = arg.Clone<WUNA_Ranking.GET_CACHERANK_ARG>();
		
		do{
			ret = CoreBefore(asyncNum,cacheArg);
			
			if(ret != WUNC_Core.ASYNCSTATE.INVALID){
				callStatus = false;
				break;
			}
			
			// A null list and an empty list are both rejected, for categories and for parameters
			// alike.
			if(cacheArg.categorieList == null){
				return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
			}
			
			if(cacheArg.categorieList.Count == 0){
				return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
			}
			
			if(cacheArg.paramList == null){
				return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
			}
			
			if(cacheArg.paramList.Count == 0){
				return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
			}
			
			//categorieListの大きさを元にmultiかsingleかを決める
			if(cacheArg.paramList.Count == cacheArg.categorieList.Count){
				// Equal counts pair each category with its own order parameter. This test comes
				// first, so one category with one parameter also takes this branch.
				callStatus = WiiUNexPlugin.Ranking_GetCachedTopXRankingsAsync(ref cacheArg.asyncId,ref cacheArg.categorieList,ref cacheArg.paramList,cacheArg.timeOut);
			}else if(cacheArg.paramList.Count == 1){
				// A single parameter is shared by every category. Three categories with one
				// parameter take this branch; three categories with two parameters fall through to
				// IRREGULAR_PARAMETER.
				WUNP_RANKINGORDER param =cacheArg.paramList[0];
				callStatus = WiiUNexPlugin.Ranking_GetCachedTopXRankingsAsync(ref cacheArg.asyncId,ref cacheArg.categorieList,ref param,cacheArg.timeOut);
			}else{
				return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
			}
			
			if(callStatus){
				GuidelineSafeRanking(1);
			}
			
			ret = CoreAfter(callStatus,cacheArg);
			
		}while(false);
		
		return ret;
	}
	
	//RankConvfunc
	public void GetOrderParam(ref WUNP_RANKINGORDER pRnkOrder){
		// Copies the inspector ordering fields into pRnkOrder. The Byte casts keep only the low 8
		// bits under the default unchecked arithmetic, so an m_GetGroupnum of 300 becomes 44.
		pRnkOrder.orderCalc	= m_GetOrdercalc;
		pRnkOrder.groupIndex= m_GetGroupindex;
		pRnkOrder.groupNum	= (Byte) m_GetGroupnum;
		pRnkOrder.timeScope	= m_GetTimescope;
		uint _get_offset	= 0;
		// Text that is not a valid UInt32 leaves the offset at 0: "abc", "-5" and null all give 0,
		// while "20" gives 20.
		if(!UInt32.TryParse(m_GetOffset,out _get_offset)){
			_get_offset		= 0;
		}
		pRnkOrder.offset	= _get_offset;
		// The default of 10 passes through unchanged; 256 would become 0 by the same truncation.
		pRnkOrder.length	= (Byte) m_GetLength;
	}
	
	public uint GetCategory(){
		uint _get_category = 0;
		// Same parsing rule as the offset: anything that is not a valid uint, such as "-1" or "x",
		// becomes category 0.
		if(!uint.TryParse(m_GetCategory,out _get_category)){
			_get_category = 0;
		}
		return _get_category;
	}
	
	public RankingMode GetRankingMode(){
		return m_GetMode;
	}
	
	public StatsFlag GetStatsFlag(){
		return m_GetFlag;
	}
	
	public uint GetInspectorPID(){
		uint _get_inspector_pid = 0;
		// A null or non-numeric m_StrGetRankPid yields 0, which is then both stored in
		// m_GetRankPid and returned.
		if(!uint.TryParse(m_StrGetRankPid,out _get_inspector_pid)){
			_get_inspector_pid = 0;
		}
		
		m_GetRankPid = _get_inspector_pid;
		
		return m_GetRankPid;
	}
	
	public void GetScoreParam(ref WUNP_RANKINGSCORE pRnkScore){
		uint _PreGet = 0;
		// Category parse with a fallback of 0, as in GetCategory but reading m_UpCategory.
		if(uint.TryParse(m_UpCategory,out _PreGet)){
			pRnkScore.category = _PreGet;
		}else{
			pRnkScore.category = 0;
		}

		// The score is always written as 0 here, so a caller wanting a real score must assign
		// pRnkScore.score after this call.
		pRnkScore.score		= 0;
		pRnkScore.orderBy = m_UpOrderby;
		pRnkScore.updateMode = m_UpMode;
		// Group values are truncated to a byte: 256 gives 0 and 257 gives 1.
		pRnkScore.group0	= (Byte)m_UpGroup0;
		pRnkScore.group1	= (Byte)m_UpGroup1;
		UInt64 _NewGet = 0;
		// Accepts the full 64-bit unsigned range, up to "18446744073709551615"; anything else
		// gives 0.
		if(UInt64.TryParse(m_UpParam,out _NewGet)){
			pRnkScore.param = _NewGet;
		}else{
			pRnkScore.param = 0;
		}
	}
	
	public void GetCommonParam(ref List<byte> pCommon){
		
		// Appends rather than replaces, so calling this twice on the same list doubles the text.
		// Encoding.Unicode is UTF-16 little-endian, so "AB" adds 4 bytes. pCommon must be a list,
		// not null.
		pCommon.AddRange(System.Text.Encoding.Unicode.GetBytes(m_CommonText));
	}
	
	public WUNC_Core.ASYNCSTATE RankingGUI(GETRANK_ARG getArg){
		// The first call moves the state to NOW before GetRankAsync runs, so even a refused
		// request leaves it at NOW. Later calls return RANKING_GUI_RUNNING until innerCoreCallback
		// sets SUCCESS or ERROR. Those two states redraw on every call until ResetGUI is called.
		if(m_GetResultProgress == GETRANKING_PROGRESS.NONE){
			m_GetResultProgress = GETRANKING_PROGRESS.NOW;
			return GetRankAsync(getArg);
		}else if(m_GetResultProgress == GETRANKING_PROGRESS.NOW){
			return WUNC_Core.ASYNCSTATE.RANKING_GUI_RUNNING;
		}else if(m_GetResultProgress == GETRANKING_PROGRESS.ERROR){
			// The error drawer does not read the result passed to it. m_RankResult still holds the
			// previous success, or the initial empty result.
			InrRankingGUIError(m_RankResult);
			return WUNC_Core.ASYNCSTATE.RANKING_GUI_ERROR;
		}else if(m_GetResultProgress == GETRANKING_PROGRESS.SUCCESS){
			InrRankingGUI(m_RankResult);
			return WUNC_Core.ASYNCSTATE.RANKING_GUI_DISPLAY;
		}else{
			return WUNC_Core.ASYNCSTATE.INVALID;
		}
	}
	
	/// <summary>
	/// Draws the given result directly, bypassing the progress state and m_RankResult.
	/// </summary>
	public void RankingGUI(WUNP_RANKINGRESULT rnkResult){
		InrRankingGUI(rnkResult);
	}
	
	private void InrRankingGUI(WUNP_RANKINGRESULT rnkResult){
		
		// Skin設定がnullでない場合はSkin変更
		if(m_GuiSkin != null){
			// GUI.skin is global and is not restored here, so the skin stays in effect for GUI
			// code that runs later in the same pass.
			GUI.skin = m_GuiSkin;
		}
		
		//Repaint時に画面サイズを保持する
		if(Event.current.type == EventType.Repaint){
			// Layout and Repaint run as separate events. Because the size is cached only during
			// Repaint, Layout events compute sizes from the previous Repaint's values.
			m_ScreenWidth	= Screen.width;
			m_ScreenHeight	= Screen.height;
		}
		
		Rect _rect_area = new Rect();
		Rect _rect_guitable = new Rect();
		float _width = 0;
		float _height = 0;
		float _x; float _y;
		
		//サイズを決定する処理
		if(m_GuiSizeType == GUISIZE_TYPE.PIXEL){
			// PIXEL mode ignores the screen size entirely.
			_width	= m_RnkBoardSize.x;
			_height	= m_RnkBoardSize.y;
		}else if(m_GuiSizeType == GUISIZE_TYPE.PERCENTAGE){
			// Example: a 1280x720 screen with a percentage of (50, 50) gives a 640x360 board.
			_width	= m_ScreenWidth * (m_RnkBoardPercentage.x/100f);
			_height	= m_ScreenHeight* (m_RnkBoardPercentage.y/100f);
		}
		
		//位置決定処理
		if(m_GuiPosType == GUIPOSITION_TYPE.ALIGN){
			if(m_GuiPosAlign_v == GUIPOSITION_ALIGN_V.TOP){
				_y = m_GuiPosMargin_v;
			}else if(m_GuiPosAlign_v == GUIPOSITION_ALIGN_V.CENTER){
				// CENTER example: a 720-high screen, 360-high board and margin 10 give y = 360 −
				// 180 + 10 = 190.
				_y = (m_ScreenHeight/2f) - _height/2f + m_GuiPosMargin_v;
			}else if(m_GuiPosAlign_v == GUIPOSITION_ALIGN_V.BOTTOM){
				// BOTTOM example: the same numbers give y = 720 − 360 − 10 = 350, which leaves the
				// bottom edge 10 pixels above the screen's.
				_y = (m_ScreenHeight) - _height - m_GuiPosMargin_v;
			}else{
				// Reached only for values outside the named enum members.
				_y = 0;
			}
			
			if(m_GuiPosAlign_h == GUIPOSITION_ALIGN_H.LEFT){
				_x = m_GuiPosMargin_h;
			}else if(m_GuiPosAlign_h == GUIPOSITION_ALIGN_H.CENTER){
				// CENTER example: a 1280-wide screen, 640-wide board and margin 10 give x = 640 −
				// 320 + 10 = 330.
				_x = (m_ScreenWidth/2f) - (_width/2f) + m_GuiPosMargin_h;
			}else if(m_GuiPosAlign_h == GUIPOSITION_ALIGN_H.RIGHT){
				// RIGHT example: the same numbers give x = 1280 − 640 − 10 = 630.
				_x = m_ScreenWidth - _width - m_GuiPosMargin_h;
			}else{
				_x = 0;
			}
		}else{ //GUIPOSITION_TYPE.INPUT
			// INPUT mode ignores the align settings and the margins.
			_x		= m_RnkBoardPosition.x;
			_y		= m_RnkBoardPosition.y;
		}
		
		_rect_area = new Rect(_x,_y,_width,_height);
		// The table area sits below the title strip. For a 360-high board with the default
		// 24-pixel title, it starts at y + 24 and is 336 high.
		_rect_guitable = new Rect(_x,_y + m_TitleHeight,_width,_height - m_TitleHeight);
		
		GUILayout.BeginArea(_rect_area);           // 四角の領域を作る
		
		// The title box spans the whole board and acts as its background; the table area is drawn
		// over it afterward.
		GUILayout.Box(m_ScoreboardTitle, GUILayout.Width(_width), GUILayout.Height(_height));
		
		GUILayout.EndArea();
		
		GUILayout.BeginArea(_rect_guitable);           // 四角の領域を作る

		//成績が1件以上保持されていることが前提
		if(rnkResult.rankDataList.Count > 0){
			
			// The scroll view is sized to the table area, and its position is read back so
			// scrolling persists between calls.
			m_ScrollBarPosition = GUILayout.BeginScrollView(m_ScrollBarPosition,GUILayout.Width(_width),GUILayout.Height(_height - m_TitleHeight));
			
			//横並び、一行づつ
			GUILayout.BeginHorizontal("box");
			//一行ごとに内容を並べる
			
			int cnt;
			// Columns are drawn left to right in m_ColumnList order, and any column whose GUIINDEX
			// flag is off is skipped. Each column loops over rankDataList separately, so rows line
			// up only because each column emits one label per entry.
			for(cnt=0;cnt<m_ColumnList.Count;cnt++){
				int cnt2;
				
				switch(m_ColumnList[cnt].indexType){
				case GUIINDEX_NUM.ORDER:
					// A positive result means the bit is set. The largest flag, 256, is still a
					// positive int, so the same test works for every column.
					if(((int)m_GuiIndex & (int)GUIINDEX.ORDER) > 0){
						GUILayout.BeginVertical("box",GUILayout.Width(m_ColumnOrder));
						GUILayout.Label(m_ColumnOrderTitle);
						for(cnt2 =0 ;cnt2 < rnkResult.rankDataList.Count; cnt2++){
							// Concatenating with string.Empty formats the value through ToString.
							GUILayout.Label(string.Empty + rnkResult.rankDataList[cnt2].order);
						}
						GUILayout.EndVertical();
					}
					break;
				case GUIINDEX_NUM.PID:
					if(((int)m_GuiIndex & (int)GUIINDEX.PID) > 0){
						GUILayout.BeginVertical("box",GUILayout.Width(m_ColumnPid));
						GUILayout.Label(m_ColumnPidTitle);
						for(cnt2 =0 ;cnt2 < rnkResult.rankDataList.Count; cnt2++){
							GUILayout.Label(string.Empty + rnkResult.rankDataList[cnt2].principalId);
						}
						GUILayout.EndVertical();
					}
					break;
				case GUIINDEX_NUM.UID:
					if(((int)m_GuiIndex & (int)GUIINDEX.UID) > 0){
						GUILayout.BeginVertical("box",GUILayout.Width(m_ColumnUid));
						GUILayout.Label(m_ColumnUidTitle);
						for(cnt2 =0 ;cnt2 < rnkResult.rankDataList.Count; cnt2++){
							GUILayout.Label(string.Empty + rnkResult.rankDataList[cnt2].nexUniqueId);
						}
						GUILayout.EndVertical();
					}
					break;
				case GUIINDEX_NUM.CATEGORY:
					if(((int)m_GuiIndex & (int)GUIINDEX.CATEGORY) > 0){
						GUILayout.BeginVertical("box",GUILayout.Width(m_ColumnCategory));
						GUILayout.Label(m_ColumnCategoryTitle);
						for(cnt2 =0 ;cnt2 < rnkResult.rankDataList.Count; cnt2++){
							GUILayout.Label(string.Empty + rnkResult.rankDataList[cnt2].category);
						}
						GUILayout.EndVertical();
					}
					break;
				case GUIINDEX_NUM.SCORE:
					if(((int)m_GuiIndex & (int)GUIINDEX.SCORE) > 0){
						GUILayout.BeginVertical("box",GUILayout.Width(m_ColumnScore));
						GUILayout.Label(m_ColumnScoreTitle);
						for(cnt2 =0 ;cnt2 < rnkResult.rankDataList.Count; cnt2++){
							GUILayout.Label(string.Empty + rnkResult.rankDataList[cnt2].score);
						}
						GUILayout.EndVertical();
					}
					break;
				case GUIINDEX_NUM.GROUP0:
					if(((int)m_GuiIndex & (int)GUIINDEX.GROUP0) > 0){
						GUILayout.BeginVertical("box",GUILayout.Width(m_ColumnGroup0));
						GUILayout.Label(m_ColumnGroup0Title);
						for(cnt2 =0 ;cnt2 < rnkResult.rankDataList.Count; cnt2++){
							GUILayout.Label(string.Empty + rnkResult.rankDataList[cnt2].group0);
						}
						GUILayout.EndVertical();
					}
					break;
				case GUIINDEX_NUM.GROUP1:
					if(((int)m_GuiIndex & (int)GUIINDEX.GROUP1) > 0){
						GUILayout.BeginVertical("box",GUILayout.Width(m_ColumnGroup1));
						GUILayout.Label(m_ColumnGroup1Title);
						for(cnt2 =0 ;cnt2 < rnkResult.rankDataList.Count; cnt2++){
							GUILayout.Label(string.Empty + rnkResult.rankDataList[cnt2].group1);
						}
						GUILayout.EndVertical();
					}
					break;
				case GUIINDEX_NUM.PARAM:
					if(((int)m_GuiIndex & (int)GUIINDEX.PARAM) > 0){
						GUILayout.BeginVertical("box",GUILayout.Width(m_ColumnParam));
						GUILayout.Label(m_ColumnParamTitle);
						for(cnt2 =0 ;cnt2 < rnkResult.rankDataList.Count; cnt2++){
							GUILayout.Label(string.Empty + rnkResult.rankDataList[cnt2].param);
						}
						GUILayout.EndVertical();
					}
					break;
				case GUIINDEX_NUM.COMMON:
					if(((int)m_GuiIndex & (int)GUIINDEX.COMMON) > 0){
						GUILayout.BeginVertical("box",GUILayout.Width(m_ColumnCommon));
						GUILayout.Label(m_ColumnCommonTitle);
						for(cnt2 =0 ;cnt2 < rnkResult.rankDataList.Count; cnt2++){
							// The bytes are decoded as UTF-16, the same encoding GetCommonParam
							// writes. An entry with no common data shows an empty label.
							byte[] _get_commondata = rnkResult.rankDataList[cnt2].commonData.ToArray();
							string _getdata = string.Empty;
							if(_get_commondata.Length > 0){
								_getdata = System.Text.Encoding.Unicode.GetString(_get_commondata);
							}
							GUILayout.Label(string.Empty + _getdata);
						}
						GUILayout.EndVertical();
					}
					break;
				default:
					break;
				}
			}
			
			GUILayout.EndHorizontal();
			
			GUILayout.EndScrollView();
			
		}else{
			GUILayout.BeginVertical("box");
			// Shown when the result has zero entries. rankDataList itself must be non-null,
			// because its Count is read first.
			GUILayout.Label("None Ranking Result");
			GUILayout.EndVertical();
		}
		
		GUILayout.EndArea();
		
	}
	
	/// <summary>
	/// Unlike InrRankingGUI, this ignores the size and position modes and always draws at
	/// m_RnkBoardPosition with m_RnkBoardSize.
	/// </summary>
	private void InrRankingGUIError(WUNP_RANKINGRESULT rnkResult){
		// Skin設定がnullでない場合はSkin変更
		if(m_GuiSkin != null){
			GUI.skin = m_GuiSkin;
		}
		
		Rect _rect_area = new Rect(m_RnkBoardPosition.x,m_RnkBoardPosition.y,m_RnkBoardSize.x,m_RnkBoardSize.y);
		Rect _rect_guitable = new Rect(m_RnkBoardPosition.x,m_RnkBoardPosition.y + m_TitleHeight,m_RnkBoardSize.x,m_RnkBoardSize.y - m_TitleHeight);
		
		GUILayout.BeginArea(_rect_area);           // 四角の領域を作る
		
		GUILayout.Box(m_ScoreboardTitle, GUILayout.Width(m_RnkBoardSize.x), GUILayout.Height(m_RnkBoardSize.y));
		
		GUILayout.EndArea();
		
		GUILayout.BeginArea(_rect_guitable);           // 四角の領域を作る

		GUILayout.BeginVertical("box");
		// Fixed message; no error detail from the result is shown.
		GUILayout.Label("Error Get Ranking");
		GUILayout.EndVertical();

		
		GUILayout.EndArea();
	}
	
	public void ResetGUI(){
		// The next RankingGUI call issues a fresh fetch. m_RankResult is kept, and a completion
		// still in flight will later set SUCCESS or ERROR.
		m_GetResultProgress = GETRANKING_PROGRESS.NONE;
	}
	
	/// <summary>
	/// Routes plugin completions by request kind. A successful UNIQUEID completion writes the
	/// current unique ID into the argument, clears uniqueIdUseCurrentLogin and reissues the
	/// request. A successful INIT completion reissues the same argument. Every other case ends
	/// the request and calls the user callback.
	/// </summary>
	protected override void innerCoreCallback(bool ret,WUNP_ASYNCRESULT pluginResult,WUNC_Core.ASYNCRESULT assetResult,WUNC_Core.CORE_ARG coreArg,CALLBACK_CASE callbackCase){
		
		// Each branch casts coreArg to the argument type that matches asyncNum. Any asyncNum
		// outside these cases is ignored.
		switch(coreArg.asyncNum){
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRANKING:
			// Reached only after a successful lookup. It fills the unique ID, and clearing the
			// flag before reissuing keeps the next pass from asking for the unique ID again.
			if(callbackCase == WUNC_Core.CALLBACK_CASE.UNIQUEID && ret != false){ 
				WUNA_Ranking.GETRANK_ARG	getArg	= (WUNA_Ranking.GETRANK_ARG)coreArg;
				getArg.uniqueIdUseCurrentLogin = false;
				getArg.uniqueId = WUNC_Core.GetUid();
				this.GetRankAsync(getArg);
			}else if(callbackCase == CALLBACK_CASE.INIT && ret != false){
				// A successful INIT completion reissues the same object, which passes through
				// CoreBefore again.
				this.GetRankAsync((WUNA_Ranking.GETRANK_ARG)coreArg);
			}else{
				WUNA_Ranking.GETRANK_ARG	getArg	= (WUNA_Ranking.GETRANK_ARG)coreArg;
				
				// Both the progress state and m_RankResult are updated only inside this check, so
				// a RankingGUI fetch on an argument without a callback stays at NOW.
				if(getArg.callback!=null){
					WUNP_RANKINGRESULT _RnkResult = new WUNP_RANKINGRESULT();

					// ERROR is set first and overwritten on success. A failed UNIQUEID or INIT
					// step also ends here, so it shows as ERROR.
					m_GetResultProgress = GETRANKING_PROGRESS.ERROR;

					if(ret == true){
						// The same freshly filled struct is stored for the GUI and passed to the
						// callback.
						WiiUNexPlugin.Ranking_GetRankingResult(ref pluginResult, ref _RnkResult);
						m_RankResult = _RnkResult;
						m_GetResultProgress = GETRANKING_PROGRESS.SUCCESS;
					}
					
					//Coreの完了時点でコールバックを登録する処理に移行する
					getArg.callback(ret,assetResult,_RnkResult);
				}
			}
			break;
			
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRANKINGBYPIDLIST:
			if(callbackCase == WUNC_Core.CALLBACK_CASE.UNIQUEID && ret != false){ 
				WUNA_Ranking.GETRANK_BYPIDLIST_ARG	getbyPIDArg	= (WUNA_Ranking.GETRANK_BYPIDLIST_ARG)coreArg;
				getbyPIDArg.uniqueIdUseCurrentLogin = false;
				getbyPIDArg.uniqueId = WUNC_Core.GetUid();
				this.GetRankByPIDListAsync(getbyPIDArg);
			}else if(callbackCase == CALLBACK_CASE.INIT && ret != false){
				this.GetRankByPIDListAsync((WUNA_Ranking.GETRANK_BYPIDLIST_ARG)coreArg);
			}else{
				WUNA_Ranking.GETRANK_BYPIDLIST_ARG	getbyPIDArg	= (WUNA_Ranking.GETRANK_BYPIDLIST_ARG)coreArg;
				if(getbyPIDArg.callback!=null){
					WUNP_RANKINGRESULT 	_RnkResult = new WUNP_RANKINGRESULT();
					if(ret == true){
						// Read only on success; on failure the callback gets the empty result
						// built just above.
						WiiUNexPlugin.Ranking_GetRankingByPIDListResult(ref pluginResult, ref _RnkResult);
					}
					//Coreの完了時点でコールバックを登録する処理に移行する
					getbyPIDArg.callback(ret,assetResult,_RnkResult);
				}
			}
			break;
			
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETRANKINGBYUIDLIST:
				if(callbackCase == WUNC_Core.CALLBACK_CASE.UNIQUEID && ret != false){ 
					WUNA_Ranking.GETRANK_BYUIDLIST_ARG	getbyUIDArg	= (WUNA_Ranking.GETRANK_BYUIDLIST_ARG)coreArg;
					getbyUIDArg.uniqueIdUseCurrentLogin = false;
					getbyUIDArg.uniqueId = WUNC_Core.GetUid();
					this.GetRankByUIDListAsync(getbyUIDArg);
				}else if(callbackCase == CALLBACK_CASE.INIT && ret != false){
					this.GetRankByUIDListAsync((WUNA_Ranking.GETRANK_BYUIDLIST_ARG)coreArg);
				}else{
					WUNA_Ranking.GETRANK_BYUIDLIST_ARG	getbyUIDArg	= (WUNA_Ranking.GETRANK_BYUIDLIST_ARG)coreArg;
					if(getbyUIDArg.callback!=null){
						WUNP_RANKINGRESULT 	_RnkResult = new WUNP_RANKINGRESULT();
						if(ret == true){
							// Same rule as the PID list: the plugin result is read only when ret
							// is true.
							WiiUNexPlugin.Ranking_GetRankingByUIDListResult(ref pluginResult, ref _RnkResult);
						}
						//Coreの完了時点でコールバックを登録する処理に移行する
						getbyUIDArg.callback(ret,assetResult,_RnkResult);
					}
				}
			break;
			
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETAPPROXORDER:
				if(callbackCase == WUNC_Core.CALLBACK_CASE.UNIQUEID && ret != false){ 
					WUNA_Ranking.GET_APPROX_ARG	getappArg	= (WUNA_Ranking.GET_APPROX_ARG)coreArg;
					getappArg.uniqueIdUseCurrentLogin = false;
					getappArg.uniqueId = WUNC_Core.GetUid();
					this.GetApproxOrderAsync(getappArg);
				}else if(callbackCase == CALLBACK_CASE.INIT && ret != false){
					this.GetApproxOrderAsync((WUNA_Ranking.GET_APPROX_ARG)coreArg);
				}else{
					WUNA_Ranking.GET_APPROX_ARG	getappArg	= (WUNA_Ranking.GET_APPROX_ARG)coreArg;
					if(getappArg.callback!=null){
						// Stays 0 unless the request succeeded.
						UInt32 getappRank = 0;
						if(ret == true){
							WiiUNexPlugin.Ranking_GetApproxOrderResult(ref pluginResult, ref getappRank);
						}
						//Coreの完了時点でコールバックを登録する処理に移行する
						getappArg.callback(ret,assetResult,getappRank);
					}
				}
			break;
			
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_UPLOADSCORE:
				if(callbackCase == WUNC_Core.CALLBACK_CASE.UNIQUEID && ret != false){ 
					WUNA_Ranking.UPLOADRANK_ARG uploadArg	= (WUNA_Ranking.UPLOADRANK_ARG)coreArg;
					uploadArg.uniqueIdUseCurrentLogin = false;
					uploadArg.uniqueId = WUNC_Core.GetUid();
					this.UploadAsync(uploadArg);
				}else if(callbackCase == CALLBACK_CASE.INIT && ret != false){
					this.UploadAsync((WUNA_Ranking.UPLOADRANK_ARG)coreArg);
				}else{
					WUNA_Ranking.UPLOADRANK_ARG uploadArg	= (WUNA_Ranking.UPLOADRANK_ARG)coreArg;
					if(uploadArg.callback!=null){
						//Coreの完了時点でコールバックを登録する処理に移行する
						uploadArg.callback(ret,assetResult);
					}
				}
			break;
			
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_DELETESCORE:
				if(callbackCase == WUNC_Core.CALLBACK_CASE.UNIQUEID && ret != false){ 
					WUNA_Ranking.DELETERANK_ARG deleteArg	= (WUNA_Ranking.DELETERANK_ARG)coreArg;
					deleteArg.uniqueIdUseCurrentLogin = false;
					deleteArg.uniqueId = WUNC_Core.GetUid();
					this.DeleteAsync(deleteArg);
				}else if(callbackCase == CALLBACK_CASE.INIT && ret != false){
					this.DeleteAsync((WUNA_Ranking.DELETERANK_ARG)coreArg);
				}else{
					WUNA_Ranking.DELETERANK_ARG deleteArg	= (WUNA_Ranking.DELETERANK_ARG)coreArg;
					if(deleteArg.callback!=null){
						//Coreの完了時点でコールバックを登録する処理に移行する
						deleteArg.callback(ret,assetResult);
					}
				}
			break;
			
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_UPLOADCOMMONDATA:
				if(callbackCase == WUNC_Core.CALLBACK_CASE.UNIQUEID && ret != false){ 
					WUNA_Ranking.UPLOADCOMMON_ARG uploadArg	= (WUNA_Ranking.UPLOADCOMMON_ARG)coreArg;
					uploadArg.uniqueIdUseCurrentLogin = false;
					uploadArg.uniqueId = WUNC_Core.GetUid();
					this.UploadCommonAsync(uploadArg);
				}else if(callbackCase == CALLBACK_CASE.INIT && ret != false){
					this.UploadCommonAsync((WUNA_Ranking.UPLOADCOMMON_ARG)coreArg);
				}else{
					WUNA_Ranking.UPLOADCOMMON_ARG uploadArg	= (WUNA_Ranking.UPLOADCOMMON_ARG)coreArg;
					if(uploadArg.callback!=null){
						//Coreの完了時点でコールバックを登録する処理に移行する
						uploadArg.callback(ret,assetResult);
					}
				}
			break;
			
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETCOMMONDATA:
				if(callbackCase == WUNC_Core.CALLBACK_CASE.UNIQUEID && ret != false){ 
					WUNA_Ranking.GETCOMMON_ARG getArg	= (WUNA_Ranking.GETCOMMON_ARG)coreArg;
					getArg.uniqueIdUseCurrentLogin = false;
					getArg.uniqueId = WUNC_Core.GetUid();
					this.GetCommonAsync(getArg);
				}else if(callbackCase == CALLBACK_CASE.INIT && ret != false){
					this.GetCommonAsync((WUNA_Ranking.GETCOMMON_ARG)coreArg);
				}else{
					WUNA_Ranking.GETCOMMON_ARG getArg	= (WUNA_Ranking.GETCOMMON_ARG)coreArg;
					if(getArg.callback!=null){
						List<byte> _bytelist = new List<byte>();
						if(ret == true){
							// The list is filled only on success and is otherwise passed on empty.
							WiiUNexPlugin.Ranking_GetCommonDataResult(ref pluginResult, ref _bytelist);
						}
						//Coreの完了時点でコールバックを登録する処理に移行する
						getArg.callback(ret,assetResult,_bytelist);
					}
				}
			break;
			
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_DELETECOMMONDATA:
				if(callbackCase == WUNC_Core.CALLBACK_CASE.UNIQUEID && ret != false){ 
					WUNA_Ranking.DELETECOMMON_ARG deleteArg	= (WUNA_Ranking.DELETECOMMON_ARG)coreArg;
					deleteArg.uniqueIdUseCurrentLogin = false;
					deleteArg.uniqueId = WUNC_Core.GetUid();
					this.DeleteCommonAsync(deleteArg);
				}else if(callbackCase == CALLBACK_CASE.INIT && ret != false){
					this.DeleteCommonAsync((WUNA_Ranking.DELETECOMMON_ARG)coreArg);
				}else{
					WUNA_Ranking.DELETECOMMON_ARG deleteArg	= (WUNA_Ranking.DELETECOMMON_ARG)coreArg;
					if(deleteArg.callback!=null){
						//Coreの完了時点でコールバックを登録する処理に移行する
						deleteArg.callback(ret,assetResult);
					}
				}
			break;
			
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETSTATS:
				// There is no UNIQUEID branch for stats. Any completion other than a successful
				// INIT, including a failed one, ends the request and calls the callback.
				if(callbackCase == CALLBACK_CASE.INIT && ret != false){
					this.GetStatsAsync((WUNA_Ranking.GETSTATS_ARG)coreArg);
				}else{
					WUNA_Ranking.GETSTATS_ARG getArg	= (WUNA_Ranking.GETSTATS_ARG)coreArg;
					if(getArg.callback!=null){
						WUNP_RANKINGSTATS _stats = new WUNP_RANKINGSTATS();
						if(ret == true){
							WiiUNexPlugin.Ranking_GetStatsResult(ref pluginResult, ref _stats);
						}
						//Coreの完了時点でコールバックを登録する処理に移行する
						getArg.callback(ret,assetResult,_stats);
					}
				}
			break;
			
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_CHANGEATTRIBUTES:
				if(callbackCase == WUNC_Core.CALLBACK_CASE.UNIQUEID && ret != false){ 
					WUNA_Ranking.CHANGE_ATTRIBUTE_ARG changeArg	= (WUNA_Ranking.CHANGE_ATTRIBUTE_ARG)coreArg;
					changeArg.uniqueIdUseCurrentLogin = false;
					changeArg.uniqueId = WUNC_Core.GetUid();
					this.ChangeAttributesAsync(changeArg);
				}else if(callbackCase == CALLBACK_CASE.INIT && ret != false){
					this.ChangeAttributesAsync((WUNA_Ranking.CHANGE_ATTRIBUTE_ARG)coreArg);
				}else{
					WUNA_Ranking.CHANGE_ATTRIBUTE_ARG changeArg	= (WUNA_Ranking.CHANGE_ATTRIBUTE_ARG)coreArg;
					if(changeArg.callback!=null){
						//Coreの完了時点でコールバックを登録する処理に移行する
						changeArg.callback(ret,assetResult);
					}
				}
			break;
			
			case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_GETCACHEDTOPXRANKINGS:
				// Same shape as stats: a successful INIT reissues, and every other completion
				// delivers results or an empty list.
				if(callbackCase == CALLBACK_CASE.INIT && ret != false){
					this.GetCachedTopXRankingsAsync((WUNA_Ranking.GET_CACHERANK_ARG)coreArg);
				}else{
					WUNA_Ranking.GET_CACHERANK_ARG getArg	= (WUNA_Ranking.GET_CACHERANK_ARG)coreArg;
					if(getArg.callback!=null){
						List<WUNP_RANKINGCACHEDRESULT> _results = new List<WUNP_RANKINGCACHEDRESULT>();
						if(ret == true){
							WiiUNexPlugin.Ranking_GetCachedTopXRankingsResult(ref pluginResult, ref _results);
						}
						//Coreの完了時点でコールバックを登録する処理に移行する
						getArg.callback(ret,assetResult,_results);
					}
				}
			break;
		}
		
	}
	
	/// <summary>
	/// Records one access of the given type and reports whether more than 15 accesses of that type
	/// fall within 300 seconds of the newest one. Every request method here passes type 1.
	/// </summary>
	private bool GuidelineSafeRanking(int type){
		bool flag = false;
		GUIDELINE_ACCESS_FREQUENCY gaf = new GUIDELINE_ACCESS_FREQUENCY();
		gaf.type = type;
		gaf.time = Time.realtimeSinceStartup;
		// Inserting at index 0 keeps the list newest-first, which the trimming loop below relies
		// on.
		s_SafeGuidelineRankingList.Insert(0,gaf);
		
		int cnt;
		
		for(cnt=0;cnt<s_SafeGuidelineRankingList.Count;cnt++){
			GUIDELINE_ACCESS_FREQUENCY newGaf = s_SafeGuidelineRankingList[0];
			// Trimming example: accesses at 0, 100 and 350 seconds give [350, 100, 0]. At index 1
			// the gap is 250, which is kept; at index 2 the gap is 350, so index 2 and everything
			// after it are removed, leaving [350, 100].
			if(newGaf.time - s_SafeGuidelineRankingList[cnt].time > (60f * 5f)){
				//古いデータ発見
				s_SafeGuidelineRankingList.RemoveRange(cnt,s_SafeGuidelineRankingList.Count - cnt);
				break;
			}
		}

		int cnt1=0;
		for(cnt=0;cnt<s_SafeGuidelineRankingList.Count;cnt++){
			// Only entries of the same type count toward the limit.
			if(s_SafeGuidelineRankingList[cnt].type == type){
				cnt1++;
			}
		}
		
		//ガイドライン審査対応
		//5分間で15回以上呼び出したら警告を流す。
		if(cnt1 > 15){
			// The test is strictly greater than 15, so the sixteenth access inside the window is
			// the first to set the flag.
			flag=true;
			switch(type){
			// Type 0 only sets the flag; nothing is logged.
			case 0:
				//今回のバージョンで情報量が多いActivityクエリはありません。
				//今後のバージョンでアクティビティを行った場合は5分以内に15回以上の実行をすると、ガイドライン審査通らないかもしれないので、回数へらしてください
				break;
			case 1:
				// Logged for every access past the fifteenth while the window stays full.
				WUNC_Core.WUNC_LOG("The ranking server was accessed more than 15 times in five minutes.");
				break;
			}
		}
		
		// The request methods ignore this value, so exceeding the limit never blocks a request.
		return flag;
	}
}
