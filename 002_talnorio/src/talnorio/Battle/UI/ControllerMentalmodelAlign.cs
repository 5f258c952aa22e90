/*
 * Re-lays out three child slots, LEFT, BASE and RIGHT, for the player's own ships. Awake records
 * each child's starting local position. On each MsgRefresh, the code checks which positions hold
 * an own-team ship and moves children onto other children's recorded positions, so occupied slots
 * pack toward the right.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace talnorio.Battle.UI
{
    public class ControllerMentalmodelAlign : MonoBehaviour
    {
        public class MsgRefresh
        {
        }

        Dictionary<string, Vector3> positions = new Dictionary<string, Vector3>();

        void SwapPosition(string from, string to)
        {
            // The target always comes from the recorded positions, so repeated calls land on the
            // same spots.
            this.transform.Find(from).localPosition = positions[to];
        }

        Transform FindEmptySlot(int slotIndex)
        {
            // Returns the transform of the first own-team ship whose Position, read as an int,
            // equals slotIndex, or null when that slot has no ship.
            Transform tmpT = null;

            var enePorts = ControllerShip.table.Where(_x => _x.Value.myTeam == scene_battle.MyTeam).Where(_x => (int)_x.Value.Position == slotIndex);
            if (enePorts.Count() == 0)
            {
                //empty
                return tmpT;
            }

            ControllerShip tmpShip = enePorts.First().Value;
            tmpT = tmpShip.transform;

            return tmpT;
        }

        void Refresh()
        {
            Transform b = FindEmptySlot(0);
            Transform left = FindEmptySlot(1);
            Transform right = FindEmptySlot(2);

            // Cases: BASE only moves BASE to RIGHT's spot; LEFT only moves LEFT to RIGHT's spot;
            // LEFT and BASE move BASE to RIGHT and LEFT to BASE; LEFT and RIGHT move LEFT to BASE.
            // Index 0 is treated as base, 1 as left and 2 as right.
            if (b != null && right == null)
            {
                SwapPosition("BASE", "RIGHT");
            }

            if (left != null)
            {
                if (right == null)
                {
                    if (b == null)
                    {
                        SwapPosition("LEFT", "RIGHT");
                    }
                    else if (b != null)
                    {
                        SwapPosition("LEFT", "BASE");
                    }
                }
                else if (right != null)
                {
                    if (b == null)
                    {
                        SwapPosition("LEFT", "BASE");
                    }
                }
            }
        }

        //レガシー コード
        void Refresh_legacy()
        {
            var enePorts = ControllerShip.table.Where(_x => _x.Value.myTeam == scene_battle.MyTeam);
            int count = enePorts.Count();

            // Decides by ship count alone: one ship moves BASE to RIGHT, two with one on LEFT
            // shift both right, and three leave the layout unchanged.
            switch (count)
            {
                case 1:
                    SwapPosition("BASE", "RIGHT");
                    break;

                case 2:
                    var left = enePorts.Where(_x => _x.Value.Position == BattleData.Position.LEFT);
                    if (left.Count() > 0)
                    {
                        SwapPosition("BASE", "RIGHT");
                        SwapPosition("LEFT", "BASE");
                    }
                    break;

                case 3:
                    break;
            }
        }

        // Use this for initialization
        void Awake()
        {
            positions["LEFT"] = transform.Find("LEFT").transform.localPosition;
            positions["BASE"] = transform.Find("BASE").transform.localPosition;
            positions["RIGHT"] = transform.Find("RIGHT").transform.localPosition;

            MessageBroker.Default.Receive<MsgRefresh>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    Refresh();
                });
        }
    }
}
