/*
 * Fires grappling hooks from a vehicle and limits how often they can be reused. Use either
 * releases a connected hook or, if pressure can be paid, replaces any active hook with a new
 * prefab instance. That instance is wired to the vehicle's rigidbody, owner and damage area. Each
 * spawned rope's disconnect event starts the Cooldown coroutine, which locks Use until
 * CooldownTime has elapsed. ICooldown reports the remaining share of that time.
 */
using UnityEngine;
using System.Collections;

public class GrapplingHookGun : MonoBehaviour, ICooldown 
{
	public GameObject GrapplingHookPrefab;
	public Vector3 ShootingOffset;

	public GameObject HookModel;

	RopeRenderer mCurrentHook;
	Rigidbody mVehicleRigidbody;
	PlayerInformation mInfo;
	AudioSource mAudio;

	bool mLock;
	float mCurrentCooldown;
	public float PressureConsumption = 10f;
	public float CooldownTime = 5f;

	float ICooldown.Cooldown()
	{
		// Returns the remaining fraction: with CooldownTime 5 and 2 seconds left this returns 0.4,
		// and it is 0 when idle.
		return mCurrentCooldown / CooldownTime;
	}

	void Start()
	{
		mInfo = GetComponentInParent<PlayerInformation> ();
		if (mVehicleRigidbody == null) 
		{
			mVehicleRigidbody = GetComponentInParent<Rigidbody> ();
		}
		if (mAudio == null) 
		{
			mAudio = GetComponent<AudioSource> ();
		}
	}

	void OnDisable()
	{
		StopCoroutine (Cooldown ());
		mCurrentCooldown = 0f;
		mLock = false;
	}

	public void Use () 
	{
		
		if (mLock) 
		{
			return;
		}

		// A second press while the rope holds on releases it and shows the gun's hook model again,
		// and no pressure is spent.
		if (mCurrentHook != null && mCurrentHook.GetComponent<RopeRenderer> ().isConnected) 
		{
			mCurrentHook.Disconnect (true);
			HookModel.SetActive (true);
		} 
		else 
		{
			if (mInfo.TryToConsumePressure (PressureConsumption)) 
			{
				if(mCurrentHook != null && mCurrentHook.isActiveAndEnabled) 
				{
					// An earlier hook still in flight is disconnected before the new one spawns,
					// so only one rope is tracked at a time.
					mCurrentHook.Disconnect (false);
				}

				HookModel.SetActive (false);
				var hook = GameObject.Instantiate (GrapplingHookPrefab);
				var hookTrans = hook.transform;
				hookTrans.parent = transform;
				hookTrans.localPosition = ShootingOffset;

				hookTrans.localRotation = Quaternion.identity;

				hook.SetActive (true);
            
				var ropeRenderer = hook.GetComponent<RopeRenderer> ();
				ropeRenderer.ParentVelocityReference = mVehicleRigidbody;
				ropeRenderer.Hook.velocity = ropeRenderer.Hook.transform.forward * ropeRenderer.Speed;
				ropeRenderer.PlayerInfo = mInfo;
				if (mInfo == PlayerInformation.playerOne)
					ropeRenderer.Owner = Damageable.DamageType.playerOne;
				else if (mInfo == PlayerInformation.playerTwo)
					ropeRenderer.Owner = Damageable.DamageType.playerTwo;
				else
					ropeRenderer.Owner = Damageable.DamageType.unknown;

				var damageArea = ropeRenderer.GetComponentInChildren<DamageArea> (true);
				if (damageArea != null) {
					damageArea.damageSource = ropeRenderer.Owner;
				}
							
				mCurrentHook = ropeRenderer;
				// Subscribing here ties the cooldown to the rope's disconnect rather than to the
				// shot itself.
				mCurrentHook.OnDisconnect += OnDisconnect;

				mAudio.Play ();
			}
		}
	}

	public void OnDisconnect()
	{
		StartCoroutine (Cooldown ());
	}

	public void ShowHook()
	{
		HookModel.SetActive (true);
	}

	IEnumerator Cooldown()
	{
		mLock = true;
		mCurrentCooldown = CooldownTime;
		while (mCurrentCooldown > 0f) 
		{
			mCurrentCooldown -= Time.deltaTime;
			yield return null;
		}
		mLock = false;
	}

	public bool EnoughPressureToStart()
	{
		return mInfo && mInfo.HasEnoughPressure (PressureConsumption);
	}

}
