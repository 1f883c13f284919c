/*
 * Releases dynamite in groups of three from a rotating list of spawn points. Each release opens an
 * iris animation, spawns a dynamite, then closes the iris. A repeating invoke starts a new group
 * every GroupSpawnInterval seconds after a 1.5 second delay.
 */
using System;
using System.Collections;
using UnityEngine;

public class Wellnessmonger : MonoBehaviour
{
	public Transform[] SpawnPositions;

	/// <summary>
	/// Indexed the same way as SpawnPositions, so this array must be at least as long.
	/// </summary>
	public Animator[] IrisAnimators;

	public GameObject DynaMitePrefab;

	public float GroupSpawnInterval;

	public float PauseBetweenSpawns;

	private int mCurrentSpanwPosition;

	public bool Friendly;

	private void Start()
	{
		// If the interval is shorter than one group's length, 3 × (1 + PauseBetweenSpawns)
		// seconds, groups overlap.
		base.InvokeRepeating("SpawnThreeDynamites", 1.5f, this.GroupSpawnInterval);
	}

	private void SpawnThreeDynamites()
	{
		base.StartCoroutine(this.Spawn_cr());
	}

	private IEnumerator Spawn_cr()
	{
		for (int i = 0; i < 3; i++)
		{
			// Captured before spawning, because SpawnDynamite advances the index and the close
			// trigger must reach the same iris.
			int spawnPosition = this.mCurrentSpanwPosition;
			this.IrisAnimators[spawnPosition].SetTrigger("open");
			yield return new WaitForSeconds(0.5f);
			this.SpawnDynamite();
			yield return new WaitForSeconds(0.5f);
			this.IrisAnimators[spawnPosition].SetTrigger("close");
			yield return new WaitForSeconds(this.PauseBetweenSpawns);
		}
		yield break;
	}

	private void SpawnDynamite()
	{
		// The new dynamite takes this object's rigidbody velocity, so it leaves moving along with
		// the spawner.
		GameObject dynamite = UnityEngine.Object.Instantiate(this.DynaMitePrefab, this.SpawnPositions[this.mCurrentSpanwPosition].position, base.transform.rotation) as GameObject;
		Rigidbody dynamiteBody = dynamite.GetComponent<Rigidbody>();
		Rigidbody ownBody = base.gameObject.GetComponent<Rigidbody>();
		if (dynamiteBody != null)
		{
			dynamiteBody.velocity = ownBody.velocity;
		}
		this.mCurrentSpanwPosition++;
		// Spawn points are used in order and wrap back to the first.
		if (this.mCurrentSpanwPosition >= this.SpawnPositions.Length)
		{
			this.mCurrentSpanwPosition = 0;
		}
		// Friendly spawners mark each dynamite through its DynaMite component, if it has one.
		if (this.Friendly)
		{
			DynaMite dynaMite = dynamite.GetComponent<DynaMite>();
			if (dynaMite != null)
			{
				dynaMite.SetFriendly();
			}
		}
	}

	private void OnDestroy()
	{
		base.StopAllCoroutines();
	}
}
