/*
 * Places and scales this object just inside the camera's far clip plane so it fills the view, done
 * once at start.
 */
using UnityEngine;

public class FixPlanPos : MonoBehaviour {

    [SerializeField]
    private Camera cam;

    // Use this for initialization
    void Start () {
        FitPosScale();
    }

    private void FitPosScale()
    {
        // Placed just inside the far clip plane.
        var distance = cam.farClipPlane - 0.001f;
        var posVec = new Vector3(0, 0, distance);
        // Visible height at that distance is 2·tan(fov/2)·distance; width is height times aspect.
        var forContents = Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad * 0.5f) * distance * 2;

        this.transform.localPosition = posVec;
        this.transform.localScale = new Vector3(forContents * cam.aspect, 1f, forContents);
    }
}
