using System.IO;
using System.Linq;
using SkaterXL.Core;
using UnityEngine;
using Xunit;
using XLMod.Controller;

namespace XLMod.Tests
{
    [Collection("Mod")]
    public class StartTests(ModFixture mod)
    {
        [Fact]
        public void LoadStartsTheModFromItsFolder()
        {
            Assert.NotNull(Main.XXLController);
            Assert.NotNull(Main.DebugController);
            Assert.Single(EngineLoop.Behaviours.OfType<UIController>());
            Assert.Equal("1.2.3", Main.Version);
            Assert.Equal(mod.Entry.Path, Main.ModFolder);
            // Settings come from the Settings.xml in the mod folder; what it leaves out keeps its default.
            Assert.Equal(12f, mod.Loaded.GeneralSettings.TopSpeed);
            Assert.True(mod.Loaded.StreamerMode);
            Assert.Equal(7f, mod.Loaded.GeneralSettings.PushForce);
            // The patches are applied: the game's grind names are the mod's.
            Assert.Equal("Bs 5050", Grind.GetGrindName(GrindType.BsFiftyFifty));
            Assert.True(AssetBundleHelper.Initialized);

            ModFixture.Frame();
            Assert.StartsWith("It's an official", File.ReadAllText(Path.Combine(mod.Entry.Path, "LevelName.txt")));
        }
    }
}
