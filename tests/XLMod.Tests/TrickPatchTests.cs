/*
 * Each test here drives the mod's patched game methods and custom gameplay states the way the game
 * would call them, then checks the player, board and state-machine fields they change. Every test
 * first sets fields on the static Main.Settings, and each setting must be in place before the call
 * it affects. State changes go through ModFixture.Enter or ModFixture.Machine. A patch can set a
 * static ForceBail flag that a later state update turns into a bail and then clears, so several
 * tests call the trick method and then that state's LateUpdate or Update. These tests share static
 * settings, flags and the state machine, and they sit in the "Mod" collection, whose tests xUnit
 * does not run in parallel.
 */
using System.Linq;
using SkaterXL.Core;
using SkaterXL.Gameplay;
using UnityEngine;
using Xunit;
using XLMod.CustomGameplayStates;
using XLMod.Data.Enums;
using XLMod.Patches;

namespace XLMod.Tests
{
    /// <summary>Catch, primo, grind, manual, grab and wallride patches, called as the game calls them.</summary>
    [Collection("Mod")]
    public class TrickPatchTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so this initializer gives every test its
        /// own player from the fixture.
        /// </summary>
        readonly PlayerData player = ModFixture.NewPlayer();

        /// <summary>A ray point above the ground, pointing its up along direction.</summary>
        static void Aim(Transform ray, Vector3 direction)
        {
            // The origin sits at height 0.5, so a cast along the ray's up has ground to reach when
            // the up points downward.
            ray.position = new Vector3(0, 0.5f, 0);
            // FromToRotation maps Vector3.up onto direction, so Aim(ray, -Vector3.up) turns the
            // ray's up straight down.
            ray.rotation = Quaternion.FromToRotation(Vector3.up, direction);
        }

        [Fact]
        public void CatchModesCatchAndReleaseTheFeet()
        {
            // Both feet start off the board, so each catch below must put them back itself.
            player.skater.LeftFootOnBoard = player.skater.RightFootOnBoard = false;
            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Manual;
            // In Manual mode AutoCatchBoth leaves both feet off, while in Auto mode it catches
            // both.
            player.AutoCatchBoth();
            Assert.False(player.skater.AnyFootOnBoard);
            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Auto;
            player.AutoCatchBoth();
            Assert.True(player.skater.BothFeetOnBoard);

            // With the first flag true this call releases the left foot and marks the left stick
            // button as used.
            player.CheckForLeftCatchRelease(true, false, false);
            Assert.False(player.skater.LeftFootOnBoard);
            Assert.True(player.controllerInput.LSBUsed);

            // Realistic: a board on its side is not upright within 40 degrees: the catch flags a bail.
            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Realistic;
            // A roll of 60 degrees is outside the 40 degree upright window, so the Realistic catch
            // below still places the foot but also sets ForceBail.
            player.board.boardRigidbody.rotation = Quaternion.Euler(0, 0, 60);
            GameplayState_Released released = ModFixture.Enter(new GameplayState_Released());
            player.CheckForLeftCatchRelease(true, false, false);
            Assert.True(player.skater.LeftFootOnBoard);
            Assert.True(PlayerDataPatch.CheckForLeftCatchReleasePatch.ForceBail);
            // LateUpdate consumes the flag: the player switches to Bail and ForceBail is cleared,
            // so it cannot trigger a second bail.
            released.LateUpdate();
            Assert.Equal(PlayerStateEnum.Bail, player.currentState);
            Assert.False(PlayerDataPatch.CheckForLeftCatchReleasePatch.ForceBail);

            // Flick: the button does not catch; a centred stick flicked past the threshold does.
            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Flick;
            // The right foot is freed first so the catch check has a foot it could catch.
            player.ReleaseRight();
            player.CheckForRightCatchRelease(true, false, false);
            Assert.False(player.skater.RightFootOnBoard);
            released = ModFixture.Enter(new GameplayState_Released());
            // A toe axis of 0.7 is past the flick threshold, but the stick has not been marked
            // centred, so the next LateUpdate still leaves the foot off.
            player.controllerInput.RightStick.ToeAxis = 0.7f;
            released.LateUpdate();
            Assert.False(player.skater.RightFootOnBoard);
            player.controllerInput.RightStick.FlipStickCentered = true;
            released.LateUpdate();
            Assert.True(player.skater.RightFootOnBoard);
        }

