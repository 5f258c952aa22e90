// Stand-in for Unity Cinemachine: the brain keeps its enabled state and custom blends; no virtual camera drives anything here.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>Blend definitions between virtual cameras (an asset; kept as is).</summary>
    public sealed class CinemachineBlenderSettings : ScriptableObject { }

    /// <summary>The camera's Cinemachine brain.</summary>
    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlenderSettings m_CustomBlends;
    }
}
