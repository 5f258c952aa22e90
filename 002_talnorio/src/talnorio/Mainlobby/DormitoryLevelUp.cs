/*
 * Builds a snapshot of dormitory results for display. GetDormitoryLevelupInfo reads the base
 * page's server dormitory data and copies, for each slot whose uid matches a known ship, the
 * before and after level, exp and accrued exp. It adds each slot's earned exp to one total and
 * also copies the kitchen meal amounts and exp refresh times.
 */
using UnityEngine;
using UniRx;
using System;
using System.Collections.Generic;
using BattleFlag;

namespace talnorio.Mainlobby
{
    public class DormitoryLevelUp
    {
        public List<Mental> listMental = new List<Mental>();
        /// <summary>
        /// One ship's before/after values from a dormitory slot.
        /// </summary>
        public class Mental
        {
            public Int64 uid;
            public Int64 level_Befo;
            public Int64 level_After;
            public Int64 old_exp;
            public Int64 exp;
            public Int64 old_accrued_exp;
            public Int64 accrued_exp;
        }

        public Int64 exp_refreshed_time;
        public Int64 last_exp_refreshed_time;

        public Int64 food_Befo;
        public Int64 food_After;


        /// <summary>
        /// Sum of earned_exp over the slots included in listMental.
        /// </summary>
        public Int64 totEarnedExp;
    }
    public class DormitoryLevelupManager
    {
        public DormitoryLevelupManager()
        {

        }
        /// <summary>
        /// Expects the base page manager to be a Page_Base_Manager with loaded dormitory data.
        /// </summary>
        public DormitoryLevelUp GetDormitoryLevelupInfo()
        {
            // 게이지 보류
            Page_Base_Manager basePage = scene_mainlobby.Instance.GetPageManager(PageName.Base) as Page_Base_Manager;
            DormitoryLevelUp info = new DormitoryLevelUp();
            info.totEarnedExp = 0;

            for (int i = 0; i < basePage.ServerDormitory.slots.Count; ++i)
            {
                for (int j = 0; j < scene_mainlobby.Instance.server_ships.Count; ++j)
                {
                    // A slot counts only when a ship with the same uid exists in the scene's
                    // server ships. The break keeps it to one entry per slot even if uids repeat.
                    if (basePage.ServerDormitory.slots[i].uid == scene_mainlobby.Instance.server_ships[j].uid)
                    {
                        DormitoryLevelUp.Mental mental = new DormitoryLevelUp.Mental();
                        mental.uid = basePage.ServerDormitory.slots[i].uid;
                        mental.level_Befo = basePage.ServerDormitory.slots[i].old_level;
                        mental.level_After = basePage.ServerDormitory.slots[i].level;
                        mental.old_exp = basePage.ServerDormitory.slots[i].old_exp;
                        mental.exp = basePage.ServerDormitory.slots[i].exp;
                        mental.old_accrued_exp = basePage.ServerDormitory.slots[i].old_accrued_exp;
                        mental.accrued_exp = basePage.ServerDormitory.slots[i].accrued_exp;
                        info.listMental.Add(mental);

                        info.totEarnedExp += (int)basePage.ServerDormitory.slots[i].earned_exp;
                        break;
                    }
                }
            }

            // Food amount after and before come from the kitchen meal's current and last recorded
            // amounts.
            info.food_After = basePage.ServerDormitory.kitchen.meal.current_amount;
            info.food_Befo = basePage.ServerDormitory.kitchen.meal.last_current_amount;
            info.exp_refreshed_time = basePage.ServerDormitory.kitchen.meal.exp_refreshed_time;
            info.last_exp_refreshed_time = basePage.ServerDormitory.kitchen.meal.last_exp_refreshed_time;

            return info;
        }
    }
}
