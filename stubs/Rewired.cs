// Stand-in for Rewired, the game's input library: one player whose per-action button state the
// host part sets.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        const float DoublePressTime = 0.3f;
        readonly Dictionary<string, bool> held = new Dictionary<string, bool>();
        readonly Dictionary<string, (float last, float previous)> presses = new Dictionary<string, (float, float)>();

        /// <summary>Sets an action's button held or released at the current Time.time.</summary>
        public void SetButton(string actionName, bool down)
        {
            if (down && !GetButton(actionName))
            {
                float last = presses.TryGetValue(actionName, out var times) ? times.last : float.NegativeInfinity;
                presses[actionName] = (Time.time, last);
            }
            held[actionName] = down;
        }

        public bool GetButton(string actionName) => held.TryGetValue(actionName, out bool down) && down;

        /// <summary>Held, and pressed twice within the double-press time.</summary>
        public bool GetButtonDoublePressHold(string actionName) =>
            GetButton(actionName) && presses.TryGetValue(actionName, out var times) && times.last - times.previous <= DoublePressTime;
    }
}
