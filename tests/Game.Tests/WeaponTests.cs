using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeaponTests
    {
        /// <summary>
        /// A 3 m cube enemy with the given health. Its near face lies 1.5 m in front of its centre.
        /// </summary>
        static Damageable Target(Vector3 position, float health)
        {
            return VehicleWorld.Enemy("Target", position, new Vector3(3f, 3f, 3f), health);
        }

        // An enemy vehicle's body: a box with a rigidbody, floating where it is put.
        static Damageable Vehicle(Vector3 position, Vector3 size, float health, string layer = "Vehicle")
        {
            Damageable d = Target(position, health);
            d.gameObject.layer = LayerMask.NameToLayer(layer);
            d.GetComponent<BoxCollider>().size = size;
            Rigidbody rb = d.gameObject.AddComponent<Rigidbody>();
            rb.useGravity = false;
            // The rigidbody lets an explosion's push show up as velocity.
            rb.mass = 100f;
            return d;
        }

        // Player one's buggy with the given primary weapon, floating, its turret aimed with the mouse at a point.
        static PlayerInformation Armed(WeaponId weapon, UpgradeStars stars)
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false, (one, two) =>
            {
                one.MutatePrimaryWeaponEquipped((sbyte)weapon);
                one.MutatePrimaryWeaponsBought((int)weapon, stars);
            });
            return PlayerInformation.playerOne;
        }

        static void AimAt(PlayerInformation info, Vector3 point)
        {
            Transform turret = info.GetComponentInChildren<PlayerTurret>().transform;
            // The mouse is projected at turret height, so the aim lies level with the turret
            // rather than at the target's height.
            EngineDriver.SetMousePosition(FollowTargetCamera.GameCamera.WorldToScreenPoint(new Vector3(point.x, turret.position.y, point.z)));
            // Two frames let the turret turn to the new aim.
            EngineDriver.RunFrames(2);
        }

        [Fact]
        public void BulletsFlyHitByTriggerShowTheirImpactAndGoBackToThePool()
        {
            PlayerInformation info = Armed(WeaponId.Mechgun, UpgradeStars.OneStar);
            Damageable target = Target(info.transform.position + new Vector3(0f, 1.3f, 12f), 500f);
            AimAt(info, target.transform.position);
            var seen = new System.Collections.Generic.HashSet<GameObject>();
            // Records every distinct bullet object alive after each update. A pooled bullet reused
            // for many shots counts once.
            System.Action watch = () =>
            {
                foreach (DamagingBullet b in Object.FindObjectsOfType<DamagingBullet>())
                {
                    seen.Add(b.gameObject);
                }
            };
            EngineDriver.AfterUpdate += watch;
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(2f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            // Removed so the handler does not outlive this test.
            EngineDriver.AfterUpdate -= watch;

            // Every shot hit; each bullet went back to the pool on impact, so a few copies served them all.
            int shots = Mathf.RoundToInt((500f - target.Health) / 8f);
            // Two seconds at ten shots a second, give or take one at the edges, at 8 damage a hit.
            Assert.InRange(shots, 19, 21);
            // Health falls by whole hits only.
            Assert.Equal(500f - 8f * shots, target.Health);
            // Shots fired equal hits landed.
            Assert.Equal(LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, false), LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, true));
            Assert.Empty(Object.FindObjectsOfType<DamagingBullet>());
            // One to four objects serving about twenty shots shows the pool reuses them.
            Assert.InRange(seen.Count, 1, 4);
            // The impact shows where the bullet struck, at the target's near face (the bullet's centre within its radius of it).
            GameObject impact = GameObject.Find("MechgunBulletImpact(Clone)");
            Assert.NotNull(impact);
            // The 3 m cube's near face lies 1.5 m before its centre, and 0.3 allows for the
            // bullet's radius.
            Assert.InRange(impact.transform.position.z, target.transform.position.z - 1.5f - 0.3f, target.transform.position.z);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void AMissileFliesToTheAimAndItsExplosionDamagesAndPushesWhatIsInItsRadius()
        {
            PlayerInformation info = Armed(WeaponId.Missile, UpgradeStars.OneStar);
            Damageable target = Vehicle(info.transform.position + new Vector3(3f, 1.5f, 25f), new Vector3(3f, 6f, 3f), 500f);
            AimAt(info, target.transform.position);
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunFrames(2);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(1.5f);

            // 30 from the missile, 10 from its explosion, which pushed the target away.
            Assert.Equal(460f, target.Health);
            Assert.True(target.GetComponent<Rigidbody>().velocity.z > 0.5f);
            // The missile is gone on impact. Its explosion lingers a while, then goes, with the
            // smoke, within 2 s.
            Assert.Empty(Object.FindObjectsOfType<Missle>());
            Assert.Single(Object.FindObjectsOfType<Explosion>());
            EngineDriver.RunSeconds(2f);
            Assert.Empty(Object.FindObjectsOfType<Explosion>());
            Assert.Empty(Object.FindObjectsOfType<MissleSmoke>());

            // A player's explosion hurts every enemy in its radius once and spares the players and what lies outside.
            GameObject explosionPrefab = Weapons.Database().PrimaryWeapons[(int)WeaponId.Missile].LevelPrefabs[0]
                .GetComponent<MissleLauncher>().MisslePrefab.GetComponent<Missle>().DefaultImpact;
            // The blast point sits 3.5 m ahead of the buggy, so the player stands close to the
            // blast.
            Vector3 at = info.transform.position + new Vector3(0f, 1f, 3.5f);
            // Left and right sit 1.5 m to either side, far sits 6 m beyond, and a Debris-layer
            // body sits 1.5 m above.
            Damageable left = Vehicle(at + new Vector3(-1.5f, 0f, 1f), Vector3.one, 50f);
            Damageable right = Vehicle(at + new Vector3(1.5f, 0f, 1f), Vector3.one, 50f);
            Damageable far = Vehicle(at + new Vector3(0f, 0f, 6f), Vector3.one, 50f);
            Rigidbody debris = Vehicle(at + new Vector3(0f, 1.5f, 0f), Vector3.one, 50f, "Debris").GetComponent<Rigidbody>();
            float health = info.Health;
            // The impact prefab is spawned directly and given player one as its owner.
            explosionPrefab.Spawn(at).GetComponent<Explosion>().ExplosionOwner = Damageable.DamageType.playerOne;
            EngineDriver.RunFrames(3);
            // Three frames pass, yet each enemy takes 10 only once: 50 down to 40.
            Assert.Equal(40f, left.Health);
            Assert.Equal(40f, right.Health);
            Assert.Equal(50f, far.Health);
            Assert.Equal(health, info.Health);
            // The body above is pushed upward.
            Assert.True(debris.velocity.y > 0.5f);
            // Pushed away from the centre: left toward -x, or right toward +x.
            Assert.True(left.GetComponent<Rigidbody>().velocity.x < -0.5f || right.GetComponent<Rigidbody>().velocity.x > 0.5f);
            VehicleWorld.AssertNoExceptions();
        }

        // A trigger box of the level around a point.
        static T Area<T>(string name, Vector3 position, Vector3 size) where T : Component
        {
            GameObject go = new GameObject(name);
            // The object stays inactive so the caller can set the component's fields before it
            // wakes.
            go.SetActive(false);
            go.transform.position = position;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return go.AddComponent<T>();
        }

        [Fact]
        public void FlamesHeatAndBurnAndPuddlesAndDamageAreasHurtWhatStaysInThem()
        {
            PlayerInformation info = Armed(WeaponId.Flamethrower, UpgradeStars.ThreeStars);
            Damageable target = Target(info.transform.position + new Vector3(0f, 1.3f, 10f), 60f);
            AimAt(info, target.transform.position);
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(0.4f);
            // The flames heat the target up instead of hurting it ...
            FlameThrowerDamage flame = target.GetComponent<FlameThrowerDamage>();
            Assert.NotNull(flame);
            // After 0.4 s the heat is past 6 while health is untouched.
            Assert.True(flame.TotalHeat > 6f);
            Assert.Equal(60f, target.Health);
            // ... until the heat passes its health and it burns.
            EngineDriver.RunSeconds(1f);
            VehicleWorld.Release("Shoot");
            Assert.True(target.isDead());

            // A green puddle heats up a buggy that stays in it, then hurts it every second; it cools off outside.
            Vector3 at = info.transform.position;
            GreenPuddle puddle = Area<GreenPuddle>("GreenPuddle", at, new Vector3(6f, 2f, 6f));
            puddle.DealsDamage = true;
            puddle.HeatupFactor = 1f;
            puddle.CooldownFactor = 0.75f;
            puddle.InflictedDamage = 4f;
            puddle.DamageInterval = 1f;
            puddle.gameObject.SetActive(true);
            // Half a second in the puddle only heats the buggy.
            EngineDriver.RunSeconds(0.5f);
            Assert.Equal(100f, info.Health);
            EngineDriver.RunSeconds(2.5f);
            // After 3 s in all, there have been three damage ticks of 4: 88.
            Assert.Equal(100f - 3 * 4f, info.Health);
            info.transform.position = at + new Vector3(10f, 0f, 0f);
            EngineDriver.RunSeconds(3f);
            // Once the buggy has cooled off outside, the damage component is removed.
            Assert.Null(info.GetComponent<GreenPuddleDamage>());
            // 84 to 88 allows for one more tick while cooling.
            Assert.InRange(info.Health, 84f, 88f);

            // A damage area hurts what stays in it at its interval, and stops once it has left.
            float health = info.Health;
            DamageArea area = Area<DamageArea>("DamageArea", info.transform.position, new Vector3(6f, 4f, 6f));
            area.DamageAmount = 2f;
            area.DamageInterval = 0.3f;
            area.damageSource = Damageable.DamageType.enemy;
            area.gameObject.SetActive(true);
            // At 0.3 s intervals, 1.45 s holds ticks at 0, 0.3, 0.6, 0.9 and 1.2. That is five
            // ticks of 2, so 10.
            EngineDriver.RunSeconds(1.45f);
            Assert.Equal(health - 10f, info.Health);
            info.transform.position += new Vector3(10f, 0f, 0f);
            EngineDriver.RunSeconds(1f);
            // A second outside adds nothing.
            Assert.Equal(health - 10f, info.Health);
            VehicleWorld.AssertNoExceptions();
        }

        // The level HUD's power-up display: one panel per power-up with its timer, icon and rays, and the music it plays.
        static PowerupGUI PowerupHud()
        {
            GameObject go = new GameObject("PowerupGUI", typeof(RectTransform));
            // The object stays inactive until every field is wired, so PowerupGUI wakes with them
            // set.
            go.SetActive(false);
            go.AddComponent<AudioSource>();
            PowerupGUI gui = go.AddComponent<PowerupGUI>();
            // The mixer field is private, so it is set through reflection.
            typeof(PowerupGUI).GetField("audioMixer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(gui, Resources.Load("Main") as UnityEngine.Audio.AudioMixer);
            foreach (System.Reflection.FieldInfo f in typeof(PowerupGUI).GetFields())
            {
                // Every public RectTransform field gets a hidden panel with four child images
                // named TimerBG, Timer, Icon and Rays.
                if (f.FieldType == typeof(RectTransform))
                {
                    GameObject panel = new GameObject(f.Name, typeof(RectTransform));
                    panel.transform.SetParent(go.transform, false);
                    panel.AddComponent<UnityEngine.UI.Image>();
                    foreach (string part in new[] { "TimerBG", "Timer", "Icon", "Rays" })
                    {
                        GameObject child = new GameObject(part, typeof(RectTransform));
                        child.transform.SetParent(panel.transform, false);
                        child.AddComponent<UnityEngine.UI.Image>();
                    }
                    panel.SetActive(false);
                    f.SetValue(gui, panel.GetComponent<RectTransform>());
                }
                else if (f.FieldType == typeof(AudioClip))
                {
                    // Every public AudioClip field gets a silent 10 s mono clip at 44100 Hz.
                    f.SetValue(gui, AudioClip.Create(f.Name, 44100 * 10, 1, 44100, false));
                }
            }
            go.SetActive(true);
            return gui;
        }

        static void Collect(PlayerInformation by, PowerUp.PowerUpType type, float lifetime)
        {
            // A pickup with no gold, health or pressure, carrying only the power-up.
            Collectable pickup = Object.Instantiate(Weapons.Pickup(0f, 0f, 0f).GetComponent<Collectable>());
            pickup.ActivatedPowerUp = new PowerUp.PowerUpParameters { PUType = type, Lifetime = lifetime };
            pickup.transform.position = by.transform.position + new Vector3(0f, 2f, 3f);
            // Started with no velocity, toward the given player.
            pickup.Init(Vector3.zero, by.transform);
        }

        [Fact]
        public void APowerUpGivesBothPlayersItsEffectShowsOnTheHudAndEndsOnTime()
        {
            VehicleWorld.Fresh();
            PowerupGUI hud = PowerupHud();
            VehicleWorld.Spawn(true, (one, two) =>
            {
                foreach (PlayerShopData p in new[] { one, two })
                {
                    p.MutatePrimaryWeaponEquipped((sbyte)WeaponId.Mechgun);
                    p.MutatePrimaryWeaponsBought((int)WeaponId.Mechgun, UpgradeStars.OneStar);
                }
            });
            PlayerInformation p1 = PlayerInformation.playerOne;
            PlayerInformation p2 = PlayerInformation.playerTwo;
            // Both buggies held where they stand.
            p1.GetComponent<Rigidbody>().isKinematic = true;
            p2.GetComponent<Rigidbody>().isKinematic = true;
            Damageable target = Target(p1.transform.position + new Vector3(0f, 1.3f, 12f), 1000f);
            AimAt(p1, target.transform.position);

            // Double damage, collected by player two, for 6 s: player one's bullets hit for 16 instead of 8.
            Collect(p2, PowerUp.PowerUpType.DoubleDamage, 6f);
            // One second for the pickup to reach player two and take hold.
            EngineDriver.RunSeconds(1f);
            Assert.NotNull(p1.GetComponent<PowerUp>());
            Assert.NotNull(p2.GetComponent<PowerUp>());
            Assert.True(hud.Powerup_DoubleDamage.gameObject.activeSelf);
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(0.5f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            float dealt = 1000f - target.Health;
            Assert.True(dealt >= 64f);
            // At 16 a hit, 0.5 s of fire lands at least four hits, and a multiple of 16 leaves no
            // room for a plain 8 hit.
            Assert.Equal(0f, dealt % 16f);
            // It ends on time, on both buggies and on the HUD.
            EngineDriver.RunSeconds(4.5f);
            // 6.5 s have passed, beyond the 6 s lifetime.
            Assert.Null(p1.GetComponent<PowerUp>());
            Assert.Null(p2.GetComponent<PowerUp>());
            EngineDriver.RunSeconds(2f);
            Assert.False(hud.Powerup_DoubleDamage.gameObject.activeSelf);
            float health = target.Health;
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(0.5f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            // The same burst now deals half: 8 a hit.
            Assert.InRange(health - target.Health, dealt / 2f - 8f, dealt / 2f + 8f);

            // Invulnerability keeps both from harm; rapid fire halves the gun's period; both end on time.
            Collect(p1, PowerUp.PowerUpType.Invulnerable, 3f);
            Collect(p1, PowerUp.PowerUpType.RapidFire, 3f);
            EngineDriver.RunSeconds(1f);
            VehicleGun gun = (VehicleGun)p2.GetComponent<VehicleControler>().Gun;
            // The gun's 0.1 s period is halved.
            Assert.Equal(0.05f, gun.ShootPeriod, 4);
            p2.GetComponent<Damageable>().Damage(30f, Damageable.DamageType.enemy);
            // The 30 point hit is ignored.
            Assert.Equal(100f, p2.Health);
            Assert.True(hud.Powerup_RapidFire.gameObject.activeSelf);
            EngineDriver.RunSeconds(2.5f);
            // 3.5 s in, beyond the 3 s lifetime, the period is back to 0.1 and hits count again.
            Assert.Equal(0.1f, gun.ShootPeriod, 4);
            p2.GetComponent<Damageable>().Damage(30f, Damageable.DamageType.enemy);
            Assert.Equal(70f, p2.Health);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void HoldingShootFiresTheGunAtItsRateAndHitsDamageTheTarget()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false, (one, two) =>
            {
                one.MutatePrimaryWeaponEquipped((sbyte)WeaponId.Mechgun);
                one.MutatePrimaryWeaponsBought((int)WeaponId.Mechgun, UpgradeStars.ThreeStars);
            });
            PlayerInformation info = PlayerInformation.playerOne;
            info.GetComponent<Rigidbody>().useGravity = false;
            // The turret held straight ahead.
            PlayerTurret turret = info.GetComponentInChildren<PlayerTurret>();
            // The mouse no longer turns the turret.
            turret.DontTransformTurret = true;
            turret.transform.localRotation = Quaternion.identity;
            Damageable target = Target(info.transform.position + new Vector3(0f, 1.3f, 20f), 500f);

            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(1f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            // Ten shots a second at 12 damage each (level 3), every one a hit.
            Assert.InRange(target.Health, 500f - 11 * 12f, 500f - 9 * 12f);
            // Damage credited to player one matches the health lost.
            Assert.Equal(500f - target.Health, LevelInfo.Instance.DamageDealtP1);
            Assert.True(LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, true) > 0);
            Assert.Equal(LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, false), LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, true));

            // Without pressure the gun stops.
            info.Pressure = 0f;
            // The engine's own draw is switched off, so only the gun spends pressure.
            info.EngineConsumesPressure = false;
            float health = target.Health;
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunFrames(3);
            // Cleared again after three frames of regain, so at most one 12 point hit slips
            // through.
            info.Pressure = 0f;
            EngineDriver.RunFrames(1);
            Assert.InRange(target.Health, health - 12f, health);

            // Aimed away, the bullets miss and are counted as shots only.
            target.gameObject.SetActive(false);
            int hits = LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, true);
            EngineDriver.RunSeconds(3f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(3f);
            Assert.Equal(hits, LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, true));
            // Misses raise the shot count only.
            Assert.True(LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, false) > hits);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TheRepairKitHealsOverTimeAndASecondPressDoesNotExtendIt()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false, (one, two) =>
            {
                one.MutateRearSlotEquipped((sbyte)RearSlotItemManager.Slots.RepairKit);
                one.MutateRearUpgradesBought((int)RearSlotItemManager.Slots.RepairKit, UpgradeStars.TwoStars);
            });
            PlayerInformation info = PlayerInformation.playerOne;
            info.GetComponent<Rigidbody>().useGravity = false;
            info.Health = 40f;

            Rewired.ReInputDriver.PressAction("Rear Slot");
            EngineDriver.RunFrames(2);
            // The whole cost up front: 10 a second for 3 seconds.
            Assert.InRange(info.Pressure, 120f - 30f, 120f - 29f);
            ICooldown cooldown = PlayerInfoGUI.playerOne.AttachmentCooldown[1];
            // Right after use the cooldown reads 1.
            Assert.Equal(1f, cooldown.Cooldown());
            EngineDriver.RunSeconds(2f);
            Rewired.ReInputDriver.PressAction("Rear Slot");
            EngineDriver.RunSeconds(2f);
            // 10 a second for 3 seconds, not longer.
            Assert.InRange(info.Health, 40f + 30f - 0.5f, 40f + 30f + 0.5f);
            Assert.InRange(cooldown.Cooldown(), 0.8f, 1f);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void APickupFliesToTheNearestPlayerAndCreditsGoldPressureAndHealth()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(true);
            PlayerInformation p1 = PlayerInformation.playerOne;
            PlayerInformation p2 = PlayerInformation.playerTwo;
            p1.GetComponent<Rigidbody>().useGravity = false;
            p2.GetComponent<Rigidbody>().useGravity = false;
            p1.Health = 50f;
            p2.Health = 50f;
            p1.Pressure = 20f;
            p2.Pressure = 20f;
            float gold1 = p1.Gold;
            float gold2 = p2.Gold;

            // The amounts 5, 10 and 15 are read below as gold, health and pressure.
            Collectable pickup = Object.Instantiate(Weapons.Pickup(5f, 10f, 15f).GetComponent<Collectable>());
            pickup.transform.position = p2.transform.position + new Vector3(0f, 3f, 8f);
            pickup.Init(Vector3.zero, p2.transform);
            EngineDriver.RunSeconds(2f);

            // After 2 s the pickup is gone, disabled, or within 2 m of player two.
            Assert.False(pickup.gameObject.activeInHierarchy && pickup.enabled && pickup != null && Vector3.Distance(pickup.transform.position, p2.transform.position) > 2f);
            Assert.Equal(gold1 + 5f, p1.Gold);
            Assert.Equal(gold2 + 5f, p2.Gold);
            // Gold and pressure go to both players, health only to player two: 50 up to 60.
            Assert.Equal(60f, p2.Health);
            Assert.Equal(50f, p1.Health);
            // Pressure rises by more than 15 because regain adds to it.
            Assert.True(p1.Pressure > 20f + 15f);
            Assert.True(p2.Pressure > 20f + 15f);
            VehicleWorld.AssertNoExceptions();
        }

        // Player one's buggy with the given gun, its turret held straight ahead.
        static PlayerInformation ArmedAhead(WeaponId weapon, UpgradeStars stars)
        {
            PlayerInformation info = Armed(weapon, stars);
            PlayerTurret turret = info.GetComponentInChildren<PlayerTurret>();
            turret.DontTransformTurret = true;
            turret.transform.localRotation = Quaternion.identity;
            return info;
        }

        static int Shots() { return LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, false); }

        static int Hits() { return LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, true); }

        // Runs the given seconds with the player's pressure held at nothing.
        static void RunWithoutPressure(PlayerInformation info, float seconds)
        {
            // Set before every update, so no regain can build up.
            System.Action drain = () => info.Pressure = 0f;
            EngineDriver.BeforeUpdate += drain;
            EngineDriver.RunSeconds(seconds);
            EngineDriver.BeforeUpdate -= drain;
        }

        [Fact]
        public void TheRailGunFiresABeamEverySecondThatHitsEachTargetOnceAtItsLevelsDamage()
        {
            PlayerInformation info = ArmedAhead(WeaponId.Laser, UpgradeStars.TwoStars);
            // Two targets on one line, 15 and 30 m ahead.
            Damageable near = Target(info.transform.position + new Vector3(0f, 1.5f, 15f), 500f);
            Damageable far = Target(info.transform.position + new Vector3(0f, 1.5f, 30f), 500f);
            float pressure = info.Pressure;
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(2.5f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            // Three shots, 60 each at level 2; the beam goes through both targets.
            Assert.Equal(500f - 3 * 60f, near.Health);
            // Shots at 0, 1 and 2 s fit within the 2.5 s.
            Assert.Equal(500f - 3 * 60f, far.Health);
            Assert.Equal(Shots(), Hits());
            Assert.True(Hits() >= 2);

            // Without pressure the beam waits.
            VehicleWorld.Hold("Shoot");
            RunWithoutPressure(info, 1.5f);
            // No shot lands in 1.5 s without pressure.
            Assert.Equal(500f - 3 * 60f, near.Health);
            // Aimed away, the beam misses: a shot counted, no hit.
            PlayerTurret turret = info.GetComponentInChildren<PlayerTurret>();
            // Turned 90 degrees, the turret points across, away from both targets.
            turret.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            int hits = Hits();
            EngineDriver.RunSeconds(1.2f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            Assert.Equal(500f - 3 * 60f, near.Health);
            Assert.Equal(hits, Hits());
            Assert.True(Shots() > hits);
            VehicleWorld.AssertNoExceptions();
        }

        // Every amount a target takes, in order.
        static System.Collections.Generic.List<float> Blows(Damageable target)
        {
            var blows = new System.Collections.Generic.List<float>();
            // The listener records each amount as it is dealt.
            target.mOnDamage.AddListener(blows.Add);
            return blows;
        }

        static int Count(System.Collections.Generic.List<float> blows, float amount)
        {
            // Exact float matching; the amounts counted are whole numbers.
            return blows.FindAll(b => b == amount).Count;
        }

        [Fact]
        public void TheTeslaGunArcsToTheNearestEnemiesInItsZoneAndLeavesChargesOnThem()
        {
            PlayerInformation info = ArmedAhead(WeaponId.Tesla, UpgradeStars.TwoStars);
            Vector3 at = info.transform.position + new Vector3(0f, 1.5f, 0f);
            // Two arcs at level 2: they take the two nearest in the zone ahead (a pipeline counts), not the third nor one beyond.
            Damageable a = Target(at + new Vector3(0f, 0f, 6f), 500f);
            Damageable pipe = Target(at + new Vector3(3f, 0f, 10f), 500f);
            pipe.name = "pipeline";
            Damageable c = Target(at + new Vector3(-3f, 0f, 15f), 500f);
            Damageable d = Target(at + new Vector3(0f, 0f, 30f), 500f);
            var blowsA = Blows(a);
            var blowsPipe = Blows(pipe);
            EngineDriver.RunFrames(2);
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(1.2f);
            // A shot every half second, 20 a hit; each hit leaves a charge that hurts 2 a tick.
            Assert.Equal(3, Count(blowsA, 20f));
            // In 1.2 s there are shots at 0, 0.5 and 1.0, so three arcs reach each of the two
            // nearest.
            Assert.Equal(3, Count(blowsPipe, 20f));
            Assert.Equal(500f, c.Health);
            Assert.Equal(500f, d.Health);
            // At most one charge per hit.
            Assert.InRange(a.GetComponentsInChildren<TeslaCharge>().Length, 1, 3);
            Assert.True(Count(blowsA, 2f) > 0);
            // The arcs end on their targets.
            Transform gun = ((Component)info.GetComponent<VehicleControler>().Gun).transform;
            var ends = new System.Collections.Generic.List<Vector3>();
            foreach (LineRenderer arc in gun.GetComponentsInChildren<LineRenderer>())
            {
                ends.Add(arc.GetPosition(1));
            }
            // Each arc's end point is exactly the target's position.
            Assert.Contains(a.transform.position, ends);
            Assert.Contains(pipe.transform.position, ends);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(1.5f);
            // The charges run out.
            Assert.Empty(a.GetComponentsInChildren<TeslaCharge>());
            float health = a.Health;
            EngineDriver.RunSeconds(0.5f);
            // With the charges gone, no more damage ticks.
            Assert.Equal(health, a.Health);
            Assert.Equal(Shots(), Hits());

            // Out of pressure the tesla still fires, half as slow again: 0, 0.75 and 1.5 s.
            blowsA.Clear();
            VehicleWorld.Hold("Shoot");
            RunWithoutPressure(info, 1.6f);
            VehicleWorld.Release("Shoot");
            // 1.6 s holds shots at 0, 0.75 and 1.5.
            Assert.Equal(3, Count(blowsA, 20f));

            // With nothing in its zone it arcs at random and counts misses.
            foreach (Damageable t in new[] { a, pipe, c })
            {
                // Moving 100 m further ahead takes all three out of the zone.
                t.transform.position += new Vector3(0f, 0f, 100f);
            }
            EngineDriver.RunSeconds(1f);
            int hits = Hits();
            int shots = Shots();
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(1.2f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            // A random arc counts no hit.
            Assert.Equal(hits, Hits());
            Assert.True(Shots() > shots);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TheMortarWalksItsShellsForwardAndTheirBlastsHurtWhatTheyLandOn()
        {
            PlayerInformation info = ArmedAhead(WeaponId.Mortar, UpgradeStars.OneStar);
            Vector3 at = info.transform.position + new Vector3(0f, 1.5f, 0f);
            Damageable near = Vehicle(at + new Vector3(0f, 0f, 12f), new Vector3(3f, 3f, 3f), 500f);
            Damageable far = Vehicle(at + new Vector3(0f, 0f, 24f), new Vector3(3f, 3f, 3f), 500f);
            Damageable beyond = Vehicle(at + new Vector3(0f, 0f, 40f), new Vector3(3f, 3f, 3f), 500f);
            // Held kinematic so the blasts do not push the targets.
            foreach (Damageable t in new[] { near, far, beyond })
            {
                t.GetComponent<Rigidbody>().isKinematic = true;
            }
            var shells = new System.Collections.Generic.HashSet<Explosion>();
            // Collects every distinct explosion seen after each update.
            System.Action watch = () => shells.UnionWith(Object.FindObjectsOfType<Explosion>());
            EngineDriver.AfterUpdate += watch;
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(1.7f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            // A shell every 0.3 s while the aim walks 30 m ahead, each blast 30 at level 1, landing on the ground.
            Assert.Equal(5, shells.Count);
            foreach (Explosion e in shells)
            {
                // Each blast sits on the ground at height 0.
                Assert.Equal(0f, e.transform.position.y, 3);
            }
            // Near and far take one blast of 30 each. Beyond, 40 m ahead, lies past the 30 m walk.
            Assert.Equal(470f, near.Health);
            Assert.Equal(470f, far.Health);
            Assert.Equal(500f, beyond.Health);
            // The player's own shells spare it.
            Assert.Equal(100f, info.Health);
            Assert.True(Hits() > 0);

            // Out of pressure the shells come every 0.45 s.
            EngineDriver.RunSeconds(2.5f);
            // Counting starts afresh for the run without pressure.
            shells.Clear();
            VehicleWorld.Hold("Shoot");
            RunWithoutPressure(info, 1.7f);
            VehicleWorld.Release("Shoot");
            Assert.Equal(3, shells.Count);
            EngineDriver.AfterUpdate -= watch;
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void SplitFireAddsTwoStreamsAndStickyBulletsSlowTheEnemiesTheyHitUntilTheyEnd()
        {
            PlayerInformation info = ArmedAhead(WeaponId.Mechgun, UpgradeStars.OneStar);
            info.GetComponent<Rigidbody>().isKinematic = true;
            Vector3 gun = ((Component)info.GetComponent<VehicleControler>().Gun).transform.position;
            // Targets straight ahead and 20 degrees to either side.
            Damageable[] targets = new Damageable[3];
            for (int i = 0; i < 3; i++)
            {
                // 15 m from the gun at -20, 0 and +20 degrees.
                targets[i] = Target(gun + Quaternion.Euler(0f, 20f * (i - 1), 0f) * new Vector3(0f, 0f, 15f), 500f);
            }
            Collect(info, PowerUp.PowerUpType.SplitFire, 3f);
            // Half a second for the power-up to take hold.
            EngineDriver.RunSeconds(0.5f);
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(0.55f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            // Every shot sends a bullet down each stream, 8 a hit.
            float dealt = 500f - targets[1].Health;
            Assert.True(dealt >= 40f);
            // Whole hits of 8 only.
            Assert.Equal(0f, dealt % 8f);
            Assert.Equal(targets[1].Health, targets[0].Health);
            // The side streams hit as often as the middle one.
            Assert.Equal(targets[1].Health, targets[2].Health);
            // Once it ends only the middle stream is left.
            EngineDriver.RunSeconds(2f);
            Assert.Null(info.GetComponent<PowerUp>());
            float side = targets[0].Health;
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(0.55f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            Assert.Equal(side, targets[0].Health);
            Assert.Equal(side, targets[2].Health);
            Assert.True(targets[1].Health < side);

            // Sticky bullets still hurt and leave a slowing mod on each enemy vehicle they hit.
            foreach (Damageable t in targets)
            {
                t.gameObject.SetActive(false);
            }
            // The enemy sits 15 m ahead of the gun and 1 m below it.
            GameObject enemy = Object.Instantiate(Enemies.Vehicle("hornet", 500f), gun + new Vector3(0f, -1f, 15f), Quaternion.identity);
            enemy.GetComponent<Rigidbody>().isKinematic = true;
            Collect(info, PowerUp.PowerUpType.StickyBullets, 3f);
            EngineDriver.RunSeconds(0.5f);
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(0.35f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            Damageable body = enemy.GetComponent<Damageable>();
            Assert.True(body.Health < 500f);
            Assert.Equal(0f, (500f - body.Health) % 8f);
            SurfaceMod[] mods = enemy.GetComponents<SurfaceMod>();
            Assert.NotEmpty(mods);
            Assert.All(mods, m => Assert.Equal(SurfaceMod.SurfaceType.slow, m.Type));
            // After it ends, the bullets are plain again.
            EngineDriver.RunSeconds(2.5f);
            Assert.Null(info.GetComponent<PowerUp>());
            foreach (SurfaceMod m in enemy.GetComponents<SurfaceMod>())
            {
                // The old mods are removed, so any new one would have to come from the plain
                // bullets below.
                Object.Destroy(m);
            }
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(0.35f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            // Plain bullets leave none.
            Assert.Empty(enemy.GetComponents<SurfaceMod>());
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void LoveMakesTheEnemiesEitherPlayerTouchesFriendlyAndTheirBulletsSpareThemUntilItEnds()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(true, (one, two) =>
            {
                one.MutatePrimaryWeaponEquipped((sbyte)WeaponId.Mechgun);
                one.MutatePrimaryWeaponsBought((int)WeaponId.Mechgun, UpgradeStars.OneStar);
            });
            PlayerInformation p1 = PlayerInformation.playerOne;
            PlayerInformation p2 = PlayerInformation.playerTwo;
            p1.GetComponent<Rigidbody>().isKinematic = true;
            p2.GetComponent<Rigidbody>().isKinematic = true;
            GameObject prefab = Enemies.Vehicle("hornet", 500f);
            GameObject loved = Object.Instantiate(prefab, p2.transform.position + new Vector3(4f, 0.3f, 10f), Quaternion.identity);
            GameObject other = Object.Instantiate(prefab, p2.transform.position + new Vector3(4f, 0.3f, 30f), Quaternion.identity);
            loved.GetComponent<Rigidbody>().useGravity = false;
            other.GetComponent<Rigidbody>().useGravity = false;

            // Collected by player one, it is player two's as well; player two drives into the enemy.
            Collect(p1, PowerUp.PowerUpType.LoveRay, 3f);
            EngineDriver.RunSeconds(0.5f);
            // Player one collected it, and player two has it too.
            Assert.Equal(PowerUp.PowerUpType.LoveRay, p2.GetComponent<PowerUp>().Params.PUType);
            // Placed 2 m behind the enemy, close enough to touch it.
            p2.transform.position = loved.transform.position + new Vector3(0f, -0.3f, -2f);
            EngineDriver.RunFrames(2);
            Assert.True(loved.GetComponent<AIBase>().mFriendly);
            Assert.True(loved.CompareTag("player"));
            // The loved enemy counts as a kill for player two.
            Assert.Equal(1, LevelInfo.Instance.KillCountP2);
            // Its gun now fires on player two's side.
            Assert.Equal(Damageable.DamageType.playerTwo, ((VehicleGun)loved.GetComponent<VehicleControler>().Gun).GunOwner);

            // Player one's bullets pass over the friend.
            AimAt(p1, loved.transform.position);
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(0.5f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            // Not one point of damage.
            Assert.Equal(500f, loved.GetComponent<Damageable>().Health);

            // Once love has ended, a touched enemy stays hostile.
            EngineDriver.RunSeconds(2f);
            Assert.Null(p1.GetComponent<PowerUp>());
            Assert.Null(p2.GetComponent<PowerUp>());
            p2.transform.position = other.transform.position + new Vector3(0f, -0.3f, -2f);
            EngineDriver.RunFrames(2);
            // A touch after love has ended changes nothing.
            Assert.False(other.GetComponent<AIBase>().mFriendly);
            Assert.True(other.CompareTag("enemy"));
            // and the same burst hurts it.
            AimAt(p1, other.transform.position);
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(0.5f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            Assert.True(other.GetComponent<Damageable>().Health < 500f);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void AnEnemysMissileWithoutATargetFliesOnAheadOfItsLauncher()
        {
            VehicleWorld.Fresh();
            // An enemy's launcher far down the track, facing across it, with no target given.
            GameObject prefab = Weapons.Database().PrimaryWeapons[(int)WeaponId.Missile].LevelPrefabs[0];
            // A yaw of 90 faces the launcher along +x from x = -15.
            MissleLauncher launcher = Object.Instantiate(prefab, new Vector3(-15f, 2f, 200f), Quaternion.Euler(0f, 90f, 0f)).GetComponent<MissleLauncher>();
            launcher.GunOwner = Damageable.DamageType.enemy;
            launcher.Shoot(true);
            EngineDriver.RunFrames(2);
            launcher.Shoot(false);
            EngineDriver.RunSeconds(1f);
            Missle missile = Object.FindObjectOfType<Missle>();
            Assert.NotNull(missile);
            // 40 a second on across the track, weaving as it goes.
            Assert.True(missile.transform.position.x > 0f);
            // About 40 m along x in 1 s, with z kept between 195 and 225 despite the weaving.
            Assert.InRange(missile.transform.position.z, 195f, 225f);
            Assert.True(missile.transform.forward.x > 0.6f);
            VehicleWorld.AssertNoExceptions();
        }
    }
}
