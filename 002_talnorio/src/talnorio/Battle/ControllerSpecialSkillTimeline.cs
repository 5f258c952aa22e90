/*
 * Plays the special-skill music from its own child audio sources on start, and on skip fades to
 * white before handing completion back to scene_battle.
 */
using talnorio.Global;
using UniRx;
using UnityEngine;

namespace talnorio.Battle
{
	public class ControllerSpecialSkillTimeline : MonoBehaviour
	{
		private AudioSource[] listBgm;

		private void Awake()
		{
			// Inactive children are included, so sources disabled in the hierarchy are still
			// found.
			this.listBgm = base.GetComponentsInChildren<AudioSource>(true);
		}

		private void Start()
		{
			this.SpecialSkillBGM();
		}

		private void SpecialSkillBGM()
		{
			for (int i = 0; i < this.listBgm.Length; i++)
			{
				AudioSource audioSource = this.listBgm[i];
				// Only clips named special_skill go to the global BgmManager.
				if (!(audioSource == null) && audioSource.clip.name == "special_skill")
				{
					Singleton<BgmManager>.Instance.PlayBGM(audioSource.clip);
				}
			}
		}

		public void OnX2Play()
		{
		}

		private void OnComplete()
		{
			// Cancelling first leaves exactly one OnCompleteSpecialSkill pending, run by Invoke
			// after this call rather than inside it, followed by a one-second fade out.
			scene_battle.Instance.CancelInvoke("WhiteFadeIn");
			scene_battle.Instance.CancelInvoke("OnCompleteSpecialSkill");
			scene_battle.Instance.Invoke("OnCompleteSpecialSkill", 0f);
			MessageBroker.Default.Publish<WhiteFadeInOut.MsgFade>(new WhiteFadeInOut.MsgFade
			{
				duration = 1f,
				mode = WhiteFadeInOut.MsgFade.MODE.OUT,
				OnComplete = delegate
				{
				}
			});
		}

		public void OnSkip()
		{
			if (scene_global.Instance == null)
			{
				this.OnComplete();
				return;
			}
			MessageBroker.Default.Publish<WhiteFadeInOut.MsgFade>(new WhiteFadeInOut.MsgFade
			{
				duration = 0.75f,
				mode = WhiteFadeInOut.MsgFade.MODE.IN,
				OnComplete = delegate
				{
					this.OnComplete();
				}
			});
		}
	}
}
