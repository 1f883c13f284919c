// Scene "endlessTrack": the track built from one plain straight tile, its camera arrows, the wave
// countdown, the enemy spawner with its hornets' behaviours, the barn's slot machine and the
// endless run's manager, with the level's parts as riverbed1 builds them: level info, player
// spawns, camera rig, music, HUD, pause menu and complete screen.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class EndlessTrackScene
{
    public static void Build()
    {
        // Roots are built inactive and woken together at the end, as loading a scene does.
        var roots = new List<GameObject>();

        GameObject level = Riverbed1Scene.Root("LevelInfo", roots);
        // No checkpoints on the endless track, so no progress bar.
        level.AddComponent<LevelInfo>().UseProgressBar = false;
        SignalGameManager signal = level.AddComponent<SignalGameManager>();
        signal.SignalOnAwake = GameManagerSignalsEnum.LevelLoaded;
        signal.SignalOnDestroy = GameManagerSignalsEnum.LevelExit;
        level.AddComponent<ProgressTriggerManager>();

        Riverbed1Scene.Root("Sectormap", roots).AddComponent<Sectormap>();
        // The track factory finds the rig's arrow manager on waking.
        GameObject cameraRig = Riverbed1Scene.Root("CameraTarget", roots);
        CameraRig.Build(cameraRig, null);
        KillCameraRig.Add(cameraRig);

        EnemyDistributionSystem enemies = Riverbed1Scene.Root("EnemyDistributionSystem", roots).AddComponent<EnemyDistributionSystem>();
        enemies.TESTLevel = -1;
        // Hornets that hold the left or right lane alongside the players, a lane behind or one ahead, and shoot in bursts.
        GameObject hornet = Enemies.Vehicle();
        GameObject[] behaviours =
        {
            Enemies.ShootingBehaviour("hornet_left", 0f, 0.2f),
            Enemies.ShootingBehaviour("hornet_right", 0f, 0.8f),
            Enemies.ShootingBehaviour("hornet_behind", -0.15f, 0.4f),
            Enemies.ShootingBehaviour("hornet_ahead", 0.3f, 0.6f)
        };
        enemies.SpawnableNormalEnemies = new SpawnableEnemy[behaviours.Length];
        for (int i = 0; i < behaviours.Length; i++)
        {
            NPCSpawn spawn = Enemies.SpawnPoint(hornet, behaviours[i]).GetComponent<NPCSpawn>();
            enemies.SpawnableNormalEnemies[i] = new SpawnableEnemy { SpawnPrefab = spawn, RelativeSpawnProbability = 1, MinLevel = 0, MaxLevel = 100 };
        }
        enemies.SpawnableLargeEnemies = new SpawnableEnemy[0];
        enemies.HealthEnemySpwanPercentages = new[] { 0.5f, 1f };

        TrackFactory factory = Riverbed1Scene.Root("TrackFactory", roots).AddComponent<TrackFactory>();
        factory.IsInitialTrackFactory = true;
        factory.CurrentTileEntry = EndlessPrefabs.MakeTileEntry();
        factory.BarnGatePrefab = EndlessPrefabs.MakeBarn();
        factory.CamArrowPrefab = EndlessPrefabs.MakeCamArrow();
        factory.ArrowDistance = 25f;
        factory.ArrowHeight = 2f;
        factory.ArrowForwardOffset = 5f;
        factory.ArrowSteepness = 0.6f;
        factory.ArrowLength = 30f;
        factory.EnemySpawner = enemies;

        AudioMixer mixer = Resources.Load("Main") as AudioMixer;
        Riverbed1Scene.BuildMusic(roots, mixer, "endless");

        Riverbed1Scene.BuildPlayerSpawns(roots, new Vector3(0, 1, 10));

        GameObject hud = Riverbed1Scene.BuildHud(roots);
        GameObject complete = Riverbed1Scene.BuildCompleteScreen(hud);
        complete.GetComponent<CompleteScreen>().levelSoundMixer = mixer;
        complete.GetComponent<CompleteScreen>().MusicLoop = new[] { Riverbed1Scene.Clip("complete_loop", 20f) };
        Riverbed1Scene.BuildPauseMenu(hud).AudioMixer = mixer;

        GameObject canvas = Riverbed1Scene.Root("Canvas", roots, true);
        canvas.AddComponent<Canvas>();

        EndlessModeManager manager = Riverbed1Scene.Root("EndlessModeManager", roots).AddComponent<EndlessModeManager>();
        manager.WaveCountdown = MakeCountdown(canvas.transform);
        manager.CompleteScreen = complete;
        // Woken last, so that its start gun finds the spawned buggies.
        roots.Add(SlotMachinePrefabs.MakeSlotMachine(canvas.transform, manager.WaveCountdown).gameObject);

        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    /// <summary>
    /// The full-screen wave countdown: titles, wave number, the counting number, its progress ring,
    /// the cog and the beep and start sounds.
    /// </summary>
    public static EndlessModeWaveCountdown MakeCountdown(Transform parent)
    {
        GameObject root = new GameObject("EndlessModeWaveCountdown", typeof(RectTransform));
        root.SetActive(false);
        root.transform.SetParent(parent, false);
        root.AddComponent<CanvasGroup>();
        EndlessModeWaveCountdown countdown = root.AddComponent<EndlessModeWaveCountdown>();
        countdown.WaveText = Text(root, "WaveText");
        countdown.WaveCounter = Text(root, "WaveCounter");
        countdown.GetReady = Text(root, "GetReady");
        countdown.Contdown = Text(root, "Countdown");
        GameObject ring = new GameObject("CountDownProgress", typeof(RectTransform));
        ring.transform.SetParent(root.transform, false);
        countdown.CountDownProgress = ring.AddComponent<Image>();
        countdown.Cog = new GameObject("Cog", typeof(RectTransform));
        countdown.Cog.transform.SetParent(root.transform, false);
        countdown.CountdownSound = root.AddComponent<AudioSource>();
        countdown.StartWaveSound = root.AddComponent<AudioSource>();
        root.SetActive(true);
        return countdown;
    }

    private static TextMeshProUGUI Text(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<TextMeshProUGUI>();
    }
}
