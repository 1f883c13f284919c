/* Stand-in for the console's online services library (WiiUNexPlugin: NEX login, rankings, data
 * store, subscriber and the Pia P2P layers). Every request is accepted at once and answered
 * through the plug-in's own result queue, handed out by UpdateNexPiaPlugin; what is uploaded is
 * kept in memory for this process. The P2P session has one station (ourselves) and transport
 * sends loop back. Layouts follow the *_INT structs of the C# side (64-bit). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))
typedef int32_t BOOL32; /* the C# side reads bool returns as 4-byte values */

/* ---- layouts shared with C# ---- */
typedef struct { int32_t count; void *ptr; } CppArray;
typedef struct { void *ptr; } CppArrayInt;
typedef struct { uint32_t asyncId; int32_t asyncNum; uint32_t netErrCode; int32_t returnCode; uint32_t errorCode; void *p1; void *p2; } AsyncResultInt;
typedef struct { int16_t year; uint8_t month, day, hour, minute, second, pad; } DateTime;

/* ---- result queue ---- */
typedef struct Block { struct Block *next; } Block;
typedef struct Result { AsyncResultInt pub; Block *blocks; struct Result *next; int delivered; } Result;

static Result *s_results;              /* live until InitAsyncResultByAsyncId */
static AsyncResultInt *s_handed;       /* the array handed by the last update */
static CppArray s_handedArray;

#define ERR_NOT_FOUND 0x80690004u
#define ERR_INVALID 0x80690001u
#define ERR_PERMISSION 0x8069000Fu

static void *ralloc(Result *r, size_t n)
{
    Block *b = calloc(1, sizeof(Block) + n + 8);
    b->next = r->blocks;
    r->blocks = b;
    return (char *)b + sizeof(Block);
}

static Result *post(uint32_t id, int32_t num)
{
    Result *r = calloc(1, sizeof(Result));
    r->pub.asyncId = id;
    r->pub.asyncNum = num;
    Result **tail = &s_results;
    while (*tail) tail = &(*tail)->next;
    *tail = r;
    return r;
}

static void fail(Result *r, uint32_t err)
{
    r->pub.returnCode = (int32_t)err;
    r->pub.errorCode = err;
}

static BOOL32 done(uint32_t id, int32_t num) { post(id, num); return 1; }

static CppArray *rarray(Result *r, int count, size_t elem)
{
    CppArray *a = ralloc(r, sizeof(CppArray));
    a->count = count;
    a->ptr = count > 0 ? ralloc(r, elem * (size_t)count) : NULL;
    return a;
}

static CppArrayInt *rwrap(Result *r, CppArray *a)
{
    CppArrayInt *w = ralloc(r, sizeof(CppArrayInt));
    w->ptr = a;
    return w;
}

static void *rvalue(Result *r, const void *v, size_t n)
{
    void *p = ralloc(r, n);
    memcpy(p, v, n);
    return p;
}

EXPORT void InitAsyncResultByAsyncId(uint32_t id)
{
    for (Result **p = &s_results; *p; p = &(*p)->next)
    {
        if ((*p)->pub.asyncId == id && (*p)->delivered)
        {
            Result *r = *p;
            *p = r->next;
            while (r->blocks) { Block *b = r->blocks; r->blocks = b->next; free(b); }
            free(r);
            return;
        }
    }
}

/* ---- growable byte/wide-string values kept by the stores ---- */
typedef struct { int n; uint8_t *d; } Bytes;
typedef struct { int n; uint16_t *d; } WStr;

static Bytes bytes_from(const CppArray *a, size_t elem)
{
    Bytes b = {0, NULL};
    if (a && a->count > 0 && a->ptr)
    {
        b.n = (int)(a->count * elem);
        b.d = malloc(b.n);
        memcpy(b.d, a->ptr, b.n);
    }
    return b;
}

static WStr wstr_from(const CppArray *a)
{
    WStr w = {0, NULL};
    if (a && a->count > 0 && a->ptr)
    {
        const uint16_t *s = a->ptr;
        int n = a->count;
        while (n > 0 && s[n - 1] == 0) n--;
        w.n = n;
        w.d = malloc(sizeof(uint16_t) * (n + 1));
        memcpy(w.d, s, sizeof(uint16_t) * n);
    }
    return w;
}

static int wstr_eq(WStr a, WStr b) { return a.n == b.n && (a.n == 0 || memcmp(a.d, b.d, a.n * 2) == 0); }
static void bytes_free(Bytes *b) { free(b->d); b->d = NULL; b->n = 0; }
static void wstr_free(WStr *w) { free(w->d); w->d = NULL; w->n = 0; }

static CppArray *rbytes(Result *r, Bytes b, size_t elem)
{
    CppArray *a = rarray(r, (int)(b.n / elem), elem);
    if (b.n) memcpy(a->ptr, b.d, b.n);
    return a;
}

static CppArray *rwstr(Result *r, WStr w)
{
    CppArray *a = rarray(r, w.n, 2);
    if (w.n) memcpy(a->ptr, w.d, w.n * 2);
    return a;
}

static DateTime now_date(void)
{
    time_t t = time(NULL);
    struct tm tmv;
    gmtime_r(&t, &tmv);
    DateTime d = { (int16_t)(tmv.tm_year + 1900), (uint8_t)(tmv.tm_mon + 1), (uint8_t)tmv.tm_mday, (uint8_t)tmv.tm_hour, (uint8_t)tmv.tm_min, (uint8_t)tmv.tm_sec, 0 };
    return d;
}

/* ---- NEX core ---- */
static int s_thread, s_nex, s_logined, s_loginCache;
static const uint32_t PID = 1001;
static uint64_t s_uidCounter;

EXPORT void SetLibFlag(uint32_t f) { (void)f; }
EXPORT uint32_t GetLibFlag(void) { return 7; }
EXPORT BOOL32 IsNetworkConnected(void) { return 1; }
EXPORT BOOL32 StartNexThread(uint32_t mem, uint32_t reserve, int32_t interval) { (void)mem; (void)reserve; (void)interval; s_thread = 1; return 1; }
EXPORT BOOL32 EndNexThread(void) { s_thread = 0; return 1; }
EXPORT BOOL32 IsInitializedNex(void) { return s_nex; }
EXPORT BOOL32 IsNGSLogined(void) { return s_logined; }
EXPORT void DumpMemory(void) { }

EXPORT BOOL32 InitializeNex(uint32_t lib, uint32_t id, int32_t interval)
{
    (void)lib; (void)interval;
    if (!s_thread) return 0;
    s_nex = 1;
    return done(id, 90);
}

EXPORT BOOL32 FinalizeNex(uint32_t lib, uint32_t id) { (void)lib; s_nex = 0; s_logined = 0; return done(id, 91); }

typedef struct { uint32_t gameServerId; CppArray *accessKey; uint32_t timeOut; } NgsInfoInt;

EXPORT BOOL32 NGSLoginAsync(const NgsInfoInt *info, uint32_t id)
{
    if (!s_nex || !info) return 0;
    Result *r = post(id, 100);
    r->pub.p1 = rvalue(r, &PID, 4);
    return 1;
}

EXPORT BOOL32 NGSLogoutAsync(uint32_t id)
{
    if (!s_logined) return 0;
    s_logined = 0;
    return done(id, 102);
}

EXPORT BOOL32 GetNexUniqueIDAsync(uint32_t id)
{
    if (!s_logined) return 0;
    uint64_t uid = 0x0001000000000000ull + (++s_uidCounter);
    Result *r = post(id, 101);
    r->pub.p1 = rvalue(r, &uid, 8);
    return 1;
}

EXPORT BOOL32 TestConnectivityAsync(uint32_t id) { return s_nex ? done(id, 103) : 0; }

EXPORT BOOL32 GetGameServerTime(uint32_t id)
{
    if (!s_logined) return 0;
    DateTime d = now_date();
    Result *r = post(id, 104);
    r->pub.p1 = rvalue(r, &d, sizeof d);
    return 1;
}

EXPORT BOOL32 EnableLoginDataCache(uint32_t id) { s_loginCache = 1; return done(id, 105); }
EXPORT BOOL32 DisableLoginDataCache(uint32_t id) { s_loginCache = 0; return done(id, 106); }

EXPORT BOOL32 IsAbleLoginDataCache(uint32_t id)
{
    Result *r = post(id, 107);
    r->pub.p1 = rvalue(r, &s_loginCache, 4);
    return 1;
}

/* ---- Ranking (v1) ---- */
typedef struct { uint32_t rankingMode, category, score, flags, orderCalc, groupIndex, groupNum, timeScope, offset, length; } RankOrderInt;
typedef struct { uint32_t category, score, orderBy, updateMode; uint8_t group0, group1; uint64_t param; } RankScoreInt;
typedef struct { uint8_t group0, group1; uint64_t param; } RankAttrInt;
typedef struct { uint64_t uid, param; uint32_t pid, order, category, score; uint8_t group0, group1; CppArray *common; } RankDataInt;
typedef struct { uint32_t totalCount; CppArray *list; } RankResultInt;
typedef struct { double num, total, min, max, average; } RankStats;
typedef struct { uint32_t category; RankResultInt *result; } RankCachedInt;
typedef struct { int32_t useOne; CppArray *categories; CppArray *orders; } CachedTopXInt;

typedef struct { uint64_t uid, param; uint32_t pid, category, score, orderBy; uint8_t group0, group1; } RankEntry;
typedef struct { uint64_t uid; Bytes data; } CommonEntry;

static RankEntry *s_rank; static int s_rankN;
static CommonEntry *s_rankCommon; static int s_rankCommonN;

