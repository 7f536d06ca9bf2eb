/*
 * Replaces the game's logic for falling out of a grind with a Harmony prefix that always returns
 * false. Because of this, the original FallOutOfGrind never runs. The prefix first checks for an
 * exit onto vert coping. Otherwise it settles the board's physics, pushes the skater sideways and
 * up off the rail, and starts the grind cooldown timers. Finally it moves to the in-air state, or
 * to a fresh pop when the board has a non-zero catch angle. The strength of the push comes from
 * the grind settings, so changing GrindBumpOutUpForce or GrindBumpOutSideForce changes how far
 * riders are thrown.
 */
using SkaterXL.Gameplay;
using HarmonyLib;
using SkaterXL.Core;
using System;
using UnityEngine;
using XLMod.Data.Enums;

namespace XLMod.Patches
{
    public class GameplayState_GrindBasePatch
    {
        [HarmonyPatch(typeof(GameplayState_GrindBase), "FallOutOfGrind", new Type[] { typeof(bool) })]
        public static class FallOutOfGrindPatch
        {
            // Returning false skips the original method on every path.
            static bool Prefix(GameplayState_OnBoard __instance, ref bool right)
            {
                // The side is the opposite of the fall direction: falling to the right maps to
                // SideEnteredGrind.Left.
                SideEnteredGrind sideEnteredGrind = right ? SideEnteredGrind.Left : SideEnteredGrind.Right;

                // Only a board with no catch angle can leave by the coping exit. Any caught angle
                // goes on to the bump-out below.
                if (__instance.player.board.CatchZAngle == 0f && __instance.player.IsVertTransition(sideEnteredGrind))
                {
                    __instance.player.grind.SideEntered = sideEnteredGrind;
                    __instance.DoTransition(__instance.player.ExitCopingState);
                    return false;
                }

                // The trucks take on the board's linear velocity, and all four rigidbodies lose
                // their spin, so the bump-out starts from a steady state.
                __instance.player.skater.InitializeSkateRotation();
                __instance.player.board.backTruckRigidbody.velocity = __instance.player.board.boardRigidbody.velocity;
                __instance.player.board.frontTruckRigidbody.velocity = __instance.player.board.boardRigidbody.velocity;
                __instance.player.board.boardRigidbody.angularVelocity = Vector3.zero;
                __instance.player.board.backTruckRigidbody.angularVelocity = Vector3.zero;
                __instance.player.board.frontTruckRigidbody.angularVelocity = Vector3.zero;
                __instance.player.skater.skaterRigidbody.angularVelocity = Vector3.zero;
                __instance.player.animation.Grind = false;

                // The spline's right vector is flattened onto the horizontal plane and normalised,
                // so the push has no vertical part. It is then flipped when the camera does not
                // face forward along the grind.
                Vector3 flatSplinePerp = Vector3.ProjectOnPlane(__instance.player.grind.splineRight, Vector3.up).normalized;

                if (!__instance.player.grind.CamForwards)
                {
                    flatSplinePerp = -flatSplinePerp;
                }

                Vector3 pushDir = right ? flatSplinePerp : -flatSplinePerp;
                bool useTrucks = false;
                Vector3 backTruckOffset = __instance.player.board.backTruckRigidbody.position - __instance.player.board.boardRigidbody.position;
                Vector3 frontTruckOffset = __instance.player.board.frontTruckRigidbody.position - __instance.player.board.boardRigidbody.position;
                Vector3 backTruckToSpline = __instance.player.board.backTruckRigidbody.position - __instance.player.grind.splinePos;
                Vector3 frontTruckToSpline = __instance.player.board.frontTruckRigidbody.position - __instance.player.grind.splinePos;
                Vector3 boardToSpline = __instance.player.board.boardRigidbody.position - __instance.player.grind.splinePos;

                // Only the truck farther from the spline is tested. Extra lift is used when that
                // truck lies on the same side of the spline as the board, points against the push
                // direction, and sits less than 0.04 above the board centre.
                if (backTruckToSpline.sqrMagnitude > frontTruckToSpline.sqrMagnitude)
                {
                    if (Vector3.Dot(backTruckToSpline, boardToSpline) > 0f && Vector3.Dot(backTruckToSpline, pushDir) < 0f && Vector3.Dot(backTruckOffset, Vector3.up) < 0.04f)
                    {
                        useTrucks = true;
                    }
                }
                else if (Vector3.Dot(frontTruckToSpline, boardToSpline) > 0f && Vector3.Dot(frontTruckToSpline, pushDir) < 0f && Vector3.Dot(frontTruckOffset, Vector3.up) < 0.04f)
                {
                    useTrucks = true;
                }

                // The lift factor is 1.8 when a truck hangs over the rail, and 1.25 otherwise.
                float upFactor = useTrucks ? 1.8f : 1.25f;

                //Check our predicted landing point.
                Vector3 bumpVelocity = __instance.player.skater.skaterRigidbody.velocity + __instance.player.skater.skaterRigidbody.up * upFactor + pushDir * 1.2f;
                // The prediction is made from the current velocity plus the planned lift and a
                // push of 1.2 along pushDir.
                Vector3 predictedLanding = __instance.player.PredictLanding(bumpVelocity);

                // The lift factor becomes 2 when the trajectory's ground point is no more than 0.2
                // below the rail. For example, with the spline at y = 1.0 and the ground point at
                // 0.85, the factor is 2.
                if (__instance.player.air.TrajectoryGroundPoint.y >= __instance.player.grind.splinePos.y - 0.2f)
                {
                    upFactor = 2;
                }

                //Bump gets set to our prediction here.
                Vector3 bump = __instance.player.skater.skaterRigidbody.up * upFactor * Main.Settings.GrindSettings.GrindBumpOutUpForce + pushDir * 1.2f * Main.Settings.GrindSettings.GrindBumpOutSideForce + predictedLanding;

                // The same impulse is applied to both the skater and centre-of-mass rigidbodies,
                // so they move together.
                __instance.player.skater.skaterRigidbody.AddForce(bump, ForceMode.Impulse);
                __instance.player.skater.comRigidbody.AddForce(bump, ForceMode.Impulse);

                // Both timers restart here: the grind cooldown for 0.2 and the bumped-out window
                // for 0.5.
                __instance.player.grind.cooldown.Restart(0.2f);
                __instance.player.grind.bumpedOut.Restart(0.5f);

                if (__instance.player.board.CatchZAngle == 0f)
                {
                    __instance.player.animation.CrossFade("Extend", 0.5f);
                    __instance.DoTransition(new GameplayState_InAir());

                    return false;
                }
                else
                {
                    bool boardFacesSplineRight = Vector3.Dot(__instance.player.board.forward, flatSplinePerp) > 0f;
                    // The operator == binds tighter than ^, so this is (not right-stick front
                    // foot) XOR (board faces spline right == right). For example, with the right
                    // stick on the front foot, the board facing spline right, and right true, the
                    // result is false XOR true = true.
                    bool isPopFoot = !__instance.player.controllerInput.IsRightStickFrontFoot ^ boardFacesSplineRight == right;

                    // Sets up a dark-slide style pop. The scoop is shuvMult scaled by
                    // darkSlideBumpOutScoop. Pop force and pop strength are zeroed, so the pop
                    // adds no height.
                    __instance.player.SetPopValues(true, __instance.player.settings.air.shuvMult, __instance.player.settings.air.shuvMult * __instance.player.settings.air.darkSlideBumpOutScoop, isPopFoot, false, true);
                    __instance.player.AnimSetNollie();
                    __instance.player.air.PopForce = 0f;
                    __instance.player.animation.PopStrength = 0f;
                    __instance.player.animation.Grind = false;
                    __instance.player.air.ReferenceBoardRotation();
                    __instance.player.turn.Multiplier = 1.2f;
                    __instance.player.animation.Ollie = true;
                    __instance.DoTransition(new GameplayState_BeginPop());

                    return false;
                }
            }
        }
    }
}
