/*
 * Creates one description instance for each element of Descriptions under this transform and
 * places them at the given x positions. It then forwards clear, set and query calls to them by
 * window index. positions must hold at least Descriptions.Length values.
 */
using UnityEngine;

public class SlotMachineDescriptions : MonoBehaviour {

    public GameObject SlotDescriptionPrefab;

    public SlotMachineDescription[] Descriptions = new SlotMachineDescription[4];

    public void Init(float[] positions) {

        for (int i = 0; i < Descriptions.Length; i++) {
            // Each Init call creates new instances and overwrites the array entries, so calling it
            // twice leaves the earlier objects in the hierarchy.
            GameObject slotDescription = Instantiate(SlotDescriptionPrefab, transform);
            Descriptions[i] = slotDescription.GetComponent<SlotMachineDescription>();
            Descriptions[i].transform.localScale = new Vector3(1, 1, 1);
            Descriptions[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(positions[i], 0);
            Descriptions[i].Clear();
        }
    }

    public void ClearDescription(int slotWindowIndex=-1){
        // The default of -1 means clear every window, not one.
        if (slotWindowIndex != -1) {
            Descriptions[slotWindowIndex].Clear();
        }
        // clear all
        else {
            for (int i = 0; i < Descriptions.Length; i++) {
                Descriptions[i].Clear();
            }
        }
    }

    public void SetDescription(int slotWindowIndex, VehicleSlot slotType) {
        Descriptions[slotWindowIndex].SetType(slotType);
    }

    public VehicleSlot? GetSlotType(int slotWindowIndex) {
        return Descriptions[slotWindowIndex].GetSlotType();
    }
}
