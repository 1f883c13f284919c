/*
 * Gives the game one persistent access point for online leaderboards. Its status properties and
 * request methods forward to PlatformSteam.HighscoreAdapter. Start waits for the adapter's Init
 * coroutine. Score submissions and leaderboard queries run as Timing coroutines, so results arrive
 * later through callbacks rather than as return values.
 */
using System.Collections;
using MovementEffects;
using UnityEngine;
using UnityEngine.Events;

public class Highscore : GenericSingletonBehaviour<Highscore>
{
	public override string GetName()
	{
		return "Highscore";
	}

	protected override void Awake()
	{
		// Keeps this object alive across scene loads so the singleton stays reachable from later
		// scenes; it runs before base.Awake.
		DontDestroyOnLoad(gameObject);
		base.Awake();
	}

	public bool AllChecksDone
	{
		get { return PlatformSteam.HighscoreAdapter.AllChecksDone; }
	}

	public bool AgeRatingSuccessful
	{
		get { return PlatformSteam.HighscoreAdapter.AgeRatingSuccessful; }
	}

	public bool ConnectionSuccessful
	{
		get { return PlatformSteam.HighscoreAdapter.ConnectionSuccessful; }
	}

	public void CheckNetworkAvailability()
	{
		PlatformSteam.HighscoreAdapter.CheckNetworkAvailability();
	}

	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, so the log line appears only once the
	/// adapter's Init has completed.
	/// </summary>
	private IEnumerator Start()
	{
		yield return PlatformSteam.HighscoreAdapter.Init();
		Debug.Log("Highscore init finished!");
	}

	/// <summary>
	/// In Campaign mode two submissions start. The campaign board gets PlayerInformation.TotalScore
	/// rather than the score argument, and the per-level board always gets the score argument. Both
	/// callbacks only log the returned rank.
	/// </summary>
	public void OnLevelFinished(int score, int levelNumber, int difficulty, bool coop)
	{
		if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Campaign)
		{
			Timing.RunCoroutine(
				PlatformSteam.HighscoreAdapter.SendCampaignHighscore(PlayerInformation.TotalScore, difficulty, coop,
					(newRank => { Debug.Log("New Highscore Rank: " + newRank); })));
		}

		Timing.RunCoroutine(PlatformSteam.HighscoreAdapter.SendLevelHighscore(score, levelNumber, difficulty, coop,
			(newRank => { Debug.Log("New Highscore Rank: " + newRank); })));
	}

	public void OnEndlessFinished(int score, bool coop)
	{
		Timing.RunCoroutine(PlatformSteam.HighscoreAdapter.SendEndlessHighscore(score, coop,
			(newRank => { Debug.Log("New Endless highscore rank: " + newRank); })));
	}

	/// <summary>
	/// start and end go to the adapter unchanged, and the data reaches GotHighscoresCallback
	/// asynchronously after this method returns.
	/// </summary>
	public void GetCampaignHighscore(HighscoreRetrievalMode retrievalMode, int difficulty, bool coop, int start, int end, UnityAction<HighscoreRetrievalData> GotHighscoresCallback)
	{
		Timing.RunCoroutine(PlatformSteam.HighscoreAdapter.GetCampaignHighscores(retrievalMode, difficulty, coop, start, end, GotHighscoresCallback));
	}

	public void GetLevelHighscore(HighscoreRetrievalMode retrievalMode, int levelNumber, int difficulty, bool coop, int start, int end, UnityAction<HighscoreRetrievalData> GotHighscoresCallback)
	{
		Timing.RunCoroutine(PlatformSteam.HighscoreAdapter.GetLevelHighscores(retrievalMode, levelNumber, difficulty, coop, start, end, GotHighscoresCallback));
	}

	public void GetHighscoreEndlessMode(HighscoreRetrievalMode retrievalMode, bool coop, int start, int end, UnityAction<HighscoreRetrievalData> GotHighscoresCallback)
	{
		Timing.RunCoroutine(PlatformSteam.HighscoreAdapter.GetHighscoresEndlessMode(retrievalMode, coop, start, end, GotHighscoresCallback));
	}

	public bool CanShowUserProfiles()
	{
		return PlatformSteam.HighscoreAdapter.CanShowUserProfiles();
	}

	/// <summary>
	/// backFromProfile is handed to the adapter's coroutine to be invoked from there.
	/// </summary>
	public void ShowUserProfile(string username, UnityAction backFromProfile)
	{
		Timing.RunCoroutine(PlatformSteam.HighscoreAdapter.ShowUserProfile(username, backFromProfile));
	}
}
