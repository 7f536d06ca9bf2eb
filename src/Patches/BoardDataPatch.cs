/*
 * The board's IsGrounded getter is replaced so the board also counts as grounded whenever the
 * mod's controller reports the Primo state, not only on wheel, dark or primo contact flags.
 */
using SkaterXL.Gameplay;
using HarmonyLib;
using static XLMod.Main;

namespace XLMod.Patches
{
    public class BoardDataPatch
    {

        // Powerslide thru Primoslide
        [HarmonyPatch(typeof(BoardData), "IsGrounded", MethodType.Getter)]
        public static class IsGroundedPatch
        {
            private static bool Prefix(BoardData __instance, ref bool __result)
            {
                __result = (__instance.AnyWheelDown || __instance.darkDown1 || __instance.darkDown2 || __instance.primoDown1 || __instance.primoDown2) || XXLController.IsInPrimoState;
                return false;
            }
        }

    }
}
