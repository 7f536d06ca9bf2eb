/*
 * Bodyflip choices: off, left stick, or right stick.
 */
namespace XLMod.Data.Enums
{
    public enum BodyflipMode
    {
        Off,
        LS,
        RS,
    }
}
