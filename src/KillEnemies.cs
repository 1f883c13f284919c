/*
 * When a collider tagged "player" that has a PlayerInformation in its parents enters the trigger,
 * every AIBase present at that moment is killed, one after another.
 */
using System.Collections;
using UnityEngine;

public class KillEnemies : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("player") && other.GetComponentInParent<PlayerInformation>() != null)
		{
			var allEnemies = FindObjectsOfType<AIBase>();
			StartCoroutine(BlowEverybodyUp_CR(allEnemies));
		}
	}

	private IEnumerator BlowEverybodyUp_CR(AIBase[] enemies)
	{
		foreach (var e in enemies)
		{
			// The array is a snapshot taken on entry, so enemies destroyed during earlier waits
			// show up as null and are skipped.
			if (e == null) continue;
			
			var dropper = e.GetComponent<CollectableDropper>();
			if (dropper != null) Destroy(dropper);

			var dmg = e.GetComponent<Damageable>();
			if (dmg != null && dmg.Health > 0)
			{
				if (e.mFriendly) GenericSingletonBehaviour<AchievementManager>.Instance.OnLovetouchEnemyReachGoal();
				dmg.Die(Damageable.DamageType.unknown, false, false);
				// The random 0–0.1 second pause follows only real kills, so dead or damage-less
				// entries cost no time.
				yield return new WaitForSeconds(Random.Range(0f, 0.1f));
			}
		}
	}
}
