/*
 * Draws the catch settings tab, reading and writing Main.Settings.CatchSettings directly on each
 * GUI pass. The mode row picks one of four catch modes, either through the field or with the arrow
 * buttons, and only the slider tied to the chosen mode is shown. The Dark Catch and Primo Catch
 * toggles likewise show their tolerance sliders only while they are on.
 */
using RapidGUI;
using UnityEngine;
using XLMod.Controller;
using XLMod.Data.Enums;

namespace XLMod.UI
{
    public class CatchTab : BaseTab
    {
        private UIController _uiController;
        private string _title = "";
        public CatchTab(string title, UIController uiController) : base(title, uiController)
        {
            _title = title;
            _uiController = uiController;
        }
        public override void DrawSettings()
        {
            GUILayout.BeginVertical("Box");
            DrawCatchModeTabControls();
            if (Main.Settings.CatchSettings.CatchModeEnum == CatchMode.Realistic)
            {
                // RapidGUI SliderFloat takes the value, minimum, maximum and default, so this
                // tolerance runs from 25 to 60 with 40 as its default.
                Main.Settings.CatchSettings.RealisticCatchUpTolerance = RGUI.SliderFloat(Main.Settings.CatchSettings.RealisticCatchUpTolerance, 25, 60, 40, "Catch Up Tolerance");
            }
            // The flick threshold spans 0.1 to 1 with a default of 0.6; Auto and Manual modes draw
            // no extra slider.
            if (Main.Settings.CatchSettings.CatchModeEnum == CatchMode.Flick)
            {
                Main.Settings.CatchSettings.FlickThreshold = RGUI.SliderFloat(Main.Settings.CatchSettings.FlickThreshold, 0.1f, 1f, 0.6f, "Flick Threshold");
            }
            // RGUI.Button shows the current flag and returns true when clicked, so the flag is
            // inverted here, and the slider below then appears on the same pass.
            if (RGUI.Button(Main.Settings.CatchSettings.DarkCatch, "Dark Catch"))
            {
                Main.Settings.CatchSettings.DarkCatch = !Main.Settings.CatchSettings.DarkCatch;
            }
            if (Main.Settings.CatchSettings.DarkCatch)
            {
                Main.Settings.CatchSettings.DarkCatchTolerance = RGUI.SliderFloat(Main.Settings.CatchSettings.DarkCatchTolerance, 25, 60, 40, "Dark Catch Tolerance");
            }
            if (RGUI.Button(Main.Settings.CatchSettings.PrimoCatch, "Primo Catch (Experimental)"))
            {
                Main.Settings.CatchSettings.PrimoCatch = !Main.Settings.CatchSettings.PrimoCatch;
            }
            if (Main.Settings.CatchSettings.PrimoCatch)
            {
                // Primo tolerance has a narrower range, 10 to 30, with a default of 20.
                Main.Settings.CatchSettings.PrimoCatchTolerance = RGUI.SliderFloat(Main.Settings.CatchSettings.PrimoCatchTolerance, 10, 30, 20, "Primo Catch Tolerance");
            }
            GUILayout.EndVertical();
        }
        /// <summary>
        /// The field sets the mode directly, while the arrow buttons step it around a fixed ring.
        /// </summary>
        private void DrawCatchModeTabControls()
        {
            GUILayout.BeginHorizontal();
            {
                Main.Settings.CatchSettings.CatchModeEnum = RGUI.Field(Main.Settings.CatchSettings.CatchModeEnum, "Catch Mode");
                // The left arrow steps backwards: Auto goes to Flick, Flick to Realistic,
                // Realistic to Manual, and Manual to Auto.
                if (GUILayout.Button("<b><</b>", GUILayout.Width(30), GUILayout.Height(21)))
                {
                    switch (Main.Settings.CatchSettings.CatchModeEnum)
                    {
                        case CatchMode.Auto:
                            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Flick;
                            break;
                        case CatchMode.Manual:
                            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Auto;
                            break;
                        case CatchMode.Realistic:
                            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Manual;
                            break;
                        case CatchMode.Flick:
                            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Realistic;
                            break;
                    }
                }
                // The right arrow steps forwards through Auto, Manual, Realistic and Flick and
                // then wraps, so pressing it on Flick gives Auto; each click moves exactly one
                // step because only one case runs.
                if (GUILayout.Button("<b>></b>", GUILayout.Width(30), GUILayout.Height(21)))
                {
                    switch (Main.Settings.CatchSettings.CatchModeEnum)
                    {
                        case CatchMode.Auto:
                            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Manual;
                            break;
                        case CatchMode.Manual:
                            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Realistic;
                            break;
                        case CatchMode.Realistic:
                            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Flick;
                            break;
                        case CatchMode.Flick:
                            Main.Settings.CatchSettings.CatchModeEnum = CatchMode.Auto;
                            break;
                    }
                }
            }
            GUILayout.EndHorizontal();
        }
    }
}
