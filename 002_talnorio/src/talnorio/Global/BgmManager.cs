/*
 * Plays one background track at a time and cross-fades between tracks using two AudioSources and
 * iTween value tweens. Awake loads the known tracks into a key-to-clip dictionary and follows BGM
 * volume messages. PlayBGM hands the current track to the fade-out source through StopBGM, then
 * fades the new clip up from 0. OnStopComplete clears the fade-out source after the fade duration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace talnorio.Global
{
	//fadein 
	//fadeout
	//오디오 통합 관리
	public class BgmManager : Singleton<BgmManager>
	{
		/// <summary>
		/// The fade-in source plays the current track; StopBGM hands it to the fade-out source,
		/// which fades it out and is cleared.
		/// </summary>
		[SerializeField]
		private AudioSource bgmFadeInSource;
		[SerializeField]
		private AudioSource bgmFadeOutSource;

		[SerializeField]float fadeDuration = 0.75f;


		string curPlayBGM = string.Empty;

		/// <summary>
		/// Parallel to LIST_BGM_NAME by index; for example, index 1 maps the key "base" to
		/// "Sound/BGM/BaseBGM", so both lists must keep the same order and length.
		/// </summary>
		readonly List<string> LIST_BGM_KEY = new List<string>(){"lobby", "base", "strategy", "tactics_boss", "tactics_normal", "title", "strategy_victory", "ship_building", "raid_phase_1", "raid_phase_2", "raid_phase_3", "raid_special_skill"};
		readonly List<string> LIST_BGM_NAME = new List<string>(){"lobby", "BaseBGM", "strategy", "tactics_boss", "tactics_normal", "title", "strategy_victory", "ShipBuildingMFX", "RaidPhase1_MFX_B", "RaidPhase2_MFX", "RaidPhase3_MFX", "RaidSpecialSkill_MFX"};
		readonly string PATH_BGM = "Sound/BGM/";
		private Dictionary<string, AudioClip> listBGM = new Dictionary<string, AudioClip>();



		void Awake() {
			LoadBGMData();

			MessageBroker.Default.Receive<OptionManager.MsgBgmVolume>().TakeUntilDestroy(this).Subscribe(_x=>{
				// Only a playing fade-in source takes the new volume; the fade-out source is left
				// to its fade.
				if ((bgmFadeInSource != null) && bgmFadeInSource.isPlaying)
				{
					this.bgmFadeInSource.volume = _x.volume;
				}
			});
		}

		private void LoadBGMData() {
			for (int i = 0; i < LIST_BGM_NAME.Count; i++) {
				var bgmName = LIST_BGM_NAME[i];
				var bgmKey = LIST_BGM_KEY[i];
				string audioFileName = PATH_BGM + bgmName;
				AudioClip clip = Singleton<talnorio.Global.Util.ResMgr>.Instance.Copy (audioFileName, typeof(AudioClip)) as AudioClip;
				// Clips that fail to load are left out, so their keys are absent from listBGM.
				if (clip == null) {
					continue;
				}
				listBGM.Add (bgmKey, clip);
			}
		}

		public void FadeIn(float targetVolume, float duration)
		{
			// iTween calls the method named by "onupdate" on this object with each interpolated
			// value, so renaming ChangeFadeInVolume breaks the fade.
			Hashtable ht = iTween.Hash("from", bgmFadeInSource.volume, "to", targetVolume, "time", duration, "onupdate", "ChangeFadeInVolume");
			iTween.ValueTo(base.gameObject, ht);
		}

		private void ChangeFadeInVolume(float val)
		{
			if (this.bgmFadeInSource == null)
			{
				return;
			}
			val = Mathf.Clamp01(val);
			this.bgmFadeInSource.volume = val;
		}

		public void FadeOut(float targetVolume, float duration)
		{
			Hashtable ht = iTween.Hash("from", this.bgmFadeOutSource.volume, "to", targetVolume, "time", duration, "onupdate", "ChangeFadeOutVolume");
			iTween.ValueTo(base.gameObject, ht);
		}

		private void ChangeFadeOutVolume(float val)
		{
			if (bgmFadeOutSource.clip == null)
			{
				return;
			}
			val = Mathf.Clamp01(val);
			this.bgmFadeOutSource.volume = val;
			// Reaching zero stops the source before OnStopComplete clears its clip.
			if (val <= 0f)
			{
				this.bgmFadeOutSource.Stop();
			}
		} 

		/// <summary>
		/// Acts as a toggle: it pauses a playing track and otherwise calls Play.
		/// </summary>
		public void Pause()
		{
			if (this.bgmFadeInSource != null && this.bgmFadeInSource.clip != null)
			{
				if(this.bgmFadeInSource.isPlaying) {
					this.bgmFadeInSource.Pause();
				} else {
					this.bgmFadeInSource.Play();
				}
			}
		}
		public void Resume()
		{
			if ((this.bgmFadeInSource != null) && (this.bgmFadeInSource.clip != null))
			{
				this.bgmFadeInSource.UnPause();
			}
		}

		public void Next()
		{
		}

		public void PlayBGM(string clipName)
		{
			// curPlayBGM holds a key here but a clip name in the AudioClip overload, so the two
			// overloads treat a track as already playing only when its key and clip name match.
			if (curPlayBGM == clipName) {
				return;
			}
			StopBGM ();
			if (this.bgmFadeOutSource == null)
			{
				return;
			}
			bgmFadeInSource.clip = null;
			// clipName must be a key loaded in LoadBGMData; any other key makes the dictionary
			// indexer throw.
			bgmFadeInSource.clip = listBGM [clipName];
			this.bgmFadeInSource.volume = 0f;
			this.bgmFadeInSource.Play();
			curPlayBGM = clipName;
			FadeIn (Singleton<OptionManager>.Instance.Volume_Bgm, fadeDuration);
		}
		public void PlayBGM(AudioClip clip)
		{
			if (clip == null) {
				return;
			}
			if (curPlayBGM == clip.name) {
				return;
			}
			StopBGM ();
			if (this.bgmFadeOutSource == null)
			{
				return;
			}
			bgmFadeInSource.clip = null;
			bgmFadeInSource.clip = clip;
			this.bgmFadeInSource.volume = 0f;
			this.bgmFadeInSource.Play();
			curPlayBGM = clip.name;
			FadeIn (Singleton<OptionManager>.Instance.Volume_Bgm, fadeDuration);
		}


		private void OnStopComplete()
		{
			if (this.bgmFadeOutSource.clip == null)
			{
				return;
			}
			this.bgmFadeOutSource.Stop();
			this.bgmFadeOutSource.clip = null;
		}

		public void StopBGM()
		{
			if (this.bgmFadeOutSource == null)
			{
				return;
			}
			// A clip still on the fade-out source means an earlier fade has not finished, so this
			// call returns and PlayBGM swaps the fade-in clip with no fade-out.
			if (this.bgmFadeOutSource.clip != null)
			{
				return;
			}
			this.bgmFadeOutSource.clip = this.bgmFadeInSource.clip;
			this.bgmFadeOutSource.volume = this.bgmFadeInSource.volume;
			this.bgmFadeOutSource.Play();
			// The time is copied after Play so the fade-out picks up where the fade-in source had
			// reached.
			this.bgmFadeOutSource.time = this.bgmFadeInSource.time;
			this.bgmFadeInSource.Stop();
			curPlayBGM = string.Empty;
			FadeOut(0f, fadeDuration);
			// Invoke calls OnStopComplete by name after the fade's duration, which frees the
			// fade-out source for the next StopBGM.
			Invoke("OnStopComplete", fadeDuration);
		}
	}
}
