/*
 * Replaces the pop and flip-stick handling of the setup state with configurable versions.
 * BabyPopTimer is zeroed on Enter, grows by the player's deltaTime on each Update, and is logged
 * and zeroed on Exit, so during BeginPop it holds how long setup has lasted. OnFlipStickUpdate
 * turns the stick's SetupDir into PopStrength, SetupBlend and WindUp. BeginPop then picks a
 * turning mode from WindUp, computes PopForce from the PopData settings and reduces it while
 * grabbing. Both prefixes return false, so the game's own versions of those two methods never run.
 */
using HarmonyLib;
using SkaterXL.Gameplay;
using UnityEngine;

namespace XLMod.Patches
{
	public class GameplayState_SetupPatch
	{
		public static class BabyPop
		{
			/// <summary>
			/// Holds the seconds spent in setup as a single static value, not one value per player.
			/// </summary>
			public static float BabyPopTimer { get; set; } = 0f;
		}

		[HarmonyPatch(typeof(GameplayState_Setup), "Enter")]
		public static class EnterPatch
		{
			static void Postfix()
			{
				BabyPop.BabyPopTimer = 0f;
			}
		}

		[HarmonyPatch(typeof(GameplayState_Setup), "Exit")]
		public static class ExitPatch
		{
			static void Postfix()
			{
				Main.Log(BabyPop.BabyPopTimer);
				BabyPop.BabyPopTimer = 0f;
			}
		}

		[HarmonyPatch(typeof(GameplayState_Setup), "Update")]
		public static class UpdatePatch
		{
			static void Postfix(GameplayState_OnBoard __instance)
			{
				BabyPop.BabyPopTimer += __instance.player.deltaTime;
			}
		}

		[HarmonyPatch(typeof(GameplayState_Setup), "BeginPop")]
		public static class BeginPopPatch
		{
			static bool Prefix(GameplayState_OnBoard __instance)
			{
				__instance.player.air.BufferedFlip = 0f;
				__instance.player.animation.Ollie = true;
				// The sign of WindUp picks the turning mode when PopStrength is over 0.1: above
				// 0.1 gives Novert and below -0.1 gives PseudoNovert, each with multiplier
				// |WindUp|. Any other case gives InAir with multiplier 1.
				if (__instance.player.animation.WindUp > 0.1f && __instance.player.animation.PopStrength > 0.1f)
				{
					__instance.player.turn.Multiplier = Mathf.Abs(__instance.player.animation.WindUp);
					__instance.player.turn.Mode = TurningMode.Novert;
				}
				else if (__instance.player.animation.WindUp < -0.1f && __instance.player.animation.PopStrength > 0.1f)
				{
					__instance.player.turn.Multiplier = Mathf.Abs(__instance.player.animation.WindUp);
					__instance.player.turn.Mode = TurningMode.PseudoNovert;
				}
				else
				{
					__instance.player.turn.Multiplier = 1f;
					__instance.player.turn.Mode = TurningMode.InAir;
				}
				// PopForce must be set here first, because the grab reductions below scale it.
				CalculatePopForce(__instance.player);

				// When a grab point is far off centre (|GrabPointY| over 0.5), 65% of the force is
				// kept if ForwardLoad differs from GrabPointY > 0, and 10% is kept otherwise. A
				// grab near centre keeps 20%. For example, with ForwardLoad true and GrabPointY
				// 0.8, the two conditions match, so only 10% is kept.
				if (__instance.player.grab.Hand != SkaterXL.Core.HandGrabbingState.None)
				{
					if (Mathf.Abs(__instance.player.animation.GrabPointY) > 0.5f)
					{
						if (__instance.player.air.ForwardLoad ^ __instance.player.animation.GrabPointY > 0f)
						{
							__instance.player.air.PopForce = __instance.player.air.PopForce * 0.65f;
						}
						else
						{
							__instance.player.air.PopForce = __instance.player.air.PopForce * 0.1f;
						}
					}
					else
					{
						__instance.player.air.PopForce = __instance.player.air.PopForce * 0.2f;
					}
				}
				// Returning false below skips the original BeginPop, so the crossfade and
				// transition have to be done here.
				__instance.player.animation.CrossFade("Pop", 0.1f);
				__instance.DoTransition(new GameplayState_BeginPop());
				return false;
			}
		
