/*
 * Treats the shop items as a grid three columns wide, with a selector object that follows the
 * current index. Every selection goes through SelectItem. It checks the garage's input lock,
 * clamps the index, moves the selector, and asks the garage to refresh labels and play a sound. A
 * horizontal move past a row edge switches the garage's category instead. Enabling or disabling
 * the panel turns the items' colliders on or off.
 */
using UnityEngine;

public class ShopPanel : MonoBehaviour {
    public ShopGarage Garage;
    public ShopItem[] Items;
    public GameObject Selector;

    private int mCurrentItem=0;

    #region properties
    public ShopItem CurrentItem {
        get { return Items[mCurrentItem]; }
    }
    public int CurrentItemIndex {
        get { return mCurrentItem; }
    }
    #endregion

    void OnEnable() {
        SetButtonColliders(true);
    }
    void OnDisable() {
        SetButtonColliders(false);
    }

    void SetButtonColliders(bool active) {
        foreach (ShopItem item in Items) {
            Collider collider = item.GetComponent<Collider>();
            if (collider != null) {
                collider.enabled = active;
            }
        }
    }


    public void SelectItemAndPlaySound(int index) {
        SelectItem(index, true);
    }

    public void SelectItem(int index, bool playSound = true, bool ignoreLock=false) {
        // A locked garage blocks selection unless the caller passes ignoreLock true.
        if( !Garage.inputLocked() || ( Garage.inputLocked() && ignoreLock!=false ) ) {
            mCurrentItem = Mathf.Clamp(index, 0, (Items.Length-1));
            Selector.transform.position = Items[mCurrentItem].transform.position;
            Garage.UpdateItemLabels();
            if (playSound) {
                Garage.PlaySelectionSound();
            }
        }
    }

    public void SelectHorizontal(int direction) {
        // Column within the row. For example, item 5 is column 2, so direction +1 gives 3, and the
        // garage moves to the next category instead of wrapping to the next row.
        int index = mCurrentItem % 3;
        if ((index + direction) >= 0 && (index + direction) <= 2) {
            // A move right within the row that lands past the last item also counts as leaving the
            // category.
            if ((mCurrentItem + direction) >= Items.Length) {
                Garage.NextCategory(false);
            } else {
                SelectItem(mCurrentItem + direction);
            }
        }else if( (index + direction)>2  ) {
            Garage.NextCategory(false);
        } else if ((index + direction) < 0) {
            Garage.PrevoiusCategory(false);
        }      
    }

    public void SelectVertical(int direction) {
        int index = mCurrentItem /3;
        // A vertical move that would leave the grid is ignored, with no category change. With 7
        // items, moving down from index 4 targets 7, which is out of range, so nothing happens.
        if ((index + direction) >= 0 && (mCurrentItem + direction*3) < Items.Length ) {
            SelectItem(mCurrentItem + direction*3);
        }
    }
}
