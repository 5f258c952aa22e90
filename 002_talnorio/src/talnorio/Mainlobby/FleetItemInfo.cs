/*
 * Data types for the fleet picker. msgFleetSelect announces which zero-based fleet was chosen in
 * which mode. FleetItemInfo feeds one fleet button with its start state and up to three model
 * texture paths.
 */
using UnityEngine;
using UniRx;
using talnorio.Global.Util;

namespace talnorio.Mainlobby
{
    //--------------------------------------------------------------------------------------------------
    //Item
    //--------------------------------------------------------------------------------------------------
    public class msgFleetSelect
    {
        public int FleetIndex_ZeroBase;
        public FormationModifyMode fmMode;
    }


    public class FleetItemInfo : ScrollItemInfo
    {
        public int fleetIndex_ZeroBase = default;
        public FormationModifyMode fmMode = FormationModifyMode.Main;

        public FleetBtnState btnInitState = FleetBtnState.AlreadyUnlocked;

        /// <summary>
        /// A null path hides that model slot in FleetItemManager.
        /// </summary>
        public string[] arrayTexMentalModelPath = new string[3];
    }
}
