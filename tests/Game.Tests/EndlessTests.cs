using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class EndlessTests
    {
        // Loads the scene; unless asked not to, runs past the first wave's countdown.
        private static void LoadEndlessTrack(bool passFirstCountdown = true)
        {
            EngineDriver.Reset();
            EngineDriver.SetDataFolder(Path.Combine(Path.GetTempPath(), "endless_" + Guid.NewGuid().ToString("N")));
            // The string table is another issue's; without it every lookup would throw.
            if (LocalizationDB.LocalizedStrings == null)
                LocalizationDB.LocalizedStrings = Enumerable.Range(0, LocalizationDB.NumberOfLanguages).Select(i => new Dictionary<int, string>()).ToArray();
            PlayerInformation.playerOne = null;
            PlayerInformation.playerTwo = null;
            PressureInputManager.PlayerOne = ReInput.players.GetPlayer(0);
            PressureInputManager.PlayerTwo = ReInput.players.GetPlayer(1);
            PressureInputManager.PlayerTwoActive = false;
            EngineDriver.RegisterScenes(Scenes.All);
            SceneManager.LoadScene("endlessTrack");
            EngineDriver.RunFrames(10);
            if (passFirstCountdown)
                EngineDriver.RunSeconds(3.5f);
        }

        private static float Z(Component c) { return c.transform.position.z; }

        // A buggy as far as the track's triggers look at it: tagged, with a body and a collider.
        private static PlayerInformation MakeBuggy(Vector3 position)
        {
            GameObject go = new GameObject("Buggy");
            go.SetActive(false);
            go.tag = "player";
            go.transform.position = position;
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            go.AddComponent<BoxCollider>().size = new Vector3(2, 1, 3);
            go.AddComponent<Damageable>();
            PlayerInformation info = go.AddComponent<PlayerInformation>();
            info.enabled = false;
            VehicleControler vehicle = go.AddComponent<VehicleControler>();
            vehicle.enabled = false;
            vehicle.Wheel_FL = go.AddComponent<WheelCollider>();
            vehicle.Wheel_FR = go.AddComponent<WheelCollider>();
            vehicle.Wheel_BL = go.AddComponent<WheelCollider>();
            vehicle.Wheel_BR = go.AddComponent<WheelCollider>();
            go.SetActive(true);
            return info;
        }

        [Fact]
        public void TrackGrowsChunkByChunkWithGatesBarnsAndArrowsAndDropsTheChunkBehind()
        {
            LoadEndlessTrack();

            GateTile gate = UnityEngine.Object.FindObjectOfType<GateTile>();
            int tiles = UnityEngine.Object.FindObjectsOfType<PathShape>().Length / 2;
            Assert.InRange(tiles, 5, 6);
            Assert.Equal(tiles * EndlessPrefabs.TileLength, Sectormap.instance.TotalMapLength, 1);
            Assert.Equal(Z(gate), (tiles - 1) * EndlessPrefabs.TileLength, 1);
            BarnBehaviour barn = UnityEngine.Object.FindObjectOfType<BarnBehaviour>();
            Assert.Equal(Z(gate) + EndlessPrefabs.TileLength / 2, Z(barn), 1);
            CameraArrow[] arrows = UnityEngine.Object.FindObjectsOfType<CameraArrow>();
            // One every 25 m from the start; rounding may add one at the very end.
            int spaced = Mathf.RoundToInt(tiles * EndlessPrefabs.TileLength / 25f);
            Assert.InRange(arrows.Length, spaced, spaced + 1);
            Assert.All(arrows, a => Assert.True(a.data.CamDirection.z < 0 && a.data.CamDirection.y > 0));

            int rebuilt = 0;
            EndlessModeManager.OnSectormapRebuilt += () => rebuilt++;
            NextChunkTrigger trigger = UnityEngine.Object.FindObjectOfType<NextChunkTrigger>();
            MakeBuggy(trigger.transform.position);
            EngineDriver.RunSeconds(2f);
            EndlessModeManager.OnSectormapRebuilt = null;

            Assert.Equal(1, EndlessModeManager.Instance.mCurrentLevel);
            Assert.Equal(1, rebuilt);
            Assert.False(trigger.gameObject.activeSelf);
            GateTile[] gates = UnityEngine.Object.FindObjectsOfType<GateTile>().OrderBy(Z).ToArray();
            Assert.Equal(2, gates.Length);
            Assert.True(gates[0] == gate);
            // The tiles before the one ahead of the old gate are gone; the new ones follow the gate.
            float start = Z(gate) - EndlessPrefabs.TileLength;
            Assert.All(UnityEngine.Object.FindObjectsOfType<PathShape>(), p => Assert.True(Z(p) >= start - 0.01f));
            Assert.Equal(start, EndlessModeManager.Instance.DistanceTravelledUntilBarn, 1);
            Assert.Equal(Z(gates[1]) + EndlessPrefabs.TileLength - start, Sectormap.instance.TotalMapLength, 1);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<BarnBehaviour>().Length);
            Assert.All(UnityEngine.Object.FindObjectsOfType<CameraArrow>(), a => Assert.True(Z(a) >= start - 8 * 25f - 0.01f));
            Assert.False(LightFaderMultiKeys.LightKeyUpdatePaused);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void BarnCapturesTheBuggyClosesItsDoorsAndPushesItOutWhenDone()
        {
            LoadEndlessTrack();
            // A barn in a level without the slot machine hands out its own equipment (none here).
            UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<SlotMachineManager>().gameObject);
            BarnBehaviour barn = UnityEngine.Object.FindObjectOfType<BarnBehaviour>();
            Assert.True(barn.BackBarndoorAnimators[0].GetBool("open"));

            PlayerInformation buggy = MakeBuggy(barn.transform.position + new Vector3(1, 0.5f, -2));
            PlayerInformation.playerOne = buggy;
            Rigidbody body = buggy.GetComponent<Rigidbody>();
            EngineDriver.RunSeconds(1f);

            Assert.True(body.isKinematic);
            Assert.Equal(barn.SinglePlayerResetPos.position, body.transform.position);
            Assert.True(BarnBehaviour.BuggyInsideAndDeactivateInput);
            Assert.True(BarnBehaviour.HasCapturedBuggie());
            Assert.True(barn.BackBarndoorAnimators[0].GetBool("close"));
            Assert.True(barn.BlockingColliderEntrance.activeSelf);
            Assert.False(barn.FrontBarndoorAnimators[0].GetBool("open"));

            // The front doors open BarnDoorDelay seconds after closing; the buggy is pushed out.
            EngineDriver.RunSeconds(3.5f);
            Assert.True(barn.FrontBarndoorAnimators[0].GetBool("open"));
            Assert.False(body.isKinematic);
            Assert.Equal(25f, Vector3.Dot(body.velocity, body.transform.forward), 2);
            Assert.True(barn.PushForceArea.activeSelf);
            Assert.False(BarnBehaviour.BuggyInsideAndDeactivateInput);
            Assert.False(BarnBehaviour.HasCapturedBuggie());
            EngineDriver.RunSeconds(2.5f);
            Assert.False(barn.gameObject.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }

        // A player's HUD panel as far as the slot machine marks and hides its slots.
        private static void MakeHud(PlayerInformation.PlayerNumber number)
        {
            GameObject go = new GameObject("PlayerInfoGUI" + number, typeof(RectTransform));
            go.SetActive(false);
            PlayerInfoGUI gui = go.AddComponent<PlayerInfoGUI>();
            gui.enabled = false;
            gui.PlayerNumber = number;
            foreach (FieldInfo f in typeof(PlayerInfoGUI).GetFields().Where(f => f.FieldType == typeof(Image[]) || f.FieldType == typeof(TMPro.TextMeshProUGUI[])))
            {
                Type element = f.FieldType.GetElementType();
                Array parts = Array.CreateInstance(element, 5);
                for (int i = 0; i < 5; i++)
                    parts.SetValue(new GameObject(f.Name, typeof(RectTransform)).AddComponent(element), i);
                f.SetValue(gui, parts);
            }
            gui.PanelRoot_Specials = (RectTransform)new GameObject("Specials", typeof(RectTransform), typeof(Canvas)).transform;
            go.SetActive(true);
        }

        [Fact]
        public void SlotMachineStopsRerollsForGoldAndEquipsThePickAndItsBonus()
        {
            LoadEndlessTrack();
            MakeHud(PlayerInformation.PlayerNumber.one);
            MakeHud(PlayerInformation.PlayerNumber.two);
            SlotMachineManager machine = UnityEngine.Object.FindObjectOfType<SlotMachineManager>();
            BarnBehaviour barn = UnityEngine.Object.FindObjectOfType<BarnBehaviour>();
            PlayerInformation buggy = MakeBuggy(barn.transform.position + new Vector3(0, 0.5f, -2));
            BuggyArmorControl armor = buggy.gameObject.AddComponent<BuggyArmorControl>();
            armor.ArmorParts = Enumerable.Range(0, 6).Select(i => new GameObject("ArmorPart")).ToArray();
            armor.ArmorBuffs = new[] { 0f, 10f, 20f };
            PlayerInformation.playerOne = buggy;
            buggy.Gold = 1000;
            buggy.MaxHealth = 100;
            buggy.Health = 50;
            int score = PlayerInformation.LevelScore;
            float health = buggy.Health;

            // The barn closes and opens the machine with the first wave's equipment: armor 1.
            EngineDriver.RunSeconds(4.5f);
            Assert.True(SlotMachineManager.SlotMachinUIInProgress);
            Assert.True(machine.SlotMachineUI.gameObject.activeSelf);
            Assert.Equal(1, machine.CurrentLevel);

            // Stop the reels; once they stand, a reroll costs 150 gold and spins them again.
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunSeconds(12f);
            ReInputDriver.PressAction("Primary Menu");
            EngineDriver.RunFrame();
            Assert.Equal(850f, buggy.Gold);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunSeconds(12f);

            ReInputDriver.PressAction("Submit");
            EngineDriver.RunSeconds(2f);
            Assert.False(SlotMachineManager.SlotMachinUIInProgress);
            Assert.False(machine.SlotMachineUI.gameObject.activeSelf);
            Assert.Equal(1, armor.CurrentLevel);
            var sent = Analytics.sentEvents.Last(e => e.Key == "slotmachineselected");
            Assert.Equal("armor1", sent.Value["equipselected"]);
            // The window's bonus: coins, points, health or double damage on leaving.
            Assert.True(buggy.Gold > 850f || PlayerInformation.LevelScore > score || buggy.Health > health || buggy.GetComponent<PowerUp>() != null);

            // The next wave's countdown runs and the buggy leaves the barn.
            Assert.True(machine.EndlessModeWaveCountdown.countdownActive());
            Assert.Equal("02", machine.EndlessModeWaveCountdown.WaveCounter.text);
            Assert.False(buggy.GetComponent<Rigidbody>().isKinematic);
            Assert.False(BarnBehaviour.BuggyInsideAndDeactivateInput);
            Assert.Empty(EngineDriver.Exceptions);
        }

        // Two buggies with armor and gold before the barn, the second player joined, the HUDs up.
        private static PlayerInformation[] CoopInBarn(out SlotMachineManager machine)
        {
            LoadEndlessTrack();
            MakeHud(PlayerInformation.PlayerNumber.one);
            MakeHud(PlayerInformation.PlayerNumber.two);
            machine = UnityEngine.Object.FindObjectOfType<SlotMachineManager>();
            BarnBehaviour barn = UnityEngine.Object.FindObjectOfType<BarnBehaviour>();
            PressureInputManager.PlayerTwo.controllers.AddController(ReInputDriver.ConnectJoystick("XInput Gamepad"), true);
            PressureInputManager.PlayerTwoActive = true;
            PlayerInformation[] buggies = new PlayerInformation[2];
            for (int i = 0; i < 2; i++)
            {
                buggies[i] = MakeBuggy(barn.transform.position + new Vector3(i * 3 - 1.5f, 0.5f, -2));
                BuggyArmorControl armor = buggies[i].gameObject.AddComponent<BuggyArmorControl>();
                armor.ArmorParts = Enumerable.Range(0, 6).Select(n => new GameObject("ArmorPart")).ToArray();
                armor.ArmorBuffs = new[] { 0f, 10f, 20f };
                buggies[i].Gold = 1000;
            }
            PlayerInformation.playerOne = buggies[0];
            PlayerInformation.playerTwo = buggies[1];
            EngineDriver.RunSeconds(4.5f);
            Assert.True(SlotMachineManager.SlotMachinUIInProgress);
            return buggies;
        }

        private static int Armor(PlayerInformation buggy) { return buggy.GetComponent<BuggyArmorControl>().CurrentLevel; }

        [Fact]
        public void InCoopThePartnerRerollsForBothAndEachPickGoesToItsPicker()
        {
            PlayerInformation[] buggies = CoopInBarn(out SlotMachineManager machine);

            // Player two stops the reels and rerolls: the price comes from both players' gold.
            ReInputDriver.PressAction("Submit", 1);
            EngineDriver.RunSeconds(12f);
            ReInputDriver.PressAction("Primary Menu", 1);
            EngineDriver.RunFrame();
            Assert.Equal(850f, buggies[0].Gold);
            Assert.Equal(850f, buggies[1].Gold);

            // Player one stops them again and picks; the machine stays open for player two.
            ReInputDriver.PressAction("Submit", 0);
            EngineDriver.RunSeconds(12f);
            ReInputDriver.PressAction("Submit", 0);
            EngineDriver.RunSeconds(12f);
            Assert.Equal(1, Armor(buggies[0]));
            Assert.Equal(0, Armor(buggies[1]));
            Assert.True(SlotMachineManager.SlotMachinUIInProgress);

            ReInputDriver.PressAction("Submit", 1);
            EngineDriver.RunSeconds(2f);
            Assert.Equal(1, Armor(buggies[1]));
            Assert.False(SlotMachineManager.SlotMachinUIInProgress);
            Assert.True(machine.EndlessModeWaveCountdown.countdownActive());
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void InCoopOnePlayerSkipsAndThePartnersPickClosesTheMachine()
        {
            PlayerInformation[] buggies = CoopInBarn(out SlotMachineManager machine);

            ReInputDriver.PressAction("Submit", 0);
            EngineDriver.RunSeconds(12f);
            ReInputDriver.PressAction("Cancel", 0);
            EngineDriver.RunSeconds(2f);
            // A skip alone leaves the machine open for the partner.
            Assert.True(SlotMachineManager.SlotMachinUIInProgress);

            ReInputDriver.PressAction("Submit", 1);
            EngineDriver.RunSeconds(2f);
            Assert.Equal(0, Armor(buggies[0]));
            Assert.Equal(1, Armor(buggies[1]));
            Assert.False(SlotMachineManager.SlotMachinUIInProgress);
            Assert.False(machine.SlotMachineUI.gameObject.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void CountdownFreezesTimeCountsDownAndStartsAWaveOfEnemiesByWaveAndDifficulty()
        {
            LoadEndlessTrack(false);
            EndlessModeWaveCountdown countdown = EndlessModeManager.Instance.WaveCountdown;

            Assert.True(countdown.countdownActive());
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("01", countdown.WaveCounter.text);
            EngineDriver.RunSeconds(1.5f);
            Assert.Equal("2", countdown.Contdown.text);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<NPCSpawn>());

            EngineDriver.RunSeconds(2f);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(countdown.countdownActive());
            NPCSpawn[] first = UnityEngine.Object.FindObjectsOfType<NPCSpawn>();
            // One every 10 m from 100 m in to 400 m before the end of the 750 or 900 m track.
            Assert.InRange(first.Length, 25, 41);
            Assert.All(first, s => Assert.Equal(1f, s.EndlessDifficultyFactor));

            // Wave 40 lies halfway up the ramp from wave 20 to 60: the enemies are at 0.625.
            EndlessModeManager.Instance.mCurrentLevel = 40;
            countdown.InitAndStart(40);
            Assert.Equal("41", countdown.WaveCounter.text);
            EngineDriver.RunSeconds(3.5f);
            NPCSpawn[] second = UnityEngine.Object.FindObjectsOfType<NPCSpawn>();
            Assert.Equal(first.Length, second.Length);
            Assert.All(second, s => Assert.Equal(0.625f, s.EndlessDifficultyFactor, 3));
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheRunEndsOnceWithTheEndlessHighscoreAndTheCompleteScreen()
        {
            // Steam as a new run finds it.
            SteamAPI.Shutdown();
            SavesFixture.FreshEngine(typeof(SteamManager));
            LoadEndlessTrack();
            new GameObject("SteamManager").AddComponent<SteamManager>().InitializeSteam();
            GameManager.Instance.Multiplayer = false;
            Highscore highscore = Highscore.Instance;
            EngineDriver.RunFrames(2);
            GameObject completeScreen = EndlessModeManager.Instance.CompleteScreen;
            Assert.False(completeScreen.activeSelf);

            PlayerInformation.LevelScore = 4321;
            EndlessModeManager.Instance.GameFinished();
            Assert.True(completeScreen.activeSelf);
            completeScreen.SetActive(false);
            EndlessModeManager.Instance.GameFinished();
            Assert.False(completeScreen.activeSelf);
            EngineDriver.RunFrames(10);

            HighscoreRetrievalData board = default;
            highscore.GetHighscoreEndlessMode(HighscoreRetrievalMode.Global, false, 0, 10, d => board = d);
            EngineDriver.RunFrames(10);
            Assert.Equal("4321", Assert.Single(board.Entries).Score);
            Assert.Empty(EngineDriver.Exceptions);
        }
    }
}
