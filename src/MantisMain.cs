/*
 * Moves the boss backwards along its forward axis each frame, at a speed read from a curve of how
 * far it is from the players beyond the current phase's target distance. NextPhase lowers that
 * target step by step to the next PhaseDistances entry and makes pairs of trailer damage zones
 * damageable. ReceiveDamage feeds the boss bar. Defeated stops movement and schedules FinishLevel,
 * coin collection and saving of completion data. FinishLevel ends the players' tracks, hides the
 * HUD, adds a time-bonus score, reports highscores and signals level completion.
 */
using System.Collections;
using UnityEngine;

public class MantisMain : MonoBehaviour 
{
    /// <summary>
    /// Indexed by phase: Awake reads index 0 and each NextPhase reads the next index, so the array
    /// needs one entry more than the number of NextPhase calls.
    /// </summary>
    public float[] PhaseDistances;
    public AnimationCurve SpeedOverDistance;
    public Damageable[] TrailerDamageZones;
    public MantisFortressMain Fortress;

    public GameObject FinalCollider;
    public GameObject CompleteScreen;
    public Animator CompleteTitle;


    private int mCurrentPhase = 0;
    private Vector3 mPlayerPos;
    private float mSpeed;
    private float mCurrentPhaseDistance;

    private bool mDefeated;

    public float Speed { get { return mSpeed; } }
    private BossBarGUI mBossBar;
    /// <summary>
    /// Starts at 1 and goes straight to the boss bar as a percentage, so damage values are
    /// fractions of full health.
    /// </summary>
    private float mHealth = 1f;

    private void Awake()
    {
        mCurrentPhaseDistance = PhaseDistances[mCurrentPhase];
    }

    private void Start()
    {
        mBossBar = BossBarGUI.instance;
        mBossBar.EnableHud();
        mBossBar.FlashAlarm(3f);
    }

    private void Update()
    {
        if (!mDefeated)
        {
            // The player reference point is the world position of the sector map's horizontal
            // middle (0.5) at the players' average front-back value.
            mPlayerPos = Sectormap.instance.SectormapToWorld(new Vector2(0.5f, PlayerInformation.AveragePlayerFrontBack));

            var dist = Vector3.Distance(transform.position, mPlayerPos);

            // The curve input is the distance beyond the phase target: a distance of 60 with a
            // phase distance of 40 evaluates the curve at 20.
            mSpeed = SpeedOverDistance.Evaluate(dist - mCurrentPhaseDistance);

            transform.position -= transform.forward * Time.deltaTime * mSpeed;
        }
    }

    public void NextPhase()
    {
        // The coroutine increments mCurrentPhase before its first yield, so the checks below
        // already see the new phase. The first call gives phase 1 and unlocks zones 0 and 1; the
        // second gives phase 2 and unlocks zones 2 and 3.
        StartCoroutine(RampToPhase_CR());

        if (mCurrentPhase == 1)
        {
            TrailerDamageZones[0].SetInvincible(false);
            TrailerDamageZones[1].SetInvincible(false);
        }

        if (mCurrentPhase == 2)
        {
            TrailerDamageZones[2].SetInvincible(false);
            TrailerDamageZones[3].SetInvincible(false);
        }
    }

    public void ReceiveDamage(float damage)
    {
        mHealth -= damage;
        mBossBar.SetBossHealthPercentage(mHealth);
    }

    public void Defeated()
    {
        mBossBar.DisableHud();
        FinalCollider.SetActive(false);
        // Setting this flag freezes the movement in Update.
        mDefeated = true;

        // Relative to defeat, FinishLevel runs after 1.5 s, coin collection after 2 s and the
        // completion-data save after 4 s.
        GenericSingletonBehaviour<ExecutionDelayer>.Instance.ExecuteInSeconds(1.5f, FinishLevel);
        GenericSingletonBehaviour<ExecutionDelayer>.Instance.ExecuteInSeconds(2.0f, Collectable.CollectAllCoins);
        GenericSingletonBehaviour<ExecutionDelayer>.Instance.ExecuteInSeconds(4f, Checkpoint.StartCheckpoint.SaveLevelCompletionData);

    }

    public void FinishLevel()
    {
        if (PlayerInformation.playerOne != null)
            PlayerInformation.playerOne.FinishTrack();
        if (PlayerInformation.playerTwo != null)
            PlayerInformation.playerTwo.FinishTrack();

        StartCoroutine(ShowCompleteScreen());

        LevelInfo.Instance.EndTime = Time.timeSinceLevelLoad;

        if (LevelInfo.Instance.UseProgressBar)
            ProgressBarGUI.instance.DisableHud();

        GameConsole.instance.ShowPlayerGameUI(false);
        GameConsole.instance.ShowScoreUI(false);
        JoinInfo.Hide();
        ComboMeterGUI.instance.Reset();
        var time = LevelInfo.Instance.EndTime - LevelInfo.Instance.StartTime;

        // The factor is 1 + max(0, (oneStar - time) / (oneStar - fourStars)). With oneStar 300,
        // fourStars 200 and time 250 this gives 1 + 50/100 = 1.5. Any time of oneStar or slower
        // gives 1, and the factor is not capped, so times faster than fourStars go above 2.
        var timebonusfactor = 1f + Mathf.Max(0, (LevelInfo.Instance.TimeRating.oneStar - time) / (LevelInfo.Instance.TimeRating.oneStar - LevelInfo.Instance.TimeRating.fourStars));

        PlayerInformation.LevelScore += Mathf.FloorToInt(LevelInfo.Instance.LevelCompletedBonusScore * timebonusfactor);

        if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Campaign || GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Freeplay)
            GenericSingletonBehaviour<Highscore>.Instance.OnLevelFinished(PlayerInformation.LevelScore, GenericSingletonBehaviour<GameManager>.Instance.CurrentLevelIndex, GenericSingletonBehaviour<ProfileDataManager>.Instance.GetProfileDifficulty(), GenericSingletonBehaviour<GameManager>.Instance.Multiplayer);

        LevelInfo.Instance.LevelFinished = true;

        GenericSingletonBehaviour<GameManager>.Instance.TriggerSignal(GameManagerSignalsEnum.LevelCompleted);
    }

    private IEnumerator ShowCompleteScreen()
    {
        // The title trigger fires 4 s after FinishLevel starts, and the complete screen appears
        // half a second after that.
        yield return new WaitForSeconds(4f);

        CompleteTitle.SetTrigger("showTitle");

        yield return new WaitForSeconds(0.5f);

        CompleteScreen.SetActive(true);

    }

    private IEnumerator RampToPhase_CR()
    {
        mCurrentPhase++;
        var nextPhaseDistance = PhaseDistances[mCurrentPhase];
        // The target shrinks by 10 units per second, so going from 40 to 20 takes about 2 s. It is
        // then set exactly, which removes the last frame's overshoot. If the next distance is not
        // smaller, the loop is skipped and the value jumps at once.
        while (mCurrentPhaseDistance > nextPhaseDistance)
        {
            mCurrentPhaseDistance -= Time.deltaTime * 10;
            yield return null;
        }

        mCurrentPhaseDistance = nextPhaseDistance;
    }
}