static CommonEntry *common_find(CommonEntry *list, int n, uint64_t uid)
{
    for (int i = 0; i < n; i++) if (list[i].uid == uid) return &list[i];
    return NULL;
}

static int rank_better(const RankEntry *a, const RankEntry *b)
{
    if (a->score != b->score) return a->orderBy ? a->score < b->score : a->score > b->score;
    return a->uid < b->uid;
}

/* The entries of one category, best first. */
static int rank_sorted(uint32_t category, RankEntry **out)
{
    int n = 0;
    *out = malloc(sizeof(RankEntry) * (s_rankN + 1));
    for (int i = 0; i < s_rankN; i++) if (s_rank[i].category == category) (*out)[n++] = s_rank[i];
    for (int i = 1; i < n; i++)
        for (int j = i; j > 0 && rank_better(&(*out)[j], &(*out)[j - 1]); j--)
        {
            RankEntry t = (*out)[j]; (*out)[j] = (*out)[j - 1]; (*out)[j - 1] = t;
        }
    return n;
}

static uint32_t rank_order(RankEntry *sorted, int i, uint32_t calc)
{
    if (calc == 1) return (uint32_t)i + 1;            /* ordinal: 1234 */
    while (i > 0 && sorted[i - 1].score == sorted[i].score) i--;
    return (uint32_t)i + 1;                            /* standard: 1224 */
}

static RankResultInt *rank_result(Result *r, RankEntry *sorted, int n, int from, int count, uint32_t calc, const uint64_t *uids, int uidN, const uint32_t *pids, int pidN)
{
    RankResultInt *res = ralloc(r, sizeof *res);
    int k = 0;
    RankDataInt *tmp = calloc((size_t)n + 1, sizeof(RankDataInt));
    for (int i = 0; i < n; i++)
    {
        if (uids || pids)
        {
            int hit = 0;
            for (int j = 0; j < uidN; j++) hit |= uids[j] == sorted[i].uid;
            for (int j = 0; j < pidN; j++) hit |= pids[j] == sorted[i].pid;
            if (!hit) continue;
        }
        else if (i < from || i >= from + count) continue;
        RankDataInt *d = &tmp[k++];
        d->uid = sorted[i].uid; d->param = sorted[i].param; d->pid = sorted[i].pid;
        d->order = rank_order(sorted, i, calc); d->category = sorted[i].category; d->score = sorted[i].score;
        d->group0 = sorted[i].group0; d->group1 = sorted[i].group1;
        CommonEntry *c = common_find(s_rankCommon, s_rankCommonN, sorted[i].uid);
        Bytes none = {0, NULL};
        d->common = rbytes(r, c ? c->data : none, 1);
    }
    res->totalCount = (uint32_t)n;
    res->list = rarray(r, k, sizeof(RankDataInt));
    if (k) memcpy(res->list->ptr, tmp, sizeof(RankDataInt) * k);
    free(tmp);
    return res;
}

/* Range: offset/length; near: a window centred on the given user; user: that user only. */
static RankResultInt *rank_query(Result *r, const RankOrderInt *o, uint32_t pid, uint64_t uid)
{
    RankEntry *sorted;
    int n = rank_sorted(o->category, &sorted);
    int len = o->length ? (int)o->length : 10;
    int from = (int)o->offset, mine = -1;
    for (int i = 0; i < n; i++) if ((uid && sorted[i].uid == uid) || (!uid && pid && sorted[i].pid == pid)) { mine = i; break; }
    RankResultInt *res;
    if (o->rankingMode == 4 || o->rankingMode == 2)  /* user, friend range: own scores */
    {
        res = mine < 0 ? rank_result(r, sorted, 0, 0, 0, o->orderCalc, NULL, 0, NULL, 0)
                       : rank_result(r, sorted, n, 0, 0, o->orderCalc, o->rankingMode == 4 ? &sorted[mine].uid : NULL, o->rankingMode == 4, o->rankingMode == 2 ? &pid : NULL, o->rankingMode == 2);
    }
    else
    {
        if (o->rankingMode == 1 || o->rankingMode == 3)
        {
            from = mine < 0 ? 0 : mine - len / 2;
            if (from + len > n) from = n - len;
            if (from < 0) from = 0;
        }
        res = rank_result(r, sorted, n, from, len, o->orderCalc, NULL, 0, NULL, 0);
    }
    res->totalCount = (uint32_t)n;
    free(sorted);
    return res;
}

EXPORT BOOL32 Ranking_UploadScoreAsync(const RankScoreInt *p, uint64_t uid, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    RankEntry *e = NULL;
    for (int i = 0; i < s_rankN; i++) if (s_rank[i].uid == uid && s_rank[i].category == p->category) e = &s_rank[i];
    if (!e)
    {
        s_rank = realloc(s_rank, sizeof(RankEntry) * (s_rankN + 1));
        e = &s_rank[s_rankN++];
        memset(e, 0, sizeof *e);
        e->uid = uid; e->category = p->category; e->orderBy = p->orderBy;
        e->score = p->orderBy ? UINT32_MAX : 0;
    }
    int better = p->orderBy ? p->score < e->score : p->score > e->score;
    if (p->updateMode == 1 || better || e->score == p->score) e->score = p->score;
    e->pid = PID; e->orderBy = p->orderBy; e->group0 = p->group0; e->group1 = p->group1; e->param = p->param;
    return done(id, 403);
}

EXPORT BOOL32 Ranking_DeleteScoreAsync(int32_t useCategory, uint32_t category, uint64_t uid, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined) return 0;
    int k = 0;
    for (int i = 0; i < s_rankN; i++)
        if (!(s_rank[i].uid == uid && (!useCategory || s_rank[i].category == category))) s_rank[k++] = s_rank[i];
    s_rankN = k;
    return done(id, 404);
}

EXPORT BOOL32 Ranking_UploadCommonDataAsync(const CppArray *data, uint64_t uid, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined) return 0;
    CommonEntry *c = common_find(s_rankCommon, s_rankCommonN, uid);
    if (!c)
    {
        s_rankCommon = realloc(s_rankCommon, sizeof(CommonEntry) * (s_rankCommonN + 1));
        c = &s_rankCommon[s_rankCommonN++];
        c->uid = uid; c->data.n = 0; c->data.d = NULL;
    }
    bytes_free(&c->data);
    c->data = bytes_from(data, 1);
    return done(id, 400);
}

EXPORT BOOL32 Ranking_DeleteCommonDataAsync(uint64_t uid, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined) return 0;
    Result *r = post(id, 401);
    CommonEntry *c = common_find(s_rankCommon, s_rankCommonN, uid);
    if (c) { bytes_free(&c->data); *c = s_rankCommon[--s_rankCommonN]; } else fail(r, ERR_NOT_FOUND);
    return 1;
}

EXPORT BOOL32 Ranking_GetCommonDataAsync(uint64_t uid, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined) return 0;
    Result *r = post(id, 402);
    CommonEntry *c = common_find(s_rankCommon, s_rankCommonN, uid);
    if (c) r->pub.p1 = rbytes(r, c->data, 1); else fail(r, ERR_NOT_FOUND);
    return 1;
}

EXPORT BOOL32 Ranking_GetRankingAsync(const RankOrderInt *o, uint32_t pid, uint64_t uid, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !o) return 0;
    Result *r = post(id, 405);
    r->pub.p1 = rank_query(r, o, pid, uid);
    return 1;
}

static BOOL32 rank_by_list(const RankOrderInt *o, const CppArray *list, int byUid, uint32_t id, int32_t num)
{
    if (!s_logined || !o) return 0;
    Result *r = post(id, num);
    RankEntry *sorted;
    int n = rank_sorted(o->category, &sorted);
    int cnt = list ? list->count : 0;
    r->pub.p1 = byUid ? rank_result(r, sorted, n, 0, 0, o->orderCalc, list ? list->ptr : NULL, cnt, NULL, 0)
                      : rank_result(r, sorted, n, 0, 0, o->orderCalc, NULL, 0, list ? list->ptr : NULL, cnt);
    free(sorted);
    return 1;
}

EXPORT BOOL32 Ranking_GetRankingByPIDListAsync(const RankOrderInt *o, const CppArray *list, uint64_t uid, uint32_t id, int32_t timeOut)
{
    (void)uid; (void)timeOut;
    return rank_by_list(o, list, 0, id, 406);
}

EXPORT BOOL32 Ranking_GetRankingByUIDListAsync(const RankOrderInt *o, const CppArray *list, uint64_t uid, uint32_t id, int32_t timeOut)
{
    (void)uid; (void)timeOut;
    return rank_by_list(o, list, 1, id, 407);
}

EXPORT BOOL32 Ranking_GetApproxOrderAsync(const RankOrderInt *o, uint32_t pid, uint64_t uid, uint32_t id, int32_t timeOut)
{
    (void)pid; (void)uid; (void)timeOut;
    if (!s_logined || !o) return 0;
    RankEntry *sorted;
    int n = rank_sorted(o->category, &sorted);
    RankEntry probe = { 0, 0, 0, o->category, o->score, n ? sorted[0].orderBy : 0, 0, 0 };
    uint32_t order = 1;
    for (int i = 0; i < n; i++) if (sorted[i].score != probe.score && rank_better(&sorted[i], &probe)) order++;
    free(sorted);
    Result *r = post(id, 408);
    r->pub.p1 = rvalue(r, &order, 4);
    return 1;
}

