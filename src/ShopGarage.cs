/*
 * Runs a garage shop screen where one of two players browses item categories on a turning shelf,
 * buys, upgrades, sells and equips vehicle parts, and sees how each choice would change the
 * vehicle's stats. Update reads menu input for the current player and sends it to category
 * changes, buying, selling, equipping, quitting or switching players, but only while input is
 * unlocked. Ownership and equipment live per player in ShopData. After each change the class reads
 * them back into mItemEquipped and the stat totals, then redraws labels, item tiles and stat bars.
 * The lowest and highest possible totals are computed once in Start and scale every bar.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;
using DG.Tweening;
using UnityEngine.UI;
 
/// <summary>
/// MonoBehaviour for the garage scene. Start must run before OpenShop, because it fills the lowest
/// and highest stat totals and the bistro references that later calls read.
/// </summary>
public class ShopGarage : MonoBehaviour
{
	public ShopCamera CameraScript;

	public Animator GarageAnim;
	public Animator ScrollDoorAnim;

	public Animator CategoryAnim;
	public Animator ShelfAnim;
	public Animator LeverAnim;
	public Animator CategoryWheel;
	
	public float GUILockTime;

	public GameObject ItemBanner;
	public RectTransform ItemStatsPanel;
	bool mUIAllowAnimation;
	public RectTransform BuggyStatsPanel;
	public RectTransform ItemPanel;
	public RectTransform TopRightPanel;
	public RectTransform BottomLeftPanel;
	public Text[] ItemStatsText;
	public Text[] ItemTrendsText;
	public Text[] ItemStatsNumbers;
	public GameObject[] ItemStatsTendency;
	/// <summary>
	/// Arrow colours for the stat trends. Which one is used depends on the sign of the change and
	/// on whether ShopItem.isNegativeStat reports the stat as one where lower is better.
	/// </summary>
	Color ColorTendencyBetter = new Color32(122, 207, 80,  255);
	Color ColorTendencyWorse = new Color32(255, 122, 0,  255);
	public ShopStatsBar[] BuggyStatsTendency;
	public GameObject[] ItemStatsRows;
	public GameObject QuitPrompt;
	public TMPro.TMP_Text DescriptionLabel;
	public Text MoneyLabel;
	public Text BuyPrice;
	public GameObject BuyLabel;
	public GameObject UpgradeLabel;
	public GameObject FullyUpgradedLabel;
	public GameObject NotEnoughGoldLabel;
	public GameObject EquipLabel;
	public GameObject DowngradeArmorLabel;
	public GameObject BuyRow;
	public GameObject BuyCoin;
	public GameObject SellRow;
	public GameObject SellCoin;
	public Text SellPriceText;
	public GameObject SellText;
	public GameObject SellDowngradeText;

	public GameObject PlayerOneImage;
	public GameObject PlayerTwoImage;
	public GameObject PlayerSwitchButton;
	public GameObject DropInDialog;
	public Image BuyKeyIcon;

	public BuggyConfiguration BuggyConfig;

	public WeaponDatabase WeaponDB;
    
	public AudioSource CategorySound;
	public AudioSource GarageSound;
	public AudioSource SelectionSound;
	public AudioSource EquipSound;
	public AudioSource BuySound;
	public AudioClip BuyClip;
	public AudioClip CantBuyClip;
	public AudioClip[] SelectionClips;
	public AudioClip[] EquipClips;
	public AudioClip OpenShopSound;
	public AudioClip CloseShopSound;
	public AudioSource CheatSound;
	public AudioClip[] YAYs;
	public AudioClip[] DOHs;
	
	/// <summary>
	/// Last item shown in the stats panel. When the selection differs from it, UpdateItemLabels
	/// replays the slide-in animation. ShowShopUI resets it to null so the first refresh after
	/// opening always animates.
	/// </summary>
	ShopItem previousSelectedItem;
	public GameObject[] Buggies;
	public ParticleSystem[] SwitchSmokes;
	public AudioSource[] SmokePuffSounds;
	public Color InactiveColor;
	public Color ActiveColor;
	public Button BackButton;
	public Button StartGameButton;

	public GameObject PlayerBuggyPrefab;
	
	public Sprite starNoUpgrade;
	public Sprite starUpgrade;

	/// <summary>
	/// Reads from CategoryPanels using mCategoryIndex, so CategoryPanels must have at least as many
	/// entries as CategoryNames, which sets the wrap-around range when changing category.
	/// </summary>
	public ShopPanel CurrentPanel
	{
		get
		{
			return CategoryPanels[mCategoryIndex];
		}
	}

	public StringIdentifier[] CategoryNames;
	public ShopPanel[] CategoryPanels;
	public Transform CurrentPanelPosition;
	public Transform NextPanelPosition;
	public Text CategoryUIText;
	public TMPro.TextMeshPro CurrentCategoryText;
	public TMPro.TextMeshPro NextCategoryText;
	/// <summary>
	/// Index of the shown category. Its value is cast to VehicleSlot when calling ShopData, so the
	/// panel order must match the VehicleSlot order.
	/// </summary>
	int mCategoryIndex;
	/// <summary>
	/// Starts locked. OpenShop unlocks it, and SetCategory, CloseShop and the quit prompt lock it
	/// again.
	/// </summary>
	bool mInputLock = true;

	/// <summary>
	/// Time.time before which stick movement is ignored. Each move pushes it GUILockTime ahead, so
	/// a held stick steps once per GUILockTime instead of once per frame.
	/// </summary>
	float MovementInputBlockedUntil;
	Player mInputPlayer;
	PlayerInformation.PlayerNumber mCurrentPlayer;
	public PlayerInformation.PlayerNumber CurrentPlayer
	{
		get
		{
			return mCurrentPlayer;
		}
	}
	/// <summary>
	/// Set by ChangeCategoryAnim and read by ShelfTurnForwards and ShelfTurnBackwards. Forward
	/// spins store the old panel as current and the new one as next. Backward spins store them the
	/// other way round.
	/// </summary>
	bool mShelfForwardSpin;
	int mShelfNextIndex;
	int mShelfCurrentIndex;
	/// <summary>
	/// Either 1 or -1, from the menu axis inversion setting read in Start.
	/// </summary>
	float mVerticalMenuAxisFactor = 1f;
	float mHorizontalMenuAxisFactor = 1f;
	
	KeyTip[] mKeyTips;
	/// <summary>
	/// Equipped item per slot, indexed 0 to 5 in the same order as CategoryPanels, with null for an
	/// empty slot. It is rebuilt from ShopData by UpdateLocalEquipmentState and stays null until
	/// that first runs.
	/// </summary>
	ShopItem[] mItemEquipped;

	/// <summary>
	/// The current totals describe the equipped loadout. The lowest and highest totals are fixed in
	/// InitItemsAndMaxStats and bound the range of the stat bars.
	/// </summary>
	float currentDamage = 0f;
	float currentHealth = 0f;
	float currentPressure = 0f;
	float currentRefill = 0f;
	float lowestPossibleDamage = 0f;
	float lowestPossibleHealth = 0f;
	float lowestPossiblePressure = 0f;
	float lowestPossibleRefill = 0f;
	float maxPossibleDamage = 0f;
	float maxPossibleHealth = 0f;
	float maxPossiblePressure = 0f;
	float maxPossibleRefill = 0f;
	
	bool mProfileObfuscated = false;

	/// <summary>
	/// Each inner array groups stat names that UpdateItemStats treats as the same stat when
	/// comparing two items, matched without regard to case.
	/// </summary>
	public string[][] extraComparableStats = new string[][]
    {
        new string []{ "Pressure consumption" , "Pressure consumption per drone" }, //should work on both ways
        new string []{ "Damage per second" , "Average mortar damage" }
    };
	
	Bistro bistro;
	WorldMapGUI worldmap;

	/// <summary>
	/// Sets up references and stat limits, then places the UI at its hidden positions without
	/// animation.
	/// </summary>
	void Start()
	{
		// The true argument includes inactive children, so buttons on panels that are hidden at
		// startup are linked as well.
		foreach (Bistro3DButton child in gameObject.GetComponentsInChildren<Bistro3DButton>(true))
		{
			child.GarageObject = this;
		}

		// Expects a Bistro in the scene. BackButtonPressed and StartSelectedLevel later rely on
		// bistro and worldmap being set.
		bistro = FindObjectOfType<Bistro>();
		worldmap = bistro.WorldMap.GetComponentInChildrenWithInactive<WorldMapGUI>();

		mInputPlayer = PressureInputManager.PlayerOne;
		PlayerSwitchButton.SetActive(PressureInputManager.PlayerTwoActive);

		// Must run before any stats GUI update, because the bar values are scaled by the totals it
		// computes.
		InitItemsAndMaxStats();
		ShowShopUI(false, false);

		if (ProfileDataManager.Instance != null)
        {
			mProfileObfuscated = ProfileDataManager.Instance.GetObfuscatedFlag();
		}

		// BothInverted sets both factors to -1. VInverted and HInverted each flip only their own
		// axis.
		if (SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.VInverted || SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted)
        {
			mVerticalMenuAxisFactor = -1f;
		}
		if (SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.HInverted || SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted)
        {
			mHorizontalMenuAxisFactor = -1f;
		}
	}

	/// <summary>
	/// Plays the open or close animation on the door, garage and lever animators together.
	/// </summary>
	void GarageAnimationTrigger(bool open)
	{
		string trigger = open ? "open" : "close";

		// On close, the category panels are hidden one second later through Invoke by method name,
		// so renaming DeactivateAllPanels would silently stop this.
		if (!open)
		{
			Invoke("DeactivateAllPanels", 1f);
		}

		// Both triggers are cleared first, so a trigger left pending by a quick open-then-close
		// cannot fire after the new one.
		ScrollDoorAnim.ResetTrigger("open");
		ScrollDoorAnim.ResetTrigger("close");
		GarageAnim.ResetTrigger("open");
		GarageAnim.ResetTrigger("close");
		LeverAnim.ResetTrigger("open");
		LeverAnim.ResetTrigger("close");

		ScrollDoorAnim.SetTrigger(trigger);
		GarageAnim.SetTrigger(trigger);
		LeverAnim.SetTrigger(trigger);
	}

	/// <summary>
	/// Shows the UI with animation, plays the open sound, rebuilds the player's equipment state,
	/// shows the current panel and unlocks input.
	/// </summary>
	public void OpenShop()
	{
		ShowShopUI(true);

		if (mKeyTips == null)
		{
			mKeyTips = FindObjectsOfType<KeyTip>();
		}
		GarageAnimationTrigger(true);

		GarageSound.clip = OpenShopSound;
		GarageSound.Play();

		string localizedCategory = LocalizationManager.Instance.GetLocalizedString(CategoryNames[mCategoryIndex]);
		CurrentCategoryText.SetText(localizedCategory);

		// Must come before UpdateItemLabels, because UpdateItemStats indexes mItemEquipped, which
		// stays null until this has run once.
		UpdateLocalEquipmentState();

		DeactivateAllPanels();
		SetCurrentPanel(mCategoryIndex);
		UpdateItemLabels();
		UpdateShopGUI();
		UpdateMoneyLabel();

		LockInput(false);
		QuitPrompt.SetActive(false);

		if (GameManager.Instance.CurrentMode == GameMode.Campaign)
		{
			StartGameButton.gameObject.SetActive(false);
		}
		else
		{
			StartGameButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Rebuilds mItemEquipped from the current player's inventory. A negative slot index in
	/// ShopData means nothing is equipped in that slot. This assumes at least six category panels,
	/// in slot order.
	/// </summary>
	void UpdateLocalEquipmentState()
	{
		mItemEquipped = new ShopItem[CategoryPanels.Length];

		int primaryIndex = ShopData.Inventories((int)mCurrentPlayer).PrimaryWeaponEquipped;
		mItemEquipped[0] = primaryIndex < 0 ? null : CategoryPanels[0].Items[primaryIndex];
		int frontIndex = ShopData.Inventories((int)mCurrentPlayer).FrontSlotEquipped;
		mItemEquipped[1] = frontIndex < 0 ? null : CategoryPanels[1].Items[frontIndex];
		int topIndex = ShopData.Inventories((int)mCurrentPlayer).TopSlotEquipped;
		mItemEquipped[2] = topIndex < 0 ? null : CategoryPanels[2].Items[topIndex];
		int rearIndex = ShopData.Inventories((int)mCurrentPlayer).RearSlotEquipped;
		mItemEquipped[3] = rearIndex < 0 ? null : CategoryPanels[3].Items[rearIndex];
		int bottomIndex = ShopData.Inventories((int)mCurrentPlayer).BottomSlotEquipped;
		mItemEquipped[4] = bottomIndex < 0 ? null : CategoryPanels[4].Items[bottomIndex];
		int armorIndex = ShopData.Inventories((int)mCurrentPlayer).ArmorEquipped;
		mItemEquipped[5] = armorIndex < 0 ? null : CategoryPanels[5].Items[armorIndex];

		// Refreshes the text IDs of each equipped item for the current player before its stats are
		// read.
		for( int i = 0; i < mItemEquipped.Length; ++i )
        {
			if( mItemEquipped[i] != null )
            {
				mItemEquipped[i].UpdateStringIDs( mCurrentPlayer );
			}
        }

		UpdateBuggyStatsData();
	}

	/// <summary>
	/// Recomputes the current totals: the vehicle's base health and pressure, zero damage, and a
	/// refill term from the equipped armor. Each equipped item's gain is then added at level
	/// clamp(status - 1, 0, 2). For example, upgrade status 1 gives level 0 and status 3 gives
	/// level 2.
	/// </summary>
	void UpdateBuggyStatsData()
    {
		currentHealth = WeaponDB.PlayerBuggy.GetComponent<PlayerInformation>().MaxHealth;
		currentPressure = WeaponDB.PlayerBuggy.GetComponent<PlayerInformation>().MaxPressure;
		currentDamage = 0f;
		currentRefill = 0f;

		if ( mItemEquipped[5] != null )
		{
			// Armor refill is measured relative to PressureGain[0], the value with no armor. The
			// PressureGain entry used is the armor's BuyIndex plus one.
			currentRefill = PlayerInformation.PressureGain[mItemEquipped[5].BuyIndex + 1] - PlayerInformation.PressureGain[0];
        }

		for (int slotIndex = 0; slotIndex < mItemEquipped.Length; ++slotIndex)
		{
			if( mItemEquipped[slotIndex] != null )
            {
				mItemEquipped[slotIndex].addStatsGain( Mathf.Clamp( mItemEquipped[slotIndex].GetUpgradeStatus( mCurrentPlayer ) - 1 , 0 , 2) , ref currentDamage , ref currentHealth , ref currentPressure , ref currentRefill );
			}
        }
	}

	/// <summary>
	/// Calls init on every item, then builds the stat range. For each slot it asks every item for
	/// its level-2 gains through getMaxStatsGain, passing slot-level sums by reference, and adds
	/// each slot's result to the highest totals. Health and pressure start from the vehicle's base
	/// values. The lowest refill starts at PressureGain[0] and gains each slot's slotRefill.
	/// </summary>
	void InitItemsAndMaxStats()
	{
		lowestPossibleHealth = WeaponDB.PlayerBuggy.GetComponent<PlayerInformation>().MaxHealth;
		lowestPossiblePressure = WeaponDB.PlayerBuggy.GetComponent<PlayerInformation>().MaxPressure;
		maxPossibleHealth = lowestPossibleHealth;
		maxPossiblePressure = lowestPossiblePressure;
		lowestPossibleDamage = 0f;
		lowestPossibleRefill = PlayerInformation.PressureGain[0];
		maxPossibleDamage = 0f;
		maxPossibleRefill = 0f;

		for (int slotIndex = 0; slotIndex < CategoryPanels.Length; ++slotIndex)
		{
			float slotDamage = 0f;
			float slotHealth = 0f;
			float slotPressure = 0f;
			float slotRefill = 0f;
			float slotMaxRefill = 0f;
			for (int itemIndex = 0; itemIndex < CategoryPanels[slotIndex].Items.Length; ++itemIndex)
			{
				CategoryPanels[slotIndex].Items[itemIndex].init();

				CategoryPanels[slotIndex].Items[itemIndex].getMaxStatsGain( 2 , ref slotDamage , ref slotHealth , ref slotPressure , ref slotMaxRefill , ref slotRefill ); //give max upgrade and let the class figure out what kind of stat it is
            }

			maxPossibleDamage += slotDamage;
			maxPossibleHealth += slotHealth;
			maxPossiblePressure += slotPressure;
			maxPossibleRefill += slotMaxRefill;

			lowestPossibleRefill += slotRefill;
		}
	}

	/// <summary>
	/// Sells and unequips everything for both players. SellEverything and the final refresh act on
	/// mCurrentPlayer, so each player is switched to first. The method always ends with player one
	/// selected.
	/// </summary>
	void ResetAllEquipment()
	{
		SwitchToPlayer(PlayerInformation.PlayerNumber.two);
		UnequipEverything(PlayerInformation.PlayerNumber.two);
		SellEverything();

		SwitchToPlayer(PlayerInformation.PlayerNumber.one);
		UnequipEverything(PlayerInformation.PlayerNumber.one);
		SellEverything();
		
        UpdateLocalEquipmentState();
    }

	/// <summary>
	/// Locks input before the close animation starts, so no purchase can go through while the UI
	/// slides away.
	/// </summary>
	public void CloseShop()
	{
		LockInput(true);

		ShowShopUI(false);
		GarageAnimationTrigger(false);

		GarageSound.clip = CloseShopSound;
		GarageSound.Play();
	}

	/// <summary>
	/// Every input is ignored while locked. Only stick movement also waits for
	/// MovementInputBlockedUntil, while the trigger and button presses act at once.
	/// </summary>
	void Update()
	{
		if (!mInputLock)
		{
			if (MovementInputBlockedUntil < Time.time)
			{
				float axisHorizontal = mInputPlayer.GetAxis("Move Horizontal Menu") * mHorizontalMenuAxisFactor;
				float axisVertical = mInputPlayer.GetAxis("Move Vertical Menu") * mVerticalMenuAxisFactor;
				// A 0.2 dead zone on each axis. A diagonal push can move along both axes in the
				// same frame. The vertical sign is negated before SelectVertical, so pushing up
				// moves toward lower indices when the axis is not inverted.
				if (Mathf.Abs(axisHorizontal) > 0.2f)
				{
					CurrentPanel.SelectHorizontal((int)Mathf.Sign(axisHorizontal));
					MovementInputBlockedUntil = Time.time + GUILockTime;
				}
				if (Mathf.Abs(axisVertical) > 0.2f)
				{
					CurrentPanel.SelectVertical(-(int)Mathf.Sign(axisVertical));
					MovementInputBlockedUntil = Time.time + GUILockTime;
				}
			}

			// NextCategory and PrevoiusCategory are called with their default, so trigger changes
			// always select the first item of the new category.
			if (mInputPlayer.GetButtonDown("Right Trigger"))
			{
				NextCategory();
			}
			if (mInputPlayer.GetButtonDown("Left Trigger"))
			{
				PrevoiusCategory();
			}
			if (mInputPlayer.GetButtonDown("Submit"))
			{
				TriggerSelectedItem();
			}
			if (mInputPlayer.GetButtonDown("Secondary Menu"))
			{
				SellSelection();
			}
			if (mInputPlayer.GetButtonDown("Cancel"))
			{
				BackButtonPressed();
			}
			// Switching players only works when a second player is active.
			if (mInputPlayer.GetButtonDown("Primary Menu") && PressureInputManager.PlayerTwoActive)
			{
				SwitchPlayer();
			}
			if (mInputPlayer.GetButtonDown("StartLevel"))
			{
				StartSelectedLevel();
			}
		}
	}

	/// <summary>
	/// In Freeplay this shows the quit prompt and locks input, and OpenShop hides the prompt again.
	/// In any other mode control returns to the bistro.
	/// </summary>
	public void BackButtonPressed()
    {
		if (GameManager.Instance.CurrentMode == GameMode.Freeplay)
		{
			mInputLock = true;
			QuitPrompt.SetActive(true);
		}
		else
		{
			bistro.BackFromGarage();
		}
	}

	/// <summary>
	/// Acts only in Freeplay. It stores the world map's current level in
	/// Bistro.freeplayLastPlayedLevel before starting it.
	/// </summary>
	public void StartSelectedLevel()
    {
		if (GameManager.Instance.CurrentMode == GameMode.Freeplay)
		{
			Bistro.freeplayLastPlayedLevel = worldmap.CurrentLevel;
			worldmap.StartSelectedLevel(); 
		}

	}

	/// <summary>
	/// An owned item that is not equipped gets equipped. Anything else goes to BuySelection,
	/// meaning a first purchase or an upgrade of the owned, equipped item.
	/// </summary>
	public void TriggerSelectedItem()
    {
		ShopItem currentItem = CurrentPanel.CurrentItem;
		if ( currentItem.GetUpgradeStatus( mCurrentPlayer ) > 0 && !currentItem.GetItemEquippedStatus( mCurrentPlayer ) )
		{
			EquipCurrentItem();
		}
		else
		{
			BuySelection();
		}
	}

	/// <summary>
	/// Ignored while input is locked or movement is blocked. The index wraps from the last category
	/// to 0.
	/// </summary>
	public void NextCategory(bool selectFirstItem = true)
	{
		if (!mInputLock && MovementInputBlockedUntil < Time.time)
		{
			int prevCategoryIndex = mCategoryIndex;

			++mCategoryIndex;
			if (mCategoryIndex >= CategoryNames.Length)
			{
				mCategoryIndex = 0;
			}
			SetCategory(mCategoryIndex, prevCategoryIndex, true, selectFirstItem);
		}
	}

	/// <summary>
	/// Mirror of NextCategory. Moving back from index 0 wraps to the last category.
	/// </summary>
	public void PrevoiusCategory(bool selectFirstItem = true)
	{
		if (!mInputLock && MovementInputBlockedUntil < Time.time)
		{
			int prevCategoryIndex = mCategoryIndex;

			--mCategoryIndex;
			if (mCategoryIndex < 0)
			{
				mCategoryIndex = CategoryNames.Length - 1;
			}

			SetCategory(mCategoryIndex, prevCategoryIndex, false, selectFirstItem);
		}
	}

	/// <summary>
	/// Locks input until the shelf animation finishes. The new category text goes onto the
	/// next-category label, and SetCategoryText later copies it to the current one.
	/// </summary>
	void SetCategory(int categoryIndex, int prevCategoryIndex, bool forward, bool selectFirstItem = true)
	{
		LockInput(true);

		mCategoryIndex = categoryIndex;
		// The target index must fit the new category's length.
		int newItemsLength = CategoryPanels[mCategoryIndex].Items.Length;
		// Row and column of the previous selection decide which item is selected in the new
		// category when selectFirstItem is false.
		int prevItemIndex = CategoryPanels[prevCategoryIndex].CurrentItemIndex;
		int prevRowIndex = CalculateItemRow(prevItemIndex) ; 

		if (selectFirstItem)
		{
			CategoryPanels[mCategoryIndex].SelectItem(0);
		}
		else
		{
			if( forward )
            {
				CategoryPanels[mCategoryIndex].SelectItem( GetForwardItem(prevItemIndex, newItemsLength, prevRowIndex) );
				Debug.Log("Forward Row: " + prevRowIndex);
			}
			else
            {
				CategoryPanels[mCategoryIndex].SelectItem( GetBackwardItem(prevItemIndex, newItemsLength) );
				Debug.Log("Backward Row: " + prevRowIndex);
			}
		}


		string localizedCategory = LocalizationManager.Instance.GetLocalizedString(CategoryNames[mCategoryIndex]);
		NextCategoryText.SetText(localizedCategory);

		ChangeCategoryAnim(forward, prevCategoryIndex); 
	}

	/// <summary>
	/// Gives a 1-based row in a grid three items wide. Indices 0 to 2 give 1, 3 to 5 give 2, and 6
	/// to 8 give 3. Any index past 8, such as 10, falls through and also gives 1.
	/// </summary>
	int CalculateItemRow(int itemIndex)
    {
		for (int rowIndex = 0; rowIndex < 3; ++rowIndex)
        {
			if(itemIndex <= 2 + rowIndex * 3)
            {
				return rowIndex+1;
            }
        }

		return 1;
    }

	/// <summary>
	/// Counts down from itemIndex + 2 and returns the first index that exists in the new list. For
	/// example, itemIndex 4 with length 3 checks 6, 5, 4 and 3, then returns 2. An empty list
	/// returns 0.
	/// </summary>
	int GetBackwardItem( int itemIndex , int lenght) //columns are a descent
    {
		for (int columnIndex = itemIndex + 2; columnIndex >= 0; --columnIndex )
		{
			if ( columnIndex < lenght)
			{
				return columnIndex;
			}
		}

		return 0;
    }

	/// <summary>
	/// Looks at 0-based rows from rowIndex - 1 upward and returns the first item of the nearest row
	/// that exists in the new list. For example, row 2 with length 5 returns 3. Row 2 with length 2
	/// skips index 3 and returns 0.
	/// </summary>
	int GetForwardItem(int itemIndex, int lenght , int rowIndex) //rows desc
	{
		int rowLenght = 0;
		for (int iteratingRowIndex = rowIndex - 1 ; iteratingRowIndex >= 0 ; --iteratingRowIndex)
        {
			rowLenght = iteratingRowIndex * 3;
			if (rowLenght < lenght)
			{
				return rowLenght;
			}
		}

		return 0;
	}

	/// <summary>
	/// Starts the lever, wheel, category text and shelf animations together and records the indices
	/// that the shelf-turn handlers need.
	/// </summary>
	void ChangeCategoryAnim(bool next, int prevIndex)
	{
		LeverAnim.SetTrigger("trigger");

		CategoryWheel.SetTrigger(!next ? "prev" : "next");

		CategoryAnim.SetTrigger("scroll");

		PlayCategoryChangeSound();

		ShelfAnim.SetTrigger(!next ? "prev_page" : "next_page");
		mShelfForwardSpin = next;
		// With a backward spin the old and new indices are swapped, so both directions share one
		// next/current panel layout while the animation plays the other way.
		mShelfNextIndex = !next ? prevIndex : mCategoryIndex;
		mShelfCurrentIndex = !next ? mCategoryIndex : prevIndex;
	}

	void SetNextPanel(int panelIndex)
	{
		CategoryPanels[panelIndex].gameObject.SetActive(true);
		CategoryPanels[panelIndex].transform.position = NextPanelPosition.position;
		CategoryPanels[panelIndex].transform.rotation = NextPanelPosition.rotation;
	}

	void SetCurrentPanel(int panelIndex)
	{
		CategoryPanels[panelIndex].gameObject.SetActive(true);
		CategoryPanels[panelIndex].transform.position = CurrentPanelPosition.position;
		CategoryPanels[panelIndex].transform.rotation = CurrentPanelPosition.rotation;
	}

	/// <summary>
	/// Copies the localized name of the current category to the current-category label.
	/// </summary>
	public void SetCategoryText()
	{
		string localizedCategory = LocalizationManager.Instance.GetLocalizedString(CategoryNames[mCategoryIndex]);
		CurrentCategoryText.SetText(localizedCategory);
	}

	/// <summary>
	/// ShelfTurnForwards and ShelfTurnBackwards mirror each other. The one that matches the spin
	/// direction ends the turn: it shows only the new panel, releases the input lock set in
	/// SetCategory and redraws the item labels. The other one lays out both panels for the turn.
	/// </summary>
	public void ShelfTurnForwards()
	{
		if (mShelfForwardSpin)
		{
			DeactivateAllPanels();
			SetCurrentPanel(mCategoryIndex);
			LockInput(false);
			UpdateItemLabels();
		}
		else
		{
			DeactivateAllPanels();
			SetNextPanel(mShelfNextIndex);
			SetCurrentPanel(mShelfCurrentIndex);
		}
	}

	public void ShelfTurnBackwards()
	{
		if (mShelfForwardSpin)
		{
			DeactivateAllPanels();
			SetNextPanel(mShelfNextIndex);
			SetCurrentPanel(mShelfCurrentIndex);
		}
		else
		{
			DeactivateAllPanels();
			SetCurrentPanel(mCategoryIndex);
			LockInput(false);
			UpdateItemLabels();
		}
	}

	/// <summary>
	/// Moves the four UI panels to their shown or hidden positions, either at once or with tweens.
	/// </summary>
	public void ShowShopUI(bool showUI, bool animated = true)
	{
		// Also decides whether UpdateItemLabels may run its slide animation, so changes while the
		// UI is hidden happen without movement.
		mUIAllowAnimation = showUI;
		previousSelectedItem = null;

		// Running tweens are killed first, so a quick open then close cannot leave an older tween
		// fighting the new positions.
		ItemPanel.DOKill();
		BuggyStatsPanel.DOKill();
		TopRightPanel.DOKill();
		BottomLeftPanel.DOKill();
		
		if (showUI)
		{
			if (animated)
			{
				// When animating, each panel is placed at its starting point first, so the tween
				// always runs the same path wherever it was stopped.
				ItemStatsPanel.anchoredPosition = new Vector2(-750, -30);

				BuggyStatsPanel.anchoredPosition = new Vector2(740, 10);
				ItemPanel.anchoredPosition = new Vector2(-800, -20);
				TopRightPanel.anchoredPosition = new Vector2(-20, 100);
				BottomLeftPanel.anchoredPosition = new Vector2(0, -250);

				ItemPanel.DOAnchorPosX(20, 0.8f, true).SetEase(Ease.OutBack);
				BuggyStatsPanel.DOAnchorPosX(-30, 0.8f, true).SetEase(Ease.OutBack).SetDelay(0.5f);

				TopRightPanel.DOAnchorPosY(-30, 0.4f, true).SetEase(Ease.OutBack, 0.5f);
				BottomLeftPanel.DOAnchorPosY(0, 0.8f, true).SetEase(Ease.OutBack);

			}
			else
			{
				ItemStatsPanel.anchoredPosition = new Vector2(-750, -30);

				BuggyStatsPanel.anchoredPosition = new Vector2(-80, 10);
				ItemPanel.anchoredPosition = new Vector2(20, -20);
				TopRightPanel.anchoredPosition = new Vector2(-20, -30);
				BottomLeftPanel.anchoredPosition = new Vector2(0, 0);
			}
		}
		else
		{
			// The stats panel is only killed when hiding. When showing, its tween is left to
			// UpdateItemLabels.
			ItemStatsPanel.DOKill();

			if (animated)
			{
				BuggyStatsPanel.anchoredPosition = new Vector2(-30, 10);
				ItemPanel.anchoredPosition = new Vector2(20, -20);
				TopRightPanel.anchoredPosition = new Vector2(-20, -30);
				BottomLeftPanel.anchoredPosition = new Vector2(0, 0);

				ItemPanel.DOAnchorPosX(-800, 0.8f, true).SetEase(Ease.OutBack);
				BuggyStatsPanel.DOAnchorPosX(740, 0.8f, true).SetEase(Ease.OutBack).SetDelay(0.5f);

				TopRightPanel.DOAnchorPosY(200, 0.4f, true).SetEase(Ease.InBack, 0.5f);
				BottomLeftPanel.DOAnchorPosY(-250, 0.8f, true).SetEase(Ease.OutBack);

				ItemStatsPanel.DOAnchorPos(new Vector2(-750, -30), 0.2f).SetEase(Ease.OutBack);
			}
			else
			{
				ItemStatsPanel.anchoredPosition = new Vector2(-750, -30);

				BuggyStatsPanel.anchoredPosition = new Vector2(740, 10);
				ItemPanel.anchoredPosition = new Vector2(-800, -20);
				TopRightPanel.anchoredPosition = new Vector2(-20, 200);
				BottomLeftPanel.anchoredPosition = new Vector2(0, -250);
			}
		}

	}
	
	/// <summary>
	/// Hides every category panel. Callers then activate the one or two panels they need.
	/// </summary>
	public void DeactivateAllPanels()
	{
		foreach (ShopPanel panel in CategoryPanels)
		{
			panel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Credit given for the equipped armor when buying a different armor. It is floor(resell factor
	/// × sell price). For example, factor 0.75 and price 101 give 75. It is 0 when selling is not
	/// allowed (campaign difficulty 2 or higher) or when no armor is equipped.
	/// </summary>
	int GetResellValueOfPreviousArmors()
    {
		bool canSell = GameManager.Instance.CurrentMode != GameMode.Campaign || 
						ProfileDataManager.Instance.GetProfileDifficulty() < 2;

		if( canSell && mItemEquipped != null && mItemEquipped.Length > 5 && mItemEquipped[5] != null )
        {
			float resellFactor = GetResellFactor();

			ShopItem item = mItemEquipped[5];
			int currentPrice = item.GetSellPrice(mCurrentPlayer);

			return Mathf.FloorToInt(resellFactor * currentPrice);
		}

		return 0;
    }

	/// <summary>
	/// Tries to buy or upgrade the selected item. On success the shop state is updated and the
	/// equip sound plays 0.6 seconds later. On failure the can't-buy clip plays instead.
	/// </summary>
	void BuySelection()
	{
		ShopItem item = CurrentPanel.CurrentItem;
		if (item != null)
		{
			// For armor, the resale value of the current armor is passed to Buy as credit toward
			// the price.
			bool bought = item.Buy(mCurrentPlayer, item.EquipmentType == VehicleSlot.Armor ? GetResellValueOfPreviousArmors() : 0);
			if (bought)
			{
				if(item.EquipmentType == VehicleSlot.Armor )
                {
					bool canSell = GameManager.Instance.CurrentMode != GameMode.Campaign ||
									ProfileDataManager.Instance.GetProfileDifficulty() < 2;

                    // The old armor is marked as not bought, sold in ShopData and unequipped,
                    // because only one armor is owned at a time when selling is allowed.
                    if (canSell && mItemEquipped != null && mItemEquipped.Length > 5 && mItemEquipped[5] != null)
                    {
						Debug.Log( "unequip item " + mItemEquipped[5].Name );
						mItemEquipped[5].SetBoughtStatus( 0 );

						ShopData.SellItem(mCurrentPlayer, VehicleSlot.Armor, mItemEquipped[5].BuyIndex );
						ShopData.UnequipItem(mCurrentPlayer, VehicleSlot.Armor);
					}
                }

				BuySound.clip = BuyClip;

				Invoke("PlayEquipSound", 0.6f);
				
				// Copies the upgrade level that ShopData now holds back onto the item's display.
				item.SetBoughtStatus(ShopData.GetUpgradeStatus(mCurrentPlayer, (VehicleSlot)mCategoryIndex, CurrentPanel.CurrentItemIndex));

				// Equips at once if the slot is empty or this was the first purchase (status 1).
				// Upgrading an item that is owned but unequipped leaves the equipped item alone.
				if (item.GetSlotEquippedStatus(mCurrentPlayer) == false || item.GetUpgradeStatus(mCurrentPlayer) == 1)
				{
					EquipCurrentItem(false);
				}

				UpdateItemLabels();
				UpdateShopGUI();
				UpdateMoneyLabel();

                // Runs last, after any armor swap in ShopData, so mItemEquipped reflects the final
                // loadout.
                UpdateLocalEquipmentState();
			}
			else
			{
				BuySound.clip = CantBuyClip;
			}
			BuySound.Play();
		}
	}

	/// <summary>
	/// Sale prices are multiplied by 0.75 at campaign difficulty 1 and by 1 in every other case.
	/// </summary>
	float GetResellFactor()
    {
		if( GameManager.Instance.CurrentMode == GameMode.Campaign )
        {
			int difficultySetting = ProfileDataManager.Instance.GetProfileDifficulty();
			if( difficultySetting == 1 )
            {
				return 0.75f;
            }
        }

		return 1f;
	}
	
	/// <summary>
	/// Sells, or downgrades by one level, the selected item at the resell factor. Nothing happens
	/// at campaign difficulty 2 or higher.
	/// </summary>
	void SellSelection()
	{
		bool canSell = GameManager.Instance.CurrentMode != GameMode.Campaign ||
						ProfileDataManager.Instance.GetProfileDifficulty() < 2;
		if (!canSell)
		{
			return;
		}

		ShopItem item = CurrentPanel.CurrentItem;
		if (item != null)
		{
			float sellFactor = GetResellFactor();
			
			bool sold = item.Sell(mCurrentPlayer, sellFactor);
			if (sold)
			{
				BuySound.clip = BuyClip;

				Invoke("PlayEquipSound", 0.6f);

				item.SetBoughtStatus(ShopData.GetUpgradeStatus(mCurrentPlayer, (VehicleSlot)mCategoryIndex, CurrentPanel.CurrentItemIndex));

				// An equipped item that still has a level after the sale is equipped again so its
				// new level applies. One that has dropped to 0 clears the slot.
				if (item.GetItemEquippedStatus(mCurrentPlayer))
				{
					if (ShopData.GetUpgradeStatus(mCurrentPlayer, (VehicleSlot)mCategoryIndex, CurrentPanel.CurrentItemIndex) > 0)
					{
						EquipCurrentItem(false);
					}
					else
					{
						ShopData.UnequipItem(mCurrentPlayer, (VehicleSlot)mCategoryIndex);
					}
				}

				UpdateItemLabels();
				UpdateShopGUI();
				UpdateMoneyLabel();

                UpdateLocalEquipmentState();
			}
			else
			{
				BuySound.clip = CantBuyClip;
			}
			BuySound.Play();
		}
	}
	
	/// <summary>
	/// Sells every item of every category for mCurrentPlayer at full factor, passing true as Sell's
	/// third argument. The sound played is whatever clip BuySound last had.
	/// </summary>
	public void SellEverything()
	{
		BuySound.Play();

		foreach ( ShopPanel panel in CategoryPanels)
		{
			foreach ( ShopItem shopItem in panel.Items)
			{
				shopItem.Sell(mCurrentPlayer, 1.0f, true);
			}
		}

		UpdateItemLabels();
		UpdateShopGUI();
		UpdateMoneyLabel();
	}

	/// <summary>
	/// Clears all six slots of the given player in ShopData. The local refresh that follows reads
	/// mCurrentPlayer, which is why ResetAllEquipment switches player before calling this.
	/// </summary>
	public void UnequipEverything( PlayerInformation.PlayerNumber player )
	{
		ShopData.UnequipItem(player, VehicleSlot.Armor);
		ShopData.UnequipItem(player, VehicleSlot.Bottom);
		ShopData.UnequipItem(player, VehicleSlot.Front);
		ShopData.UnequipItem(player, VehicleSlot.Primary);
		ShopData.UnequipItem(player, VehicleSlot.Rear);
		ShopData.UnequipItem(player, VehicleSlot.Top);

		UpdateLocalEquipmentState();
	}

	/// <summary>
	/// Does nothing for items that are not owned. ShopData records the equip, and the local
	/// equipment state is rebuilt before the item and vehicle stats are redrawn, because both
	/// compare against mItemEquipped.
	/// </summary>
	public void EquipCurrentItem(bool playSound = true)
	{
		if (CurrentPanel.CurrentItem.GetUpgradeStatus(mCurrentPlayer) > 0)
		{
			ShopData.EquipItem(mCurrentPlayer, (VehicleSlot)mCategoryIndex, CurrentPanel.CurrentItemIndex);
			UpdateShopGUI();
			UpdateItemLabels();
			if (playSound)
			{
				PlayEquipSound();
			}

			UpdateLocalEquipmentState();

			UpdateItemStats( CurrentPanel.CurrentItem );
			UpdateBuggyStatGUI( CurrentPanel.CurrentItem );

			BuggyConfig.highlightSlot(CurrentPanel.CurrentItem.EquipmentType);
        }
	}

    /// <summary>
    /// Fills the stat value and trend text for the selected item. Each shown value is compared with
    /// the matching stat of the item equipped in the same slot.
    /// </summary>
    void UpdateItemStats( ShopItem selectedItem )
    {
		string[] stats = new string[selectedItem.StatValues.Length];
		string[] tends = new string[selectedItem.StatValues.Length];

		ShopItem currentItem = mItemEquipped[(int)selectedItem.EquipmentType];
		int currentUpgradeStatus = 0;
		if( currentItem != null )
        {
			currentUpgradeStatus = currentItem.GetUpgradeStatus( mCurrentPlayer );
		}

		// Equipped items that are not armor show their next upgrade level. All other items show
		// their current level.
		bool currentItemIsEquipped = currentItem == selectedItem;

		for ( int i = 0; i < selectedItem.StatValues.Length; i++ )
		{
			if ( i >= ItemStatsTendency.Length ) { Debug.LogError("ShopGarage: UpdateItemStats(): More StatValues than rows (ItemStatsTendency)!"); break; }
			
			if( selectedItem.StatStringIds == null || selectedItem.StatStringIds.Length == 0)
            {
				break;
            }

			int upgradeValueToShow = selectedItem.GetUpgradeStatus(mCurrentPlayer);
			// Example: an equipped non-armor item at status 1 with StarValues [10, 15, 20] shows
			// index 1, which is 15. An unequipped item at status 2 shows index 1. An unowned item
			// at status 0 shows index 0. Status 3 is clamped to index 2.
			if ( ! ( currentItemIsEquipped && (selectedItem.EquipmentType != VehicleSlot.Armor) ) ) //prevent arrow flip for wrong direction ( upgrade vs downgrade) and 0/2 mode for all but armor
            {
				if (upgradeValueToShow > 0) { upgradeValueToShow -= 1; }
            }
			upgradeValueToShow = Mathf.Clamp(upgradeValueToShow, 0, 2);

			stats[i] = selectedItem.StatValues[i].StarValues[upgradeValueToShow].ToString("0.#") + ( selectedItem.Stats_isPercentage[i] ? "%" : string.Empty );
			
			float deltaValue = selectedItem.StatValues[i].StarValues[upgradeValueToShow];

			// Subtracts the equipped item's value at its own level (status - 1) for the first stat
			// with the same name or a comparable one. In the example above this gives 15 - 10 =
			// +5. With no match, nothing is equipped, or the equipped item is at status 0, the
			// full value is shown as the change.
			if ( currentItem != null )
			{
				if (currentUpgradeStatus > 0)
				{
					for ( int j = 0; j < currentItem.StatValues.Length; j++ ) //find current selecte item stat and substract it
					{
						if ( currentItem.StatNames[j] == selectedItem.StatNames[i] || extraComparableStatsCheck( currentItem.StatNames[j] , selectedItem.StatNames[i] ) )
						{
							deltaValue -= currentItem.StatValues[j].StarValues[currentUpgradeStatus - 1];
							break;
						}
                    }
				}
			}

			// Changes smaller than 0.0001 hide the arrow. An increase points the arrow up and a
			// decrease rotates it 180 degrees. The colour is swapped for stats where lower is
			// better.
			if (Mathf.Abs(deltaValue) > 0.0001f)
			{
				ItemStatsTendency[i].SetActive(true);
				if (deltaValue >= 0f)
				{
					tends[i] = "+" + deltaValue.ToString("0.#");
					ItemStatsTendency[i].transform.localEulerAngles = new Vector3(0f, 0f, 0f);
					if ( ShopItem.isNegativeStat( selectedItem.StatStringIds[i] ) )
						ItemStatsTendency[i].GetComponent<Image>().color = ColorTendencyWorse;
					else
						ItemStatsTendency[i].GetComponent<Image>().color = ColorTendencyBetter;
				}
				else
				{
					tends[i] = deltaValue.ToString("0.#");
					ItemStatsTendency[i].transform.localEulerAngles = new Vector3(0f, 0f, 180f);
					if (ShopItem.isNegativeStat(selectedItem.StatStringIds[i]))
						ItemStatsTendency[i].GetComponent<Image>().color = ColorTendencyBetter;
					else
						ItemStatsTendency[i].GetComponent<Image>().color = ColorTendencyWorse;
				}
			}
			else
			{
				ItemStatsTendency[i].SetActive(false);
			}
		}

		// Walks all label rows. Rows past the item's stat count are turned off. ItemStatsNumbers,
		// ItemTrendsText and ItemStatsTendency must be at least as long as ItemStatsText.
		for (int i = 0; i < ItemStatsText.Length; i++)
		{
			if (stats.Length <= i)
			{
				ItemStatsNumbers[i].enabled = false;
			}
			else
			{
				ItemStatsNumbers[i].text = stats[i];
				ItemTrendsText[i].text = tends[i];
				ItemStatsNumbers[i].enabled = true;
				if (ItemStatsTendency[i].activeSelf)
				{
					ItemTrendsText[i].enabled = true;
				}
				else
				{
					ItemTrendsText[i].enabled = false;
				}
			}
		}
    }

	/// <summary>
	/// Returns true when s1 and s2, ignoring case, both appear in the same row of
	/// extraComparableStats. For example, "Damage per second" and "average mortar damage" match.
	/// </summary>
	bool extraComparableStatsCheck( string s1 , string s2 )
    {
		bool s1valid = false;
		bool s2valid = false;

		if (extraComparableStats != null)
		{
			for (int i = 0; i < extraComparableStats.Length; ++i)
			{
				if (extraComparableStats[i] != null)
				{
					s1valid = false;
					s2valid = false;
					for (int j = 0; j < extraComparableStats[i].Length; ++j)
					{
						if (extraComparableStats[i][j].ToLower().Equals(s1.ToLower()))
						{
							s1valid = true;
						}
						if (extraComparableStats[i][j].ToLower().Equals(s2.ToLower()))
						{
							s2valid = true;
						}
					}
					if (s1valid && s2valid)
					{
						return true;
					}
				}
			}
		}

		// True only when both names occur in the same row of the table.
		return false;
	}

    /// <summary>
    /// Sets the four vehicle stat bars: damage, health, pressure and refill, each with a current
    /// value and a preview value. Every value is passed to
    /// CarrotHelper.faktorAusProzentualenAnteilen together with the matching lowest and highest
    /// totals.
    /// </summary>
    void UpdateBuggyStatGUI( ShopItem selectedItem )
    {
		UpdateBuggyStatsData();
		
		float maxHealth = CarrotHelper.faktorAusProzentualenAnteilen(lowestPossibleHealth, maxPossibleHealth, currentHealth);
		float maxPressure = CarrotHelper.faktorAusProzentualenAnteilen(lowestPossiblePressure, maxPossiblePressure, currentPressure);
		
		float maxPressureSwinging;
		// Refill can be negative. Non-negative values are scaled between 0 and the highest refill.
		// Negative values are scaled between the lowest refill and 0, then shifted down by 1.
		// Positive results are square-rooted, so 0.25 becomes 0.5.
		if (currentRefill >= 0f)
			maxPressureSwinging = CarrotHelper.faktorAusProzentualenAnteilen(0f, maxPossibleRefill, currentRefill);
		else
			maxPressureSwinging = -1f + CarrotHelper.faktorAusProzentualenAnteilen(lowestPossibleRefill, 0f, currentRefill);

		if (maxPressureSwinging > 0)
        {
			maxPressureSwinging = Mathf.Sqrt(maxPressureSwinging);
        }

		float maxDamage = CarrotHelper.faktorAusProzentualenAnteilen(lowestPossibleDamage, maxPossibleDamage, currentDamage);

		float addDamage = 0f;
		float addHealth = 0f;
		float addPressure = 0f;
		float addRefill = 0f;

		// The preview change is the selected item's gain minus the gain of the item equipped in
		// that slot, both read at their levels.
		ShopItem currentEquipped = mItemEquipped[(int)selectedItem.EquipmentType]; //does the current selected slot has an item eqipped?
		bool overlapItem = currentEquipped != selectedItem; //is the item we preview a different one than the equipped?
		bool overlapItemBought = ( selectedItem.GetUpgradeStatus(mCurrentPlayer) > 0 );

		if ( currentEquipped != null )
        {
			currentEquipped.subtractStatsGain(Mathf.Clamp(currentEquipped.GetUpgradeStatus(mCurrentPlayer) - 1, 0, 2) , ref addDamage , ref addHealth , ref addPressure , ref addRefill );
        }
        else if ( mItemEquipped[5] == null) //no armor equiped? - impropertly it will be an downgrade
        {
			addRefill = 0f;
		}
		// A different item that is already owned is previewed at level status - 1. The equipped
		// item, or one not yet owned, uses its status directly, so it previews the next upgrade or
		// the first level. For example, equipped at status 1 previews level 1.
		selectedItem.addStatsGain(Mathf.Clamp(selectedItem.GetUpgradeStatus(mCurrentPlayer) - ( overlapItem && overlapItemBought ? 1 : 0 ), 0, 2), ref addDamage, ref addHealth, ref addPressure, ref addRefill);

		float maxHealthPlus = CarrotHelper.faktorAusProzentualenAnteilen(lowestPossibleHealth, maxPossibleHealth, currentHealth + addHealth);
		float maxPressurePlus = CarrotHelper.faktorAusProzentualenAnteilen(lowestPossiblePressure, maxPossiblePressure, currentPressure + addPressure);
		float fixpunkt = currentRefill + addRefill;
		float maxPressurePlusSwinging;
		if (fixpunkt >= 0f)
			maxPressurePlusSwinging = CarrotHelper.faktorAusProzentualenAnteilen(0f, maxPossibleRefill, fixpunkt);
		else
			maxPressurePlusSwinging = -1f + CarrotHelper.faktorAusProzentualenAnteilen(lowestPossibleRefill, 0f, fixpunkt);
		

		if (maxPressurePlusSwinging > 0)
		{
			maxPressurePlusSwinging = Mathf.Sqrt(maxPressurePlusSwinging);
		}


		float maxDamagePlus = CarrotHelper.faktorAusProzentualenAnteilen(lowestPossibleDamage, maxPossibleDamage, currentDamage + addDamage);

		BuggyStatsTendency[0].SetValue(maxDamage, maxDamagePlus);
		BuggyStatsTendency[1].SetValue(maxHealth, maxHealthPlus);
		BuggyStatsTendency[2].SetValue(maxPressure, maxPressurePlus);
		BuggyStatsTendency[3].SetValue(maxPressureSwinging, maxPressurePlusSwinging);
	}

	/// <summary>
	/// Slides the buy and sell rows back into place after the stats panel has finished sliding in.
	/// </summary>
	void ShowSellBuyButtons()
    {
		BuyRow.GetComponent<RectTransform>().DOAnchorPosY(-55f, 0.3f).SetDelay(0f);
		SellRow.GetComponent<RectTransform>().DOAnchorPosY(55f, 0.3f).SetDelay(0f);
    }

	/// <summary>
	/// Redraws the whole info panel for the selected item: description, stat rows, panel size, buy
	/// and sell rows, and banner. It depends on mItemEquipped being filled already.
	/// </summary>
	public void UpdateItemLabels()
	{
		for (int i = 0; i < ItemStatsTendency.Length; i++)
		{
			ItemStatsTendency[i].SetActive(false);
		}
		for (int i = 0; i < ItemTrendsText.Length; i++)
		{
			ItemTrendsText[i].enabled = false;
		}

		{
			ShopItem item = CurrentPanel.CurrentItem;
			item.UpdateStringIDs(mCurrentPlayer);

			// When the selection changes, the stats panel slides out and back in, and the buy and
			// sell rows hide until ShowSellBuyButtons runs on completion.
			if ( mUIAllowAnimation && item != previousSelectedItem) //scale down on switching panels / items
			{
				ItemStatsPanel.DOKill();
				ItemStatsPanel.DOAnchorPosX(-600, 0.2f).SetEase(Ease.InBack);
				
				//:: make BuyRow, SellRow play down animation

				BuyRow.GetComponent<RectTransform>().DOAnchorPosY(25f, 0.3f);
				SellRow.GetComponent<RectTransform>().DOAnchorPosY(-25f, 0.3f);
				ItemStatsPanel.DOAnchorPosX(-100, 0.5f, true).SetEase(Ease.OutBack).SetDelay(0.2f).OnComplete(ShowSellBuyButtons);
				


			}

			previousSelectedItem = item;
			if (item.DescriptionStringId == StringIdentifier.INVALID)
			{
				DescriptionLabel.text = string.Empty;
			}
			else
			{
				DescriptionLabel.text = LocalizationManager.Instance.GetLocalizedString(item.DescriptionStringId);
			}

			// No stat IDs, or an INVALID first ID, hides every stat name label.
			if (item.StatStringIds == null || item.StatStringIds[0] == StringIdentifier.INVALID)
			{
				for (int i = 0; i < ItemStatsText.Length; i++)
				{
					ItemStatsText[i].enabled = false;
				}
			}
			else
			{
				for (int i = 0; i < ItemStatsText.Length; i++)
				{
					if (item.StatStringIds.Length <= i)
					{
						ItemStatsText[i].enabled = false;
					}
					else
					{
						ItemStatsText[i].enabled = true;
						ItemStatsText[i].text = LocalizationManager.Instance.GetLocalizedString(item.StatStringIds[i]);
					}
				}
			}

			UpdateItemStats(item);
			UpdateBuggyStatGUI(item);

			// A row is hidden when its name or value is disabled, or when its value is "0" or "0%"
			// with an empty or zero trend. More than three visible rows make the panel taller.
			int statsLines = 0;
			for (int i = 0; i < ItemStatsText.Length; i++)
			{
				if ( !ItemStatsText[i].enabled || !ItemStatsNumbers[i].enabled || 
					( ( ItemStatsNumbers[i].text.Equals( "0" ) || ItemStatsNumbers[i].text.Equals( "0%" ) ) 
						&&
						( ItemTrendsText[i].text.Equals( string.Empty ) || ItemTrendsText[i].text.Equals( "0" ) || ItemTrendsText[i].text.Equals( "+0" ) || ItemTrendsText[i].text.Equals( "-0" ) )
					)
					)
				{
					ItemStatsRows[i].SetActive(false);
				}
				else
				{
					ItemStatsRows[i].SetActive(true);
					statsLines++;
				}
			}
			if (statsLines > 3)
			{
				ItemStatsPanel.DOSizeDelta(new Vector2(600, 250), 0.5f).SetEase(Ease.OutBack, 2);
			}
			else
			{
				ItemStatsPanel.DOSizeDelta(new Vector2(600, 200), 0.5f).SetEase(Ease.OutBack, 2);
			}

			// For armor, the equipped armor's resale value is subtracted, so the price can drop to
			// zero or below. For example, a price of 300 with 400 credit gives -100.
			int price = item.GetBuyPrice(mCurrentPlayer) - (item.EquipmentType == VehicleSlot.Armor ? GetResellValueOfPreviousArmors() : 0);
			if (price > 0)
			{
				BuyRow.SetActive(true);
				BuyCoin.SetActive(true);
				BuyKeyIcon.enabled = true;
				DowngradeArmorLabel.SetActive(false);

				// When the profile flag read in Start is set, Money is read through an ObscureInt
				// cast before it is compared with the price.
				int money = mProfileObfuscated ? (int)(ObscureInt)ShopData.Inventories((int)mCurrentPlayer).Money : ShopData.Inventories((int)mCurrentPlayer).Money;
				BuyPrice.text = price.ToString();
				if (ShopData.Inventories((int)mCurrentPlayer) != null)
				{
					// Label choice, in order: owned but unequipped shows Equip. Owned, equipped
					// and affordable shows Upgrade. Too expensive shows NotEnoughGold. Anything
					// else shows Buy.
					if (item.GetUpgradeStatus(mCurrentPlayer) > 0 && !item.GetItemEquippedStatus(mCurrentPlayer))
					{
						BuyKeyIcon.color = ActiveColor;
						NotEnoughGoldLabel.SetActive(false);
						FullyUpgradedLabel.SetActive(false);
						EquipLabel.SetActive(true);
						BuyLabel.SetActive(false);
						UpgradeLabel.SetActive(false);
						BuyCoin.SetActive(false);
					}
					else if (item.GetUpgradeStatus(mCurrentPlayer) > 0 && item.GetItemEquippedStatus(mCurrentPlayer) && money >= price)
					{
						BuyKeyIcon.color = ActiveColor;
						NotEnoughGoldLabel.SetActive(false);
						FullyUpgradedLabel.SetActive(false);
						EquipLabel.SetActive(false);
						BuyLabel.SetActive(false);
						UpgradeLabel.SetActive(true);
					}
					else if (money < price)
					{
						BuyKeyIcon.color = InactiveColor;
						NotEnoughGoldLabel.SetActive(true);
						FullyUpgradedLabel.SetActive(false);
						EquipLabel.SetActive(false);
						BuyLabel.SetActive(false);
						UpgradeLabel.SetActive(false);
					}
					else
					{
						BuyKeyIcon.color = ActiveColor;
						NotEnoughGoldLabel.SetActive(false);
						FullyUpgradedLabel.SetActive(false);
						EquipLabel.SetActive(false);
						BuyLabel.SetActive(true);
						UpgradeLabel.SetActive(false);
					}
				}
			}
			else if (item.GetUpgradeStatus(mCurrentPlayer) >= 3)
			{
				BuyKeyIcon.color = ActiveColor;
				NotEnoughGoldLabel.SetActive(false);
				BuyCoin.SetActive(false);
				BuyLabel.SetActive(false);
				UpgradeLabel.SetActive(false);
				DowngradeArmorLabel.SetActive(false);
				if (item.GetItemEquippedStatus(mCurrentPlayer))
				{
					FullyUpgradedLabel.SetActive(true);
					BuyKeyIcon.enabled = false;
					EquipLabel.SetActive(false);
				}
				else
				{
					FullyUpgradedLabel.SetActive(false);
					BuyKeyIcon.enabled = true;
					EquipLabel.SetActive(true);
				}
			}
			else
			{
				BuyRow.SetActive(false);
			}


			BuyPrice.text = price.ToString();
			
			bool canSell = GameManager.Instance.CurrentMode != GameMode.Campaign ||
							ProfileDataManager.Instance.GetProfileDifficulty() < 2;
			// The sell row only appears when selling is allowed and the item is owned. It reads as
			// a downgrade above level 1 and as a sale at exactly level 1.
			if (canSell && item.GetUpgradeStatus(mCurrentPlayer) > 0)
			{
				SellRow.SetActive(true);
				SellDowngradeText.SetActive(item.GetUpgradeStatus(mCurrentPlayer) > 1);
				SellText.SetActive(item.GetUpgradeStatus(mCurrentPlayer) == 1);
				SellPriceText.text = Mathf.FloorToInt(item.GetSellPrice(mCurrentPlayer) * GetResellFactor()).ToString();
			}
			else
			{
				SellRow.SetActive(false);
			}

			// Uses BannerID as an index into the banner images of the ShopItemBanner on the same
			// object.
			ItemBanner.GetComponent<Image>().sprite = ItemBanner.GetComponent<ShopItemBanner>().BannerImages[(int)item.BannerID];

			// An unowned armor whose price is negative is offered as a downgrade. The row shows
			// the amount regained, so -100 is displayed as 100.
			if ( price < 0 ) //downgrading armor / gaining back resources
            {
				if ( canSell && item.GetUpgradeStatus(mCurrentPlayer) == 0 )
                {
					BuyRow.SetActive(true);
					BuyCoin.SetActive(true);
					BuyKeyIcon.enabled = true;
					BuyPrice.text = Mathf.Abs(price).ToString();
					NotEnoughGoldLabel.SetActive(false);
					FullyUpgradedLabel.SetActive(false);
					EquipLabel.SetActive(false);
					BuyLabel.SetActive(false);
					UpgradeLabel.SetActive(false);
					DowngradeArmorLabel.SetActive(true);
                }
            }
		}
	}

	/// <summary>
	/// Updates every item tile for mCurrentPlayer: owned level, equipped marker and affordability,
	/// with armor credit included. Null entries are skipped. Afterwards the vehicle configuration
	/// is refreshed.
	/// </summary>
	public void UpdateShopGUI()
	{
		for (int categoryIndex = 0; categoryIndex < CategoryPanels.Length; ++categoryIndex)
		{
			for (int itemIndex = 0; itemIndex < CategoryPanels[categoryIndex].Items.Length; ++itemIndex)
			{
				ShopItem uiElement = CategoryPanels[categoryIndex].Items[itemIndex];
				if (uiElement != null)
				{
					uiElement.SetBoughtStatus(ShopData.GetUpgradeStatus(mCurrentPlayer, (VehicleSlot)categoryIndex, itemIndex));
					uiElement.Equipped.gameObject.SetActive(uiElement.GetItemEquippedStatus(mCurrentPlayer));
					uiElement.SetAffordableStatus(mCurrentPlayer, uiElement.EquipmentType == VehicleSlot.Armor ? GetResellValueOfPreviousArmors() : 0, mProfileObfuscated);
				}
			}
		}
		BuggyConfig.UpdateBuggyConfig();
	}

	/// <summary>
	/// Adds a signed amount to the current player's money and plays a random cheer or groan. Zero
	/// counts as a cheer.
	/// </summary>
	public void AddMoney(int amount)
	{
		if (amount < 0)
		{
			CheatSound.clip = DOHs[Random.Range(0, DOHs.Length)];
		}
		else
		{
			CheatSound.clip = YAYs[Random.Range(0, YAYs.Length)];
		}

		// This branch reads the flag from ProfileDataManager at call time, not the copy stored in
		// Start. When it is set, the addition goes through ObscureInt and its ObscureValue is
		// stored.
		if (ProfileDataManager.Instance.GetObfuscatedFlag())
		{
			ObscureInt money = (ObscureInt)ShopData.Inventories((int)mCurrentPlayer).Money;
			ObscureInt addedMoney = money + amount;
			ShopData.Inventories((int)mCurrentPlayer).MutateMoney(addedMoney.ObscureValue);
		}
		else
		{
			ShopData.Inventories((int)mCurrentPlayer).MutateMoney(ShopData.Inventories((int)mCurrentPlayer).Money + amount);
		}
		UpdateMoneyLabel();

		CheatSound.Play();
	}

	/// <summary>
	/// Formats with "{0:n0}", which adds digit grouping for the current culture. For example, 12345
	/// can show as "12,345". Nothing is written when the player has no inventory.
	/// </summary>
	void UpdateMoneyLabel()
	{
		if (ShopData.Inventories((int)mCurrentPlayer) == null)
		{
			return;
		}

		if (mProfileObfuscated)
		{
			MoneyLabel.text = string.Format("{0:n0}", ((ObscureInt)ShopData.Inventories((int)mCurrentPlayer).Money).Value);
		}
		else
		{
			MoneyLabel.text = string.Format("{0:n0}", ShopData.Inventories((int)mCurrentPlayer).Money);
		}
	}

	public void LockInput(bool activate)
	{
		mInputLock = activate;
	}

	public void Exit()
	{
		
		ScenePreloader.LoadScene("MainMenu");
	}

	/// <summary>
	/// Swaps between player one and player two. It moves input, images, vehicle models and key tips
	/// to the other player, then rebuilds the equipment, money and tile state for that player.
	/// </summary>
	public void SwitchPlayer()
	{
		// Clears the UI selection, so a focused button does not carry over to the other player.
		EventSystem.current.SetSelectedGameObject(null);

		if (mCurrentPlayer == PlayerInformation.PlayerNumber.one)
		{
			if (!SmokePuffSounds[1].isPlaying)
			{
				SmokePuffSounds[1].Play();
			}
			// Stopping first restarts the smoke even while it is still playing.
			SwitchSmokes[1].Stop();
			SwitchSmokes[1].Play();
			mInputPlayer = PressureInputManager.PlayerTwo;
			mCurrentPlayer = PlayerInformation.PlayerNumber.two;

			PlayerOneImage.SetActive(false);
			PlayerTwoImage.SetActive(true);

			Buggies[0].gameObject.SetActive(false);
			Buggies[1].gameObject.SetActive(true);
		}
		else
		{
			if (!SmokePuffSounds[0].isPlaying)
			{
				SmokePuffSounds[0].Play();
			}

			SwitchSmokes[0].Stop();
			SwitchSmokes[0].Play();
			mInputPlayer = PressureInputManager.PlayerOne;
			mCurrentPlayer = PlayerInformation.PlayerNumber.one;

			PlayerOneImage.SetActive(true);
			PlayerTwoImage.SetActive(false);

			Buggies[0].gameObject.SetActive(true);
			Buggies[1].gameObject.SetActive(false);
		}

		if (mKeyTips == null)
		{
			mKeyTips = FindObjectsOfType<KeyTip>();
		}
		// Each key tip is pointed at the new player's input id, so the shown prompts match that
		// player's controls.
		foreach (KeyTip keyTip in mKeyTips)
		{
			keyTip.PlayerInputID = mInputPlayer.id;
			keyTip.UpdateKeyTip();
		}

		UpdateLocalEquipmentState();
		UpdateMoneyLabel();
		UpdateShopGUI();

		// Opens the drop-in dialog on each switch while the profile has drop-in enabled and a
		// second player is active.
		if ((ProfileDataManager.Instance != null) && ProfileDataManager.Instance.GetProfileDropIn() && PressureInputManager.PlayerTwoActive)
		{
			DropInDialog.SetActive(true);
		}
	}

	/// <summary>
	/// Switches only when the requested player differs, because SwitchPlayer always flips to the
	/// other player.
	/// </summary>
	public void SwitchToPlayer(PlayerInformation.PlayerNumber player)
	{
		if (player != mCurrentPlayer)
		{
			SwitchPlayer();
		}
	}

	public void PlayCategoryChangeSound()
	{
		// Pitch is picked at random between 0.95 and 1.05, so repeated clicks don't sound
		// identical.
		CategorySound.pitch = Random.Range(0.95f, 1.05f);
		CategorySound.Play();
	}

	public void PlaySelectionSound()
	{
		SelectionSound.clip = SelectionClips[Random.Range(0, SelectionClips.Length)];
		SelectionSound.Play();
	}

	public void PlayEquipSound()
	{
		EquipSound.pitch = Random.Range(0.95f, 1.05f);
		EquipSound.clip = EquipClips[Random.Range(0, EquipClips.Length)];
		EquipSound.Play();
	}

	/// <summary>
	/// Text mesh paired with a shadow mesh. SetText writes the same localized string to both so
	/// they stay in step.
	/// </summary>
	[System.Serializable]
	public struct TextObject
	{
		public TextMesh text;
		public TextMesh shadow;

		public void SetText(StringIdentifier value)
        {
			string localizedString = LocalizationManager.Instance.GetLocalizedString(value);
			text.text = localizedString;
			shadow.text = localizedString;
        }
	};
	
	public bool inputLocked()
    {
		return mInputLock;
    }
}
