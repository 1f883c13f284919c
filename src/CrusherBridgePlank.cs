/*
 * Crush swaps the plank for a debris prefab with a random upward impulse and spawns the wooden
 * effect. It then deactivates the plank, which CrusherBridge.ResetCrusher later re-enables.
 */
using UnityEngine;

public class CrusherBridgePlank : MonoBehaviour
{
  public GameObject PlankDebrisPrefab;
  public GameObject WoodenEffect;

  public void Crush() {

    GameObject debris = ( GameObject )Instantiate( PlankDebrisPrefab, transform.position, transform.rotation );
    Rigidbody debrisRigidbody = debris.GetComponent< Rigidbody >();
    debrisRigidbody.AddForceAtPosition( ( Random.insideUnitSphere + Vector3.up ) * 10, debrisRigidbody.position + Random.insideUnitSphere, ForceMode.Impulse );

    WoodenEffect.Spawn(transform.position, transform.rotation);
    


    gameObject.SetActive( false );
  }
}
