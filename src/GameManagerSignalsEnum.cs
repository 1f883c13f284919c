/// <summary>
/// Enumerates game manager signals, with Nothing first as the default zero value.
/// </summary>
public enum GameManagerSignalsEnum
{
	Nothing,
	MainMenuOpened,
	LevelLoaded,
	LevelExit,
	GameStarted,
	LevelCompleted,
	BistroSceneOpened,
	BistroSceneClosed
}
