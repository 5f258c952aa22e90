/*
 * Wraps a particle effect so callers can tint every particle system under it, including its own,
 * and start it through the required ParticleAutoDestroy component, which receives the completion
 * callback.
 */
using UnityEngine;

namespace talnorio.Battle
{
    [RequireComponent(typeof(ParticleAutoDestroy))]
    [RequireComponent(typeof(ParticleSystem))]
    public class ControllerChangeGlowColor : MonoBehaviour {
        ParticleAutoDestroy pad;
        ParticleSystem[] pss;
        void Awake () {
            pad = GetComponent<ParticleAutoDestroy>();
            // Cached once in Awake, so particle systems added as children later are not tinted.
            pss = GetComponentsInChildren<ParticleSystem>();
		}

        public void Play(System.Action<ParticleAutoDestroy> callback)
        {
            pad.Play(callback);
        }

        public void ApplyGlowColor(Color glowColor)
        {
            foreach (var p in pss)
            {
                var ma = p.main;
                // Setting startColor through this local module copy still changes the particle
                // system itself.
                ma.startColor = glowColor;
            }
        }

        void Start () {
		
		}

        
		void Update () {
            
        }
	}
}
