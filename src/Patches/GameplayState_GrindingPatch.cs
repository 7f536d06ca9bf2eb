/*
 * Replaces popping out of a grind, and adds a bail check to the grind state-transition test. Both
 * are Harmony prefixes on GameplayState_Grinding.
 */
using HarmonyLib;
using SkaterXL.Gameplay;
using UnityEngine;
using XLMod.Data.Enums;

namespace XLMod.Patches
{
    public class GameplayState_GrindingPatch
    {
        [HarmonyPatch(typeof(GameplayState_Grinding), "BeginPop")]
        public static class BeginPopPatch
        {
            /// <summary>
            /// Returning false skips the game's own BeginPop. The pop force comes from
            /// GrindPopForce in settings instead of the game's value. The flip stick is updated
            /// with false before the nollie animation flag is set, and the move to BeginPop comes
            /// last, after all the air and animation values.
            /// </summary>
            static bool Prefix(GameplayState_OnBoard __instance)
            {
                __instance.player.OnFlipStickUpdate(false);
                __instance.player.AnimSetNollie();
                __instance.player.air.PopForce = Main.Settings.GrindSettings.GrindPopForce;
                __instance.player.animation.PopStrength = 0f;
                __instance.player.animation.Grind = false;
                __instance.player.air.ReferenceBoardRotation();
                __instance.player.turn.Multiplier = 1.2f;
                __instance.player.animation.Ollie = true;
                __instance.DoTransition(new GameplayState_BeginPop());

                return false;
            }
        }

        [HarmonyPatch(typeof(GameplayState_Grinding), "CheckForStateTransition")]
        public static class CheckForStateTransition
        {
            static void Prefix(GameplayState_OnBoard __instance, ref bool __result)
            {
                // A board caught at exactly +90 or -90 degrees of Z angle forces a bail while
                // grinding.
                if (__instance.player.board.CatchZAngle == 90 || __instance.player.board.CatchZAngle == -90)
                {
                    __instance.ForceBail();
                    __result = true;
                }
            }
        }
    }
}
