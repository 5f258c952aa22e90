using UnityEngine;

[ExecuteInEditMode]
public class cam_clinefield : MonoBehaviour {

	// Use this for initialization
	void Start () {

		//カメラで深度を取りたいときには以下を有効にする
		GetComponent<Camera> ().depthTextureMode = DepthTextureMode.Depth;
	}

	void OnEnable()
	{
		GetComponent<Camera> ().depthTextureMode = DepthTextureMode.Depth;
	}

	/// <summary>
	/// Clears every depth flag, including any set by other components on this camera.
	/// </summary>
	void OnDisable()
	{
		GetComponent<Camera> ().depthTextureMode = DepthTextureMode.None;
	}

	// Update is called once per frame
	void Update () {
		
	}
}
