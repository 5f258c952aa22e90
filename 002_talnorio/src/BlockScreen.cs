/*
 * Shows a blocking view while any caller holds a block key and hides it once every key is
 * released. Each key given a positive timeout gets a UniRx timer that releases it. The static
 * dictionary of timer handles is what counts the active blocks. Awake must run first to set the
 * static instance, since Block returns early without it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class BlockScreen : MonoBehaviour
{
	static bool isCancelTimeout = false;
	private static BlockScreen instance;

	static Dictionary<string, IDisposable> dicHandle = new Dictionary<string, IDisposable> ();

	public static bool ISBLOCKING { get { return instance.gameObject.activeSelf; } }

	public static float SHOWTIME { get; set; }

	// Singleton
	private void Awake()
	{
		instance = this;
		BlockScreen.SHOWTIME = 0f;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private Transform view
	{
		get { return this.transform.FindIgnoreActive("view"); }
	}

	/// <summary>
	/// Example: Block("a") stores a timer and shows the view; Block("b") raises the count to 2 and
	/// returns; UnBlock("a") leaves 1, so the view stays; UnBlock("b") hides it. A timeout of zero
	/// or less starts no timer and adds no key.
	/// </summary>
	public static void Block(string keyCode, float timeout = 30.0f)
	{
		if (instance == null)
            return;

		if(timeout > 0.0f)
		{
			isCancelTimeout = false;
			IDisposable idspose = Observable.Timer (System.TimeSpan.FromSeconds (timeout)).Subscribe (_x => {
				BlockScreen.UnBlock (keyCode);
			});
			if (!dicHandle.ContainsKey (keyCode)) {
				dicHandle.Add (keyCode, idspose);
			}
		}

		if (dicHandle.Count() > 1)
        {
            return;
		}
        instance.view.gameObject.SetActive(true);
    }
	public static void UnBlockAll() {
		// The keys are copied first because UnBlock removes entries from the dictionary being
		// walked.
		List<string> arrKey = dicHandle.Keys.ToList ();
		foreach (var key in arrKey) {
			UnBlock (key);
		}
	}
	public static void UnBlock(string keyCode) {
		if (string.IsNullOrEmpty (keyCode)) {
			return;
		}
		if (dicHandle.ContainsKey (keyCode)) {
			dicHandle [keyCode].Dispose ();
			dicHandle.Remove (keyCode);
		}

		if (dicHandle.Count () == 0 && instance != null && instance.view != null) {
			instance.view.gameObject.SetActive(false);
		}
    }

	[Obsolete("dont use it")]
	private IEnumerator CoWaitTimeCheck (string keyCode, float timeOut)
	{
		float timeStamp = Time.time;
		WaitForSeconds w = new WaitForSeconds (0f);
		while (Time.time - timeStamp < timeOut) {
			if (isCancelTimeout) {
				BlockScreen.UnBlock (keyCode);
				yield break;
			}
			yield return w;
		}
		BlockScreen.UnBlock (keyCode);
		yield return null;
	}
}
