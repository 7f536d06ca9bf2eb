/*
 * Adds a body flip during grabs by postfixing GameplayState_Grabs.Update. While a grab is held,
 * the stick chosen in settings rotates the skater rigidbody directly each frame. Before the first
 * rotation, movement control is switched to the player and any existing spin is cleared. The step
 * size scales with frame time and the BodyflipSpeed setting.
 */
using UnityEngine;
using HarmonyLib;
using SkaterXL.Gameplay;
using XLMod.Data.Enums;

namespace XLMod.Patches
{
    public class GameplayState_GrabsPatch
    {
        [HarmonyPatch(typeof(GameplayState_Grabs), "Update")]
        public static class UpdatePatch
        {
            static void Postfix(GameplayState_OnBoard __instance)
            {
                // With body flip turned off, the grab update keeps the game's own behaviour
                // untouched.
                if (Main.Settings.GrabSettings.BodyflipModeEnum == BodyflipMode.Off) return;

                DoBodyflip(__instance.player);
            }

            /// <summary>
            /// The LS and RS branches are the same apart from the stick they read. The stick must
            /// leave the ±0.1 dead zone on at least one axis before anything happens.
            /// </summary>
            static void DoBodyflip(PlayerData player)
            {
                if (Main.Settings.GrabSettings.BodyflipModeEnum == BodyflipMode.LS)
                {
                    if (player.controllerInput.LeftStick.value.x >= 0.1f ||
                        player.controllerInput.LeftStick.value.x <= -0.1f ||
                        player.controllerInput.LeftStick.value.y <= -0.1f ||
                        player.controllerInput.LeftStick.value.y >= 0.1f)
                    {
                        // Control is taken over only once, and the angular velocity is zeroed at
                        // that moment, so leftover spin does not add to the manual rotation.
                        if (player.MovementMaster != MovementMaster.Player)
                        {
                            player.MovementMaster = MovementMaster.Player;
                            player.skater.skaterRigidbody.angularVelocity = Vector3.zero;
                        }

                        // Horizontal stick input yaws the skater about its local Y axis. For
                        // example, x = 1 at a deltaTime of 0.016 with BodyflipSpeed 10 gives a yaw
                        // step of 1 × 5 × 0.016 × 10 = 0.8 per frame. Vertical input pitches the
                        // skater about its local X axis in the same way.
                        if (player.controllerInput.LeftStick.value.x != 0f)
                            player.skater.skaterRigidbody.Rotate(new Vector3(0.0f, player.controllerInput.LeftStick.value.x * 5f * Time.deltaTime * Main.Settings.GrabSettings.BodyflipSpeed, 0.0f), Space.Self);

                        if (player.controllerInput.LeftStick.value.y != 0f)
                            player.skater.skaterRigidbody.Rotate(new Vector3(player.controllerInput.LeftStick.value.y * 5f * Time.deltaTime * Main.Settings.GrabSettings.BodyflipSpeed, 0, 0.0f), Space.Self);
                    }
                }

                if (Main.Settings.GrabSettings.BodyflipModeEnum == BodyflipMode.RS)
                {
                    if (player.controllerInput.RightStick.value.x >= 0.1f ||
                        player.controllerInput.RightStick.value.x <= -0.1f ||
                        player.controllerInput.RightStick.value.y <= -0.1f ||
                        player.controllerInput.RightStick.value.y >= 0.1f)
                    {
                        if (player.MovementMaster != MovementMaster.Player)
                        {
                            player.MovementMaster = MovementMaster.Player;
                            player.skater.skaterRigidbody.angularVelocity = Vector3.zero;
                        }

                        if (player.controllerInput.RightStick.value.x != 0f)
                            player.skater.skaterRigidbody.Rotate(new Vector3(0.0f, player.controllerInput.RightStick.value.x * 5f * Time.deltaTime * Main.Settings.GrabSettings.BodyflipSpeed, 0.0f), Space.Self);

                        if (player.controllerInput.RightStick.value.y != 0f)
                            player.skater.skaterRigidbody.Rotate(new Vector3(player.controllerInput.RightStick.value.y * 5f * Time.deltaTime * Main.Settings.GrabSettings.BodyflipSpeed, 0, 0.0f), Space.Self);
                    }
                }
            }
        }
    }
}
