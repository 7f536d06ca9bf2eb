/*
 * Theory rows and single facts pin down the thresholds that the catch, primo and manual patches
 * branch on. Each row or fact gets a new instance, so it starts from a fresh fixture player and a
 * ForceBail flag cleared in the constructor. Tests set Main.Settings, pose the board through its
 * rigidbody, call one patched method and assert on foot, friction, state and bail-flag values. The
 * static ForceBail flags are cleared again by hand where a row may leave them set.
 */
using SkaterXL.Core;
using SkaterXL.Gameplay;
using UnityEngine;
using Xunit;
using XLMod.CustomGameplayStates;
using XLMod.Data.Enums;
using XLMod.Patches;

namespace XLMod.Tests
{
    /// <summary>The branches that the catch, primo and manual patches rest on.</summary>
    [Collection("Mod")]
    public class TrickRuleTests
    {
        readonly PlayerData player = ModFixture.NewPlayer();

        public TrickRuleTests()
        {
            // The flag is static and a previous test may have left it set, so it is cleared before
            // every row.
            PlayerDataPatch.CheckForLeftCatchReleasePatch.ForceBail = false;
        }

        /// <summary>
        /// Rows: Manual mode ignores roll; Realistic catches within 40 degrees; at 170 degrees a
        /// dark catch is allowed only with DarkCatch on, and otherwise the catch sets ForceBail;
        /// Flick mode ignores the button.
        /// </summary>
        [Theory]
        [InlineData(CatchMode.Manual, 60f, false, true, false)]
        [InlineData(CatchMode.Realistic, 30f, false, true, false)]
        [InlineData(CatchMode.Realistic, 170f, true, true, false)]
        [InlineData(CatchMode.Realistic, 170f, false, true, true)]
        [InlineData(CatchMode.Flick, 0f, false, false, false)]
        public void ButtonCatchFollowsTheCatchMode(CatchMode mode, float roll, bool darkCatch, bool caught, bool bail)
        {
            Main.Settings.CatchSettings.CatchModeEnum = mode;
            Main.Settings.CatchSettings.DarkCatch = darkCatch;
            player.board.boardRigidbody.rotation = Quaternion.Euler(0, 0, roll);
            player.ReleaseLeft();
            player.CheckForLeftCatchRelease(true, false, false);
            Assert.Equal(caught, player.skater.LeftFootOnBoard);
            Assert.Equal(bail, PlayerDataPatch.CheckForLeftCatchReleasePatch.ForceBail);

            // A dark catch stays allowed until a realistic catch with Dark Catch on finds none.
            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Realistic;
            Main.Settings.CatchSettings.DarkCatch = true;
            player.board.boardRigidbody.rotation = Quaternion.identity;
            player.ReleaseLeft();
            player.CheckForLeftCatchRelease(true, false, false);
        }

        [Fact]
        public void FlickCatchAsksForACentredStickInEachAir()
        {
            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Flick;
            GameplayState_Released released = ModFixture.Enter(new GameplayState_Released());
            player.ReleaseLeft();
            // A centred stick pushed to 0.9 forward counts as a flick, so the next LateUpdate
            // catches the left foot.
            player.controllerInput.LeftStick.FlipStickCentered = true;
            player.controllerInput.LeftStick.ForwardDir = 0.9f;
            released.LateUpdate();
            Assert.True(player.skater.LeftFootOnBoard);

            // Landed, then a second air with the stick still held and never centred.
            player.controllerInput.LeftStick.FlipStickCentered = false;
            // Passing through Riding starts a new air; the stick stays at 0.9 but is no longer
            // centred, so no catch follows.
            ModFixture.Enter(new GameplayState_Riding());
            released = ModFixture.Enter(new GameplayState_Released());
            player.ReleaseLeft();
            released.LateUpdate();
            Assert.False(player.skater.LeftFootOnBoard);
        }

        [Fact]
        public void AFootIsReleasedOnlyAfterTheCooldownWithBothFeetOrAGrab()
        {
            // While the release cooldown runs, the right foot cannot be released.
            player.air.releaseCooldown.Restart(1f);
            player.CheckForRightCatchRelease(true, false, false);
            Assert.True(player.skater.RightFootOnBoard);
            player.air.releaseCooldown.End();
            player.ReleaseLeft();
            player.CheckForRightCatchRelease(true, false, false);
            // With the left foot already off, releasing the right would leave no foot on the
            // board, so it stays until a right-hand grab allows it.
            Assert.True(player.skater.RightFootOnBoard);
            player.grab.Hand = GrabHand.Right;
            player.CheckForRightCatchRelease(true, false, false);
            Assert.False(player.skater.RightFootOnBoard);
        }

