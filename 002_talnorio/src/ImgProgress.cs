/*
 * Crops a UITexture horizontally to show a progress fraction. Its width scales from the first
 * width seen, and the UV rect shrinks to match, so the image is cut rather than squashed.
 */
using UnityEngine;

public class ImgProgress : MonoBehaviour
{
    public UITexture tex;

    private int startwidth = 0;
    private Rect uvrect;
    private float uvwidth;

    public void SetProgress(float _percent)
    {
        //  最初の幅を基準として保持.
        if (startwidth == 0)
        {
            startwidth = tex.width;
        }

        uvwidth = _percent;
        tex.width = (int)(startwidth * uvwidth);

        // Uses the truncated int width; for example, a start width of 200 at 0.333 gives width 66
        // and UV width 0.33.
        uvrect.width = (float)tex.width / (float)startwidth;
        uvrect.height = 1f;
        uvrect.x = 0f;
        uvrect.y = 0f;
        tex.uvRect = uvrect;
    }
}
