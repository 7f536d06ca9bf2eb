/*
 * Draws the grind settings tab as a single box of six sliders, whose values go straight into
 * Main.Settings.GrindSettings on each GUI pass.
 */
using RapidGUI;
using UnityEngine;
using XLMod.Controller;
using XLMod.Data.Enums;

namespace XLMod.UI
{
    public class GrindTab : BaseTab
    {
        private UIController _uiController;
        private string _title = "";
        public GrindTab(string title, UIController uiController) : base(title, uiController)
        {
            _title = title;
            _uiController = uiController;
        }
        public override void DrawSettings()
        {
            GUILayout.BeginVertical("Box");
            // The three force sliders share a range of 0.2 to 3, so none can be set to zero; pop
            // defaults to 2 and both bump-out forces default to 1.
            Main.Settings.GrindSettings.GrindPopForce = RGUI.SliderFloat(Main.Settings.GrindSettings.GrindPopForce, 0.2f, 3, 2, "Pop Force");
            Main.Settings.GrindSettings.GrindBumpOutSideForce = RGUI.SliderFloat(Main.Settings.GrindSettings.GrindBumpOutSideForce, 0.2f, 3, 1, "BumpOut Side Force");
            Main.Settings.GrindSettings.GrindBumpOutUpForce = RGUI.SliderFloat(Main.Settings.GrindSettings.GrindBumpOutUpForce, 0.2f, 3, 1, "BumpOut Up Force");
            Main.Settings.GrindSettings.GrindFriction = RGUI.SliderFloat(Main.Settings.GrindSettings.GrindFriction, 0, 1, 0.25f, "Friction");
            // Max angle is held to 5 to 20 (default 15), and pivot torque to 22 to 88 (default
            // 44).
            Main.Settings.GrindSettings.MaxAngle = RGUI.SliderFloat(Main.Settings.GrindSettings.MaxAngle, 5, 20, 15, "Max Angle");
            Main.Settings.GrindSettings.PivotTorqueForce = RGUI.SliderFloat(Main.Settings.GrindSettings.PivotTorqueForce, 22, 88, 44, "Pivot Torque Force");
            GUILayout.EndVertical();
        }
    }
}
