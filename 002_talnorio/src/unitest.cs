/*
 * Start runs a coroutine that waits on UniRx observables as yield instructions. It waits for a
 * one-second timer, then one second of real time that ignores time scale, then a web request, then
 * until the object reaches y 100.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using System;
using System.Linq;

public class unitest : UnityEngine.MonoBehaviour {

	IEnumerator TestNewCustomYieldInstruction()
	{
		yield return Observable.Timer(TimeSpan.FromSeconds(1)).ToYieldInstruction();

		// You can change Scheduler(ignoreTimeScale)
		yield return Observable.Timer(TimeSpan.FromSeconds(1), Scheduler.MainThreadIgnoreTimeScale).ToYieldInstruction();

		// If want to get return value, use Await
		ObservableYieldInstruction<string> o = ObservableWWW.Get("http://unity3d.com/").ToYieldInstruction(false);
		// With false, a failed request sets HasError instead of throwing, so the checks below can
		// inspect the result.
		yield return o;

		if (o.HasError)
		{
		}

		if (o.HasResult)
		{
		}

		// other sample(wait until transform.position.y >= 100)
		yield return this.transform.ObserveEveryValueChanged(x => x.position).FirstOrDefault(p => p.y >= 100).ToYieldInstruction();
	}

	void Start () {
		StartCoroutine (TestNewCustomYieldInstruction ());
	}
}
