using UnityEngine;

/// <summary>
/// Empty component. Start and Update do nothing here.
/// </summary>
public class SampleLocal : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
