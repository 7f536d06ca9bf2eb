/*
 * Serializable flip options: decoupled and vertical scoop modes, board offset, normal and
 * alternative flip and scoop speed multipliers, invert velocity limit, and pop kick values.
 */
using System;
using UnityEngine;
using XLMod.Data.Enums;

namespace XLMod.Data.Settings
{
    [Serializable]
    public class FlipSettings
    {
        public DecoupledMode DecoupledModeEnum = DecoupledMode.Off;
        public float BoardOffset = 0f;
        public bool LateFlips = false;
        public bool AlternativeFlipScoopSpeedMult = false;
        public float FlipSpeed = 1f;
        public float ScoopSpeed = 1f;
        public float FlipSpeedAlt = 1f;
        public float ScoopSpeedAlt = 1f;
        public float MaxInvertVel = 1f;
        /// <summary>
        /// The left and right kick defaults mirror each other in sign, -0.7 and 0.7.
        /// </summary>
        public float PopKickLeft = -0.7f;
        public float PopKickRight = 0.7f;
        public bool PressureFlip = false;
        public VerticalScoopMode VerticalScoopModeEnum = VerticalScoopMode.Off;
        public float Verticality = 0f;
    }
}
