/*
 * Tests the mod's in-game menu and its mod manager page by driving the stub engine frame by frame.
 * Click and Set queue a GUI input, ModFixture.Frame runs one frame and returns the lines drawn,
 * and the asserts check that text along with Main.Settings, Physics.gravity and the player's
 * settings. The constructor resets the settings and closes the menu, so each test opens it with F8
 * from the same state. ModManagerPage stands in for the mod manager's window and calls the entry's
 * OnGUI. The class is in xUnit's Mod collection, whose tests do not run in parallel with each
 * other, and it receives the shared ModFixture through its constructor.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using XLMod.Controller;
using XLMod.Data.Enums;

namespace XLMod.Tests
{
    [Collection("Mod")]
    public class MenuTests
    {
        readonly ModFixture mod;
        /// <summary>
        /// xUnit builds a new instance for each test, so this finds the one live UIController each
        /// time; Single throws if there is none or more than one.
        /// </summary>
        readonly UIController ui = EngineLoop.Behaviours.OfType<UIController>().Single();

        public MenuTests(ModFixture mod)
        {
            this.mod = mod;
            // Fresh defaults, a closed menu and no tab, so the first F8 frame shows the tab list
            // whatever an earlier test changed.
            Main.Settings = new Settings();
            ui.showMainMenu = false;
            ui.SetCurrentTabToNull();
        }

        /// <summary>
        /// A queued click is only taken in the next frame's GUI passes, because BeginFrame moves
        /// the queue into pending, so the helper runs that frame and returns its lines.
        /// </summary>
        static string[] Click(string label)
        {
            GUI.Click(label);
            return ModFixture.Frame();
        }

        static string[] Set(string label, string value)
        {
            GUI.Set(label, value);
            return ModFixture.Frame();
        }

        [Fact]
        public void MenuOpensTabsEditsAndCloses()
        {
            string[] drawn = ModFixture.Frame(KeyCode.F8);
            Assert.True(Cursor.visible);
            Assert.Equal("== XLMOD ==", drawn[0]);
            // The ten tab buttons follow the title in order; the brackets come from the way Button
            // draws its label.
            Assert.Equal(new[] { "GENERAL", "SETUP", "CATCH", "FLIPS", "GRINDS", "MANUALS", "PRIMOS", "GRABS", "TRANSITION", "WALLRIDES" },
                drawn.Skip(1).Take(10).Select(line => line.Trim('[', ']')));

            drawn = Click("CATCH");
            Assert.Contains("== XLMOD 1.2.3 ==", drawn);
            Assert.Contains("CATCH SETTINGS", drawn);
            Assert.Contains("Catch Mode: Auto", drawn);

            drawn = Click(">");
            Assert.Equal(CatchMode.Manual, Main.Settings.CatchSettings.CatchModeEnum);
            Assert.Contains("Catch Mode: Manual", drawn);

            drawn = Click("FLIPS");
            Assert.Contains("FLIP SETTINGS", drawn);
            drawn = Click("X");
            Assert.DoesNotContain("== XLMOD 1.2.3 ==", drawn);
            Assert.Contains("== XLMOD ==", drawn);

            // A second click on the open tab's button closes it again, so GRAB SETTINGS is gone.
            Click("GRABS");
            drawn = Click("GRABS");
            Assert.DoesNotContain("GRAB SETTINGS", drawn);

            // Pressing F8 again hides the menu: nothing is drawn and the cursor is hidden.
            Assert.Empty(ModFixture.Frame(KeyCode.F8));
            Assert.False(Cursor.visible);
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            ModFixture.Frame(KeyCode.F8);
            Click("GENERAL");
            Set("Gravity", "-20");
            // Auto Respawn starts on, so one click turns it off; the two right arrows then step
            // Catch Mode from Auto to Manual to Realistic.
            Click("Auto Respawn");
            Click("CATCH");
            Click(">");
            Click(">");
            mod.Entry.OnSaveGUI(mod.Entry);

            // The next start reads them back, as Main.Load does.
            Settings read = UnityModManagerNet.UnityModManager.ModSettings.Load<Settings>(mod.Entry);
            Assert.Equal(-20f, read.GeneralSettings.Gravity);
            Assert.False(read.GeneralSettings.AutoRespawn);
            Assert.Equal(CatchMode.Realistic, read.CatchSettings.CatchModeEnum);
            // F8 is the default menu key, since the constructor set fresh settings, and it
            // survives the round trip.
            Assert.Equal(KeyCode.F8, read.Menu.keyCode);
        }

        [Fact]
        public void ModManagerPageTogglesDebuggingAndStreamerMode()
        {
            ModManagerPage.Show(mod.Entry);
            // Both clicks are queued before the single frame; the labels differ, so each one is
            // taken by its own control.
            GUI.Click("Debugging");
            GUI.Click("Streamer Mode");
            string[] drawn = ModFixture.Frame();
            // The page stays among the live behaviours, so clearing Entry stops it from drawing
            // the mod's page in later frames.
            ModManagerPage.Entry = null;
            Assert.True(Main.Settings.Debugging);
            Assert.True(Main.Settings.StreamerMode);
            Assert.Contains("[x] Debugging", drawn);
        }

        /// <summary>The mod manager's window, which draws the mod's page while it is open.</summary>
        public class ModManagerPage : MonoBehaviour
        {
            public static UnityModManagerNet.UnityModManager.ModEntry Entry;

            public static void Show(UnityModManagerNet.UnityModManager.ModEntry entry)
            {
                // Behaviours are never removed, so only the first call adds a page; later calls
                // just swap Entry.
                if (!EngineLoop.Behaviours.OfType<ModManagerPage>().Any()) new GameObject("UnityModManager").AddComponent<ModManagerPage>();
                Entry = entry;
            }

            void OnGUI()
            {
                if (Entry != null) GUILayout.Window(0, new Rect(), id => Entry.OnGUI(Entry), "Mod Manager");
            }
        }

        [Fact]
        public void GravityReachesTheEngineAndThePlayerInTheSameFrame()
        {
            ModFixture.Frame(KeyCode.F8);
            Click("GENERAL");
            string[] drawn = Set("Gravity", "-20");
            Assert.Contains("Gravity: -20.00 (-30..0)", drawn);
            Assert.Equal(-20f, Physics.gravity.y);
            Assert.Equal(-20f, ModFixture.Player.settings.gravity);
        }

        /// <summary>
        /// Each row puts a mode at one end of its list and checks that one arrow step wraps to the
        /// other end; for example, Catch Mode Flick with &gt; gives Auto.
        /// </summary>
        [Theory]
        [InlineData("CATCH", "Catch Mode", "Auto", "<", "Flick")]
        [InlineData("CATCH", "Catch Mode", "Flick", ">", "Auto")]
        [InlineData("FLIPS", "Decoupled Board", "Off", "<", "Total")]
        [InlineData("FLIPS", "Decoupled Board", "Total", ">", "Off")]
        [InlineData("FLIPS", "Vertical Scoop", "Off", "<", "RB")]
        [InlineData("FLIPS", "Vertical Scoop", "RB", ">", "Off")]
        [InlineData("SETUP", "Baby Pop", "Off", "<", "BothSticks")]
        [InlineData("SETUP", "Baby Pop", "BothSticks", ">", "Off")]
        public void ModeArrowsWrapAround(string tab, string field, string from, string arrow, string to)
        {
            ModFixture.Frame(KeyCode.F8);
            Click(tab);
            Set(field, from);
            // Vertical Scoop's arrows are the second ones of the Flip tab.
            string[] drawn = Click(field == "Vertical Scoop" ? arrow + "#2" : arrow);
            Assert.Contains($"{field}: {to}", drawn);
        }

        [Fact]
        public void PopTypeArrowsWrapAroundWithIndividualPop()
        {
            ModFixture.Frame(KeyCode.F8);
            Click("SETUP");
            Click("Individual Pop");
            // From the default, < gives Fakie and > then steps back to Ollie.
            Assert.Contains("Pop Type: Fakie", Click("<"));
            Assert.Contains("Pop Type: Ollie", Click(">"));
        }

        [Fact]
        public void SlidersClampToTheirRange()
        {
            ModFixture.Frame(KeyCode.F8);
            Click("GENERAL");
            // 5 is above the slider's top of 0, so it becomes 0; 3 is below Max Angular Velocity's
            // minimum, so it becomes 7.
            Set("Gravity", "5");
            Assert.Equal(0f, Main.Settings.GeneralSettings.Gravity);
            Set("Max Angular Velocity", "3");
            Assert.Equal(7f, Main.Settings.GeneralSettings.MaxAngularVelocity);
        }

        [Fact]
        public void ControlsShowOnlyWhileTheirSwitchIsOn()
        {
            ModFixture.Frame(KeyCode.F8);
            // Catch Up Tolerance is hidden in the default Auto mode and appears once Catch Mode is
            // Realistic.
            Assert.DoesNotContain(Click("CATCH"), line => line.StartsWith("Catch Up Tolerance"));
            Assert.Contains(Set("Catch Mode", "Realistic"), line => line.StartsWith("Catch Up Tolerance"));

            string[] drawn = Click("SETUP");
            Assert.DoesNotContain(drawn, line => line.StartsWith("Baby Pop Timer") || line.StartsWith("Pop Type"));
            // Pop Type needs Individual Pop, and Baby Pop Timer needs Baby Pop set to something
            // other than Off; clicking Lock Turning While Wind Up hides Wind Up Turn Speed.
            drawn = Click("Individual Pop");
            Assert.Contains(drawn, line => line.StartsWith("Pop Type"));
            drawn = Set("Baby Pop", "OneStick");
            Assert.Contains(drawn, line => line.StartsWith("Baby Pop Timer"));
            Assert.DoesNotContain(Click("Lock Turning While Wind Up"), line => line.StartsWith("Wind Up Turn Speed"));

            Click("WALLRIDES");
            Assert.Contains(Click("Wallrides"), line => line.StartsWith("Pop Force"));
        }
    }
}
