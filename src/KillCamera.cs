/*
 * Swings a camera rig around a target to find a clear view and, if one exists, switches to a
 * separate kill camera that glides toward it. StartKillCam parents the rig to the target, tests
 * yaw angles with sphere casts and schedules SwitchToKillCam one second later. The switch hides
 * the game UI, swaps the active cameras, retargets billboards and starts the move-in coroutine.
 */
using System.Collections;
using UnityEngine;

public class KillCamera : MonoBehaviour 
{
  public static KillCamera instance;

  public Camera KillCam;
  public Transform PitchAxis;
  public LayerMask TestWithMask;
  public float MoveInSpeed;
  public float[] ProbingAngles;
  public float[] ProbingDistances;
  public bool ZoomToBrokenBuggy = true;
  private void Awake()
  {
    instance = this;
  }

  public bool StartKillCam(Transform target)
  {
    ResetPosition(target);
    // If no angle is clear, the rig stays at the last angle tested and false is returned.
    bool kamRemainsAtRevivePos = FindPosition();

    bool cameraPanOdnReanimationStatue = kamRemainsAtRevivePos & ZoomToBrokenBuggy;
    if (cameraPanOdnReanimationStatue)
    {
      Invoke("SwitchToKillCam", 1f);
      return true;
    }

    return false;
  }

  private void SwitchToKillCam()
  {
    GameConsole.instance.ShowPlayerGameUI(false);
    KillCam.gameObject.SetActive(true);
    FollowTargetCamera.GameCamera.gameObject.SetActive(false);
    StartCoroutine(CameraMoveIn());
    CameraFacingBillboard.sMainCamera = KillCam;
  }

  private void ResetPosition(Transform target)
  {
    transform.position = target.position;
    transform.parent = target;
    transform.localRotation = Quaternion.identity;
  }
  private bool FindPosition()
  {
    // One random angle is tried first, so the chosen view can differ between calls; then every
    // angle is tried in order, which may retest the random one.
    int randomProbingAngleIndex = Random.Range(0, ProbingAngles.Length);
    if(TestAngle(ProbingAngles[randomProbingAngleIndex]))
      return true;

    foreach (float angle in ProbingAngles)
    {
      if(TestAngle(angle))
        return true;
    }

    return false;
  }

  private bool TestAngle(float angle)
  {
    transform.localRotation = Quaternion.Euler(0f, angle, 0f);
    float distance = KillCam.transform.localPosition.magnitude;
    // The sphere cast runs from a point ahead of the camera back along its view line, so an
    // obstacle on TestWithMask between the camera and the target blocks that angle.
    Ray r = new Ray(KillCam.transform.position + KillCam.transform.forward * distance, -KillCam.transform.forward);    
    RaycastHit hit;
    // An angle counts as clear when a sphere of radius 0.3 meets nothing on TestWithMask within 10
    // units.
    bool hitSomething = Physics.SphereCast(r, 0.3f, out hit, 10f, TestWithMask);
    if (hitSomething == false) return true;
    else return false;
  }

  private IEnumerator CameraMoveIn()
  {

    Vector3 startPos = KillCam.transform.position;
    Vector3 endPos = startPos + KillCam.transform.forward * 5f;
    float t = 0f;
    float factor = 0f;
    // Eases the camera 5 units forward with smoothstep; for t = 0.25 the factor is 0.15625. The
    // loop ends once t reaches 0.99, after about 0.99 / MoveInSpeed seconds.
    while (t < 0.99f)
    {
      KillCam.transform.position = Vector3.Lerp(startPos, endPos, factor);
      t = Mathf.Clamp(t + Time.deltaTime * MoveInSpeed, 0f, 1f);
      factor = t * t * (3f - 2f * t);//smooth start and end
      yield return null;
    }
    yield return null;
  }
}
