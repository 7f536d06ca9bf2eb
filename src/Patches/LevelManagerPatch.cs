/*
 * After a level scene loads, this loads an assembly named after the level from the level's folder,
 * unless an assembly with that file name is already loaded. In streamer mode it also writes the
 * level's full name to LevelName.txt in the mod folder, replacing the previous contents. On quit,
 * that file gets a fixed message instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;

namespace XLMod.Patches
{
	public class LevelManagerPatch
	{
		[HarmonyPatch(typeof(LevelManager), "LoadLevelScene")]
		public static class LoadLevelScenePatch
		{
			static void Postfix(ref LevelInfo level)
			{
				string levelPath = Path.GetDirectoryName(level.path);
				// A local copy is needed because a ref parameter cannot be captured by the lambda
				// below.
				LevelInfo info = level;
				var levelDLLPath = Path.Combine(levelPath, level.name + ".dll");
				if (Directory.Exists(levelPath) && File.Exists(levelDLLPath))
				{
					// Matching is by file name only. Dynamic assemblies are skipped because they
					// have no file location.
					var loadedAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => !x.IsDynamic && Path.GetFileName(x.Location) == info.name + ".dll");
					if (loadedAssembly == default)
					{
						Assembly.LoadFile(levelDLLPath);
					}
				}
				
				if (Main.Settings.StreamerMode)
				{
					using (StreamWriter outputFile = new StreamWriter(Path.Combine(Main.ModFolder, "LevelName.txt")))
					{
						outputFile.WriteLine(level.FullName);
						outputFile.Close();
					}
				}
			}
		}

		[HarmonyPatch(typeof(LevelManager), "OnApplicationQuit")]
		public static class OnApplicationQuitPatch
		{
			static void Prefix()
			{
				if (Main.Settings.StreamerMode)
				{
					using (StreamWriter outputFile = new StreamWriter(Path.Combine(Main.ModFolder, "LevelName.txt")))
					{
						outputFile.WriteLine("He ain't playing the game, Bucko!");
						outputFile.Close();
					}
				}
			}
		}
	}
}
