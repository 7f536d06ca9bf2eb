// The host example: does the mod manager's part (reads Info.json, calls the mod's entry method,
// shows the mod's page, saves at the end) and the game's (starts the player's state machine and
// runs one engine frame per line of standard input, printing what the frame drew).
// A line is a key to press (F8), "click LABEL", "set LABEL VALUE", "umm" (opens or closes the mod
// manager's window) or empty.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityModManagerNet;

string folder = args.Length > 0 ? Path.GetFullPath(args[0]) : AppContext.BaseDirectory;
UnityModManager.ModInfo info = JsonSerializer.Deserialize<UnityModManager.ModInfo>(
    File.ReadAllText(Path.Combine(folder, "Info.json")), new JsonSerializerOptions { IncludeFields = true });
UnityModManager.ModEntry entry = new UnityModManager.ModEntry { Path = folder, Info = info };

Assembly mod = Assembly.LoadFrom(Path.Combine(folder, info.AssemblyName));
int dot = info.EntryMethod.LastIndexOf('.');
MethodInfo load = mod.GetType(info.EntryMethod.Substring(0, dot)).GetMethod(info.EntryMethod.Substring(dot + 1));
if (!(bool)load.Invoke(null, new object[] { entry }))
{
    Console.Error.WriteLine($"{info.DisplayName} did not load.");
    return 1;
}
PlayerController.Main.gameplay.stateMachine.StartSM();
ModManagerWindow window = new GameObject("UnityModManager").AddComponent<ModManagerWindow>();
window.Entry = entry;

int frame = 0;
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line == "umm") window.Open = !window.Open;
    else if (line.StartsWith("click ")) GUI.Click(line.Substring(6));
    else if (line.StartsWith("set ") && line.LastIndexOf(' ') > 4) GUI.Set(line.Substring(4, line.LastIndexOf(' ') - 4), line.Substring(line.LastIndexOf(' ') + 1));
    else if (Enum.TryParse(line, out KeyCode key)) Input.KeysDown.Add(key);
    else if (line.Length > 0) Console.WriteLine($"Unknown input: {line}");

    EngineLoop.RunFrame();
    Console.WriteLine($"-- frame {++frame}: {line}");
    GUI.Drawn.ForEach(drawn => Console.WriteLine("  " + drawn));
}
entry.OnSaveGUI?.Invoke(entry);
return 0;

/// <summary>The mod manager's window: draws the mod's page in every frame while open.</summary>
class ModManagerWindow : MonoBehaviour
{
    public UnityModManager.ModEntry Entry;
    public bool Open;

    void OnGUI()
    {
        if (Open) GUILayout.Window(0, new Rect(0, 0, 400, 200), id => Entry.OnGUI(Entry), Entry.Info.DisplayName);
    }
}
