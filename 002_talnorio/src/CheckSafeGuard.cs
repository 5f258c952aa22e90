using UnityEngine;

public class CheckSafeGuard : MonoBehaviour {



	// Use this for initialization
	void Start ()
	{

	}

    // Update is called once per frame
    void Update ()
    {
        // Only the first touch's Began phase is checked; no action is taken on it.
        if (UnityEngine.Input.touchCount > 0)
        {
            if(UnityEngine.Input.GetTouch(0).phase == TouchPhase.Began)
            {

            }
        }
    }
}
