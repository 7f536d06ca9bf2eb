/*
 * Runs once when the mod manager calls Load with the mod's entry. Load keeps the logger, settings,
 * folder and version in static fields, patches the game with every Harmony patch in this assembly,
 * and adds three controllers to one object that survives scene loads. It then hands the manager
 * two callbacks: one draws toggles for two settings, and the other writes the settings back. Log
 * uses the logger that Load stored, so it works only after Load has run.
 */
using System.Reflection;
using HarmonyLib;
using RapidGUI;
using UnityEngine;
using UnityModManagerNet;
using XLMod.Controller;

namespace XLMod
{
    /// <summary>
    /// The mod manager's entry point (Info.json names Load): loads the settings, applies the
    /// Harmony patches and creates the controllers.
    /// </summary>
    public static class Main
    {
        public static string Version;
        public static string ModFolder;
        public static Settings Settings;
        public static XXLController XXLController;
        public static DebugController DebugController;

        private static UnityModManager.ModEntry.ModLogger _logger;

        public static bool Load(UnityModManager.ModEntry modEntry)
        {
            _logger = modEntry.Logger;
            Settings = UnityModManager.ModSettings.Load<Settings>(modEntry);
            ModFolder = modEntry.Path;
            Version = modEntry.Info.Version;

            // Settings is assigned above, so it is already set before any patch is applied.
            new Harmony(modEntry.Info.Id).PatchAll(Assembly.GetExecutingAssembly());

            GameObject gameObject = new GameObject("XLMod");
            Object.DontDestroyOnLoad(gameObject);
            XXLController = gameObject.AddComponent<XXLController>();
            gameObject.AddComponent<UIController>();
            DebugController = gameObject.AddComponent<DebugController>();
            XXLController.StartCoroutine(AssetBundleHelper.LoadAssetBundle());

            modEntry.OnGUI = OnGUI;
            modEntry.OnSaveGUI = OnSaveGUI;
            return true;
        }

        private static void OnGUI(UnityModManager.ModEntry modEntry)
        {
            // Button returns true only in the frame its label is clicked, so each click flips the
            // flag once.
            if (RGUI.Button(Settings.Debugging, "Debugging"))
            {
                Settings.Debugging = !Settings.Debugging;
            }
            if (RGUI.Button(Settings.StreamerMode, "Streamer Mode"))
            {
                Settings.StreamerMode = !Settings.StreamerMode;
            }
        }

        private static void OnSaveGUI(UnityModManager.ModEntry modEntry)
        {
            Settings.Save(modEntry);
        }

        public static void Log(object message)
        {
            _logger.Log(message.ToString());
        }
    }
}
