/*
 * A settings tab for setup and pop draws the pop force sliders, the advanced pop sliders and the
 * baby pop options, in that order. Each control writes straight into Main.Settings.SetupSettings.
 * With Individual Pop on, a baby, normal and high pop set is shown for the pop type chosen in
 * PopTypeEnum; otherwise a single DefaultPopData set is shown. Several sliders appear only while
 * their toggle or mode allows, so hidden values keep their last setting.
 */
using SkaterXL.Core;
using RapidGUI;
using XLMod.Controller;
using XLMod.Data.Enums;
using static XLMod.Main;
using UnityEngine;

namespace XLMod.UI
{
    public class SetupTab(string title, UIController uiController) : BaseTab(title, uiController)
    {
        private UIController _uiController = uiController;

        private string _title = title;

        /// <summary>
        /// This holds the pop type whose sliders are on screen. It lives only on this tab object,
        /// outside Main.Settings, and starts at Ollie for each new tab.
        /// </summary>
        private PopType PopTypeEnum = PopType.Ollie;

        public override void DrawSettings()
        {
            DrawPopSettings();
            DrawAdvancedPopSettings();
            DrawBabyPopSettings();
        }

        /// <summary>
        /// The toggle is handled before the branch below, so a click switches between the per-type
        /// and default slider sets in the same pass.
        /// </summary>
        private void DrawPopSettings()
        {
            GUILayout.BeginVertical("Box");
            if (RGUI.Button(Main.Settings.SetupSettings.IndividualPop, "Individual Pop"))
            {
                Main.Settings.SetupSettings.IndividualPop = !Main.Settings.SetupSettings.IndividualPop;
            }
            GUILayout.EndVertical();

            // Individual Pop Settings
            if (Main.Settings.SetupSettings.IndividualPop)
            {
                DrawIndividualPopSettings();
            }
            else
            {
                DrawBasicPopSettings();
            }
        }

