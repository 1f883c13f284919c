// The bosses as their levels hold them: the Mantis (trailers, fortress, head), the Wellnesstrain's Metalcount, the Titancount's first phases and the props their scripts switch.
using UnityEngine;

public static partial class Enemies
{
    /// <summary>
    /// The Mantis, facing the players and driving on ahead of them (against its forward): three
    /// trailers nearest the players (two chains each break the ramp open and drop its tubes; the
    /// first trailer's chains unlock when a player drives up to it, the others' with the phase),
    /// the lava fortress of five modules, and the head on two wheels. Built active in the level.
    /// </summary>
    public static MantisMain Mantis(Vector3 position)
    {
        GameObject root = Root("Mantis");
        root.tag = "enemy";
        root.transform.position = position;
        // Facing the players down the track.
        root.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        MantisMain main = root.AddComponent<MantisMain>();
        main.PhaseDistances = new[] { 40f, 36f, 32f, 28f, 24f };
        // Slower the farther it is beyond its gap; at 20 m beyond, it waits.
        main.SpeedOverDistance = AnimationCurve.Linear(-20f, 30f, 20f, 0f);
        main.FinalCollider = Child(root, "FinalCollider", new Vector3(0f, 0f, -12f));
        main.FinalCollider.AddComponent<BoxCollider>().size = new Vector3(40f, 10f, 2f);
        main.CompleteScreen = Child(root, "CompleteScreen", Vector3.zero);
        main.CompleteScreen.SetActive(false);
        main.CompleteTitle = Child(root, "CompleteTitle", Vector3.zero).AddComponent<Animator>();

        GameObject detachedRamp = Root("DetachedRamp");
        detachedRamp.AddComponent<MantisDetachedRamp>();
        detachedRamp = EngineDriver.MakePrefab(detachedRamp);
        GameObject tubeExplosion = Prop("TubeExplosion", typeof(AudioSource));
        MantisTrailer[] trailers = new MantisTrailer[3];
        for (int i = 0; i < 3; i++)
        {
            trailers[i] = Trailer(root, main, i, new Vector3(0f, 0f, 30f - 10f * i), detachedRamp, tubeExplosion);
        }
        trailers[0].ActivateTurretsOnAwake = true;
        // The first trailer's chains open up when a player reaches its ramp.
        GameObject zone = Child(trailers[0].gameObject, "MakeVulnerable", new Vector3(0f, 0f, 10f));
        BoxCollider zoneBox = zone.AddComponent<BoxCollider>();
        zoneBox.isTrigger = true;
        zoneBox.size = new Vector3(40f, 10f, 4f);
        MantisMakeVulnerable vulnerable = zone.AddComponent<MantisMakeVulnerable>();
        vulnerable.lock1 = trailers[0].transform.Find("ChainL").GetComponent<Damageable>();
        vulnerable.lock2 = trailers[0].transform.Find("ChainR").GetComponent<Damageable>();
        main.TrailerDamageZones = new[]
        {
            trailers[1].transform.Find("ChainL").GetComponent<Damageable>(), trailers[1].transform.Find("ChainR").GetComponent<Damageable>(),
            trailers[2].transform.Find("ChainL").GetComponent<Damageable>(), trailers[2].transform.Find("ChainR").GetComponent<Damageable>()
        };

        main.Fortress = Fortress(root, main, Vector3.zero);
        MantisHead(root, main, new Vector3(0f, 0f, -10f));
        root.SetActive(true);
        return main;
    }

