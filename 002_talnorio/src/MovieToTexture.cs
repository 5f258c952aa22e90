/*
 * Copies the assigned MediaPlayerCtrl's video texture into this object's UITexture every frame,
 * and does nothing when Start found no UITexture.
 */
using UnityEngine;

public class MovieToTexture : MonoBehaviour
{
    [SerializeField] private MediaPlayerCtrl mediaPlayerCtrl;
    private UITexture movieTex;

    private void Start()
    {
        movieTex = GetComponent<UITexture>();
    }

    private void Update()
    {
        if (movieTex != null)
        {
            Texture2D tex = mediaPlayerCtrl.GetVideoTexture();
            movieTex.mainTexture = tex;
        }
    }
}
