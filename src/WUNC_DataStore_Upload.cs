/*
 * Starts asynchronous data store requests through WiiUNexPlugin and reports each result to a
 * delegate the caller supplies. The requests cover posting objects and metadata, completing
 * suspended posts, updating, changing metadata, perpetuating, rating, resetting ratings and
 * touching objects. Each start method clones its argument and asks CoreBefore whether to proceed;
 * if allowed, and if list validation passes, it calls the plugin with fields of the clone and
 * hands the plugin's accept flag to CoreAfter. When innerCoreCallback runs for that request, a
 * successful INIT re-enters the same start method, and any other outcome reads typed results and
 * invokes the callback. Helper methods turn this component's serialized inspector fields into post
 * and change-meta parameter structs, remapping flag bits on the way. They also gather those
 * structs from direct child objects marked CHILD_UPLOAD or CHILD_CHANGEMETA for list requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WUNC_DataStore_Upload : WUNC_DataStore_Core
{
    /// <summary>
    /// Values stored in this enum are not what the plugin receives. GetChangeMetaParam shifts bits
    /// 0x02 to 0x1FE down by one and keeps 0x200 as it is, so a stored bit 0x01 and anything above
    /// 0x200 are dropped.
    /// </summary>
    [Flags]
    public enum ModificationFlag
    {
        MODIFICATION_FLAG_NONE = 0x00, // modification取り消し

        MODIFICATION_FLAG_NAME = 0x01,                    // 変更予約しているObjectの名前
        MODIFICATION_FLAG_ACCESS_PERMISSION = 0x02,       // 変更予約しているオブジェクトへのアクセス権限の設定
        MODIFICATION_FLAG_UPDATE_PERMISSION = 0x04,       // 変更予約しているオブジェクトへの更新権限の設定
        MODIFICATION_FLAG_PERIOD = 0x08,                  // 変更予約しているデータストアオブジェクトの有効期限
        MODIFICATION_FLAG_METABINARY = 0x10,              // 変更予約しているオブジェクトのメタバイナリ。
        MODIFICATION_FLAG_TAGS = 0x20,                    // 変更予約しているオブジェクトに付けられたタグ。
        MODIFICATION_FLAG_UPDATED_TIME = 0x40,            // 変更予約しているデータストアオブジェクトの最終更新時刻。
        MODIFICATION_FLAG_DATA_TYPE = 0x80,               // 変更予約しているオブジェクトのおおまかな内容の分類を示す整数値。
        /// <summary>
        /// STATUS is the one bit that GetChangeMetaParam forwards without shifting.
        /// </summary>
        MODIFICATION_FLAG_STATUS = 0x200                  // 変更予約しているオブジェクトのステータス。
    }

    // 各評価スロットにおける変更の設定。複数設定できる
    [Flags]
    public enum ComparisonFlag
    {
        /// <summary>
        /// GetChangeMetaParam reads only the low byte shifted down by one plus bits 0x100 and 0x200
        /// of a stored value. Bit 0x01 here and bits above 0x200 therefore have no effect of their
        /// own.
        /// </summary>
        COMPARISON_FLAG_NONE = 0x00, // 条件を無効にする
        COMPARISON_FLAG_NAME = 0x01,                    // 変更対象オブジェクトの名前
        COMPARISON_FLAG_ACCESS_PERMISSION = 0x02,       // 変更対象オブジェクトへのアクセス権限の設定
        COMPARISON_FLAG_UPDATE_PERMISSION = 0x04,       // 変更対象オブジェクトへの更新権限の設定
        COMPARISON_FLAG_PERIOD = 0x08,                  // 変更対象オブジェクトの有効期限
        COMPARISON_FLAG_METABINARY = 0x10,              // 変更対象オブジェクトのメタバイナリ。
        COMPARISON_FLAG_TAGS = 0x20,                    // 変更対象オブジェクトに付けられたタグ。
        COMPARISON_FLAG_DATA_TYPE = 0x40,               // 変更対象オブジェクトのおおまかな内容の分類を示す整数値。
        /// <summary>
        /// Bit 0x100 is passed to the plugin unchanged, unlike the lower bits, which are shifted.
        /// </summary>
        COMPARISON_FLAG_STATUS = 0x100,                 // 変更対象オブジェクトの状態。

        /// <summary>
        /// 0xFFFF has bit 0x200 set, so GetChangeMetaParam maps it to the plugin's own
        /// COMPARISON_FLAG_ALL. Any stored value with 0x200 set ends up there regardless of its
        /// other bits.
        /// </summary>
        COMPARISON_FLAG_ALL = 0xFFFF                    // 全部に使えるフラグ（非推奨）
    }

    // データオブジェクト POSTフラグ
    public enum DataFlag
    {
        /// <summary>
        /// GetPostParam does not copy a stored value of this type as it is. It sends stored 0x02 as
        /// 0x01, 0x04 as 0x02, 0x08 as 0x08 and 0x10 as 0x40, and ignores every other bit,
        /// including 0x01 and 0x40 themselves.
        /// </summary>
        DATA_FLAG_NONE = 0x00,		// フラグクリア
        DATA_FLAG_NEED_REVIEW = 0x01,		// 該当掲示物にレビューを認める
        DATA_FLAG_PERIOD_FROM_LAST_REFERRED = 0x02,		// データストアオブジェクトが参照される度に、期限を延長する。

        DATA_FLAG_USE_NOTIFICATION_ON_POST = 0x08,		// 該当掲示物にLive Activity通知を認める

        DATA_FLAG_NEED_COMPLETION = 0x40		// 掲示物が誰かに一度でも検索された場合にデータを完了する。
    }

    /// <summary>
    /// GetChildObjectList filters direct children by this value. CHILD_UPLOAD children feed the
    /// GetPostMetaDataList helpers and CHILD_CHANGEMETA children feed the GetChangeMetaDataList
    /// helpers, while PARENT is the default kind for a component.
    /// </summary>
    public enum DSUPLOAD_OBJKIND
    {
        PARENT = 0,
        CHILD_UPLOAD,
        CHILD_CHANGEMETA,
    }

    /// <summary>
    /// Shared by PostDataAsync and PostMetaAsync, but only PostDataAsync passes dataArray to the
    /// plugin. When callback is null, innerCoreCallback skips reporting the result.
    /// </summary>
    public class POSTDATA_ARG : WUNC_Core.CORE_ARG
    {
        /// <summary>
        /// Can be filled from this component's inspector fields with GetPostParam.
        /// </summary>
        public WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM param;
        public byte[] dataArray;
        /// <summary>
        /// Forwarded unchanged to the plugin call; nothing in this class interprets it.
        /// </summary>
        public int timeOut;
        public PostDataCB callback;
    }

    /// <summary>
    /// dataId is 0 whenever ret is false, because innerCoreCallback reads the id from the plugin
    /// only on success.
    /// </summary>
    public delegate void PostDataCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult,
                                    ulong dataId);

    /// <summary>
    /// paramList must either match dataIdList in length, pairing by index, or hold one param that
    /// is applied to every id. PostMetaByDataListAsync rejects any other shape with
    /// IRREGULAR_PARAMETER.
    /// </summary>
    public class POSTMETA_BYLIST_ARG : WUNC_Core.CORE_ARG
    {
        public List<ulong> dataIdList;        // datidList
        public List<WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM> paramList;       // paramList
        public bool transactional;		// transactional
        public int timeOut;		// timeOut
        public PostMetaByListCB callback;
    }

    /// <summary>
    /// results is an empty list, not null, when ret is false.
    /// </summary>
    public delegate void PostMetaByListCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult,
                                          List<WiiUNexPlugin.WUNP_DATASTORERESULT> results);

    /// <summary>
    /// dataIdList is forwarded without any count or null check by CompDataAsync.
    /// </summary>
    public class COMPDATA_ARG : WUNC_Core.CORE_ARG
    {
        public List<ulong> dataIdList;   // datidList
        public int timeOut;		// timeOut
        public CompDataCB callback;
    }

    public delegate void CompDataCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);

    /// <summary>
    /// InitUpdateParam can reset dataId, updatePassword and size of param before the caller fills
    /// it.
    /// </summary>
    public class UPDATEDATA_ARG : WUNC_Core.CORE_ARG
    {
        public WiiUNexPlugin.WUNP_DATASTOREUPDATEPARAM param;     // updateParam
        public byte[] dataArray;   // dataArray
        public int timeOut;		// timeOut
        public UpdateDataCB callback;
    }

    public delegate void UpdateDataCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);

    /// <summary>
    /// A param built by GetChangeMetaParam carries dataId 0, and nothing in this class sets it
    /// afterwards.
    /// </summary>
    public class CHANGEMETA_ARG : WUNC_Core.CORE_ARG
    {
        public WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM param;     // updateParam
        public int timeOut;		// timeOut
        public ChangeMetaCB callback;
    }

    public delegate void ChangeMetaCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);

    /// <summary>
    /// When dataIdList is null or empty, each param in paramList is sent by itself. When ids are
    /// present, paramList must hold exactly one param.
    /// </summary>
    public class CHANGEMETA_BYLIST_ARG : WUNC_Core.CORE_ARG
    {
        public List<ulong> dataIdList;        // datidList
        public List<WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM> paramList;       // paramList
        public bool transactional;		// transactional
        public int timeOut;		// timeOut
        public ChangeMetaByListCB callback;
    }

    public delegate void ChangeMetaByListCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult,
                                            List<WiiUNexPlugin.WUNP_DATASTORERESULT> results);

    /// <summary>
    /// All fields are forwarded to the plugin as given; the plugin takes slotId before dataId.
    /// </summary>
    public class PERPETUATE_ARG : WUNC_Core.CORE_ARG
    {
        public ulong dataId;		// dataId
        public ushort slotId;		// slotId
        public bool deleteFlag;		// deleteFlag
        public int timeOut;		// timeOut
        public PerpetuateCB callback;
    }

    public delegate void PerpetuateCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);

    /// <summary>
    /// Names only a slot; there is no data id field for this request.
    /// </summary>
    public class UNPERPETUATE_ARG : WUNC_Core.CORE_ARG
    {
        public ushort slotId;		// slotId
        public bool deleteFlag;		// deleteFlag
        public int timeOut;		// timeOut
        public UnperpetuateCB callback;
    }

    public delegate void UnperpetuateCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);

    /// <summary>
    /// target and param are passed to the plugin by ref as fields of the cloned argument.
    /// </summary>
    public class RATING_ARG : WUNC_Core.CORE_ARG
    {
        public WiiUNexPlugin.WUNP_DATASTORERATINGTARGET target;		// target
        public WiiUNexPlugin.WUNP_DATASTORERATEOBJECTPARAM param;		// param
        public int timeOut;		// timeOut
        public RatingCB callback;
    }

    /// <summary>
    /// result is a default-constructed struct when ret is false.
    /// </summary>
    public delegate void RatingCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult,
                                  WiiUNexPlugin.WUNP_DATASTORERATINGINFO result);

    /// <summary>
    /// paramList must either match targetList in length or hold a single param shared by every
    /// target.
    /// </summary>
    public class RATING_BYLIST_ARG : WUNC_Core.CORE_ARG
    {
        public List<WiiUNexPlugin.WUNP_DATASTORERATINGTARGET> targetList;		// targetList
        public List<WiiUNexPlugin.WUNP_DATASTORERATEOBJECTPARAM> paramList;		// paramList
        public bool transactional;		// transactional
        public int timeOut;		// timeOut
        public RatingByListCB callback;
    }

    /// <summary>
    /// The callback takes results before infoList, while the plugin result reader fills infoList
    /// first.
    /// </summary>
    public delegate void RatingByListCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult,
                                        List<WiiUNexPlugin.WUNP_DATASTORERESULT> results,
                                        List<WiiUNexPlugin.WUNP_DATASTORERATINGINFO> infoList);

    /// <summary>
    /// accessPassword is forwarded next to the target without being checked here.
    /// </summary>
    public class RESETRATING_ARG : WUNC_Core.CORE_ARG
    {
        public WiiUNexPlugin.WUNP_DATASTORERATINGTARGET param;		// セル
        public ulong accessPassword;		// accessPassword
        public int timeOut;		// timeOut
        public ResetRatingCB callback;
    }

    public delegate void ResetRatingCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);

    /// <summary>
    /// Unlike the other list arguments, dataIdList is not validated before the plugin call.
    /// </summary>
    public class RESETRATING_BYLIST_ARG : WUNC_Core.CORE_ARG
    {
        public List<ulong> dataIdList;		// dataIdList
        public bool transactional;		// transactional
        public int timeOut;		// timeOut
        public ResetRatingByListCB callback;
    }

    public delegate void ResetRatingByListCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult,
                                             List<WiiUNexPlugin.WUNP_DATASTORERESULT> results);

    /// <summary>
    /// The three lists are forwarded together without any count checks in RatingWithPostAsync.
    /// </summary>
    public class RATEWITH_POST_ARG : WUNC_Core.CORE_ARG
    {
        public List<WiiUNexPlugin.WUNP_DATASTORERATINGTARGET> targetList;			// targetList
        public List<WiiUNexPlugin.WUNP_DATASTORERATEOBJECTPARAM> rateParamList;		// rateParamList
        public List<WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM> postParamList;			// postParamList
        public bool transactional;			// 		transactional
        public int timeOut;			// timeOut
        public RateWithPostCB callback;
    }

    public delegate void RateWithPostCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult,
                                        List<WiiUNexPlugin.WUNP_DATASTORERESULT> results,
                                        List<WiiUNexPlugin.WUNP_DATASTORERATINGINFO> infoList);

    public class TOUCH_OBJECT_ARG : WUNC_Core.CORE_ARG
    {
        public WiiUNexPlugin.WUNP_DATASTORETOUCHPARAM param;		// param
        public int timeOut;		// timeOut
        public TouchObjectCB callback;
    }

    public delegate void TouchObjectCB(bool ret, WUNC_Core.ASYNCRESULT asyncResult);

    #region フィールド変数(Inspecter上で表示)
    // Postするデータの種類
    public DSUPLOAD_OBJKIND ObjectKind = DSUPLOAD_OBJKIND.PARENT;

    // PostDataParam
    public string m_PostName = string.Empty;	// name メタデータ名
    public bool m_PostPeriodDefault = true;		// period の初期値を既定値にせず任意の値にするか
    /// <summary>
    /// Cast to ushort for both post and change-meta params, so a value above 65535 keeps only its
    /// low 16 bits.
    /// </summary>
    public int m_PostPeriod = 90;	// period データストアオブジェクトの有効期限

    /// <summary>
    /// Cast to ushort and sent as dataType by both GetPostParam and GetChangeMetaParam.
    /// </summary>
    public int m_PostType = 0;			// dataType 掲示物の用途
    public WiiUNexPlugin.Permission m_PostAccessPermission = WiiUNexPlugin.Permission.PERMISSION_PRIVATE;	// accessPermission 参照できるユーザー
    /// <summary>
    /// Each entry is parsed as a UInt32 recipient id. An entry that fails to parse still adds id 0,
    /// so the id list keeps one id per entry.
    /// </summary>
    [SerializeField]
    public List<string> m_PostAccessPermissionTextList = new List<string>();

    public WiiUNexPlugin.Permission m_PostUpdatePermission = WiiUNexPlugin.Permission.PERMISSION_PRIVATE; // updatePermission 更新ができるユーザー
    /// <summary>
    /// Parsed the same way as the access list, one UInt32 id per entry with 0 for unparsable text.
    /// </summary>
    [SerializeField]
    public List<string> m_PostUpdatePermissionTextList = new List<string>();

    /// <summary>
    /// Remapped bit by bit in GetPostParam before it reaches the plugin; see the DataFlag enum.
    /// </summary>
    public DataFlag m_PostDataFlag = 0; // dataFlag
    /// <summary>
    /// GetPostParam and GetChangeMetaParam cut entries longer than 24 characters, writing the cut
    /// back into this list. The serialized value itself is shortened, not only the outgoing copy.
    /// </summary>
    [SerializeField]
    public List<string> m_TagTextList = new List<string>(16);

    //評価スロット設定
    [SerializeField]
    public bool m_RateFold;
    [SerializeField]
    public List<bool> m_RateSlotFold = new List<bool>(16);
    /// <summary>
    /// GetPostParam reads indexes 0 to m_RateCount minus 1 of every m_Rate list below, so each of
    /// them must hold at least this many entries. A value of 0 or less leaves ratingInits
    /// unassigned.
    /// </summary>
    [SerializeField]
    public int m_RateCount = 0;
    /// <summary>
    /// Cast to sbyte when building the rating init, so only values from -128 to 127 survive
    /// unchanged.
    /// </summary>
    [SerializeField]
    public List<int> m_RateKey = new List<int>(16);
    /// <summary>
    /// Parsed as Int64. Text that does not parse, such as "12x", gives an initial value of 0.
    /// </summary>
    [SerializeField]
    public List<string> m_RateInitialValue = new List<string>(16);
    /// <summary>
    /// Min and max are copied to the rating init unchanged.
    /// </summary>
    [SerializeField]
    public List<int> m_RateMin = new List<int>(16);
    [SerializeField]
    public List<int> m_RateMax = new List<int>(16);
    /// <summary>
    /// Copied per slot into the rating init's flag.
    /// </summary>
    [SerializeField]
    public List<WiiUNexPlugin.RatingFlag> m_RateFlagList = new List<WiiUNexPlugin.RatingFlag>(16);

    //永続化設定
    public bool m_PersistEnable = false;
    /// <summary>
    /// Cast to ushort and used only when m_PersistEnable is true. Otherwise GetPostParam sends slot
    /// id 0xFFFF instead.
    /// </summary>
    public int m_PersistSlotId = 0;
    /// <summary>
    /// Copied into persistence.deleteLastObj whether or not persistence is enabled.
    /// </summary>
    public bool m_PersistDeletelastobj = false;

    // ----------------
    // ChangeMetaParam
    public bool m_ChangeMetaFold = false;

    /// <summary>
    /// Remapped in GetChangeMetaParam: bits 0x02 to 0x1FE shift down by one and 0x200 is kept.
    /// </summary>
    [SerializeField]
    public ModificationFlag m_ChangeMetaModificationFlag;			//modificationFlag

    /// <summary>
    /// Sent unchanged as the change-meta dataStatus.
    /// </summary>
    [SerializeField]
    public WiiUNexPlugin.DataStatus m_ChangeMetaDataStatus;		// dataStatus

    //以下の項目はCompParmの設定をするかどうかのフラグを含んでいます。
    public bool m_ChangeMetaCompareEnable = false;
    /// <summary>
    /// Read only when m_ChangeMetaCompareEnable is true, and remapped before use.
    /// </summary>
    [SerializeField]
    public ComparisonFlag m_ChangeMetaComparisonFlag;			//comparisonFlag

    //以下は比較用パラメータ
    public string m_ChangeMetaCompareName = string.Empty;		// name
    /// <summary>
    /// Used as compareParam.period only when the mapped flag has the period bit; otherwise 90 is
    /// sent.
    /// </summary>
    public int m_ChangeMetaComparePeriod = 90;			// period
    public WiiUNexPlugin.Permission m_ChangeMetaCompareAccessPermission = WiiUNexPlugin.Permission.PERMISSION_PRIVATE;// accessPermission
    /// <summary>
    /// Parsed into recipient ids only when the mapped flag has the access-permission bit;
    /// unparsable entries become 0.
    /// </summary>
    [SerializeField]
    public List<string> m_ChangeMetaCompareAccessPermissionTextList = new List<string>();
    public WiiUNexPlugin.Permission m_ChangeMetaCompareUpdatePermission = WiiUNexPlugin.Permission.PERMISSION_PRIVATE;    // updatePermission
    /// <summary>
    /// Parsed into recipient ids only when the mapped flag has the update-permission bit.
    /// </summary>
    [SerializeField]
    public List<string> m_ChangeMetaCompareUpdatePermissionTextList = new List<string>();
    /// <summary>
    /// Copied whenever comparison is enabled and the list has entries, regardless of the tags bit.
    /// Entries over 24 characters are cut in this list as well.
    /// </summary>
    [SerializeField]
    public List<string> m_ChangeMetaCompareTagTextList = new List<string>(16);// tags
    //(非表示にしている)
    public int		m_ChangeMetaCompareDataType = 0;			// dataType
    /// <summary>
    /// Sent as compareParam.dataStatus only when the mapped flag has the status bit.
    /// </summary>
    [SerializeField]
    public WiiUNexPlugin.DataStatus m_ChangeMetaCompareDataStatus = 0;	// status

    //メタ・マスタのデータ数
    public int	m_DataListObjectCount = 0;
    public int m_ChangeMetaListCount = 0;
    #endregion

    /// <summary>
    /// Each Unity message override in this class only forwards to WUNC_DataStore_Core and adds
    /// nothing of its own.
    /// </summary>
    public override void Awake() {
        base.Awake();
    }
    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    public override void OnApplicationQuit()
    {
        base.OnApplicationQuit();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
    }

    //-----------------
    // POST
    public WUNC_Core.ASYNCSTATE PostDataAsync(POSTDATA_ARG arg)
    {
        // The plugin's ref arguments below are fields of clone_arg, and clone_arg is what
        // CoreBefore and CoreAfter receive. innerCoreCallback later casts coreArg back to
        // POSTDATA_ARG.
        POSTDATA_ARG clone_arg = arg.Clone<POSTDATA_ARG>();

        // The async number passed here matches the case in innerCoreCallback that calls this
        // method again after a successful INIT. Only INVALID lets the request go on; any other
        // state returns to the caller at once with no plugin call.
        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_POSTOBJECT, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // The generic argument byte matches the byte[] payload. asyncId, param and dataArray are
        // passed by ref as fields of the clone.
        bool pluginRes = WiiUNexPlugin.DataStore_PostObjectAsync<byte>(ref clone_arg.asyncId
                                                                       , ref clone_arg.param
                                                                       , ref clone_arg.dataArray
                                                                       , clone_arg.timeOut);

        // GuidelineSafeDataStore runs only when the plugin accepted the request, so a rejected
        // call is never passed to it.
        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.POST_OBJECT);

        // CoreAfter receives the plugin's accept flag with the clone, and its state is what the
        // caller gets back.
        return CoreAfter(pluginRes, clone_arg);
    }

    //メタ情報の投稿(データ本体の投稿、更新を伴わない更新。他ユーザー更新可)
    public WUNC_Core.ASYNCSTATE PostMetaAsync(POSTDATA_ARG arg)
    {
        POSTDATA_ARG clone_arg = arg.Clone<POSTDATA_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_POSTMETA, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // Only the param and timeout are sent, so any dataArray in the argument is ignored.
        bool pluginRes = WiiUNexPlugin.DataStore_PostMetaAsync(ref clone_arg.asyncId
                                                               , ref clone_arg.param
                                                               , clone_arg.timeOut);

        // Reported under the same POST_OBJECT category as a full post.
        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.POST_OBJECT);

        return CoreAfter(pluginRes, clone_arg);
    }

    //メタ情報一致登録処理(戻り値はUint64のID配列を渡す)
    public WUNC_Core.ASYNCSTATE PostMetaByDataListAsync(POSTMETA_BYLIST_ARG arg)
    {
        POSTMETA_BYLIST_ARG clone_arg = arg.Clone<POSTMETA_BYLIST_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_POSTMETA_DATALIST, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // These checks run only after CoreBefore has returned INVALID (ready). A rejected list returns
        // IRREGULAR_PARAMETER directly, without passing through CoreAfter. A null list and an
        // empty list are treated the same way.
        if (clone_arg.dataIdList == null) return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
        if (clone_arg.dataIdList.Count == 0) return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
        if (clone_arg.paramList == null) return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
        if (clone_arg.paramList.Count == 0) return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;

        bool pluginRes = false;

        // Equal counts pair ids and params by index. When both lists hold one element, this branch
        // is taken rather than the single-param one, and either way the result is one pair.
        if (clone_arg.paramList.Count == clone_arg.dataIdList.Count)
        {
            // Keyed by data id. Dictionary.Add throws ArgumentException when an id appears twice,
            // so duplicate ids end the call with an exception rather than a returned state.
            // Example: ids 5 and 7 with params A and B give {5: A, 7: B}.
            var list = new Dictionary<ulong, WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM>();
            // The pairs are read from arg's lists, while the counts checked above come from
            // clone_arg.
            for (int i = 0; i < arg.dataIdList.Count; i++)
            {
                if (i >= arg.paramList.Count) break;
                list.Add(arg.dataIdList[i], arg.paramList[i]);
            }
            // The dictionary overload carries the pairing itself, so no separate param list is
            // sent.
            pluginRes = WiiUNexPlugin.DataStore_PostMetaAsyncByDataList(ref clone_arg.asyncId
                                                                        , ref list
                                                                        , clone_arg.transactional
                                                                        , clone_arg.timeOut);
        }
        else if (clone_arg.paramList.Count == 1)
        {
            // One param is applied to every id. Example: ids 5, 7 and 9 with one param A send A
            // for all three through the id-list overload.
            var param = clone_arg.paramList[0];
            pluginRes = WiiUNexPlugin.DataStore_PostMetaAsyncByDataList(ref clone_arg.asyncId
                                                                        , ref clone_arg.dataIdList
                                                                        , ref param
                                                                        , clone_arg.transactional
                                                                        , clone_arg.timeOut);
        }
        else
        {
            // Any other count pair, such as three ids with two params, is rejected here without
            // calling the plugin or CoreAfter.
            return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
        }

        // Reported under POST_OBJECT, like the single-object post methods.
        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.POST_OBJECT);

        return CoreAfter(pluginRes, clone_arg);
    }

    //-----------------
    // Complete
    public WUNC_Core.ASYNCSTATE CompDataAsync(COMPDATA_ARG arg)
    {
        COMPDATA_ARG clone_arg = arg.Clone<COMPDATA_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_COMPLETEPOSTOBJECT, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // The id list goes to the plugin unchecked. Success is followed directly by CoreAfter,
        // with no GuidelineSafeDataStore call.
        bool pluginRes = WiiUNexPlugin.DataStore_CompleteSuspendedPostObjectAsync(ref clone_arg.asyncId
                                                                                  , ref clone_arg.dataIdList
                                                                                  , clone_arg.timeOut);
        return CoreAfter(pluginRes, clone_arg);
    }

    //-----------------
    // Update
    public WUNC_Core.ASYNCSTATE UpdateDataAsync(UPDATEDATA_ARG arg)
    {
        UPDATEDATA_ARG clone_arg = arg.Clone<UPDATEDATA_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_UPDATEOBJECT, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // Sends the update param together with the payload bytes, both passed by ref as fields of
        // the clone.
        bool pluginRes = WiiUNexPlugin.DataStore_UpdateObjectAsync(ref clone_arg.asyncId, ref clone_arg.param, ref clone_arg.dataArray, clone_arg.timeOut);

        // Reported under the UPDATE_OBJECT category only on plugin acceptance.
        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.UPDATE_OBJECT);

        return CoreAfter(pluginRes, clone_arg);
    }

    public WUNC_Core.ASYNCSTATE ChangeMetaAsync(CHANGEMETA_ARG arg)
    {
        CHANGEMETA_ARG clone_arg = arg.Clone<CHANGEMETA_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_CHANGEMETA, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // A param from GetChangeMetaParam has dataId 0, and this method does not change it before
        // sending.
        bool pluginRes = WiiUNexPlugin.DataStore_ChangeMetaAsync(ref clone_arg.asyncId, ref clone_arg.param, clone_arg.timeOut);

        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.CHANGE_META);

        return CoreAfter(pluginRes, clone_arg);
    }

    public WUNC_Core.ASYNCSTATE ChangeMetaByDataListAsync(CHANGEMETA_BYLIST_ARG arg)
    {
        CHANGEMETA_BYLIST_ARG clone_arg = arg.Clone<CHANGEMETA_BYLIST_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_CHANGEMETA_DATALIST, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        bool pluginRes = false;

        // With no id list, the param-list overload is used and each param stands on its own. The
        // null case and the empty case below make the identical call.
        if (clone_arg.dataIdList == null)
        {
            pluginRes = WiiUNexPlugin.DataStore_ChangeMetaAsyncByDataList(ref clone_arg.asyncId
                                                                          , ref clone_arg.paramList
                                                                          , clone_arg.transactional
                                                                          , clone_arg.timeOut);
        }
        else if (clone_arg.dataIdList.Count == 0)
        {
            pluginRes = WiiUNexPlugin.DataStore_ChangeMetaAsyncByDataList(ref clone_arg.asyncId
                                                                          , ref clone_arg.paramList
                                                                          , clone_arg.transactional
                                                                          , clone_arg.timeOut);
        }
        else if (clone_arg.paramList.Count == 1)
        {
            // With ids present, exactly one param is allowed and applied to each id. Example: ids
            // 5 and 7 with one param A change both objects with A.
            var param = clone_arg.paramList[0];
            pluginRes = WiiUNexPlugin.DataStore_ChangeMetaAsyncByDataList(ref clone_arg.asyncId
                                                                          , ref clone_arg.dataIdList
                                                                          , ref param
                                                                          , clone_arg.transactional
                                                                          , clone_arg.timeOut);
        }
        else
        {
            // A non-empty id list with anything other than one param returns IRREGULAR_PARAMETER,
            // including equal-length lists such as two ids and two params.
            return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
        }


        // Reported under CHANGE_META, matching the single-object ChangeMetaAsync.
        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.CHANGE_META);

        return CoreAfter(pluginRes, clone_arg);
    }

    //-----------------
    // Perpetuate
    public WUNC_Core.ASYNCSTATE PerpetuateAsync(PERPETUATE_ARG arg)
    {
        PERPETUATE_ARG clone_arg = arg.Clone<PERPETUATE_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_PERPETUATEOBJECT, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // The plugin takes slotId before dataId; deleteFlag is forwarded as given.
        bool pluginRes = WiiUNexPlugin.DataStore_PerpetuateObjectAsync(ref clone_arg.asyncId
                                                                       , clone_arg.slotId
                                                                       , clone_arg.dataId
                                                                       , clone_arg.deleteFlag
                                                                       , clone_arg.timeOut);
        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.PERPETUATE_OBJECT);

        return CoreAfter(pluginRes, clone_arg);
    }

    //-----------------
    // Unperpetuate
    public WUNC_Core.ASYNCSTATE UnperpetuateAsync(UNPERPETUATE_ARG arg)
    {
        UNPERPETUATE_ARG clone_arg = arg.Clone<UNPERPETUATE_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_UNPERPETUATEOBJECT, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // Only a slot and the delete flag are sent; no data id is involved.
        bool pluginRes = WiiUNexPlugin.DataStore_UnperpetuateObjectAsync(ref clone_arg.asyncId
                                                                         , clone_arg.slotId
                                                                         , clone_arg.deleteFlag
                                                                         , clone_arg.timeOut);

        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.UNPERPETUATE_OBJECT);

        return CoreAfter(pluginRes, clone_arg);
    }

    //-----------------
    // Rate
    public WUNC_Core.ASYNCSTATE RatingAsync(RATING_ARG arg)
    {
        RATING_ARG clone_arg = arg.Clone<RATING_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RATEOBJECT, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // The rating result is read later in innerCoreCallback with DataStore_RateObjectResult,
        // and only when ret is true.
        bool pluginRes = WiiUNexPlugin.DataStore_RateObjectAsync(ref clone_arg.asyncId
                                                                 , ref clone_arg.target
                                                                 , ref clone_arg.param
                                                                 , clone_arg.timeOut);

        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.RATE_OBJECT);
        return CoreAfter(pluginRes, clone_arg);
    }

    public WUNC_Core.ASYNCSTATE RatingByDataListAsync(RATING_BYLIST_ARG arg)
    {
        RATING_BYLIST_ARG clone_arg = arg.Clone<RATING_BYLIST_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RATEOBJECT_DATALIST, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        bool pluginRes = false;

        // Null or empty target and param lists are rejected before any plugin call, returning
        // IRREGULAR_PARAMETER without CoreAfter.
        if (clone_arg.targetList == null) return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
        if (clone_arg.targetList.Count == 0) return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
        if (clone_arg.paramList == null) return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
        if (clone_arg.paramList.Count == 0) return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;

        // Equal counts send both lists side by side, pairing by index. With one target and one
        // param this branch wins over the single-param one.
        if (clone_arg.paramList.Count == clone_arg.targetList.Count) {
            pluginRes = WiiUNexPlugin.DataStore_RateObjectAsyncByDataList(ref clone_arg.asyncId
                                                                          , ref clone_arg.targetList
                                                                          , ref clone_arg.paramList
                                                                          , clone_arg.transactional
                                                                          , clone_arg.timeOut);
        } else if (clone_arg.paramList.Count == 1) {
            // One param with several targets applies that param to every target.
            var param = clone_arg.paramList[0];
            pluginRes = WiiUNexPlugin.DataStore_RateObjectAsyncByDataList(ref clone_arg.asyncId
                                                                          , ref clone_arg.targetList
                                                                          , ref param
                                                                          , clone_arg.transactional
                                                                          , clone_arg.timeOut);
        }
        else
        {
            // Other count pairs, for example four targets with two params, are rejected without a
            // plugin call.
            return WUNC_Core.ASYNCSTATE.IRREGULAR_PARAMETER;
        }

        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.RATE_OBJECT);
        return CoreAfter(pluginRes, clone_arg);
    }

    //-----------------
    // ResetRating
    public WUNC_Core.ASYNCSTATE ResetRatingAsync(RESETRATING_ARG arg)
    {
        RESETRATING_ARG clone_arg = arg.Clone<RESETRATING_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RESETRATING, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // accessPassword is forwarded as given alongside the target passed by ref.
        bool pluginRes = WiiUNexPlugin.DataStore_ResetRatingAsync(ref clone_arg.asyncId
                                                                  , ref clone_arg.param
                                                                  , clone_arg.accessPassword
                                                                  , clone_arg.timeOut);

        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.RESET_RATING);

        return CoreAfter(pluginRes, clone_arg);
    }

    public WUNC_Core.ASYNCSTATE ResetRatingByDataListAsync(RESETRATING_BYLIST_ARG arg)
    {
        RESETRATING_BYLIST_ARG clone_arg = arg.Clone<RESETRATING_BYLIST_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RESETRATING_DATALIST, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // Unlike the other list methods, dataIdList is not checked here, so a null or empty list
        // goes straight to the plugin.
        bool pluginRes = WiiUNexPlugin.DataStore_ResetRatingAsyncByDataList(ref clone_arg.asyncId
                                                                            , ref clone_arg.dataIdList
                                                                            , clone_arg.transactional
                                                                            , clone_arg.timeOut);
        if (pluginRes != false) GuidelineSafeDataStore((int)GUIDELINE_DATASTORE.RESET_RATING);

        return CoreAfter(pluginRes, clone_arg);
    }

    //Post & レーティング
    //指定のデータを投稿すると同時に、レーティング値を更新。
    public WUNC_Core.ASYNCSTATE RatingWithPostAsync(RATEWITH_POST_ARG arg)
    {
        RATEWITH_POST_ARG clone_arg = arg.Clone<RATEWITH_POST_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RATEOBJECTSWITHPOSTING, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // The three lists reach the plugin without the count checks other list methods apply, and
        // success does not call GuidelineSafeDataStore.
        bool pluginRes = WiiUNexPlugin.DataStore_RateObjectsWithPosting(ref clone_arg.asyncId
                                                                        , ref clone_arg.targetList
                                                                        , ref clone_arg.rateParamList
                                                                        , ref clone_arg.postParamList
                                                                        , clone_arg.transactional
                                                                        , clone_arg.timeOut);

        return CoreAfter(pluginRes, clone_arg);
    }

    //-----------------
    // TouchObject
    public WUNC_Core.ASYNCSTATE TouchObjectAsync(TOUCH_OBJECT_ARG arg)
    {
        TOUCH_OBJECT_ARG clone_arg = arg.Clone<TOUCH_OBJECT_ARG>();

        WUNC_Core.ASYNCSTATE ret = CoreBefore(WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_TOUCHOBJECT, clone_arg);
        if (ret != WUNC_Core.ASYNCSTATE.INVALID) return ret;

        // No GuidelineSafeDataStore call follows, so CoreAfter alone handles the plugin's accept
        // flag.
        bool pluginRes = WiiUNexPlugin.DataStore_TouchObjectAsync(ref clone_arg.asyncId, ref clone_arg.param, clone_arg.timeOut);

        return CoreAfter(pluginRes, clone_arg);
    }


    //------------------
    // 補助
    public void InitUpdateParam(ref WiiUNexPlugin.WUNP_DATASTOREUPDATEPARAM pUpdateParam)
    {
        // Only these three fields are reset. Any other field of the struct keeps whatever the
        // caller passed in by ref.
        pUpdateParam.dataId = 0;
        pUpdateParam.updatePassword = 0;
        pUpdateParam.size = 0;
    }

    // メタデータ登録時のデータセットを受ける変数にデータを設定
    public void GetPostParam(ref WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM pPostParam)
    {
        // メタデータ登録時のデータ
        pPostParam.name = this.m_PostName;
        // dataType is the inspector int cast to ushort, so 70000 becomes 4464.
        pPostParam.dataType = (ushort)this.m_PostType;

        // The period is cast to ushort the same way.
        pPostParam.period = (ushort)m_PostPeriod;

        // A fresh permission object is made on every call, so recipientIds stays unassigned when
        // the text list is empty rather than keeping ids from an earlier call.
        pPostParam.accessPermission = new WiiUNexPlugin.WUNP_DATASTOREPERMISSION();
        pPostParam.accessPermission.permission = this.m_PostAccessPermission;
        if (m_PostAccessPermissionTextList.Count > 0)
        {
            pPostParam.accessPermission.recipientIds = new List<uint>();
            for (int i = 0; i < m_PostAccessPermissionTextList.Count; i++)
            {
                uint id = 0;
                // An entry that does not parse as UInt32, such as "-1" or "abc", is added as id 0.
                // The id count therefore always equals the entry count.
                if (!UInt32.TryParse(m_PostAccessPermissionTextList[i], out id))
                {
                    id = 0;
                }
                pPostParam.accessPermission.recipientIds.Add(id);
            }
        }

        pPostParam.updatePermission = new WiiUNexPlugin.WUNP_DATASTOREPERMISSION();
        pPostParam.updatePermission.permission = this.m_PostUpdatePermission;
        if (m_PostUpdatePermissionTextList.Count > 0)
        {
            pPostParam.updatePermission.recipientIds = new List<uint>();
            for (int i = 0; i < m_PostUpdatePermissionTextList.Count; i++)
            {
                uint id = 0;
                if (!UInt32.TryParse(m_PostUpdatePermissionTextList[i], out id))
                {
                    id = 0;
                }
                pPostParam.updatePermission.recipientIds.Add(id);
            }
        }

        // Worked example: a stored flag of 0x16 gives (0x16 >> 1) & 0x03 = 0x03, 0x16 & 0x08 = 0
        // and (0x10 << 2) = 0x40, so the plugin gets 0x43.
        int dataFlag_1 = ((int)m_PostDataFlag >> 1) & 0x03;//このままだと不正な値[0x06]が立つので補正
        int dataFlag_2 = (int)m_PostDataFlag & 0x08;
        int dataFlag_3 = ((int)m_PostDataFlag & 0x10) << 2;
        pPostParam.dataFlag = (WiiUNexPlugin.DataFlag)(dataFlag_1 | dataFlag_2 | dataFlag_3);

        // tags is assigned only when there is at least one entry; otherwise it is left as the
        // caller's struct had it.
        if (m_TagTextList.Count > 0)
        {
            pPostParam.tags = new List<string>();
            for (int i = 0; i < m_TagTextList.Count; i++)
            {
                // Remove(24) keeps the first 24 characters. The shortened string replaces the
                // entry in m_TagTextList, so the inspector list changes too.
                if (m_TagTextList[i].Length > 24) {
                    m_TagTextList[i] = m_TagTextList[i].Remove(24);
                }
                pPostParam.tags.Add(m_TagTextList[i]);
            }
        }

        //評価スロット設定
        if (m_RateCount > 0)
        {
            // Created only when m_RateCount is positive, with one init per slot in index order.
            pPostParam.ratingInits = new List<WiiUNexPlugin.WUNP_DATASTORERATINGINIT>();

            for (int i = 0; i < m_RateCount; i++)
            {
                var init = new WiiUNexPlugin.WUNP_DATASTORERATINGINIT();
                // Key values outside -128 to 127 do not survive the sbyte cast unchanged.
                init.key = (sbyte)m_RateKey[i];

                // TryParse writes straight into init.initialValue, and on failure the value is set
                // to 0, so "12x" becomes 0.
                if (!Int64.TryParse(m_RateInitialValue[i], out init.initialValue))
                {
                    init.initialValue = 0;
                }
                // Min, max and flag are copied from the parallel lists at the same index without
                // range checks.
                init.min = m_RateMin[i];
                init.max = m_RateMax[i];
                init.flag = m_RateFlagList[i];

                pPostParam.ratingInits.Add(init);
            }

        }

        //永続化設定
        pPostParam.persistence = new WiiUNexPlugin.WUNP_DATASTOREPERSISTENCE();
        // Persistence is always attached. When disabled, slotId is 0xFFFF in place of
        // m_PersistSlotId; when enabled, the int is cast to ushort.
        if (!m_PersistEnable) {
            pPostParam.persistence.slotId = 0xFFFF;
        } else {
            pPostParam.persistence.slotId = (ushort)m_PersistSlotId;
        }
        // Copied whether or not persistence is enabled.
        pPostParam.persistence.deleteLastObj = m_PersistDeletelastobj;

    }

    private void GetChildObjectList(ref List<WUNC_DataStore_Upload> childObjList, WUNC_DataStore_Upload.DSUPLOAD_OBJKIND kind) {
        // Appends to the given list without clearing it. A null list makes the call return without
        // adding anything.
        if (childObjList == null) return;

        // Only direct children are scanned, in sibling order, so a matching component on a
        // grandchild is not collected. That order also fixes the indexes used by the range and
        // index helpers.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            GameObject child = this.transform.GetChild(i).gameObject;

            var uploader = child.GetComponent<WUNC_DataStore_Upload>();
            // A child with no uploader component, or with a different ObjectKind, is skipped.
            if (uploader != null && kind == uploader.ObjectKind)
            {
                childObjList.Add(uploader);
            }
        }
    }

    public bool GetPostMetaDataListParam(ref List<WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM> pPostMetaDataParamList)
    {
        // Results are appended to the caller's list, which is not cleared first, so repeated calls
        // accumulate params.
        if (pPostMetaDataParamList == null)
            return false;

        List<WUNC_DataStore_Upload> uploadChildObjectList = new List<WUNC_DataStore_Upload>();
        GetChildObjectList(ref uploadChildObjectList, DSUPLOAD_OBJKIND.CHILD_UPLOAD);

        // With no CHILD_UPLOAD children, the method logs and returns false, leaving the list
        // untouched.
        if (uploadChildObjectList.Count == 0)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetPostMetaDataListParam Child Object Count = 0"); return false;
        }

        // Children past the capacity are dropped from the end, keeping the first ones in sibling
        // order. With a capacity of 10 and 14 children, children 10 to 13 are left out.
        if (uploadChildObjectList.Count > WiiUNexPlugin.BATCH_PROCESSING_CAPACITY_POST_OBJECT) {
            uploadChildObjectList.RemoveRange((int)WiiUNexPlugin.BATCH_PROCESSING_CAPACITY_POST_OBJECT, (int)(uploadChildObjectList.Count - WiiUNexPlugin.BATCH_PROCESSING_CAPACITY_POST_OBJECT));
        }

        int childCount = uploadChildObjectList.Count;
        for (int i = 0; i < childCount; i++)
        {
            var pPostParam = new WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM();
            // Each param is built from that child's own inspector fields, not from this parent's.
            uploadChildObjectList[i].GetPostParam(ref pPostParam);
            pPostMetaDataParamList.Add(pPostParam);
        }

        return true;
    }

    public bool GetPostMetaDataListParamDo(ref List<WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM> pPostMetaDataParamList, int index, uint num)
    {
        if (pPostMetaDataParamList == null)
            return false;

        List<WUNC_DataStore_Upload> uploadChildObjectList = new List<WUNC_DataStore_Upload>();
        GetChildObjectList(ref uploadChildObjectList, DSUPLOAD_OBJKIND.CHILD_UPLOAD);

        if (uploadChildObjectList.Count == 0)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetPostMetaDataListParamDo Child Object Count = 0"); return false;
        }

        // index must address an existing CHILD_UPLOAD child.
        if (index >= uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetPostMetaDataListParamDo Child Object Count <= index"); return false;
        }

        // num is checked against the batch capacity, not the child count, because every param
        // comes from the same child.
        if (num > WiiUNexPlugin.BATCH_PROCESSING_CAPACITY_POST_OBJECT)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetPostMetaDataListParamDo num > WiiUNexPlugin.BATCH_PROCESSING_CAPACITY_POST_OBJECT( {0} )", WiiUNexPlugin.BATCH_PROCESSING_CAPACITY_POST_OBJECT);
            return false;
        }

        // Every iteration reads the child at index, so the list gets num params built from that
        // one child. Index 2 with num 3 appends three params from the third child, and num 0
        // appends nothing yet returns true.
        for (int i = 0; i < num; i++)
        {
            var pPostParam = new WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM();
            uploadChildObjectList[index].GetPostParam(ref pPostParam);
            pPostMetaDataParamList.Add(pPostParam);
        }
        return true;
    }

    public bool GetPostMetaDataListParamRange(ref List<WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM> pPostMetaDataParamList, uint begin, uint end)
    {
        if (pPostMetaDataParamList == null)
            return false;

        List<WUNC_DataStore_Upload> uploadChildObjectList = new List<WUNC_DataStore_Upload>();
        GetChildObjectList(ref uploadChildObjectList, DSUPLOAD_OBJKIND.CHILD_UPLOAD);

        if (uploadChildObjectList.Count == 0)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetPostMetaDataListParamRange Child Object Count = 0"); return false;
        }

        // begin must be below end and the child count, and end may equal the child count. The
        // span end minus begin is then capped at the batch capacity by moving end down. For
        // example, with a capacity of 10, begin 2 and end 30 build children 2 through 11.
        if (begin >= end)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetPostMetaDataListParamRange begin >= end"); return false;
        }

        if (begin >= uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetPostMetaDataListParamRange Child Object Count <= begin"); return false;
        }

        if (end > uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetPostMetaDataListParamRange Child Object Count < end"); return false;
        }

        uint num = end - begin;
        if (num > WiiUNexPlugin.BATCH_PROCESSING_CAPACITY_POST_OBJECT)
        {
            num = (uint)WiiUNexPlugin.BATCH_PROCESSING_CAPACITY_POST_OBJECT;
            end = begin + (uint)WiiUNexPlugin.BATCH_PROCESSING_CAPACITY_POST_OBJECT;
        }

        for (uint i = begin; i < end; i++)
        {
            var pPostParam = new WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM();
            uploadChildObjectList[(int)i].GetPostParam(ref pPostParam);
            pPostMetaDataParamList.Add(pPostParam);
        }
        return true;
    }

    public bool GetPostMetaDataListParamIndex(ref List<WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM> pPostMetaDataParamList, uint index, uint num)
    {
        if (pPostMetaDataParamList == null)
            return false;

        List<WUNC_DataStore_Upload> uploadChildObjectList = new List<WUNC_DataStore_Upload>();
        GetChildObjectList(ref uploadChildObjectList, DSUPLOAD_OBJKIND.CHILD_UPLOAD);

        if (uploadChildObjectList.Count == 0)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::Child Object Count = 0"); return false;
        }

        if (index >= uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::Child Object Count <= index"); return false;
        }

        // num alone must not exceed the child count, and index plus num must not pass it. With 8
        // children, index 5 and num 3 pass, while num 4 fails.
        if (num > uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::Child Object Count < num"); return false;
        }

        if (index + num > uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::Child Object Count < index + num"); return false;
        }

        // After those checks, the number built is capped at the batch capacity without an error.
        // With a capacity of 10 and 20 children, index 5 and num 12 build children 5 to 14.
        uint listnum = num;
        if (listnum > WiiUNexPlugin.BATCH_PROCESSING_CAPACITY_POST_OBJECT)
        {
            listnum = (uint)WiiUNexPlugin.BATCH_PROCESSING_CAPACITY_POST_OBJECT;
        }

        for (uint i = index; i < index + listnum; i++)
        {
            var pPostParam = new WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM();
            uploadChildObjectList[(int)i].GetPostParam(ref pPostParam);
            pPostMetaDataParamList.Add(pPostParam);
        }
        return true;
    }

    //////////////////////
    // ChangeMeta向けメソッド(Postの補助的なメソッドをコピー)
    public void GetChangeMetaParam(ref WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM pChangeMetaParam)
    {
        // メタデータ登録時のデータ
        pChangeMetaParam.dataId = 0;
        //変更データ
        // ビット構造が乱れているので、調整
        int flag_1 = ((int)m_ChangeMetaModificationFlag >> 1) & 0xFF;//0x1FE
        int flag_2 = (int)m_ChangeMetaModificationFlag & 0x200;//0x200
        // Worked example: a stored flag of 0x206 gives (0x206 >> 1) & 0xFF = 0x03 and 0x206 &
        // 0x200 = 0x200, so the plugin gets 0x203.
        pChangeMetaParam.modificationFlag = (WiiUNexPlugin.ModificationFlag)(flag_1 | flag_2);

        // Name, dataType, period, permissions and tags come from the same m_Post fields
        // GetPostParam uses, with the same casts, parsing and 24-character tag cut. There are no
        // separate change-meta copies of these values.
        pChangeMetaParam.name = this.m_PostName;
        pChangeMetaParam.dataType = (ushort)this.m_PostType;

        pChangeMetaParam.period = (ushort)m_PostPeriod;

        pChangeMetaParam.accessPermission = new WiiUNexPlugin.WUNP_DATASTOREPERMISSION();
        pChangeMetaParam.accessPermission.permission = this.m_PostAccessPermission;
        if (m_PostAccessPermissionTextList.Count > 0)
        {
            pChangeMetaParam.accessPermission.recipientIds = new List<uint>();
            for (int i = 0; i < m_PostAccessPermissionTextList.Count; i++)
            {
                uint id = 0;
                if (!UInt32.TryParse(m_PostAccessPermissionTextList[i], out id))
                {
                    id = 0;
                }
                pChangeMetaParam.accessPermission.recipientIds.Add(id);
            }
        }

        pChangeMetaParam.updatePermission = new WiiUNexPlugin.WUNP_DATASTOREPERMISSION();
        pChangeMetaParam.updatePermission.permission = this.m_PostUpdatePermission;
        if (m_PostUpdatePermissionTextList.Count > 0)
        {
            pChangeMetaParam.updatePermission.recipientIds = new List<uint>();
            for (int i = 0; i < m_PostUpdatePermissionTextList.Count; i++)
            {
                uint id = 0;
                if (!UInt32.TryParse(m_PostUpdatePermissionTextList[i], out id))
                {
                    id = 0;
                }
                pChangeMetaParam.updatePermission.recipientIds.Add(id);
            }
        }

        if (m_TagTextList.Count > 0)
        {
            pChangeMetaParam.tags = new List<string>();
            for (int i = 0; i < m_TagTextList.Count; i++)
            {
                if (m_TagTextList[i].Length > 24) {
                    m_TagTextList[i] = m_TagTextList[i].Remove(24);
                }
                pChangeMetaParam.tags.Add(m_TagTextList[i]);
            }
        }

        // dataId above and updatePassword below are both left at 0 by this method.
        pChangeMetaParam.dataStatus = m_ChangeMetaDataStatus;

        pChangeMetaParam.updatePassword = 0;

        //変更対象の条件データ
        pChangeMetaParam.compareParam = new WiiUNexPlugin.WUNP_DATASTORECHANGEMETACOMPAREPARAM();
        // compareParam is first filled with neutral values: no comparison flag, an empty name,
        // public permissions without recipients, period 90, dataType 0 and status NONE. These stay
        // in place whenever m_ChangeMetaCompareEnable is false.
        pChangeMetaParam.compareParam.comparisonFlag = WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_NONE;//無効
        pChangeMetaParam.compareParam.name = String.Empty;
        pChangeMetaParam.compareParam.accessPermission = new WiiUNexPlugin.WUNP_DATASTOREPERMISSION();
        pChangeMetaParam.compareParam.accessPermission.permission = WiiUNexPlugin.Permission.PERMISSION_PUBLIC;
        pChangeMetaParam.compareParam.updatePermission = new WiiUNexPlugin.WUNP_DATASTOREPERMISSION();
        pChangeMetaParam.compareParam.updatePermission.permission = WiiUNexPlugin.Permission.PERMISSION_PUBLIC;
        pChangeMetaParam.compareParam.period = 90;

        pChangeMetaParam.compareParam.dataType = 0;
        pChangeMetaParam.compareParam.dataStatus = WiiUNexPlugin.DataStatus.DATA_STATUS_NONE;

        // Only when comparison is enabled are the stored flags mapped and the compare fields
        // replaced.
        if (m_ChangeMetaCompareEnable)
        {
            int comp_1 = ((int)m_ChangeMetaComparisonFlag & 0xFF) >> 1;//0x7F
            int comp_2 = (int)m_ChangeMetaComparisonFlag & 0x100;//0x100
            int comp_3 = (int)m_ChangeMetaComparisonFlag & 0x200;//0x200
            // Stored bit 0x200 overrides every other bit and selects the plugin's
            // COMPARISON_FLAG_ALL. The stored ALL value 0xFFFF always lands here.
            if (comp_3 > 0)
            {
                pChangeMetaParam.compareParam.comparisonFlag = WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_ALL;//すべて
            }
            else
            {
                // Bits 0x02 to 0x80 shift down by one and 0x100 is kept; comp_3 is 0 in this
                // branch. Example: a stored 0x10A gives 0x05 | 0x100 = 0x105.
                pChangeMetaParam.compareParam.comparisonFlag = (WiiUNexPlugin.ComparisonFlag)(comp_1 | comp_2 | comp_3);//合成
            }

            // Each compare field below is taken from its inspector field only when the mapped flag
            // holds the matching plugin bit. Otherwise it gets the same neutral value set earlier.
            if ((pChangeMetaParam.compareParam.comparisonFlag & WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_NAME) == WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_NAME)
            {
                pChangeMetaParam.compareParam.name = m_ChangeMetaCompareName;
            }
            else
            {
                pChangeMetaParam.compareParam.name = String.Empty;
            }
            // Created again so that recipient ids exist only when the access bit is set and the
            // compare text list is non-empty.
            pChangeMetaParam.compareParam.accessPermission = new WiiUNexPlugin.WUNP_DATASTOREPERMISSION();
            if ((pChangeMetaParam.compareParam.comparisonFlag & WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_ACCESS_PERMISSION) == WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_ACCESS_PERMISSION)
            {
                pChangeMetaParam.compareParam.accessPermission.permission = this.m_ChangeMetaCompareAccessPermission;
                // Parsing follows the post lists: one UInt32 per entry, with 0 for text that fails
                // to parse.
                if (m_ChangeMetaCompareAccessPermissionTextList.Count > 0)
                {
                    pChangeMetaParam.compareParam.accessPermission.recipientIds = new List<uint>();
                    for (int i = 0; i < m_ChangeMetaCompareAccessPermissionTextList.Count; i++)
                    {
                        uint id = 0;
                        if (!UInt32.TryParse(m_ChangeMetaCompareAccessPermissionTextList[i], out id))
                        {
                            id = 0;
                        }
                        pChangeMetaParam.compareParam.accessPermission.recipientIds.Add(id);
                    }
                }
            }
            else
            {
                pChangeMetaParam.compareParam.accessPermission.permission = WiiUNexPlugin.Permission.PERMISSION_PUBLIC;
            }

            pChangeMetaParam.compareParam.updatePermission = new WiiUNexPlugin.WUNP_DATASTOREPERMISSION();
            if ((pChangeMetaParam.compareParam.comparisonFlag & WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_UPDATE_PERMISSION) == WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_UPDATE_PERMISSION)
            {
                pChangeMetaParam.compareParam.updatePermission.permission = this.m_ChangeMetaCompareUpdatePermission;
                if (m_ChangeMetaCompareUpdatePermissionTextList.Count > 0)
                {
                    pChangeMetaParam.compareParam.updatePermission.recipientIds = new List<uint>();
                    for (int i = 0; i < m_ChangeMetaCompareUpdatePermissionTextList.Count; i++)
                    {
                        uint id = 0;
                        if (!UInt32.TryParse(m_ChangeMetaCompareUpdatePermissionTextList[i], out id))
                        {
                            id = 0;
                        }
                        pChangeMetaParam.compareParam.updatePermission.recipientIds.Add(id);
                    }
                }
            }
            else
            {
                pChangeMetaParam.compareParam.updatePermission.permission = WiiUNexPlugin.Permission.PERMISSION_PUBLIC;
            }

            // The inspector period is cast to ushort, so values above 65535 keep only their low 16
            // bits.
            if ((pChangeMetaParam.compareParam.comparisonFlag & WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_PERIOD) == WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_PERIOD)
            {
                pChangeMetaParam.compareParam.period = (ushort)m_ChangeMetaComparePeriod;
            }
            else
            {
                pChangeMetaParam.compareParam.period = 90;
            }

            // Tags are copied whenever the compare list has entries, whether or not the tags bit
            // is set. They are cut to 24 characters in the serialized list as well.
            if (m_ChangeMetaCompareTagTextList.Count > 0)
            {
                pChangeMetaParam.compareParam.tags = new List<string>();
                for (int i = 0; i < m_ChangeMetaCompareTagTextList.Count; i++)
                {
                    if (m_ChangeMetaCompareTagTextList[i].Length > 24) {
                        m_ChangeMetaCompareTagTextList[i] = m_ChangeMetaCompareTagTextList[i].Remove(24);
                    }
                    pChangeMetaParam.compareParam.tags.Add(m_ChangeMetaCompareTagTextList[i]);
                }
            }

            // The inspector value is cast to ushort and used only when the data-type bit is set.
            if ((pChangeMetaParam.compareParam.comparisonFlag & WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_DATA_TYPE) == WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_DATA_TYPE)
            {
                pChangeMetaParam.compareParam.dataType = (ushort)this.m_ChangeMetaCompareDataType;
            }
            else
            {
                pChangeMetaParam.compareParam.dataType = 0;
            }

            if ((pChangeMetaParam.compareParam.comparisonFlag & WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_STATUS) == WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_STATUS)
            {
                pChangeMetaParam.compareParam.dataStatus = m_ChangeMetaCompareDataStatus;
            }
            else
            {
                pChangeMetaParam.compareParam.dataStatus = WiiUNexPlugin.DataStatus.DATA_STATUS_NONE;
            }

        }
    }

    public bool GetChangeMetaDataListParam(ref List<WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM> pChangeMetaParamList)
    {
        if (pChangeMetaParamList == null)
            return false;

        List<WUNC_DataStore_Upload> uploadChildObjectList = new List<WUNC_DataStore_Upload>();
        // Collects CHILD_CHANGEMETA children, which are kept apart from the CHILD_UPLOAD ones used
        // for posting.
        GetChildObjectList(ref uploadChildObjectList, DSUPLOAD_OBJKIND.CHILD_CHANGEMETA);

        if (uploadChildObjectList.Count == 0)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParam Child Object Count = 0"); return false;
        }

        // Capped by BATCH_PROCESSING_CAPACITY rather than the post-object capacity, and extra
        // children at the end of sibling order are dropped.
        if (uploadChildObjectList.Count > WiiUNexPlugin.BATCH_PROCESSING_CAPACITY) {
            uploadChildObjectList.RemoveRange((int)WiiUNexPlugin.BATCH_PROCESSING_CAPACITY, (int)(uploadChildObjectList.Count - WiiUNexPlugin.BATCH_PROCESSING_CAPACITY));
        }


        uint num = (uint)uploadChildObjectList.Count;
        for (uint i = 0; i < num; i++)
        {
            var pChangeMetaParam = new WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM();
            // Each param comes from that child's GetChangeMetaParam, so its dataId is 0.
            uploadChildObjectList[(int)i].GetChangeMetaParam(ref pChangeMetaParam);
            pChangeMetaParamList.Add(pChangeMetaParam);
        }

        return true;
    }

    public bool GetChangeMetaDataListParamDo(ref List<WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM> pChangeMetaParamList, int index, uint num)
    {
        if (pChangeMetaParamList == null)
            return false;

        List<WUNC_DataStore_Upload> uploadChildObjectList = new List<WUNC_DataStore_Upload>();
        GetChildObjectList(ref uploadChildObjectList, DSUPLOAD_OBJKIND.CHILD_CHANGEMETA);

        // The index check runs before the empty check. With no children, any non-negative index
        // fails here with the index message, and the count-zero message is reached only for a
        // negative index.
        if (index >= uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParamDo Child Object Count <= index"); return false;
        }

        if (num > WiiUNexPlugin.BATCH_PROCESSING_CAPACITY)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParamDo num > WiiUNexPlugin.BATCH_PROCESSING_CAPACITY( {0} )", WiiUNexPlugin.BATCH_PROCESSING_CAPACITY);
            return false;
        }

        if (uploadChildObjectList.Count == 0)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParamDo Child Object Count = 0"); return false;
        }

        // As in the post version, every param is built from the single child at index, so num
        // copies from that child are appended.
        for (uint i = 0; i < num; i++)
        {
            var pChangeMetaParam = new WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM();
            uploadChildObjectList[index].GetChangeMetaParam(ref pChangeMetaParam);
            pChangeMetaParamList.Add(pChangeMetaParam);
        }

        return true;
    }

    public bool GetChangeMetaDataListParamRange(ref List<WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM> pChangeMetaParamList, uint begin, uint end)
    {
        if (pChangeMetaParamList == null)
            return false;

        List<WUNC_DataStore_Upload> uploadChildObjectList = new List<WUNC_DataStore_Upload>();
        GetChildObjectList(ref uploadChildObjectList, DSUPLOAD_OBJKIND.CHILD_CHANGEMETA);

        if (uploadChildObjectList.Count == 0)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParamRange Child Object Count = 0"); return false;
        }

        // Same range rules as GetPostMetaDataListParamRange, capped by BATCH_PROCESSING_CAPACITY.
        // With a capacity of 10 and 12 children, begin 0 and end 12 pass the checks, then end
        // drops to 10 and children 0 to 9 are built.
        if (begin >= end)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParamRange begin >= end"); return false;
        }

        if (begin >= uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParamRange Child Object Count <= begin"); return false;
        }

        if (end > uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParamRange Child Object Count < end"); return false;
        }

        uint num = end - begin;
        if (num > WiiUNexPlugin.BATCH_PROCESSING_CAPACITY)
        {
            num = (uint)WiiUNexPlugin.BATCH_PROCESSING_CAPACITY;
            end = begin + (uint)WiiUNexPlugin.BATCH_PROCESSING_CAPACITY;
        }

        for (uint i = begin; i < end; i++)
        {
            var pChangeMetaParam = new WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM();
            uploadChildObjectList[(int)i].GetChangeMetaParam(ref pChangeMetaParam);
            pChangeMetaParamList.Add(pChangeMetaParam);
        }

        return true;
    }

    public bool GetChangeMetaDataListParamIndex(ref List<WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM> pChangeMetaParamList, uint index, uint num)
    {
        if (pChangeMetaParamList == null)
            return false;

        List<WUNC_DataStore_Upload> uploadChildObjectList = new List<WUNC_DataStore_Upload>();
        GetChildObjectList(ref uploadChildObjectList, DSUPLOAD_OBJKIND.CHILD_CHANGEMETA);

        if (uploadChildObjectList.Count == 0)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParamIndex Child Object Count = 0"); return false;
        }

        if (index >= uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParamIndex Child Object Count <= index"); return false;
        }

        if (num > uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParamIndex Child Object Count < num"); return false;
        }

        if (index + num > uploadChildObjectList.Count)
        {
            WUNC_Core.WUNC_LOG("WUNC_DataStore_Uploader::GetChangeMetaDataListParamIndex Child Object Count < index + num"); return false;
        }

        // The overrun past BATCH_PROCESSING_CAPACITY is trimmed silently rather than reported as a
        // failure.
        uint listnum = num;
        if (listnum > WiiUNexPlugin.BATCH_PROCESSING_CAPACITY)
        {
            listnum = (uint)WiiUNexPlugin.BATCH_PROCESSING_CAPACITY;
        }

        for (uint i = index; i < index + listnum; i++)
        {
            var pChangeMetaParam = new WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM();
            uploadChildObjectList[(int)i].GetChangeMetaParam(ref pChangeMetaParam);
            pChangeMetaParamList.Add(pChangeMetaParam);
        }

        return true;
    }

    protected override void innerCoreCallback(bool ret
                                              , WiiUNexPlugin.WUNP_ASYNCRESULT pluginResult
                                              , WUNC_Core.ASYNCRESULT assetResult
                                              , WUNC_Core.CORE_ARG coreArg
                                              , WUNC_Core.CALLBACK_CASE callbackCase)
    {
        // The base class handling runs first, before this class re-enters a start method or calls
        // a user callback.
        base.innerCoreCallback(ret, pluginResult, assetResult, coreArg, callbackCase);

        // Every case follows one pattern. A successful INIT re-enters the matching start
        // method with the same argument. Any other outcome calls the caller's callback, if there
        // is one, and result data is read from the plugin only when ret is true. Async numbers not
        // listed fall through to default and do nothing here after the base class has run.
        switch (coreArg.asyncNum)
        {
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_POSTOBJECT:
            {
                // A successful INIT does not reach the caller. The same argument object is
                // passed back into PostDataAsync, which goes through CoreBefore again. The
                // caller's callback runs only on the other branch, meaning any other callback case
                // or a failed result.
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    PostDataAsync(coreArg as POSTDATA_ARG);
                }
                else
                {
                    if ((coreArg as POSTDATA_ARG).callback != null)
                    {
                        ulong dataId = 0;
                        if (ret)
                        {
                            // dataId stays 0 unless ret is true and DataStore_PostObjectResult
                            // fills it.
                            WiiUNexPlugin.DataStore_PostObjectResult(ref pluginResult, ref dataId);
                        }
                        (coreArg as POSTDATA_ARG).callback(ret, assetResult, dataId);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_POSTMETA:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    PostMetaAsync(coreArg as POSTDATA_ARG);
                }
                else
                {
                    if ((coreArg as POSTDATA_ARG).callback != null)
                    {
                        ulong dataId = 0;
                        if (ret)
                        {
                            // Same flow as the object post, reading the new id with
                            // DataStore_PostMetaResult.
                            WiiUNexPlugin.DataStore_PostMetaResult(ref pluginResult, ref dataId);
                        }
                        (coreArg as POSTDATA_ARG).callback(ret, assetResult, dataId);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_POSTMETA_DATALIST:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    PostMetaByDataListAsync(coreArg as POSTMETA_BYLIST_ARG);
                }
                else
                {
                    if ((coreArg as POSTMETA_BYLIST_ARG).callback != null)
                    {
                        // The list is created even on failure, so the callback receives an empty
                        // list rather than null when ret is false.
                        var results = new List<WiiUNexPlugin.WUNP_DATASTORERESULT>();
                        if (ret)
                        {
                            WiiUNexPlugin.DataStore_PostMetaByDataListResult(ref pluginResult, ref results);
                        }
                        (coreArg as POSTMETA_BYLIST_ARG).callback(ret, assetResult, results);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_COMPLETEPOSTOBJECT:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    // Completion has no result payload; the callback gets only ret and
                    // assetResult.
                    CompDataAsync(coreArg as COMPDATA_ARG);
                }
                else
                {
                    if ((coreArg as COMPDATA_ARG).callback != null)
                    {
                        (coreArg as COMPDATA_ARG).callback(ret, assetResult);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_UPDATEOBJECT:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    UpdateDataAsync(coreArg as UPDATEDATA_ARG);
                }
                else
                {
                    if ((coreArg as UPDATEDATA_ARG).callback != null)
                    {
                        (coreArg as UPDATEDATA_ARG).callback(ret, assetResult);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_CHANGEMETA:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    ChangeMetaAsync(coreArg as CHANGEMETA_ARG);
                }
                else
                {
                    if ((coreArg as CHANGEMETA_ARG).callback != null)
                    {
                        (coreArg as CHANGEMETA_ARG).callback(ret, assetResult);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_CHANGEMETA_DATALIST:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    ChangeMetaByDataListAsync(coreArg as CHANGEMETA_BYLIST_ARG);
                }
                else
                {
                    if ((coreArg as CHANGEMETA_BYLIST_ARG).callback != null)
                    {
                        // Per-item results are read only on success, otherwise the callback sees
                        // an empty list.
                        var results = new List<WiiUNexPlugin.WUNP_DATASTORERESULT>();
                        if (ret)
                        {
                            WiiUNexPlugin.DataStore_ChangeMetaByDataListResult(ref pluginResult, ref results);
                        }
                        (coreArg as CHANGEMETA_BYLIST_ARG).callback(ret, assetResult, results);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_PERPETUATEOBJECT:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    PerpetuateAsync(coreArg as PERPETUATE_ARG);
                }
                else
                {
                    if ((coreArg as PERPETUATE_ARG).callback != null)
                    {
                        (coreArg as PERPETUATE_ARG).callback(ret, assetResult);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_UNPERPETUATEOBJECT:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    UnperpetuateAsync(coreArg as UNPERPETUATE_ARG);
                }
                else
                {
                    if ((coreArg as UNPERPETUATE_ARG).callback != null)
                    {
                        (coreArg as UNPERPETUATE_ARG).callback(ret, assetResult);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RATEOBJECT:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    RatingAsync(coreArg as RATING_ARG);
                }
                else
                {
                    if ((coreArg as RATING_ARG).callback != null)
                    {
                        // Despite its name, this holds one rating info struct, left
                        // default-constructed when ret is false.
                        var infoList = new WiiUNexPlugin.WUNP_DATASTORERATINGINFO();
                        if (ret)
                        {
                            WiiUNexPlugin.DataStore_RateObjectResult(ref pluginResult, ref infoList);
                        }
                        (coreArg as RATING_ARG).callback(ret, assetResult, infoList);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RATEOBJECT_DATALIST:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    RatingByDataListAsync(coreArg as RATING_BYLIST_ARG);
                }
                else
                {
                    if ((coreArg as RATING_BYLIST_ARG).callback != null)
                    {
                        var results = new List<WiiUNexPlugin.WUNP_DATASTORERESULT>();
                        var infoList = new List<WiiUNexPlugin.WUNP_DATASTORERATINGINFO>();
                        if (ret)
                        {
                            // The result reader fills infoList before results, while the callback
                            // takes results first; keep this order when changing either side.
                            WiiUNexPlugin.DataStore_RateObjectByDataListResult(ref pluginResult, ref infoList, ref results);
                        }
                        (coreArg as RATING_BYLIST_ARG).callback(ret, assetResult, results, infoList);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RESETRATING:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    ResetRatingAsync(coreArg as RESETRATING_ARG);
                }
                else
                {
                    if ((coreArg as RESETRATING_ARG).callback != null)
                    {
                        (coreArg as RESETRATING_ARG).callback(ret, assetResult);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RESETRATING_DATALIST:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    ResetRatingByDataListAsync(coreArg as RESETRATING_BYLIST_ARG);
                }
                else
                {
                    if ((coreArg as RESETRATING_BYLIST_ARG).callback != null)
                    {
                        var results = new List<WiiUNexPlugin.WUNP_DATASTORERESULT>();
                        if (ret)
                        {
                            // Empty on failure, filled by DataStore_ResetRatingByDataListResult
                            // only when ret is true.
                            WiiUNexPlugin.DataStore_ResetRatingByDataListResult(ref pluginResult, ref results);
                        }
                        (coreArg as RESETRATING_BYLIST_ARG).callback(ret, assetResult, results);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_RATEOBJECTSWITHPOSTING:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    RatingWithPostAsync(coreArg as RATEWITH_POST_ARG);
                }
                else
                {
                    if ((coreArg as RATEWITH_POST_ARG).callback != null)
                    {
                        var infoList = new List<WiiUNexPlugin.WUNP_DATASTORERATINGINFO>();
                        var results = new List<WiiUNexPlugin.WUNP_DATASTORERESULT>();
                        if (ret)
                        {
                            // The same argument swap applies here: the reader takes infoList then
                            // results, and the callback takes results then infoList.
                            WiiUNexPlugin.DataStore_RateObjectsWithPostingResult(ref pluginResult, ref infoList, ref results);
                        }
                        (coreArg as RATEWITH_POST_ARG).callback(ret, assetResult, results, infoList);
                    }
                }
            }
            break;
        case WiiUNexPlugin.WUNP_ASYNCRESULT_NUM.WUNP_ASYNCRESULT_NUM_TOUCHOBJECT:
            {
                if (callbackCase == WUNC_Core.CALLBACK_CASE.INIT && ret != false)
                {
                    // A successful INIT re-enters TouchObjectAsync with the same argument;
                    // otherwise only ret and assetResult are reported.
                    TouchObjectAsync(coreArg as TOUCH_OBJECT_ARG);
                }
                else
                {
                    if ((coreArg as TOUCH_OBJECT_ARG).callback != null)
                    {
                        (coreArg as TOUCH_OBJECT_ARG).callback(ret, assetResult);
                    }
                }
            }
            break;
        // Async numbers not handled above get no further processing in this class.
        default: break;
        }

    }
}
