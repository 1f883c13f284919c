/*
 * Marks a point on the track that reacts when a player's collider enters its trigger. A start
 * checkpoint records the race start time, a middle one drops collectables, and an end checkpoint
 * finishes the track for that player. The first player to reach the end also stops the level
 * timer, hides the in-game UI, submits the highscore, shows the completion screen and saves gold
 * and ranks through SaveLevelCompletionData. Each of the two players is handled at most once per
 * checkpoint, and each kind of checkpoint plays its own clip on the object's AudioSource.
 */
using System.Collections;
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by a checkpoint flagged IsStart; if several exist, whichever Awake runs last is
    /// kept.
    /// </summary>
    public static Checkpoint StartCheckpoint;

    public int GoldZeit;

    public int GoldScore;

    public int SilberZeit;

    public int SilberScore;

    public int BronzeZeit;

    public int BronzeScore;

    public int AmountOfPressurePills;

    public float PressureFactor;

    public int AmountOfGoldPickups;

    public float GoldFactor;

    public int AmountOfHealthPickups;

    public float HealthFactor;

    public float CollectablesSpawnWidth;

    public float CollectablesAdditionalVelocity;

    public GameObject CompleteScreen;

    public Animator CompleteTitle;

    public bool IsStart;

    public bool IsEnd;

    public float PushForce;

    public float DelayBuggyDragModification;

    public AudioClip CheckpointStart;

    public float CheckpointStartVolume;

    public AudioClip CheckpointNormal;

    public float CheckpointNormalVolume;

    public AudioClip CheckpointEnd;

    public float CheckpointEndVolume;

    /// <summary>
    /// Per-player guards, so a checkpoint reacts only once to each player even if the same car
    /// enters the trigger again.
    /// </summary>
    private bool mPlayerOnePassed;

    private bool mPlayerTwoPassed;

    private AudioSource CheckpointAudioSource;

    private void Awake()
    {
        // IsEnd is checked first, so a checkpoint flagged both ways checks its end-screen
        // references but never registers as StartCheckpoint.
        if (IsEnd)
        {
            if (CompleteScreen == null)
            {
                Debug.LogError("Complete Screen is not set in last Chekcpoint!");
            }

            if (CompleteTitle == null)
            {
                Debug.LogError("Complete Title is not set in last Chekcpoint!");
            }
        }
        else if (IsStart)
        {
            StartCheckpoint = this;
        }

        // May be null; each Play call below checks for it first.
        CheckpointAudioSource = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("player"))
        {
            return;
        }

        // The tagged collider may sit on a child object, so the player data is looked up on the
        // hierarchy root; dead players are ignored.
        PlayerInformation component = other.transform.root.GetComponent<PlayerInformation>();
        if (component == null || component.Dead)
        {
            return;
        }

        // Only playerOne and playerTwo are handled, each once. Any other PlayerInformation, or a
        // repeat entry, returns here before any effect.
        if (component == PlayerInformation.playerOne && !mPlayerOnePassed)
        {
            mPlayerOnePassed = true;
        }
        else if (component == PlayerInformation.playerTwo && !mPlayerTwoPassed)
        {
            mPlayerTwoPassed = true;
        }
        else
        {
            return;
        }

        // This may be null. The push below is skipped without it, while the collectable drop
        // falls back to zero velocity.
        Rigidbody rigidbody = CarrotHelper.TryToGetRigidbody(other);
        if (IsStart)
        {
            component.FirstCheckpointPassed = true;
            // StartTime and EndTime both use timeSinceLevelLoad, so their difference is the race
            // duration in seconds.
            LevelInfo.Instance.StartTime = Time.timeSinceLevelLoad;
            if (CheckpointAudioSource != null)
            {
                CheckpointAudioSource.volume = CheckpointStartVolume;
                CheckpointAudioSource.clip = CheckpointStart;
                CheckpointAudioSource.Play();
            }
        }

        if (PushForce > 0f && rigidbody != null)
        {
            // VelocityChange adds PushForce straight to the velocity regardless of mass, along the
            // track direction at the car's current position; a PushForce of zero or less disables
            // the push.
            Vector3 force = Sectormap.instance.TrackDirectionAtPosition(rigidbody.transform.position) * PushForce;
            rigidbody.AddForce(force, ForceMode.VelocityChange);
        }

        if (IsEnd)
        {
            // Every player who finishes gets FinishTrack, while the block below runs only for the
            // first.
            component.FinishTrack(DelayBuggyDragModification);
            // This is read before LevelFinished is set to true at the end of the block, so a
            // second player's entry sees false here and skips the level-wide finish steps.
            bool firstFinisher = !LevelInfo.Instance.LevelFinished;
            if (firstFinisher)
            {
                StartCoroutine(ShowCompleteScreen());
                // EndTime must be set before SaveLevelCompletionData runs further down, because
                // that method derives the race time and time stars from it.
                LevelInfo.Instance.EndTime = Time.timeSinceLevelLoad;
                LevelInfo.Instance.DistanceTravelled = Sectormap.instance.TotalMapLength;
                if (LevelInfo.Instance.UseProgressBar)
                {
                    ProgressBarGUI.instance.DisableHud();
                }

                GameConsole.instance.ShowPlayerGameUI(false);
                GameConsole.instance.ShowScoreUI(false);
                JoinInfo.Hide();
                ComboMeterGUI.instance.Reset();
                // Highscores are submitted only in Campaign and Freeplay modes.
                if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Campaign || GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Freeplay)
                {
                    GenericSingletonBehaviour<Highscore>.Instance.OnLevelFinished(PlayerInformation.LevelScore, GenericSingletonBehaviour<GameManager>.Instance.CurrentLevelIndex, GenericSingletonBehaviour<ProfileDataManager>.Instance.GetProfileDifficulty(), GenericSingletonBehaviour<GameManager>.Instance.Multiplayer);
                }
                LevelInfo.Instance.LevelFinished = true;
            }

            if (CheckpointAudioSource != null)
            {
                CheckpointAudioSource.volume = CheckpointEndVolume;
                CheckpointAudioSource.clip = CheckpointEnd;
                CheckpointAudioSource.Play();
            }

            // This saves only on the first finisher's entry, so rewards and ranks are processed
            // once per run.
            if (firstFinisher)
            {
                SaveLevelCompletionData();
                GenericSingletonBehaviour<GameManager>.Instance.TriggerSignal(GameManagerSignalsEnum.LevelCompleted);
                if (AnalyticsLogger.IsLogging())
                {
                    GenericSingletonBehaviour<AnalyticsLogger>.Instance.StopLogging("level completed");
                }
            }
        }

        if (!IsEnd && !IsStart)
        {
            CollectableDropper component2 = GetComponent<CollectableDropper>();
            if (component2 != null)
            {
                // Collectables spawn at the checkpoint's own position and take the entering car's
                // velocity, or zero when no rigidbody was found.
                component2.HitPos = base.transform.position;
                component2.AdjustFactors();
                component2.SpawnCollectables((!(rigidbody != null)) ? Vector3.zero : rigidbody.velocity, component.transform);
            }

            if (CheckpointAudioSource != null)
            {
                CheckpointAudioSource.volume = CheckpointNormalVolume;
                CheckpointAudioSource.clip = CheckpointNormal;
                CheckpointAudioSource.Play();
            }
        }
    }

    /// <summary>
    /// Waits 2.5 s before triggering the title animation, then another 0.5 s before checking BFFs
    /// and activating the screen, 3 s in all. If a reference is missing, it only logs and ends at
    /// once.
    /// </summary>
    private IEnumerator ShowCompleteScreen()
    {
        if (CompleteScreen == null || CompleteTitle == null)
        {
            Debug.LogError("Last Checkpoint: either CompleteScreen or CompleteTitle reference not set!");
        }
        else
        {
            yield return new WaitForSeconds(2.5f);
            CompleteTitle.SetTrigger("showTitle");
            yield return new WaitForSeconds(0.5f);
            GenericSingletonBehaviour<AchievementManager>.Instance.checkBFFs();
            CompleteScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Turns the finished run into stars, a rank and gold, then writes them to the profile. It
    /// relies on LevelInfo.Instance.StartTime and EndTime already being set.
    /// </summary>
    public void SaveLevelCompletionData()
    {
        // Passes -1 as the level index when LevelInfo.Instance is null.
        GenericSingletonBehaviour<AchievementManager>.Instance.OnLevelCompleted((!(LevelInfo.Instance == null)) ? LevelInfo.Instance.WorldMapLevelIndex : (-1));
        if (GenericSingletonBehaviour<ProfileDataManager>.Instance != null)
        {
            int num = Mathf.RoundToInt(LevelInfo.Instance.GoldCollectedCount);
            // Race time is truncated to whole seconds: an EndTime of 95.8 minus a StartTime of 3.2
            // gives 92.
            int num2 = (int)(LevelInfo.Instance.EndTime - LevelInfo.Instance.StartTime);
            int timeStars = LevelInfo.Instance.GetTimeStars((int)(LevelInfo.Instance.EndTime - LevelInfo.Instance.StartTime));
            int enemyStars = LevelInfo.Instance.GetEnemyStars(PlayerInformation.TotalKillCount);
            int coinStars = LevelInfo.Instance.GetCoinStars(num);
            int scoreStars = LevelInfo.Instance.GetScoreStars(PlayerInformation.LevelScore);
            // Averages the four star counts and truncates the result: 4+4+3+3 = 14 gives 3.5, then
            // 3, which is silver. Gold needs a sum of 16 to 19, and any other average stays
            // bronze.
            int num3 = (int)((float)(timeStars + enemyStars + coinStars + scoreStars) / 4f);
            LevelCompleteRank levelCompleteRank = LevelCompleteRank.bronze;
            if (num3 == 3)
            {
                levelCompleteRank = LevelCompleteRank.silver;
            }

            if (num3 == 4)
            {
                levelCompleteRank = LevelCompleteRank.gold;
            }

            // When the stored rank's integer value is at most 1, the full gold count is paid out
            // and both ranks are written unconditionally. Otherwise only the gold beyond the
            // stored BestGold is paid, and ranks can only rise.
            bool flag = (int)ProgressData.GetLevelRank(LevelInfo.Instance.WorldMapLevelIndex) > 1;
            if (!flag)
            {
                if (GenericSingletonBehaviour<ProfileDataManager>.Instance.GetObfuscatedFlag())
                {
                    ObscureInt obscureValue = (ObscureInt)ShopData.Inventories(0).Money + num;
                    ObscureInt obscureValue2 = (ObscureInt)ShopData.Inventories(1).Money + num;
                    ShopData.Inventories(0).MutateMoney(obscureValue.ObscureValue);
                    ShopData.Inventories(1).MutateMoney(obscureValue2.ObscureValue);
                }
                else
                {
                    ShopData.Inventories(0).MutateMoney(ShopData.Inventories(0).Money + num);
                    ShopData.Inventories(1).MutateMoney(ShopData.Inventories(1).Money + num);
                }

                ProgressData.UpdateLevelEquipForPlayer(0, GenericSingletonBehaviour<GameManager>.Instance.CurrentLevelIndex, ShopData.Inventories(0));
                ProgressData.UpdateLevelEquipForPlayer(1, GenericSingletonBehaviour<GameManager>.Instance.CurrentLevelIndex, ShopData.Inventories(1));
                ProgressData.SetLevelState(LevelInfo.Instance.WorldMapLevelIndex, levelCompleteRank);
                ProgressData.SetLevelStateGlobal(LevelInfo.Instance.WorldMapLevelIndex, levelCompleteRank);
            }
            else
            {
                LevelItemData levelData = ProgressData.GetLevelData(LevelInfo.Instance.WorldMapLevelIndex);
                // For example, a BestGold of 30 with 45 collected pays 15 to each inventory;
                // collecting 30 or fewer pays nothing.
                int num4 = num - levelData.BestGold;
                if (num4 > 0)
                {
                    if (GenericSingletonBehaviour<ProfileDataManager>.Instance.GetObfuscatedFlag())
                    {
                        ObscureInt obscureValue3 = (ObscureInt)ShopData.Inventories(0).Money + num4;
                        ObscureInt obscureValue4 = (ObscureInt)ShopData.Inventories(1).Money + num4;
                        ShopData.Inventories(0).MutateMoney(obscureValue3.ObscureValue);
                        ShopData.Inventories(1).MutateMoney(obscureValue4.ObscureValue);
                    }
                    else
                    {
                        ShopData.Inventories(0).MutateMoney(ShopData.Inventories(0).Money + num4);
                        ShopData.Inventories(1).MutateMoney(ShopData.Inventories(1).Money + num4);
                    }
                }

                LevelCompleteRank levelRank = ProgressData.GetLevelRank(LevelInfo.Instance.WorldMapLevelIndex);
                LevelCompleteRank globalLevelRank = ProgressData.GetGlobalLevelRank(LevelInfo.Instance.WorldMapLevelIndex);
                // The local and global ranks are compared and raised independently, so either one
                // can be updated without the other.
                if ((int)levelCompleteRank > (int)levelRank)
                {
                    ProgressData.SetLevelState(LevelInfo.Instance.WorldMapLevelIndex, levelCompleteRank);
                }

                if ((int)levelCompleteRank > (int)globalLevelRank)
                {
                    ProgressData.SetLevelStateGlobal(LevelInfo.Instance.WorldMapLevelIndex, levelCompleteRank);
                }
            }

            // Best-score data is updated on both paths, and afterwards both the current profile
            // and the global profile are saved.
            ProgressData.UpdateBestScore(LevelInfo.Instance.WorldMapLevelIndex, num2, PlayerInformation.TotalKillCount, num, PlayerInformation.LevelScore);
            GenericSingletonBehaviour<ProfileDataManager>.Instance.SaveCurrentProfile();
            GenericSingletonBehaviour<ProfileDataManager>.Instance.SaveGlobalProfileData();
        }
        else
        {
            Debug.LogError("No profile instantiated! Cannot save level statistics.");
        }
    }
}
