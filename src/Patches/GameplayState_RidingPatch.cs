/*
 * Resets the shared XXLController state whenever riding begins. After the riding state's own
 * transition check, it forces a bail if the board still has any nonzero catch Z angle.
 */
using SkaterXL.Gameplay;
using HarmonyLib;
using UnityEngine;

namespace XLMod.Patches
{
	class GameplayState_RidingPatch
	{
		[HarmonyPatch(typeof(GameplayState_Riding), "Enter")]
		public static class EnterPatch
		{
			static void Postfix()
			{			
				Controller.XXLController.Instance.ResetAll();
			}
		}

		[HarmonyPatch(typeof(GameplayState_Riding), "CheckForStateTransition")]
		public static class CheckForStateTransition
		{
			static void Postfix(GameplayState_OnBoard __instance)
			{
				if (__instance.player.board.CatchZAngle != 0)
				{
					__instance.ForceBail();
				}		
			}
		}
	}
}