    /// <summary>
    /// One trailer: wheel animator, ramp (its animation events on MantisRamp), three locked tubes,
    /// the block collider, turrets with their guns (blown up when the ramp opens), the physical
    /// trailer it leaves behind and its two locked chains.
    /// </summary>
    static MantisTrailer Trailer(GameObject root, MantisMain main, int index, Vector3 localPosition, GameObject detachedRamp, GameObject tubeExplosion)
    {
        GameObject go = Child(root, "Trailer" + index, localPosition);
        go.AddComponent<Animator>();
        MantisTrailer trailer = go.AddComponent<MantisTrailer>();
        trailer.BossObject = main;
        trailer.ReleaseTubesAudio = go.AddComponent<AudioSource>();

        GameObject ramp = Child(go, "Ramp", new Vector3(0f, 0f, 4f));
        ramp.AddComponent<AudioSource>();
        trailer.RampAnimator = ramp.AddComponent<Animator>();
        MantisRamp mantisRamp = ramp.AddComponent<MantisRamp>();
        mantisRamp.DetachedRampPrefab = detachedRamp;
        mantisRamp.Dust = Child(ramp, "Dust", Vector3.zero).AddComponent<ParticleSystem>();
        mantisRamp.MovementDust = new[] { Child(ramp, "MovementDust", Vector3.zero).AddComponent<ParticleSystem>() };
        mantisRamp.OpenSound = Clip();
        mantisRamp.HitGroundSound = Clip();

        trailer.Tubes = new GameObject[3];
        for (int k = 0; k < 3; k++)
        {
            GameObject tube = Child(go, "Tube" + k, new Vector3(3f * k - 3f, 1f, 0f));
            tube.AddComponent<BoxCollider>().enabled = false;
            Damageable d = tube.AddComponent<Damageable>();
            d.InitialHealth = 10f;
            d.SetInvincible(true);
            Destroyer(tube, tubeExplosion);
            trailer.Tubes[k] = tube;
        }
        trailer.BlockCollider = Child(go, "BlockCollider", new Vector3(0f, 1f, 3f));
        trailer.BlockCollider.AddComponent<BoxCollider>().size = new Vector3(8f, 3f, 1f);
        trailer.AnimatedTrailerParts = new[] { Child(go, "AnimatedTrailer", Vector3.zero) };
        trailer.PhysicalTrailer = Child(go, "PhysicalTrailer", Vector3.zero);
        trailer.PhysicalTrailer.AddComponent<Rigidbody>();
        MantisDetachingTrailer detaching = trailer.PhysicalTrailer.AddComponent<MantisDetachingTrailer>();
        detaching.Parent = main;
        detaching.TrailerSpeedOverTime = AnimationCurve.Linear(0f, 1f, 2f, 0f);
        detaching.DetachSound = trailer.PhysicalTrailer.AddComponent<AudioSource>();
        trailer.PhysicalTrailer.SetActive(false);

        GameObject turrets = Child(go, "Turrets", new Vector3(0f, 3f, 0f));
        trailer.Turrets = turrets.AddComponent<Animator>();
        MantisTurret mantisTurret = turrets.AddComponent<MantisTurret>();
        mantisTurret.MaxShootingDistance = 60f;
        trailer.TurretGuns = new[] { Gun(turrets, "MantisTurretGunL", 0.5f), Gun(turrets, "MantisTurretGunR", 0.5f) };
        mantisTurret.Guns = new IAbstractGun[] { trailer.TurretGuns[0], trailer.TurretGuns[1] };
        trailer.ExplodingTurrets = turrets.AddComponent<VehicleDestroyAnimation>();
        trailer.ExplodingTurrets.SpawnOnExplosion = new[] { Prop("TurretExplosion", typeof(AudioSource)) };
        trailer.ExplodingTurrets.ExplosionPositions = new Vector3[0];
        trailer.ExplodingTurrets.ExplosionParts = new VehicleDestroyAnimation.DebrisPart[0];
        trailer.ExplodingTurrets.DetachAndPreserveObjects = new GameObject[0];

        foreach (string side in new[] { "ChainL", "ChainR" })
        {
            GameObject chain = Child(go, side, new Vector3(side == "ChainL" ? -3f : 3f, 1f, -4f));
            chain.AddComponent<BoxCollider>();
            Damageable d = chain.AddComponent<Damageable>();
            d.InitialHealth = 30f;
            d.SetInvincible(true);
            d.mOnDeath.AddListener(trailer.BreakChain);
        }
        return trailer;
    }

