/*
 * Draws the flip settings tab in four boxes, writing each control straight back into
 * Main.Settings.FlipSettings on every GUI pass. Which speed sliders appear depends on the
 * Alternative Speed Multipliers toggle. Two enum rows, decoupled board and vertical scoop, can be
 * set through the field or cycled with arrow buttons around a fixed ring. The helpers are called
 * between the Begin/EndVertical pairs in DrawSettings, since each one opens and closes only its
 * own horizontal row.
 */
using RapidGUI;
using UnityEngine;
using XLMod.Controller;
using XLMod.Data.Enums;

namespace XLMod.UI
{
    public class FlipTab : BaseTab
    {
        private UIController _uiController;
        private string _title = "";
        public FlipTab(string title, UIController uiController) : base(title, uiController)
        {
            _title = title;
            _uiController = uiController;
        }
        public override void DrawSettings()
        {
            GUILayout.BeginVertical("Box");
            // The toggle inverts the stored flag when clicked; RGUI.Button is given the current
            // value so it can show its state.
            if (RGUI.Button(Main.Settings.FlipSettings.LateFlips, "Late Flips"))
            {
                Main.Settings.FlipSettings.LateFlips = !Main.Settings.FlipSettings.LateFlips;
            }
            GUILayout.EndVertical();
            GUILayout.BeginVertical("Box");
            // Board offset is symmetric, from -0.2 to 0.2, with 0 as its default.
            Main.Settings.FlipSettings.BoardOffset = RGUI.SliderFloat(Main.Settings.FlipSettings.BoardOffset, -0.2f, 0.2f, 0, "Board Offset");
            if (RGUI.Button(Main.Settings.FlipSettings.AlternativeFlipScoopSpeedMult, "Alternative Speed Multipliers"))
            {
                Main.Settings.FlipSettings.AlternativeFlipScoopSpeedMult = !Main.Settings.FlipSettings.AlternativeFlipScoopSpeedMult;
            }
            // Two separate pairs of speed values are kept. The toggle only chooses which pair is
            // shown and edited, and the hidden pair keeps its last value.
            if (Main.Settings.FlipSettings.AlternativeFlipScoopSpeedMult)
            {
                Main.Settings.FlipSettings.FlipSpeedAlt = RGUI.SliderFloat(Main.Settings.FlipSettings.FlipSpeedAlt, 0, 2.5f, 1, "Flip Speed");
                Main.Settings.FlipSettings.ScoopSpeedAlt = RGUI.SliderFloat(Main.Settings.FlipSettings.ScoopSpeedAlt, 0, 2.5f, 1, "Scoop Speed");

            }
            else
            {
                // Both pairs run from 0 to 2.5 with a default of 1.
                Main.Settings.FlipSettings.FlipSpeed = RGUI.SliderFloat(Main.Settings.FlipSettings.FlipSpeed, 0, 2.5f, 1, "Flip Speed");
                Main.Settings.FlipSettings.ScoopSpeed = RGUI.SliderFloat(Main.Settings.FlipSettings.ScoopSpeed, 0, 2.5f, 1, "Scoop Speed");
            }
            // Max invert velocity is limited to 0 to 1, and its default is the top of that range.
            Main.Settings.FlipSettings.MaxInvertVel = RGUI.SliderFloat(Main.Settings.FlipSettings.MaxInvertVel, 0, 1, 1, "Max Invert Velocity");
            GUILayout.EndVertical();
            GUILayout.BeginVertical("Box");
            DrawDecoupledModeControls();
            GUILayout.EndVertical();
            GUILayout.BeginVertical("Box");
            // Left and right pop kick share the range -5 to 5, with mirrored defaults of -0.7 and
            // 0.7.
            Main.Settings.FlipSettings.PopKickLeft = RGUI.SliderFloat(Main.Settings.FlipSettings.PopKickLeft, -5f, 5f, -0.7f, "Pop Kick Left");
            Main.Settings.FlipSettings.PopKickRight = RGUI.SliderFloat(Main.Settings.FlipSettings.PopKickRight, -5f, 5f, 0.7f, "Pop Kick Right");
            if (RGUI.Button(Main.Settings.FlipSettings.PressureFlip, "Pressure Flips"))
            {
                Main.Settings.FlipSettings.PressureFlip = !Main.Settings.FlipSettings.PressureFlip;
            }
            DrawVerticalScoopControls();
            // Verticality runs from -1 to 1, with a default of 0.
            Main.Settings.FlipSettings.Verticality = RGUI.SliderFloat(Main.Settings.FlipSettings.Verticality, -1, 1, 0, "Verticality");
            GUILayout.EndVertical();
        }
        /// <summary>
        /// The forward order is Off, Simple, Total, and then back to Off.
        /// </summary>
        private void DrawDecoupledModeControls()
        {
            GUILayout.BeginHorizontal();
            {
                Main.Settings.FlipSettings.DecoupledModeEnum = RGUI.Field(Main.Settings.FlipSettings.DecoupledModeEnum, "Decoupled Board");
                // The left arrow steps around the ring backwards, so Off becomes Total and Total
                // becomes Simple.
                if (GUILayout.Button("<b><</b>", GUILayout.Width(30), GUILayout.Height(21)))
                {
                    switch (Main.Settings.FlipSettings.DecoupledModeEnum)
                    {
                        case DecoupledMode.Off:
                            Main.Settings.FlipSettings.DecoupledModeEnum = DecoupledMode.Total;
                            break;
                        case DecoupledMode.Simple:
                            Main.Settings.FlipSettings.DecoupledModeEnum = DecoupledMode.Off;
                            break;
                        case DecoupledMode.Total:
                            Main.Settings.FlipSettings.DecoupledModeEnum = DecoupledMode.Simple;
                            break;
                    }
                }
                // The right arrow steps forwards, and from Total it wraps to Off.
                if (GUILayout.Button("<b>></b>", GUILayout.Width(30), GUILayout.Height(21)))
                {
                    switch (Main.Settings.FlipSettings.DecoupledModeEnum)
                    {
                        case DecoupledMode.Off:
                            Main.Settings.FlipSettings.DecoupledModeEnum = DecoupledMode.Simple;
                            break;
                        case DecoupledMode.Simple:
                            Main.Settings.FlipSettings.DecoupledModeEnum = DecoupledMode.Total;
                            break;
                        case DecoupledMode.Total:
                            Main.Settings.FlipSettings.DecoupledModeEnum = DecoupledMode.Off;
                            break;
                    }
                }
            }
            GUILayout.EndHorizontal();
        }
        /// <summary>
        /// Follows the same pattern with four modes, in the order Off, Auto, LB, RB.
        /// </summary>
        private void DrawVerticalScoopControls()
        {
            GUILayout.BeginHorizontal();
            {
                Main.Settings.FlipSettings.VerticalScoopModeEnum = RGUI.Field(Main.Settings.FlipSettings.VerticalScoopModeEnum, "Vertical Scoop");
                // Backwards, Off goes to RB, RB to LB, LB to Auto, and Auto to Off.
                if (GUILayout.Button("<b><</b>", GUILayout.Width(30), GUILayout.Height(21)))
                {
                    switch (Main.Settings.FlipSettings.VerticalScoopModeEnum)
                    {
                        case VerticalScoopMode.Off:
                            Main.Settings.FlipSettings.VerticalScoopModeEnum = VerticalScoopMode.RB;
                            break;
                        case VerticalScoopMode.Auto:
                            Main.Settings.FlipSettings.VerticalScoopModeEnum = VerticalScoopMode.Off;
                            break;
                        case VerticalScoopMode.LB:
                            Main.Settings.FlipSettings.VerticalScoopModeEnum = VerticalScoopMode.Auto;
                            break;
                        case VerticalScoopMode.RB:
                            Main.Settings.FlipSettings.VerticalScoopModeEnum = VerticalScoopMode.LB;
                            break;
                    }
                }
                // Forwards, RB wraps to Off; only the matching case runs, so one click moves one
                // step.
                if (GUILayout.Button("<b>></b>", GUILayout.Width(30), GUILayout.Height(21)))
                {
                    switch (Main.Settings.FlipSettings.VerticalScoopModeEnum)
                    {
                        case VerticalScoopMode.Off:
                            Main.Settings.FlipSettings.VerticalScoopModeEnum = VerticalScoopMode.Auto;
                            break;
                        case VerticalScoopMode.Auto:
                            Main.Settings.FlipSettings.VerticalScoopModeEnum = VerticalScoopMode.LB;
                            break;
                        case VerticalScoopMode.LB:
                            Main.Settings.FlipSettings.VerticalScoopModeEnum = VerticalScoopMode.RB;
                            break;
                        case VerticalScoopMode.RB:
                            Main.Settings.FlipSettings.VerticalScoopModeEnum = VerticalScoopMode.Off;
                            break;
                    }
                }
            }
            GUILayout.EndHorizontal();
        }
    }
}
