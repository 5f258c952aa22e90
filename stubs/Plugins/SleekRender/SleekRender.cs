// Stand-in for the SleekRender post-processing plug-in: the camera component keeps its settings and enabled state; nothing is drawn.
using UnityEngine;

namespace SleekRender
{
    /// <summary>Bloom, colour and vignette settings (an asset; kept as is).</summary>
    public class SleekRenderSettings : ScriptableObject { }

    public class SleekRenderPostProcess : MonoBehaviour
    {
        public SleekRenderSettings settings;
    }
}
