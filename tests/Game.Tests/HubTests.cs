using System.IO;
using Rewired;
using Rewired.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using P = PlayerInformation.PlayerNumber;

namespace Game.Tests
{
    // The hub as the game enters it: input, localization, the game mode and a new profile on the
    // given level, then scene "preLevel" built by the host.
    internal static class HubRig
    {
        public static string Folder;

        public static void Enter(GameMode mode, int currentLevel = 0, bool playerTwo = false)
        {
            Folder = SavesFixture.FreshEngine(typeof(Bistro));
            PressureInputManager.StopShakeController(0);
            PressureInputManager.StopShakeController(1);
            PressureInputManager.PlayerTwoActive = playerTwo;
            GameObject input = new GameObject("RewiredInputManager");
            input.SetActive(false);
            input.AddComponent<Rewired.InputManager>();
            input.AddComponent<UserDataStore_PlayerPrefs>();
            input.AddComponent<PressureInputManager>();
            input.SetActive(true);

            GameObject loc = new GameObject("LocalizationManager");
            loc.SetActive(false);
            LocalizationManager localization = loc.AddComponent<LocalizationManager>();
            localization.OverrideFetchOSLanguage = true;
            localization.OverrideLanguage = Languages.en;
            loc.SetActive(true);

            GameManager.Instance.CurrentMode = mode;
            ProfileDataManager profiles = new GameObject("ProfileDataManager").AddComponent<ProfileDataManager>();
            int slots = 0;
            profiles.NotifyMeOfSlotLoading((slot, exists) => slots++);
            SavesFixture.RunUntil(() => slots >= ProfileDataManager.NumberOfProfiles);
            if (mode == GameMode.Freeplay)
            {
                profiles.StartFreeplayMode();
            }
            else
            {
                profiles.SelectProfile(0);
                profiles.CreateProfileIfEmpty(0);
            }
            for (int i = 0; i < currentLevel; i++)
            {
                ProgressData.SetLevelState(i, LevelCompleteRank.bronze);
                ProgressData.SetLevelStateGlobal(i, LevelCompleteRank.bronze);
            }
            ProgressData.SetLevelState(currentLevel, LevelCompleteRank.current);

            EngineDriver.RegisterScenes(Scenes.All);
            SceneManager.LoadScene("preLevel");
            EngineDriver.RunFrames(3);
        }

        public static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        public static void Press(string action, int player = 0, int frames = 2)
        {
            ReInputDriver.PressAction(action, player);
            EngineDriver.RunFrames(frames);
        }

        public static int Money(int player)
        {
            return ((ObscureInt)ShopData.Inventories(player).Money).Value;
        }

        public static void SetMoney(int player, int money)
        {
            ShopData.Inventories(player).MutateMoney(new ObscureInt(money).ObscureValue);
        }

        // Opens the garage from the bistro (the garage spot is selected on entering) and waits for the camera.
        public static ShopGarage OpenGarage()
        {
            Press("Submit");
            EngineDriver.RunSeconds(1f);
            ShopGarage garage = Find<ShopGarage>();
            Assert.False(garage.inputLocked());
            return garage;
        }
    }

    public class HubTests
    {
        [Fact]
        public void EnteringTheHubSetsTheEnvironmentAndSelectsTheGarageInTheCampaign()
        {
            HubRig.Enter(GameMode.Campaign, 15);

            Bistro bistro = HubRig.Find<Bistro>();
            Assert.False(bistro.EnvRiverbed.activeSelf);
            Assert.True(bistro.EnvCastle.activeSelf);
            Assert.True(bistro.GarageSpot.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }
    }
}
