using System.Collections.Generic;
using System.Linq;
using Switching.GameData;
using Switching.Sound;
using UniRx;
using UnityEngine;


namespace talnorio.Battle {
    /// <summary>
    /// 레드 팀의 생각기 회로들을 생각순서대로 정렬
    /// </summary>
    public class SortLaunch {
        private static scene_battle lastTeam;


        /// <summary>
        /// One entry per ready skill slot, so a ship with both cooldowns complete appears twice in
        /// the list.
        /// </summary>
        private static void AddSortItem(ref List<SortItem> list, ControllerShip ship, ControllerCooltimer cc0) {
			var item = new SortItem {
				UID = ship.UID,
                position = ship.Position,
                sct = cc0.colType,
				totalcooltime = cc0.FinalCooltimeDuration,
                skt = ship.GetSkillType(cc0.colType),
			};

			list.Add(item);
        }
        /// <summary>
        /// 리스트에 추가 하기전 유효성 체크
        /// - 적군이 체크
        /// - 사용할 Skill의 현재 총알수가 지원
        /// </summary>
        /// <param name="ship">검사할 함선</param>
        /// <param name="sct">ControllerShip.SkillColType ( ex: ControllerShip.SkillColType.skill01_idx )</param>
        /// <returns>유효한 경우?</returns>
        static bool IsValidBulletCount(ControllerShip ship, ControllerShip.SkillColType sct) {
            // RED ships skip the bullet check, so any completed cooldown is enough for them; other
            // teams need at least one bullet in that slot.
            bool isvalid = false;
            if (ship.myTeam == scene_battle.Team.RED) {
                isvalid = true;
            }
            else {
                isvalid = ( ship.GetCurrBulletCount(sct) >= 1 ) ? true : false;
            }
            return isvalid;
        }
        /// <summary>
        /// 정렬에 사용할 아이템 리스트를 만듬
        /// </summary>
        /// <returns>정렬에 사용할 아이템 리스트</returns>
        static List<SortItem> MakeSortItemList(scene_battle.Team team) {

            // Only living ships of the given team are considered; dead ships never fire or count.
            ControllerShip[] list = ControllerShip.table
                .Where(_x => _x.Value.myTeam == team && _x.Value.eState == ControllerShip.eSTATE.LIVE)
                .Select(_x => _x.Value).ToArray();
            List<SortItem> sortList = new List<SortItem>();
            foreach (var ship in list) {
                var cooltimer_0 = ship.Node_Cooltimer_Skill0;
                if (cooltimer_0 != null && cooltimer_0.IsComplete && IsValidBulletCount(ship, ControllerShip.SkillColType.skill01_idx))
                    AddSortItem(ref sortList, ship, cooltimer_0);
                var cooltimer_1 = ship.Node_Cooltimer_Skill1;
                if (cooltimer_1 != null
                    && cooltimer_1.IsComplete
                    && IsValidBulletCount(ship, ControllerShip.SkillColType.skill02_idx))
                    AddSortItem(ref sortList, ship, cooltimer_1);
            }
            return sortList;
        }

        #region process sort
        /// <summary>
        /// 생각이 길어지는 순으로 정렬
        /// </summary>
        /// <param name="list">정렬되는 리스트</param>
        /// <returns>정상 실행여부</returns>
        static bool proc_Sort1(ref List<SortItem> list) {
            // 생각이 길어지는 순으로 정렬
            list = list.OrderByDescending(_x => _x.totalcooltime).ToList();

            // 만약 1마리면 정렬 종료 
            if (list.Count == 1)
                return true;

            // Sorting is descending, so a strictly larger first cooldown decides the pick; a tie
            // with the second item falls through to the position rule.
            if (list[0].totalcooltime > list[1].totalcooltime) {
                return true; // process done
            }
            return false;
        }
        /// <summary>
        /// 현재 위치에서 가장 멀리 있는 strike를 우선으로 정렬
        /// </summary>
        /// <param name="list">정렬되는 리스트</param>
        /// <returns>정상 실행여부</returns>
        static bool proc_Sort2(ref List<SortItem> list) {
            if (list.Count == 1) {
                return true; // process done
            }
            // Falls back to position only when the longest cooldowns tie; the order here keeps
            // the cooldown order first, so items stay grouped by cooldown.
            list = list.OrderByDescending(_x => _x.totalcooltime).ThenByDescending(_x => _x.position).ToList();

            // Equal positions for the top two usually mean the same ship offers both skills, which
            // the next step settles.
            if (list[0].position == list[1].position) {
                return false;
            }

            return true; // process done
        }
        /// <summary>
        /// 생각기 픽업스킬이 우선 정렬
        /// </summary>
        /// <param name="list">정렬되는 리스트</param>
        /// <returns>정상 실행여부</returns>
        static bool proc_Sort3(ref List<SortItem> list) {
            if (list.Count == 1) {
                return true;
            }

			// When the top two still tie, a skill02 entry in front is swapped behind the second
			// one; the swap runs whatever the second entry's slot is.
			if( list[0].sct == ControllerShip.SkillColType.skill02_idx ) {
				var tmp = list[0];
				list[0] = list[1];
				list[1] = tmp;
			}
			return true;
        }
        #endregion

