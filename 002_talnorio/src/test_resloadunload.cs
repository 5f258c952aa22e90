/*
 * The Up arrow starts a coroutine that gets a GameObject from the ResLinker entry "ResL00" via
 * Copy and a Texture2D from "ResL2" via Refrence, then shows the texture on rr.
 */
using UnityEngine;
using System.Collections;

public class test_resloadunload : MonoBehaviour {

	bool isContinue;
	public UnityEngine.UI.RawImage rr;

	IEnumerator Start () {
		yield return null;
	}

	IEnumerator coResLinker()
	{
		UnityEngine.GameObject go = null;

		go = (UnityEngine.GameObject)talnorio.Global.Util.ResLinker.Get("ResL00" ).Copy("Prefab_01");
		// Resets position, rotation and scale, so the copy sits at its parent's origin with no
		// rotation or scaling.
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity ;
		go.transform.localScale = Vector3.one ;

		// The cast requires the "tex_01" entry to be a Texture2D.
		var tex = (UnityEngine.Texture2D)talnorio.Global.Util.ResLinker.Get("ResL2").Refrence ("tex_01");
		rr.texture = tex;

		yield return null;
	}
	
	void Update ()
	{
		if( Input.GetKeyDown(KeyCode.UpArrow) )
		{
			StartCoroutine( coResLinker() );
		}
		if( Input.GetKeyDown(KeyCode.DownArrow) )
		{
			isContinue = false;
		}
		if( Input.GetKeyDown(KeyCode.Space) )
		{
		}
	}
}
