/*
 * Play-mode tests that spawn a ball prefab above a scenery prefab and step frame by frame. A test
 * fails if the ball drops below y 0 and passes a run once the ball comes to rest. CleanUp runs
 * between runs so each SetupScene starts with a fresh scene.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.TestTools;
using NUnit.Framework;
using System.Collections;


public class TestRunner_Test {

	// A Test behaves as an ordinary method
	[Test]
	public void TestRunner_TestPlus()
	{
		var a = 1;
		var b = 2;
		var s = a + b;
		Assert.AreEqual(3, s);
	}

	/// <summary>
	/// Runs the settle check 1000 times in one test, with a new scene and a new random height each
	/// time.
	/// </summary>
	[UnityTest]
	public IEnumerator TestRunner_StopBouncing()
	{
		// A time scale of 10 makes physics advance ten times faster per real second, which
		// shortens each run.
		Time.timeScale = 10.0f;

		for(var i = 0 ; i < 1000; ++ i )
		{
			SetupScene();

			while( true )
			{
				yield return null;

				// Unity names an instantiated copy of the "Ball" prefab "Ball(Clone)", which is
				// how the ball is found again each frame.
				var Pos = GameObject.Find("Ball(Clone)").transform.position;
				if( Pos.y < 0.0f )
				{
					CleanUp();
					Assert.Fail();
				}

				// A squared speed below 0.0001 means a speed below 0.01 units per second, and this
				// counts as at rest.
				if( GameObject.Find("Ball(Clone)").GetComponent<Rigidbody>().velocity.sqrMagnitude < 0.0001 )
				{
					CleanUp();
					break;
				}
			}
		}

		CleanUp();
	}

	/// <summary>
	/// Each of the 1000 iterations runs StopBouncing1 and then StopBouncing2 to completion as
	/// nested coroutines.
	/// </summary>
	[UnityTest]
	public IEnumerator Run100Times()
	{
		for(var i = 0 ; i < 1000; ++ i )
		{
			yield return StopBouncing1();
			yield return StopBouncing2();
		}

	}

	[UnityTest]
	public IEnumerator StopBouncing1()
	{
		SetupScene();

		while( true )
		{
			yield return null;

			var Pos = GameObject.Find("Ball(Clone)").transform.position;
			if( Pos.y < 0.0f )
			{
				CleanUp();
				Assert.Fail();
			}

			if( GameObject.Find("Ball(Clone)").GetComponent<Rigidbody>().velocity.sqrMagnitude < 0.0001 )
			{
				CleanUp();
				break;
			}
		}
	}

	[UnityTest]
	public IEnumerator StopBouncing2()
	{
		SetupScene();

		while( true )
		{
			yield return null;

			var Pos = GameObject.Find("Ball(Clone)").transform.position;
			if( Pos.y < 0.0f )
			{
				CleanUp();
				Assert.Fail();
			}

			if( GameObject.Find("Ball(Clone)").GetComponent<Rigidbody>().velocity.sqrMagnitude < 0.0001 )
			{
				CleanUp();
				break;
			}
		}
	}

	/// <summary>
	/// Destroys every GameObject in the scene except those holding the test runner components,
	/// which are looked up by type name, so the test host survives.
	/// </summary>
	private void CleanUp()
	{
		// Clean up game objects created by previous executions of the test
		foreach (var go in GameObject.FindObjectsOfType<GameObject>())
		{
			var isTestPlaymodeTestsController = go.GetComponent ("UnityEngine.TestTools.TestRunner.PlaymodeTestsController");
			if ( isTestPlaymodeTestsController != null )
				continue;

			var isTestRunner = go.GetComponent ("Code-based tests runner");
			if (isTestRunner != null)
				continue;

			UnityEngine.Object.DestroyImmediate(go);
		}

		var componentToKeep = GameObject.Find ("Code-based tests runner");

		if ( componentToKeep != null ) {
		}
	}

	/// <summary>
	/// Sets up the scene with the ball placed at a random height.
	/// </summary>
	private void SetupScene()
	{
		// Both prefabs are loaded from Resources by name and instantiated.
		var scenery = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenery"));
		var ball    = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Ball"));

		var pos = ball.transform.position;
		// With int arguments, Random.Range excludes the maximum, so the height is a whole number
		// from 4 to 99.
		pos.y = Random.Range(4, 100);
		ball.transform.position = pos;
	}
}