			/// <summary>
			/// In BothSticks mode, a positive PopStrength lerps from PopForce toward HighPopForce,
			/// and a negative one lerps toward BabyPopForce by its magnitude; -0.5 gives their
			/// midpoint. In the other modes, a negative strength clamps the high-pop lerp to plain
			/// PopForce. OneStick gives a baby pop when setup lasted no longer than the
			/// BabyPopTimer setting.
			/// </summary>
			private static void CalculatePopForce(PlayerData player)
			{
				Data.PopData data = GetCurrentPopData(player);
				if (Main.Settings.SetupSettings.BabyPopModeEnum == Data.Enums.BabyPopMode.BothSticks)
				{
					if (player.animation.PopStrength >= 0)
					{
						player.air.PopForce = Mathf.Lerp(data.PopForce, data.HighPopForce, player.animation.PopStrength);
					}
					else
					{
						player.air.PopForce = Mathf.Lerp(data.PopForce, data.BabyPopForce, -player.animation.PopStrength);
					}
				}
				else if (Main.Settings.SetupSettings.BabyPopModeEnum == Data.Enums.BabyPopMode.OneStick)
				{
					if (BabyPop.BabyPopTimer <= Main.Settings.SetupSettings.BabyPopTimer)
					{
						// Mathf.Lerp clamps t to the range 0 to 1, so a t of 2 yields exactly
						// BabyPopForce.
						player.air.PopForce = Mathf.Lerp(data.PopForce, data.BabyPopForce, 2f);
					}
					else
						player.air.PopForce = Mathf.Lerp(data.PopForce, data.HighPopForce, player.animation.PopStrength);
				}
				else
					player.air.PopForce = Mathf.Lerp(data.PopForce, data.HighPopForce, player.animation.PopStrength);
			}

			/// <summary>
			/// With IndividualPop on, returns the PopData for the current pop type, falling back to
			/// DefaultPopData for any other type. With IndividualPop off, it always returns
			/// DefaultPopData.
			/// </summary>
			public static XLMod.Data.PopData GetCurrentPopData(PlayerData player)
			{
				if (Main.Settings.SetupSettings.IndividualPop)
				{
					switch (player.air.PopType)
					{
						case SkaterXL.Core.PopType.Ollie:
							return Main.Settings.SetupSettings.OlliePopData;
						case SkaterXL.Core.PopType.Nollie:
							return Main.Settings.SetupSettings.NolliePopData;
						case SkaterXL.Core.PopType.Switch:
							return Main.Settings.SetupSettings.SwitchPopData;
						case SkaterXL.Core.PopType.Fakie:
							return Main.Settings.SetupSettings.FakiePopData;
						default:
							return Main.Settings.SetupSettings.DefaultPopData;
					}
				}
				return Main.Settings.SetupSettings.DefaultPopData;
			}
		}

