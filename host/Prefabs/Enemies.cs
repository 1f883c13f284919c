// The enemy prefabs as the inspector holds them: vehicles (AIBase with its movement keys, the vehicle controller, Damageable, colliders, turret and gun), behaviour key prefabs, spawn points and special enemies.
using UnityEngine;

public static partial class Enemies
{
    /// <summary>
    /// A gun-turret enemy vehicle ("hornet", "racingtub"): AIBase drives it by its AIMovementKeys,
    /// the turret aims its VehicleGun at the nearest player, FriendlyBehaviour holds the keys it
    /// drives by once loved.
    /// </summary>
    public static GameObject Vehicle(string name = "hornet", float health = 40f)
    {
        GameObject root = Body(name, health);
        AIMovementKeys keys = root.AddComponent<AIMovementKeys>();
        SetKeys(keys, 0.3f, 0.5f, 0f);
        AIBase ai = root.AddComponent<AIBase>();
        ai.FriendlyBehaviour = Behaviour(name + "_friendly", -0.3f, 0.5f, 1f);

        EnemyTurret t = Turret(root, 180f, 120f);
        VehicleGun gun = Gun(t.gameObject, "EnemyGun", 0.5f);
        t.Gun = gun;
        root.GetComponent<VehicleControler>().Gun = gun;
        // Its gold, dropped when it is destroyed (NPCSpawn adds the world's extra coins).
        CollectableDropper dropper = root.AddComponent<CollectableDropper>();
        GameObject coin = Weapons.Pickup(VehicleGold / VehicleCoins, 0f, 0f);
        coin.name = "coin";
        dropper.collectables = new[]
        {
            new CollectableDropper.SpawnProperty { count = VehicleCoins, prefab = coin.GetComponent<Collectable>(), posOffset = Vector3.up, factor = 1f }
        };
        Destroyer(root, Prop(name + "Explosion", typeof(AudioSource)));
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// The gold a gun-turret vehicle drops, in VehicleCoins coins.
    /// </summary>
    public const float VehicleGold = 10f;
    const int VehicleCoins = 2;

    /// <summary>
    /// A behaviour prefab: the AIMovementKeys curves NPCSpawn copies onto the vehicle it spawns,
    /// flat at the given screen-relative front/back, lane and shooting key.
    /// </summary>
    public static GameObject Behaviour(string name, float frontBack, float leftRight, float shoot)
    {
        GameObject root = Root(name);
        SetKeys(root.AddComponent<AIMovementKeys>(), frontBack, leftRight, shoot);
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// A behaviour prefab that holds its front/back and lane and fires in bursts: from 1.5 s to
    /// 3.5 s of every four seconds.
    /// </summary>
    public static GameObject ShootingBehaviour(string name, float frontBack, float leftRight)
    {
        GameObject prefab = Behaviour(name, frontBack, leftRight, 0f);
        AnimationCurve shoot = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1.5f, 0f), new Keyframe(2f, 1f), new Keyframe(3f, 1f), new Keyframe(3.5f, 0f), new Keyframe(4f, 0f));
        shoot.postWrapMode = WrapMode.Loop;
        prefab.GetComponent<AIMovementKeys>().ShootingOverTime = shoot;
        return prefab;
    }

