/*
 * Reads and changes each player's shop inventory, the PlayerShopData objects held by
 * ProfileDataManager. Each item in the Primary, Front, Top, Rear and Bottom slots carries an
 * UpgradeStars level that buying raises by one step and selling lowers by one step. Armor items
 * have only a bought flag. Each slot stores one equipped index as an sbyte, with -1 meaning
 * nothing is equipped. Most methods return early or give a neutral result when no
 * ProfileDataManager exists, and a string table maps slot names to VehicleSlot values and back.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class ShopData
{
    /// <summary>
    /// Six names map to six distinct slots, so the reverse lookup in VehicleSlotToString finds
    /// exactly one name for each mapped slot; "GunMount" is the name for VehicleSlot.Primary.
    /// </summary>
    public static readonly Dictionary<string, VehicleSlot> StringToVehicleSlotDict = new Dictionary<string, VehicleSlot>
    {
        { "Armor", VehicleSlot.Armor },
        { "GunMount", VehicleSlot.Primary },
        { "TopMount", VehicleSlot.Top },
        { "FrontMount", VehicleSlot.Front },
        { "RearMount", VehicleSlot.Rear },
        { "BottomMount", VehicleSlot.Bottom }
    };

    /// <summary>
    /// Returns the shop data for the current profile
    /// </summary>
    public static PlayerShopData Inventories(int playerIndex)
    {
        // Null when no ProfileDataManager instance exists; most callers below check for this
        // before touching the inventory.
        if (ProfileDataManager.Instance != null)
            return ProfileDataManager.Instance.GetShopData(playerIndex);

        return null;
    }

    //Functionally this will prevent the playerdata for level shops to being empty, if an empty one is found we will instead retrieve the default inventory
    public static bool hasBoughtAnything(PlayerShopData shopData)
    {
        // Returns true at the first entry above NoStar or the first bought armor, and returns
        // false only when every entry checked is empty.
        for (int i = 0; i < shopData.RearUpgradesBoughtLength; i++)
        {
            if (shopData.GetRearUpgradesBought(i) != UpgradeStars.NoStar)
                return true;
            if (shopData.GetPrimaryWeaponsBought(i) != UpgradeStars.NoStar)
                return true;
            if (shopData.GetTopUpgradesBought(i) != UpgradeStars.NoStar)
                return true;
            if (shopData.GetBottomUpgradesBought(i) != UpgradeStars.NoStar)
                return true;
            if (shopData.GetFrontUpgradesBought(i) != UpgradeStars.NoStar)
                return true;
        }
        for (int i = 0; i < shopData.ArmorBoughtLength; i++)
        {
            if (shopData.GetArmorBought(i) == true)
                return true;
        }
        return false;
    }

    public static PlayerShopData LevelInventories(int playerIndex, int levelIndex)
    {
        if (ProfileDataManager.Instance != null)
        {
            PlayerShopData shopData = ProfileDataManager.Instance.GetShopDataForLevel(playerIndex, levelIndex);
            // Only players other than 0 fall back. Example: if player 1 has nothing bought for
            // level 2, player 0's level-2 data is returned instead; player 0's own data is
            // returned as it is, empty or not.
            if (!hasBoughtAnything(shopData) && playerIndex != 0)
                shopData = ProfileDataManager.Instance.GetShopDataForLevel(0, levelIndex);
            return shopData;
        }

        return null;
    }

    public static void ResetInventory(int playerIndex)
    {
        if (ProfileDataManager.Instance)
        {
            // Every bought array is cleared, every slot is unequipped with -1 and the money is set
            // to zero.
            var shopData = ProfileDataManager.Instance.GetShopData(playerIndex);
            for (int i = 0; i < shopData.ArmorBoughtLength; i++)
                shopData.MutateArmorBought(i, false);
            for (int i = 0; i < shopData.BottomUpgradesBoughtLength; i++)
                shopData.MutateBottomUpgradesBought(i, UpgradeStars.NoStar);
            for (int i = 0; i < shopData.FrontUpgradesBoughtLength; i++)
                shopData.MutateFrontUpgradesBought(i, UpgradeStars.NoStar);
            for (int i = 0; i < shopData.PrimaryWeaponsBoughtLength; i++)
                shopData.MutatePrimaryWeaponsBought(i, UpgradeStars.NoStar);
            for (int i = 0; i < shopData.RearUpgradesBoughtLength; i++)
                shopData.MutateRearUpgradesBought(i, UpgradeStars.NoStar);
            for (int i = 0; i < shopData.TopUpgradesBoughtLength; i++)
                shopData.MutateTopUpgradesBought(i, UpgradeStars.NoStar);

            shopData.MutateArmorEquipped(-1);
            shopData.MutateBottomSlotEquipped(-1);
            shopData.MutateFrontSlotEquipped(-1);
            shopData.MutatePrimaryWeaponEquipped(-1);
            shopData.MutateRearSlotEquipped(-1);
            shopData.MutateTopSlotEquipped(-1);
            // Money is kept in obscured form, so zero goes through ObscureInt and its ObscureValue
            // is stored rather than a raw 0.
            shopData.MutateMoney(new ObscureInt(0).ObscureValue);
        }
    }

    /// <summary>
    /// Raises a star level by one and stops at ThreeStars; any value outside the four handled ones
    /// gives NoStar. Example: TwoStars gives ThreeStars, and ThreeStars stays ThreeStars.
    /// </summary>
    private static UpgradeStars Upgrade(UpgradeStars input)
    {
        switch (input)
        {
            case UpgradeStars.NoStar:
                return UpgradeStars.OneStar;
            case UpgradeStars.OneStar:
                return UpgradeStars.TwoStars;
            case UpgradeStars.TwoStars:
                return UpgradeStars.ThreeStars;
            case UpgradeStars.ThreeStars:
                return UpgradeStars.ThreeStars;
        }
        return UpgradeStars.NoStar;
    }

    /// <summary>
    /// Lowers a star level by one and stops at NoStar; unhandled values also give NoStar. Example:
    /// ThreeStars gives TwoStars, and NoStar stays NoStar.
    /// </summary>
    private static UpgradeStars Downgrade(UpgradeStars input)
    {
        switch (input)
        {
            case UpgradeStars.NoStar:
                return UpgradeStars.NoStar;
            case UpgradeStars.OneStar:
                return UpgradeStars.NoStar;
            case UpgradeStars.TwoStars:
                return UpgradeStars.OneStar;
            case UpgradeStars.ThreeStars:
                return UpgradeStars.TwoStars;
        }
        return UpgradeStars.NoStar;
    }

    public static VehicleSlot StringToVehicleSlot(string slotName)
    {
        // An unknown name logs a warning and falls back to Primary, so a misspelt slot name is
        // treated as the gun mount; a null name makes the dictionary lookup throw
        // ArgumentNullException.
        if (StringToVehicleSlotDict.ContainsKey(slotName))
        {
            return StringToVehicleSlotDict[slotName];
        }
        else
        {
            Debug.LogWarning(string.Format("{0} is not connected to a VehicleSlot enum type. Using VehicleSlot.Primary as default.", slotName));
            return VehicleSlot.Primary;
        }
    }

    public static string VehicleSlotToString(VehicleSlot slot)
    {
        // Searches the table linearly for the slot. A slot with no name logs a warning and returns
        // "GunMount", so after a round trip both unknown names and unmapped slots end up as
        // Primary.
        if (StringToVehicleSlotDict.ContainsValue(slot))
        {
            return StringToVehicleSlotDict.FirstOrDefault(x => x.Value == slot).Key;
        }
        else
        {
            Debug.LogWarning(string.Format("The VehicleSlot with ID {0} is not connected to a slotName string. Using \"GunMount\" as default.", slot.ToString()));
            return "GunMount";
        }
    }

    public static void BuyItem(PlayerInformation.PlayerNumber player, VehicleSlot slot, int itemIndex)
    {
        // Example: a Top item at TwoStars becomes ThreeStars, and buying it again leaves it at
        // ThreeStars; an armor item is only marked as bought. Money is not changed here.
        UpgradeStars currentUpgrade = UpgradeStars.NoStar;
        PlayerShopData localShopData = Inventories((int)player);
        if (localShopData == null)
        {
            Debug.LogWarning("Cannot buy item because no inventory data is available. (If you are running a level directly from unity don't worry about this.)");
            return;
        }
        switch (slot)
        {
            case VehicleSlot.Primary:
                currentUpgrade = Upgrade(localShopData.GetPrimaryWeaponsBought(itemIndex));
                localShopData.MutatePrimaryWeaponsBought(itemIndex, currentUpgrade);
                break;
            case VehicleSlot.Front:
                currentUpgrade = Upgrade(localShopData.GetFrontUpgradesBought(itemIndex));
                localShopData.MutateFrontUpgradesBought(itemIndex, currentUpgrade);
                break;
            case VehicleSlot.Top:
                currentUpgrade = Upgrade(localShopData.GetTopUpgradesBought(itemIndex));
                localShopData.MutateTopUpgradesBought(itemIndex, currentUpgrade);
                break;
            case VehicleSlot.Rear:
                currentUpgrade = Upgrade(localShopData.GetRearUpgradesBought(itemIndex));
                localShopData.MutateRearUpgradesBought(itemIndex, currentUpgrade);
                break;
            case VehicleSlot.Bottom:
                currentUpgrade = Upgrade(localShopData.GetBottomUpgradesBought(itemIndex));
                localShopData.MutateBottomUpgradesBought(itemIndex, currentUpgrade);
                break;
            case VehicleSlot.Armor:
                localShopData.MutateArmorBought(itemIndex, true);
                break;
        }
    }

    public static void SellItem(PlayerInformation.PlayerNumber player, VehicleSlot slot, int itemIndex, bool allUpgrades = false)
    {
        UpgradeStars currentUpgrade = UpgradeStars.NoStar;
        // With allUpgrades the item drops straight to NoStar; otherwise it loses one star, so
        // TwoStars becomes OneStar. Armor is simply marked as not bought, and the inventory is
        // fetched again for each read and write.
        switch (slot)
        {
            case VehicleSlot.Primary:
                currentUpgrade = allUpgrades ? UpgradeStars.NoStar : Downgrade(ShopData.Inventories((int)player).GetPrimaryWeaponsBought(itemIndex));
                ShopData.Inventories((int)player).MutatePrimaryWeaponsBought(itemIndex, currentUpgrade);
                break;
            case VehicleSlot.Front:
                currentUpgrade = allUpgrades ? UpgradeStars.NoStar : Downgrade(ShopData.Inventories((int)player).GetFrontUpgradesBought(itemIndex));
                ShopData.Inventories((int)player).MutateFrontUpgradesBought(itemIndex, currentUpgrade);
                break;
            case VehicleSlot.Top:
                currentUpgrade = allUpgrades ? UpgradeStars.NoStar : Downgrade(ShopData.Inventories((int)player).GetTopUpgradesBought(itemIndex));
                ShopData.Inventories((int)player).MutateTopUpgradesBought(itemIndex, currentUpgrade);
                break;
            case VehicleSlot.Rear:
                currentUpgrade = allUpgrades ? UpgradeStars.NoStar : Downgrade(ShopData.Inventories((int)player).GetRearUpgradesBought(itemIndex));
                ShopData.Inventories((int)player).MutateRearUpgradesBought(itemIndex, currentUpgrade);
                break;
            case VehicleSlot.Bottom:
                currentUpgrade = allUpgrades ? UpgradeStars.NoStar : Downgrade(ShopData.Inventories((int)player).GetBottomUpgradesBought(itemIndex));
                ShopData.Inventories((int)player).MutateBottomUpgradesBought(itemIndex, currentUpgrade);
                break;
            case VehicleSlot.Armor:
                ShopData.Inventories((int)player).MutateArmorBought(itemIndex, false);
                break;
        }
    }

    public static void EquipItem(PlayerInformation.PlayerNumber player, VehicleSlot slot, int itemIndex)
    {
        if (Inventories((int)player) == null)
            return;

        // The index is cast to sbyte to match the stored field, so indices must fit 0 to 127; in
        // an unchecked context 200 would wrap to -56, which SlotEquipped reads as empty.
        switch (slot)
        {
            case VehicleSlot.Primary:
                Inventories((int)player).MutatePrimaryWeaponEquipped((sbyte)itemIndex);
                break;
            case VehicleSlot.Front:
                Inventories((int)player).MutateFrontSlotEquipped((sbyte)itemIndex);
                break;
            case VehicleSlot.Top:
                Inventories((int)player).MutateTopSlotEquipped((sbyte)itemIndex);
                break;
            case VehicleSlot.Rear:
                Inventories((int)player).MutateRearSlotEquipped((sbyte)itemIndex);
                break;
            case VehicleSlot.Bottom:
                Inventories((int)player).MutateBottomSlotEquipped((sbyte)itemIndex);
                break;
            case VehicleSlot.Armor:
                Inventories((int)player).MutateArmorEquipped((sbyte)itemIndex);
                break;
        }
    }

    public static void UnequipItem(PlayerInformation.PlayerNumber player, VehicleSlot slot)
    {
        if (Inventories((int)player) == null)
            return;

        // Writes -1, which SlotEquipped and GetEquipStatus treat as no item in the slot.
        switch (slot)
        {
            case VehicleSlot.Primary:
                Inventories((int)player).MutatePrimaryWeaponEquipped(-1);
                break;
            case VehicleSlot.Front:
                Inventories((int)player).MutateFrontSlotEquipped(-1);
                break;
            case VehicleSlot.Top:
                Inventories((int)player).MutateTopSlotEquipped(-1);
                break;
            case VehicleSlot.Rear:
                Inventories((int)player).MutateRearSlotEquipped(-1);
                break;
            case VehicleSlot.Bottom:
                Inventories((int)player).MutateBottomSlotEquipped(-1);
                break;
            case VehicleSlot.Armor:
                Inventories((int)player).MutateArmorEquipped(-1);
                break;
        }
    }

    public static bool GetEquipStatus(PlayerInformation.PlayerNumber player, VehicleSlot slot, int itemIndex)
    {
        if (Inventories((int)player) == null)
            return false;

        // True when the stored index equals itemIndex, so passing -1 asks whether the slot is
        // empty; for example, Front stored as -1 with itemIndex -1 gives true.
        switch (slot)
        {
            case VehicleSlot.Primary:
                return Inventories((int)player).PrimaryWeaponEquipped == itemIndex;
            case VehicleSlot.Front:
                return Inventories((int)player).FrontSlotEquipped == itemIndex;
            case VehicleSlot.Top:
                return Inventories((int)player).TopSlotEquipped == itemIndex;
            case VehicleSlot.Rear:
                return Inventories((int)player).RearSlotEquipped == itemIndex;
            case VehicleSlot.Bottom:
                return Inventories((int)player).BottomSlotEquipped == itemIndex;
            case VehicleSlot.Armor:
                return Inventories((int)player).ArmorEquipped == itemIndex;
        }
        return false;
    }

    public static bool SlotEquipped(VehicleSlot slot, PlayerInformation.PlayerNumber player)
    {
        if (Inventories((int)player) == null)
            return false;
        // A slot counts as equipped when its stored index is 0 or more, while Armor always counts
        // as equipped whatever ArmorEquipped holds. The parameters come slot first and then
        // player, unlike the other methods.
        switch (slot)
        {
            case VehicleSlot.Primary:
                return Inventories((int)player).PrimaryWeaponEquipped >= 0;
            case VehicleSlot.Front:
                return Inventories((int)player).FrontSlotEquipped >= 0;
            case VehicleSlot.Top:
                return Inventories((int)player).TopSlotEquipped >= 0;
            case VehicleSlot.Rear:
                return Inventories((int)player).RearSlotEquipped >= 0;
            case VehicleSlot.Bottom:
                return Inventories((int)player).BottomSlotEquipped >= 0;
            case VehicleSlot.Armor:
                return true;
        }
        return false;
    }

    public static int GetUpgradeStatus(PlayerInformation.PlayerNumber player, VehicleSlot slot, int item)
    {
        if (Inventories((int)player) == null)
            return 0;

        // Returns the star level as the enum's integer value. Armor has no stars, so it gives 1
        // when bought and 0 otherwise, and 0 is also the result when no inventory exists.
        switch (slot)
        {
            case VehicleSlot.Primary:
                return (int)Inventories((int)player).GetPrimaryWeaponsBought(item);
            case VehicleSlot.Front:
                return (int)Inventories((int)player).GetFrontUpgradesBought(item);
            case VehicleSlot.Top:
                return (int)Inventories((int)player).GetTopUpgradesBought(item);
            case VehicleSlot.Rear:
                return (int)Inventories((int)player).GetRearUpgradesBought(item);
            case VehicleSlot.Bottom:
                return (int)Inventories((int)player).GetBottomUpgradesBought(item);
            case VehicleSlot.Armor:
                return Inventories((int)player).GetArmorBought(item) ? 1 : 0;
        }
        return 0;
    }
}
