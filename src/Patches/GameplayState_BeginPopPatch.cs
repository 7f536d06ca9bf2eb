/*
 * Changes the pop as it begins, through Harmony postfixes on the Enter and Exit methods of
 * GameplayState_BeginPop. On Enter, the skater rigidbody's angular velocity cap is set from
 * settings, and then PressureFlip may set a fixed flip speed from a pressed stick. On Exit,
 * VerticalScoop may scale the forward air speed while the player is scooping. Both helpers read
 * Main.Settings each time they are called, so a settings change takes effect on the next pop.
 */
using HarmonyLib;
using SkaterXL.Gameplay;
using UnityEngine;
using XLMod.Data.Enums;

namespace XLMod.Patches
{
    public class GameplayState_BeginPopPatch
    {
        public static class PressureFlip
        {
            /// <summary>
            /// Only one stick is read: the left stick when it is pressed, otherwise the right
            /// stick. A horizontal deflection of at least 0.1 either way picks a speed of ±40.
            /// Deflection inside the ±0.1 dead zone leaves FlipSpeed as it was.
            /// </summary>
            public static void DoPressureFlip(PlayerData player)
            {
                if (Main.Settings.FlipSettings.PressureFlip == false) return;

                if (player.controllerInput.LSB.Pressed)
                {
                    if (player.controllerInput.LeftStick.value.x >= 0.1f)
                    {
                        // A backwards board reverses the sign, so the flip turns the same way
                        // relative to the rider. For example, LSB pressed, x = 0.5 and a backwards
                        // board give -40.
                        if (player.board.IsBackwards)
                        {
                            player.air.FlipSpeed = -40f;
                        }

                        else
                        {
                            player.air.FlipSpeed = 40f;
                        }
                    }

                    else if (player.controllerInput.LeftStick.value.x <= -0.1f)
                    {
                        if (player.board.IsBackwards)
                        {
                            player.air.FlipSpeed = 40f;
                        }

                        else
                        {
                            player.air.FlipSpeed = -40f;
                        }
                    }
                }

                else if (player.controllerInput.RSB.Pressed)
                {
                    if (player.controllerInput.RightStick.value.x >= 0.1f)
                    {
                        if (player.board.IsBackwards)
                        {
                            player.air.FlipSpeed = -40f;
                        }

                        else
                        {
                            player.air.FlipSpeed = 40f;
                        }
                    }

                    else if (player.controllerInput.RightStick.value.x <= -0.1f)
                    {
                        if (player.board.IsBackwards)
                        {
                            player.air.FlipSpeed = 40f;
                        }

                        else
                        {
                            player.air.FlipSpeed = -40f;
                        }
                    }
                }
            }
        }

        public static class VerticalScoop
        {
            /// <summary>
            /// Returns before touching the speed unless XXLController reports a scoop, whatever
            /// mode is chosen.
            /// </summary>
            public static void DoVerticalScoop(PlayerData player)
            {
                if (Controller.XXLController.Instance.IsScooping() == false) return;

                // Verticality adds to a base of 1. For example, Verticality 0.5 gives a multiplier
                // of 1.5, so a ForwardSpeed of 4 becomes 6. Verticality 0 leaves the speed
                // unchanged.
                var scoopMultiplier = 1f + Main.Settings.FlipSettings.Verticality;

                switch (Main.Settings.FlipSettings.VerticalScoopModeEnum)
                {
                    case VerticalScoopMode.Off:
                        return;
                    case VerticalScoopMode.Auto:
                        player.air.ForwardSpeed *= scoopMultiplier;
                        break;
                    // In the LB and RB modes, the scaling needs the named bumper to be held when
                    // the pop state exits.
                    case VerticalScoopMode.LB:
                        if (player.controllerInput.LB.Pressed)
                        {
                            player.air.ForwardSpeed *= scoopMultiplier;
                        }
                        break;
                    case VerticalScoopMode.RB:
                        if (player.controllerInput.RB.Pressed)
                        {
                            player.air.ForwardSpeed *= scoopMultiplier;
                        }
                        break;
                }
            }
        }




        [HarmonyPatch(typeof(GameplayState_BeginPop), "Enter")]
        public static class EnterPatch
        {
            /// <summary>
            /// The angular velocity cap is set before the pressure flip runs. It is read from
            /// PlayerController.Main rather than from __instance.player.
            /// </summary>
            static void Postfix(GameplayState_OnBoard __instance)
            {
                PlayerController.Main.gameplay.skaterController.skaterRigidbody.maxAngularVelocity = Main.Settings.GeneralSettings.MaxAngularVelocity;
                PressureFlip.DoPressureFlip(__instance.player);
            }
        }

        [HarmonyPatch(typeof(GameplayState_BeginPop), "Exit")]
        public static class ExitPatch
        {
            /// <summary>
            /// Runs when BeginPop exits, after the original Exit, so the scaling applies to the
            /// ForwardSpeed that the game has already set.
            /// </summary>
            static void Postfix(GameplayState_OnBoard __instance)
            {
                VerticalScoop.DoVerticalScoop(__instance.player);
            }
        }
    }
}
