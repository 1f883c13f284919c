// The WeaponDatabase asset as the inspector holds it: the player buggy, and per slot the weapons and add-ons with one prefab per upgrade level (guns with their bullets).
using System;
using UnityEngine;

public static class Weapons
{
    static WeaponDatabase sDatabase;

    static Weapons()
    {
        EngineDriver.OnReset += () => sDatabase = null;
    }

    /// <summary>
    /// The database, built once per engine reset. Entries follow WeaponId and the slot managers'
    /// Slots enums; LevelPrefabs[n - 1] is upgrade level n.
    /// </summary>
    public static WeaponDatabase Database()
    {
        if (sDatabase != null)
        {
            return sDatabase;
        }
        WeaponDatabase db = ScriptableObject.CreateInstance<WeaponDatabase>();
        db.name = "WeaponDatabase";
        sDatabase = db;
        db.PlayerBuggy = Buggy.Make();
        db.PrimaryWeapons = new WeaponPrefab[]
        {
            Item("Mechgun", lv => Gun("Mechgun", 0.1f, 4f, 1, 0f, Bullet("MechgunBullet", 6f + 2f * lv, 90f, false, false))),
            Item("Raygun", lv => Gun("Raygun", 0.25f, 8f, 1, 0f, Bullet("RaygunBullet", 14f + 4f * lv, 70f, false, false))),
            Item("Bluderbuss", lv => Gun("Bluderbuss", 0.6f, 12f, 4 + lv, 30f, Bullet("BluderbussBullet", 6f + 2f * lv, 60f, false, false))),
            Item("Flamethrower", lv => Gun("Flamethrower", 0.08f, 2f, 1, 10f, Bullet("FlameBullet", 3f + lv, 30f, true, false))),
            Item("Laser", RailGunPrefab),
            Item("Tesla", TeslaPrimary),
            Item("Missile", MissilePrefab),
            Item("Mortar", MortarPrefab),
            Item("Sawblade", lv => Gun("Sawblade", 0.5f, 8f, 1, 0f, Bullet("SawBullet", 15f + 5f * lv, 40f, false, true)))
        };
        db.FrontSlot = new WeaponPrefab[]
        {
            Item("Ram", lv => Ram("FrontRam", lv)),
            Item("Blade", lv => GrinderPrefab("FrontGrinder", lv)),
            Item("FrontMountedGrappleHook", lv => Hook("GrapplingHookGun", lv)),
            Item("DrainerHook", lv => Hook("DrainerHook", lv)),
            Item("FrontMountedCollector", Collector),
            Item("AirIntake", lv => Intake("FrontAirIntake", lv)),
            Item("StickyBomb", StickyBombs)
        };
        db.TopSlot = new WeaponPrefab[]
        {
            Item("GliderWings", Glider),
            Item("Shield", Shield),
            Item("Magnet", MagnetPrefab),
            Item("Armor", lv => Armor("TopArmor", lv)),
            Item("PressureTanks", lv => Tank("TopPressureTank", lv)),
            Item("BulletTime", BulletTime),
            Item("Hangar", Hangar)
        };
        db.RearSlot = new WeaponPrefab[]
        {
            Item("EngineBoost", Boost),
            Item("RearMines", lv => Mines("RearExplosives", lv)),
            Item("RepairKit", Repair),
            Item("Armor", lv => Armor("RearArmor", lv)),
            Item("PressureTanks", lv => Tank("RearPressureTank", lv)),
            Item("TeslaCoil", TeslaSecondary)
        };
        db.BottomSlot = new WeaponPrefab[]
        {
            Item("RamSides", lv => Ram("SideRam", lv)),
            Item("Blades", lv => GrinderPrefab("SideGrinder", lv)),
            Item("Mines", lv => Mines("UnderbodyExplosives", lv)),
            Item("AirIntake", lv => Intake("BottomAirIntake", lv)),
            Item("PressureTanks", lv => Tank("SidePressureTanks", lv)),
            Item("Plow", lv => Ram("Plow", lv))
        };
        db.WeaponColors = new WeaponColorMaterials[0];
        db.BlueCrosshair = Mat("BlueCrosshair");
        return db;
    }

    /// <summary>
    /// A pickup (Collectable) prefab carrying gold, health and pressure, as enemies drop them.
    /// </summary>
    public static GameObject Pickup(float gold, float health, float pressure)
    {
        GameObject go = Root("Pickup");
        go.AddComponent<SphereCollider>().isTrigger = true;
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.useGravity = false;
        Collectable c = go.AddComponent<Collectable>();
        c.GoldValue = gold;
        c.HealthValue = health;
        c.PressureValue = pressure;
        c.CountAsCollectedCoin = gold > 0f;
        return EngineDriver.MakePrefab(go);
    }

