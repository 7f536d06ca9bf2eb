/*
 * Holds the mod's whole configuration in one object. It has a settings object per trick area, the
 * debug and streamer toggles, a background colour and the menu key, each starting from the default
 * given here. Main loads it through the mod manager, and the Save override writes this instance
 * back.
 */
using UnityEngine;
using UnityModManagerNet;
using XLMod.Data.Settings;

namespace XLMod
{
    /// <summary>
    /// All of the mod's settings, saved by the mod manager as Settings.xml in the mod folder.
    /// </summary>
    public class Settings : UnityModManager.ModSettings
    {
        public GeneralSettings GeneralSettings = new GeneralSettings();
        public SetupSettings SetupSettings = new SetupSettings();
        public CatchSettings CatchSettings = new CatchSettings();
        public FlipSettings FlipSettings = new FlipSettings();
        public GrindSettings GrindSettings = new GrindSettings();
        public ManualSettings ManualSettings = new ManualSettings();
        public PrimoSettings PrimoSettings = new PrimoSettings();
        public GrabSettings GrabSettings = new GrabSettings();
        public TransitionSettings TransitionSettings = new TransitionSettings();
        public WallrideSettings WallrideSettings = new WallrideSettings();
        public bool Debugging = false;
        public bool StreamerMode = false;
        public Color BGColor = Color.black;
        // F8 opens and closes the menu.
        public KeyBinding Menu = new KeyBinding { keyCode = KeyCode.F8 };

        /// <summary>
        /// Calling the static Save from here makes its type argument Settings, so this class's own
        /// fields are the ones written.
        /// </summary>
        public override void Save(UnityModManager.ModEntry modEntry)
        {
            Save(this, modEntry);
        }
    }
}