        public class SortItem {
            // 필수값
            public float totalcooltime;
            public string UID;
            public BattleData.Position position;
            public ControllerShip.SkillColType sct;
            public talnorio.Battle.Skill.SkillBase.SkillType skt;
        }
        /// <summary>
        /// 아군,적 상황을 체크하고 Sorting
        /// </summary>
        /// <returns>정렬이 완료된 리스트</returns>
        public static List<SortItem> ProcListSort(scene_battle.Team team) {
            List<SortItem> list = MakeSortItemList(team);
            // An empty list means no living ship of the team has a ready, usable skill.
            if (list.Count == 0) {
                // 아군이,적군이 아무도 없다
                return list;
            }

            // Each step runs only if the previous one left the first two items tied, so at most
            // three passes are made.
            if (proc_Sort1(ref list) == true)
                return list; // 정렬 완료
            if (proc_Sort2(ref list) == true)
                return list; // 정렬 완료
            if (proc_Sort3(ref list) == true)
                return list; // 정렬 완료
            return list;
        }
		/// <summary>
		/// Starts the shared cooldown after a skill fires: the firing ship gets it only on its
		/// other slot, every other living teammate gets it on both slots.
		/// </summary>
		static void SendGlobalCooltimeMyTeam(scene_battle.Team team, string UID, ControllerShip.SkillColType sct) {
            var list = ControllerShip.table
                .Where(_x => _x.Value.myTeam == team && _x.Value.eState == ControllerShip.eSTATE.LIVE)
                .Select(_x => _x.Value);
			foreach(var ship in list) {
                // 생각 순번이 된 함선의 스킬을 특별 처리
                if (ship.UID == UID) {
					// (생각 순번이 된 함선의 스킬 0 이 선택 된 경우) 함선의 스킬 1에만 global cooltime 을 보냄
					if (sct == ControllerShip.SkillColType.skill01_idx) {
                        var skillType = ship.GetSkillType(ControllerShip.SkillColType.skill02_idx);
                        MessageBroker.Default.Publish<ControllerCooltimer.MsgPlay>(new ControllerCooltimer.MsgPlay() {
                            ToShipUID = ship.UID,
                            SkillType = skillType,
                            isGlobalCooltime = true,
                        });
                    }
					// (생각 순번이 된 함선의 스킬 1 이 선택 된 경우) 함선의 스킬 0에만 global cooltime 을 보냄
					else if (sct == ControllerShip.SkillColType.skill02_idx) {
                        var skillType = ship.GetSkillType(ControllerShip.SkillColType.skill01_idx);
                        MessageBroker.Default.Publish<ControllerCooltimer.MsgPlay>(new ControllerCooltimer.MsgPlay() {
                            ToShipUID = ship.UID,
                            SkillType = skillType,
                            isGlobalCooltime = true,
                        });
                    }
                    // The firing ship's own used slot is skipped here, since its own cooldown is
                    // started by firing it.
                    continue;
                }
				// 생각 순번이 된 함선이 아닌 경우 두 스킬 모두에 global cooltime 을 보냄
                {
                    var skillType = ship.GetSkillType(ControllerShip.SkillColType.skill01_idx);
                    MessageBroker.Default.Publish<ControllerCooltimer.MsgPlay>(new ControllerCooltimer.MsgPlay() {
                        ToShipUID = ship.UID,
                        SkillType = skillType,
                        isGlobalCooltime = true,
                    });
                }
                {
                    var skillType = ship.GetSkillType(ControllerShip.SkillColType.skill02_idx);
                    MessageBroker.Default.Publish<ControllerCooltimer.MsgPlay>(new ControllerCooltimer.MsgPlay() {
                        ToShipUID = ship.UID,
                        SkillType = skillType,
                        isGlobalCooltime = true,
                    });
                }
            }
        }
		public static void invokePublishMsg() {

		}
		/// <summary>
		/// 레드 팀 정렬에 맞춰서 스킬 트리거을 귀동
		/// </summary>
		/// <param name="team">정렬할 팀</param>
		public static void PublishMsg(scene_battle.Team team)
        {
            // Only the first item of the sorted list is acted on; later items are passed over by
            // the loop.
            var list = ProcListSort(team);
            if(list.Count == 0) {
                return;
            }
            for(int i = 0; i < list.Count;i++) {
                if(i == 0) { // 1번 클릭
					// BLUE fires through a simulated skill-button click, identified by position
					// and slot, rather than by calling the ship directly, and no shared cooldown
					// is sent from here.
					if (team == scene_battle.Team.BLUE) {
                        var msgSkillClick = new UI.ControllerSkillBtn.MsgClick {
                            position = list[0].position,
                            sct = list[0].sct,
                        };
                        MessageBroker.Default.Publish<UI.ControllerSkillBtn.MsgClick>(msgSkillClick);
                        continue;
                    }
                    var item = list[i];
                    var ship = ControllerShip.table[item.UID];
                    if (item.sct == ControllerShip.SkillColType.skill01_idx) {
                        var cooltimeController = ship.Node_Cooltimer_Skill0.GetComponent<ControllerCooltimer>();
                        // The cooldown is checked again before firing, but the shared cooldown
                        // below is sent even if the skill did not fire.
                        if (cooltimeController.IsComplete == true){
                            ship.OnClickSkill(item.skt);
                        }
                    }
                    else {
                        var cooltimeController = ship.Node_Cooltimer_Skill1.GetComponent<ControllerCooltimer>();
                        if (cooltimeController.IsComplete == true) {
                            ship.OnClickSkill(item.skt);
                        }
                    }
                    SendGlobalCooltimeMyTeam(team, ship.UID, item.sct);
                    continue;
                }
            }
       
        }
    }
}