    static WeaponPrefab Item(string name, Func<int, GameObject> build)
    {
        WeaponPrefab item = new WeaponPrefab();
        item.LevelPrefabs = new GameObject[] { build(1), build(2), build(3) };
        item.SidegradeIcon = new Sprite { name = name + "Icon" };
        item.BannerSprite = new Sprite { name = name + "Banner" };
        item.AvailableInEndlessLevel = new int[] { 0 };
        return item;
    }

    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static Material Mat(string name)
    {
        return new Material(Shader.Find("Standard")) { name = name };
    }

    static GameObject Effect(string name)
    {
        GameObject go = Root(name);
        go.AddComponent<ParticleSystem>();
        go.AddComponent<AudioSource>();
        return EngineDriver.MakePrefab(go);
    }

    static GameObject ExplosionPrefab(string name, float damage, float diameter)
    {
        GameObject go = Root(name);
        Explosion e = go.AddComponent<Explosion>();
        e.AreaDamage = damage;
        e.ExplosionDiameter = diameter;
        e.ExplosionForce = 20000f;
        e.UpwardsModifier = 1f;
        e.ExplosionLifetime = 2f;
        e.DamageLifetime = 0.1f;
        e.IgnoreTags = new string[] { "player" };
        e.IgnoreTagsFriendly = new string[] { "player", "enemy" };
        e.SphereCastedLayers = LayerMask.GetMask("Vehicle", "Debris", "Default");
        return EngineDriver.MakePrefab(go);
    }

