/*
 * Builds the track in chunks of instantiated tiles joined at tagged snap points, appends each
 * tile's navmesh splines to the shared Sectormap, and hands its chunk lists to another factory on
 * a switch. GenerateChunk carries the last tile of the current chunk into a new chunk, adds a
 * random number of tiles plus one gate, then camera arrows. ClearPreviousChunk later destroys the
 * older chunk and trims the matching number of spline nodes from the front of the Sectormap. Tiles
 * come either from a chain of TrackTileEntry assets or from the Tiles and Gates arrays filtered by
 * TileSelection. Per-tile enemy clamp values are recorded by world position and converted to
 * sectormap distances once the map has been extended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class TrackFactory : GenericSingletonBehaviour<TrackFactory>
{
    /// <summary>
    /// Subtracted from each converted clamp key, so an overwrite's key sits just before its tile's
    /// start along the map.
    /// </summary>
    private const float enemyLeftRightClampLookAheadDistance = 0.01f; //bissl aufs Gradewohl

    public bool IsInitialTrackFactory = false;

    [Header("New Tile System Settings (Endless)")]
    public TrackTileEntry CurrentTileEntry;
    public float CurrentTrackDirectionAngle = 0;

    [Header("Old Tile System Settings (Bosses)")]
    public GameObject[] Tiles;

    public GameObject[] Gates;
    public GameObject BarnGatePrefab;
    public GameObject StartTile;

    public GameObject CamArrowPrefab;

    [Header("Camera Arrow Generation")]
    public bool AutomaticCamArrowGeneration = true;

    public float ArrowDistance;
    public float ArrowHeight;
    public float ArrowForwardOffset;
    public float ArrowSteepness = 1;
    public float ArrowLength = 40;

    [Header("Additional Generation Settings")]
    public Vector3 StartPos = Vector3.zero;

    public int MinTilesPerChunk = 3;
    public int MaxTilesPerChunk = 5;

    public bool GenerateChunkOnAwake = true;

    public TrackFactory NextFactory;

    /// <summary>
    /// Static, so it is shared by every factory: set by EnterGate, cleared by LeaveGate or the
    /// switch routine, and reset only when the initial factory wakes.
    /// </summary>
    private static bool sInGate = false;
    /// <summary>
    /// Static and shared across factories; each gate tile is enqueued when appended and one is
    /// dequeued per ClearPreviousChunk, so the switch routine can disable triggers of gates still
    /// queued.
    /// </summary>
    protected static Queue<GameObject> mLastGateTiles = new Queue<GameObject>();
    protected List<GameObject> mPreviousChunk;
    protected List<GameObject> mCurrentChunk = new List<GameObject>();
    protected List<GameObject> mPreviousArrows;
    protected List<GameObject> mCurrentArrows = new List<GameObject>();
    /// <summary>
    /// While true, ModifySectormap keeps the first node of each spline; it turns false once the
    /// first tile has been processed.
    /// </summary>
    protected bool firstTile = true;
    protected CameraArrowManager mCamArrManager;
    private GameObject mPreviousBarn;
    private GameObject mCurrentBarn;

    public int[] TileSelection;
    public bool AllowTileSelectionChange = true;
    public bool IsFollowupFactory = false;
    public bool ShortenChunkOnSwitch = false;

    public EnemyDistributionSystem EnemySpawner;

    /// <summary>
    /// Clamp values keyed by the world position a tile was appended at, waiting for conversion;
    /// appending twice at the same position would make Add throw.
    /// </summary>
    private Dictionary<Vector3, float> enemyLeftRightClampOverwriteVectors = new Dictionary<Vector3, float>();
    /// <summary>
    /// The same values keyed by sectormap distance, filled by generateLeftRightDictionary and read
    /// by getEnemyLeftRightClampOverwrite.
    /// </summary>
    private Dictionary<float, float> enemyLeftRightClampOverwrite = new Dictionary<float, float>();

    /// <summary>
    /// Last tile still in the previous chunk, or null before the first GenerateChunk has run.
    /// </summary>
    public GameObject LastTile
    {
        get
        {
            if (mPreviousChunk != null)
                return mPreviousChunk[mPreviousChunk.Count - 1];
            else
                return null;
        }
    }

    protected override void Awake()
    {
        // Only the initial factory claims the singleton before base.Awake and resets the shared
        // gate flag; follow-up factories stay passive until the switch routine activates them with
        // transferred chunks.
        if(IsInitialTrackFactory)
        {
            ReplaceInstance(this);
            sInGate = false;
        }
            

        base.Awake();

        mCamArrManager = GameObject.FindObjectOfType<CameraArrowManager>();

        // A follow-up factory continues an existing sectormap, so even its first tile must drop
        // the seam node.
        firstTile = !IsFollowupFactory;

        if (!IsFollowupFactory && GenerateChunkOnAwake)
        {
            // The start tile is placed before GenerateChunk runs because every chunk anchors on
            // the last tile of mCurrentChunk.
            Sectormap.instance.RenewSectorCache();
            InitializeWithStartTile();

            if (this.AutomaticCamArrowGeneration)
            {
                Vector2 foo;
                AppendArrow(out foo);
            }

            GenerateChunk(false, false);
        }
    }

    public void InitializeWithStartTile()
    {
        Vector3 nextPosition = StartPos;

        // Nothing is added when neither an entry nor a start tile prefab is set.
        if (CurrentTileEntry != null || StartTile != null)
        {
            mCurrentChunk.Add(AppendStartTile(StartPos, out nextPosition, Quaternion.identity));
        }
    }

    public GameObject AppendStartTile(Vector3 position, out Vector3 lastPos, Quaternion orientation)
    {
        // With an entry set, the start tile is the entry's own TileObject, and CurrentTileEntry is
        // not advanced here.
        GameObject currentTileObject = (CurrentTileEntry != null) ? CurrentTileEntry.TileObject : StartTile;

        GameObject tile = Instantiate(currentTileObject, position, orientation);

        lastPos = Vector3.zero;

        // lastPos receives the first direct child tagged SnapPoint, or stays zero when the tile
        // has none.
        foreach (Transform child in tile.transform)
        {
            if (child.gameObject.CompareTag("SnapPoint"))
            {
                lastPos = child.position;
                break;
            }
        }

        PathShape[] splines = tile.GetComponentsInChildren<PathShape>();
        ModifySectormap(splines);

        return tile;
    }

    /// <summary>
    /// Replaces this factory's lists with the given ones by reference, so both factories work on
    /// the same list objects afterwards.
    /// </summary>
    public void TransferChunks(List<GameObject> currentChunk, List<GameObject> previousChunk, List<GameObject> currentArrows, List<GameObject> previousArrows)
    {
        mCurrentChunk = currentChunk;
        mPreviousChunk = previousChunk;
        mCurrentArrows = currentArrows;
        mPreviousArrows = previousArrows;
    }

    protected GameObject AppendTile(Vector3 position, Quaternion orientation, bool gate = false)
    {
        GameObject currentTileObject;
        if (gate)
            currentTileObject = SelectGate();
        else
            currentTileObject = SelectTile();

        // The prefab's SnapPointBegin child, if any, supplies the offset and turn applied to the
        // spawn position and orientation.
        Transform beginningAnchor = GetBeginningTileAnchor(currentTileObject);

        Vector3 offset = Vector3.zero;
        float yRot = 0;

        // Example: an anchor at local (0,0,5) with yaw 90 gives a spawn point of position minus
        // (0,0,5) and an orientation turned by -90 degrees around up.
        if (beginningAnchor != null)
        {
            offset = beginningAnchor.localPosition;
            Quaternion lRot = beginningAnchor.localRotation;
            Vector3 rot = lRot.eulerAngles;
            yRot = -rot.y;
        }

        Quaternion adjustedOrientation = orientation * Quaternion.AngleAxis(yRot, Vector3.up);

        GameObject tile = Instantiate(currentTileObject, position - offset, adjustedOrientation);

        PathShape[] splines = tile.GetComponentsInChildren<PathShape>();
        ModifySectormap(splines);

        // Recorded against the snap point position, not the spawned tile's; CurrentTileEntry is
        // already the entry just picked by SelectTile or SelectGate above.
        if(CurrentTileEntry != null)
            enemyLeftRightClampOverwriteVectors.Add(position, CurrentTileEntry.enemyLeftRightClampOverwrite);

        // Gate tiles are queued so their triggers can be deactivated on a factory switch.
        if (gate)
        {
            mLastGateTiles.Enqueue(tile);

            if (CurrentTileEntry != null)
            {
                for (int i = 0; i < tile.transform.childCount; i++)
                {
                    GameObject child = tile.transform.GetChild(i).gameObject;
                    if (child.CompareTag("BarnPosition"))
                    {
                        // The earlier barn moves to mPreviousBarn and is destroyed at the start of
                        // the next GenerateChunk.
                        mPreviousBarn = mCurrentBarn;
                        mCurrentBarn = Instantiate(BarnGatePrefab, child.transform.position, child.transform.rotation);
                        if (CurrentTileEntry.BarnDecoObject != null)
                            Instantiate(CurrentTileEntry.BarnDecoObject, child.transform.position, child.transform.rotation);

                        break;
                    }
                }
            }
        }
        
        // With manual arrows each tile supplies its own through CamArrowList; each stored camera
        // direction is turned by the tile's yaw before the arrow is moved under the arrow manager.
        if(!AutomaticCamArrowGeneration)
        {
            CamArrowList tileArrows = tile.GetComponent<CamArrowList>();
            if (tileArrows != null)
            {

                for (int i = 0; i < tileArrows.ArrowList.Length; i++)
                {
                    if (tileArrows.ArrowList[i] == null)
                        continue;
                    tileArrows.ArrowList[i].data.CamDirection = Quaternion.AngleAxis(tile.transform.rotation.eulerAngles.y, Vector3.up) * tileArrows.ArrowList[i].data.CamDirection;
                    AppendExistingArrow(tileArrows.ArrowList[i].gameObject);
                }
            }
            else
            {
                Debug.LogError("TrackFactory: appended tile is missing a CamArrowList");
            }
        }

        return tile;

    }


    /// <summary>
    /// Ignored unless AllowTileSelectionChange is set; the indices refer to the Tiles array.
    /// </summary>
    public void SetTileSelection(int[] selectedIndices)
    {
        if (AllowTileSelectionChange)
            TileSelection = selectedIndices;
    }

    private GameObject SelectTile()
    {
        if (CurrentTileEntry != null)
        {
            // PickTile both returns the prefab and advances CurrentTileEntry through its out
            // parameter.
            return CurrentTileEntry.PickTile(out CurrentTileEntry);
        }
        else
        {
            // Integer Random.Range excludes the upper bound, so every index listed in
            // TileSelection can be picked.
            return Tiles[TileSelection[Random.Range(0, TileSelection.Length)]];
        }
    }

    private GameObject SelectGate()
    {
        if(CurrentTileEntry != null)
        {
            // Advances the chain to the gate entry, so the next SelectTile continues from that
            // gate's follow-up tiles.
            GameObject currentGateTile = CurrentTileEntry.FollowupGate.TileObject;
            CurrentTileEntry = CurrentTileEntry.FollowupGate;
            return currentGateTile;
        }
        else
        {
            return Gates[Random.Range(0, Gates.Length)];
        }
    }

    /// <summary>
    /// Only splines tagged navmesh count: their nodes are converted to world space and appended to
    /// the left or right list, and after the first tile each spline drops its first node, so a tile
    /// adds PathNodes.Count - 1 per spline, the count ClearPreviousChunk and RemoveTilesAtEnd later
    /// subtract.
    /// </summary>
    private void ModifySectormap(PathShape[] splines)
    {
                
        for (int i = 0; i < splines.Length; i++)
        {
            if (!splines[i].CompareTag("navmesh"))
                continue;

            List<Vector3> tmp = new List<Vector3>();
            for (int j = 0; j < splines[i].PathNodes.Count; j++)
            {
                tmp.Add(splines[i].transform.TransformPoint(splines[i].PathNodes[j]));
            }
            if (!firstTile)
            {
                tmp.RemoveAt(0);
            }                

            if (splines[i].leftSpline)
                Sectormap.instance.LeftSplineList.AddRange(tmp);
            else
                Sectormap.instance.RightSplineList.AddRange(tmp);
        }

        if (firstTile)
            firstTile = false;

        // The cache and map length are rebuilt only when the tile has more than one path shape;
        // with one or none an error is logged, though any navmesh nodes were already appended.
        if (splines.Length > 1)
        {
            Sectormap.instance.RenewSectorCache();
            Sectormap.instance.RecalculateTotalMapLength();
        }
        else
        {
            Debug.LogError("ModifySectormap: Too few path shapes for sectormap expansion!");
        }
    }

    public static void EnterGate()
    {
        sInGate = true;
    }

    /// <summary>
    /// Converts the clamp positions recorded by whichever factory currently holds the singleton
    /// into sectormap distances.
    /// </summary>
    public static void LeaveGate()
    {
        sInGate = false;
        GenericSingletonBehaviour<TrackFactory>.Instance.generateLeftRightDictionary();
    }

    public virtual void GenerateChunk(bool appendStartTile = false, bool pauseLightKeys = true)
    {
        StartCoroutine(GenerateChunk_CR(appendStartTile, pauseLightKeys));
    }

    /// <summary>
    /// Light key and ambient updates paused here are resumed only in ClearPreviousChunk.
    /// </summary>
    public IEnumerator GenerateChunk_CR(bool appendStartTile, bool pauseLightKeys)
    {
        if (pauseLightKeys)
        {
            LightFaderMultiKeys.LightKeyUpdatePaused = true;
            GenericSingletonBehaviour<AmbientLightManager>.Instance.PauseUpdates();
        }


        if(mPreviousBarn != null)
        {
            Destroy(mPreviousBarn);
            mPreviousBarn = null;
        }


        // The last tile of the old chunk moves into the new chunk so GetPrevousTileAnchor can
        // continue from it; the last arrow is carried over the same way.
        mPreviousChunk = this.mCurrentChunk;
        mCurrentChunk = new List<GameObject>();

        if (mPreviousChunk.Count > 0)
        {
            mCurrentChunk.Add(mPreviousChunk[mPreviousChunk.Count - 1]);
            mPreviousChunk.RemoveAt(mPreviousChunk.Count - 1);
        }

        mPreviousArrows = this.mCurrentArrows;
        mCurrentArrows = new List<GameObject>();
        if (mPreviousArrows.Count > 0)
        {
            mCurrentArrows.Add(mPreviousArrows[mPreviousArrows.Count - 1]);
            mPreviousArrows.RemoveAt(mPreviousArrows.Count - 1);
        }

        // Integer Random.Range excludes the max: with 3 and 5, a chunk gets 3 or 4 normal tiles
        // plus the gate.
        int numberOfTiles = UnityEngine.Random.Range(MinTilesPerChunk, MaxTilesPerChunk);
        Vector3 lastPos = Vector3.zero;
        for (int i = 0; i < numberOfTiles; i++)
        {
            Transform anchor = GetPrevousTileAnchor();
            if (anchor == null)
                Debug.Log("anchor missing");
            // Only when appendStartTile is set does the first tile come from AppendStartTile, as
            // after a factory switch.
            if (i == 0 && appendStartTile != false)
            {
                mCurrentChunk.Add(AppendStartTile(anchor.position, out lastPos, Quaternion.identity));
            }
            else
            {
                mCurrentChunk.Add(AppendTile(anchor.position, anchor.rotation));
            }
            // Spreads instantiation over frames, one tile per frame.
            yield return new WaitForEndOfFrame();
        }

            Transform lastAnchor = GetPrevousTileAnchor();
            mCurrentChunk.Add(AppendTile(lastAnchor.position, lastAnchor.rotation, true));

            if (AutomaticCamArrowGeneration)
            {
                GenerateCameraArrows();
            }

            // Converts recorded clamp positions only when none were converted yet; later chunks
            // are converted through LeaveGate.
            if(enemyLeftRightClampOverwrite.Count == 0 && enemyLeftRightClampOverwriteVectors.Count > 0)
            {
                generateLeftRightDictionary();
            }
               
    }

    /// <summary>
    /// Rebuilds the distance-keyed dictionary from the pending world positions and then empties
    /// them. Example: a tile appended at a point mapping to sectormap y 120 gets key 119.99. Two
    /// entries mapping to the same distance would make Add throw.
    /// </summary>
    private void generateLeftRightDictionary()
    {
        enemyLeftRightClampOverwrite.Clear();
        for (int i = 0; i < enemyLeftRightClampOverwriteVectors.Count; i++)
        {
            KeyValuePair<Vector3, float> pair = enemyLeftRightClampOverwriteVectors.ElementAt(i);
            float z = Sectormap.instance.WorldToSectormap(pair.Key).y - enemyLeftRightClampLookAheadDistance;
            enemyLeftRightClampOverwrite.Add(z, pair.Value);
        }
        enemyLeftRightClampOverwriteVectors.Clear();
    }

    /// <summary>
    /// Scans from lastKeyIndex in the dictionary's enumeration order and returns the value of the
    /// entry just before the first key at or beyond the coordinate. Example: keys 10 and 20 with
    /// coordinate 15 match at index 1 and return index 0's value; coordinate 5 returns index 0's
    /// own value; coordinate 25 returns 0.
    /// </summary>
    public float getEnemyLeftRightClampOverwrite(float sectormapCoordinate, int lastKeyIndex = 0)
    {
        for (int i = lastKeyIndex; i < enemyLeftRightClampOverwrite.Count; i++)
        {
            KeyValuePair<float, float> pair = enemyLeftRightClampOverwrite.ElementAt(i);
            if (pair.Key >= sectormapCoordinate)
            {
                if(i > 0)
                    pair = enemyLeftRightClampOverwrite.ElementAt(i-1);
                return pair.Value;
            }
        }
        return 0f;
    }

    public void ClearPreviousChunk(int transfer = 1)
    {

        // The last transfer tiles of the previous chunk are kept by moving them to the front of
        // the current chunk; the previous chunk must hold at least that many, or GetRange throws.
        if (transfer > 0)
        {
            mCurrentChunk.InsertRange(0, mPreviousChunk.GetRange(mPreviousChunk.Count - transfer, transfer));
            mPreviousChunk.RemoveRange(mPreviousChunk.Count - transfer, transfer);
        }

        int nodesToRemove = 0;

        // Only left splines are counted, because RemovePathnodes trims left and right lists by the
        // same count; null entries are skipped.
        for (int i = 0; i < mPreviousChunk.Count; i++)
        {
            if (mPreviousChunk[i] != null)
            {
                PathShape[] splines = mPreviousChunk[i].GetComponentsInChildren<PathShape>();
                for (int j = 0; j < splines.Length; j++)
                {
                    if (splines[j].leftSpline)
                        nodesToRemove += splines[j].PathNodes.Count - 1;
                }
                Destroy(mPreviousChunk[i]);
            }
        }                       

        RemovePathnodes(nodesToRemove);

        // Generated arrows are destroyed outright; tile arrows are reparented under their tiles,
        // which were just destroyed.
        if (AutomaticCamArrowGeneration)
        {
            ClearGeneratedArrows();
        }
        else
        {
            ClearTileArrows();
        }

        // One gate tile leaves the queue per cleared chunk.
        if (mLastGateTiles.Count > 0)
            mLastGateTiles.Dequeue();

        // Resumes the updates paused by GenerateChunk_CR.
        LightFaderMultiKeys.LightKeyUpdatePaused = false;

        GenericSingletonBehaviour<AmbientLightManager>.Instance.ContinueUpdates();
    }

    /// <summary>
    /// Removes tiles from the end of the current chunk, counting only the first PathShape found in
    /// each, then trims that many nodes from the end of the sectormap.
    /// </summary>
    private void RemoveTilesAtEnd(int tileCount)
    {
        int nodesToRemove = 0;

        for (int i = 0; i < tileCount; i++)
        {
            PathShape splines = mCurrentChunk[mCurrentChunk.Count - 1].GetComponentInChildren<PathShape>();

            nodesToRemove += splines.PathNodes.Count - 1;            

            if (!AutomaticCamArrowGeneration)
            {
                CleanUpTileArrows(mCurrentChunk[mCurrentChunk.Count - 1]);
            }

            Destroy(mCurrentChunk[mCurrentChunk.Count - 1]);
            mCurrentChunk.RemoveAt(mCurrentChunk.Count - 1);
        }

        RemovePathnodes(nodesToRemove, true);       
    }

    /// <summary>
    /// Moves the tile's arrows back under the tile, so destroying the tile destroys them too, and
    /// drops them from mCurrentArrows.
    /// </summary>
    private void CleanUpTileArrows(GameObject tile)
    {
        CamArrowList arrowList = tile.GetComponent<CamArrowList>();
        if (arrowList != null)
        {
            for (int i = 0; i < arrowList.ArrowList.Length; i++)
            {
                if (arrowList.ArrowList[i] == null)
                    continue;
                arrowList.ArrowList[i].transform.SetParent(tile.transform);
                mCurrentArrows.Remove(arrowList.ArrowList[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Keeps LeftSplineList.Count - sectorCount nodes, from the front when removeAtEnd is true and
    /// from the back otherwise, copying the right list at the same indices. Example: 10 nodes and
    /// sectorCount 3 keep nodes 3 to 9, or 0 to 6 with removeAtEnd. If nothing would remain, the
    /// lists are left unchanged.
    /// </summary>
    private void RemovePathnodes(int sectorCount, bool removeAtEnd = false)
    {
        int newLength = Sectormap.instance.LeftSplineList.Count - sectorCount;

        if (newLength <= 0)
            return;

        Vector3[] left = new Vector3[newLength];
        Vector3[] right = new Vector3[newLength];


        int i = newLength - 1;

        if (removeAtEnd == true)
        {
            for (int j = 0; j <= newLength - 1; j++)
            {
                left[j] = Sectormap.instance.LeftSplineList[j];
                right[j] = Sectormap.instance.RightSplineList[j];
            }
        }
        else
        {
            for (int j = Sectormap.instance.LeftSplineList.Count - 1; j >= sectorCount; j--)
            {
                left[i] = Sectormap.instance.LeftSplineList[j];
                right[i] = Sectormap.instance.RightSplineList[j];
                i--;
            }
        }
        

        Sectormap.instance.LeftSplineList = new List<Vector3>(left);
        Sectormap.instance.RightSplineList = new List<Vector3>(right);
        Sectormap.instance.RecalculateTotalMapLength();
        Sectormap.instance.RenewSectorCache();
    }

    /// <summary>
    /// Needs a non-empty mCurrentChunk; returns the first SnapPoint child of its last tile whose
    /// sectormap y is at least -2, or null when there is none.
    /// </summary>
    protected Transform GetPrevousTileAnchor()
    {
        GameObject prevTile = mCurrentChunk[mCurrentChunk.Count - 1];
        float furthestDistance = -2;
        Transform anchor = null;
        for (int i = 0; i < prevTile.transform.childCount; i++)
        {
            Transform child = prevTile.transform.GetChild(i);

            if (child.gameObject.CompareTag("SnapPoint"))
            {
                Vector2 sectorMapPos = Sectormap.instance.WorldToSectormap(child.position);
                if (sectorMapPos.y >= furthestDistance)
                {
                    furthestDistance = sectorMapPos.y;
                    anchor = child;
                    break;
                }
            }
        }

        return anchor;
    }

    /// <summary>
    /// Returns the first direct child tagged SnapPointBegin, or null, in which case AppendTile
    /// applies no offset or turn.
    /// </summary>
    protected Transform GetBeginningTileAnchor(GameObject tile)
    {
        for (int i = 0; i < tile.transform.childCount; i++)
        {
            Transform child = tile.transform.GetChild(i);

            if (child.gameObject.CompareTag("SnapPointBegin"))
            {
                return child;
            }
        }

        return null;
    }

    /// <summary>
    /// Keeps calling AppendArrow until the y it reports falls below 0 or reaches 1.
    /// </summary>
    protected void GenerateCameraArrows()
    {
        Vector2 arrowResult = Vector2.zero;
        while (arrowResult.y >= 0)
        {
            AppendArrow(out arrowResult);
            if (arrowResult.y < 0 || arrowResult.y >= 1)
                break;

        }
    }

    /// <summary>
    /// The newest transfer arrows move to the current list only when the previous list holds more
    /// than transfer; everything left is destroyed. Example: 12 previous arrows keep 8 and destroy
    /// 4; with 8 or fewer, all are destroyed.
    /// </summary>
    private void ClearGeneratedArrows(int transfer = 8)
    {


        if (transfer > 0 && mPreviousArrows.Count - transfer > 0)
        {
            mCurrentArrows.InsertRange(0, mPreviousArrows.GetRange(mPreviousArrows.Count - transfer, transfer));
            mPreviousArrows.RemoveRange(mPreviousArrows.Count - transfer, transfer);
        }

        for (int i = 0; i < mPreviousArrows.Count; i++)
        {
            Destroy(mPreviousArrows[i].gameObject);
        }

        mPreviousArrows.Clear();
    }

    private void ClearTileArrows()
    {
        for (int i = 0; i < mPreviousChunk.Count; i++)
        {

            CleanUpTileArrows(mPreviousChunk[i]);

        }
    }

    /// <summary>
    /// Walks backwards so RemoveAt skips no entry; arrows whose sectormap x is negative are
    /// destroyed.
    /// </summary>
    private void RemoveExceedingArrows()
    {
        for (int i = mCurrentArrows.Count - 1; i >= 0; i--)
        {
            if (Sectormap.instance.WorldToSectormap(mCurrentArrows[i].transform.position).x < 0)
            {
                Destroy(mCurrentArrows[i]);
                mCurrentArrows.RemoveAt(i);
            }
        }
    }

    private void AppendExistingArrow(GameObject arrow)
    {
        arrow.transform.SetParent(mCamArrManager.transform);
        mCurrentArrows.Add(arrow);
    }

    public void SwitchToNextFactory()
    {        
        StartCoroutine(SwitchToNextFactoryAtEndOfFrame());
    }

    /// <summary>
    /// After waiting for end of frame the handover runs in order: the anchor is read while this
    /// factory still holds the singleton, the singleton moves to NextFactory, the lists are shared,
    /// and NextFactory generates a chunk beginning with its own start tile.
    /// </summary>
    IEnumerator SwitchToNextFactoryAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();

        // deactivate trigger of former gate
        foreach (GameObject lastGate in mLastGateTiles)
        {
            if (lastGate != null)
            {
                GateTile gate = lastGate.GetComponent<GateTile>();
                if (gate != null)
                {
                    gate.DeactivateTriggers();
                }
            }
        }

        // in case no gate was triggered  - safety :)
        if (sInGate)
        { 
            sInGate = false;
            ClearPreviousChunk(1);
        }

        Transform anchor = GetPrevousTileAnchor();

        ReplaceInstance(NextFactory);
        NextFactory.StartPos = anchor.position;
        NextFactory.TransferChunks(mCurrentChunk, mPreviousChunk, mCurrentArrows, mPreviousArrows);
        NextFactory.gameObject.SetActive(true);
        base.gameObject.SetActive(false);


        // Runs after the lists were shared, so tiles removed here are also gone from NextFactory's
        // current chunk before it anchors its first tile.
        if (ShortenChunkOnSwitch)
            ShortenCurrentChunk();

        NextFactory.GenerateChunk(true);
    }

    /// <summary>
    /// Removes more tiles the further back the players' average position is: below 0.25 three,
    /// below 0.5 two, below 0.75 one, otherwise none. Example: 0.4 removes two. Returns whether
    /// anything was removed.
    /// </summary>
    private bool ShortenCurrentChunk()
    {
        float averagePos = PlayerInformation.AveragePlayerFrontBack;
        if (averagePos < 0.75f)
        {
            if (averagePos < 0.5f)
            {
                if (averagePos < 0.25f)
                    RemoveTilesAtEnd(3);
                else
                    RemoveTilesAtEnd(2);
            }
            else
            {
                RemoveTilesAtEnd(1);
            }
            if (AutomaticCamArrowGeneration)
            {
                RemoveExceedingArrows();
            }

            return true;
        }
        return false;
    }

    public override string GetName()
    {
        return "TrackFactory";
    }
}
