/*
 * Holds the main lobby's fleet data and its message payloads. FleetUID owns three VesselUID slots,
 * and each slot carries a ship's UID, index and species plus five crew UID and index entries. Both
 * classes build zeroed slots in their constructors and clear them again through ValueToZero, with
 * FleetUID passing the call to each vessel. IsOKShip checks a candidate ship against all three
 * slots, using SQLMainLobbyQuery.GetShipSpecies to find its species.
 */
using talnorio.Boot;
using talnorio.Gameplay;
using talnorio.Server;
using talnorio.Utility;
using MyJson;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class MsgFleetTabBtnClick
    {
        public FleetTabBtnValue btnValue = FleetTabBtnValue.None;
        public bool CallFromWarehouse = false;
    }

    public class Msg_LocateArrangeEffect
    {
        public ArrangeEffectItemInfo AEInfo = new ArrangeEffectItemInfo();
    }

    // 함대에 포지션 변경 위해 기입하는 정보
    public class VesselUID
    {
        private long _shipUID;
        public long shipLevel;
        public long shipIDX;

        public long now_crew; //자신의 크루 수
        public long breakthrough; // the level of breakthrough 

        // 종류 
        public int shipSpecies;


        /// <summary>
        /// Both crew arrays hold five entries and are sized and zeroed together.
        /// </summary>
        public long[] arrayCrewUID = new long[5];
        public long[] arrayCrewIDX = new long[5];

        //UID
        public long shipUID
        {
            get { return this._shipUID; }
            set { this._shipUID = value; }
        }

        public VesselUID()
        {
            shipUID = 0;
            shipIDX = 0;

            for (int i = 0; i < 5; ++i)
            {
                arrayCrewUID[i] = 0;
                arrayCrewIDX[i] = 0;
            }
        }

        /// <summary>
        /// Resets the ship UID, the ship index and both crew arrays, while shipLevel, now_crew,
        /// breakthrough and shipSpecies keep their values.
        /// </summary>
        public void ValueToZero()
        {
            shipUID = 0;
            shipIDX = 0;

            for (int i = 0; i < 5; ++i)
            {
                arrayCrewUID[i] = 0;
                arrayCrewIDX[i] = 0;
            }
        }
    }



    public class FleetUID
    {
        public VesselUID[] arrayVesselUID = new VesselUID[3];

        public FleetUID()
        {
            for (int i = 0; i < arrayVesselUID.Length; ++i)
            {
                arrayVesselUID[i] = new VesselUID();
            }
        }

        public void ValueToZero()
        {
            for (int i = 0; i < arrayVesselUID.Length; ++i)
            {
                arrayVesselUID[i].ValueToZero();
            }
        }

        // 해당 함대에 배가 중복 존재하는지 확인하는 펑션
        public bool IsOKShip(long _ShipUID, long _ShipIDX, out int _ShipSpecies)
        {
            _ShipSpecies = 0;
            // A slot with the same index or UID rejects the candidate, and cleared slots hold 0 in
            // both, so a candidate with UID or index 0 is rejected while any slot is empty.
            for (int idx = 0; idx < 3; ++idx)
            {
                if (arrayVesselUID[idx].shipIDX == _ShipIDX || arrayVesselUID[idx].shipUID == _ShipUID)
                {
                    return false;
                }

                // The lookup repeats on each pass, and species 0 rejects the ship; the out value
                // stays 0 when the first slot's duplicate check returns false.
                _ShipSpecies = SQLMainLobbyQuery.GetShipSpecies(_ShipIDX);
                if (_ShipSpecies == 0)
                {
                    return false;
                }

                // Example: for slots with species 2, 5 and 3, a candidate of species 5 returns
                // false at idx 1, so true needs all three slots to pass every check.
                if (arrayVesselUID[idx].shipSpecies == _ShipSpecies)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
