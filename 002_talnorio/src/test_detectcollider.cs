using UnityEngine;

/// <summary>
/// Unity calls OnTriggerEnter only when one of the colliders is a trigger.
/// </summary>
public class test_detectcollider : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
	}

	//Detect collisions between the GameObjects with Colliders attached
	void OnTriggerEnter(Collider other)
	{
	}

	// Update is called once per frame
	void Update () 
	{
	}
}
