/*
 * Ends the level when enabled: it records the end time, adds the completion score with a time
 * bonus, reports highscores, marks the level finished, saves completion data and signals
 * completion. It then hides gameplay UI, players, camera and the final boss object, fades the
 * level music, pauses ambient light updates and applies the cutscene ambient and fog colors. The
 * credits scene starts loading in the background with activation held back; CutToCredits fades to
 * black and only then lets it activate. The PlaySoundBit methods let each of six audio sources
 * play a clip chosen by index from SoundBits.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class TitancountDeathScene : MonoBehaviour
{
    [Header("Ambient Settings")]
    public Color AmbientColor;
    public Color FogColor;

    [Header("Scene Actors")]
    public GameObject InGameCamera;
    public GameObject FinalTitanCount;
    public GameObject TikiBuggy;


    [Header("Cutscene Audio")]
    public AudioSource Music;
    public AudioSource Ambient;
    public AudioSource MetalCountA;
    public AudioSource MetalCountB;
    public AudioSource BuggyA;
    public AudioSource BuggyB;
    public AudioClip[] SoundBits;

    private AsyncOperation CutsceneLoading;

    void OnEnable()
    {
        ActivateDeathScene();
    }

    public void CutToCredits()
    {
        StartCoroutine(CutToCreditsWhenReady());
    }
    
    private void ActivateDeathScene()
    {
        KeyTipManager.SetCursorVisibility(false);

        LevelInfo.Instance.EndTime = Time.timeSinceLevelLoad;

        var time = LevelInfo.Instance.EndTime - LevelInfo.Instance.StartTime;

        // Uses the same bonus formula as MantisMain.FinishLevel: finishing at oneStar time or
        // slower gives a factor of 1.
        var timebonusfactor = 1f + Mathf.Max(0, (LevelInfo.Instance.TimeRating.oneStar - time) / (LevelInfo.Instance.TimeRating.oneStar - LevelInfo.Instance.TimeRating.fourStars));

        PlayerInformation.LevelScore += Mathf.FloorToInt(LevelInfo.Instance.LevelCompletedBonusScore * timebonusfactor);

        // Highscores are reported only in campaign or freeplay mode.
        if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Campaign || GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Freeplay)
            GenericSingletonBehaviour<Highscore>.Instance.OnLevelFinished(PlayerInformation.LevelScore, GenericSingletonBehaviour<GameManager>.Instance.CurrentLevelIndex, GenericSingletonBehaviour<ProfileDataManager>.Instance.GetProfileDifficulty(), GenericSingletonBehaviour<GameManager>.Instance.Multiplayer);

        LevelInfo.Instance.LevelFinished = true;

        // Completion data is saved at once here, with no delay.
        Checkpoint.StartCheckpoint.SaveLevelCompletionData();
        
        GenericSingletonBehaviour<GameManager>.Instance.TriggerSignal(GameManagerSignalsEnum.LevelCompleted);

        // The null checks let this run when any of these singletons is absent.
        if (GameConsole.instance != null)
        {
            GameConsole.instance.ShowPlayerGameUI(false);
            GameConsole.instance.ShowScoreUI(false);
        }

        if (MusicManager.instance != null)
            MusicManager.instance.StartCoroutine(MusicManager.instance.FadeoutLevelMusic());

        if (JoinInfo.Instance != null)
            JoinInfo.Instance.gameObject.SetActive(false);

        if (ComboMeterGUI.instance != null)
        {
            ComboMeterGUI.instance.Reset();
        }

        if (InGameCamera != null)
            InGameCamera.SetActive(false);

        if (PlayerInformation.playerOne != null)
            PlayerInformation.playerOne.gameObject.SetActive(false);

        if (PlayerInformation.playerTwo != null)
            PlayerInformation.playerTwo.gameObject.SetActive(false);
        
        if (FinalTitanCount != null)
            FinalTitanCount.SetActive(false);

        // The light manager's updates are paused while the fixed cutscene colors below are in use.
        if (AmbientLightManager.hasInstance)
            AmbientLightManager.Instance.PauseUpdates();

        // Setting sky, equator and ground to one color gives flat ambient light.
        RenderSettings.ambientSkyColor = AmbientColor;
        RenderSettings.ambientEquatorColor = AmbientColor;
        RenderSettings.ambientGroundColor = AmbientColor;
        RenderSettings.fogColor = FogColor;

        GenericSingletonBehaviour<AchievementManager>.Instance.OnLevelCompleted(Achievement.Type.TitancountCutscene);

        // With allowSceneActivation false the scene loads but does not switch in until
        // CutToCreditsWhenReady sets it to true.
        CutsceneLoading = SceneManager.LoadSceneAsync("cutscene_credits");
        CutsceneLoading.allowSceneActivation = false;

        // The buggy is shown only in multiplayer mode.
        TikiBuggy.SetActive(PlayerSpawn.Mode == PlayerSpawn.PlayerMode.multi);
    }

    private IEnumerator CutToCreditsWhenReady()
    {
        // CutsceneLoading is set in ActivateDeathScene, which runs on enable, so this coroutine
        // relies on that having happened first.
        yield return StartCoroutine(GameConsole.instance.FadeToBlack(2.5f));
        CutsceneLoading.allowSceneActivation = true;
    }

    public void PlaySoundBit_Music(int soundBitIndex)
    {
        // Stopping first makes the clip restart from the beginning even if the same index is
        // played again. The index must be within SoundBits; the other five methods follow the same
        // pattern.
        Music.Stop();
        Music.clip = SoundBits[soundBitIndex];
        Music.Play();
    }

    public void PlaySoundBit_Ambient(int soundBitIndex)
    {
        Ambient.Stop();
        Ambient.clip = SoundBits[soundBitIndex];
        Ambient.Play();
    }

    public void PlaySoundBit_MetalCountA(int soundBitIndex)
    {
        MetalCountA.Stop();
        MetalCountA.clip = SoundBits[soundBitIndex];
        MetalCountA.Play();
    }

    public void PlaySoundBit_MetalCountB(int soundBitIndex)
    {
        MetalCountB.Stop();
        MetalCountB.clip = SoundBits[soundBitIndex];
        MetalCountB.Play();
    }

    public void PlaySoundBit_BuggyA(int soundBitIndex)
    {
        BuggyA.Stop();
        BuggyA.clip = SoundBits[soundBitIndex];
        BuggyA.Play();
    }

    public void PlaySoundBit_BuggyB(int soundBitIndex)
    {
        BuggyB.Stop();
        BuggyB.clip = SoundBits[soundBitIndex];
        BuggyB.Play();
    }
}
