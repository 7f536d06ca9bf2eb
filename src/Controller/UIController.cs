/*
 * Opens and closes the mod's settings menu with the Menu binding, and draws a main window of tab
 * buttons beside a second window for the selected tab. Start builds one tab object per settings
 * area and passes each a reference to this controller. The only shared state is _currentActiveTab.
 * MainMenu's buttons set it, OnGUI draws it, and SetCurrentTabToNull clears it for callers outside
 * this class.
 */
using UnityEngine;
using GameManagement;
using XLMod.Controller;
using XLMod.UI;

namespace XLMod.Controller
{
    public class UIController : MonoBehaviour
    {
        private string Title = "";
        public Rect MainMenuRect;
        public Rect TabMenuRect;

        public bool showMainMenu = false;

        /// <summary>
        /// Null means no tab is selected, and OnGUI then draws only the main window.
        /// </summary>
        private BaseTab _currentActiveTab = null;

        private BaseTab _generalTab;
        private BaseTab _setupTab;
        private BaseTab _catchTab;
        private BaseTab _flipTab;
        private BaseTab _grindTab;
        private BaseTab _manualTab;
        private BaseTab _primoTab;
        private BaseTab _grabTab;
        private BaseTab _transitionTab;
        private BaseTab _wallrideTab;

        void Start()
        {
            // Used as the header of the tab window whichever tab is active, rather than the tab's
            // own name.
            Title = $"XLMOD {Main.Version}";

            // Both windows share the same top edge, height / 2 - 370.5, so on a 1080-line screen
            // they start at y = 169.5. The tab window sits to the right at x = 150.
            MainMenuRect = new Rect(15, Screen.currentResolution.height / 2 - 370.5f, 100, 200);
            TabMenuRect = new Rect(150, Screen.currentResolution.height / 2 - 370.5f, 100, 200);

            // Each tab receives its heading and this controller, so a tab can call back into it,
            // for example to close itself through SetCurrentTabToNull.
            _generalTab = new GeneralTab("GENERAL SETTINGS", this);
            _setupTab = new SetupTab("SETUP SETTINGS", this);
            _catchTab = new CatchTab("CATCH SETTINGS", this);
            _flipTab = new FlipTab("FLIP SETTINGS", this);
            _grindTab = new GrindTab("GRIND SETTINGS", this);
            _manualTab = new ManualTab("MANUAL SETTINGS", this);
            _primoTab = new PrimoTab("PRIMO SETTINGS", this);
            _grabTab = new GrabTab("GRAB SETTINGS", this);
            _transitionTab = new TransitionTab("TRANSITION SETTINGS", this);
            _wallrideTab = new WallrideTab("WALLRIDE SETTINGS", this);
        }

        void Update()
        {
            // Each time the binding fires, the menu flips between open and closed.
            if (Main.Settings.Menu.Down())
            {
                if (!showMainMenu)
                {
                    Open();
                }
                else
                    Close();
            }
        }

        void Open()
        {
            showMainMenu = true;
            Cursor.visible = true;
            // Opening frees the cursor so the windows can be clicked. Close only hides it again
            // and leaves the lock state as it is.
            Cursor.lockState = CursorLockMode.None;
        }

        void Close()
        {
            showMainMenu = false;
            Cursor.visible = false;
        }

        void OnGUI()
        {
            if (showMainMenu)
            {
                GUI.backgroundColor = Main.Settings.BGColor;
                MainMenuRect = GUILayout.Window(9000, MainMenuRect, MainMenu, "<b>XLMOD</b>");
                // Window 9001 is only laid out while a tab is selected, and the selected tab's
                // Window method fills its contents.
                if (_currentActiveTab != null) TabMenuRect = GUILayout.Window(9001, TabMenuRect, _currentActiveTab.Window, $"<b>{Title}</b>");
            }
        }

        void MainMenu(int windowID)
        {
            GUI.backgroundColor = Color.black;
            // Only the top 20 px strip, across the full width, acts as a drag handle, so the
            // buttons below it stay clickable.
            GUI.DragWindow(new Rect(0, 0, 10000, 20));

            if (GUILayout.Button("<b>GENERAL</b>", GUILayout.Height(21))) SetCurrentTab(_generalTab);
            if (GUILayout.Button("<b>SETUP</b>", GUILayout.Height(21))) SetCurrentTab(_setupTab);
            if (GUILayout.Button("<b>CATCH</b>", GUILayout.Height(21))) SetCurrentTab(_catchTab);
            if (GUILayout.Button("<b>FLIPS</b>", GUILayout.Height(21))) SetCurrentTab(_flipTab);
            if (GUILayout.Button("<b>GRINDS</b>", GUILayout.Height(21))) SetCurrentTab(_grindTab);
            if (GUILayout.Button("<b>MANUALS</b>", GUILayout.Height(21))) SetCurrentTab(_manualTab);
            if (GUILayout.Button("<b>PRIMOS</b>", GUILayout.Height(21))) SetCurrentTab(_primoTab);
            if (GUILayout.Button("<b>GRABS</b>", GUILayout.Height(21))) SetCurrentTab(_grabTab);
            if (GUILayout.Button("<b>TRANSITION</b>", GUILayout.Height(21))) SetCurrentTab(_transitionTab);
            if (GUILayout.Button("<b>WALLRIDES</b>", GUILayout.Height(21))) SetCurrentTab(_wallrideTab);

            // After a button click the tab window's height is cut to 20. GUILayout.Window grows to
            // fit its content but never shrinks, so without this a short tab would keep a taller
            // tab's height.
            if (GUI.changed) TabMenuRect.height = 20;
        }

        public void SetCurrentTabToNull()
        {
            _currentActiveTab = null;
        }

        private void SetCurrentTab(BaseTab tab)
        {
            // Clicking the button of the tab already open closes it. Clicking any other button
            // switches to that tab.
            _currentActiveTab = _currentActiveTab == tab ? null : tab;
        }
    }
}
