/*
 * Serializable global physics and riding values. The gravity default, -9.807, is standard gravity
 * in m/s² pointing down.
 */
using System;
using UnityEngine;

namespace XLMod.Data.Settings
{
    [Serializable]
    public class GeneralSettings
    {
        public float Gravity = -9.807f;
        public float InAirTurnSpeed = 1f;
        public float MaxAngularVelocity = 7f;
        public float PushForce = 7f;
        public float TopSpeed = 8f;
        public bool AutoBanklean = true;
        public bool AutoRespawn = true;
    }
}
