/*
 * Serializable wallride switch, off by default, and its pop force.
 */
using System;

namespace XLMod.Data.Settings
{
    [Serializable]
    public class WallrideSettings
    {
        public bool Wallrides = false;
        public float WallridePopForce = 2f;
    }
}
