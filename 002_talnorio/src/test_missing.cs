/*
 * On any key, destroys obj and publishes 100 compobj.Msg messages at once, plus 100 more one
 * second later, which destroys any compobj still alive.
 */
using UnityEngine;
using UniRx;
using System;

public class test_missing : MonoBehaviour {

	public GameObject obj;

	void Start () {
	}

	void Update () {
		if( Input.anyKeyDown )
		{
			Destroy(obj);
			for (int n = 0; n < 100; ++ n)
			{
				MessageBroker.Default.Publish(new compobj.Msg());

				Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe (_x =>
					{
						MessageBroker.Default.Publish(new compobj.Msg());
					});
			}
		}
	}
}
