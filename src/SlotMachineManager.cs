/*
 * Runs the slot machine that opens between endless-mode waves. It builds a level-filtered,
 * weighted pool of equipment, fills four windows with five items and one incentive each, and hands
 * them to SlotMachineUI, then reacts to the UI's reroll, selection and close events. Start assigns
 * item levels, sets up the weighted selectors, subscribes to the events, equips the start
 * equipment and starts the first countdown. InitializeSlotmachineForNextLevel must run before any
 * reroll or selection, because it builds the pool and the machine contents. A selection equips the
 * buggy at once and stores power-ups, which FinallyCloseSlotmachine applies after the closing
 * tween before starting the next countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using DG.Tweening;
using PlatformPC;

public class SlotMachineManager : MonoBehaviour
{
	/// <summary>
	/// GetRandomData builds this many windows, each with its own incentive; the analytics in
	/// OnSlotSelected reads windows 0 to 3.
	/// </summary>
	public const int NUMBER_OF_SLOT_WINDOWS = 4;
	/// <summary>
	/// Number of items drawn per window; when the level pool has fewer entries than this,
	/// duplicates are allowed.
	/// </summary>
	public const int ITEMS_PER_SLOT_WINDOW = 5;
	/// <summary>
	/// Set by InitializeSlotmachineForNextLevel and cleared by FinallyCloseSlotmachine and Start;
	/// HideAndPause only toggles the UI while it is set.
	/// </summary>
	public static bool SlotMachinUIInProgress = false;
	
	
	public delegate void SlotmachineFinished();
	
	/// <summary>
	/// Invoked once when the machine finishes closing and then set to null, so a listener must
	/// subscribe again for each opening.
	/// </summary>
	public SlotmachineFinished OnSlotmachineFinished;
	
	[System.Serializable]
	public struct Incentive
	{
		/// <summary>
		/// Weight of this entry in weightedSelectionIncentives, matched by array position.
		/// </summary>
		public float RandomnesWeight;
		public IncentiveType IncentiveType;
		/// <summary>
		/// Coins and points add this amount; for Health it is a percentage of MaxHealth.
		/// </summary>
		public int IncentiveValue;
		/// <summary>
		/// For power-up types, this prefab must carry a Collectable, whose ActivatedPowerUp gets
		/// stored.
		/// </summary>
		public GameObject PowerUpPrefab;
	}
	
	
	
	/// <summary>
	/// EquipIncentive handles the values up to Unstopable; INCENTIVE_COUNT (8) only sizes the
	/// default AllIcentives array.
	/// </summary>
	public enum IncentiveType : int
	{
		Coins = 0,
		Points,
		Health,
		DoubleDamage,
		LoveTouch,
		RapidFire,
		SplitFire,
		Unstopable,
		INCENTIVE_COUNT,
		INVALID,
	}
	
	public Incentive[] AllIcentives = new Incentive[(int)IncentiveType.INCENTIVE_COUNT];
	
	public RandomPrefabSpawner RandomMusicPrefabSpawner;
	
	public SlotMachineUI SlotMachineUI;
	public EndlessModeWaveCountdown EndlessModeWaveCountdown;
	public int CurrentLevel = 0;
	
	// we are using seperate sound sources here because we need to play the close sound
	// after the slot machine is deactivated.
	public AudioSource SlotmachineMusic;
	public AudioSource SlotmachineOpenSound;
	public AudioSource SlotmachineCloseSound;
	
	public AudioSource[] EquipSounds;
	/// <summary>
	/// Each entry groups the equipment for one vehicle slot; Start writes ItemLevel into every
	/// entry.
	/// </summary>
	public EquipmentSlots[] AllEquipmentSlots = new EquipmentSlots[6];

	/// <summary>
	/// Equipped on both buggies in Start, without a sound.
	/// </summary>
	public RandomSlot[] StartEquipment;

	[System.Serializable]
	public struct EquipmentSlots
	{
		public VehicleSlot EquipInSlot;
		public float RandomnesWeight;
		public Equipment[] equipments;
	}
	
	/// <summary>
	/// Total equipment over all slots, summed in Start. Each equipment adds at most one entry to
	/// the level pool, so this bounds both the pool and its selector.
	/// </summary>
	private int equipmentCount;
	
	[System.Serializable]
	public struct Equipment
	{
		public float RandomnesWeight;
		public Sprite EquipmentIcon;
		public Sprite BannerIcon;
		/// <summary>
		/// For armor only Upgrades[0] is read, because the armor tiers are separate Equipment
		/// entries.
		/// </summary>
		public EquipmentUpgrade[] Upgrades;
	}
	
	
	[System.Serializable]
	public struct EquipmentUpgrade
	{
		/// <summary>
		/// Level from which this upgrade enters the pool; a negative value keeps it out at every
		/// level.
		/// </summary>
		public int LevelAvalible;
		[HideInInspector]
		public int ItemLevel;
		public GameObject EquipPrefab;
	}
	
	[System.Serializable]
	public struct RandomSlot
	{
		public float RandomnesWeight;
		
		public VehicleSlot EquipInSlot;
		public GameObject EquipPrefab;
		
		public Sprite EquipmentIcon;
		public Sprite BannerIcon;
		
		public int ItemLevel;
		
		/// <summary>
		/// Copies one upgrade of one equipment. The weight is the mean of the equipment's weight
		/// and the slot's weight, e.g. 2 and 4 give 3.
		/// </summary>
		public RandomSlot(EquipmentSlots equipmentSlot, int equipmentsIndex, int upgradesIndex)
		{
			EquipInSlot = equipmentSlot.EquipInSlot;
			
			EquipmentIcon = equipmentSlot.equipments[equipmentsIndex].EquipmentIcon;
			BannerIcon = equipmentSlot.equipments[equipmentsIndex].BannerIcon;
			
			EquipPrefab = equipmentSlot.equipments[equipmentsIndex].Upgrades[upgradesIndex].EquipPrefab;
			ItemLevel = equipmentSlot.equipments[equipmentsIndex].Upgrades[upgradesIndex].ItemLevel;
			
			RandomnesWeight = (equipmentSlot.equipments[equipmentsIndex].RandomnesWeight + equipmentSlot.RandomnesWeight) /2;
		}
	}
	
	/// <summary>
	/// Index i here refers to equipmentSelectionForLevel[i], so both must be rebuilt together.
	/// </summary>
	private CarrotWeightedSelection weigthetSelectionEquipment;
	private CarrotWeightedSelection weightedSelectionIncentives;
	
	List<RandomSlot> equipmentSelectionForLevel;
	
	
	/// <summary>
	/// Contents per window and item as shown in the UI; rerolls replace them.
	/// </summary>
	RandomSlot[][] equipmentsInMachine;

	RandomIncentive[] incentivesInMachine;
	
	public struct RandomIncentive
	{
		public IncentiveType IncentiveType;
		public int IncentiveValue;
		public GameObject PowerUpPrefab;
	}
	
	bool playerOneSelected = false;
	bool playerTwoSelected = false;
	
	/// <summary>
	/// The setter also mirrors the value to SlotMachineUI.
	/// </summary>
	bool PlayerOneSelected
	{
		get
		{
			return playerOneSelected;
		}
		set
		{
			playerOneSelected = value;
			SlotMachineUI.PlayerOneSelected = value;
		}
	}
	
	bool PlayerTwoSelected
	{
		get
		{
			return playerTwoSelected;
		}
		set
		{
			playerTwoSelected = value;
			SlotMachineUI.PlayerTwoSelected = value;
		}
	}
	
	/// <summary>
	/// Pending power-ups, where PUType None means none; they are applied only in
	/// FinallyCloseSlotmachine.
	/// </summary>
	PowerUp.PowerUpParameters player1PowerUp;
	PowerUp.PowerUpParameters player2PowerUp;
	
	
	
	/// <summary>
	/// Only RerollSlotMachine changes this, so the reroll price keeps rising across levels.
	/// </summary>
	int RerollsUsed = 0;
	public int RerollBasePrice = 150;
	public int RerollAddPricePerRoll = 75;
	
	// Use this for initialization
	void Start()
	{
		CurrentLevel = 0;
		SlotMachinUIInProgress = false;
		
		// Only ever added to, so the sum is right only if Start runs once.
		foreach (EquipmentSlots equipSlot in AllEquipmentSlots)
			equipmentCount += equipSlot.equipments.Length;
		
		// Set levels
		for (int i = 0; i < AllEquipmentSlots.Length; i++)
		{
			// Armor tiers get levels 1, 2, 3… by equipment index on their first upgrade; other
			// equipment gets levels by upgrade index, e.g. Upgrades[2] gets 3. Indexed writes
			// change the array's structs themselves, which a foreach copy would not.
			if (AllEquipmentSlots[i].EquipInSlot == VehicleSlot.Armor)
			{
				for (int j = 0; j < AllEquipmentSlots[i].equipments.Length; j++)
					AllEquipmentSlots[i].equipments[j].Upgrades[0].ItemLevel = j + 1;
			}
			else
			{
				for (int j = 0; j < AllEquipmentSlots[i].equipments.Length; j++)
					for (int k = 0; k < AllEquipmentSlots[i].equipments[j].Upgrades.Length; k++)
						AllEquipmentSlots[i].equipments[j].Upgrades[k].ItemLevel = k + 1;
			}
		}

		// Left empty here; InitializeSlotmachineForNextLevel fills the weights for each level.
		weigthetSelectionEquipment = new CarrotWeightedSelection((uint)equipmentCount);
		weigthetSelectionEquipment.clear();
		
		
		weightedSelectionIncentives = new CarrotWeightedSelection((uint)AllIcentives.Length);
		
		for (int i = 0; i < AllIcentives.Length; i++)
			weightedSelectionIncentives.setElemetWeight(i, AllIcentives[i].RandomnesWeight);
		
		SlotMachineUI.OnReroll += RerollSlotMachine;
		SlotMachineUI.OnRerollSingelSlot += RerolSlotWithIndex;
		SlotMachineUI.OnSlotSelected += OnSlotSelected;
		SlotMachineUI.OnCloseSlotMachine += CloseSlotMachine;
		EndlessModeWaveCountdown.OnCountDownFinisched += OnCountDownFinisched;
		
		foreach(var item in StartEquipment)
		{
			EquipBuggy(item, PlayerInformation.playerOne, false);
			// Player two is equipped only if their controller is active.
			if(PressureInputManager.PlayerTwoActive)
			{
				EquipBuggy(item, PlayerInformation.playerTwo, false);
			}
		}


		SlotMachineUI.Init(RerollBasePrice);

		// The countdown for level 0 starts once loading has finished.
		StartCoroutine(StartSlotmachineCountDown());
	}
	
	/// <summary>
	/// Opens the machine for the next level; the first call gives level 1.
	/// </summary>
	public void InitializeSlotmachineForNextLevel()
	{
		RectTransform rect = SlotMachineUI.GetComponent<RectTransform>();
		
		CurrentLevel++;
		
		PlayerOneSelected = false;
		PlayerTwoSelected = false;
		
		player1PowerUp.PUType = PowerUp.PowerUpType.None;
		player2PowerUp.PUType = PowerUp.PowerUpType.None;
		
		// Pool and weights are rebuilt here so their indices line up.
		weigthetSelectionEquipment.clear();
		equipmentSelectionForLevel = GetEquipmentSelection(CurrentLevel);
		
		for (int i = 0; i < equipmentSelectionForLevel.Count; i++)
			weigthetSelectionEquipment.setElemetWeight(i, equipmentSelectionForLevel[i].RandomnesWeight);
		
		SlotMachineUI.Reset();
		
		// Pops in from 30% scale; DOKill first stops any scale tween still running on it.
		rect.localScale = Vector3.one * 0.3f;
		rect.DOKill();
		rect.DOScale(Vector3.one, 1f).SetEase(Ease.OutElastic);

		SlotmachineOpenSound.Play();
		
		SlotMachineUI.gameObject.SetActive(true);

		SlotMachinUIInProgress = true;
		
		equipmentsInMachine = GetRandomData();
		incentivesInMachine = GetRandomIncentives();
		
		SlotMachineUI.SetData(equipmentsInMachine, incentivesInMachine);
		
		PlayerInfoGUI.SetSlotmachineUI(true);
		StartSlotmachineMusic();
		
		// The hint dialogue is queued once, at level 5.
		if(CurrentLevel == 5)
		{
			DialogueSystem.Instance.QueueDialogue(StringIdentifier.SlotMachine_Cancel_Hint, "ED0", 10);
		}

		// Controllers stay on menu controls until CloseSlotMachine switches them back.
		InputAdapter.SetActionSetForAllControllers(InputAdapterSteamController.ActionSets.MenuControls);
		

	}
	
	void StartSlotmachineMusic()
	{
		if (MusicManager.instance != null)
			MusicManager.instance.ReplacePlayingMusic(SlotmachineMusic);
	}

	public void HideAndPause(bool hiddeAndPause)
	{
		// The UI is only re-shown while the machine is open, so a closed machine stays hidden.
		if(SlotMachinUIInProgress)
			SlotMachineUI.gameObject.SetActive(!hiddeAndPause);
		
		EndlessModeWaveCountdown.HideAndPause(hiddeAndPause);
	}

	/// <summary>
	/// Waits while the loading screen is visible, then starts the countdown for CurrentLevel; runs
	/// from Start and after each close.
	/// </summary>
	IEnumerator StartSlotmachineCountDown()
	{
		while (ScenePreloader.sLoadingScreenVisible)
			yield return null;

		EndlessModeWaveCountdown.InitAndStart(CurrentLevel);
	}
	
	/// <summary>
	/// For player 1, returns whether they are alive; for player 2, whether their controller is
	/// active and they are alive; any other number gives false.
	/// </summary>
	public static bool IsPlayerActive(int player)
	{
		bool isPlayerActive = false;
		
		if (player == 1)
			return PlayerInformation.PlayerOneAlive;
		
		if (player == 2)
			return (PressureInputManager.PlayerTwoActive && PlayerInformation.PlayerTwoAlive);
		
		return isPlayerActive;
	}
	
	
	public void RerollSlotMachine()
	{
		equipmentsInMachine = GetRandomData();
		incentivesInMachine = GetRandomIncentives();
		
		SlotMachineUI.SetRerollData(equipmentsInMachine, incentivesInMachine);
		RerollsUsed++;
		// Example: after the first reroll the price is 150 + 75 × 1 = 225, then 300.
		SlotMachineUI.SetNewRerollPrice(RerollBasePrice + RerollAddPricePerRoll * RerollsUsed);
		SlotMachineUI.StartSlotMachine();
	}
	
	/// <summary>
	/// Redraws one window and its incentive; the incentive is not checked against the other
	/// windows, so its type may repeat.
	/// </summary>
	public void RerolSlotWithIndex(int index)
	{
		equipmentsInMachine[index] = GetRandomWindowData();
		incentivesInMachine[index] = GetRandomIncentive();
		SlotMachineUI.SetRerollData(equipmentsInMachine[index], incentivesInMachine[index], index);
		SlotMachineUI.StartSlotMachine(index);
		
	}
	
	public void OnSlotSelected(Rewired.Player player, int windowIndex, int slotIndex)
	{
		PlayerInformation playerInfo;
		
		// Any player other than PlayerOne is treated as player two.
		if (player == PressureInputManager.PlayerOne)
		{
			playerInfo = PlayerInformation.playerOne;
			PlayerOneSelected = true;
		}
		else
		{
			playerInfo = PlayerInformation.playerTwo;
			PlayerTwoSelected = true;
		}
		
		RandomSlot selected = equipmentsInMachine[windowIndex][slotIndex];
		// The item is equipped at once with a sound, while power-up incentives are only stored
		// until closing.
		EquipBuggy(selected, playerInfo, true);
		EquipIncentive(incentivesInMachine[windowIndex], playerInfo);
		
		// With two active players, the machine closes when both have picked, or when one has
		// picked and the other is skipping. Otherwise the picker's selector is turned off and the
		// picked window is redrawn for the other player.
		if (IsPlayerActive(1) && IsPlayerActive(2))
		{
			if ((PlayerOneSelected && PlayerTwoSelected) || (PlayerOneSelected && SlotMachineUI.Player2_isSkipping) || (PlayerTwoSelected && SlotMachineUI.Player1_isSkipping))
				CloseSlotMachine();
			else
			{
				SlotMachineUI.DeactivateSelector(player);
				RerolSlotWithIndex(windowIndex);
			}
			
		}
		else
			CloseSlotMachine();
		
		
		string name = "slotmachineselected";
		
		// The UI still holds all four windows here, because it is only deactivated when the
		// closing tween completes.
		Dictionary<string, object> data = new Dictionary<string, object>();
		
		data.Add("equipselected", GetEquipName(selected));
		data.Add("equipslot1", GetEquipName(SlotMachineUI.GetAvailableSlotDataForWindow(0)));
		data.Add("equipslot2", GetEquipName(SlotMachineUI.GetAvailableSlotDataForWindow(1)));
		data.Add("equipslot3", GetEquipName(SlotMachineUI.GetAvailableSlotDataForWindow(2)));
		data.Add("equipslot4", GetEquipName(SlotMachineUI.GetAvailableSlotDataForWindow(3)));

		Analytics.CustomEvent(name, data);
		
	}

	string GetEquipName(RandomSlot slot)
	{
		// Armor is named by its level, e.g. armor2; other items by their prefab name.
		if(slot.EquipInSlot == VehicleSlot.Armor)
			return "armor" + slot.ItemLevel;
		return slot.EquipPrefab.name;
	}

	public void OnCountDownFinisched()
	{
		// Restores normal time speed, then spawns music after the fade time.
		Time.timeScale = 1;
		RandomMusicPrefabSpawner.SpawnNewDelayed(PowerupGUI.MUSIC_FADE_OVER_TIME);
	}
	
	void CloseSlotMachine()
	{
		InputAdapter.SetActionSetForAllControllers(InputAdapterSteamController.ActionSets.InGameControls);
		RectTransform rect = SlotMachineUI.GetComponent<RectTransform>();
		
		rect.DOKill(); // needed because on the first selelection the scaling seems to interupt the freeze
		// Shrinks to half scale; FinallyCloseSlotmachine runs only when the tween completes.
		rect.DOScale(Vector3.one * 0.5f, 1f).SetEase(Ease.InElastic, 0.5f).OnComplete(FinallyCloseSlotmachine);



	}
	
	void FinallyCloseSlotmachine()
	{
		// only apply the power up at the end so the power ups won't activate in the slotmachine wich look funny
		if (player1PowerUp.PUType != PowerUp.PowerUpType.None)
		{
			ApplyPowerUp(PlayerInformation.playerOne.gameObject, player1PowerUp);
		}

		// Player two's power-up is dropped if their controller is inactive.
		if (player2PowerUp.PUType != PowerUp.PowerUpType.None && PressureInputManager.PlayerTwoActive)
		{
			ApplyPowerUp(PlayerInformation.playerTwo.gameObject, player2PowerUp);
		}

		SlotMachineUI.gameObject.SetActive(false);


		SlotMachinUIInProgress = false;

		PlayerInfoGUI.SetSlotmachineUI(false);

		StopSlotmachineMusic();

		StartCoroutine(StartSlotmachineCountDown());

		if (OnSlotmachineFinished != null)
		{
			OnSlotmachineFinished();
			OnSlotmachineFinished = null;
		}

		SlotmachineCloseSound.Play();
	}
	
	void StopSlotmachineMusic()
	{
		SlotmachineMusic.Stop();
	}
	
	void EquipIncentive(RandomIncentive selectedIncentive, PlayerInformation playerInfo)
	{
		
		switch (selectedIncentive.IncentiveType)
		{
			// Coins go to every active player, whoever picked.
			case IncentiveType.Coins:
			if (IsPlayerActive(1))
				PlayerInformation.playerOne.Gold += selectedIncentive.IncentiveValue;
			
			if (IsPlayerActive(2))
				PlayerInformation.playerTwo.Gold += selectedIncentive.IncentiveValue;
			break;
			
			case IncentiveType.Points:
			// Points go to the shared level score and total score.
			PlayerInformation.LevelScore += selectedIncentive.IncentiveValue;
			PlayerInformation.TotalScore += selectedIncentive.IncentiveValue;
			break;
			
			case IncentiveType.Health:
			// Example: a value of 25 with MaxHealth 200 adds 50 to the picking player.
			playerInfo.Health += (playerInfo.MaxHealth * (selectedIncentive.IncentiveValue /100.0f));
			break;
			
			case IncentiveType.DoubleDamage:
			case IncentiveType.LoveTouch:
			case IncentiveType.RapidFire:
			case IncentiveType.SplitFire:
			case IncentiveType.Unstopable:
			
			// A later pick by the same player replaces the pending power-up.
			if (playerInfo == PlayerInformation.playerOne)
				player1PowerUp = selectedIncentive.PowerUpPrefab.GetComponent<Collectable>().ActivatedPowerUp;
			else
				player2PowerUp = selectedIncentive.PowerUpPrefab.GetComponent<Collectable>().ActivatedPowerUp;
			
			break;
		}
	}
	
	void ApplyPowerUp(GameObject playerVehicle, PowerUp.PowerUpParameters powerUpParmanters)
	{
		// Each application adds a new PowerUp component.
		PowerUp PU = playerVehicle.AddComponent<PowerUp>();
		PU.Params = powerUpParmanters;
	}

	void EquipBuggy(RandomSlot selectedItem, PlayerInformation playerInfo, bool playSound)
	{
		if (selectedItem.EquipInSlot == VehicleSlot.Armor)
		{
			// SetBuggyLevel takes a zero-based level, hence ItemLevel - 1.
			playerInfo.SetBuggyLevel(selectedItem.ItemLevel - 1);
			BuggyArmorControl bac = playerInfo.GetComponent<BuggyArmorControl>();
			
			if (bac != null)
				bac.SetArmor(selectedItem.ItemLevel);
			else
				Debug.LogError("BuggyArmorControl missing!");
		}
		else
		{
			// Weapons are equipped through VehicleControler under the slot's string name.
			string slot = ShopData.VehicleSlotToString(selectedItem.EquipInSlot);
			VehicleControler vc = playerInfo.GetComponent<VehicleControler>();
			vc.EquipWeapon(selectedItem.EquipPrefab, slot, selectedItem.EquipmentIcon, selectedItem.ItemLevel);
		}
		
		
		// PlaySound
		if (playSound)
			EquipSounds[Random.Range(0, EquipSounds.Length)].Play();
	}
	
	
	
	/// <summary>
	/// Builds the level pool. Each armor slot contributes only its highest-index armor whose first
	/// upgrade is unlocked. Every other equipment contributes its last unlocked upgrade, e.g.
	/// upgrades unlocked at levels 0, 3 and 6 give Upgrades[1] with ItemLevel 2 at level 4.
	/// </summary>
	List<RandomSlot> GetEquipmentSelection(int level)
	{
		List<RandomSlot> list = new List<RandomSlot>();
		list.Capacity = equipmentCount;
		
		// Get all items that are avaible in this wave
		foreach (EquipmentSlots equipSlot in AllEquipmentSlots)
		{
			if (equipSlot.EquipInSlot == VehicleSlot.Armor)
			{
				for (int j = equipSlot.equipments.Length - 1; j >= 0; j--)
				{
					int itemAvailableL = equipSlot.equipments[j].Upgrades[0].LevelAvalible;
					if (itemAvailableL >= 0 && itemAvailableL <= level)
					{
						// Equipment could be equiped
						RandomSlot item = new RandomSlot(equipSlot, j, 0);
						list.Add(item);
						
						break; // We dont want armor 1 and 2
					}
				}
			}
			else
			{
				for (int j = 0; j < equipSlot.equipments.Length; j++)
				{
					int highestLevelAvaible = -1;
					
					// Check which Upgrade is available at this level
					for (int k = 0; k < equipSlot.equipments[j].Upgrades.Length; k++)
					{
						int currentLevelAvailable = equipSlot.equipments[j].Upgrades[k].LevelAvalible;
						if (currentLevelAvailable >= 0 && currentLevelAvailable <= level)
						{
							highestLevelAvaible = k;
						}
					}
					
					if (highestLevelAvaible != -1)
					{
						// Equipment could be equiped
						RandomSlot item = new RandomSlot(equipSlot, j, highestLevelAvaible);
						list.Add(item);
					}
				}
			}
		}
		return list;
	}
	
	RandomSlot[][] GetRandomData()
	{
		RandomSlot[][] result = new RandomSlot[NUMBER_OF_SLOT_WINDOWS][];
		
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = GetRandomWindowData();
		}
		
		return result;
	}
	
	RandomSlot[] GetRandomWindowData()
	{
		RandomSlot[] result = new RandomSlot[ITEMS_PER_SLOT_WINDOW];
		// Up to 100 draws, rejected duplicates included, fill the five items.
		GetDistinctRandomEquipment(ref result, 0, 100);
		
		return result;
	}
	
	/// <summary>
	/// Fills selectedEquipments from selectedEquipmentIndex onward with one recursion per draw,
	/// retrying at the same index when a draw matches an earlier item's prefab. Every call lowers
	/// recursiveDepth; once that budget runs out, the remaining entries keep their default values.
	/// </summary>
	void GetDistinctRandomEquipment(ref RandomSlot[] selectedEquipments, int selectedEquipmentIndex, int recursiveDepth)
	{
		if (selectedEquipmentIndex >= selectedEquipments.Length || recursiveDepth <= 0)
			return;
		
		RandomSlot randomNumber = GetRandomEquipment();
		
		// The first item is taken without a duplicate check, and so is every item when the pool
		// has fewer than five entries.
		if (selectedEquipmentIndex == 0 || equipmentSelectionForLevel.Count < ITEMS_PER_SLOT_WINDOW)
		{
			// always use the first
			selectedEquipments[selectedEquipmentIndex] = randomNumber;
			GetDistinctRandomEquipment(ref selectedEquipments, ++selectedEquipmentIndex, --recursiveDepth);
			
			// Logged only when the pool has fewer than four entries, once for each recursion that
			// reaches this line.
			if (equipmentSelectionForLevel.Count < (ITEMS_PER_SLOT_WINDOW - 1))
				Debug.LogWarning(string.Format("There are only {0} types of Equipment can't make them distinct because we need {1} items per window.", equipmentSelectionForLevel.Count, ITEMS_PER_SLOT_WINDOW));
		}
		else
		{
			bool unique = true;
			
			for (int i = selectedEquipmentIndex - 1; i >= 0; i--)
			{
				if (selectedEquipments[i].EquipPrefab == randomNumber.EquipPrefab)
				{
					GetDistinctRandomEquipment(ref selectedEquipments, selectedEquipmentIndex, --recursiveDepth);
					unique = false;
					break;
				}
			}
			
			if (unique)
			{
				selectedEquipments[selectedEquipmentIndex] = randomNumber;
				GetDistinctRandomEquipment(ref selectedEquipments, ++selectedEquipmentIndex, --recursiveDepth);
			}
		}
	}
	
	RandomSlot GetRandomEquipment()
	{
		int index = weigthetSelectionEquipment.getElement(Random.Range(0f, 1f));
		return equipmentSelectionForLevel[index];
	}


	RandomIncentive[] GetRandomIncentives()
	{
		RandomIncentive[] selectedIncentives = new RandomIncentive[NUMBER_OF_SLOT_WINDOWS];
		GetDistinctRandomIncentives(ref selectedIncentives, 0, 100);

		return selectedIncentives;
	}

	/// <summary>
	/// Same scheme as GetDistinctRandomEquipment, but it compares incentive types and has no
	/// small-pool exception. With fewer than four drawable types the budget runs out, and the last
	/// windows keep default values (type Coins, value 0).
	/// </summary>
	void GetDistinctRandomIncentives(ref RandomIncentive[] selectedIncentives, int selectedIncentivesIndex, int recursiveDepth)
	{
		if (selectedIncentivesIndex >= selectedIncentives.Length || recursiveDepth <= 0)
			return;

		RandomIncentive randomNumber = GetRandomIncentive();

		if (selectedIncentivesIndex == 0)
		{
			// always use the first
			selectedIncentives[selectedIncentivesIndex] = randomNumber;
			GetDistinctRandomIncentives(ref selectedIncentives, ++selectedIncentivesIndex, --recursiveDepth);
		}
		else
		{
			bool unique = true;

			for (int i = selectedIncentivesIndex - 1; i >= 0; i--)
			{
				if (selectedIncentives[i].IncentiveType == randomNumber.IncentiveType)
				{
					GetDistinctRandomIncentives(ref selectedIncentives, selectedIncentivesIndex, --recursiveDepth);
					unique = false;
					break;
				}
			}

			if (unique)
			{
				selectedIncentives[selectedIncentivesIndex] = randomNumber;
				GetDistinctRandomIncentives(ref selectedIncentives, ++selectedIncentivesIndex, --recursiveDepth);
			}
		}
	}
	
	RandomIncentive GetRandomIncentive()
	{
		// The index is an AllIcentives position; the type and value come from that entry.
		int index = weightedSelectionIncentives.getElement(Random.Range(0f, 1f));
		
		return new RandomIncentive
		{
			IncentiveValue = AllIcentives[index].IncentiveValue,
			IncentiveType = AllIcentives[index].IncentiveType,
			PowerUpPrefab = AllIcentives[index].PowerUpPrefab
		};
	}
}
