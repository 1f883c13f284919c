/*
 * Controls the slot machine's reroll, confirm and skip buttons on a panel that slides in from one
 * side. wasButtonActive remembers the interactable state the setters last chose. This lets Hide
 * disable all three buttons while moving off screen, and lets Show restore them. The stop/confirm
 * label switches between two localized strings.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineButtons : MonoBehaviour {

    public Text RerollPrice;
    public Text StopOrConfirm;

    public Button BtnReroll;
    public Button BtnConfirm;
    public Button BtnSkip;

    public int ShowDirection = 0; //0= left, 1 = right

    private Vector2 showPos = Vector2.zero;
    private Vector2 hidePos = Vector2.zero;

    /// <summary>
    /// Index 0 is confirm, 1 is reroll and 2 is skip; Show reads them back in that order.
    /// </summary>
    private bool[] wasButtonActive = new bool[3];
	
	void Start () {
        StopOrConfirm.text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Endlessmode_Stop);
        // Same one-time measurement as the banner: the authored position is the shown one, and one
        // panel width to the chosen side is the hidden one.
        if (showPos == Vector2.zero && hidePos == Vector2.zero) {
            showPos = GetComponent<RectTransform>().anchoredPosition;
            Vector2 screenWidth = new Vector2(GetComponent<RectTransform>().rect.width, 0);
            // right
            if (ShowDirection > 0) {
                GetComponent<RectTransform>().anchoredPosition = showPos + screenWidth;
            }
            // left
            else {
                GetComponent<RectTransform>().anchoredPosition = showPos - screenWidth;
            }
            hidePos = GetComponent<RectTransform>().anchoredPosition;
        }
        else {
            GetComponent<RectTransform>().anchoredPosition = hidePos;
        }
    }

    public void Init( int rerollPrice) {
        SetRerollPrice(rerollPrice);
    }

    public void Show() {
        // Restores the states from the last setter calls, not the ones Hide cleared, because Hide
        // does not write to wasButtonActive.
        BtnConfirm.interactable = wasButtonActive[0];
        BtnReroll.interactable = wasButtonActive[1];
        BtnSkip.interactable = wasButtonActive[2];
        GetComponent<RectTransform>().DOAnchorPos(showPos, 0.5f).SetEase(Ease.InOutQuart);
    }

    public void Hide() {
        BtnConfirm.interactable = false;
        BtnReroll.interactable = false;
        BtnSkip.interactable = false;
        GetComponent<RectTransform>().DOAnchorPos(hidePos, 0.5f).SetEase(Ease.InOutExpo);
    }

    public void SetRerollPrice(int rerollPrice) {
        RerollPrice.text = rerollPrice.ToString();
    }

    public void SetConfirm() {
        // Only the label changes here; whether confirm can be pressed is still set by
        // SetConfirmButtonActive or SetStopButton.
        StopOrConfirm.text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Endlessmode_Confirm);
    }

    public void SetStopButton() {
        StopOrConfirm.text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Endlessmode_Stop);
        BtnConfirm.interactable = true;
        BtnSkip.interactable = true;
        wasButtonActive[0] = true;
        wasButtonActive[2] = true;
    }

    public void SetConfirmButtonActive(bool isActive) {
        BtnConfirm.interactable = isActive;
        // Skip always shares confirm's state, in both the live button and the remembered flag.
        BtnSkip.interactable = isActive;
        wasButtonActive[0] = isActive;
        wasButtonActive[2] = isActive;
    }

    public void SetRerollButtonActive(bool isActive) {
        BtnReroll.interactable = isActive;
        wasButtonActive[1] = isActive;
    }
}
