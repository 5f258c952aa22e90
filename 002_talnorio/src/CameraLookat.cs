using UnityEngine;

/// <summary>
/// Unity finds Start and Update by name, so renaming them stops the calls.
/// </summary>
public class CameraLookat : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
    }
}
