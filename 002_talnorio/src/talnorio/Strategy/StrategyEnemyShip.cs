/*
 * Handles an enemy fleet on the strategy map. When its trigger touches another strategy ship while
 * it is moving, it either queues a defensive battle against a player ship or hands a decoy to the
 * Battle callback. Save writes the fleet's JSON back into the shared enemy_fleet array, matching
 * on fleet_idx. After each move it asks the node it stopped on for buff info, but only if its own
 * side holds that node.
 */
using UnityEngine;
using System.Linq;
using Newtonsoft.Json.Linq;
using talnorio.Global.Util;
using static talnorio.Battle.scene_battle;

namespace talnorio.Strategy
{
    public class StrategyEnemyShip : StrategyShip
    {
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        protected void OnTriggerEnter(Collider _other)
        {
            // This reacts only while the ship is not stopped and is in a movement state. Any other
            // ship-tagged collider is expected to carry a StrategyShip, whose ship_type decides
            // the outcome.
            if (IsStop == false && fsm.CurStateType() != ShipMoveType.None && _other.gameObject.CompareTag("StrategyShip")) {
                StrategyShip ship = _other.gameObject.GetComponent<StrategyShip>();

                switch ((ShipType)ship.Data.Value<int>("ship_type")) {
                    case ShipType.My:
                        {
                            // Both colliders are disabled so the pair cannot trigger again while
                            // the battle is pending.
                            _other.enabled = false;
                            IsFighting = true;
                            ship.IsFighting = true;
                            GetComponent<Collider>().enabled = false;
                            // The battle is queued with the player ship's data first and this
                            // enemy second, in DEF mode. The formation comes from comparing the
                            // two forward vectors.
                            Singleton<StrategyData>.Instance.AddStandByInfo(ship.Data, data, BattleMode.DEF, Fuc.AtkAngleToFormatType(gameObject.transform.forward, _other.gameObject.transform.forward));

                            ActionSkip();
                        }
                        break;

                    case ShipType.Decoy:
                        {
                            // For a decoy, only the decoy's collider is disabled, and the decoy
                            // object, not this ship, goes to the Battle callback.
                            _other.enabled = false;
                            delList[EventType.Battle](_other.gameObject);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        public override void Save()
        {
            JArray fleetRoot = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_fleet"] as JArray;
            // Single throws unless exactly one entry has this fleet_idx, so a duplicate or missing
            // fleet aborts the save.
            int targetIdx = fleetRoot.IndexOf(fleetRoot.Single(fleet => fleet["fleet_idx"].ToObject<long>() == data["fleet_idx"].ToObject<long>()));

            fleetRoot[targetIdx] = data;
            Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_fleet"].Replace(fleetRoot);
        }

        protected override void OnMoveEnd(StrategyShipState _state)
        {
            base.OnMoveEnd(_state);
            ShowBuffInfo();
        }

        public void ShowBuffInfo()
        {
            StrategyShipPos posObj = curPosObj.GetComponent<StrategyShipPos>();
            if (posObj.IsUse == data["ship_type"].ToObject<ShipType>() &&
                posObj.IsBattleField == false &&
                isFighting == false) {
                curPosObj.GetComponent<StrategyShipPos>().ShowBuffInfo(gameObject, uiParent);
            }
        }

        public void HideBuffInfo()
        {
            curPosObj.GetComponent<StrategyShipPos>().HideBuffInfo();
        }

        public override void Init(JObject _data, GameObject _uiParent, GameObject _posObj)
        {
            base.Init(_data, _uiParent, _posObj);
        }
    }
}