		[HarmonyPatch(typeof(GameplayState_Setup), "OnFlipStickUpdate")]
		public static class OnFlipStickUpdatePatch
		{
			static bool Prefix(GameplayState_OnBoard __instance)
			{
				float targetPopStrength;
				// A SetupDir below -0.1 means wind-up. If turning was RegularVert, it switches to
				// None with a multiplier of 0 or SetupWindupTurnSpeed, depending on
				// LockTurningWhileWindUp. WindUpTimer runs only while |GetWindUp()| is over 0.2.
				if (__instance.player.controllerInput.FlipStick.SetupDir < -0.1f)
				{
					if (__instance.player.turn.Mode == TurningMode.RegularVert)
					{
						if (Main.Settings.SetupSettings.LockTurningWhileWindUp)
						{
							__instance.player.turn.Multiplier = 0f;
						}
						else
						{
							__instance.player.turn.Multiplier = Main.Settings.SetupSettings.SetupWindupTurnSpeed;
						}
						__instance.player.turn.Mode = TurningMode.None;
					}
					// The 1.1 factor saturates early: any |SetupDir| of about 0.91 or more gives
					// full strength 1.
					targetPopStrength = Mathf.Clamp01(1.1f * Mathf.Abs(__instance.player.controllerInput.FlipStick.SetupDir));
					if (Mathf.Abs(__instance.player.GetWindUp()) > 0.2f)
					{
						__instance.player.air.WindUpTimer += __instance.player.deltaTime;
					}
				}
				else if (__instance.player.controllerInput.FlipStick.SetupDir > 0.1f)
				{
					if (__instance.player.turn.Mode == TurningMode.None)
					{
						__instance.player.turn.Multiplier = 0.5f;
						__instance.player.turn.Mode = TurningMode.RegularVert;
					}
					targetPopStrength = -Mathf.Clamp01(1.1f * Mathf.Abs(__instance.player.controllerInput.FlipStick.SetupDir));
					__instance.player.air.WindUpTimer = 0f;
				}
				else
				{
					if (__instance.player.turn.Mode == TurningMode.None)
					{
						__instance.player.turn.Multiplier = 0.5f;
						__instance.player.turn.Mode = TurningMode.RegularVert;
					}
					targetPopStrength = 0f;
					__instance.player.air.WindUpTimer = 0f;
				}
				// Strength jumps up to a larger target at once but eases toward a smaller one at a
				// rate of deltaTime*5, so PopStrength decays gradually after the stick is
				// released.
				if (Mathf.Abs(__instance.player.animation.PopStrength) < Mathf.Abs(targetPopStrength))
				{
					__instance.player.animation.PopStrength = targetPopStrength;
				}
				else
				{
					__instance.player.animation.PopStrength = Mathf.Lerp(__instance.player.animation.PopStrength, targetPopStrength, __instance.player.deltaTime * 5f);
				}
				__instance.player.animation.SetupBlend = Mathf.Lerp(__instance.player.animation.SetupBlend, __instance.player.animation.PopStrength, __instance.player.deltaTime * 10f);
				// WindUp follows the player's wind-up only after 0.2 s of it, clamped to plus or
				// minus SetupBlend. It grows at rate 10 and shrinks at rate 2. A foley sound plays
				// when the wind-up grows faster than 10 per second, at most once every 0.3 s
				// because of the cooldown.
				if (__instance.player.air.WindUpTimer > 0.2f)
				{
					float windUp = __instance.player.GetWindUp();
					float prevWindUp = __instance.player.GetPrevWindUp();
					float windUpSpeed = Mathf.Abs(windUp - prevWindUp) / __instance.player.deltaTime;
					if (Mathf.Abs(windUp) > Mathf.Abs(prevWindUp) && windUpSpeed > 10f && !__instance.player.sound.foleyCooldown.Active)
					{
						__instance.player.sound.foleyCooldown.Restart(0.3f);
						__instance.player.sound.PlayMovementFoleySound(0.3f, true);
					}
					windUp = Mathf.Clamp(windUp, -__instance.player.animation.SetupBlend, __instance.player.animation.SetupBlend);     
					if (Mathf.Abs(__instance.player.animation.WindUp) < Mathf.Abs(windUp))
					{
						__instance.player.animation.WindUp = Mathf.Lerp(__instance.player.animation.WindUp, windUp, __instance.player.deltaTime * 10f);
					}
					else
					{
						__instance.player.animation.WindUp = Mathf.Lerp(__instance.player.animation.WindUp, windUp, __instance.player.deltaTime * 2f);
					}
				}
				// The player's own flip-stick update still runs; returning false skips only the
				// state's original method.
				__instance.player.OnFlipStickUpdate(false);
				return false;
			}
		}
	}
}
