/*
 * Replaces the wall-riding pop. It updates the flip stick, sets the nollie animation and takes
 * PopForce from WallridePopForce. It then zeroes PopStrength, sets the turn multiplier to 1.2 and
 * moves to BeginPop without running the original method.
 */
using HarmonyLib;
using SkaterXL.Gameplay;


namespace XLMod.Patches
{
	public class GameplayState_WallRidingPatch
	{
		[HarmonyPatch(typeof(GameplayState_WallRiding), "BeginPop")]
		public static class BeginPopPatch
		{
			static bool Prefix(GameplayState_OnBoard __instance)
			{
				__instance.player.OnFlipStickUpdate(false);
				__instance.player.AnimSetNollie();
				__instance.player.air.PopForce = Main.Settings.WallrideSettings.WallridePopForce;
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