    /// <summary>
    /// An NPCSpawn prefab (as EnemyDistributionSystem instantiates it): spawns its enemy from the
    /// pool in front of the screen when the players pass it on the sector map.
    /// </summary>
    public static GameObject SpawnPoint(GameObject enemy, GameObject behaviour)
    {
        GameObject root = Root("NPCSpawn_" + enemy.name);
        root.AddComponent<BoxCollider>().isTrigger = true;
        NPCSpawn spawn = root.AddComponent<NPCSpawn>();
        spawn.EnemyPrefab = enemy;
        spawn.EnemyBehaviourPrefab = behaviour;
        spawn.PooledVehicle = true;
        spawn.FrontBack = NPCSpawn.FrontBackEnum.front;
        spawn.EnemyType = enemy.name;
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// A trigger zone that sends the enemies driving through it to another lane.
    /// </summary>
    public static GameObject OverrideZone(AIOverride.OverrideType type, float param1, float param2)
    {
        GameObject root = new GameObject("AIOverride");
        root.layer = LayerMask.NameToLayer("Trigger");
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(40f, 10f, 10f);
        AIOverride zone = root.AddComponent<AIOverride>();
        zone.Type = type;
        zone.param1 = param1;
        zone.param2 = param2;
        return root;
    }

    /// <summary>
    /// The boss bar of the level's HUD (BossBarGUI.instance): hidden until a boss enables it.
    /// </summary>
    public static BossBarGUI BossBar()
    {
        GameObject root = Root("BossBar");
        root.AddComponent<Animator>();
        BossBarGUI bar = root.AddComponent<BossBarGUI>();
        bar.HudElement = Child(root, "Hud", Vector3.zero);
        bar.HudElement.SetActive(false);
        bar.HealthBar = Child(bar.HudElement, "Health", Vector3.zero).AddComponent<UnityEngine.UI.Image>();
        bar.HealthBar.fillAmount = 1f;
        bar.AlarmFlash = Child(bar.HudElement, "Alarm", Vector3.zero).AddComponent<UnityEngine.UI.Image>();
        root.SetActive(true);
        return bar;
    }

    /// <summary>
    /// The final boss's last phase as the level holds it: the shredder vehicle that chases the
    /// players down the track (-z), hit only by lava splashes on its "enemy" body, with its death
    /// cutscene (inactive until the boss is down).
    /// </summary>
    public static TitancountPhase3 TitancountPhase3(GameObject inGameCamera)
    {
        TitancountPhase3 boss = BuildTitancountPhase3(inGameCamera);
        boss.gameObject.SetActive(true);
        return boss;
    }

    /// <summary>
    /// The last phase built inactive (the second phase holds it until it hands over).
    /// </summary>
    static TitancountPhase3 BuildTitancountPhase3(GameObject inGameCamera)
    {
        GameObject root = Root("Titancount_Phase3");
        root.layer = LayerMask.NameToLayer("Vehicle");
        root.AddComponent<Rigidbody>().isKinematic = true;
        // Its chassis meets the path appenders along the track.
        BoxCollider chassis = root.AddComponent<BoxCollider>();
        chassis.isTrigger = true;
        chassis.center = new Vector3(0f, 0.5f, 0f);
        chassis.size = new Vector3(12f, 1f, 10f);
        root.AddComponent<Damageable>().InitialHealth = 100000f;
        TitancountPhase3 boss = root.AddComponent<TitancountPhase3>();
        GameObject body = Child(root, "Body", new Vector3(0f, 3f, 0f));
        body.tag = "enemy";
        body.AddComponent<BoxCollider>().size = new Vector3(12f, 6f, 10f);
        boss.SpeedOverSignedDistance = AnimationCurve.Linear(-100f, 0f, 100f, 0f);
        boss.Aim = Child(root, "Aim", Vector3.zero).transform;
        boss.RotationPivot = Child(root, "RotationPivot", Vector3.zero).transform;
        boss.Radkasten = Child(boss.RotationPivot.gameObject, "Radkasten", Vector3.zero).transform;
        boss.ShredderRotatingCylinder = Child(root, "ShredderCylinder", Vector3.zero).transform;
        boss.ShredderRotatingCylinderDiameter = 3f;
        boss.ShredderFixedPart1 = Child(root, "ShredderFixed1", Vector3.zero).transform;
        boss.ShredderFixedPart2 = Child(root, "ShredderFixed2", Vector3.zero).transform;
        boss.RotationSpeed = 2f;
        boss.LeftTileXPos = -6f;
        boss.RightTileXPos = 6f;
        boss.AimingTime = 2f;
        boss.TitancountAnimator = Child(root, "Titancount", Vector3.zero).AddComponent<Animator>();
        boss.ExplosionPrefab = Prop("BossExplosion", typeof(AudioSource));
        boss.MortarHitPrefab = Prop("MortarHit", typeof(AudioSource));
        boss.MortarAimAndHitPrefab = Prop("MortarAimAndHit", typeof(AudioSource));
        boss.MortarParticles = Child(root, "MortarParticles", Vector3.zero).AddComponent<ParticleSystem>();
        boss.BossDriveSound = root.AddComponent<AudioSource>();
        boss.LavaAtmoSound = root.AddComponent<AudioSource>();
        boss.MortarShotLongSound = root.AddComponent<AudioSource>();
        boss.MortarShotShortSound = root.AddComponent<AudioSource>();
        boss.BossLavaDamageSound = root.AddComponent<AudioSource>();
        boss.MortarShotLongClips = new[] { Clip() };
        boss.MortarShotShortClip = new[] { Clip() };
        boss.BossLavaDamageClips = new[] { Clip() };

        // The cutscene: its own actors and audio, the in-game camera it switches off.
        GameObject scene = Child(root, "BossDeathScene", Vector3.zero);
        scene.SetActive(false);
        TitancountDeathScene death = scene.AddComponent<TitancountDeathScene>();
        death.InGameCamera = inGameCamera;
        death.FinalTitanCount = Child(scene, "FinalTitanCount", Vector3.zero);
        death.TikiBuggy = Child(scene, "TikiBuggy", Vector3.zero);
        death.Music = scene.AddComponent<AudioSource>();
        death.Ambient = scene.AddComponent<AudioSource>();
        death.MetalCountA = scene.AddComponent<AudioSource>();
        death.MetalCountB = scene.AddComponent<AudioSource>();
        death.BuggyA = scene.AddComponent<AudioSource>();
        death.BuggyB = scene.AddComponent<AudioSource>();
        death.SoundBits = new[] { Clip() };
        boss.BossDeathScene = scene;
        return boss;
    }

    /// <summary>
    /// A lava splash (pooled): hurts the final boss when it touches its body.
    /// </summary>
    public static GameObject LavaSplash()
    {
        GameObject root = Root("LavaSplash");
        root.layer = LayerMask.NameToLayer("Trigger");
        SphereCollider c = root.AddComponent<SphereCollider>();
        c.isTrigger = true;
        c.radius = 3f;
        root.AddComponent<Rigidbody>().isKinematic = true;
        root.AddComponent<TitancountLavaSplash>();
        return EngineDriver.MakePrefab(root);
    }

    // The turret child that aims a gun within maxRotation degrees of the root's forward.
    static EnemyTurret Turret(GameObject root, float rotationSpeed, float maxRotation)
    {
        EnemyTurret t = Child(root, "Turret", new Vector3(0f, 1.4f, 0f)).AddComponent<EnemyTurret>();
        t.ReferenceBody = root.transform;
        t.ReferenceVectorForward = Vector3.forward;
        t.ReferenceVectorUp = Vector3.up;
        t.ReferenceVectorLeft = Vector3.left;
        t.RotationSpeed = rotationSpeed;
        t.MaxRotation = maxRotation;
        t.AimWhileShooting = true;
        return t;
    }

    /// <summary>
    /// A gun turret on a fixed post: EnemyTurret turns its VehicleGun toward the nearest player
    /// within maxRotation degrees of the post's forward and opens fire when one comes within 50 m.
    /// </summary>
    public static GameObject GunTurret(float maxRotation)
    {
        GameObject root = Root("GunTurret");
        root.tag = "enemy";
        root.AddComponent<Rigidbody>().isKinematic = true;
        root.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        root.AddComponent<Damageable>().InitialHealth = 30f;
        EnemyTurret t = Turret(root, 360f, maxRotation);
        t.ShootWhenTargetNearby_AiOverride = true;
        t.ShootWhenTargetNearbyRange = 50f;
        t.Gun = Gun(t.gameObject, "TurretGun", 0.4f);
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// The enemy tesla gun alone (its target a child 20 m ahead), as a boss carries it.
    /// </summary>
    public static GameObject TeslaGun()
    {
        GameObject root = Root("EnemyTeslaGun");
        TeslaGunPart(root, Child(root, "Target", new Vector3(0f, 0f, 20f)).transform);
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// EnemyTeslaGun on the given object: an arc line of ten points over eight nodes from its
    /// origin to the target, charge and muzzle particles, its sounds and the impact it leaves.
    /// </summary>
    static EnemyTeslaGun TeslaGunPart(GameObject go, Transform target)
    {
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>().clip = Clip();
        EnemyTeslaGun gun = go.AddComponent<EnemyTeslaGun>();
        gun.Target = target;
        gun.ArcOrigin = Child(go, "ArcOrigin", new Vector3(0f, 2f, 0f)).transform;
        gun.EvironmentLayermask = LayerMask.GetMask("Track");
        GameObject arc = Child(go, "LightningArc", Vector3.zero);
        gun.LightningArc = arc.AddComponent<LineRenderer>();
        gun.LightningArc.positionCount = 10;
        gun.LightningArc.material = new Material(Shader.Find("Standard")) { name = "Lightning" };
        arc.SetActive(false);
        gun.ArcNodes = new Transform[8];
        for (int i = 0; i < 8; i++)
        {
            gun.ArcNodes[i] = Child(go, "ArcNode" + i, Vector3.zero).transform;
        }
        gun.MuzzleParticles = Child(go, "Muzzle", Vector3.zero).AddComponent<ParticleSystem>();
        gun.ChargeMuzzle = Child(go, "ChargeMuzzle", Vector3.zero).AddComponent<ParticleSystem>();
        gun.ChargeSound = gun.ChargeMuzzle.gameObject.AddComponent<AudioSource>();
        gun.ChargeSound.clip = Clip();
        gun.ImpactPrefab = Prop("TeslaImpact", typeof(ParticleSystem));
        gun.ImpactInterval = 0.1f;
        return gun;
    }

    /// <summary>
    /// The mine blimp: flies at its height half a screen ahead of the players, its lane and mine
    /// drops by curves over its lifetime (a mine each time the shooting curve rises past 0.75).
    /// </summary>
    public static GameObject Blimp()
    {
        GameObject root = Root("Blimp");
        root.tag = "enemy";
        root.AddComponent<Rigidbody>().isKinematic = true;
        root.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 10f);
        root.AddComponent<Damageable>().InitialHealth = 60f;
        Blimp blimp = root.AddComponent<Blimp>();
        blimp.FlightHeight = 12f;
        blimp.TargetRelativeFrontBack = 0.5f;
        blimp.LeftRightOverTime = AnimationCurve.Linear(0f, 0.3f, 60f, 0.3f);
        // Up at 1 s, down at 2 s, up again at 3 s.
        blimp.ShootOverTime = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f), new Keyframe(2f, 0f), new Keyframe(3f, 1f), new Keyframe(60f, 1f));
        // Fast while behind its place on screen, still once there.
        blimp.SpeedModifier = AnimationCurve.Linear(-1f, 30f, 0.5f, 0f);
        blimp.Speed = 1f;
        blimp.MinePrefab = Prop("Mine", typeof(Rigidbody), typeof(SphereCollider));
        blimp.MineDropPosition = Child(root, "MineDrop", new Vector3(0f, -2f, 0f)).transform;
        blimp.RosettaAnimator = Child(root, "Rosetta", Vector3.zero).AddComponent<Animator>();
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// The end of the blimp's stretch: a trigger across the track that sends it up and away.
    /// </summary>
    public static GameObject BlimpEnd()
    {
        GameObject root = new GameObject("BlimpEnd");
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(40f, 40f, 4f);
        root.AddComponent<BlimpEnd>();
        return root;
    }

    /// <summary>
    /// The driller: a driving enemy that, with a player ahead within 45 m, aims at it, boosts and
    /// drills; its drill hurts players it touches (25, once a second) while active.
    /// </summary>
    public static GameObject Driller()
    {
        GameObject root = Driving("driller", 50f);
        Driller d = root.AddComponent<Driller>();
        d.AttackDelay = 0.5f;
        d.BoostTime = 1f;
        d.BoostCooldown = 2f;
        GameObject drill = Child(root, "Drill", new Vector3(0f, 0.8f, 2.5f));
        BoxCollider box = drill.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(1.5f, 1f, 1.5f);
        drill.AddComponent<AudioSource>().clip = Clip();
        DrillerDamageArea area = drill.AddComponent<DrillerDamageArea>();
        area.Damage = 25f;
        area.OnlyDamageEveryXSeconds = 1f;
        area.DamageParticles = new[] { Child(drill, "Sparks", Vector3.zero).AddComponent<ParticleSystem>() };
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// The dynamite enemy: armed a second after it appears (one hit point left), it dies on
    /// touching a player and its destroy animation spawns the explosion.
    /// </summary>
    public static GameObject Dynamite()
    {
        GameObject root = Driving("dynamite", 20f);
        DynaMite d = root.AddComponent<DynaMite>();
        d.ChassisAnim = Child(root, "Chassis", Vector3.zero).AddComponent<Animator>();
        d.FriendlyExplosion = Prop("FriendlyExplosion", typeof(AudioSource));
        d.EnableExplosionStatusTime = 1f;
        d.dynaMiteAudioSource = root.AddComponent<AudioSource>();
        d.dynaMiteAudioSource.clip = Clip();
        Destroyer(root, Prop("DynamiteExplosion", typeof(AudioSource)));
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// The gold truck: drops a coin for every 10 damage (health 100) and six more when destroyed.
    /// </summary>
    public static GameObject GoldTruck()
    {
        GameObject root = Driving("goldtruck", 100f);
        GoldTruck truck = root.AddComponent<GoldTruck>();
        truck.CoinPrefab = Weapons.Pickup(1f, 0f, 0f);
        truck.DamagePerDrop = 10f;
        truck.GoldValuePerSingleDrop = 2f;
        truck.GoldValueFinalDrop = 5f;
        truck.GoldCoinCount = 6;
        truck.DamageableComponent = root.GetComponent<Damageable>();
        truck.ChainA = Child(root, "ChainA", Vector3.zero);
        truck.SpawnPosition = Child(root, "CoinSpawn", new Vector3(0f, 2f, -2f)).transform;
        root.GetComponent<Damageable>().mOnDeath.AddListener(truck.DropManyCoins);
        Destroyer(root, Prop("TruckExplosion", typeof(AudioSource)));
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// The sucker: its turret's gun drains 5 pressure a second from the nearest player within
    /// 22 m (a pill flies from the player to it) and, destroyed, drops that pressure as pickups.
    /// </summary>
    public static GameObject Sucker()
    {
        GameObject root = Driving("sucker", 40f);
        GameObject turret = Child(root, "Turret", new Vector3(0f, 1.4f, 0f));
        EnemyTurret t = turret.AddComponent<EnemyTurret>();
        t.ReferenceBody = root.transform;
        t.ReferenceVectorForward = Vector3.forward;
        t.ReferenceVectorUp = Vector3.up;
        t.ReferenceVectorLeft = Vector3.left;
        t.RotationSpeed = 180f;
        GameObject nozzle = Child(turret, "Nozzle", Vector3.zero);
        nozzle.AddComponent<AudioSource>().clip = Clip();
        nozzle.AddComponent<CollectableDropper>();
        Sucker sucker = nozzle.AddComponent<Sucker>();
        sucker.Turret = t;
        GameObject pill = Root("SuckedPressure");
        pill.AddComponent<SuckedPressure>().Speed = 2f;
        sucker.SuckedPressurePillPrefab = EngineDriver.MakePrefab(pill);
        sucker.SpawnedPressurePrefab = Weapons.Pickup(0f, 0f, 1f).GetComponent<Collectable>();
        t.Gun = sucker;
        root.GetComponent<VehicleControler>().Gun = sucker;
        root.GetComponent<Damageable>().mOnDeath.AddListener(sucker.SpawnSuckerReward);
        Destroyer(root, Prop("SuckerExplosion", typeof(AudioSource)));
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// A driving enemy's body with the keys AIBase drives it by (0.3 screens ahead, mid lane).
    /// </summary>
    static GameObject Driving(string name, float health)
    {
        GameObject root = Body(name, health);
        SetKeys(root.AddComponent<AIMovementKeys>(), 0.3f, 0.5f, 0f);
        root.AddComponent<AIBase>();
        return root;
    }

    /// <summary>
    /// The destroy animation its death sets off: the explosion spawned where it stood.
    /// </summary>
    static void Destroyer(GameObject root, GameObject explosion)
    {
        VehicleDestroyAnimation anim = root.AddComponent<VehicleDestroyAnimation>();
        anim.SpawnOnExplosion = new[] { explosion };
        anim.ExplosionPositions = new Vector3[0];
        anim.ExplosionParts = new VehicleDestroyAnimation.DebrisPart[0];
        anim.DetachAndPreserveObjects = new GameObject[0];
        root.GetComponent<Damageable>().mOnDeath.AddListener(anim.Explode);
    }

    static void SetKeys(AIMovementKeys keys, float frontBack, float leftRight, float shoot)
    {
        keys.FrontBackOverTime = AnimationCurve.Linear(0f, frontBack, 60f, frontBack);
        keys.LeftRightOverTime = AnimationCurve.Linear(0f, leftRight, 60f, leftRight);
        keys.ShootingOverTime = AnimationCurve.Linear(0f, shoot, 60f, shoot);
        keys.LeftRightClamp = new Vector2(0.1f, 0.9f);
    }

    /// <summary>
    /// The vehicle body every driving enemy shares: rigidbody, box collider, four wheels, the
    /// vehicle controller, its health and crash damage, tagged "enemy" on the Vehicle layer.
    /// </summary>
    static GameObject Body(string name, float health)
    {
        GameObject root = Root(name);
        root.tag = "enemy";
        root.layer = LayerMask.NameToLayer("Vehicle");
        Rigidbody rb = root.AddComponent<Rigidbody>();
        rb.mass = 800f;
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 0.8f, 0f);
        box.size = new Vector3(2f, 1.2f, 3.5f);

        VehicleControler vc = root.AddComponent<VehicleControler>();
        vc.TorqueToSpeed = new AnimationCurve(new Keyframe(0f, 1400f), new Keyframe(150f, 600f), new Keyframe(220f, 0f));
        vc.BoostTorqueToSpeed = new AnimationCurve(new Keyframe(0f, 2400f), new Keyframe(200f, 0f));
        vc.MaxBoostTime = 2f;
        vc.BoostRefillFactor = 0.5f;
        vc.MaxSteeringAngle = 30f;
        vc.MaxSteeringAngleWhileBoost = 15f;
        vc.MaxBrakingTorque = 2000f;
        vc.MaxReverseTorque = 600f;
        vc.MaxReverseSpeed = -20f;
        vc.TorqueRatioFrontBack = 0.5f;
        vc.DefaultDrag = 0.1f;
        vc.BoostInitForce = root.AddComponent<ForceControl>();
        vc.BoostEndForce = root.AddComponent<ForceControl>();
        vc.Wheel_FL = Wheel(root, "Wheel_FL", new Vector3(-0.9f, 0.5f, 1.3f));
        vc.Wheel_FR = Wheel(root, "Wheel_FR", new Vector3(0.9f, 0.5f, 1.3f));
        vc.Wheel_BL = Wheel(root, "Wheel_BL", new Vector3(-0.9f, 0.5f, -1.3f));
        vc.Wheel_BR = Wheel(root, "Wheel_BR", new Vector3(0.9f, 0.5f, -1.3f));

        root.AddComponent<Damageable>().InitialHealth = health;
        // A crash hurts it by the impact speed; a buggy's ram sets its own threshold and factor.
        DamageOnImpact impact = root.AddComponent<DamageOnImpact>();
        impact.ImpactVelocityThreshold = 10f;
        impact.DamageFactor = 1f;
        // The engine's loop, pitched down at random so that no two enemies sound alike.
        GameObject engine = Child(root, "EngineSound", Vector3.zero);
        engine.AddComponent<AudioSource>().clip = Clip();
        engine.GetComponent<AudioSource>().loop = true;
        engine.AddComponent<VehicleEnemySoundControl>();
        return root;
    }

    /// <summary>
    /// An enemy's VehicleGun firing a shell every period seconds; once loved it fires shells that
    /// spare the players.
    /// </summary>
    static VehicleGun Gun(GameObject parent, string name, float period)
    {
        GameObject go = Child(parent, name, Vector3.zero);
        VehicleGun gun = go.AddComponent<VehicleGun>();
        gun.ShootPeriod = period;
        gun.GunOwner = Damageable.DamageType.enemy;
        // The muzzle at the turret's front, level with a buggy's body.
        gun.BulletSpawnOffset = new Vector3(0f, -0.5f, 1f);
        gun.NoBulletProjectileVelocity = new Vector3(0f, 0f, 40f);
        gun.BulletPrefab = Shell(name + "Shell", "enemy");
        gun.BulletsFriendly = Shell(name + "ShellFriendly", "player");
        return gun;
    }

    // A pooled shot that hurts what it hits, passing through its own side and the triggers; it
    // returns to its pool on a hit or after its flight.
    static GameObject Shell(string name, string side)
    {
        GameObject go = Root(name);
        go.layer = LayerMask.NameToLayer("Bullets");
        SphereCollider shell = go.AddComponent<SphereCollider>();
        shell.radius = 0.2f;
        shell.isTrigger = true;
        go.AddComponent<Rigidbody>().useGravity = false;
        DamagingBullet b = go.AddComponent<DamagingBullet>();
        b.Speed = 40f;
        b.DamageOnHit = 5f;
        b.Lifetime = 1.5f;
        b.IgnoreTags = new[] { side, "Trigger" };
        b.DontDamageTags = new string[0];
        return EngineDriver.MakePrefab(go);
    }

    static WheelCollider Wheel(GameObject root, string name, Vector3 localPosition)
    {
        WheelCollider wheel = Child(root, name, localPosition).AddComponent<WheelCollider>();
        wheel.radius = 0.5f;
        wheel.suspensionDistance = 0.3f;
        return wheel;
    }

    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static AudioClip Clip()
    {
        return AudioClip.Create("clip", 44100, 1, 44100, false);
    }

    /// <summary>
    /// A blank placeholder prefab holding the given components (effects, pickups, mines).
    /// </summary>
    static GameObject Prop(string name, params System.Type[] components)
    {
        GameObject go = Root(name);
        foreach (System.Type c in components)
        {
            go.AddComponent(c);
        }
        return EngineDriver.MakePrefab(go);
    }
}
