/*
 * Menu tabs in display order, with Off first as the closed state.
 */
namespace XLMod.Data.Enums
{
    public enum MenuTabs
    {
        Off,
        Welcome,
        General,
        Catch,
        Setup,
        Flips,
        Grinds,
        Manuals,
        Primos,
        Grabs,
        Transition,
        Wallrides,
        Fixes,
        Debug,
    }
}