    /// <summary>
    /// The lava fortress: five modules (each a lava quencher behind a door, hit only while it
    /// refills), two grenadiers, the tumbling jaw it leaves when it falls, and its patterns.
    /// </summary>
    static MantisFortressMain Fortress(GameObject root, MantisMain main, Vector3 localPosition)
    {
        GameObject go = Child(root, "Fortress", localPosition);
        MantisFortressMain fortress = go.AddComponent<MantisFortressMain>();
        fortress.MantisMainObject = main;
        fortress.DestroySound = go.AddComponent<AudioSource>();
        GameObject pivot = Child(go, "TumblePivot", new Vector3(0f, 2f, 0f));
        GameObject tumble = Child(pivot, "Tumble", Vector3.zero);
        fortress.MantisTumblePivot = pivot.transform;
        fortress.MantisTumble = tumble.AddComponent<Animator>();
        fortress.MantisJaw = Child(tumble, "Jaw", Vector3.zero).AddComponent<Animator>();
        MantisTumble mantisTumble = tumble.AddComponent<MantisTumble>();
        mantisTumble.InitSpeed = 10f;
        mantisTumble.MantisJaw = fortress.MantisJaw;
        mantisTumble.SteamParticles = new[] { Child(tumble, "Steam", Vector3.zero).AddComponent<ParticleSystem>() };
        mantisTumble.enabled = false;
        fortress.ExplosionPrefab = Prop("FortressExplosion", typeof(AudioSource));
        fortress.ExplosionPositions = new[] { Child(go, "Explosion0", new Vector3(-6f, 3f, 0f)).transform, Child(go, "Explosion1", new Vector3(6f, 3f, 0f)).transform };

        fortress.Modules = new MantisFortressModule[5];
        for (int k = 0; k < 5; k++)
        {
            GameObject module = Child(go, "Module" + k, new Vector3(6f * k - 12f, 2f, 0f));
            module.AddComponent<BoxCollider>();
            Damageable d = module.AddComponent<Damageable>();
            d.InitialHealth = 20f;
            d.SetInvincible(true);
            d.mOnDeath.AddListener(fortress.OnModuleDestroyed);
            MantisFortressModule m = module.AddComponent<MantisFortressModule>();
            m.LavaQuencher = Gun(module, "LavaQuencher", 0.3f);
            m.Door = Child(module, "Door", Vector3.zero).AddComponent<Animator>();
            m.Canon = Child(module, "Canon", Vector3.zero).AddComponent<Animator>();
            m.Clap = Child(module, "Clap", Vector3.zero).AddComponent<Animator>();
            m.LavaFlow = Child(module, "LavaFlow", Vector3.zero);
            m.LavaFlow.SetActive(false);
            fortress.Modules[k] = m;
        }
        fortress.Grenadiers = new IAbstractGun[] { Gun(go, "GrenadierL", 1f), Gun(go, "GrenadierR", 1f) };

        // All modules fire for two seconds, then all refill for two.
        bool[] all = { true, true, true, true, true };
        bool[] none = { false, false, false, false, false };
        MantisFortressMain.ShootingState[] patterns =
        {
            new MantisFortressMain.ShootingState { duration = 2f, moduleShooting = all, moduleRefill = none },
            new MantisFortressMain.ShootingState { duration = 2f, moduleShooting = none, moduleRefill = all }
        };
        fortress.FortressPatterns_easy = patterns;
        fortress.FortressPatterns_normal = patterns;
        fortress.FortressPatterns_hard = patterns;

        VehicleDestroyAnimation destroy = go.AddComponent<VehicleDestroyAnimation>();
        destroy.SpawnOnExplosion = new[] { fortress.ExplosionPrefab };
        destroy.ExplosionPositions = new Vector3[0];
        destroy.ExplosionParts = new VehicleDestroyAnimation.DebrisPart[0];
        destroy.DetachAndPreserveObjects = new GameObject[0];
        return fortress;
    }

