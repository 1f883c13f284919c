/*
 * Acts as the crusher's kill volume. A collider tagged "player" under a PlayerInformation triggers
 * LevelInfo.TemporaryDeath with this respawn point and an event that calls the parent
 * CrusherBridge's OnPlayerRespawned. Colliders tagged "planks" are crushed, and any other object
 * with a Destructable is destroyed at a random offset.
 */
using UnityEngine;
using UnityEngine.Events;

public class CrusherBridgeCylinder : MonoBehaviour
{
  public Transform respawnPosition;

  private TemporaryDeath.RespawnEvent mOnRespawn = new TemporaryDeath.RespawnEvent();

  
  void Start() {
    // The listener is only added when a CrusherBridge sits above this object; otherwise the
    // respawn event still fires but reaches no bridge.
    CrusherBridge crusherBridge = GetComponentInParent<CrusherBridge>();
    if (crusherBridge != null) {
      mOnRespawn.AddListener(crusherBridge.OnPlayerRespawned);
    }
  }

  void OnTriggerEnter( Collider other ) {
    PlayerInformation player = other.GetComponentInParent<PlayerInformation>();
    
    if (player != null) {
      if ( other.gameObject.CompareTag( "player" ) ) {
        LevelInfo.Instance.TemporaryDeath( player.gameObject, respawnPosition, mOnRespawn );
      }
    }

    // This check is separate from the player branch, so a player collider also falls through to
    // the Destructable lookup below.
    if ( other.gameObject.CompareTag( "planks" ) )
    {
      CrusherBridgePlank plank = other.gameObject.GetComponent<CrusherBridgePlank>();
      plank.Crush();
    }
    else {
      Destructable destructableObject = other.gameObject.GetComponent<Destructable>();
      if (destructableObject) {
        // another baking in of factors .. This was done for a quick change involving the vehicle-ram
        destructableObject.DestructInternal(Random.insideUnitSphere, other.gameObject.transform.position + Random.insideUnitSphere);
      }
    }

  }
}
