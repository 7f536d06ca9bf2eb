/*
 * Decoupled choices: off, simple, or total.
 */
namespace XLMod.Data.Enums
{
    public enum DecoupledMode
    {
        Off,
        Simple,
        Total,
    }
}
