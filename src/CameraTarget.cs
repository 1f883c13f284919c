/*
 * Moves the camera-target object to follow one or both players along the track. UpdateTarget takes
 * a sector-map coordinate from one player or the shared average, blending over one second when a
 * player stops being followed. It then optionally damps that coordinate sideways and
 * front-to-back, converts it to world space through Sectormap, and places the transform at
 * CameraArrowHeight. A sharp swing in track direction raises unexpectedBehaviour, and
 * dynamicLerpFactor then slows both the stored direction and the position; FollowTargetCamera
 * reads both to smooth its rotation. Each result is broadcast through
 * OnPlayerUpdateSectorPosition.
 */
using UnityEngine;
using UnityEngine.Events;

public class CameraTarget: MonoBehaviour
{
  public const float unexpectedBehaviourLerpFactor = 0.9f;
  public const float unexpectedBehaviourDotThreshold = -0.3f;
  public bool unexpectedBehaviour { get; private set; }
  public float dynamicLerpFactor { get; private set; }

  public bool UseDamping;

  public float MaxLeftRightOffset = 0.2f;
  public float LeftRightDamping = 4.0f;
  public float FrontBackDamping = 50.0f;
  public float AbsolutePositionDamping = 15.0f;
  public float DampingBoostFaktor = 1.0f;
  [HideInInspector] public float CameraArrowHeight;

  private float mCurrentLeftRight = 0.5f;
  private float mCurrentFrontBack = 0.0f;
  /// <summary>
  /// World x and z of the target, kept as a Vector2 whose y holds world z.
  /// </summary>
  private Vector2 mCurrentPosition = new Vector2(0.0f, 0.0f);

  /// <summary>
  /// Starts as an empty delegate so Invoke works with no subscribers.
  /// </summary>
  public static UnityAction<Vector2, Vector3> OnPlayerUpdateSectorPosition = (Vector2 a, Vector3 b) => { };

  /// <summary>
  /// Reused return buffers for GetPlayerPositions; a returned array is overwritten by the next
  /// call.
  /// </summary>
  private Vector3[] posCache1 = new Vector3[1], posCache2 = new Vector3[2];
  private Vector3 previousTrackDirection;
  /// <summary>
  /// Time of the last update in which both players were followed; the single-player branches blend
  /// from the average toward the remaining player during the second after it.
  /// </summary>
  private float lastAverageCoordinateTime;

  private void Start()
  {
    // Only the first returned position seeds the start point; without a followed player, a
    // PlayerSpawn or the origin is used.
    var playerPositions = GetPlayerPositions();
    if (playerPositions != null)
      mCurrentPosition = new Vector2(playerPositions[0].x, playerPositions[0].z);
    else
    {
      var startPosition = FindObjectOfType<PlayerSpawn>();
      if (startPosition != null)
        mCurrentPosition = new Vector2(startPosition.transform.position.x, startPosition.transform.position.z);
      else
        mCurrentPosition = Vector2.zero;
    }

    if (Sectormap.instance != null)
      previousTrackDirection = Sectormap.instance.TrackDirectionAtPosition(mCurrentPosition);
  }

  private void OnEnable()
  {
    if (Sectormap.instance != null)
      previousTrackDirection = Sectormap.instance.TrackDirectionAtPosition(mCurrentPosition);
  }

  public void UpdateTarget(float deltatime)
  {
    var playerPositions = GetPlayerPositions();
    if (Sectormap.instance != null && playerPositions != null)
      UpdateCameraTarget(playerPositions, Sectormap.instance, deltatime);
  }

  public static bool followPlayer(PlayerInformation player)
  {
    if (player == null)
      return false;
    // A player stays followed while its object is active and it is alive or its death animation is
    // still playing.
    var followPlayerOne = PlayerInformation.playerOne == player && PlayerInformation.playerOne.gameObject.activeSelf &&
          (!PlayerInformation.playerOne.Dead || !PlayerInformation.playerOne.playerDeath.DeathAnimationFinished);
    var followPlayerTwo = PlayerInformation.playerTwo == player && PlayerInformation.playerTwo.gameObject.activeSelf &&
          (!PlayerInformation.playerTwo.Dead || !PlayerInformation.playerTwo.playerDeath.DeathAnimationFinished);
    return player != null && (followPlayerOne || followPlayerTwo);
  }

  private Vector3[] GetPlayerPositions()
  {
    var followPlayerOne = followPlayer(PlayerInformation.playerOne);
    var followPlayerTwo = followPlayer(PlayerInformation.playerTwo);
    

    if (followPlayerOne && followPlayerTwo)
        {
      posCache2[0] = PlayerInformation.playerOne.transform.position;
      posCache2[1] = PlayerInformation.playerTwo.transform.position;
      return posCache2;
    }
    else if (followPlayerOne)
    {
      posCache1[0] = PlayerInformation.playerOne.transform.position;
      return posCache1;
    }
    else if (followPlayerTwo)
    {
      posCache1[0] = PlayerInformation.playerTwo.transform.position;
      return posCache1;
    }

    return null;
  }