        [Fact]
        public void DarkCatchPutsTheFeetOnTheUpsideDownBoard()
        {
            Main.Settings.CatchSettings.DarkCatch = true;
            // A roll of 160 degrees is close to upside down, so with DarkCatch on StopFlip snaps
            // the catch angle to 180 rather than 0.
            player.board.boardRigidbody.rotation = Quaternion.Euler(0, 0, 160);
            player.StopFlip(false, false);
            Assert.Equal(180f, player.board.CatchZAngle);
            player.SetLeftFootCatchPosition();
            Assert.Equal(CatchPosition.Dark, player.ik.LeftCatchPosition);

            // The comment's example: at 0.35 behind the centre the tail lifts the foot by about 0.033.
            player.deltaTime = 0.1f;
            player.ik.ikAnimLeftFootTarget.position = new Vector3(0, 0, -0.35f);
            player.LerpLeftIKOffset(false, false);
            Assert.Equal(-0.0333f, player.ik.LeftFootOffset.y, 4);
            Assert.Equal(0f, player.ik.LeftFootOffset.z, 4);

            // Tail catch at 0.25 in front: moved 0.07 outward, to 0.32 (t of the comment's example).
            player.ik.RightCatchPosition = CatchPosition.Tail;
            player.ik.ikAnimRightFootTarget.position = new Vector3(0, 0, 0.25f);
            player.LerpRightIKOffset(false, false);
            // The 0.07 asserted here is the 0.32 target minus the 0.25 starting position.
            Assert.Equal(0.07f, player.ik.RightFootOffset.z, 4);
            Assert.Equal(-0.0133f, player.ik.RightFootOffset.y, 4);
        }

        [Fact]
        public void PrimoSlideIsEnteredFromASideCatchAndLeftByRollingBack()
        {
            // Checks that the mod registered its primoslide state and that SetState maps
            // PlayerStateEnum.Primo onto it.
            Assert.Contains(typeof(GameplayState_Primoslide), ModFixture.Machine.States);
            player.currentState = PlayerStateEnum.Primo;
            ModFixture.Machine.SetState(player);
            Assert.IsType<GameplayState_Primoslide>(ModFixture.Machine.CurrentState);

            // A second NewPlayer replaces the shared player, so the rest of this test uses primo
            // and not the field.
            ModFixture.NewPlayer();
            PlayerData primo = ModFixture.Player;
            BoardController board = PlayerController.Main.gameplay.boardController;
            Main.Settings.CatchSettings.PrimoCatch = true;
            // With both rays aimed down, both sides reach the ground, and with PrimoCatch on
            // SetCatchForwardRotation picks the 90 degree side angle.
            Aim(board.primoRayCast1, -Vector3.up);
            Aim(board.primoRayCast2, -Vector3.up);
            primo.SetCatchForwardRotation(false, true, true);
            Assert.Equal(90f, primo.board.CatchZAngle);

            // Rolling the board to 90 degrees matches the side catch, so leaving the Released
            // state leads into the primoslide.
            primo.board.boardRigidbody.rotation = Quaternion.Euler(0, 0, 90);
            ModFixture.Enter(new GameplayState_Released()).TransitionToNextState();
            GameplayState_Primoslide slide = Assert.IsType<GameplayState_Primoslide>(ModFixture.Machine.CurrentState);
            Assert.True(Main.XXLController.IsInPrimoState);
            // On entry the primoslide switches to grind friction and softens the front truck
            // spring to 20.
            Assert.Equal(FrictionType.Grind, primo.board.FrictionType);
            Assert.Equal(20f, primo.board.frontTruckJoint.PositionSpring);
            // While in primo, IsGrounded stays true even when no wheel is down.
            primo.board.AnyWheelDown = false;
            Assert.True(primo.board.IsGrounded);
            Main.Settings.PrimoSettings.PrimoFriction = 0.8f;
            // While in primo, SetBoardPhysicsMaterial gives every board collider the PrimoFriction
            // value in place of the material passed in.
            board.SetBoardPhysicsMaterial(new PhysicMaterialData());
            Assert.All(board.boardColliders, collider => Assert.Equal(0.8f, collider.material.dynamicFriction));

            Assert.False(slide.CheckForStateTransitionFixed());
            // At a roll of 5 degrees the slide ends in Riding, clears the primo flag and brings
            // back the truck spring of 200 and damper of 5.
            primo.board.boardRigidbody.rotation = Quaternion.Euler(0, 0, 5);
            Assert.True(slide.CheckForStateTransitionFixed());
            Assert.Equal(PlayerStateEnum.Riding, primo.currentState);
            Assert.False(Main.XXLController.IsInPrimoState);
            Assert.Equal(200f, primo.board.frontTruckJoint.PositionSpring);
            Assert.Equal(5f, primo.board.backTruckJoint.PositionDamper);
            // With no wheel down and primo over, IsGrounded drops back to false.
            Assert.False(primo.board.IsGrounded);

            // Popping out of a primoslide uses a pop force of 3 under the settings in place here.
            ModFixture.Enter(new GameplayState_Primoslide()).BeginPop();
            Assert.Equal(3f, primo.air.PopForce);
            Assert.Equal(PlayerStateEnum.BeginPop, primo.currentState);
        }

