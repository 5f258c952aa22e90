/*
 * Static helpers that build SQL text from column, table and WHERE fragments and read results from
 * the SQLite database, plus cumulative stat sums built on them. QR and QRFirst_legacy go through
 * SqliteDBMgr.Execute and a DataTable, and they throw when no row matches. QRFirst_int and
 * QRFirst_string use the step-based query path, read only the first column of the first row, and
 * return 0 or an empty string when nothing matches. Every call initialises the database manager
 * first.
 */
using talnorio.Battle.Skill;
using talnorio.Battle.Chunk;

using System;
using System.Data;
using System.Linq;
using UnityEngine;

namespace talnorio.Battle
{
    static public partial class SelectQR
    {
        /// <summary>
        /// int value version
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="colum"></param>
        /// <param name="tableName"></param>
        /// <param name="whereState"></param>
        /// <returns></returns>
        public static T[] QR<T>(string coloumn, string tableName, string whereState)
        {
            Singleton<SqliteDBMgr>.Instance.Init();
            string query = "select " + coloumn + " from " + tableName + " where " + whereState;

            var table = Singleton<SqliteDBMgr>.Instance.Execute(query);
            if (table.Rows.Count == 0)
                throw new Exception("not found QR : " + query);
            // Each row's first-column value is cast from object to T, so for value types the
            // stored type must match T exactly.
            T[] get = table.Rows.Cast<DataRow>().Select(_x => (T)_x[table.Columns[0]]).ToArray();
            return get;
        }

        public static int QRFirst_int(string coloumn, string tableName, string whereState)
        {
            Singleton<SqliteDBMgr>.Instance.Init();
            string query = string.Format("select {0} from {1} where {2} ", coloumn, tableName, whereState);

            // The query opened here is released after the first row is read; callers get 0 when no
            // row matches.
            TALNORIO.SQLQuery.SQLiteQuery_fast.QR(Singleton<SqliteDBMgr>.Instance.dbHandle, query);

            int result = 0;
            try
            {
                // The loop breaks after one row, so any further rows are ignored.
                while (TALNORIO.SQLQuery.SQLiteQuery_fast.Step())
                {
                    result = TALNORIO.SQLQuery.SQLiteQuery_fast.GetInt_first();
                    break;
                }

            }
            catch (Exception)
            {
                // Any failure while stepping is replaced by an exception that carries the query
                // text.
                string _str = "not found result , qr => " + query;
                throw new Exception(_str);
            }
            TALNORIO.SQLQuery.SQLiteQuery_fast.Release();
            return result;
        }
        public static string QRFirst_string(string coloumn, string tableName, string whereState)
        {
            Singleton<SqliteDBMgr>.Instance.Init();
            string query = string.Format("select {0} from {1} where {2} ", coloumn, tableName, whereState);

            TALNORIO.SQLQuery.SQLiteQuery_fast.QR(Singleton<SqliteDBMgr>.Instance.dbHandle, query);
            // Stays empty when no row matches, which value_reference in NodeTurretProjectile
            // treats as not yet loaded.
            string result = string.Empty;

            try
            {
                while (TALNORIO.SQLQuery.SQLiteQuery_fast.Step())
                {
                    result = TALNORIO.SQLQuery.SQLiteQuery_fast.GetString_first();
                    break;
                }

            }
            catch (Exception)
            {
                string _str = "not found result , qr => " + query;
                throw new Exception(_str);
            }
            TALNORIO.SQLQuery.SQLiteQuery_fast.Release();
            return result;
        }

        /// <summary>
        /// legacy
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="coloumn"></param>
        /// <param name="tableName"></param>
        /// <param name="whereState"></param>
        /// <returns></returns>
        public static T QRFirst_legacy<T>(string coloumn, string tableName, string whereState)
        {
            Singleton<SqliteDBMgr>.Instance.Init();
            string query = "select " + coloumn + " from " + tableName + " where " + whereState;

            var table = Singleton<SqliteDBMgr>.Instance.Execute(query);
            if (table.Rows.Count == 0)
                throw new Exception("not found QR : " + query);
            // Only the first row is used; any other matching rows are dropped.
            DataRow row = table.Rows[0];
            return (T)row[table.Columns[0]];
        }


        /// <summary>
        /// 합성에 의한 승무원 강화 보정치 합계
        /// </summary>
        /// <param name="colName"></param>
        /// <param name="idx"></param> ///<param name="reinforcement_count"></param>
        /// <returns></returns>
        public static int CrewReinforcementTotal(string colName, long idx, int reinforcement_count)
        {
            int reinforceTotal = 0;
            // A count of 0 returns 0 without a query; otherwise every row with reinforcement_count
            // up to the count is summed, and QR throws if none exist.
            if (reinforcement_count == 0) return reinforceTotal;
            var rets = SelectQR.QR<int>(colName, "crew_reinforcement_augment", string.Format(" crew_idx={0} and reinforcement_count<={1}", idx, reinforcement_count));
            return rets.Sum();
        }

        /// <summary>
        /// 돌파횟수에 의한 함선 강화 보정치 합계
        /// </summary>
        /// <param name="colName"></param>
        /// <param name="keyIndex"></param>
        /// <param name="breakthrough_count"></param>
        /// <returns></returns>
        public static int BreakThroughTotal(string colName, long keyIndex, int breakthrough_count)
        {
            int break_reinforceTotal = 0;
            // Same cumulative rule for breakthroughs: count 2 sums the ship's rows whose
            // breakthrough_count is 1 or 2.
            if (breakthrough_count == 0) return break_reinforceTotal;
            var rets = SelectQR.QR<int>(colName, "ship_breakthrough_augment", string.Format(" ship_idx={0} and breakthrough_count<={1}", keyIndex, breakthrough_count));
            return rets.Sum();

        }

        /// <summary>
        /// 각 승무원 강화에 의한 값의 최종 합산 합계
        /// 승무원강화값 = 인명강화(정적) + 인명레벨에 의한 보정 + 인명돌파
        /// </summary>
        /// <param name="ship_idx">함선 인덱스</param> | <param name="colName">강화된 스킬 제목(컬럼명)이 들어간다</param>
        /// <returns></returns>
        public static int GetFinalValue(long ship_idx, string colName, int level, int breakthrough_count)
        {
            int final_dmg = 0;

            // 인명강화(정적)
            int reinforce = SelectQR.QRFirst_int(colName, "ship_info", "idx=" + ship_idx);

            // 인명레벨
            int levelup = SelectQR.QRFirst_int(colName, "ship_level_augment", "idx=" + ship_idx);
            int break_reinforceTotal = SelectQR.BreakThroughTotal(colName, ship_idx, breakthrough_count);

            // 합성보너스
            int reinforceTotal = 0;

            // Unlike GetBaseValue this uses level rather than level - 1, applies no revision and
            // truncates: reinforce 100, a per-level 50 at level 10 and breakthrough 20 give 100 +
            // 5 + 20 = 125.
            final_dmg = (int)((reinforce) + (levelup * level * 0.01f) + break_reinforceTotal + reinforceTotal);

            return final_dmg;
        }

    }
}