EXPORT BOOL32 Ranking_GetStatsAsync(const RankOrderInt *o, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !o) return 0;
    RankEntry *sorted;
    int n = rank_sorted(o->category, &sorted);
    RankStats st = {0, 0, 0, 0, 0};
    for (int i = 0; i < n; i++)
    {
        st.total += sorted[i].score;
        if (i == 0 || sorted[i].score < st.min) st.min = sorted[i].score;
        if (i == 0 || sorted[i].score > st.max) st.max = sorted[i].score;
    }
    st.num = n;
    st.average = n ? st.total / n : 0;
    free(sorted);
    Result *r = post(id, 409);
    r->pub.p1 = rvalue(r, &st, sizeof st);
    return 1;
}

EXPORT BOOL32 Ranking_ChangeAttributesAsync(const RankAttrInt *a, int32_t useCategory, uint32_t category, uint64_t uid, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !a) return 0;
    Result *r = post(id, 410);
    int hit = 0;
    for (int i = 0; i < s_rankN; i++)
        if (s_rank[i].uid == uid && (!useCategory || s_rank[i].category == category))
        {
            s_rank[i].group0 = a->group0; s_rank[i].group1 = a->group1; s_rank[i].param = a->param; hit = 1;
        }
    if (!hit) fail(r, ERR_NOT_FOUND);
    return 1;
}

EXPORT BOOL32 Ranking_GetCachedTopXRankingsAsync(const CachedTopXInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p || !p->categories) return 0;
    Result *r = post(id, 411);
    int n = p->categories->count;
    CppArray *list = rarray(r, n, sizeof(void *));
    for (int i = 0; i < n; i++)
    {
        RankOrderInt o = *((RankOrderInt **)p->orders->ptr)[p->useOne ? 0 : i];
        o.category = ((uint32_t *)p->categories->ptr)[i];
        o.rankingMode = 0;
        RankCachedInt *c = ralloc(r, sizeof *c);
        c->category = o.category;
        c->result = rank_query(r, &o, 0, 0);
        ((void **)list->ptr)[i] = c;
    }
    r->pub.p1 = rwrap(r, list);
    return 1;
}

/* ---- Ranking2 ---- */
typedef struct { uint32_t category, score; uint64_t misc; } R2ScoreData;
typedef struct { uint64_t uid; CppArray *list; } R2PutScoreInt;
typedef struct { CppArray *userName; CppArray *binary; } R2CommonInt;
typedef struct { uint64_t uid; R2CommonInt *common; } R2PutCommonInt;
typedef struct { uint64_t uid; uint32_t pid, flags; } R2GetCommonInt;
typedef struct { uint64_t uid; uint32_t pid, category, offset, length, sortFlags, optionFlags, mode, seasons; } R2GetParamInt;
typedef struct { uint32_t category, offset, length, sortFlags, optionFlags, seasons; } R2GetByListParamInt;
typedef struct { R2GetByListParamInt *param; CppArray *pids; } R2GetByListInt;
typedef struct { uint64_t misc, uid; uint32_t pid, rank, score; CppArray *userName; CppArray *binary; } R2RankDataInt;
typedef struct { uint32_t lowestRank, numEntries; int32_t season; CppArray *list; } R2InfoInt;
typedef struct { uint32_t category, minimumScore, maximumScore, lowestRank, resetMonth, resetDay, resetHour, resetMode, maxSeasons; int32_t scoreOrder; } R2CategorySetting;

typedef struct { uint64_t uid, misc; uint32_t pid, category, score; } R2Entry;
typedef struct { uint64_t uid; WStr name; Bytes binary; } R2Common;
static R2Entry *s_r2; static int s_r2N;
static R2Common *s_r2c; static int s_r2cN;

static R2Common *r2c_find(uint64_t uid)
{
    for (int i = 0; i < s_r2cN; i++) if (s_r2c[i].uid == uid) return &s_r2c[i];
    return NULL;
}

EXPORT BOOL32 Ranking2_PutScoreAsync(const R2PutScoreInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p || !p->list) return 0;
    const R2ScoreData *d = p->list->ptr;
    for (int k = 0; k < p->list->count; k++)
    {
        R2Entry *e = NULL;
        for (int i = 0; i < s_r2N; i++) if (s_r2[i].uid == p->uid && s_r2[i].category == d[k].category) e = &s_r2[i];
        if (!e)
        {
            s_r2 = realloc(s_r2, sizeof(R2Entry) * (s_r2N + 1));
            e = &s_r2[s_r2N++];
            e->uid = p->uid; e->category = d[k].category; e->score = d[k].score;
        }
        if (d[k].score >= e->score) { e->score = d[k].score; e->misc = d[k].misc; }
        e->pid = PID;
    }
    return done(id, 501);
}

EXPORT BOOL32 Ranking2_PutCommonDataAsync(const R2PutCommonInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p || !p->common) return 0;
    R2Common *c = r2c_find(p->uid);
    if (!c)
    {
        s_r2c = realloc(s_r2c, sizeof(R2Common) * (s_r2cN + 1));
        c = &s_r2c[s_r2cN++];
        memset(c, 0, sizeof *c);
        c->uid = p->uid;
    }
    wstr_free(&c->name); bytes_free(&c->binary);
    c->name = wstr_from(p->common->userName);
    c->binary = bytes_from(p->common->binary, 1);
    return done(id, 502);
}

static void r2_common_out(Result *r, uint64_t uid, CppArray **name, CppArray **binary)
{
    R2Common *c = r2c_find(uid);
    WStr nw = {0, NULL}; Bytes nb = {0, NULL};
    *name = rwstr(r, c ? c->name : nw);
    *binary = rbytes(r, c ? c->binary : nb, 1);
}

EXPORT BOOL32 Ranking2_GetCommonDataAsync(const R2GetCommonInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Result *r = post(id, 503);
    uint64_t uid = p->uid;
    if (!uid) for (int i = 0; i < s_r2cN; i++) if (p->pid == PID) uid = s_r2c[i].uid;
    if (!r2c_find(uid)) { fail(r, ERR_NOT_FOUND); return 1; }
    R2CommonInt *c = ralloc(r, sizeof *c);
    r2_common_out(r, uid, &c->userName, &c->binary);
    r->pub.p1 = c;
    return 1;
}

EXPORT BOOL32 Ranking2_DeleteCommonDataAsync(uint64_t uid, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined) return 0;
    Result *r = post(id, 504);
    R2Common *c = r2c_find(uid);
    if (!c) { fail(r, ERR_NOT_FOUND); return 1; }
    wstr_free(&c->name); bytes_free(&c->binary);
    *c = s_r2c[--s_r2cN];
    return 1;
}

/* The entries of one category, highest score first (ties: earlier uid). */
static int r2_sorted(uint32_t category, R2Entry **out)
{
    int n = 0;
    *out = malloc(sizeof(R2Entry) * (s_r2N + 1));
    for (int i = 0; i < s_r2N; i++) if (s_r2[i].category == category) (*out)[n++] = s_r2[i];
    for (int i = 1; i < n; i++)
        for (int j = i; j > 0 && ((*out)[j].score > (*out)[j - 1].score || ((*out)[j].score == (*out)[j - 1].score && (*out)[j].uid < (*out)[j - 1].uid)); j--)
        {
            R2Entry t = (*out)[j]; (*out)[j] = (*out)[j - 1]; (*out)[j - 1] = t;
        }
    return n;
}

static R2InfoInt *r2_info(Result *r, R2Entry *sorted, int n, const uint8_t *take)
{
    R2InfoInt *info = ralloc(r, sizeof *info);
    int k = 0;
    for (int i = 0; i < n; i++) k += take[i];
    info->lowestRank = (uint32_t)n;
    info->numEntries = (uint32_t)n;
    info->list = rarray(r, k, sizeof(R2RankDataInt));
    R2RankDataInt *d = info->list->ptr;
    for (int i = 0, j = 0; i < n; i++)
    {
        if (!take[i]) continue;
        int rank = i;
        while (rank > 0 && sorted[rank - 1].score == sorted[i].score) rank--;
        d[j].misc = sorted[i].misc; d[j].uid = sorted[i].uid; d[j].pid = sorted[i].pid;
        d[j].rank = (uint32_t)rank + 1; d[j].score = sorted[i].score;
        r2_common_out(r, sorted[i].uid, &d[j].userName, &d[j].binary);
        j++;
    }
    return info;
}

EXPORT BOOL32 Ranking2_GetRankingAsync(const R2GetParamInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Result *r = post(id, 505);
    R2Entry *sorted;
    int n = r2_sorted(p->category, &sorted);
    uint8_t *take = calloc((size_t)n + 1, 1);
    int len = p->length ? (int)p->length : 10, from = (int)p->offset, mine = -1;
    for (int i = 0; i < n; i++) if ((p->uid && sorted[i].uid == p->uid) || (!p->uid && sorted[i].pid == p->pid)) { mine = i; break; }
    if (p->mode == 0) { if (mine >= 0) take[mine] = 1; }                       /* user */
    else if (p->mode == 3) { for (int i = 0; i < n; i++) take[i] = sorted[i].pid == PID; } /* friends: ourselves */
    else
    {
        if (p->mode == 1)                                                        /* near */
        {
            from = mine < 0 ? 0 : mine - len / 2;
            if (from + len > n) from = n - len;
            if (from < 0) from = 0;
        }
        for (int i = from; i < n && i < from + len; i++) take[i] = 1;
    }
    r->pub.p1 = r2_info(r, sorted, n, take);
    free(take); free(sorted);
    return 1;
}

EXPORT BOOL32 Ranking2_GetRankingByListAsync(const R2GetByListInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p || !p->param) return 0;
    Result *r = post(id, 506);
    R2Entry *sorted;
    int n = r2_sorted(p->param->category, &sorted);
    uint8_t *take = calloc((size_t)n + 1, 1);
    for (int i = 0; i < n; i++)
        for (int j = 0; p->pids && j < p->pids->count; j++) take[i] |= ((uint32_t *)p->pids->ptr)[j] == sorted[i].pid;
    r->pub.p1 = r2_info(r, sorted, n, take);
    free(take); free(sorted);
    return 1;
}

