/*
 * A settings tab for manuals draws three boxes on each GUI pass: an easy manual toggle, a pop
 * force slider and a max manual angle slider. Each one reads its value from
 * Main.Settings.ManualSettings and writes the result straight back, so changes take effect
 * immediately.
 */
using SkaterXL.Gameplay;
using RapidGUI;
using XLMod.Controller;
using static XLMod.Main;
using UnityEngine;

namespace XLMod.UI
{
    public class ManualTab(string title, UIController uiController) : BaseTab(title, uiController)
    {
        private UIController _uiController = uiController;

        private string _title = title;

        public override void DrawSettings()
        {
            DrawEasyManualSettings();
            DrawPopSettings();
            DrawMaxManualAngleSettings();
        }

        private static void DrawEasyManualSettings()
        {
            GUILayout.BeginVertical("Box");
            // When the button reports a click, the setting is inverted below. The button itself
            // does not change the stored value.
            if (RGUI.Button(Main.Settings.ManualSettings.EasyManual, "Easy Manuals"))
            {
                Main.Settings.ManualSettings.EasyManual = !Main.Settings.ManualSettings.EasyManual;
            }
            GUILayout.EndVertical();
        }

        private static void DrawPopSettings()
        {
            GUILayout.BeginVertical("Box");
            // Pop force is bounded to 0.2 through 3.0, and 2.5 is passed as the slider's default.
            Main.Settings.ManualSettings.ManualPopForce = RGUI.SliderFloat(Main.Settings.ManualSettings.ManualPopForce, 0.2f, 3.0f, 2.5f, "Pop Force");
            GUILayout.EndVertical();
        }

        private static void DrawMaxManualAngleSettings()
        {
            GUILayout.BeginVertical("Box");
            // The angle is bounded to 10 through 20, with 10 passed as the default.
            Main.Settings.ManualSettings.MaxManualAngle = RGUI.SliderFloat(Main.Settings.ManualSettings.MaxManualAngle, 10.0f, 20.0f, 10.0f, "Max Manual Angle");
            GUILayout.EndVertical();
        }

    }
}
