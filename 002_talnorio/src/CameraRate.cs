/*
 * Sets the camera's viewport rect to a centered 1280x720 area with bars on the spare sides; for
 * example, a 1024x768 screen gives height 576/768 = 0.75 at y 0.125.
 */
using UnityEngine;

public class CameraRate : MonoBehaviour {

	// Use this for initialization
	void Awake()
	{
		float refer_Width = 1280f * ( (float)Screen.height / 720f );
		if (refer_Width > Screen.width) {
			
			float refer_Height = 720f * ( (float)Screen.width / 1280f );
			this.GetComponent<Camera> ().rect = new Rect (0, (1f - refer_Height / Screen.height) * 0.5f,
				1f, refer_Height / Screen.height);
		} else {
			this.GetComponent<Camera> ().rect = new Rect ((1f - refer_Width / Screen.width) * 0.5f, 0,
				refer_Width / Screen.width, 1f);
		}
	}
}
