/*
 * These tests cover the branches that the riding, setup, pop and flip patches choose between, one
 * case per row or test. Each test starts from NewPlayer defaults, changes one setting, and calls
 * the patched game method directly or enters a state through ModFixture.Enter. Several tests are
 * the other side of a check in RidingPatchTests, such as the turn torque, AutoBanklean and
 * AutoRespawn. The theories give worked numbers for each mode.
 */
using SkaterXL.Core;
using SkaterXL.Gameplay;
using UnityEngine;
using Xunit;
using XLMod.Data.Enums;

namespace XLMod.Tests
{
    /// <summary>The branches that the riding, pop and flip patches rest on.</summary>
    [Collection("Mod")]
    public class RidingRuleTests
    {
        /// <summary>
        /// A new player and default settings are made for each test, since xUnit builds a new
        /// instance for every test.
        /// </summary>
        readonly PlayerData player = ModFixture.NewPlayer();

        [Fact]
        public void TurnTorqueOutsideBodyTurnIsTheGamesOwn()
        {
            // Outside BodyTurn, a torque of 1 reaches only the skater body, unscaled. In BodyTurn
            // the same torque gives 6 on both bodies.
            player.turn.Mode = TurningMode.InAir;
            player.AddSkaterTurnTorque(1f);
            Assert.Equal(1f, player.skater.skaterRigidbody.angularVelocity.y, 4);
            Assert.Equal(0f, player.skater.comRigidbody.angularVelocity.y);
        }

        /// <summary>
        /// The rows show how each mode sets the pop force. BothSticks with strength -0.5 gives
        /// 2.625. OneStick with strength 0.5 and no setup time gives 2, and with 0.2 of setup it
        /// gives 3.5. Off gives the base 3.25. A left-hand grab scales the force by 0.65 at y 0.8,
        /// by 0.1 at y -0.8 and by 0.2 at y 0.3.
        /// </summary>
        [Theory]
        [InlineData(BabyPopMode.BothSticks, -0.5f, 0f, 0f, 2.625f)]
        [InlineData(BabyPopMode.OneStick, 0.5f, 0f, 0f, 2f)]
        [InlineData(BabyPopMode.OneStick, 0.5f, 0.2f, 0f, 3.5f)]
        [InlineData(BabyPopMode.Off, -0.5f, 0f, 0f, 3.25f)]
        [InlineData(BabyPopMode.Off, 0f, 0f, 0.8f, 3.25f * 0.65f)]
        [InlineData(BabyPopMode.Off, 0f, 0f, -0.8f, 3.25f * 0.1f)]
        [InlineData(BabyPopMode.Off, 0f, 0f, 0.3f, 3.25f * 0.2f)]
        public void SetupPopForceFollowsBabyPopAndGrabs(BabyPopMode mode, float popStrength, float setupTime, float grabPointY, float force)
        {
            Main.Settings.SetupSettings.BabyPopModeEnum = mode;
            GameplayState_Setup setup = ModFixture.Enter(new GameplayState_Setup());
            // player.deltaTime is set before the single Update, so it stands for how long the
            // setup was held.
            player.deltaTime = setupTime;
            setup.Update();
            player.animation.PopStrength = popStrength;
            // A grab is set only for rows with a grab height, and always with the left hand.
            if (grabPointY != 0f)
            {
                player.grab.Hand = GrabHand.Left;
                player.animation.GrabPointY = grabPointY;
            }
            setup.BeginPop();
            Assert.Equal(force, player.air.PopForce, 4);
        }

        [Fact]
        public void IndividualPopTakesTheStancesPopData()
        {
            // A Nollie pop takes its force from NolliePopData, 1, instead of the shared 3.25.
            Main.Settings.SetupSettings.IndividualPop = true;
            Main.Settings.SetupSettings.NolliePopData.PopForce = 1f;
            player.air.PopType = PopType.Nollie;
            ModFixture.Enter(new GameplayState_Setup()).BeginPop();
            Assert.Equal(1f, player.air.PopForce);
        }

        [Fact]
        public void LockTurningStopsTheWindUpTurn()
        {
            // With the lock on, the wind-up turn multiplier is 0 instead of SetupWindupTurnSpeed.
            Main.Settings.SetupSettings.LockTurningWhileWindUp = true;
            player.controllerInput.FlipStick.SetupDir = -0.5f;
            player.turn.Mode = TurningMode.RegularVert;
            ModFixture.Enter(new GameplayState_Setup()).OnFlipStickUpdate();
            Assert.Equal(0f, player.turn.Multiplier);
        }

