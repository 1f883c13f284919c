/*
 * A timed bomb. Enabling it schedules Explode after Timer seconds, starts a beeping blink that
 * speeds up, resets its colour, pitch, trail and Damageable, and grants one second of
 * invincibility. While it is alive, objects on layers whose names start with "Vehicle" are tracked
 * as they enter and leave its trigger. When it explodes, the first tracked object whose root has a
 * WellnesstrainMetalcount gets DamageBelt, and then the bomb is recycled. A player hitting it from
 * the front side knocks it back along negative z, at most once per 0.1 s.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class WellnesstrainBomb : MonoBehaviour
{
	public float BounceFactor;
	public GameObject SpawnOnExplode;
	public float Timer;
	public AnimationCurve PushvelocityOverFactor;
	public Renderer BombRenderer;
	private float nextHitTime;
	private AudioSource mAudio;
	private Rigidbody mRb;
	private List<GameObject> mDamageOnExplosion;
	private Damageable mDamageable;
	private TrailRenderer mTrail;
	private void Awake()
	{
		mAudio = GetComponent<AudioSource>();
		mRb = GetComponent<Rigidbody>();
		mDamageOnExplosion = new List<GameObject>();
		mDamageable = GetComponent<Damageable>();
		mTrail = GetComponent<TrailRenderer>();
	}
	private void OnEnable()
	{
		Invoke("Explode", Timer);
		StartCoroutine(Blink());
		mAudio.pitch = 1f;
		mDamageOnExplosion.Clear();
		BombRenderer.material.SetColor("_EmissionColor", Color.black);
		mDamageable.Revive();
		mDamageable.SetInvincible(true, true);
		Invoke("DisableInvincibility", 1f);
		mTrail.startWidth = 0f;
	}
	public void Explode()
	{
		StopAllCoroutines();
		// Explode is public, so an early call must cancel the pending timed call to avoid
		// exploding twice.
		CancelInvoke("Explode");
		SpawnOnExplode.Spawn(transform.position);
		for (int i = 0; i < mDamageOnExplosion.Count; i++)
		{
			// A tracked object destroyed while inside the trigger compares equal to null and is
			// skipped.
			if (mDamageOnExplosion[i] == null)
			{
				continue;
			}
			WellnesstrainMetalcount component = mDamageOnExplosion[i].transform.root.GetComponent<WellnesstrainMetalcount>();
			if (component != null)
			{
				component.DamageBelt();
				// Only one belt hit per explosion, however many tracked vehicle objects there are.
				break;
			}
		}
		gameObject.Recycle();
	}
	private void OnTriggerEnter(Collider other)
	{
		string text = LayerMask.LayerToName(other.gameObject.layer);
		// The Contains check stops the same object from being listed twice if it re-enters without
		// an exit.
		if (text.StartsWith("Vehicle") && !mDamageOnExplosion.Contains(other.gameObject))
		{
			mDamageOnExplosion.Add(other.gameObject);
		}
	}
	private void OnTriggerExit(Collider other)
	{
		string text = LayerMask.LayerToName(other.gameObject.layer);
		if (text.StartsWith("Vehicle") && mDamageOnExplosion.Contains(other.gameObject))
		{
			mDamageOnExplosion.Remove(other.gameObject);
		}
	}
	private void OnCollisionEnter(Collision col)
	{
		PlayerInformation component = col.gameObject.transform.root.GetComponent<PlayerInformation>();
		if (Time.time > nextHitTime && component != null)
		{
			Vector3 vector = transform.position;
			// Only acts when the bomb's z is below the player's, and the push always points toward
			// negative z.
			if (vector.z < component.transform.position.z)
			{
				StartCoroutine(WidenTrail());
				mRb.velocity = Vector3.zero;
				mRb.AddForce(new Vector3(0f, 0.4f, -1f) * BounceFactor, ForceMode.VelocityChange);
				nextHitTime = Time.time + 0.1f;
			}
		}
	}
	private void DisableInvincibility()
	{
		mDamageable.SetInvincible(false, true);
	}
	private IEnumerator Blink()
	{
		// For example, with Timer 4 the waits are 1, 0.65, 0.42 and so on, each plus a 0.05 s
		// flash, so beeps accelerate until Explode stops this loop. Pitch rises 5% per beep and is
		// reset to 1 on enable.
		float waitTime = Timer * 0.25f;
		while (true)
		{
			yield return new WaitForSeconds(waitTime);
			if (BombRenderer.material.HasProperty("_EmissionColor"))
			{
				BombRenderer.material.EnableKeyword("_EMISSION");
				BombRenderer.material.SetColor("_EmissionColor", Color.red * 2f);
				mAudio.pitch *= 1.05f;
				mAudio.Play();
				yield return new WaitForSeconds(0.05f);
				BombRenderer.material.SetColor("_EmissionColor", Color.black);
			}
			waitTime *= 0.65f;
		}
	}
	private IEnumerator WidenTrail()
	{
		float t = 0f;
		while (t < 1f)
		{
			mTrail.startWidth = Mathf.Lerp(0f, 2.5f, t);
			// At 3 units per second the width grows from 0 to 2.5 in about a third of a second,
			// then shrinks back over the same time.
			t += Time.deltaTime * 3f;
			yield return null;
		}
		while (t > 0f)
		{
			mTrail.startWidth = Mathf.Lerp(0f, 2.5f, t);
			t -= Time.deltaTime * 3f;
			yield return null;
		}
	}
}
