/*
 * Three pop strengths (baby, normal, high), stored as a serializable value that SetupSettings
 * keeps once per stance.
 */
using System;
using UnityEngine;

namespace XLMod.Data
{
    [Serializable]
    public class PopData
    {
        public float BabyPopForce = 2.0f;
        public float PopForce = 3.25f;
        public float HighPopForce = 3.75f;
    }
}
