using UnityEngine;

public class parentbox : MonoBehaviour {

	float z;
	[SerializeField]
	private float speed = 10;

	// Use this for initialization
	void Start () {
		z = this.transform.localRotation.eulerAngles.z ;
	}
	
	// Update is called once per frame
	void Update ()
	{
		z += Time.deltaTime * speed;
		// Wraps past 360 to keep z bounded. It turns at speed degrees per second.
		if( z > 360.0f )z = 0.0f;
		this.transform.localRotation = Quaternion.Euler(0, 0, z);
	}
}
