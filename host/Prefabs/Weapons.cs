// The WeaponDatabase asset as the inspector holds it: the player buggy, and per slot the weapons and add-ons with one prefab per upgrade level (guns with their bullets).
using System;
using UnityEngine;

public static class Weapons
{
    static WeaponDatabase sDatabase;

    static Weapons()
    {
        // A reset only drops the cached reference. The next Database() call builds every prefab
        // again from scratch, and nothing here destroys the previous set.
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
        // The cache is set before the slots are filled. A call back into Database() while this
        // method is still running therefore gets this same, partly filled instance instead of
        // starting a second build.
        sDatabase = db;
        db.PlayerBuggy = Buggy.Make();
        // Each array runs in enum order, and an entry's index is its enum value. Inserting or
        // reordering an entry shifts every id after it.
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
        // This is an empty array rather than null.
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
        // Without gravity the pickup does not fall from where it spawns.
        rb.useGravity = false;
        Collectable c = go.AddComponent<Collectable>();
        c.GoldValue = gold;
        c.HealthValue = health;
        c.PressureValue = pressure;
        // Only a pickup carrying gold counts as a collected coin; a pure health or pressure drop
        // does not.
        c.CountAsCollectedCoin = gold > 0f;
        return EngineDriver.MakePrefab(go);
    }

