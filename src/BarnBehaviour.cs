/*
 * Captures player buggies that drive into a trigger volume, holds them while a timed door, sound
 * and equipment sequence plays, then launches them back out. OnTriggerEnter kills entering enemies
 * and, for each living player, freezes the vehicle, tweens its rigidbody to a reset pose and
 * records it in a static list that every barn instance shares. Once every living player is
 * captured, BarndoorLogic closes the back doors and after a delay opens the front ones. It then
 * either equips and releases the buggies itself, or hands over to a slot machine whose finished
 * event calls OnSlotmachineFinished to release them. Loading a scene resets the static state.
 */
using DG.Tweening;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BarnBehaviour : MonoBehaviour
{
	/// <summary>
	/// Set true while buggies are held, but only when DeactivateBuggyInput is on. It is cleared
	/// when the buggies are released or a scene loads.
	/// </summary>
	public static bool BuggyInsideAndDeactivateInput;

    public Animator[] BackBarndoorAnimators;
    public Animator[] FrontBarndoorAnimators;
    public float BarnDoorDelay = 4f;

    
    public Transform SinglePlayerResetPos;
    public Transform MultiPlayerResetPos1;
    public Transform MultiPlayerResetPos2;

    public GameObject EquipPrefab;
    public string EquipInSlot;
    public Sprite EquipmentIcon;

    public GameObject BlockingColliderEntrance;

    public int EquipmentBuyIndex = -1;

    public GameObject PushForceArea;

    public bool DeactivateBuggyInput = true;

    AudioSource BarndoorSound;
    AudioSource EquipSound;
    AudioSource ChickenSound;

    bool triggered = false;
    /// <summary>
    /// Because this list is static, a buggy captured by another barn instance still counts toward
    /// the two needed. Its order decides which multiplayer reset pose each buggy gets.
    /// </summary>
    static List<Rigidbody> capturedBuggies = new List<Rigidbody>();

    public static bool HasCapturedBuggie()
    {
        return capturedBuggies.Count > 0;
    }

    private void Awake()
    {
        // Each instance clears the shared static state whenever a new scene finishes loading.
        SceneManager.sceneLoaded += OnSceneWasLoaded;
    }

    void OnSceneWasLoaded(Scene a, LoadSceneMode m)
    {
        BuggyInsideAndDeactivateInput = false;
        capturedBuggies = new List<Rigidbody>();
    }

    void Start()
    {
        for (int i = 0; i < BackBarndoorAnimators.Length; i++)
        {
            BackBarndoorAnimators[i].SetTrigger("open");
        }

        // Depends on component order on this object: the first AudioSource is the door, the second
        // the equipment and the third the chicken. With fewer than three the indexing throws.
        BarndoorSound = GetComponents<AudioSource>()[0];
        EquipSound = GetComponents<AudioSource>()[1];
        ChickenSound = GetComponents<AudioSource>()[2];
    }

    public void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("enemy"))
        {
            Damageable dmg = other.gameObject.GetComponentInParent<Damageable>();
            if(dmg != null)
			    dmg.DieSimple();
        }

        PlayerInformation player = other.GetComponentInParent<PlayerInformation>();

        // triggered becomes true synchronously on the first line of BarndoorLogic, so once the
        // sequence starts, later entries are ignored.
        if (!triggered && other.gameObject.CompareTag("player") && player!= null && !player.Dead)
        {
            // Stop player vehicle
            VehicleControler vc = other.GetComponentInParent<VehicleControler>();
            if(vc != null)
            {
                // Started on every qualifying entry, even when this buggy is already captured.
                StartCoroutine(StopVehicleWheels(vc));
            }

            Rigidbody buggie = other.gameObject.GetComponentInParent<Rigidbody>();

            if (buggie != null && !capturedBuggies.Contains(buggie))
            {
                // With one living player the single-player pose is used. With both alive, the
                // first buggy captured takes pose 1 and the second takes pose 2.
                Transform pos = SinglePlayerResetPos;

                if (PlayerInformation.BothPlayersAlive)
                {
                    if(capturedBuggies.Count == 0)
                        pos = MultiPlayerResetPos1;
                    else
                        pos = MultiPlayerResetPos2;
                }

                // Made kinematic so physics does not fight the tweens. It stays kinematic until it
                // is released.
                buggie.isKinematic = true;

                // Moves into place over 0.5 s with an ease-out curve, while the rotation takes 1
                // s.
                buggie.transform.DOMove(pos.position, 0.5f).SetEase(Ease.OutCubic);
                buggie.transform.DORotateQuaternion(pos.rotation, 1f);

                Droneyard dy = buggie.GetComponentInChildren<Droneyard>();
                if (dy != null)
                {
                    dy.StopDroneShooting();
                }

                capturedBuggies.Add(buggie);
            }

            // Example: with two players alive, the first entry leaves the count at 1 and nothing
            // starts; the second brings it to 2 and the sequence begins. With one player, the
            // first capture starts it.
            if(!PlayerInformation.BothPlayersAlive || capturedBuggies.Count == 2)
                StartCoroutine(BarndoorLogic());
        }
    }

    IEnumerator StopVehicleWheels(VehicleControler vc)
    {
        // Zeroes the torques every frame for about two seconds of game time, so torque set again
        // in later frames is cleared.
        float t = 2f;

        while(t > 0f)
        {
            vc.SetTorquesToZero();

            t -= Time.deltaTime;

            yield return null;
        }
    }

    IEnumerator BarndoorLogic()
    {
        // Set before the first yield, so it already applies when the OnTriggerEnter call that
        // started this coroutine returns.
        triggered = true;

		if (DeactivateBuggyInput)
			BuggyInsideAndDeactivateInput = true;

        BlockingColliderEntrance.SetActive(true);

        for (int i = 0; i < BackBarndoorAnimators.Length; i++)
        {
            BackBarndoorAnimators[i].ResetTrigger("open");
            BackBarndoorAnimators[i].SetTrigger("close");
        }

        BarndoorSound.pitch = 1;
        BarndoorSound.Play();

        for(int i = 0; i < capturedBuggies.Count; i++)
        {
            VehicleControler vehicleController = capturedBuggies[i].GetComponent<VehicleControler>();

            if (vehicleController != null && vehicleController.Gun != null)
            {
                vehicleController.Gun.Shoot(false);
            }
        }

        // Timeline with the default BarnDoorDelay of 4: chicken at 1 s, equip sound at 2 s, fast
        // door sound at 3.5 s and front doors opening at 4 s. In general the front doors open at
        // BarnDoorDelay seconds.
        yield return new WaitForSeconds(1f);

        ChickenSound.Play();

        yield return new WaitForSeconds(1f);

        EquipSound.Play();

        yield return new WaitForSeconds(BarnDoorDelay-2.5f);

        BarndoorSound.pitch = 2.5f;
        BarndoorSound.Play();

        yield return new WaitForSeconds(.5f);

        for (int i = 0; i < FrontBarndoorAnimators.Length; i++)
        {
            FrontBarndoorAnimators[i].ResetTrigger("close");
            FrontBarndoorAnimators[i].SetTrigger("open");
        }

        // CHECK IF WE ARE IN A SLOTMACHINE LEVEL BOIS
        SlotMachineManager slotmachine = FindObjectOfType<SlotMachineManager>();
        
        // When the scene has no slot machine, the barn releases the buggies itself. Otherwise they
        // stay kinematic until the slot machine's finished event fires.
        if(slotmachine == null)
        {
            yield return new WaitForSeconds(.25f);
            VehicleSlot slot = ShopData.StringToVehicleSlot(EquipInSlot);

            for (int i = 0; i < capturedBuggies.Count; i++)
            {
                VehicleControler vehicleController = capturedBuggies[i].GetComponent<VehicleControler>();
                vehicleController.BlockWheels();
                // Looked up on the rigidbody's own object, not on its parents.
                PlayerInformation playerInfo = capturedBuggies[i].GetComponent<PlayerInformation>();

                // A negative EquipmentBuyIndex skips equipping. Otherwise the weapon is fitted,
                // and only when the shop reports status 0 for that item is it also bought and
                // equipped in the shop data for that player.
                if (EquipmentBuyIndex >= 0)
                {
                    vehicleController.EquipWeapon(EquipPrefab, EquipInSlot, EquipmentIcon, 1);
                    if (ShopData.GetUpgradeStatus(playerInfo.playerNumber, slot, EquipmentBuyIndex) == 0)
                    {
                        ShopData.BuyItem(playerInfo.playerNumber, slot, EquipmentBuyIndex);
                        ShopData.EquipItem(playerInfo.playerNumber, slot, EquipmentBuyIndex);
                    }
                }

                capturedBuggies[i].isKinematic = false;
                Droneyard dyard = capturedBuggies[i].GetComponentInChildren<Droneyard>();
                if (dyard != null)
                {
                    dyard.StartDroneShooting();
                }
                // Release: physics comes back on, drones resume and each buggy is pushed out at 25
                // units/s along its own forward direction.
                capturedBuggies[i].velocity = capturedBuggies[i].transform.forward * 25f;
            }

			BuggyInsideAndDeactivateInput = false;
			// A new list rather than Clear, so the next barn starts counting captures from zero.
			capturedBuggies = new List<Rigidbody>();
			PushForceArea.SetActive(true);

            yield return new WaitForSeconds(2f);

            // Deactivating the object ends this coroutine and turns off the trigger.
            gameObject.SetActive(false);
        }

        if(slotmachine != null)
        {
            // REACTIVATE DEFAULT CURSOR
            KeyTipManager.SetCursorUseCrosshair(false, true);

            slotmachine.InitializeSlotmachineForNextLevel();
            // The captured buggies stay kinematic and in the shared list until this event fires.
            slotmachine.OnSlotmachineFinished += OnSlotmachineFinished;
        }
    }

    void OnSlotmachineFinished()
    {
        // Same release as the path without a slot machine, but with no equipping, followed by
        // restoring the crosshair cursor.
        for (int i = 0; i < capturedBuggies.Count; i++)
        {
            capturedBuggies[i].isKinematic = false;
            Droneyard dyard = capturedBuggies[i].GetComponentInChildren<Droneyard>();
            if (dyard != null)
            {
                dyard.StartDroneShooting();
            }
            capturedBuggies[i].velocity = capturedBuggies[i].transform.forward * 25f;
        }

        BuggyInsideAndDeactivateInput = false;
        capturedBuggies = new List<Rigidbody>();
        PushForceArea.SetActive(true);

        KeyTipManager.SetCursorUseCrosshair(true, true);

        gameObject.SetActive(false);
    }
}
