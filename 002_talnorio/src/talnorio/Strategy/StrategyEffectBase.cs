/*
 * Base component holding an inspector-assigned effect object whose components the subclasses read.
 */
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyEffectBase : MonoBehaviour
    {
        [SerializeField]
        protected GameObject effect; // エフェクトCSにデータを格納


        void Awake()
        {

        }

        void Update()
        {

        }
    }
}
