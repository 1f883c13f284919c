/*
 * Switches the buggy's armor pieces to a given level and changes the player's maximum health to
 * match. First every piece is hidden while its earlier visibility is recorded. Then a window of
 * pieces is shown, and only pieces that were hidden before flash, after a short delay. Finally the
 * health buff for the old level is swapped for the new one and the matching player's GUI is
 * refreshed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuggyArmorControl : MonoBehaviour {

    public GameObject[] ArmorParts;
    public float[] ArmorBuffs;

    int mCurrentLevel;

    public int CurrentLevel { get {
            return mCurrentLevel;
         } }

    List<bool> mActivePreviously;

    void DeactivateAll()
    {
        if (mActivePreviously == null)
        {
            mActivePreviously = new List<bool>();
        }
        mActivePreviously.Clear();
        for (int i = 0; i < ArmorParts.Length; i++) {
            // This snapshot lets SetArmor flash only the pieces that were hidden before this call.
            mActivePreviously.Add(ArmorParts[i].activeSelf);
            ArmorParts[i].SetActive(false);
        }
    }

    public void SetArmor(int level) {

        // The level is clamped to the buff table, so it also indexes ArmorBuffs safely below.
        level = Mathf.Clamp(level, 0, ArmorBuffs.Length - 1);

        DeactivateAll();

        if(level == 0) {
            for(int i = 0; i < 3; i++) {
                ArmorParts[i].SetActive(true);
                FlashEffect fe = ArmorParts[i].GetComponent<FlashEffect>();
                if(fe != null && !mActivePreviously[i] && gameObject.activeInHierarchy) {
                    StartCoroutine(DelayedFlashUp(fe, 0.1f));
                }
            }
        }

        for (int i = 0; i < ArmorParts.Length; i++) {
            // The pieces shown are those with indices from level-1 to level+2. For level 2 that is
            // pieces 1 to 4, and for level 0 it is pieces 0 to 2.
            bool active = i >= level - 1 && i <= level + 2;
            ArmorParts[i].SetActive(active);
            FlashEffect fe = ArmorParts[i].GetComponent<FlashEffect>();
            if (fe != null) {
                if (active && !mActivePreviously[i] && gameObject.activeInHierarchy) {
                    StartCoroutine(DelayedFlashUp(fe, 0.1f));
                }
            }
        }

        if(level == 5) {
            ArmorParts[3].SetActive(true);
            FlashEffect fe = ArmorParts[3].GetComponent<FlashEffect>();
            if (fe != null && !mActivePreviously[3] && gameObject.activeInHierarchy) {
                StartCoroutine(DelayedFlashUp(fe, 0.1f));
            }
        }

        PlayerInformation p = GetComponent<PlayerInformation>();
        if(p != null) {
            // The old level's buff is removed before the new one is added, so repeated calls never
            // stack buffs.
            p.ChangeMaxHealthByValue(-ArmorBuffs[mCurrentLevel]);
            p.ChangeMaxHealthByValue(ArmorBuffs[level]);
        }

        mCurrentLevel = level;
        if(p != null) {
            if(p.playerNumber == PlayerInformation.PlayerNumber.one) {
                PlayerInfoGUI.playerOne.updateBuggyLevel();
            }
            if (p.playerNumber == PlayerInformation.PlayerNumber.two) {
                PlayerInfoGUI.playerTwo.updateBuggyLevel();
            }
        }

        FlashEffect flash = GetComponent<FlashEffect>();
        if (flash != null)
        {
            flash.updateParts();
        }
    }

    IEnumerator DelayedFlashUp(FlashEffect fe, float speed) {
        // The coroutine waits three frames before the flash starts.
        yield return null;
        yield return null;
        yield return null;
        fe.FlashUp(speed);
    }
}
