using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class EnemyTests
    {
        // A straight track along +z (x -20..20, z -100..1000: 1100 m), the level info and player one.
        static PlayerInformation World(bool track = true)
        {
            // A fresh engine and data folder; the Steam client as a new process finds it.
            Steamworks.SteamAPI.Shutdown();
            SavesFixture.FreshEngine(typeof(SteamManager));
            PlayerInformation.playerOne = null;
            PlayerInformation.playerTwo = null;
            PlayerInformation.ComboMeter = 1;
            PlayerInformation.LevelScore = 0;
            PlayerInformation.TotalScore = 0;
            RepairEffect.RepairEffectAvailable = false;
            Time.timeScale = 1f;

            // (Or none: the level's track factories lay it.)
            Sectormap map = new GameObject("Sectormap").AddComponent<Sectormap>();
            for (int z = -100; track && z <= 1000; z += 10)
            {
                map.LeftSplineList.Add(new Vector3(-20f, 0f, z));
                map.RightSplineList.Add(new Vector3(20f, 0f, z));
            }
            LevelInfo level = new GameObject("LevelInfo").AddComponent<LevelInfo>();
            level.UseProgressBar = false;
            // No ground holds the vehicles up here (no collision response), so the death plane lies deep.
            new GameObject("ResetKey").AddComponent<ResetKey>().DeathPlaneYCoordinate = -100000f;
            ProfileDataManager.Instance.StartFreeplayMode();
            GameManager.Instance.CurrentMode = GameMode.Freeplay;
            return Player(PlayerInformation.PlayerNumber.one, new Vector3(0f, 0f, 0f));
        }

        // A player vehicle as far as enemies see it: body, health, pressure and its place on the
        // sector map. The test moves it; Move updates the map coordinates as its fixed step would.
        static PlayerInformation Player(PlayerInformation.PlayerNumber number, Vector3 position)
        {
            GameObject go = new GameObject("Player" + number);
            go.SetActive(false);
            go.tag = "player";
            go.layer = LayerMask.NameToLayer("Vehicle");
            go.transform.position = position;
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<BoxCollider>().size = new Vector3(2f, 1.2f, 3.5f);
            go.AddComponent<Damageable>();
            VehicleControler vc = go.AddComponent<VehicleControler>();
            vc.TorqueToSpeed = AnimationCurve.Linear(0f, 1500f, 150f, 0f);
            vc.BoostTorqueToSpeed = AnimationCurve.Linear(0f, 2500f, 200f, 0f);
            vc.BoostInitForce = go.AddComponent<ForceControl>();
            vc.BoostEndForce = go.AddComponent<ForceControl>();
            vc.Wheel_FL = Wheel(go, new Vector3(-0.9f, 0.5f, 1.3f));
            vc.Wheel_FR = Wheel(go, new Vector3(0.9f, 0.5f, 1.3f));
            vc.Wheel_BL = Wheel(go, new Vector3(-0.9f, 0.5f, -1.3f));
            vc.Wheel_BR = Wheel(go, new Vector3(0.9f, 0.5f, -1.3f));
            // Its input and turret are what Init numbers; they stay idle here.
            go.AddComponent<PlayerInputAbsWithReverse>().enabled = false;
            GameObject mount = new GameObject("GunMount");
            mount.transform.SetParent(go.transform, false);
            mount.AddComponent<PlayerTurret>().enabled = false;
            PlayerInformation info = go.AddComponent<PlayerInformation>();
            info.playerNumber = number;
            info.enabled = false;
            // Its two driver figures (player two drives Tiki).
            info.DriverMorgan = new GameObject("DriverMorgan");
            info.DriverMorgan.transform.SetParent(go.transform, false);
            info.DriverTiki = new GameObject("DriverTiki");
            info.DriverTiki.transform.SetParent(go.transform, false);
            info.ColoredBuggyParts = new PlayerInformation.ColoredBuggyPart[0];
            go.SetActive(true);
            info.Init(number);
            return info;
        }

        static WheelCollider Wheel(GameObject go, Vector3 localPosition)
        {
            GameObject wheel = new GameObject("Wheel");
            wheel.transform.SetParent(go.transform, false);
            wheel.transform.localPosition = localPosition;
            WheelCollider collider = wheel.AddComponent<WheelCollider>();
            collider.radius = 0.5f;
            return collider;
        }

        static void Move(PlayerInformation player, Vector3 position)
        {
            player.transform.position = position;
            player.UpdateAverageSectorCoords();
        }

        static GameObject[] Active(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name && g.activeInHierarchy).ToArray();
        }

        [Fact]
        public void AnNPCSpawnPlacesItsPooledEnemyOffScreenWithItsKeysGoldAndDifficultyWhenThePlayersPassIt()
        {
            PlayerInformation player = World();
            GameObject hornet = Enemies.Vehicle();
            GameObject behaviour = Enemies.Behaviour("hornet_default", 0.4f, 0.2f, 1f);
            NPCSpawn spawn = UnityEngine.Object.Instantiate(Enemies.SpawnPoint(hornet, behaviour), new Vector3(5f, 0f, 100f), Quaternion.identity).GetComponent<NPCSpawn>();
            spawn.GoldFactor = 2f;
            spawn.EndlessDifficultyFactor = 0.5f;
            GameObject spawned = null;
            spawn.PublicOnSpawnEvent += who => spawned = who;
            EngineDriver.RunFrames(2);
            Assert.Null(spawned);

            Move(player, new Vector3(0f, 0f, 110f));
            EngineDriver.RunFrame();
            Assert.Empty(EngineDriver.Exceptions);
            Assert.NotNull(spawned);
            // 1.2 screens (60 m) ahead of the spawn point, in its lane, facing down the track.
            Assert.Equal(160f, spawned.transform.position.z, 1);
            Assert.Equal(5f, spawned.transform.position.x, 1);
            Assert.Equal(1f, spawned.transform.forward.z, 3);
            Assert.Equal(2f, spawned.GetComponent<AIBase>().GoldFactor);
            Assert.Equal(0.5f, spawned.GetComponent<Damageable>().EndlessDifficultyFactor);
            AIMovementKeys keys = spawned.GetComponent<AIMovementKeys>();
            Assert.Equal(0.4f, keys.FrontBackOverTime.Evaluate(5f), 3);
            Assert.Equal(0.2f, keys.LeftRightOverTime.Evaluate(5f), 3);
            Assert.Equal(1f, keys.ShootingOverTime.Evaluate(5f), 3);
            Assert.False(spawn.GetComponent<Collider>().enabled);

            // It fires once; the next spawn point behind takes the recycled vehicle from the pool.
            spawned.Recycle();
            NPCSpawn behind = UnityEngine.Object.Instantiate(Enemies.SpawnPoint(hornet, behaviour), new Vector3(-5f, 0f, 150f), Quaternion.identity).GetComponent<NPCSpawn>();
            behind.FrontBack = NPCSpawn.FrontBackEnum.behind;
            GameObject second = null;
            behind.PublicOnSpawnEvent += who => second = who;
            EngineDriver.RunFrame();
            Move(player, new Vector3(0f, 0f, 160f));
            EngineDriver.RunFrame();
            Assert.Same(spawned, second);
            Assert.True(second.activeSelf);
            // Half a screen behind the spawn point.
            Assert.Equal(125f, second.transform.position.z, 1);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<AIBase>());
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void AConvoySpawnThatSwitchesItselfOffStillSendsTheWholeConvoy()
        {
            PlayerInformation player = World();
            GameObject behaviour = Enemies.Behaviour("convoy", 0.4f, 0.2f, 0f);
            NPCSpawn spawn = UnityEngine.Object.Instantiate(Enemies.SpawnPoint(Enemies.Vehicle(), behaviour), new Vector3(5f, 0f, 100f), Quaternion.identity).GetComponent<NPCSpawn>();
            spawn.SpawningScript = "spawn_convoy";
            spawn.EnemyCount = 3;
            spawn.DisableColliderOnly = false;
            int spawned = 0;
            spawn.PublicOnSpawnEvent += who => spawned++;
            EngineDriver.RunFrames(2);
            Move(player, new Vector3(0f, 0f, 110f));
            EngineDriver.RunSeconds(1f);

            Assert.Equal(3, spawned);
            Assert.False(spawn.gameObject.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheDistributionSystemPlacesALevelsSpawnsFromItsSeedAndRampsTheirDifficulty()
        {
            PlayerInformation player = World();
            // Endless mode's track factory, its first chunk already laid.
            GameObject factory = new GameObject("TrackFactory");
            factory.SetActive(false);
            factory.AddComponent<TrackFactory>().GenerateChunkOnAwake = false;
            factory.SetActive(true);
            GameObject spawnPrefab = Enemies.SpawnPoint(Enemies.Vehicle(), Enemies.Behaviour("hornet_default", 0.3f, 0.5f, 0f));
            Func<int, int, Vector3[]> place = (seed, level) =>
            {
                GameObject go = new GameObject("EnemyDistributionSystem");
                go.SetActive(false);
                EnemyDistributionSystem eds = go.AddComponent<EnemyDistributionSystem>();
                eds.RandomSeed = seed;
                eds.TESTLevel = level;
                eds.SpawnNormalEveryXMeters = 100f;
                eds.SpawnLargeEveryXMeters = 1000f;
                eds.SpawnableNormalEnemies = new[] { new SpawnableEnemy { SpawnPrefab = spawnPrefab.GetComponent<NPCSpawn>(), RelativeSpawnProbability = 1f, MinLevel = 0, MaxLevel = 99 } };
                eds.SpawnableLargeEnemies = new SpawnableEnemy[0];
                eds.HealthEnemySpwanPercentages = new float[0];
                go.SetActive(true);
                EngineDriver.RunFrames(2);
                NPCSpawn[] spawns = UnityEngine.Object.FindObjectsOfType<NPCSpawn>().OrderBy(s => s.transform.position.z).ToArray();
                Assert.All(spawns, s => Assert.Equal(level >= 60 ? 0.25f : 1f, s.EndlessDifficultyFactor, 3));
                Vector3[] positions = spawns.Select(s => s.transform.position).ToArray();
                eds.DestroyAllSpawnPoints();
                UnityEngine.Object.Destroy(go);
                EngineDriver.RunFrame();
                return positions;
            };

            Vector3[] first = place(7, 10);
            // One every 100 m from 100 m in, short of 400 m before the end: z 0, 100 ... 500.
            Assert.Equal(6, first.Length);
            Assert.Equal(0f, first[0].z, 1);
            Assert.All(first, p => Assert.InRange(p.x, -20f * 0.8f, 20f * 0.8f));
            Assert.Equal(first, place(7, 10));
            Assert.NotEqual(first.Select(p => p.x), place(8, 10).Select(p => p.x));
            place(7, 60);
            Assert.Empty(EngineDriver.Exceptions);

            // Each health threshold the players pass makes the repair effect available once, the last too.
            EnemyDistributionSystem health = new GameObject("EnemyDistributionSystem").AddComponent<EnemyDistributionSystem>();
            health.TESTLevel = -1;
            health.HealthEnemySpwanPercentages = new[] { 0.2f, 0.4f };
            foreach (float z in new[] { 150f, 350f, 600f })
            {
                RepairEffect.RepairEffectAvailable = false;
                Move(player, new Vector3(0f, 0f, z));
                EngineDriver.RunFrames(2);
                Assert.Equal(z < 600f, RepairEffect.RepairEffectAvailable);
            }
            Assert.Empty(EngineDriver.Exceptions);
        }

        // An enemy on the track; the engine stand-in has no ground response, so nothing lets it sink.
        static GameObject Place(GameObject prefab, Vector3 position)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
            go.GetComponent<Rigidbody>().useGravity = false;
            return go;
        }

        [Fact]
        public void AnEnemyDrivesToItsKeysPlaceShootsCatchesUpChangesLaneInAZoneAndIsRemovedFarOffScreen()
        {
            PlayerInformation player = World();
            Move(player, new Vector3(0f, 0f, 100f));
            GameObject prefab = Enemies.Vehicle();
            // Keys: hold 0.3 screens ahead, in lane 0.8 (right), and shoot.
            SetKeys(prefab, 0.3f, 0.8f, 1f);

            // Ahead of its place, in the left lane, faster than its top speed: it brakes and steers right.
            GameObject enemy = Place(prefab, new Vector3(-12f, 0f, 150f));
            AIBase ai = enemy.GetComponent<AIBase>();
            VehicleControler vc = enemy.GetComponent<VehicleControler>();
            enemy.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 45f);
            EngineDriver.RunFrames(3);
            Assert.Equal(1f, ai.CurrentRelativeFrontBack, 1);
            Assert.Equal(0.3f, ai.TargetFrontBack, 3);
            Assert.Equal(0.8f, ai.TargetLeftRight, 3);
            Assert.False(vc.Accelerating);
            Assert.True(vc.CurrentTorque < 0f);
            Assert.True(vc.Steering > 0f);
            // Its gun fires as the shooting key says.
            Assert.True(vc.Gun.ShootingState());
            enemy.GetComponent<Rigidbody>().velocity = Vector3.zero;
            EngineDriver.RunSeconds(1f);
            Assert.NotEmpty(Active("EnemyGunShell(Clone)"));

            // Behind its place it speeds up, but not past its top speed (150).
            enemy.transform.position = new Vector3(12f, enemy.transform.position.y, 60f);
            enemy.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 30f);
            EngineDriver.RunFrames(2);
            Assert.True(vc.Accelerating);
            enemy.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 45f);
            EngineDriver.RunFrames(2);
            Assert.False(vc.Accelerating);

            // Spawned behind the backmost player it catches up: extra torque, no top speed of 150, no shooting.
            GameObject late = Place(prefab, new Vector3(0f, 0f, 70f));
            VehicleControler lateVc = late.GetComponent<VehicleControler>();
            late.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 45f);
            EngineDriver.RunFrames(2);
            Assert.Equal(12000f, lateVc.IncreasedTorque);
            Assert.True(lateVc.Accelerating);
            Assert.False(lateVc.Gun.ShootingState());
            // Level with the player it ramps the catch-up down within a second and shoots again.
            late.transform.position = new Vector3(0f, late.transform.position.y, 105f);
            late.GetComponent<Rigidbody>().velocity = Vector3.zero;
            EngineDriver.RunSeconds(1.2f);
            Assert.True(lateVc.IncreasedTorque <= 0f);
            Assert.True(lateVc.Gun.ShootingState());

            // A lane-change zone sends it to the lane between its two parameters.
            GameObject zone = Enemies.OverrideZone(AIOverride.OverrideType.LeftRight, 0.15f, 0.15f);
            zone.transform.position = late.transform.position;
            EngineDriver.RunFrames(3);
            Assert.Equal(0.15f, late.GetComponent<AIBase>().TargetLeftRight, 3);
            Assert.Equal(0.8f, ai.TargetLeftRight, 3);

            // More than 1.5 screens behind the players it is removed.
            Move(player, new Vector3(0f, 0f, 300f));
            EngineDriver.RunFrames(2);
            Assert.True(enemy == null);
            Assert.True(late == null);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void AnEnemyTouchedByTheLovePowerUpTurnsFriendlyAimsAtOtherEnemiesAndBack()
        {
            PlayerInformation player = World();
            Move(player, new Vector3(0f, 0f, 100f));
            GameObject prefab = Enemies.Vehicle();
            SetKeys(prefab, 0.2f, 0.5f, 0f);
            // One enemy beside the player, another ahead on the left.
            GameObject loved = Place(prefab, new Vector3(10f, 0f, 100f));
            GameObject other = Place(prefab, new Vector3(-15f, 0f, 125f));
            Transform turret = loved.transform.Find("Turret");
            EngineDriver.RunSeconds(1f);
            // Hostile, its turret turns to the player on its left.
            Assert.True(turret.forward.x < -0.9f);

            PowerUp love = player.gameObject.AddComponent<PowerUp>();
            love.Params = new PowerUp.PowerUpParameters { PUType = PowerUp.PowerUpType.LoveRay, Lifetime = 10f };
            EngineDriver.RunFrame();
            // The player drives into it.
            Move(player, new Vector3(9f, 0f, 100f));
            EngineDriver.RunFrames(2);
            Assert.Empty(EngineDriver.Exceptions);

            AIBase ai = loved.GetComponent<AIBase>();
            Assert.True(ai.mFriendly);
            Assert.True(loved.CompareTag("player"));
            Assert.True(other.CompareTag("enemy"));
            // The love touch counts as player one's kill, and the friendly keys hold it behind the players.
            Assert.Equal(1, LevelInfo.Instance.KillCountP1);
            Assert.Equal(-0.3f, loved.GetComponent<AIMovementKeys>().FrontBackOverTime.Evaluate(1f), 3);
            VehicleGun gun = (VehicleGun)loved.GetComponent<VehicleControler>().Gun;
            Assert.Equal(Damageable.DamageType.playerOne, gun.GunOwner);
            EngineDriver.RunSeconds(1f);
            Vector3 toOther = (other.transform.position - turret.position).normalized;
            Assert.True(Vector3.Dot(turret.forward, new Vector3(toOther.x, 0f, toOther.z).normalized) > 0.95f);

            // Turned hostile again, it aims at the player once more.
            PowerUp.ToggleFriendly(loved.transform, false);
            Assert.False(ai.mFriendly);
            Assert.True(loved.CompareTag("enemy"));
            Move(player, new Vector3(-10f, 0f, 100f));
            EngineDriver.RunSeconds(1f);
            Assert.True(turret.forward.x < -0.9f);
            Assert.Empty(EngineDriver.Exceptions);
        }

        // The track's ground (Track layer) under the stretch the tests use.
        static void Ground()
        {
            GameObject ground = new GameObject("Ground");
            ground.layer = LayerMask.NameToLayer("Track");
            BoxCollider box = ground.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, -0.5f, 300f);
            box.size = new Vector3(40f, 1f, 800f);
        }

        [Fact]
        public void ATurretAimsAtTheNearestPlayerWithinItsLimitsAndFiresAndTheTeslaGunChargesAndArcs()
        {
            PlayerInformation player = World();
            Move(player, new Vector3(0f, 0f, 60f));
            PlayerInformation two = Player(PlayerInformation.PlayerNumber.two, new Vector3(-10f, 0f, 125f));
            two.UpdateAverageSectorCoords();
            // A post facing down the track towards the players, free to turn 60 degrees either way.
            GameObject post = UnityEngine.Object.Instantiate(Enemies.GunTurret(60f), new Vector3(0f, 0f, 150f), Quaternion.Euler(0f, 180f, 0f));
            Transform turret = post.transform.Find("Turret");
            VehicleGun gun = turret.GetComponentInChildren<VehicleGun>();
            EngineDriver.RunSeconds(0.5f);
            // It turns to player two, the nearer one, and fires at it (within 50 m).
            Vector3 toTwo = two.transform.position - turret.position;
            Assert.True(Vector3.Dot(turret.forward, new Vector3(toTwo.x, 0f, toTwo.z).normalized) > 0.99f);
            Assert.True(gun.ShootingState());
            Assert.NotEmpty(Active("TurretGunShell(Clone)"));

            // Player one off to its side and out of range, player two gone far back: it stops at
            // its limit, 60 degrees off its forward, and stops firing five seconds after it began.
            Move(two, new Vector3(-10f, 0f, -100f));
            Move(player, new Vector3(60f, 0f, 150f));
            EngineDriver.RunSeconds(5f);
            Assert.Equal(0.866f, turret.forward.x, 2);
            Assert.Equal(-0.5f, turret.forward.z, 2);
            Assert.False(gun.ShootingState());
            Assert.Empty(EngineDriver.Exceptions);

            // The tesla gun, its target 20 m ahead, pinned to the ground below.
            Ground();
            GameObject teslaGo = UnityEngine.Object.Instantiate(Enemies.TeslaGun(), new Vector3(0f, 3f, 100f), Quaternion.identity);
            EnemyTeslaGun tesla = teslaGo.GetComponent<EnemyTeslaGun>();
            EngineDriver.RunFrame();
            Assert.Equal(0f, tesla.Target.position.y, 3);
            // Charging takes its time: the charge particles and sound rise to full and stop.
            tesla.Charge(0.5f);
            EngineDriver.RunFrame();
            Assert.True(tesla.Charging);
            Assert.True(tesla.ChargeMuzzle.emission.enabled);
            Assert.True(tesla.ChargeSound.isPlaying);
            EngineDriver.RunSeconds(0.6f);
            Assert.False(tesla.Charging);
            Assert.False(tesla.ChargeMuzzle.emission.enabled);
            Assert.Equal(1.6f, tesla.ChargeSound.pitch, 3);

            // Fired, the arc runs from its origin up over (5 m at the middle) and down to the target,
            // and impacts strike the target every 0.1 s until it stops.
            tesla.Shoot(true);
            EngineDriver.RunSeconds(0.5f);
            Assert.True(tesla.LightningArc.gameObject.activeSelf);
            Assert.Equal(tesla.ArcOrigin.position, tesla.LightningArc.GetPosition(0));
            Assert.Equal(tesla.Target.position, tesla.LightningArc.GetPosition(9));
            float straight = Mathf.Lerp(tesla.ArcOrigin.position.y, 0f, 0.444f);
            Assert.InRange(tesla.ArcNodes[3].position.y, straight + 4.9f - 0.75f, straight + 4.9f + 0.75f);
            GameObject[] impacts = Active("TeslaImpact(Clone)");
            Assert.InRange(impacts.Length, 4, 6);
            Assert.All(impacts, i => Assert.Equal(120f, i.transform.position.z, 3));
            tesla.Shoot(false);
            EngineDriver.RunSeconds(0.5f);
            Assert.False(tesla.LightningArc.gameObject.activeSelf);
            Assert.Equal(impacts.Length, Active("TeslaImpact(Clone)").Length);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheBlimpDropsMinesTheDrillerRamsAndTheDynamiteBlowsUpOnContact()
        {
            PlayerInformation player = World();
            Move(player, new Vector3(0f, 0f, 100f));
            // The blimp makes for its place half a screen ahead, in lane 0.3, and drops a mine each
            // time its shooting curve rises (1 s and 3 s in), opening its rosette first.
            GameObject blimp = UnityEngine.Object.Instantiate(Enemies.Blimp(), new Vector3(0f, 12f, 90f), Quaternion.identity);
            EngineDriver.RunSeconds(1.2f);
            Assert.True(blimp.transform.Find("Rosetta").GetComponent<Animator>().GetBool("open"));
            GameObject[] mines = Active("Mine(Clone)");
            Assert.Single(mines);
            Assert.True(mines[0].GetComponent<Rigidbody>().velocity.z > 0f);
            EngineDriver.RunSeconds(2f);
            Assert.Equal(2, Active("Mine(Clone)").Length);
            Assert.True(blimp.transform.position.z > 100f);
            Assert.True(blimp.transform.position.x < 0f);
            Assert.Equal(12f, blimp.transform.position.y, 1);
            // At the end of its stretch it rises away and is gone ten seconds later.
            Enemies.BlimpEnd().transform.position = blimp.transform.position;
            EngineDriver.RunSeconds(2f);
            Assert.True(blimp.transform.position.y > 12.5f);
            EngineDriver.RunSeconds(8.5f);
            Assert.True(blimp == null);

            // The driller behind the player aims at it, boosts and drills after its delay; its drill
            // hurts the player it touches, then it cools down.
            Damageable health = player.GetComponent<Damageable>();
            GameObject driller = Place(Enemies.Driller(), new Vector3(-10f, 0f, 85f));
            AIMovementKeys keys = driller.GetComponent<AIMovementKeys>();
            DrillerDamageArea drill = driller.GetComponentInChildren<DrillerDamageArea>();
            EngineDriver.RunFrames(2);
            Assert.True(keys.AimAtPlayer);
            Assert.Same(player, keys.TargetPlayer);
            Assert.False(drill.DrillActive);
            EngineDriver.RunSeconds(0.6f);
            Assert.True(drill.DrillActive);
            Assert.True(driller.GetComponent<VehicleControler>().IsBoosting);
            Move(player, drill.transform.position);
            EngineDriver.RunFrames(2);
            Assert.Equal(75f, health.Health, 3);
            Assert.True(drill.DamageParticles[0].isPlaying);
            EngineDriver.RunSeconds(1f);
            Assert.False(drill.DrillActive);
            Assert.False(keys.AimAtPlayer);
            Assert.False(driller.GetComponent<VehicleControler>().IsBoosting);
            UnityEngine.Object.Destroy(driller);

            // The dynamite enemy does nothing on contact until armed; armed, it blows up on touching
            // the player.
            Move(player, new Vector3(0f, 0f, 100f));
            GameObject dynamite = Place(Enemies.Dynamite(), new Vector3(0f, 0f, 100f));
            Damageable dynamiteHealth = dynamite.GetComponent<Damageable>();
            EngineDriver.RunFrames(3);
            Assert.False(dynamiteHealth.isDead());
            Move(player, new Vector3(0f, 0f, 80f));
            EngineDriver.RunSeconds(1.1f);
            Assert.True(dynamite.transform.Find("Chassis").GetComponent<Animator>().GetBool("init"));
            Assert.Equal(1f, dynamiteHealth.Health);
            Move(player, dynamite.transform.position);
            EngineDriver.RunFrames(3);
            Assert.True(dynamiteHealth.isDead());
            Assert.Single(Active("DynamiteExplosion(Clone)"));
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheGoldTruckDropsCoinsWhenHitAndTheSuckerDrainsPressure()
        {
            PlayerInformation player = World();
            Move(player, new Vector3(0f, 0f, 100f));
            // A coin for every 10 damage, the chain falls below half health; destroyed, it drops the
            // coins left (ten in all) and six more.
            GameObject truck = Place(Enemies.GoldTruck(), new Vector3(10f, 0f, 120f));
            Damageable truckHealth = truck.GetComponent<Damageable>();
            EngineDriver.RunFrame();
            truckHealth.Damage(10f, Damageable.DamageType.playerOne);
            Assert.Single(Active("Pickup(Clone)"));
            truckHealth.Damage(10f, Damageable.DamageType.playerOne);
            Assert.True(truck.transform.Find("ChainA").gameObject.activeSelf);
            truckHealth.Damage(40f, Damageable.DamageType.playerOne);
            Assert.Equal(6, Active("Pickup(Clone)").Length);
            Assert.False(truck.transform.Find("ChainA").gameObject.activeSelf);
            truckHealth.Damage(40f, Damageable.DamageType.playerOne);
            Assert.True(truckHealth.isDead());
            Assert.Equal(16, Active("Pickup(Clone)").Length);
            Assert.Empty(EngineDriver.Exceptions);
            UnityEngine.Object.Destroy(truck);
            foreach (GameObject coin in Active("Pickup(Clone)"))
            {
                coin.Recycle();
            }

            // The sucker drains 5 pressure a second from the player within 22 m, a pill flying
            // from the player to it each time; out of range it drains nothing.
            GameObject sucker = Place(Enemies.Sucker(), new Vector3(5f, 0f, 110f));
            EngineDriver.RunSeconds(1.1f);
            Assert.Equal(95f, player.Pressure, 3);
            Assert.Single(Active("SuckedPressure(Clone)"));
            EngineDriver.RunSeconds(2f);
            Assert.Equal(85f, player.Pressure, 3);
            Move(player, new Vector3(0f, 0f, 70f));
            EngineDriver.RunSeconds(2f);
            Assert.Equal(85f, player.Pressure, 3);
            // Destroyed, it gives back what it drained as pressure pickups.
            sucker.GetComponent<Damageable>().Damage(40f, Damageable.DamageType.playerOne);
            EngineDriver.RunFrame();
            GameObject[] pills = Active("Pickup(Clone)");
            Assert.Equal(3, pills.Length);
            Assert.All(pills, p => Assert.Equal(5f, p.GetComponent<Collectable>().PressureValue, 3));
            Assert.Empty(EngineDriver.Exceptions);
        }

        // What a boss level adds to the world: the HUD's boss bar, console and combo meter, the start
        // checkpoint, the in-game camera and the scene list.
        static GameObject BossLevel(int levelIndex)
        {
            // The Steam client the scores go to, as the boot scene starts it.
            new GameObject("SteamManager").AddComponent<SteamManager>().InitializeSteam();
            Assert.NotNull(Highscore.Instance);
            EngineDriver.RegisterScenes(Scenes.All);
            LevelInfo.Instance.WorldMapLevelIndex = levelIndex;
            LevelInfo.Instance.LevelCompletedBonusScore = 1000;
            LevelInfo.Instance.BestTimeNoBoost = 100;
            Enemies.BossBar();
            GameObject console = new GameObject("GameConsole");
            console.SetActive(false);
            GameConsole.instance = console.AddComponent<GameConsole>();
            GameObject fade = new GameObject("FadeToBlack");
            fade.SetActive(false);
            GameConsole.instance.FadeToBlackImage = fade.AddComponent<UnityEngine.UI.Image>();
            GameConsole.instance.ScoreGUI = new GameObject("ScoreGUI");
            // The combo meter a finished level resets.
            GameObject combo = new GameObject("ComboMeter", typeof(RectTransform));
            combo.SetActive(false);
            combo.AddComponent<AudioSource>();
            Riverbed1Scene.Fill(combo.AddComponent<ComboMeterGUI>());
            combo.SetActive(true);
            Checkpoint start = new GameObject("StartCheckpoint").AddComponent<Checkpoint>();
            start.IsStart = true;
            Checkpoint.StartCheckpoint = start;
            GameObject cam = new GameObject("Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            return cam;
        }

        [Fact]
        public void TheMantisLosesItsTrailersFortressAndHeadInTurnOnTheBossBarAndItsDefeatFinishesTheLevel()
        {
            PlayerInformation player = World();
            BossLevel(10);
            Move(player, new Vector3(0f, 0f, 100f));
            MantisMain mantis = Enemies.Mantis(new Vector3(0f, 0f, 160f));
            EngineDriver.RunFrames(2);
            BossBarGUI bar = BossBarGUI.instance;
            Assert.True(bar.HudElement.activeSelf);
            Assert.Equal(1f, bar.HealthBar.fillAmount);
            Func<int, MantisTrailer> trailer = i => mantis.transform.Find("Trailer" + i).GetComponent<MantisTrailer>();
            Func<int, string, Damageable> chain = (i, side) => trailer(i).transform.Find(side).GetComponent<Damageable>();

            // The first trailer's chains hold until a player drives up to its ramp.
            chain(0, "ChainL").Damage(30f, Damageable.DamageType.playerOne);
            Assert.False(chain(0, "ChainL").isDead());
            Move(player, trailer(0).transform.Find("MakeVulnerable").position);
            EngineDriver.RunFrames(2);
            for (int i = 0; i < 3; i++)
            {
                // Both chains broken, the ramp opens, the turrets blow up and a ninth of the bar goes.
                GameObject[] tubes = trailer(i).Tubes;
                Assert.False(chain(i, "ChainL").isInvincible());
                chain(i, "ChainL").Damage(30f, Damageable.DamageType.playerOne);
                chain(i, "ChainR").Damage(30f, Damageable.DamageType.playerOne);
                Assert.Equal(1f - (i + 1) / 9f, bar.HealthBar.fillAmount, 3);
                Assert.True(trailer(i).RampAnimator.GetBool("open"));
                Assert.False(trailer(i).BlockCollider.activeSelf);
                Assert.Equal(i + 1, Active("TurretExplosion(Clone)").Length);
                // The tubes roll out towards the players and fall apart; the next trailer's chains unlock.
                EngineDriver.RunSeconds(1.8f);
                Assert.All(tubes, t => Assert.Null(t.transform.parent));
                float z = tubes[2].transform.position.z;
                EngineDriver.RunFrames(5);
                Assert.True(tubes[2].transform.position.z < z);
                EngineDriver.RunSeconds(1.2f);
                Assert.All(tubes, t => Assert.True(t == null || t.GetComponent<Damageable>().isDead()));
                if (i < 2)
                {
                    Assert.False(chain(i + 1, "ChainR").isInvincible());
                }
                // The ramp's animation lets it go; it slides off behind.
                trailer(i).RampAnimator.GetComponent<MantisRamp>().ReleaseRamp();
                trailer(i).DropTrailerAnimationFinished();
                Assert.True(trailer(i).PhysicalTrailer.activeSelf);
            }
            Assert.Equal(3, Active("DetachedRamp(Clone)").Length);
            Assert.Equal(9, Active("TubeExplosion(Clone)").Length);

            // The fortress's modules can be hit only while their doors are open to refill.
            MantisFortressMain fortress = mantis.Fortress;
            fortress.StartFortressPatterns();
            EngineDriver.RunSeconds(1f);
            Assert.True(fortress.Modules[0].Shooting);
            Assert.True(fortress.Modules[0].GetComponent<Damageable>().isInvincible());
            EngineDriver.RunSeconds(1.9f);
            Assert.True(fortress.Modules[0].LavaFlow.activeSelf);
            Assert.False(fortress.Modules[0].GetComponent<Damageable>().isInvincible());
            foreach (MantisFortressModule module in fortress.Modules)
            {
                module.GetComponent<Damageable>().Damage(20f, Damageable.DamageType.playerOne);
                Assert.True(module.Dead);
            }
            // Five modules take a third of the bar; the grenadiers have opened up and the fortress
            // tumbles and blows up.
            Assert.Equal(1f / 3f, bar.HealthBar.fillAmount, 3);
            Assert.True(fortress.Grenadiers[0].ShootingState());
            Assert.True(fortress.MantisTumble.GetBool("tumble"));
            EngineDriver.RunSeconds(1f);
            Assert.True(fortress == null);

            // The head: ready, it idles with its wheels shut, then bombs the far player.
            MantisHead head = mantis.GetComponentInChildren<MantisHead>();
            MantisHeadAnimKeyForwarder keys = head.HeadAnimator.GetComponent<MantisHeadAnimKeyForwarder>();
            head.GetReady();
            keys.ReadyFinished();
            Assert.True(head.LeftWheel.isInvincible());
            EngineDriver.RunSeconds(1.1f);
            Assert.True(head.HeadAnimator.GetBool("open"));
            keys.OpenFinished();
            EngineDriver.RunFrame();
            Assert.True(head.Cannon.ShootingState());
            EngineDriver.RunSeconds(1.1f);
            Assert.False(head.Cannon.ShootingState());
            Assert.True(head.HeadAnimator.GetBool("close"));
            // A player close by is threatened; while it threatens, its wheels can be hit.
            // (The boss drives on; the player keeps up 15 m behind the head.)
            keys.CloseFinished();
            for (int f = 0; f < 70; f++)
            {
                Move(player, head.transform.position - new Vector3(0f, 0f, 15f));
                EngineDriver.RunFrame();
            }
            Assert.True(head.HeadAnimator.GetBool("threat"));
            keys.ThreatFinished();
            Assert.False(head.LeftWheel.isInvincible());
            head.LeftWheel.Damage(60f, Damageable.DamageType.playerOne);
            Assert.Equal(1f / 6f, bar.HealthBar.fillAmount, 3);
            head.RightWheel.Damage(60f, Damageable.DamageType.playerOne);
            Assert.Equal(0f, bar.HealthBar.fillAmount, 3);
            Assert.True(head.HeadAnimator.GetBool("die"));
            Assert.True(player.GetComponent<Damageable>().isInvincible());

            // Its explosions done, it is defeated: the bar goes, and the level finishes with the bonus,
            // is saved and shows its complete screen.
            EngineDriver.RunSeconds(1.5f);
            Assert.True(BossBarGUI.instance.GetComponent<Animator>().GetBool("disable"));
            Assert.False(mantis.FinalCollider.activeSelf);
            int score = PlayerInformation.LevelScore;
            EngineDriver.RunSeconds(1.6f);
            Assert.True(LevelInfo.Instance.LevelFinished);
            Assert.True(PlayerInformation.LevelScore >= score + 1000);
            EngineDriver.RunSeconds(3f);
            Assert.True((int)ProgressData.GetLevelRank(10) > 1);
            EngineDriver.RunSeconds(2.5f);
            Assert.True(mantis.CompleteTitle.GetBool("showTitle"));
            Assert.True(mantis.CompleteScreen.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void CollectingAllCoinsAfterABossCountsEveryCoinLeftOnTheTrack()
        {
            PlayerInformation player = World();
            GameObject coin = Weapons.Pickup(1f, 0f, 0f);
            for (int i = 0; i < 4; i++)
            {
                ObjectPool.Spawn(coin, null, new Vector3(0f, 0f, 500f + 10f * i), Quaternion.identity);
            }
            EngineDriver.RunFrame();
            float gold = player.Gold;

            Collectable.CollectAllCoins();

            Assert.Equal(4f, LevelInfo.Instance.GoldCollectedCount);
            Assert.Equal(gold + 4f, player.Gold);
            Assert.Empty(Active("Pickup(Clone)"));
            Assert.Empty(EngineDriver.Exceptions);
        }

        // The level's shredder, parked far behind (the Metalcount backs it off when it dies).
        static Shredder ParkedShredder()
        {
            GameObject go = new GameObject("Shredder");
            go.SetActive(false);
            Shredder shredder = go.AddComponent<Shredder>();
            shredder.SpeedModifier = AnimationCurve.Linear(-1f, 0f, 1f, 0f);
            shredder.FollowSectormapHeight = false;
            go.transform.position = new Vector3(0f, 0f, -50f);
            go.SetActive(true);
            return shredder;
        }

        [Fact]
        public void TheWellnesstrainsMetalcountIsStunnedByBarrelsLosesItsBeltToBombsStompsAndItsDefeatFinishesTheLevel()
        {
            PlayerInformation player = World();
            BossLevel(21);
            Move(player, new Vector3(0f, 0f, 100f));
            // The train starts: the surroundings scroll past, the block collider rises; the segments
            // leapfrog.
            WellnesstrainScrollingEnv env = Enemies.ScrollingEnv();
            env.StartTrain();
            EngineDriver.RunSeconds(1f);
            Assert.True(env.TrainBlockCollider.activeSelf);
            Assert.InRange(env.transform.position.z, 4f, 6f);
            env.PutSegmentAToFront();
            Assert.Equal(env.SegmentB.position.z - 1000f, env.SegmentA.position.z, 3);
            Assert.False(env.StartArea.activeSelf);

            Shredder shredder = ParkedShredder();
            WellnesstrainMetalcount boss = Enemies.Metalcount(new Vector3(-8f, 0f, 70f), shredder);
            Damageable body = boss.DamageableBody;
            // It keeps 15 m off the players, turns and streams from its inner gun; hornets come.
            EngineDriver.RunSeconds(2.6f);
            Assert.True(BossBarGUI.instance.HudElement.activeSelf);
            Assert.Equal(85f, boss.transform.position.z, 0);
            Assert.True(boss.MetalcountAnimator.GetBool("turn_right"));
            Assert.True(boss.Phase1Gun_R.ShootingState());
            GameObject[] hornets = Active("hornet(Clone)");
            Assert.Equal(2, hornets.Length);
            // Hits do nothing until a barrel stuns it.
            body.Damage(100f, Damageable.DamageType.playerOne);
            Assert.Equal(1f, BossBarGUI.instance.HealthBar.fillAmount);

            Action stunAndHit = () =>
            {
                GameObject barrel = Place(Enemies.Barrel(), boss.transform.position + Vector3.up * 3f);
                EngineDriver.RunFrames(2);
                Assert.True(barrel == null);
                Assert.True(boss.MetalcountAnimator.GetBool("stunned"));
                Assert.False(boss.Phase1Gun_R.ShootingState());
                EngineDriver.RunSeconds(0.9f);
                Assert.False(body.isInvincible());
                body.Damage(401f, Damageable.DamageType.playerOne);
                EngineDriver.RunSeconds(2.6f);
            };
            // Stunned and hit below two thirds, it changes rails for its second phase.
            stunAndHit();
            Assert.Single(Active("BarrelExplosion(Clone)"));
            Assert.Equal(799f / 1200f, BossBarGUI.instance.HealthBar.fillAmount, 2);
            Assert.True(body.isInvincible());
            Assert.Equal(8f, boss.transform.position.x, 3);
            // Again, below a third: its body shuts, its belt is all that can be hit; it moves to the
            // middle, its helpers are gone, barrels are no longer handed out, and it drops bombs.
            EngineDriver.RunSeconds(1.6f);
            stunAndHit();
            Assert.Equal(398f / 1200f, BossBarGUI.instance.HealthBar.fillAmount, 2);
            Assert.False(boss.GetComponent<Collider>().enabled);
            Assert.True(boss.Phase3Collider.activeSelf);
            Assert.Equal(0f, boss.transform.position.x, 3);
            Assert.All(hornets, h => Assert.True(h == null));
            Assert.False(WellnesstrainBarrelHolderSwitch.SpawnBarrelHolders);
            Assert.All(Enemies.BarrelHolderSwitch().BarrelholderObjects, h => Assert.False(h.activeSelf));
            EngineDriver.RunSeconds(3.5f);
            Assert.True(boss.MetalcountAnimator.GetBool("shoot"));
            Assert.NotEmpty(Active("Bomb(Clone)"));

            // Five bombs going off against it break the belt (70 each); then its body can be hit,
            // at half damage.
            for (int i = 0; i < 5; i++)
            {
                GameObject bomb = boss.BombDropper.BulletPrefab.Spawn(boss.Phase3Collider.transform.position);
                EngineDriver.RunFrames(2);
                bomb.GetComponent<WellnesstrainBomb>().Explode();
                Assert.Equal(i >= 1, boss.DamagedShield.enabled);
                EngineDriver.RunFrame();
            }
            Assert.Equal(48f / 1200f, BossBarGUI.instance.HealthBar.fillAmount, 2);
            Assert.False(body.isInvincible());
            Assert.Equal(0.5f, body.DamageFactor);
            Assert.False(boss.Phase3Collider.activeSelf);
            // It stomps (the stomp's animation event spawns the effect).
            EngineDriver.RunSeconds(1.6f);
            Assert.True(boss.MetalcountAnimator.GetBool("stomp"));
            boss.MetalcountAnimator.GetComponent<WellnesstrainAnimKeyForwarder>().Stomp();
            Assert.Single(Active("StompEffect(Clone)"));

            // Down: the players are safe, the shredder backs off, and after its explosions the end
            // cutscene finishes the level with its bonus, saves it and shows the complete screen.
            int score = PlayerInformation.LevelScore;
            body.Damage(110f, Damageable.DamageType.playerOne);
            Assert.True(LevelInfo.Instance.LevelFinished);
            Assert.True(boss.MetalcountAnimator.GetBool("die"));
            Assert.True(player.GetComponent<Damageable>().isInvincible());
            EngineDriver.RunSeconds(2.6f);
            Assert.True(boss.EndCutscene.activeSelf);
            Assert.True(PlayerInformation.LevelScore >= score + 1000);
            Assert.True((int)ProgressData.GetLevelRank(21) > 1);
            EngineDriver.RunSeconds(4.6f);
            Assert.True(boss.EndCutscene.GetComponent<WellnesstrainEnding>().CompleteScreen.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheFinalBossFirstPhasesChaseShootSwitchRailsAreStunnedBySteamLosePowerAndHandOver()
        {
            PlayerInformation player = World(false);
            TrackFactory[] factories = Enemies.TitancountFactories();
            GameObject cam = BossLevel(32);
            Move(player, new Vector3(0f, 0f, 100f));
            TitancountPowerLines lines = Enemies.PowerLines();
            TitancountPhase1 p1 = Enemies.Titancount(cam, factories[1]);
            EnemyTeslaGun tesla = p1.TeslaGun;

            // It keeps 25 m down the track from the player, sets its cross on the player, charges
            // and fires its tesla gun.
            EngineDriver.RunSeconds(1f);
            Assert.True(BossBarGUI.instance.HudElement.activeSelf);
            Assert.True(tesla.Charging);
            Assert.True(p1.Aim.GetChild(0).gameObject.activeSelf);
            Assert.Equal(0f, p1.Aim.position.x, 3);
            Assert.Equal(0f, p1.Aim.position.y, 3);
            EngineDriver.RunSeconds(0.6f);
            Assert.True(tesla.Shooting);
            Assert.True(p1.TitancountAnimator.GetBool("tesla"));
            Assert.InRange(p1.transform.position.z, 70f, 75.5f);
            Assert.Equal(4f, p1.transform.position.x, 3);

            // A rail switch it passes takes it over to the other rail.
            Enemies.RailSwitch(false).transform.position = p1.transform.position;
            EngineDriver.RunFrames(2);
            Assert.True(p1.WheelSparks[0].emission.enabled);
            Move(player, new Vector3(0f, 0f, 40f));
            EngineDriver.RunSeconds(2f);
            Assert.False(p1.OnLeftRail);
            Assert.Equal(-4f, p1.transform.position.x, 3);
            Assert.False(p1.WheelSparks[0].emission.enabled);

            // Steam from a burst pipe stuns it: its shield drops and it can be hit. Down to two
            // thirds, it escapes, the next track factory takes over and the second phase comes.
            TitancountSteamPipe pipe = Enemies.SteamPipe();
            pipe.transform.position = p1.transform.position;
            Damageable body = p1.GetComponent<Damageable>();
            body.Damage(100f, Damageable.DamageType.playerOne);
            Assert.Equal(1f, BossBarGUI.instance.HealthBar.fillAmount);
            pipe.ReleaseSteam();
            EngineDriver.RunFrames(3);
            Assert.True(p1.InsideSteam);
            Assert.True(p1.TitancountAnimator.GetBool("stunned"));
            Assert.False(p1.ShieldCollider.activeSelf);
            EngineDriver.RunSeconds(0.5f);
            Assert.All(pipe.SteamFountains, f => Assert.True(f.gameObject.activeSelf));
            body.Damage(310f, Damageable.DamageType.playerOne);
            Assert.Equal(590f / 900f, BossBarGUI.instance.HealthBar.fillAmount, 3);
            // Steam met again on its escape neither stuns it nor lets a hit switch the track again.
            p1.InsideSteam = false;
            p1.InsideSteam = true;
            body.Damage(10f, Damageable.DamageType.playerOne);
            Assert.Equal(590f / 900f, BossBarGUI.instance.HealthBar.fillAmount, 3);
            TitancountPhase2 p2 = p1.Phase2;
            EngineDriver.RunSeconds(2f);
            Assert.True(p1 == null);
            Assert.True(factories[1].gameObject.activeSelf);
            Assert.False(factories[0].gameObject.activeSelf);
            Assert.True(p2.gameObject.activeInHierarchy);
            Assert.Same(p2, TitancountPhase2.instance);

            // It waits far off until the player passes its trigger, then closes in and opens fire.
            Assert.True(p2.transform.position.z < -100f);
            Enemies.TitancountPhase2Trigger().transform.position = player.transform.position;
            EngineDriver.RunSeconds(2.5f);
            Assert.InRange(p2.transform.position.z, 6f, 8.5f);
            Assert.True(p2.QuencherGun.ShootingState());

            // Its middle rail's power box shot: the power line flickers out, the boss loses its
            // power and shield and stops firing, and picks another rail's tiles to retreat to.
            Enemies.PowerBox(1).DisablePowerOnLane();
            Assert.False(TitancountPowerSupply.instance.MiddlePower);
            Assert.True(p2.RedLight.activeSelf);
            Assert.False(p2.GlowingEyes.activeSelf);
            Assert.False(p2.GetComponent<Damageable>().isInvincible());
            Assert.False(p2.QuencherGun.ShootingState());
            Assert.NotEqual(new[] { 1 }, factories[1].TileSelection);
            EngineDriver.RunSeconds(0.7f);
            Assert.False(lines.MiddlePowerLine.activeSelf);
            Assert.True(lines.LeftPowerLine.activeSelf);
            // Down to a third, it escapes too; the third factory takes over and the last phase comes.
            p2.GetComponent<Damageable>().Damage(300f, Damageable.DamageType.playerOne);
            Assert.Equal(290f / 900f, BossBarGUI.instance.HealthBar.fillAmount, 3);
            // A power cut while it escapes leaves it shielded: a further hit changes nothing.
            Enemies.PowerBox(0).DisablePowerOnLane();
            p2.GetComponent<Damageable>().Damage(10f, Damageable.DamageType.playerOne);
            Assert.Equal(290f / 900f, BossBarGUI.instance.HealthBar.fillAmount, 3);
            EngineDriver.RunSeconds(2.5f);
            Assert.True(factories[2].gameObject.activeSelf);
            Assert.True(TitancountPhase3.instance.gameObject.activeInHierarchy);
            Assert.True(p2 == null);
            // The rail's power comes back after its outage.
            Assert.True(TitancountPowerSupply.instance.MiddlePower);
            Assert.True(lines.MiddlePowerLine.activeSelf);
            Assert.True(lines.RailPowerOnAudio.isPlaying);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheFinalBossLastPhaseStartsAtItsTriggerFollowsItsPathAndBreaksTheTilesAwayFromIt()
        {
            PlayerInformation player = World();
            GameObject cam = BossLevel(32);
            Move(player, new Vector3(0f, 0f, 600f));
            Shredder shredder = ParkedShredder();
            TitancountPhase3 boss = Enemies.TitancountPhase3(cam);
            EngineDriver.RunFrame();
            boss.Init(300f, 900f);
            // The lamps' flares go with them.
            TitancountLampSwitch lamp = Enemies.Lamp();
            lamp.gameObject.SetActive(false);
            Assert.All(lamp.LensFlareParent.GetComponentsInChildren<LensFlare>(true), f => Assert.False(f.gameObject.activeSelf));
            lamp.gameObject.SetActive(true);
            Assert.All(lamp.LensFlareParent.GetComponentsInChildren<LensFlare>(true), f => Assert.True(f.gameObject.activeSelf));

            // A flagstone 120 m down the track from it; the path it meets keeps to x -10 past there.
            TitancountFlagstone stone = Enemies.Flagstone(new Vector3(0f, -0.5f, 580f));
            GameObject appender = Enemies.PathAppender(new Vector3(-10f, 0f, -20f), new Vector3(-10f, 0f, -60f), new Vector3(-10f, 0f, -100f), new Vector3(-10f, 0f, -140f), new Vector3(-10f, 0f, -180f));
            appender.transform.position = boss.transform.position;
            EngineDriver.RunFrames(2);
            Assert.False(appender.activeSelf);

            // The player reaching the trigger lets it loose: the shredder goes, the wall rises.
            GameObject trigger = Enemies.TitancountPhase3Trigger();
            trigger.transform.position = player.transform.position;
            EngineDriver.RunFrames(2);
            Assert.False(shredder.gameObject.activeSelf);
            Assert.True(trigger.GetComponent<TitancountPhase3_Trigger>().SeparatingWall.activeSelf);
            // First a mortar aimed at the player, then two at the flagstone: the path runs on the
            // left, so they land in the middle and on the right.
            EngineDriver.RunSeconds(4f);
            GameObject[] hit = Active("MortarHit(Clone)");
            Assert.Single(hit);
            Assert.Equal(600f, hit[0].transform.position.z, 0);
            EngineDriver.RunSeconds(4.5f);
            GameObject[] mortars = Active("MortarAimAndHit(Clone)");
            Assert.Equal(2, mortars.Length);
            Assert.Equal(new[] { 0f, 12f }, mortars.Select(m => m.transform.position.x).OrderBy(x => x).ToArray());
            Assert.All(mortars, m => Assert.Equal(580f, m.transform.position.z, 1));
            // The stone they break shows its broken model and leaves a rising collider for a while.
            stone.Destroy();
            Assert.True(stone.BrokenModel.activeSelf);
            GameObject[] effect = Active("FlagstoneEffect(Clone)");
            Assert.Single(effect);
            Transform rising = effect[0].transform.Find("Collider");
            EngineDriver.RunSeconds(0.3f);
            Assert.True(rising.position.y > -0.3f);
            EngineDriver.RunSeconds(0.9f);
            Assert.Empty(Active("FlagstoneEffect(Clone)"));
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void ATrackTileWithAnEmptySlotInItsCameraArrowListIsStillLaid()
        {
            World(false);
            new GameObject("CameraArrowManager").AddComponent<CameraArrowManager>();
            GameObject straight = EndlessPrefabs.MakeStraightTile();
            straight.AddComponent<CamArrowList>().ArrowList = new CameraArrow[] { null };
            GameObject go = new GameObject("TrackFactory");
            go.SetActive(false);
            TrackFactory factory = go.AddComponent<TrackFactory>();
            factory.IsInitialTrackFactory = true;
            factory.AutomaticCamArrowGeneration = false;
            factory.StartTile = straight;
            factory.Tiles = new[] { straight };
            factory.TileSelection = new[] { 0 };
            factory.Gates = new[] { EndlessPrefabs.MakeGateTile() };
            go.SetActive(true);
            EngineDriver.RunFrames(10);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<GateTile>());
            // The next chunk is laid and the old one cleared with its tiles' arrows.
            factory.GenerateChunk(false, false);
            EngineDriver.RunFrames(10);
            factory.ClearPreviousChunk();
            Assert.False(LightFaderMultiKeys.LightKeyUpdatePaused);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheFinalBossDownedByLavaScoresSavesAndLoadsTheCredits()
        {
            PlayerInformation player = World();
            GameObject cam = BossLevel(32);
            Move(player, new Vector3(0f, 0f, 600f));
            TitancountPhase3 boss = Enemies.TitancountPhase3(cam);
            EngineDriver.RunFrame();
            // Phase 2 hands over what is left of the health.
            boss.Init(70f, 100f);
            Assert.Equal(700f, boss.transform.position.z, 1);
            Assert.True(BossBarGUI.instance.HealthBar.fillAmount > 0.99f);

            // Lava splashing on its body hurts it (40 each); the boss bar shows it.
            GameObject splash = Enemies.LavaSplash();
            splash.Spawn(boss.transform.position + Vector3.up * 3f);
            EngineDriver.RunFrames(3);
            Assert.Equal(0.3f, BossBarGUI.instance.HealthBar.fillAmount, 3);
            EngineDriver.RunSeconds(1.5f);
            splash.Spawn(boss.transform.position + Vector3.up * 3f);
            EngineDriver.RunFrames(3);
            Assert.True(LevelInfo.Instance.LevelFinished);
            Assert.True(player.GetComponent<Damageable>().isInvincible());
            int score = PlayerInformation.LevelScore;

            // Six explosions later the death cutscene runs: the level bonus is scored, the result saved.
            EngineDriver.RunSeconds(8f);
            Assert.True(boss.BossDeathScene.activeSelf);
            Assert.False(cam.activeSelf);
            Assert.True(PlayerInformation.LevelScore >= score + 1000);
            EngineDriver.RunFrames(5);
            Assert.True((int)ProgressData.GetLevelRank(32) > 1);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "steam_stats.json")));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "steam_leaderboards.json")));
            // The credits are loaded but wait for the cutscene.
            Assert.NotEqual("cutscene_credits", SceneManager.GetActiveScene().name);

            // At the cutscene's end it fades to black and cuts to the credits.
            boss.BossDeathScene.GetComponent<TitancountDeathScene>().CutToCredits();
            EngineDriver.RunSeconds(1f);
            Assert.Equal("cutscene_credits", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineDriver.Exceptions);
        }

        static void SetKeys(GameObject vehicle, float frontBack, float leftRight, float shoot)
        {
            AIMovementKeys keys = vehicle.GetComponent<AIMovementKeys>();
            keys.FrontBackOverTime = AnimationCurve.Linear(0f, frontBack, 60f, frontBack);
            keys.LeftRightOverTime = AnimationCurve.Linear(0f, leftRight, 60f, leftRight);
            keys.ShootingOverTime = AnimationCurve.Linear(0f, shoot, 60f, shoot);
        }
    }
}
