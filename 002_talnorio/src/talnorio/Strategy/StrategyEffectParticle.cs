/*
 * Drives the effect object's particle system: Awake caches it, Update destroys this object once
 * playback ends without a pause, and Stop and Resume pause and restart it.
 */
using UnityEngine;
using UniRx;

namespace talnorio.Strategy
{
    public class StrategyEffectParticle : StrategyEffectBase
    {
        protected ParticleSystem particle;


        protected virtual void Awake()
        {
            particle = effect.GetComponent<ParticleSystem>();
        }

        protected virtual void Update()
        {
            // Paused systems report not playing, so the isPaused check keeps Stop from destroying
            // the effect.
            if (!particle.isPaused && !particle.isPlaying)
            {
                // 再生終了したらdestroy
                DestroyImmediate(gameObject);
            }
        }

        /// <summary>
        /// 中断していたエフェクトの再生再開
        /// </summary>
        public void Resume()
        {
            particle.Pause(false);
            particle.Play();
        }

        /// <summary>
        /// エフェクトの再生を中断する
        /// </summary>
        public void Stop()
        {
            particle.Pause(true);
        }
    }
}
