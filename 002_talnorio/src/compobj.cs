/*
 * Destroys its GameObject on any published Msg. TakeUntilDestroy ends the subscription along with
 * it.
 */
using UnityEngine;
using UniRx;
using System;

public class compobj : MonoBehaviour {
	public class Msg {}

	void Start () {
		MessageBroker.Default.Receive<Msg>().TakeUntilDestroy(this).Subscribe (_x =>
			{
				Destroy( gameObject );
			});
	}

	void Update () {
	}
}
