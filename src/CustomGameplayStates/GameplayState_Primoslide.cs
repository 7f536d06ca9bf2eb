/*
 * A custom on-board gameplay state for a primo slide, with the board riding on its side. Enter
 * raises Main.XXLController.IsInPrimoState, resets animation and physics, switches to grind
 * friction and replaces the truck springs with fixed stiff values. Update and FixedUpdate then
 * keep the board snapped, the grind sound fed and, after 0.4 s, the rotation snapped. Exit undoes
 * the flag, friction, sound and truck springs, restoring the springs from gear settings.
 * Transitions go to BeginPop through a two-stick pop, to Riding once the board is back within 10
 * degrees of upright, and to a bail past 170 degrees.
 */
using System.Linq;
using SkaterXL.Core;
using SkaterXL.Gameplay;
using UnityEngine;

namespace XLMod.CustomGameplayStates
{
    public class GameplayState_Primoslide : GameplayState_OnBoard
    {
        /// <summary>
        /// Seconds spent in this state. Enter resets it and Update advances it, and it delays
        /// SnapRotation in FixedUpdate.
        /// </summary>
        private float _inStateTimer = 0f;

        public override PlayerStateEnum StateEnum
        {
            get
            {
                // The game sees this custom state as the built-in Primo state.
                return PlayerStateEnum.Primo;
            }
        }

        public override void Enter()
        {
            base.Enter();
            // Exit clears this flag, so it stays true exactly while this state is active.
            Main.XXLController.IsInPrimoState = true; // Set the state flag
            base.player.ragdoll.BoostImmunity(1000f);
            base.player.board.ResetBoardCenterOfMass();
            base.player.animation.ResetAnimationsAfterImpact();
            base.player.skater.InitializeSkateRotation();
            base.player.animation.Pivot = 0f;
            base.player.animation.PivotTurn = 0f;
            base.player.animation.Speed = 1f;
            base.player.animation.Ollie = false;
            base.player.animation.Setup = false;
            base.player.board.FlipCollidersEnabled = true;
            base.player.board.FrozenAfterRespawn = false;
            // On contact the player drives movement with normal turning. In mid-air only the 1 s
            // impact recovery timer is restarted instead.
            if (base.player.board.IsGrounded || base.player.board.Colliding)
            {
                base.player.turn.Mode = TurningMode.Normal;
                base.player.MovementMaster = MovementMaster.Player;
            }
            else
            {
                base.player.air.impactRecovery.Restart(1f);
            }

            // Clearing the skater's spin and torque stops rotation from the previous state
            // carrying into the slide.
            base.player.skater.skaterRigidbody.angularVelocity = Vector3.zero;
            base.player.skater.skaterRigidbody.torque = Vector3.zero;
            base.player.ik.RotLerpTarget = 1f;
            base.player.turn.Multiplier = 25f;
            base.player.board.OnImpact();
            base.player.CatchBoth();
            base.player.animation.CrossFade("Grinds", 0.2f);
            base.player.SetGrindAnimation(GrindType.Primo);
            base.player.board.FrictionType = FrictionType.Grind;

            // Set truck spring amounts
            SetTruckSprings();

            // Resetting here makes the 0.4 s snap delay count from this entry, not from an earlier
            // stay in the state.
            _inStateTimer = 0;
            // Setting the sound here means the grind audio starts on entry rather than one frame
            // later.
            UpdateSound();
        }

        public override void Exit()
        {
            base.Exit();
            Main.XXLController.IsInPrimoState = false; // Clear the state flag
            // Puts back the gear spring and damper values that SetTruckSprings replaced in Enter.
            UnsetTruckSprings();
            base.player.board.FrictionType = FrictionType.Default;
            // Clears the surface that UpdateSound assigned, so the grind sound is no longer fed.
            base.player.sound.grindSound = null;
            base.player.ragdoll.SetArmWeights(0.2f, 0.4f, 0.15f);
            base.player.animation.Ollie = false;

            // The centre of mass is only reset when the board reports it was changed during the
            // slide.
            if (base.player.board.CenterOfMassChanged)
            {
                ResetCenterOfMass();
            }
        }

        private void UpdateSound()
        {
            // Volume scales with board speed and is capped. For example, a speed of 4 with a
            // multiplier of 0.1 and a maximum of 0.3 gives min(0.4, 0.3) = 0.3.
            base.player.sound.grindVolume = Mathf.Min(base.player.board.boardRigidbody.velocity.magnitude * base.player.settings.sound.grindVolMult, base.player.settings.sound.grindVolMax);
            base.player.sound.grindSound = base.player.grind.surface;
        }

        private void ResetCenterOfMass()
        {
            // Reset center of mass
            base.player.board.ResetBoardCenterOfMass();
        }

        public override void Update()
        {
            base.Update();
            _inStateTimer += Time.deltaTime;
            base.player.LerpLeftIKOffset(true);
            base.player.LerpRightIKOffset(true);
            UpdateSound();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            base.player.ResetTweakValues(true);
            base.player.SnapBoardPosition();
            base.player.ScalePlayerCollider();
            base.player.SetBoardControllerUpVector(base.player.board.LerpedGroundNormal);
            base.player.SetBoardRotationTarget();
            base.player.board.LimitAngularVelocity(5f);
            base.player.UpdateSkaterRotation(false, 2f, base.player.skater.skaterRigidbody.forward);

            // Rotation is only snapped after 0.4 s in the state, which leaves the first moments of
            // the slide to the lerped rotation set above.
            if (_inStateTimer > 0.4f)
            {
                base.player.SnapRotation();
            }
            
            base.player.SetCOMHeight(.97196f);
        }

