/*
 * Singleton combo meter widget. Show and Reset tween the widget's scale in and out with DOTween,
 * UpdateCombo writes the multiplier label and ray colors, and UpdateComboTimer drives the meter
 * fill. Reset also sets PlayerInformation.ComboMeter back to 1 before it refreshes the label. The
 * scale tweens use independent update, so they keep running while Time.timeScale is zero.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class ComboMeterGUI : MonoBehaviour {

    public static ComboMeterGUI instance;

    public TextMeshProUGUI Multiplier;
    public UnityEngine.UI.Image MeterFill;
    public UnityEngine.UI.Image ComboRayA;
    public UnityEngine.UI.Image ComboRayB;
    public ComboRaySetting[] ComboRayColors;

    RectTransform mRt;

    [System.Serializable]
    public struct ComboRaySetting {
        public int ComboCount;
        public Color RayColorA;
        public Color RayColorB;
    }

    public AudioSource MaxComboSoundAudioSource;

    void Awake() {
        instance = this;
        mRt = GetComponent<RectTransform>();
        // This replaces any audio source assigned in the inspector with the one on this object.
        MaxComboSoundAudioSource = GetComponent<AudioSource>();
    }

    void Start() {
        mRt.localScale = Vector3.zero;
    }

    public void Reset() {
        PlayerInformation.ComboMeter = 1;
        MeterFill.fillAmount = 1.0f;
        UpdateCombo(PlayerInformation.ComboMeter);
        // DOKill(true) completes any running tween first, so the new tween starts from a known
        // scale.
        mRt.DOKill(true);
        mRt.localScale = Vector3.one;
        mRt.DOScale(Vector3.zero, 0.3f).SetUpdate(UpdateType.Normal, true);
    }

    public void Show() {
        mRt.DOKill(true);
        mRt.localScale = Vector3.zero;
        mRt.DOScale(Vector3.one, 0.3f).SetUpdate(UpdateType.Normal, true);
    }

    public void IncrementCombo() {
        mRt.DOKill(true);
        mRt.DOPunchScale(Vector3.one*0.3f, 0.2f);
    }

    public void PlayMaxComboSound() {
        MaxComboSoundAudioSource.Play();
    }

    public void UpdateCombo(int newCombo) {
        if( newCombo == 1 )
        {
            Multiplier.text = "<size=65>1</size><size=45>x</size>";
        }
        else
        {
            Multiplier.text = "<color=#ffff00><size=65>" + newCombo.ToString() + "</color></size><size=45>x</size>";
        }

        // The colors change only when newCombo equals an entry's ComboCount exactly, and the first
        // match wins; any other count keeps the previous ray colors.
        foreach( var s in ComboRayColors )
        {
            if( newCombo == s.ComboCount )
            {
                ComboRayA.color = s.RayColorA;
                ComboRayB.color = s.RayColorB;
                break;
            }
        }
    }

    public void UpdateComboTimer(float normalizedTime) {
        MeterFill.fillAmount = normalizedTime;
    }
}
