/*
 * Turns its Lights on while the camera is inside this object's collider bounds and off otherwise,
 * checked on every render and also in edit mode. The camera is chosen on enable: the game camera
 * if set, else the camera currently rendering.
 */
using UnityEngine;


[ExecuteInEditMode]
public class LightProximitySwitch : MonoBehaviour {

  public Light[] Lights;

  private Collider mCol;
  private Transform mCamera;

  void OnEnable() {
    mCol = GetComponent<Collider>();
    if(FollowTargetCamera.GameCamera != null) {
      mCamera = FollowTargetCamera.GameCamera.transform;
    } else if(Camera.current != null) {
      mCamera = Camera.current.transform;
    }
  }

   void OnRenderObject() {
    if(mCol != null && Lights != null && mCamera != null) {
      // Bounds is the world-space axis-aligned box, so a rotated collider is tested by its
      // enclosing box.
      if(mCol.bounds.Contains(mCamera.position)) {
        for(int i = 0; i < Lights.Length; ++i) {
          if(Lights[i] != null)
            Lights[i].enabled = true;
        }
      } else {
        for(int i = 0; i < Lights.Length; ++i) {
          if(Lights[i] != null)
            Lights[i].enabled = false;
        }
      }
    }
  }
}
