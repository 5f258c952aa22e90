/*
 * Shows a URL text field and a button that starts a WWW request to that URL and waits for it to
 * finish.
 */
using UnityEngine;
using System.Collections;

public class test_dbdownloadfromweb : MonoBehaviour {

	string host;

	IEnumerator Start () {
		yield return null;
	}

	IEnumerator coDownload()
	{
		var w = new WWW(host);

		yield return w;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnGUI()
	{
		// OnGUI runs on every GUI event, so the returned text must be written back to host to keep
		// edits.
		host = GUI.TextField( new Rect(100, 100, 400, 130 ), host );

		if( GUI.Button( new Rect(520, 100, 240, 130 ), "DownLoad" ) )
		{
			StartCoroutine( coDownload() );
		}
	}
}
