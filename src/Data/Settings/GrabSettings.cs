/*
 * Serializable grab options: grabs on/off, bodyflip mode and speed, double-press ground grabs, and
 * board offset.
 */
using System;
using UnityEngine;
using XLMod.Data.Enums;

namespace XLMod.Data.Settings
{
    [Serializable]
    public class GrabSettings
    {
        public bool Grabs = true;
        public BodyflipMode BodyflipModeEnum = BodyflipMode.Off;
        public float BodyflipSpeed = 60f;
        public bool DoublePressGroundGrabs = false;
        public float GrabBoardOffset = 0f;
    }
}
