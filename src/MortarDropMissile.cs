/*
 * Raises OnPlayerHit when a collider tagged "player" enters its trigger; MortarDrop subscribes to
 * explode early.
 */
using UnityEngine;

public class MortarDropMissile : MonoBehaviour {

    public delegate void PlayerHitDelegate();

    public PlayerHitDelegate OnPlayerHit;

	void OnTriggerEnter(Collider col)
    {
        if(col.CompareTag("player"))
        {
            if(OnPlayerHit != null)
            {
                OnPlayerHit();
            }
        }
    }
}
