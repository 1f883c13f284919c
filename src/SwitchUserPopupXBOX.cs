/*
 * Holds two UI Text fields for a popup and adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchUserPopupXBOX : MonoBehaviour {

    public Text GamerTagText;
    public Text ButtonText;
}
