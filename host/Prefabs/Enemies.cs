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

        GameObject turret = Child(root, "Turret", new Vector3(0f, 1.4f, 0f));
        EnemyTurret t = turret.AddComponent<EnemyTurret>();
        t.ReferenceBody = root.transform;
        t.ReferenceVectorForward = Vector3.forward;
        t.ReferenceVectorUp = Vector3.up;
        t.ReferenceVectorLeft = Vector3.left;
        t.RotationSpeed = 180f;
        t.MaxRotation = 120f;
        t.AimWhileShooting = true;
        VehicleGun gun = Gun(turret, "EnemyGun", 0.5f);
        t.Gun = gun;
        root.GetComponent<VehicleControler>().Gun = gun;
        return EngineDriver.MakePrefab(root);
    }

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
        GameObject root = Root("Titancount_Phase3");
        root.tag = "enemy";
        root.layer = LayerMask.NameToLayer("Vehicle");
        root.AddComponent<Rigidbody>().isKinematic = true;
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
        root.transform.SetParent(null);
        root.SetActive(true);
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

    static void SetKeys(AIMovementKeys keys, float frontBack, float leftRight, float shoot)
    {
        keys.FrontBackOverTime = AnimationCurve.Linear(0f, frontBack, 60f, frontBack);
        keys.LeftRightOverTime = AnimationCurve.Linear(0f, leftRight, 60f, leftRight);
        keys.ShootingOverTime = AnimationCurve.Linear(0f, shoot, 60f, shoot);
        keys.LeftRightClamp = new Vector2(0.1f, 0.9f);
    }

    /// <summary>
    /// The vehicle body every driving enemy shares: rigidbody, box collider, four wheels, the
    /// vehicle controller and its health, tagged "enemy" on the Vehicle layer.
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
        return root;
    }

    /// <summary>
    /// A VehicleGun firing a plain shell (rigidbody projectile) every period seconds.
    /// </summary>
    static VehicleGun Gun(GameObject parent, string name, float period)
    {
        GameObject go = Child(parent, name, Vector3.zero);
        VehicleGun gun = go.AddComponent<VehicleGun>();
        gun.ShootPeriod = period;
        gun.NoBulletProjectileVelocity = new Vector3(0f, 0f, 40f);
        gun.BulletPrefab = Shell(name + "Shell");
        gun.BulletsFriendly = Shell(name + "ShellFriendly");
        return gun;
    }

    static GameObject Shell(string name)
    {
        GameObject go = Root(name);
        go.layer = LayerMask.NameToLayer("Bullets");
        go.AddComponent<SphereCollider>().radius = 0.2f;
        go.AddComponent<Rigidbody>().useGravity = false;
        // A pooled shot: it returns to its pool after its flight.
        go.AddComponent<AudioVisualEffect>().DecayTime = 1.5f;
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
