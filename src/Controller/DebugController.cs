/*
 * While Main.Settings.Debugging is on, this MonoBehaviour computes two board-to-skater angles
 * every frame and shows them with other live player state in a GUILayout window. Update fills the
 * cached angle fields, and OnGUI later draws them through DebugMenu. The other values are read
 * straight from PlayerController.Main each time the window is drawn. FlipTypeEnum and ImpactForce
 * are public fields that this class only displays.
 */
using UnityEngine;

namespace XLMod.Controller
{
    public class DebugController : MonoBehaviour
    {
        Rect _debugRect;
        public enum FlipType
        {
            Default,
            Vertical,
            Pressure,
            Fingerflip,
            NONE
        }
        public FlipType FlipTypeEnum = FlipType.NONE;

        public float test = 0f;
        public float test2 = 0f;
        public float test3 = 0f;
        public float ImpactForce = 0f;
        private float _boardUpAngle = 0f;
        private float _boardForwardAngle = 0f;

        void Start()
        {
            // Places the window 500 px from the right edge, centred on the screen's vertical
            // middle and then raised; on 1920x1080 this gives x = 1420 and y = 540 - 370.5 =
            // 169.5.
            _debugRect = new Rect(Screen.currentResolution.width - 500, Screen.currentResolution.height / 2 - 370.5f, 300, 200);
        }

        private void Update()
        {
            if (Main.Settings.Debugging)
            {
                // Projecting the board's up onto the plane normal to the skater's forward leaves
                // only its sideways tilt, and the angle to the skater's up measures that roll in
                // degrees (0 to 180).
                _boardUpAngle = Vector3.Angle(Vector3.ProjectOnPlane(PlayerController.Main.gameplay.playerData.board.boardRigidbody.up, PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.forward), PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.up);
                // Projecting the board's forward onto the skater's horizontal plane keeps only its
                // heading, so the angle to the skater's forward is the board's yaw relative to the
                // skater, 0 to 180 degrees.
                _boardForwardAngle = Vector3.Angle(Vector3.ProjectOnPlane(PlayerController.Main.gameplay.playerData.board.boardRigidbody.forward, PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.up), PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.forward);
            }
        }

        void OnGUI()
        {
            if (Main.Settings.Debugging)
            {
                GUI.backgroundColor = Main.Settings.BGColor;
                // Window id 9100 keeps this window apart from UIController's 9000 and 9001. The
                // returned rect is stored back so the layout size carries over between frames.
                _debugRect = GUILayout.Window(9100, _debugRect, DebugMenu, "<b>DEBUG</b>");
            }
        }

        void DebugMenu(int windowID)
        {
            DrawLabel("Board Backwards", PlayerController.Main.gameplay.playerData.GetBoardBackwards());
            DrawFloatLabel("Board Up Angle Relative To Player", _boardUpAngle);
            DrawFloatLabel("Board Forward Angle Relative To Player", _boardForwardAngle);
            DrawFloatLabel("CatchZAngle", PlayerController.Main.gameplay.playerData.board.CatchZAngle);
            DrawLabel("Current State", PlayerController.Main.gameplay.playerData.currentState.ToString());
            DrawLabel("Flip Detected", PlayerController.Main.gameplay.playerData.air.FlipDetected);
            DrawLabel("Flip Type", FlipTypeEnum);
            DrawLabel("Forwardload", PlayerController.Main.gameplay.playerData.air.ForwardLoad);
            DrawLabel("Grounded", PlayerController.Main.gameplay.playerData.board.IsGrounded);
            DrawLabel("double pressed", PlayerController.Main.gameplay.inputController.rewiredPlayer.GetButtonDoublePressHold("LB"));
            DrawFloatLabel("Last Impact Force", ImpactForce);
        }

        void DrawFloatLabel(string name, float value)
        {
            // The "0.00" format rounds to two decimals, so 12.345 shows as "12.35".
            GUILayout.Label("<b>" + name + ": " + value.ToString("0.00") + "</b>", GUILayout.Height(21));
        }

        void DrawLabel(string name, object value)
        {
            // Interpolation calls ToString on the boxed value, so booleans show as True/False and
            // enums by their member name.
            GUILayout.Label($"<b>{name}: {value}</b>", GUILayout.Height(21));
        }
    }
}
