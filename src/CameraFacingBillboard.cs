/*
 * Each frame turns the object to match the shared camera's rotation, keeping it parallel to the
 * view plane; KillCamera swaps which camera that is.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour {

  public static Camera sMainCamera;

  void Update() {
    if(sMainCamera != null) {
      transform.LookAt(transform.position + sMainCamera.transform.rotation * Vector3.forward, sMainCamera.transform.rotation * Vector3.up);
    }
  }
}
