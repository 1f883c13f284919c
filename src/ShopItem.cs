/// <summary>
/// Represents one buyable vehicle item in a shop garage, with up to three upgrade levels shown as
/// star sprites. init builds one stat entry per StatNames entry and maps each name to a
/// StringIdentifier. It then fills every level's numbers by reading components from that level's
/// prefab in the parent ShopGarage's WeaponDB. addStatsGain folds those rounded numbers into
/// damage, health, pressure and refill totals, and subtractStatsGain and getMaxStatsGain both reuse
/// it. Ownership and money are never cached here: Buy, Sell and the price getters read the current
/// level from ShopData on each call and write the new money total back to the player's inventory.
/// </summary>
public class ShopItem : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject Star1;
    public UnityEngine.GameObject Star2;
    public UnityEngine.GameObject Star3;
    /// <summary>
    /// Renderers found under Star1 to Star3, in that order, with a null entry for each star object
    /// that is missing; the array itself stays null until initStars builds it.
    /// </summary>
    private UnityEngine.SpriteRenderer[] starSprites;


    public UnityEngine.GameObject Equipped;

    public int BannerID;
    [UnityEngine.Tooltip("Must be equal to the item name used in the localizationDB, except for Item_, spaces and level. E.g. use 'Spitting Mary' for 'Item_Spitting_Mary_Lv1' to 'Lv3'")]
    public string Name;
    [UnityEngine.HideInInspector]
    public StringIdentifier DescriptionStringId;
    [UnityEngine.HideInInspector]
    public StringIdentifier[] StatStringIds;
    public VehicleSlot EquipmentType;
    /// <summary>
    /// BuyIndex also selects the entry in the WeaponDB slot lists and the ShopData record for this
    /// item. The armor code offsets it by one for PlayerInformation.PressureGain and ArmorBuffs.
    /// </summary>
    public int BuyIndex; //Which item in the list
    /// <summary>
    /// Price1 to Price3 are the costs of reaching levels 1, 2 and 3; selling with allUpgrades
    /// refunds their sum up to the owned level.
    /// </summary>
    public int Price1;
    public int Price2;
    public int Price3;
    [UnityEngine.Tooltip("Must be equal to the localization string identifier except for Stat_, spaces and capital letters. E.g. use 'Fire rate' for stringID 'Stat_FireRate'")]
    public string[] StatNames;
    public UnityEngine.SpriteRenderer ItemImage;
    [UnityEngine.HideInInspector]
    public ShopItem.StatValueEntry[] StatValues;
    [UnityEngine.HideInInspector]
    public bool[] Stats_isPercentage;

    /// <summary>
    /// Number of usable levels: 3, minus one for each missing Star3 or Star2. It clamps levels in
    /// addStatsGain and bounds the level loop in updateStatValues.
    /// </summary>
    private int mMaxStars = 3;

    /// <summary>
    /// Both constants feed the mortar damage estimate. With area damage 10 and cooldown 2 it gives
    /// 5 * 10 / (2 + 1) ≈ 16.67, which is stored rounded as 17.
    /// </summary>
    private const float mortarApproxShootingTime = 1f;
    private const float mortarApproxHitsPerSalve = 5f;

    [UnityEngine.HideInInspector]
    public struct StatValueEntry
    {
        /// <summary>
        /// Indexed by level, from 0 to mMaxStars - 1.
        /// </summary>
        public float[] StarValues;
        public float DiffOffset;
    }

    /// <summary>
    /// Stats where a higher number is worse for the player; isNegativeStat checks an identifier
    /// against this list.
    /// </summary>
    public static StringIdentifier[] negativeStringIDs = new StringIdentifier[]
    {
          StringIdentifier.Stat_PressureConsumption,
          StringIdentifier.Stat_PressureConsumptionPerSecond,
          StringIdentifier.Stat_PressureConsumptionPerDrone,
          StringIdentifier.Stat_HullDamage,
          StringIdentifier.Stat_Cooldown
      };

    /// <summary>
    /// Percentage values for Stat_FlyingTimeBonus, indexed by level. The level never exceeds 2,
    /// since mMaxStars is at most 3.
    /// </summary>
    private static readonly float[] gliderWingsApproxFlyingTimeBonus =
    {
        250f,
        400f,
        500f
    };

    /// <summary>
    /// initStars has to run first, because it allocates the StatValues and Stats_isPercentage
    /// arrays that initStats and updateStatValues write into.
    /// </summary>
    public void init()
    {
        initStars();
        initStats();
    }

    public void initStars()
    {
        // A non-null StatValues marks the item as already set up, so a second call returns early.
        // It then rebuilds neither mMaxStars nor starSprites, which leaves starSprites null if it
        // was never built.
        if (StatValues != null)
        {
            return;
        }
        // Star1 is always counted. With Star3 missing and Star2 present, mMaxStars becomes 2, so
        // each StarValues array gets two slots.
        mMaxStars = 3;
        if (Star3 == null)
            mMaxStars--;
        if (Star2 == null)
            mMaxStars--;

        // Passing true also searches inactive children, so stars that are hidden still provide a
        // renderer.
        starSprites = new UnityEngine.SpriteRenderer[]{ Star1==null? null:Star1.GetComponentInChildren<UnityEngine.SpriteRenderer>(true),
        Star2==null? null:Star2.GetComponentInChildren<UnityEngine.SpriteRenderer>(true),
        Star3==null? null:Star3.GetComponentInChildren<UnityEngine.SpriteRenderer>(true)
        };

        // The stat arrays take their length from StatNames, so StatNames has to be set before this
        // runs.
        StatValues = new StatValueEntry[StatNames.Length];
        Stats_isPercentage = new bool[StatValues.Length];
        for (int i = 0; i < StatValues.Length; i++)
        {
            // Each stat gets one float per level; updateStatValues stops writing a stat once its
            // array has no slot for the current level.
            StatValues[i].StarValues = new float[mMaxStars];
        }
    }

    public void initStats()
    {
        try
        {
            // The identifier array is rebuilt from StatNames on every call.
            StatStringIds = new StringIdentifier[StatNames.Length];
            StatStringIds[0] = StringIdentifier.INVALID;
            for (int i = 0; i < StatNames.Length; i++)
            {
                // Spaces are stripped and the name is parsed case-insensitively. "Fire rate"
                // becomes "Stat_Firerate", which matches Stat_FireRate.
                StatStringIds[i] = (StringIdentifier)System.Enum.Parse(typeof(StringIdentifier), "Stat_" + StatNames[i].Replace(" ", string.Empty), true);
            }
        }
        catch (System.Exception exc)
        {
            // The first name that fails to parse ends the loop. It and the entries after it keep
            // the enum's default value, and updateStatValues still runs below.
            UnityEngine.Debug.LogWarning("Localized item stat not found: " + Name + "\n" + exc.ToString());
        }
        // Runs even after a parse failure, so stats that did resolve still get values.
        updateStatValues();
    }

    /// <summary>
    /// Picks the description for the next level to buy. For Name "Spitting Mary" at status 0, it
    /// parses "Item_Spitting_Mary_Lv1", case-insensitively.
    /// </summary>
    public void UpdateStringIDs(PlayerInformation.PlayerNumber player)
    {
        int currentStatus = GetUpgradeStatus(player);

        // Status counts bought levels, so a value of 3 or more means there is no next level to
        // describe.
        if (currentStatus > 2)   //Maxed Out?
        {
            DescriptionStringId = StringIdentifier.Item_Maxed_Description;
        }
        else
        {
            try
            {
                // A name that already holds a level is parsed as is, with only its spaces turned
                // into underscores.
                if (Name.Contains("Lv"))
                {
                    DescriptionStringId = (StringIdentifier)System.Enum.Parse(typeof(StringIdentifier), "Item_" + Name.Replace(" ", "_"), true);
                }
                else
                {
                    DescriptionStringId = (StringIdentifier)System.Enum.Parse(typeof(StringIdentifier), "Item_" + Name.Replace(" ", "_") + "_Lv" + (currentStatus + 1), true);
                }
            }
            catch (System.Exception exc)
            {
                if (currentStatus > 2)   //Maxed Out?
                {
                    UnityEngine.Debug.Log("(" + currentStatus + " stars) Localized item description not found: " + Name + "Maybe because there are only descriptions for 3 levels available?\n" + exc.ToString());
                }
                else
                {
                    // When parsing fails, DescriptionStringId keeps its previous value.
                    UnityEngine.Debug.LogWarning("Localized item description not found: " + Name + "\n" + exc.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Adds this item's contribution at one level to the running totals the caller passes in. For
    /// example, a Stat_BulletDamage value of 40 adds 40 * 0.5 = 20 to damageGain. Any identifier
    /// the switch does not list adds nothing.
    /// </summary>
    public void addStatsGain(int itemlvl, ref float damageGain, ref float healthGain, ref float pressureGain, ref float refillGain)
    {
        // Out-of-range levels are pulled into the valid range: with mMaxStars 3, a level of 5
        // reads index 2 and a level of -1 reads index 0.
        itemlvl = UnityEngine.Mathf.Clamp(itemlvl, 0, mMaxStars-1);
        float damageRefillFactor = 0.5f;
        float pressureRefillFactor = 0.2f;

        // The loop runs over StatStringIds, so StatValues and Stats_isPercentage must be at least
        // as long; init builds all three from StatNames.
        for (int i = 0; i < StatStringIds.Length; i++)
        {
            float statValue = StatValues[i].StarValues[itemlvl];
            if (Stats_isPercentage[i])
                statValue *= 1f- 0.7f;

            switch (StatStringIds[i])
            {
                // Average pressure gain counts toward refill at the 0.2 pressure factor.
                case StringIdentifier.Stat_AveragePressureGain:
                    refillGain += statValue * pressureRefillFactor;
                    break;
                case StringIdentifier.Stat_BlastDamage:
                    damageGain += statValue * damageRefillFactor;
                    break;
                case StringIdentifier.Stat_BulletDamage:
                    damageGain += statValue * damageRefillFactor;
                    break;
                case StringIdentifier.Stat_DamagePerBolt:
                    damageGain += statValue * damageRefillFactor;
                    break;
                case StringIdentifier.Stat_ChargeDamagePerSecond:
                    damageGain += statValue * damageRefillFactor;
                    break;
                // Mortar damage and plain damage per second are added unscaled, while the other
                // damage stats in this switch are halved.
                case StringIdentifier.Stat_AverageMortarDamage:
                    damageGain += statValue;
                    break;
                case StringIdentifier.Stat_AverageRamDamage:
                    damageGain += statValue * damageRefillFactor;
                    break;
                case StringIdentifier.Stat_DamagePerTouch:
                    damageGain += statValue * damageRefillFactor;
                    break;
                case StringIdentifier.Stat_DamagePerSecond:
                    damageGain += statValue;
                    break;
                case StringIdentifier.Stat_ExplosionDamage:
                    damageGain += statValue * damageRefillFactor;
                    break;
                case StringIdentifier.Stat_GrindDamagePerSecond:
                    damageGain += statValue * damageRefillFactor;
                    break;
                case StringIdentifier.Stat_HullBonus:
                    healthGain += statValue;
                    break;
                case StringIdentifier.Stat_PressureConsumptionPerDrone:
                    // Consumption lowers refill. Per-drone consumption always uses the 0.2 factor.
                    refillGain -= statValue * pressureRefillFactor;
                    break;
                case StringIdentifier.Stat_PressureConsumption:
                    // The full value is subtracted only when EquipmentType is the VehicleSlot
                    // value 0; every other slot subtracts 20% of it. This matches the line below.
                    refillGain -= statValue * (EquipmentType != 0 ? pressureRefillFactor : 1f);
                    break;
                case StringIdentifier.Stat_PressureConsumptionPerSecond:
                    refillGain -= statValue * (EquipmentType != 0 ? pressureRefillFactor : 1f);
                    break;
                case StringIdentifier.Stat_PressureCapacity:
                    // Capacity goes to pressureGain rather than refillGain.
                    pressureGain += statValue;
                    break;
                case StringIdentifier.Stat_PressureGainPerSecond:
                    refillGain += statValue;
                    break;
                case StringIdentifier.Stat_PressureGain:
                    refillGain += statValue;
                    break;
            }
        }

        // Armor items also add the step in PlayerInformation.PressureGain from index 0 to BuyIndex
        // + 1. If those entries were 1 and 3, the item would add 2 to refillGain whatever its
        // level.
        if (EquipmentType == VehicleSlot.Armor)
        {
            // Additional values coming from the regeneration speed level increase:
            refillGain += (PlayerInformation.PressureGain[BuyIndex + 1] - PlayerInformation.PressureGain[0]);
        }
    }



    /// <summary>
    /// Computes the item's contribution into zeroed temporaries, so the caller's totals don't feed
    /// into it, and then subtracts it. Calling addStatsGain and then this method with the same
    /// level leaves the totals unchanged.
    /// </summary>
    public void subtractStatsGain(int itemlvl, ref float damageGain, ref float healthGain, ref float pressureGain, ref float refillGain)
    {
        float tempDamageGain = 0;
        float tempHealthGain = 0;
        float tempPressureGain = 0;
        float tempRefillGain = 0;

        addStatsGain(itemlvl, ref tempDamageGain, ref tempHealthGain, ref tempPressureGain, ref tempRefillGain);

        damageGain -= tempDamageGain;
        healthGain -= tempHealthGain;
        pressureGain -= tempPressureGain;
        refillGain -= tempRefillGain;
    }

    /// <summary>
    /// Raises each total to this item's value where that is larger. Refill is tracked as both a
    /// lowest and a highest value, since consumption can make an item's refill negative.
    /// </summary>
    public void getMaxStatsGain(int itemlvl, ref float damageGain, ref float healthGain, ref float pressureGain, ref float refillGainMax, ref float refillGainMin)
    {
        float tempDamageGain = 0;
        float tempHealthGain = 0;
        float tempPressureGain = 0;
        float tempRefillGain = 0;

        addStatsGain(itemlvl, ref tempDamageGain, ref tempHealthGain, ref tempPressureGain, ref tempRefillGain);

        damageGain = UnityEngine.Mathf.Max(damageGain, tempDamageGain);
        healthGain = UnityEngine.Mathf.Max(healthGain, tempHealthGain);
        pressureGain = UnityEngine.Mathf.Max(pressureGain, tempPressureGain);

        refillGainMin = UnityEngine.Mathf.Min(refillGainMin, tempRefillGain);
        refillGainMax = UnityEngine.Mathf.Max(refillGainMax, tempRefillGain);
        // The range is kept around zero: refillGainMin never ends above 0 and refillGainMax never
        // ends below 0. An item with refill 2 and a starting min of 1 leaves min at 0 and max at
        // 2.
        if (refillGainMin > 0)
        {
            refillGainMin = 0;
        }
        if (refillGainMax < 0)
        {
            refillGainMax = 0;
        }
    }

    /// <summary>
    /// Check if player has enough money for upgrading item and if so set new status
    /// </summary>
    /// <param name="extraMoneyFromAutosell">extra money from potential autosell of a replaced item</param>
    public bool Buy(PlayerInformation.PlayerNumber player, int extraMoneyFromAutosell=0)
	{
		int upgradeStatus = GetUpgradeStatus(player);
        // Credit from an auto-sold item lowers the cost of this purchase.
        int buyPrice = GetBuyPrice(player) - extraMoneyFromAutosell;
        int money;
        // The stored Money is converted through ObscureInt, and its Value is the amount used for
        // the checks below.
        ObscureInt obfuscateInput = (ObscureInt)ShopData.Inventories((int)player).Money;
        money = obfuscateInput.Value;

		// The purchase needs enough money and a level still left to buy. With money 100, price 120
		// and autosell credit 30, the cost is 90, so the buy goes ahead and money drops to 10.
		if(buyPrice <= money && upgradeStatus < mMaxStars)
		{
			UnityEngine.Debug.Log("Buy " + Name + " for " + buyPrice + ". Money before:"+ ((ObscureInt)money).Value);
			// The purchase is recorded in ShopData before the money changes; nothing here undoes
			// it if the money update fails.
			ShopData.BuyItem(player, EquipmentType, BuyIndex);
            // The ProfileDataManager flag decides the stored form: ObscureValue of the new total
            // when set, the plain int otherwise.
            if (ProfileDataManager.Instance.GetObfuscatedFlag())
            {
                ObscureInt NewMoney = new ObscureInt(money - buyPrice);
                ShopData.Inventories((int)player).MutateMoney(NewMoney.ObscureValue);
            }
            else
            {
                ShopData.Inventories((int)player).MutateMoney(money - buyPrice);
            }
            
            return true;
		}
        return false;
    }

	public bool Sell(PlayerInformation.PlayerNumber player, float resellFactor = 1f, bool allUpgrades = true)
	{
		// Status and price are both read before ShopData.SellItem runs, so they describe the item
		// as it stands before the sale.
		int upgradeStatus = GetUpgradeStatus(player);
		int sellPrice = GetSellPrice(player,allUpgrades);
        int money;
        ObscureInt obfuscateInput = (ObscureInt)ShopData.Inventories((int)player).Money;
        money = obfuscateInput.Value;

		// Money is not checked here; only an item with at least one bought level can be sold.
		if(upgradeStatus > 0)
		{
			// The refund is floored after scaling: resellFactor 0.5 on a price of 75 gives 37.
			UnityEngine.Debug.Log("Sell " + Name + " for " + UnityEngine.Mathf.FloorToInt(resellFactor*sellPrice));
			ShopData.SellItem(player, EquipmentType, BuyIndex, allUpgrades);
            if (ProfileDataManager.Instance.GetObfuscatedFlag())
            {
                ObscureInt NewMoney = new ObscureInt(money +UnityEngine.Mathf.FloorToInt(resellFactor * sellPrice));
                ShopData.Inventories((int)player).MutateMoney(NewMoney.ObscureValue);
            }
            else
            {
                ShopData.Inventories((int)player).MutateMoney(money + UnityEngine.Mathf.FloorToInt(resellFactor * sellPrice));
            }
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the price of the next level, or -1 once three or more levels are owned.
	/// </summary>
	public int GetBuyPrice(PlayerInformation.PlayerNumber player)
	{
		int upgradeStatus = GetUpgradeStatus(player);
		int price = 0;
		switch(upgradeStatus)
		{		
			case 0:
				price = Price1;
				break;
			case 1:
				price = Price2;
				break;
			case 2:
				price = Price3;
				break;
			default:
				price = -1;
				break;
		}
		return price;
	}
	
	/// <summary>
	/// Status 1 refunds Price1. With Price1 50, Price2 100 and status 2, allUpgrades gives 150 and
	/// otherwise 100. This method defaults allUpgrades to false, while Sell defaults it to true.
	/// </summary>
	public int GetSellPrice(PlayerInformation.PlayerNumber player, bool allUpgrades=false)
	{
		int upgradeStatus = GetUpgradeStatus(player);
		int price = 0;
		switch(upgradeStatus)
		{		
			//There should only be a case for 1,2 or 3:
			case 1:
				price = Price1;
				break;
			case 2:
				price = allUpgrades?(Price2+Price1):Price2;
				break;
			case 3:
				price = allUpgrades?(Price3+Price2+Price1):Price3;
				break;
			default:
				price = 0;
				break;
		}
		return price;
	}

    /// <summary>
    /// Ownership is kept in ShopData under this item's slot and BuyIndex and is read fresh on every
    /// call.
    /// </summary>
    public int GetUpgradeStatus(PlayerInformation.PlayerNumber player)
    {
		return ShopData.GetUpgradeStatus(player, EquipmentType, BuyIndex);
	}
	
	public bool GetItemEquippedStatus(PlayerInformation.PlayerNumber player)
	{
		return ShopData.GetEquipStatus(player, EquipmentType, BuyIndex);
	}
	
	public bool GetSlotEquippedStatus(PlayerInformation.PlayerNumber player)
	{
		return ShopData.SlotEquipped(EquipmentType, player);
	}
    
	/// <summary>
	/// Status is the number of bought levels, and star i is filled when status &gt; i. At status 2,
	/// the first two stars use starUpgrade at scale 0.55 and the third uses starNoUpgrade at 0.4.
	/// </summary>
	public void SetBoughtStatus(int status)
	{
        // Set Scale and Icon depending on status
        ShopGarage garage = base.GetComponentInParent<ShopGarage>();
        if (garage == null)
        {
            // Without a garage, the method only logs: scales are still set, but the sprites are
            // left unchanged.
            UnityEngine.Debug.LogError("ShopItem needs a ShopGarage component in parent for star sprite reference!");
        }

        if (starSprites == null)
        {
            initStars();
        }
        // starSprites can still be null here, because initStars returns early when StatValues
        // already exists.
        if (starSprites == null)
            return;
        // If no sprite is assigned -> Do not show anything:
        for (int i = 0; i < starSprites.Length; i++)
        {
            // A missing star object leaves a null entry, and that star is skipped.
            if (starSprites[i] == null)
                continue;
            if(status>i)
            {
                starSprites[i].transform.localScale = UnityEngine.Vector3.one * 0.55f;
                if (garage != null)
                {
                    starSprites[i].sprite = garage.starUpgrade;
                }
            }
            else
            { 
                starSprites[i].transform.localScale = UnityEngine.Vector3.one * 0.4f;
                if (garage != null)
                {
                    starSprites[i].sprite = garage.starNoUpgrade;
                }
            }
        }
    }
	
	/// <summary>
	/// Tints the item image light red when the next level costs more than the player has, and white
	/// otherwise. A maxed item has price -1, so it shows white whenever money is not negative.
	/// </summary>
	public void SetAffordableStatus(PlayerInformation.PlayerNumber player, int extraMoneyFromAutosell = 0, bool obfuscated=false)
	{
        if (ShopData.Inventories((int)player) == null)
        {
            return;
        }
        int buyPrice = GetBuyPrice(player) - extraMoneyFromAutosell;
        int money;
        // When the last parameter is true, Money goes through an ObscureInt conversion and its
        // Value is compared. Otherwise the stored int is compared directly.
        if (obfuscated)
        {
            ObscureInt obfuscateInput = (ObscureInt)ShopData.Inventories((int)player).Money;
            money = obfuscateInput.Value;
        }
        else
        {
            money = ShopData.Inventories((int)player).Money;
        }
        if (buyPrice > money)
        {
            ItemImage.color = new UnityEngine.Color(1f, 0.5f, 0.5f);
        }
        else
        {
            ItemImage.color = new UnityEngine.Color(1, 1, 1);
        }
    }


    /// <summary>
    /// Linear search of negativeStringIDs.
    /// </summary>
    public static bool isNegativeStat(StringIdentifier statID)
    {
        for (int i = 0; i < negativeStringIDs.Length; i++)
        {
            if(negativeStringIDs[i]==statID)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Generate stat values for items
    /// </summary>
    private void updateStatValues()
    {
        // Without a parent ShopGarage, nothing is computed and every StarValues entry stays at 0.
        ShopGarage garage = base.GetComponentInParent<ShopGarage>();
        if (garage == null)
        {
            UnityEngine.Debug.LogError("ShopItem needs a ShopGarage component in parent for item/buggy references!");
            return;
        }

        // Makes sure the StatValues arrays exist before they are written.
        if (starSprites == null)
        {
            initStars();
        }

        // Each pass reads the prefab for one level and writes that level's slot of every stat.
        for (int currentLevel = 0; currentLevel < mMaxStars; currentLevel++)
        {

            UnityEngine.GameObject buggy = garage.PlayerBuggyPrefab;
            UnityEngine.GameObject item = null;
            UnityEngine.GameObject itemBase = null;

            //Get Itemobject for level:
            switch (EquipmentType)
            {
                case VehicleSlot.Bottom:
                    // itemBase is the level-0 prefab, the baseline for the percentage bonus stats.
                    // Slot types not listed here leave item null; of the stat cases below, only
                    // Stat_HullBonus and Stat_PressureCapacity have a branch for a null item.
                    item = garage.WeaponDB.BottomSlot[BuyIndex].LevelPrefabs[currentLevel];
                    itemBase = garage.WeaponDB.BottomSlot[BuyIndex].LevelPrefabs[0];
                    break;
                case VehicleSlot.Top:
                    item = garage.WeaponDB.TopSlot[BuyIndex].LevelPrefabs[currentLevel];
                    itemBase = garage.WeaponDB.TopSlot[BuyIndex].LevelPrefabs[0];
                    break;
                case VehicleSlot.Rear:
                    item = garage.WeaponDB.RearSlot[BuyIndex].LevelPrefabs[currentLevel];
                    itemBase = garage.WeaponDB.RearSlot[BuyIndex].LevelPrefabs[0];
                    break;
                case VehicleSlot.Front:
                    item = garage.WeaponDB.FrontSlot[BuyIndex].LevelPrefabs[currentLevel];
                    itemBase = garage.WeaponDB.FrontSlot[BuyIndex].LevelPrefabs[0];
                    break;
                case VehicleSlot.Primary:
                    item = garage.WeaponDB.PrimaryWeapons[BuyIndex].LevelPrefabs[currentLevel];
                    itemBase = garage.WeaponDB.PrimaryWeapons[BuyIndex].LevelPrefabs[0];
                    break;
            }

            for (int j = 0; j < StatStringIds.Length; j++)
            {
                // Once a stat has no slot for this level, the rest of the stats for this level are
                // skipped as well.
                if (StatValues[j].StarValues.Length <= currentLevel)
                {
                    break;
                }
                float statValue = 0;
                VehicleGun gun = null;
                RailGun railGun = null;
                TeslaGun teslaGun = null;
                Mortar mortar = null;
                DamagingBullet bullet = null;
                MissleLauncher missileLauncher = null;
                GrapplingHookGun hookGun = null;
                UnderBodyExposives underBody = null;
                StickyBombLauncher stickyBomb = null;
                BoostUpgrade boost = null;
                VehicleShield shield = null;
                Bullettime bulletTime = null; 
                Droneyard droneyard = null;
                Grinder grinder = null;
                RepairKit repairKit = null;
                ScrapCollector scrapCollector = null;
                AirIntake airIntake = null;
                GliderWings gliderWings = null;
                // Each lookup includes inactive children and yields null when the prefab has no
                // such component.
                if (item != null)
                {
                    railGun = item.GetComponentInChildren<RailGun>(true);
                    gun = item.GetComponentInChildren<VehicleGun>(true);
                    teslaGun = item.GetComponentInChildren<TeslaGun>(true);
                    mortar = item.GetComponentInChildren<Mortar>(true);
                    missileLauncher = item.GetComponentInChildren<MissleLauncher>(true);
                    hookGun = item.GetComponentInChildren<GrapplingHookGun>(true);
                    stickyBomb = item.GetComponentInChildren<StickyBombLauncher>(true);
                    underBody = item.GetComponentInChildren<UnderBodyExposives>(true);
                    boost = item.GetComponentInChildren<BoostUpgrade>(true);
                    shield = item.GetComponentInChildren<VehicleShield>(true);
                    bulletTime = item.GetComponentInChildren<Bullettime>(true);
                    droneyard = item.GetComponentInChildren<Droneyard>(true);
                    grinder = item.GetComponentInChildren<Grinder>(true);
                    repairKit = item.GetComponentInChildren<RepairKit>(true);
                    scrapCollector = item.GetComponentInChildren<ScrapCollector>(true);
                    airIntake = item.GetComponentInChildren<AirIntake>(true);
                    gliderWings = item.GetComponentInChildren<GliderWings>(true);
                    if (gun != null)
                    {
                        // The bullet is taken from BulletsFriendly when it is set, and from
                        // BulletPrefab otherwise.
                        if (gun.BulletsFriendly != null)
                        {
                            bullet = gun.BulletsFriendly.GetComponentInChildren<DamagingBullet>(true);
                        }
                        else
                        {
                            bullet = gun.BulletPrefab.GetComponentInChildren<DamagingBullet>(true);
                        }
                    }
                }

                // Several checks under one case can all match, and each later assignment replaces
                // the earlier one. For Stat_DamagePerSecond, the precedence from lowest to highest
                // is rail gun, tesla gun, gun, missile launcher, continuous hook damage.
                switch (StatStringIds[j])
                {
                    case StringIdentifier.Stat_AveragePressureGain:
                        if (scrapCollector != null)
                        {
                            // Scrap refill factors are scaled by 5 to give an average amount.
                            statValue = scrapCollector.RefillFactorPressure*5f;
                        }
                        break;
                    case StringIdentifier.Stat_AverageHullGain:
                        if (scrapCollector != null)
                        {
                            statValue = scrapCollector.RefillFactorHealth * 5f;
                        }
                        break;
                    case StringIdentifier.Stat_AverageRamDamage:
                        RamDamage ramDamage = item.GetComponentInChildren<RamDamage>(true);
                        if (ramDamage != null)
                        {
                            // The ram multiplier is scaled by 25.
                            statValue = ramDamage.ImpactDamageMultiplier * 25f;
                        }
                        break;
                    case StringIdentifier.Stat_BlastDamage:
                        if (underBody != null)
                        {
                            statValue = underBody.EnemyDamage;
                        }
                        break;
                    case StringIdentifier.Stat_BlastForceBonus:
                        Stats_isPercentage[j] = true;
                        if (currentLevel == 0)
                        {
                            statValue = 0;
                        }
                        if (currentLevel > 0 && underBody != null)
                        {
                            // A level's force is shown as a percent change from level 0. A base of
                            // 10 and a level force of 15 give round(-100 + 150) = 50, and level 0
                            // is fixed at 0.
                            statValue = UnityEngine.Mathf.Round(-100 + 100 * underBody.BlastForce / itemBase.GetComponentInChildren<UnderBodyExposives>(true).BlastForce);
                        }
                        break;
                    case StringIdentifier.Stat_BulletDamage:
                        if (droneyard != null && droneyard.DronePrefab != null)
                        {
                            VehicleGun vehicleGun = droneyard.DronePrefab.GetComponentInChildren<VehicleGun>(true);
                            if (vehicleGun != null && vehicleGun != null)
                            {
                                DamagingBullet dropBullet;
                                if (vehicleGun.BulletsFriendly != null)
                                {
                                    dropBullet = vehicleGun.BulletsFriendly.GetComponentInChildren<DamagingBullet>(true);
                                }
                                else
                                {
                                    dropBullet = vehicleGun.BulletPrefab.GetComponentInChildren<DamagingBullet>(true);
                                }
                                // Drone damage rate is bullet damage times bullets per shot,
                                // divided by shoot period. Damage 10, 2 bullets and period 0.5
                                // give 40, and any impact explosion adds its area damage at the
                                // same rate.
                                statValue = dropBullet.DamageOnHit * vehicleGun.BulletPerShot / vehicleGun.ShootPeriod;
                                if (dropBullet.DefaultImpact != null)
                                {
                                    Explosion explosion = dropBullet.DefaultImpact.GetComponentInChildren<Explosion>(true);
                                    if (explosion != null)
                                    {
                                        statValue += explosion.AreaDamage * vehicleGun.BulletPerShot / vehicleGun.ShootPeriod;
                                    }

                                }
                            }
                        }
                        break;
                    case StringIdentifier.Stat_ChargeDamagePerSecond:
                        if (teslaGun != null)
                        {
                            TeslaCharge teslaCharge = teslaGun.TeslaChargePrefab.GetComponentInChildren<TeslaCharge>(true);
                            // Damage per second is damage per tick divided by tick duration. A
                            // hook gun's tesla charge, when present, replaces the tesla gun's
                            // value.
                            statValue = teslaCharge.DamagePerTick / teslaCharge.TickDuration;
                        }
                        if (hookGun != null && hookGun.GrapplingHookPrefab != null)
                        {
                            DamageArea loopArea = hookGun.GrapplingHookPrefab.GetComponentInChildren<DamageArea>(true);
                            if (loopArea != null && loopArea.TeslaChargePrefab != null)
                            {
                                TeslaCharge hookTeslaCharge = loopArea.TeslaChargePrefab.GetComponentInChildren<TeslaCharge>(true);
                                if (hookTeslaCharge != null)
                                {
                                    statValue = hookTeslaCharge.DamagePerTick / hookTeslaCharge.TickDuration;
                                }
                            }
                        }

                        break;
                    case StringIdentifier.Stat_Cooldown:
                        // Any component that implements ICooldown provides this value.
                        ICooldown c = item.GetComponentInChildren<ICooldown>(true);
                        if (c != null)
                        {
                            statValue = c.Cooldown();
                        }                        
                        break;
                    case StringIdentifier.Stat_DamagePerBolt:
                        if (teslaGun != null)
                        {
                            statValue = teslaGun.Damage * teslaGun.NumberOfArcs;
                        }
                        break;
                    case StringIdentifier.Stat_DamagePerTouch:
                        if (hookGun != null && hookGun.GrapplingHookPrefab != null)
                        {
                            DamageArea loopArea = hookGun.GrapplingHookPrefab.GetComponentInChildren<DamageArea>(true);
                            // Only a loop area that damages once per touch counts here; a
                            // continuous one is counted under damage per second instead.
                            if (loopArea != null && !loopArea.DamageContinuously)
                            {
                                statValue = loopArea.DamageAmount;
                            }
                        }
                        break;
                    case StringIdentifier.Stat_AverageMortarDamage:
                        if (mortar != null)
                        {
                            statValue = mortarApproxHitsPerSalve * mortar.ImpactPrefab.GetComponent<Explosion>().AreaDamage / (mortar.Cooldown + mortarApproxShootingTime);
                        }
                        break;
                    case StringIdentifier.Stat_DamagePerSecond:
                        if (railGun != null)
                        {
                            // A rail gun's rate counts both the shoot period and the charge delay:
                            // damage 30 over 1 + 0.5 seconds gives 20.
                            statValue = railGun.Damage / (railGun.ShootPeriod + railGun.ChargeDelay);
                        }
                        if (teslaGun != null)
                        {
                            statValue = teslaGun.Damage / teslaGun.Cooldown;
                        }
                        if (gun != null && bullet != null)
                        {
                            statValue = bullet.DamageOnHit * gun.BulletPerShot / gun.ShootPeriod;
                            if (bullet.DefaultImpact != null)
                            {
                                Explosion explosion = bullet.DefaultImpact.GetComponentInChildren<Explosion>(true);
                                if (explosion != null)
                                {
                                    statValue += explosion.AreaDamage * gun.BulletPerShot / gun.ShootPeriod;
                                }
                            }
                        }
                        if (missileLauncher != null && missileLauncher.MisslePrefab != null)
                        {
                            Missle missle = missileLauncher.MisslePrefab.GetComponentInChildren<Missle>(true);
                            if (missle != null)
                            {
                                statValue = missle.DamageOnHit * missileLauncher.MisslePerShot / missileLauncher.ShootPeriod;
                                if (missle != null && missle.DefaultImpact != null)
                                {
                                    Explosion explosion = missle.DefaultImpact.GetComponentInChildren<Explosion>(true);
                                    if (explosion != null)
                                    {
                                        statValue += explosion.AreaDamage * missileLauncher.MisslePerShot / missileLauncher.ShootPeriod;
                                    }
                                }
                            }
                        }
                        if (hookGun != null && hookGun.GrapplingHookPrefab != null)
                        {
                            DamageArea loopArea = hookGun.GrapplingHookPrefab.GetComponentInChildren<DamageArea>(true);
                            if (loopArea != null && loopArea.DamageContinuously)
                            {
                                statValue = loopArea.DamageAmount / loopArea.DamageInterval;
                            }
                        }
                        break;
                    case StringIdentifier.Stat_DamageToHull:
                        if (shield != null)
                        {
                            statValue = item.GetComponentInChildren<VehicleShield>(true).ConvertDamageToHealthFactor;
                        }
                        break;
                    case StringIdentifier.Stat_Duration:
                        if (shield != null)
                        {
                            statValue = shield.Duration;
                        }
                        if (boost != null)
                        {
                            // Boost duration is the buggy prefab's MaxBoostTime scaled by the
                            // item's modifier.
                            statValue = boost.boostTimeModfier * buggy.GetComponentInChildren<VehicleControler>(true).MaxBoostTime;
                        }
                        if (bulletTime != null)
                        {
                            statValue = bulletTime.MaxDuration;
                        }
                        break;
                    case StringIdentifier.Stat_ExplosionDamage:
                        Explosion explosion2 = null;
                        if (stickyBomb != null && stickyBomb.StickyBombPrefab != null)
                        {
                            StickyBomb bomb = stickyBomb.StickyBombPrefab.GetComponentInChildren<StickyBomb>(true);
                            if (bomb != null && bomb.SpawnOnExplode != null)
                            {
                                explosion2 = bomb.SpawnOnExplode.GetComponentInChildren<Explosion>(true);
                            }
                        }
                        // If several sources match, the drone explosion takes precedence over the
                        // glider bomb, which takes precedence over the sticky bomb. Underbody
                        // EnemyDamage is used only when no explosion was found.
                        if (gliderWings != null && gliderWings.GliderBombPrefab != null && gliderWings.numberOfBombs > 0)
                        {
                            explosion2 = gliderWings.GliderBombPrefab.GetComponentInChildren<Gliderbomb>(true).ExplosionPrefab.GetComponentInChildren<Explosion>(true);
                        }
                        if (droneyard != null && droneyard.DronePrefab != null)
                        {
                            Drone drone = droneyard.DronePrefab.GetComponentInChildren<Drone>(true);
                            if (drone != null && drone.ExplosionPrefab != null)
                            {
                                explosion2 = drone.ExplosionPrefab.GetComponentInChildren<Explosion>(true);
                            }
                        }
                        if (underBody != null)
                        {
                            statValue = underBody.EnemyDamage;
                        }
                        if (explosion2 != null)
                        {
                            statValue = explosion2.AreaDamage;
                            if (gliderWings != null)
                            {
                                // if we have multiple bombs, damage adds up:
                                statValue *= gliderWings.numberOfBombs;
                            }
                        }
                        break;
                    case StringIdentifier.Stat_FlyingTimeBonus:
                        Stats_isPercentage[j] = true;
                        // A fixed table value, marked as a percentage, rather than a figure read
                        // from the prefab.
                        statValue = gliderWingsApproxFlyingTimeBonus[currentLevel];
                        break;
                    case StringIdentifier.Stat_GrindDamagePerSecond:
                        statValue = item.GetComponentInChildren<Grinder>(true).DamagePerSecond;
                        break;
                    case StringIdentifier.Stat_HealthGainPerSecond:
                        if (grinder != null)
                        {
                            // Grinder healing is damage per second times the healing factor; a
                            // hook rope's health drain replaces it when found.
                            statValue = grinder.DamagePerSecond * grinder.HealingFactor;
                        }
                        if (hookGun != null)
                        {
                            RopeRenderer rope = hookGun.GrapplingHookPrefab.GetComponentInChildren<RopeRenderer>(true);
                            if (rope != null)
                            {
                                statValue = rope.HealthDrainedPerSecond;
                            }
                        }
                        break;
                    case StringIdentifier.Stat_HullBonus:
                        if (item == null)
                        {
                            // With no item prefab, the hull bonus comes from the buggy's
                            // BuggyArmorControl.ArmorBuffs at BuyIndex + 1.
                            statValue = buggy.GetComponentInChildren<BuggyArmorControl>(true).ArmorBuffs[BuyIndex + 1];
                        }
                        else
                        {
                            ArmorPiece armor = item.GetComponentInChildren<ArmorPiece>(true);
                            if (armor != null)
                            {
                                statValue = armor.ArmorValue;
                            }
                        }
                        break;
                    case StringIdentifier.Stat_HullDamage:
                        if (underBody != null)
                        {
                            statValue = underBody.DamageOnUse;
                        }
                        break;
                    case StringIdentifier.Stat_MagnetForceBonus:
                        Stats_isPercentage[j] = true;
                        if (currentLevel == 0)
                        {
                            statValue = 0;
                        }
                        if (currentLevel > 0)
                        {
                            // Computed like the blast force bonus, as a percent change from the
                            // level-0 magnet force.
                            statValue = UnityEngine.Mathf.Round(-100 + 100 * item.GetComponentInChildren<Magnet>(true).MagnetForce / itemBase.GetComponentInChildren<Magnet>(true).MagnetForce);
                        }
                        break;
                    case StringIdentifier.Stat_PressureCapacity:
                        if (item == null)
                        {
                            // With no item prefab, capacity grows by 20 per index: BuyIndex 2
                            // gives 60.
                            statValue = 20 * (BuyIndex + 1);
                        }
                        else
                        {
                            PressureTank tank = item.GetComponentInChildren<PressureTank>(true);
                            if (tank != null)
                            {
                                statValue = tank.Capacity;
                            }
                        }
                        break;
                    case StringIdentifier.Stat_PressureConsumption:
                    case StringIdentifier.Stat_PressureConsumptionPerDrone:
                        // Both stat IDs share this block, and later matches override earlier ones.
                        // A tesla gun counts here only with TeslaAsSecondary; without it, the
                        // tesla gun is counted per second below.
                        if (teslaGun != null && item.GetComponentInChildren<TeslaAsSecondary>(true) != null)
                        {
                            statValue = teslaGun.ConsumePressure;
                        }
                        if (hookGun != null)
                        {
                            statValue = hookGun.PressureConsumption;
                        }
                        if (underBody != null)
                        {
                            statValue = underBody.PressureOnUse;
                        }
                        if (stickyBomb != null)
                        {
                            statValue = stickyBomb.ConsumedPressure;
                        }
                        if (bulletTime != null)
                        {
                            // Timed items are turned into a total per use: consumption per second
                            // times the full duration.
                            statValue = bulletTime.ConsumedPressurePerSecond * bulletTime.MaxDuration;
                        }
                        if (boost != null)
                        {
                            // Boost cost is the modified drain rate times the modified boost time,
                            // using values from the buggy prefab's VehicleControler.
                            statValue = boost.pressureConsumeModfier * buggy.GetComponentInChildren<VehicleControler>(true).BoostPressureDrain * (boost.boostTimeModfier * buggy.GetComponentInChildren<VehicleControler>(true).MaxBoostTime);
                        }
                        Magnet magnet = item.GetComponentInChildren<Magnet>(true);
                        if (magnet != null)
                        {
                            statValue = magnet.ConsumedPressure;
                        }
                        if (droneyard != null)
                        {
                            statValue = droneyard.ConsumedPressure;
                        }
                        if (gliderWings != null)
                        {
                            statValue = gliderWings.InitialPressureConsumption;
                        }
                        if (shield != null)
                        {
                            statValue = shield.ConsumePressurePerSecond * shield.Duration;
                        }
                        if (repairKit != null)
                        {
                            statValue = repairKit.ConsumePressurePerSecond * repairKit.Duration;
                        }
                        break;
                    case StringIdentifier.Stat_PressureConsumptionPerSecond:
                        if (gun != null)
                        {
                            // Weapon pressure use per second is the cost per shot divided by the
                            // period, so 2 per shot at a 0.5 period gives 4.
                            statValue = gun.ConsumePressure / gun.ShootPeriod;
                        }
                        if (teslaGun != null && item.GetComponentInChildren<TeslaAsSecondary>(true) == null)
                        {
                            statValue = teslaGun.ConsumePressure / teslaGun.Cooldown;
                        }
                        if (railGun != null)
                        {
                            statValue = railGun.ConsumePressure / (railGun.ShootPeriod + railGun.ChargeDelay);
                        }
                        if (mortar != null)
                        {
                            // The mortar rate is scaled by 1 / (1 + cooldown), so a cooldown of 3
                            // keeps a quarter of it.
                            statValue = mortar.ConsumePressurePerSecond * (1 / (1f + mortar.Cooldown));
                        }
                        if (missileLauncher != null)
                        {
                            statValue = missileLauncher.ConsumePressure / missileLauncher.ShootPeriod;
                        }
                        if (shield != null)
                        {
                            statValue = shield.ConsumePressurePerSecond;
                        }
                        if (repairKit != null)
                        {
                            statValue = repairKit.ConsumePressurePerSecond;
                        }
                        break;
                    case StringIdentifier.Stat_PressureGainPerSecond:
                        // AssaultHookgun has pressure gain while pulling back:
                        if (hookGun != null)
                        {
                            RopeRenderer rope = hookGun.GrapplingHookPrefab.GetComponentInChildren<RopeRenderer>(true);
                            if (rope != null)
                            {
                                statValue = rope.PressureDrainedPerSecond;
                            }
                        }
                        airIntake = item.GetComponentInChildren<AirIntake>(true);
                        if (airIntake != null)
                        {
                            // The air intake refill factor is shown per second scaled by 15; the
                            // same factor appears as a percentage under Stat_PressureGain.
                            statValue = airIntake.RefillFactor * 15;
                        }
                        break;
                    case StringIdentifier.Stat_PressureGain:
                        Stats_isPercentage[j] = true;
                        airIntake = item.GetComponentInChildren<AirIntake>(true);
                        if (airIntake != null)
                        {
                            statValue = airIntake.RefillFactor * 100;
                        }
                        break;
                   case StringIdentifier.Stat_RepairAmountPerSecond:
                        if (repairKit != null)
                        {
                            statValue = repairKit.RepairPerSecond * repairKit.Duration;
                        }
                        break;
                    case StringIdentifier.Stat_SlowdownFactor:
                        Stats_isPercentage[j] = true;
                        if (bulletTime != null)
                        {
                            // The slowdown is shown as a percentage: a timescale of 0.25 gives 75.
                            statValue = UnityEngine.Mathf.RoundToInt((1 - bulletTime.TimescaleOverride) * 100);
                        }
                        break;
                    case StringIdentifier.Stat_NumberOfDrones:
                        if (droneyard != null)
                        {
                            // The drone count is stored directly, with no scaling.
                            statValue = droneyard.MaxDroneCount;
                        }
                        break;

                }
                // Each value is rounded to a whole number before storage, so fractional rates lose
                // precision: 16.67 becomes 17. Stats that no branch matched are stored as 0.
                StatValues[j].StarValues[currentLevel] = (UnityEngine.Mathf.RoundToInt(statValue));
            }
        }
    }
}
