using System;

namespace XLMod.Data.Settings
{
    /// <summary>
    /// Serializable primo values. GameplayState_Primoslide.BeginPop reads PrimoPopForce.
    /// </summary>
    [Serializable]
    public class PrimoSettings
    {
        public float PrimoPopForce = 3f;
        public float PrimoFriction = 0.5f;
    }
}
