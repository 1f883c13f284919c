using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeaponTests
    {
        static Damageable Target(Vector3 position, float health)
        {
            GameObject go = new GameObject("Target");
            go.SetActive(false);
            go.tag = "enemy";
            go.layer = LayerMask.NameToLayer("Vehicle");
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 3f);
            Damageable d = go.AddComponent<Damageable>();
            d.InitialHealth = health;
            go.SetActive(true);
            return d;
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
            turret.DontTransformTurret = true;
            turret.transform.localRotation = Quaternion.identity;
            Damageable target = Target(info.transform.position + new Vector3(0f, 1.3f, 20f), 500f);

            VehicleWorld.Hold("Shoot");
            EngineDriver.RunSeconds(1f);
            VehicleWorld.Release("Shoot");
            EngineDriver.RunSeconds(0.5f);
            // Ten shots a second at 12 damage each (level 3), every one a hit.
            Assert.InRange(target.Health, 500f - 11 * 12f, 500f - 9 * 12f);
            Assert.Equal(500f - target.Health, LevelInfo.Instance.DamageDealtP1);
            Assert.True(LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, true) > 0);
            Assert.Equal(LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, false), LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, true));

            // Without pressure the gun stops.
            info.Pressure = 0f;
            info.EngineConsumesPressure = false;
            float health = target.Health;
            VehicleWorld.Hold("Shoot");
            EngineDriver.RunFrames(3);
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

            Collectable pickup = Object.Instantiate(Weapons.Pickup(5f, 10f, 15f).GetComponent<Collectable>());
            pickup.transform.position = p2.transform.position + new Vector3(0f, 3f, 8f);
            pickup.Init(Vector3.zero, p2.transform);
            EngineDriver.RunSeconds(2f);

            Assert.False(pickup.gameObject.activeInHierarchy && pickup.enabled && pickup != null && Vector3.Distance(pickup.transform.position, p2.transform.position) > 2f);
            Assert.Equal(gold1 + 5f, p1.Gold);
            Assert.Equal(gold2 + 5f, p2.Gold);
            Assert.Equal(60f, p2.Health);
            Assert.Equal(50f, p1.Health);
            Assert.True(p1.Pressure > 20f + 15f);
            Assert.True(p2.Pressure > 20f + 15f);
            VehicleWorld.AssertNoExceptions();
        }
    }
}
