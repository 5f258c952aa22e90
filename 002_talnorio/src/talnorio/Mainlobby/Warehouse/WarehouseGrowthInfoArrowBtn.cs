/*
 * Switches an arrow button between its on and off visuals by activating exactly one of two
 * assigned child objects.
 */
using UnityEngine;

namespace talnorio.Mainlobby.Warehouse
{

    public class WarehouseGrowthInfoArrowBtn : MonoBehaviour
    {
        [SerializeField]
        protected GameObject on;

        [SerializeField]
        protected GameObject off;

        /// <summary>
        /// ボタンの切り替え
        /// </summary>
        public void SetEnable(bool _isEnable)
        {
            if (_isEnable) {
                on.SetActive(true);
                off.SetActive(false);
            } else {
                on.SetActive(false);
                off.SetActive(true);
            }
        }
    }
}
