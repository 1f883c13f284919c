// The player buggy prefab (WeaponDatabase.PlayerBuggy) as the inspector holds it: body, wheels, mounts, driver figures and the player's scripts.
using UnityEngine;

public static class Buggy
{
    static GameObject sPrefab;

    static Buggy()
    {
        EngineDriver.OnReset += () => sPrefab = null;
    }

    /// <summary>
    /// The buggy prefab, built once per engine reset. PlayerSpawn instantiates it; the weapons go
    /// into the mounts "GunMount", "FrontMount", "TopMount", "RearMount" and "BottomMount".
    /// </summary>
    public static GameObject Make()
    {
        if (sPrefab != null)
        {
            return sPrefab;
        }

        GameObject root = new GameObject("PlayerBuggy");
        root.SetActive(false);
        root.tag = "player";
        root.layer = LayerMask.NameToLayer("Vehicle");

        Rigidbody rb = root.AddComponent<Rigidbody>();
        rb.mass = 1000f;
        rb.drag = 0.1f;
        rb.angularDrag = 0.5f;

        // Body: the mesh collider the death sequence scatters explosions over.
        GameObject body = Child(root, "Body", new Vector3(0f, 0.6f, 0f));
        body.layer = root.layer; body.tag = root.tag;
        MeshCollider bodyCollider = body.AddComponent<MeshCollider>();
        bodyCollider.sharedMesh = BoxMesh(new Vector3(2f, 1f, 3.6f));

        VehicleControler vc = root.AddComponent<VehicleControler>();
        vc.LowerCenterOfMass = 0.4f;
        vc.TorqueToSpeed = new AnimationCurve(new Keyframe(0f, 1600f), new Keyframe(80f, 1000f), new Keyframe(140f, 0f));
        vc.BoostTorqueToSpeed = new AnimationCurve(new Keyframe(0f, 2600f), new Keyframe(120f, 1800f), new Keyframe(190f, 0f));
        vc.MaxBoostTime = 3f;
        vc.BoostRefillFactor = 0.5f;
        vc.BoostPressureDrain = 40f;
        vc.MaxReverseTorque = 800f;
        vc.MaxSteeringAngle = 30f;
        vc.MaxSteeringAngleWhileBoost = 15f;
        vc.MaxBrakingTorque = 2500f;
        vc.MaxReverseSpeed = -25f;
        vc.TorqueRatioFrontBack = 0.6f;
        vc.MidAirTorque = 4000f;
        vc.OnGroundTorque = 1500f;
        vc.DefaultDrag = 0.1f;
        vc.FrontCollisionCorrectionForceFactor = 2000f;

        ForceControl boostInit = root.AddComponent<ForceControl>();
        boostInit.ForceVector = Vector3.forward;
        boostInit.ForceToVelocity = new AnimationCurve(new Keyframe(0f, 16000f), new Keyframe(150f, 4000f), new Keyframe(200f, 0f));
        ForceControl boostEnd = root.AddComponent<ForceControl>();
        boostEnd.ForceVector = Vector3.back;
        boostEnd.ForceToVelocity = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(100f, 3000f));
        vc.BoostInitForce = boostInit;
        vc.BoostEndForce = boostEnd;

        vc.Wheel_FL = Wheel(root, "Wheel_FL", new Vector3(-0.9f, 0.5f, 1.3f), true);
        vc.Wheel_FR = Wheel(root, "Wheel_FR", new Vector3(0.9f, 0.5f, 1.3f), true);
        vc.Wheel_BL = Wheel(root, "Wheel_BL", new Vector3(-0.9f, 0.5f, -1.3f), false);
        vc.Wheel_BR = Wheel(root, "Wheel_BR", new Vector3(0.9f, 0.5f, -1.3f), false);

        Damageable damageable = root.AddComponent<Damageable>();
        damageable.InitialHealth = 100f;

