/*
 * Copies the video texture from the assigned MediaPlayerCtrl onto this object's MeshRenderer
 * material on every fixed physics step, once Start has fetched the material.
 */
using UnityEngine;

public class MovieToMaterial : MonoBehaviour
{
    [SerializeField] private MediaPlayerCtrl mediaPlayerCtrl;
    private Material movieMat;

    private void Start()
    {
        movieMat = GetComponent<MeshRenderer>().material;
    }

    private void FixedUpdate()
    {
        if (movieMat != null)
        {
            Texture2D tex = mediaPlayerCtrl.GetVideoTexture();
            movieMat.mainTexture = tex;
        }
    }
}
