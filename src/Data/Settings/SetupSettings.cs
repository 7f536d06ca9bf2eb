/*
 * Serializable setup and pop options, plus a separate TransitionSettings class for pump forces.
 */
using System;
using UnityEngine;
using XLMod.Data.Enums;

namespace XLMod.Data.Settings
{
    [Serializable]
    public class SetupSettings
    {
        public BabyPopMode BabyPopModeEnum = BabyPopMode.BothSticks;
        public float BabyPopTimer = 0.1f;
        public bool IndividualPop = false;
        /// <summary>
        /// Each stance has its own PopData instance, all starting at the same 2.0, 3.25 and 3.75
        /// forces, so changing one stance leaves the others untouched.
        /// </summary>
        public PopData DefaultPopData = new PopData();
        public PopData OlliePopData = new PopData();
        public PopData NolliePopData = new PopData();
        public PopData SwitchPopData = new PopData();
        public PopData FakiePopData = new PopData();
        public bool AdvancedPop = false;
        public float ForwardPopForce = 1.5f;
        public float SidePopForce = 1f;
        public float SetupWindupTurnSpeed = 1f;
        public bool LockTurningWhileWindUp = false;
        public bool PopDelay = true;
    }

    /// <summary>
    /// Holds the automatic and manual pump force values.
    /// </summary>
    public class TransitionSettings
    {
        public float AutoPumpForce = 5f;
        public float PumpForce = 0.45f;
    }
}
