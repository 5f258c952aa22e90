using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class FitFarClipplane : MonoBehaviour {
  private Camera cam;

  void Awake(){
    cam = transform.parent.GetComponent<Camera>();
  }

  void Start() {
    FitPosScale();
  }

  // 사이즈 조정
  void FitPosScale() {
    float dist = cam.farClipPlane - 0.001f; // Z-fighting을 방지하기 위해 0.001f축소함
    Vector3 pos = new Vector3(0, 0, dist); // 카메라로 부터의 위치 조정
    transform.localPosition = pos;

    float fov = cam.fieldOfView;
    // Frustum height at dist is 2·tan(fov/2)·dist; e.g. fov 60 and dist 100 give about 115.5, and
    // width is that times aspect.
    float height = Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f) * dist * 2;
    Vector3 scale = new Vector3(height * cam.aspect, height, 0);
    transform.localScale = scale;
  }

  // Update is called once per frame
  void Update() {

  }
}