    // A bullet: a small trigger with a rigidbody that flies, hits and goes back to the pool.
    static GameObject Bullet(string name, float damage, float speed, bool fire, bool bounce)
    {
        GameObject go = Root(name);
        go.layer = LayerMask.NameToLayer("Bullets");
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.useGravity = false;
        go.AddComponent<SphereCollider>().radius = 0.3f;
        go.GetComponent<SphereCollider>().isTrigger = true;
        DamagingBullet b = go.AddComponent<DamagingBullet>();
        b.Speed = speed;
        b.DamageOnHit = damage;
        b.Lifetime = 2f;
        b.IgnoreTags = new string[] { "player", "playerShield", "Trigger" };
        b.DontDamageTags = new string[0];
        b.FireEffect = fire;
        b.BounceOffEnvironment = bounce;
        b.BounceLayerMask = LayerMask.GetMask("Track", "Walls");
        GameObject impact = Effect(name + "Impact");
        b.DefaultImpact = impact;
        b.VehicleImpact = impact;
        b.GroundImpact = impact;
        b.MetalImpact = impact;
        b.WoodImpact = impact;
        b.ShieldImpact = impact;
        b.RockImpact = impact;
        b.TilesImpact = impact;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Gun(string name, float period, float pressure, int perShot, float fan, GameObject bullet)
    {
        GameObject go = Root(name);
        go.AddComponent<AudioSource>();
        VehicleGun gun = go.AddComponent<VehicleGun>();
        gun.BulletPrefab = bullet;
        gun.ShootPeriod = period;
        gun.ConsumePressure = pressure;
        gun.BulletPerShot = perShot;
        gun.FanAngle = fan;
        gun.BulletsInheritOwnerVelocity = 1f;
        gun.BulletSpawnOffset = new Vector3(0f, 0f, 1f);
        gun.KeepDirectionPlanar = true;
        gun.MuzzleEffect = new ParticleSystem[] { Child(go, "Muzzle").AddComponent<ParticleSystem>() };
        return EngineDriver.MakePrefab(go);
    }

    static GameObject RailGunPrefab(int lv)
    {
        GameObject go = Root("Laser");
        go.AddComponent<AudioSource>();
        RailGun g = go.AddComponent<RailGun>();
        g.ShootPeriod = 1f;
        g.Damage = 30f + 15f * lv;
        g.RayRange = 60f;
        g.ConsumePressure = 20f;
        g.RayOriginOffset = new Vector3(0f, 0f, 1f);
        g.EvironmentLayermask = LayerMask.GetMask("Track", "Walls");
        g.ObjectsLayermask = LayerMask.GetMask("Vehicle", "Debris", "Default");
        g.IgnoreTags = new string[] { "player" };
        g.FriendlyIgnoreTags = new string[] { "player", "enemy" };
        g.Particles = Child(go, "Particles").AddComponent<ParticleSystem>();
        g.HitEffect = Effect("LaserHit");
        g.AimLine = Child(go, "AimLine");
        g.DefaultMaterial = Mat("Laser");
        g.DD_Material = Mat("LaserDD");
        g.Sticky_Material = Mat("LaserSticky");
        g.GunAnimator = go.AddComponent<Animator>();
        return EngineDriver.MakePrefab(go);
    }

    static GameObject TeslaGunOn(GameObject go, int lv)
    {
        go.AddComponent<AudioSource>();
        TeslaGun t = go.AddComponent<TeslaGun>();
        t.EvironmentLayermask = LayerMask.GetMask("Track", "Walls");
        t.ArcOrigins = new Transform[] { Child(go, "ArcOrigin").transform };
        t.NumberOfArcs = lv;
        t.Damage = 10f + 5f * lv;
        t.MaxCharges = lv + 1;
        t.MuzzleParticles = new ParticleSystem[] { Child(go, "Muzzle").AddComponent<ParticleSystem>() };
        t.ImpactPrefab = Effect("TeslaImpact");
        t.TeslaChargePrefab = Effect("TeslaCharge");
        t.LightningArcPrefab = Child(go, "Arc").AddComponent<LineRenderer>();
        t.mAudio = go.GetComponent<AudioSource>();
        return go;
    }

    static GameObject TeslaPrimary(int lv)
    {
        GameObject go = TeslaGunOn(Root("Tesla"), lv);
        TeslaAsPrimary p = go.AddComponent<TeslaAsPrimary>();
        p.ImpactPrefab = go.GetComponent<TeslaGun>().ImpactPrefab;
        p.TeslaChargePrefab = go.GetComponent<TeslaGun>().TeslaChargePrefab;
        p.MuzzleParticles = go.GetComponent<TeslaGun>().MuzzleParticles[0];
        p.DefaultMaterial = Mat("Tesla");
        p.DD_Material = Mat("TeslaDD");
        p.Sticky_Material = Mat("TeslaSticky");
        return EngineDriver.MakePrefab(go);
    }

    static GameObject TeslaSecondary(int lv)
    {
        GameObject go = TeslaGunOn(Root("TeslaCoil"), lv);
        go.AddComponent<TeslaAsSecondary>();
        return EngineDriver.MakePrefab(go);
    }

    static GameObject MissilePrefab(int lv)
    {
        GameObject missile = Root("Missle");
        missile.AddComponent<Rigidbody>().useGravity = false;
        missile.AddComponent<CapsuleCollider>().isTrigger = true;
        missile.AddComponent<AudioSource>();
        Missle m = missile.AddComponent<Missle>();
        m.Speed = 40f;
        m.DamageOnHit = 20f + 10f * lv;
        m.Lifetime = 4f;
        m.IgnoreTags = new string[] { "player" };
        m.IgnoreTagsFriendly = new string[] { "player", "enemy" };
        m.DefaultImpact = ExplosionPrefab("MissleExplosion", 10f * lv, 4f);
        m.FriendlyImpact = Effect("MissleFriendlyImpact");
        m.MissleSmoke = Effect("MissleSmoke");
        m.SoundPitchRange = new Vector2(0.9f, 1.1f);
        m.StartFlyingTimeRange = new Vector2(0.1f, 0.2f);
        EngineDriver.MakePrefab(missile);

        GameObject go = Root("MissleLauncher");
        go.AddComponent<AudioSource>();
        MissleLauncher l = go.AddComponent<MissleLauncher>();
        l.MisslePrefab = missile;
        l.MisslePerShot = lv;
        l.ShootPeriod = 1f;
        l.FanAngle = 20f;
        l.TargetLayers = LayerMask.GetMask("Vehicle");
        l.GunAnimator = go.AddComponent<Animator>();
        return EngineDriver.MakePrefab(go);
    }

    static GameObject MortarPrefab(int lv)
    {
        GameObject go = Root("Mortar");
        go.AddComponent<AudioSource>();
        Mortar m = go.AddComponent<Mortar>();
        m.ImpactPrefab = ExplosionPrefab("MortarImpact", 20f + 10f * lv, 5f);
        m.Muzzle = new ParticleSystem[] { Child(go, "Muzzle").AddComponent<ParticleSystem>() };
        m.AimSpeed = 20f;
        m.Cooldown = 1.5f;
        m.ImpactInterval = 0.3f;
        m.MortarAim = Child(go, "MortarAim");
        m.MortarAim_L = Child(go, "MortarAim_L");
        m.MortarAim_R = Child(go, "MortarAim_R");
        m.GunAnimator = go.AddComponent<Animator>();
        m.DownRaycastMask = LayerMask.GetMask("Track");
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Ram(string name, int lv)
    {
        GameObject go = Root(name);
        go.layer = LayerMask.NameToLayer("Rammen");
        go.AddComponent<BoxCollider>().size = new Vector3(2f, 0.8f, 0.6f);
        RamDamage r = go.AddComponent<RamDamage>();
        r.VelocityThreshold = 15f;
        r.ImpactDamageMultiplier = 1f + 0.5f * lv;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject GrinderPrefab(string name, int lv)
    {
        GameObject go = Root(name);
        go.AddComponent<BoxCollider>().isTrigger = true;
        Grinder g = go.AddComponent<Grinder>();
        g.DamagePerSecond = 10f * lv;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Hook(string name, int lv)
    {
        GameObject hook = Root(name + "Hook");
        hook.AddComponent<Rigidbody>().useGravity = false;
        hook.AddComponent<SphereCollider>().isTrigger = true;
        hook.AddComponent<GrapplingHook>();
        hook.AddComponent<LineRenderer>();
        hook.AddComponent<RopeRenderer>();
        EngineDriver.MakePrefab(hook);

        GameObject go = Root(name);
        GrapplingHookGun g = go.AddComponent<GrapplingHookGun>();
        g.GrapplingHookPrefab = hook;
        g.ShootingOffset = new Vector3(0f, 0f, 1f);
        g.HookModel = Child(go, "HookModel");
        g.CooldownTime = 6f - lv;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Collector(int lv)
    {
        GameObject go = Root("ScrapCollector");
        go.AddComponent<BoxCollider>().isTrigger = true;
        ScrapCollector s = go.AddComponent<ScrapCollector>();
        s.RefillFactorPressure = 0.5f * lv;
        s.Audio = go.AddComponent<AudioSource>();
        s.CollectorAnimator = go.AddComponent<Animator>();
        s.IgnoreTags = new string[] { "player" };
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Intake(string name, int lv)
    {
        GameObject go = Root(name);
        AirIntake a = go.AddComponent<AirIntake>();
        a.RefillFactor = 0.1f * lv;
        a.suckSpeedFactor = 0.2f * lv;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject StickyBombs(int lv)
    {
        GameObject bomb = Root("StickyBomb");
        bomb.AddComponent<Rigidbody>();
        bomb.AddComponent<SphereCollider>().isTrigger = true;
        bomb.AddComponent<StickyBomb>();
        bomb.AddComponent<Damageable>().InitialHealth = 1f;
        Explosive e = bomb.AddComponent<Explosive>();
        e.SpawnOnExplosion = new GameObject[] { ExplosionPrefab("StickyBombExplosion", 20f * lv, 5f) };
        e.Delay = 2f;
        EngineDriver.MakePrefab(bomb);

        GameObject go = Root("StickyBombLauncher");
        StickyBombLauncher l = go.AddComponent<StickyBombLauncher>();
        l.StickyBombPrefab = bomb.GetComponent<StickyBomb>();
        l.BombCount = lv;
        l.SpreadAngle = 15f;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Glider(int lv)
    {
        GameObject go = Root("GliderWings");
        go.AddComponent<AudioSource>();
        GliderWings g = go.AddComponent<GliderWings>();
        g.GliderAnimator = go.AddComponent<Animator>();
        g.UpwardForceFactor = 0.5f;
        g.UpwardForceFactorPulled = 0.3f;
        g.SteeringForce = 2000f;
        g.MinimumSpeed = 30f;
        g.ForwardForce = 4000f;
        g.ForwardAttenuation = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        g.InitialUpwardAttenuation = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        g.InitialUpwardForce = 8000f;
        g.InitialPressureConsumption = 10f;
        g.ConsumePressurePerSecond = 10f;
        g.Duration = 2f + lv;
        g.CooldownDuration = 5f;
        GameObject bomb = Root("Gliderbomb");
        bomb.AddComponent<Rigidbody>();
        bomb.AddComponent<Gliderbomb>();
        g.GliderBombPrefab = EngineDriver.MakePrefab(bomb);
        g.numberOfBombs = lv - 1;
        g.BombPos = new Vector3[] { Vector3.left, Vector3.right };
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Shield(int lv)
    {
        GameObject go = Root("Shield");
        VehicleShield s = go.AddComponent<VehicleShield>();
        s.ShieldEffect = go.AddComponent<Animator>();
        GameObject dome = Child(go, "ShieldDome");
        dome.tag = "playerShield";
        s.ShieldCollider = dome.AddComponent<SphereCollider>();
        s.ShieldCollider.enabled = false;
        s.Duration = 2f + lv;
        s.ConsumePressurePerSecond = 10f;
        s.ConvertDamageToPressureFactor = 0.2f * lv;
        s.ConvertDamageToHealthFactor = 0.1f * lv;
        s.CooldownDuration = 8f;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject MagnetPrefab(int lv)
    {
        GameObject go = Root("Magnet");
        Magnet m = go.AddComponent<Magnet>();
        m.MagnetEffect = go.AddComponent<Animator>();
        m.MagnetWiggle = Child(go, "Wiggle").AddComponent<Animator>();
        m.Duration = 3f;
        m.CooldownTime = 6f;
        m.ConsumedPressure = 20f;
        m.MagnetForce = 100f * lv;
        m.MagnetParticles = Child(go, "Particles").AddComponent<ParticleSystem>();
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Armor(string name, int lv)
    {
        GameObject go = Root(name);
        go.AddComponent<ArmorPiece>().ArmorValue = 15f * lv;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Tank(string name, int lv)
    {
        GameObject go = Root(name);
        go.AddComponent<PressureTank>().Capacity = 20f * lv;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject BulletTime(int lv)
    {
        GameObject go = Root("Bullettime");
        Bullettime b = go.AddComponent<Bullettime>();
        b.TimescaleOverride = 0.8f - 0.1f * lv;
        b.MaxDuration = 2f + lv;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Hangar(int lv)
    {
        GameObject drone = Root("Drone");
        drone.AddComponent<Drone>();
        drone.AddComponent<Damageable>().InitialHealth = 20f;
        GameObject gun = Gun("DroneGun", 0.3f, 0f, 1, 0f, Bullet("DroneBullet", 3f, 80f, false, false));
        UnityEngine.Object.Instantiate(gun).transform.SetParent(drone.transform, false);
        EngineDriver.MakePrefab(drone);

        GameObject go = Root("Droneyard");
        Droneyard d = go.AddComponent<Droneyard>();
        d.DronePrefab = drone.transform;
        d.MaxDroneCount = lv + 1;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Boost(int lv)
    {
        GameObject go = Root("BoostUpgrade");
        BoostUpgrade b = go.AddComponent<BoostUpgrade>();
        b.Particles = new ParticleSystem[] { Child(go, "BoostFlame").AddComponent<ParticleSystem>() };
        b.boostTimeModfier = 1f + 0.25f * (lv - 1);
        b.boostRefillFactorModfier = 1f + 0.25f * (lv - 1);
        b.pressureConsumeModfier = 1f - 0.1f * (lv - 1);
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Mines(string name, int lv)
    {
        GameObject go = Root(name);
        UnderBodyExposives u = go.AddComponent<UnderBodyExposives>();
        u.CooldownTime = 6f;
        u.PushForce = 8000f;
        u.PushDirection = Vector3.up;
        u.PressureOnUse = 20f;
        u.BlastForce = 20000f;
        u.EnemyDamage = 20f * lv;
        u.ExplosionRadius = 6f;
        u.ReloadDuration = 1f;
        u.RaycastLayermask = LayerMask.GetMask("Track");
        u.hitObjectsLayermask = LayerMask.GetMask("Vehicle", "Debris", "Default");
        u.TriggeredAnimators = new Animator[] { go.AddComponent<Animator>() };
        u.Particles = new ParticleSystem[] { Child(go, "Blast").AddComponent<ParticleSystem>() };
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Repair(int lv)
    {
        GameObject go = Root("RepairKit");
        go.AddComponent<AudioSource>();
        GameObject projector = Child(go, "RepairProjector");
        projector.AddComponent<Projector>().enabled = false;
        Child(projector, "RepairParticles").AddComponent<ParticleSystem>();
        RepairKit r = go.AddComponent<RepairKit>();
        r.RepairEffect = go.AddComponent<Animator>();
        r.Duration = 3f;
        r.RepairPerSecond = 5f * lv;
        r.ConsumePressurePerSecond = 10f;
        r.CooldownDuration = 8f;
        return EngineDriver.MakePrefab(go);
    }
}