        // The turret turns the gun mount all the way round (no limit); the mounts are found by name under the root.
        GameObject gunMount = Child(root, "GunMount", new Vector3(0f, 1.3f, 0.2f));
        gunMount.AddComponent<PlayerTurret>().MaxRotation = 0f;
        Child(gunMount, "PlayerTurretAngleCorrect", Vector3.zero);
        Child(root, "FrontMount", new Vector3(0f, 0.6f, 1.9f));
        Child(root, "TopMount", new Vector3(0f, 1.6f, -0.4f));
        Child(root, "RearMount", new Vector3(0f, 0.8f, -1.9f));
        Child(root, "BottomMount", new Vector3(0f, 0.2f, 0f));

        PlayerInformation info = root.AddComponent<PlayerInformation>();
        info.DriverMorgan = Driver(root, "DriverMorgan", true);
        info.DriverTiki = Driver(root, "DriverTiki", false);
        info.PressureTransferPrefab = Prefab("PressureTransfer", typeof(PressureTransfer));
        info.HealthTransferPrefab = Prefab("HealthTransfer", typeof(HealthTransfer));
        info.HealthCollectablePrefab = Weapons.Pickup(0f, 10f, 0f).GetComponent<Collectable>();
        Renderer paint = body.AddComponent<MeshRenderer>();
        paint.materials = new Material[] { new Material(Shader.Find("Standard")) { name = "BuggyRed" } };
        info.ColoredBuggyParts = new PlayerInformation.ColoredBuggyPart[]
        {
            new PlayerInformation.ColoredBuggyPart { renderer = paint, blueMaterials = new Material[] { new Material(Shader.Find("Standard")) { name = "BuggyBlue" } } }
        };
        // Both paints are Standard materials, which carry an emission colour (the flash effect drives it).
        paint.sharedMaterials[0].SetColor("_EmissionColor", Color.black);
        info.ColoredBuggyParts[0].blueMaterials[0].SetColor("_EmissionColor", Color.black);

