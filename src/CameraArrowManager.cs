/*
 * Blends the placed camera arrows around a world position into one set of camera values.
 * GetInterpolatedCamArrow weighs each arrow whose radius covers the point on the horizontal plane
 * and normalises those weights. It then sums each arrow's driving-direction offset, camera
 * direction and world height by its weight. Destroyed arrows are pruned from the shared
 * CameraArrow.AllArrows list as they are found, and all-zero values are returned when nothing is
 * in range.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraArrowManager : MonoBehaviour {
  public bool ShowInterpolatedArrow;
  /// <summary>
  /// Scratch lists reused by every call and cleared at its start, so no lists are allocated per
  /// query; entry a of one list belongs with entry a of the other.
  /// </summary>
  private List<CameraArrow> influencingArrowsTemp = new List<CameraArrow>();
  private List<float> influenceValuesTemp = new List<float>();

  private bool Initialized() {
    if (CameraArrow.AllArrows == null || CameraArrow.AllArrows.Count == 0) {
      if (CameraArrow.AllArrows.Count < 1) {
        Debug.LogError("CameraArrowManager: No camera arrows found!");
        return false;
      }
    }
    return true;
  }

  public CameraArrow.CameraArrowData GetInterpolatedCamArrow(Vector3 worldPosition) {
    if (!Initialized())
      return new CameraArrow.CameraArrowData(0, Vector3.zero, 0);
    influencingArrowsTemp.Clear();
    influenceValuesTemp.Clear();
    float cumulatedValue = 0;
    // Null entries are only recorded here and removed after the loop, because removing inside it
    // would shift the indices being walked.
    bool elementDestroyed = false;
    for (int a = 0; a < CameraArrow.AllArrows.Count; a++) {
      CameraArrow arrow = CameraArrow.AllArrows[a];
      if (arrow != null) {
        Vector3 arrowPos3 = arrow.transform.position;
        Vector2 arrowPos = new Vector2(arrowPos3.x, arrow.transform.position.z);
        Vector2 camPos = new Vector2(worldPosition.x, worldPosition.z);
        float diff = (arrowPos - camPos).magnitude;
        if (diff < arrow.Radius) {
          // Weight falls quadratically from 1 at the arrow to 0 at its radius. With radius 10,
          // distance 0 gives 1 and distance 5 gives 0.25, so those two arrows get ratios 0.8 and
          // 0.2.
          float influenceValue = 1 - diff / arrow.Radius;
          influenceValue *= influenceValue;
          influencingArrowsTemp.Add(arrow);
          influenceValuesTemp.Add(influenceValue);
          cumulatedValue += influenceValue;
        }
      } else {
        elementDestroyed = true;
      }
    }
    if (elementDestroyed) {
      CameraArrow.AllArrows.RemoveAll(item => item == null);
    }
    CameraArrow.CameraArrowData interpolatedValues = new CameraArrow.CameraArrowData(0, Vector3.zero, 0);
    if (influencingArrowsTemp.Count > 0) {
      for (int a = 0; a < influencingArrowsTemp.Count; a++) {
        float ratio = influenceValuesTemp[a] / cumulatedValue;
        interpolatedValues.PosOffsetInDrivingDirection += influencingArrowsTemp[a].data.PosOffsetInDrivingDirection * ratio;
        interpolatedValues.CamDirection += influencingArrowsTemp[a].data.CamDirection * ratio;
        // Height comes from the arrow's own transform y, not from its data.
        interpolatedValues.Height += influencingArrowsTemp[a].transform.position.y * ratio;
      }
    } else {
      return new CameraArrow.CameraArrowData(0, Vector3.zero, 0);
    }
    return interpolatedValues;
  }
}
