/*
 * An editor-created asset that lists the player buggy, the weapon prefabs for each vehicle slot,
 * and pairs of red and blue weapon materials. GetEquipmentPrefabData looks up a slot's entry by
 * index, and GetBlueMaterial finds the blue partner of a red material by comparing texture names.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data/WeaponDatabase", menuName = "PressureOverdrive/WeaponDatabase", order = 1)]
public class WeaponDatabase : ScriptableObject
{
    public GameObject PlayerBuggy;
    public WeaponPrefab[] PrimaryWeapons;
    public WeaponPrefab[] FrontSlot;
    public WeaponPrefab[] TopSlot;
    public WeaponPrefab[] RearSlot;
    public WeaponPrefab[] BottomSlot;

    public WeaponColorMaterials[] WeaponColors;
    public Material BlueCrosshair;

    public WeaponPrefab? GetEquipmentPrefabData(VehicleSlot slot, int equipmentIndex)
    {
        // Null is returned for an out-of-range index or for a slot with no case below, so callers
        // must check HasValue.
        WeaponPrefab? r = null;

        switch(slot)
        {
            case VehicleSlot.Primary:
                if (equipmentIndex >= 0 && equipmentIndex < PrimaryWeapons.Length)
                    r = PrimaryWeapons[equipmentIndex];
                break;
            case VehicleSlot.Front:
                if (equipmentIndex >= 0 && equipmentIndex < FrontSlot.Length)
                    r = FrontSlot[equipmentIndex];
                break;
            case VehicleSlot.Top:
                if (equipmentIndex >= 0 && equipmentIndex < TopSlot.Length)
                    r = TopSlot[equipmentIndex];
                break;
            case VehicleSlot.Rear:
                if (equipmentIndex >= 0 && equipmentIndex < RearSlot.Length)
                    r = RearSlot[equipmentIndex];
                break;
            case VehicleSlot.Bottom:
                if (equipmentIndex >= 0 && equipmentIndex < BottomSlot.Length)
                    r = BottomSlot[equipmentIndex];
                break;
        }

        return r;
    }

    public Material GetBlueMaterial(Material mat)
    {
        for (int i = 0; i < WeaponColors.Length; i++)
        {
            // A null material, or one without a main texture, never matches, so the result is
            // null.
            if (mat == null || mat.mainTexture == null)
                continue;

            // Hacky way, but re-using materials allows for simplyfying the material comparison to the mainTexture comparison
            if (mat.mainTexture.name == WeaponColors[i].RedMaterial.mainTexture.name)
                return WeaponColors[i].BlueMaterial;
        }
        // Also reached when no red texture name matches; when several match, the first pair wins.
        return null;
    }
}
