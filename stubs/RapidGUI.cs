// Stand-in for RapidGUI, the IMGUI control library the tabs draw with: sliders, toggle buttons and
// enum fields on top of the UnityEngine stand-in's GUI, which takes the host part's clicks and values.
using System;
using System.Globalization;
using UnityEngine;

namespace RapidGUI
{
    public static class RGUI
    {
        /// <summary>Draws "label: value"; a queued value is taken and clamped to min..max.</summary>
        public static float SliderFloat(float v, float min, float max, float defaultValue, string label)
        {
            if (GUI.Take(label, out string value))
            {
                v = Mathf.Clamp(float.Parse(value, CultureInfo.InvariantCulture), min, max);
            }
            GUI.Drawn.Add($"{label}: {v.ToString("0.00", CultureInfo.InvariantCulture)} ({min}..{max})");
            return v;
        }

        /// <summary>A toggle: shows the state and returns true when clicked.</summary>
        public static bool Button(bool v, string label)
        {
            GUI.Drawn.Add($"[{(v ? "x" : " ")}] {label}");
            return GUI.Take(label, out _);
        }

        /// <summary>Draws "label: value"; a queued value names the member to pick.</summary>
        public static T Field<T>(T v, string label, bool asToolbar = false)
        {
            if (GUI.Take(label, out string value))
            {
                v = (T)Enum.Parse(typeof(T), value, true);
            }
            GUI.Drawn.Add($"{label}: {v}");
            return v;
        }
    }
}
