using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class VehicleTests
    {
        [Fact]
        public void SpawnEquipsEachPlayersBuggyFromItsInventory()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(true, (one, two) =>
            {
                one.MutatePrimaryWeaponEquipped((sbyte)WeaponId.Mechgun);
                one.MutatePrimaryWeaponsBought((int)WeaponId.Mechgun, UpgradeStars.TwoStars);
                one.MutateRearSlotEquipped((sbyte)RearSlotItemManager.Slots.EngineBoost);
                one.MutateRearUpgradesBought((int)RearSlotItemManager.Slots.EngineBoost, UpgradeStars.OneStar);
                two.MutateTopSlotEquipped((sbyte)TopSlotItemManager.Slots.Armor);
                two.MutateTopUpgradesBought((int)TopSlotItemManager.Slots.Armor, UpgradeStars.ThreeStars);
            });

            PlayerInformation p1 = PlayerInformation.playerOne;
            PlayerInformation p2 = PlayerInformation.playerTwo;
            Assert.Equal(PlayerInformation.PlayerNumber.one, p1.playerNumber);
            Assert.Equal(PlayerInformation.PlayerNumber.two, p2.playerNumber);
            // Player two spawns 4 m to the side of player one, level with it, and both face +z.
            Assert.Equal(4f, p2.transform.position.x, 3);
            Assert.Equal(0f, p2.transform.position.z, 3);
            Assert.True(Vector3.Angle(Vector3.forward, p1.transform.forward) < 0.01f);

            // Player one: the level 2 machine gun on the gun mount, owned by player one; the boost on the rear mount.
            VehicleControler vc1 = p1.GetComponent<VehicleControler>();
            VehicleGun gun = Assert.IsType<VehicleGun>(vc1.Gun);
            Assert.Same(p1.transform.Find("GunMount"), gun.transform.parent);
            Assert.Equal(Damageable.DamageType.playerOne, gun.GunOwner);
            // A level 2 machine gun bullet deals 10.
            Assert.Equal(10f, gun.BulletPrefab.GetComponent<DamagingBullet>().DamageOnHit);
            Assert.NotNull(vc1.SecondaryWeaponRear.GetComponent<BoostUpgrade>());
            // Slot 1 of the HUD's cooldowns belongs to the rear attachment.
            Assert.Same(vc1.SecondaryWeaponRear.GetComponent<BoostUpgrade>(), PlayerInfoGUI.playerOne.AttachmentCooldown[1]);

            // Player two: driven by Tiki in blue, and the level 3 top armor adds 45 health.
            Assert.True(p2.DriverTiki.activeSelf);
            Assert.False(p2.DriverMorgan.activeSelf);
            Assert.Equal("BuggyBlue", p2.ColoredBuggyParts[0].renderer.materials[0].name);
            // 100 base plus 45 from the armor. Player one has no armor and stays at 100.
            Assert.Equal(145f, p2.MaxHealth);
            Assert.Equal(145f, p2.Health);
            Assert.Equal(100f, p1.MaxHealth);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void ThrottleBrakeAndSteeringDriveTheWheels()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false);
            VehicleControler vc = PlayerInformation.playerOne.GetComponent<VehicleControler>();
            Rigidbody rb = vc.GetComponent<Rigidbody>();

            VehicleWorld.Hold("Accelerate");
            Rewired.ReInputDriver.SetActionAxis("Move Horizontal", 1f);
            EngineDriver.RunFrames(30);
            // Motor torque from the torque curve (1600 at standstill), split 40:60 front to back; steering ramps to full lock.
            Assert.InRange(vc.Wheel_FL.motorTorque, 1550f * 0.4f, 1600f * 0.4f);
            // A 40:60 split gives the back wheels 1.5 times the front torque.
            Assert.Equal(vc.Wheel_FL.motorTorque * 1.5f, vc.Wheel_BR.motorTorque, 1);
            // Full lock is 30 degrees.
            Assert.Equal(30f, vc.Wheel_FR.steerAngle, 1);
            // The wheels drive the buggy forward and the front wheels turn it to the right.
            Assert.True(Vector3.Dot(rb.velocity, vc.transform.forward) > 1f);
            Assert.True(vc.transform.eulerAngles.y > 1f && vc.transform.eulerAngles.y < 90f);

            // Brake below the reverse speed: the wheels turn backwards instead.
            VehicleWorld.Release("Accelerate");
            VehicleWorld.Hold("Brake");
            EngineDriver.RunFrames(2);
            // Reversing drives the wheels with -800 motor torque and no brake torque.
            Assert.Equal(-800f, vc.Wheel_FL.motorTorque);
            Assert.Equal(0f, vc.Wheel_FL.brakeTorque);

            // Already reversing faster than the reverse speed: no more reverse torque.
            rb.velocity = -vc.transform.forward * 10f;
            EngineDriver.RunFrames(2);
            // At 10 m/s backwards the buggy is past the reverse speed.
            Assert.Equal(0f, vc.Wheel_BL.motorTorque);

            // Mid-air no wheel has torque and steering turns the body.
            VehicleWorld.Release("Brake");
            VehicleWorld.Hold("Accelerate");
            rb.velocity = Vector3.zero;
            // Ten metres up lifts every wheel off the ground.
            vc.transform.position += Vector3.up * 10f;
            EngineDriver.RunFrames(10);
            Assert.True(vc.isMidAir);
            Assert.Equal(0f, vc.Wheel_FL.motorTorque);
            // A positive yaw rate is a turn to the right in Unity.
            Assert.True(rb.angularVelocity.y > 0.1f);
            VehicleWorld.AssertNoExceptions();
        }
    
        [Fact]
        public void BoostDrainsPressureAndBoostTimePushesForwardAndRefills()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false, (one, two) =>
            {
                one.MutateRearSlotEquipped((sbyte)RearSlotItemManager.Slots.EngineBoost);
                one.MutateRearUpgradesBought((int)RearSlotItemManager.Slots.EngineBoost, UpgradeStars.ThreeStars);
            });
            PlayerInformation info = PlayerInformation.playerOne;
            VehicleControler vc = info.GetComponent<VehicleControler>();
            Rigidbody rb = vc.GetComponent<Rigidbody>();
            rb.useGravity = false;
            // The level 3 boost lasts half as long again.
            Assert.Equal(4.5f, vc.MaxBoostTime, 3);
            Assert.Equal(120f, info.Pressure);

            VehicleWorld.Hold("Rear Slot");
            EngineDriver.RunSeconds(1f);
            Assert.True(vc.IsBoosting);
            // 30 to start, then 40 a second against a gain of 33.5 a second.
            Assert.InRange(info.Pressure, 80f, 86f);
            // Starting takes a quarter of the boost time, leaving 4.5 × 0.75 = 3.375. One second
            // of use then leaves about 2.375.
            Assert.InRange(vc.BoostTime, 4.5f * 0.75f - 1.05f, 4.5f * 0.75f - 0.95f);
            Assert.True(Vector3.Dot(rb.velocity, vc.transform.forward) > 5f);

            // Released: the boost ends and its time refills.
            VehicleWorld.Release("Rear Slot");
            EngineDriver.RunFrames(2);
            Assert.False(vc.IsBoosting);
            float time = vc.BoostTime;
            EngineDriver.RunSeconds(1f);
            Assert.True(vc.BoostTime > time);

            // Without pressure the boost stops at once.
            EngineDriver.RunSeconds(10f);
            VehicleWorld.Hold("Rear Slot");
            EngineDriver.RunFrames(2);
            Assert.True(vc.IsBoosting);
            // Pressure is emptied while boosting, and the boost ends within two frames.
            info.Pressure = 0f;
            EngineDriver.RunFrames(2);
            Assert.False(vc.IsBoosting);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void PressureRefillsToCapacityAndIsSpentKillsRaiseTheComboAndDamageResetsIt()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false, (one, two) =>
            {
                one.MutatePrimaryWeaponEquipped((sbyte)WeaponId.Mechgun);
                one.MutatePrimaryWeaponsBought((int)WeaponId.Mechgun, UpgradeStars.OneStar);
                one.MutateTopSlotEquipped((sbyte)TopSlotItemManager.Slots.PressureTanks);
                one.MutateTopUpgradesBought((int)TopSlotItemManager.Slots.PressureTanks, UpgradeStars.TwoStars);
            });
            PlayerInformation info = PlayerInformation.playerOne;
            info.GetComponent<Rigidbody>().useGravity = false;
            // Buggy level 1 holds 120, the level 2 tank 40 more.
            Assert.Equal(160f, info.MaxPressure);
            info.Pressure = 10f;
            EngineDriver.RunSeconds(1f);
            // 10 plus one second of regain at 33.5 a second.
            Assert.InRange(info.Pressure, 10f + 33.5f - 1f, 10f + 33.5f + 1f);
            EngineDriver.RunSeconds(5f);
            // Five more seconds would give far more than 160, so the refill stops at capacity.
            Assert.Equal(160f, info.Pressure);

            // The gun spends 4 a shot, ten shots a second.
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(1f);
            VehicleWorld.Release("Shoot");
            // Ten shots of 4 spend 40 and an eleventh makes 44, while a second of regain adds
            // 33.5. The 5 below covers timing.
            Assert.InRange(info.Pressure, 160f - 44f + 33.5f - 5f, 160f - 40f + 33.5f);
            Assert.True(LevelInfo.Instance.PressureUsedP1 > 0f);

            // Two kills by player one: score times the combo, the combo rises; a hit on the player resets it.
            for (int i = 0; i < 2; i++)
            {
                GameObject enemy = new GameObject("Enemy" + i);
                enemy.AddComponent<Damageable>().InitialHealth = 30f;
                enemy.GetComponent<Damageable>().Health = 30f;
                // 40 damage exceeds the enemies' 30 health, so each hit kills.
                enemy.GetComponent<Damageable>().Damage(40f, Damageable.DamageType.playerOne);
            }
            // The combo starts at 1 and each kill raises it, so two kills leave 3. Each kill
            // scores 30 times the combo it was made at: 30 + 60 = 90.
            Assert.Equal(3, PlayerInformation.ComboMeter);
            Assert.Equal(30 * 1 + 30 * 2, PlayerInformation.LevelScore);
            Assert.Equal(2, LevelInfo.Instance.KillCountP1);
            info.GetComponent<Damageable>().Damage(5f, Damageable.DamageType.enemy);
            // A 5 point hit resets the combo to 1 and leaves 95 health.
            Assert.Equal(1, PlayerInformation.ComboMeter);
            Assert.Equal(95f, info.Health);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TransfersHandHealthAndPressureToTheOtherPlayer()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(true);
            PlayerInformation p1 = PlayerInformation.playerOne;
            PlayerInformation p2 = PlayerInformation.playerTwo;
            p1.GetComponent<Rigidbody>().useGravity = false;
            p2.GetComponent<Rigidbody>().useGravity = false;
            p2.Health = 85f;

            // Two presses: the second sends only what the first left room for.
            Rewired.ReInputDriver.PressAction("Pressure Transfer");
            EngineDriver.RunFrames(2);
            Rewired.ReInputDriver.PressAction("Pressure Transfer");
            EngineDriver.RunFrames(2);
            // Player two lacks 15. Both presses together take just those 15 from player one, 100
            // down to 85, and deliver them over the next second.
            Assert.Equal(85f, p1.Health);
            Assert.Equal(85f, p2.Health);
            Assert.Equal(2, Object.FindObjectsOfType<HealthTransfer>().Length);
            EngineDriver.RunSeconds(1.2f);
            Assert.Equal(100f, p2.Health);
            // Once delivered, the queue is empty and the transfer objects are gone.
            Assert.Equal(0f, p1.healthTransferQueue);
            Assert.Empty(Object.FindObjectsOfType<HealthTransfer>());

            p2.Pressure = 50f;
            p1.TransferPressure();
            // A transfer takes 10 from player one's 120.
            Assert.InRange(p1.Pressure, 109f, 111f);
            EngineDriver.RunSeconds(1.2f);
            // Player two gets the 10 plus 1.2 s of regain: 50 + 10 + 40.2 = 100.2.
            Assert.InRange(p2.Pressure, 50f + 10f + 33.5f * 1.2f - 1f, 50f + 10f + 33.5f * 1.2f + 1f);
            VehicleWorld.AssertNoExceptions();
        }
    
        [Fact]
        public void RammingAnEnemyAtSpeedDamagesItAndPushesItAway()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false, (one, two) =>
            {
                one.MutateFrontSlotEquipped((sbyte)FrontSlotItemManager.Slots.Ram);
                one.MutateFrontUpgradesBought((int)FrontSlotItemManager.Slots.Ram, UpgradeStars.OneStar);
            });
            PlayerInformation info = PlayerInformation.playerOne;
            Rigidbody rb = info.GetComponent<Rigidbody>();
            rb.useGravity = false;

            GameObject enemy = new GameObject("Enemy");
            // The enemy stays inactive while its components are added and set, so their Awake and
            // OnEnable run with the final values.
            enemy.SetActive(false);
            enemy.tag = "enemy";
            enemy.layer = LayerMask.NameToLayer("Vehicle");
            enemy.transform.position = info.transform.position + new Vector3(0f, 0.6f, 6f);
            Rigidbody enemyRb = enemy.AddComponent<Rigidbody>();
            enemyRb.useGravity = false;
            enemyRb.mass = 500f;
            enemy.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 3f);
            enemy.AddComponent<Damageable>().InitialHealth = 100f;
            DamageOnImpact impact = enemy.AddComponent<DamageOnImpact>();
            // The enemy's own threshold of 50 lies above the 20 m/s impact, so any damage must
            // come through the ram.
            impact.ImpactVelocityThreshold = 50f;
            impact.DamageFactor = 1f;
            enemy.SetActive(true);

            // 20 m/s into the enemy: the ram's threshold (15) and factor (1.5) count, not the enemy's own.
            rb.velocity = info.transform.forward * 20f;
            EngineDriver.RunSeconds(0.3f);
            Damageable dmg = enemy.GetComponent<Damageable>();
            // 20 m/s times the ram's factor of 1.5 is 30, leaving 70.
            Assert.InRange(dmg.Health, 100f - 20f * 1.5f - 1f, 100f - 20f * 1.5f + 1f);
            Assert.True(enemyRb.velocity.z > 5f);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void CrashingIntoAStaticDamageableHurtsIt()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(false);
            PlayerInformation info = PlayerInformation.playerOne;
            Rigidbody rb = info.GetComponent<Rigidbody>();
            rb.useGravity = false;
            Damageable crate = VehicleWorld.Enemy("Crate", info.transform.position + new Vector3(0f, 0.6f, 6f), new Vector3(2f, 1f, 3f), 100f);
            // Deactivated while DamageOnImpact is added and set, so the component starts with
            // these values.
            crate.gameObject.SetActive(false);
            DamageOnImpact impact = crate.gameObject.AddComponent<DamageOnImpact>();
            // A threshold of 5 lies well below the 20 m/s impact, so the crash counts.
            impact.ImpactVelocityThreshold = 5f;
            impact.DamageFactor = 1f;
            crate.gameObject.SetActive(true);
            rb.velocity = info.transform.forward * 20f;
            EngineDriver.RunSeconds(0.3f);

            Assert.True(crate.Health < 100f);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void WhenTheLastPlayerDiesTheGameEndsInTheFailMenu()
        {
            // The first level as the host builds it (HUD, pause menu, kill camera), played alone.
            LevelTests.StartLevel();
            PlayerInformation player = PlayerInformation.playerOne;
            GameMenuInput menu = GameMenuInput.instance;
            Assert.False(menu.DeathPanel.activeSelf);

            // 1000 exceeds any health here, so the only player dies at once.
            player.GetComponent<Damageable>().Damage(1000f, Damageable.DamageType.enemy);
            Assert.True(PlayerInformation.BothPlayersDead);
            // The fail state shows at once; the game ends once the death sequence is over.
            Assert.True(menu.DeathPanel.activeSelf);
            Assert.True(menu.Wasted_Text.activeSelf);
            Assert.False(PlayerInformation.GameEnd);
            // Five seconds covers the death sequence.
            EngineDriver.RunSeconds(5f);
            Assert.True(player.playerDeath.DeathAnimationFinished);
            Assert.True(PlayerInformation.GameEnd);
            Assert.False(GameMenu.Open);
            // The kill camera has its time, then the menu opens on the fail state.
            EngineDriver.RunSeconds(6f);
            Assert.True(GameMenu.Open);
            Assert.True(menu.DeathPanel.activeSelf);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void AtZeroHealthTheBuggyBlowsUpAndTheOtherPlayerPlaysOn()
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(true);
            PlayerInformation p1 = PlayerInformation.playerOne;
            PlayerInformation p2 = PlayerInformation.playerTwo;
            p1.GetComponent<Rigidbody>().useGravity = false;
            p2.GetComponent<Rigidbody>().useGravity = false;

            // 150 exceeds player two's 100, so one hit kills.
            p2.GetComponent<Damageable>().Damage(150f, Damageable.DamageType.enemy);
            Assert.True(p2.Dead);
            Assert.False(PlayerInformation.GameEnd);
            EngineDriver.RunSeconds(0.5f);
            // Slow motion, explosions on the body.
            Assert.True(Time.timeScale < 1f);
            Assert.NotNull(p2.transform.Find("DeathExplosion(Clone)"));
            EngineDriver.RunSeconds(5f);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(p2.playerDeath.DeathAnimationFinished);
            Assert.False(p2.GetComponent<VehicleControler>().enabled);
            // The wheels are gone from the wreck once the death sequence ends.
            Assert.Null(p2.transform.Find("Wheel_FL"));
            Assert.True(PlayerInformation.PlayerOneAlive);
            // With player one alive, the game goes on.
            Assert.False(PlayerInformation.GameEnd);
            VehicleWorld.AssertNoExceptions();
        }
    }
}
