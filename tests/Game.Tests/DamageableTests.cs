using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DamageableTests
    {
        [Fact]
        public void DamageLowersHealthUnlessInvincibleAndTheKillIsCreditedOnce()
        {
            // Score, combo and players are static, so they are reset to known values. A combo of 1
            // makes the kill worth exactly the starting health.
            EngineDriver.Reset();
            PlayerInformation.ComboMeter = 1;
            PlayerInformation.LevelScore = 0;
            PlayerInformation.TotalScore = 0;
            PlayerInformation.playerTwo = null;
            LevelInfo level = new GameObject("LevelInfo").AddComponent<LevelInfo>();
            PlayerInformation.playerOne = new GameObject("Player").AddComponent<PlayerInformation>();

            GameObject enemy = new GameObject("Enemy");
            // The enemy is kept inactive until InitialHealth is set, because Unity defers Awake on
            // an inactive object until it is activated.
            enemy.SetActive(false);
            Damageable dmg = enemy.AddComponent<Damageable>();
            dmg.InitialHealth = 50f;
            enemy.SetActive(true);

            int damageEvents = 0;
            float lastDamage = 0f;
            int deaths = 0;
            int diedEvents = 0;
            dmg.mOnDamage.AddListener(v => { damageEvents++; lastDamage = v; });
            dmg.mOnDeath.AddListener(() => deaths++);
            dmg.PublicOnDiedEvent += d => diedEvents++;

            // While invincible, a hit changes neither health nor the damage event.
            dmg.SetInvincible(true);
            dmg.Damage(10f, Damageable.DamageType.playerOne);
            Assert.Equal(50f, dmg.Health);
            Assert.Equal(0, damageEvents);

            dmg.SetInvincible(false);
            dmg.Damage(10f, Damageable.DamageType.playerOne);
            Assert.Equal(40f, dmg.Health);
            Assert.Equal(1, damageEvents);
            Assert.Equal(10f, lastDamage);
            Assert.Equal(10f, level.DamageDealtP1);

            // Health goes 40, then -5, then a further hit and an explicit Die. The death and died
            // events still fire once each.
            dmg.Damage(45f, Damageable.DamageType.playerOne);
            dmg.Damage(10f, Damageable.DamageType.playerOne);
            dmg.Die(Damageable.DamageType.playerOne, false, false);
            Assert.True(dmg.isDead());
            Assert.Equal(1, deaths);
            Assert.Equal(1, diedEvents);

            // Player one gets the kill, the enemy's starting health times the combo, and a combo step.
            Assert.Equal(1, level.KillCountP1);
            // 50 starting health × combo 1 = 50.
            Assert.Equal(50, PlayerInformation.LevelScore);
            Assert.Equal(2, PlayerInformation.ComboMeter);
        }
    }
}
