/*
 * Culls mesh renderers along the map's front/back axis. CollectCullingObjects splits the map
 * length into fixed-size buckets and records, for each scene MeshRenderer it accepts, the buckets
 * its footprint covers, storing both in serialized arrays. At runtime Start switches the collected
 * renderers off. Update then keeps a window of buckets around the averaged player position
 * visible, showing or hiding only the buckets that enter or leave it. Objects that span several
 * buckets are reference-counted, so they stay on while any of their buckets is visible.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.EventSystems;

public class SectormapCullingSystem : MonoBehaviour
{
    /// <summary>
    /// Stored bucket indices depend on this size, so CollectCullingObjects must run again after
    /// changing it.
    /// </summary>
    private const int MetersPerBucket = 10;

    [SerializeField]
    private CullObject[] AllCullObjects;

    [SerializeField]
    private Bucket[] SectorCullingBuckets;

    /// <summary>
    /// The visible window reaches this far behind the player and EndBufferMeters ahead.
    /// </summary>
    public float BeginBufferMeters = 30;
    public float EndBufferMeters = 100;

    public int NumberOfCullingObjects
    {
        get
        {
            return AllCullObjects != null ? AllCullObjects.Length : 0;
        }
    }

    public int NumberOfBuckets
    {
        get
        {
            return SectorCullingBuckets != null ? SectorCullingBuckets.Length : 0;
        }
    }

    public void CollectCullingObjects()
    {
        Sectormap sectormap = Sectormap.instance;

        if (sectormap == null)
        {
            sectormap = FindObjectOfType<Sectormap>();
            if (sectormap == null)
            {
                Debug.Log("No sectormap found, SectormapCullingSystem won't be initialized.");
                return;
            }
        }

        
        // For example, a 250 m map gives 25 buckets covering 0 to 250 m.
        int numBuckets = Mathf.CeilToInt(sectormap.TotalMapLength / MetersPerBucket);
        SectorCullingBuckets = new Bucket[numBuckets];
        for (int i = 0; i < numBuckets; i++)
        {
            SectorCullingBuckets[i].CullObjectIndices = new List<ushort>();
        }

        MeshRenderer[] allRenderers = FindObjectsOfType<MeshRenderer>();
        // Cull objects are referenced by ushort indices, so more renderers than ushort.MaxValue
        // cannot be addressed.
        if (allRenderers.Length > ushort.MaxValue)
        {
            throw new Exception("Too many renderers in this scene! SectormapCullingSystem won't work!");
        }

        List<CullObject> cullObjectList = new List<CullObject>();

        // Counts only accepted objects, so it equals the object's position in cullObjectList
        // rather than rendererIndex, which also counts rejected renderers.
        ushort cullObjectIndex = 0;
        float[] cornerSectorCoords = new float[4];
        for (ushort rendererIndex = 0; rendererIndex < allRenderers.Length; rendererIndex++)
        {
            CullObject currentCullObject = new CullObject() { Renderer = allRenderers[rendererIndex] };

            Bounds rendererBounds = allRenderers[rendererIndex].bounds;
            // Bounds from a parent carrying the override component replace the renderer's own
            // bounds. They are offset by that parent's position but not scaled.
            var overrideBounds = allRenderers[rendererIndex].GetComponentInParent<SectormapCullingOverrideChildren>();
            if (overrideBounds != null)
            {
                rendererBounds = overrideBounds.bounds;
                rendererBounds.center += overrideBounds.transform.position;
            }

            // calc renderer corners
            var corners = rendererBounds.extents;

            var cornerXPositive = new Vector3(corners.x, 0, 0);
            var cornerZPositive = new Vector3(0, 0, rendererBounds.extents.z);

            // Only the four XZ corners at the bounds' centre height are projected, so y extents
            // play no part. A result of -1 is skipped in the loop below.
            cornerSectorCoords[0] = sectormap.WorldToSectormap(rendererBounds.center + cornerXPositive + cornerZPositive, true).y;
            cornerSectorCoords[1] = sectormap.WorldToSectormap(rendererBounds.center + cornerXPositive - cornerZPositive, true).y;
            cornerSectorCoords[2] = sectormap.WorldToSectormap(rendererBounds.center - cornerXPositive - cornerZPositive, true).y;
            cornerSectorCoords[3] = sectormap.WorldToSectormap(rendererBounds.center - cornerXPositive + cornerZPositive, true).y;

            // calc front back with max and min values
            float frontBackMin = 999;
            float frontBackMax = -1;
            for (int cornerIndex = 0; cornerIndex < 4; cornerIndex++)
            {
                if (cornerSectorCoords[cornerIndex] != -1)
                {
                    frontBackMin = Mathf.Min(frontBackMin, cornerSectorCoords[cornerIndex]);
                    frontBackMax = Mathf.Max(frontBackMax, cornerSectorCoords[cornerIndex]);
                }
            }

            // switch back to absolute coords
            currentCullObject.FrontBackBeginMeters = frontBackMin * sectormap.TotalMapLength;
            currentCullObject.FrontBackEndMeters = frontBackMax * sectormap.TotalMapLength;

            // A rejected renderer gets no bucket and is not added to the list, so Start and Update
            // never switch it.
            if (frontBackMin < 0 || frontBackMax < 0 || frontBackMin > 1 || frontBackMax > 1)
            {
                Debug.LogError(
                    $"waaahhhh, keine sector coords detected :( {allRenderers[rendererIndex].gameObject.name}",
                    allRenderers[rendererIndex].gameObject);
                continue;
            }


            // save into buckets
            int bucketBegin = Mathf.FloorToInt(currentCullObject.FrontBackBeginMeters / MetersPerBucket);
            int bucketEnd = Mathf.CeilToInt(currentCullObject.FrontBackEndMeters / MetersPerBucket);

            int currentBucketIndex = bucketBegin;
            do
            {
                SectorCullingBuckets[currentBucketIndex].CullObjectIndices.Add(cullObjectIndex);
                currentBucketIndex++;
            } while (currentBucketIndex < bucketEnd);

            cullObjectList.Add(currentCullObject);
            cullObjectIndex++;
        }

        AllCullObjects = cullObjectList.ToArray();
    }

    void Start()
    {
        // Hides every collected renderer. Update then enables those in the visible window.
        if (AllCullObjects != null)
        {
            for (int i = 0; i < AllCullObjects.Length; i++)
            {
                AllCullObjects[i].Renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Inclusive bucket range shown in the last update, where -1 means nothing has been shown yet.
    /// </summary>
    int currentVisibleBucketsStart = -1;
    int currentVisibleBucketsEnd = -1;
    void Update()
    {
        // -1 marks the player position as unavailable. While it is unavailable or the sectormap is
        // missing, the visible set stays unchanged.
        if (PlayerInformation.AveragePlayerFrontBack != -1 && Sectormap.instance != null)
        {
            float playerFrontBack = Sectormap.instance.TotalMapLength * PlayerInformation.AveragePlayerFrontBack;

            float viewBegin = playerFrontBack - BeginBufferMeters;
            float viewEnd = playerFrontBack + EndBufferMeters;
            // For example, on a 250 m map with the player at 0.4 (100 m), the view of 70 to 200 m
            // gives buckets 7 to 20, both clamped to valid indices.
            int bucketIndexBegin = Mathf.Min(SectorCullingBuckets.Length - 1, Mathf.Max(0, Mathf.FloorToInt(viewBegin / MetersPerBucket)));
            int bucketIndexEnd = Mathf.Min(SectorCullingBuckets.Length - 1, Mathf.Max(0, Mathf.CeilToInt(viewEnd / MetersPerBucket)));

            if (currentVisibleBucketsStart == -1)
            {
                // rendering first time, just fill everything up
                for (int i = bucketIndexBegin; i <= bucketIndexEnd; i++)
                {
                    ShowBucket(i);
                }
            }
            else
            {
                // Show lower part
                if (currentVisibleBucketsStart < bucketIndexBegin)
                {
                    for (int i = currentVisibleBucketsStart; i < bucketIndexBegin; i++)
                    {
                        HideBucket(i);
                    }
                }
                else if (currentVisibleBucketsStart > bucketIndexBegin)
                {
                    for (int i = currentVisibleBucketsStart - 1; i >= bucketIndexBegin; i--)
                    {
                        ShowBucket(i);
                    }
                }

                // Show the higher part
                if (currentVisibleBucketsEnd < bucketIndexEnd)
                {
                    for (int i = currentVisibleBucketsEnd + 1; i <= bucketIndexEnd; i++)
                    {
                        ShowBucket(i);
                    }
                }
                else if (currentVisibleBucketsEnd > bucketIndexEnd)
                {
                    for (int i = currentVisibleBucketsEnd; i > bucketIndexEnd; i--)
                    {
                        HideBucket(i);
                    }
                }
            }

            currentVisibleBucketsStart = bucketIndexBegin;
            currentVisibleBucketsEnd = bucketIndexEnd;
        }
    }

    /// <summary>
    /// Each inclusion increments the object's bucket count and enables its renderer. The null check
    /// skips renderers that are null.
    /// </summary>
    private void ShowBucket(int processBucketIndex)
    {
        for (int objIndex = 0; objIndex < SectorCullingBuckets[processBucketIndex].CullObjectIndices.Count; objIndex++)
        {
            ushort processObjIndex = SectorCullingBuckets[processBucketIndex].CullObjectIndices[objIndex];
            AllCullObjects[processObjIndex].CurrentlyVisibleInNumberOfBuckets++;
            if (AllCullObjects[processObjIndex].Renderer != null)
            {
                AllCullObjects[processObjIndex].Renderer.enabled = true;
            }
        }
    }

    /// <summary>
    /// Disables a renderer only when its count reaches zero, that is, when no other visible bucket
    /// still contains it.
    /// </summary>
    private void HideBucket(int processBucketIndex)
    {
        for (int objIndex = 0; objIndex < SectorCullingBuckets[processBucketIndex].CullObjectIndices.Count; objIndex++)
        {
            ushort processObjIndex = SectorCullingBuckets[processBucketIndex].CullObjectIndices[objIndex];
            AllCullObjects[processObjIndex].CurrentlyVisibleInNumberOfBuckets--;
            if (AllCullObjects[processObjIndex].CurrentlyVisibleInNumberOfBuckets == 0 && AllCullObjects[processObjIndex].Renderer != null)
            {
                AllCullObjects[processObjIndex].Renderer.enabled = false;
            }
        }
    }
}
