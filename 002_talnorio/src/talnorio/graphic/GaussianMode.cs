/*
 * Two Gaussian modes: cheap is 0, expensive is 1.
 */
using UnityEngine;

namespace talnorio.graphic
{
    public enum GaussianMode
    {
        cheap,
        expensive
    }
}
