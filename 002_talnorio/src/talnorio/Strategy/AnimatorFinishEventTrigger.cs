/*
 * Adds an animation event at the end of every clip in the attached Animator's controller that has
 * no events, and relays each one as OnFinishAnimation with the clip's name.
 */
using System;
using UnityEngine;

namespace talnorio.Strategy
{
	public class AnimatorFinishEventTrigger : MonoBehaviour
	{
		public event Action<string> OnFinishAnimation;

		private void Awake()
		{
			RuntimeAnimatorController ac = GetComponent<Animator>().runtimeAnimatorController;

			foreach (AnimationClip clip in ac.animationClips) {
				// Clips that already have any event get no end event added here.
				if (clip.events.Length == 0) {
					AnimationEvent evt = new AnimationEvent();
					evt.functionName = "OnFinishAnimationTrigger";
					evt.stringParameter = clip.name;
					evt.time = clip.length;

					clip.AddEvent(evt);
				}
			}
		}

		private void OnFinishAnimationTrigger(string name)
		{
			if (OnFinishAnimation != null) {
				OnFinishAnimation(name);
			}

		}
	}
}
