/*
 * Runs the level ending as soon as this object is enabled: plays the Metalcount death trigger,
 * hides the player UI and finishes the level. FinishLevel ends the track for each player present,
 * records the end time, and adds a time-scaled completion bonus to the level score. In Campaign or
 * Freeplay it also submits a highscore. It then saves completion data and signals LevelCompleted,
 * while a coroutine reveals the complete screen about 4.5 s later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WellnesstrainEnding : MonoBehaviour
{
	public Transform[] ExplosionPositions;
	public GameObject[] Explosions;
	public Animator MetalcountAnimator;
	public GameObject CompleteScreen;
	public Animator CompleteTitle;
	public AudioSource EndingAudioSource;
	private void OnEnable()
	{
		MetalcountAnimator.SetTrigger("die");
		GameConsole.instance.ShowPlayerGameUI(false, -1);
		// Replaces any inspector-assigned source with this object's AudioSource.
		EndingAudioSource = GetComponent<AudioSource>();
		FinishLevel();
	}
	public void TriggerExplosions()
	{
		for (int i = 0; i < ExplosionPositions.Length; i++)
		{
			// Explosions is indexed in step with ExplosionPositions, so it needs at least as many
			// entries.
			Explosions[i].Spawn(ExplosionPositions[i].position);
		}
	}
	public void PlayEndingSound()
	{
		EndingAudioSource.Play();
	}
	public void FinishLevel()
	{
		if (PlayerInformation.playerOne != null)
		{
			PlayerInformation.playerOne.FinishTrack(0f);
		}
		if (PlayerInformation.playerTwo != null)
		{
			PlayerInformation.playerTwo.FinishTrack(0f);
		}
		StartCoroutine(ShowCompleteScreen());
		LevelInfo.Instance.EndTime = Time.timeSinceLevelLoad;
		if (LevelInfo.Instance.UseProgressBar)
		{
			ProgressBarGUI.instance.DisableHud();
		}
		float num = LevelInfo.Instance.EndTime - LevelInfo.Instance.StartTime;
		// Fraction of the way from the one-star time to the four-star time, floored at 0 for
		// slower finishes and above 1 for faster ones. For example, oneStar 120, fourStars 60 and
		// a 90 s run give 0.5, so a 1000 bonus becomes 1500.
		float num2 = Mathf.Max(0f, (LevelInfo.Instance.TimeRating.oneStar - num) / (LevelInfo.Instance.TimeRating.oneStar - LevelInfo.Instance.TimeRating.fourStars));
		float num3 = 1f + num2;
		PlayerInformation.LevelScore += Mathf.FloorToInt((float)LevelInfo.Instance.LevelCompletedBonusScore * num3);
		if (GameManager.Instance.CurrentMode == GameMode.Campaign || GameManager.Instance.CurrentMode == GameMode.Freeplay)
		{
			Highscore.Instance.OnLevelFinished(PlayerInformation.LevelScore, GameManager.Instance.CurrentLevelIndex, ProfileDataManager.Instance.GetProfileDifficulty(), GameManager.Instance.Multiplayer);
		}
		LevelInfo.Instance.LevelFinished = true;
		Checkpoint.StartCheckpoint.SaveLevelCompletionData();
		GameManager.Instance.TriggerSignal(GameManagerSignalsEnum.LevelCompleted);
	}
	private IEnumerator ShowCompleteScreen()
	{
		yield return new WaitForSeconds(4f);
		CompleteTitle.SetTrigger("showTitle");
		yield return new WaitForSeconds(0.5f);
		CompleteScreen.SetActive(true);
	}
}
