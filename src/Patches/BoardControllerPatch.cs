/*
 * A Harmony prefix replaces the board's physics material update while the player is grinding or in
 * the Primo state. It sets the material's dynamic friction from the mod's grind or Primo setting,
 * applies it to the shared material and assigns that material to each board collider. Otherwise
 * the game's own method runs.
 */
using System;
using SkaterXL.Gameplay;
using HarmonyLib;
using UnityEngine;

namespace XLMod.Patches
{
    public class BoardControllerPatch
    {
        [HarmonyPatch(typeof(BoardController), "SetBoardPhysicsMaterial", new Type[] {typeof(PhysicMaterialData)})]
        public static class SetBoardPhysicsMaterialPatch
        {
            private static bool Prefix(BoardController __instance, ref PhysicMaterial ___sharedMaterial, ref PhysicMaterialData material)
            {
                // Grind is checked before Primo, so when both hold, the grind friction is the one
                // used.
                if (PlayerController.Main.gameplay.playerData.IsInGrindState())
                {
                    material.DynamicFriction = Main.Settings.GrindSettings.GrindFriction;
                    material.ApplyTo(___sharedMaterial);
                    foreach (Collider collider in __instance.boardColliders)
                    {
                        collider.material = ___sharedMaterial;
                    }
                    // Returning false skips the game's SetBoardPhysicsMaterial, which would
                    // otherwise apply the unmodified material data.
                    return false;
                } else if (XLMod.Main.XXLController.IsInPrimoState)
                {
                    material.DynamicFriction = Main.Settings.PrimoSettings.PrimoFriction;
                    material.ApplyTo(___sharedMaterial);
                    foreach (Collider collider in __instance.boardColliders)
                    {
                        collider.material = ___sharedMaterial;
                    }
                    return false;
                }
                return true;
            }
        }
    }
}
