using UnityEngine;

/// <summary>
/// 해상도 조절하는 객체에 붙혀서 일괄 조절
/// </summary>
public class ChangeRootResolution : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        // Setting the manual size to the real screen size makes UIRoot lay out at one UI unit per
        // pixel.
        Vector2 screenResolution = NGUITools.screenSize;
        this.GetComponent<UIRoot>().manualWidth = (int)screenResolution.x;
        this.GetComponent<UIRoot>().manualHeight = (int)screenResolution.y;

    }

    // Update is called once per frame
    void Update ()
    {

    }
}
