using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Singleton, makes sure it's persistent between level changes to keep track of the state of the game.
/// </summary>
public class GameManager : GenericSingletonBehaviour<GameManager>
{
    public static bool applicationQuit;
    /// <summary>
    /// Empty default delegates mean Invoke never needs a null check; listeners should subscribe
    /// with += rather than replace them.
    /// </summary>
    public UnityAction OnLevelStarted = () => { };
    public UnityAction OnLevelCompleted = () => { };
    public UnityAction OnGameEnded = () => { };
    public UnityAction OnGameStarted = () => { };
    public UnityAction OnBistroSceneOpened = () => { };

    public override string GetName()
    {
        return "GameManager";
    }

    protected override void Awake()
    {
        // Keeps the one manager alive across scene loads so mode, level and play state survive.
        DontDestroyOnLoad(gameObject);

        base.Awake();
        IsInBistro = false;
    }

    /// <summary>
    /// Maps scene signals to state flags and events. LevelExit and BistroSceneClosed only change
    /// flags and raise no event. Unhandled signals are logged as errors.
    /// </summary>
    public void TriggerSignal(GameManagerSignalsEnum signal)
    {
        switch (signal)
        {
            case GameManagerSignalsEnum.MainMenuOpened:
                OnGameEnded.Invoke();
                break;
            case GameManagerSignalsEnum.LevelLoaded:
                IsInGame = true;
                OnLevelStarted.Invoke();
                break;
            case GameManagerSignalsEnum.LevelCompleted:
                OnLevelCompleted.Invoke();
                break;
            case GameManagerSignalsEnum.LevelExit:
                IsInGame = false;
                break;
            case GameManagerSignalsEnum.GameStarted:
                OnGameStarted.Invoke();
                break;
            case GameManagerSignalsEnum.BistroSceneOpened:
                IsInBistro = true;
                OnBistroSceneOpened.Invoke();
                break;
            case GameManagerSignalsEnum.BistroSceneClosed:
                IsInBistro = false;
                break;
            default:
                Debug.LogError("GameManagerSignal not yet implemented: " + signal);
                break;
        }
    }

    /// <summary>
    /// Which game mode did the player select in the main menu
    /// </summary>
    public GameMode CurrentMode { get; set; }

    /// <summary>
    /// Contains the index of the current level.
    /// </summary>
    public int CurrentLevelIndex { get; set; }

    /// <summary>
    /// Stores if the player is replaying an unlocked campaign level
    /// </summary>
    public bool IsReplayingCampaignLevel { get; set; }

    /// <summary>
    /// Stores wether or not the game is being played in multiplayer mode
    /// </summary>
    public bool Multiplayer { get; set; }

    /// <summary>
    /// Are we in the game?
    /// </summary>
    public bool IsInGame { get; private set; }

    /// <summary>
    /// Are we in the bistro?
    /// </summary>
    public bool IsInBistro { get; private set; }
}
