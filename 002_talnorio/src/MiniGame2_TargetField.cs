using UnityEngine;

/// <summary>
/// Holds no logic. Only its two empty Unity callbacks are here.
/// </summary>
public class MiniGame2_TargetField : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
