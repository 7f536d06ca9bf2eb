/*
 * Draws the grab settings tab, storing a grabs toggle, a board offset, the bodyflip mode and
 * speed, and a double-press option in Main.Settings.GrabSettings.
 */
using RapidGUI;
using System;
using UnityEngine;
using XLMod.Controller;
using XLMod.Data.Enums;

namespace XLMod.UI
{
    public class GrabTab : BaseTab
    {
        private UIController _uiController;
        private string _title = "";
        public GrabTab(string title, UIController uiController) : base(title, uiController)
        {
            _title = title;
            _uiController = uiController;
        }
        public override void DrawSettings()
        {
            GUILayout.BeginVertical("Box");
            if (RGUI.Button(Main.Settings.GrabSettings.Grabs, "Grabs"))
            {
                Main.Settings.GrabSettings.Grabs = !Main.Settings.GrabSettings.Grabs;
            }
            Main.Settings.GrabSettings.GrabBoardOffset = RGUI.SliderFloat(Main.Settings.GrabSettings.GrabBoardOffset, -0.2f, 0.2f, 0, "Board Offset");
            // Unlike the enum rows in the other tabs, bodyflip mode uses the RapidGUI field alone,
            // with no arrow buttons to cycle it.
            Main.Settings.GrabSettings.BodyflipModeEnum = RGUI.Field(Main.Settings.GrabSettings.BodyflipModeEnum, "Bodyflips", true);
            // Bodyflip speed runs from 30 to 120 with a default of 60, and it stays editable
            // whatever the mode.
            Main.Settings.GrabSettings.BodyflipSpeed = RGUI.SliderFloat(Main.Settings.GrabSettings.BodyflipSpeed, 30, 120, 60, "Bodyflip Speed");
            if (RGUI.Button(Main.Settings.GrabSettings.DoublePressGroundGrabs, "Double Press Ground Grabs"))
            {
                Main.Settings.GrabSettings.DoublePressGroundGrabs = !Main.Settings.GrabSettings.DoublePressGroundGrabs;
            }
            GUILayout.EndVertical();
        }
    }
}
