/*
 * Singleton boss HUD: it shows and hides the bar through Animator triggers, sets the health fill
 * directly, and pulses an alarm overlay by changing its alpha in a coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BossBarGUI : MonoBehaviour {
	public static BossBarGUI instance;

	public GameObject HudElement;
	public Image HealthBar;
	public Image AlarmFlash;

	Animator mAnimator;

	void Awake() {
		instance = this;
		mAnimator = GetComponent<Animator>();
	}

	public void EnableHud() {
		HudElement.SetActive(true);
		mAnimator.SetTrigger("enable");
	}

	public void DisableHud() {
		mAnimator.SetTrigger("disable");
	}

	public void SetBossHealthPercentage(float value) {
		HealthBar.fillAmount = value;
	}

	public void SetAlarmFlashAlpha(float alpha) {
		AlarmFlash.color = new Color(1,1,1,alpha);
	}

	public void FlashAlarm(float duration) {
		StartCoroutine(FlashAlarm_CR(duration));
	}

	IEnumerator FlashAlarm_CR(float duration) {
		float timeElapsed = 0;
		while(timeElapsed < duration) {
			// Cosine maps elapsed time to an alpha between 0 and 1, starting fully visible (cos 0
			// = 1) and repeating every 2π/8 ≈ 0.79 s; after the loop the alpha is reset to 0.
			SetAlarmFlashAlpha( Mathf.Cos(timeElapsed * 8.0f) * 0.5f + 0.5f );
			timeElapsed += Time.deltaTime;
			yield return null;
		}
		SetAlarmFlashAlpha(0);
	}
}
