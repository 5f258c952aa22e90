/*
 * Polls the PlayableDirector on the same GameObject every 0.1 s and, once it is no longer playing,
 * shows "TimeLine End" through the immediate-mode GUI.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Playables;

public class CheckTimeLine: MonoBehaviour {
	PlayableDirector pd;
	string strText = string.Empty;
	// Use this for initialization
	void Start () {
		pd = GetComponent<PlayableDirector> ();
		// Without a director no polling starts, so the label stays empty.
		if (pd != null ) {
			StartCoroutine(test());
		}
	}
	
	IEnumerator test () {
		while (true) {
			yield return new WaitForSeconds (0.1f);

			// Any non-playing state ends the loop, including a director that was paused or never
			// started.
			if( pd.state != PlayState.Playing )
			{
				strText = "TimeLine End";
				break;
			}
		}
	}

	void OnGUI ()
	{
		GUI.Label (new Rect (0, 0, 600, 600), strText);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
