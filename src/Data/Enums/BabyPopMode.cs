/*
 * Baby pop choices: off, one stick, or both sticks.
 */
namespace XLMod.Data.Enums
{
    public enum BabyPopMode
    {
        Off,
        OneStick,
        BothSticks,
    }
}