EXPORT BOOL32 Ranking2_GetCategorySettingAsync(uint32_t category, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined) return 0;
    R2CategorySetting s = { category, 0, UINT32_MAX, 1000, 0, 0, 0, 0, 0, 1 };
    Result *r = post(id, 507);
    r->pub.p1 = rvalue(r, &s, sizeof s);
    return 1;
}

/* ---- Subscriber ---- */
typedef struct { CppArray *topics; CppArray *binary; CppArray *message; } PostContentInt;
typedef struct { int32_t size, offset; uint64_t minimumContentId; uint32_t topic; } GetContentParam;
typedef struct { CppArray *params; } GetContentsInt;
typedef struct { uint64_t contentId; CppArray *topics; } DeleteContentInt;
typedef struct { uint64_t contentId; uint32_t pid; CppArray *topics; CppArray *binary; CppArray *message; } ContentInt;
typedef struct { uint64_t id; uint32_t pid; Bytes topics; Bytes binary; WStr message; } Content;
static Content *s_content; static int s_contentN; static uint64_t s_contentId;

EXPORT BOOL32 Subscriber_PostContentAsync(const PostContentInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    s_content = realloc(s_content, sizeof(Content) * (s_contentN + 1));
    Content *c = &s_content[s_contentN++];
    c->id = ++s_contentId; c->pid = PID;
    c->topics = bytes_from(p->topics, 4);
    c->binary = bytes_from(p->binary, 1);
    c->message = wstr_from(p->message);
    Result *r = post(id, 601);
    r->pub.p1 = rvalue(r, &c->id, 8);
    return 1;
}

static int content_has_topic(const Content *c, uint32_t topic)
{
    for (int i = 0; i < c->topics.n / 4; i++) if (((uint32_t *)c->topics.d)[i] == topic) return 1;
    return 0;
}

/* Newest first, per asked topic. */
EXPORT BOOL32 Subscriber_GetContentsAsync(const GetContentsInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p || !p->params) return 0;
    Result *r = post(id, 602);
    int n = p->params->count;
    CppArray *outer = rarray(r, n, sizeof(void *));
    for (int k = 0; k < n; k++)
    {
        const GetContentParam *q = &((GetContentParam *)p->params->ptr)[k];
        int size = q->size > 0 ? q->size : 20, skip = q->offset, cnt = 0;
        ContentInt **tmp = calloc((size_t)s_contentN + 1, sizeof(void *));
        for (int i = s_contentN - 1; i >= 0 && cnt < size; i--)
        {
            Content *c = &s_content[i];
            if (!content_has_topic(c, q->topic) || c->id < q->minimumContentId) continue;
            if (skip > 0) { skip--; continue; }
            ContentInt *ci = ralloc(r, sizeof *ci);
            ci->contentId = c->id; ci->pid = c->pid;
            ci->topics = rbytes(r, c->topics, 4);
            ci->binary = rbytes(r, c->binary, 1);
            ci->message = rwstr(r, c->message);
            tmp[cnt++] = ci;
        }
        CppArray *inner = rarray(r, cnt, sizeof(void *));
        if (cnt) memcpy(inner->ptr, tmp, sizeof(void *) * cnt);
        free(tmp);
        ((void **)outer->ptr)[k] = rwrap(r, inner);
    }
    r->pub.p1 = rwrap(r, outer);
    return 1;
}

EXPORT BOOL32 Subscriber_DeleteContentAsync(const DeleteContentInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Result *r = post(id, 603);
    for (int i = 0; i < s_contentN; i++)
        if (s_content[i].id == p->contentId)
        {
            bytes_free(&s_content[i].topics); bytes_free(&s_content[i].binary); wstr_free(&s_content[i].message);
            memmove(&s_content[i], &s_content[i + 1], sizeof(Content) * (s_contentN - i - 1));
            s_contentN--;
            return 1;
        }
    fail(r, ERR_NOT_FOUND);
    return 1;
}

/* ---- DataStore ---- */
typedef struct { uint32_t permission; CppArray *recipients; } PermissionInt;
typedef struct { uint16_t slotId; int32_t deleteLast; } PersistenceInt;
typedef struct { int64_t initialValue; int32_t min, max, flag; int8_t key; } RatingInit;
typedef struct { uint64_t dataId; int8_t slot; } RatingTarget;
typedef struct { uint64_t accessPassword; int32_t value; } RateParam;
typedef struct { int64_t total; uint32_t count; int64_t initial; } RatingInfo;
typedef struct { uint32_t size, dataFlag; uint16_t dataType, period; PermissionInt *access, *update; PersistenceInt *persistence; CppArray *name, *tags, *ratingInit, *meta; } PostParamInt;
typedef struct { uint32_t comparisonFlag, dataStatus; uint16_t dataType, period; PermissionInt *access, *update; CppArray *name, *tags, *meta; } CompareInt;
typedef struct { uint64_t dataId, updatePassword; uint32_t modificationFlag, dataStatus; uint16_t dataType, period; PermissionInt *access, *update; CppArray *name, *tags, *meta; CompareInt *compare; } ChangeMetaInt;
typedef struct { uint32_t offset, size; } ResultRange;
typedef struct { uint32_t searchType, ownerType; CppArray *ownerIds, *destinationIds; DateTime *ca, *cb, *ua, *ub; uint32_t sortColumn, sortOrder; ResultRange *range; uint32_t resultOption; CppArray *tags; uint32_t minimalRatingFrequency; int32_t totalCountEnabled, useCache; uint16_t dataType; } SearchParamInt;
typedef struct { uint32_t ownerId; uint16_t slotId; } PersistTarget;
typedef struct { uint64_t dataId, accessPassword; PersistTarget *target; int32_t useDataId; } GetParamInt;
typedef struct { uint64_t dataId, accessPassword; PersistTarget *target; uint32_t resultOption; int32_t useDataId; } GetMetaParamInt;
typedef struct { uint64_t dataId; uint32_t ownerId, size; uint16_t dataType, period; uint32_t status, flag, referredCnt; DateTime created, updated; CppArray *name, *meta; PermissionInt *access, *update; CppArray *tags, *ratings; } MetaInt;
typedef struct { uint32_t totalCount; CppArray *result; } SearchResultInt;
typedef struct { uint64_t dataId, updatePassword; uint32_t size; } UpdateParam;
typedef struct { uint64_t dataId, accessPassword; } TouchParam;
typedef struct { int32_t useOne, transactional; CppArray *dataIds, *params; } DataListInt;
typedef struct { int32_t useDataId, transactional; CppArray *dataIds, *params; } ChangeMetaListInt;
typedef struct { int32_t useOne, transactional; CppArray *targets, *params; } RateListInt;
typedef struct { int32_t transactional; CppArray *dataIds; } ResetListInt;
typedef struct { uint32_t netErrCode; int32_t returnErrCode; } DataStoreResult;

#define NUM_RATING_SLOT 16
typedef struct { int used; int64_t value, initial; uint32_t count; int32_t min, max; } Rating;
typedef struct { uint32_t permission; Bytes recipients; } Permission;
typedef struct
{
    uint64_t dataId; uint32_t ownerId; uint16_t dataType, period, slot; uint32_t status, flag, referredCnt;
    DateTime created, updated; WStr name; Bytes data, meta; Permission access, update;
    WStr tags[16]; int tagN; Rating ratings[NUM_RATING_SLOT];
} Object;

static Object *s_obj; static int s_objN; static uint64_t s_dataId;
static uint32_t s_dsSetting[4] = { 16, 16384, 32768, 0 };

static Object *obj_find(uint64_t dataId)
{
    for (int i = 0; i < s_objN; i++) if (s_obj[i].dataId == dataId) return &s_obj[i];
    return NULL;
}

static Permission perm_from(const PermissionInt *p)
{
    Permission out = { p ? p->permission : 0, {0, NULL} };
    if (p) out.recipients = bytes_from(p->recipients, 4);
    return out;
}

static int perm_eq(const Permission *a, const PermissionInt *b)
{
    Permission t = perm_from(b);
    int eq = a->permission == t.permission && a->recipients.n == t.recipients.n && (!t.recipients.n || !memcmp(a->recipients.d, t.recipients.d, t.recipients.n));
    bytes_free(&t.recipients);
    return eq;
}

static void tags_set(Object *o, const CppArray *tags)
{
    for (int i = 0; i < o->tagN; i++) wstr_free(&o->tags[i]);
    o->tagN = 0;
    for (int i = 0; tags && i < tags->count && i < 16; i++) o->tags[o->tagN++] = wstr_from(((CppArray **)tags->ptr)[i]);
}

static Object *obj_post(const PostParamInt *p, const void *buf)
{
    s_obj = realloc(s_obj, sizeof(Object) * (s_objN + 1));
    Object *o = &s_obj[s_objN++];
    memset(o, 0, sizeof *o);
    o->dataId = ++s_dataId; o->ownerId = PID;
    o->dataType = p->dataType; o->period = p->period ? p->period : 90; o->flag = p->dataFlag;
    o->created = o->updated = now_date();
    o->name = wstr_from(p->name);
    o->meta = bytes_from(p->meta, 1);
    o->access = perm_from(p->access);
    o->update = perm_from(p->update);
    o->slot = p->persistence ? p->persistence->slotId : 0xFFFF;
    if (buf && p->size) { o->data.n = (int)p->size; o->data.d = malloc(p->size); memcpy(o->data.d, buf, p->size); }
    tags_set(o, p->tags);
    for (int i = 0; p->ratingInit && i < p->ratingInit->count; i++)
    {
        const RatingInit *ri = &((RatingInit *)p->ratingInit->ptr)[i];
        if (ri->key < 0 || ri->key >= NUM_RATING_SLOT) continue;
        Rating *rt = &o->ratings[ri->key];
        rt->used = 1; rt->value = rt->initial = ri->initialValue; rt->min = ri->min; rt->max = ri->max;
    }
    return o;
}

