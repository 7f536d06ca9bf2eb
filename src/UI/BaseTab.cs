/*
 * Base for the settings tab windows. Window draws a drag strip, a title bar with a close button,
 * the subclass's DrawSettings controls, and then adjusts the shared menu rect.
 */
using UnityEngine;
using XLMod.Controller;

namespace XLMod.UI
{
    public abstract class BaseTab
    {
        private UIController _uiController;
        private string _title = "";
        public BaseTab(string title, UIController uiController)
        {
            _title = title;
            _uiController = uiController;
        }
        public virtual void Title(string title, UIController uiController)
        {
            GUILayout.BeginHorizontal("Box");
            GUILayout.Label($"<b>{title}</b>", GUILayout.Height(21));
            if (GUILayout.Button("<b>X</b>", GUILayout.Height(21), GUILayout.Width(32)))
            {
                uiController.SetCurrentTabToNull();
            }
            GUILayout.EndHorizontal();
        }
        public virtual void Window(int windowID)
        {
            GUI.backgroundColor = Color.black;
            // A 20-pixel strip along the top of the window, wide enough for any window, serves as
            // the drag handle.
            GUI.DragWindow(new Rect(0, 0, 10000, 20));
            Title(_title, _uiController);
            DrawSettings();
            ResizeGUIWindow(_uiController);
        }
        public virtual void ResizeGUIWindow(UIController uiController)
        {
            // This runs after DrawSettings, so a change in any of the tab's controls during this
            // pass resets the shared height.
            if (GUI.changed)
            {
                uiController.TabMenuRect.height = 20;
            }
        }
        public abstract void DrawSettings();
    }
}
