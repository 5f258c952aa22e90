/*
 * Counts ticks of a 3-second interval capped at 10, and disposes the subscription on the fifth, so
 * only five ticks run, ending at about 15 seconds.
 */
using UnityEngine;
using UniRx;
using System;
using System.Linq;

public class unirxoncetext : MonoBehaviour {

	System.IDisposable idis;

	void Start () {
		int cnt = 0;

		idis = Observable.Interval(TimeSpan.FromSeconds(3)).Take(10).Subscribe (_x =>
			{
				cnt ++;

				if( cnt >= 5 )
				{
					idis.Dispose();
				}
			});
	}

	// Update is called once per frame
	void Update () {
	
	}
}