static void obj_free(Object *o)
{
    wstr_free(&o->name); bytes_free(&o->data); bytes_free(&o->meta);
    bytes_free(&o->access.recipients); bytes_free(&o->update.recipients);
    for (int i = 0; i < o->tagN; i++) wstr_free(&o->tags[i]);
}

static PermissionInt *rperm(Result *r, const Permission *p)
{
    PermissionInt *out = ralloc(r, sizeof *out);
    out->permission = p->permission;
    out->recipients = rbytes(r, p->recipients, 4);
    return out;
}

static RatingInfo rating_info(const Rating *rt)
{
    RatingInfo ri = { rt->value, rt->count, rt->initial };
    return ri;
}

static MetaInt *rmeta(Result *r, const Object *o)
{
    MetaInt *m = ralloc(r, sizeof *m);
    m->dataId = o->dataId; m->ownerId = o->ownerId; m->size = (uint32_t)o->data.n;
    m->dataType = o->dataType; m->period = o->period; m->status = o->status; m->flag = o->flag;
    m->referredCnt = o->referredCnt; m->created = o->created; m->updated = o->updated;
    m->name = rwstr(r, o->name);
    m->meta = rbytes(r, o->meta, 1);
    m->access = rperm(r, &o->access);
    m->update = rperm(r, &o->update);
    m->tags = rarray(r, o->tagN, sizeof(void *));
    for (int i = 0; i < o->tagN; i++) ((CppArray **)m->tags->ptr)[i] = rwstr(r, o->tags[i]);
    int used = 0;
    for (int i = 0; i < NUM_RATING_SLOT; i++) used += o->ratings[i].used;
    m->ratings = rarray(r, used, sizeof(RatingInfo));
    for (int i = 0, k = 0; i < NUM_RATING_SLOT; i++)
        if (o->ratings[i].used) ((RatingInfo *)m->ratings->ptr)[k++] = rating_info(&o->ratings[i]);
    return m;
}

static CppArrayInt *rresults(Result *r, const DataStoreResult *res, int n)
{
    CppArray *a = rarray(r, n, sizeof(DataStoreResult));
    if (n) memcpy(a->ptr, res, sizeof(DataStoreResult) * n);
    return rwrap(r, a);
}

EXPORT BOOL32 DataStore_PostObjectAsync(const PostParamInt *p, const void *buf, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Object *o = obj_post(p, buf);
    Result *r = post(id, 301);
    r->pub.p1 = rvalue(r, &o->dataId, 8);
    return 1;
}

EXPORT BOOL32 DataStore_PostMetaAsync(const PostParamInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Object *o = obj_post(p, NULL);
    Result *r = post(id, 300);
    r->pub.p1 = rvalue(r, &o->dataId, 8);
    return 1;
}

EXPORT BOOL32 DataStore_PostObjectAsyncByDataList(const DataListInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p || !p->dataIds) return 0;
    int n = p->dataIds->count;
    DataStoreResult *res = calloc((size_t)n + 1, sizeof *res);
    for (int i = 0; i < n; i++) obj_post(((PostParamInt **)p->params->ptr)[p->useOne ? 0 : i], NULL);
    Result *r = post(id, 317);
    r->pub.p1 = rresults(r, res, n);
    free(res);
    return 1;
}

EXPORT BOOL32 DataStore_CompleteSuspendedPostObjectAsync(const CppArray *ids, uint32_t id, int32_t timeOut)
{
    (void)ids; (void)timeOut;
    return s_logined ? done(id, 302) : 0;
}

EXPORT BOOL32 DataStore_UpdateObjectAsync(const UpdateParam *p, const void *buf, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Result *r = post(id, 305);
    Object *o = obj_find(p->dataId);
    if (!o) { fail(r, ERR_NOT_FOUND); return 1; }
    bytes_free(&o->data);
    if (buf && p->size) { o->data.n = (int)p->size; o->data.d = malloc(p->size); memcpy(o->data.d, buf, p->size); }
    o->updated = now_date();
    return 1;
}

EXPORT BOOL32 DataStore_DeleteObjectAsync(const TouchParam *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Result *r = post(id, 304);
    Object *o = obj_find(p->dataId);
    if (!o) { fail(r, ERR_NOT_FOUND); return 1; }
    obj_free(o);
    *o = s_obj[--s_objN];
    return 1;
}

EXPORT BOOL32 DataStore_TouchObjectAsync(const TouchParam *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Result *r = post(id, 307);
    Object *o = obj_find(p->dataId);
    if (o) o->referredCnt++; else fail(r, ERR_NOT_FOUND);
    return 1;
}

static Object *obj_lookup(uint64_t dataId, const PersistTarget *t, int useDataId)
{
    if (useDataId || !t) return obj_find(dataId);
    for (int i = 0; i < s_objN; i++) if (s_obj[i].ownerId == t->ownerId && s_obj[i].slot == t->slotId) return &s_obj[i];
    return NULL;
}

EXPORT BOOL32 DataStore_GetObjectAsync(const GetParamInt *p, uint32_t bufSize, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Result *r = post(id, 306);
    Object *o = obj_lookup(p->dataId, p->target, p->useDataId || p->dataId);
    if (!o) { fail(r, ERR_NOT_FOUND); return 1; }
    uint32_t size = (uint32_t)o->data.n;
    if (bufSize && size > bufSize) size = bufSize;
    o->referredCnt++;
    r->pub.p1 = ralloc(r, size);
    memcpy(r->pub.p1, o->data.d, size);
    r->pub.p2 = rvalue(r, &size, 4);
    return 1;
}

EXPORT BOOL32 DataStore_GetMetaAsync(const GetMetaParamInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Result *r = post(id, 308);
    Object *o = obj_lookup(p->dataId, p->target, p->useDataId || p->dataId);
    if (o) r->pub.p1 = rmeta(r, o); else fail(r, ERR_NOT_FOUND);
    return 1;
}

static int obj_has_tag(const Object *o, const CppArray *tag)
{
    WStr t = wstr_from(tag);
    int hit = 0;
    for (int i = 0; i < o->tagN; i++) hit |= wstr_eq(o->tags[i], t);
    wstr_free(&t);
    return hit;
}

/* Matches data type (0xFFFF: any), owners and every tag; oldest first, or newest with sortOrder 1. */
EXPORT BOOL32 DataStore_SearchObjectAsync(const SearchParamInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Result *r = post(id, 303);
    uint32_t offset = p->range ? p->range->offset : 0, size = p->range && p->range->size ? p->range->size : 20;
    Object **hits = calloc((size_t)s_objN + 1, sizeof(void *));
    int n = 0;
    for (int i = 0; i < s_objN; i++)
    {
        Object *o = &s_obj[p->sortOrder == 1 ? s_objN - 1 - i : i];
        if (p->dataType != 0xFFFF && o->dataType != p->dataType) continue;
        int owner = !p->ownerIds || p->ownerIds->count == 0;
        for (int k = 0; p->ownerIds && k < p->ownerIds->count; k++) owner |= ((uint32_t *)p->ownerIds->ptr)[k] == o->ownerId;
        int tags = 1;
        for (int k = 0; p->tags && k < p->tags->count; k++) tags &= obj_has_tag(o, ((CppArray **)p->tags->ptr)[k]);
        if (owner && tags) hits[n++] = o;
    }
    SearchResultInt *res = ralloc(r, sizeof *res);
    res->totalCount = (uint32_t)n;
    int from = (int)(offset > (uint32_t)n ? (uint32_t)n : offset), cnt = n - from < (int)size ? n - from : (int)size;
    res->result = rarray(r, cnt, sizeof(void *));
    for (int i = 0; i < cnt; i++) ((MetaInt **)res->result->ptr)[i] = rmeta(r, hits[from + i]);
    free(hits);
    r->pub.p1 = res;
    return 1;
}

static int compare_ok(const Object *o, const CompareInt *c)
{
    if (!c || !c->comparisonFlag) return 1;
    uint32_t f = c->comparisonFlag;
    if (f & 0x01) { WStr n = wstr_from(c->name); int eq = wstr_eq(o->name, n); wstr_free(&n); if (!eq) return 0; }
    if ((f & 0x02) && !perm_eq(&o->access, c->access)) return 0;
    if ((f & 0x04) && !perm_eq(&o->update, c->update)) return 0;
    if ((f & 0x08) && o->period != c->period) return 0;
    if ((f & 0x40) && o->dataType != c->dataType) return 0;
    if ((f & 0x100) && o->status != c->dataStatus) return 0;
    return 1;
}

static uint32_t change_meta(const ChangeMetaInt *p, uint64_t dataId)
{
    Object *o = obj_find(dataId);
    if (!o) return ERR_NOT_FOUND;
    if (!compare_ok(o, p->compare)) return ERR_INVALID;
    uint32_t f = p->modificationFlag;
    if (f & 0x01) { wstr_free(&o->name); o->name = wstr_from(p->name); }
    if (f & 0x02) { bytes_free(&o->access.recipients); o->access = perm_from(p->access); }
    if (f & 0x04) { bytes_free(&o->update.recipients); o->update = perm_from(p->update); }
    if (f & 0x08) o->period = p->period;
    if (f & 0x10) { bytes_free(&o->meta); o->meta = bytes_from(p->meta, 1); }
    if (f & 0x20) tags_set(o, p->tags);
    if (f & 0x80) o->dataType = p->dataType;
    if (f & 0x200) o->status = p->dataStatus;
    o->updated = now_date();
    return 0;
}

