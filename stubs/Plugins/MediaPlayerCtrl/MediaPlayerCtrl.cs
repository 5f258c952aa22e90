// Stand-in for the Easy Movie Texture video player (MediaPlayerCtrl): no video is decoded here, so there is no frame texture.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    /// <summary>The texture of the current video frame: null, as no video plays here.</summary>
    public Texture2D GetVideoTexture() { return null; }
}
