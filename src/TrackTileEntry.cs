/*
 * Asset node in a chain of track tiles: each entry names a tile prefab, its turn, the entries that
 * may follow it and the gate after it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TrackTileEntry", menuName = "PressureOverdrive/TrackTileEntry", order = 2)]
public class TrackTileEntry : ScriptableObject
{
    public GameObject TileObject;
    public GameObject BarnDecoObject;
    public float TrackDirectionAngleChange = 0;

    public TrackTileEntry[] FollowUpTiles;

    public TrackTileEntry FollowupGate;

    [Range(0, 0.5f)] public float enemyLeftRightClampOverwrite;

    /// <summary>
    /// Starts at a random follow-up; when the factory's summed angle is above 1 or below -1, steps
    /// cyclically to later entries until the sum stays within 80 on that side, then adds the chosen
    /// turn. Example: angle 60 and candidate +30 give 90, so the next is tried.
    /// </summary>
    public GameObject PickTile(out TrackTileEntry newTileEntry)
    {
        int randomIndex = Random.Range(0, FollowUpTiles.Length);

        newTileEntry = FollowUpTiles[randomIndex];

        if (TrackFactory.Instance.CurrentTrackDirectionAngle > 1)
        {
            while (newTileEntry.TrackDirectionAngleChange + TrackFactory.Instance.CurrentTrackDirectionAngle > 80)
            {
                randomIndex++;
                randomIndex = randomIndex < (FollowUpTiles.Length) ? randomIndex : 0;
                newTileEntry = FollowUpTiles[randomIndex];
            }
        }
        else if (TrackFactory.Instance.CurrentTrackDirectionAngle < -1)
        {
            while (newTileEntry.TrackDirectionAngleChange + TrackFactory.Instance.CurrentTrackDirectionAngle < -80)
            {
                randomIndex++;
                randomIndex = randomIndex < (FollowUpTiles.Length) ? randomIndex : 0;
                newTileEntry = FollowUpTiles[randomIndex];
            }
        }

        TrackFactory.Instance.CurrentTrackDirectionAngle += newTileEntry.TrackDirectionAngleChange;

        return newTileEntry.TileObject;
    }
}