EXPORT BOOL32 DataStore_ChangeMetaAsync(const ChangeMetaInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p) return 0;
    Result *r = post(id, 309);
    uint32_t err = change_meta(p, p->dataId);
    if (err) fail(r, err);
    return 1;
}

EXPORT BOOL32 DataStore_ChangeMetaAsyncByDataList(const ChangeMetaListInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p || !p->params) return 0;
    ChangeMetaInt **params = p->params->ptr;
    int n = p->useDataId && p->dataIds ? p->dataIds->count : p->params->count;
    DataStoreResult *res = calloc((size_t)n + 1, sizeof *res);
    for (int i = 0; i < n; i++)
    {
        const ChangeMetaInt *c = params[p->useDataId ? 0 : i];
        res[i].returnErrCode = (int32_t)change_meta(c, p->useDataId && p->dataIds ? ((uint64_t *)p->dataIds->ptr)[i] : c->dataId);
    }
    Result *r = post(id, 320);
    r->pub.p1 = rresults(r, res, n);
    free(res);
    return 1;
}

/* A rating value outside the slot's [min, max] (when set) is refused. */
static uint32_t rate(const RatingTarget *t, const RateParam *p, RatingInfo *out)
{
    Object *o = obj_find(t->dataId);
    if (!o) return ERR_NOT_FOUND;
    if (t->slot < 0 || t->slot >= NUM_RATING_SLOT || !o->ratings[t->slot].used) return ERR_INVALID;
    Rating *rt = &o->ratings[t->slot];
    if ((rt->min || rt->max) && (p->value < rt->min || p->value > rt->max)) return ERR_INVALID;
    rt->value += p->value;
    rt->count++;
    *out = rating_info(rt);
    return 0;
}

EXPORT BOOL32 DataStore_RateObjectAsync(const RatingTarget *t, const RateParam *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !t || !p) return 0;
    Result *r = post(id, 310);
    RatingInfo info;
    uint32_t err = rate(t, p, &info);
    if (err) fail(r, err); else r->pub.p1 = rvalue(r, &info, sizeof info);
    return 1;
}

static BOOL32 rate_list(const CppArray *targets, const CppArray *params, int useOne, uint32_t id, int32_t num)
{
    int n = targets ? targets->count : 0;
    Result *r = post(id, num);
    CppArray *infos = rarray(r, n, sizeof(RatingInfo));
    DataStoreResult *res = calloc((size_t)n + 1, sizeof *res);
    for (int i = 0; i < n; i++)
        res[i].returnErrCode = (int32_t)rate(&((RatingTarget *)targets->ptr)[i], &((RateParam *)params->ptr)[useOne ? 0 : i], &((RatingInfo *)infos->ptr)[i]);
    r->pub.p1 = rwrap(r, infos);
    r->pub.p2 = rresults(r, res, n);
    free(res);
    return 1;
}

EXPORT BOOL32 DataStore_RateObjectAsyncByDataList(const RateListInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p || !p->params) return 0;
    return rate_list(p->targets, p->params, p->useOne, id, 321);
}

/* Targets whose object does not exist yet are posted first with the matching post parameter. */
EXPORT BOOL32 DataStore_RateObjectsWithPostingAsync(CppArray *targets, const CppArray *params, const CppArray *posts, int32_t useOne, int32_t transactional, uint32_t id, int32_t timeOut)
{
    (void)transactional; (void)timeOut;
    if (!s_logined || !targets || !params) return 0;
    for (int i = 0; i < targets->count; i++)
    {
        RatingTarget *t = &((RatingTarget *)targets->ptr)[i];
        if (!obj_find(t->dataId) && posts && posts->count > 0) t->dataId = obj_post(((PostParamInt **)posts->ptr)[useOne ? 0 : i], NULL)->dataId;
    }
    return rate_list(targets, params, useOne, id, 325);
}

static uint32_t reset_rating(uint64_t dataId, int slot)
{
    Object *o = obj_find(dataId);
    if (!o) return ERR_NOT_FOUND;
    for (int i = 0; i < NUM_RATING_SLOT; i++)
        if (slot < 0 || i == slot) { o->ratings[i].value = o->ratings[i].initial; o->ratings[i].count = 0; }
    return 0;
}

EXPORT BOOL32 DataStore_ResetRatingAsync(const RatingTarget *t, uint64_t password, uint32_t id, int32_t timeOut)
{
    (void)password; (void)timeOut;
    if (!s_logined || !t) return 0;
    Result *r = post(id, 312);
    uint32_t err = reset_rating(t->dataId, t->slot);
    if (err) fail(r, err);
    return 1;
}

EXPORT BOOL32 DataStore_ResetRatingAsyncByDataList(const ResetListInt *p, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || !p || !p->dataIds) return 0;
    int n = p->dataIds->count;
    DataStoreResult *res = calloc((size_t)n + 1, sizeof *res);
    for (int i = 0; i < n; i++) res[i].returnErrCode = (int32_t)reset_rating(((uint64_t *)p->dataIds->ptr)[i], -1);
    Result *r = post(id, 322);
    r->pub.p1 = rresults(r, res, n);
    free(res);
    return 1;
}

EXPORT BOOL32 DataStore_GetRatingAsync(const RatingTarget *t, uint64_t password, uint32_t id, int32_t timeOut)
{
    (void)password; (void)timeOut;
    if (!s_logined || !t) return 0;
    Result *r = post(id, 311);
    Object *o = obj_find(t->dataId);
    if (!o || t->slot < 0 || t->slot >= NUM_RATING_SLOT || !o->ratings[t->slot].used) { fail(r, ERR_NOT_FOUND); return 1; }
    RatingInfo info = rating_info(&o->ratings[t->slot]);
    r->pub.p1 = rvalue(r, &info, sizeof info);
    return 1;
}

static uint32_t perpetuate(uint16_t slot, uint64_t dataId, int deleteLast)
{
    for (int i = 0; i < s_objN; i++)
        if (s_obj[i].ownerId == PID && s_obj[i].slot == slot && s_obj[i].dataId != dataId)
        {
            if (deleteLast) { obj_free(&s_obj[i]); s_obj[i] = s_obj[--s_objN]; i--; }
            else s_obj[i].slot = 0xFFFF;
        }
    if (!dataId) return 0;
    Object *o = obj_find(dataId);
    if (!o) return ERR_NOT_FOUND;
    o->slot = slot;
    return 0;
}

EXPORT BOOL32 DataStore_PerpetuateObjectAsync(uint16_t slot, uint64_t dataId, int32_t deleteLast, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || slot >= 16) return 0;
    Result *r = post(id, 314);
    uint32_t err = perpetuate(slot, dataId, deleteLast);
    if (err) fail(r, err);
    return 1;
}

EXPORT BOOL32 DataStore_UnperpetuateObjectAsync(uint16_t slot, int32_t deleteLast, uint32_t id, int32_t timeOut)
{
    (void)timeOut;
    if (!s_logined || slot >= 16) return 0;
    perpetuate(slot, 0, deleteLast);
    return done(id, 315);
}

static BOOL32 ds_set(int which, uint32_t value, uint32_t id, int32_t num) { if (!s_logined) return 0; s_dsSetting[which] = value; return done(id, num); }

static BOOL32 ds_get(int which, uint32_t id, int32_t num)
{
    if (!s_logined) return 0;
    Result *r = post(id, num);
    r->pub.p1 = rvalue(r, &s_dsSetting[which], 4);
    return 1;
}

EXPORT BOOL32 DataStore_SetHttpThreadPriority(uint32_t id, uint32_t v) { return ds_set(0, v, id, 328); }
EXPORT BOOL32 DataStore_GetHttpThreadPriority(uint32_t id) { return ds_get(0, id, 329); }
EXPORT BOOL32 DataStore_SetRelayBufferSize(uint32_t id, uint32_t v) { return ds_set(1, v, id, 330); }
EXPORT BOOL32 DataStore_GetRelayBufferSize(uint32_t id) { return ds_get(1, id, 331); }
EXPORT BOOL32 DataStore_SetHttpBufferSize(uint32_t id, uint32_t v) { return ds_set(2, v, id, 332); }
EXPORT BOOL32 DataStore_GetHttpBufferSize(uint32_t id) { return ds_get(2, id, 333); }
EXPORT BOOL32 DataStore_SetDataTransferTimeout(uint32_t id, uint32_t bytesPerSecond, int32_t minimum) { (void)minimum; return ds_set(3, bytesPerSecond, id, 334); }

/* ---- Pia: common, inet, transport, session, sync, clone ---- */
typedef struct { int32_t networkFactory, analysisInterval; uint32_t maxRecv, maxSend, maxStationNum; } TransportSetting;
typedef struct { int32_t level; CppArray *unitSize; int32_t changeDelay; uint32_t maxDelay, timeoutFrame; } SyncSettingInt;
typedef struct { CppArray *buffer; int32_t stationIndex; } SyncDataInt;
typedef struct { uint64_t stationId; int32_t handle; CppArray *data; } SendDataInt;
typedef struct { uint64_t sId; uint32_t pId; int32_t index; CppArray *name; uint8_t language; } StationDataInt;
typedef struct { CppArray *name; uint8_t language; } PlayerNameInt;
typedef struct { int32_t packetSize, span, skip; uint32_t gameId; int32_t crypto; uint32_t silence, keepAlive; int32_t uplink, hostMigration; CppArray *token; PlayerNameInt *playerName; } StartupInt;
typedef struct { CppArray *attributes, *description, *userPassword, *applicationData; uint32_t disconnectionRate, countryCode, ratingValue, sessionType, violationRate, gameMode, communityId; uint16_t maxParticipants, minParticipants; uint8_t selectionPriority, openParticipation; } CreateSessionInt;
typedef struct { uint32_t sessionId; CppArray *userPassword, *systemPassword; } JoinSessionInt;
typedef struct { uint32_t sessionId, gameMode, sessionType; uint16_t maxParticipants, minParticipants, participantNum; uint8_t open; CppArray *description, *attributes; } SessionInfoInt;
typedef struct { int32_t handle, state; uint64_t stationId; uint32_t userData, progress; } ReliableBroadcast;

