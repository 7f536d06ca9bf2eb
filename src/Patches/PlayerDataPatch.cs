/*
 * Harmony prefixes that take over or gate methods of the game's PlayerData, so mod settings
 * control turning, flip and scoop rotation, catching, manuals, grinds, pop, grabs and where the
 * board is placed. Each nested static class targets one PlayerData method; a bool Prefix that
 * returns false skips the game's own body, and one that returns true lets it run, which is how
 * several patches step in only while a setting is on. Settings are read from Main.Settings on
 * every call. XXLController supplies the shove flags, catch-angle checks and grab offsets, and the
 * catch and manual patches raise public static ForceBail flags that nothing in this file clears.
 * Some patches call into other patched methods: RotateBoard runs AdvanceBufferedRotation, OnPop
 * runs PredictLanding, which can run CastTrajectoryNew, and StopFlip runs SetCatchForwardRotation.
 */
using System;
using HarmonyLib;
using SkaterXL.Core;
using SkaterXL.Gameplay;
using UnityEngine;
using XLMod.Controller;
using XLMod.Data.Enums;

namespace XLMod.Patches
{
    /// <summary>
    /// Holds no state of its own and only groups the patch classes. Each nested class carries its
    /// own HarmonyPatch attribute naming the PlayerData member it targets.
    /// </summary>
    public class PlayerDataPatch
    {
        /// <summary>
        /// The Type array selects the overload of AddSkaterTurnTorque that takes a single float.
        /// </summary>
        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.AddSkaterTurnTorque), new Type[] { typeof(float) })]
        public static class AddSkaterTurnTorquePatch
        {
            // In BodyTurn mode the torque is applied here and the game's method is skipped. In
            // every other turning mode the prefix returns true and the game's method runs with
            // p_value untouched.
            static bool Prefix(PlayerData __instance, ref float p_value)
            {
                if (__instance.turn.Mode == TurningMode.BodyTurn)
                {
                    // Scales the input by one tenth of the game's bodySpinSpeed setting before it
                    // becomes torque.
                    p_value *= (__instance.settings.turn.bodySpinSpeed / 10);

                    // The same torque goes to both the skater rigidbody and the centre-of-mass
                    // rigidbody, about the skater's up axis. VelocityChange ignores mass. Because
                    // the value is multiplied by deltaTime, the spin added per call grows with
                    // frame time. An InAirTurnSpeed of 0 stops body turning entirely.
                    __instance.skater.skaterRigidbody.AddTorque(__instance.skater.skaterRigidbody.up * p_value * __instance.deltaTime * 120 * Main.Settings.GeneralSettings.InAirTurnSpeed, ForceMode.VelocityChange);
                    __instance.skater.comRigidbody.AddTorque(__instance.skater.skaterRigidbody.up * p_value * __instance.deltaTime * 120 * Main.Settings.GeneralSettings.InAirTurnSpeed, ForceMode.VelocityChange);
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.AdvanceBufferedRotation))]
        public static class AdvanceBufferedRotationPatch
        {
            /// <summary>
            /// Replaces AdvanceBufferedRotation entirely. It builds pitch from forward speed, yaw
            /// from scoop speed and roll from the skater's spin, chosen by the decoupled mode, and
            /// folds all three into air.BufferedRotation. RotateBoard calls this once per step
            /// before it sets the board rotation.
            /// </summary>
            static bool Prefix(PlayerData __instance)
            {
                // Pitch is capped at ±5 degrees per call. For example, a ForwardSpeed of 0.5 with
                // a deltaTime of 0.01 gives 2.5, while 1.0 gives exactly 5 and any larger value
                // stays at 5.
                float pitch = Mathf.Clamp(__instance.air.ForwardSpeed * 500f * __instance.deltaTime, -5f, 5f);
                // The clamp to ±6 happens before the game's scoopSpeed multiplier, so the final
                // value can go beyond 6. For example, a ScoopSpeed of 20 with a deltaTime of 0.01
                // gives 4, and a multiplier of 2 turns that into 8.
                float decoupledScoopSpeed = Mathf.Clamp(__instance.air.ScoopSpeed * 20f * __instance.deltaTime, -6f, 6f) * __instance.settings.air.scoopSpeed;
                // The XOR flips the sign for Regular stance, except when a keyboard player is
                // riding switch. For the other stance, the sign flips only in that
                // keyboard-and-switch case.
                if ((__instance.stance == Stance.Regular) ^ (__instance.controlType == ControlType.Keyboard && __instance.IsSwitch))
                {
                    decoupledScoopSpeed = -decoupledScoopSpeed;
                }

                // Uses the sign-corrected value before it is negated for the Euler yaw. A
                // magnitude of 1 or less leaves both shove flags as they were.
                GetShuvDirection(decoupledScoopSpeed);

                float roll = GetDecoupledRoll(__instance);
                // Yaw is the negated scoop value times either ScoopSpeed or, in alternative mode,
                // 100 × ScoopSpeedAlt × deltaTime. In alternative mode deltaTime therefore enters
                // twice, since decoupledScoopSpeed already contains it.
                Quaternion pitchAndYaw = Quaternion.Euler(pitch, -decoupledScoopSpeed * (Main.Settings.FlipSettings.AlternativeFlipScoopSpeedMult ? 100.0f * Main.Settings.FlipSettings.ScoopSpeedAlt * __instance.deltaTime : Main.Settings.FlipSettings.ScoopSpeed), 0f);
                Quaternion rollRotation = Quaternion.AngleAxis(roll, __instance.skater.skaterRigidbody.up);
                // Order matters: roll is multiplied on the left, so it turns about the skater's up
                // axis in world space, while pitch and yaw on the right act in the buffered
                // rotation's own frame.
                __instance.air.BufferedRotation = rollRotation * __instance.air.BufferedRotation * pitchAndYaw;
                // Gives the catch target the same roll, so the catch orientation keeps pace with
                // the body spin.
                __instance.BoardCatchForwardRotation *= Quaternion.AngleAxis(roll, __instance.skater.skaterRigidbody.up);

                return false;
            }

            /// <summary>
            /// Returns the roll in degrees for this step. Off takes the skater's full local yaw
            /// rate. Simple does the same only while the absolute ScoopSpeed is below 1, and gives
            /// 0 otherwise. Total always gives 0, as does any unlisted mode. For example, a local y
            /// rate of 3.14 rad/s over a deltaTime of 0.02 gives about 3.6 degrees.
            /// </summary>
            static float GetDecoupledRoll(PlayerData player)
            {
                float roll = 0;
                Vector3 localAngularVelocity = player.skater.skaterRigidbody.GetLocalAngularVelocity();
                switch (Main.Settings.FlipSettings.DecoupledModeEnum)
                {
                    case Data.Enums.DecoupledMode.Off:
                        roll = Mathf.Rad2Deg * localAngularVelocity.y * player.deltaTime;
                        break;
                    case Data.Enums.DecoupledMode.Simple:
                        roll = Mathf.Abs(player.air.ScoopSpeed) < 1 ? Mathf.Rad2Deg * localAngularVelocity.y * player.deltaTime : 0;
                        break; 
                    case Data.Enums.DecoupledMode.Total:
                        roll = 0;
                        break;
                }
                return roll;
            }

            /// <summary>
            /// Above 1 marks a backside shove, and below -1 marks a frontside shove; each branch
            /// clears the opposite flag. Values between -1 and 1 keep the last direction.
            /// </summary>
            static void GetShuvDirection(float dir)
            {
                if (dir > 1)
                {
                    XXLController.Instance.FSShuv = false;
                    XXLController.Instance.BSShuv = true;
                }
                if (dir < -1)
                {
                    XXLController.Instance.BSShuv = false;
                    XXLController.Instance.FSShuv = true;
                }
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.AutoCatchBoth))]
        public static class AutoCatchBothPatch
        {
            /// <summary>
            /// Auto-catch of both feet runs only in Auto catch mode. In every other mode,
            /// catching is left to the per-foot release checks.
            /// </summary>
            static bool Prefix()
            {
                if (Main.Settings.CatchSettings.CatchModeEnum != CatchMode.Auto)
                {
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.CastTrajectoryNew), new Type[] { typeof(Vector3), typeof(bool) })]
        public static class CastTrajectoryNewPatch
        {
            // With Wallrides on, the whole trajectory cast is redone here using
            // CastTrajectorySpreadTest, which also reports whether the landing is grindable. With
            // Wallrides off, the game's method runs instead.
            static bool Prefix(PlayerData __instance, ref Vector3 p_vel, ref bool isUpdate)
            {
                if(Main.Settings.WallrideSettings.Wallrides)
                {
                    Vector3 endPoint;
                    Vector3 endNormal;
                    float time;
                    bool grindable;
                    Vector3 wallridePoint;
                    // Starts from the current skater and board poses and the given velocity. It
                    // refreshes air.TrajectoryCasts by reference and returns the landing point,
                    // normal and flight time through out parameters.
                    Trajectory.CastTrajectorySpreadTest(__instance.skater.skaterRigidbody.position, __instance.skater.skaterRigidbody.rotation, __instance.board.boardRigidbody.position, __instance.board.boardRigidbody.rotation, p_vel, ref __instance.air.TrajectoryCasts, out endPoint, out endNormal, out wallridePoint, out grindable, out time, __instance.settings.trajectory);
                    __instance.air.TrajectoryGroundPoint = endPoint;
                    __instance.air.TrajectoryGroundNormal = endNormal.normalized;
                    __instance.air.TrajectoryTimeSinceCast = 0;
                    __instance.air.TrajectoryDurationFromCast = time;
                    // An update keeps the running TrajectoryTimer and extends the total duration.
                    // For example, a timer of 0.4 and a new cast time of 0.3 give a duration of
                    // 0.7. A fresh cast resets the timer to 0 and uses the cast time alone.
                    if (isUpdate)
                    {
                        __instance.air.TrajectoryDuration = __instance.air.TrajectoryTimer + time;
                    }
                    else
                    {
                        __instance.air.TrajectoryTimer = 0;
                        __instance.air.TrajectoryDuration = time;
                    }
                    // Copies the predicted landing point and normal onto the board state.
                    __instance.board.GroundNormal = __instance.air.TrajectoryGroundNormal;
                    __instance.board.GroundPoint = __instance.air.TrajectoryGroundPoint;
                    __instance.air.StartRotation = __instance.skater.skaterRigidbody.rotation;
                    Vector3 landingUp = __instance.air.TrajectoryGroundNormal;
                    // The wallride blend is only considered when the landing is not grindable.
                    // Ground predictions are refreshed first, before the wallride test and the
                    // normal lookahead.
                    if (!grindable)
                    {
                        __instance.UpdateGroundPredictions();
                        if (__instance.IsGroundWallridable())
                        {
                            // Mathf.Lerp clamps its t, so a wallRideTime of 0 gives a blend of
                            // 0.9, 1 gives 0.1, and 0.5 gives 0.5. Values outside 0..1 stay within
                            // 0.1..0.9.
                            float t = Mathf.Lerp(0.1f, 0.9f, 1f - __instance.ground.wallRideTime);
                            Vector3 normal = __instance.PredictGroundNormal(__instance.WallRideLookAheadTime);
                            // Leans the landing up toward the predicted wall normal only if that
                            // normal is closer to the skater's up than the trajectory normal is,
                            // and is less than 90 degrees away from the trajectory normal.
                            if (Vector3.Dot(normal, __instance.skater.skaterRigidbody.up) > Vector3.Dot(__instance.air.TrajectoryGroundNormal, __instance.skater.skaterRigidbody.up) && Vector3.Angle(normal, __instance.air.TrajectoryGroundNormal) < 90f)
                            {
                                landingUp = Vector3.Slerp(landingUp, normal, t);
                            }
                        }
                    }
                    // Caps how fast the skater can turn toward landingUp. For example, 90 degrees
                    // over a 0.5 s flight is 180 degrees per second; with a cap of 120, the
                    // rotation is cut to 60 degrees. A flight time of 0 with a non-zero angle
                    // divides to infinity, so the rotation is capped to 0 degrees.
                    Quaternion rotation = Quaternion.FromToRotation(__instance.skater.skaterRigidbody.up, landingUp);
                    rotation.ToAngleAxis(out float angle, out Vector3 axis);
                    if (Mathf.Abs(angle) / time > __instance.settings.trajectory.maxDegreesPerSec)
                    {
                        rotation = Quaternion.AngleAxis(Mathf.Sign(angle) * __instance.settings.trajectory.maxDegreesPerSec * time, axis);
                    }
                    // The limited rotation is applied on top of the current skater rotation in
                    // world space to give the target landing orientation.
                    __instance.air.LandRotation = rotation * __instance.skater.skaterRigidbody.rotation;

                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Takes over CheckForLeftCatchRelease completely, because every path returns false. With
        /// no input, nothing happens. With input, a foot on the board is released, and a foot off
        /// the board is caught, subject to the catch mode.
        /// </summary>
        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.CheckForLeftCatchRelease), new Type[] { typeof(bool), typeof(bool), typeof(bool) })]
        public static class CheckForLeftCatchReleasePatch
        {
            // Public and static, so it is shared by every PlayerData instance and kept apart from
            // the right-hand patch's flag. It is only ever set to true here.
            public static bool ForceBail;
            static bool CanDarkCatch;
            static bool CanPrimoCatch;

            static bool Prefix(PlayerData __instance, ref bool input, ref bool allowDarkCatch, bool allowPrimoCatch)
            {
                if (input)
                {
                    if (__instance.skater.LeftFootOnBoard)
                    {
                        // A release needs both feet on the board or a grab in progress, and the
                        // release cooldown to have ended. Otherwise the call ends with nothing
                        // done.
                        if ((__instance.skater.BothFeetOnBoard || __instance.grab.Hand != GrabHand.None) && __instance.air.releaseCooldown.Ended)
                        {
                            __instance.ReleaseLeft();
                            __instance.controllerInput.LSBUsed = true;
                            return false;
                        }
                    }
                    else
                    {
                        // In Flick mode, pressing the button while the foot is off the board does
                        // nothing.
                        if(Main.Settings.CatchSettings.CatchModeEnum == CatchMode.Flick)
                        {
                            return false;
                        }
                        if (Main.Settings.CatchSettings.CatchModeEnum == CatchMode.Realistic)
                        {
                            if (Main.Settings.CatchSettings.DarkCatch)
                            {
                                // CanDarkCatch and CanPrimoCatch are static: with a setting off,
                                // its flag is cleared, so an earlier catch does not count.
                                if (!Main.XXLController.CheckDarkCatchUpAngle())
                                    CanDarkCatch = false;
                                else
                                {
                                    CanDarkCatch = true;
                                }
                            }
                            else
                            {
                                CanDarkCatch = false;
                            }
                            if (Main.Settings.CatchSettings.PrimoCatch)
                            {
                                if (!Main.XXLController.CheckForPrimoEnter())
                                {
                                    CanPrimoCatch = false;
                                }
                                else
                                {
                                    CanPrimoCatch = true;
                                }
                            }
                            else
                            {
                                CanPrimoCatch = false;
                            }
                            // The skater bails when the realistic up-angle check fails and neither
                            // a dark catch nor a primo catch is available. CatchLeft still runs
                            // afterwards, so the catch and the bail flag land together.
                            if (!XXLController.Instance.CheckRealisticCatchUpAngle() && !CanPrimoCatch && !CanDarkCatch)
                            {
                                ForceBail = true;
                            }
                        }
                        // The dark and primo arguments are worked out again from the settings and
                        // controller checks, not taken from CanDarkCatch and CanPrimoCatch. In
                        // modes other than Flick and Realistic, the catch happens with no bail
                        // check.
                        __instance.CatchLeft(Main.Settings.CatchSettings.DarkCatch && XXLController.Instance.CheckDarkCatchUpAngle(), Main.Settings.CatchSettings.PrimoCatch && XXLController.Instance.CheckForPrimoEnter());
                        __instance.controllerInput.LSBUsed = true;
                    }
                }
                return false;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.CheckForManualEnter))]
        public static class CheckForManualEnterPatch
        {
            static bool Prefix(PlayerData __instance, ref bool __result)
            {
                if (Main.Settings.ManualSettings.EasyManual)
                {
                    if (__instance.controllerInput.RightStick.holdManualType != ManualType.None && __instance.skater.AnyFootOnBoard)
                    {
                        if (__instance.controllerInput.LeftStick.holdManualType != ManualType.None && __instance.skater.AnyFootOnBoard && __instance.controllerInput.LeftStick.manualTimer > __instance.controllerInput.RightStick.manualTimer)
                        {
                            __instance.controllerInput.IsRightStickPopFoot = false;
                            __instance.SetManual(__instance.controllerInput.LeftStick.holdManualType);
                            __result = true;
                            return false;
                        }
                        else
                        {
                            __instance.controllerInput.IsRightStickPopFoot = true;
                            __instance.SetManual(__instance.controllerInput.RightStick.holdManualType);
                            __result = true;
                            return false;
                        }
                    }
                    else
                    {
                        if (__instance.controllerInput.LeftStick.holdManualType != ManualType.None && __instance.skater.AnyFootOnBoard)
                        {
                            __instance.controllerInput.IsRightStickPopFoot = false;
                            __instance.SetManual(__instance.controllerInput.LeftStick.holdManualType);
                            __result = true;
                            return false;
                        }
                        else
                        {
                            __result = false;
                            return false;
                        }
                    }
                }
                return true;
            }            
        }

        /// <summary>
        /// Mirrors the left-hand patch for the right foot, using ReleaseRight, CatchRight and
        /// RSBUsed. Every path returns false.
        /// </summary>
        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.CheckForRightCatchRelease), new Type[] { typeof(bool), typeof(bool), typeof(bool) })]
        public static class CheckForRightCatchReleasePatch
        {
            // A separate flag from the left-hand ForceBail, set under the same conditions for the
            // right foot.
            public static bool ForceBail;
            static bool CanDarkCatch;
            static bool CanPrimoCatch;

            static bool Prefix(PlayerData __instance, ref bool input, ref bool allowDarkCatch, bool allowPrimoCatch)
            {
                if (input)
                {
                    if (__instance.skater.RightFootOnBoard)
                    {
                        if ((__instance.skater.BothFeetOnBoard || __instance.grab.Hand != GrabHand.None) && __instance.air.releaseCooldown.Ended)
                        {
                            __instance.ReleaseRight();
                            __instance.controllerInput.RSBUsed = true;
                            return false;
                        }
                    }
                    else
                    {
                        if (Main.Settings.CatchSettings.CatchModeEnum == CatchMode.Flick)
                        {
                            return false;
                        }

                        if (Main.Settings.CatchSettings.CatchModeEnum == CatchMode.Realistic)
                        {                            
                            if (Main.Settings.CatchSettings.DarkCatch)
                            {
                                if (!Main.XXLController.CheckDarkCatchUpAngle())
                                    CanDarkCatch = false;
                                else
                                {
                                    CanDarkCatch = true;
                                }
                            }
                            else
                            {
                                CanDarkCatch = false;
                            }
                            if (Main.Settings.CatchSettings.PrimoCatch)
                            {
                                if (!Main.XXLController.CheckForPrimoEnter())
                                {
                                    CanPrimoCatch = false;
                                }
                                else
                                {
                                    CanPrimoCatch = true;
                                }
                            }
                            else
                            {
                                CanPrimoCatch = false;
                            }
                            // Bails under the same rule as the left foot, and CatchRight below
                            // still runs.
                            if (!XXLController.Instance.CheckRealisticCatchUpAngle() && !CanPrimoCatch && !CanDarkCatch)
                            {
                                ForceBail = true;
                            }
                        }
                        __instance.CatchRight(Main.Settings.CatchSettings.DarkCatch && XXLController.Instance.CheckDarkCatchUpAngle(), Main.Settings.CatchSettings.PrimoCatch && XXLController.Instance.CheckForPrimoEnter());
                        __instance.controllerInput.RSBUsed = true;
                    }
                }
                return false;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.FlipUpdate), new Type[] { typeof(bool) })]
        public static class FlipUpdatePatch
        {
            // Replaces FlipUpdate. It snaps the animation flip axis to the sign of air.Flip, keeps
            // the strongest flip speed and invert velocity seen so far, and clears the flip after
            // an unpopped window runs out.
            static bool Prefix(PlayerData __instance, ref bool p_popped)
            {
                // Gives -1, 0 or 1, so the animation axis and its target jump straight to the flip
                // direction instead of blending.
                float flipSign = __instance.air.Flip == 0 ? 0 : (__instance.air.Flip > 0 ? 1 : -1);
                __instance.animation.FlipAxis = flipSign;
                __instance.animation.FlipAxisTarget = flipSign;
                __instance.animation.Released = true;
                if (p_popped)
                {
                    __instance.ik.FeetLerpTarget = 1f;
                }
                float invertInput = __instance.settings.air.boneMult * __instance.controllerInput.FlipStick.PopToeVel.y;
                float loadSign = __instance.air.ForwardLoad ? -1 : 1;
                float flipSpeed = __instance.CalculateFlipSpeed(__instance.controllerInput.FlipStick.PopToeSpeed);
                // A new flip speed is taken only if it is larger in size than the stored one, and,
                // once popped, only if the stick's toe velocity points the same way as the flip.
                // Mathf.Sign returns 1 for 0, so a Flip of 0 counts as positive. Each accepted
                // speed restarts the 0.3 s flip window.
                if ((Mathf.Sign(__instance.controllerInput.FlipStick.ToeAxisVel) == Mathf.Sign(__instance.air.Flip) || !p_popped) && Mathf.Abs(flipSpeed) > Mathf.Abs(__instance.air.FlipSpeed))
                {
                    __instance.air.FlipSpeed = flipSpeed;
                    __instance.air.flipWindow.Restart(0.3f);
                }
                // The invert velocity is set when none is stored yet, or when the input is
                // positive and larger in size than the stored value; Mathf.Sign counts 0 as
                // positive here too. ForwardLoad flips the sign before clamping. For example, an
                // input of 3 with ForwardLoad and a maximum of 2 gives -2.
                if (Mathf.Abs(__instance.air.InvertVel) == 0f || ((Mathf.Sign(invertInput) == Mathf.Sign(1f) && Mathf.Abs(invertInput) > Mathf.Abs(__instance.air.InvertVel))))
                {
                    __instance.air.InvertVel = Mathf.Clamp(loadSign * invertInput, -Main.Settings.FlipSettings.MaxInvertVel, Main.Settings.FlipSettings.MaxInvertVel);
                }
                // Without a pop, everything resets once the 0.3 s window runs out.
                if (!p_popped && __instance.air.flipWindow.Ended)
                {
                    __instance.air.FlipSpeed = 0f;
                    __instance.air.InvertVel = 0f;
                    __instance.air.FlipDetected = false;
                    __instance.animation.Released = false;
                    __instance.animation.FlipAxis = 0f;
                    __instance.animation.FlipAxisTarget = 0f;
                }
                return false;
            }
        }

        /// <summary>
        /// Replaces GetManualTarget. It returns a board rotation tilted nose-up or tail-up from the
        /// ground plane by 15 degrees plus the stick-driven manual angle, and it updates braking
        /// friction and the bail flag as a side effect.
        /// </summary>
        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.GetManualTarget), new Type[] { typeof(bool), typeof(float), typeof(float), typeof(float), typeof(float), typeof(float) })]
        public static class GetManualTargetPatch
        {
            // Rewritten at the start of every braking check, so it only holds the result of the
            // latest call.
            static bool IsBraking;
            // Public static bail request for manuals. It is only set to true here.
            public static bool ForceBail;

            static bool Prefix(PlayerData __instance, ref bool p_manual, ref float p_manualAxis, ref float p_secondaryAxis, ref float p_swivel, ref float p_factorManual, ref float p_factorSecondary, ref Quaternion __result)
            {
                // For example, a manual axis of 1 with no secondary input gives 7.5, for a
                // 22.5-degree tilt; an axis of 0.5 gives 0. A secondary axis of 1 with a
                // MaxManualAngle of 10 adds 10, giving 17.5.
                float manualAngle = (Mathf.Abs(p_manualAxis) - 0.5f) * 15f + p_secondaryAxis * Main.Settings.ManualSettings.MaxManualAngle;
                // Flattens the board's forward onto the smoothed ground plane. The cross product
                // then gives the sideways axis that the tilt turns around.
                Vector3 groundForward = Vector3.ProjectOnPlane(__instance.board.forward, __instance.board.LerpedGroundNormal);
                Vector3 tiltAxis = Vector3.Cross(groundForward, __instance.board.LerpedGroundNormal);
                // All three vectors turn by the same angle. p_manual picks the sign of the axis,
                // and so which end of the board rises.
                Vector3 upwards = Quaternion.AngleAxis(15f + manualAngle, p_manual ? tiltAxis : (-tiltAxis)) * __instance.board.LerpedGroundNormal;
                Vector3 forward = Quaternion.AngleAxis(15f + manualAngle, p_manual ? tiltAxis : (-tiltAxis)) * (groundForward);
                Vector3 backward = Quaternion.AngleAxis(15f + manualAngle, p_manual ? tiltAxis : (-tiltAxis)) * (-groundForward);

                // Runs before the result is built, so friction and the bail flag reflect this
                // call's angle.
                CheckForManualBraking(__instance, manualAngle);

                // A board that is backwards looks along the rotated reverse direction, so the
                // target matches the way the board is actually facing.
                if (__instance.board.IsBackwards)
                {
                    __result = Quaternion.LookRotation(backward, upwards);
                    return false;
                }
                else
                {
                    __result = Quaternion.LookRotation(forward, upwards);
                    return false;
                }
            }

            // Above 16 degrees the board slides. It bails only above 7.4 speed, above 19 degrees,
            // and in the manual type that uses the rear for this stance: Normal when riding
            // regular, Nose when switch. Otherwise, braking above 0.3 speed plays the powerslide
            // sound. For example, at 17.5 degrees the board brakes but never bails.
            static void CheckForManualBraking(PlayerData player, float angle)
            {
                if (angle > 16f)
                {
                    IsBraking = true;
                    player.board.FrictionType = FrictionType.Sliding;
                }
                else
                {
                    IsBraking = false;
                    player.board.FrictionType = FrictionType.Normal;
                }

                if (player.board.boardRigidbody.velocity.magnitude > 7.4f && IsBraking && ((player.manual.Type == ManualType.Normal && !player.IsSwitch) || (player.manual.Type == ManualType.Nose && player.IsSwitch)) && angle > 19f)
                {
                    ForceBail = true;
                }
                else if(player.board.boardRigidbody.velocity.magnitude > 0.3f && IsBraking)
                {
                    player.UpdatePowerslideSound();
                }
            }
        }


        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.GrindRotation), new Type[] { typeof(float) })]
        public static class GrindRotationPatch
        {
            // Replaces GrindRotation. It detects blunts, eases the vertical and horizontal stick
            // offsets toward their targets, rotates the board with them and smooths the result
            // toward the grind rotation.
            static bool Prefix(PlayerData __instance, ref float lerpSpeed)
            {
                // The board forward is projected but not normalized, so tilting the board out of
                // the skater's horizontal plane also lowers this alignment value.
                float alignment = Mathf.Abs(Vector3.Dot(Vector3.ProjectOnPlane(__instance.board.boardRigidbody.forward, __instance.skater.skaterRigidbody.up), __instance.grind.splineDirection));
                // A blunt needs two wheels down and the board running mostly across the rail, with
                // an alignment below 0.4.
                __instance.grind.Blunt = (__instance.board.TwoWheelsDown && alignment < 0.4f);
                // Blunts use a fixed 21-degree limit instead of the MaxAngle setting.
                float maxAngle = __instance.grind.Blunt ? 21f : Main.Settings.GrindSettings.MaxAngle;

                // The target is the sum of both sticks' forward input times maxAngle. For example,
                // both sticks fully forward with a maxAngle of 21 give a target of 42.
                __instance.grind.VerticalLerp = Mathf.Lerp(__instance.grind.VerticalLerp, (__instance.controllerInput.RightStick.ForwardDir + __instance.controllerInput.LeftStick.ForwardDir) * maxAngle, __instance.deltaTime * __instance.settings.grind.verticalSpeed);
                // Left toe input minus right toe input, scaled by PivotTorqueForce, sets the
                // horizontal pivot target.
                __instance.grind.HorizontalLerp = Mathf.Lerp(__instance.grind.HorizontalLerp, (__instance.controllerInput.LeftStick.ToeAxis - __instance.controllerInput.RightStick.ToeAxis) * Main.Settings.GrindSettings.PivotTorqueForce, __instance.deltaTime * __instance.settings.grind.horizontalSpeed);
                __instance.GrindRotateBoard(__instance.grind.HorizontalLerp, __instance.grind.VerticalLerp);
                // Computed after GrindRotateBoard, so it uses grindBoardRotation as it stands
                // after that call.
                __instance.grind.BoardRotationLerped = Quaternion.Slerp(__instance.board.boardRigidbody.rotation, __instance.grindBoardRotation, __instance.deltaTime * lerpSpeed);
                return false;
            }            
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.KickAdd))]
        public static class KickAddPatch
        {
            /// <summary>
            /// Replaces KickAdd. It tops up the total kick to a target set by pop velocity, so
            /// repeated calls add only the difference from what was already applied.
            /// </summary>
            static bool Prefix(PlayerData __instance)
            {
                float fullKickPopVel = 15f;
                float kickRatio = 0;
                // During Pop the ratio is limited to PopKickLeft..PopKickRight. Outside Pop it is
                // limited to ±0.7.
                if (__instance.currentState == PlayerStateEnum.Pop)
                {
                    // Because of the Abs, the ratio is never negative before clamping. For
                    // example, a PopVel of 7.5 over 15 gives 0.5.
                    kickRatio = Mathf.Clamp(Mathf.Abs(__instance.air.PopVel) / fullKickPopVel, Main.Settings.FlipSettings.PopKickLeft, Main.Settings.FlipSettings.PopKickRight);
                }
                else
                {
                    kickRatio = Mathf.Clamp(Mathf.Abs(__instance.air.PopVel) / fullKickPopVel, -0.7f, 0.7f);
                }
                float kickBudget = 1.1f;
                if (__instance.air.WasGrindingOnPop)
                {
                    // A pop from a grind halves the budget, from 1.1 to 0.55.
                    kickBudget *= 0.5f;
                }
                // KickAddSoFar ends at budget × (1 − ratio). For example, a ratio of 0.5 gives
                // 0.55 on the first call and 0 on the next, if the ratio has not changed. A rising
                // ratio makes the kick negative.
                float kick = kickBudget - kickBudget * kickRatio - __instance.air.KickAddSoFar;
                __instance.air.KickAddSoFar += kick;
                __instance.DoKick(kick);
                return false;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.LerpLeftIKOffset), new Type[] { typeof(bool), typeof(bool) })]
        public static class LerpLeftIKOffsetPatch
        {
            // Replaces LerpLeftIKOffset. On the ground it gets the foot offset from the left
            // stick; in the air it aims for zero; a dark catch reshapes either result. It then
            // eases the stored offset toward that target.
            static bool Prefix(PlayerData __instance, ref bool p_lockHorizontal, ref bool p_popping)
            {
                float lerpSpeed = 10f;
                // An exact comparison with 180. SetCatchForwardRotation assigns that literal only
                // for a dark catch.
                bool isDarkCatch = __instance.board.CatchZAngle == 180f;
                Vector3 offset;
                if (!__instance.IsOnGroundState())
                {
                    // Vector3.Lerp clamps its t, so this speed makes the offset reach zero in a
                    // single call for any practical deltaTime.
                    lerpSpeed = 1000000f;
                    offset = Vector3.zero;
                }
                else
                {
                    // The left foot pops when the right stick is not the pop foot. Popping is
                    // switched off during a dark catch.
                    offset = __instance.AdjustFootOffset(__instance.controllerInput.LeftStick.ToeAxis, __instance.controllerInput.LeftStick.ForwardDir, !__instance.controllerInput.IsRightStickPopFoot, p_lockHorizontal, p_popping && !isDarkCatch, __instance.ik.LeftFootOffset);
                }
                if (isDarkCatch)
                {
                    // Applied both on the ground and in the air, so a dark catch in the air
                    // replaces the zero target.
                    offset = XXLController.Instance.ApplyDarkCatchOffset(__instance, offset, __instance.ik.rigidbody.InverseTransformPointNoScale(__instance.ik.ikAnimLeftFootTarget.position), __instance.ik.LeftCatchPosition);
                }
                // At a speed of 10 and a deltaTime of 0.02, each call closes 20 percent of the
                // remaining gap.
                __instance.ik.LeftFootOffset = Vector3.Lerp(__instance.ik.LeftFootOffset, offset, __instance.deltaTime * lerpSpeed);
                return false;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.LerpRightIKOffset), new Type[] { typeof(bool), typeof(bool) })]
        public static class LerpRightIKOffsetPatch
        {
            // Mirrors the left-hand version. Here the right foot pops when IsRightStickPopFoot is
            // true.
            static bool Prefix(PlayerData __instance, ref bool p_lockHorizontal, ref bool p_popping)
            {
                float lerpSpeed = 10f;
                bool isDarkCatch = __instance.board.CatchZAngle == 180f;
                Vector3 offset;
                if (!__instance.IsOnGroundState())
                {
                    lerpSpeed = 1000000f;
                    offset = Vector3.zero;
                }
                else
                {
                    offset = __instance.AdjustFootOffset(__instance.controllerInput.RightStick.ToeAxis, __instance.controllerInput.RightStick.ForwardDir, __instance.controllerInput.IsRightStickPopFoot, p_lockHorizontal, p_popping && !isDarkCatch, __instance.ik.RightFootOffset);
                }
                if (isDarkCatch)
                {
                    offset = XXLController.Instance.ApplyDarkCatchOffset(__instance, offset, __instance.ik.rigidbody.InverseTransformPointNoScale(__instance.ik.ikAnimRightFootTarget.position), __instance.ik.RightCatchPosition);
                }
                __instance.ik.RightFootOffset = Vector3.Lerp(__instance.ik.RightFootOffset, offset, __instance.deltaTime * lerpSpeed);
                return false;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.OnPop), new Type[] { })]
        public static class OnPopPatch
        {
            // Replaces OnPop. It builds the pop impulse, reduces the horizontal velocity and the
            // pop across the board's last flat plane, predicts the landing, and then applies the
            // pop, any advanced-pop extras, the landing correction and the pop sound, in that
            // order.
            static bool Prefix(PlayerData __instance)
            {
                // The direction is halfway between the board-control up and the skater's up,
                // normalized, then scaled by PopForce.
                Vector3 popForce = Vector3.Slerp(__instance.BoardControlRotation.Up(), __instance.skater.skaterRigidbody.up, 0.5f).normalized * __instance.air.PopForce;
                Vector3 flatVelocity = Vector3.ProjectOnPlane(__instance.skater.skaterRigidbody.velocity, Vector3.up);
                // Splits the flat velocity into a part inside the board's last all-wheels-down
                // plane and a remainder that has no component along that in-plane part.
                Vector3 velocityOnPlane = Vector3.ProjectOnPlane(flatVelocity, __instance.board.LastBoardUpWhenAllDown);
                Vector3 velocityOffPlane = Vector3.ProjectOnPlane(flatVelocity, velocityOnPlane);
                Vector3 boardLean = Vector3.ProjectOnPlane(__instance.board.LastBoardUpWhenAllDown, Vector3.up).normalized;
                // A remainder pointing the same way as the board's lean is cut to a quarter.
                if (Vector3.Dot(boardLean, velocityOffPlane) > 0f)
                {
                    velocityOffPlane *= 0.25f;
                }
                // Close to 1 for a flat board and near 0 for one on its side. For example, a board
                // tilted 30 degrees gives about 0.87, so a lean-side remainder ends near 0.22 of
                // its size.
                float uprightness = Vector3.Dot(__instance.board.LastBoardUpWhenAllDown, Vector3.up);
                velocityOffPlane = uprightness * velocityOffPlane;
                // The velocity is rewritten only while the skater is moving upward. The vertical
                // part is kept, and the flat part is rebuilt from the two pieces.
                if (__instance.skater.skaterRigidbody.velocity.y > 0f)
                {
                    __instance.skater.skaterRigidbody.velocity = new Vector3(0f, __instance.skater.skaterRigidbody.velocity.y, 0f) + velocityOnPlane + velocityOffPlane;
                }
                // The pop force gets the same in-plane and off-plane treatment, but only when it
                // points upward.
                Vector3 flatPopForce = Vector3.ProjectOnPlane(popForce, Vector3.up);
                Vector3 popOnPlane = Vector3.ProjectOnPlane(flatPopForce, __instance.board.LastBoardUpWhenAllDown);
                Vector3 popOffPlane = Vector3.ProjectOnPlane(flatPopForce, popOnPlane);
                if (Vector3.Dot(boardLean, popOffPlane) > 0f)
                {
                    popOffPlane *= 0.25f;
                }
                popOffPlane = uprightness * popOffPlane;
                if (popForce.y > 0f)
                {
                    popForce = new Vector3(0f, popForce.y, 0f) + popOnPlane + popOffPlane;
                }
                // The landing prediction runs before any force is applied, so it sees the pop
                // force alone.
                Vector3 landingCorrection = __instance.PredictLanding(popForce);
                if(Main.Settings.SetupSettings.AdvancedPop)
                {
                    Vector3 right = Vector3.ProjectOnPlane(__instance.skater.skaterRigidbody.right, __instance.skater.skaterRigidbody.up);
                    Vector3 forward = Vector3.ProjectOnPlane(__instance.skater.skaterRigidbody.forward, __instance.skater.skaterRigidbody.up);
                    float sidePop = 0;
                    float forwardPop = 0;
                    // Each trigger counts past 0.2. RT is checked second, so it wins when both are
                    // held.
                    if (__instance.controllerInput.LT.value > 0.2f)
                    {
                        sidePop = -1;
                    }
                    if (__instance.controllerInput.RT.value > 0.2f)
                    {
                        sidePop = 1;
                    }
                    // When riding switch, both extra directions are reversed.
                    if(__instance.IsSwitch)
                    {
                        forward = -forward;
                        right = -right;
                    }
                    if(__instance.controllerInput.FlipStick.ForwardDir > 0.9f)
                    {
                        forwardPop = 1;
                    }
                    // The pop and any side or forward extra go in as a single impulse.
                    __instance.skater.skaterRigidbody.AddForce(popForce + right * (sidePop * Main.Settings.SetupSettings.SidePopForce) + forward * (forwardPop * Main.Settings.SetupSettings.ForwardPopForce), ForceMode.Impulse);
                }
                else
                {
                    __instance.skater.skaterRigidbody.AddForce(popForce, ForceMode.Impulse);
                }
                // The landing correction is a separate impulse after the pop. With AutoBanklean
                // off it is zero.
                __instance.skater.skaterRigidbody.AddForce(landingCorrection, ForceMode.Impulse);
                __instance.sound.PlayPopSound(__instance.air.PopVel);
                return false;
            }

        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.PredictLanding), new Type[] { typeof(Vector3) })]
        public static class PredictLandingPatch
        {
            static bool Prefix(PlayerData __instance, ref Vector3 p_popForce, ref Vector3 __result)
            {
                // With auto banklean off, only the trajectory is recast from the skater's velocity
                // plus the pop, and no landing correction force is added.
                if(!Main.Settings.GeneralSettings.AutoBanklean)
                {
                    // Passing false makes this a fresh cast. With Wallrides on, the patched
                    // CastTrajectoryNew resets TrajectoryTimer and sets the duration to the cast
                    // time.
                    __instance.CastTrajectoryNew(__instance.skater.skaterRigidbody.velocity + p_popForce, false);
                    __result = Vector3.zero;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.RotateBoard), new Type[] { typeof(bool), typeof(bool) })]
        public static class RotateBoardPatch
        {
            // Replaces RotateBoard. It advances the buffered rotation on every call, and the flip
            // only when doFlip is true. It then sets the board rotation directly and, on pop, adds
            // upward lift that depends on pitch.
            static bool Prefix(PlayerData __instance, ref bool doPop, ref bool doFlip)
            {
                __instance.AdvanceBufferedRotation();
                if (doFlip)
                {
                    __instance.AdvanceBufferedFlip();
                }
                // The flip roll about the board's z axis is rebuilt from BufferedFlip on each
                // call, scaled by FlipSpeed or, in alternative mode, by 100 × FlipSpeedAlt ×
                // deltaTime.
                __instance.board.boardRigidbody.rotation = __instance.air.BufferedRotation * Quaternion.Euler(0f, 0f, __instance.air.BufferedFlip * (Main.Settings.FlipSettings.AlternativeFlipScoopSpeedMult ? 100.0f * Main.Settings.FlipSettings.FlipSpeedAlt * __instance.deltaTime : Main.Settings.FlipSettings.FlipSpeed));
                if (doPop)
                {
                    // Uses the same clamped pitch as AdvanceBufferedRotation. For example, a
                    // 5-degree pitch is about 0.087 rad, giving a lift of about 0.087 ×
                    // popBoardVelAdd; a pitch of 0 adds none.
                    float pitch = Mathf.Clamp(__instance.air.ForwardSpeed * 500f * __instance.deltaTime, -5f, 5f);
                    float lift = __instance.settings.air.popBoardVelAdd * Mathf.Abs(Mathf.Atan(Mathf.Deg2Rad * pitch));
                    __instance.board.boardRigidbody.AddForce(__instance.skater.skaterRigidbody.up * lift, ForceMode.VelocityChange);
                }
                return false;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.SetBoardTargetToAnimAvoidingCollision), new Type[] { typeof(bool) })]
        public static class SetBoardTargetToAnimAvoidingCollisionPatch
        {
            // Replaces the board target with the animation pose, lowered by GrabBoardOffset in
            // world y and turned 180 degrees when the board is backwards. No collision query is
            // made.
            static bool Prefix(PlayerData __instance, ref bool boardBackwards)
            {
                Vector3 animBoardTargetPosition = __instance.board.AnimBoardTargetPosition;
                // Vector3 is a struct, so this lowers only the local copy; the board's own
                // AnimBoardTargetPosition is left unchanged.
                animBoardTargetPosition.y -= Main.Settings.GrabSettings.GrabBoardOffset;
                Quaternion animBoardTargetRotation = __instance.board.AnimBoardTargetRotation;
                __instance.board.CurrentRotationTarget = boardBackwards ? animBoardTargetRotation * Quaternion.Euler(0f, 180f, 0f) : animBoardTargetRotation;
                __instance.board.CurrentPositionTarget = animBoardTargetPosition;
                return false;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.SetCatchForwardRotation), new Type[] { typeof(bool), typeof(bool), typeof(bool) })]
        public static class SetCatchForwardRotationPatch
        {
            // Replaces SetCatchForwardRotation. It works out a catch up-vector from the board and
            // skater axes, holds it within about 30 degrees of the skater's up, builds the catch
            // rotations, and picks CatchZAngle for dark, primo or normal catches.
            static bool Prefix(PlayerData __instance, ref bool allowDarkCatch, ref bool allowPrimoCatch, ref bool allowNormalCatch)
            {
                // The board's right axis is reversed when the board's up, seen along the skater's
                // forward, is more than 90 degrees from the skater's up, so the cross product
                // below keeps a consistent side.
                Vector3 axis = Mathf.Abs(Vector3.SignedAngle(Vector3.ProjectOnPlane(__instance.board.boardRigidbody.up, __instance.skater.skaterRigidbody.forward), __instance.skater.skaterRigidbody.up, __instance.skater.skaterRigidbody.forward)) > 90
                    ? -__instance.board.boardRigidbody.right : __instance.board.boardRigidbody.right;
                Vector3 catchUp = Vector3.Cross(__instance.board.boardRigidbody.forward, Vector3.ProjectOnPlane(axis, __instance.skater.skaterRigidbody.up));
                // Removes any sideways part, leaving catchUp in the skater's forward-up plane.
                catchUp = Vector3.ProjectOnPlane(catchUp, __instance.skater.skaterRigidbody.right);
                // Beyond 30 degrees, catchUp is projected onto a plane whose normal is the
                // skater's up tilted 60 degrees toward the side catchUp leans to.
                if (Vector3.Angle(catchUp, __instance.skater.skaterRigidbody.up) > 30f)
                {
                    if (Vector3.Angle(catchUp, __instance.skater.skaterRigidbody.forward) < 90f)
                    {
                        Vector3 forwardAngleAxis = Quaternion.AngleAxis(-60f, __instance.skater.skaterRigidbody.right) * __instance.skater.skaterRigidbody.up;
                        catchUp = Vector3.ProjectOnPlane(catchUp, forwardAngleAxis);
                    }
                    else
                    {
                        Vector3 backAngleAxis = Quaternion.AngleAxis(60f, __instance.skater.skaterRigidbody.right) * __instance.skater.skaterRigidbody.up;
                        catchUp = Vector3.ProjectOnPlane(catchUp, backAngleAxis);
                    }
                }
                Vector3 forward = Vector3.ProjectOnPlane(__instance.board.boardRigidbody.forward, catchUp);
                // catchForward also has its part along the skater's right removed before it is
                // projected back onto the catch plane, so it points along the skater's forward-up
                // plane.
                Vector3 catchForward = Vector3.ProjectOnPlane(Vector3.ProjectOnPlane(forward, __instance.skater.skaterRigidbody.right), catchUp);
                __instance.BoardCatchRotation = Quaternion.LookRotation(forward, catchUp);
                __instance.BoardCatchForwardRotation = Quaternion.LookRotation(catchForward, catchUp);
                if (allowDarkCatch)
                {
                    __instance.board.CatchZAngle = 180f;
                }
                else if(allowPrimoCatch)
                {
                    // The primo side and board direction pick ±90. If primo is allowed but neither
                    // side qualifies, CatchZAngle keeps its earlier value.
                    if(Main.XXLController.CanPrimoLeft())
                    {
                        __instance.board.CatchZAngle = __instance.GetBoardBackwards() ? - 90 : 90;
                    }
                    else if(Main.XXLController.CanPrimoRight())
                    {
                        __instance.board.CatchZAngle = __instance.GetBoardBackwards() ? 90 : -90;
                    }
                }
                else
                {
                    __instance.board.CatchZAngle = 0f;
                }
                return false;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.SetLeftFootCatchPosition))]
        public static class SetLeftFootCatchPositionPatch
        {
            /// <summary>
            /// Only an exact 180 gives a Dark catch position. Primo angles of ±90 and the normal 0
            /// all give Normal.
            /// </summary>
            static bool Prefix(PlayerData __instance)
            {
                if (__instance.board.CatchZAngle != 180f)
                {
                    __instance.ik.LeftCatchPosition = CatchPosition.Normal;
                    return false;
                }
                __instance.ik.LeftCatchPosition = CatchPosition.Dark;
                return false;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.SetRightFootCatchPosition))]
        public static class SetRightFootCatchPositionPatch
        {
            /// <summary>
            /// Same rule as the left foot, applied to RightCatchPosition.
            /// </summary>
            static bool Prefix(PlayerData __instance)
            {
                if (__instance.board.CatchZAngle != 180f)
                {
                    __instance.ik.RightCatchPosition = CatchPosition.Normal;
                    return false;
                }
                __instance.ik.RightCatchPosition = CatchPosition.Dark;
                return false;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.StopFlip), new Type[] { typeof(bool), typeof(bool) })]
        public static class StopFlipPatch
        {
            // Replaces StopFlip. It leaves flip mode, sets the catch rotation with settings-gated
            // dark and primo checks, updates the board's backwards state, and resets the flip
            // flags and timer.
            static bool Prefix(PlayerData __instance, ref bool allowDarkCatch, ref bool allowPrimoCatch)
            {
                __instance.LeaveFlipMode();
                __instance.SetCatchForwardRotation(Main.Settings.CatchSettings.DarkCatch && XXLController.Instance.CheckDarkCatchUpAngle(), Main.Settings.CatchSettings.PrimoCatch && XXLController.Instance.CheckForPrimoEnter(), true);
                bool isBackwards = __instance.board.IsBackwards;
                __instance.board.IsBackwards = __instance.GetBoardBackwards();
                // If the backwards state changed while a grab is held, every grab point is
                // mirrored so the hands stay on the same spot of the board. The animation blends
                // are then refreshed.
                if (isBackwards != __instance.board.IsBackwards && __instance.grab.Hand != GrabHand.None)
                {
                    __instance.grab.RightGrabPoint = -__instance.grab.RightGrabPoint;
                    __instance.grab.LeftGrabPoint = -__instance.grab.LeftGrabPoint;
                    __instance.animation.GrabPoint = -__instance.animation.GrabPoint;
                    __instance.animation.GrabPointTarget = -__instance.animation.GrabPointTarget;
                    Main.XXLController.UpdateAnimGrabBlends(__instance);
                }
                // The hand IK target is updated before the grab offsets, which are then recomputed
                // for both hands.
                __instance.UpdateHandIKTarget();
                __instance.animation.LeftGrabOffset = Main.XXLController.GetOffset(__instance, false, __instance.LeftGrabPoint, __instance.AnimLeftShoulderPos, __instance.ik.LeftShoulderWeight);
                __instance.animation.RightGrabOffset = Main.XXLController.GetOffset(__instance, true, __instance.RightGrabPoint, __instance.AnimRightShoulderPos, __instance.ik.RightShoulderWeight);
                __instance.animation.Released = false;
                __instance.air.FlipDetected = false;
                __instance.air.releasedTimer.Stop();
                return false;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.Update))]
        public static class UpdatePatch
        {
            /// <summary>
            /// This prefix returns void, so the game's Update always runs afterwards. Any value set
            /// on these four game settings elsewhere is overwritten on every update.
            /// </summary>
            static void Prefix(PlayerData __instance)
            {
                __instance.settings.push.topSpeed = Main.Settings.GeneralSettings.TopSpeed;
                __instance.settings.pump.pumpForce = Main.Settings.TransitionSettings.PumpForce;
                __instance.settings.pump.autoPumpForce = Main.Settings.TransitionSettings.AutoPumpForce;
                __instance.settings.push.pushForce = Main.Settings.GeneralSettings.PushForce;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.UpdateGrab))]
        public static class UpdateGrabPatch
        {
            /// <summary>
            /// With Grabs off, the game's UpdateGrab is skipped completely, so no grab starts or
            /// stops and hand weights stay where they are. With DoublePressGroundGrabs off, the
            /// game's own UpdateGrab runs.
            /// </summary>
            static bool Prefix(PlayerData __instance)
            {
                if (!Main.Settings.GrabSettings.Grabs)
                {
                    return false;
                }
                if (Main.Settings.GrabSettings.DoublePressGroundGrabs)
                {
                    // On the ground a grab needs a double-press-and-hold, and letting go ends it.
                    // GrabHand is a flag set, so each hand is tested and started on its own.
                    if (IsGrounded(__instance))
                    {
                        if (PlayerController.Main.gameplay.inputController.rewiredPlayer.GetButtonDoublePressHold("LB"))
                        {
                            if ((__instance.grab.Hand & GrabHand.Left) == GrabHand.None)
                            {
                                __instance.StartGrab(GrabHand.Left);
                            }
                        }
                        else if ((__instance.grab.Hand & GrabHand.Left) != GrabHand.None)
                        {
                            __instance.StopGrabOnSide(GrabHand.Left);
                        }
                        if (PlayerController.Main.gameplay.inputController.rewiredPlayer.GetButtonDoublePressHold("RB"))
                        {
                            if ((__instance.grab.Hand & GrabHand.Right) == GrabHand.None)
                            {
                                __instance.StartGrab(GrabHand.Right);
                            }
                        }
                        else if ((__instance.grab.Hand & GrabHand.Right) != GrabHand.None)
                        {
                            __instance.StopGrabOnSide(GrabHand.Right);
                        }
                    }

                    // In the air a plain hold is enough. In states that count as neither grounded
                    // nor in the air, grabs do not start or stop, but the weights below still
                    // move.
                    if (IsInAir(__instance))
                    {
                        if (PlayerController.Main.gameplay.inputController.rewiredPlayer.GetButton("LB"))
                        {
                            if ((__instance.grab.Hand & GrabHand.Left) == GrabHand.None)
                            {
                                __instance.StartGrab(GrabHand.Left);
                            }
                        }
                        else if ((__instance.grab.Hand & GrabHand.Left) != GrabHand.None)
                        {
                            __instance.StopGrabOnSide(GrabHand.Left);
                        }
                        if (PlayerController.Main.gameplay.inputController.rewiredPlayer.GetButton("RB"))
                        {
                            if ((__instance.grab.Hand & GrabHand.Right) == GrabHand.None)
                            {
                                __instance.StartGrab(GrabHand.Right);
                            }
                        }
                        else if ((__instance.grab.Hand & GrabHand.Right) != GrabHand.None)
                        {
                            __instance.StopGrabOnSide(GrabHand.Right);
                        }
                    }

                    float leftTarget = ((__instance.grab.Hand & GrabHand.Left) == GrabHand.Left) ? 1f : 0f;
                    // Each hand weight moves toward 1 while that hand grabs and toward 0
                    // otherwise, at its own speed per second.
                    __instance.ik.LeftHandWeight = Mathf.MoveTowards(__instance.ik.LeftHandWeight, leftTarget, __instance.deltaTime * __instance.ik.LeftHandWeightSpeed);
                    float rightTarget = ((__instance.grab.Hand & GrabHand.Right) == GrabHand.Right) ? 1f : 0f;
                    __instance.ik.RightHandWeight = Mathf.MoveTowards(__instance.ik.RightHandWeight, rightTarget, __instance.deltaTime * __instance.ik.RightHandWeightSpeed);
                    // offsetBlend rises from 0 to 1 as the higher weight goes from 0.8 to 1.
                    // For example, a weight of 0.9 gives 0.5.
                    float offsetBlend = Mathf.Clamp01((Mathf.Max(__instance.ik.LeftHandWeight, __instance.ik.RightHandWeight) - 0.8f) / 0.2f);
                    // The IK offset is cleared when a foot is on the board, when the blend is
                    // almost full, or when it is almost empty and nothing is grabbed.
                    if (__instance.skater.AnyFootOnBoard || (offsetBlend > 0.999f || (offsetBlend < 1E-06f && __instance.grab.Hand == GrabHand.None)))
                    {
                        __instance.ik.HandIKOffsetRotation = Quaternion.identity;
                    }
                    else
                    {
                        // After release, the predicted board rotation is used. Otherwise the
                        // animation board rotation is used, turned 180 degrees if the board is
                        // backwards. It is taken relative to the board rigidbody and blended
                        // toward identity.
                        Quaternion boardRotation = __instance.animation.Released ? __instance.GetBoardRotationPrediction() : (__instance.ik.animBoardRotation * Quaternion.Euler(0f, __instance.board.IsBackwards ? 180f : 0f, 0f));
                        __instance.ik.HandIKOffsetRotation = Quaternion.Slerp(__instance.board.boardRigidbody.InverseTransformRotation(boardRotation), Quaternion.identity, offsetBlend);
                    }
                    // Offsets are only recomputed while a hand has visible weight, using the
                    // controller's grab points and shoulder positions.
                    if (__instance.ik.LeftHandWeight > 0.001f)
                    {
                        __instance.animation.LeftGrabOffset = Main.XXLController.GetOffset(__instance, false, Main.XXLController.LeftGrabPoint, Main.XXLController.LeftShoulderPos, __instance.ik.LeftShoulderWeight);
                    }
                    if (__instance.ik.RightHandWeight > 0.001f)
                    {
                        __instance.animation.RightGrabOffset = Main.XXLController.GetOffset(__instance, true, Main.XXLController.RightGrabPoint, Main.XXLController.RightShoulderPos, __instance.ik.RightShoulderWeight);
                    }
                    return false;
                }
                return true;
            }

            static bool IsGrounded(PlayerData player)
            {
                // Eight states count as grounded for double-press grabs.
                return player.currentState == PlayerStateEnum.Default || player.currentState == PlayerStateEnum.CrewBoosting || player.currentState == PlayerStateEnum.Landing
                    || player.currentState == PlayerStateEnum.Cracking || player.currentState == PlayerStateEnum.BrakeStart || player.currentState == PlayerStateEnum.Braking
                    || player.currentState == PlayerStateEnum.BrakeStop || player.currentState == PlayerStateEnum.FlipAnim;
            }

            static bool IsInAir(PlayerData player)
            {
                // Flip counts only while the flip is undetected or not yet released. KickFlip,
                // PoppingOffLip and LateFlip always count.
                return (player.currentState == PlayerStateEnum.Flip && (!player.air.FlipDetected || !player.animation.Released) || (player.currentState == PlayerStateEnum.KickFlip || player.currentState 
                    == PlayerStateEnum.PoppingOffLip)) || player.currentState == PlayerStateEnum.LateFlip;
            }
        }

        [HarmonyPatch(typeof(PlayerData), nameof(PlayerData.BoardTargetPosition), MethodType.Getter)]
        public static class BoardTargetPositionPatch
        {
            /// <summary>
            /// Overrides the BoardTargetPosition getter. While flipping after release, it lowers
            /// the board-control position by BoardOffset in world y and adds a pivot point set by
            /// TargetPositionLerp: 0 gives the front pivot centre and 1 the back. In every other
            /// case the game's getter runs.
            /// </summary>
            static bool Prefix(PlayerData __instance, ref Vector3 __result)
            {
                if ((__instance.currentState == PlayerStateEnum.Flip || __instance.currentState == PlayerStateEnum.LateFlip) && __instance.animation.Released)
                {
                    Vector3 boardControlPosition = __instance.BoardControlPosition;
                    boardControlPosition.y -= Main.Settings.FlipSettings.BoardOffset;
                    __result = boardControlPosition + __instance.BoardControlRotation * Vector3.Lerp(__instance.LocalFrontPivotCenter, __instance.LocalBackPivotCenter, __instance.tweak.TargetPositionLerp);
                    return false;
                }
                return true;
            }
        }
    }
}
