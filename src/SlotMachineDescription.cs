/*
 * Shows which vehicle slot a slot-machine window refers to. SetType stores the slot, writes its
 * localized mount label and plays an elastic pop on the label image. Clear empties the text, hides
 * the label and sets the stored slot back to null. GetSlotType returns that nullable value, so
 * null means no slot is set.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineDescription : MonoBehaviour {

    public TextMeshProUGUI SlotType;
    private VehicleSlot? slotType=null;

    public Sprite LabelActive;
    public Sprite LabelInactive;
    public Image Label;

    public void Clear(){
        slotType = null;
        SlotType.text = "";
        Label.enabled = false;
    }

    public void SetType(VehicleSlot slotType) {
        Label.enabled = true;
        this.slotType = slotType;
        // Default text from ShopData, kept for any slot value the switch below does not cover.
        string vehicleSlotName = ShopData.VehicleSlotToString(slotType);

        switch (slotType) {
            case VehicleSlot.Armor:
                vehicleSlotName = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Endlessmode_MountArmor);
                break;
            case VehicleSlot.Primary:
                vehicleSlotName = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Endlessmode_MountGun);
                break;
            case VehicleSlot.Front:
                vehicleSlotName = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Endlessmode_MountFront);
                break;
            case VehicleSlot.Rear:
                vehicleSlotName = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Endlessmode_MountRear);
                break;
            case VehicleSlot.Bottom:
                vehicleSlotName = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Endlessmode_MountBottom);
                break;
            case VehicleSlot.Top:
                vehicleSlotName = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Endlessmode_MountTop);
                break;
        }
        SlotType.text = vehicleSlotName;

        // Killing first makes a repeated SetType restart the pop instead of stacking tweens on the
        // same scale.
        Label.DOKill();
        // Starts at 75% size and springs to full size over 0.8 seconds.
        Label.GetComponent<RectTransform>().localScale = Vector3.one*0.75f;
        Label.GetComponent<RectTransform>().DOScale(1, 0.8f).SetEase(Ease.OutElastic);
    }
	

    public VehicleSlot? GetSlotType() {
        return slotType;
    }
}
