/*
 * Trigger that kills an entering enemy-tagged collider's AIBase owner if it still has health.
 */
using UnityEngine;

public class KillEnteringEnemies : MonoBehaviour
{

	private void OnTriggerEnter(Collider other)
	{
		var ai = other.GetComponentInParent<AIBase>();
		if (ai != null && other.CompareTag("enemy"))
		{
			var dmg = ai.GetComponent<Damageable>();
			if (dmg != null && dmg.Health > 0)
			{
				dmg.Die(Damageable.DamageType.unknown, false, false);
			}
		}
	}

}
