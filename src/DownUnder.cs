/*
 * Renders the attached camera turned 180 degrees by negating x and y in its projection each frame,
 * and restores the default matrices when destroyed.
 */
using UnityEngine;

public class DownUnder : MonoBehaviour
{
  private const bool flipHorizontal = true;
  private const bool flipVertical = true;
  private Camera cam;

  private void Awake()
  {
    cam = GetComponent<Camera>();
  }

  private void OnDestroy()
  {
    if (cam != null)
    {
      cam.ResetWorldToCameraMatrix();
      cam.ResetProjectionMatrix();
    }
  }

  private void OnPreCull()
  {
    // Resetting first stops the scale from compounding, since the already flipped matrix would
    // otherwise be flipped again every frame.
    cam.ResetWorldToCameraMatrix();
    cam.ResetProjectionMatrix();
    Vector3 scale = new Vector3(flipHorizontal ? -1 : 1, flipVertical ? -1 : 1, 1);
    // Negating two axes keeps the determinant positive, so triangle winding and face culling are
    // unchanged.
    cam.projectionMatrix = cam.projectionMatrix * Matrix4x4.Scale(scale);
  }
}
