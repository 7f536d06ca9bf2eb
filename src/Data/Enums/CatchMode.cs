/*
 * Catch styles: auto, manual, realistic, or flick.
 */
namespace XLMod.Data.Enums
{
    public enum CatchMode
    {
        Auto,
        Manual,
        Realistic,
        Flick
    }
}
