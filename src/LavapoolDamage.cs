/*
 * Damages Damageable units resting on top of the lava pool and shows particles at their contact
 * points. OnCollisionEnter registers each new unit, records a contact point and starts
 * CheckForDamage every invokeInterval seconds when the first unit arrives. CheckForDamage damages
 * units above the pool, drops units that left the radius or were deactivated, emits particles at
 * the stored points, and stops repeating once no units remain. Both particle systems are created
 * on first contact and stopped, so they only emit on demand.
 */
using UnityEngine;
using System.Collections.Generic;

public class LavapoolDamage : MonoBehaviour
{
	public GameObject particleSystemPrefab;
    public GameObject particleSystemPrefab2;

    private ParticleSystem lavapoolParticleEffect;
    private ParticleSystem lavapoolParticleEffect2;

    /// <summary>
    /// Units farther than this from the pool's origin are dropped from nearbyUnits on the next
    /// check.
    /// </summary>
    public float lavapoolRadius = 8f;
    public const float lavapoolDamagePerSecond = 20f;
    public const float invokeInterval = 0.1f;

    private List<Damageable> nearbyUnits = new List<Damageable>();

    /// <summary>
    /// Up to 10 world points where particles are emitted, shared by all units.
    /// </summary>
    private List<Vector3> contacts = new List<Vector3>();

    void CheckForDamage()
    {
        if (nearbyUnits.Count == 0)
            return;
        
        bool wasThereADamageThisTick = false;

        // Above 6 points, one random entry is removed each tick, so the set keeps changing as new
        // contacts are added up to 10.
        if(contacts.Count > 6)
            contacts.RemoveAt(Random.Range(0,contacts.Count));

        for (int i = nearbyUnits.Count - 1; i >= 0; i--)
        {
			
			if (nearbyUnits[i] == null){
				nearbyUnits.RemoveAt(i);
			}else if(nearbyUnits[i] && nearbyUnits[i].gameObject.activeSelf && Vector3.Distance(nearbyUnits[i].transform.position, this.transform.position) < lavapoolRadius)
			{
				// Vector3.up has length 1, so the dot product is the unit's height above the pool
				// origin; units within the radius but no higher than 0.95 stay listed without
				// taking damage.
				if (Vector3.Dot(nearbyUnits[i].transform.position - this.transform.position, Vector3.up) > 0.95f)
				{
					wasThereADamageThisTick = true;
					// 2 per 0.1 s tick gives 20 damage per second.
					nearbyUnits[i].Damage(2f * 1f /*Lavapool Damage Multiplier*/, Damageable.DamageType.unknown, false, true, false, true);

					if(contacts.Count < 10)
						contacts.Add(new Vector3(nearbyUnits[i].transform.position.x, (contacts.Count > 0 ? contacts[0].y : nearbyUnits[i].transform.position.y),nearbyUnits[i].transform.position.z));

					PlayerInformation pi = nearbyUnits[i].GetComponentInParent<PlayerInformation>();
					if (pi != null){
						pi.GetComponentInChildren<VehiclePlayerSoundSystem>().PlayLavapoolDamage(true);
					}
				}
			}else{
				// Units that are out of range or inactive get their lava sound switched off before
				// removal.
				PlayerInformation pi = nearbyUnits[i].GetComponentInParent<PlayerInformation>();
				if (pi != null){
					pi.GetComponentInChildren<VehiclePlayerSoundSystem>().PlayLavapoolDamage(false);
				}
				nearbyUnits.RemoveAt(i);
			}
        }


        // The first system emits only on ticks that dealt damage; the second emits on every tick
        // while contacts exist.
        if(wasThereADamageThisTick)
        {
            for (int i = 0; i < contacts.Count; i++)
            {
                if (lavapoolParticleEffect != null)
                {
                    lavapoolParticleEffect.transform.position = contacts[i] + new Vector3(Random.Range(-0.7f, 0.7f), 0f, Random.Range(-0.7f, 0.7f));
                    lavapoolParticleEffect.Emit(Random.Range(1,2));
                }
            }
        }

        for (int i = 0; i < contacts.Count; i++)
        {
            if (lavapoolParticleEffect2 != null)
            {
                lavapoolParticleEffect2.transform.position = contacts[i] + new Vector3(Random.Range(-0.7f, 0.7f), 0f, Random.Range(-0.7f, 0.7f));
                lavapoolParticleEffect2.Emit(Random.Range(1,2));
            }
        }

        if (nearbyUnits.Count == 0){
            // Cancelling here pairs with the Count == 0 check in OnCollisionEnter, which restarts
            // the repeat for the next arrival with an empty point list.
            CancelInvoke("CheckForDamage");
			contacts.Clear();
		}
    }

    void OnCollisionEnter(Collision collision)
    {
        Damageable damageable = collision.collider.GetComponentInParent<Damageable>();
        if (damageable != null && !nearbyUnits.Contains(damageable))
        {
            // Starting the repeat only for the first unit keeps a single InvokeRepeating running.
            if (nearbyUnits.Count == 0)
            {
                InvokeRepeating("CheckForDamage", 0.01f, invokeInterval);
            }
            nearbyUnits.Add(damageable);

            if(contacts.Count < 10)
                contacts.Add(collision.contacts[Random.Range(0, collision.contacts.Length)].point);

            if(lavapoolParticleEffect == null && particleSystemPrefab != null)
            {
                // The system is spawned 3 units above the pool, kept as a child and stopped, so it
                // only emits through Emit calls.
                lavapoolParticleEffect = Instantiate(particleSystemPrefab, this.transform.position + Vector3.up * 3f,Quaternion.identity).GetComponentInChildren<ParticleSystem>();
                lavapoolParticleEffect.transform.SetParent(this.transform, true);
                lavapoolParticleEffect.Stop();
            }

            if(lavapoolParticleEffect2 == null && particleSystemPrefab2 != null)
            {
                lavapoolParticleEffect2 = Instantiate(particleSystemPrefab2, this.transform.position + Vector3.up * 3f,Quaternion.identity).GetComponentInChildren<ParticleSystem>();
                lavapoolParticleEffect2.transform.SetParent(this.transform, true);
                lavapoolParticleEffect2.Stop();
            }

        }

    }
}
