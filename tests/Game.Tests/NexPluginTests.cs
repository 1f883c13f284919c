// Tests of the console online plug-in: its components on objects, frames run through the
// engine driver, answers from the native stand-in. The stand-in keeps its state for the process, so
// each test uses its own categories, types and topics.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class NexPluginTests
{
    const ulong LocalStation = 0x0000000100000001ul;
    readonly ITestOutputHelper mOutput;

    public NexPluginTests(ITestOutputHelper output)
    {
        mOutput = output;
    }

    // Reaches the received packets, which WUNC_Core keeps for its subclasses.
    class NexProbe : WUNC_Core
    {
        public static List<WiiUNexPlugin.WUPP_TRANSPORT_RECEIVEDATA> Packets { get { return s_PiaTransportList; } }
    }

    static void StartEngine()
    {
        EngineDriver.Reset();
        EngineDriver.SetDataFolder(Path.Combine(Path.GetTempPath(), "nex-tests-" + Guid.NewGuid().ToString("N")));
        EngineDriver.RegisterScenes(("nex", () => { }));
        EngineDriver.LoadFirstScene();
        SystemInfo.operatingSystem = "Cafe OS 5.5.5";
    }

    static void RunUntil(Func<bool> done, int maxFrames = 120)
    {
        for (int i = 0; i < maxFrames && !done(); i++) EngineDriver.RunFrame();
        Assert.True(done());
    }

    // Waits for the result of a plug-in call made directly, pumped by the components' Update.
    static WiiUNexPlugin.WUNP_ASYNCRESULT Await(bool accepted, uint asyncId)
    {
        Assert.True(accepted);
        WiiUNexPlugin.WUNP_ASYNCRESULT result = null;
        WiiUNexPlugin.AddNexResultCallback(asyncId, r => result = r);
        RunUntil(() => result != null);
        Assert.Equal(0u, result.netErrCode);
        Assert.Equal(0, result.returnCode);
        return result;
    }

    // Brings every layer up and logs in through a subscriber request, as any component's first request does.
    static WUNC_Subscriber BringUp(WUNC_Subscriber sub = null)
    {
        sub = sub ?? new GameObject("Nex").AddComponent<WUNC_Subscriber>();
        bool done = false, ok = false;
        sub.GetContentsAsync(new WUNC_Subscriber.GETCONTENTS_ARG
        {
            paramList = new List<WiiUNexPlugin.WUNP_GETCONTENT_PARAM> { new WiiUNexPlugin.WUNP_GETCONTENT_PARAM { size = 10, topic = 9999 } },
            callback = (ret, res, contents) => { done = true; ok = ret; }
        });
        RunUntil(() => done);
        Assert.True(ok);
        return sub;
    }

    static void TearDown(WUNC_Core core)
    {
        bool finished = false;
        core.UninitNexAssetAll(new WUNC_Core.NEXALL_UNINIT_ARG { depth = WUNC_Core.FINALIZE_DEPTH.ALL, callback = (ret, rets, net, codes) => finished = true });
        RunUntil(() => finished);
    }

    [Fact]
    public void BringUpReachesLoginAndTeardownBringsItDown()
    {
        StartEngine();
        WUNC_Subscriber sub = BringUp();

        Assert.True(WiiUNexPlugin.IsCommonInitialized());
        Assert.True(WiiUNexPlugin.IsInitializedNex());
        Assert.True(WiiUNexPlugin.Transport_IsInitialized());
        Assert.True(WiiUNexPlugin.Sync_IsInitialized());
        Assert.True(WiiUNexPlugin.Clone_IsInitialized());
        Assert.True(WiiUNexPlugin.Session_IsInitialized());
        Assert.True(WiiUNexPlugin.IsNGSLogined());
        Assert.Equal(1001u, WUNC_Core.GetPid());

        // A teardown asked without a callback ends too, and the next one may start.
        sub.UninitNexAssetAll(new WUNC_Core.NEXALL_UNINIT_ARG { depth = WUNC_Core.FINALIZE_DEPTH.ALL });
        RunUntil(() => !WiiUNexPlugin.IsCommonInitialized());
        BringUp(sub);
        TearDown(sub);
        Assert.False(WiiUNexPlugin.IsNGSLogined());
        Assert.False(WiiUNexPlugin.Session_IsInitialized());
        Assert.False(WiiUNexPlugin.Transport_IsInitialized());
        Assert.False(WiiUNexPlugin.IsInitializedNex());
        Assert.False(WiiUNexPlugin.IsCommonInitialized());
    }

    // Uploads one score through the ranking component and waits for its callback.
    static void Upload(WUNA_Ranking ranking, uint category, uint score, ulong uid)
    {
        bool done = false, ok = false;
        ranking.UploadAsync(new WUNA_Ranking.UPLOADRANK_ARG
        {
            param = new WiiUNexPlugin.WUNP_RANKINGSCORE { category = category, score = score },
            uniqueId = uid,
            uniqueIdUseCurrentLogin = uid == 0,
            callback = (ret, res) => { done = true; ok = ret; }
        });
        RunUntil(() => done);
        Assert.True(ok);
    }

    static void PutScore(WUNA_Ranking2 ranking, uint category, uint score, ulong uid)
    {
        bool done = false, ok = false;
        ranking.PutScoreAsync(new WUNA_Ranking2.PUTSCORE_ARG
        {
            paramList = new List<WiiUNexPlugin.WUNP_RANKING2SCOREDATA> { new WiiUNexPlugin.WUNP_RANKING2SCOREDATA { category = category, score = score, misc = uid } },
            uniqueId = uid,
            uniqueIdUseCurrentLogin = uid == 0,
            callback = (ret, res) => { done = true; ok = ret; }
        });
        RunUntil(() => done);
        Assert.True(ok);
    }

    [Fact]
    public void RankingsGiveBackTheStoredScoresAroundOursInOrder()
    {
        StartEngine();
        WUNA_Ranking ranking = new GameObject("Ranking").AddComponent<WUNA_Ranking>();
        WUNA_Ranking2 ranking2 = new GameObject("Ranking2").AddComponent<WUNA_Ranking2>();

        // v1: four players in category 71, then ours under the unique id the login gives; the window of
        // three around ours holds the places 2 to 4.
        foreach (var (uid, score) in new[] { (11ul, 900u), (12ul, 300u), (13ul, 800u), (14ul, 500u) }) Upload(ranking, 71, score, uid);
        Upload(ranking, 71, 600, 0);
        ulong mine = WUNC_Core.GetUid();
        Assert.NotEqual(0ul, mine);
        WiiUNexPlugin.WUNP_RANKINGRESULT result = null;
        bool got = false;
        ranking.GetRankAsync(new WUNA_Ranking.GETRANK_ARG
        {
            rankingMode = WiiUNexPlugin.RankingMode.RANKING_MODE_NEAR,
            category = 71,
            param = new WiiUNexPlugin.WUNP_RANKINGORDER { length = 3 },
            uniqueId = mine,
            callback = (ret, res, r) => { got = ret; result = r; }
        });
        RunUntil(() => result != null);
        Assert.True(got);
        Assert.Equal(5u, result.totalCount);
        Assert.Equal(new uint[] { 800, 600, 500 }, result.rankDataList.ConvertAll(d => d.score).ToArray());
        Assert.Equal(new uint[] { 2, 3, 4 }, result.rankDataList.ConvertAll(d => d.order).ToArray());
        Assert.Equal(new ulong[] { 13, mine, 14 }, result.rankDataList.ConvertAll(d => d.nexUniqueId).ToArray());

        // Ranking2: the same in category 72, one neighbour with a name.
        foreach (var (uid, score) in new[] { (21ul, 40u), (22ul, 60u), (23ul, 90u) }) PutScore(ranking2, 72, score, uid);
        bool named = false;
        ranking2.PutCommonAsync(new WUNA_Ranking2.PUTCOMMON_ARG { param = new WiiUNexPlugin.WUNP_RANKING2COMMONDATA { userName = "Driver" }, uniqueId = 22, callback = (ret, res) => named = ret });
        RunUntil(() => named);
        PutScore(ranking2, 72, 50, 0);
        mine = WUNC_Core.GetUid();
        WiiUNexPlugin.WUNP_RANKING2INFO info = null;
        ranking2.GetRankingAsync(new WUNA_Ranking2.GETRANKING_ARG
        {
            param = new WiiUNexPlugin.WUNP_RANKING2GETPARAM { category = 72, length = 3, mode = WiiUNexPlugin.Ranking2Mode.NEAR_RANKING, nexUniqueId = mine },
            callback = (ret, res, i) => { got = ret; info = i; }
        });
        RunUntil(() => info != null);
        Assert.True(got);
        Assert.Equal(new uint[] { 60, 50, 40 }, info.ranking2RankData.ConvertAll(d => d.score).ToArray());
        Assert.Equal(new uint[] { 2, 3, 4 }, info.ranking2RankData.ConvertAll(d => d.rank).ToArray());
        Assert.Equal(new ulong[] { 22, mine, 21 }, info.ranking2RankData.ConvertAll(d => d.nexUniqueId).ToArray());
        Assert.Equal("Driver", info.ranking2RankData[0].ranking2CommonData.userName);

        // The common data of the logged-in principal, asked for by the login.
        WiiUNexPlugin.WUNP_RANKING2COMMONDATA? common = null;
        ranking2.GetCommonAsync(new WUNA_Ranking2.GETCOMMON_ARG { principalIdUseCurrentLogin = true, callback = (ret, res, c) => { got = ret; common = c; } });
        RunUntil(() => common != null);
        Assert.True(got);
        Assert.Equal("Driver", common.Value.userName);

        // The ranking GUI fetches with no callback of its own and then draws the table.
        var gui = new WUNA_Ranking2.GETRANKING_ARG { param = new WiiUNexPlugin.WUNP_RANKING2GETPARAM { category = 72, length = 3, mode = WiiUNexPlugin.Ranking2Mode.NEAR_RANKING, nexUniqueId = mine } };
        ranking2.ResetGUI();
        ranking2.RankingGUI(gui);
        RunUntil(() => ranking2.RankingGUI(gui) == WUNC_Core.ASYNCSTATE.RANKING2_GUI_DISPLAY);
        Assert.Empty(EngineDriver.Exceptions);
    }

    // The console build's part (README's example): the core and a ranking component on objects, frames
    // run; the first request logs in, then a score goes up and the ranking comes down.
    [Fact]
    public void ConsoleBuildExampleLogsInUploadsAScoreAndDownloadsTheRanking()
    {
        StartEngine();
        new GameObject("NexCore").AddComponent<WUNC_Core>();
        WUNA_Ranking ranking = new GameObject("Ranking").AddComponent<WUNA_Ranking>();

        bool uploaded = false;
        ranking.UploadAsync(new WUNA_Ranking.UPLOADRANK_ARG
        {
            param = new WiiUNexPlugin.WUNP_RANKINGSCORE { category = 81, score = 1200 },
            uniqueIdUseCurrentLogin = true,
            callback = (ret, res) => uploaded = ret
        });
        RunUntil(WiiUNexPlugin.IsNGSLogined);
        mOutput.WriteLine("login: principal id {0}", WUNC_Core.GetPid());
        RunUntil(() => uploaded);
        mOutput.WriteLine("upload: score 1200 in category 81 as unique id {0:x}", WUNC_Core.GetUid());

        WiiUNexPlugin.WUNP_RANKINGRESULT top = null;
        ranking.GetRankAsync(new WUNA_Ranking.GETRANK_ARG
        {
            rankingMode = WiiUNexPlugin.RankingMode.RANKING_MODE_RANGE,
            category = 81,
            param = new WiiUNexPlugin.WUNP_RANKINGORDER { length = 10 },
            callback = (ret, res, r) => top = r
        });
        RunUntil(() => top != null);
        foreach (WiiUNexPlugin.WUNP_RANKINGRANKDATA d in top.rankDataList)
        {
            mOutput.WriteLine("ranking: #{0} score {1}, unique id {2:x}", d.order, d.score, d.nexUniqueId);
        }

        Assert.Equal(1001u, WUNC_Core.GetPid());
        WiiUNexPlugin.WUNP_RANKINGRANKDATA first = top.rankDataList[0];
        Assert.Equal((1u, 1200u, WUNC_Core.GetUid()), (first.order, first.score, first.nexUniqueId));
        Assert.Empty(EngineDriver.Exceptions);
    }

    [Fact]
    public void DataStoreKeepsPostedObjectsForSearchGetRatingAndMetaChange()
    {
        StartEngine();
        BringUp();
        var upload = new GameObject("Upload").AddComponent<WUNC_DataStore_Upload>();
        var post = new WiiUNexPlugin.WUNP_DATASTOREPOSTPARAM
        {
            name = "ghost",
            dataType = 77,
            period = 90,
            tags = new List<string> { "track1" },
            ratingInits = new List<WiiUNexPlugin.WUNP_DATASTORERATINGINIT> { new WiiUNexPlugin.WUNP_DATASTORERATINGINIT { key = 0, min = -5, max = 5 } },
            persistence = new WiiUNexPlugin.WUNP_DATASTOREPERSISTENCE { slotId = WiiUNexPlugin.INVALID_PERSISTENCE_SLOT_ID }
        };
        ulong dataId = 0;
        bool posted = false;
        upload.PostDataAsync(new WUNC_DataStore_Upload.POSTDATA_ARG { param = post, dataArray = new byte[] { 1, 2, 3 }, callback = (ret, res, id) => { posted = ret; dataId = id; } });
        RunUntil(() => dataId != 0);
        Assert.True(posted);

        uint asyncId = 0;
        var search = new WiiUNexPlugin.WUNP_DATASTORESEARCHPARAM { dataType = 77, tags = new List<string> { "track1" }, resultRange = new WiiUNexPlugin.WUNP_DATASTORERESULTRANGE { size = 10 } };
        var r = Await(WiiUNexPlugin.DataStore_SearchObjectAsync(ref asyncId, ref search), asyncId);
        var found = new WiiUNexPlugin.WUNP_DATASTORESEARCHRESULT();
        WiiUNexPlugin.DataStore_SearchObjectResult(ref r, ref found);
        Assert.Single(found.result);
        Assert.Equal(dataId, found.result[0].dataId);
        Assert.Equal("ghost", found.result[0].name);

        var getParam = new WiiUNexPlugin.WUNP_DATASTOREGETPARAM { dataId = dataId, useDataId = true };
        r = Await(WiiUNexPlugin.DataStore_GetObjectAsync(ref asyncId, ref getParam, 1024), asyncId);
        byte[] data = null;
        WiiUNexPlugin.DataStore_GetObjectResult(ref r, ref data);
        Assert.Equal(new byte[] { 1, 2, 3 }, data);

        WiiUNexPlugin.WUNP_DATASTORERATINGINFO rating = default;
        bool rated = false;
        upload.RatingAsync(new WUNC_DataStore_Upload.RATING_ARG
        {
            target = new WiiUNexPlugin.WUNP_DATASTORERATINGTARGET { dataId = dataId, slot = 0 },
            param = new WiiUNexPlugin.WUNP_DATASTORERATEOBJECTPARAM { ratingValue = 4 },
            callback = (ret, res, info) => { rated = ret; rating = info; }
        });
        RunUntil(() => rated);
        Assert.Equal(4, rating.totalValue);
        Assert.Equal(1u, rating.count);

        bool changed = false;
        var change = new WiiUNexPlugin.WUNP_DATASTORECHANGEMETAPARAM
        {
            dataId = dataId,
            modificationFlag = WiiUNexPlugin.ModificationFlag.MODIFICATION_FLAG_NAME,
            name = "ghost v2",
            compareParam = new WiiUNexPlugin.WUNP_DATASTORECHANGEMETACOMPAREPARAM { comparisonFlag = WiiUNexPlugin.ComparisonFlag.COMPARISON_FLAG_NAME, name = "ghost" }
        };
        upload.ChangeMetaAsync(new WUNC_DataStore_Upload.CHANGEMETA_ARG { param = change, callback = (ret, res) => changed = ret });
        RunUntil(() => changed);

        var metaParam = new WiiUNexPlugin.WUNP_DATASTOREGETMETAPARAM { dataId = dataId, useDataId = true };
        r = Await(WiiUNexPlugin.DataStore_GetMetaAsync(ref asyncId, ref metaParam), asyncId);
        var meta = new WiiUNexPlugin.WUNP_DATASTOREMETAINFO();
        WiiUNexPlugin.DataStore_GetMetaResult(ref r, ref meta);
        Assert.Equal("ghost v2", meta.name);
        Assert.Equal(4, meta.ratings[0].totalValue);
    }

    [Fact]
    public void SubscriberGivesBackPostedContent()
    {
        StartEngine();
        WUNC_Subscriber sub = BringUp();
        ulong contentId = 0;
        sub.PostContentAsync(new WUNC_Subscriber.POSTCONTENT_ARG
        {
            param = new WiiUNexPlugin.WUNP_POSTCONTENT_PARAM { topics = new List<uint> { 31 }, contentBinary = new List<byte> { 5, 6 }, contentMessage = "lap record" },
            callback = (ret, res, id) => contentId = id
        });
        RunUntil(() => contentId != 0);

        List<List<WiiUNexPlugin.WUNP_SUBSCRIBERCONTENT>> contents = null;
        sub.GetContentsAsync(new WUNC_Subscriber.GETCONTENTS_ARG
        {
            paramList = new List<WiiUNexPlugin.WUNP_GETCONTENT_PARAM> { new WiiUNexPlugin.WUNP_GETCONTENT_PARAM { size = 10, topic = 31 } },
            callback = (ret, res, c) => contents = c
        });
        RunUntil(() => contents != null);
        Assert.Single(contents[0]);
        Assert.Equal(contentId, contents[0][0].contentId);
        Assert.Equal("lap record", contents[0][0].contentMessage);
        Assert.Equal(new List<byte> { 5, 6 }, contents[0][0].contentBinary);
    }

    [Fact]
    public void P2PSessionWithOneStationSyncsSendsReceivesAndLeaves()
    {
        StartEngine();
        GameObject go = new GameObject("Pia");
        WUNA_PiaSession session = go.AddComponent<WUNA_PiaSession>();
        WUNA_PiaSync sync = go.AddComponent<WUNA_PiaSync>();

        bool created = false;
        session.PiaSessionCreateAsync(new WUNA_PiaSession.CREATE_SESSION_ARG
        {
            createSetting = new WiiUNexPlugin.WUPP_CREATE_SESSION_SETTING { MaxParticipants = 2, MinParticipants = 1 },
            callback = (ret, res) => created = ret
        });
        RunUntil(() => created);
        Assert.Equal(LocalStation, session.GetStationID());
        Assert.Equal(LocalStation, session.GetHostStationID());

        bool synced = false;
        sync.PiaSyncStartAsync(new WUNA_PiaSync.START_SYNC_ARG { usingDataIdBitmap = 1, callback = (ret, res) => synced = ret });
        RunUntil(() => synced);
        Assert.Equal(WiiUNexPlugin.SyncState.STATE_SYNCHRONIZED, WUNA_PiaSync.GetPiaSyncState());

        uint id = 0;
        var send = new WiiUNexPlugin.WUPP_TRANSPORT_SENDDATA { stationId = WiiUNexPlugin.STATION_ID_ALL, handle = 0, data = new byte[] { 0xAB, 0xCD } };
        Assert.True(WiiUNexPlugin.Transport_SendUnreliable(ref id, ref send));
        RunUntil(() => NexProbe.Packets.Count > 0);
        Assert.Equal(new byte[] { 0xAB, 0xCD }, NexProbe.Packets[0].data);
        Assert.Equal(LocalStation, NexProbe.Packets[0].stationId);

        // Close, clean-up and start-up asked without a callback end quietly.
        session.PiaSessionCloseAsync(new WUNA_PiaSession.CLOSE_ARG());
        EngineDriver.RunFrames(3);
        bool left = false;
        session.PiaSessionLeaveAsync(new WUNA_PiaSession.LEAVE_SESSION_ARG { callback = (ret, res) => left = ret });
        RunUntil(() => left);
        Assert.Equal(WiiUNexPlugin.STATION_ID_INVALID, session.GetStationID());
        Assert.Equal(WiiUNexPlugin.SyncState.STATE_NOT_SYNCHRONIZED, WUNA_PiaSync.GetPiaSyncState());
        session.PiaSessionCleanUpAsync(new WUNA_PiaSession.PIASESSION_CLEAN_ARG());
        EngineDriver.RunFrames(3);
        Assert.False(WiiUNexPlugin.Session_IsStartUped());
        session.PiaSessionStartUpAsync(new WUNA_PiaSession.PIASESSION_START_ARG());
        EngineDriver.RunFrames(3);
        Assert.True(WiiUNexPlugin.Session_IsStartUped());
        Assert.Empty(EngineDriver.Exceptions);
    }
}
