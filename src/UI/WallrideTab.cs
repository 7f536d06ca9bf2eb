/*
 * A tab with a Wallrides toggle shows, only while the toggle is on, a wallride pop force slider,
 * with both values stored in Main.Settings.WallrideSettings.
 */
using XLMod.Controller;
using static XLMod.Main;
using RapidGUI;
using UnityEngine;

namespace XLMod.UI
{
    public class WallrideTab(string title, UIController uiController) : BaseTab(title, uiController)
    {
        private UIController _uiController = uiController;

        private string _title = title;

        public override void DrawSettings()
        {
            GUILayout.BeginVertical("Box");
            // The flag is flipped before the check below, so enabling it shows the slider in the
            // same pass. Disabling it hides the slider but keeps the stored force.
            if (RGUI.Button(Main.Settings.WallrideSettings.Wallrides, "Wallrides"))
            {
                Main.Settings.WallrideSettings.Wallrides = !Main.Settings.WallrideSettings.Wallrides;
            }

            // Force
            if (Main.Settings.WallrideSettings.Wallrides)
            {
                // Pop force is bounded to 0.2 through 3.0, with 2.0 passed as the default.
                Main.Settings.WallrideSettings.WallridePopForce = RGUI.SliderFloat(Main.Settings.WallrideSettings.WallridePopForce, 0.2f, 3.0f, 2.0f, "Pop Force");
            }
            GUILayout.EndVertical();
        }

    }
}