        public bool SetupCheckLeftStick()
        {
            // && binds tighter than ||, so this passes when SetupDir > 0.8, or when the stick's
            // length is over 0.8 and SetupDir > 0.325. With ToeAxis 0.7 and SetupDir 0.5 the
            // length is about 0.86, so it passes.
            if (base.player.controllerInput.LeftStick.SetupDir > 0.8f || new Vector2(base.player.controllerInput.LeftStick.ToeAxis, base.player.controllerInput.LeftStick.SetupDir).magnitude > 0.8f && base.player.controllerInput.LeftStick.SetupDir > 0.325f)
            {
                // The left stick claims the setup, so it clears ForwardLoad and marks the left
                // stick as the pop foot.
                base.player.air.ForwardLoad = false;
                base.player.controllerInput.IsRightStickPopFoot = false;
                return true;
            }

            return false;
        }

        public bool SetupCheckRightStick()
        {
            // Same test as the left stick, mirrored: a pass sets ForwardLoad and marks the right
            // stick as the pop foot.
            if (base.player.controllerInput.RightStick.SetupDir > 0.8f || new Vector2(base.player.controllerInput.RightStick.ToeAxis, base.player.controllerInput.RightStick.SetupDir).magnitude > 0.8f && base.player.controllerInput.RightStick.SetupDir > 0.325f)
            {
                base.player.air.ForwardLoad = true;
                base.player.controllerInput.IsRightStickPopFoot = true;
                return true;
            }

            return false;
        }

        public override bool CheckForStateTransition()
        {
            // Both setup checks run as arguments before CheckForPopBothSticks, so both sets of
            // side effects happen. If both sticks pass, the right stick's writes come last and
            // ForwardLoad ends up true.
            if (base.player.CheckForPopBothSticks(15f, SetupCheckLeftStick(), SetupCheckRightStick()))
            {
                BeginPop();
                return true;
            }

            return false;
        }

        public override bool CheckForStateTransitionFixed()
        {
            // Transitions from the base on-board state take priority over the primo-specific angle
            // checks.
            if (base.CheckForStateTransitionFixed())
            {
                return true;
            }

            // Below 10 degrees the board counts as back on its wheels. Above 170 it is taken as
            // upside down and forces a bail. Anything in between keeps the slide going.
            if (CheckForBoardAngle() < 10f)
            {
                TransitionToRiding();
                return true;
            }

            if(CheckForBoardAngle() > 170f)
            {
                base.ForceBail();
                return true;
            }

            return false;
        }

        public float CheckForBoardAngle()
        {
            // The board's up is already perpendicular to its own forward, so this projection
            // leaves it unchanged, and the result is the angle between board up and skater up,
            // from 0 to 180 degrees.
            return Vector3.Angle(Vector3.ProjectOnPlane(PlayerController.Main.gameplay.playerData.board.boardRigidbody.up, PlayerController.Main.gameplay.playerData.board.boardRigidbody.forward), PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.up);
        }

        public void BeginPop()
        {
            base.player.OnFlipStickUpdate(false);
            // In Regular stance the ForwardLoad chosen by the stick checks is inverted before the
            // pop.
            if (base.player.stance == Stance.Regular)
            {
                base.player.air.ForwardLoad = !base.player.air.ForwardLoad;
            }
            
            base.player.AnimSetNollie();
            // Pop height comes from the primo settings, 3 by default, rather than from the setup
            // pop data.
            base.player.air.PopForce = Main.Settings.PrimoSettings.PrimoPopForce;
            base.player.animation.PopStrength = 0f;
            base.player.animation.Grind = false;
            base.player.air.ReferenceBoardRotation();
            base.player.turn.Multiplier = 1.2f;
            // The transition comes after all pop values are set, so GameplayState_BeginPop starts
            // with them in place.
            DoTransition(new GameplayState_BeginPop());
        }

        private void SetTruckSprings()
        {
            // Both trucks get spring 20 and damper 1 for the whole slide, until Exit restores the
            // gear values.
            base.player.board.frontTruckJoint.PositionDamper = 1f;
            base.player.board.frontTruckJoint.PositionSpring = 20f;
            base.player.board.backTruckJoint.PositionDamper = 1f;
            base.player.board.backTruckJoint.PositionSpring = 20f;
        }

        private void TransitionToRiding()
        {
            // Zeroing the angular velocity of skater, board and both trucks keeps leftover slide
            // spin out of Riding. Turning is locked for 0.15 s and a new setup is held off for 0.3
            // s.
            base.player.animation.CrossFade("Bump", 0.1f);
            base.player.skater.skaterRigidbody.angularVelocity = Vector3.zero;
            base.player.board.boardRigidbody.angularVelocity = Vector3.zero;
            base.player.board.backTruckRigidbody.angularVelocity = Vector3.zero;
            base.player.board.frontTruckRigidbody.angularVelocity = Vector3.zero;
            base.player.turn.locked.Restart(0.15f);
            base.player.air.setupCooldown.Restart(0.3f);
            base.player.skater.LeftFootOnBoard = false;
            base.player.skater.RightFootOnBoard = false;
            base.player.board.CatchZAngle = 0f;

            DoTransition(new GameplayState_Riding());
        }

        private void UnsetTruckSprings()
        {
            base.player.board.frontTruckJoint.PositionDamper = base.player.settings.gear.frontTruck.Damper;
            base.player.board.frontTruckJoint.PositionSpring = base.player.settings.gear.frontTruck.Spring;
            base.player.board.backTruckJoint.PositionDamper = base.player.settings.gear.backTruck.Damper;
            base.player.board.backTruckJoint.PositionSpring = base.player.settings.gear.backTruck.Spring;
        }
    }
}
