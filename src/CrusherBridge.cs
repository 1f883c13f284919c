using UnityEngine;
using System.Collections;

/// <summary>
/// Crusher that arms after every living player has passed, and is reset by respawns when that is
/// possible.
/// </summary>
public class CrusherBridge : MonoBehaviour {

  public Animator CrusherAnimator;
  public string StartTriggerName;
  public string ResetTriggerName;
  public Collider CrusherCylinder;

  private int mStartTriggerHash;
  private int mResetTriggerHash;

  private int mPlayersPassed = 0;
  private PlayerInformation mLastPlayerPassed;

  // because of a bug when resetting crushers!
  private void Awake() {
    mStartTriggerHash = Animator.StringToHash(StartTriggerName);
    mResetTriggerHash = Animator.StringToHash(ResetTriggerName);
    // Requires CrusherCylinder to be assigned; the crushing collider starts off.
    CrusherCylinder.enabled = false;
  }

  /// <summary>
  /// Resets first and waits one frame so the reset trigger is processed before the start trigger
  /// fires.
  /// </summary>
  private IEnumerator StartCrusher() {
    ResetCrusher();
    yield return null;
    // Set to 2 so that respawn handling treats the crusher as passed by both players.
    mPlayersPassed = 2;
    CrusherCylinder.enabled = true;
    CrusherAnimator.ResetTrigger(mResetTriggerHash);
    CrusherAnimator.SetTrigger( mStartTriggerHash );
  }

  private void OnTriggerEnter( Collider other ) {
    PlayerInformation player = other.transform.root.GetComponent<PlayerInformation>();

    if (player == null || !player.gameObject.CompareTag("player") ) {
      return;
    }

    // if we have both players alive, we check how many players went through the crusher.
    // The crusher is not activated after the first player passed through!
    if (PlayerInformation.BothPlayersAlive || PlayerInformation.OnePlayerAliveAndDeathCamInProgress ) {
      if (mPlayersPassed > 0 && player == mLastPlayerPassed) {
        return;
      }
      mLastPlayerPassed = player;
      mPlayersPassed++;
      if (mPlayersPassed > 1) {
        StartCoroutine(StartCrusher());
      }
    }
    else {
      StartCoroutine(StartCrusher());
    }
  }

  // Called when one player of the two was destroyed and is re-spawning.
  public void OnPlayerRespawned() {

    bool canSafelyReset = true;
    // first we want to check if we can safely reset the crusher: The first player has passed through, and the respawning player is before the bridge.
    if (mPlayersPassed > 0) {   // only when one player has passed.
      if (PlayerInformation.BothPlayersAlive || PlayerInformation.OnePlayerAliveAndDeathCamInProgress) {
        float thisPositionInSectormap = Sectormap.instance.WorldToSectormap(transform.position).y;
        float playerOneDistance = Sectormap.instance.WorldToSectormap(PlayerInformation.playerOne.transform.position).y;   // value is 0 - 1, where 0 if the player is on the start, and 1 if at the end of the level.
        float playerTwoDistance = Sectormap.instance.WorldToSectormap(PlayerInformation.playerTwo.transform.position).y;
        if (playerOneDistance > thisPositionInSectormap || playerTwoDistance > thisPositionInSectormap) {
          canSafelyReset = false;

          // if it isn't safe to reset, but both players are already behind the bridge, we re-trigger it again!
          if (!CrusherCylinder.enabled && playerOneDistance > thisPositionInSectormap && playerTwoDistance > thisPositionInSectormap) {
            StartCoroutine(StartCrusher());
          }
        }
      }
    }

    if (canSafelyReset) {
      StopAllCoroutines();
      ResetCrusher(); // reset to non-activated state.
    }
  }

  public void ResetCrusher() {
    mPlayersPassed = 0;
    // Includes inactive planks so crushed ones are restored.
    CrusherBridgePlank[] bridgePlanks = transform.GetComponentsInChildren<CrusherBridgePlank>(true);

    CrusherCylinder.enabled = false;
    CrusherAnimator.ResetTrigger(mStartTriggerHash);
    CrusherAnimator.SetTrigger( mResetTriggerHash );

    for (int i=0; i<bridgePlanks.Length; i++) {
      bridgePlanks[i].gameObject.SetActive(true);
    }
  }
}
