/*
 * Player ability that, when used off cooldown with enough pressure, spawns drones half a second
 * apart until MaxDroneCount exist, and keeps them circling the holder. Use consumes the pressure
 * and starts SpawnDrones; Update counts the cooldown down, drops destroyed drones from mDrones and
 * places the rest on a ring of radius DRONE_OFFSET. Cooldown and EnoughPressureToStart report
 * state through ICooldown, and disabling the component destroys every drone.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using DG.Tweening;

public class Droneyard : MonoBehaviour, ICooldown
{
    /// <summary>
    /// Seconds left; Update can take it slightly below zero, and Cooldown reports it as a fraction
    /// of CooldownTime.
    /// </summary>
    private float mCurrentCooldown;
    private PlayerInformation mInfo;
    private AudioSource mAudioSource;

    public Transform DronePrefab;
    public float ConsumedPressure = 5;
    public float CooldownTime = 1;

    private List<Transform> mDrones = new List<Transform>();
    public int MaxDroneCount = 3;

    private float mCurrentRotation = 0;

    static readonly float DRONE_OFFSET = 4;

    void OnDisable()
    {
        for(int i = 0; i < mDrones.Count; i++)
        {
            if(mDrones[i] != null)
                Destroy(mDrones[i].gameObject);
        }

        // Clears the cooldown, while the destroyed entries stay in mDrones until Update removes
        // them.
        mCurrentCooldown = 0;
    }

	// Use this for initialization
	void Start ()
    {
        mInfo = GetComponentInParent<PlayerInformation>();
	}

    public void StopDroneShooting()
    {
        for(int i = 0; i < mDrones.Count; i++)
        {
            if(mDrones[i] != null)
            {
                Drone drone = mDrones[i].GetComponent<Drone>();
                if(drone != null)
                {
                    drone.DisableGun();
                }
            }
        }
    }

    public void StartDroneShooting()
    {
        for (int i = 0; i < mDrones.Count; i++)
        {
            if (mDrones[i] != null)
            {
                Drone drone = mDrones[i].GetComponent<Drone>();
                if (drone != null)
                {
                    drone.EnableGun();
                }
            }
        }
    }

    
	// Update is called once per frame
	void Update ()
    {
        if (mCurrentCooldown > 0)
        {
            mCurrentCooldown -= Time.deltaTime;
        }

        if (mDrones.Count > 0)
        {
            // Turns at 2 radians per second, one full orbit in about 3.14 seconds, wrapped to stay
            // within 0 to 2π.
            mCurrentRotation += Time.deltaTime * 2;
            if (mCurrentRotation > 2 * Mathf.PI)
            {
                mCurrentRotation -= 2 * Mathf.PI;
            }

            float angle;
            Vector3 newPosition;
            for (int i = mDrones.Count - 1; i >= 0; i--)
            {
                if (mDrones[i] == null)
                {
                    mDrones.RemoveAt(i);
                    continue;
                }

                // Slots are spaced by MaxDroneCount, not by live drones: with 3, drones sit 120
                // degrees apart, and removals shift later drones into lower slots.
                angle = mCurrentRotation + 2 * Mathf.PI * i / MaxDroneCount;

                newPosition = transform.position + new Vector3(Mathf.Sin(angle) * DRONE_OFFSET, 0, Mathf.Cos(angle) * DRONE_OFFSET);
                mDrones[i].position = newPosition;
            }
        }
	}

    public void Use()
    {
        // Pressure is taken only when a drone slot is free and the cooldown has run out.
        if(mCurrentCooldown <= 0 && mDrones.Count < MaxDroneCount)
        {
            if(mInfo.TryToConsumePressure(ConsumedPressure))
            {
                mCurrentCooldown = CooldownTime;

                StartCoroutine(SpawnDrones());

            }
        }
    }

    private IEnumerator SpawnDrones()
    {
        int dronesSpawned = 0;
        // Rechecks the list each step, so with one drone of three alive a use spawns two more.
        while (dronesSpawned < MaxDroneCount && mDrones.Count < MaxDroneCount)
        {
            dronesSpawned++;
            SpawnDrone();
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void SpawnDrone()
    {
        Transform newDrone = (Transform)Instantiate(DronePrefab, transform.position, Quaternion.identity);
        mDrones.Add(newDrone);

        Drone drone = newDrone.GetComponent<Drone>();
        // Player number 0 maps to playerOne and any other number to playerTwo.
        if ((int)mInfo.playerNumber == 0)
        {
            drone.DroneOwner = Damageable.DamageType.playerOne;
        }
        else
        {
            drone.DroneOwner = Damageable.DamageType.playerTwo;
        }

        EnemyTurret turret = newDrone.GetComponentInChildren<EnemyTurret>();
        if(turret != null)
        {
            // Makes the turret and gun friendly and ties the turret to this holder's transform.
            turret.SetFriendly(true, Damageable.DamageType.unknown);
            turret.ReferenceBody = transform;
        }

        VehicleGun gun = newDrone.GetComponentInChildren<VehicleGun>();
        if(gun != null)
        {
            gun.SetFriendly(true, Damageable.DamageType.unknown);

            if ((int)mInfo.playerNumber == 0)
            {
                gun.GunOwner = Damageable.DamageType.playerOne;
            }
            else
            {
                gun.GunOwner = Damageable.DamageType.playerTwo;
            }
        }

        if (mAudioSource == null)
        {
            mAudioSource = GetComponentInChildren<AudioSource>();
        }
        if(mAudioSource != null)
        {
            mAudioSource.Play();
        }

        // Pop Animation
        newDrone.localScale = Vector3.zero;
        // Grows the drone from zero to full size over one second with a bounce ease.
        newDrone.DOScale(1, 1).SetEase(Ease.InBounce, 2);
    }

    /// <summary>
    /// E.g. 0.25 seconds left of a 1-second cooldown gives 0.25; 0 or less means ready.
    /// </summary>
    public float Cooldown()
    {
        return mCurrentCooldown / CooldownTime;
    }

    public bool EnoughPressureToStart()
    {
        // Returns false while mInfo is still unset before Start.
        return mInfo && mInfo.HasEnoughPressure(ConsumedPressure);
    }
}
