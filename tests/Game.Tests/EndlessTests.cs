using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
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
        public void TheRunEndsOnceWithTheCompleteScreen()
        {
            LoadEndlessTrack();
            GameObject completeScreen = EndlessModeManager.Instance.CompleteScreen;
            Assert.False(completeScreen.activeSelf);

            EndlessModeManager.Instance.GameFinished();
            Assert.True(completeScreen.activeSelf);
            completeScreen.SetActive(false);
            EndlessModeManager.Instance.GameFinished();
            Assert.False(completeScreen.activeSelf);
        }
    }
}
