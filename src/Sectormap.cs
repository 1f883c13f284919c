/*
 * Models a track as two parallel point lists, left edge and right edge, where points i and i+1 of
 * both lists bound quadrilateral sector i. It converts between world positions and a normalized
 * track coordinate whose x runs 0 to 1 across the track and whose y runs 0 to 1 along it. Sectors,
 * their prefix lengths, the total length and the meter-to-path factor are cached and built lazily
 * on first access. World-to-track lookups search outward from a remembered sector index;
 * track-to-world lookups walk the sector lengths. Screen-relative helpers express track positions
 * as multiples of a fixed 50 meter window around a player reference position.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Sectormap : MonoBehaviour
{
    /// <summary>
    /// Meters of track spanned by one screen-relative unit; MeterToPathUnitFactor turns it into
    /// track y units, e.g. a 1000 m track gives 50 * 0.001 = 0.05.
    /// </summary>
    private const float SCREENLENGTH_METER = 50.0f;

    /// <summary>
    /// Set by Awake to the most recently awakened map and cleared in OnDestroy only by that same
    /// object.
    /// </summary>
    public static Sectormap instance = null;

    /// <summary>
    /// Indexed in parallel with RightSplineList, so both lists need the same length; N points give
    /// N - 1 sectors.
    /// </summary>
    [SerializeField]
    public List<Vector3> LeftSplineList;

    [SerializeField]
    public List<Vector3> RightSplineList;

    /// <summary>
    /// Lazy sector cache: RenewSectorCache gives it one null slot per left point, one more than the
    /// sector count, and UpdateSector fills a slot when it is first needed.
    /// </summary>
    [SerializeField]
    private List<Sector> mSectorList;

    /// <summary>
    /// Prefix sums of sector lengths in world units: entry i is the summed length of sectors 0 to i
    /// - 1.
    /// </summary>
    [SerializeField]
    private float[] lengthTillSector;

    /// <summary>
    /// A negative value means not computed yet and makes the getters recompute it.
    /// </summary>
    [SerializeField]
    private float mTotalMapLength = -1;
    [SerializeField]
    private float mMeterToPathUnitFactor = -1;

    public int SectorCount
    {
        get
        {
            // An empty point list yields -1 here.
            return LeftSplineList.Count - 1;
        }
    }

    void Awake()
    {
        // Overwrites any previously registered map.
        instance = this;
    }

    private void OnDestroy()
    {
        // The identity check keeps a replaced older map from clearing the reference to the newer
        // one when it is destroyed.
        if (instance == this)
        {
            instance = null;
        }
    }

    public float TotalMapLength
    {
        get
        {
            // Computed once; later edits to the point lists are not seen until
            // RecalculateTotalMapLength runs.
            if (mTotalMapLength < 0)
            {
                RecalculateTotalMapLength();
            }
            return mTotalMapLength;
        }
    }

    /// <summary>
    /// Kept as a float so repeated hits move it gradually; it is truncated to an int when a search
    /// starts.
    /// </summary>
    private float currentStartSearchSector = 0;
    /// <summary>
    /// Fraction of the gap to a found sector that the search start moves, e.g. start 10 and hit 20
    /// give 10.1, which still truncates to 10.
    /// </summary>
    private float adaptToFoundSectorFactor = 0.01f;

    public delegate void SectormapChangeEvent();
    /// <summary>
    /// Invoked at the end of RecalculateTotalMapLength, after the length and factor are updated.
    /// </summary>
    public SectormapChangeEvent OnSectormapChange;

    /// <summary>
    /// Sums the lengths of all sectors, building missing ones through GetSector. It then sets the
    /// meter factor from the new total and restarts the sector search at 0. With no sectors the sum
    /// stays 0 and the float division gives positive infinity.
    /// </summary>
    public void RecalculateTotalMapLength()
    {
        mTotalMapLength = 0;
        for (int i = 0; i < LeftSplineList.Count - 1; i++)
        {
            mTotalMapLength += GetSector(i).sectorLength;
        }
        // TotalMapLength is read only after mTotalMapLength was set non-negative, so this does not
        // recurse into this method.
        mMeterToPathUnitFactor = 1 / TotalMapLength;
        currentStartSearchSector = 0;
        
        if(OnSectormapChange != null)
        {
            OnSectormapChange();
        }
    }

    public float getWorldCoordinateDistanceBetweenPoints(Vector3 p1, Vector3 p2)
    {
        // Positions outside every sector map to y = -1, which the float overload treats as a
        // distance of 0.
        return getWorldCoordinateDistanceBetweenPoints(WorldToSectormap(p1).y, WorldToSectormap(p2).y);
    }

    /// <summary>
    /// Walks the midline (x = 0.5) from y1 to y2 and sums the horizontal lengths of the sampled
    /// pieces. It returns 0 unless y1 &lt; y2 and both are non-negative, so the argument order
    /// matters.
    /// </summary>
    public float getWorldCoordinateDistanceBetweenPoints(float y1, float y2)
    {
        float sectormapY1 = y1;
        float sectormapY2 = y2;

        float dist = 0;

        if (sectormapY1 < sectormapY2 && sectormapY1 >= 0 && sectormapY2 >= 0)
        {
            // About 250 samples per full track length, e.g. a y span of 0.2 gives 50 steps. A span
            // under 1/250 gives no steps and a distance of 0. The loop runs through i == steps, so
            // the last slice up to y2 is added.
            int steps = (int)((sectormapY2 - sectormapY1) * 250);
            Vector2 checkPos = new Vector2(0.5f, sectormapY1);
            Vector3 lastWorldPos = SectormapToWorld(checkPos);
            for (int i = 1; i <= steps; i++)
            {
                checkPos = new Vector2(0.5f, sectormapY1 + (sectormapY2 - sectormapY1) * i / steps);
                Vector3 tempWorldPos = SectormapToWorld(checkPos);
                // Only x and z enter the length, so height changes along the track add nothing.
                dist += Mathf.Sqrt((lastWorldPos.x - tempWorldPos.x) * (lastWorldPos.x - tempWorldPos.x) + (lastWorldPos.z - tempWorldPos.z) * (lastWorldPos.z - tempWorldPos.z));

                lastWorldPos = tempWorldPos;
            }
        }

        return dist;
    }

    /// <summary>
    /// Translates every built sector and both point lists by the same offset. Lengths do not change
    /// under translation, so the cached total and prefix lengths stay valid, and sectors not yet
    /// built are later created from the shifted points.
    /// </summary>
    public void offsetAllSectors(Vector3 offset)
    {
        for (int i = 0; i < mSectorList.Count; i++)
        {
            if (mSectorList[i] != null)
            {
                mSectorList[i].OffsetCompleteSector(offset);
            }
        }

        for (int i = 0; i < RightSplineList.Count; i++)
        {
            RightSplineList[i] = RightSplineList[i] + offset;
        }

        for (int i = 0; i < LeftSplineList.Count; i++)
        {
            LeftSplineList[i] = LeftSplineList[i] + offset;
        }
    }

    public float MeterToPathUnitFactor
    {
        get
        {
            // Converts meters into track y units, e.g. a 500 m track gives 0.002, so 50 m span
            // 0.1.
            if (mMeterToPathUnitFactor < 0)
            {
                mMeterToPathUnitFactor = 1 / TotalMapLength;
            }
            return mMeterToPathUnitFactor;
        }
    }

    public float GetLengthTillSectorIndex(int lastSectorIndex)
    {
        // The array is rebuilt whenever it is missing or its size no longer matches the sector
        // cache.
        if (lengthTillSector == null || mSectorList == null || lengthTillSector.Length != mSectorList.Count)
        {
            UpdateLengthTillSectorArray();
        }

        // Valid indices run from 0 to the left point count minus 1; larger ones throw from the
        // array access.
        return lengthTillSector[lastSectorIndex];
    }

    /// <summary>
    /// Valid indices run from 0 to the left point count minus 2; any other index logs an error and
    /// returns null. The cache and the sector itself are built on demand.
    /// </summary>
    public Sector GetSector(int index)
    {
        if (index < 0)
        {
            Debug.LogError("Sectormap.GetSector: index is < 0");
            return null;
        }
        if (index > LeftSplineList.Count - 2)
        {
            Debug.LogError("Sectormap.GetSector: index " + index + "out of bound. Max " + (LeftSplineList.Count - 2));
            return null;
        }

        if (mSectorList == null || mSectorList.Count == 0)
        {
            RenewSectorCache();
        }
        if (mSectorList[index] == null)
        {
            UpdateSector(index);
        }

        return mSectorList[index];
    }

    public void UpdateLengthTillSectorArray()
    {
        if (mSectorList == null || mSectorList.Count == 0)
        {
            RenewSectorCache();
        }

        // The array has as many entries as the cache, which is one more than the sector count; the
        // last slot belongs to no sector and stays 0, e.g. lengths 3, 4, 5 give [0, 3, 7, 0].
        lengthTillSector = new float[mSectorList.Count];

        float totalLength = 0;
        for (int i = 0; i < mSectorList.Count - 1; i++)
        {
            lengthTillSector[i] = totalLength;
            totalLength += GetSector(i).sectorLength;
        }
    }

    /// <summary>
    /// Point index + 1 forms the front edge and point index the back edge, so index + 1 must exist
    /// in both lists.
    /// </summary>
    public void UpdateSector(int index)
    {
        // Only a null cache is renewed here; an existing cache that is too short is left as it is.
        if (mSectorList == null)
        {
            RenewSectorCache();
        }

        mSectorList[index] = new Sector(LeftSplineList[index + 1], RightSplineList[index + 1], LeftSplineList[index], RightSplineList[index]);
    }

    public void RenewSectorCache()
    {
        // Discards every built sector, so all sectors are rebuilt from the current points on next
        // access.
        mSectorList = new List<Sector>();
        for (int i = 0; i < LeftSplineList.Count; i++)
        {
            mSectorList.Add(null);
        }
    }

    /*
     * returns the plane of the sector at the given index
     */
    public Plane GetPlane(int index)
    {
        // Invalid indices log an error and return a default Plane.
        if (index < 0)
        {
            Debug.LogError("Sectormap.GetPlane: index is < 0");
            return new Plane();
        }
        if (index > LeftSplineList.Count - 2)
        {
            Debug.LogError("Sectormap.GetPlane: index " + index + "out of bound. Max " + (LeftSplineList.Count - 2));
            return new Plane();
        }

        // The plane passes through three corners only: back left, front left and front right, so
        // the back right corner need not lie on it.
        return new Plane(LeftSplineList[index], LeftSplineList[index + 1], RightSplineList[index + 1]);
    }

    /// <summary>
    /// Finds the sector holding track position frontBack, then blends its height with the next
    /// sector's height by a factor that CarrotHelper computes from the sector's start and end
    /// lengths and the position in meters. Positions that match no sector return 0.
    /// </summary>
    public float GetHeightAtFrontBackCoordinate(float frontBack)
    {
        float actFrontBack = frontBack * TotalMapLength;
        float tempLength = 0;
        Sector actSector = GetSectorAtPosition(new Vector3(0.5f, frontBack), out tempLength);

        if (actSector != null)
        {
            // IndexOf compares by reference and recovers the index, because GetSectorAtPosition
            // returns only the sector.
            int actSectorIndex = mSectorList.IndexOf(actSector);

            // Count - 2 is the last sector index, since the cache has one extra slot, so this
            // branch runs only when a following sector exists; the last sector returns its own
            // height.
            if (actSectorIndex < mSectorList.Count - 2)
            {

                Sector nextSector = GetSector(actSectorIndex + 1);

                float sectorStartLength = GetLengthTillSectorIndex(actSectorIndex);
                float sectorEndLenght = sectorStartLength + actSector.sectorLength;

                float heightFactor = CarrotHelper.faktorAusProzentualenAnteilen(sectorStartLength, sectorEndLenght, actFrontBack);

                return Mathf.Lerp(actSector.Height, nextSector.Height, heightFactor);
            }
            else
            {
                return actSector.Height;
            }
        }
        return 0f;
    }

    /**
     * converts a world pos into a coordinate system where:
     *  X shows the position across the track from the left (0) to the right (1).
     *  Y shows how far along the track from 0 to 1, together with the x Position, this coordinate can be converted back into world space, by using SectormapToWorld
    */
    public Vector2 WorldToSectormap(Vector3 inVector, bool getNearestPos = false)
    {
        Sector actSector = null;
        int actSectorIndex = -1;

        // Sets actSector to null and actSectorIndex to -1 when no sector contains the point.
        FindSectorToWorldPosOptimized(inVector, out actSector, out actSectorIndex);

        if (actSector != null)
        {
            Vector2 localSectorCoordinate = actSector.GetLocalSectorCoordinate(inVector);
            // Track y is the length before the sector plus the local fraction of this sector, over
            // the total, e.g. (200 + 0.5 * 20) / 1000 = 0.21.
            float sectormapY = (GetLengthTillSectorIndex(actSectorIndex) + localSectorCoordinate.y * actSector.sectorLength) / TotalMapLength;
            return new Vector2(localSectorCoordinate.x, sectormapY);
        }

        // The retry passes no flag, so there is at most one retry; if the projected point still
        // lies outside every sector the result is (-1, -1).
        if (getNearestPos)
        {
            Vector3 closestPos = TryToGetNearestPosOnNavmesh(inVector);
            return WorldToSectormap(closestPos);
        }
        else
        {
            // (-1, -1) marks a position outside every sector.
            return new Vector2(-1, -1);
        }
    }
    /*
     * looks through every sector to find the one, this position lies within
     */
    private bool FindSectorToWorldPosLinear(Vector3 inVector, out Sector sec, out int sectorIndex)
    {
        sec = null;
        sectorIndex = -1;

        // An empty list gives -1 and returns at once; a single point gives 0 and the loop below
        // never runs.
        int numSectors = LeftSplineList.Count - 1;

        if (numSectors < 0)
        {
            return false;
        }
        // The cache must have a slot at index numSectors, so it is renewed when it is shorter than
        // the left point list.
        if (mSectorList == null || mSectorList.Count <= numSectors)
        {
            RenewSectorCache();
        }

        // Scans from sector 0 upward and returns the first sector that contains the point.
        for (int i = 0; i < numSectors; i++)
        {
            Sector actSector = mSectorList[i];
            if (actSector == null)
            {
                UpdateSector(i);
                actSector = mSectorList[i];
            }

            if (actSector.isPointInSector(ref inVector))
            {
                sec = actSector;
                sectorIndex = i;
                return true;
            }
        }

        return false;
    }

    /*
     * starts searching at the latest found sector, and only iterates over other possible sectors, this position could lie in
     */
    private bool FindSectorToWorldPosOptimized(Vector3 inVector, out Sector sec, out int sectorIndex)
    {
        sec = null;
        sectorIndex = -1;

        int numSectors = LeftSplineList.Count - 1;

        if (numSectors < 0)
        {
            return false;
        }
        if (mSectorList == null || mSectorList.Count <= numSectors)
        {
            RenewSectorCache();
        }

        // Tests the remembered start sector first; when the point stays within it, the start does
        // not move.
        int currentTemptSectorIndex = (int)currentStartSearchSector;
        // GetSector logs an error and returns null when the start index is out of range, in which
        // case the outward search below still runs.
        Sector currentTemptSector = GetSector(currentTemptSectorIndex);

        if (currentTemptSector != null && currentTemptSector.isPointInSector(ref inVector))
        {
            sec = currentTemptSector;
            sectorIndex = currentTemptSectorIndex;
            return true;
        }

        // Searches outward alternately, start + 1 then start - 1, start + 2 then start - 2 and so
        // on, up to a distance of numSectors - 1, which reaches every sector from any start; at
        // each distance the forward side is checked first.
        for (int i = 1; sectorIndex == -1 && i < numSectors; i++)
        {
            if ((currentTemptSectorIndex + i) < numSectors)
            {
                Sector actSector = mSectorList[currentTemptSectorIndex + i];

                if (actSector == null)
                {
                    UpdateSector(currentTemptSectorIndex + i);
                    actSector = mSectorList[currentTemptSectorIndex + i];
                }

                if (actSector.isPointInSector(ref inVector))
                {
                    sec = actSector;
                    sectorIndex = currentTemptSectorIndex + i;
                    // Shifts the search start a small step toward the hit, e.g. from 0 to a hit at
                    // 50 gives 0.5, which still truncates to 0, so only repeated hits move it.
                    currentStartSearchSector += (sectorIndex - currentStartSearchSector) * adaptToFoundSectorFactor;
                    return true;
                }
            }
            if ((currentTemptSectorIndex - i) >= 0)
            {
                Sector actSector = mSectorList[currentTemptSectorIndex - i];

                if (actSector == null)
                {
                    UpdateSector(currentTemptSectorIndex - i);
                    actSector = mSectorList[currentTemptSectorIndex - i];
                }
                if (actSector.isPointInSector(ref inVector))
                {
                    sec = actSector;
                    sectorIndex = currentTemptSectorIndex - i;
                    currentStartSearchSector += (sectorIndex - currentStartSearchSector) * adaptToFoundSectorFactor;
                    return true;
                }
            }
        }
        return false;
    }

    //PRECONDITION: x is between 0 and 1, y Must lie inside the boundings of a sector!
    /*
     * converts a sectormap position (with the x axis between 0 and 1 and the y axis starting from 0 to 1, where 0 is the beginning of the track and 1 is the end)
     */
    public Vector3 SectormapToWorld(Vector2 inVector)
    {
        // Meters along the track; GetSectorAtPosition reports the meters before the found sector,
        // and the difference over the sector length gives the local fraction, e.g. y 0.21 on a
        // 1000 m track is 210 m, and a sector starting at 200 m with length 20 gives 0.5.
        float actTrackLength = inVector.y * TotalMapLength;

        float tempLength = 0;
        Sector actSector = GetSectorAtPosition(inVector, out tempLength);

        if (actSector != null)
        {
            float localFrontBack = (actTrackLength - tempLength) / actSector.sectorLength;

            Vector3 result = actSector.GetWorldPosFromLocalSectorCoordinate(localFrontBack, inVector.x);
            // Height is dropped, so the result lies on the x/z plane.
            return new Vector3(result.x, 0, result.z);
        }

        Debug.LogError("Could not convert SectormapToWorld inVector:" + inVector);
        return Vector3.zero;
    }

    /// <summary>
    /// Returns the normalized vector from the back-edge point to the front-edge point at the same
    /// across fraction, so it includes any height change; if no sector matches it returns the zero
    /// vector.
    /// </summary>
    public Vector3 TrackDirectionAtPosition(Vector2 position)
    {
        float tempLength = 0;
        Sector actSector = GetSectorAtPosition(position, out tempLength);

        if (actSector != null)
        {
            Vector3 RightSpot = Vector3.Lerp(actSector.FrontLeft, actSector.FrontRight, position.x);
            Vector3 BackSpot = Vector3.Lerp(actSector.BackLeft, actSector.BackRight, position.x);
            // RightSpot holds the front-edge point despite its name.
            Vector3 TrackDirection = RightSpot - BackSpot;
            TrackDirection.Normalize();

            return TrackDirection;
        }

        return Vector3.zero;
    }

    public Vector3 TrackDirectionAtPosition(Vector3 position)
    {
        // An off-track position becomes (-1, -1), which selects sector 0, and the clamped Lerp
        // then uses its left edge.
        return TrackDirectionAtPosition(WorldToSectormap(position));
    }

    //PRECONDITION: position.Y must belong to a sector on the track! xValue between 0 and 1
    private Sector GetSectorAtPosition(Vector2 position, out float tempLength)
    {
        // Walks the sectors and adds up their lengths; the first sector whose end reaches the
        // position wins, and tempLength receives the length before it. A y at or below 0 selects
        // sector 0, a position exactly on a boundary goes to the earlier sector, a y past the end
        // returns null, and x is not read.
        int numSectors = LeftSplineList.Count - 1;
        if (mSectorList == null || mSectorList.Count <= numSectors)
        {
            RenewSectorCache();
        }
        tempLength = 0;
        float actTrackLength = (position.y) * (TotalMapLength);

        for (int i = 0; i < numSectors; i++)
        {
            Sector actSector = mSectorList[i];

            if (actSector == null)
            {
                UpdateSector(i);
                actSector = mSectorList[i];
            }

            float currentSectorLength = actSector.sectorLength;

            //if actSector covers the actual length of the trackLength we know, we have found the sector
            if (tempLength + currentSectorLength >= actTrackLength)
            {
                return actSector;
            }
            else
            {
                tempLength += currentSectorLength;
            }
        }
        return null;
    }

    /// <summary>
    /// Expresses the offset from the player in 50 m screen units, e.g. on a 1000 m track absolute
    /// 0.3 and player 0.25 give 0.05 / 0.05 = 1. A negative absolute value, such as the -1
    /// off-track marker, returns 0.
    /// </summary>
    public float GetScreenRelativeFrontBack(float absoluteFrontBack, float playerFrontBack)
    {
        if (absoluteFrontBack < 0f)
        {
            return 0f;
        }

        return (absoluteFrontBack - playerFrontBack) / (SCREENLENGTH_METER * MeterToPathUnitFactor);
    }

    public float GetScreenRelativeFrontBack(float absoluteFrontBack)
    {
        if (absoluteFrontBack < 0f)
        {
            return 0f;
        }
        // Same conversion, measured from PlayerInformation.AveragePlayerFrontBack.
        return (absoluteFrontBack - PlayerInformation.AveragePlayerFrontBack) / (SCREENLENGTH_METER * MeterToPathUnitFactor);
    }

    public float GetScreenRelativeFrontBackProgress(float absoluteFrontBack)
    {
        if (absoluteFrontBack < 0f)
        {
            return 0f;
        }
        // Same conversion, measured from PlayerInformation.HighestProgress.
        return (absoluteFrontBack - PlayerInformation.HighestProgress) / (SCREENLENGTH_METER * MeterToPathUnitFactor);
    }

    public float GetAbsoluteFrontBack(float screenRelativeFrontBack, float playerFrontBack)
    {
        // Inverse of the screen-relative conversion, e.g. 1 gives the player position plus 0.05 on
        // a 1000 m track; there is no guard for negative input.
        return playerFrontBack + screenRelativeFrontBack * (SCREENLENGTH_METER * MeterToPathUnitFactor);
    }

    public float GetAbsoluteFrontBack(float screenRelativeFrontBack)
    {
        return PlayerInformation.AveragePlayerFrontBack + screenRelativeFrontBack * (SCREENLENGTH_METER * MeterToPathUnitFactor);
    }

    public float GetAbsoluteFrontBackProgress(float screenRelativeFrontBack)
    {
        return PlayerInformation.HighestProgress + screenRelativeFrontBack * (SCREENLENGTH_METER * MeterToPathUnitFactor);
    }

    /// <summary>
    /// Projects both positions onto the midline at their own track y and returns the straight-line
    /// distance between those points, not the length along the curve; positions off the track are
    /// first moved onto it.
    /// </summary>
    public float GetMiddleTrackDistance(Vector3 pos1, Vector3 pos2)
    {
        Vector2 pos2D1 = WorldToSectormap(pos1, true);
        Vector2 pos2D2 = WorldToSectormap(pos2, true);

        Vector3 pos1Middle = SectormapToWorld(new Vector2(0.5f, pos2D1.y));
        Vector3 pos2Middle = SectormapToWorld(new Vector2(0.5f, pos2D2.y));

        return Vector3.Distance(pos1Middle, pos2Middle);

    }

    /// <summary>
    /// Estimates the nearest track point to an off-track position on the x/z plane. It finds a
    /// close left-edge point by a coarse sample, then a three-point narrowing search, then a short
    /// local walk. It then projects the position onto the left and right edge segments next to that
    /// point and returns the nearest projection, nudged slightly toward the other edge.
    /// </summary>
    public Vector3 TryToGetNearestPosOnNavmesh(Vector3 position)
    {
        // Highest left index the search uses, leaving index1 + 1 in range; fewer than 7 points log
        // an error and return the zero vector.
        int _numGates = LeftSplineList.Count - 2;

        if(_numGates < 5)
        {
            Debug.LogError("Not enough splines to calc nearest pos on Navmesh");
            return Vector3.zero;
        }

        // Three candidate left-point indices, starting as 1, the best coarse sample and the last
        // gate, with their squared x/z distances.
        float[] distances = new float[3];
        int[] indizes = new int[3];
        indizes[0] = 1;
        int indxOfFarestDistFromBehindToCheck = -1;
        float shortestDistance = float.MaxValue;
        // The coarse pass checks every 20th point from 1 and keeps the one with the smallest
        // squared distance.
        for (int i = 1; i < _numGates; i += 20)
        {
            float temp_x = position.x - LeftSplineList[i].x;
            float temp_z = position.z - LeftSplineList[i].z;
            float temp = temp_x * temp_x + temp_z * temp_z;

            if(temp < shortestDistance)
            {
                shortestDistance = temp;
                indxOfFarestDistFromBehindToCheck = i;
            }
        }
        
        // The middle index is used only if no sample was accepted above.
        if(indxOfFarestDistFromBehindToCheck == -1)
        {
            indizes[1] = _numGates / 2;
        }
        else
        {
            indizes[1] = indxOfFarestDistFromBehindToCheck;
        }
        
        indizes[2] = _numGates;

        // Starts above 2 so the narrowing loop runs at least once.
        int sectorsToTest = _numGates;
        float tempDistance = float.MaxValue;
        float tempDistance2 = float.MaxValue;
        int tempIndex = -1;
        int tempIndex2 = -1;
        int tempIndex3 = -1;
        int lastCenterIndex = indizes[1];
        // Ranks the three candidates: tempIndex ends as the slot of the closest one, tempIndex2
        // the second closest and tempIndex3 the farthest.
        for (int i =0; i < 3; i++)
        {
            float tempDeltaX = position.x - LeftSplineList[indizes[i]].x;
            float tempDeltaZ = position.z - LeftSplineList[indizes[i]].z;
            distances[i] = tempDeltaX * tempDeltaX + tempDeltaZ * tempDeltaZ;

            if (distances[i] < tempDistance)
            {
                if(tempIndex > -1)
                {
                    if(tempIndex2 > -1)
                    {
                        tempIndex3 = tempIndex2;
                    }

                    tempDistance2 = distances[tempIndex];
                    tempIndex2 = tempIndex;
                }
                
                tempDistance = distances[i];
                tempIndex = i;
            }
            else if (distances[i] < tempDistance2)
            {
                if (tempIndex2 > -1)
                {
                    tempIndex3 = tempIndex2;
                }

                tempDistance2 = distances[i];
                tempIndex2 = i;
            }
            else
            {
                tempIndex3 = i;
            }
        }      

        // If the farthest slot holds the previous center, it swaps with the second slot, so the
        // center is kept and the other slot is overwritten by the next probe.
        if (indizes[tempIndex3] == lastCenterIndex)
        {
            int _temp_moreToMid = tempIndex3;
            tempIndex3 = tempIndex2;
            tempIndex2 = _temp_moreToMid;
        }
        
        int passes = 0;
        // Each pass probes halfway between the second-closest and closest indices, writes the
        // probe into the farthest slot and ranks again, e.g. closest 41 and second 1 give a span
        // of 40 and a probe at 21. It ends when the span falls to 2 or less or after 100 passes.
        while ((sectorsToTest > 2) && passes < 100)
        {
            passes++;
            sectorsToTest = indizes[tempIndex] - indizes[tempIndex2];
            // A negative span means the closest lies before the second; integer division truncates
            // toward zero, so the probe still falls between the two.
            indizes[tempIndex3] = indizes[tempIndex2] + sectorsToTest / 2;
            float temp_x1 = position.x - LeftSplineList[indizes[tempIndex3]].x;
            float temp_z1 = position.z - LeftSplineList[indizes[tempIndex3]].z;
            distances[tempIndex3] = temp_x1 * temp_x1 + temp_z1 * temp_z1;

            tempDistance = float.MaxValue;
            tempDistance2 = float.MaxValue;
            tempIndex = -1;
            tempIndex2 = -1;
            lastCenterIndex = indizes[tempIndex3];
            for (int i = 0; i < 3; i++)
            {
                if (distances[i] < tempDistance)
                {
                    if (tempIndex > -1)
                    {
                        if (tempIndex2 > -1)
                        {
                            tempIndex3 = tempIndex2;
                        }

                        tempDistance2 = distances[tempIndex];
                        tempIndex2 = tempIndex;
                    }

                    tempDistance = distances[i];
                    tempIndex = i;
                }
                else if (distances[i] < tempDistance2)
                {
                    if (tempIndex2 > -1)
                    {
                        tempIndex3 = tempIndex2;
                    }

                    tempDistance2 = distances[i];
                    tempIndex2 = i;
                }
                else
                {
                    tempIndex3 = i;
                }

            }

            if (indizes[tempIndex3] == lastCenterIndex)
            {
                int _temp_moreToMid = tempIndex3;
                tempIndex3 = tempIndex2;
                tempIndex2 = _temp_moreToMid;
            }

            if(sectorsToTest < 0)
            {
                sectorsToTest *= -1;
            }
        }

        int index1 = indizes[tempIndex];
        int index2 = indizes[tempIndex2];

        float distance1 = distances[tempIndex];
        // The local walk covers up to 30 points ahead, capped at the last gate, and up to 30
        // behind, kept above index 1.
        int aheadOfIndex = Mathf.Min(index1 + 30, _numGates);
        int behindOfIndex = Mathf.Max(index1 - 30, 1);
        int newIndex = -1;
        int tries2 = 0;

        // Each walk keeps any point closer than the best so far and stops on its sixth point that
        // does not improve; these misses are counted over the whole walk, not in a row. The
        // backward walk compares against a distance the forward walk may already have lowered.
        for (int i = index1 + 1; i < aheadOfIndex; i++)
        {
            float temp_x = position.x - LeftSplineList[i].x;
            float temp_z = position.z - LeftSplineList[i].z;
            float temp = temp_x * temp_x + temp_z * temp_z;

            if(temp < distance1)
            {
                newIndex = i;
                distance1 = temp;
            }
            else
            {
                tries2++;
                if(tries2 > 5)
                {
                    break;
                }
            }
        }

        tries2 = 0;
        for (int i = index1 - 1; i > behindOfIndex; i--)
        {
            float temp_x = position.x - LeftSplineList[i].x;
            float temp_z = position.z - LeftSplineList[i].z;
            float temp = temp_x * temp_x + temp_z * temp_z;

            if (temp < distance1)
            {
                newIndex = i;
                distance1 = temp;
            }
            else
            {
                tries2++;
                if (tries2 > 5)
                {
                    break;
                }
            }
        }

        // index1 becomes the refined best point when either walk found one.
        if(newIndex != -1)
        {
            index2 += (newIndex - index1);
            index1 = newIndex;
        }
        

        Vector2 posAsVector2 = new Vector2(position.x, position.z);

        //get shortest distance, from old indizes, left track and right track
        Vector2 pointOnTrackMiddle;
        Vector2 lVector = new Vector2(LeftSplineList[index1].x, LeftSplineList[index1].z);
        Vector2 lVector2 = new Vector2(LeftSplineList[index1 + 1].x, LeftSplineList[index1 + 1].z);
        // The left segment from index1 to index1 + 1 gives the first answer; later segments
        // replace it only when CarrotHelper reports a shorter distance.
        float tempDist = CarrotHelper.DistanceOfPointToLineSegment(posAsVector2, lVector, lVector2, out pointOnTrackMiddle);
        distance1 = tempDist;

        Vector3 closestPos = new Vector3(pointOnTrackMiddle.x, 0, pointOnTrackMiddle.y);
        Vector3 toMiddleVector = (RightSplineList[index1] - LeftSplineList[index1]);
        // The nudge is 0.2 units along the left-to-right direction at index1: added for left-edge
        // hits and subtracted for right-edge hits, so both move toward the inside. The vector is
        // normalized in 3D, so it can carry a y component.
        Vector3 trackMiddleVector = toMiddleVector.normalized * 0.2f;
        closestPos += trackMiddleVector;

        Vector2 pointOnTrackSide;
        Vector2 rVector = new Vector2(RightSplineList[index1].x, RightSplineList[index1].z);
        Vector2 rVector2 = new Vector2(RightSplineList[index1 + 1].x, RightSplineList[index1 + 1].z);
        float tempDist2 = CarrotHelper.DistanceOfPointToLineSegment(posAsVector2, rVector, rVector2, out pointOnTrackSide);


        if (tempDist2 < distance1)
        {
            closestPos = new Vector3(pointOnTrackSide.x, 0, pointOnTrackSide.y);
            closestPos -= trackMiddleVector;
            distance1 = tempDist2;
        }

        // The search above never lets index1 drop below 1, so index1 - 1 is a valid index for the
        // segment ending at index1.
        lVector = new Vector2(LeftSplineList[index1 - 1].x, LeftSplineList[index1 - 1].z);
        lVector2 = new Vector2(LeftSplineList[index1].x, LeftSplineList[index1].z);
        tempDist = CarrotHelper.DistanceOfPointToLineSegment(posAsVector2, lVector, lVector2, out pointOnTrackMiddle);
        if (tempDist < distance1)
        {
            closestPos = new Vector3(pointOnTrackMiddle.x, 0, pointOnTrackMiddle.y);
            closestPos += trackMiddleVector;
            distance1 = tempDist;
        }

        rVector = new Vector2(RightSplineList[index1 - 1].x, RightSplineList[index1 - 1].z);
        rVector2 = new Vector2(RightSplineList[index1].x, RightSplineList[index1].z);
        tempDist2 = CarrotHelper.DistanceOfPointToLineSegment(posAsVector2, rVector, rVector2, out pointOnTrackSide);
        if (tempDist2 < distance1)
        {
            closestPos = new Vector3(pointOnTrackSide.x, 0, pointOnTrackSide.y);
            closestPos -= trackMiddleVector;
            distance1 = tempDist2;
        }

        // The segment from index1 - 2 to index1 - 1 is tested only when both indices exist.
        if (index1 - 2 > -1)
        {
            lVector = new Vector2(LeftSplineList[index1 - 2].x, LeftSplineList[index1 - 2].z);
            lVector2 = new Vector2(LeftSplineList[index1 - 1].x, LeftSplineList[index1 - 1].z);
            tempDist = CarrotHelper.DistanceOfPointToLineSegment(posAsVector2, lVector, lVector2, out pointOnTrackMiddle);
            if (tempDist < distance1)
            {
                closestPos = new Vector3(pointOnTrackMiddle.x, 0, pointOnTrackMiddle.y);
                closestPos += trackMiddleVector;
                distance1 = tempDist;
            }

            rVector = new Vector2(RightSplineList[index1 - 2].x, RightSplineList[index1 - 2].z);
            rVector2 = new Vector2(RightSplineList[index1 - 1].x, RightSplineList[index1 - 1].z);
            tempDist2 = CarrotHelper.DistanceOfPointToLineSegment(posAsVector2, rVector, rVector2, out pointOnTrackSide);
            if (tempDist2 < distance1)
            {
                closestPos = new Vector3(pointOnTrackSide.x, 0, pointOnTrackSide.y);
                closestPos -= trackMiddleVector;
                distance1 = tempDist2;
            }
        }
        
       return closestPos;
    }

    /// <summary>
    /// One quadrilateral of track: front corners come from the higher point index, back corners
    /// from the lower.
    /// </summary>
    public class Sector
    {
        public Vector3 FrontLeft;
        public Vector3 FrontRight;
        public Vector3 BackLeft;
        public Vector3 BackRight;
        public Vector3 RearMidPoint;
        public Vector3 FrontMidPoint;
        public float sectorLength;
        public float Height;

        /// <summary>
        /// The length is the 3D distance between the back and front edge midpoints, so slope adds
        /// to it; Height averages the back corners, e.g. y 2 and 4 give 3.
        /// </summary>
        public Sector(Vector3 FL, Vector3 FR, Vector3 BL, Vector3 BR)
        {
            FrontLeft = FL;
            FrontRight = FR;
            BackLeft = BL;
            BackRight = BR;
            RearMidPoint = Vector3.Lerp(BL, BR, 0.5f);
            FrontMidPoint = Vector3.Lerp(FL, FR, 0.5f);
            sectorLength = (RearMidPoint - FrontMidPoint).magnitude;
            Height = (BL.y + BR.y) * 0.5f;
        }

        /// <summary>
        /// Moves all corners and midpoints together; sectorLength stays valid under translation and
        /// is not recomputed, and Height is not changed.
        /// </summary>
        public void OffsetCompleteSector(Vector3 offset)
        {
            FrontLeft += offset;
            FrontRight += offset;
            BackLeft += offset;
            BackRight += offset;
            RearMidPoint += offset;
            FrontMidPoint += offset;
        }

        /*
         * checks on the x/z plane whether the point lies on the inner side of all four sector edges
         */
        public bool isPointInSector(ref Vector3 point)
        {
            // Each test is the x/z cross product of an edge vector with the point taken relative
            // to that edge's end corner; a negative value puts the point outside. The edges run
            // front left, front right, back right, back left, so the test depends on that corner
            // order. A result of 0 counts as inside, so a point on a shared edge matches both
            // neighboring sectors and a search returns whichever it checks first.
            if ((FrontLeft.x - FrontRight.x) * (point.z - FrontRight.z) - (FrontLeft.z - FrontRight.z) * (point.x - FrontRight.x) < 0f)
            {
                return false;
            }
            if ((FrontRight.x - BackRight.x) * (point.z - BackRight.z) - (FrontRight.z - BackRight.z) * (point.x - BackRight.x) < 0f)
            {
                return false;
            }
            if ((BackRight.x - BackLeft.x) * (point.z - BackLeft.z) - (BackRight.z - BackLeft.z) * (point.x - BackLeft.x) < 0f)
            {
                return false;
            }
            if ((BackLeft.x - FrontLeft.x) * (point.z - FrontLeft.z) - (BackLeft.z - FrontLeft.z) * (point.x - FrontLeft.x) < 0f)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// x/z cross product of the two vectors; the y components are ignored.
        /// </summary>
        private float cross2D_x_z(Vector3 rhs, Vector3 lhs)
        {
            return rhs.x * lhs.z - lhs.x * rhs.z;
        }

        /*
         * returns the position inside the sector, x from left (0) to right (1), y from back (0) to front (1)
         */
        public Vector2 GetLocalSectorCoordinate(Vector3 worldPoint)
        {
            float leftRight = -1f;
            float frontBack = -1f;

            // Inverse bilinear interpolation: left, mixed and right cross terms are the Bernstein
            // coefficients of a quadratic in the across fraction u, whose root places the point on
            // the back-to-front line at u.
            float crossLeft = cross2D_x_z(BackLeft - worldPoint, BackLeft - FrontLeft);
            float crossMixed = (cross2D_x_z(BackLeft - worldPoint, BackRight - FrontRight) + cross2D_x_z(BackRight - worldPoint, BackLeft - FrontLeft)) * 0.5f;
            float crossRight = cross2D_x_z(BackRight - worldPoint, BackRight - FrontRight);

            // Below 0.5 in magnitude the quadratic coefficient is treated as zero and the linear
            // root is used, e.g. an axis-aligned 10 by 10 square with the point at (3, 4) gives
            // 30, -20 and -70, a coefficient of 0, and u = 30 / 100 = 0.3.
            if (Mathf.Abs(crossLeft - 2f * crossMixed + crossRight) < 0.5f)
            {
                leftRight = crossLeft / (crossLeft - crossRight);
            }
            else
            {
                float root = Mathf.Sqrt(crossMixed * crossMixed - crossLeft * crossRight);
                leftRight = (crossLeft - crossMixed + root) / (crossLeft - 2f * crossMixed + crossRight);
                // Falls back to the other root when the first lands outside 0 to 1.
                if (leftRight < 0f || leftRight > 1f)
                {
                    leftRight = (crossLeft - crossMixed - root) / (crossLeft - 2f * crossMixed + crossRight);
                }
            }

            float sideDeltaZ = (1f - leftRight) * (BackLeft.z - FrontLeft.z) + leftRight * (BackRight.z - FrontRight.z);
            float sideDeltaX = (1f - leftRight) * (BackLeft.x - FrontLeft.x) + leftRight * (BackRight.x - FrontRight.x);

            // Divides by whichever side component is larger in magnitude, avoiding a near-zero
            // divisor; the ratio (back - point) / (back - front) is 0 at the back edge and 1 at
            // the front, e.g. back z 0, front z 10 and point z 4 give 0.4.
            if (Mathf.Abs(sideDeltaZ) > Mathf.Abs(sideDeltaX))
            {
                frontBack = ((1f - leftRight) * (BackLeft.z - worldPoint.z) + leftRight * (BackRight.z - worldPoint.z)) / sideDeltaZ;
            }
            else
            {
                frontBack = ((1f - leftRight) * (BackLeft.x - worldPoint.x) + leftRight * (BackRight.x - worldPoint.x)) / sideDeltaX;
            }

            return new Vector2(leftRight, frontBack);
        }

        /// <summary>
        /// Interpolates across the front and back edges first, then between them; Vector3.Lerp
        /// clamps its factor to 0 to 1, so out-of-range inputs land on the sector's edges.
        /// </summary>
        public Vector3 GetWorldPosFromLocalSectorCoordinate(float localFrontBack, float leftRight)
        {
            Vector3 frontSpot = Vector3.Lerp(FrontLeft, FrontRight, leftRight);
            Vector3 backSpot = Vector3.Lerp(BackLeft, BackRight, leftRight);
            return Vector3.Lerp(backSpot, frontSpot, localFrontBack);
        }
    }
}
