/*
 * Plans a ship's route across the strategy map's linked position nodes and stores it as a list of
 * node indices, which the owning StrategyShip reads one step per action point. CreatePath picks
 * the rush or guard planner from the ship's "atk_type". The rush planner runs a recursive
 * depth-first search for every simple path to the target's node, keeps the shortest, and then cuts
 * the route short before the first node held by a ship of the same type. The guard planner instead
 * builds a short list from the nodes shared by the ship's and the target's neighbours.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyPathfinder : MonoBehaviour
    {
        /// <summary>
        /// The planned route as node indices; both planners put the ship's own current node first,
        /// so the first real step is at index 1.
        /// </summary>
        protected List<int>     pathIdxList     = new List<int>();
        
        protected void Awake()
        {
        }
        
        protected void Update()
        {
        }

        /// <summary>
        /// No bounds check: StrategyShip.SetMoveAuto passes max_act minus cur_act, which must stay
        /// below the path length.
        /// </summary>
        public int GetPathIdx(int idx)
        {
            return pathIdxList[idx];
        }

        /// <summary>
        /// Any attack type other than Rush or Guard returns -1 and leaves the previous path
        /// untouched.
        /// </summary>
        public int CreatePath(GameObject _target)
        {
            switch ((AtkType)GetComponent<StrategyShip>().Data.Value<int>("atk_type"))
            {
                case AtkType.Rush:
                    return CreatePathRush(_target);

                case AtkType.Guard:
                    return CreatePathGuard(_target);

                default:
                    return -1;
            }
        }

        /// <summary>
        /// Builds the shortest route from the ship's node to the target ship's node, then trims it
        /// at the first node held by a same-type ship.
        /// </summary>
        public int CreatePathRush(GameObject _target)
        {
            pathIdxList.Clear();

            StrategyShip        targetShip      = _target.GetComponent<StrategyShip>();
            StrategyShipPos     targetShipPos   = targetShip.CurPosObj.GetComponent<StrategyShipPos>();
            int                 targetIdx       = targetShipPos.Idx;
            
            List<List<int>>     tmpAllPathIdxList = new List<List<int>>();
            List<int>           tmpPathIdxList    = new List<int>();

            StrategyShip        srcShip         = GetComponent<StrategyShip>();
            SearchNextPath(targetIdx, srcShip.CurPosObj, tmpAllPathIdxList, tmpPathIdxList);

            // Keeps the first shortest path found, because the test is strictly greater. For
            // example, with candidate paths [0,2] and [0,1,2], [0,2] wins with a length of 2.
            int tmpMinDistance = 99999;
            for (int i = 0; i < tmpAllPathIdxList.Count; ++i)
            {
                if (tmpMinDistance > tmpAllPathIdxList[i].Count)
                {
                    pathIdxList     = new List<int>(tmpAllPathIdxList[i]);
                    tmpMinDistance  = tmpAllPathIdxList[i].Count;
                }
            }

            int result = pathIdxList.Count;
            CheckRoadIncludeFriendly();
            // A path of one entry holds only the ship's own node, so there is no step to take: the
            // ship's action is completed and 0 is returned.
            if (pathIdxList.Count > 1)
            {
                return result;
            }

            this.GetComponent<StrategyShip>().ActionComplete();
            return 0;
        }

        /// <summary>
        /// Starts from the ship's node and adds every neighbour it shares with the target's node,
        /// except the node the ship just came from; a shared index can be added more than once if
        /// it matches several times.
        /// </summary>
        public int CreatePathGuard(GameObject _target)
        {
            pathIdxList.Clear();

            StrategyShip        targetShip      = _target.GetComponent<StrategyShip>();
            StrategyShipPos     targetShipPos   = targetShip.CurPosObj.GetComponent<StrategyShipPos>();

            StrategyShip        curship         = GetComponent<StrategyShip>();
            StrategyShipPos     previousShipPos = curship.OldPosObj.GetComponent<StrategyShipPos>();
            StrategyShipPos     curShipPos      = curship.CurPosObj.GetComponent<StrategyShipPos>();
            
            pathIdxList.Add(curShipPos.Idx);
            for (int i = 0; i < targetShipPos.PosLink.Count; ++i)
            {
                for (int j = 0; j < curShipPos.PosLink.Count; ++j)
                {
                    if (targetShipPos.PosLink[i].Idx == curShipPos.PosLink[j].Idx && previousShipPos.Idx != targetShipPos.PosLink[i].Idx)
                    {
                        pathIdxList.Add(targetShipPos.PosLink[i].Idx);
                    }
                }
            }

            // If no shared neighbour qualifies, the route falls back to the previous node, so the
            // ship always has a second entry to move to.
            if (pathIdxList.Count < 2)
            {
                pathIdxList.Add(previousShipPos.Idx);
            }

            return pathIdxList.Count;
        }

        /// <summary>
        /// Depth-first search: _tmpPathIdxList is the path walked so far, and each time the goal is
        /// reached a copy of it is stored in _allPathIdxList, so every simple path is collected.
        /// </summary>
        protected void SearchNextPath(int _goalIdx, GameObject _pos, List<List<int>> _allPathIdxList, List<int> _tmpPathIdxList)
        {
            StrategyShipPos pos = _pos.GetComponent<StrategyShipPos>();
            // The visited test covers only the current branch, so a node can appear in several
            // paths but never twice in one; this keeps the recursion finite when links form
            // cycles.
            if (IsIncludePathIdx(pos.Idx, _tmpPathIdxList))
            {
                return;
            }
            _tmpPathIdxList.Add(pos.Idx);

            if (_goalIdx == pos.Idx)
            {
                _allPathIdxList.Add(new List<int>(_tmpPathIdxList));
            }
            else
            {
                for (int i = 0; i < pos.PosLink.Count; ++i)
                {
                    SearchNextPath(_goalIdx, pos.PosLink[i].PosObj, _allPathIdxList, _tmpPathIdxList);
                }
            }
            // Backtracks by removing this node before returning, so sibling branches start from
            // the same prefix.
            _tmpPathIdxList.RemoveAt(_tmpPathIdxList.Count - 1);
        }

        protected bool IsIncludePathIdx(int idx, List<int> _tmpPathIdxList)
        {
            return _tmpPathIdxList.Any(pathIdx => pathIdx == idx);
        }

        /// <summary>
        /// Walks pathIdxList from the ship's node, following each index through the previous node's
        /// PosLink. At the first node whose IsUse equals this ship's ship_type, it replaces
        /// pathIdxList with only the entries before that node. It reads pathIdxList[0], so the list
        /// must not be empty.
        /// </summary>
        protected void CheckRoadIncludeFriendly()
        {
            List<int>  tmpPathIdxList  = new List<int>();
            
            tmpPathIdxList.Add(pathIdxList[0]);
            GameObject posObj         = GetComponent<StrategyShip>().CurPosObj;
            for (int i = 1; i < pathIdxList.Count; ++i)
            {
                int             pathIdx  = pathIdxList[i];
                StrategyShipPos shipPos = posObj.GetComponent<StrategyShipPos>();
                posObj = shipPos.PosLink.Search(pathIdx).PosObj;

                shipPos = posObj.GetComponent<StrategyShipPos>();
                if (shipPos.IsUse == (ShipType)GetComponent<StrategyShip>().Data.Value<int>("ship_type"))
                { 
                    pathIdxList = new List<int>(tmpPathIdxList);
                    break;
                }

                tmpPathIdxList.Add(pathIdx);
            }
        }
    }
}
