// Stand-in for the SleekRender post-processing package (not on this machine): value holders; nothing is rendered.
using UnityEngine;

namespace SleekRender
{
    /// <summary>A settings asset (a ScriptableObject in the package) with the values the game reads and tweens.</summary>
    public class SleekRenderSettings : Object
    {
        public float bloomThreshold;
        public float bloomIntensity;
        public Color bloomTint;
        public Color colorize;
        public float vignetteBeginRadius;
        public float vignetteExpandRadius;
        public Color vignetteColor;
        public float contrast;
        public float brightness;
    }

    /// <summary>The camera effect; it only holds the settings it would draw with.</summary>
    public class SleekRenderPostProcess : MonoBehaviour
    {
        public SleekRenderSettings settings;
    }
}
