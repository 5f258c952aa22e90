using talnorio.Strategy;
using UnityEngine;

namespace talnorio.Strategy
{
    /// <summary>
    /// None is 0; Control through Lure take 1 to 5 in order; Near, the enemy's default choice of
    /// the nearest target, is 6.
    /// </summary>
    public enum AtkType
    {
        None,
        Control,
        Rush,
        Guard,
        Stop,
        Lure,
        Near
    }
}
