/*
 * Vertical scoop choices: off, auto, LB, or RB.
 */
namespace XLMod.Data.Enums
{
    public enum VerticalScoopMode
    {
        Off,
        Auto,
        LB,
        RB,
    }
}
