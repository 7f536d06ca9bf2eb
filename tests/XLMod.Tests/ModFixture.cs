using System;
using System.IO;
using SkaterXL.Gameplay;
using UnityEngine;
using UnityModManagerNet;
using Xunit;
using XLMod;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XLMod.Tests
{
    /// <summary>
    /// Starts the mod once for the whole run, as the mod manager does: a mod folder with a
    /// Settings.xml written here, then Main.Load, the entry that Info.json names.
    /// </summary>
    public class ModFixture
    {
        public readonly UnityModManager.ModEntry Entry;
        public readonly Settings Loaded;

        public ModFixture()
        {
            string folder = Path.Combine(Path.GetTempPath(), "XLMod.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Settings.xml"),
                "<Settings><GeneralSettings><TopSpeed>12</TopSpeed></GeneralSettings><StreamerMode>true</StreamerMode></Settings>");
            Entry = new UnityModManager.ModEntry { Path = folder, Info = new UnityModManager.ModInfo { Id = "XLMod", Version = "1.2.3" } };
            string entryMethod = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Info.json")))
                .RootElement.GetProperty("EntryMethod").GetString();
            Assert.Equal("XLMod.Main.Load", entryMethod);
            Assert.True(Main.Load(Entry));
            Loaded = Main.Settings;
            PlayerController.Main.gameplay.stateMachine.StartSM();
        }

        public static PlayerData Player => PlayerController.Main.gameplay.playerData;

        /// <summary>Default settings and a new player riding in a new level.</summary>
        public static PlayerData NewPlayer()
        {
            Main.Settings = new Settings();
            Time.deltaTime = 1f / 60f;
            PlayerController.Main.gameplay = new GameplayController();
            Machine.StartSM();
            return Player;
        }

        /// <summary>Enters the state, as the state machine does, and gives it.</summary>
        public static T Enter<T>(T state) where T : GameplayState_OnBoard
        {
            Machine.SetState(state);
            return state;
        }
        public static GameplayStateMachine Machine => PlayerController.Main.gameplay.stateMachine;

        /// <summary>Runs one engine frame, with these keys down, and gives what it drew.</summary>
        public static string[] Frame(params KeyCode[] keys)
        {
            Input.KeysDown.UnionWith(keys);
            EngineLoop.RunFrame();
            return GUI.Drawn.ToArray();
        }
    }

    [CollectionDefinition("Mod")]
    public class ModCollection : ICollectionFixture<ModFixture> { }
}
