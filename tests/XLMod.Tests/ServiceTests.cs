/*
 * These tests check the mod's work outside riding: streamer-mode text files, custom map
 * assemblies, the debug overlay, decal pipelines, resetting settings and the OnBoard state hooks.
 * Files are read from the mod folder that the fixture created. Each test gets its own new levels
 * folder under the temp path. Text written by an earlier test is cleared in the constructor, so
 * each test reads only what it wrote itself.
 */
using System;
using System.IO;
using System.Linq;
using SkaterXL.Gameplay;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using Xunit;
using XLMod.Patches;

namespace XLMod.Tests
{
    /// <summary>Streamer mode, custom maps, the debug overlay, decals, reset and the on-board hooks.</summary>
    [Collection("Mod")]
    public class ServiceTests
    {
        /// <summary>
        /// The shared fixture, used here for the mod folder path.
        /// </summary>
        readonly ModFixture mod;
        readonly PlayerData player = ModFixture.NewPlayer();
        readonly string levels = Path.Combine(Path.GetTempPath(), "XLMod.Tests", Guid.NewGuid().ToString("N"));

        public ServiceTests(ModFixture mod)
        {
            this.mod = mod;
            // Every test gets a new levels folder. The constructor removes RoomName.txt and blanks
            // LevelName.txt, so a file that was never written and one that is empty can be told
            // apart.
            Directory.CreateDirectory(levels);
            File.Delete(Path.Combine(mod.Entry.Path, "RoomName.txt"));
            File.WriteAllText(Path.Combine(mod.Entry.Path, "LevelName.txt"), "");
        }

        /// <summary>
        /// Gives the trimmed text of a file in the mod folder, or null if the file does not exist.
        /// </summary>
        string Written(string file) => File.Exists(Path.Combine(mod.Entry.Path, file)) ? File.ReadAllText(Path.Combine(mod.Entry.Path, file)).Trim() : null;

        /// <summary>
        /// Builds level info whose path points into this test's levels folder. The .level file
        /// itself is never created.
        /// </summary>
        LevelInfo Level(string name) => new LevelInfo { name = name, path = Path.Combine(levels, name + ".level") };

        [Fact]
        public void StreamerModeWritesTheLevelAndRoomNames()
        {
            // Loading a level writes its name, and quitting writes a fixed line in its place.
            // Joining a room writes the room name, and leaving writes a "not in a room" line.
            Main.Settings.StreamerMode = true;
            new LevelManager().LoadLevelScene(Level("Schoolyard"));
            Assert.Equal("Schoolyard", Written("LevelName.txt"));
            new LevelManager().OnApplicationQuit();
            Assert.Equal("He ain't playing the game, Bucko!", Written("LevelName.txt"));

            Photon.Pun.PhotonNetwork.CurrentRoom = new Photon.Realtime.Room { Name = "Room 7" };
            new MultiplayerManager().OnJoinedRoom();
            Assert.Equal("Room 7", Written("RoomName.txt"));
            new MultiplayerManager().OnLeftRoom();
            Assert.Equal("Currently not in a Room.", Written("RoomName.txt"));
        }

        [Fact]
        public void StreamerModeOffWritesNothing()
        {
            // NewPlayer's new Settings turn off the StreamerMode that the fixture's Settings.xml
            // set, so LevelName.txt stays empty and RoomName.txt is never made.
            new LevelManager().LoadLevelScene(Level("Schoolyard"));
            new LevelManager().OnApplicationQuit();
            new MultiplayerManager().OnJoinedRoom();
            Assert.Equal("", Written("LevelName.txt"));
            Assert.Null(Written("RoomName.txt"));
        }

        [Fact]
        public void ACustomMapsDllIsLoadedOnce()
        {
            // A copy of the test stubs assembly is put beside the level as MapOne.dll. Loading the
            // level twice leaves one assembly loaded from that path.
            string stubs = typeof(LevelManager).Assembly.Location;
            File.Copy(stubs, Path.Combine(levels, "MapOne.dll"));
            new LevelManager().LoadLevelScene(Level("MapOne"));
            new LevelManager().LoadLevelScene(Level("MapOne"));
            Assert.Single(AppDomain.CurrentDomain.GetAssemblies(), assembly => assembly.Location == Path.Combine(levels, "MapOne.dll"));
        }

        [Fact]
        public void AMapWhoseDllIsLoadedOrMissingLoadsNothing()
        {
            // One level has a copy of an assembly that is already loaded, and one has no dll at
            // all. Neither leaves an assembly loaded from the levels folder, and dynamic
            // assemblies are skipped before their Location is read.
            File.Copy(typeof(LevelManager).Assembly.Location, Path.Combine(levels, "Stubs.dll"));
            new LevelManager().LoadLevelScene(Level("Stubs"));
            new LevelManager().LoadLevelScene(Level("NoDll"));
            Assert.DoesNotContain(AppDomain.CurrentDomain.GetAssemblies(), assembly => !assembly.IsDynamic && assembly.Location.StartsWith(levels));
        }