  private void UpdateCameraTarget(Vector3[] pos, Sectormap sectormap, float deltatime)
  {
    var followPlayerOne = followPlayer(PlayerInformation.playerOne);
    var followPlayerTwo = followPlayer(PlayerInformation.playerTwo);
    Vector2 averagePos;
    if (followPlayerOne && !followPlayerTwo)
    {
      averagePos = PlayerInformation.playerOne.MapCoord;
      // Example: 0.25 s after the other player stopped being followed, the coordinate sits a
      // quarter of the way from the average to this player; from 1 s on it is this player's alone.
      if ((Time.time - lastAverageCoordinateTime) < 1f)
      {
        averagePos = Vector3.Lerp(PlayerInformation.AveragePlayerSectorCoords, averagePos, Time.time - lastAverageCoordinateTime);
      }
    }
    else if (!followPlayerOne && followPlayerTwo)
    {
      averagePos = PlayerInformation.playerTwo.MapCoord;
      if ((Time.time - lastAverageCoordinateTime) < 1f)
      {
        averagePos = Vector3.Lerp(PlayerInformation.AveragePlayerSectorCoords, averagePos, Time.time - lastAverageCoordinateTime);
      }
    }
    else
    {
      lastAverageCoordinateTime = Time.time;
      averagePos = PlayerInformation.AveragePlayerSectorCoords;
    }

    if (UseDamping)
    {
      // The lateral coordinate is clamped to 0.5 ± MaxLeftRightOffset, so 0.3 to 0.7 with the
      // default 0.2. The step is computed on the absolute difference with the sign restored, and
      // Mathf.Min caps it at the remaining distance so the value never overshoots.
      float newLeftRightTarget = Mathf.Max(0.5f - MaxLeftRightOffset, Mathf.Min(0.5f + MaxLeftRightOffset, averagePos.x));
      float leftRightDiff = newLeftRightTarget - mCurrentLeftRight;
      float directionLeftRight = leftRightDiff < 0.0f ? -1.0f : 1.0f;
      leftRightDiff *= directionLeftRight;
      float LeftRightStep = directionLeftRight * Mathf.Min(leftRightDiff, CarrotHelper.faktorAusProzentualenAnteilen(0.0f, 0.1f, leftRightDiff) * LeftRightDamping * deltatime);
      mCurrentLeftRight += LeftRightStep;
      averagePos.x = mCurrentLeftRight;

      // Front-back is damped in the sectormap's screen-relative space and converted back to an
      // absolute coordinate afterwards.
      float newFrontBackTarget = sectormap.GetScreenRelativeFrontBack(averagePos.y);
      float frontBackDiff = newFrontBackTarget - mCurrentFrontBack;
      float directionFrontBack = frontBackDiff < 0.0f ? -1.0f : 1.0f;
      frontBackDiff *= directionFrontBack;
      float frontBackStep = directionFrontBack * Mathf.Min(frontBackDiff, CarrotHelper.faktorAusProzentualenAnteilen(0.0f, 0.075f, frontBackDiff) * FrontBackDamping * DampingBoostFaktor * deltatime);
      mCurrentFrontBack += frontBackStep;
      averagePos.y = sectormap.GetAbsoluteFrontBack(mCurrentFrontBack);
    }

    Vector3 newWorldPosition = sectormap.SectormapToWorld(averagePos);
    Vector3 trackDir = sectormap.TrackDirectionAtPosition(averagePos);

    var dotProductNoramlized = Vector3.Dot(trackDir, previousTrackDirection);
    // Hysteresis: a dot product below -0.3 sets the flag, and once set it stays until the
    // directions agree to at least 0.999.
    unexpectedBehaviour = dotProductNoramlized < unexpectedBehaviourDotThreshold || (unexpectedBehaviour && dotProductNoramlized < 0.999F);
    
    if (unexpectedBehaviour)
    {
      // The factor stays between about 0.81 and 0.9: any dot up to 0.9 gives 0.9 * 1.0 = 0.9, and
      // a dot of 0.95 gives 0.855. The Lerp keeps that fraction of the previous direction each
      // frame.
      dynamicLerpFactor = unexpectedBehaviourLerpFactor * (1.9f - Mathf.Max(dotProductNoramlized, unexpectedBehaviourLerpFactor));
      previousTrackDirection = Vector3.Lerp(trackDir, previousTrackDirection, dynamicLerpFactor);
    }
    else
    {
      previousTrackDirection = trackDir;
    }

    if (UseDamping)
      mCurrentPosition = CarrotHelper.linearVector2DDamping(mCurrentPosition, newWorldPosition, AbsolutePositionDamping * DampingBoostFaktor, 5 / DampingBoostFaktor, deltatime);
    else
      mCurrentPosition.Set(newWorldPosition.x, newWorldPosition.z);

    // CameraArrowHeight is assigned by FollowTargetCamera after this update, so the height used
    // here comes from the previous call.
    if (!unexpectedBehaviour)
    {
      transform.position = new Vector3(mCurrentPosition.x, CameraArrowHeight, mCurrentPosition.y);
    }
    else
    {
      // Keeps dynamicLerpFactor of the old position and moves only the rest of the way toward the
      // new one.
      transform.position = Vector3.Lerp(new Vector3(mCurrentPosition.x, CameraArrowHeight, mCurrentPosition.y), transform.position, dynamicLerpFactor);
    }

    OnPlayerUpdateSectorPosition.Invoke(averagePos, transform.position);
  }
}
