using UnityEngine;

namespace talnorio.Strategy
{
    /// <summary>
    /// Adds nothing to the base; it is removed once the particle finishes.
    /// </summary>
    public class StrategyShipWave : StrategyEffectParticle
    {
    }
}
