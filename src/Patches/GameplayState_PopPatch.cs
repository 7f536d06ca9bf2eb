/*
 * Reworks the pop state to allow late flips, through Harmony patches on GameplayState_Pop. The
 * static PopImpactTimer is shared by every patch here: Enter and Exit reset it to zero, and Update
 * adds frame time to it while LateFlips is on. The fixed-step check reads the timer to decide when
 * a landing or a late pop counts. The per-frame transition check fully replaces the original,
 * whatever the settings, while the fixed-step check replaces the original only when LateFlips is
 * on.
 */
using UnityEngine;
using HarmonyLib;
using SkaterXL.Gameplay;
using SkaterXL.Core;

namespace XLMod.Patches
{
    public class GameplayState_PopPatch
    {
        public static class PopImpact
        {
            /// <summary>
            /// Counts the seconds spent in the pop state. It only grows while LateFlips is enabled.
            /// </summary>
            public static float PopImpactTimer;
        }


        [HarmonyPatch(typeof(GameplayState_Pop), "Enter")]
        public static class EnterPatch
        {
            static void Postfix()
            {
                PopImpact.PopImpactTimer = 0f;
            }
        }

        [HarmonyPatch(typeof(GameplayState_Pop), "Exit")]
        public static class ExitPatch
        {
            static void Postfix()
            {
                PopImpact.PopImpactTimer = 0f;
            }
        }

        [HarmonyPatch(typeof(GameplayState_Pop), "Update")]
        public static class UpdatePatch
        {
            static void Prefix(GameplayState_OnBoard __instance)
            {
                if (Main.Settings.FlipSettings.LateFlips)
                {
                    PopImpact.PopImpactTimer += Time.deltaTime;

                    __instance.player.OnFlipStickUpdate(true);

                    // Clearing WasCentered every frame stops the sticks from counting as
                    // re-centred, so flip input stays live through the whole pop.
                    __instance.player.controllerInput.RightStick.WasCentered = false;
                    __instance.player.controllerInput.LeftStick.WasCentered = false;

                    // Once a flip is detected, both feet leave the board so the board can turn
                    // under the skater.
                    if(__instance.player.air.FlipDetected)
                    {
                        __instance.player.skater.LeftFootOnBoard = false;
                        __instance.player.skater.RightFootOnBoard = false;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(GameplayState_Pop), "CheckForStateTransition")]
        public static class CheckForStateTransitionPatch
        {
            /// <summary>
            /// Always returns false, so the original check never runs. The Extend animation leads
            /// to InAir. Otherwise a grab starts when a grab hand is set, the board is not
            /// released, no flip is detected, and either more than 0.2 s have passed in the state
            /// or the grab was not early.
            /// </summary>
            static bool Prefix(GameplayState_OnBoard __instance, ref bool __result)
            {

                if (__instance.player.animation.skaterAnimState.IsName("Extend"))
                {
                    __instance.player.OnExtendAnimEnter(false);
                    __instance.DoTransition(new GameplayState_InAir());
                    __result = true;

                    return false;
                }
                else if (__instance.player.grab.Hand != GrabHand.None && !__instance.player.animation.Released && (__instance.player.timeInState > 0.2f || !__instance.player.grab.WasEarlyGrab) && !__instance.player.air.FlipDetected)
                {
                    __instance.DoTransition(new GameplayState_Grabs());
                    __result = true;

                    return false;
                }

                __result = false;

                return false;
            }
        }

        [HarmonyPatch(typeof(GameplayState_Pop), "CheckForStateTransitionFixed")]
        public static class CheckForStateTransitionFixedPatch
        {
            static bool Prefix(GameplayState_OnBoard __instance, ref bool __result)
            {
                // With LateFlips off, returning true lets the original fixed check run unchanged.
                if (Main.Settings.FlipSettings.LateFlips)
                {
                    // A wheel touching down with no flip after more than 0.2 s of pop counts as a
                    // landing. For example, touchdown at 0.25 s goes to Impact, while touchdown at
                    // 0.1 s does not.
                    if (__instance.player.board.AnyWheelDown && __instance.player.air.FlipDetected == false && PopImpact.PopImpactTimer > 0.2f)
                    {
                        TransitionToImpact(__instance);
                        __result = true;
                        return false;
                    }

                    // The move to Released needs the scoop input window to be over, and a flip, a
                    // release or a non-zero catch angle. It also needs the flip stick's
                    // PopToeSpeed to be at most 30.
                    if (__instance.player.air.ScoopFlipInputWindowDone && (__instance.player.air.FlipDetected || __instance.player.animation.Released || __instance.player.board.CatchZAngle != 0f) && __instance.player.controllerInput.FlipStick.PopToeSpeed <= 30f)
                    {
                        __instance.player.skater.LeftFootOnBoard = false;
                        __instance.player.skater.RightFootOnBoard = false;
                        __instance.player.ik.FeetLerpTarget = 1f;
                        __instance.DoTransition(new GameplayState_Released());
                        __result = true;
                        return false;
                    }

                    // A second pop can be read after 0.02 s when no flip or release has happened
                    // yet. The timer here is in seconds.
                    if (__instance.player.air.FlipDetected == false && __instance.player.animation.Released == false && __instance.player.CheckForPop(__instance.player.settings.air.shuvitThreshold) && PopImpact.PopImpactTimer > 0.02f)
                    {
                        // Pop values are applied only when the pop stick's augmented toe-axis
                        // velocity is at least 10. For example, at a velocity of 12 the third
                        // argument is doubleShuvMult × 12. The result is set to true, but no new
                        // state is entered.
                        if (GetPopStick(__instance.player).AugmentedToeAxisVel >= 10f)
                        {
                            __instance.player.SetPopValues(true, __instance.player.settings.air.shuvMult, __instance.player.settings.air.doubleShuvMult * GetPopStick(__instance.player).AugmentedToeAxisVel, __instance.player.controllerInput.IsRightStickPopFoot, false, __instance.player.wasGrinding);
                            __instance.player.skater.LeftFootOnBoard = false;
                            __instance.player.skater.RightFootOnBoard = false;
                            __instance.player.ik.FeetLerpTarget = 1f;
                            __result = true;
                        }
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }

            static void TransitionToImpact(GameplayState_OnBoard gameplay)
            {
                // The Ollie and Setup animation flags are cleared before the move, so the impact
                // state does not start with them set.
                gameplay.player.animation.Ollie = false;
                gameplay.player.animation.Setup = false;
                gameplay.DoTransition(new GameplayState_Impact());
            }

            static ControllerData.Stick GetPopStick(PlayerData player)
            {
                // The pop-foot stick is the right stick when IsRightStickPopFoot is true, and the
                // left stick otherwise.
                return player.controllerInput.IsRightStickPopFoot ? player.controllerInput.RightStick : player.controllerInput.LeftStick;
            }
        }
    }
}
