/*
 * Edits the client's copy of formation data held by the packet manager and sends it to the server.
 * Fleets are rows of three ship uids in navy, and each ship in Wserver_ships has a crew_list
 * indexed by EFormationType. Most edits first clear the uid from the slot it already holds, so it
 * leaves its previous place, then write it into the target slot and send either the main-lobby
 * packet or a crew-change request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stores;
using talnorio.Data;

namespace talnorio.Mainlobby
{
    public class Formation_Manager
    {
        public Formation_Manager()
        {
        }

        public bool IsCanFormation(int Fleet,int Vessel , EFormationType formationType, long uid)
        {
            return true;
        }

        public void SendFormation(int FleetIndex, FleetUID _nowFleetUID)
        {
            // Exactly three slots are copied, so the source needs at least three entries; the
            // whole main-lobby data is then sent.
            for (var i = 0; i < 3; i++)
            {
                scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[FleetIndex][i] = _nowFleetUID.arrayVesselUID[i].shipUID;
            }
            scene_mainlobby.Instance.packetManager.Global_SendPacket(EServerDataKey.main_lobby, EServerDataChallengeKey.None);
        }

        public void SendFormation(int FleetIndex, long[] _ArrayUID)
        {
            for (var i = 0; i < 3;i++ )
            {
                scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[FleetIndex][i] = _ArrayUID[i];
            }
            scene_mainlobby.Instance.packetManager.Global_SendPacket(EServerDataKey.main_lobby, EServerDataChallengeKey.None);
        }

        public void ChangeFormation_Ship(int FleetIndex, int VesselIndex, long OldUid, long NewUid)
        {
            // A NewUid of 0 just empties the target slot; otherwise the ship is first taken out of
            // its earlier slot. If it already sat in the target slot, it is cleared and then
            // written back.
            if (NewUid != 0)
            {
                SetOldShipToZero(NewUid);
            }
            
            scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[FleetIndex][VesselIndex] = NewUid;
            scene_mainlobby.Instance.packetManager.Global_SendPacket(EServerDataKey.main_lobby , EServerDataChallengeKey.None);
        }

        public void ChangeFormation_Crew(int FleetIndex , int VesselIndex , EFormationType formationType , long ShipUid , long OldUid , long NewUid)
        {
            var str = $"ChangeForamtion_Crew : {FleetIndex}, {VesselIndex} , {formationType} , {ShipUid} , {OldUid} , {NewUid}";

            // Picking the ship's own uid only returns to the previous page, with nothing changed
            // or sent.
            if(ShipUid == NewUid)
            {
                scene_mainlobby.Instance.ChangeToOldPage();
                return;
            }

            // For Mental, the uid goes into the fleet's ship slots rather than a crew list, and
            // only this fleet is searched for an earlier copy.
            if(formationType == EFormationType.Mental)
            {
                // Each step has its own try, so an exception in one step does not stop the steps
                // after it.
                try
                {
                    for(var i = 0; i < 3; i++)
                    {
                        if(scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[FleetIndex][i] == NewUid)
                        {
                            scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[FleetIndex][i] = 0;
                            break;
                        }
                    }
                }
                catch(Exception e) { }
                try
                {
                    scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[FleetIndex][VesselIndex] = NewUid;
                }
                catch (Exception e) { }
                try
                {
                    scene_mainlobby.Instance.packetManager.Global_SendPacket(EServerDataKey.main_lobby, EServerDataChallengeKey.None);
                }
                catch (Exception e) { }
            }
            else
            {
                // Ship indexes sent with the crew change: first the ship the crew member left (-1
                // if none or NewUid is 0), then the receiving ship. Example: a move from ship
                // index 2 to ship index 4 gives [2, 4].
                var AddUidArray = new List<int>();

                var NowShipUidIndex = -1;
                try
                {
                    int OldShipIndex = -1;
 
                    if(NewUid != 0)
                    {
                        // Also zeroes the crew member's old entry as a side effect.
                        OldShipIndex = GetOldShipArrayIndex(NewUid);
                    }

                    AddUidArray.Add(OldShipIndex);

                    for (int i = 0; i < scene_mainlobby.Instance.packetManager.Wserver_ships.Count; i++)
                    {
                        if (scene_mainlobby.Instance.packetManager.Wserver_ships[i].uid == ShipUid)
                        {
                            NowShipUidIndex = i;
                            break;
                        }
                    }

                    if(NowShipUidIndex == -1)
                    {
                        // This return exits the whole method, so nothing is sent when ShipUid is
                        // not among the ships.
                        return;
                    }
                }
                catch (Exception e) { }
                try
                {
                    // The crew slot is picked by the enum's integer value, so crew_list must be at
                    // least that long.
                    scene_mainlobby.Instance.packetManager.Wserver_ships[NowShipUidIndex].crew_list[(int)formationType] = NewUid;
                }
                catch (Exception e) { }
                
                try
                {
                    AddUidArray.Add(NowShipUidIndex);
                }
                catch (Exception e) { }
                try
                {
                    scene_mainlobby.Instance.packetManager.Setformation_Request_CrewChangeInShip(AddUidArray);
                }
                catch (Exception e) { }
            }
        }

        void SetOldShipToZero(long uid)
        {
            // Scans fleets in order, three slots each, and clears only the first match.
            var navyCount = scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy.Count;
            for(var i = 0; i < navyCount; i++)
            {
                for(var j = 0; j < 3; j++)
                {
                    if(scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[i][j] == uid)
                    {
                        scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy[i][j] = 0;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes the first crew entry equal to CrewUid and returns that ship's index, or -1 when
        /// no ship holds it.
        /// </summary>
        int GetOldShipArrayIndex(long CrewUid)
        {
            for(var i = 0; i < scene_mainlobby.Instance.packetManager.Wserver_ships.Count; i++)
            {
                for(var j = 0; j < scene_mainlobby.Instance.packetManager.Wserver_ships[i].crew_list.Count; j++)
                {
                    if(CrewUid == scene_mainlobby.Instance.packetManager.Wserver_ships[i].crew_list[j] )
                    {
                        scene_mainlobby.Instance.packetManager.Wserver_ships[i].crew_list[j] = 0;
                        return i;
                    }
                }
            }

            return -1;
        }
    }
}
