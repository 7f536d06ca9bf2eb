/*
 * These tests drive the game's riding, setup, pop and flip code with the mod loaded, as the game
 * itself would call it. Each test changes fields of Main.Settings, then either enters a state
 * through ModFixture.Enter or calls a player or state method directly. It then checks the game
 * values that the patched code wrote. The tests share the "Mod" collection fixture, so the mod is
 * loaded only once, and the tests run one after another.
 */
using SkaterXL.Core;
using SkaterXL.Gameplay;
using UnityEngine;
using Xunit;
using XLMod.Data.Enums;
using XLMod.Patches;

namespace XLMod.Tests
{
    /// <summary>General, Setup, Flip, Transition and riding patches, called as the game calls them.</summary>
    [Collection("Mod")]
    public class RidingPatchTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so every test starts with new
        /// default Settings, a 1/60 frame time and a new gameplay controller.
        /// </summary>
        readonly PlayerData player = ModFixture.NewPlayer();

        [Fact]
        public void GeneralSettingsReachTheGame()
        {
            Main.Settings.GeneralSettings.Gravity = -15f;
            // Gravity is checked only after one engine frame has run.
            ModFixture.Frame();
            Assert.Equal(new Vector3(0, -15f, 0), Physics.gravity);

            // BodyTurn: bodySpinSpeed 20 doubles, 60 fps doubles, InAirTurnSpeed 1.5: 1 → 6, on both bodies.
            player.turn.Mode = TurningMode.BodyTurn;
            player.settings.turn.bodySpinSpeed = 20f;
            Main.Settings.GeneralSettings.InAirTurnSpeed = 1.5f;
            player.AddSkaterTurnTorque(1f);
            Assert.Equal(6f, player.skater.skaterRigidbody.angularVelocity.y, 4);
            Assert.Equal(6f, player.skater.comRigidbody.angularVelocity.y, 4);

            // The cap is applied when BeginPop is entered, and it is read back through the
            // gameplay skater controller.
            Main.Settings.GeneralSettings.MaxAngularVelocity = 9f;
            ModFixture.Enter(new GameplayState_BeginPop());
            Assert.Equal(9f, PlayerController.Main.gameplay.skaterController.skaterRigidbody.maxAngularVelocity);

            // TopSpeed reads 8 here, not the 12 from the fixture's Settings.xml, because NewPlayer
            // replaced Main.Settings with a new Settings.
            Main.Settings.GeneralSettings.PushForce = 10f;
            player.Update();
            Assert.Equal(10f, player.settings.push.pushForce);
            Assert.Equal(8f, player.settings.push.topSpeed);

            // With AutoBanklean off, PredictLanding returns zero instead of the (1, 0, 0)
            // correction. Gravity is still -15 from the start of this test, which gives the root
            // of 2 + 3t − 7.5t² = 0.
            Main.Settings.GeneralSettings.AutoBanklean = false;
            player.LandingCorrection = new Vector3(1, 0, 0);
            player.skater.skaterRigidbody.position = new Vector3(0, 2f, 0);
            Assert.Equal(Vector3.zero, player.PredictLanding(new Vector3(0, 3, 0)));
            // Up at 3 from y = 2 under gravity 15: (3 + sqrt(9 + 60)) / 15.
            Assert.Equal((3f + System.MathF.Sqrt(69f)) / 15f, player.air.TrajectoryDuration, 4);

            // With AutoRespawn off, a forced bail from Riding leaves the respawn delay at 999.
            Main.Settings.GeneralSettings.AutoRespawn = false;
            ModFixture.Enter(new GameplayState_Riding()).ForceBail();
            Assert.Equal(999f, player.settings.autoRespawnDelay);
        }

        [Fact]
        public void SetupPopsWithTheSetupSettings()
        {
            // One Update adds a single 1/60 frame to the baby pop timer.
            GameplayState_Setup setup = ModFixture.Enter(new GameplayState_Setup());
            setup.Update();
            Assert.Equal(1f / 60f, GameplayState_SetupPatch.BabyPop.BabyPopTimer, 5);
            // BeginPop moves the player to BeginPop and sets the timer back to zero.
            player.animation.PopStrength = 0.5f;
            setup.BeginPop();
            // Half way from PopForce 3.25 to HighPopForce 3.75.
            Assert.Equal(3.5f, player.air.PopForce, 4);
            Assert.Equal(PlayerStateEnum.BeginPop, player.currentState);
            Assert.Equal(0f, GameplayState_SetupPatch.BabyPop.BabyPopTimer);

            // With AdvancedPop on, LT full and the flip stick forward, OnPop adds side and forward
            // velocity as well as the upward pop.
            Main.Settings.SetupSettings.AdvancedPop = true;
            player.air.PopForce = 3f;
            player.controllerInput.LT.value = 1f;
            player.controllerInput.FlipStick.ForwardDir = 1f;
            player.OnPop();
            // Up by the pop force, left by SidePopForce 1, forward by ForwardPopForce 1.5.
            Assert.Equal(new Vector3(-1f, 3f, 1.5f).ToString(), player.skater.skaterRigidbody.velocity.ToString());

            // A negative SetupDir counts as a wind-up. The turn multiplier takes
            // SetupWindupTurnSpeed and the turn mode becomes None.
            setup = ModFixture.Enter(new GameplayState_Setup());
            player.controllerInput.FlipStick.SetupDir = -0.5f;
            player.turn.Mode = TurningMode.RegularVert;
            Main.Settings.SetupSettings.SetupWindupTurnSpeed = 2.5f;
            setup.OnFlipStickUpdate();
            Assert.Equal(2.5f, player.turn.Multiplier);
            Assert.Equal(TurningMode.None, player.turn.Mode);

            // With PopDelay off, entering Impact ends a setup cooldown that was just restarted at
            // 5.
            Main.Settings.SetupSettings.PopDelay = false;
            player.air.setupCooldown.Restart(5f);
            ModFixture.Enter(new GameplayState_Impact());
            Assert.True(player.air.setupCooldown.Ended);
        }

