/*
 * Keeps the player, enemy and decoy ship objects of the strategy map in three lists, spawns and
 * removes them from JSON ship data, and writes their positions back into the shared StrategyData
 * JSON. During the player phase, SelectMyShip makes a ship current and MyShipNextMove ends the
 * phase once every player ship reports its action finished. MyShipTurnEnd resets the enemy cursor.
 * During the enemy phase, EnemyShipNextMove walks enemyShipList through curEnemyIdx and
 * SelectEnemyShip, which picks each enemy's target by attack type and skips enemies whose path
 * length is not positive. Stop and Resume set the IsStop flag on each ship in a group, and the fog
 * methods show or hide enemy ships.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using talnorio.Global.Util;
using talnorio.Battle;
using talnorio.Battle.Ui.BtnEvent;
using Newtonsoft.Json.Linq;
using Battlehub.Utils;
using TMPro;
using talnorio.Common;
using talnorio.Common.Scene;
using System;
using talnorio.Battle.RedDot;
using talnorio.Battle.Path;
using DG.Tweening;

namespace talnorio.Strategy
{
    public class StrategyShipMgr : MonoBehaviour
    {
        /// <summary>
        /// Index into enemyShipList of the next enemy SelectEnemyShip will try. It is reset to 0 by
        /// MyShipTurnEnd and when EnemyShipNextMove runs past the end of the list.
        /// </summary>
        private int curEnemyIdx;
        /// <summary>
        /// Ship currently acting, set by SelectMyShip and SelectEnemyShip. MyShipNextMove and
        /// EnemyShipNextMove read its StrategyShip directly, so it must be set before they are
        /// called. It becomes null when SelectEnemyShip runs out of enemies.
        /// </summary>
        private GameObject curShip;

        /// <summary>
        /// When false, VisibleFogOfWar and CoverFogOfWar do nothing and enemy visibility stays as
        /// it is.
        /// </summary>
        [SerializeField]
        private bool fowEnable = true;

        private List<GameObject> myShipList = new List<GameObject>();
        private List<GameObject> enemyShipList = new List<GameObject>();
        /// <summary>
        /// Ships made by AddMyDecoyShip. While this list is non-empty, Near-type enemies choose
        /// targets from it instead of from the player ships.
        /// </summary>
        private List<GameObject> myDecoyShipList = new List<GameObject>();

        public GameObject CurShip
        {
            get { return curShip; }
            set { curShip = value; }
        }

        /// <summary>
        /// Returns the live list itself, so changes made by callers change the manager's own state.
        /// </summary>
        public List<GameObject> MyShipList
        {
            get { return myShipList; }
        }

        public List<GameObject> EnemyShipList
        {
            get { return enemyShipList; }
        }

        public List<GameObject> MyDecoyShipList
        {
            get { return myDecoyShipList; }
        }

        /// <summary>
        /// Compares fleet_idx from each ship's Data. The result is null when no ship matches, and
        /// SingleOrDefault throws when two ships share the index.
        /// </summary>
        public GameObject SearchMyShipWithFleetNum(long _fleetNum)
        {
            return myShipList.SingleOrDefault(obj => _fleetNum == obj.GetComponent<StrategyShip>().Data.Value<long>("fleet_idx"));
        }

        /// <summary>
        /// Same lookup by the slot index that each ship reports through CurPosIdx, with the same
        /// null and duplicate behaviour.
        /// </summary>
        public GameObject SearchMyShipWithPosIdx(int _idx)
        {
            return myShipList.SingleOrDefault(obj => _idx == obj.GetComponent<StrategyShip>().CurPosIdx());
        }

        public GameObject SearchEnemyShipWithFleetNum(long _fleetNum)
        {
            return enemyShipList.SingleOrDefault(obj => _fleetNum == obj.GetComponent<StrategyShip>().Data.Value<long>("fleet_idx"));
        }

        /// <summary>
        /// Sets IsStop on every ship already held in the three lists.
        /// </summary>
        private void Awake()
        {
            Stop(ShipType.All);
        }

        /// <summary>
        /// For every ship it stores world position and forward as "x,y,z" strings in last_pos and
        /// last_dir, for example position (1.5, 0, -2) becomes "1.5,0,-2". It then overwrites the
        /// fleet entry with the same fleet_idx. Player ships and decoys both go to my_fleet, where
        /// AddMyDecoyShip appended the decoy entries, and enemies go to enemy_fleet. Single throws
        /// if an entry is missing or duplicated.
        /// </summary>
        public void SaveData()
        {
            JArray myFleetData = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"] as JArray;

            myShipList.ForEach(obj =>
            {
                obj.GetComponent<StrategyShip>().Data["last_pos"] = string.Format("{0},{1},{2}",obj.transform.position.x,obj.transform.position.y,obj.transform.position.z);
                obj.GetComponent<StrategyShip>().Data["last_dir"] = string.Format("{0},{1},{2}",obj.transform.forward.x, obj.transform.forward.y, obj.transform.forward.z);
                // IndexOf on the token found by Single gives its slot, so the entry is overwritten
                // in place and the array order is kept.
                int idx = myFleetData.IndexOf(myFleetData.Single(fleet => fleet.Value<long>("fleet_idx") == obj.GetComponent<StrategyShip>().Data.Value<long>("fleet_idx")));
                myFleetData[idx] = obj.GetComponent<StrategyShip>().Data;
            });

            myDecoyShipList.ForEach(obj =>
            {
                obj.GetComponent<StrategyShip>().Data["last_pos"] = string.Format("{0},{1},{2}", obj.transform.position.x, obj.transform.position.y, obj.transform.position.z);
                obj.GetComponent<StrategyShip>().Data["last_dir"] = string.Format("{0},{1},{2}", obj.transform.forward.x, obj.transform.forward.y, obj.transform.forward.z);
                int idx = myFleetData.IndexOf(myFleetData.Single(fleet => fleet.Value<long>("fleet_idx") == obj.GetComponent<StrategyShip>().Data.Value<long>("fleet_idx")));
                myFleetData[idx] = obj.GetComponent<StrategyShip>().Data;
            });

            JArray enemyFleetData = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_fleet"] as JArray;

            enemyShipList.ForEach(obj =>
            {
                obj.GetComponent<StrategyShip>().Data["last_pos"] = string.Format("{0},{1},{2}", obj.transform.position.x, obj.transform.position.y, obj.transform.position.z);
                obj.GetComponent<StrategyShip>().Data["last_dir"] = string.Format("{0},{1},{2}", obj.transform.forward.x, obj.transform.forward.y, obj.transform.forward.z);
                int idx = enemyFleetData.IndexOf(enemyFleetData.Single(fleet => fleet.Value<long>("fleet_idx") == obj.GetComponent<StrategyShip>().Data.Value<long>("fleet_idx")));
                enemyFleetData[idx] = obj.GetComponent<StrategyShip>().Data;
            });

            // Puts both arrays back under their original keys in the root battle data.
            Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"].Replace(myFleetData);
            Singleton<StrategyData>.Instance.rootBattleData["strategy"]["enemy_fleet"].Replace(enemyFleetData);
        }

        public void RegularPostion()
        {
            myShipList.ForEach(shipObj =>
            {
                shipObj.GetComponent<StrategyShip>().RegularPostion();
            });

            enemyShipList.ForEach(shipObj =>
            {
                shipObj.GetComponent<StrategyShip>().RegularPostion();
            });

            myDecoyShipList.ForEach(shipObj =>
            {
                shipObj.GetComponent<StrategyShip>().RegularPostion();
            });
        }

        /// <summary>
        /// Turns the Collider on every ship in all three lists on or off. Each ship object needs a
        /// Collider component.
        /// </summary>
        public void SetEnableCollider(bool enable)
        {
            myShipList.ForEach(shipObj =>
            {
                shipObj.GetComponent<Collider>().enabled = enable;
            });

            enemyShipList.ForEach(shipObj =>
            {
                shipObj.GetComponent<Collider>().enabled = enable;
            });

            myDecoyShipList.ForEach(shipObj =>
            {
                shipObj.GetComponent<Collider>().enabled = enable;
            });
        }

        /// <summary>
        /// Enemy whose is_boss is greater than 0. The result is null when there is none, and the
        /// call throws when there are several.
        /// </summary>
        public GameObject GetBoss()
        {
            return enemyShipList.SingleOrDefault(obj => obj.GetComponent<StrategyShip>().Data.Value<int>("is_boss") > 0);
        }

        /// <summary>
        /// Resumes all player ships, not only the one being selected.
        /// </summary>
        public GameObject SelectMyShip(GameObject _ship)
        {
            curShip = _ship;
            Resume(ShipType.My);
            return curShip;
        }

        /// <summary>
        /// Recursive. It takes the enemy at curEnemyIdx, resumes all enemies, sets TargetObj by
        /// atk_type and builds a path to that target. A positive path length returns the enemy.
        /// Otherwise the method moves on to the next enemy, and it returns null once the index
        /// reaches the list count. Example: with 3 enemies, where enemy 0's path is 0 and enemy 1's
        /// path is 4, it returns enemy 1 and leaves curEnemyIdx at 2.
        /// </summary>
        public GameObject SelectEnemyShip()
        {
            if (enemyShipList.Count > curEnemyIdx)
            {
                Resume(ShipType.Enemy);
                curShip = enemyShipList[curEnemyIdx];

                StrategyShip current_enemy = curShip.GetComponent<StrategyShip>();
                AtkType type = (AtkType)current_enemy.Data.Value<int>("atk_type");
                // Near and any unlisted attack type share this branch.
                switch (type)
                {
                    case AtkType.Near:
                    default:
                        {
                            StrategyShip nearMyShip = null;
                            // Any decoy present takes priority over player ships, however far away
                            // the decoy is.
                            if (myDecoyShipList.Count > 0)
                            {
                                nearMyShip = FindNearTarget(curShip, myDecoyShipList);
                            }
                            else
                            {
                                nearMyShip = FindNearTarget(curShip, MyShipList);
                            }

                            // Null when every candidate sits on a battlefield position or the list
                            // is empty. The fallback then picks a random ship from myShipList,
                            // which can include ships on battlefield positions, and never picks a
                            // decoy.
                            if (nearMyShip == null)
                            {
                                var rand = new System.Random();
                                var rndIdx = rand.Next(myShipList.Count);
                                var rndShip = myShipList[rndIdx];
                                nearMyShip = rndShip.GetComponent<StrategyShip>();
                                current_enemy.TargetObj = rndShip;
                                nearMyShip.ChaserObj = curShip;
                            }
                            else
                            {
                                current_enemy.CreatePath(nearMyShip.gameObject);
                                current_enemy.TargetObj = nearMyShip.gameObject;
                                nearMyShip.ChaserObj = curShip;
                            }
                        }
                        break;

                    // Guard enemies head for the ship returned by GetBoss instead of a player
                    // ship.
                    case AtkType.Guard:
                        current_enemy.TargetObj = GetBoss();
                        
                        break;
                }

                // Only a positive path length counts as a move. Zero or less makes the search skip
                // this enemy.
                if(current_enemy.CreatePath(current_enemy.TargetObj) > 0)
                {
                    curEnemyIdx++;
                    return curShip;
                }

                curEnemyIdx++;
                return SelectEnemyShip();
            }

            return null;
        }

        /// <summary>
        /// Stops every ship, decoys included, then advances player and enemy ships. Decoys get no
        /// NextTurn call.
        /// </summary>
        public void NextTurn()
        {
            Stop(ShipType.All);

            myShipList.ForEach(shipObj =>
            {
                shipObj.GetComponent<StrategyShip>().NextTurn();
            });

            enemyShipList.ForEach(shipObj =>
            {
                shipObj.GetComponent<StrategyShip>().NextTurn();
            });
        }

        /// <summary>
        /// Returns true only when the current ship has cur_act at 0 or below and every player ship
        /// reports IsActionEnd; in that case it also runs MyShipTurnEnd. Example: the current ship
        /// has cur_act 0 but another ship has not ended, so the result is false.
        /// </summary>
        public bool MyShipNextMove()
        {
            StrategyShip myShip = curShip.GetComponent<StrategyShip>();
            if (myShip.Data.Value<int>("cur_act") <= 0)
            {
                bool isEnd = true;
                foreach(var ship in myShipList)
                {
                    var strategyShip = ship.GetComponent<StrategyShip>();
                    if (!strategyShip.IsActionEnd())
                    {
                        isEnd = false;
                        break;
                    }
                }

                if(isEnd)
                {
                    MyShipTurnEnd();
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Resetting curEnemyIdx makes the enemy phase start from the first enemy. ActionComplete
        /// is then called on each player ship.
        /// </summary>
        public void MyShipTurnEnd()
        {
            curEnemyIdx = 0;

            myShipList.ForEach(shipObj =>
            {
                shipObj.GetComponent<StrategyShip>().ActionComplete();
            });
        }

        /// <summary>
        /// Returns false while an enemy is still moving and true when the enemy phase is over. An
        /// enemy with cur_act left keeps moving through SetMoveAuto. Otherwise the next enemy is
        /// selected. SelectEnemyShip returns null only after curEnemyIdx reaches the count, so the
        /// recursive call at that point always falls through to the reset and returns true.
        /// </summary>
        public bool EnemyShipNextMove()
        {
            if(curEnemyIdx < enemyShipList.Count)
            {
                StrategyShip enemyShip = curShip.GetComponent<StrategyShip>();
                if (enemyShip.Data.Value<int>("cur_act") <= 0)
                {
                    curShip = SelectEnemyShip();
                    if (curShip != null)
                    {
                        enemyShip = curShip.GetComponent<StrategyShip>();
                        enemyShip.SetMoveAuto();
                        return false;
                    }

                    return EnemyShipNextMove();
                }

                enemyShip.SetMoveAuto();
                return false;
            }

            // Rewinds the cursor so the next enemy phase starts over.
            curEnemyIdx = 0;
            return true;
        }

        /// <summary>
        /// Clears IsStop for the chosen group. ShipType.None and any other value match no case and
        /// change nothing.
        /// </summary>
        public void Resume(ShipType _type)
        {
            switch (_type)
            {
                case ShipType.My:
                    myShipList.ForEach(shipObj =>
                    {
                        shipObj.GetComponent<StrategyShip>().IsStop = false;
                    });
                    break;
                case ShipType.Enemy:
                    enemyShipList.ForEach(shipObj =>
                    {
                        shipObj.GetComponent<StrategyShip>().IsStop = false;
                    });
                    break;
                case ShipType.Decoy:
                    myDecoyShipList.ForEach(shipObj =>
                    {
                        shipObj.GetComponent<StrategyShip>().IsStop = false;
                    });
                    break;
                case ShipType.All:
                    myShipList.ForEach(shipObj =>
                    {
                        shipObj.GetComponent<StrategyShip>().IsStop = false;
                    });
                    enemyShipList.ForEach(shipObj =>
                    {
                        shipObj.GetComponent<StrategyShip>().IsStop = false;
                    });
                    myDecoyShipList.ForEach(shipObj =>
                    {
                        shipObj.GetComponent<StrategyShip>().IsStop = false;
                    });
                    break;
            }
        }

        /// <summary>
        /// Mirror of Resume that sets IsStop, with the same group handling.
        /// </summary>
        public void Stop(ShipType _type)
        {
            switch (_type)
            {
                case ShipType.My:
                    myShipList.ForEach(shipObj =>
{
    shipObj.GetComponent<StrategyShip>().IsStop = true;
});
                    break;
                case ShipType.Enemy:
                    enemyShipList.ForEach(shipObj =>
{
    shipObj.GetComponent<StrategyShip>().IsStop = true;
});
                    break;
                case ShipType.Decoy:
                    myDecoyShipList.ForEach(shipObj =>
{
    shipObj.GetComponent<StrategyShip>().IsStop = true;
});
                    break;
                case ShipType.All:
                    myShipList.ForEach(shipObj =>
{
    shipObj.GetComponent<StrategyShip>().IsStop = true;
});
                    enemyShipList.ForEach(shipObj =>
{
    shipObj.GetComponent<StrategyShip>().IsStop = true;
});
                    myDecoyShipList.ForEach(shipObj =>
{
    shipObj.GetComponent<StrategyShip>().IsStop = true;
});
                    break;
            }
        }

        /// <summary>
        /// Sets is_use to 1 on the caller's JObject itself. It copies the prefab named by ship_mid,
        /// adds StrategyMyShip, places the copy on the slot facing left and registers it. It then
        /// runs Init with the data, UI parent and slot, attaches a wave effect and saves.
        /// </summary>
        public GameObject AddMyShip(JObject _data, GameObject _posObj, GameObject _uiParent)
        {
            _data["is_use"] = 1;

            GameObject copyShip = Singleton<ResMgr>.Instance.Copy<GameObject>(_data.Value<string>("ship_mid"));
            copyShip.AddComponent<StrategyMyShip>();
            // The world position is assigned after reparenting, so the ship lands exactly on the
            // slot whatever the parent's transform is.
            copyShip.transform.parent = _posObj.transform.parent;
            copyShip.transform.localScale = Vector3.one;
            copyShip.transform.position = _posObj.transform.position;
            copyShip.transform.forward = Vector3.left;
            myShipList.Add(copyShip);

            StrategyShip ship = copyShip.GetComponent<StrategyShip>();
            ship.Init(_data, _uiParent, _posObj);
            ship.SetWaveEffct(Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/FX/prefab_ShipWave2"));
            ship.Save();
            return copyShip;
        }

        /// <summary>
        /// Frees the slot and saves is_use 0 while the ship still exists, then unregisters it.
        /// DestroyImmediate removes the object at once instead of at the end of the frame.
        /// </summary>
        public void RemoveMyShip(GameObject _shipObj)
        {
            var ship = _shipObj.GetComponent<StrategyShip>();
            StrategyShipPos curPosObj = ship.CurPosObj.GetComponent<StrategyShipPos>();
            curPosObj.SetIsUse(ShipType.None, null);
            ship.Data["is_use"] = 0;
            ship.Save();
            myShipList.Remove(_shipObj);
            DestroyImmediate(_shipObj);
        }

        /// <summary>
        /// Same spawn steps as AddMyShip but with StrategyEnemyShip. is_use is not touched here.
        /// </summary>
        public GameObject AddEnemyShip(JObject _data, GameObject _posObj, GameObject _uiParent)
        {
            GameObject copyShip = Singleton<ResMgr>.Instance.Copy<GameObject>(_data.Value<string>("ship_mid"));
            copyShip.AddComponent<StrategyEnemyShip>();
            copyShip.transform.parent = _posObj.transform.parent;
            copyShip.transform.localScale = Vector3.one;
            copyShip.transform.position = _posObj.transform.position;
            copyShip.transform.forward = Vector3.left;
            enemyShipList.Add(copyShip);

            StrategyShip ship = copyShip.GetComponent<StrategyShip>();
            ship.Init(_data, _uiParent, _posObj);
            ship.SetWaveEffct(Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/FX/prefab_ShipWave2"));
            ship.Save();
            return copyShip;
        }

        /// <summary>
        /// Saves is_use 0, unregisters the ship and destroys it immediately. Unlike RemoveMyShip,
        /// this leaves the position slot's state unchanged.
        /// </summary>
        public void RemoveEnemyShip(GameObject _shipObj)
        {
            var ship = _shipObj.GetComponent<StrategyShip>();
            ship.Data["is_use"] = 0;
            ship.Save();
            enemyShipList.Remove(_shipObj);
            DestroyImmediate(_shipObj);
        }

        /// <summary>
        /// Builds its data from a deep clone, so the source ship's JSON stays unchanged. ship_uid
        /// is offset by 100000, and ship_type and atk_type get fixed values. The clone is appended
        /// to my_fleet, so SaveData can later find it there.
        /// </summary>
        public GameObject AddMyDecoyShip(JObject _data, GameObject _posObj)
        {
            GameObject copyShip = Singleton<ResMgr>.Instance.Copy<GameObject>(_data.Value<string>("ship_mid"));
            copyShip.AddComponent<StrategyShip>();
            copyShip.transform.parent = _posObj.transform.parent;
            copyShip.transform.localScale = Vector3.one;
            copyShip.transform.position = _posObj.transform.position;
            copyShip.transform.forward = Vector3.left;
            myDecoyShipList.Add(copyShip);

            StrategyShip ship = copyShip.GetComponent<StrategyShip>();

            var data = _data.DeepClone() as JObject;
            data["ship_uid"] = data.Value<long>("ship_uid") + 100000;
            data["ship_type"] = 3;
            data["atk_type"] = 5;

            JToken rootBattle = Singleton<StrategyData>.Instance.rootBattleData["strategy"];

            JArray myFleetData = rootBattle["my_fleet"] as JArray;
            // Next free fleet index is the highest existing index plus one. Example: indices 1, 2
            // and 4 give 5, and an empty array gives 1 through DefaultIfEmpty(0).
            data["fleet_idx"] = myFleetData.Select(fleet => fleet.Value<long>("fleet_idx")).DefaultIfEmpty(0).Max() + 1;
            myFleetData.Add(data);

            // Passing a null UI parent means the decoy is initialised without a UI parent.
            ship.Init(data, null, _posObj);
            ship.SetWaveEffct(Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/FX/prefab_ShipWave2"));
            ship.Save();
            return copyShip;
        }

        /// <summary>
        /// Unregisters the decoy and destroys it at the end of the frame. Its entry in my_fleet is
        /// not removed here.
        /// </summary>
        public void RemoveMyDecoyShip(GameObject _shipObj)
        {
            myDecoyShipList.Remove(_shipObj);
            Destroy(_shipObj);
        }

        /// <summary>
        /// Calls Begin on the Fow component, then sets each enemy's visibility from IsSeen at its
        /// world position. Each enemy needs a StrategyEnemyShip component.
        /// </summary>
        public void VisibleFogOfWar(GameObject _fow)
        {
            if(fowEnable)
            {
                var fow = _fow.GetComponent<Fow.Fow>();
                fow.Begin();
                foreach (var obj in enemyShipList)
                {
                    StrategyEnemyShip ship = obj.GetComponent<StrategyEnemyShip>();
                    ship.SetVisible(fow.IsSeen(obj.transform.position));
                }
            }
        }

        /// <summary>
        /// Uses the same IsSeen test as VisibleFogOfWar but without Begin, and calls Show or Hide
        /// instead of SetVisible.
        /// </summary>
        public void CoverFogOfWar(GameObject _fow)
        {
            if(fowEnable)
            {
                var fow = _fow.GetComponent<Fow.Fow>();
                foreach (var obj in enemyShipList)
                {
                    StrategyEnemyShip ship = obj.GetComponent<StrategyEnemyShip>();
                    if (fow.IsSeen(obj.transform.position))
                    {
                        ship.Show();
                    }
                    else
                    {
                        ship.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ship with the shortest path from the attacker, measured by CreatePath's
        /// return value. Ships on battlefield positions are skipped. On ties the earlier ship wins,
        /// a ship with no path is taken only when no other can be reached, and the result is null
        /// if none qualifies.
        /// </summary>
        private StrategyShip FindNearTarget(GameObject _atk, List<GameObject> _list)
        {
            StrategyShip nearShip = null;
            StrategyShip blockedShip = null;
            StrategyShip atkShip = _atk.GetComponent<StrategyShip>();
            // A probe that finds no path spends the attacker's action, so it is put back after
            // each probe.
            int curAct = atkShip.Data.Value<int>("cur_act");
            // Sentinel start value: a path of 999999 or more can never win.
            int nearDistance = 999999;
            foreach (GameObject obj in _list)
            {
                StrategyShip target = obj.GetComponent<StrategyShip>();
                if (target.CurPosObj.GetComponent<StrategyShipPos>().IsBattleField)
                {
                    continue;
                }

                int dis = atkShip.CreatePath(obj);
                atkShip.Data["cur_act"] = curAct;
                if (dis <= 0)
                {
                    // Only the first unreachable ship is kept as the fallback.
                    if (blockedShip == null) blockedShip = target;
                    continue;
                }
                if (nearDistance > dis)
                {
                    nearDistance = dis;
                    nearShip = target;
                }
            }

            // Example: path lengths 0, 7 and 3 return the third ship. Lengths 0 and -1 return the
            // first ship, because nothing was reachable.
            return nearShip != null ? nearShip : blockedShip;
        }
    }
}
