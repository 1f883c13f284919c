using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using MovementEffects;
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScoreTests
    {
        /// <summary>
        /// An empty behaviour that only hosts coroutines through StartCoroutine after the engine is
        /// reset, when no other component is left to run them.
        /// </summary>
        private class Runner : MonoBehaviour
        {
        }

        // A new run of the game on the data folder: the engine, the Steam client and SteamManager as a new process finds them.
        static string FreshRun(string dir = null)
        {
            // Steam is shut down first so the next InitializeSteam starts from nothing, the way a
            // new process would.
            SteamAPI.Shutdown();
            string fresh = SavesFixture.FreshEngine(typeof(SteamManager));
            if (dir != null)
            {
                // With a folder given, the new engine reads the files a previous run left there,
                // so stored stats and boards survive the restart.
                EngineDriver.SetDataFolder(dir);
            }
            new GameObject("SteamManager").AddComponent<SteamManager>().InitializeSteam();
            // The folder the run actually uses: the given one, else the fresh engine's own.
            return dir ?? fresh;
        }

        // Other players' scores already on a board (best first), and the local player's when given.
        static void SeedBoard(string dir, string board, int[] others, int player = -1)
        {
            // Other players get the Steam ids 1000, 1001, … and the names "Other 1", "Other 2", …
            // in the order given.
            var entries = others.Select((score, i) => new { SteamId = 1000ul + (ulong)i, Name = "Other " + (i + 1), Score = score, Details = new int[0] }).ToList();
            if (player >= 0)
            {
                entries.Add(new { SteamId = SteamLocalClient.LocalUser.m_SteamID, Name = SteamLocalClient.LocalPersonaName, Score = player, Details = new int[0] });
            }
            string path = Path.Combine(dir, "steam_leaderboards.json");
            // Boards already in the file are kept and the new one is appended, so several calls
            // build up one file.
            JsonElement old = File.Exists(path) ? JsonDocument.Parse(File.ReadAllText(path)).RootElement.GetProperty("Boards") : JsonDocument.Parse("[]").RootElement;
            var boards = old.EnumerateArray().Cast<object>().ToList();
            boards.Add(new { Name = board, SortMethod = (int)ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, DisplayType = 1, Entries = entries });
            // The folder may not exist yet when seeding comes before the first store.
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonSerializer.Serialize(new { Boards = boards }));
        }

        static JsonElement StoredStats(string dir)
        {
            // Throws while nothing has been stored yet; Unlocked checks for the file before
            // calling this.
            return JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "steam_stats.json"))).RootElement;
        }

        [Fact]
        public void AchievementsUnlockByTheirRulesAreStoredAndReadBackAfterARestart()
        {
            string dir = FreshRun();
            GameManager.Instance.CurrentMode = GameMode.Campaign;
            ProfileDataManager.Instance.StartFreeplayMode();
            ProfileDataManager.Instance.SetProfileDifficulty((int)LevelInfo.DifficultySetting.hard);
            LevelInfo level = new GameObject("LevelInfo").AddComponent<LevelInfo>();
            level.WorldMapLevelIndex = 32;
            AchievementManager manager = AchievementManager.Instance;
            EngineDriver.RunFrames(5);

            for (int i = 0; i < 1000; i++)
            {
                manager.OnEnemyKilled(false, false, Damageable.DamageType.enemy);
            }
            // The last boss's level finished, untouched and never out of pressure, in the campaign on hard.
            manager.OnLevelCompleted(level.WorldMapLevelIndex);
            EngineDriver.RunFrame();

            JsonElement stats = StoredStats(dir);
            Assert.Equal(1000, stats.GetProperty("Stats").GetProperty("kills").GetInt32());
            foreach (string unlocked in new[] { "AlltimeKills", "Untouchable", "UnderPressure", "PlanBalked", "EasyNow", "Respectable", "TheHardWay" })
            {
                Assert.True(stats.GetProperty("Achievements").GetProperty(unlocked).GetBoolean(), unlocked);
            }
            // Never stored at all, not even as false.
            Assert.False(stats.GetProperty("Achievements").TryGetProperty("FinishedLayingPipes", out _));

            // Same folder, so this restart must read back what the first run stored.
            FreshRun(dir);
            manager = AchievementManager.Instance;
            EngineDriver.RunFrames(5);
            AchievementData[] read = null;
            manager.StartCoroutine(PlatformSteam.AchievementAdapter.GetAchievements(a => read = a));
            // The adapter reads over several frames; read stays null until it calls back.
            EngineDriver.RunFrames(3);
            Assert.True(read[(int)AchievementTypes.AlltimeKills].Triggered);
            Assert.Equal(1000, read[(int)AchievementTypes.AlltimeKills].Counter);
            Assert.True(read[(int)AchievementTypes.TheHardWay].Triggered);
            Assert.False(read[(int)AchievementTypes.FinishedLayingPipes].Triggered);

            // An unlocked achievement counts no further.
            manager.OnEnemyKilled(false, false, Damageable.DamageType.enemy);
            // Completing level -1 gives the manager a chance to store; the extra kill must not
            // have moved the stored count from 1000.
            manager.OnLevelCompleted(-1);
            Assert.Equal(1000, StoredStats(dir).GetProperty("Stats").GetProperty("kills").GetInt32());
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheFinalCutsceneUnlocksTheLastLevelsAchievementsWithoutALevelInfo()
        {
            string dir = FreshRun();
            GameManager.Instance.CurrentMode = GameMode.Campaign;
            ProfileDataManager.Instance.StartFreeplayMode();
            ProfileDataManager.Instance.SetProfileDifficulty((int)LevelInfo.DifficultySetting.hard);
            AchievementManager manager = AchievementManager.Instance;
            EngineDriver.RunFrames(5);

            // The credits cutscene after the last boss reports level 32; no LevelInfo is in its scene.
            manager.OnLevelCompleted(Achievement.Type.TitancountCutscene);
            // One frame lets the manager store what the completion unlocked.
            EngineDriver.RunFrame();

            foreach (string unlocked in new[] { "PlanBalked", "EasyNow", "Respectable", "TheHardWay" })
            {
                Assert.True(Unlocked(dir, unlocked), unlocked);
            }
            Assert.Empty(EngineDriver.Exceptions);
        }

        static bool Unlocked(string dir, string name)
        {
            string path = Path.Combine(dir, "steam_stats.json");
            // False, not an exception, while no stats file exists yet or the achievement isn't in
            // it.
            return File.Exists(path) && StoredStats(dir).GetProperty("Achievements").TryGetProperty(name, out JsonElement v) && v.GetBoolean();
        }

        [Fact]
        public void TimedAndCountedRulesUnlockOnlyAtTheirGoal()
        {
            string dir = FreshRun();
            AchievementManager manager = AchievementManager.Instance;
            EngineDriver.RunFrames(5);

            // Five kills count only inside 0.3 s of the burst's first kill.
            for (int i = 0; i < 5; i++)
            {
                // With 0.1 s between kills, the fifth lands 0.4 s after the first, outside the 0.3
                // s window.
                manager.OnEnemyKilled(false, false, Damageable.DamageType.playerOne);
                EngineDriver.RunSeconds(0.1f);
            }
            Assert.False(Unlocked(dir, "DemolitionMaster"));
            // One second clears the burst. The next five come in one frame and from the other
            // player, so both players' kills feed the same count.
            EngineDriver.RunSeconds(1f);
            for (int i = 0; i < 5; i++)
            {
                manager.OnEnemyKilled(false, false, Damageable.DamageType.playerTwo);
            }
            Assert.True(Unlocked(dir, "DemolitionMaster"));

            manager.OnPlayerLiftOff(PlayerInformation.PlayerNumber.one);
            // 14 s in the air falls short; the second player's 15 s reaches the goal.
            EngineDriver.RunSeconds(14f);
            manager.OnPlayerTouchDown(PlayerInformation.PlayerNumber.one);
            Assert.False(Unlocked(dir, "LetsFlyAKite"));
            manager.OnPlayerLiftOff(PlayerInformation.PlayerNumber.two);
            EngineDriver.RunSeconds(15f);
            manager.OnPlayerTouchDown(PlayerInformation.PlayerNumber.two);
            Assert.True(Unlocked(dir, "LetsFlyAKite"));

            // Each stops one short of its goal: barn 19 of 20, sucker kills 9 of 10.
            manager.OnEndlessModeBarnReached(19);
            manager.OnSuckerKilled(9);
            Assert.False(Unlocked(dir, "TheEndless20") || Unlocked(dir, "PopThePinata"));
            manager.OnEndlessModeBarnReached(20);
            manager.OnSuckerKilled(10);
            Assert.True(Unlocked(dir, "TheEndless20") && Unlocked(dir, "PopThePinata"));

            // Ram kills are counted across levels: the stat is stored with the next store.
            for (int i = 0; i < 3; i++)
            {
                manager.OnEnemyKilled(false, true, Damageable.DamageType.playerOne);
            }
            // Reaching a barn makes the manager store, which writes the pending ram kills; three
            // of them don't unlock the achievement.
            manager.OnEndlessModeBarnReached(1);
            Assert.Equal(3, StoredStats(dir).GetProperty("Stats").GetProperty("ram_kills").GetInt32());
            Assert.False(Unlocked(dir, "Ramalamadingdong"));
            Assert.Empty(EngineDriver.Exceptions);
        }

        // The vehicle test level with Steam up and the achievements read; the buggies spawned from the inventories.
        static string VehicleRun(bool coop, Action<PlayerShopData, PlayerShopData> equip)
        {
            SteamAPI.Shutdown();
            VehicleWorld.Fresh();
            new GameObject("SteamManager").AddComponent<SteamManager>().InitializeSteam();
            AchievementManager manager = AchievementManager.Instance;
            EngineDriver.RunFrames(5);
            VehicleWorld.Spawn(coop, equip);
            // Unlocked reads the stats file from this folder.
            return Application.persistentDataPath;
        }

        static Damageable Enemy(string name, Vector3 position, float health)
        {
            // Every test enemy gets a 3 × 3 × 3 box.
            return VehicleWorld.Enemy(name, position, new Vector3(3f, 3f, 3f), health);
        }

        static void PowerUpFor(PlayerInformation by, PowerUp.PowerUpType type, float lifetime)
        {
            Collectable pickup = UnityEngine.Object.Instantiate(Weapons.Pickup(0f, 0f, 0f).GetComponent<Collectable>());
            pickup.ActivatedPowerUp = new PowerUp.PowerUpParameters { PUType = type, Lifetime = lifetime };
            // Dropped 2 above and 3 ahead of the player, then sent to the player's transform so it
            // is picked up.
            pickup.transform.position = by.transform.position + new Vector3(0f, 2f, 3f);
            pickup.Init(Vector3.zero, by.transform);
        }

        [Fact]
        public void PowerUpKillsAndRailgunHornetHitsInARowUnlockTheirAchievements()
        {
            string dir = VehicleRun(false, (one, two) =>
            {
                one.MutatePrimaryWeaponEquipped((sbyte)WeaponId.Laser);
                one.MutatePrimaryWeaponsBought((int)WeaponId.Laser, UpgradeStars.OneStar);
            });
            PlayerInformation p1 = PlayerInformation.playerOne;
            // Kinematic, so the buggy stays where the test put it while it fires and collects.
            p1.GetComponent<Rigidbody>().isKinematic = true;

            // 19 kills under a power-up, and it ends: the count starts again; kills without one count nothing.
            PowerUpFor(p1, PowerUp.PowerUpType.DoubleDamage, 2f);
            // Half a second for the pickup to reach the player and attach the PowerUp.
            EngineDriver.RunSeconds(0.5f);
            Assert.NotNull(p1.GetComponent<PowerUp>());
            for (int i = 0; i < 19; i++)
            {
                Enemy("racingtub", new Vector3(-20f, 0f, 10f * i), 10f).Die(Damageable.DamageType.playerOne, false, false);
            }
            // The 0.5 s plus these 2 s outlast the 2 s lifetime, so the power-up is gone before
            // the next kills.
            EngineDriver.RunSeconds(2f);
            Assert.Null(p1.GetComponent<PowerUp>());
            for (int i = 0; i < 5; i++)
            {
                Enemy("racingtub", new Vector3(-20f, 0f, 10f * i), 10f).Die(Damageable.DamageType.playerOne, false, false);
            }
            // A 5 s power-up covers all twenty kills that follow; the 20th unlocks.
            PowerUpFor(p1, PowerUp.PowerUpType.DoubleDamage, 5f);
            EngineDriver.RunSeconds(0.5f);
            for (int i = 0; i < 19; i++)
            {
                Enemy("racingtub", new Vector3(-20f, 0f, 10f * i), 10f).Die(Damageable.DamageType.playerOne, false, false);
            }
            Assert.False(Unlocked(dir, "MakeItCount"));
            Enemy("racingtub", new Vector3(-20f, 0f, 0f), 10f).Die(Damageable.DamageType.playerOne, false, false);
            Assert.True(Unlocked(dir, "MakeItCount"));
            // Five seconds let this power-up run out before the turret part.
            EngineDriver.RunSeconds(5f);

            // The railgun's beam on a hornet, once a second: a missed shot starts the row again.
            PlayerTurret turret = p1.GetComponentInChildren<PlayerTurret>();
            // Keeps the turret on the rotations set here rather than its own aim.
            turret.DontTransformTurret = true;
            turret.transform.localRotation = Quaternion.identity;
            // The 100000 health keeps the hornet alive through every hit.
            Enemy("hornet_lvl1", p1.transform.position + new Vector3(0f, 1.5f, 15f), 100000f);
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(5.5f);
            // Turned 90° aside, the turret keeps firing until the bullet counts show a shot that
            // missed.
            turret.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            SavesFixture.RunUntil(() => LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, false) > LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, true));
            turret.transform.localRotation = Quaternion.identity;
            // Nine hits since the miss.
            EngineDriver.RunSeconds(8.5f);
            Assert.False(Unlocked(dir, "Hitman"));
            // Two and a half more seconds bring the row to its goal.
            EngineDriver.RunSeconds(2.5f);
            VehicleWorld.Release("Shoot");
            Assert.True(Unlocked(dir, "Hitman"));
            VehicleWorld.AssertNoExceptions();
        }

        // The level's last checkpoint saving its completion, as it does when the players cross it.
        static void FinishLevel()
        {
            // A new checkpoint on each call, so the completion can be saved several times in one
            // run.
            new GameObject("LastCheckpoint").AddComponent<Checkpoint>().SaveLevelCompletionData();
        }

        [Fact]
        public void EquipmentSetsUnlockAtTheLevelsEndForAPlayerWhoCarriesThemFullyUpgraded()
        {
            // Pressure tanks on three slots and the heaviest armor; the tesla gun and coil one star short.
            string dir = VehicleRun(true, (one, two) =>
            {
                one.MutateBottomSlotEquipped((sbyte)BottomSlotItemManager.Slots.PressureTanks);
                one.MutateBottomUpgradesBought((int)BottomSlotItemManager.Slots.PressureTanks, UpgradeStars.ThreeStars);
                one.MutateRearSlotEquipped((sbyte)RearSlotItemManager.Slots.PressureTanks);
                one.MutateRearUpgradesBought((int)RearSlotItemManager.Slots.PressureTanks, UpgradeStars.ThreeStars);
                one.MutateTopSlotEquipped((sbyte)TopSlotItemManager.Slots.PressureTanks);
                one.MutateTopUpgradesBought((int)TopSlotItemManager.Slots.PressureTanks, UpgradeStars.ThreeStars);
                one.MutateArmorEquipped(4);
                two.MutatePrimaryWeaponEquipped((sbyte)WeaponId.Tesla);
                two.MutatePrimaryWeaponsBought((int)WeaponId.Tesla, UpgradeStars.TwoStars);
                two.MutateRearSlotEquipped((sbyte)RearSlotItemManager.Slots.TeslaCoil);
                two.MutateRearUpgradesBought((int)RearSlotItemManager.Slots.TeslaCoil, UpgradeStars.ThreeStars);
            });
            // Only FullPressure matches: the tesla gun is bought to two stars, not three.
            FinishLevel();
            Assert.True(Unlocked(dir, "FullPressure"));
            Assert.False(Unlocked(dir, "TeslasMemorial") || Unlocked(dir, "MuffledUp") || Unlocked(dir, "SplosionBuggy"));
            VehicleWorld.AssertNoExceptions();

            // Armor all round; underbody and rear explosives blown 19 times, then a 20th.
            dir = VehicleRun(true, (one, two) =>
            {
                one.MutateRearSlotEquipped((sbyte)RearSlotItemManager.Slots.Armor);
                one.MutateRearUpgradesBought((int)RearSlotItemManager.Slots.Armor, UpgradeStars.ThreeStars);
                one.MutateTopSlotEquipped((sbyte)TopSlotItemManager.Slots.Armor);
                one.MutateTopUpgradesBought((int)TopSlotItemManager.Slots.Armor, UpgradeStars.ThreeStars);
                one.MutateArmorEquipped(4);
                two.MutateRearSlotEquipped((sbyte)RearSlotItemManager.Slots.RearMines);
                two.MutateRearUpgradesBought((int)RearSlotItemManager.Slots.RearMines, UpgradeStars.ThreeStars);
                two.MutateBottomSlotEquipped((sbyte)BottomSlotItemManager.Slots.Mines);
                two.MutateBottomUpgradesBought((int)BottomSlotItemManager.Slots.Mines, UpgradeStars.ThreeStars);
            });
            PlayerInformation p2 = PlayerInformation.playerTwo;
            PlayerInformation.playerOne.GetComponent<Rigidbody>().isKinematic = true;
            p2.GetComponent<Rigidbody>().isKinematic = true;
            // Pressure is refilled before every update, so no press fails for lack of it.
            Action fill = () => p2.Pressure = 100f;
            EngineDriver.BeforeUpdate += fill;
            for (int i = 0; i < 19; i++)
            {
                // Even passes press the bottom slot and odd passes the rear: ten underbody and
                // nine rear blasts make 19.
                ReInputDriver.PressAction(i % 2 == 0 ? "Bottom Slot" : "Rear Slot", 1);
                EngineDriver.RunFrame();
                // After a rear press the loop waits 5.6 s, after a bottom press 0.5 s.
                EngineDriver.RunSeconds(i % 2 == 0 ? 0.5f : 5.6f);
            }
            // At 19 blasts the level's end unlocks the armor set but not SplosionBuggy.
            FinishLevel();
            Assert.True(Unlocked(dir, "MuffledUp"));
            Assert.False(Unlocked(dir, "SplosionBuggy"));
            ReInputDriver.PressAction("Rear Slot", 1);
            EngineDriver.RunFrame();
            // The 20th blast happened in the frame above, so the refill can go before the second
            // finish.
            EngineDriver.BeforeUpdate -= fill;
            FinishLevel();
            Assert.True(Unlocked(dir, "SplosionBuggy"));
            // The second run starts from fresh stats, so the first run's FullPressure doesn't show
            // here.
            Assert.False(Unlocked(dir, "FullPressure") || Unlocked(dir, "TeslasMemorial"));
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TenLovedEnemiesAliveMakeAWallOfLoveAndFiveReachingTheEndMakeFriends()
        {
            string dir = VehicleRun(false, null);
            PlayerInformation p1 = PlayerInformation.playerOne;
            p1.GetComponent<Rigidbody>().isKinematic = true;
            GameObject prefab = Enemies.Vehicle("racingtub", 500f);
            // Eleven enemies, 12 apart, from z = 20 to z = 140.
            GameObject[] enemies = new GameObject[11];
            for (int i = 0; i < enemies.Length; i++)
            {
                enemies[i] = UnityEngine.Object.Instantiate(prefab, new Vector3(8f, 0.5f, 20f + 12f * i), Quaternion.identity);
                // Without gravity they keep their height while the player is placed under each
                // one.
                enemies[i].GetComponent<Rigidbody>().useGravity = false;
                // Kept on the road however far from the players they are.
                enemies[i].GetComponent<AIBase>().RemoveThresholdFront = 1000f;
                enemies[i].GetComponent<AIBase>().RemoveThresholdBack = -1000f;
            }
            PowerUpFor(p1, PowerUp.PowerUpType.LoveRay, 30f);
            EngineDriver.RunSeconds(0.5f);

            // Nine loved; one of them is shot down before the tenth: the recount finds nine.
            for (int i = 0; i < 10; i++)
            {
                if (i == 9)
                {
                    // Killing the first loved enemy leaves nine alive once the tenth is loved.
                    enemies[0].GetComponent<Damageable>().Die(Damageable.DamageType.enemy, false, false);
                }
                p1.transform.position = enemies[i].transform.position + new Vector3(0f, -0.3f, -2f);
                EngineDriver.RunFrames(2);
                Assert.True(enemies[i].GetComponent<AIBase>().mFriendly);
            }
            Assert.False(Unlocked(dir, "WallOfLove"));
            // The eleventh brings the living loved count to ten.
            p1.transform.position = enemies[10].transform.position + new Vector3(0f, -0.3f, -2f);
            EngineDriver.RunFrames(2);
            Assert.True(Unlocked(dir, "WallOfLove"));

            // At the end of the level the enemies left blow up: ten friends made it there.
            GameObject end = new GameObject("KillEnemies");
            // At x = −8, away from the enemies at x = 8, so the trigger stays untouched until the
            // player is moved into it.
            end.transform.position = new Vector3(-8f, 1f, 0f);
            end.AddComponent<BoxCollider>().isTrigger = true;
            end.AddComponent<KillEnemies>();
            EngineDriver.RunSeconds(1f);
            Assert.False(Unlocked(dir, "BFFs"));
            p1.transform.position = end.transform.position;
            EngineDriver.RunSeconds(2f);
            // Each enemy is gone: destroyed, or at zero health.
            Assert.All(enemies, e => Assert.True(e == null || e.GetComponent<Damageable>().Health <= 0f));
            FinishLevel();
            Assert.True(Unlocked(dir, "BFFs"));
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void FinishedRunsSendTheirScoresToTheirBoardsAndTheNewRankComesBack()
        {
            string dir = FreshRun();
            // The run's 1200 falls between these two scores, so it comes back ranked 2 of 3.
            SeedBoard(dir, "lvl3hardsingle", new[] { 2000, 1000 });
            GameManager.Instance.CurrentMode = GameMode.Campaign;
            // This total goes to the campaign board.
            PlayerInformation.TotalScore = 5400;
            Highscore highscore = Highscore.Instance;
            EngineDriver.RunFrames(2);

            highscore.OnLevelFinished(1200, 3, (int)LevelInfo.DifficultySetting.hard, false);
            highscore.OnEndlessFinished(700, true);
            EngineDriver.RunFrames(10);

            // The complete screen asks for the player's row on the level's board.
            HighscoreRetrievalData level = default, campaign = default, endless = default;
            // AroundUser from 0 with a count of one returns only the player's row.
            highscore.GetLevelHighscore(HighscoreRetrievalMode.AroundUser, 3, 2, false, 0, 1, d => level = d);
            highscore.GetCampaignHighscore(HighscoreRetrievalMode.Global, 2, false, 0, 10, d => campaign = d);
            highscore.GetHighscoreEndlessMode(HighscoreRetrievalMode.Global, true, 0, 10, d => endless = d);
            EngineDriver.RunFrames(10);

            Assert.Equal(3, level.TotalNumberOfEntries);
            Assert.Equal(2, level.Entries[0].Rank);
            Assert.Equal("1200", level.Entries[0].Score);
            Assert.Equal("Player", level.Entries[0].Name);
            Assert.Equal("5400", Assert.Single(campaign.Entries).Score);
            Assert.Equal("700", Assert.Single(endless.Entries).Score);

            // A worse run keeps the best score.
            highscore.OnLevelFinished(900, 3, 2, false);
            EngineDriver.RunFrames(10);
            highscore.GetLevelHighscore(HighscoreRetrievalMode.Global, 3, 2, false, 0, 10, d => level = d);
            EngineDriver.RunFrames(5);
            Assert.Equal(new[] { "2000", "1200", "1000" }, level.Entries.Select(e => e.Score));
            Assert.Empty(EngineDriver.Exceptions);
        }

        static void Stick(string axis, float value)
        {
            // A one-frame push and a release make a single step; the 20 frames let the panel
            // settle before the next.
            ReInputDriver.SetActionAxis(axis, value);
            EngineDriver.RunFrame();
            ReInputDriver.SetActionAxis(axis, 0f);
            EngineDriver.RunFrames(20);
        }

        static string[] Column(HighscoreGUI gui, GameObject column)
        {
            // Texts under inactive children are included, but only enabled ones count.
            return column.GetComponentsInChildren<Text>(true).Where(t => t.enabled).Select(t => t.text).ToArray();
        }

        [Fact]
        public void TheHighscorePanelBrowsesBoardsWithTheStickAndClosesBackToTheMenu()
        {
            string dir = FreshRun();
            // 24 others from 10000 down to 7700 in steps of 100, and the player at 8750: 13 scores
            // beat it, so the player ranks 14.
            SeedBoard(dir, "campaignnormalsingle", Enumerable.Range(0, 24).Select(i => 10000 - i * 100).ToArray(), 8750);
            SeedBoard(dir, "endlesssingle", new[] { 300, 200 });
            SeedBoard(dir, "lvl1normalsingle", new[] { 50 });
            new GameObject("Rewired Input Manager", typeof(InputManager), typeof(PressureInputManager));
            LocalizationManager localization = LocalizationManager.Instance;

            // The main menu, as far as the highscores reach it.
            GameObject menuObject = new GameObject("MainMenu");
            // Built inactive so Awake and OnEnable run only after every field below is set.
            menuObject.SetActive(false);
            MainMenuInput menu = menuObject.AddComponent<MainMenuInput>();
            menu.enabled = false;
            menu.mainMenu = menuObject.AddComponent<MainMenu>();
            menu.mainMenu.enabled = false;
            menu.mainMenu.MenuPoints = new RectTransform[1];
            GameObject title = new GameObject("Title", typeof(Text));
            title.transform.SetParent(menuObject.transform);
            menu.TitleText = title.AddComponent<LocalizedText>();
            menu.TitleText.stringIDEnum = StringIdentifier.MainMenu_Title;
            menu.MainMenuPanel = title.AddComponent<CanvasGroup>();
            menuObject.SetActive(true);
            HighscorePanelSpawner spawner = new GameObject("HighscorePanelSpawner", typeof(RectTransform)).AddComponent<HighscorePanelSpawner>();
            spawner.HighscorePrefab = HighscorePrefabs.MakeHighscorePanel().GetComponent<RectTransform>();
            spawner.MainMenuObject = menu;
            EngineDriver.RunFrames(2);

            menu.HighscoresFunction();
            // The main panel is hidden at once, before the highscore panel has spawned.
            Assert.Equal(0f, menu.MainMenuPanel.alpha);
            EngineDriver.RunFrames(20);
            HighscoreGUI gui = menu.highscorePanel.GetComponent<HighscoreGUI>();
            Text[] buttons = gui.highscoreSettingsItems.Select(i => i.buttonText).ToArray();

            // The campaign board around the player (rank 14), on page 2.
            Assert.Equal(Enumerable.Range(9, 10).Select(r => r.ToString()), Column(gui, gui.columnRank));
            // Ranks 9 to 18 put the player's rank 14 in the sixth row.
            Assert.Equal("Player", Column(gui, gui.columnName)[5]);
            Assert.Equal("2", buttons[5].text);

            // The stick starts on the page button: a page down shows the top ranks from 19, then two pages up the first.
            Stick("Move Horizontal Menu", 1f);
            // 25 entries in all, so the last page holds ranks 19 to 25.
            Assert.Equal(new[] { "19", "20", "21", "22", "23", "24", "25" }, Column(gui, gui.columnRank));
            Assert.Equal("3", buttons[5].text);
            Assert.Equal(localization.GetLocalizedString(StringIdentifier.UIHighscore_ViewTop), buttons[1].text);
            Stick("Move Horizontal Menu", -1f);
            Stick("Move Horizontal Menu", -1f);
            Assert.Equal("1", Column(gui, gui.columnRank)[0]);
            Assert.Equal("10000", Column(gui, gui.columnScore)[0]);
            Assert.Equal("1", buttons[5].text);

            // Up past the hidden map button to the difficulty: easy has no scores.
            Stick("Move Vertical Menu", 1f);
            Stick("Move Horizontal Menu", -1f);
            Assert.Equal(localization.GetLocalizedString(StringIdentifier.MainMenu_DifficultyEasy), buttons[3].text);
            // A board without scores shows no rows and the loading error.
            Assert.Empty(Column(gui, gui.columnRank));
            Assert.True(gui.loadingError.activeSelf);
            // Back to normal, the seeded difficulty.
            Stick("Move Horizontal Menu", 1f);

            // Co-op on and off, then the view: friends shows the player alone.
            Stick("Move Vertical Menu", 1f);
            Stick("Move Horizontal Menu", 1f);
            Assert.Equal(localization.GetLocalizedString(StringIdentifier.UIHighscore_Yes), buttons[2].text);
            Stick("Move Horizontal Menu", 1f);
            Stick("Move Vertical Menu", 1f);
            Stick("Move Horizontal Menu", 1f);
            Stick("Move Horizontal Menu", 1f);
            Assert.Equal(localization.GetLocalizedString(StringIdentifier.UIHighscore_ViewFriends), buttons[1].text);
            // None of the seeded others is a friend.
            Assert.Equal(new[] { "Player" }, Column(gui, gui.columnName));

            // Game mode: free play shows the map button and level 1's board after a step right on the map.
            Stick("Move Horizontal Menu", 1f);
            Stick("Move Vertical Menu", 1f);
            Stick("Move Horizontal Menu", 1f);
            Assert.Equal(localization.GetLocalizedString(StringIdentifier.MainMenu_Freeplay), buttons[0].text);
            Assert.True(gui.highscoreSettingsItems[(int)HighscoreButtonItem.BtnMap].item.activeSelf);
            Stick("Move Vertical Menu", 1f);
            Stick("Move Vertical Menu", 1f);
            Stick("Move Horizontal Menu", 1f);
            Assert.EndsWith(" 2", buttons[4].text);
            Assert.Equal(new[] { "50" }, Column(gui, gui.columnScore));

            // Endless mode: down past the page button to the game mode, one more step right.
            Stick("Move Vertical Menu", -1f);
            Stick("Move Vertical Menu", -1f);
            Stick("Move Horizontal Menu", 1f);
            Assert.Equal(localization.GetLocalizedString(StringIdentifier.MainMenu_EndlessMode), buttons[0].text);
            Assert.Equal(new[] { "300", "200" }, Column(gui, gui.columnScore));

            ReInputDriver.PressAction("Cancel");
            EngineDriver.RunFrame();
            // Cancel closes the panel and brings the main menu back, active and at full alpha.
            Assert.False(gui.gameObject.activeSelf);
            Assert.Equal(1f, menu.MainMenuPanel.alpha);
            Assert.True(menu.Active);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void PcAdaptersKeepTheAlltimeKillsInPlayerPrefsAndAnswerHighscoreCalls()
        {
            string dir = SavesFixture.FreshEngine();
            PlatformPC.AchievementAdapter.IncrementAchievementCounter(AchievementTypes.AlltimeKills, 1000);
            PlatformPC.AchievementAdapter.IncrementAchievementCounter(AchievementTypes.Ramalamadingdong, 7);
            PlatformPC.AchievementAdapter.AchievementTriggered(AchievementTypes.AlltimeKills);
            // Written to disk so the reset below can't lose the values.
            PlayerPrefs.Save();

            // Reset plus the same folder stands for a restart: only what PlayerPrefs saved can
            // come back.
            EngineDriver.Reset();
            EngineDriver.SetDataFolder(dir);
            // After the reset, StartCoroutine needs a host component.
            Runner runner = new GameObject("Runner").AddComponent<Runner>();
            AchievementData[] read = null;
            runner.StartCoroutine(PlatformPC.AchievementAdapter.GetAchievements(a => read = a));
            // The read takes about two seconds: nothing at 1.9 s, the result by 2.1 s.
            EngineDriver.RunSeconds(1.9f);
            Assert.Null(read);
            EngineDriver.RunSeconds(0.2f);
            Assert.Equal(24, read.Length);
            Assert.True(read[(int)AchievementTypes.AlltimeKills].Triggered);
            Assert.Equal(1000, read[(int)AchievementTypes.AlltimeKills].Counter);
            // Only the alltime kills are kept; the ram counter's 7 doesn't come back.
            Assert.Equal(0, read[(int)AchievementTypes.Ramalamadingdong].Counter);

            int rank = 0;
            Timing.RunCoroutine(PlatformPC.HighscoreAdapter.SendLevelHighscore(1200, 3, 1, false, r => rank = r));
            // The callback has already run with -1 by the time RunCoroutine returns.
            Assert.Equal(-1, rank);
            HighscoreRetrievalData top = default, around = default;
            Timing.RunCoroutine(PlatformPC.HighscoreAdapter.GetCampaignHighscores(HighscoreRetrievalMode.Global, 1, false, 0, 9, d => top = d));
            // Each request gets 1.1 s to answer.
            EngineDriver.RunSeconds(1.1f);
            Timing.RunCoroutine(PlatformPC.HighscoreAdapter.GetLevelHighscores(HighscoreRetrievalMode.AroundUser, 3, 1, false, 0, 10, d => around = d));
            EngineDriver.RunSeconds(1.1f);
            Assert.Equal(10, top.NumberOfEntriesInBatch);
            Assert.Equal("Testname 0", top.Entries[0].Name);
            // The AroundUser answer starts at rank 202, and its sixth row is the player's.
            Assert.Equal(202, around.Entries[0].Rank);
            Assert.Equal("Me! Number 207", around.Entries[5].Name);
        }
    }
}
