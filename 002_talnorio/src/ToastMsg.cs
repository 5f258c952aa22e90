/*
 * Shows one on-screen text message through immediate-mode GUI for a set number of seconds.
 * ShowToastMsg sets the text, rectangle and expiry, Update clears the text once Time.time passes
 * the expiry, and OnGUI draws the label only while there is text.
 */
using UnityEngine;

public class ToastMsg : Singleton<ToastMsg>
{
    private string _Msg;
    private float _EndTime;
    private Rect _Rect;
    private GUIStyle _guiStyle;

	private void Start()
	{
		// An _EndTime of 0 means no toast is pending, so Update skips the expiry check.
		_EndTime = 0.0f;
		_Msg = string.Empty;
		// A 1x1 opaque red texture stretches to serve as the label background.
		Texture2D bgTexture = new Texture2D( 1 , 1 , TextureFormat.RGBA32 , false );
		bgTexture.SetPixel( 0 , 0 , new Color( 1 , 0 , 0 , 1 ) );
		bgTexture.Apply();
		
		_guiStyle = new GUIStyle();
		_guiStyle.fontSize = 24;
		_guiStyle.normal.textColor = Color.green;
		_guiStyle.normal.background = bgTexture;
	}
	
	private void Update()
	{
		if(_EndTime != 0 && Time.time > _EndTime)
		{
			_Msg = string.Empty;
			_EndTime = 0.0f;
		}
	}
	
	void OnGUI()
	{
		if(_Msg != string.Empty)
		{
			GUI.Label(_Rect, _Msg, _guiStyle); 
		}
	}
	
	public void ShowToastMsg(string msg, float time, float x , float y, float width, float height)
	{
        _Msg = msg;
        // A new call replaces any message already shown and restarts its timer.
        _EndTime = Time.time + time;
        _Rect.x = x;
        _Rect.y = y;
        _Rect.width = width;
        _Rect.height = height;
	}
}
