/*
 * After the game enters the bailed state, the player's auto-respawn delay is set to 2.5 when the
 * mod's AutoRespawn setting is on, and to 999 when it is off.
 */
using SkaterXL.Gameplay;
using HarmonyLib;
using static XLMod.Main;

namespace XLMod.Patches
{
    public class GameplayState_BailedPatch
    {

        [HarmonyPatch(typeof(GameplayState_Bailed), "Enter")]
        public static class EnterPatch
        {
            private static void Postfix(GameplayState_OnBoard __instance)
            {
                // Auto Respawn
                __instance.player.settings.autoRespawnDelay = Main.Settings.GeneralSettings.AutoRespawn ? 2.5f : 999f;
            }
        }

    }
}
