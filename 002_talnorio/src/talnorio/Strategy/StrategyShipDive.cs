/*
 * Dive particle effect adding a public Play that starts the cached system; inherited Update
 * destroys it when playback ends.
 */
using UnityEngine;

namespace talnorio.Strategy
{
    /// <summary>
    /// 艦の潜行エフェクト
    /// 一応、パーティクルで潜行のエフェクトなので
    /// </summary>
    public class StrategyShipDive : StrategyEffectParticle
    {

        #region Public method
        /// <summary>
        /// エフェクトの再生
        /// </summary>
        public virtual void Play()
        {
            particle.Play();
        }
        #endregion
    }
}