#define STATION_ID_INVALID 0xFFFFFFFFFFFFFFFDull
#define STATION_ID_HOST 0xFFFFFFFFFFFFFFFEull
#define STATION_ID_ALL 0xFFFFFFFFFFFFFFFFull
#define LOCAL_STATION 0x0000000100000001ull

static int s_common, s_inet, s_transport, s_session, s_sync, s_clone, s_startup;
static uint32_t s_maxStation = 2;
static int s_inSession, s_syncState, s_syncDelay;
static uint32_t s_sessionId, s_gameMode, s_sessionType;
static uint16_t s_maxPart = 4, s_minPart = 1;
static int s_open;
static WStr s_playerName, s_description;
static uint8_t s_language;
static Bytes s_attributes;
static Bytes s_unitSize;
static Bytes s_syncData[16];

typedef struct { uint64_t station; int32_t type; } SessionEvent;
static SessionEvent s_events[64]; static int s_eventN;
typedef struct { uint64_t stationId; int32_t handle; Bytes data; } Packet;
static Packet s_packets[256]; static int s_packetN;
static SendDataInt s_received; static CppArray s_receivedData;
static StationDataInt s_station; static CppArray s_stationName;

static void session_event(uint64_t station, int32_t type)
{
    if (s_eventN < 64) { s_events[s_eventN].station = station; s_events[s_eventN].type = type; s_eventN++; }
}

EXPORT BOOL32 InitializePiaCommon(uint32_t id, int32_t mem) { (void)mem; if (!s_thread) return 0; s_common = 1; return done(id, 1001); }
EXPORT BOOL32 FinalizePiaCommon(uint32_t id) { s_common = 0; return done(id, 1002); }
EXPORT BOOL32 IsCommonInitialized(void) { return s_common; }
EXPORT BOOL32 InitializePiaInet(uint32_t id, uint32_t mtu) { (void)mtu; if (!s_common) return 0; s_inet = 1; return done(id, 1003); }
EXPORT BOOL32 FinalizePiaInet(uint32_t id) { s_inet = 0; return done(id, 1004); }
EXPORT BOOL32 IsInetInitialized(void) { return s_inet; }

EXPORT BOOL32 Transport_Initialize(uint32_t id, const TransportSetting *s, const void *protocol)
{
    (void)protocol;
    if (!s_inet || !s) return 0;
    s_maxStation = s->maxStationNum ? s->maxStationNum : 1;
    s_transport = 1;
    return done(id, 1100);
}

EXPORT BOOL32 Transport_Finalize(uint32_t id)
{
    for (int i = 0; i < s_packetN; i++) bytes_free(&s_packets[i].data);
    s_packetN = 0;
    s_transport = 0;
    return done(id, 1101);
}

EXPORT BOOL32 Transport_IsInitialized(void) { return s_transport; }

/* Station slots: index 0 is this console once it is in a session. */
EXPORT int32_t Transport_GetStationCount(void) { return s_transport ? (int32_t)s_maxStation : 0; }

static BOOL32 station_out(void **out, uint64_t sid)
{
    if (!s_inSession || (sid != LOCAL_STATION && sid != STATION_ID_HOST)) return 0;
    s_stationName.count = s_playerName.n;
    s_stationName.ptr = s_playerName.d;
    s_station.sId = LOCAL_STATION; s_station.pId = PID; s_station.index = 0;
    s_station.name = &s_stationName; s_station.language = s_language;
    *out = &s_station;
    return 1;
}

EXPORT BOOL32 Transport_GetStationData(void **out, uint64_t sid) { return station_out(out, sid); }
EXPORT BOOL32 Transport_GetStationDataByStationIndex(void **out, uint32_t index) { return index == 0 && station_out(out, LOCAL_STATION); }

/* Sends to ourselves, the host or everyone come straight back as received packets. */
static BOOL32 send(uint32_t id, const SendDataInt *p, int32_t num)
{
    if (!s_transport || !s_inSession || !p) return 0;
    Result *r = post(id, num);
    if (p->stationId != LOCAL_STATION && p->stationId != STATION_ID_HOST && p->stationId != STATION_ID_ALL) { fail(r, ERR_NOT_FOUND); return 1; }
    if (s_packetN < 256)
    {
        s_packets[s_packetN].stationId = LOCAL_STATION;
        s_packets[s_packetN].handle = p->handle;
        s_packets[s_packetN].data = bytes_from(p->data, 1);
        s_packetN++;
    }
    return 1;
}

EXPORT BOOL32 Transport_SendUnreliable(uint32_t id, const SendDataInt *p) { return send(id, p, 1102); }
EXPORT BOOL32 Transport_SendReliable(uint32_t id, const SendDataInt *p) { return send(id, p, 1103); }

EXPORT BOOL32 Transport_ReceiveData(void **out)
{
    if (s_packetN == 0) return 0;
    s_receivedData.count = s_packets[0].data.n;
    s_receivedData.ptr = s_packets[0].data.d;
    s_received.stationId = s_packets[0].stationId;
    s_received.handle = s_packets[0].handle;
    s_received.data = &s_receivedData;
    *out = &s_received;
    return 1;
}

EXPORT void Transport_EraseData(void)
{
    if (s_packetN == 0) return;
    bytes_free(&s_packets[0].data);
    memmove(&s_packets[0], &s_packets[1], sizeof(Packet) * (s_packetN - 1));
    s_packetN--;
}

EXPORT BOOL32 Transport_GetReliableBroadcastInfo(CppArray *info)
{
    if (!s_transport || !info) return 0;
    for (int i = 0; i < info->count; i++)
    {
        ReliableBroadcast *b = &((ReliableBroadcast *)info->ptr)[i];
        b->handle = i; b->state = 0x1000000 | 0x10000; b->stationId = STATION_ID_INVALID;
    }
    return 1;
}

EXPORT BOOL32 Session_Initialize(uint32_t id, const void *setting) { (void)setting; if (!s_transport) return 0; s_session = 1; return done(id, 1200); }
EXPORT BOOL32 Session_Finalize(uint32_t id) { s_session = 0; s_startup = 0; s_inSession = 0; s_eventN = 0; return done(id, 1201); }
EXPORT BOOL32 Session_IsInitialized(void) { return s_session; }
EXPORT BOOL32 Session_IsStartUped(void) { return s_startup; }

EXPORT BOOL32 Session_Startup(uint32_t id, uint32_t gameId, const StartupInt *p)
{
    (void)gameId;
    if (!s_session || !s_logined || !p) return 0;
    wstr_free(&s_playerName);
    if (p->playerName) { s_playerName = wstr_from(p->playerName->name); s_language = p->playerName->language; }
    s_startup = 1;
    return done(id, 1202);
}

EXPORT BOOL32 Session_Cleanup(uint32_t id) { s_startup = 0; s_inSession = 0; return done(id, 1203); }

static void session_open(const CreateSessionInt *p)
{
    s_inSession = 1;
    s_sessionId++;
    s_open = 1;
    if (p)
    {
        s_gameMode = p->gameMode; s_sessionType = p->sessionType; s_open = p->openParticipation;
        s_maxPart = p->maxParticipants; s_minPart = p->minParticipants;
        wstr_free(&s_description); bytes_free(&s_attributes);
        s_description = wstr_from(p->description);
        s_attributes = bytes_from(p->attributes, 4);
    }
    session_event(LOCAL_STATION, 2);            /* EVENT_JOIN */
}

EXPORT BOOL32 Session_CreateSessionAsync(uint32_t id, const CreateSessionInt *p)
{
    if (!s_startup || s_inSession || !p) return 0;
    session_open(p);
    return done(id, 1204);
}

/* With nobody else about, a random join makes this console the host of a new session. */
EXPORT BOOL32 Session_JoinRandomSessionAsync(uint32_t id, const CreateSessionInt *p, const void *criteria)
{
    (void)criteria;
    if (!s_startup || s_inSession) return 0;
    session_open(p);
    int32_t bitrate = 0;
    Result *r = post(id, 1213);
    r->pub.p1 = rvalue(r, &bitrate, 4);
    return 1;
}

EXPORT BOOL32 Session_JoinRandomJointSessionAsync(uint32_t id, const CreateSessionInt *p, const void *criteria)
{
    (void)criteria;
    if (!s_startup || s_inSession) return 0;
    session_open(p);
    return done(id, 1220);
}

EXPORT BOOL32 Session_BrowseSessionAsync(uint32_t id, const void *criteria)
{
    (void)criteria;
    if (!s_startup) return 0;
    Result *r = post(id, 1210);
    CppArray *list = rarray(r, s_inSession, sizeof(void *));
    if (s_inSession)
    {
        SessionInfoInt *s = ralloc(r, sizeof *s);
        s->sessionId = s_sessionId; s->gameMode = s_gameMode; s->sessionType = s_sessionType;
        s->maxParticipants = s_maxPart; s->minParticipants = s_minPart; s->participantNum = 1; s->open = (uint8_t)s_open;
        s->description = rwstr(r, s_description);
        s->attributes = rbytes(r, s_attributes, 4);
        ((void **)list->ptr)[0] = s;
    }
    r->pub.p1 = list;
    return 1;
}

