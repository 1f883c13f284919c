using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The add-ons of the front, rear, top and bottom slots, equipped as PlayerSpawn does and used through the players' input.
    public class AddOnTests
    {
        /// <summary>
        /// Indices into the HUD's AttachmentCooldown array. 1, the rear slot, is not used in these
        /// tests.
        /// </summary>
        const int Front = 0, Top = 2, Bottom = 3;

        static void Spawn(bool coop, System.Action<PlayerShopData, PlayerShopData> equip)
        {
            VehicleWorld.Fresh();
            VehicleWorld.Spawn(coop, equip);
            foreach (PlayerInformation p in new[] { PlayerInformation.playerOne, PlayerInformation.playerTwo })
            {
                if (p != null)
                {
                    // Gravity is off so the buggies stay where spawned, and every move the tests
                    // read comes from an add-on.
                    p.GetComponent<Rigidbody>().useGravity = false;
                }
            }
        }

        // An enemy body: a tagged box with a rigidbody and health, floating where it is put.
        static Damageable Enemy(Vector3 position, Vector3 size, float health)
        {
            return VehicleWorld.Enemy("Enemy", position, size, health, 100f);
        }

        static float HudCooldown(int player, int slot)
        {
            PlayerInfoGUI gui = player == 0 ? PlayerInfoGUI.playerOne : PlayerInfoGUI.playerTwo;
            // This reads the player's HUD, not the add-on, so each check covers the cooldown as
            // the HUD receives it.
            return gui.AttachmentCooldown[slot].Cooldown();
        }

        [Fact]
        public void TheShieldBlocksDamageAndBulletTimeSlowsTimeThenBothCoolDown()
        {
            Spawn(true, (one, two) =>
            {
                one.MutateTopSlotEquipped((sbyte)TopSlotItemManager.Slots.Shield);
                one.MutateTopUpgradesBought((int)TopSlotItemManager.Slots.Shield, UpgradeStars.OneStar);
                two.MutateTopSlotEquipped((sbyte)TopSlotItemManager.Slots.BulletTime);
                two.MutateTopUpgradesBought((int)TopSlotItemManager.Slots.BulletTime, UpgradeStars.OneStar);
            });
            PlayerInformation p1 = PlayerInformation.playerOne;
            PlayerInformation p2 = PlayerInformation.playerTwo;
            // Player one starts below full so the shield's healing can show. A 20 hit under the
            // shield gives 50 + 2 health and about 4 more pressure: a tenth back as health, a
            // fifth as pressure.
            p1.Health = 50f;

            // The shield (3 s at level 1) takes the hit and turns part of it into pressure and health.
            ReInputDriver.PressAction("Top Slot", 0);
            // Two frames let the press be read and the shield come up before the hit.
            EngineDriver.RunFrames(2);
            float pressure = p1.Pressure;
            p1.GetComponent<Damageable>().Damage(20f, Damageable.DamageType.enemy);
            Assert.Equal(52f, p1.Health);
            Assert.InRange(p1.Pressure - pressure, 3.9f, 4.1f);
            Assert.Equal(1f, HudCooldown(0, Top));
            // 3.2 s outlasts the shield's 3 s, so the next hit lands in full: 52 - 20 = 32.
            EngineDriver.RunSeconds(3.2f);
            Assert.InRange(HudCooldown(0, Top), 0.9f, 1f);
            p1.GetComponent<Damageable>().Damage(20f, Damageable.DamageType.enemy);
            Assert.Equal(32f, p1.Health);

            // Bullet time eases the game down to 0.7 for 3 s, then back while it cools down.
            ReInputDriver.PressAction("Top Slot", 1);
            EngineDriver.RunFrames(2);
            // Bullet time takes 15 off player two's 120 pressure, give or take 1.
            Assert.InRange(p2.Pressure, 120f - 15f - 1f, 120f - 15f + 1f);
            EngineDriver.RunFrames(30);
            // After 32 frames the ease down is done, leaving the time scale between 0.7 and 0.72.
            Assert.InRange(Time.timeScale, 0.7f, 0.72f);
            Assert.InRange(HudCooldown(1, Top), 0.1f, 0.3f);
            // Another 180 frames run out the 3 s and the ease back up.
            EngineDriver.RunFrames(180);
            Assert.Equal(1f, Time.timeScale);
            Assert.InRange(HudCooldown(1, Top), 0.5f, 1f);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TheMagnetPullsAndGliderWingsLiftAndDropBombs()
        {
            Spawn(true, (one, two) =>
            {
                one.MutateTopSlotEquipped((sbyte)TopSlotItemManager.Slots.Magnet);
                one.MutateTopUpgradesBought((int)TopSlotItemManager.Slots.Magnet, UpgradeStars.OneStar);
                two.MutateTopSlotEquipped((sbyte)TopSlotItemManager.Slots.GliderWings);
                two.MutateTopUpgradesBought((int)TopSlotItemManager.Slots.GliderWings, UpgradeStars.TwoStars);
            });
            PlayerInformation p1 = PlayerInformation.playerOne;
            PlayerInformation p2 = PlayerInformation.playerTwo;

            // The magnet pulls a magnetizable vehicle towards a point ahead of it for its 3 s.
            VehicleControler pulled = p2.GetComponent<VehicleControler>();
            // Only a magnetizable vehicle is pulled. Player two is flagged for this part and
            // unflagged after it.
            pulled.IsMagnetizeable = true;
            ReInputDriver.PressAction("Top Slot", 0);
            EngineDriver.RunSeconds(0.5f);
            Rigidbody rb2 = p2.GetComponent<Rigidbody>();
            // A pull towards a point ahead of player one shows as negative x and positive z on
            // player two.
            Assert.True(rb2.velocity.x < -1f && rb2.velocity.z > 0.5f);
            Assert.Equal(1f, HudCooldown(0, Top));
            EngineDriver.RunSeconds(3f);
            Vector3 v = rb2.velocity;
            EngineDriver.RunSeconds(0.5f);
            // Once the 3 s are over nothing pulls, and with gravity off the velocity barely
            // changes in half a second.
            Assert.True((rb2.velocity - v).magnitude < 0.5f);
            Assert.InRange(HudCooldown(0, Top), 0.5f, 1f);
            pulled.IsMagnetizeable = false;

            // Wings open in the air: the falling buggy is held up and drops a bomb as it flies.
            rb2.velocity = new Vector3(0f, 0f, 35f);
            // Gravity is back on and the buggy is 8 m up, so it falls unless the wings hold it. It
            // may sink at most 2 m in the second.
            rb2.useGravity = true;
            p2.transform.position = new Vector3(4f, 8f, 20f);
            EngineDriver.RunFrames(2);
            // The wings stay open only while the button is held. Letting go ends them and starts
            // the cooldown.
            VehicleWorld.Hold("Top Slot", 1);
            EngineDriver.RunSeconds(1f);
            Assert.True(p2.transform.position.y > 8f - 2f);
            Assert.NotEmpty(Object.FindObjectsOfType<Gliderbomb>());
            Assert.Equal(1f, HudCooldown(1, Top));
            VehicleWorld.Release("Top Slot", 1);
            EngineDriver.RunFrames(2);
            Assert.InRange(HudCooldown(1, Top), 0.9f, 1f);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TheDroneYardSendsDronesThatCircleTheBuggyAndShootTheNearestEnemy()
        {
            Spawn(false, (one, two) =>
            {
                one.MutateTopSlotEquipped((sbyte)TopSlotItemManager.Slots.Hangar);
                one.MutateTopUpgradesBought((int)TopSlotItemManager.Slots.Hangar, UpgradeStars.OneStar);
            });
            PlayerInformation p1 = PlayerInformation.playerOne;
            // The enemy is 20 m ahead with 500 health, so it survives the drones and any damage
            // shows.
            Damageable enemy = Enemy(p1.transform.position + new Vector3(0f, 1.6f, 20f), new Vector3(3f, 3f, 3f), 500f);

            ReInputDriver.PressAction("Top Slot", 0);
            EngineDriver.RunSeconds(1f);
            Drone[] drones = Object.FindObjectsOfType<Drone>();
            // A one-star drone yard sends two drones.
            Assert.Equal(2, drones.Length);
            Transform yard = p1.GetComponentInChildren<Droneyard>().transform;
            Vector3 before = drones[0].transform.position;
            EngineDriver.RunFrames(10);
            Assert.NotEqual(before, drones[0].transform.position);
            Vector3 offset = drones[0].transform.position - yard.position;
            // The circle is 4 m from the yard, measured flat in x and z, to two decimals.
            Assert.Equal(4f, new Vector2(offset.x, offset.z).magnitude, 2);

            EngineDriver.RunSeconds(2f);
            Assert.True(enemy.Health < 500f);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TheGrapplingHookConnectsPullsAndReleasesAndTheGrinderHurtsWhatItTouches()
        {
            Spawn(false, (one, two) =>
            {
                one.MutateFrontSlotEquipped((sbyte)FrontSlotItemManager.Slots.FrontMountedGrappleHook);
                one.MutateFrontUpgradesBought((int)FrontSlotItemManager.Slots.FrontMountedGrappleHook, UpgradeStars.OneStar);
                one.MutateBottomSlotEquipped((sbyte)BottomSlotItemManager.Slots.Blades);
                one.MutateBottomUpgradesBought((int)BottomSlotItemManager.Slots.Blades, UpgradeStars.OneStar);
            });
            PlayerInformation p1 = PlayerInformation.playerOne;
            VehicleControler vc = p1.GetComponent<VehicleControler>();
            Damageable enemy = Enemy(p1.transform.position + new Vector3(0f, 0.6f, 20f), new Vector3(3f, 2f, 3f), 100f);

            // The hook flies and catches the enemy; as the enemy drives off the rope pulls the buggy along.
            ReInputDriver.PressAction("Front Slot", 0);
            EngineDriver.RunSeconds(0.5f);
            Assert.True(vc.isBeingPulled);
            Assert.Same(enemy.transform, vc.pulledByTransform);
            // Driving the enemy off at 15 m/s stretches the rope, and the buggy must follow
            // forward.
            enemy.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 15f);
            EngineDriver.RunSeconds(0.5f);
            Assert.True(p1.GetComponent<Rigidbody>().velocity.z > 1f);
            // A second press lets go; the hook then cools down.
            ReInputDriver.PressAction("Front Slot", 0);
            EngineDriver.RunFrames(2);
            Assert.False(vc.isBeingPulled);
            Assert.InRange(HudCooldown(0, Front), 0.9f, 1f);

            // The grinder grinds what touches it and heals the buggy by half of that.
            p1.GetComponent<Rigidbody>().velocity = Vector3.zero;
            p1.Health = 50f;
            // Half a metre ahead of the bottom mount, so the enemy touches the blades.
            Damageable touching = Enemy(p1.transform.Find("BottomMount").position + new Vector3(0f, 0f, 0.5f), Vector3.one, 100f);
            EngineDriver.RunSeconds(1f);
            // About 10 damage in the second, and half of it comes back as health: 50 + 5 = 55.
            Assert.InRange(touching.Health, 100f - 12f, 100f - 8f);
            Assert.InRange(p1.Health, 54f, 56f);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void StickyBombsStickAndBlowUpAndUnderbodyExplosivesBlastEnemiesAway()
        {
            Spawn(false, (one, two) =>
            {
                one.MutateFrontSlotEquipped((sbyte)FrontSlotItemManager.Slots.StickyBomb);
                one.MutateFrontUpgradesBought((int)FrontSlotItemManager.Slots.StickyBomb, UpgradeStars.OneStar);
                one.MutateBottomSlotEquipped((sbyte)BottomSlotItemManager.Slots.Mines);
                one.MutateBottomUpgradesBought((int)BottomSlotItemManager.Slots.Mines, UpgradeStars.OneStar);
            });
            PlayerInformation p1 = PlayerInformation.playerOne;
            // A wide, tall box 8 m ahead, so the bomb cannot miss it.
            Damageable wall = Enemy(p1.transform.position + new Vector3(0f, 3f, 8f), new Vector3(6f, 10f, 2f), 100f);

            // The bomb flies, sticks to the enemy it meets and blows up on its timer.
            ReInputDriver.PressAction("Front Slot", 0);
            EngineDriver.RunSeconds(0.5f);
            StickyBomb bomb = Object.FindObjectOfType<StickyBomb>();
            Assert.NotNull(bomb);
            Assert.Same(wall.transform, bomb.transform.parent);
            Assert.True(HudCooldown(0, Front) > 0.4f);
            // The bomb has stuck but not yet blown, so health is untouched.
            Assert.Equal(100f, wall.Health);
            EngineDriver.RunSeconds(2f);
            // By 2.5 s the timer has run: 20 damage, and the bomb is gone.
            Assert.Equal(80f, wall.Health);
            Assert.Null(Object.FindObjectOfType<StickyBomb>());
            // The enemy's later death no longer calls the blown-up bomb.
            wall.Die(Damageable.DamageType.playerOne);
            EngineDriver.RunFrames(2);
            VehicleWorld.AssertNoExceptions();

            // The underbody blast throws the buggy up and hurts and pushes the enemies around it.
            Object.Destroy(wall.gameObject);
            // 3 m to the side, close enough for the full 20 damage, as the 80 to 81 check
            // requires.
            Damageable near = Enemy(p1.transform.position + new Vector3(3f, 0.6f, 0f), Vector3.one, 100f);
            EngineDriver.RunFrames(2);
            float pressure = p1.Pressure;
            ReInputDriver.PressAction("Bottom Slot", 0);
            EngineDriver.RunFrames(2);
            Assert.True(p1.GetComponent<Rigidbody>().velocity.y > 5f);
            // Full damage (20) within half the radius, falling off beyond it.
            Assert.InRange(near.Health, 80f, 81f);
            Assert.True(near.GetComponent<Rigidbody>().velocity.x > 1f);
            // The blast costs about 20 pressure.
            Assert.InRange(pressure - p1.Pressure, 19f, 20f);
            // Equal to 1 within one decimal place.
            Assert.Equal(1f, HudCooldown(0, Bottom), 1);
            VehicleWorld.AssertNoExceptions();
        }
    }
}
