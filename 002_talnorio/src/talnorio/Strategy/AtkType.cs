using talnorio.Strategy;
using UnityEngine;

namespace talnorio.Strategy
{
    /// <summary>
    /// None is 0; Control through Lure take 1 to 5 in order.
    /// </summary>
    public enum AtkType
    {
        None,
        Control,
        Rush,
        Guard,
        Stop,
        Lure
    }
}
