/*
 * Exposes a Cinemachine blender-settings asset for assignment in the inspector.
 */
using Cinemachine;
using UnityEngine;

public class CustomBlendHolder : MonoBehaviour
{
    public CinemachineBlenderSettings BlenderAsset;
}
