/*
 * Holds a playing flag hidden in the Inspector and a volume limited there to 0.1 through 1.0;
 * Start and Update do nothing.
 */
using System;
using UnityEngine;

namespace talnorio.Global
{
	public class BgmObj : MonoBehaviour
	{
		[HideInInspector]public bool IsPlaying = false;
		[Range(0.1f, 1.0f)]public float volume = 0.5f;

		void Start()
		{
		}
		 
		void Update()
		{
		}
	}
}
