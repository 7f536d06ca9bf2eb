/*
 * Hooks three methods of GameplayState_Released. Before Exit it resets the shared XXLController
 * state. After each LateUpdate it does one of two things. In realistic catch mode it forces a bail
 * once either of the PlayerDataPatch ForceBail flags is set. In flick catch mode it catches with
 * whichever stick was first seen centred and then pushed past FlickThreshold. Before
 * TransitionToNextState it can move into the custom Primoslide state. The stick-centred flags live
 * on XXLController and stay set across frames until ResetAll clears them.
 */
using HarmonyLib;
using SkaterXL.Gameplay;
using UnityEngine;

namespace XLMod.Patches
{
	public class GameplayState_ReleasedPatch
	{
		[HarmonyPatch(typeof(GameplayState_Released), "Exit")]
		public static class ExitPatch
		{
			static void Prefix(GameplayState_OnBoard __instance)
			{
				// The prefix runs before the original Exit, so the controller state is reset on
				// every way out of this state.
				Controller.XXLController.Instance.ResetAll();
			}
		}

		[HarmonyPatch(typeof(GameplayState_Released), "LateUpdate")]
		public static class LateUpdatePatch
		{
			static void Postfix(GameplayState_OnBoard __instance)
			{
				if (Main.Settings.CatchSettings.CatchModeEnum == XLMod.Data.Enums.CatchMode.Realistic)
				{
					// Either flag is enough to trigger the bail, and both are cleared afterwards,
					// so one detected release produces exactly one bail.
					if (PlayerDataPatch.CheckForLeftCatchReleasePatch.ForceBail == true || PlayerDataPatch.CheckForRightCatchReleasePatch.ForceBail == true)
					{
						__instance.player.animation.ResetAllAnimations();
						__instance.player.StopGrab();
						__instance.ForceBail();
						PlayerDataPatch.CheckForLeftCatchReleasePatch.ForceBail = false;
						PlayerDataPatch.CheckForRightCatchReleasePatch.ForceBail = false;
					}
				}

				if (Main.Settings.CatchSettings.CatchModeEnum == XLMod.Data.Enums.CatchMode.Flick)
				{
					// A stick is armed only after it has passed through centre, and it stays armed
					// on later frames. A push past the threshold on a later frame then triggers
					// the catch.
					if (__instance.player.controllerInput.LeftStick.FlipStickCentered) Controller.XXLController.Instance.LeftStickCentered = true;
					if (__instance.player.controllerInput.RightStick.FlipStickCentered) Controller.XXLController.Instance.RightStickCentered = true;

					if (CanFlickCatchWithLeftStick(Controller.XXLController.Instance.LeftStickCentered))
						__instance.player.CatchLeft(false, false);
					if (CanFlickCatchWithRightStick(Controller.XXLController.Instance.RightStickCentered))
						__instance.player.CatchRight(false, false);
				}
			}

			/// <summary>
			/// Returns true when the stick is armed and the left stick's ForwardDir or ToeAxis is
			/// past FlickThreshold in either direction. For example, with a threshold of 0.5, a
			/// ToeAxis of -0.7 qualifies, while 0.4 on both axes does not. Input is read through
			/// PlayerController.Main, not through the patched instance.
			/// </summary>
			private static bool CanFlickCatchWithLeftStick(bool wasCentered)
			{
				return wasCentered
					 && (PlayerController.Main.gameplay.playerData.controllerInput.LeftStick.ForwardDir > Main.Settings.CatchSettings.FlickThreshold
						 || PlayerController.Main.gameplay.playerData.controllerInput.LeftStick.ForwardDir < -Main.Settings.CatchSettings.FlickThreshold
						 || PlayerController.Main.gameplay.playerData.controllerInput.LeftStick.ToeAxis > Main.Settings.CatchSettings.FlickThreshold
						 || PlayerController.Main.gameplay.playerData.controllerInput.LeftStick.ToeAxis < -Main.Settings.CatchSettings.FlickThreshold);
			}

			/// <summary>
			/// Makes the same test as the left-stick check, using RightStick.
			/// </summary>
			private static bool CanFlickCatchWithRightStick(bool wasCentered)
			{
				return wasCentered
						&& (PlayerController.Main.gameplay.playerData.controllerInput.RightStick.ForwardDir > Main.Settings.CatchSettings.FlickThreshold
							|| PlayerController.Main.gameplay.playerData.controllerInput.RightStick.ForwardDir < -Main.Settings.CatchSettings.FlickThreshold
							|| PlayerController.Main.gameplay.playerData.controllerInput.RightStick.ToeAxis > Main.Settings.CatchSettings.FlickThreshold
							|| PlayerController.Main.gameplay.playerData.controllerInput.RightStick.ToeAxis < -Main.Settings.CatchSettings.FlickThreshold);
			}
		}

		[HarmonyPatch(typeof(GameplayState_Released), "TransitionToNextState")]
		public static class TransitionToNextStatePatch
		{
			static void Prefix(GameplayState_OnBoard __instance)
			{			
				// Only an exact catch angle of +90 or -90 combined with CheckForPrimoEnter moves
				// to Primoslide. The prefix returns void, so the original method still runs
				// afterwards.
				if ((__instance.player.board.CatchZAngle == 90f || __instance.player.board.CatchZAngle == -90f)
					&& Main.XXLController.CheckForPrimoEnter())
				{
					__instance.DoTransition(new CustomGameplayStates.GameplayState_Primoslide());
				}
			}
		}
	}
}
