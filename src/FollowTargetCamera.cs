/*
 * Positions the game camera relative to its parent CameraTarget and tracks how fast it moves along
 * the track. LateUpdate first advances the target, then sets the camera's local offset from the
 * arrows blended around the target, aims it at the parent and shifts it along the flat driving
 * direction. After that it updates a four-frame average of the camera's along-track velocity.
 * Awake publishes the static instance, GameCamera and billboard camera; Start needs the parent to
 * carry a CameraTarget.
 */
using UnityEngine;

public class FollowTargetCamera : MonoBehaviour {
  private CameraTarget mTarget;
  private CameraArrowManager mArrowManager;
  private Vector3 mPreviousPosition;
  private bool mInitialPosition;

  private const float cVelocityScale = 1f;
  /// <summary>
  /// Last four velocity samples, oldest first; Velocity is their mean.
  /// </summary>
  private Vector3[] mPastVelocities = new Vector3[4];
  private Vector3 mVelocity;
  
  public static FollowTargetCamera instance = null;
  public static Camera GameCamera = null;

  public Camera Cam;
  public CameraShake Shaker;
  public GameObject AvPlayerPosDebug;
  public static bool UseCameraVelocityForBullets;
  public Vector3 Velocity { get { return mVelocity; } }
  public Vector3 ScaledVelocity { get { return mVelocity * cVelocityScale; } }

  
  private void Awake() {
    instance = this;
    GameCamera = Cam;
    CameraFacingBillboard.sMainCamera = GameCamera;
    mInitialPosition = true;

    UseCameraVelocityForBullets = true;
  }

  private void Start(){
    mArrowManager = GameObject.FindObjectOfType<CameraArrowManager>();
    mTarget = transform.parent.GetComponent<CameraTarget>();
  }

  private void LateUpdate() {
    UpdateFollowTargetCamera(mArrowManager, mTarget);

    UpdateVelocity();

    if (AvPlayerPosDebug != null && AvPlayerPosDebug.activeSelf) {
      Vector3 avPlayerPos = PlayerInformation.AveragePlayerPosition;
      Vector3 dir = Sectormap.instance.TrackDirectionAtPosition(avPlayerPos);
      AvPlayerPosDebug.transform.position = avPlayerPos;
      AvPlayerPosDebug.transform.LookAt(avPlayerPos + dir);
    }
  }

  private void UpdateVelocity() {
    Vector3 sum = Vector3.zero;
    // Moves each sample one slot toward the front while summing the three older ones; the newest
    // slot is refilled below and added after.
    for (int i = 0; i < mPastVelocities.Length - 1; ++i) {
      mPastVelocities[i] = mPastVelocities[i + 1];
      sum += mPastVelocities[i];
    }

    Vector2 baseCoords = Sectormap.instance.WorldToSectormap(transform.position, true);
    // The lateral coordinate is fixed at 0.5 so the direction is sampled at the same cross-track
    // point wherever the camera sits.
    baseCoords.x = 0.5f;
    Vector3 flatForwardCamMove = Sectormap.instance.TrackDirectionAtPosition(baseCoords);

    // On the first frame there is no previous position, so the last slot keeps its old value
    // instead of a jump measured from an unset position.
    if (!mInitialPosition) {
      Vector3 distanceMove = (transform.position - mPreviousPosition);
      Vector3 instantaneousVelocity = distanceMove / Time.deltaTime;
      float projectedVelocity = Vector3.Dot(flatForwardCamMove, instantaneousVelocity);
      // Only the component along the track direction is kept, flattened to the horizontal plane.
      // Example: samples along z of 8, 8, 8 and 12 average to 9.
      mPastVelocities[mPastVelocities.Length - 1] = flatForwardCamMove * projectedVelocity;
      mPastVelocities[mPastVelocities.Length - 1].y = 0f;
    }

    sum += mPastVelocities[mPastVelocities.Length - 1];
    mVelocity = sum / mPastVelocities.Length;

    mPreviousPosition = transform.position;
    mInitialPosition = false;
  }

  public void DamageShake(int playerID)
  {
    Shaker.Shake(0.3f, 0.25f);
    // Also passes playerID to PressureInputManager.ShakeController.
    PressureInputManager.ShakeController(playerID, 0.2f, 0.5f, 0.5f);
  }

  public void LightShake()
  {
    Shaker.Shake(0.2f, 0.15f);
  }

  public void UpdateFollowTargetCamera(CameraArrowManager arrowManager, CameraTarget target) {
    if (target != null && arrowManager != null) {
      target.UpdateTarget(Time.deltaTime);
      CameraArrow.CameraArrowData camDataLeft = arrowManager.GetInterpolatedCamArrow(target.transform.position);
      // Sets the height the target uses on its next update.
      target.CameraArrowHeight = camDataLeft.Height;
      transform.localPosition = camDataLeft.CamDirection;
      // While the target reports unexpectedBehaviour, the new look rotation keeps
      // dynamicLerpFactor of the previous one. The flag and factor are read from mTarget, the
      // component found in Start.
      if (mTarget != null && mTarget.unexpectedBehaviour) {
        var bkpRot = transform.rotation;
        transform.LookAt(transform.parent);
        transform.rotation = Quaternion.Lerp(transform.rotation, bkpRot, mTarget.dynamicLerpFactor);
      } else {
        transform.LookAt(transform.parent);
      }

     Vector3 drivingDir = FlatForwardDirection().normalized;
      // The shift comes after aiming, so it moves the camera without turning it.
      transform.localPosition += drivingDir * camDataLeft.PosOffsetInDrivingDirection;
    }
  }

  public Vector3 FlatForwardDirection()
  {
    return new Vector3(transform.forward.x, 0f, transform.forward.z);
  }
}
