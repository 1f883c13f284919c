/*
 * Shows a countdown overlay before each wave while the game is frozen. InitAndStart makes the
 * canvas group visible, fills in the wave number and sets Time.timeScale to 0. Update then counts
 * down on unscaled time, so it keeps running while the game is frozen. Each whole number crossed
 * lowers the shown count and plays a tick. Once the count drops below CountdownEnd, StartWave
 * fades the overlay out, sets the time scale back to 1 and invokes OnCountDownFinisched. runTimer
 * is the flag that gates both Update and HideAndPause.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndlessModeWaveCountdown : MonoBehaviour {

    public TextMeshProUGUI WaveText;
    public TextMeshProUGUI WaveCounter;
    public TextMeshProUGUI GetReady;
    public TextMeshProUGUI Contdown;
    public Image CountDownProgress;
    public int CountdownStart=4;
    public int CountdownEnd = 1;
    public float SecondsPerNumber = 1f;
    public float RotateCogSpeed = 0.8f;
    public GameObject Cog;

    public AudioSource CountdownSound;
    public AudioSource StartWaveSound;

    private int countDown;

    public static EndlessModeWaveCountdown instance;

    public delegate void CountDownFinischedDelegate();

    public CountDownFinischedDelegate OnCountDownFinisched;

    private float timeLeft = 3f;
    private bool runTimer = true;
    
	void Awake () {
        GetReady.text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Endlessmode_GetReady);
        WaveText.text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.Endlessmode_Wave);
        GetComponent<CanvasGroup>().alpha=0;
        runTimer = false;
	}

    public bool countdownActive() {
        return runTimer;
    }

    public void InitAndStart(int level) {
        instance = this;
        GetComponent<CanvasGroup>().alpha = 1;
        timeLeft = CountdownStart;
        countDown = CountdownStart;
        Contdown.text = countDown.ToString();
        int disp=level+1;
        // Pads the one-based wave number to two digits: level 0 shows "01", and level 9 shows
        // "10".
        WaveCounter.text= disp >= 10 ? disp.ToString() : ("0" + disp.ToString());
        runTimer = true;
        Time.timeScale = 0;
    }

    public void HideAndPause(bool hiddeAndPause) {
        if (runTimer) {
            gameObject.SetActive(!hiddeAndPause);
            // Nothing happens unless the countdown is running. Showing the overlay again forces
            // the time scale back to 0; hiding it leaves the time scale as it is.
            if(hiddeAndPause==false)
                Time.timeScale = 0;
        }
    }
    

    // Update is called once per frame
    void Update() {
        if (!runTimer)
            return;
        // True when this frame's step crosses a whole number. With CountdownStart 4 and
        // CountdownEnd 1, the first frame goes from 4.0 to about 3.98, so the display drops
        // straight to 3. Ticks then sound at 3, 2 and 1, and the step to 0 calls StartWave.
        if (Mathf.Floor(timeLeft) > Mathf.Floor(timeLeft - Time.unscaledDeltaTime / SecondsPerNumber)) {
            countDown--;
            Contdown.text = countDown.ToString();
            CountDownProgress.fillAmount = 1f;
            if (CountdownEnd <= countDown) {
                CountdownSound.Play();
            }
            else {
                StartWave();
            }

        }
        else {
            // Between boundaries the progress image shows the fractional part of timeLeft: 2.4
            // gives a fill of 0.4.
            CountDownProgress.fillAmount = timeLeft - Mathf.Floor(timeLeft);
        }
        timeLeft -= Time.unscaledDeltaTime / SecondsPerNumber;
        Cog.transform.Rotate(0f, 0f, RotateCogSpeed);
    }

    private void StartWave() {
        
        StartWaveSound.Play();
        runTimer=false;
        transform.DOPunchScale(new Vector3(1.5f, 1.5f), 1, 1, 2);
        DOTween.To(x => {
            GetComponent<CanvasGroup>().alpha = x;
        }, 1, 0, 0.5f);
        
        Time.timeScale = 1;
        // A handler must be assigned before the countdown ends, because the delegate is invoked
        // here with no null check.
        OnCountDownFinisched();
    }
}
