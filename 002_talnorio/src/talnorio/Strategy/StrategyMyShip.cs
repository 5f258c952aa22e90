/*
 * Handles a player fleet on the strategy map. A moving ship that touches an enemy ship queues an
 * attacking battle, disables both colliders and reports itself to the Battle callback. Save writes
 * its JSON back into the shared my_fleet array, matched by fleet_idx.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using talnorio.Global.Util;
using static talnorio.Battle.scene_battle;

namespace talnorio.Strategy
{
    public class StrategyMyShip : StrategyShip
    {
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Update()
        {
            base.Update();
        }

        protected void OnTriggerEnter(Collider _other)
        {
            if (IsStop == false && fsm.CurStateType() != ShipMoveType.None && _other.gameObject.CompareTag("StrategyShip")) {
                StrategyEnemyShip ship = _other.gameObject.GetComponent<StrategyEnemyShip>();

                // Ship-tagged objects without a StrategyEnemyShip component, such as other player
                // ships or decoys, are ignored here.
                if (ship != null) {
                    _other.enabled = false;
                    IsFighting = true;
                    ship.IsFighting = true;
                    GetComponent<Collider>().enabled = false;
                    // This uses the same order as the enemy-side DEF entry, with the player data
                    // first and the enemy second, but in ATTK mode.
                    Singleton<StrategyData>.Instance.AddStandByInfo(data, ship.Data, BattleMode.ATTK, Fuc.AtkAngleToFormatType(gameObject.transform.forward, _other.gameObject.transform.forward));

                    ActionSkip();
                    // This runs after ActionSkip and passes this ship, not the enemy.
                    delList[EventType.Battle](gameObject);
                }
            }
        }

        public override void Save()
        {
            JArray fleetRoot = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"] as JArray;
            int targetIdx = fleetRoot.IndexOf(fleetRoot.Single(fleet => fleet["fleet_idx"].ToObject<long>() == data["fleet_idx"].ToObject<long>()));

            fleetRoot[targetIdx] = data;
            Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"].Replace(fleetRoot);
        }

        public override void Init(JObject _data, GameObject _uiParent, GameObject _posObj)
        {
            base.Init(_data, _uiParent, _posObj);
        }
    }
}