        [Fact]
        public void AWindUpHeldPastItsTimerWindsTheAnimationUpIntoANovert()
        {
            GameplayState_Setup setup = ModFixture.Enter(new GameplayState_Setup());
            player.controllerInput.FlipStick.SetupDir = -0.5f;
            player.StickWindUp = 0.5f;
            player.deltaTime = 0.04f;
            // Four flip-stick updates at 0.04 each, 0.16 in all, still leave WindUp at 0. The
            // fifth and sixth updates start it.
            for (int i = 0; i < 4; i++) setup.OnFlipStickUpdate();
            Assert.Equal(0f, player.animation.WindUp);
            setup.OnFlipStickUpdate();
            setup.OnFlipStickUpdate();
            // Wound up at 0.5 / 0.04 a second, past 10: the foley sound plays.
            Assert.True(player.sound.foleyCooldown.Active);
            Assert.True(player.animation.WindUp > 0.1f);
            // After a wind-up, BeginPop turns the pop into a Novert.
            setup.BeginPop();
            Assert.Equal(TurningMode.Novert, player.turn.Mode);
        }

        [Theory]
        [InlineData(DecoupledMode.Off, 0f, 1.9099f)]
        [InlineData(DecoupledMode.Simple, 0f, 1.9099f)]
        [InlineData(DecoupledMode.Simple, 3f, 0f)]
        [InlineData(DecoupledMode.Total, 0f, 0f)]
        public void DecoupledModesCarryTheSkatersSpin(DecoupledMode mode, float scoopSpeed, float roll)
        {
            // A spin of 2 rad/s over a 1/60 frame is 1/30 rad, or 1.9099 degrees. Off carries this
            // into the catch rotation, and so does Simple while not scooping. Simple with a scoop
            // of 3 carries none, and Total never carries any.
            Main.Settings.FlipSettings.DecoupledModeEnum = mode;
            Main.Settings.FlipSettings.ScoopSpeed = 0f;
            player.air.ScoopSpeed = scoopSpeed;
            player.skater.skaterRigidbody.angularVelocity = new Vector3(0, 2f, 0);
            player.AdvanceBufferedRotation();
            player.BoardCatchForwardRotation.ToAngleAxis(out float angle, out _);
            Assert.Equal(roll, angle, 3);
        }

        [Theory]
        [InlineData(false, Stance.Regular, 2f)]
        [InlineData(false, Stance.Goofy, -2f)]
        [InlineData(true, Stance.Regular, 200f / 60f)]
        public void ScoopSpeedScalesTheScoop(bool alternative, Stance stance, float yaw)
        {
            // A scoop speed of 6 turns the buffered rotation 2 degrees for Regular and -2 for
            // Goofy, or 200/60 degrees with the alternative multiplier. The stance also decides
            // whether the front side or back side scoop flag is set.
            Main.Settings.FlipSettings.AlternativeFlipScoopSpeedMult = alternative;
            player.stance = stance;
            player.air.ScoopSpeed = 6f;
            player.AdvanceBufferedRotation();
            Assert.Equal(yaw, Vector3.SignedAngle(Vector3.forward, player.air.BufferedRotation * Vector3.forward, Vector3.up), 3);
            Assert.Equal(stance == Stance.Goofy, Main.XXLController.BSShuv);
            Assert.Equal(stance == Stance.Regular, Main.XXLController.FSShuv);
        }

        [Fact]
        public void AlternativeFlipSpeedFoldsInTheFrameTime()
        {
            // With the alternative speed, a buffered flip of 30 becomes 50 degrees of roll, where
            // FlipSpeed 2 gives 60.
            Main.Settings.FlipSettings.AlternativeFlipScoopSpeedMult = true;
            player.air.BufferedFlip = 30f;
            player.RotateBoard(false, false);
            Assert.Equal(50f, Vector3.Angle(player.board.boardRigidbody.up, Vector3.up), 2);
        }

