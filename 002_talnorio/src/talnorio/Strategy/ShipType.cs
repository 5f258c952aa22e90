/*
 * Ship kinds: mine, enemy or decoy, plus All and None.
 */
using talnorio.Strategy;
using UnityEngine;

namespace talnorio.Strategy
{
    public enum ShipType
    {
        None,
        My,
        Enemy,
        Decoy,
        All,
    }
}
