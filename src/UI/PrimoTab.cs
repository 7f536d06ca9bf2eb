/*
 * A tab with one box of two sliders writes the Primo pop force (1.0 to 3.5) and the Primo friction
 * (0.0 to 1.0) into Main.Settings.PrimoSettings. That friction is the value the board material
 * patch applies while in the Primo state.
 */
using XLMod.Controller;
using static XLMod.Main;
using RapidGUI;
using UnityEngine;

namespace XLMod.UI
{
    public class PrimoTab(string title, UIController uiController) : BaseTab(title, uiController)
    {
        private UIController _uiController = uiController;

        private string _title = title;

        public override void DrawSettings()
        {
            // Force
            GUILayout.BeginVertical("Box");
            Main.Settings.PrimoSettings.PrimoPopForce = RGUI.SliderFloat(Main.Settings.PrimoSettings.PrimoPopForce, 1.0f, 3.5f, 3.0f, "Pop Force");
            Main.Settings.PrimoSettings.PrimoFriction = RGUI.SliderFloat(Main.Settings.PrimoSettings.PrimoFriction, 0.0f, 1.0f, 0.5f, "Friction");
            GUILayout.EndVertical();
        }

    }
}
