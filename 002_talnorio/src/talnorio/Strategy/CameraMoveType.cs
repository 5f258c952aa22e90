/*
 * Camera movement modes for the strategy view, with None as zero.
 */
using talnorio.Strategy;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace talnorio.Strategy
{
    public enum CameraMoveType
    {
        None,
        Control,
        Auto,
        Focuse
    }
}
