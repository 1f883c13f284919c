using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    // The level's hazards and helpers, built as their prefabs would be, in riverbed1 or on the vehicle tests' stretch.
    public class HazardTests
    {
        private static PlayerInformation One { get { return PlayerInformation.playerOne; } }

        private static void PlaceAt(PlayerInformation player, Vector3 position)
        {
            player.transform.position = position;
            player.GetComponent<Rigidbody>().velocity = Vector3.zero;
            EngineDriver.RunFrames(2);
        }

        private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        private static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        // A serialized event field, read as the inspector holds it, to listen to.
        private static T Event<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        // The shredder prefab: a kinematic body on the Shredders layer with its roller, a bump in front and the
        // explosion that removes it.
        private static GameObject MakeShredder()
        {
            GameObject root = new GameObject("Shredder");
            root.SetActive(false);
            root.layer = LayerMask.NameToLayer("Shredders");
            root.AddComponent<Rigidbody>().isKinematic = true;
            Box(root, new Vector3(20, 4, 4), false);
            root.AddComponent<AudioSource>();
            Shredder shredder = root.AddComponent<Shredder>();
            shredder.Speed = 10f;
            // Full speed a screen or more behind the backmost player, a crawl when close.
            shredder.SpeedModifier = new AnimationCurve(new Keyframe(0f, 0.1f), new Keyframe(1f, 1f));
            shredder.ShredderCylinder = Child(root, "Cylinder", Vector3.zero).transform;
            GameObject bump = Child(root, "Bump", new Vector3(0, 0, 3));
            Box(bump, new Vector3(20, 4, 2), false);
            ShredderBump push = bump.AddComponent<ShredderBump>();
            push.BumpForce = 20f;
            push.BumpForceMode = ForceMode.VelocityChange;
            VehicleDestroyAnimation destroy = root.AddComponent<VehicleDestroyAnimation>();
            destroy.SpawnOnExplosion = new GameObject[0];
            destroy.ExplosionPositions = new Vector3[0];
            return EngineDriver.MakePrefab(root);
        }

        [Fact]
        public void ShredderChasesTheBackmostPlayerBacksOffBreaksPushesAndExplodesAtItsEnd()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false);
            PlaceAt(One, new Vector3(0, 0.2f, 200));
            GameObject prefab = MakeShredder();
            Shredder shredder = Object.Instantiate(prefab, new Vector3(0, 0, 120), Quaternion.identity).GetComponent<Shredder>();
            EngineDriver.RunSeconds(1);
            float z = shredder.transform.position.z;
            // Over a screen behind it runs at about full speed (10 m/s).
            Assert.InRange(z, 126f, 132f);

            // Backing off, a gap under two screens drives it back along the track.
            shredder.BackOff();
            EngineDriver.RunSeconds(0.5f);
            Assert.True(shredder.transform.position.z < z - 5f);

            // A break slows it for its time; a second break while it runs does not keep the slow speed.
            shredder.StartCoroutine(shredder.Break(1f, 0f));
            shredder.StartCoroutine(shredder.Break(1f, 0f));
            Assert.Equal(0f, shredder.Speed);
            EngineDriver.RunSeconds(1.5f);
            Assert.Equal(10f, shredder.Speed);

            // A teleport stays inside the map's ends.
            shredder.TeleportToFrontBack(1f);
            Assert.Equal(-100f + 0.95f * 500f, shredder.transform.position.z, 1);

            // A newer shredder removes the older one without an explosion.
            Shredder second = Object.Instantiate(prefab, new Vector3(0, 0, 150), Quaternion.identity).GetComponent<Shredder>();
            second.Speed = 0f;
            EngineDriver.RunFrames(2);
            Assert.True(shredder == null);
            Assert.Same(second, Shredder.instance);

            // Its bump pushes a player it touches along its forward.
            PlaceAt(One, new Vector3(0, 0.5f, 155.5f));
            EngineDriver.RunFrames(3);
            Assert.True(One.GetComponent<Rigidbody>().velocity.z > 10f);

            // Running into the shredder end's trigger blows it up.
            GameObject end = new GameObject("ShredderEnd");
            end.transform.position = new Vector3(0, 0, 300);
            Box(end, new Vector3(20, 10, 4), true);
            end.AddComponent<ShredderEnd>();
            second.transform.position = new Vector3(0, 0, 300);
            EngineDriver.RunFrames(3);
            Assert.True(second == null);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void CrusherBridgeArmsAfterBothPlayersCrushesPlanksAndPlayersAndResetsOnASafeRespawn()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(true);
            PlayerInformation two = PlayerInformation.playerTwo;

            // The bridge prefab: the pass trigger, the animated cylinder (a kinematic trigger) over a plank.
            GameObject root = new GameObject("CrusherBridge");
            root.SetActive(false);
            root.transform.position = new Vector3(0, 0, 50);
            Box(root, new Vector3(20, 6, 2), true);
            CrusherBridge bridge = root.AddComponent<CrusherBridge>();
            bridge.StartTriggerName = "crush";
            bridge.ResetTriggerName = "reset";
            bridge.CrusherAnimator = Child(root, "Animator", Vector3.zero).AddComponent<Animator>();
            GameObject cylinder = Child(root, "Cylinder", new Vector3(0, 1, -10));
            cylinder.AddComponent<Rigidbody>().isKinematic = true;
            bridge.CrusherCylinder = Box(cylinder, new Vector3(20, 4, 4), true);
            cylinder.AddComponent<CrusherBridgeCylinder>().respawnPosition = Child(cylinder, "Respawn", new Vector3(0, 0, -30)).transform;
            GameObject plank = Child(root, "Plank", new Vector3(0, 0, -10));
            plank.tag = "planks";
            Box(plank, new Vector3(20, 0.5f, 3), false);
            CrusherBridgePlank crush = plank.AddComponent<CrusherBridgePlank>();
            GameObject debris = new GameObject("PlankDebris");
            debris.SetActive(false);
            debris.AddComponent<Rigidbody>();
            crush.PlankDebrisPrefab = EngineDriver.MakePrefab(debris);
            GameObject effect = new GameObject("WoodenEffect");
            effect.SetActive(false);
            effect.AddComponent<ParticleSystem>();
            crush.WoodenEffect = EngineDriver.MakePrefab(effect);
            root.SetActive(true);

            // The first of two living players passing does not arm it; the second does.
            PlaceAt(One, new Vector3(-4, 0.2f, 50));
            Assert.False(bridge.CrusherCylinder.enabled);
            PlaceAt(two, new Vector3(4, 0.2f, 50));
            EngineDriver.RunFrames(2);
            Assert.True(bridge.CrusherCylinder.enabled);
            Assert.True(bridge.CrusherAnimator.GetBool("crush"));
            Assert.False(plank.activeSelf);
            Assert.NotNull(GameObject.Find("PlankDebris(Clone)"));

            // Player one is crushed; with both players before the bridge when its respawn is raised, the bridge
            // resets. The respawn is raised here: in co-op it waits for the partner to land, and a placed buggy
            // sinks through the stand-in's ground.
            PlaceAt(One, new Vector3(0, 0.2f, 40));
            Assert.False(One.gameObject.activeSelf);
            two.transform.position = new Vector3(4, 0.2f, 10);
            Event<TemporaryDeath.RespawnEvent>(cylinder.GetComponent<CrusherBridgeCylinder>(), "mOnRespawn").Invoke();
            Assert.False(bridge.CrusherCylinder.enabled);
            Assert.True(bridge.CrusherAnimator.GetBool("reset"));
            Assert.False(bridge.CrusherAnimator.GetBool("crush"));
            Assert.True(plank.activeSelf);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void WaterGateOpensOnlyWhenBothPlayersHaveArrived()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(true);
            GameObject root = new GameObject("WaterGate");
            root.SetActive(false);
            root.transform.position = new Vector3(0, 0, 80);
            Box(root, new Vector3(20, 6, 2), true);
            WaterGate gate = root.AddComponent<WaterGate>();
            gate.GateCollider = Box(Child(root, "Gate", new Vector3(0, 0, 6)), new Vector3(20, 6, 1), false);
            gate.GateAnimator = Child(root, "GateAnimator", Vector3.zero).AddComponent<Animator>();
            gate.P1SignalRed = Child(root, "P1Red", Vector3.zero);
            gate.P1SignalGreen = Child(root, "P1Green", Vector3.zero);
            gate.P2SignalRed = Child(root, "P2Red", Vector3.zero);
            gate.P2SignalGreen = Child(root, "P2Green", Vector3.zero);
            gate.P1SignalGreen.SetActive(false);
            gate.P2SignalGreen.SetActive(false);
            root.SetActive(true);

            // Player one's signal turns green half a second after it arrives; the gate stays shut.
            PlaceAt(One, new Vector3(-4, 0.2f, 80));
            EngineDriver.RunSeconds(0.6f);
            Assert.True(gate.P1SignalGreen.activeSelf);
            Assert.False(gate.P1SignalRed.activeSelf);
            Assert.False(gate.P2SignalGreen.activeSelf);
            Assert.False(gate.GateAnimator.GetBool("open"));

            // Player two's arrival opens it; the gate's collider goes half a second after the animation starts.
            PlaceAt(PlayerInformation.playerTwo, new Vector3(4, 0.2f, 80));
            EngineDriver.RunSeconds(0.6f);
            Assert.True(gate.P2SignalGreen.activeSelf);
            Assert.True(gate.GateAnimator.GetBool("open"));
            Assert.True(gate.GateCollider.enabled);
            EngineDriver.RunSeconds(0.6f);
            Assert.False(gate.GateCollider.enabled);
            VehicleWorld.AssertNoExceptions();
        }

        // A rock that lies asleep until a touch trigger wakes it, as the level's rock prefabs are built.
        private static Rigidbody SleepingRock(Vector3 position)
        {
            GameObject rock = new GameObject("Rock");
            rock.SetActive(false);
            rock.transform.position = position;
            Box(rock, Vector3.one, false);
            Rigidbody body = rock.AddComponent<Rigidbody>();
            body.isKinematic = true;
            rock.AddComponent<StartAsleep>();
            rock.SetActive(true);
            return body;
        }

        [Fact]
        public void TouchTriggerFiltersWhatTouchesItWakesNearbySleepersAndOpensAPipeDoor()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false);
            Rigidbody near = SleepingRock(new Vector3(0, 3, 70));
            Rigidbody far = SleepingRock(new Vector3(0, 3, 300));
            // A prop carrying StartAsleep without a body of its own registers no sleeper.
            GameObject prop = new GameObject("Prop");
            prop.SetActive(false);
            prop.AddComponent<StartAsleep>();
            prop.SetActive(true);
            EngineDriver.RunFrames(2);
            Assert.True(near.IsSleeping());
            Assert.Equal(new[] { near, far }, TouchTrigger.sleepers);

            GameObject door = new GameObject("PipeDoor");
            door.SetActive(false);
            door.AddComponent<AudioSource>().clip = Riverbed1Scene.Clip("hatch", 1f);
            PipeDoor pipe = door.AddComponent<PipeDoor>();
            pipe.Anim = door.AddComponent<Animator>();
            door.SetActive(true);

            GameObject go = new GameObject("TouchTrigger");
            go.SetActive(false);
            go.transform.position = new Vector3(0, 0, 50);
            Box(go, new Vector3(20, 6, 2), true);
            TouchTrigger trigger = go.AddComponent<TouchTrigger>();
            trigger.IgnoreTags = new[] { "enemy" };
            trigger.ExclusiveTags = new string[0];
            trigger.WakeNearbyObjects = true;
            trigger.WakeDistance = 30f;
            var touched = new List<Rigidbody>();
            Event<TouchTrigger.TouchTriggerEvent>(trigger, "mOnColliderTouched").AddListener((body, at) => touched.Add(body));
            Event<TouchTrigger.TriggerEvent>(trigger, "mOnColliderEnter").AddListener(other => pipe.OpenLeft());
            go.SetActive(true);

            // An ignored tag and a debris trigger's layer pass through unnoticed.
            GameObject enemy = new GameObject("Enemy");
            enemy.tag = "enemy";
            enemy.transform.position = new Vector3(10, 0, 50);
            Box(enemy, Vector3.one, false).gameObject.AddComponent<Rigidbody>().isKinematic = true;
            GameObject spark = new GameObject("Spark");
            spark.layer = LayerMask.NameToLayer("Debris_Trigger");
            spark.transform.position = new Vector3(-10, 0, 50);
            Box(spark, Vector3.one, false).gameObject.AddComponent<Rigidbody>().isKinematic = true;
            EngineDriver.RunFrames(2);
            Assert.Empty(touched);
            Assert.True(near.IsSleeping());

            // The player wakes the rock in range only, is handed on with its body, and opens the door.
            PlaceAt(One, new Vector3(0, 0.2f, 50));
            Assert.Contains(One.GetComponent<Rigidbody>(), touched);
            Assert.False(near.isKinematic);
            Assert.False(near.IsSleeping());
            Assert.True(far.IsSleeping());
            Assert.Equal(new[] { far }, TouchTrigger.sleepers);
            Assert.True(pipe.Anim.GetBool("open_left"));
            Assert.True(door.GetComponent<AudioSource>().isPlaying);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void ProgressTriggersFireOnceInOrderAndDifficultyActivatorsKeepOnlyTheirDifficulty()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false);
            LevelInfo.DifficultySetting current = LevelInfo.Instance.Difficulty;
            LevelInfo.DifficultySetting other = current == LevelInfo.DifficultySetting.hard ? LevelInfo.DifficultySetting.easy : LevelInfo.DifficultySetting.hard;
            GameObject kept = Activator(new[] { other, current });
            GameObject dropped = Activator(new[] { other });
            Assert.True(kept.activeSelf);
            Assert.False(dropped.activeSelf);

            // Registered out of order; a trigger off the map throws and never registers.
            var fired = new List<float>();
            foreach (float z in new[] { 100f, 60f, -150f })
            {
                GameObject go = new GameObject("ProgressTrigger" + z);
                go.transform.position = new Vector3(0, 0, z);
                ProgressTrigger trigger = go.AddComponent<ProgressTrigger>();
                Event<ProgressTrigger.ProgressTriggerEvent>(trigger, "mOnProgressReached").AddListener(() => fired.Add(z));
            }
            EngineDriver.RunFrames(2);
            System.Exception thrown = Assert.Single(EngineDriver.Exceptions);
            Assert.Contains("not on sectormap", thrown.Message);
            EngineDriver.Exceptions.Clear();

            PlaceAt(One, new Vector3(0, 0.2f, 80));
            Assert.Equal(new[] { 60f }, fired);
            PlaceAt(One, new Vector3(0, 0.2f, 120));
            PlaceAt(One, new Vector3(0, 0.2f, 130));
            Assert.Equal(new[] { 60f, 100f }, fired);
            VehicleWorld.AssertNoExceptions();
        }

        private static GameObject Activator(LevelInfo.DifficultySetting[] difficulties)
        {
            GameObject go = new GameObject("DifficultyActivator");
            go.SetActive(false);
            go.AddComponent<DifficultyActivator>().AvailableOnDifficulties = difficulties;
            go.SetActive(true);
            return go;
        }

        [Fact]
        public void ResetKeysSetTheDeathPlaneByProgressAndFallingObjectsBelowItAreCleanedUp()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false);
            LevelInfo info = LevelInfo.Instance;
            // The stretch's key at the origin (0.2 along, death plane -50); a second one 0.6 along, its plane
            // relative to its own height (-10 - 5).
            GameObject go = new GameObject("ResetKey2");
            go.SetActive(false);
            go.transform.position = new Vector3(0, -10, 200);
            ResetKey key = go.AddComponent<ResetKey>();
            key.DeathPlaneYCoordinate = -5f;
            key.AddYCoordinateOfGameObject = true;
            go.SetActive(true);
            EngineDriver.RunFrames(1);
            Assert.Equal(-15f, info.getDeathPlaneYCoordinate(0.7f));
            Assert.Equal(-50f, info.getDeathPlaneYCoordinate(0.5f));

            // A key moved along is found where the sector map's next change puts it; a disabled one is left out.
            go.transform.position = new Vector3(0, -10, 300);
            Sectormap.instance.RecalculateTotalMapLength();
            Assert.Equal(-50f, info.getDeathPlaneYCoordinate(0.7f));
            Assert.Equal(-15f, info.getDeathPlaneYCoordinate(0.9f));
            go.SetActive(false);
            Assert.Equal(-50f, info.getDeathPlaneYCoordinate(0.9f));

            // Near the start the plane is the first key's: a crate above it stays, one below it goes.
            GameObject above = Crate(new Vector3(0, -40, 10));
            GameObject below = Crate(new Vector3(0, -60, 10));
            EngineDriver.RunFrames(2);
            Assert.True(above.activeSelf);
            Assert.False(below.activeSelf);
            VehicleWorld.AssertNoExceptions();
        }

        private static GameObject Crate(Vector3 position)
        {
            GameObject go = new GameObject("Crate");
            go.transform.position = position;
            go.AddComponent<CleanupFallingObject>();
            return go;
        }
    }
}
