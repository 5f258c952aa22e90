using UnityEngine;
using System.Collections;

public class test_timeline : MonoBehaviour {

	public UnityEngine.Playables.PlayableDirector pd;

	void Awake () {
	}

	// Use this for initialization
	void Start () {
		// pd must be assigned in the inspector. Playback starts on the first frame.
		pd.Play();
	}

	IEnumerator CoTest()
	{
		for(int n = 0; n < 1000; ++ n)
		{
			yield return null;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetTest()
	{

	}

	public void SetText(string txt)
	{
		
	}
}