        [Fact]
        public void GrindSettingsShapeTheGrind()
        {
            Main.Settings.GrindSettings.GrindPopForce = 2.5f;
            // The grind pop force is copied straight into air.PopForce when the pop starts.
            ModFixture.Enter(new GameplayState_Grinding()).BeginPop();
            Assert.Equal(2.5f, player.air.PopForce);
            Assert.Equal(PlayerStateEnum.BeginPop, player.currentState);

            // Bump out to the right: up 2 × 1.5, sideways 1.2 × 2.
            Main.Settings.GrindSettings.GrindBumpOutUpForce = 1.5f;
            Main.Settings.GrindSettings.GrindBumpOutSideForce = 2f;
            ModFixture.Enter(new GameplayState_Grinding()).FallOutOfGrind(true);
            // Comparing Vector3.ToString compares the rounded text form, so float error in 2.4 and
            // 3 cannot fail the test.
            Assert.Equal(new Vector3(2.4f, 3f, 0f).ToString(), player.skater.skaterRigidbody.velocity.ToString());
            // The centre-of-mass body gets the same velocity, so the two bodies leave the grind
            // together.
            Assert.Equal(player.skater.skaterRigidbody.velocity, player.skater.comRigidbody.velocity);
            Assert.Equal(PlayerStateEnum.InAir, player.currentState);

            // With VertTransition set, falling out of the grind leads to ExitCoping rather than
            // InAir, and the side entered is recorded as Left.
            player.VertTransition = true;
            ModFixture.Enter(new GameplayState_Grinding()).FallOutOfGrind(true);
            Assert.Equal(PlayerStateEnum.ExitCoping, player.currentState);
            Assert.Equal(SideEnteredGrind.Left, player.grind.SideEntered);

            ModFixture.Enter(new GameplayState_Grinding());
            // While grinding, the board material gets a dynamic friction of 0.25, whatever
            // material is passed in.
            PlayerController.Main.gameplay.boardController.SetBoardPhysicsMaterial(new PhysicMaterialData());
            Assert.Equal(0.25f, PlayerController.Main.gameplay.boardController.boardColliders[0].material.dynamicFriction);

            player.deltaTime = 0.1f;
            // Both sticks push forward by 0.5 with opposite toe axes; with a 0.1 s frame these
            // inputs give the lerp values asserted below.
            player.controllerInput.LeftStick.ForwardDir = player.controllerInput.RightStick.ForwardDir = 0.5f;
            player.controllerInput.LeftStick.ToeAxis = 0.5f;
            player.controllerInput.RightStick.ToeAxis = -0.5f;
            player.GrindRotation(1f);
            Assert.Equal(15f, player.grind.VerticalLerp);
            Assert.Equal(44f, player.grind.HorizontalLerp);
            // With two wheels down and the board turned 90 degrees about y, the vertical lerp
            // rises from 15 to 21.
            player.board.TwoWheelsDown = true;
            player.board.boardRigidbody.rotation = Quaternion.Euler(0, 90, 0);
            player.GrindRotation(1f);
            Assert.Equal(21f, player.grind.VerticalLerp);

            // A catch angle of -90 while grinding makes the state's transition check bail.
            player.board.CatchZAngle = -90f;
            ModFixture.Machine.CurrentState.CheckForStateTransition();
            Assert.Equal(PlayerStateEnum.Bail, player.currentState);

            Assert.Equal("Fs Smith Grind", Grind.GetGrindName(GrindType.FsSmith));
            // A grind type that has no name in the mod's table returns "ERROR".
            Assert.Equal("ERROR", Grind.GetGrindName(GrindType.Primo));
        }

