// Scene "endlessTrack": the track built from one plain straight tile, its camera arrows, the wave
// countdown, the enemy spawner, the barn's slot machine and the endless run's manager.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class EndlessTrackScene
{
    public static void Build()
    {
        new GameObject("Sectormap").AddComponent<Sectormap>();
        new GameObject("CameraArrowManager").AddComponent<CameraArrowManager>();

        EnemyDistributionSystem enemies = new GameObject("EnemyDistributionSystem").AddComponent<EnemyDistributionSystem>();
        enemies.TESTLevel = -1;
        NPCSpawn spawn = EndlessPrefabs.MakeEnemySpawn();
        enemies.SpawnableNormalEnemies = new[] { new SpawnableEnemy { SpawnPrefab = spawn, RelativeSpawnProbability = 1, MinLevel = 0, MaxLevel = 100 } };
        enemies.SpawnableLargeEnemies = new SpawnableEnemy[0];
        enemies.HealthEnemySpwanPercentages = new[] { 0.5f, 1f };

        GameObject factoryObject = new GameObject("TrackFactory");
        factoryObject.SetActive(false);
        TrackFactory factory = factoryObject.AddComponent<TrackFactory>();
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
        factoryObject.SetActive(true);

        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();

        GameObject completeScreen = new GameObject("CompleteScreen", typeof(RectTransform));
        completeScreen.transform.SetParent(canvas.transform, false);
        completeScreen.SetActive(false);

        EndlessModeManager manager = new GameObject("EndlessModeManager").AddComponent<EndlessModeManager>();
        manager.WaveCountdown = MakeCountdown(canvas.transform);
        manager.CompleteScreen = completeScreen;
        SlotMachinePrefabs.MakeSlotMachine(canvas.transform, manager.WaveCountdown);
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
