/*
 * Works out which ships a skill acts on and calls the given callback once for each. Both Do
 * overloads read type_ability_target from the mentalmodel_skill row for a skill idx and pass it to
 * TargetCoreLogic. That method maps codes 1 to 5 to the current target, all living enemies, the
 * ship itself, null, or all living allies.
 */
using System;
using System.Linq;
using Switching.GameData;
using Switching.Sound;
using UnityEngine;


namespace talnorio.Battle {
    public class TargetLogic {
        
        /// <summary>
        /// Codes outside 1 to 5 call nothing. A null ship or a null callback also returns without a
        /// call.
        /// </summary>
        private static void TargetCoreLogic(ControllerShip ship, Action<ControllerShip> onAction, 
            int type_ability_target)
        {
            if(ship == null) {
                return;
            }
            if(onAction == null) {
                return;
            }

            switch(type_ability_target)
			{
                case 1:
                    // single target 을 호출
                    {
                        onAction(ship.TargetShip);
                        break;
                    }
                case 2:
                    {
                        // 적 team 전체에 호출
                        var list = ControllerShip.table
                            .Where(_x => _x.Value.myTeam == ship.enemyTeam && _x.Value.eState == ControllerShip.eSTATE.LIVE);

                        if (list != null) {
                            foreach (var f in list) {
                                onAction(f.Value);
                            }
                        }
                        break;
                    }
                case 3:
                    {
                        // self에 호출
                        onAction(ship);
                        break;
                    }
                case 4:
				{
                        // null target
                        onAction(null);
                        break;
                    }
                case 5: // 아군 전체에 대상
                    {
                        // team
                        var list = ControllerShip.table
                            .Where(_x => _x.Value.myTeam == ship.myTeam && _x.Value.eState == ControllerShip.eSTATE.LIVE);
                            
                        if (list != null) {
                            foreach (var f in list) {
                                onAction(f.Value);
                            }
                        }
                        break;
                    }
            }
        }
        public static void Do(ControllerShip ship, int skillIdx, Action<ControllerShip> onAction) {
            // The query result is cast to int. For example, a row with type_ability_target 2 for
            // this idx hits every living enemy.
            var type_ability_target = (int)( SelectQR.QRFirst_int(
            "type_ability_target", "mentalmodel_skill", " idx=" + skillIdx
            ) );

            TargetCoreLogic(ship, onAction, type_ability_target);
        }
        public static void Do(ControllerShip ship, ControllerShip.SkillColType sct, Action<ControllerShip> onAction) {
    
            // This does the same lookup, but the idx comes from the skill in slot sct, through
            // GetSkillIDX.
            var type_ability_target = (int)( SelectQR.QRFirst_int(
                "type_ability_target", "mentalmodel_skill", " idx=" + ship.GetSkillIDX(sct)
                ) );

            TargetCoreLogic(ship, onAction, type_ability_target);
        }
    }
}
