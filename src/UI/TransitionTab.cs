/*
 * A tab with one box of two sliders writes the transition auto pump force (0 to 10, default 5) and
 * pump force (0 to 3, default 0.45) into Main.Settings.TransitionSettings. Both values are read
 * back from there on every draw.
 */
using XLMod.Controller;
using static XLMod.Main;
using RapidGUI;
using UnityEngine;

namespace XLMod.UI
{
    public class TransitionTab(string title, UIController uiController) : BaseTab(title, uiController)
    {
        private UIController _uiController = uiController;

        private string _title = title;

        public override void DrawSettings()
        {
            GUILayout.BeginVertical("Box");
            Main.Settings.TransitionSettings.AutoPumpForce = RGUI.SliderFloat(Main.Settings.TransitionSettings.AutoPumpForce, 0.0f, 10.0f, 5.0f, "Auto Pump Force");
            Main.Settings.TransitionSettings.PumpForce = RGUI.SliderFloat(Main.Settings.TransitionSettings.PumpForce, 0.0f, 3.0f, 0.45f, "Pump Force");
            GUILayout.EndVertical();
        }

    }
}
