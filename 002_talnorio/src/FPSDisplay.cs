/*
 * Draws the smoothed frame time and frame rate in red at the top left, with text sized to 2% of
 * the screen height.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	private float deltaTime = 0.0f;
	
	private void Update()
	{
		// Moves 10% toward each new frame time, so a running value of 0.016 followed by a 0.026
		// frame gives 0.017.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}

	private void OnGUI()
	{
		int w = Screen.width;
		int h = Screen.height;
		var style = new GUIStyle();
		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 100;
		style.normal.textColor = new Color(1f, 0f, 0f, 1f);
		float ms = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", ms, fps);
		GUI.Label(rect, text, style);
	}
}
