using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests
{
    public class CameraEffectsTests
    {
        // The level's camera rig around the world's camera, with no arrows or listeners left from before.
        static FollowTargetCamera CameraRig()
        {
            // The arrows and the sector callback are static, so leftovers from an earlier test
            // would weigh in or fire here.
            CameraArrow.AllArrows.Clear();
            CameraTarget.OnPlayerUpdateSectorPosition = (a, b) => { };
            GameObject target = new GameObject("CameraTarget");
            // The target is inactive while the rig is built, so no Awake or OnEnable runs on a
            // half-made rig.
            target.SetActive(false);
            FollowTargetCamera follow = global::CameraRig.Build(target, FollowTargetCamera.GameCamera);
            target.SetActive(true);
            return follow;
        }

        // Player one's pad, with no rumble left queued from before.
        static Joystick Pad()
        {
            // Both players' rumble is stopped first so the new pad's vibration starts from zero.
            PressureInputManager.StopShakeController(0);
            PressureInputManager.StopShakeController(1);
            return ReInputDriver.ConnectJoystick("XInput Gamepad");
        }

        static CameraArrow Arrow(Vector3 position, Vector3 direction, float offset, float radius)
        {
            return global::CameraRig.Arrow(new GameObject("Track"), position, direction, offset, radius);
        }

        static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        {
            Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
        }

        static bool Close(Color expected, Color actual)
        {
            // Alpha is ignored; the summed RGB difference must stay under 0.02.
            return Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.02f;
        }

        static void Near(Color expected, Color actual)
        {
            Assert.True(Close(expected, actual), "expected " + expected + " got " + actual);
        }

        [Fact]
        public void TheCameraFollowsThePlayersAlongTheTrackThroughTheArrowsAndShakesOnHits()
        {
            VehicleWorld.Fresh();
            FollowTargetCamera follow = CameraRig();
            Arrow(new Vector3(0f, 5f, -10f), new Vector3(0f, 8f, -12f), 0f, 40f);
            Arrow(new Vector3(0f, 15f, 30f), new Vector3(0f, 12f, -6f), 2f, 40f);
            VehicleWorld.Spawn(true);
            PlayerInformation p1 = PlayerInformation.playerOne;
            PlayerInformation p2 = PlayerInformation.playerTwo;
            p1.GetComponent<Rigidbody>().useGravity = false;
            p2.GetComponent<Rigidbody>().useGravity = false;
            Joystick pad = Pad();
            EngineDriver.RunFrames(2);

            // Both buggies at the start: the target sits between them at the height of the arrows'
            // blend; the arrow 10 m away weighs (1 - 10/40)^2, the one 30 m away (1 - 30/40)^2.
            Transform target = follow.transform.parent;
            // Normalised, the weights are 0.5625 / 0.625 = 0.9 and 0.0625 / 0.625 = 0.1, so the
            // height is 4.5 + 1.5 = 6.
            Near(new Vector3(0f, 0.9f * 5f + 0.1f * 15f, 0f), target.position);
            // The directions and z offsets blend with the same weights: (0, 7.2 + 1.2, -10.8 - 0.6
            // + 0.2) = (0, 8.4, -11.2).
            Near(0.9f * new Vector3(0f, 8f, -12f) + 0.1f * new Vector3(0f, 12f, -6f) + new Vector3(0f, 0f, 0.1f * 2f), follow.transform.localPosition);
            // The camera looks straight at the target, within half a degree.
            Assert.True(Vector3.Angle(target.position - follow.transform.position, follow.transform.forward) < 0.5f);

            // They drive on: the target follows their average across and along the track, where both
            // arrows weigh the same.
            p1.transform.position = new Vector3(-12f, 0.2f, 10f);
            p2.transform.position = new Vector3(4f, 0.2f, 10f);
            EngineDriver.RunFrames(2);
            // At z 10 both arrows are 20 m off and weigh 0.5 each. The height is (5 + 15) / 2 = 10
            // and x is the players' mean, (-12 + 4) / 2 = -4.
            Near(new Vector3(-4f, 10f, 10f), target.position);
            // The direction is (8 + 12) / 2 = 10 up and (-12 - 6) / 2 = -9 back, plus half of the
            // 2 m offset, which gives z -8.
            Near(new Vector3(0f, 10f, -8f), follow.transform.localPosition);

            // A hit on player one shakes the camera and rumbles player one's pad for a moment.
            Assert.Equal(Vector3.zero, follow.Cam.transform.localPosition);
            p1.GetComponent<Damageable>().Damage(10f, Damageable.DamageType.enemy, false, true);
            EngineDriver.RunFrames(3);
            Assert.True(follow.Cam.transform.localPosition.magnitude > 0.01f);
            // A hit runs both motors at half. A second later the rumble and the shake are over.
            Assert.Equal(0.5f, pad.GetVibration(0));
            Assert.Equal(0.5f, pad.GetVibration(1));
            EngineDriver.RunSeconds(1f);
            Assert.Equal(Vector3.zero, follow.Cam.transform.localPosition);
            Assert.Equal(0f, pad.GetVibration(0));
            VehicleWorld.AssertNoExceptions();
        }

        static GameObject Box(string name, string layer, Vector3 center, Vector3 size)
        {
            GameObject go = new GameObject(name);
            go.layer = LayerMask.NameToLayer(layer);
            go.transform.position = center;
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        [Fact]
        public void TheKillCamFindsAFreeAngleOnTheDestroyedBuggyAndZoomsIn()
        {
            VehicleWorld.Fresh();
            FollowTargetCamera follow = CameraRig();
            Arrow(new Vector3(0f, 5f, 0f), new Vector3(0f, 8f, -12f), 0f, 40f);
            // The level's kill cam: its camera 4 m up and 8 m back, probing six angles around the buggy.
            KillCamera kill = KillCameraRig.Add(follow.transform.parent.gameObject);
            GameObject rig = kill.gameObject;
            GameObject killCam = kill.KillCam.gameObject;
            // The pause menu's fail panel, shown when the last buggy dies.
            GameMenuInput.instance.DeathPanel = new GameObject("DeathPanel");
            GameMenuInput.instance.Wasted_Text = new GameObject("Wasted_Text");
            VehicleWorld.Spawn(false);
            PlayerInformation p1 = PlayerInformation.playerOne;
            p1.GetComponent<Rigidbody>().useGravity = false;
            // Walls block the view from behind and both sides; ahead lies only a loose piece of debris.
            Box("WallBack", "Walls", new Vector3(-4f, 5f, -4f), new Vector3(20f, 10f, 0.5f));
            Box("WallLeft", "Walls", new Vector3(-8f, 5f, 0f), new Vector3(0.5f, 10f, 20f));
            Box("WallRight", "Walls", new Vector3(0f, 5f, 0f), new Vector3(0.5f, 10f, 20f));
            // Debris is on its own layer and must not block the front view, or no free angle would
            // be left.
            Box("Debris", "Debris", new Vector3(-4f, 1.8f, 3.2f), new Vector3(2f, 2f, 0.5f));
            EngineDriver.RunFrames(2);

            p1.GetComponent<Damageable>().Damage(500f, Damageable.DamageType.enemy);
            // The death sequence runs in slow motion until the buggy blows up.
            for (int i = 0; i < 600 && rig.transform.parent != p1.transform; i++)
            {
                EngineDriver.RunFrame();
            }
            // The buggy blew up: the kill cam hangs on it, looking from the front.
            Assert.Same(p1.transform, rig.transform.parent);
            // Forward is flattened onto the ground, so only the heading is checked: from the
            // front, looking back.
            Assert.True(Vector3.Angle(Vector3.back, killCam.transform.forward - Vector3.Project(killCam.transform.forward, Vector3.up)) < 1f);
            // The kill cam stays hidden at first and turns on about a second later.
            Assert.False(killCam.activeSelf);
            float start = Vector3.Distance(killCam.transform.position, p1.transform.position);
            // 4 m up and 8 m out: sqrt(16 + 64) = sqrt(80), about 8.94 m.
            Assert.Equal(Mathf.Sqrt(80f), start, 2);
            EngineDriver.RunSeconds(1.1f);
            Assert.True(killCam.activeSelf);
            Assert.False(follow.Cam.gameObject.activeInHierarchy);
            // Billboards now face the kill cam.
            Assert.Same(kill.KillCam, CameraFacingBillboard.sMainCamera);
            // It moves 5 m in along its view within two seconds.
            EngineDriver.RunSeconds(2.2f);
            // sqrt(80) - 5 is about 3.94, checked to one decimal.
            Assert.Equal(start - 5f, Vector3.Distance(killCam.transform.position, p1.transform.position), 1);
            VehicleWorld.AssertNoExceptions();
        }

        static T Placed<T>(string name, Vector3 position) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            return go.AddComponent<T>();
        }

        static void DriveTo(PlayerInformation player, float z)
        {
            player.transform.position = new Vector3(0f, 0.2f, z);
            EngineDriver.RunFrames(2);
        }

        [Fact]
        public void TheAmbientLightBlendsBetweenTheTracksKeysAndLightsFadeAndSwitchAsThePlayersGo()
        {
            VehicleWorld.Fresh();
            // Set to black first so the asserted colours can only come from the keys.
            RenderSettings.ambientSkyColor = Color.black;
            FollowTargetCamera follow = CameraRig();
            // The arrow's 500 m radius keeps its weight above zero for the whole drive.
            Arrow(new Vector3(0f, 2f, 50f), new Vector3(0f, 8f, -12f), 0f, 500f);
            AmbientLightKey dawn = Placed<AmbientLightKey>("AmbientKeyDawn", new Vector3(0f, 0f, 10f));
            dawn.SkyColor = Color.red;
            dawn.GroundColor = Color.black;
            AmbientLightKey night = Placed<AmbientLightKey>("AmbientKeyNight", new Vector3(0f, 0f, 110f));
            night.SkyColor = Color.blue;
            night.GroundColor = Color.white;
            // A lamp fading in over 10 m from z 20 and out over the 10 m before z 80.
            GameObject lamp = new GameObject("Lamp");
            lamp.SetActive(false);
            Light lampLight = lamp.AddComponent<Light>();
            LightFader fader = lamp.AddComponent<LightFader>();
            fader.FadeInKey = Placed<SectormapKey>("FadeIn", new Vector3(0f, 0f, 20f));
            fader.FadeOutKey = Placed<SectormapKey>("FadeOut", new Vector3(0f, 0f, 80f));
            fader.FadeInOverMeters = 10f;
            fader.FadeOutOverMeters = 10f;
            fader.FadeInIntensity = 2f;
            lamp.SetActive(true);
            // Tunnel lights, on while the camera is inside the tunnel's box (z 30 to 50).
            BoxCollider tunnel = Placed<BoxCollider>("Tunnel", new Vector3(0f, 10f, 40f));
            tunnel.isTrigger = true;
            tunnel.size = new Vector3(40f, 20f, 20f);
            Light tunnelLight = new GameObject("TunnelLight").AddComponent<Light>();
            tunnel.gameObject.AddComponent<LightProximitySwitch>().Lights = new Light[] { tunnelLight };
            VehicleWorld.Spawn(false);
            PlayerInformation p1 = PlayerInformation.playerOne;
            p1.GetComponent<Rigidbody>().useGravity = false;

            DriveTo(p1, -20f);
            Near(Color.red, RenderSettings.ambientSkyColor);
            Assert.Equal(0f, lampLight.intensity);
            Assert.False(tunnelLight.enabled);
            DriveTo(p1, 25f);
            // z 25 is 15 m of the 100 m between the keys, so t = 0.15. The ground colour goes
            // black to white and reaches 0.15 grey.
            Near(Color.Lerp(Color.red, Color.blue, 0.15f), RenderSettings.ambientSkyColor);
            Near(new Color(0.15f, 0.15f, 0.15f), RenderSettings.ambientGroundColor);
            // 5 m into the lamp's 10 m fade-in from z 20: half of intensity 2.
            Assert.Equal(1f, lampLight.intensity, 2);
            Assert.False(tunnelLight.enabled);
            // With the camera about 12 m behind the player, it is near z 48 here, inside the box's
            // z 30 to 50. At z 75 it is near 63, outside.
            DriveTo(p1, 60f);
            // z 60 is midway between the keys, so t = 0.5, and the lamp is at its full 2.
            Near(Color.Lerp(Color.red, Color.blue, 0.5f), RenderSettings.ambientSkyColor);
            Assert.Equal(2f, lampLight.intensity, 2);
            Assert.True(tunnelLight.enabled);
            DriveTo(p1, 75f);
            // 5 m into the 10 m fade-out before z 80, so the lamp is back to 1.
            Assert.Equal(1f, lampLight.intensity, 2);
            Assert.False(tunnelLight.enabled);
            DriveTo(p1, 150f);
            // Past the last key its colours hold.
            Near(Color.blue, RenderSettings.ambientSkyColor);
            Near(Color.white, RenderSettings.ambientGroundColor);
            Assert.Equal(0f, lampLight.intensity);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void AHitVehicleBlinksAndAnInvulnerableOneGlowsThroughItsGradient()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false);
            PlayerInformation p1 = PlayerInformation.playerOne;
            p1.GetComponent<Rigidbody>().useGravity = false;
            // The buggy's paint glows through its emission; the flash effect drives it.
            Renderer paint = p1.transform.Find("Body").GetComponent<Renderer>();
            Gradient invul = p1.GetComponent<FlashEffect>().InvulGradient;
            EngineDriver.RunFrames(2);
            // Emission must be on, or the emission colour would never show.
            Assert.True(paint.materials[0].IsKeywordEnabled("_EMISSION"));

            // A hit flashes it white, fading back within half a second.
            p1.GetComponent<Damageable>().Damage(10f, Damageable.DamageType.enemy);
            EngineDriver.RunFrames(2);
            Assert.True(paint.materials[0].GetColor("_EmissionColor").r > 0.8f);
            EngineDriver.RunSeconds(0.6f);
            Assert.True(paint.materials[0].GetColor("_EmissionColor").r < 0.1f);

            // The invulnerability power-up: hits do nothing and the paint runs through the gradient.
            PowerUp power = p1.gameObject.AddComponent<PowerUp>();
            power.Params = new PowerUp.PowerUpParameters { PUType = PowerUp.PowerUpType.Invulnerable, Lifetime = 2f };
            EngineDriver.RunFrames(2);
            p1.GetComponent<Damageable>().Damage(10f, Damageable.DamageType.enemy);
            // Health is 100 - 10 from the earlier hit. The hit under the power-up takes nothing.
            Assert.Equal(90f, p1.Health);
            HashSet<Color> seen = new HashSet<Color>();
            for (int i = 0; i < 20; i++)
            {
                EngineDriver.RunFrame();
                Color c = paint.materials[0].GetColor("_EmissionColor");
                // Each frame's colour must match the gradient at one of 101 samples, from 0 to 1
                // in steps of 0.01.
                Assert.Contains(Enumerable.Range(0, 101), k => Close(invul.Evaluate(k / 100f), c));
                seen.Add(c);
            }
            // More than 10 distinct colours in 20 frames shows the glow moves through the gradient
            // rather than holding one colour.
            Assert.True(seen.Count > 10);
            EngineDriver.RunSeconds(2f);
            // After the 2 s lifetime the glow is black and hits count again: 90 - 10 = 80.
            Assert.Equal(Color.black, paint.materials[0].GetColor("_EmissionColor"));
            p1.GetComponent<Damageable>().Damage(10f, Damageable.DamageType.enemy);
            Assert.Equal(80f, p1.Health);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void ARammedCrateBreaksIntoDebrisCappedByTheManagerThatDecays()
        {
            VehicleWorld.Fresh();
            // A crate of three boards and a hidden anchor; the manager already holds all but one of its real debris.
            GameObject crate = new GameObject("Crate");
            // The crate is inactive until the boards and anchor are in, so its components see them
            // all when they wake.
            crate.SetActive(false);
            crate.transform.position = new Vector3(0f, 1f, 20f);
            crate.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
            crate.AddComponent<Damageable>().InitialHealth = 10f;
            crate.AddComponent<Destructable>();
            List<Transform> boards = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                GameObject board = new GameObject("Board" + i);
                board.transform.SetParent(crate.transform, false);
                board.transform.localPosition = new Vector3(i - 1f, 0f, 0.5f);
                board.AddComponent<MeshRenderer>();
                board.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.2f);
                boards.Add(board.transform);
            }
            GameObject anchor = new GameObject("Anchor");
            anchor.transform.SetParent(crate.transform, false);
            crate.SetActive(true);
            // These 49 plus the crate's one real board fill the cap, so ShouldSpawnDebris is false
            // afterwards.
            for (int i = 0; i < 49; i++)
            {
                DebrisManager.Instance.DebrisCreated();
            }
            Rigidbody ram = new GameObject("Ram").AddComponent<Rigidbody>();
            ram.useGravity = false;
            ram.velocity = new Vector3(0f, 0f, 20f);
            EngineDriver.RunFrame();

            Damageable crateHealth = crate.GetComponent<Damageable>();
            // The blow comes from a body moving +z at 20 and lands at z 19, so boards starting at
            // z 20.5 must end beyond it.
            crateHealth.SetLastBlow(ram, new Vector3(0f, 1f, 19f));
            // 20 damage against 10 health breaks the crate.
            crateHealth.Damage(20f, Damageable.DamageType.playerOne);
            EngineDriver.RunFrames(10);
            // A destroyed Unity object compares equal to null only through Unity's own ==, so
            // these checks use == rather than Assert.Null.
            Assert.True(crate == null);
            Assert.True(anchor == null);
            // One board got a real body, the rest fly on pseudo physics; all are debris, pushed away from the hit.
            int real = 0;
            foreach (Transform board in boards)
            {
                Assert.Null(board.parent);
                Assert.Equal(LayerMask.NameToLayer("Debris"), board.gameObject.layer);
                Assert.True(board.position.z > 20.5f);
                Rigidbody body = board.GetComponent<Rigidbody>();
                if (body != null)
                {
                    real++;
                    Assert.True(body.velocity.z > 0f);
                }
                else
                {
                    Assert.NotNull(board.GetComponent<PseudoPhysics>());
                }
            }
            Assert.Equal(1, real);
            Assert.False(DebrisManager.Instance.ShouldSpawnDebris());
            // After four seconds the debris is gone and its place under the cap is free again.
            EngineDriver.RunSeconds(4f);
            foreach (Transform board in boards)
            {
                Assert.True(board == null);
            }
            Assert.True(DebrisManager.Instance.ShouldSpawnDebris());
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void AnEventClusterSpawnsItsPooledEffectsWhichPlayAndRecycleThemselves()
        {
            VehicleWorld.Fresh();
            // A hit effect: a spark burst and one of two crack sounds at a random pitch, gone after a second.
            GameObject effectRoot = new GameObject("HitEffect");
            effectRoot.SetActive(false);
            AudioSource effectAudio = effectRoot.AddComponent<AudioSource>();
            effectAudio.playOnAwake = false;
            GameObject sparks = new GameObject("Sparks");
            sparks.transform.SetParent(effectRoot.transform, false);
            AudioVisualEffect av = effectRoot.AddComponent<AudioVisualEffect>();
            av.Particles = new ParticleSystem[] { sparks.AddComponent<ParticleSystem>() };
            av.DecayTime = 1f;
            AudioClip[] cracks = { AudioClip.Create("Crack1", 44100, 1, 44100, false), AudioClip.Create("Crack2", 44100, 1, 44100, false) };
            av.SoundVariants = cracks;
            av.SoundPitchRange = new Vector2(0.9f, 1.1f);
            GameObject effect = EngineDriver.MakePrefab(effectRoot);
            // A cluster setting the effect off 2 m ahead of itself after half a second.
            GameObject clusterRoot = new GameObject("ExplosionCluster");
            clusterRoot.SetActive(false);
            EventCluster cluster = clusterRoot.AddComponent<EventCluster>();
            cluster.SpawnEvents = new EventCluster.EventSpawn[] { new EventCluster.EventSpawn { SpawnedPrefab = effect, PositionOffset = new Vector3(0f, 0f, 2f), SpawnDelay = 0.5f } };
            GameObject clusterPrefab = EngineDriver.MakePrefab(clusterRoot);

            // Turned 90° about y, so 2 m ahead of the cluster is +x: 10 + 2 = 12.
            GameObject spawned = clusterPrefab.Spawn(new Vector3(10f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f));
            // 0.3 s is before the 0.5 s delay, and 0.6 s is past it.
            EngineDriver.RunSeconds(0.3f);
            Assert.Empty(Object.FindObjectsOfType<AudioVisualEffect>());
            EngineDriver.RunSeconds(0.3f);
            AudioVisualEffect played = Assert.Single(Object.FindObjectsOfType<AudioVisualEffect>());
            Near(new Vector3(12f, 0f, 0f), played.transform.position);
            AudioSource sound = played.GetComponent<AudioSource>();
            Assert.True(sound.isPlaying);
            Assert.Contains(sound.clip, cracks);
            Assert.InRange(sound.pitch, 0.9f, 1.1f);
            Assert.True(played.GetComponentInChildren<ParticleSystem>().isPlaying);
            // The cluster went back to its pool once it had spawned everything; the effect after its decay time.
            Assert.False(spawned.activeSelf);
            EngineDriver.RunSeconds(1f);
            Assert.False(played.gameObject.activeSelf);
            // The objects are recycled, not destroyed: each prefab's next Spawn hands back the
            // same object, and the effect plays its sound again.
            Assert.Same(spawned, clusterPrefab.Spawn(Vector3.zero));
            Assert.Same(played.gameObject, effect.Spawn(new Vector3(0f, 0f, 5f)));
            Assert.True(sound.isPlaying);
            VehicleWorld.AssertNoExceptions();
        }

        static AudioClip Clip(string name, float seconds)
        {
            // At 1000 samples a second, the clip lasts the given seconds.
            AudioClip clip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
            clip.name = name;
            return clip;
        }

        // The clip now heard: of the sources past their start, the one that started last.
        static AudioSource Heard(AudioSource[] sources)
        {
            AudioSource heard = null;
            foreach (AudioSource s in sources)
            {
                if (s.isPlaying && s.time > 0f && (heard == null || s.time < heard.time))
                {
                    heard = s;
                }
            }
            return heard;
        }

        [Fact]
        public void TheLevelMusicPlaysItsIntroThenShuffledLoopsAndSwitchesPausesAndFades()
        {
            VehicleWorld.Fresh();
            ScenePreloader.sLoadingScreenVisible = false;
            AudioMixerGroup musicGroup = ((AudioMixer)Resources.Load("Main")).FindMatchingGroups("Music")[0];
            GameObject go = new GameObject("MusicManager");
            go.SetActive(false);
            // Two sources, so one clip can start while the other ends.
            AudioSource[] sources = { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
            foreach (AudioSource s in sources)
            {
                s.playOnAwake = false;
                s.outputAudioMixerGroup = musicGroup;
            }
            MusicManager music = go.AddComponent<MusicManager>();
            music.Intro = Clip("Intro", 3f);
            music.Loops = new AudioClip[] { Clip("LoopA", 4f), Clip("LoopB", 5f), Clip("LoopC", 6f) };
            AudioSource alternative = new GameObject("PauseMusic").AddComponent<AudioSource>();
            alternative.playOnAwake = false;
            alternative.loop = true;
            alternative.volume = 0f;
            alternative.clip = Clip("PauseLoop", 10f);
            music.AlternativeMusic = alternative;
            go.SetActive(true);

            // The intro, then each loop once in some order, then again each once; the two sources take turns.
            List<string> heard = new List<string>();
            AudioSource last = null;
            // The run must cover the 3 s intro plus two rounds of 4 + 5 + 6 s, 33 s in all, with a
            // second to spare.
            for (int i = 0; i < 60 * 34; i++)
            {
                EngineDriver.RunFrame();
                AudioSource now = Heard(sources);
                if (now != null && now != last)
                {
                    heard.Add(now.clip.name);
                    last = now;
                }
            }
            Assert.True(heard.Count >= 7, string.Join(",", heard));
            Assert.Equal("Intro", heard[0]);
            // The lists are sorted because each round's order is shuffled.
            Assert.Equal(new[] { "LoopA", "LoopB", "LoopC" }, heard.GetRange(1, 3).OrderBy(n => n));
            Assert.Equal(new[] { "LoopA", "LoopB", "LoopC" }, heard.GetRange(4, 3).OrderBy(n => n));

            // The pause menu fades over to the alternative music within half a second, and back.
            music.SwitchBetweenAlternativeMusic(true);
            EngineDriver.RunSeconds(0.6f);
            Assert.True(alternative.isPlaying);
            Assert.True(alternative.volume > 0.95f);
            Assert.Equal(0f, sources[0].volume);
            Assert.Equal(0f, sources[1].volume);
            music.SwitchBetweenAlternativeMusic(false);
            EngineDriver.RunSeconds(0.6f);
            Assert.False(alternative.isPlaying);
            Assert.True(sources[0].volume > 0.95f);

            // Paused mid-clip, the music holds its place and goes on from it.
            while (Heard(sources).time < 1f || Heard(sources).time > Heard(sources).clip.length - 2f)
            {
                EngineDriver.RunFrame();
            }
            AudioSource playing = Heard(sources);
            music.PauseMusic();
            float at = playing.time;
            EngineDriver.RunSeconds(3f);
            Assert.Null(Heard(sources));
            Assert.Equal(at, playing.time, 3);
            music.UnPauseMusic();
            EngineDriver.RunSeconds(0.5f);
            Assert.Same(playing, Heard(sources));
            Assert.Equal(at + 0.5f, playing.time, 1);

            // The volume setting goes to the mixer; at the end of the level the music fades out in a second.
            music.SetMusicVolume(-12f);
            float volume;
            musicGroup.audioMixer.GetFloat("MusicVolume", out volume);
            Assert.Equal(-12f, volume);
            music.StartCoroutine(music.FadeoutLevelMusic());
            EngineDriver.RunSeconds(0.5f);
            // The fade lasts a second, so at 0.5 s the volume is about half.
            Assert.InRange(sources[0].volume, 0.4f, 0.6f);
            EngineDriver.RunSeconds(0.6f);
            Assert.Equal(0f, sources[0].volume);
            Assert.Equal(0f, sources[1].volume);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void MenuSoundsPlayOnSelectBackAndDeleteWithoutStacking()
        {
            VehicleWorld.Fresh();
            GameObject go = new GameObject("MenuSoundPlayer");
            go.SetActive(false);
            MenuSoundPlayer player = go.AddComponent<MenuSoundPlayer>();
            player.BackSoundSource = go.AddComponent<AudioSource>();
            player.BackSoundSource.clip = Clip("Back", 0.5f);
            player.DeleteSoundSource = go.AddComponent<AudioSource>();
            player.DeleteSoundSource.clip = Clip("Delete", 0.5f);
            player.SelectionVertAudioSource = go.AddComponent<AudioSource>();
            player.ChangeSelectionVertSounds = new AudioClip[] { Clip("Tick1", 0.3f), Clip("Tick2", 0.3f) };
            player.SelectionHorAudioSource = go.AddComponent<AudioSource>();
            player.ChangeSelectionHorSounds = new AudioClip[] { Clip("Slide", 0.3f) };
            player.DingAudioSource = go.AddComponent<AudioSource>();
            foreach (AudioSource s in go.GetComponents<AudioSource>())
            {
                s.playOnAwake = false;
            }
            go.SetActive(true);
            // A second copy (the next menu scene's) removes itself.
            GameObject copy = new GameObject("MenuSoundPlayer");
            // AddComponent on an active object runs Awake at once, so the copy is already gone on
            // the next line.
            copy.AddComponent<MenuSoundPlayer>();
            Assert.True(copy == null);
            Assert.Same(player, MenuSoundPlayer.instance);

            MenuSoundPlayer.instance.PlaySelect();
            AudioSource select = player.SelectionVertAudioSource;
            Assert.True(select.isPlaying);
            Assert.Contains(select.clip, player.ChangeSelectionVertSounds);
            Assert.InRange(select.pitch, 0.8f, 1f);
            // Scrolling on while the tick sounds does not restart it.
            EngineDriver.RunSeconds(0.1f);
            float at = select.time;
            MenuSoundPlayer.instance.PlaySelect();
            // The playing tick is not restarted, so its time is unchanged to three decimals.
            Assert.Equal(at, select.time, 3);
            EngineDriver.RunSeconds(0.4f);
            Assert.False(select.isPlaying);

            MenuSoundPlayer.instance.PlayBack();
            Assert.True(player.BackSoundSource.isPlaying);
            Assert.InRange(player.BackSoundSource.pitch, 0.8f, 1f);
            MenuSoundPlayer.instance.PlayDelete();
            Assert.True(player.DeleteSoundSource.isPlaying);
            // Delete must play only its own source, not the horizontal slide.
            Assert.False(player.SelectionHorAudioSource.isPlaying);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void AnEnvironmentalShakeRumblesThePadsAlongItsCurvesShakesTheCameraAndEnds()
        {
            VehicleWorld.Fresh();
            FollowTargetCamera follow = CameraRig();
            Arrow(new Vector3(0f, 5f, 0f), new Vector3(0f, 8f, -12f), 0f, 40f);
            VehicleWorld.Spawn(false);
            PlayerInformation.playerOne.GetComponent<Rigidbody>().useGravity = false;
            Joystick pad = Pad();
            EngineDriver.RunFrames(2);

            GameObject quake = new GameObject("Quake");
            quake.SetActive(false);
            EnvironmentalShake shake = quake.AddComponent<EnvironmentalShake>();
            shake.Duration = 1f;
            // The left motor runs from 1 down to 0 over the second, so it is 0.5 halfway. The
            // right motor holds at 0.4.
            shake.LeftMotorLevel = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            shake.RightMotorLevel = AnimationCurve.Linear(0f, 0.4f, 1f, 0.4f);
            quake.SetActive(true);
            EngineDriver.RunSeconds(0.5f);
            Assert.InRange(pad.GetVibration(0), 0.45f, 0.55f);
            Assert.Equal(0.4f, pad.GetVibration(1), 3);
            Assert.True(follow.Cam.transform.localPosition.magnitude > 0.01f);
            EngineDriver.RunSeconds(0.6f);
            // Once its duration is over, the shake destroys its own object and the rumble stops.
            Assert.True(quake == null);
            Assert.Equal(0f, pad.GetVibration(0));
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TheGunsContinuousSoundFadesInCrossFadesToTheAlternativeAndFadesOut()
        {
            VehicleWorld.Fresh();
            GameObject go = new GameObject("Minigun");
            AudioSource loop = go.AddComponent<AudioSource>();
            AudioSource loopDD = go.AddComponent<AudioSource>();
            foreach (AudioSource s in new[] { loop, loopDD })
            {
                s.playOnAwake = false;
                s.loop = true;
                s.volume = 0f;
                // Each source starts silent at 0.7 pitch, so the rise to full volume and pitch can
                // be seen.
                s.pitch = 0.7f;
            }
            loop.clip = Clip("Rattle", 1f);
            loopDD.clip = Clip("RattleDD", 1f);
            ContinuousSound sound = go.AddComponent<ContinuousSound>();
            sound.MaxAudioVolume = 0.8f;
            sound.TargetAudioSource = loop;
            sound.TargetAudioSourceAlternative = loopDD;

            // Firing: the rattle plays and rises to its volume and full pitch in under half a second.
            sound.SetSoundState(true);
            EngineDriver.RunSeconds(0.5f);
            Assert.True(loop.isPlaying);
            // MaxAudioVolume is 0.8, with a little margin allowed above it.
            Assert.InRange(loop.volume, 0.8f, 0.84f);
            Assert.Equal(1f, loop.pitch);
            // Double damage cross-fades to its own rattle.
            sound.SetAlternativeSoundState(true);
            EngineDriver.RunSeconds(0.5f);
            Assert.False(loop.isPlaying);
            Assert.True(loopDD.isPlaying);
            Assert.InRange(loopDD.volume, 0.8f, 0.84f);
            // Ceasing fire winds it down and stops it.
            sound.SetSoundState(false);
            EngineDriver.RunSeconds(0.5f);
            Assert.False(loopDD.isPlaying);
            // The pitch winds back down to the 0.7 it started at.
            Assert.Equal(0.7f, loopDD.pitch, 3);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void SpawnersReplaceThemselvesWithTheirPrefabAndTheRandomOneAvoidsRepeats()
        {
            VehicleWorld.Fresh();
            GameObject parent = new GameObject("Props");
            GameObject lampRoot = new GameObject("Lamp");
            lampRoot.SetActive(false);
            GameObject lampPrefab = EngineDriver.MakePrefab(lampRoot);
            GameObject spawnerGo = new GameObject("LampSpawner");
            spawnerGo.SetActive(false);
            spawnerGo.transform.SetParent(parent.transform, false);
            spawnerGo.transform.localPosition = new Vector3(3f, 0f, 7f);
            spawnerGo.AddComponent<PrefabSpawner>().prefab = lampPrefab;
            spawnerGo.SetActive(true);
            // In one frame the spawner puts the lamp in its own place under the same parent, then
            // destroys itself.
            EngineDriver.RunFrame();
            Assert.True(spawnerGo == null);
            Transform lamp = Assert.Single(parent.transform.Cast<Transform>());
            Assert.Equal("Lamp(Clone)", lamp.name);
            Near(new Vector3(3f, 0f, 7f), lamp.position);

            // The slot machine's music spawner: never the same tune twice in a row.
            GameObject[] tunes = new GameObject[3];
            for (int i = 0; i < tunes.Length; i++)
            {
                GameObject tune = new GameObject("Tune" + i);
                tune.SetActive(false);
                tunes[i] = EngineDriver.MakePrefab(tune);
            }
            Transform jukebox = new GameObject("Jukebox").transform;
            GameObject musicGo = new GameObject("RandomMusic");
            musicGo.SetActive(false);
            musicGo.transform.SetParent(jukebox, false);
            RandomPrefabSpawner random = musicGo.AddComponent<RandomPrefabSpawner>();
            random.Prefabs = tunes;
            random.DestroyAfterSpawn = false;
            random.SpawnOnAwake = false;
            musicGo.SetActive(true);
            string previous = null;
            for (int i = 0; i < 6; i++)
            {
                // Each call adds one child to the jukebox, and the newest child must differ from
                // the one before.
                random.SpawnNewDelayed(0.5f);
                EngineDriver.RunSeconds(0.4f);
                Assert.Equal(i + 1, jukebox.childCount);
                EngineDriver.RunSeconds(0.2f);
                string name = jukebox.GetChild(jukebox.childCount - 1).name;
                Assert.NotEqual(previous, name);
                previous = name;
            }
            VehicleWorld.AssertNoExceptions();
        }
    }
}
