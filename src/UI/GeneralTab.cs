/*
 * Draws the general settings tab, writing each slider and toggle into
 * Main.Settings.GeneralSettings, and pushes gravity into the running game as soon as it changes.
 */
using RapidGUI;
using UnityEngine;

namespace XLMod.UI
{
    public class GeneralTab : BaseTab
    {
        private XLMod.Controller.UIController _uiController;
        private string _title = "";
        public GeneralTab(string title, XLMod.Controller.UIController uiController) : base(title, uiController)
        {
            _title = title;
            _uiController = uiController;
        }
        public override void DrawSettings()
        {
            GUILayout.BeginVertical("Box");
            // The range is -30 to 0 with a default of -9.807, so gravity only ever points downward
            // or is zero.
            Main.Settings.GeneralSettings.Gravity = RGUI.SliderFloat(Main.Settings.GeneralSettings.Gravity, -30, 0, -9.807f, "Gravity");
            // GUI.changed is checked right after the gravity slider, so a move there takes effect
            // at once; for example, dragging to -20 sets Physics.gravity to (0, -20, 0) and the
            // player data gravity to -20.
            if (GUI.changed)
            {
                Physics.gravity = new Vector3(0, Main.Settings.GeneralSettings.Gravity, 0);
                PlayerController.Main.gameplay.playerData.settings.gravity = Main.Settings.GeneralSettings.Gravity;
            }
            // The remaining values are only stored here, and this tab does not apply them itself.
            Main.Settings.GeneralSettings.InAirTurnSpeed = RGUI.SliderFloat(Main.Settings.GeneralSettings.InAirTurnSpeed, 0.5f, 5, 1, "In Air Turn Speed");
            Main.Settings.GeneralSettings.MaxAngularVelocity = RGUI.SliderFloat(Main.Settings.GeneralSettings.MaxAngularVelocity, 7, 10, 7, "Max Angular Velocity");
            Main.Settings.GeneralSettings.PushForce = RGUI.SliderFloat(Main.Settings.GeneralSettings.PushForce, 0, 11, 7, "Push Force");
            Main.Settings.GeneralSettings.TopSpeed = RGUI.SliderFloat(Main.Settings.GeneralSettings.TopSpeed, 2, 14, 8, "Top Speed");
            if (RGUI.Button(Main.Settings.GeneralSettings.AutoBanklean, "Auto Banklean"))
            {
                Main.Settings.GeneralSettings.AutoBanklean = !Main.Settings.GeneralSettings.AutoBanklean;
            }
            if (RGUI.Button(Main.Settings.GeneralSettings.AutoRespawn, "Auto Respawn"))
            {
                Main.Settings.GeneralSettings.AutoRespawn = !Main.Settings.GeneralSettings.AutoRespawn;
            }
            GUILayout.EndVertical();
        }
    }
}
