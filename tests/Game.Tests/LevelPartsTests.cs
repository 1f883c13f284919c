using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The parts the host's buggy and HUD carry in riverbed1: slipstream, ground particles, the
    // dying driver, the floating score of a kill, the device icons and the pause menu's focus.
    public class LevelPartsTests
    {
        /// <summary>
        /// The host's buggy; every test here drives player one.
        /// </summary>
        private static PlayerInformation Player { get { return PlayerInformation.playerOne; } }

        // A hornet standing on the track at the given distance ahead of the player's buggy, its driver off.
        private static GameObject HornetAhead(float distance)
        {
            Transform buggy = Player.transform;
            GameObject hornet = Object.Instantiate(Enemies.Vehicle(), buggy.position + buggy.forward * distance, buggy.rotation);
            // With its AI off the hornet does nothing of its own while the test runs.
            hornet.GetComponent<AIBase>().enabled = false;
            return hornet;
        }

        [Fact]
        public void SlipstreamBuildsBehindAnEnemyAndFadesWithoutOne()
        {
            LevelTests.StartLevel();
            VehicleControler vc = Player.GetComponent<VehicleControler>();
            ParticleSystem stream = Player.GetComponentInChildren<VehicleSlipstream>().StreamParticles;
            GameObject hornet = HornetAhead(12f);
            // The boosted values are compared to one decimal place: 800 extra torque and an
            // emission of 50 per second.
            EngineDriver.RunSeconds(1.5f);
            Assert.Equal(800f, vc.IncreasedTorque, 1);
            Assert.Equal(50f, stream.emission.rateOverTime.constantMax, 1);

            Object.Destroy(hornet);
            // Within 0.6 s of the enemy going, both values must be exactly zero, with no
            // tolerance.
            EngineDriver.RunSeconds(0.6f);
            Assert.Equal(0f, vc.IncreasedTorque);
            Assert.Equal(0f, stream.emission.rateOverTime.constantMax);
            // Any exception the engine caught during the run fails the test.
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheTrailParticlesFollowTheGroundsSurfaceAndStopInTheAir()
        {
            LevelTests.StartLevel();
            VehicleParticles particles = Player.GetComponentInChildren<VehicleParticles>();
            Assert.Same(Player.GetComponent<VehicleControler>(), particles.VehicleObject);
            EngineDriver.RunSeconds(0.5f);
            Assert.True(particles.DustTrails[0].emission.enabled);
            Assert.False(particles.MetalTrails[0].emission.enabled);

            // Retagging the ground as matMetal switches the surface the trails read: dust stops
            // and a metal trail starts.
            GameObject.Find("Sectormap/Ground").tag = "matMetal";
            EngineDriver.RunSeconds(0.5f);
            Assert.False(particles.DustTrails[0].emission.enabled);
            Assert.True(particles.MetalTrails[1].emission.enabled);

            // Ten units up the buggy is off the ground; two frames are enough for the metal trail
            // to stop.
            Player.transform.position += Vector3.up * 10f;
            EngineDriver.RunFrames(2);
            Assert.False(particles.MetalTrails[1].emission.enabled);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void AKillShowsItsFloatingScoreBeforeTheCamera()
        {
            LevelTests.StartLevel();
            GameObject hornet = HornetAhead(12f);
            // The damage is credited to player one, whose kill earns the score checked below.
            hornet.GetComponent<Damageable>().Damage(100f, Damageable.DamageType.playerOne);
            EngineDriver.RunFrames(3);
            ScoreNumbers numbers = Object.FindObjectOfType<ScoreNumbers>();
            Assert.Same(FollowTargetCamera.instance.transform, numbers.transform.parent);
            Assert.StartsWith("40 X ", numbers.textMeshPro.text);
            // Program.Screen() lists shown texts as name: "text", so the number must also be on
            // screen.
            Assert.Contains("ScoreNumbers(Clone): \"40 X ", Program.Screen());

            // Two seconds later the number is deactivated, not destroyed, so the reference stays
            // usable.
            EngineDriver.RunSeconds(2f);
            Assert.False(numbers.gameObject.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheDriverIsThrownOutDyingWhenTheBuggyExplodes()
        {
            LevelTests.StartLevel();
            Player.GetComponent<Damageable>().Damage(1000f, Damageable.DamageType.enemy);
            VehicleCharacter driver = null;
            // Polls up to 600 frames; the driver only appears once the buggy has exploded.
            for (int i = 0; i < 600 && driver == null; i++)
            {
                EngineDriver.RunFrame();
                driver = Object.FindObjectOfType<VehicleCharacter>();
            }
            Assert.NotNull(driver);
            Assert.True(driver.CharacterAnimator.GetBool("die"));
            float y = driver.transform.position.y;
            EngineDriver.RunSeconds(1f);
            // A second later the driver is more than ten units higher: thrown up out of the buggy.
            Assert.True(driver.transform.position.y > y + 10f);
            EngineDriver.RunSeconds(2.5f);
            Assert.False(driver.gameObject.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheHudsDeviceIconsFollowTheDeviceLastUsed()
        {
            LevelTests.StartLevel();
            Animator icons = Object.FindObjectOfType<InputIndicationPanel>().GetComponent<Animator>();
            Joystick pad = ReInputDriver.ConnectJoystick("XInput Gamepad");
            ReInputDriver.PressButton(pad, 6);
            EngineDriver.RunFrame();
            ReInputDriver.ReleaseButton(pad, 6);
            Assert.True(icons.GetBool("gamepad0"));
            Assert.False(icons.GetBool("keyboard0"));

            EngineDriver.PressKey(KeyCode.Return);
            EngineDriver.RunFrame();
            EngineDriver.ReleaseKey(KeyCode.Return);
            Assert.True(icons.GetBool("keyboard0"));
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void ThePauseMenuAnswersAgainAfterResumeWasChosenWithSubmit()
        {
            LevelTests.StartLevel();
            // Start opens the pause menu; Submit on its default choice resumes.
            ReInputDriver.PressAction("Start");
            EngineDriver.RunFrames(2);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(3);
            Assert.False(GameMenu.Open);

            ReInputDriver.PressAction("Start");
            EngineDriver.RunFrames(2);
            // After that resume, the reopened menu must take focus again.
            Assert.True(GameMenuInput.instance.gameMenu.isInFoucs());
            Assert.Empty(EngineDriver.Exceptions);
        }
    }
}