    static WeaponPrefab Item(string name, Func<int, GameObject> build)
    {
        WeaponPrefab item = new WeaponPrefab();
        // Levels are built eagerly with 1, 2 and 3, so index n - 1 holds level n. Each level gets
        // its own bullets, effects and explosions, and no prefab is shared between levels.
        item.LevelPrefabs = new GameObject[] { build(1), build(2), build(3) };
        item.SidegradeIcon = new Sprite { name = name + "Icon" };
        item.BannerSprite = new Sprite { name = name + "Banner" };
        // Each item is listed as available only in endless level 0.
        item.AvailableInEndlessLevel = new int[] { 0 };
        return item;
    }

    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        // The object is built inactive, so the added components' Awake and OnEnable do not run
        // while their fields are still being set. Objects made by Child stay active themselves and
        // are held off only through this root.
        go.SetActive(false);
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the child keeps its local origin under the parent.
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
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.AddComponent<AudioSource>();
        Explosion e = go.AddComponent<Explosion>();
        e.AreaDamage = damage;
        e.ExplosionDiameter = diameter;
        e.ExplosionForce = 20000f;
        e.UpwardsModifier = 1f;
        e.ExplosionLifetime = 2f;
        e.DamageLifetime = 0.1f;
        e.IgnoreTags = new string[] { "enemy" };
        e.IgnoreTagsFriendly = new string[] { "player", "playerShield" };
        e.SphereCastedLayers = LayerMask.GetMask("Vehicle", "Debris", "Default");
        return EngineDriver.MakePrefab(go);
    }

    // A bullet: a small trigger with a rigidbody that flies, hits and goes back to the pool.
    static GameObject Bullet(string name, float damage, float speed, bool fire, bool bounce)
    {
        GameObject go = Root(name);
        // The Bullets layer must exist in the project's layers, since NameToLayer returns -1 for
        // an unknown name.
        go.layer = LayerMask.NameToLayer("Bullets");
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.useGravity = false;
        go.AddComponent<SphereCollider>().radius = 0.3f;
        // The collider added on the line above is the only SphereCollider here, so this sets that
        // one.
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
        // One effect prefab fills all eight surface slots, so every surface shows the same impact
        // unless a variant swaps the vehicle one.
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

    // A copy of a bullet prefab with its damage scaled and, if given, another impact on vehicles.
    static GameObject Variant(GameObject bullet, string name, float damageFactor, GameObject vehicleImpact)
    {
        DamagingBullet b = bullet.GetComponent<DamagingBullet>();
        // Speed, fire and bounce are read from the given bullet, so the copy matches it. It still
        // gets its own new impact effect, and only the vehicle slot is swapped when vehicleImpact
        // is not null.
        GameObject go = Bullet(name, b.DamageOnHit * damageFactor, b.Speed, b.FireEffect, b.BounceOffEnvironment);
        if (vehicleImpact != null)
        {
            go.GetComponent<DamagingBullet>().VehicleImpact = vehicleImpact;
        }
        return go;
    }

    // The sticky bullets' impact on a vehicle: a harmless burst that slows what it touches.
    static GameObject Sticky()
    {
        // The burst does zero damage and zero force and stays out of the stats. Each call builds a
        // new burst prefab, so every gun level gets its own.
        GameObject go = ExplosionPrefab("StickyImpact", 0f, 2f);
        Explosion e = go.GetComponent<Explosion>();
        e.SlowEffect = true;
        e.ExplosionForce = 0f;
        e.DontCountToStats = true;
        return go;
    }

    static GameObject Gun(string name, float period, float pressure, int perShot, float fan, GameObject bullet)
    {
        GameObject go = Root(name);
        go.AddComponent<AudioSource>();
        VehicleGun gun = go.AddComponent<VehicleGun>();
        gun.BulletPrefab = bullet;
        // Every gun gets three bullet prefabs. DD doubles the damage (Mechgun level 1: 8 to 16),
        // while ST keeps the damage and replaces the vehicle impact with the slowing burst.
        gun.BulletPrefabDD = Variant(bullet, name + "DD", 2f, null);
        gun.BulletPrefabST = Variant(bullet, name + "ST", 1f, Sticky());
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
        // The beam: a line and a trigger along the ray, live for a moment per shot; split fire adds two at +-20 degrees.
        LineRenderer line = go.AddComponent<LineRenderer>();
        line.positionCount = 2;
        line.enabled = false;
        g.ChargeParticles = Child(go, "Charge").AddComponent<ParticleSystem>();
        BoxCollider beam = BeamCollider(go, g.RayRange);
        beam.enabled = false;
        // The five split arrays run in parallel: index i in each belongs to the same side beam.
        // They must keep the length the loop below walks.
        g.SplitColliders = new GameObject[2];
        g.SplitRayLines = new LineRenderer[2];
        g.SpitParticles = new ParticleSystem[2];
        g.SplitAimLines = new GameObject[2];
        g.SplitChargeParticles = new ParticleSystem[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject side = Child(go, "SplitBeam" + i);
            side.transform.localRotation = Quaternion.Euler(0f, i == 0 ? 20f : -20f, 0f);
            BeamCollider(side, g.RayRange);
            side.AddComponent<RayGunProxyCollider>();
            // Unlike the other children, the split beams are switched off on their own object, so
            // they stay off when the root is activated.
            side.SetActive(false);
            g.SplitColliders[i] = side;
            g.SplitRayLines[i] = Child(go, "SplitRay" + i).AddComponent<LineRenderer>();
            g.SplitRayLines[i].positionCount = 2;
            g.SplitRayLines[i].enabled = false;
            g.SpitParticles[i] = Child(go, "SplitParticles" + i).AddComponent<ParticleSystem>();
            g.SplitAimLines[i] = Child(go, "SplitAimLine" + i);
            g.SplitAimLines[i].SetActive(false);
            g.SplitChargeParticles[i] = Child(go, "SplitCharge" + i).AddComponent<ParticleSystem>();
        }
        return EngineDriver.MakePrefab(go);
    }

    static BoxCollider BeamCollider(GameObject go, float range)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // The box starts at the origin and reaches forward along z. With range 60 the centre is at
        // z 30 and the length is 60, covering z 0 to 60.
        box.center = new Vector3(0f, 0f, range * 0.5f);
        box.size = new Vector3(0.6f, 0.6f, range);
        return box;
    }

    // The tesla gun: a trigger zone picking the enemies its arcs jump to (ahead as a primary, all around as the rear coil).
    static GameObject TeslaGunOn(GameObject go, int lv, bool primary)
    {
        go.AddComponent<AudioSource>();
        if (primary)
        {
            BoxCollider zone = go.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            // The box spans z 0 to 18 ahead of the gun and is 12 wide. The rear coil's sphere
            // instead reaches 10 in every direction.
            zone.center = new Vector3(0f, 0f, 9f);
            zone.size = new Vector3(12f, 4f, 18f);
        }
        else
        {
            SphereCollider zone = go.AddComponent<SphereCollider>();
            zone.isTrigger = true;
            zone.radius = 10f;
        }
        TeslaGun t = go.AddComponent<TeslaGun>();
        t.EvironmentLayermask = LayerMask.GetMask("Track", "Walls");
        t.ArcOrigins = new Transform[] { Child(go, "ArcOrigin").transform };
        // Levels 1 to 3 give 1 to 3 arcs, damage 15, 20 and 25, and 2, 3 and 4 charges.
        t.NumberOfArcs = lv;
        t.Damage = 10f + 5f * lv;
        t.MaxCharges = lv + 1;
        t.MuzzleParticles = new ParticleSystem[] { Child(go, "Muzzle").AddComponent<ParticleSystem>() };
        t.ImpactPrefab = Effect("TeslaImpact");
        t.TeslaChargePrefab = TeslaChargePrefab(lv);
        GameObject arc = Root("LightningArc");
        arc.AddComponent<Animator>();
        t.LightningArcPrefab = arc.AddComponent<LineRenderer>();
        t.LightningArcPrefab.positionCount = 2;
        EngineDriver.MakePrefab(arc);
        // The AudioSource added at the start is the only one on this object, so this picks up that
        // one.
        t.mAudio = go.GetComponent<AudioSource>();
        // The object is returned before MakePrefab so the caller can add its own component first;
        // both callers make the prefab themselves.
        return go;
    }

    // A charge left on what an arc hits: it hurts its carrier every tick for a while.
    static GameObject TeslaChargePrefab(int lv)
    {
        GameObject go = Root("TeslaCharge");
        go.AddComponent<AudioSource>();
        TeslaCharge c = go.AddComponent<TeslaCharge>();
        // The lifetime equals four tick durations, and level n deals n per tick.
        c.TotalLifetime = 1f;
        c.DamagePerTick = lv;
        c.TickDuration = 0.25f;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject TeslaPrimary(int lv)
    {
        GameObject go = TeslaGunOn(Root("Tesla"), lv, true);
        TeslaGun t = go.GetComponent<TeslaGun>();
        TeslaAsPrimary p = go.AddComponent<TeslaAsPrimary>();
        p.ImpactPrefab = t.ImpactPrefab;
        p.ImpactPrefab_DD = Effect("TeslaImpactDD");
        p.ImpactPrefab_ST = Effect("TeslaImpactST");
        p.TeslaChargePrefab = t.TeslaChargePrefab;
        // Both DD and sticky fire reuse the normal charge prefab; only impacts, muzzles and
        // materials differ.
        p.TeslaCharge_DD = t.TeslaChargePrefab;
        p.TeslaCharge_ST = t.TeslaChargePrefab;
        p.MuzzleParticles = t.MuzzleParticles[0];
        p.MuzzleParticles_DD = Child(go, "MuzzleDD").AddComponent<ParticleSystem>();
        p.MuzzleParticles_ST = Child(go, "MuzzleST").AddComponent<ParticleSystem>();
        p.DefaultMaterial = Mat("Tesla");
        p.DD_Material = Mat("TeslaDD");
        p.Sticky_Material = Mat("TeslaSticky");
        return EngineDriver.MakePrefab(go);
    }

    static GameObject TeslaSecondary(int lv)
    {
        GameObject go = TeslaGunOn(Root("TeslaCoil"), lv, false);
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
        m.IgnoreTags = new string[] { "enemy" };
        m.IgnoreTagsFriendly = new string[] { "player", "playerShield" };
        // Area damage is 10 per level with a diameter of 4, and friendly hits use the same
        // explosion.
        m.DefaultImpact = ExplosionPrefab("MissleExplosion", 10f * lv, 4f);
        m.FriendlyImpact = m.DefaultImpact;
        m.MissleSmoke = Effect("MissleSmoke");
        m.MissleSmoke.AddComponent<MissleSmoke>();
        m.SoundPitchRange = new Vector2(0.9f, 1.1f);
        m.StartFlyingTimeRange = new Vector2(0.1f, 0.2f);
        EngineDriver.MakePrefab(missile);

        GameObject go = Root("MissleLauncher");
        go.AddComponent<AudioSource>();
        MissleLauncher l = go.AddComponent<MissleLauncher>();
        l.MisslePrefab = missile;
        // A shot fires one missile at level 1 and three at level 3, spread over 20 degrees.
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
        // This is double the normal impact: level 1 does 30, its DD 60.
        m.ImpactPrefab_DD = ExplosionPrefab("MortarImpactDD", 2f * (20f + 10f * lv), 5f);
        m.ImpactPrefab_ST = Sticky();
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
        // This is a solid box, not a trigger.
        go.AddComponent<BoxCollider>().size = new Vector3(2f, 0.8f, 0.6f);
        RamDamage r = go.AddComponent<RamDamage>();
        r.VelocityThreshold = 15f;
        // The multiplier is 1.5, 2 and 2.5 for levels 1 to 3.
        r.ImpactDamageMultiplier = 1f + 0.5f * lv;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject GrinderPrefab(string name, int lv)
    {
        GameObject go = Root(name);
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.AddComponent<AudioSource>();
        Grinder g = go.AddComponent<Grinder>();
        g.DamagePerSecond = 10f * lv;
        return EngineDriver.MakePrefab(go);
    }

    // The gun fires a rope (RopeRenderer at the gun) whose child is the flying hook; rope nodes trail behind it.
    static GameObject Hook(string name, int lv)
    {
        GameObject node = Root("RopeNode");
        node.AddComponent<SphereCollider>().radius = 0.1f;
        node.AddComponent<RopeNode>();
        EngineDriver.MakePrefab(node);

        GameObject rope = Root(name + "Rope");
        RopeRenderer r = rope.AddComponent<RopeRenderer>();
        GameObject hook = Child(rope, "Hook");
        r.Hook = hook.AddComponent<Rigidbody>();
        r.Hook.useGravity = false;
        hook.AddComponent<SphereCollider>().isTrigger = true;
        hook.AddComponent<GrapplingHook>().HookHitEffect = Effect("HookHit");
        r.Speed = 60f;
        r.RopeMaterial = Mat("Rope");
        r.RopeWidth = 4f;
        r.DistancePerNode = 3f;
        r.RopeNodePrefab = node;
        r.NodeSpawnOffsets = new Vector3[] { Vector3.zero };
        r.Segments = 16;
        r.MaxRopeLength = 40f + 10f * lv;
        // The drainer settings hinge on this exact string, which must stay equal to the name
        // passed for the DrainerHook entry in the front slot. At level 1 it drains 10 pressure and
        // 3 health per second and deals 2 damage every 0.5 s.
        if (name == "DrainerHook")
        {
            r.IsDrainer = true;
            r.DrainerMaterial = Mat("Drainer");
            r.PressureDrainedPerSecond = 10f * lv;
            r.HealthDrainedPerSecond = 3f * lv;
            r.DrainingInterval = 0.5f;
            r.DrainingDamage = 2f * lv;
        }
        EngineDriver.MakePrefab(rope);

        GameObject go = Root(name);
        go.AddComponent<AudioSource>();
        GrapplingHookGun g = go.AddComponent<GrapplingHookGun>();
        g.GrapplingHookPrefab = rope;
        g.ShootingOffset = new Vector3(0f, 0f, 1f);
        g.HookModel = Child(go, "HookModel");
        // Cooldown is 5, 4 and 3 s, and rope length 50, 60 and 70, for levels 1 to 3.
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
        s.AudioClips = new[] { Riverbed1Scene.Clip("grind", 0.5f) };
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

    // Bombs that stick to the enemy they touch and blow up when their timer runs out.
    static GameObject StickyBombs(int lv)
    {
        GameObject bomb = Root("StickyBomb");
        // Unlike the trigger bullets, the bomb has a solid collider and its rigidbody keeps
        // gravity.
        bomb.AddComponent<Rigidbody>();
        bomb.AddComponent<SphereCollider>().radius = 0.3f;
        Child(bomb, "BombMesh").AddComponent<MeshRenderer>().material = Mat("StickyBomb");
        StickyBomb sb = bomb.AddComponent<StickyBomb>();
        sb.SpawnOnExplode = ExplosionPrefab("StickyBombExplosion", 20f * lv, 5f);
        sb.Timer = 2f;
        sb.StickToTags = new string[] { "enemy" };
        EngineDriver.MakePrefab(bomb);

        GameObject go = Root("StickyBombLauncher");
        Child(go, "LaunchSound").AddComponent<AudioSource>();
        StickyBombLauncher l = go.AddComponent<StickyBombLauncher>();
        l.StickyBombPrefab = bomb.GetComponent<StickyBomb>();
        // One bomb per level, spread over 15 degrees.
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
        // Glide time is 3, 4 and 5 s for levels 1 to 3.
        g.Duration = 2f + lv;
        g.CooldownDuration = 5f;
        GameObject bomb = Root("Gliderbomb");
        bomb.AddComponent<Rigidbody>();
        bomb.AddComponent<SphereCollider>().isTrigger = true;
        bomb.AddComponent<Gliderbomb>().ExplosionPrefab = ExplosionPrefab("GliderbombExplosion", 15f * lv, 4f);
        g.GliderBombPrefab = EngineDriver.MakePrefab(bomb);
        // Levels 1 to 3 drop 0, 1 and 2 bombs. BombPos has two entries, which is enough for level
        // 3.
        g.numberOfBombs = lv - 1;
        g.BombPos = new Vector3[] { Vector3.left, Vector3.right };
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Shield(int lv)
    {
        GameObject go = Root("Shield");
        go.AddComponent<AudioSource>();
        VehicleShield s = go.AddComponent<VehicleShield>();
        s.ShieldEffect = go.AddComponent<Animator>();
        GameObject dome = Child(go, "ShieldDome");
        // Bullets and explosions list "playerShield" among the tags they pass through, so this tag
        // is what keeps the player's own fire from hitting the dome.
        dome.tag = "playerShield";
        s.ShieldCollider = dome.AddComponent<SphereCollider>();
        // The dome collider starts disabled.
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
        go.AddComponent<AudioSource>();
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
        go.AddComponent<AudioSource>();
        go.AddComponent<AudioSource>();
        Bullettime b = go.AddComponent<Bullettime>();
        // The time scale is 0.7, 0.6 and 0.5 for levels 1 to 3.
        b.TimescaleOverride = 0.8f - 0.1f * lv;
        b.MaxDuration = 2f + lv;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Hangar(int lv)
    {
        // A drone: a trigger that blows up on enemies it touches, and a turret that aims its gun at the nearest enemy.
        GameObject drone = Root("Drone");
        // The kinematic rigidbody lets the trigger report contacts while physics never moves the
        // drone.
        drone.AddComponent<Rigidbody>().isKinematic = true;
        drone.AddComponent<SphereCollider>().isTrigger = true;
        drone.AddComponent<Drone>().ExplosionPrefab = ExplosionPrefab("DroneExplosion", 10f * lv, 4f);
        drone.AddComponent<Damageable>().InitialHealth = 20f;
        GameObject turret = Child(drone, "DroneTurret");
        VehicleGun gun = turret.AddComponent<VehicleGun>();
        // The drone's gun gets only a plain bullet, with no DD or sticky variant, and costs no
        // pressure.
        gun.BulletPrefab = Bullet("DroneBullet", 3f, 80f, false, false);
        gun.ShootPeriod = 0.3f;
        gun.ConsumePressure = 0f;
        gun.BulletSpawnOffset = new Vector3(0f, 0f, 1f);
        EnemyTurret t = turret.AddComponent<EnemyTurret>();
        t.Gun = gun;
        t.RotationSpeed = 360f;
        t.AimWhileShooting = true;
        t.ReferenceVectorForward = Vector3.forward;
        t.ReferenceVectorUp = Vector3.up;
        t.ReferenceVectorLeft = Vector3.left;
        t.AimingMode = EnemyTurret.AimMode.AimAtPlayer;
        EngineDriver.MakePrefab(drone);

        GameObject go = Root("Droneyard");
        Droneyard d = go.AddComponent<Droneyard>();
        d.DronePrefab = drone.transform;
        // Levels 1 to 3 allow 2, 3 and 4 drones.
        d.MaxDroneCount = lv + 1;
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Boost(int lv)
    {
        GameObject go = Root("BoostUpgrade");
        BoostUpgrade b = go.AddComponent<BoostUpgrade>();
        b.Particles = new ParticleSystem[] { Child(go, "BoostFlame").AddComponent<ParticleSystem>() };
        // Level 1 leaves all three factors at 1; level 3 gives 1.5, 1.5 and 0.8.
        b.boostTimeModfier = 1f + 0.25f * (lv - 1);
        b.boostRefillFactorModfier = 1f + 0.25f * (lv - 1);
        b.pressureConsumeModfier = 1f - 0.1f * (lv - 1);
        return EngineDriver.MakePrefab(go);
    }

    static GameObject Mines(string name, int lv)
    {
        GameObject go = Root(name);
        go.AddComponent<AudioSource>();
        UnderBodyExposives u = go.AddComponent<UnderBodyExposives>();
        u.CooldownTime = 6f;
        // A velocity change of the buggy: mostly up (x), a little forward (y).
        u.PushForce = 10f;
        u.PushDirection = new Vector3(1f, 0.2f, 0f);
        u.PressureOnUse = 20f;
        u.BlastForce = 1500f;
        // Enemy damage is 20, 40 and 60 for levels 1 to 3.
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
        // Over a full 3 s duration this restores 15, 30 and 45 at levels 1 to 3.
        r.RepairPerSecond = 5f * lv;
        r.ConsumePressurePerSecond = 10f;
        r.CooldownDuration = 8f;
        return EngineDriver.MakePrefab(go);
    }
}
