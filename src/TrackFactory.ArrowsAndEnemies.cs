using UnityEngine;

/// <summary>
/// The generated camera arrows along the track and the enemy spawns of an endless wave.
/// </summary>
public partial class TrackFactory
{
    /// <summary>
    /// Places the next camera arrow ArrowDistance meters along the track's midline after the last
    /// generated one (the first at the start of the track). result is its sectormap position; a y
    /// of 1 or more means the track ends first and nothing was placed, a negative y that no arrow
    /// can be placed.
    /// </summary>
    protected void AppendArrow(out Vector2 result)
    {
        result = new Vector2(0.5f, -1f);
        Sectormap map = Sectormap.instance;
        if (CamArrowPrefab == null || map == null || map.SectorCount < 1 || ArrowDistance <= 0)
            return;

        float y = 0f;
        GameObject lastArrow = mCurrentArrows.Count > 0 ? mCurrentArrows[mCurrentArrows.Count - 1] : null;
        if (lastArrow != null)
        {
            // Arrows stand on the midline, so their x/z position gives back their track distance.
            float lastY = map.WorldToSectormap(lastArrow.transform.position).y;
            if (lastY < 0)
                return;
            y = lastY + ArrowDistance * map.MeterToPathUnitFactor;
        }

        result.y = y;
        if (y >= 1)
            return;

        Vector3 trackPos = map.SectormapToWorld(new Vector2(0.5f, y));
        trackPos.y = map.GetHeightAtFrontBackCoordinate(y) + ArrowHeight;
        Vector3 trackDir = map.TrackDirectionAtPosition(new Vector2(0.5f, y));

        // The camera sits ArrowLength behind the target and rises ArrowSteepness per unit back.
        Vector3 camDirection = (-new Vector3(trackDir.x, 0, trackDir.z).normalized + Vector3.up * ArrowSteepness).normalized * ArrowLength;

        GameObject arrow = Instantiate(CamArrowPrefab, trackPos, Quaternion.LookRotation(trackDir.sqrMagnitude > 0 ? trackDir : Vector3.forward));
        CameraArrow camArrow = arrow.GetComponent<CameraArrow>();
        if (camArrow != null)
            camArrow.data = new CameraArrow.CameraArrowData(ArrowForwardOffset, camDirection, ArrowHeight);

        if (mCamArrManager != null)
            arrow.transform.SetParent(mCamArrManager.transform);
        mCurrentArrows.Add(arrow);
    }

    /// <summary>
    /// Places the enemies of one wave over the current track; their strength ramps with the wave.
    /// </summary>
    public void SpawnEnemies(int wave)
    {
        if (EnemySpawner != null)
            EnemySpawner.SpawnCompleteLevel(wave);
    }
}
