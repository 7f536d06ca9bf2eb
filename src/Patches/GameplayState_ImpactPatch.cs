/*
 * Changes how landings are handled, through patches on GameplayState_Impact. On Enter, the landing
 * speed is recorded for the debug display and the setup cooldown may be cut short. In the
 * state-transition check, a board caught at an angle leads to a bail, and a wallridable surface
 * can start a wallride.
 */
using UnityEngine;
using HarmonyLib;
using SkaterXL.Gameplay;
using SkaterXL.Core;

namespace XLMod.Patches
{
    public class GameplayState_ImpactPatch
    {
        [HarmonyPatch(typeof(GameplayState_Impact), "Enter")]
        public static class EnterPatch
        {
            static void Prefix(GameplayState_OnBoard __instance)
            {
                // The speed of the centre-of-mass rigidbody at the moment of impact is stored as
                // ImpactForce.
                Main.DebugController.ImpactForce = PlayerController.Main.gameplay.playerData.skater.comRigidbody.velocity.magnitude;

                // When PopDelay is off, ending setupCooldown at once lets the player set up the
                // next pop without waiting.
                if(Main.Settings.SetupSettings.PopDelay == false)
                {
                    __instance.player.air.setupCooldown.End();
                }
                
                // A board landed upside down, with a catch angle of exactly 180, bails before the
                // impact state runs.
                if (__instance.player.board.CatchZAngle == 180f)
                {
                    __instance.ForceBail();
                }
            }
        }


        [HarmonyPatch(typeof(GameplayState_Impact), "CheckForStateTransition")]
        public static class CheckForStateTransitionPatch
        {
            static void Postfix(GameplayState_OnBoard __instance, ref bool __result)
            {
                // Runs after the original check. Any non-zero catch angle forces a bail and
                // overrides the original result.
                if (__instance.player.board.CatchZAngle != 0f)
                {
                    __instance.ForceBail();
                    __result = true;
                }

                // The wallride check runs even when the bail above has fired.
                if (Main.Settings.WallrideSettings.Wallrides)
                {
                    if (__instance.player.IsGroundWallridable())
                    {
                        __instance.DoTransition(new GameplayState_WallRiding());
                        __result = true;
                    }
                }
            }
        }
    }
}