        /// <summary>
        /// The picker is drawn first, so a pop type changed in this pass already decides which
        /// PopData the switch edits. All four branches share the same bounds and defaults: baby 0.2
        /// to 2.0 (default 2.0), pop 0.5 to 4.0 (default 3.25), high 0.5 to 5.0 (default 3.75).
        /// </summary>
        private void DrawIndividualPopSettings()
        {
            GUILayout.BeginVertical("Box");
            DrawIndividualPopSettingsControls();

            // A PopType value outside these four cases draws no sliders, only the picker row.
            switch (PopTypeEnum)
            {
                case PopType.Ollie:
                    Main.Settings.SetupSettings.OlliePopData.BabyPopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.OlliePopData.BabyPopForce, 0.2f, 2.0f, 2.0f, "Baby Pop Force");
                    Main.Settings.SetupSettings.OlliePopData.PopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.OlliePopData.PopForce, 0.5f, 4.0f, 3.25f, "Pop Force");
                    Main.Settings.SetupSettings.OlliePopData.HighPopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.OlliePopData.HighPopForce, 0.5f, 5.0f, 3.75f, "High Pop Force");
                    break;
                case PopType.Nollie:
                    Main.Settings.SetupSettings.NolliePopData.BabyPopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.NolliePopData.BabyPopForce, 0.2f, 2.0f, 2.0f, "Baby Pop Force");
                    Main.Settings.SetupSettings.NolliePopData.PopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.NolliePopData.PopForce, 0.5f, 4.0f, 3.25f, "Pop Force");
                    Main.Settings.SetupSettings.NolliePopData.HighPopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.NolliePopData.HighPopForce, 0.5f, 5.0f, 3.75f, "High Pop Force");
                    break;
                case PopType.Switch:
                    Main.Settings.SetupSettings.SwitchPopData.BabyPopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.SwitchPopData.BabyPopForce, 0.2f, 2.0f, 2.0f, "Baby Pop Force");
                    Main.Settings.SetupSettings.SwitchPopData.PopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.SwitchPopData.PopForce, 0.5f, 4.0f, 3.25f, "Pop Force");
                    Main.Settings.SetupSettings.SwitchPopData.HighPopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.SwitchPopData.HighPopForce, 0.5f, 5.0f, 3.75f, "High Pop Force");
                    break;
                case PopType.Fakie:
                    Main.Settings.SetupSettings.FakiePopData.BabyPopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.FakiePopData.BabyPopForce, 0.2f, 2.0f, 2.0f, "Baby Pop Force");
                    Main.Settings.SetupSettings.FakiePopData.PopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.FakiePopData.PopForce, 0.5f, 4.0f, 3.25f, "Pop Force");
                    Main.Settings.SetupSettings.FakiePopData.HighPopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.FakiePopData.HighPopForce, 0.5f, 5.0f, 3.75f, "High Pop Force");
                    break;
            }

            GUILayout.EndVertical();
        }

        /// <summary>
        /// The field and both arrow buttons all write PopTypeEnum. The arrows step through the
        /// cycle Ollie, Nollie, Switch, Fakie and wrap at both ends.
        /// </summary>
        private void DrawIndividualPopSettingsControls()
        {
            GUILayout.BeginHorizontal();
            PopTypeEnum = RGUI.Field<PopType>(PopTypeEnum, "Pop Type");
            // This steps one back in the cycle; for example, Ollie wraps back to Fakie and Switch
            // goes to Nollie.
            if (GUILayout.Button("<b><</b>", GUILayout.Width(30f), GUILayout.Height(21f)))
            {
                switch (PopTypeEnum)
                {
                    case PopType.Ollie:
                        PopTypeEnum = PopType.Fakie;
                        break;
                    case PopType.Nollie:
                        PopTypeEnum = PopType.Ollie;
                        break;
                    case PopType.Switch:
                        PopTypeEnum = PopType.Nollie;
                        break;
                    case PopType.Fakie:
                        PopTypeEnum = PopType.Switch;
                        break;
                }
            }

            // This steps one forward in the cycle; for example, Fakie wraps to Ollie and Nollie
            // goes to Switch.
            if (GUILayout.Button("<b>></b>", GUILayout.Width(30f), GUILayout.Height(21f)))
            { 
                switch (PopTypeEnum)
                {
                    case PopType.Ollie:
                        PopTypeEnum = PopType.Nollie;
                        break;
                    case PopType.Nollie:
                        PopTypeEnum = PopType.Switch;
                        break;
                    case PopType.Switch:
                        PopTypeEnum = PopType.Fakie;
                        break;
                    case PopType.Fakie:
                        PopTypeEnum = PopType.Ollie;
                        break;
                }
            }
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// These sliders are used while Individual Pop is off. They have the same bounds and
        /// defaults as the per-type sliders but are stored in DefaultPopData.
        /// </summary>
        private static void DrawBasicPopSettings()
        {
            GUILayout.BeginVertical("Box");
            Main.Settings.SetupSettings.DefaultPopData.BabyPopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.DefaultPopData.BabyPopForce, 0.2f, 2.0f, 2.0f, "Baby Pop Force");
            Main.Settings.SetupSettings.DefaultPopData.PopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.DefaultPopData.PopForce, 0.5f, 4.0f, 3.25f, "Pop Force");
            Main.Settings.SetupSettings.DefaultPopData.HighPopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.DefaultPopData.HighPopForce, 0.5f, 5.0f, 3.75f, "High Pop Force");
            GUILayout.EndVertical();
        }

        /// <summary>
        /// The forward (0.1 to 3.0, default 1.5) and side (0.1 to 1.5, default 1.0) sliders appear
        /// only while Advanced Pop is on. Turning it off hides them without resetting their values.
        /// </summary>
        private void DrawAdvancedPopSettings()
        {
            GUILayout.BeginVertical("Box");
            if (RGUI.Button(Main.Settings.SetupSettings.AdvancedPop, "Advanced Pop"))
            {
                Main.Settings.SetupSettings.AdvancedPop = !Main.Settings.SetupSettings.AdvancedPop;
            }

            if (Main.Settings.SetupSettings.AdvancedPop)
            {
                Main.Settings.SetupSettings.ForwardPopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.ForwardPopForce, 0.1f, 3.0f, 1.5f, "Forward Pop Force");
                Main.Settings.SetupSettings.SidePopForce = RGUI.SliderFloat(Main.Settings.SetupSettings.SidePopForce, 0.1f, 1.5f, 1.0f, "Side Pop Force");
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// One box holds the baby pop mode picker, the one-stick timer, the windup turning lock
        /// with its speed, and the pop delay toggle.
        /// </summary>
        private void DrawBabyPopSettings()
        {
            GUILayout.BeginVertical("Box");
            DrawBabyPopModeControls();

            // The timer slider (0.1 to 0.5) appears only for OneStick; Off and BothSticks hide it.
            if (Main.Settings.SetupSettings.BabyPopModeEnum == BabyPopMode.OneStick)
            {
                Main.Settings.SetupSettings.BabyPopTimer = RGUI.SliderFloat(Main.Settings.SetupSettings.BabyPopTimer, 0.1f, 0.5f, 0.1f, "Baby Pop Timer");
            }

            if (RGUI.Button(Main.Settings.SetupSettings.LockTurningWhileWindUp, "Lock Turning While Wind Up"))
            {
                Main.Settings.SetupSettings.LockTurningWhileWindUp = !Main.Settings.SetupSettings.LockTurningWhileWindUp;
            }

            // Turn speed (0.1 to 5.0, default 1.0) can be edited only while turning is not locked
            // during windup.
            if (!Main.Settings.SetupSettings.LockTurningWhileWindUp)
            {
                Main.Settings.SetupSettings.SetupWindupTurnSpeed = RGUI.SliderFloat(Main.Settings.SetupSettings.SetupWindupTurnSpeed, 0.1f, 5.0f, 1.0f, "Wind Up Turn Speed");
            }

            if (RGUI.Button(Main.Settings.SetupSettings.PopDelay, "Pop Delay"))
            {
                Main.Settings.SetupSettings.PopDelay = !Main.Settings.SetupSettings.PopDelay;
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// This uses the same picker layout as the pop type row, but the mode is kept in settings.
        /// The arrows cycle Off, OneStick, BothSticks and wrap; for example, the back arrow on Off
        /// gives BothSticks.
        /// </summary>
        private void DrawBabyPopModeControls()
        {
            GUILayout.BeginHorizontal();
            // The field writes the mode before the buttons read it, so an arrow acts on any value
            // chosen in the field during this same pass.
            Main.Settings.SetupSettings.BabyPopModeEnum = RGUI.Field<BabyPopMode>(Main.Settings.SetupSettings.BabyPopModeEnum, "Baby Pop");
            if (GUILayout.Button("<b><</b>", GUILayout.Width(30f), GUILayout.Height(21f)))
            {
                switch (Main.Settings.SetupSettings.BabyPopModeEnum)
                {
                    case BabyPopMode.Off:
                        Main.Settings.SetupSettings.BabyPopModeEnum = BabyPopMode.BothSticks;
                        break;
                    case BabyPopMode.OneStick:
                        Main.Settings.SetupSettings.BabyPopModeEnum = BabyPopMode.Off;
                        break;
                    case BabyPopMode.BothSticks:
                        Main.Settings.SetupSettings.BabyPopModeEnum = BabyPopMode.OneStick;
                        break;
                }
            }

            if (GUILayout.Button("<b>></b>", GUILayout.Width(30f), GUILayout.Height(21f)))
            {
                switch (Main.Settings.SetupSettings.BabyPopModeEnum)
                {
                    case BabyPopMode.Off:
                        Main.Settings.SetupSettings.BabyPopModeEnum = BabyPopMode.OneStick;
                        break;
                    case BabyPopMode.OneStick:
                        Main.Settings.SetupSettings.BabyPopModeEnum = BabyPopMode.BothSticks;
                        break;
                    case BabyPopMode.BothSticks:
                        Main.Settings.SetupSettings.BabyPopModeEnum = BabyPopMode.Off;
                        break;
                }
            }
            GUILayout.EndHorizontal();
        }

    }
}