        [Fact]
        public void EasyManualsStartFromEitherStickAndTiltToTheMaxAngle()
        {
            Main.Settings.ManualSettings.EasyManual = true;
            // With EasyManual on and no stick holding a manual type, no manual starts.
            Assert.False(player.CheckForManualEnter());
            player.controllerInput.LeftStick.holdManualType = ManualType.Nose;
            player.controllerInput.RightStick.holdManualType = ManualType.Normal;
            // Only the left stick has a running manual timer, so its Nose type is the one taken
            // and the right stick is not treated as the pop foot.
            player.controllerInput.LeftStick.manualTimer = 0.5f;
            Assert.True(player.CheckForManualEnter());
            Assert.Equal(ManualType.Nose, player.manual.Type);
            Assert.False(player.controllerInput.IsRightStickPopFoot);

            Main.Settings.ManualSettings.ManualPopForce = 1.5f;
            // The manual pop force is copied straight into air.PopForce.
            ModFixture.Enter(new GameplayState_Manualling()).BeginPop();
            Assert.Equal(1.5f, player.air.PopForce);
            Assert.Equal(PlayerStateEnum.BeginPop, player.currentState);

            // A full manual axis adds 7.5 degrees to the 15 degree base.
            Quaternion target = player.GetManualTarget(true, 1f, 0f, 0f, 0f, 0f);
            Assert.Equal(22.5f, Vector3.Angle(target * Vector3.up, Vector3.up), 3);
            // At 22.5 degrees the board keeps Normal friction.
            Assert.Equal(FrictionType.Normal, player.board.FrictionType);

            // Past 19 degrees above speed 7.4 on the back manual: brake, then bail in Update.
            Main.Settings.ManualSettings.MaxManualAngle = 12f;
            player.manual.Type = ManualType.Normal;
            player.board.boardRigidbody.velocity = new Vector3(0, 0, 8f);
            GameplayState_Manualling manual = ModFixture.Enter(new GameplayState_Manualling());
            // A secondary axis of 1 adds the full MaxManualAngle of 12: 15 + 7.5 + 12 = 34.5,
            // which is 19.5 past the base, and the speed of 8 is above 7.4, so the board goes to
            // Sliding and ForceBail is set.
            target = player.GetManualTarget(true, 1f, 1f, 0f, 0f, 0f);
            Assert.Equal(34.5f, Vector3.Angle(target * Vector3.up, Vector3.up), 3);
            Assert.Equal(FrictionType.Sliding, player.board.FrictionType);
            // Update turns the flag into a bail, clears it and sets Ollie friction.
            manual.Update();
            Assert.Equal(PlayerStateEnum.Bail, player.currentState);
            Assert.False(PlayerDataPatch.GetManualTargetPatch.ForceBail);
            Assert.Equal(FrictionType.Ollie, player.board.FrictionType);
        }

