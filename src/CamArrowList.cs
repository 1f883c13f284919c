using UnityEngine;

/// <summary>
/// The camera arrows placed by hand on a track tile; TrackFactory takes them over when the tile is
/// appended.
/// </summary>
public class CamArrowList : MonoBehaviour
{
    public CameraArrow[] ArrowList;
}
