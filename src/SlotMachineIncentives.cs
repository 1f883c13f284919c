/*
 * Manages four incentive widgets. Init creates any missing widget at the given x position and the
 * prefab's y, then resets every widget on each call. SetData and the array form of SetRerollData
 * fill all four widgets. The single-item SetRerollData fills one window. rerollWindowIndex records
 * which path ran, so Present animates either all four, staggered, or only the rerolled one.
 */
using UnityEngine;

public class SlotMachineIncentives : MonoBehaviour {

    public GameObject IncentivesPrefab;

    private SlotMachineIncentive[] Incentives = new SlotMachineIncentive[4];

    private int rerollWindowIndex;

    public void Init(float[] positions) {
        float posY = IncentivesPrefab.GetComponent<RectTransform>().anchoredPosition.y;
        for (int i = 0; i < Incentives.Length; i++) {
            // Widgets are created only once; later Init calls reuse them, so positions only matter
            // on the first call.
            if (Incentives[i] == null) {
                GameObject incentive = Instantiate(IncentivesPrefab, transform);
                Incentives[i] = incentive.GetComponent<SlotMachineIncentive>();
                Incentives[i].transform.localScale = new Vector3(1, 1, 1);
                Incentives[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(positions[i], posY);
            }
            Incentives[i].Init();
        }
        rerollWindowIndex = -1;
    }

    public void SetData(SlotMachineManager.RandomIncentive[] data) {
        // data must hold at least four entries, one for each window in order.
        for (int i = 0; i < Incentives.Length; i++) {
            Incentives[i].SetIncentive(data[i]);
        }
        rerollWindowIndex = -1;
    }

    public void SetRerollData(SlotMachineManager.RandomIncentive[] data) {
        for (int i = 0; i < Incentives.Length; i++) {
            Incentives[i].SetIncentive(data[i]);
        }
        rerollWindowIndex = -1;
    }

    public void SetRerollData(SlotMachineManager.RandomIncentive data, int windowIndex) {
        Incentives[windowIndex].SetIncentive(data);
        // Remembers the window so the next Present animates only that one.
        rerollWindowIndex = windowIndex;
    }

    public void Present(float delay) {
        if (rerollWindowIndex == -1) {
            for (int i = 0; i < Incentives.Length; i++) {
                // Staggered by 0.1 seconds per window: a delay of 0.5 starts them at 0.5, 0.6, 0.7
                // and 0.8.
                Incentives[i].Present(delay + i * 0.1f);
            }
        }else {
            Incentives[rerollWindowIndex].Present(delay );
        }
    }
}
