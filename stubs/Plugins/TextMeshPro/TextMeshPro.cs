// Stand-in for TextMeshPro (TMPro): a 3D text component that keeps its text, colour and outline; draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
        public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);
        public float outlineWidth { get; set; }
    }
}
