/*
 * Displays one slot-machine reward. SetIncentive resets the widget, then shows the icon for the
 * reward type. Coins, points and health also get "+value" text, with a percent sign for health.
 * Present animates it in after a delay: it fades the canvas group in, bounces the scale from 1.8
 * down to 1 and plays a random sound. currentIncentiveType stays INVALID until SetIncentive runs,
 * and Present logs an error if it is still INVALID.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineIncentive : MonoBehaviour {

    public CanvasGroup Fader;
    public Text ValueField;

    public GameObject IconCoins;
    public GameObject IconPoints;
    public GameObject IconHealth;
    public GameObject IconPowerup1;
    public GameObject IconPowerup2;
    public GameObject IconPowerup3;
    public GameObject IconPowerup4;
    public GameObject IconPowerup5;

    public AudioSource[] IncentiveSounds;

    /// <summary>
    /// INVALID marks that no reward has been assigned since the last Reset.
    /// </summary>
    private SlotMachineManager.IncentiveType currentIncentiveType = SlotMachineManager.IncentiveType.INVALID;

    public void Init() {
        Reset();
    }

    public void SetIncentive(SlotMachineManager.RandomIncentive result) {
        Reset();
        currentIncentiveType = result.IncentiveType;

        ValueField.text = string.Empty;
        switch (currentIncentiveType) {
            case SlotMachineManager.IncentiveType.Coins:
                ValueField.text = result.IncentiveValue.ToString();
                // A value of 50 becomes "+50".
                ValueField.text = "+" + ValueField.text;
                IconCoins.SetActive(true);
                break;
            case SlotMachineManager.IncentiveType.Points:
                ValueField.text = result.IncentiveValue.ToString();
                ValueField.text = "+" + ValueField.text;
                IconPoints.SetActive(true);
                break;
            case SlotMachineManager.IncentiveType.Health:
                ValueField.text = result.IncentiveValue.ToString();
                // A value of 25 becomes "+25%".
                ValueField.text = "+" + ValueField.text + "%";
                IconHealth.SetActive(true);
                break;
            case SlotMachineManager.IncentiveType.DoubleDamage:
                // Power-ups show only an icon, with empty value text. The icon fields are not
                // mapped in numeric order, so check this mapping when adding types.
                IconPowerup2.SetActive(true);
                break;
            case SlotMachineManager.IncentiveType.LoveTouch:
                IconPowerup1.SetActive(true);
                break;
            case SlotMachineManager.IncentiveType.RapidFire:
                IconPowerup4.SetActive(true);
                break;
            case SlotMachineManager.IncentiveType.SplitFire:
                IconPowerup3.SetActive(true);
                break;
            case SlotMachineManager.IncentiveType.Unstopable:
                IconPowerup5.SetActive(true);
                break;
            default:
                Debug.LogError("SlotMachineManager.Incentive "+result.IncentiveType+" was not implemented.");
                break;
        }
    }

    public void Present(float _delay) {
        Fader.alpha = 0;
        gameObject.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
        Fader.DOFade(1, 0.3f).SetDelay(_delay);
        gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 1f).SetEase(Ease.OutBounce).SetDelay(_delay);
        // The integer Random.Range excludes its upper bound, so any index is valid, but
        // IncentiveSounds must not be empty.
        IncentiveSounds[Random.Range(0, IncentiveSounds.Length)].PlayDelayed(_delay);
        if (currentIncentiveType == SlotMachineManager.IncentiveType.INVALID) {
            // The animation and sound have already started by now; the error only reports the call
            // order.
            Debug.LogError(string.Format("SlotMachineIncentive no currentIncentiveType set. Present() was called bevore SetIncentive(...)!"));
        }
    }

    private void Reset() {
        // Running tweens are killed first, so an unfinished fade or bounce cannot overwrite the
        // reset alpha and scale.
        Fader.DOKill();
        gameObject.transform.DOKill();

        ValueField.text = string.Empty;
        Fader.alpha = 0;
        currentIncentiveType = SlotMachineManager.IncentiveType.INVALID;

        IconCoins.SetActive(false);
        IconPoints.SetActive(false);
        IconHealth.SetActive(false);
        IconPowerup2.SetActive(false);
        IconPowerup1.SetActive(false);
        IconPowerup4.SetActive(false);
        IconPowerup3.SetActive(false);
        IconPowerup5.SetActive(false);
    }
	
}