        /// <summary>
        /// Holding LSB with the stick at -0.5 gives -40, and RSB at 0.5 gives 40. A backwards board
        /// flips the sign, so RSB at -0.5 also gives 40. A stick at 0.05, or no button at all,
        /// leaves the flip speed at 7.
        /// </summary>
        [Theory]
        [InlineData("LSB", -0.5f, false, -40f)]
        [InlineData("RSB", 0.5f, false, 40f)]
        [InlineData("RSB", -0.5f, true, 40f)]
        [InlineData("LSB", 0.05f, false, 7f)]
        [InlineData("", 0.5f, false, 7f)]
        public void PressureFlipsFollowTheHeldStick(string button, float stickX, bool backwards, float flipSpeed)
        {
            Main.Settings.FlipSettings.PressureFlip = true;
            player.air.FlipSpeed = 7f;
            player.board.IsBackwards = backwards;
            player.controllerInput.LSB.Pressed = button == "LSB";
            player.controllerInput.RSB.Pressed = button == "RSB";
            player.controllerInput.LeftStick.value = player.controllerInput.RightStick.value = new Vector2(stickX, 0);
            ModFixture.Enter(new GameplayState_BeginPop());
            Assert.Equal(flipSpeed, player.air.FlipSpeed);
        }

        [Theory]
        [InlineData(VerticalScoopMode.Off, true, false, 2f)]
        [InlineData(VerticalScoopMode.LB, true, false, 2f)]
        [InlineData(VerticalScoopMode.LB, true, true, 3f)]
        [InlineData(VerticalScoopMode.Auto, false, false, 2f)]
        public void VerticalScoopNeedsAScoopAndItsButton(VerticalScoopMode mode, bool scooping, bool lb, float forwardSpeed)
        {
            // Off does not change the forward speed. LB mode needs LB held, and Auto needs a
            // scoop. The scoop flag is set after BeginPop is entered and before Pop.
            Main.Settings.FlipSettings.VerticalScoopModeEnum = mode;
            Main.Settings.FlipSettings.Verticality = 0.5f;
            ModFixture.Enter(new GameplayState_BeginPop());
            Main.XXLController.BSShuv = scooping;
            player.controllerInput.LB.Pressed = lb;
            player.air.ForwardSpeed = 2f;
            ModFixture.Enter(new GameplayState_Pop());
            Assert.Equal(forwardSpeed, player.air.ForwardSpeed);
        }

        [Fact]
        public void LateFlipsReleaseAfterAFlipAndOtherwiseLeaveThePopCheck()
        {
            // With LateFlips off, a detected flip with its window done does not end the pop check.
            GameplayState_Pop pop = ModFixture.Enter(new GameplayState_Pop());
            player.air.FlipDetected = true;
            player.air.ScoopFlipInputWindowDone = true;
            Assert.False(pop.CheckForStateTransitionFixed());
            Assert.Equal(PlayerStateEnum.Pop, player.currentState);

            // With LateFlips on, Update takes both feet off the board and the check moves the
            // player to Released.
            Main.Settings.FlipSettings.LateFlips = true;
            pop.Update();
            Assert.False(player.skater.AnyFootOnBoard);
            Assert.True(pop.CheckForStateTransitionFixed());
            Assert.Equal(PlayerStateEnum.Released, player.currentState);
        }

        [Fact]
        public void AutoBankleanAndAutoRespawnOnLeaveTheGamesValues()
        {
            // The defaults keep the game's own values: PredictLanding returns the landing
            // correction, and entering Bailed sets the respawn delay to 2.5.
            player.LandingCorrection = new Vector3(1, 0, 0);
            Assert.Equal(player.LandingCorrection, player.PredictLanding(Vector3.up));
            player.settings.autoRespawnDelay = 9f;
            ModFixture.Enter(new GameplayState_Bailed());
            Assert.Equal(2.5f, player.settings.autoRespawnDelay);
        }

        [Fact]
        public void AutoBankleanOffRecastsFromTheSkatersVelocityPlusThePop()
        {
            Main.Settings.GeneralSettings.AutoBanklean = false;
            Physics.gravity = new Vector3(0, -10f, 0);
            // The horizontal 4 does not change the time. Rising at 4 and landing at the same
            // height under gravity 10 takes 2 × 4 / 10 = 0.8.
            player.skater.skaterRigidbody.velocity = new Vector3(4f, 1f, 0f);
            player.PredictLanding(new Vector3(0, 3f, 0));
            // From the ground, rising at 1 + 3 under gravity 10.
            Assert.Equal(0.8f, player.air.TrajectoryDuration, 4);
        }
    }
}