        [Fact]
        public void DebugOverlayShowsThePlayerWhileDebugging()
        {
            // With default settings, no debug header is drawn.
            Assert.DoesNotContain("== DEBUG ==", ModFixture.Frame());

            Main.Settings.Debugging = true;
            player.board.boardRigidbody.rotation = Quaternion.Euler(0, 0, 30);
            // A board rolled 30 degrees shows as 30.00. A centre-of-mass velocity of (3, 4, 0) has
            // length 5, shown after entering Impact.
            player.skater.comRigidbody.velocity = new Vector3(3, 4, 0);
            ModFixture.Enter(new GameplayState_Impact());
            string[] drawn = ModFixture.Frame();
            Assert.Contains("== DEBUG ==", drawn);
            Assert.Contains("Board Up Angle Relative To Player: 30.00", drawn);
            Assert.Contains("Current State: Impact", drawn);
            Assert.Contains("Grounded: True", drawn);
            Assert.Contains("Last Impact Force: 5.00", drawn);
        }

        [Fact]
        public void DecalsSwitchToTheModsPipelineAndBack()
        {
            // The helper was set up during Main.Load. Clearing the saved default lets this test
            // choose which pipeline counts as the engine's.
            Assert.True(AssetBundleHelper.Initialized);
            AssetBundleHelper.DefaultHDRenderPipelineAsset = null;
            HDRenderPipelineAsset engine = new HDRenderPipelineAsset { name = "Engine" };
            QualitySettings.renderPipeline = engine;
            Main.XXLController.TurnOnDecals();
            Assert.Equal("Assets/XLModRenderPipelineAssetWithDecals.asset", QualitySettings.renderPipeline.name);
            Main.XXLController.TurnOffDecals();
            Assert.Same(engine, QualitySettings.renderPipeline);
        }

        [Fact]
        public void TheDefaultPipelineIsKeptOnlyOnce()
        {
            AssetBundleHelper.DefaultHDRenderPipelineAsset = null;
            HDRenderPipelineAsset engine = new HDRenderPipelineAsset { name = "Engine" };
            QualitySettings.renderPipeline = engine;
            // A second TurnOnDecals does not replace the stored engine pipeline with the mod's
            // own, so TurnOffDecals still restores the engine pipeline.
            Main.XXLController.TurnOnDecals();
            Main.XXLController.TurnOnDecals();
            Main.XXLController.TurnOffDecals();
            Assert.Same(engine, QualitySettings.renderPipeline);
        }

        [Fact]
        public void ResetPutsEverySettingBackWithoutSaving()
        {
            // ResetStats brings back the default gravity, catch mode and pop force, and leaves
            // Settings.xml byte for byte as it was.
            string saved = File.ReadAllText(Path.Combine(mod.Entry.Path, "Settings.xml"));
            Main.Settings.GeneralSettings.Gravity = -20f;
            Main.Settings.CatchSettings.CatchModeEnum = Data.Enums.CatchMode.Flick;
            Main.Settings.SetupSettings.OlliePopData.PopForce = 1f;
            Main.XXLController.ResetStats();
            Assert.Equal(-9.807f, Main.Settings.GeneralSettings.Gravity);
            Assert.Equal(Data.Enums.CatchMode.Auto, Main.Settings.CatchSettings.CatchModeEnum);
            Assert.Equal(3.25f, Main.Settings.SetupSettings.OlliePopData.PopForce);
            Assert.Equal(saved, File.ReadAllText(Path.Combine(mod.Entry.Path, "Settings.xml")));
        }

        [Fact]
        public void OnBoardHooksRunThePlayersSteps()
        {
            GameplayState_OnBoard state = ModFixture.Enter(new GameplayState_Riding());
            // Enter sets the time in state and the IK rotation target back to zero.
            player.general.timeInState = 3f;
            player.ik.RotLerpTarget = 1f;
            GameplayState_OnBoardPatch.Enter(state);
            Assert.Equal(0f, player.timeInState);
            Assert.Equal(0f, player.ik.RotLerpTarget);

            // D-pad right puts the camera on the right. RT 1 minus LT 0.25 gives an in-air turn of
            // 0.75, and top speed stays at 8.
            player.controllerInput.DPadRight.Down = true;
            player.controllerInput.RT.value = 1f;
            player.controllerInput.LT.value = 0.25f;
            GameplayState_OnBoardPatch.Update(state);
            Assert.True(player.camera.Right);
            Assert.Equal(0.75f, player.animation.InAirTurn);
            Assert.Equal(8f, player.settings.push.topSpeed);

            // For Goofy the turn is negated to -0.75, and D-pad left moves the camera back.
            player.settings.stance = StanceType.Goofy;
            player.controllerInput.DPadRight.Down = false;
            player.controllerInput.DPadLeft.Down = true;
            GameplayState_OnBoardPatch.Update(state);
            Assert.False(player.camera.Right);
            Assert.Equal(-0.75f, player.animation.InAirTurn);

            // FixedUpdate moves the skater 6 × 1/60 = 0.1 along z, using the frame time that
            // NewPlayer set, and the fixed check does not ask for a transition.
            player.skater.skaterRigidbody.velocity = new Vector3(0, 0, 6f);
            GameplayState_OnBoardPatch.FixedUpdate(state);
            Assert.Equal(0.1f, player.skater.skaterRigidbody.position.z, 5);
            Assert.False(GameplayState_OnBoardPatch.CheckForStateTransitionFixed());
        }
    }
}