    /// <summary>
    /// The head: its animators (the head's animation events reach MantisHead through the key
    /// forwarder), two wheels that are its health, the log patterns and log drop, the bomb cannon
    /// and its death explosions.
    /// </summary>
    static MantisHead MantisHead(GameObject root, MantisMain main, Vector3 localPosition)
    {
        GameObject go = Child(root, "Head", localPosition);
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        MantisHead head = go.AddComponent<MantisHead>();
        head.MantisMainObject = main;
        head.IdleTime = 1f;
        head.ThreatTime = 1f;
        GameObject model = Child(go, "HeadModel", new Vector3(0f, 4f, 0f));
        head.HeadAnimator = model.AddComponent<Animator>();
        MantisHeadAnimKeyForwarder forwarder = model.AddComponent<MantisHeadAnimKeyForwarder>();
        forwarder.MantisHeadObject = head;
        forwarder.AudioSources = new AudioSource[0];
        head.WoodPileAnimator = Child(go, "WoodPile", new Vector3(0f, 3f, -3f)).AddComponent<Animator>();
        head.ArmAnimator_L = Child(go, "ArmL", new Vector3(-3f, 3f, 0f)).AddComponent<Animator>();
        head.ArmAnimator_R = Child(go, "ArmR", new Vector3(3f, 3f, 0f)).AddComponent<Animator>();
        foreach (string side in new[] { "WheelL", "WheelR" })
        {
            GameObject wheel = Child(go, side, new Vector3(side == "WheelL" ? -4f : 4f, 1f, 0f));
            wheel.AddComponent<BoxCollider>();
            Damageable d = wheel.AddComponent<Damageable>();
            d.InitialHealth = 60f;
            d.SetInvincible(true);
            d.mOnDeath.AddListener(head.WheelDestroyed);
            d.mOnDamage.AddListener(head.ReceiveDamage);
            if (side == "WheelL")
            {
                head.LeftWheel = d;
            }
            else
            {
                head.RightWheel = d;
            }
        }
        head.NumberOfLogs = 5;
        head.LogSpawnDelay = 0.3f;
        GameObject pattern = Child(go, "LogPattern", new Vector3(0f, 0f, 20f));
        for (int k = 0; k < 3; k++)
        {
            Child(pattern, "Log" + k, new Vector3(8f * k - 8f, 0f, 0f));
        }
        head.LogPatterns = new[] { pattern.transform };
        head.LogDropPrefab = LogDrop();
        head.SlashPoints = new[] { Child(go, "SlashPoint", new Vector3(0f, 0f, 6f)).transform };
        head.SlashHitEffect = Prop("SlashHit", typeof(AudioSource));
        head.Cannon = Gun(model, "HeadCannon", 0.5f);
        head.ShootingInterval = 1f;
        head.AdditionalBombVelocity = 5f;
        head.DeathExplosionPrefab = Prop("HeadExplosion", typeof(AudioSource));
        head.ExplosionPositions = new[] { Child(go, "Explosion0", new Vector3(-3f, 4f, 0f)).transform, Child(go, "Explosion1", new Vector3(3f, 4f, 0f)).transform };
        head.DeathAudio = model.AddComponent<AudioSource>();
        head.AnimationSounds = model.AddComponent<AudioSource>();
        head.ThreatAudioClip = new[] { Clip() };
        head.ThrowAudioClip = new[] { Clip() };
        return head;
    }

    /// <summary>
    /// A falling log (pooled): its shadow shows, the log drops from 60 m and lands, then it returns.
    /// </summary>
    static GameObject LogDrop()
    {
        GameObject root = Root("LogDrop");
        MantisLogImpact impact = root.AddComponent<MantisLogImpact>();
        impact.LogDropTime = 0.5f;
        impact.Speed = 40f;
        impact.ImpactHeight = 0f;
        impact.DecayTimeAfterHit = 2f;
        impact.LogStartLocalPos = new Vector3(0f, 60f, 0f);
        impact.Log = Child(root, "Log", impact.LogStartLocalPos);
        impact.Log.AddComponent<Rigidbody>().isKinematic = true;
        impact.Log.AddComponent<BoxCollider>().enabled = false;
        impact.ImpactPrefab = Prop("LogImpactEffect", typeof(AudioSource));
        impact.ProjectorObject = Child(root, "Projector", Vector3.zero);
        return EngineDriver.MakePrefab(root);
    }
}
