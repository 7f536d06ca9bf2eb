/*
 * Catch options: the catch mode and the angle tolerances and threshold for realistic, dark, primo
 * and flick catches, each style with its own switch.
 */
using XLMod.Data.Enums;

namespace XLMod.Data.Settings
{
    public class CatchSettings
    {
        public CatchMode CatchModeEnum = CatchMode.Auto;
        public float RealisticCatchUpTolerance = 40f;
        public bool DarkCatch = false;
        public float DarkCatchTolerance = 30f;
        public bool PrimoCatch = false;
        public float PrimoCatchTolerance = 20f;
        public bool FlickCatch = false;
        public float FlickThreshold = 0.6f;
        }
}