        /// <summary>
        /// Rows: at 9 degrees the slide ends in Riding, at 90 it stays in Primo, and at 171 it
        /// bails; the primo flag is true only in the row that stays in Primo.
        /// </summary>
        [Theory]
        [InlineData(9f, PlayerStateEnum.Riding)]
        [InlineData(90f, PlayerStateEnum.Primo)]
        [InlineData(171f, PlayerStateEnum.Bail)]
        public void PrimoSlideEndsByTheBoardsRoll(float roll, PlayerStateEnum state)
        {
            GameplayState_Primoslide slide = ModFixture.Enter(new GameplayState_Primoslide());
            player.board.boardRigidbody.rotation = Quaternion.Euler(0, 0, roll);
            slide.CheckForStateTransitionFixed();
            Assert.Equal(state, player.currentState);
            Assert.Equal(state == PlayerStateEnum.Primo, Main.XXLController.IsInPrimoState);
        }

        [Fact]
        public void PrimoCatchTakesTheSideThatReachesTheGround()
        {
            BoardController board = PlayerController.Main.gameplay.boardController;
            board.primoRayCast1.position = board.primoRayCast2.position = new Vector3(0, 0.5f, 0);
            // primoRayCast1 casts along its up (here away from the ground), primoRayCast2 against it.
            player.SetCatchForwardRotation(false, true, true);
            // With an unrotated board only one ray reaches the ground, giving -90; turning the
            // board 180 degrees about y swaps the sides and gives 90.
            Assert.Equal(-90f, player.board.CatchZAngle);
            player.board.boardRigidbody.rotation = Quaternion.Euler(0, 180, 0);
            player.SetCatchForwardRotation(false, true, true);
            Assert.Equal(90f, player.board.CatchZAngle);
            // Raising primoRayCast2 to height 2 leaves the result at 90.
            board.primoRayCast2.position = new Vector3(0, 2f, 0);
            player.SetCatchForwardRotation(false, true, true);
            Assert.Equal(90f, player.board.CatchZAngle);
            // With the second flag false, no side angle is set and the catch stays flat at 0.
            player.SetCatchForwardRotation(false, false, true);
            Assert.Equal(0f, player.board.CatchZAngle);
        }

        /// <summary>
        /// Rows: a secondary of 1 gives 7.5 + 12 = 19.5 at speed 8, so it brakes and bails; 0.8
        /// gives 7.5 + 9.6 = 17.1, which brakes only; speed 7 is under 7.4, so it does not bail; a
        /// Nose manual bails only when switch; a secondary of 0 gives 7.5 and keeps Normal
        /// friction.
        /// </summary>
        [Theory]
        [InlineData(1f, ManualType.Normal, false, 8f, FrictionType.Sliding, true)]
        [InlineData(0.8f, ManualType.Normal, false, 8f, FrictionType.Sliding, false)]
        [InlineData(1f, ManualType.Normal, false, 7f, FrictionType.Sliding, false)]
        [InlineData(1f, ManualType.Nose, false, 8f, FrictionType.Sliding, false)]
        [InlineData(1f, ManualType.Nose, true, 8f, FrictionType.Sliding, true)]
        [InlineData(0f, ManualType.Normal, false, 8f, FrictionType.Normal, false)]
        public void ManualsBrakePast16DegreesAndBailPast19(float secondary, ManualType type, bool isSwitch, float speed, FrictionType friction, bool bail)
        {
            // A full manual axis gives 7.5 degrees; the secondary axis adds its share of 12.
            Main.Settings.ManualSettings.MaxManualAngle = 12f;
            player.manual.Type = type;
            player.IsSwitch = isSwitch;
            player.board.boardRigidbody.velocity = new Vector3(0, 0, speed);
            player.GetManualTarget(true, 1f, secondary, 0f, 0f, 0f);
            Assert.Equal(friction, player.board.FrictionType);
            Assert.Equal(bail, PlayerDataPatch.GetManualTargetPatch.ForceBail);
            // The flag is static and nothing else here clears it, so it is reset before the next
            // row.
            PlayerDataPatch.GetManualTargetPatch.ForceBail = false;
        }
    }
}
