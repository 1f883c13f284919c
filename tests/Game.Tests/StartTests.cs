using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheBootSceneLoadsTheIntroVideoScene()
        {
            EngineDriver.Reset();
            EngineDriver.RegisterScenes(Scenes.All);
            EngineDriver.LoadFirstScene();
            Assert.Equal("boot", SceneManager.GetActiveScene().name);

            // Two frames are enough for the boot scene to hand over to the intro video scene.
            EngineDriver.RunFrames(2);

            Assert.Equal("vidcarrot", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void GameManagerSurvivesSceneLoadsAndMapsSignalsToFlagsAndEvents()
        {
            SavesFixture.FreshEngine();
            EngineDriver.RegisterScenes(Scenes.All);
            EngineDriver.LoadFirstScene();
            GameManager manager = GameManager.Instance;
            // The boot scene's analytics helper reports a level's start with the profile's gear: a new profile in slot 0.
            ProfileDataManager profiles = SavesFixture.LoadSlots();
            profiles.SelectProfile(0);
            profiles.CreateProfileIfEmpty(0);
            int started = 0;
            manager.OnLevelStarted += () => started++;

            SceneManager.LoadScene("MainMenu");
            EngineDriver.RunFrame();
            // The manager is carried over the scene load rather than rebuilt.
            Assert.True(GameManager.Instance == manager);

            manager.TriggerSignal(GameManagerSignalsEnum.LevelLoaded);
            Assert.True(manager.IsInGame);
            Assert.Equal(1, started);
            // The one LevelLoaded signal reports exactly one level start.
            Assert.Single(UnityEngine.Analytics.Analytics.sentEvents, e => e.Key.StartsWith("levelstarted-"));
            manager.TriggerSignal(GameManagerSignalsEnum.LevelExit);
            Assert.False(manager.IsInGame);
            manager.TriggerSignal(GameManagerSignalsEnum.BistroSceneOpened);
            Assert.True(manager.IsInBistro);
            manager.TriggerSignal(GameManagerSignalsEnum.BistroSceneClosed);
            Assert.False(manager.IsInBistro);

            // An unhandled signal logs an error line instead of throwing.
            string logged = CaptureOutput(() => manager.TriggerSignal(GameManagerSignalsEnum.Nothing));
            Assert.Contains("[Error] GameManagerSignal not yet implemented: Nothing", logged);
        }

        [Fact]
        public void CommandLineArgumentsAnswerFromTheProcessArguments()
        {
            EngineDriver.Reset();
            string[] args = Environment.GetCommandLineArgs();
            CommandLineArguments arguments = CommandLineArguments.Instance;

            Assert.True(arguments.ArgumentExists(args[0]));
            Assert.False(arguments.ArgumentExists("--no-such-argument"));
            Assert.Equal(args.Length > 1 ? args[1] : string.Empty, arguments.GetFollowupArgument(args[0]));
            // The follow-up is the argument after the given one. The last argument has none and
            // gives an empty string.
            Assert.Equal(string.Empty, arguments.GetFollowupArgument(args[args.Length - 1]));
        }

        [Fact]
        public void WeightedSelectionPicksByWeightAndObscureValuesKeepTheirValue()
        {
            var selection = new CarrotWeightedSelection(3);
            selection.setElemetWeight(0, 1f);
            selection.setElemetWeight(1, 3f);
            selection.setElemetWeight(2, 0f);
            Assert.Equal(4f, selection.getTotalElementWeight());
            // Weights 1, 3 and 0 total 4, and the argument is a fraction of that total. So 0.1
            // gives 0.4, in element 0; 0.5 gives 2 and 1.0 gives 4, both in element 1. The
            // zero-weight element 2 never wins, and 1.5 lies past the total and throws.
            Assert.Equal(0, selection.getElement(0.1f));
            Assert.Equal(1, selection.getElement(0.5f));
            Assert.Equal(1, selection.getElement(1f));
            Assert.Throws<ArgumentOutOfRangeException>(() => selection.getElement(1.5f));

            ObscureInt money = new ObscureInt(100);
            // The stored form differs from the plain value, while arithmetic below still starts
            // from 100.
            Assert.NotEqual(100, money.ObscureValue);
            money = money + 50 - 30;
            money++;
            // 100 + 50 − 30 + 1 = 121. Doubling and halving again checks that the arithmetic keeps
            // the value.
            Assert.Equal(121, (int)(money * 2) / 2);
            ObscureFloat factor = new ObscureFloat(1.5f);
            factor = factor + 0.25f;
            // 1.5 + 0.25 = 1.75, which doubles to 3.5.
            Assert.Equal(3.5f, (float)(factor * 2));
        }

        internal static string CaptureOutput(Action action)
        {
            var previous = Console.Out;
            var writer = new System.IO.StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally so that a throwing action does not leave the console
                // redirected for later tests.
                Console.SetOut(previous);
            }
            return writer.ToString();
        }
    }
}
