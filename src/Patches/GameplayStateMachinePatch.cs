/*
 * Two Harmony prefixes take over the gameplay state machine so it can hold the mod's Primoslide
 * state. SetupDefinition appends the game's state types plus GameplayState_Primoslide to the
 * children list. SetState turns the player's current state enum into a state object, with Primo
 * mapped to Primoslide. Both prefixes return false, so the game's versions are skipped. Any new
 * custom state must therefore be added in both places.
 */
using System;
using System.Collections.Generic;
using SkaterXL.Gameplay;
using XLMod.CustomGameplayStates;
using HarmonyLib;

namespace XLMod.Patches
{
    public class GameplayStateMachinePatch
    {
        // Primoslide
        [HarmonyPatch(typeof(GameplayStateMachine), "SetState", new Type[] { typeof(PlayerData) })]
        public static class SetStatePatch
        {
            // The player is passed by ref but only read. Its currentState picks the state object,
            // and any value not listed in the switch reaches the default branch.
            private static bool Prefix(GameplayStateMachine __instance, ref PlayerData player)
            {
                // This is stored first because the default branch reads and writes the state
                // history through __instance.playerData rather than the parameter.
                __instance.playerData = player;
                // Every state is set here, so the game's own SetState, which has no Primo state,
                // never runs.
                switch (player.currentState)
                {
                    case PlayerStateEnum.Riding:
                        __instance.SetState(new GameplayState_Riding());
                        return false;
                    case PlayerStateEnum.WallRiding:
                        __instance.SetState(new GameplayState_WallRiding());
                        return false;
                    case PlayerStateEnum.Setup:
                        __instance.SetState(new GameplayState_Setup());
                        return false;
                    case PlayerStateEnum.BeginPop:
                        __instance.SetState(new GameplayState_BeginPop());
                        return false;
                    case PlayerStateEnum.Pop:
                        __instance.SetState(new GameplayState_Pop());
                        return false;
                    case PlayerStateEnum.InAir:
                        __instance.SetState(new GameplayState_InAir());
                        return false;
                    case PlayerStateEnum.Released:
                        __instance.SetState(new GameplayState_Released());
                        return false;
                    case PlayerStateEnum.Impact:
                        __instance.SetState(new GameplayState_Impact());
                        return false;
                    case PlayerStateEnum.Slide:
                        __instance.SetState(new GameplayState_Powerslide());
                        return false;
                    case PlayerStateEnum.Manual:
                        __instance.SetState(new GameplayState_Manualling());
                        return false;
                    case PlayerStateEnum.Grind:
                        __instance.SetState(new GameplayState_Grinding());
                        return false;
                    case PlayerStateEnum.EnterCoping:
                        __instance.SetState(new GameplayState_EnterCoping());
                        return false;
                    case PlayerStateEnum.ExitCoping:
                        // ExitCoping is the one case that does not build a fresh state. It hands
                        // over the object held in player.ExitCopingState, so that object is reused
                        // as it stands.
                        __instance.SetState(player.ExitCopingState);
                        return false;
                    case PlayerStateEnum.Grab:
                        __instance.SetState(new GameplayState_Grabs());
                        return false;
                    case PlayerStateEnum.Bail:
                        __instance.SetState(new GameplayState_Bailed());
                        return false;
                    case PlayerStateEnum.Pushing:
                        __instance.SetState(new GameplayState_Pushing());
                        return false;
                    case PlayerStateEnum.Braking:
                        __instance.SetState(new GameplayState_Braking());
                        return false;
                    // Without this case the Primo value would land in default and reset the player
                    // to Riding.
                    case PlayerStateEnum.Primo:
                        __instance.SetState(new GameplayState_Primoslide());
                        return false;
                    case PlayerStateEnum.TutorialMode:
                        __instance.SetState(new GameplayState_Tutorial());
                        return false;
                    // For an unlisted state, no state object is set. The history is reset to
                    // NoState, then Riding current and next, and the machine is restarted with
                    // StartSM.
                    default:
                        __instance.playerData.general.PrevState = PlayerStateEnum.NoState;
                        __instance.playerData.general.CurrentState = PlayerStateEnum.Riding;
                        __instance.playerData.general.NextState = PlayerStateEnum.Riding;
                        __instance.StartSM();
                        return false;
                }
            }
        }

        [HarmonyPatch(typeof(GameplayStateMachine), "SetupDefinition")]
        public static class SetupDefinitionPatch
        {
            /// <summary>
            /// The stateType argument is never read, so these same types are appended to the
            /// caller's list whatever state type is being defined.
            /// </summary>
            private static bool Prefix(ref PlayerStateType stateType, ref List<Type> children)
            {
                children.Add(typeof(GameplayState_Riding));
                children.Add(typeof(GameplayState_WallRiding));
                children.Add(typeof(GameplayState_OnBoard));
                children.Add(typeof(GameplayState_Impact));
                children.Add(typeof(GameplayState_Manualling));
                children.Add(typeof(GameplayState_Setup));
                children.Add(typeof(GameplayState_BeginPop));
                children.Add(typeof(GameplayState_Pop));
                children.Add(typeof(GameplayState_Released));
                children.Add(typeof(GameplayState_InAir));
                children.Add(typeof(GameplayState_Grinding));
                children.Add(typeof(GameplayState_OffBoard));
                children.Add(typeof(GameplayState_Bailed));
                children.Add(typeof(GameplayState_Pushing));
                children.Add(typeof(GameplayState_Braking));
                children.Add(typeof(GameplayState_Grabs));
                children.Add(typeof(GameplayState_EnterCoping));
                children.Add(typeof(GameplayState_ExitCoping));
                children.Add(typeof(GameplayState_ExitCopingOld));
                children.Add(typeof(GameplayState_Powerslide));
                children.Add(typeof(GameplayState_Tutorial));
                // The mod's Primoslide type is registered next to the game's own states. Those are
                // all listed here because returning false skips the game's method that would have
                // added them.
                children.Add(typeof(GameplayState_Primoslide));
                return false;
            }
        }

    }
}
