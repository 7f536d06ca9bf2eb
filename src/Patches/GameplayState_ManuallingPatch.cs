/*
 * Changes manuals through patches on GameplayState_Manualling. A ForceBail flag held in
 * PlayerDataPatch.GetManualTargetPatch ties them together: Update bails while the flag is set, and
 * Exit clears it, so the next manual starts without it. BeginPop is replaced so that the pop force
 * out of a manual comes from settings.
 */
using HarmonyLib;
using SkaterXL.Gameplay;
using UnityEngine;

namespace XLMod.Patches
{
    public class GameplayState_ManuallingPatch
    {
        [HarmonyPatch(typeof(GameplayState_Manualling), "Exit")]
        public static class ExitPatch
        {
            static void Postfix(GameplayState_OnBoard __instance)
            {
                // Leaving a manual sets the board's friction to the ollie type.
                __instance.player.board.FrictionType = FrictionType.Ollie;
                PlayerDataPatch.GetManualTargetPatch.ForceBail = false;
            }
        }

        [HarmonyPatch(typeof(GameplayState_Manualling), "Update")]
        public static class UpdatePatch
        {
            static void Postfix(GameplayState_OnBoard __instance)
            {
                if (PlayerDataPatch.GetManualTargetPatch.ForceBail)
                {
                    __instance.ForceBail();
                }
            }
        }


        [HarmonyPatch(typeof(GameplayState_Manualling), "BeginPop")]
        public static class BeginPopPatch
        {
            /// <summary>
            /// Returning false skips the original BeginPop. The pop force is ManualPopForce, and
            /// the move to BeginPop comes after all the air and animation values are set.
            /// </summary>
            static bool Prefix(GameplayState_OnBoard __instance)
            {
                __instance.player.animation.PopStrength = 0f;
                __instance.player.air.PopForce = Main.Settings.ManualSettings.ManualPopForce;
                __instance.player.air.ReferenceBoardRotation();
                __instance.player.turn.Multiplier = 1.2f;
                __instance.player.animation.Ollie = true;
                __instance.DoTransition(new GameplayState_BeginPop());

                return false;
            }
        }
    }
}
