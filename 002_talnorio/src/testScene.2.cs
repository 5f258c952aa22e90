using UnityEngine;

/// <summary>
/// Empty scene component. Start and Update do nothing here.
/// </summary>
public class testScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