/* The only session there is, is our own: joining it again is refused. */
EXPORT BOOL32 Session_JoinSessionAsync(uint32_t id, const JoinSessionInt *p)
{
    if (!s_startup || !p) return 0;
    Result *r = post(id, 1211);
    fail(r, ERR_NOT_FOUND);
    return 1;
}

EXPORT BOOL32 Session_LeaveSessionAsync(uint32_t id)
{
    if (!s_inSession) return 0;
    s_inSession = 0;
    s_syncState = 0;
    session_event(LOCAL_STATION, 3);            /* EVENT_LEAVE */
    return done(id, 1205);
}

EXPORT BOOL32 Session_DestroyJointSessionAsync(uint32_t id) { s_inSession = 0; return done(id, 1221); }
EXPORT BOOL32 Session_CancelJoinSessionAsync(uint32_t id) { return done(id, 1212); }
EXPORT BOOL32 Session_CancelJoinRandomSessionAsync(uint32_t id) { return done(id, 1214); }
EXPORT BOOL32 Session_OpenSessionAsync(uint32_t id) { if (!s_inSession) return 0; s_open = 1; return done(id, 1206); }
EXPORT BOOL32 Session_CloseSessionAsync(uint32_t id) { if (!s_inSession) return 0; s_open = 0; return done(id, 1207); }
EXPORT BOOL32 Session_OpenParticipationAsync(uint32_t id) { if (!s_inSession) return 0; s_open = 1; return done(id, 1208); }
EXPORT BOOL32 Session_CloseParticipationAsync(uint32_t id) { if (!s_inSession) return 0; s_open = 0; return done(id, 1209); }

EXPORT BOOL32 Session_ModifyAttributeAsync(uint32_t id, uint32_t index, uint32_t value)
{
    if (!s_inSession || index >= 6) return 0;
    if (s_attributes.n < 24) { s_attributes.d = realloc(s_attributes.d, 24); memset(s_attributes.d + s_attributes.n, 0, 24 - s_attributes.n); s_attributes.n = 24; }
    ((uint32_t *)s_attributes.d)[index] = value;
    return done(id, 1215);
}

EXPORT BOOL32 Session_UpdateSessionSettingAsync(uint32_t id, const void *p) { (void)p; return s_inSession ? done(id, 1216) : 0; }
EXPORT BOOL32 Session_UpdateApplicationDataAsync(uint32_t id, const void *p) { (void)p; return s_inSession ? done(id, 1217) : 0; }
EXPORT BOOL32 Session_UpdateSelectionPriority(uint32_t id, uint8_t priority) { (void)priority; return s_inSession ? done(id, 1223) : 0; }

EXPORT void Session_Update(uint64_t *station, int32_t *type)
{
    if (s_eventN == 0) { *type = 0; return; }
    *station = s_events[0].station;
    *type = s_events[0].type;
    memmove(&s_events[0], &s_events[1], sizeof(SessionEvent) * (s_eventN - 1));
    s_eventN--;
}

EXPORT void Session_GetHostStationId(uint64_t *sid) { *sid = s_inSession ? LOCAL_STATION : STATION_ID_INVALID; }
EXPORT void Session_GetLocalStationId(uint64_t *sid) { *sid = s_inSession ? LOCAL_STATION : STATION_ID_INVALID; }
EXPORT void Session_GetSessionDisconnectReason(int32_t *reason) { *reason = 0; }
EXPORT void Session_GetStatus(int32_t *status) { *status = s_inSession ? 2 : 0; }
EXPORT void Session_GetSessionId(uint32_t *sid) { *sid = s_inSession ? s_sessionId : 0; }
EXPORT void Session_GetStationNum(uint16_t *n) { *n = (uint16_t)s_inSession; }
EXPORT void Session_GetMatchmakeSessionParticipantNum(uint16_t *n) { *n = (uint16_t)s_inSession; }
EXPORT void Session_GetValidStationIdNum(uint16_t *n) { *n = (uint16_t)s_inSession; }
EXPORT BOOL32 Session_IsUsingHostMigration(void) { return 0; }
EXPORT BOOL32 Session_IsHost(void) { return s_inSession; }
EXPORT BOOL32 Session_IsJointSessionHost(void) { return 0; }

EXPORT BOOL32 Sync_Initialize(uint32_t id, const SyncSettingInt *p)
{
    if (!s_transport || !p) return 0;
    bytes_free(&s_unitSize);
    s_unitSize = bytes_from(p->unitSize, 4);
    s_sync = 1;
    return done(id, 1300);
}

EXPORT BOOL32 Sync_Finalize(uint32_t id)
{
    for (int i = 0; i < 16; i++) bytes_free(&s_syncData[i]);
    s_sync = 0; s_syncState = 0;
    return done(id, 1301);
}

EXPORT BOOL32 Sync_IsInitialized(void) { return s_sync; }

EXPORT BOOL32 Sync_Start(uint32_t id, uint32_t bitmap, uint32_t delay, uint32_t period)
{
    (void)bitmap; (void)period;
    if (!s_sync || !s_inSession) return 0;
    s_syncState = 2;                             /* STATE_SYNCHRONIZED */
    s_syncDelay = (int)delay;
    return done(id, 1302);
}

EXPORT BOOL32 Sync_End(uint32_t id) { if (!s_sync) return 0; s_syncState = 0; return done(id, 1303); }
EXPORT BOOL32 Sync_EndAlone(uint32_t id) { if (!s_sync) return 0; s_syncState = 0; return done(id, 1304); }
EXPORT BOOL32 Sync_SetSendPeriod(uint32_t id, uint32_t period) { (void)period; return s_sync ? done(id, 1305) : 0; }

EXPORT BOOL32 Sync_CalcMaxSyncDataSizeSentInOnePacket(uint32_t id, uint32_t delay, uint32_t dataIdNum)
{
    if (!s_sync) return 0;
    uint32_t size = (1430 - 20) / ((delay + 1) * (dataIdNum ? dataIdNum : 1));
    Result *r = post(id, 1306);
    r->pub.p1 = rvalue(r, &size, 4);
    return 1;
}

EXPORT int32_t Sync_GetSyncState(void) { return s_syncState; }
EXPORT int32_t Sync_GetLastEndReason(void) { return 1; }
EXPORT uint32_t Sync_GetDelay(void) { return (uint32_t)s_syncDelay; }
EXPORT void Sync_RequestToChangeDelay(uint32_t delay) { s_syncDelay = (int)delay; }

EXPORT BOOL32 Sync_DataIsArrived(void)
{
    for (int i = 0; i < 16; i++) if (s_syncData[i].n) return s_syncState == 2;
    return 0;
}

/* Data set for a data id comes back to station 0 (ourselves), cut to the unit size. */
EXPORT BOOL32 Sync_SetData(uint32_t dataId, const CppArray *buffer)
{
    if (!s_sync || dataId >= 16) return 0;
    bytes_free(&s_syncData[dataId]);
    s_syncData[dataId] = bytes_from(buffer, 1);
    return 1;
}

EXPORT BOOL32 Sync_GetData(uint32_t dataId, SyncDataInt *p)
{
    if (!s_sync || dataId >= 16 || !p || p->stationIndex != 0 || !s_syncData[dataId].n || s_syncState != 2) return 0;
    if (!p->buffer || !p->buffer->ptr) return 0;
    int n = s_syncData[dataId].n < p->buffer->count ? s_syncData[dataId].n : p->buffer->count;
    memcpy(p->buffer->ptr, s_syncData[dataId].d, n);
    return 1;
}

EXPORT BOOL32 Clone_Initialize(uint32_t id, const void *p) { (void)p; if (!s_transport) return 0; s_clone = 1; return done(id, 1400); }
EXPORT BOOL32 Clone_Finalize(uint32_t id) { s_clone = 0; return done(id, 1401); }
EXPORT BOOL32 Clone_IsInitialized(void) { return s_clone; }
EXPORT int32_t Clone_GetState(void) { return s_clone ? 2 : 0; }
EXPORT int32_t Clone_GetProtocolError(void) { return 0; }

/* No clone elements are registered by anyone, so none ever change. */
EXPORT BOOL32 Clone_GetElement(uint32_t *e, uint32_t *c, uint32_t *s, uint32_t *ct, uint32_t *et, uint32_t *en, int32_t *size)
{
    (void)e; (void)c; (void)s; (void)ct; (void)et; (void)en; (void)size;
    return 0;
}

EXPORT BOOL32 Clone_GetElementValue(void *data, uint32_t type, int32_t size) { (void)data; (void)type; (void)size; return 0; }

/* ---- the pump: hands every result posted since the last call ---- */
EXPORT BOOL32 UpdateNexPiaPlugin(void **out)
{
    int n = 0;
    for (Result *r = s_results; r; r = r->next) n += !r->delivered;
    free(s_handed);
    s_handed = NULL;
    *out = NULL;
    if (n == 0) return 1;
    s_handed = malloc(sizeof(AsyncResultInt) * n);
    int k = 0;
    for (Result *r = s_results; r; r = r->next)
        if (!r->delivered)
        {
            r->delivered = 1;
            s_handed[k++] = r->pub;
            if (r->pub.asyncNum == 100) s_logined = 1;   /* logged in once the login's result is out */
        }
    s_handedArray.count = n;
    s_handedArray.ptr = s_handed;
    *out = &s_handedArray;
    return 1;
}
