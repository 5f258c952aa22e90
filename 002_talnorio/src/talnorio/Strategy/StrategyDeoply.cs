/*
 * Particle effect with the inherited pause, resume and self-destroy-after-playback behaviour.
 */
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyDeoply : StrategyEffectParticle
    {
    }
}
