/*
 * Serializable grind values: pop and bump-out forces, friction, maximum angle, and pivot torque.
 */
using System;
using UnityEngine;

namespace XLMod.Data.Settings
{
    [Serializable]
    public class GrindSettings
    {
        public float GrindPopForce = 2f;
        public float GrindBumpOutSideForce = 1f;
        public float GrindBumpOutUpForce = 1f;
        public float GrindFriction = 0.25f;
        public float MaxAngle = 15f;
        public float PivotTorqueForce = 44f;
    }
}