        [Fact]
        public void FlipSettingsShapeTheFlip()
        {
            // With LateFlips on, two Pop updates at 0.15 each bring the pop impact timer to 0.3.
            Main.Settings.FlipSettings.LateFlips = true;
            GameplayState_Pop pop = ModFixture.Enter(new GameplayState_Pop());
            Time.deltaTime = 0.15f;
            pop.Update();
            pop.Update();
            Assert.Equal(0.3f, GameplayState_PopPatch.PopImpact.PopImpactTimer, 4);
            // Landing straight from the pop ends the check, though a release is also due.
            player.animation.Released = true;
            player.air.ScoopFlipInputWindowDone = true;
            Assert.True(pop.CheckForStateTransitionFixed());
            Assert.Equal(PlayerStateEnum.Impact, player.currentState);

            // Flip speed 2 doubles the buffered flip: 30 → 60 degrees of roll.
            Time.deltaTime = 1f / 60f;
            Main.Settings.FlipSettings.FlipSpeed = 2f;
            player.air.BufferedFlip = 30f;
            player.RotateBoard(false, true);
            Assert.Equal(60f, Vector3.Angle(player.board.boardRigidbody.up, Vector3.up), 2);

            // In Flip, once released, BoardOffset 0.1 lowers the board target by 0.1.
            Main.Settings.FlipSettings.BoardOffset = 0.1f;
            player.currentState = PlayerStateEnum.Flip;
            player.animation.Released = true;
            Assert.Equal(-0.1f, player.BoardTargetPosition.y, 5);

            // A toe velocity of 5 is capped at MaxInvertVel 0.5.
            Main.Settings.FlipSettings.MaxInvertVel = 0.5f;
            player.controllerInput.FlipStick.PopToeVel = new Vector2(0, 5f);
            player.FlipUpdate(true);
            Assert.Equal(0.5f, player.air.InvertVel);

            // With LSB held and the left stick at x 0.5, entering BeginPop sets a flip speed of
            // 40.
            Main.Settings.FlipSettings.PressureFlip = true;
            player.controllerInput.LSB.Pressed = true;
            player.controllerInput.LeftStick.value = new Vector2(0.5f, 0f);
            ModFixture.Enter(new GameplayState_BeginPop());
            Assert.Equal(40f, player.air.FlipSpeed);

            // With Auto vertical scoop, a scoop under way and Verticality 0.5, entering Pop raises
            // a forward speed of 2 to 3.
            Main.Settings.FlipSettings.VerticalScoopModeEnum = VerticalScoopMode.Auto;
            Main.Settings.FlipSettings.Verticality = 0.5f;
            Main.XXLController.FSShuv = true;
            player.air.ForwardSpeed = 2f;
            ModFixture.Enter(new GameplayState_Pop());
            Assert.Equal(3f, player.air.ForwardSpeed);
        }

        /// <summary>
        /// With the same bounds, a pop velocity of 6 kicks 0.66 and one of 30 kicks 0.33. Lowering
        /// PopKickRight to 0.5 gives 0.55 at velocity 30.
        /// </summary>
        [Theory]
        [InlineData(6f, -0.7f, 0.7f, 0.66f)]
        [InlineData(30f, -0.7f, 0.7f, 0.33f)]
        [InlineData(30f, -0.7f, 0.5f, 0.55f)]
        public void PopKickRunsFromPopKickLeftToPopKickRight(float popVel, float left, float right, float kick)
        {
            Main.Settings.FlipSettings.PopKickLeft = left;
            Main.Settings.FlipSettings.PopKickRight = right;
            // KickAdd is run with the player placed in Pop.
            player.currentState = PlayerStateEnum.Pop;
            player.air.PopVel = popVel;
            player.KickAdd();
            Assert.Equal(kick, player.air.KickAddSoFar, 4);
        }

        [Fact]
        public void PumpForcesReachTheGame()
        {
            // Both pump values are copied into the player's settings by one player Update.
            Main.Settings.TransitionSettings.PumpForce = 1.5f;
            Main.Settings.TransitionSettings.AutoPumpForce = 8f;
            player.Update();
            Assert.Equal(1.5f, player.settings.pump.pumpForce);
            Assert.Equal(8f, player.settings.pump.autoPumpForce);
        }

        [Fact]
        public void RidingAndReleaseResetTheScoopAndBailOnANonFlatCatch()
        {
            // Passing through Released into InAir clears the back side scoop and sets the max
            // angular velocity from 10 to 7.
            Main.XXLController.BSShuv = true;
            player.skater.skaterRigidbody.maxAngularVelocity = 10f;
            ModFixture.Enter(new GameplayState_Released());
            ModFixture.Enter(new GameplayState_InAir());
            Assert.False(Main.XXLController.IsScooping());
            Assert.Equal(7f, player.skater.skaterRigidbody.maxAngularVelocity);

            // Entering Riding clears a front side scoop. The first check stays in Riding with the
            // default catch angle, and a catch at 90 degrees bails.
            Main.XXLController.FSShuv = true;
            GameplayState_Riding riding = ModFixture.Enter(new GameplayState_Riding());
            Assert.False(Main.XXLController.IsScooping());
            riding.CheckForStateTransition();
            Assert.Equal(PlayerStateEnum.Riding, player.currentState);
            player.board.CatchZAngle = 90f;
            riding.CheckForStateTransition();
            Assert.Equal(PlayerStateEnum.Bail, player.currentState);
        }
    }
}
