/*
 * Damages each Damageable vehicle touching its trigger at a fixed interval and heals the owning
 * vehicle by a share of the damage dealt. Trigger enter and exit keep a list of vehicles being
 * ground and a separate list of enemy rigidbodies. Update pulls those rigidbodies toward the
 * grinder when pullTogetherForce is positive. The DamageVehicles coroutine is restarted on each
 * enable with cleared lists. It applies the damage ticks and drops vehicles that are destroyed or
 * inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Grinder : MonoBehaviour 
{
	public float DamagePerSecond = 10f;
	public float DamageInterval = 0.2f;
	public float HealingFactor = 0.5f;

	public float pullTogetherForce = 0.0f;

	public GameObject[] ignoredObjectsByName;

	string[] ignoredNames;

	Damageable.DamageType mOwner;
	PlayerInformation mInfo;
	Damageable mPlayerDamageable;
	float mDamagePerInterval;

	AudioSource mAudio;

	bool mGrinding = false;

	List<Damageable> mGrindedVehicles = new List<Damageable> ();
	List<Rigidbody> mGrindedVehiclesRb = new List<Rigidbody> ();

	void Start()
	{
		mInfo = GetComponentInParent<PlayerInformation> ();
		mPlayerDamageable = GetComponentInParent<Damageable> ();
		mAudio = GetComponent<AudioSource> ();
		if(ignoredObjectsByName!=null){
			ignoredNames = new string[ignoredObjectsByName.Length];
			for(int i=0;i<ignoredObjectsByName.Length;i++){
				// Spawned instances carry the "(Clone)" suffix, so prefab names are matched in
				// that form.
				ignoredNames[i] = ignoredObjectsByName[i].name+"(Clone)";
			}
		}
		if (mInfo == PlayerInformation.playerOne)
			mOwner = Damageable.DamageType.playerOne;
		else if (mInfo == PlayerInformation.playerTwo)
			mOwner = Damageable.DamageType.playerTwo;

		// Sets the damage per tick: for example, 10 per second at 0.2 s intervals gives 2 per
		// tick.
		mDamagePerInterval = DamagePerSecond * DamageInterval;
	}

	public void OnEnable()
	{
		mGrindedVehicles.Clear ();
		mGrindedVehiclesRb.Clear ();
		mGrinding = false;
		StartCoroutine (DamageVehicles ());
	}

	void OnTriggerEnter(Collider c)
	{
		if(c.gameObject.CompareTag("player"))
			return;
		if(ignoredNames!=null)
		for(int i=0;i<ignoredNames.Length;i++){
			if(c.gameObject.name.Equals(ignoredNames[i])){
				return;
			}
		}
		
		var d = c.GetComponentInParent<Damageable> ();
		if (d != null && !mGrindedVehicles.Contains (d))
		{
			// A vehicle with several colliders is added once, so it takes damage once per tick.
			mGrindedVehicles.Add (d);
			var rb = d.GetComponent<Rigidbody>();
			if (rb != null)
			{
				// Only enemy-tagged rigidbodies are pulled; other vehicles are ground without
				// being moved.
				if (rb.gameObject.CompareTag ("enemy"))
					mGrindedVehiclesRb.Add (rb);
			}
            
			if (!mGrinding) {
				mGrinding = true;
				if (!mAudio.isPlaying) {
					mAudio.Play ();
				}
			}
		}
	}

	void OnTriggerExit(Collider c)
	{
		var d = c.GetComponentInParent<Damageable> ();
		if (d != null) 
		{
			var rb = d.GetComponent<Rigidbody>();
			if (rb != null)
			{
				mGrindedVehiclesRb.Remove (rb);
			}
			mGrindedVehicles.Remove (d);
			// Audio stops only once the last tracked vehicle has left.
			if (mGrindedVehicles.Count < 1) {
				mGrinding = false;
				mAudio.Stop ();
			}
		}
	}

	void Update()
	{
		if (pullTogetherForce > 0.00001f) 
		{
			// Iterates backwards so dead entries can be removed in place without skipping any.
			for (int i = mGrindedVehiclesRb.Count - 1; i >= 0; i--) 
			{
				var rb = mGrindedVehiclesRb [i];
				if (rb != null && rb.gameObject.activeSelf) {
					var directionVec = transform.position - rb.transform.position;
					rb.AddForce (directionVec.normalized * pullTogetherForce, ForceMode.Force);
				} else {
					mGrindedVehiclesRb.RemoveAt (i);
				}
			}
		}
	}

	IEnumerator DamageVehicles()
	{
		while (true) 
		{
			for (int i = mGrindedVehicles.Count - 1; i >= 0; i--) 
			{
				var d = mGrindedVehicles [i];
				if (d != null && d.gameObject.activeSelf) {
					d.Damage (mDamagePerInterval, mOwner, false, true, false, true);
					// The owner heals once per damaged vehicle. For example, two vehicles at 2
					// damage each with factor 0.5 add 2 health per tick.
					mPlayerDamageable.Health += mDamagePerInterval * HealingFactor;
				} else {
					mGrindedVehicles.RemoveAt (i);
				}
			}

			yield return new WaitForSeconds (DamageInterval);
		}
	}
}