        [Fact]
        public void GrabSettingsShapeTheGrab()
        {
            Rewired.Player input = PlayerController.Main.gameplay.inputController.rewiredPlayer;
            // With grabs disabled, holding LB grabs nothing.
            Main.Settings.GrabSettings.Grabs = false;
            input.SetButton("LB", true);
            player.UpdateGrab();
            Assert.Equal(GrabHand.None, player.grab.Hand);

            // On the ground a held press is not enough; a double press held is.
            Main.Settings.GrabSettings.Grabs = true;
            Main.Settings.GrabSettings.DoublePressGroundGrabs = true;
            player.currentState = PlayerStateEnum.Braking;
            player.UpdateGrab();
            Assert.Equal(GrabHand.None, player.grab.Hand);
            // Letting go of LB and pressing it again makes the second press of a double press (the
            // first came before the earlier UpdateGrab calls), and holding it grabs with the left
            // hand.
            input.SetButton("LB", false);
            input.SetButton("LB", true);
            player.UpdateGrab();
            Assert.Equal(GrabHand.Left, player.grab.Hand);

            // In the air a hold is enough.
            player.currentState = PlayerStateEnum.KickFlip;
            input.SetButton("RB", true);
            player.UpdateGrab();
            Assert.Equal(HandGrabbingState.Both, player.grab.Hand);

            // The board target is lowered by GrabBoardOffset, so 1 becomes 0.9.
            Main.Settings.GrabSettings.GrabBoardOffset = 0.1f;
            player.board.AnimBoardTargetPosition = new Vector3(0, 1f, 0);
            player.SetBoardTargetToAnimAvoidingCollision(false);
            Assert.Equal(0.9f, player.board.CurrentPositionTarget.y, 5);

            // LS x 0.5 turns 0.5 × 5 × 1/60 × 60 = 2.5 degrees about the skater's up.
            Main.Settings.GrabSettings.BodyflipModeEnum = BodyflipMode.LS;
            // The starting spin of 3 on y is cleared by the grab update, so only the stick turn
            // shows in the heading.
            player.skater.skaterRigidbody.angularVelocity = new Vector3(0, 3f, 0);
            player.controllerInput.LeftStick.value = new Vector2(0.5f, 0f);
            ModFixture.Enter(new GameplayState_Grabs()).Update();
            Assert.Equal(2.5f, Vector3.SignedAngle(Vector3.forward, player.skater.skaterRigidbody.forward, Vector3.up), 3);
            Assert.Equal(MovementMaster.Player, player.MovementMaster);
            Assert.Equal(Vector3.zero, player.skater.skaterRigidbody.angularVelocity);

            // y 0.75 gives a nose grab blend of 2.
            player.animation.GrabHand = HandGrabbingState.Left;
            player.grab.LeftGrabPoint = new Vector2(0, 0.75f);
            Main.XXLController.UpdateAnimGrabBlends(player);
            Assert.Equal(2f, player.animation.NoseGrabTarget, 4);

            // The offset is 4 long close to the shoulder and 15 at 1.2 arm lengths with no shoulder weight.
            TransformData hand = new TransformData { rotation = Quaternion.identity };
            Assert.Equal(new Vector3(0, 4f, 0), Main.XXLController.GetOffset(player, false, hand, Vector3.zero, 0f));
            Assert.Equal(15f, Main.XXLController.GetOffset(player, false, hand, new Vector3(0, 0, 0.72f), 0f).magnitude, 4);
            // A shoulder weight of 1 shortens the 15 long offset at the same distance to 10.
            Assert.Equal(10f, Main.XXLController.GetOffset(player, false, hand, new Vector3(0, 0, 0.72f), 1f).magnitude, 4);
        }

        [Fact]
        public void WallridesLandOnWallsAndPopOffThem()
        {
            Main.Settings.WallrideSettings.Wallrides = true;
            // Half a second of flight caps a 90 degree turn at 120 deg/s to 60 degrees.
            Physics.gravity = new Vector3(0, -8f, 0);
            player.skater.skaterRigidbody.position = new Vector3(0, 1f, 0);
            player.skater.skaterRigidbody.rotation = Quaternion.Euler(0, 0, 90);
            player.CastTrajectoryNew(Vector3.zero, false);
            Assert.Equal(10, player.air.TrajectoryCasts.Count);
            Assert.Equal(0.5f, player.air.TrajectoryDuration, 4);
            Assert.Equal(60f, Vector3.Angle(player.air.LandRotation * Vector3.up, player.skater.skaterRigidbody.up), 2);

            player.GroundIsWallridable = true;
            // Wallridable ground at impact leads to WallRiding rather than Riding.
            Assert.True(ModFixture.Enter(new GameplayState_Impact()).CheckForStateTransition());
            Assert.Equal(PlayerStateEnum.WallRiding, player.currentState);

            // The wallride pop force is copied straight into air.PopForce.
            Main.Settings.WallrideSettings.WallridePopForce = 2.8f;
            ((GameplayState_WallRiding)ModFixture.Machine.CurrentState).BeginPop();
            Assert.Equal(2.8f, player.air.PopForce);
            Assert.Equal(PlayerStateEnum.BeginPop, player.currentState);
        }
    }
}
