/*
 * Plays a player's vehicle death sequence once its Damageable reports death. OnPlayerDeath disarms
 * the vehicle, sends analytics and arms the sequence. Update then eases the time scale and the
 * mixer's MasterPitch down, and spawns explosions and damage effects at random points inside the
 * vehicle collider on separate schedules. After DeathDuration it calls DestroyVehicle, which
 * wrecks the vehicle, hides this player's UI and, once both players are dead, stops the shredders
 * and schedules the menu. The time scale then eases back to 1 and DeathAnimationFinished is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(VehicleControler))]
public class PlayerDeath : MonoBehaviour
{
    /// <summary>
    /// Time scale reached at the end of the slow-down; the speed-up after DestroyVehicle also
    /// starts from it.
    /// </summary>
    public float DeathTriggerTimeScale = 0.5f;
    /// <summary>
    /// Length of each ease, measured on the death timer currentDeathTime.
    /// </summary>
    private static readonly float TRANSITION_TIME = 0.35f;
    public float DeathDuration = 2.0f;

    public float DeathExplosionIntervall = 0.5f;
    public int DeathExplosionCount = 5;
    public float VehicleDamageLvl1Intervall = 0.5f;
    public int VehicleDamageLvl1Count = 3;
    public float VehicleDamageLvl2StartTime = 2.0f;
    public float VehicleDamageLvl2Intervall = 0.5f;
    public int VehicleDamageLvl2Count = 2;

    public float KillCamTime = 5.0f;

    public PhysicMaterial DebrisMaterial;
    public MeshCollider VehicleCollider;
    private Rigidbody mRb;

    private PlayerInformation mPlayerInfo;

    public GameObject DeathExplosion;
    public GameObject VehicleDamageLvl1;
    public GameObject VehicleDamageLvl2;

    public AudioMixer AudioMixer;

    public float DeathExplosionStartTime;
    public float VehicleDamageLvl1StartTime;

    /// <summary>
    /// Set only after the time scale has returned to 1 following DestroyVehicle; Update does
    /// nothing more for this player from then on.
    /// </summary>
    public bool DeathAnimationFinished { get; private set; }

    float currentDeathTime;
    int deathExplosionCounter;
    int vehicleDamageLvl1Counter;
    int vehicleDamageLvl2Counter;
    bool playerDeathTriggered;
    bool vehicleDestroyed;

    private void Awake()
    {
        mRb = GetComponent<Rigidbody>();
        mPlayerInfo = GetComponent<PlayerInformation>();
        
        Damageable damageable = GetComponent<Damageable>();
        // Subscribing in Awake ties OnPlayerDeath to this object's Damageable death event.
        damageable.mOnDeath.AddListener(OnPlayerDeath);
    }
    /// <summary>
    /// Restores normal time and pitch when this component is disabled, unless the game menu is
    /// open, in which case the time scale is left as it is.
    /// </summary>
    private void OnDisable() {
        if (GameMenu.Open)
            return;

        Time.timeScale = 1;
        if(AudioMixer!=null)
            AudioMixer.SetFloat("MasterPitch", Time.timeScale);
    }
    public void OnPlayerDeath()
    {
        // Arms the sequence for Update; the timer and effect counters restart from zero.
        playerDeathTriggered = true;

        currentDeathTime = 0;
        deathExplosionCounter = 0;
        vehicleDamageLvl1Counter = 0;
        vehicleDamageLvl2Counter = 0;
        
        PlayerVehicleCharacter vehicleChar = GetComponentInChildren<PlayerVehicleCharacter>();

        vehicleChar.JustPlayDeathAnimation();

        VehicleControler vehicle = GetComponent<VehicleControler>();
        // The gun is disabled before its reference is dropped, and every weapon slot on the
        // controller is cleared.
        if (vehicle.Gun != null)
        {
            vehicle.Gun.enabled = false;
        }
        vehicle.Gun = null;
        vehicle.SecondaryWeaponBottom = null;
        vehicle.SecondaryWeaponFront = null;
        vehicle.SecondaryWeaponRear = null;
        vehicle.SecondaryWeaponTop = null;

        // The fail state and the end of analytics logging happen only when this death leaves
        // neither player alive.
        if (PlayerInformation.BothPlayersDead)
        {
            if (DialogueSystem.Instance != null)
            {
                DialogueSystem.Instance.gameObject.SetActive(false);
            }

            GameMenuInput.instance.ShowFailState();
            
            if (AnalyticsLogger.IsLogging()) {
                AnalyticsLogger.Instance.StopLogging("player death");
            }
        }

        // Endless mode reports the level index and this player's own progress. Other modes report
        // the scene name, the highest progress of either player and this player's equipped items.
        if (GameManager.Instance.CurrentMode == GameMode.EndlessMode)
        {
            Analytics.CustomEvent("playerdiedendless", new Dictionary<string, object>
            {
                {"level", EndlessModeManager.Instance.mCurrentLevel},
                {"progress", mPlayerInfo.Progress},
                {"coop", GameManager.Instance.Multiplayer}
            });
        }
        else
        {
            PlayerShopData playerData = ProfileDataManager.Instance.GetShopData(this.mPlayerInfo.playerNumberInt);
            Analytics.CustomEvent("playerdied", new Dictionary<string, object>
            {
                {"level", SceneManager.GetActiveScene().name},
                {"progress", PlayerInformation.HighestProgress},
                {"coop", GameManager.Instance.Multiplayer},
                {"primary", "e" + playerData.PrimaryWeaponEquipped},
                {"frontslot", "e" + playerData.FrontSlotEquipped},
                {"topslot", "e" + playerData.TopSlotEquipped},
                {"bottomslot", "e" + playerData.BottomSlotEquipped},
                {"rearslot", "e" + playerData.RearSlotEquipped},
                {"armor", "e" + playerData.ArmorEquipped},
            });
        }
    }
    private void Update()
    {
        // While the menu is open, the whole sequence, its timer included, is paused.
        if (GameMenu.Open)
            return;

        if (playerDeathTriggered)
        {
            if (DeathAnimationFinished)
            {
                if (vehicleDestroyed == false)
                {
                    DestroyVehicle();
                }
                return;
            }
            
            // Slow-down: over the first TRANSITION_TIME the scale lerps from 1 to
            // DeathTriggerTimeScale; at 0.175 with the defaults it is 0.75.
            if (currentDeathTime <= TRANSITION_TIME)
            {
                Time.timeScale = Mathf.Lerp(1, DeathTriggerTimeScale, currentDeathTime / TRANSITION_TIME);
                if(AudioMixer!=null)
                    AudioMixer.SetFloat("MasterPitch", Time.timeScale);
            }

            bool doDeathExplosion = false;
            bool doVechicleDamageLvl1 = false;
            bool doVechicleDamageLvl2 = false;
            // An effect fires, at most once per frame, when the timer passes its next slot: start
            // time plus interval times the count fired so far. With the level-2 defaults (start 2,
            // interval 0.5) it fires at 2, 2.5, 3 and so on.
            if (currentDeathTime >= DeathExplosionStartTime + DeathExplosionIntervall * deathExplosionCounter)
            {
                doDeathExplosion = true;
                deathExplosionCounter++;
            }
            if (currentDeathTime >= VehicleDamageLvl1StartTime + VehicleDamageLvl1Intervall * vehicleDamageLvl1Counter)
            {
                doVechicleDamageLvl1 = true;
                vehicleDamageLvl1Counter++;
            }
            if (currentDeathTime >= VehicleDamageLvl2StartTime + VehicleDamageLvl2Intervall * vehicleDamageLvl2Counter)
            {
                doVechicleDamageLvl2 = true;
                vehicleDamageLvl2Counter++;
            }

            // Effects firing in the same frame share one random point, which is offset only by the
            // position, not rotated by this transform.
            if (doDeathExplosion || doVechicleDamageLvl1 || doVechicleDamageLvl2)
            {
                Vector3 randomPoint = SelectRandomMeshPoints.GetRandomPointInsideConvex(VehicleCollider.sharedMesh);
                Vector3 randomPointWorld = transform.position + randomPoint;

                if (doDeathExplosion)
                {
                    GameObject deathExplosion = DeathExplosion.Spawn(randomPointWorld);
                    // Parenting keeps the effect moving with the vehicle.
                    deathExplosion.transform.parent = gameObject.transform;
                }
                if (doVechicleDamageLvl1)
                {
                    GameObject vehicleDamage = VehicleDamageLvl1.Spawn(randomPointWorld);
                    vehicleDamage.transform.parent = gameObject.transform;
                }
                if (doVechicleDamageLvl2)
                {
                    GameObject vehicleDamage = VehicleDamageLvl2.Spawn(randomPointWorld);
                    vehicleDamage.transform.parent = gameObject.transform;
                }
            }

            // The timer uses scaled delta time, so during the slow-down it advances more slowly
            // than real seconds.
            currentDeathTime += Time.deltaTime;
            if (currentDeathTime >= DeathDuration && vehicleDestroyed == false)
            {
                DestroyVehicle();
            }

            // Speed-up: past DeathDuration the scale lerps from DeathTriggerTimeScale back to 1
            // over TRANSITION_TIME, then is set to exactly 1 and the sequence is marked finished.
            if (vehicleDestroyed && DeathAnimationFinished == false)
            {
                if (currentDeathTime - DeathDuration <= TRANSITION_TIME)
                {
                    Time.timeScale = Mathf.Lerp(DeathTriggerTimeScale, 1, (currentDeathTime - DeathDuration) / TRANSITION_TIME);
                    if(AudioMixer!=null)
                        AudioMixer.SetFloat("MasterPitch", Time.timeScale);
                }

                currentDeathTime += Time.deltaTime;
                if (currentDeathTime - DeathDuration > TRANSITION_TIME)
                {
                    Time.timeScale = 1;
                    if(AudioMixer!=null)
                        AudioMixer.SetFloat("MasterPitch", Time.timeScale);

                    DeathAnimationFinished = true;

                    Debug.Log("Player " + this.mPlayerInfo.playerNumberInt + " setting DeathAnimationFinished = true");
                }
            }
        }
    }
    /// <summary>
    /// Wrecks the vehicle once. It runs the destroy animation, disables driving, removes the
    /// wheels, hides this player's game UI and starts the partner's health transfer animation.
    /// </summary>
    private void DestroyVehicle()
    {
        vehicleDestroyed = true;
        
        VehicleDestroyAnimation vehicleExplode = GetComponent<VehicleDestroyAnimation>();
        vehicleExplode.Explode();

        VehicleControler vehicle = GetComponent<VehicleControler>();
        vehicle.enabled = false;

        // Destroy seperate wheels
        var wheels = GetComponentsInChildren<VehicleWheel>();
        // VehicleWheel components are removed first, then the four wheel objects referenced by the
        // controller.
        for (var i = wheels.Length - 1; i >= 0; i--) {
            Destroy(wheels[i]);
        }
        Destroy(vehicle.Wheel_BL.gameObject);
        Destroy(vehicle.Wheel_BR.gameObject);
        Destroy(vehicle.Wheel_FL.gameObject);
        Destroy(vehicle.Wheel_FR.gameObject);

        // Extra angular drag damps the wreck's spin until DelayedSetToKinematic freezes it.
        mRb.angularDrag = 3;
        StartCoroutine(DelayedSetToKinematic());

        // The debris material and the DeadPlayerVehicle layer are applied only when both a
        // collider and a material are assigned.
        if (VehicleCollider != null && DebrisMaterial != null)
        {
            VehicleCollider.material = DebrisMaterial;
            VehicleCollider.gameObject.layer = LayerMask.NameToLayer("DeadPlayerVehicle");
        }

        if (mPlayerInfo == PlayerInformation.playerOne) {
            GameConsole.instance.ShowPlayerGameUI(false, 0);
            if (PlayerInfoGUI.playerTwo != null)
            {
                PlayerInfoGUI.playerTwo.StartHealthTransferAnimation(false);
            }

        }
        else if (mPlayerInfo == PlayerInformation.playerTwo) {
            GameConsole.instance.ShowPlayerGameUI(false, 1);
            if (PlayerInfoGUI.playerOne != null)
            {
                PlayerInfoGUI.playerOne.StartHealthTransferAnimation(false);
            }

        }


        // With the last player down, every shredder backs off and stops. The menu then opens after
        // KillCamTime if the kill camera started, or after 2 seconds if it did not.
        if (PlayerInformation.BothPlayersDead)
        {
            //kill and clear shredders
            Shredder[] shredders = GameObject.FindObjectsOfType<Shredder>();
            for (int i = 0; i < shredders.Length; i++)
            {
                shredders[i].BackOff();
                shredders[i].StopShedder();
            }


            bool killCamStarted = KillCamera.instance.StartKillCam(this.gameObject.transform);
            if (killCamStarted == true)
            {
                Invoke("OpenMenu", KillCamTime);
            }
            else
            {
                Invoke("OpenMenu", 2f);
            }
        }
    }

    IEnumerator DelayedSetToKinematic()
    {
        // Waits half a second of scaled time, then makes the body kinematic and disables every
        // collider on this object and its children.
        yield return new WaitForSeconds(0.5f);
        mRb.isKinematic = true;

        Collider[] colliders = GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }
    }
    void OpenMenu()
    {
        // In endless mode an open menu is toggled and the run is finished; otherwise the menu is
        // toggled only if it is not already open.
        if (EndlessModeManager.hasInstance)
        {
            if (GameMenu.Open)
                GameMenuInput.instance.ToggleGameMenu(false);
            EndlessModeManager.Instance.GameFinished();
        }
        else
        {
            if (!GameMenu.Open)
                GameMenuInput.instance.ToggleGameMenu(false);
        }
    }
}
