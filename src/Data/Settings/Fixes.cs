/*
 * Two serializable on/off switches, both off by default.
 */
using System;
using UnityEngine;

namespace XLMod.Data.Settings
{
    [Serializable]
    public class Fixes
    {
        public bool FixAutoRevert = false;
        public bool FixScoopedFlips = false;
    }
}