        // The body glows with heat, flashes on hits and shimmers while invulnerable.
        FlashEffect flash = root.AddComponent<FlashEffect>();
        flash.FlashColor = Color.white;
        flash.DefaultColor = Color.black;
        flash.InvulGradient = new Gradient();
        flash.InvulGradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.yellow, 0f), new GradientColorKey(Color.red, 1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });

        // In co-op the two buggies are pulled together along the track.
        root.AddComponent<VehicleRubberband>();

        PlayerDeath death = root.AddComponent<PlayerDeath>();
        death.VehicleCollider = bodyCollider;
        death.DebrisMaterial = new PhysicMaterial("Debris");
        death.DeathExplosion = Prefab("DeathExplosion", typeof(AudioSource));
        death.VehicleDamageLvl1 = Prefab("VehicleDamageLvl1", typeof(ParticleSystem));
        death.VehicleDamageLvl2 = Prefab("VehicleDamageLvl2", typeof(ParticleSystem));
        death.VehicleDamageLvl1StartTime = 0.2f;

        VehicleDestroyAnimation destroy = root.AddComponent<VehicleDestroyAnimation>();
        // The explosion, and the driver thrown out of the wreck.
        destroy.SpawnOnExplosion = new GameObject[] { Prefab("BuggyExplosion", typeof(AudioSource)), DyingDriver() };
        destroy.ExplosionPositions = new Vector3[] { Vector3.up, new Vector3(0f, 1.2f, -0.3f) };
        destroy.DontDestroyOnDeath = true;

        root.AddComponent<TorqueControl>();

        // Armor plates: level n shows plates n-1 .. n+2 and adds ArmorBuffs[n] health.
        BuggyArmorControl armor = root.AddComponent<BuggyArmorControl>();
        armor.ArmorParts = new GameObject[6];
        for (int i = 0; i < armor.ArmorParts.Length; i++)
        {
            armor.ArmorParts[i] = Child(body, "ArmorPlate" + i, Vector3.zero);
        }
        armor.ArmorBuffs = new float[] { 0f, 0f, 25f, 50f, 75f, 100f };

        PlayerInputAbsWithReverse input = root.AddComponent<PlayerInputAbsWithReverse>();
        input.SteeringCharacteristic = new AnimationCurve(new Keyframe(-1f, -1f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

        SoundSystem(root);
        vc.DrivingTrailParticlesystemPrefab = TrailParticles();
        Slipstream(root, vc);

        return sPrefab = EngineDriver.MakePrefab(root);
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    // A wheel collider and its visual: a pivot holding the VehicleWheel, whose child spins.
    static WheelCollider Wheel(GameObject root, string name, Vector3 localPosition, bool steers)
    {
        GameObject wheel = Child(root, name, localPosition);
        WheelCollider collider = wheel.AddComponent<WheelCollider>();
        collider.radius = 0.5f;
        collider.suspensionDistance = 0.3f;
        collider.mass = 30f;
        wheel.AddComponent<VehicleWheelCollisionDetector>();

        GameObject pivot = Child(root, name + "_Pivot", localPosition);
        GameObject visual = Child(pivot, name + "_Visual", Vector3.zero);
        Child(visual, name + "_Rim", Vector3.zero).AddComponent<MeshRenderer>();
        VehicleWheel vw = visual.AddComponent<VehicleWheel>();
        vw.WheelCollider = wheel;
        vw.AnimateSteering = steers;
        return collider;
    }

    // The engine loop (pitch and volume by speed), the boost, water, lava, repair and ignition
    // sounds. It pauses with the pause menu, whose focus waits for a listener to that opening.
    static void SoundSystem(GameObject root)
    {
        GameObject go = Child(root, "SoundSystem", Vector3.zero);
        VehiclePlayerSoundSystem sound = go.AddComponent<VehiclePlayerSoundSystem>();
        sound.MixerGroup = UiKit.Group("InGameFX");
        sound.BoostAudioSource = Source(go, "BoostAudio", null, false);
        sound.BoostUnload = Riverbed1Scene.Clip("boost_unload", 1f);
        sound.BoostUnloadVolume = 1f;
        sound.BoostCharge = Riverbed1Scene.Clip("boost_charge", 1f);
        sound.BoostChargeVolume = 0.6f;
        var engine = new VehiclePlayerSoundSystem.AudioSnippet
        {
            audioClip = Riverbed1Scene.Clip("engine_loop", 2f),
            pitch = AnimationCurve.Linear(0f, 0.8f, 150f, 2f),
            volume = AnimationCurve.Linear(0f, 0.4f, 150f, 1f)
        };
        typeof(VehiclePlayerSoundSystem).GetField("Snippets", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(sound, new[] { engine });
        sound.WaterAudio = Source(go, "WaterAudio", Riverbed1Scene.Clip("water_loop", 4f), true);
        sound.WaterAudioEnter = Source(go, "WaterAudioEnter", Riverbed1Scene.Clip("water_enter", 1f), false);
        sound.LavapoolAudio = Source(go, "LavapoolAudio", Riverbed1Scene.Clip("lavapool_loop", 4f), true);
        sound.RepairSendAudio = Source(go, "RepairSendAudio", Riverbed1Scene.Clip("repair_send", 1f), false);
        sound.RepairReceivedAudio = Source(go, "RepairReceivedAudio", Riverbed1Scene.Clip("repair_received", 1f), false);
        sound.IgniteEngineAudio = Source(go, "IgniteEngineAudio", Riverbed1Scene.Clip("ignite_engine", 1.5f), false);
    }

    // A source the sound system plays when its moment comes (not on awake).
    static AudioSource Source(GameObject parent, string name, AudioClip clip, bool loop)
    {
        AudioSource source = Child(parent, name, Vector3.zero).AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.playOnAwake = false;
        return source;
    }

    /// <summary>
    /// The trail group VehicleControler spawns under the buggy at start: dust behind each rear
    /// wheel (children ending in L and R go to the left and right rear wheel), tile, rock and
    /// metal trails for the other surfaces, the exhaust puff and the boost trails.
    /// </summary>
    static GameObject TrailParticles()
    {
        GameObject root = new GameObject("DrivingTrails");
        root.SetActive(false);
        VehicleParticles particles = root.AddComponent<VehicleParticles>();
        particles.DustTrails = new[] { Particles(root, "DustTrailL"), Particles(root, "DustTrailR") };
        particles.CastleTrails = new[] { Particles(root, "TilesTrailL"), Particles(root, "TilesTrailR") };
        particles.UndergroundTrails = new[] { Particles(root, "RockTrailL"), Particles(root, "RockTrailR") };
        particles.MetalTrails = new[] { Particles(root, "MetalSparksL"), Particles(root, "MetalSparksR") };
        particles.WaterSplashes = new[] { Particles(root, "WaterSplash") };
        particles.SandSplashes = new[] { Particles(root, "SandSplash") };
        particles.SmokePuffs = new[] { Particles(root, "SmokePuff") };
        particles.BoostTrails = new[] { Child(root, "BoostTrail", new Vector3(0f, 0.8f, -1.9f)).AddComponent<TrailRenderer>() };
        particles.BoostTrails[0].time = 0f;
        return EngineDriver.MakePrefab(root);
    }

    static ParticleSystem Particles(GameObject parent, string name)
    {
        return Child(parent, name, Vector3.zero).AddComponent<ParticleSystem>();
    }

    /// <summary>
    /// The slipstream: rays ahead of the buggy; while one hits an enemy vehicle the stream builds
    /// (in a second) and adds drive torque, otherwise it fades (in half a second).
    /// </summary>
    static void Slipstream(GameObject root, VehicleControler vc)
    {
        GameObject go = Child(root, "Slipstream", new Vector3(0f, 0.8f, 2.2f));
        VehicleSlipstream slipstream = go.AddComponent<VehicleSlipstream>();
        slipstream.ParentVehicle = vc;
        slipstream.StreamParticles = Particles(go, "StreamParticles");
        slipstream.RayTestMask = LayerMask.GetMask("Vehicle");
        slipstream.Distance = 25f;
        slipstream.IntensityIncreaseFactor = 1f;
        slipstream.IntensityDecreaseFactor = 2f;
        slipstream.IncreasedTorque = AnimationCurve.Linear(0f, 0f, 1f, 800f);
        slipstream.RayOriginOffsets = new Vector3[] { new Vector3(-0.6f, 0f, 0f), new Vector3(0.6f, 0f, 0f) };
    }

    // Spawned from its pool when the buggy explodes: dies at once, rising and spinning, then goes back.
    static GameObject DyingDriver()
    {
        GameObject go = new GameObject("DyingDriver");
        go.SetActive(false);
        VehicleCharacter character = go.AddComponent<VehicleCharacter>();
        character.PooledCharacter = true;
        character.DieOnSpawn = true;
        character.InitialTrigger = "spawn";
        character.CharacterAnimator = go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Driver(GameObject root, string name, bool active)
    {
        GameObject driver = Child(root, name, new Vector3(0f, 1.2f, -0.3f));
        driver.AddComponent<Animator>();
        driver.AddComponent<AudioSource>();
        driver.AddComponent<PlayerVehicleCharacter>().CharacterAnimator = driver.GetComponent<Animator>();
        driver.SetActive(active);
        return driver;
    }

    static GameObject Prefab(string name, System.Type component)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent(component);
        return EngineDriver.MakePrefab(go);
    }

    static Mesh BoxMesh(Vector3 size)
    {
        Vector3 h = size * 0.5f;
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[]
        {
            new Vector3(-h.x, -h.y, -h.z), new Vector3(h.x, -h.y, -h.z), new Vector3(h.x, h.y, -h.z), new Vector3(-h.x, h.y, -h.z),
            new Vector3(-h.x, -h.y, h.z), new Vector3(h.x, -h.y, h.z), new Vector3(h.x, h.y, h.z), new Vector3(-h.x, h.y, h.z)
        };
        mesh.triangles = new int[]
        {
            0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4,
            3, 6, 2, 3, 7, 6, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5
        };
        return mesh;
    }
}
