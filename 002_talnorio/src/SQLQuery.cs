/*
 * Wraps the game's SQLite tables behind static lookups that build SQL text, run it through the
 * SqliteDBMgr singleton, and copy the returned DataTable cells into arrays, dictionaries, out
 * parameters or a QrShipInfo holder. Most methods call Init on the manager before executing;
 * GetSQLData and GetSQLData_Dual do not, so callers such as GetBossName call Init first. Localized
 * text is read by using Localization.language as a column name in the *_text tables. Several
 * lookups chain queries, feeding a code read from one table into the WHERE clause of the next.
 * GetStageText builds on GetChapterInfo, and GetBossName builds on the two GetSQLData helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using Newtonsoft.Json.Linq;
using talnorio.Battle;

public static class SQLQuery
{
    /// <summary>
    /// Returns a fixed ten-slot array filled in row order with the route nodes matching both the
    /// path name and the type. Slots past the last row stay Vector3.zero. An eleventh row would
    /// raise IndexOutOfRangeException. Each coordinate is parsed with Convert.ToInt32, so the
    /// stored text must be a whole number.
    /// </summary>
    public static Vector3[] LoadBattleShipPath(talnorio.Battle.scene_battle.BattleFormation battleForm, string PathName, int _type)
    {
        // 전투 나가기 시점이라서, 문제가 발생함. 때문에 DB다시 불러옵니다. 이럴 꺼면 차라리 전역함수에서 불러와도 됨.
        Singleton<SqliteDBMgr>.Instance.Init();

        string str = "select node_X,node_Y, node_Z from route_info ";
        // The trailing spaces on each fragment keep the three pieces separated once they are
        // concatenated into one statement.
        string str1 = string.Format("where path_name = '{0}' ", EscapeSql(PathName));
        string str2 = string.Format("and type ={0} ", _type);

        Vector3[] vtReturn = new Vector3[10];
        string strDBQ = str + str1 + str2;
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(strDBQ);
        int nCnt = 0;
        foreach (DataRow _row in dbTable.Rows)
        {
            string x = _row["node_X"].ToString();
            Vector3 vt = Vector3.zero;
            vt.x = Convert.ToInt32(x);
            x = _row["node_Y"].ToString();
            vt.y = Convert.ToInt32(x);
            x = _row["node_Z"].ToString();
            vt.z = Convert.ToInt32(x);

            vtReturn[nCnt] = vt;
            nCnt++;
        }
        return vtReturn;
    }

    /// <summary>
    /// Adds four entries, CANNON, LASER, TORPEDO and AUTOCANNON, to the caller's dictionary.
    /// Dictionary.Add throws if any of these keys is already present, so the dictionary should not
    /// already hold them. A missing ship row makes Rows[0] throw.
    /// </summary>
    public static void GetWeaponAngle(string strIndex, ref Dictionary<talnorio.Battle.Skill.SkillBase.SkillType, int> dic)
    {
        Singleton<SqliteDBMgr>.Instance.Init();
        string str = "select cannon_angle, laser_angle, torpedo_angle, autocannon_angle from ship_info where idx='";
        string strDBQ = str + EscapeSql(strIndex) + "'";

        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(strDBQ);
        DataRow _row = dbTable.Rows[0];
        // Cannon
        {
            // Columns are read by position, so index 0 to 3 must stay in the same order as the
            // select list above.
            string x = _row[dbTable.Columns[0]].ToString();
            dic.Add(talnorio.Battle.Skill.SkillBase.SkillType.CANNON, Convert.ToInt32(x));
        }
        // Laser
        {
            string x = _row[dbTable.Columns[1]].ToString();
            dic.Add(talnorio.Battle.Skill.SkillBase.SkillType.LASER, Convert.ToInt32(x));
        }
        // Torpedo
        {
            string x = _row[dbTable.Columns[2]].ToString();
            dic.Add(talnorio.Battle.Skill.SkillBase.SkillType.TORPEDO, Convert.ToInt32(x));
        }
        // AutoCannon
        {
            string x = _row[dbTable.Columns[3]].ToString();
            dic.Add(talnorio.Battle.Skill.SkillBase.SkillType.AUTOCANNON, Convert.ToInt32(x));
        }
    }

    /// <summary>
    /// Maps the weapon to its speed column, reads it for the ship and divides by 100. For example,
    /// a stored 250 becomes 2.5f. MISSILE and RAIDEN share missile_speed. TORPEDO and both decoy
    /// types share torpedo_speed.
    /// </summary>
    public static float GetProjectileSpeed(string ship_idx, talnorio.Battle.Skill.SkillBase.SkillType weapon)
    {
        float ret_speed = 0.0f;
        string weapon_type = string.Empty;
        switch (weapon)
        {
            case talnorio.Battle.Skill.SkillBase.SkillType.AUTOCANNON:
                weapon_type = "autocannon_speed"; break;
            case talnorio.Battle.Skill.SkillBase.SkillType.CANNON:
                weapon_type = "cannon_speed"; break;
            case talnorio.Battle.Skill.SkillBase.SkillType.LASER:
                weapon_type = "laser_speed"; break;
            case talnorio.Battle.Skill.SkillBase.SkillType.MISSILE: case talnorio.Battle.Skill.SkillBase.SkillType.RAIDEN:
                weapon_type = "missile_speed"; break;
            case talnorio.Battle.Skill.SkillBase.SkillType.TORPEDO: case talnorio.Battle.Skill.SkillBase.SkillType.PAS_DECOY: case talnorio.Battle.Skill.SkillBase.SkillType.ACT_DECOY:
                weapon_type = "torpedo_speed"; break;
        }
        string strDBQ = "select " + weapon_type + " from ship_info where idx='" + EscapeSql(ship_idx) + "'";
        Singleton<SqliteDBMgr>.Instance.Init();
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(strDBQ);
        // An unknown ship index is reported by throwing, unlike the text lookups below, which
        // return empty.
        if (dbTable.Rows.Count == 0)
        {
            throw new System.Exception("GetProjectileSpeed: not found from ship_info,  ship_idx: " + ship_idx);
        }
        DataRow _row = dbTable.Rows[0];
        ret_speed = (Convert.ToSingle(_row[weapon_type])) / 100.0f;
        return ret_speed;
    }

    /// <summary>
    /// Computes cooltime as base minus augment times (level - 1), so level 1 yields the base value.
    /// With base 300, augment 10 and level 4, the result is 300 - 10*3 = 270. The ship's idx comes
    /// from the ControllerShip.table entry for the UID.
    /// </summary>
    public static int GetCooltimeForAutocannon(string shipUID)
    {
        talnorio.Battle.ControllerShip ship = talnorio.Battle.ControllerShip.table[shipUID];
        int cooltimeBase = SelectQR.QRFirst_int("autocannon_cooltime", "ship_info", "idx=" + ship.idx);
        int augment = SelectQR.QRFirst_int("autocannon_cooltime", "ship_level_augment", "idx=" + ship.idx);
        int lv = ship.GetAutoCannonAttkLevel();
        int cooltime = cooltimeBase - (augment * (lv - 1));
        return cooltime;
    }

    /// <summary>
    /// Picks the playtime column for the weapon and reads it from whichever table the caller names.
    /// tableName goes into the SQL unescaped. The (int) cast unboxes the cell, which succeeds only
    /// if the provider returned a boxed Int32. Any other stored type raises InvalidCastException. A
    /// missing row makes Rows[0] throw.
    /// </summary>
    public static void GetPlayTime(string ship_index, string tableName,  talnorio.Battle.Skill.SkillBase.SkillType weaponType, out int playTime)
    {
        Singleton<SqliteDBMgr>.Instance.Init();
        string str = string.Empty;

        switch (weaponType)
        {
            case talnorio.Battle.Skill.SkillBase.SkillType.AUTOCANNON:
                str = "autocannon_playtime"; break;
            case talnorio.Battle.Skill.SkillBase.SkillType.CANNON:
                str = "cannon_playtime"; break;
            case talnorio.Battle.Skill.SkillBase.SkillType.LASER:
                str = "laser_playtime"; break;
            case talnorio.Battle.Skill.SkillBase.SkillType.MISSILE:
                str = "missile_playtime"; break;
            case talnorio.Battle.Skill.SkillBase.SkillType.TORPEDO: case talnorio.Battle.Skill.SkillBase.SkillType.PAS_DECOY: case talnorio.Battle.Skill.SkillBase.SkillType.ACT_DECOY:
                str = "torpedo_playtime"; break;
        }
        // The format string is built by concatenation first, so tableName must not contain braces
        // or string.Format will misread it.
        string strDBQ = string.Format("select {0}  from " + tableName + " where idx='{1}'", str, EscapeSql(ship_index));
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(strDBQ);
        DataRow _row = dbTable.Rows[0];

        playTime = (int)_row[str];
    }

    /// <summary>
    /// Fills the dictionary with every ship_text code mapped to its text in the current language
    /// column. A repeated code, or one already in the dictionary, makes Add throw.
    /// </summary>
    public static void GetShipName(ref Dictionary<string, string> dictShipName)
    {
        Singleton<SqliteDBMgr>.Instance.Init();

        string str = "select code, " + Localization.language + " from ship_text";
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(str);
        foreach (DataRow _row in dbTable.Rows)
        {
            string n2 = _row[dbTable.Columns[0]].ToString();
            string n3 = _row[dbTable.Columns[1]].ToString();
            dictShipName.Add(n2, n3);
        }
    }

    /// <summary>
    /// Fills the holder in two passes: base stats from ship_info into ship_Info, then per-level
    /// increments from ship_level_augment into stat_Modified. If no ship_info row exists, it
    /// returns before touching the holder. After the first pass, a missing augment row makes
    /// Rows[0] throw, and the holder is left half filled.
    /// </summary>
    public static void GetShipInfoSQL(long shipIndex, ref QrShipInfo returnShipInfo)
    {
        Singleton<SqliteDBMgr>.Instance.Init();

        // Every cell below is read by column position, so each assignment depends on this select
        // list's order. Inserting or moving a column shifts every later field.
        string str = "select model_2D_strategy, attack_cannon, defense_cannon, attack_laser, defense_laser, attack_missile, defense_missile, attack_torpedo, defense_torpedo, accuracy, avoid, repair, move_speed, search_ship, operation, aggro , durability, power from ship_info where idx='";
        str = str + shipIndex.ToString() + "'";

        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(str);
        if (dbTable.Rows.Count == 0)
        {
            return;
        }

        DataRow _row = dbTable.Rows[0];

        // accuracy, avoid, repair, search_ship, operation and aggro are stored under renamed
        // fields. The fields are long, but each value passes through Convert.ToInt32, so stored
        // values must fit in an int.
        returnShipInfo.idx = shipIndex;
        returnShipInfo.ship_Info.model_2D_strategy = _row[dbTable.Columns[0]].ToString();
        string n2 = _row[dbTable.Columns[1]].ToString();
        returnShipInfo.ship_Info.attack_cannon = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[2]].ToString();
        returnShipInfo.ship_Info.defense_cannon = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[3]].ToString();
        returnShipInfo.ship_Info.attack_laser = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[4]].ToString();
        returnShipInfo.ship_Info.defense_laser = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[5]].ToString();
        returnShipInfo.ship_Info.attack_missile = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[6]].ToString();
        returnShipInfo.ship_Info.defense_missile = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[7]].ToString();
        returnShipInfo.ship_Info.attack_torpedo = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[8]].ToString();
        returnShipInfo.ship_Info.defense_torpedo = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[9]].ToString();
        returnShipInfo.ship_Info.attack_accuracy = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[10]].ToString();
        returnShipInfo.ship_Info.move_avoid = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[11]].ToString();
        returnShipInfo.ship_Info.defense_repair = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[12]].ToString();
        returnShipInfo.ship_Info.move_speed = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[13]].ToString();
        returnShipInfo.ship_Info.skill_search = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[14]].ToString();
        returnShipInfo.ship_Info.skill_operation = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[15]].ToString();
        returnShipInfo.ship_Info.skill_aggro = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[16]].ToString();
        returnShipInfo.ship_Info.durability = Convert.ToInt32(n2);
        n2 = _row[dbTable.Columns[17]].ToString();
        returnShipInfo.ship_Info.power = Convert.ToInt32(n2);


        // Same stat columns as the first query minus model_2D_strategy, so the column indices here
        // run one lower than above.
        str = "select attack_cannon, defense_cannon, attack_laser, defense_laser, attack_missile, defense_missile, attack_torpedo, defense_torpedo, accuracy, avoid, repair, move_speed, search_ship, operation, aggro, durability, power from ship_level_augment where idx='";
        str = str + shipIndex + "'";

        DataTable qrShipRow = Singleton<SqliteDBMgr>.Instance.Execute(str);
        DataRow qrShipRow_Ship = qrShipRow.Rows[0];
        n2 = qrShipRow_Ship[qrShipRow.Columns[0]].ToString();
        returnShipInfo.stat_Modified.attack_cannon = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[1]].ToString();
        returnShipInfo.stat_Modified.defense_cannon = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[2]].ToString();
        returnShipInfo.stat_Modified.attack_laser = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[3]].ToString();
        returnShipInfo.stat_Modified.defense_laser = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[4]].ToString();
        returnShipInfo.stat_Modified.attack_missile = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[5]].ToString();
        returnShipInfo.stat_Modified.defense_missile = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[6]].ToString();
        returnShipInfo.stat_Modified.attack_torpedo = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[7]].ToString();
        returnShipInfo.stat_Modified.defense_torpedo = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[8]].ToString();
        returnShipInfo.stat_Modified.attack_accuracy = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[9]].ToString();
        returnShipInfo.stat_Modified.move_avoid = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[10]].ToString();
        returnShipInfo.stat_Modified.defense_repair = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[11]].ToString();
        returnShipInfo.stat_Modified.move_speed = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[12]].ToString();
        returnShipInfo.stat_Modified.skill_search = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[13]].ToString();
        returnShipInfo.stat_Modified.skill_operation = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[14]].ToString();
        returnShipInfo.stat_Modified.skill_aggro = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[15]].ToString();
        returnShipInfo.stat_Modified.durability = Convert.ToInt32(n2);
        n2 = qrShipRow_Ship[qrShipRow.Columns[16]].ToString();
        returnShipInfo.stat_Modified.power = Convert.ToInt32(n2);
    }

    /// <summary>
    /// Returns the crew's text in the current language column, or an empty string when no crew_text
    /// row has that code.
    /// </summary>
    public static string GetCrewNameByIDX(string _CrewIDX)
    {
        Singleton<SqliteDBMgr>.Instance.Init();

        string str = "select " + Localization.language + " from crew_text where code = '" + EscapeSql(_CrewIDX.ToString()) + "'";
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(str);
        if (dbTable.Rows.Count == 0)
        {
            return string.Empty; ;
        }
        DataRow _row = dbTable.Rows[0];
        return _row[dbTable.Columns[0]].ToString();
    }

    /// <summary>
    /// The lookup code is "scenario_" followed by the number. For example, 7 searches for
    /// 'scenario_7'. Missing text yields an empty string.
    /// </summary>
    public static string GetCutSceneTextByIDX(long _IDX)
    {
        Singleton<SqliteDBMgr>.Instance.Init();
        string str = "select " + Localization.language + " from scenario_text where code = 'scenario_" + _IDX.ToString() + "'";

        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(str);
        if (dbTable.Rows.Count == 0)
        {
            return string.Empty;
        }
        DataRow _row = dbTable.Rows[0];
        return _row[dbTable.Columns[0]].ToString();
    }

    /// <summary>
    /// Plain data holder filled by GetShipInfoSQL. Both nested objects are created by field
    /// initializers, so a freshly constructed instance can be passed straight in.
    /// </summary>
    public class QrShipInfo
    {
        public class Ship_Info
        {
            public string model_2D_strategy;
            public long attack_cannon;
            public long defense_cannon;
            public long attack_laser;
            public long defense_laser;
            public long attack_missile;
            public long defense_missile;
            public long attack_torpedo;
            public long defense_torpedo;
            public long attack_accuracy;
            public long move_avoid;
            public long defense_repair;
            public long move_speed;
            public long skill_search;
            public long skill_operation;
            public long skill_aggro;
            public long durability;
            public long power;

            /// <summary>
            /// Not set by any query in this class.
            /// </summary>
            public string MM_model_2d;
        }

        public class Stat_Modified
        {
            public long attack_cannon;
            public long defense_cannon;
            public long attack_laser;
            public long defense_laser;
            public long attack_missile;
            public long defense_missile;
            public long attack_torpedo;
            public long defense_torpedo;
            public long attack_accuracy;
            public long move_avoid;
            public long defense_repair;
            public long move_speed;
            public long skill_search;
            public long skill_operation;
            public long skill_aggro;
            public long durability;
            public long power;
        }

        public long idx;
        public Ship_Info ship_Info = new Ship_Info();
        public Stat_Modified stat_Modified = new Stat_Modified();
    }

    /// <summary>
    /// Resolves stage to chapter through stage_info and chapter_info. It then translates the
    /// chapter's name and chapter_text codes through stage_text, and finally counts trophies. Each
    /// step returns early when its query finds nothing. Later fields keep whatever values the
    /// caller's object already held, except totTroppyNum, which is set to 0 only once the name
    /// lookups succeed.
    /// </summary>
    public static void GetChapterInfo(long _CurrentOpenStageIDX, ref talnorio.Mainlobby.ChapterInfo _ChapterInfo)
    {
        Singleton<SqliteDBMgr>.Instance.Init();

        // target query 'chapter_name', 'chapter_num' 'bgImg'
        { // stage_info-> stage_text
            string str = "select chapter_idx from stage_info where idx = '" + _CurrentOpenStageIDX.ToString() + "'";
            DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(str);
            if (dbTable.Rows.Count == 0)
            {
                return;
            }
            DataRow _row = dbTable.Rows[0];
            _ChapterInfo.strChapterIndex = _row[dbTable.Columns[0]].ToString();  // (11000)
            // Convert.ToInt32 throws if chapter_idx is not numeric text.
            _ChapterInfo.longChapterIndex = Convert.ToInt32(_ChapterInfo.strChapterIndex);  // (11000)
        }

        { // chapter_info(nod_idx name, chapter_text)
            // The chapter idx read above is inserted unescaped into this query.
            string str = "select nod_idx, name, chapter_text from chapter_info where idx = '" + _ChapterInfo.strChapterIndex +"'";
            DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(str);
            if (dbTable.Rows.Count == 0)
            {
                return;
            }
            DataRow _row = dbTable.Rows[0];
            _ChapterInfo.roadName = _row[dbTable.Columns[0]].ToString(); // (104)

            { // -> chapter_name
                str = "select " + Localization.language + " from stage_text where code = '" + _row[dbTable.Columns[1]].ToString() + "'";
                DataTable dbTable2 = Singleton<SqliteDBMgr>.Instance.Execute(str);
                if (dbTable2.Rows.Count == 0)
                {
                    return;
                }
                DataRow _row2 = dbTable2.Rows[0];
                _ChapterInfo.chapterName = _row2[dbTable2.Columns[0]].ToString();
            }

            { // -> chapter_num
                str = "select " + Localization.language + " from stage_text where code = '" + _row[dbTable.Columns[2]].ToString() + "'";
                DataTable dbTable2 = Singleton<SqliteDBMgr>.Instance.Execute(str);
                if (dbTable2.Rows.Count == 0)
                {
                    return;
                }
                DataRow _row2 = dbTable2.Rows[0];
                _ChapterInfo.chapterNum = _row2[dbTable2.Columns[0]].ToString();
            }

            // totTroppy 획득한 카운트 합산.
            _ChapterInfo.totTroppyNum = 0;
            // Without the lobby scene instance there is no server data, so the count stays at 0.
            if (talnorio.Mainlobby.scene_mainlobby.Instance == null)
            {
                return;
            }

            // Counts every non-zero entry of stage_earn_trophy across all cleared stages held in
            // server_chapter. A stage with two earned trophies adds 2.
            for (int i = 0; i < talnorio.Mainlobby.scene_mainlobby.Instance.server_chapter.cleared_stages.Count; ++i)
            {
                for (int j = 0; j < talnorio.Mainlobby.scene_mainlobby.Instance.server_chapter.cleared_stages[i].stage_earn_trophy.Length; ++j)
                {
                    if (talnorio.Mainlobby.scene_mainlobby.Instance.server_chapter.cleared_stages[i].stage_earn_trophy[j] != 0)
                        _ChapterInfo.totTroppyNum++;
                }
            }
        }
    }

    /// <summary>
    /// Level 0 short-circuits to 0 without touching the database. Otherwise expMax is
    /// experience_max for that level, or 0 if no row exists. If several rows match, the last one
    /// wins.
    /// </summary>
    public static void GetMentalModelExpMinMax(int level, out long expMax)
    {
        if (level == 0)
        {
            expMax = 0;
            return;
        }

        expMax = 0;

        Singleton<SqliteDBMgr>.Instance.Init();
        string str = string.Format("select experience_max  from shiplevel_info where level={0}", level);

        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(str);
        if (dbTable.Rows.Count == 0)
        {
            return;
        }
        foreach (DataRow _row in dbTable.Rows)
        {
            expMax = Convert.ToInt64(_row["experience_max"].ToString());
        }
    }

    /// <summary>
    /// Same logic as the ship version, but reads userlevel_info.
    /// </summary>
    public static void GetUserExpMax(int level, out long expMax)
    {
        if (level == 0)
        {
            expMax = 0;
            return;
        }

        expMax = 0;

        Singleton<SqliteDBMgr>.Instance.Init();
        string str = string.Format("select experience_max  from userlevel_info where level={0}", level);

        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(str);
        if (dbTable.Rows.Count == 0)
        {
            return;
        }
        foreach (DataRow _row in dbTable.Rows)
        {
            expMax = Convert.ToInt64(_row["experience_max"].ToString());
        }
    }

    /// <summary>
    /// Uses a subquery, so stage_info.name is the code looked up in stage_text. local is both the
    /// selected column and the column read back, and it is inserted unescaped. name stays empty
    /// when nothing matches.
    /// </summary>
    public static void GetStageInfo(string qrIdx, string local, out string name)
    {
        Singleton<SqliteDBMgr>.Instance.Init();

        name = string.Empty;

        //스테이지 이름
        string str1 = "select name from stage_info where idx = '" + EscapeSql(qrIdx) + "'";
        string str2 = string.Format("select {0} from stage_text where code =({1}) ", local, str1);
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(str2);
        if (dbTable.Rows.Count == 0)
        {
            return;
        }
        foreach (DataRow _row in dbTable.Rows)
        {
            name = _row[local].ToString();
        }
    }

    /// <summary>
    /// Reads latest_stage_idx from the "chapter" JSON held in databox. It uses GetChapterInfo for
    /// the chapter number, then translates the stage's stage_Text code. The result is chapterNum, a
    /// hyphen, and the stage text; for example, "3" and "Ambush" give "3-Ambush".
    /// </summary>
    public static string GetStageText()
    {
        Singleton<SqliteDBMgr>.Instance.Init();

        JObject json = JObject.Parse(talnorio.databox.Core.data["chapter"].ToString());
        long latestStage = json["latest_stage_idx"].ToObject<long>();
        talnorio.Mainlobby.ChapterInfo chapterInfo = new talnorio.Mainlobby.ChapterInfo();
        SQLQuery.GetChapterInfo(latestStage, ref chapterInfo);

        //스테이지 이름
        string strQ = "select stage_Text from stage_info where idx = '" + latestStage + "'";
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(strQ);
        if (dbTable.Rows.Count == 0)
        {
            return string.Empty; ;
        }
        DataRow _row = dbTable.Rows[0];

        strQ = "select " + Localization.language + " from stage_text where code = '" + _row[dbTable.Columns[0]].ToString() + "'";
        DataTable dbTable2 = Singleton<SqliteDBMgr>.Instance.Execute(strQ);
        if (dbTable2.Rows.Count == 0)
        {
            return string.Empty; ;
        }
        DataRow _row2 = dbTable2.Rows[0];
        return chapterInfo.chapterNum + "-" + _row2[dbTable2.Columns[0]].ToString();
    }

    /// <summary>
    /// Returns the first column of the first row as text, or an empty string when the query returns
    /// no rows. Extra rows and columns are ignored.
    /// </summary>
    public static string GetSQLData(string qury)
    {
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(qury);
        if (dbTable.Rows.Count == 0)
        {
            return string.Empty;
        }
        DataRow _row = dbTable.Rows[0];
        return _row[dbTable.Columns[0]].ToString();
    }

    /// <summary>
    /// Like GetSQLData but returns the first two columns. Both out values are empty when the query
    /// returns no rows. A query with fewer than two columns makes Columns[1] throw.
    /// </summary>
    public static void GetSQLData_Dual(string qury, out string strReturn1, out string strReturn2)
    {
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(qury);
        if (dbTable.Rows.Count == 0)
        {
            strReturn1 = string.Empty;
            strReturn2 = string.Empty;
            return;
        }

        DataRow _row = dbTable.Rows[0];
        strReturn1 = _row[dbTable.Columns[0]].ToString();
        strReturn2 = _row[dbTable.Columns[1]].ToString();
    }

    /// <summary>
    /// Follows fleet_info.ship1_idx to ship_info, then to ship_text. An empty result at any step
    /// becomes an empty string in the next WHERE clause. The face image name comes straight from
    /// ship_info without translation.
    /// </summary>
    public static void GetBossName(string FleetIdx, out string _BossName, out string _FaceImgName)
    {
        Singleton<SqliteDBMgr>.Instance.Init();

        // fleet_info -> ship_info 001_02 -> ship_text.

        // 1. fleet_info -> first_goal_ship
        string str = "select ship1_idx from fleet_info where idx = '" + EscapeSql(FleetIdx) + "'";
        string strBossIdx = GetSQLData(str);

        // 2. ship_info -> name, face_battle_2d
        str = "select ship_name, face_battle_2d from ship_info where idx = '" + strBossIdx + "'";
        string _tempBossName = string.Empty;
        // The ship_name value is a ship_text code, not display text; the next query turns it into
        // the localized name.
        GetSQLData_Dual(str, out _tempBossName, out _FaceImgName);

        // 3. ship_text-> name
        str = "select " + Localization.language + " from ship_text where code = '" + _tempBossName + "'";
        _BossName = GetSQLData(str);
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a single-quoted SQL string literal, so
    /// O'Neil becomes O''Neil. Null is returned unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }
}
