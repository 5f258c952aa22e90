/*
 * Warehouse screen enums: sort item keys in two numbered groups, and the top tab, info or growth.
 */
using MainLobby;
using UnityEngine;
using UnityEngine.UI;

namespace talnorio.Mainlobby.Warehouse
{
    public enum SortItemType
    {
        None,
        
        /// <summary>
        /// First group takes values 1 to 9, after None at 0.
        /// </summary>
        Sort1_1,
        Sort1_2,
        Sort1_3,
        Sort1_4,
        Sort1_5,
        Sort1_6,
        Sort1_7,
        Sort1_8,
        Sort1_9,
        
        /// <summary>
        /// Second group continues at 10 right after Sort1_9, so Sort2_8 is 17.
        /// </summary>
        Sort2_1,
        Sort2_2,
        Sort2_3,
        Sort2_4,
        Sort2_5,
        Sort2_6,
        Sort2_7,
        Sort2_8
    }

    public enum TabCtrlType : byte
    {
        None,
        Info,
        Growth
    }
}
