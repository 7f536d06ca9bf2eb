/*
 * Serializable manual options: easy mode, pop force, and maximum angle.
 */
using System;

namespace XLMod.Data.Settings
{
    [Serializable]
    public class ManualSettings
    {
        public bool EasyManual = false;
        public float ManualPopForce = 2.5f;
        public float MaxManualAngle = 10f;
    }
}
