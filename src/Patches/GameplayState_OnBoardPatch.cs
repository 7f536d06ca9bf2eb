/*
 * Holds per-frame logic for the on-board gameplay state, written as static methods that take the
 * state as __instance. Enter resets timers, Update handles input and animation each frame, and
 * FixedUpdate steps the physics in a fixed order. The fixed transition check always returns false.
 */
using HarmonyLib;
using SkaterXL.Gameplay;
using UnityEngine;

namespace XLMod.Patches
{
    public class GameplayState_OnBoardPatch
    {
        public static void Enter(GameplayState_OnBoard __instance)
        {
            __instance.player.general.timeInState = 0f;
            __instance.player.ik.RotLerpTarget = 0f;
        }

        public static void Update(GameplayState_OnBoard __instance)
        {
            __instance.player.Update();
            __instance.player.LerpKneeIkWeight();

            // Left is tested first, so pressing both D-pad sides in the same frame puts the camera
            // on the false side.
            if (__instance.player.controllerInput.DPadLeft.Down)
            {
                __instance.player.camera.SetCameraSide(false);
            }
            else if (__instance.player.controllerInput.DPadRight.Down)
            {
                __instance.player.camera.SetCameraSide(true);
            }

            // Any stance other than Regular reverses the turn input. For example, RT 1.0 and LT
            // 0.25 give 0.75 when Regular and -0.75 otherwise.
            float mult = 1f;

            if (__instance.player.settings.stance != StanceType.Regular)
            {
                mult = -1f;
            }

            __instance.player.SetInAirTurnAnim(mult * (__instance.player.controllerInput.RT.value - __instance.player.controllerInput.LT.value));
        }

        public static void FixedUpdate(GameplayState_OnBoard __instance)
        {
            // The order is: player physics, then rotation, then skater position, then pushing,
            // then the camera. So the camera follows the position computed in the same step.
            __instance.player.FixedUpdate();
            __instance.RotatePlayer();
            __instance.player.UpdateSkaterPosition();
            __instance.player.PushOverTime();
            __instance.player.CameraFixedUpdate();
        }

        public static bool CheckForStateTransitionFixed()
        {
            return false;
        }
    }
}
