/*
 * Shows an item sprite and banner in a slot machine window and records which vehicle slot it is
 * installed in. Armor shows a numeric level, and other items show a row of stars.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineItem : MonoBehaviour {

    public Image Item;
    public Image Banner;
    public GameObject[] Stars;
    public Text ArmorLevelText;

    public GameObject DisplayStars;
    public GameObject DisplayArmorLevel;

    public VehicleSlot InstalledInSlot;

    public void SetItem(Sprite item, Sprite banner, int level, bool isArmor, VehicleSlot inSlot) {
        Item.sprite = item;
        Banner.sprite = banner;
        InstalledInSlot = inSlot;
        if (isArmor) {
            SetArmorLevel(level);
        }
        else {
            SetItemLevel(level);
        }
    }

    private void SetArmorLevel(int _armorLevel) {
        DisplayStars.SetActive(false);
        DisplayArmorLevel.SetActive(true);
        // The level is zero-based and shown one-based, so 0 displays "1".
        ArmorLevelText.text = (_armorLevel+1).ToString();
    }

    private void SetItemLevel(int level) {
        DisplayStars.SetActive(true);
        DisplayArmorLevel.SetActive(false);
        for (int i = 0; i < Stars.Length; i++) {
            // Turns on the first `level` stars and turns off the rest. Level 2 with five stars
            // shows two; a level above the star count simply shows them all.
            if (i < level) {
                Stars[i].SetActive(true);
            }else {
                Stars[i].SetActive(false);
            }
        }
    }
}
