// Stand-in for UnityModManagerNet, the mod manager that loads the mod: its ModEntry, key bindings
// and settings saved as XML in the mod folder.
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace UnityModManagerNet
{
    public class UnityModManager
    {
        public class ModInfo
        {
            public string Id;
            public string DisplayName;
            public string Version;
            public string AssemblyName;
            public string EntryMethod;
        }

        public class ModEntry
        {
            public class ModLogger
            {
                public void Log(string str) => Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] {str}");
            }

            public string Path;
            public ModInfo Info;
            public ModLogger Logger = new ModLogger();
            public Action<ModEntry> OnGUI;
            public Action<ModEntry> OnSaveGUI;
        }

        public class ModSettings
        {
            public virtual void Save(ModEntry modEntry) => Save(this, modEntry);

            public static string GetPath(ModEntry modEntry) => System.IO.Path.Combine(modEntry.Path, "Settings.xml");

            public static void Save<T>(T data, ModEntry modEntry) where T : ModSettings, new()
            {
                using (StreamWriter writer = new StreamWriter(GetPath(modEntry)))
                {
                    new XmlSerializer(data.GetType()).Serialize(writer, data);
                }
            }

            /// <summary>Reads the settings from the mod folder, or gives the defaults.</summary>
            public static T Load<T>(ModEntry modEntry) where T : ModSettings, new()
            {
                string path = GetPath(modEntry);
                if (!File.Exists(path)) return new T();
                using (FileStream stream = File.OpenRead(path))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
        }
    }

    public class KeyBinding
    {
        public KeyCode keyCode = KeyCode.None;

        /// <summary>
        /// Checks only the key here; the mod manager's KeyBinding also requires its modifier keys
        /// to match.
        /// </summary>
        public bool Down() => Input.GetKeyDown(keyCode);
    }
}
