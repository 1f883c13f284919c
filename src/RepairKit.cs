/*
 * A timed self-repair ability: Use spends pressure for the whole duration up front and starts a
 * coroutine that turns on the projector, particles, animation and sound, adds health every frame,
 * and passes half the repaired amount to the other player in batches. When time runs out, or the
 * component is disabled, DeactivateRepair turns the effects off and starts a cooldown. The
 * cooldown value reads 1 while active, 0 once ready, and the remaining fraction in between.
 */
using UnityEngine;
using System.Collections;
using Rewired;

public class RepairKit : MonoBehaviour, ICooldown
{
	public Animator RepairEffect;

	public float Duration;
	public float RepairPerSecond;

	public float ConsumePressurePerSecond;
	public float CooldownDuration;

	bool mActive;

	PlayerInformation mInfo;
	Damageable mDamagable;

	float mDeactivateAtTime;
	float mCoopRepairAmount;
	
	float mCooldownUntilTime;

	Projector projector;
	ParticleSystem ps;

	Coroutine mRepairRoutine;

	float ICooldown.Cooldown()
	{
		if (mActive)
		{
			return 1.0f;
		}


		if (Time.time > mCooldownUntilTime)
		{
			return 0;
		}
		else
		{
			// Example: CooldownDuration 4 with one second left gives 0.25.
			return (mCooldownUntilTime - Time.time) / CooldownDuration;
		}
	}

	public void ActivateRepair()
	{
		if (mDamagable == null)
		{
			mDamagable = GetComponentInParent<Damageable>();
		}

		if (projector == null)
		{
			projector = GetComponentInChildren<Projector> (true);
		}

		if (ps == null)
		{
			ps = projector.GetComponentInChildren<ParticleSystem> (true);
		}

		ps.startSize = 0.7f;
		projector.enabled = true;

		RepairEffect.SetTrigger("ActivateRepair");
		mActive = true;

		var s = GetComponent<AudioSource>();
		s.pitch = 1.0f;
		s.time = 0.0f;
		s.Play();


	}

	void Start()
	{
		mInfo = GetComponentInParent<PlayerInformation>();
	}

	void OnDisable()
	{
		if (mRepairRoutine != null)
		{
			StopCoroutine(mRepairRoutine);
			mRepairRoutine = null;
		}
		DeactivateRepair();
		// Runs after DeactivateRepair has started a cooldown and overrides it, so a disabled kit
		// is ready again at once.
		mCooldownUntilTime = Time.time;
	}

	public void DeactivateRepair()
	{
		RepairEffect.SetTrigger("DeactivateRepair");
		mActive = false;
		mCooldownUntilTime = Time.time + CooldownDuration;

		if (projector == null)
		{
			projector = GetComponentInChildren<Projector> (true);
		}
		projector.transform.localEulerAngles = new Vector3 (90, 0, 0);
		projector.orthographicSize = 0;
		projector.enabled = false;

		if (ps == null)
		{
			ps = projector.GetComponentInChildren<ParticleSystem> (true);
		}
		ps.startSize = 0.0f;

		var s = GetComponent<AudioSource>();
		// Playing the same clip with negative pitch from one second in runs it backwards as the
		// shut-off sound.
		s.pitch = -1.5f;
		s.time = 1.0f;
		s.Play();

	}

	public void Use()
	{
		if (Time.time > mCooldownUntilTime)
		{
			// The full cost is taken at the start, e.g. 5 per second over 3 seconds is 15. The
			// mActive check stops a second routine from starting.
			if (!mActive && mInfo.TryToConsumePressure(ConsumePressurePerSecond * Duration))
			{
				mDeactivateAtTime = Time.time + Duration;
				mRepairRoutine = StartCoroutine(RepairCoroutine());
			}

		}
	}

	public void Release()
	{
	}

	IEnumerator RepairCoroutine()
	{
		ActivateRepair();
		while (Time.time < mDeactivateAtTime)
		{
			mDamagable.Health += RepairPerSecond * Time.deltaTime;
			// Half of each frame's repair builds up here and is sent once it passes 10; any
			// remainder under 10 carries over to the next activation.
			mCoopRepairAmount += RepairPerSecond * Time.deltaTime * 0.5f;
			if (mCoopRepairAmount > 10.0f && mInfo != null)
			{
				mInfo.SendRepairToOtherPlayer(mCoopRepairAmount);
				mCoopRepairAmount = 0;
			}
			yield return null;
		}
		DeactivateRepair();
	}

	public bool EnoughPressureToStart()
	{
		// mInfo is only set in Start, so before that this returns false.
		return mInfo && mInfo.HasEnoughPressure(ConsumePressurePerSecond * Duration);
	}
}
