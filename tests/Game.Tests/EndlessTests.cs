using System;
using System.IO;
using System.Linq;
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
        // Loads the scene as the mode selection starts it, with one player or two; unless asked not
        // to, runs past the first wave's countdown.
        private static void LoadEndlessTrack(bool passFirstCountdown = true, bool coop = false)
        {
            Highscore highscore = LevelTests.StartGame();
            PressureInputManager.PlayerTwoActive = coop;
            GameManager.Instance.CurrentMode = GameMode.EndlessMode;
            // Endless mode equips from the empty free-play profile.
            ProfileDataManager.Instance.StartFreeplayMode();
            SavesFixture.RunUntil(() => highscore.AllChecksDone);
            SceneManager.LoadScene("endlessTrack");
            EngineDriver.RunFrames(10);
            if (passFirstCountdown)
                EngineDriver.RunSeconds(3.5f);
        }

        private static float Z(Component c) { return c.transform.position.z; }

        // Puts a spawned buggy at a point of the track, at rest.
        private static PlayerInformation PlaceAt(PlayerInformation buggy, Vector3 position)
        {
            buggy.transform.position = position;
            buggy.GetComponent<Rigidbody>().velocity = Vector3.zero;
            return buggy;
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
            PlaceAt(PlayerInformation.playerOne, trigger.transform.position);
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

            PlayerInformation buggy = PlaceAt(PlayerInformation.playerOne, barn.transform.position + new Vector3(1, 0.5f, -2));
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
            // Pushed at 25 m/s, then slowed by the buggy's own drag.
            Assert.InRange(Vector3.Dot(body.velocity, body.transform.forward), 20f, 25f);
            Assert.True(barn.PushForceArea.activeSelf);
            Assert.False(BarnBehaviour.BuggyInsideAndDeactivateInput);
            Assert.False(BarnBehaviour.HasCapturedBuggie());
            EngineDriver.RunSeconds(2.5f);
            Assert.False(barn.gameObject.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void SlotMachineOffersKindsStopsRerollsForGoldAndEquipsThePickAndItsBonus()
        {
            LoadEndlessTrack();
            SlotMachineManager machine = UnityEngine.Object.FindObjectOfType<SlotMachineManager>();
            BarnBehaviour barn = UnityEngine.Object.FindObjectOfType<BarnBehaviour>();
            PlayerInformation buggy = PlaceAt(PlayerInformation.playerOne, barn.transform.position + new Vector3(0, 0.5f, -2));
            buggy.Gold = 1000;
            buggy.MaxHealth = 100;
            buggy.Health = 50;
            int score = PlayerInformation.LevelScore;
            float health = buggy.Health;

            // The barn closes and opens the machine with the first wave's equipment.
            EngineDriver.RunSeconds(4.5f);
            Assert.True(SlotMachineManager.SlotMachinUIInProgress);
            Assert.True(machine.SlotMachineUI.gameObject.activeSelf);
            Assert.Equal(1, machine.CurrentLevel);

            // Stop the reels; once they stand, a reroll costs 150 gold and spins them again.
            // The windows name the kinds they offer: armor, guns and the add-on mounts.
            SlotMachineDescription[] windows = machine.SlotMachineUI.GetComponentsInChildren<SlotMachineDescription>();
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunSeconds(12f);
            var kinds = windows.Select(w => w.GetSlotType()).ToList();
            ReInputDriver.PressAction("Primary Menu");
            EngineDriver.RunFrame();
            Assert.Equal(850f, buggy.Gold);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunSeconds(12f);
            kinds.AddRange(windows.Select(w => w.GetSlotType()));
            Assert.True(kinds.Distinct().Count() > 1);
            Assert.DoesNotContain(null, kinds);

            ReInputDriver.PressAction("Submit");
            EngineDriver.RunSeconds(2f);
            Assert.False(SlotMachineManager.SlotMachinUIInProgress);
            Assert.False(machine.SlotMachineUI.gameObject.activeSelf);
            var sent = Analytics.sentEvents.Last(e => e.Key == "slotmachineselected");
            Assert.Contains((string)sent.Value["equipselected"], Equipped(buggy));
            // The window's bonus: coins, points, health or double damage on leaving.
            Assert.True(buggy.Gold > 850f || PlayerInformation.LevelScore > score || buggy.Health > health || buggy.GetComponent<PowerUp>() != null);

            // The next wave's countdown runs and the buggy leaves the barn.
            Assert.True(machine.EndlessModeWaveCountdown.countdownActive());
            Assert.Equal("02", machine.EndlessModeWaveCountdown.WaveCounter.text);
            Assert.False(buggy.GetComponent<Rigidbody>().isKinematic);
            Assert.False(BarnBehaviour.BuggyInsideAndDeactivateInput);
            Assert.Empty(EngineDriver.Exceptions);
        }

        // What the buggy carries: its armor, as the machine names it, and the weapon or add-on on each mount.
        private static string[] Equipped(PlayerInformation buggy)
        {
            var names = new System.Collections.Generic.List<string> { "armor" + Armor(buggy) };
            foreach (string mount in new[] { "GunMount", "FrontMount", "TopMount", "RearMount", "BottomMount" })
            {
                foreach (Transform item in buggy.transform.Find(mount))
                    names.Add(item.name.Replace("(Clone)", ""));
            }
            return names.ToArray();
        }

        // The two spawned buggies before the barn with gold, player two on a pad; the machine offers
        // armor alone, so that each pick shows in the picker's armor.
        private static PlayerInformation[] CoopInBarn(out SlotMachineManager machine)
        {
            LoadEndlessTrack(coop: true);
            machine = UnityEngine.Object.FindObjectOfType<SlotMachineManager>();
            machine.AllEquipmentSlots = new[] { machine.AllEquipmentSlots[0] };
            BarnBehaviour barn = UnityEngine.Object.FindObjectOfType<BarnBehaviour>();
            PressureInputManager.PlayerTwo.controllers.AddController(ReInputDriver.ConnectJoystick("XInput Gamepad"), true);
            PlayerInformation[] buggies = { PlayerInformation.playerOne, PlayerInformation.playerTwo };
            for (int i = 0; i < 2; i++)
            {
                PlaceAt(buggies[i], barn.transform.position + new Vector3(i * 3 - 1.5f, 0.5f, -2));
                buggies[i].Gold = 1000;
            }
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
        public void InCoopWithPlayerOneDeadPlayerTwosSkipClosesTheMachine()
        {
            LoadEndlessTrack(coop: true);
            SlotMachineManager machine = UnityEngine.Object.FindObjectOfType<SlotMachineManager>();
            BarnBehaviour barn = UnityEngine.Object.FindObjectOfType<BarnBehaviour>();
            PressureInputManager.PlayerTwo.controllers.AddController(ReInputDriver.ConnectJoystick("XInput Gamepad"), true);
            PlayerInformation.playerOne.GetComponent<Damageable>().Die(Damageable.DamageType.enemy, false, false);
            EngineDriver.RunSeconds(3f);
            PlaceAt(PlayerInformation.playerTwo, barn.transform.position + new Vector3(0, 0.5f, -2));
            EngineDriver.RunSeconds(4.5f);
            Assert.True(SlotMachineManager.SlotMachinUIInProgress);

            // Player two, alone alive, stops the reels and skips: the machine closes.
            ReInputDriver.PressAction("Submit", 1);
            EngineDriver.RunSeconds(12f);
            ReInputDriver.PressAction("Cancel", 1);
            EngineDriver.RunSeconds(2f);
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
        public void TheSpawnedPlayerStartsWaveOneAndItsDeathEndsTheRunInTheCompleteScreen()
        {
            LoadEndlessTrack(false);
            PlayerInformation player = PlayerInformation.playerOne;
            Assert.NotNull(player);
            Assert.True(EndlessModeManager.Instance.WaveCountdown.countdownActive());
            EngineDriver.RunSeconds(3.5f);
            Assert.False(EndlessModeManager.Instance.WaveCountdown.countdownActive());
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<NPCSpawn>());

            // The death in slow motion, then the kill cam, then the complete screen.
            player.GetComponent<Damageable>().Die(Damageable.DamageType.enemy, false, false);
            EngineDriver.RunSeconds(12f);
            CompleteScreen screen = CompleteScreen.instance;
            Assert.True(screen.gameObject.activeInHierarchy);
            // The endless rows: the barns passed, with the distance driven.
            Assert.Contains(screen.GetComponentsInChildren<Text>(), t => t.text.StartsWith("0 ("));
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheCameraFollowsTheDrivingBuggyAtItsHeightAndTheMouseBehindAimsBack()
        {
            LoadEndlessTrack();
            PlayerInformation buggy = PlayerInformation.playerOne;
            Camera cam = FollowTargetCamera.GameCamera;
            float height = cam.transform.position.y;

            ReInputDriver.HoldAction("Accelerate");
            EngineDriver.RunSeconds(6f);
            Assert.True(Z(buggy) > 60f);
            Assert.Equal(height, cam.transform.position.y, 1);
            Vector3 view = cam.WorldToViewportPoint(buggy.transform.position);
            Assert.InRange(view.x, 0.4f, 0.6f);
            Assert.InRange(view.y, 0.2f, 0.6f);
            // The mouse below the buggy on the screen turns the turret back.
            EngineDriver.SetMousePosition(new Vector3(960f, 60f, 0f));
            EngineDriver.RunSeconds(0.5f);
            Assert.True(buggy.GetComponentInChildren<PlayerTurret>().transform.forward.z < -0.9f);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void AHornetSpawnedWithAShootingBehaviourShootsThePlayer()
        {
            LoadEndlessTrack();
            // Only the hornet spawned here: the wave's spawn points go.
            EnemyDistributionSystem enemies = UnityEngine.Object.FindObjectOfType<EnemyDistributionSystem>();
            enemies.DestroyAllSpawnPoints();
            PlayerInformation buggy = PlayerInformation.playerOne;
            ReInputDriver.HoldAction("Accelerate");
            EngineDriver.RunSeconds(2f);
            float health = buggy.Health;

            // A spawn point of the hornet that keeps a lane behind the players, reached as they pass
            // it: the hornet comes from behind, catches up and shoots in bursts.
            NPCSpawn spawn = UnityEngine.Object.Instantiate(enemies.SpawnableNormalEnemies[2].SpawnPrefab, buggy.transform.position + new Vector3(0, 0, 20), Quaternion.identity);
            spawn.FrontBack = NPCSpawn.FrontBackEnum.behind;
            EngineDriver.RunSeconds(8f);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<AIBase>());
            Assert.True(buggy.Health < health);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheRunEndsOnceWithTheEndlessHighscoreAndTheCompleteScreen()
        {
            LoadEndlessTrack();
            GameManager.Instance.Multiplayer = false;
            Highscore highscore = Highscore.Instance;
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
            // The end-of-run achievement checks store the stats.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "steam_stats.json")));
            Assert.Empty(EngineDriver.Exceptions);
        }
    }
}
