using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs an endless track: a new chunk when the players reach the gate, a wave of enemies when the
/// countdown ends, and the run's end with the endless highscore once both players are dead. Its
/// presence alone marks endless mode.
/// </summary>
public class EndlessModeManager : GenericSingletonBehaviour<EndlessModeManager>
{
    /// <summary>
    /// Called after the chunk behind is removed and the sectormap is rebuilt.
    /// </summary>
    public static UnityAction OnSectormapRebuilt;

    /// <summary>
    /// Barns passed, which is also the index of the current wave.
    /// </summary>
    public int mCurrentLevel = 0;

    /// <summary>
    /// Track meters removed behind the players so far; the distance on the current track is added
    /// to it for the run's total.
    /// </summary>
    public float DistanceTravelledUntilBarn = 0;

    public EndlessModeWaveCountdown WaveCountdown;
    public GameObject CompleteScreen;

    private bool mFinished = false;

    void Start()
    {
        if (WaveCountdown != null)
            WaveCountdown.OnCountDownFinisched += StartWave;
    }

    void OnDestroy()
    {
        if (WaveCountdown != null)
            WaveCountdown.OnCountDownFinisched -= StartWave;
    }

    /// <summary>
    /// The countdown before each wave ends: the wave's enemies are placed on the track.
    /// </summary>
    private void StartWave()
    {
        GenericSingletonBehaviour<TrackFactory>.Instance.SpawnEnemies(mCurrentLevel);
    }

    /// <summary>
    /// The players reached the gate: counts the barn, appends the next chunk and then removes the
    /// chunk behind.
    /// </summary>
    public void GenerateNextChunk()
    {
        mCurrentLevel++;
        GenericSingletonBehaviour<AchievementManager>.Instance.OnEndlessModeBarnReached(mCurrentLevel);
        StartCoroutine(GenerateNextChunk_CR());
    }

    private IEnumerator GenerateNextChunk_CR()
    {
        TrackFactory factory = GenericSingletonBehaviour<TrackFactory>.Instance;
        TrackFactory.EnterGate();

        // The light keys pause while tiles are added; clearing the old chunk resumes them.
        yield return factory.StartCoroutine(factory.GenerateChunk_CR(false, true));

        float lengthBefore = Sectormap.instance.TotalMapLength;
        factory.ClearPreviousChunk();
        DistanceTravelledUntilBarn += lengthBefore - Sectormap.instance.TotalMapLength;
        TrackFactory.LeaveGate();

        if (OnSectormapRebuilt != null)
            OnSectormapRebuilt();
    }

    /// <summary>
    /// Ends the run once: submits the endless highscore, runs the achievement checks and shows the
    /// complete screen.
    /// </summary>
    public void GameFinished()
    {
        if (mFinished)
            return;
        mFinished = true;

        GenericSingletonBehaviour<Highscore>.Instance.OnEndlessFinished(PlayerInformation.LevelScore, GenericSingletonBehaviour<GameManager>.Instance.Multiplayer);
        // The end-of-run achievement checks, which OnLevelCompleted runs in endless mode; no world
        // map level, so no progress checks.
        GenericSingletonBehaviour<AchievementManager>.Instance.OnLevelCompleted(-1);

        if (CompleteScreen != null)
            CompleteScreen.SetActive(true);
    }

    public override string GetName()
    {
        return "EndlessModeManager";
    }
}
