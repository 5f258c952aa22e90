/*
 * Plays one clip on this object's AudioSource, optionally only between a start and an end time,
 * and releases it when playback stops. PlaySound stores the clip, the time range and the resource
 * path, then restarts the SoundTrace coroutine. SoundTrace plays the clip, waits until the source
 * stops and calls Init, which unloads the path through ResMgr and resets every field. A new
 * PlaySound cancels the pending coroutine first, so only one trace runs at a time.
 */
using System.Collections;
using talnorio.Global.Util;
using UnityEngine;

public class SoundTracer : MonoBehaviour
{
	private AudioSource audioSource;
	private bool isPlaying;
	private Coroutine coInitTimer;

	private string filePath = string.Empty;
	/// <summary>
	/// A value of -1 means no bound. SoundTrace trims playback only when both startTime and endTime
	/// are above -1.
	/// </summary>
	private float startTime = -1;
	private float endTime = -1;

	public bool IsPlaying { get { return isPlaying; }  }
	public string AudioName { get { if (audioSource == null || audioSource.clip == null) { return string.Empty; } return audioSource.clip.name; } }


	private void Awake()
	{
		audioSource = this.transform.GetOrAddComponent<AudioSource>();
		audioSource.playOnAwake = false;
	}


	public void PlaySound(AudioClip _clip, string _filePath, float _startTime = -1, float _endTime = -1)
	{
		// A null clip returns early and leaves the current playback and state as they are.
		if (_clip == null) { return; }

		isPlaying = true;
		audioSource.clip = _clip;
		startTime = _startTime;
		endTime = _endTime;
		filePath = _filePath;

		ClearCoroutine();
		coInitTimer = StartCoroutine(SoundTrace());
	}


	private void ClearCoroutine()
	{
		if (coInitTimer == null) { return; }

		StopCoroutine(coInitTimer);
		coInitTimer = null;
	}


	public void SetVolume(float _volume)
	{
		audioSource.volume = _volume;
	}


	public void Init()
	{
		if (audioSource.clip != null)
		{
			audioSource.Stop();
		}

		if (!string.IsNullOrEmpty(filePath))
		{
			ResMgr.Instance.Unload(filePath);
		}

		audioSource.clip = null;
		ClearCoroutine();

		startTime = endTime = -1;
		filePath = string.Empty;
		isPlaying = false;
	}


	IEnumerator SoundTrace()
	{
		audioSource.time = (startTime > -1) ? startTime : 0;
		audioSource.Play();

		if (startTime > -1 && endTime > -1)
		{
			// WaitForSeconds counts scaled time, so multiplying by timeScale makes the wait last
			// endTime - startTime real seconds. For example, start 2, end 5 and timeScale 0.5 give
			// a wait of 1.5 scaled seconds, which is 3 real seconds.
			yield return new WaitForSeconds((endTime - startTime) * Time.timeScale);
			audioSource.Stop();
		}

		WaitForSeconds wfs = new WaitForSeconds(0.1f);
		// After a trimmed stop this loop ends at once. Otherwise it polls every 0.1 seconds until
		// the clip finishes.
		while (audioSource.isPlaying)
		{
			yield return wfs;
		}
		yield return new WaitForEndOfFrame();
		Init();
	}
}
