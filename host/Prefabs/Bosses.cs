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

    /// <summary>
    /// The Wellnesstrain's Metalcount on its rails (x -8 and 8): its trigger body (stunned by a
    /// barrel, hurt only while stunned), the shield belt that bombs break, the quencher guns, bomb
    /// dropper and bullet gun, its helpers (hornets, then a spa tank), the last-phase collider and
    /// the end cutscene that finishes the level. Built active in the level.
    /// </summary>
    public static WellnesstrainMetalcount Metalcount(Vector3 position, Shredder shredder)
    {
        GameObject root = Root("Metalcount");
        root.tag = "enemy";
        root.layer = LayerMask.NameToLayer("Vehicle");
        root.transform.position = position;
        root.AddComponent<Rigidbody>().isKinematic = true;
        BoxCollider body = root.AddComponent<BoxCollider>();
        body.isTrigger = true;
        body.center = new Vector3(0f, 3f, 0f);
        body.size = new Vector3(8f, 6f, 8f);
        Damageable damageable = root.AddComponent<Damageable>();
        damageable.InitialHealth = 100000f;
        damageable.SetInvincible(true);
        root.AddComponent<FlashEffect>();
        WellnesstrainMetalcount boss = root.AddComponent<WellnesstrainMetalcount>();
        boss.SpeedOverSignedDistance = AnimationCurve.Linear(-100f, -200f, 100f, 200f);
        boss.StunnedTime = 1f;
        boss.FallBehindTime = 1.5f;
        boss.SpawnDelayTime = 2f;
        boss.LeftRailX = -8f;
        boss.RightRailX = 8f;
        boss.DamageableBody = damageable;
        boss.FlashBody = root.GetComponent<FlashEffect>();

        GameObject belt = Child(root, "Belt", new Vector3(0f, 3f, 0f));
        boss.Belt = belt.transform;
        boss.BeltFlash = Child(belt, "BeltFlash", Vector3.zero).AddComponent<FlashEffect>();
        boss.BeltParticles = Child(belt, "BeltParticles", Vector3.zero).AddComponent<ParticleSystem>();
        boss.BeltDestroyParticles = Child(belt, "BeltDestroyParticles", Vector3.zero).AddComponent<ParticleSystem>();
        boss.BeltSpinningSpeed = 90f;
        boss.IntactShield = Child(belt, "IntactShield", Vector3.zero).AddComponent<MeshRenderer>();
        boss.DamagedShield = Child(belt, "DamagedShield", Vector3.zero).AddComponent<MeshRenderer>();
        boss.DamagedShield.enabled = false;

        boss.Phase1Gun_L = Gun(root, "Phase1GunL", 0.1f);
        boss.Phase1Gun_R = Gun(root, "Phase1GunR", 0.1f);
        boss.Phase2Gun_L = Gun(root, "Phase2GunL", 0.1f);
        boss.Phase2Gun_R = Gun(root, "Phase2GunR", 0.1f);
        boss.Phase1GunParticles_L = boss.Phase1Gun_L.gameObject.AddComponent<ParticleSystem>();
        boss.Phase1GunParticles_R = boss.Phase1Gun_R.gameObject.AddComponent<ParticleSystem>();
        boss.Phase2GunParticles_L = boss.Phase2Gun_L.gameObject.AddComponent<ParticleSystem>();
        boss.Phase2GunParticles_R = boss.Phase2Gun_R.gameObject.AddComponent<ParticleSystem>();
        GameObject dropper = Child(root, "BombDropper", new Vector3(0f, 4f, 0f));
        boss.BombDropper = dropper.AddComponent<VehicleGun>();
        boss.BombDropper.ShootPeriod = 0.3f;
        boss.BombDropper.BulletPrefab = WellnessBomb();
        boss.BombDropper.BulletsFriendly = boss.BombDropper.BulletPrefab;
        boss.BombDropperVelocities = new[] { -6f, 0f, 6f };
        boss.BulletGun = Gun(root, "BulletGun", 0.2f);
        boss.StreamPatterns = new[] { new WellnesstrainMetalcount.QuencherStreamPatterns { duration = 2f, XOffsetOverTime = AnimationCurve.Linear(0f, 0f, 2f, 6f) } };
        boss.BulletShootPatterns = new[] { new WellnesstrainMetalcount.BulletPattern { angles = new[] { -20f, 0f, 20f } } };
        boss.MaxHealth_Easy = 1200f;
        boss.MaxHealth_Medium = 1200f;
        boss.MaxHealth_Hard = 1200f;
        GameObject model = Child(root, "Model", Vector3.zero);
        boss.MetalcountAnimator = model.AddComponent<Animator>();
        model.AddComponent<WellnesstrainAnimKeyForwarder>();
        boss.StompEffectPrefab = Prop("StompEffect", typeof(AudioSource));
        boss.StompPosition = Child(root, "StompPosition", new Vector3(0f, 0f, -4f)).transform;
        boss.ExplosionPrefab = Prop("MetalcountExplosion", typeof(AudioSource));
        boss.ExplosionPosions = new[] { Child(root, "Explosion0", new Vector3(-2f, 4f, 0f)).transform, Child(root, "Explosion1", new Vector3(2f, 4f, 0f)).transform };
        boss.ShredderVehicle = shredder;
        boss.HornetPrefab = Vehicle("hornet");
        boss.SpatankPrefab = Vehicle("spatank", 80f);
        boss.ScreenRelSpawnFrontBack = 0.6f;
        boss.StunnedAudioClips = new[] { Clip() };
        boss.StunnedSounds = root.AddComponent<AudioSource>();
        boss.ShieldDamageAudioClips = new[] { Clip() };
        boss.ShieldDamageSound = belt.AddComponent<AudioSource>();
        boss.ShieldDestroyedAudioClips = new[] { Clip() };
        boss.ShieldDestroyedSound = boss.BeltParticles.gameObject.AddComponent<AudioSource>();
        boss.BombsDropAudioClips = new[] { Clip() };
        boss.BombsDropSound = dropper.AddComponent<AudioSource>();
        boss.Phase3Collider = Child(root, "Phase3Collider", new Vector3(0f, 3f, 0f));
        boss.Phase3Collider.layer = root.layer;
        boss.Phase3Collider.AddComponent<BoxCollider>().size = new Vector3(10f, 6f, 10f);
        boss.Phase3Collider.SetActive(false);

        GameObject cutscene = Child(root, "EndCutscene", Vector3.zero);
        cutscene.SetActive(false);
        cutscene.AddComponent<AudioSource>();
        WellnesstrainEnding ending = cutscene.AddComponent<WellnesstrainEnding>();
        ending.ExplosionPositions = boss.ExplosionPosions;
        ending.Explosions = new[] { boss.ExplosionPrefab, boss.ExplosionPrefab };
        ending.MetalcountAnimator = boss.MetalcountAnimator;
        ending.CompleteScreen = Child(cutscene, "CompleteScreen", Vector3.zero);
        ending.CompleteScreen.SetActive(false);
        ending.CompleteTitle = Child(cutscene, "CompleteTitle", Vector3.zero).AddComponent<Animator>();
        boss.EndCutscene = cutscene;
        root.SetActive(true);
        return boss;
    }

    /// <summary>
    /// The Metalcount's bomb (pooled): blinks down its four-second fuse, bounces off players and
    /// breaks the belt of the boss whose vehicle colliders it explodes among.
    /// </summary>
    static GameObject WellnessBomb()
    {
        GameObject root = Root("Bomb");
        root.tag = "bomb";
        root.AddComponent<Rigidbody>();
        SphereCollider c = root.AddComponent<SphereCollider>();
        c.isTrigger = true;
        c.radius = 4f;
        root.AddComponent<Damageable>().InitialHealth = 10f;
        root.AddComponent<AudioSource>().clip = Clip();
        root.AddComponent<TrailRenderer>();
        WellnesstrainBomb bomb = root.AddComponent<WellnesstrainBomb>();
        bomb.BounceFactor = 10f;
        bomb.SpawnOnExplode = Prop("BombExplosion", typeof(AudioSource));
        bomb.Timer = 4f;
        bomb.PushvelocityOverFactor = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        bomb.BombRenderer = Child(root, "Model", Vector3.zero).AddComponent<MeshRenderer>();
        bomb.BombRenderer.material = new Material(Shader.Find("Standard")) { name = "Bomb" };
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// An explosive barrel (as the players push them at the Metalcount).
    /// </summary>
    public static GameObject Barrel()
    {
        GameObject root = Root("Barrel");
        root.AddComponent<Rigidbody>();
        root.AddComponent<BoxCollider>();
        root.AddComponent<Explosive>().SpawnOnExplosion = new[] { Prop("BarrelExplosion", typeof(AudioSource)) };
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// The train's scrolling surroundings: two 1000 m segments, the start area and the block
    /// collider raised when the train starts.
    /// </summary>
    public static WellnesstrainScrollingEnv ScrollingEnv()
    {
        GameObject root = new GameObject("ScrollingEnv");
        WellnesstrainScrollingEnv env = root.AddComponent<WellnesstrainScrollingEnv>();
        env.MaxSpeed = 30f;
        env.Acceleration = 10f;
        env.StartArea = new GameObject("StartArea");
        env.TrainBlockCollider = new GameObject("TrainBlockCollider");
        env.TrainBlockCollider.SetActive(false);
        env.SegmentA = new GameObject("SegmentA").transform;
        env.SegmentB = new GameObject("SegmentB").transform;
        env.SegmentB.position = new Vector3(0f, 0f, -1000f);
        return env;
    }

    /// <summary>
    /// A barrel-holder switch on a train wagon: its holders show only while barrels are handed out.
    /// </summary>
    public static WellnesstrainBarrelHolderSwitch BarrelHolderSwitch()
    {
        GameObject root = Root("BarrelHolderSwitch");
        WellnesstrainBarrelHolderSwitch s = root.AddComponent<WellnesstrainBarrelHolderSwitch>();
        s.BarrelholderObjects = new[] { Child(root, "HolderL", Vector3.zero), Child(root, "HolderR", Vector3.zero) };
        root.SetActive(true);
        return s;
    }

    /// <summary>
    /// The trigger across the track where the final boss's last phase begins: it lets the boss
    /// loose, parks the shredder, raises the wall behind and darkens the light.
    /// </summary>
    public static GameObject TitancountPhase3Trigger()
    {
        GameObject root = Root("TitancountPhase3_Trigger");
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(40f, 10f, 4f);
        TitancountPhase3_Trigger trigger = root.AddComponent<TitancountPhase3_Trigger>();
        trigger.SeparatingWall = new GameObject("SeparatingWall");
        trigger.SeparatingWall.SetActive(false);
        trigger.NewAmbientColor = new Color(0.5f, 0.2f, 0.1f);
        trigger.AmbientChangeTime = 1f;
        trigger.NewFogDistance = 40f;
        trigger.FogChangeTime = 1f;
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// A path appender: hands the last phase the x course of the next stretch (nodes relative to it).
    /// </summary>
    public static GameObject PathAppender(params Vector3[] nodes)
    {
        GameObject root = Root("TitancountPathAppender");
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(40f, 10f, 4f);
        root.AddComponent<PathShape>().PathNodes.AddRange(nodes);
        root.AddComponent<TitancountPathAppender>();
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// A breakable flagstone tile of the lava stretch (its trigger on Debris_Trigger, where the last
    /// phase looks for tiles to break); broken, it shows its broken model and leaves a rising
    /// collider effect.
    /// </summary>
    public static TitancountFlagstone Flagstone(Vector3 position)
    {
        GameObject root = Root("Flagstone");
        root.layer = LayerMask.NameToLayer("Debris_Trigger");
        root.transform.position = position;
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(36f, 1f, 20f);
        TitancountFlagstone stone = root.AddComponent<TitancountFlagstone>();
        stone.BrokenModel = new GameObject("FlagstoneBroken");
        stone.BrokenModel.transform.position = position;

        GameObject effect = Root("FlagstoneEffect");
        TitancountFlagstoneEffect e = effect.AddComponent<TitancountFlagstoneEffect>();
        e.ColliderTransform = Child(effect, "Collider", Vector3.zero).transform;
        e.ColliderTransform.gameObject.AddComponent<BoxCollider>();
        e.ColliderLifetime = 0.5f;
        e.TotalLifetime = 1f;
        e.Particles = new[] { effect.AddComponent<ParticleSystem>() };
        stone.TempColliderPrefab = EngineDriver.MakePrefab(effect);
        root.SetActive(true);
        return stone;
    }

    /// <summary>
    /// A lamp whose lens flares go on and off with it.
    /// </summary>
    public static TitancountLampSwitch Lamp()
    {
        GameObject root = Root("Lamp");
        TitancountLampSwitch lamp = root.AddComponent<TitancountLampSwitch>();
        lamp.LensFlareParent = Child(root, "Flares", Vector3.zero).transform;
        Child(lamp.LensFlareParent.gameObject, "Flare0", Vector3.zero).AddComponent<LensFlare>();
        Child(lamp.LensFlareParent.gameObject, "Flare1", Vector3.zero).AddComponent<LensFlare>();
        root.SetActive(true);
        return lamp;
    }

    /// <summary>
    /// The final boss as its level holds it: the first phase on the rails (lanes x 4 and -4, the
    /// track running down -z), holding the second phase, which holds the last; each hands over
    /// what is left of the health. Its tesla gun aims at the cross it sets on the ground.
    /// </summary>
    public static TitancountPhase1 Titancount(GameObject inGameCamera, TrackFactory phase2Factory)
    {
        GameObject root = RailBody("Titancount_Phase1");
        TitancountPhase1 p1 = root.AddComponent<TitancountPhase1>();
        p1.SpeedOverSignedDistance = AnimationCurve.Linear(-100f, -200f, 100f, 200f);
        p1.LookDirCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        p1.SwitchLerpCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        p1.LeftLaneX = 4f;
        p1.RightLaneX = -4f;
        p1.WheelSparks = new[] { Child(root, "WheelSparks", Vector3.zero).AddComponent<ParticleSystem>() };
        p1.ShieldCollider = Child(root, "ShieldCollider", new Vector3(0f, 3f, 0f));
        p1.ShieldCollider.AddComponent<BoxCollider>().size = new Vector3(8f, 6f, 8f);
        p1.OverflashEffect = Child(root, "Overflash", Vector3.zero);
        p1.OverflashEffect.SetActive(false);
        p1.ShieldEffect = Child(root, "ShieldEffect", Vector3.zero);
        p1.ElectricityLight = Child(root, "ElectricityLight", Vector3.zero);
        p1.ElectricityLight.SetActive(false);
        p1.Aim = Child(root, "Aim", Vector3.zero).transform;
        Child(p1.Aim.gameObject, "AimCross", Vector3.zero);
        p1.RotationPivot = Child(Child(root, "Turret", new Vector3(0f, 4f, 0f)), "RotationPivot", Vector3.zero).transform;
        p1.RotationSpeed = 2f;
        p1.TeslaGun = TeslaGunPart(Child(p1.RotationPivot.gameObject, "TeslaGun", Vector3.zero), p1.Aim);
        p1.ShotDurarion = 0.3f;
        p1.TeslaPauseTime = 0.5f;
        p1.TeslaChargeTime = 0.5f;
        p1.StunnedTime = 2f;
        p1.TitancountAnimator = Child(root, "Titancount", Vector3.zero).AddComponent<Animator>();
        p1.MaxHealth_Easy = 900f;
        p1.MaxHealth_Medium = 900f;
        p1.MaxHealth_Hard = 900f;
        p1.StunnedAudioClips = new[] { Clip() };
        p1.StunnedSounds = root.AddComponent<AudioSource>();
        p1.SwitchLaneAudioClips = new[] { Clip() };
        p1.SwitchLaneSounds = p1.WheelSparks[0].gameObject.AddComponent<AudioSource>();
        p1.Phase2 = TitancountPhase2(root, inGameCamera, phase2Factory);
        root.SetActive(true);
        return p1;
    }

    /// <summary>
    /// The second phase on three rails (x 6, 0, -6), built inactive under the first: it loses its
    /// power (and shield) when its rail's power is cut and retreats to another rail, picking the
    /// track's tiles for it; it alternates quencher shots and rock drops.
    /// </summary>
    static TitancountPhase2 TitancountPhase2(GameObject parent, GameObject inGameCamera, TrackFactory factory)
    {
        GameObject root = RailBody("Titancount_Phase2");
        root.transform.SetParent(parent.transform, false);
        TitancountPhase2 p2 = root.AddComponent<TitancountPhase2>();
        p2.Phase2Factory = factory;
        p2.SpeedOverSignedDistance = AnimationCurve.Linear(-300f, -600f, 300f, 600f);
        p2.LookDirCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        p2.SwitchLerpCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        p2.SpeedVariation = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        p2.QuencherGunVariation = AnimationCurve.Linear(0f, 0f, 1f, 0f);
        p2.LeftLaneX = 6f;
        p2.MiddleLaneX = 0f;
        p2.RightLaneX = -6f;
        p2.WheelSparks = new[] { Child(root, "WheelSparks", Vector3.zero).AddComponent<ParticleSystem>() };
        p2.ShieldCollider = Child(root, "ShieldCollider", new Vector3(0f, 3f, 0f));
        p2.ShieldCollider.AddComponent<BoxCollider>().size = new Vector3(8f, 6f, 8f);
        p2.ShieldEffect = Child(root, "ShieldEffect", Vector3.zero);
        p2.RedLight = Child(root, "RedLight", Vector3.zero);
        p2.RedLight.SetActive(false);
        p2.SpotLight = Child(root, "SpotLight", Vector3.zero);
        p2.GlowingEyes = Child(root, "GlowingEyes", Vector3.zero);
        p2.RockDropPrefab = Prop("RockDrop", typeof(AudioSource));
        p2.RockDropPivot = Child(root, "RockDropPivot", Vector3.zero).transform;
        for (int k = 0; k < 2; k++)
        {
            GameObject pattern = Child(p2.RockDropPivot.gameObject, "RockPattern" + k, Vector3.zero);
            for (int r = 0; r < 3; r++)
            {
                Child(pattern, "Rock" + r, new Vector3(6f * r - 6f, 0f, -30f - 10f * k));
            }
        }
        p2.EmpPrefab = Prop("Emp", typeof(AudioSource));
        p2.QuencherGun = Gun(root, "QuencherGun", 0.2f);
        p2.RotationPivot = Child(Child(root, "Turret", new Vector3(0f, 4f, 0f)), "RotationPivot", Vector3.zero).transform;
        p2.RotationSpeed = 2f;
        p2.LeftTileSelection = new[] { 0 };
        p2.MiddleTileSelection = new[] { 1 };
        p2.RightTileSelection = new[] { 2 };
        p2.LeftTileSelection2 = new[] { 0 };
        p2.MiddleTileSelection2 = new[] { 1 };
        p2.RightTileSelection2 = new[] { 2 };
        p2.TitancountAnimator = Child(root, "Titancount", Vector3.zero).AddComponent<Animator>();
        p2.DriveSound = root.AddComponent<AudioSource>();
        p2.RockDropAudioClips = new[] { Clip() };
        p2.RockDropSounds = new[] { p2.RockDropPivot.gameObject.AddComponent<AudioSource>(), p2.RockDropPivot.gameObject.AddComponent<AudioSource>() };
        p2.SwitchLaneAudioClips = new[] { Clip() };
        p2.SwitchLaneSounds = p2.WheelSparks[0].gameObject.AddComponent<AudioSource>();
        p2.BossPowerDownClips = new[] { Clip() };
        p2.BossPowerDownSound = p2.RedLight.AddComponent<AudioSource>();
        p2.BossRushClips = new[] { Clip() };
        p2.BossRushSound = p2.SpotLight.AddComponent<AudioSource>();
        TitancountPhase3 p3 = BuildTitancountPhase3(inGameCamera);
        p3.transform.SetParent(root.transform, false);
        p2.Phase3 = p3;
        root.SetActive(false);
        return p2;
    }

    /// <summary>
    /// A rail phase's body: kinematic rigidbody, health for its hits and the chassis trigger the
    /// rail switches and steam meet.
    /// </summary>
    static GameObject RailBody(string name)
    {
        GameObject root = Root(name);
        root.layer = LayerMask.NameToLayer("Vehicle");
        root.AddComponent<Rigidbody>().isKinematic = true;
        BoxCollider chassis = root.AddComponent<BoxCollider>();
        chassis.isTrigger = true;
        chassis.center = new Vector3(0f, 0.5f, 0f);
        chassis.size = new Vector3(6f, 1f, 10f);
        root.AddComponent<Damageable>().InitialHealth = 100000f;
        return root;
    }

    /// <summary>
    /// A rail switch: the rail phase driving through it changes lanes (to the right from the middle
    /// when rightDirection is set).
    /// </summary>
    public static TitancountRailSwitch RailSwitch(bool rightDirection)
    {
        GameObject root = Root("RailSwitch");
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(20f, 4f, 2f);
        root.AddComponent<AudioSource>().clip = Clip();
        TitancountRailSwitch s = root.AddComponent<TitancountRailSwitch>();
        s.RightDirection = rightDirection;
        root.SetActive(true);
        return s;
    }

    /// <summary>
    /// A steam pipe by the rails: released, its fountains burst one after another and its steam
    /// (a trigger growing along z) stuns the first phase inside it.
    /// </summary>
    public static TitancountSteamPipe SteamPipe()
    {
        GameObject root = Root("SteamPipe");
        TitancountSteamPipe pipe = root.AddComponent<TitancountSteamPipe>();
        pipe.SteamTrigger = Child(root, "SteamTrigger", Vector3.zero);
        BoxCollider box = pipe.SteamTrigger.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, 2f, 0f);
        box.size = new Vector3(20f, 6f, 12f);
        pipe.SteamTrigger.AddComponent<TitancountSteamTrigger>();
        pipe.SteamTrigger.SetActive(false);
        pipe.PipeBurstEffect = Prop("PipeBurst", typeof(AudioSource));
        pipe.SteamFountains = new ParticleSystem[2];
        for (int k = 0; k < 2; k++)
        {
            pipe.SteamFountains[k] = Child(root, "Fountain" + k, new Vector3(8f * k - 4f, 0f, 0f)).AddComponent<ParticleSystem>();
            pipe.SteamFountains[k].gameObject.SetActive(false);
        }
        pipe.PipeBreakAudio = root.AddComponent<AudioSource>();
        root.SetActive(true);
        return pipe;
    }

    /// <summary>
    /// The rail power: the supply (a cut lane comes back after three seconds), the three power lines
    /// shown along the rails and, per lane, the power box a player can shoot.
    /// </summary>
    public static TitancountPowerLines PowerLines()
    {
        GameObject supply = Root("PowerSupply");
        TitancountPowerSupply s = supply.AddComponent<TitancountPowerSupply>();
        s.PoweroutDuration = 3f;
        supply.SetActive(true);
        GameObject root = Root("PowerLines");
        TitancountPowerLines lines = root.AddComponent<TitancountPowerLines>();
        lines.LeftPowerLine = Child(root, "LeftPowerLine", new Vector3(6f, 0f, 0f));
        lines.MiddlePowerLine = Child(root, "MiddlePowerLine", Vector3.zero);
        lines.RightPowerLine = Child(root, "RightPowerLine", new Vector3(-6f, 0f, 0f));
        lines.RailPowerOnAudio = root.AddComponent<AudioSource>();
        lines.RailPowerOnAudio.clip = Clip();
        root.SetActive(true);
        return lines;
    }

    public static TitancountPowerBox PowerBox(int lane)
    {
        GameObject root = Root("PowerBox" + lane);
        root.AddComponent<BoxCollider>();
        TitancountPowerBox box = root.AddComponent<TitancountPowerBox>();
        box.LaneIndex = lane;
        box.RailPowerOffAudio = root.AddComponent<AudioSource>();
        box.RailPowerOffAudio.clip = Clip();
        root.SetActive(true);
        return box;
    }

    /// <summary>
    /// The trigger across the track where the second phase wakes up and the light changes.
    /// </summary>
    public static GameObject TitancountPhase2Trigger()
    {
        GameObject root = Root("TitancountPhase2_Trigger");
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(40f, 10f, 4f);
        TitancountPhase2_Trigger trigger = root.AddComponent<TitancountPhase2_Trigger>();
        trigger.NewAmbientColor = new Color(0.3f, 0.3f, 0.4f);
        trigger.AmbientChangeTime = 1f;
        trigger.NewFogDistance = 60f;
        trigger.FogChangeTime = 1f;
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// The final boss level's track factories: the first lays the opening stretch, the second (the
    /// second phase's, its tiles picked per rail: 0 left, 1 middle, 2 right) and the third follow on.
    /// </summary>
    public static TrackFactory[] TitancountFactories()
    {
        GameObject straight = EndlessPrefabs.MakeStraightTile();
        GameObject gate = EndlessPrefabs.MakeGateTile();
        TrackFactory[] factories = new TrackFactory[3];
        for (int k = 2; k >= 0; k--)
        {
            GameObject go = Root("TrackFactory" + (k + 1));
            TrackFactory f = go.AddComponent<TrackFactory>();
            f.IsInitialTrackFactory = k == 0;
            f.IsFollowupFactory = k > 0;
            f.AutomaticCamArrowGeneration = false;
            f.StartTile = straight;
            f.Tiles = new[] { straight, straight, straight };
            f.TileSelection = new[] { 1 };
            f.Gates = new[] { gate };
            f.NextFactory = k < 2 ? factories[k + 1] : null;
            factories[k] = f;
        }
        factories[0].gameObject.SetActive(true);
        return factories;
    }
}
