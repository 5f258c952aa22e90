using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using talnorio.Mainlobby;

/// <summary>
/// Master DB look-ups for the lobby and the screens around it. Each opens the DB first, as the
/// helpers in SQLQuery do. The helpers that take a whole query run it as given; the look-ups
/// written here pass their values as bound parameters (?1, ?2 ...).
/// </summary>
public static class SQLMainLobbyQuery
{
    /// <summary>
    /// Runs query with args bound to ?1, ?2 ... in order and reads the whole result.
    /// </summary>
    static DataTable Query(string query, params object[] args)
    {
        Singleton<SqliteDBMgr>.Instance.Init();
        SQLiteQuery qr = new SQLiteQuery(Singleton<SqliteDBMgr>.Instance.dbHandle, query);
        foreach (object arg in args)
        {
            if (arg == null)
                qr.BindNull();
            else if (arg is string)
                qr.Bind((string)arg);
            else
                qr.Bind(Convert.ToInt64(arg, CultureInfo.InvariantCulture));
        }
        return qr.GetDataTable();
    }

    /// <summary>
    /// The first column of the first row, or null when no row matches.
    /// </summary>
    static object QueryOne(string query, params object[] args)
    {
        DataTable dbTable = Query(query, args);
        return dbTable.Rows.Count == 0 ? null : dbTable.Rows[0][dbTable.Columns[0]];
    }

    static string QueryOneString(string query, params object[] args)
    {
        object value = QueryOne(query, args);
        return value == null ? string.Empty : value.ToString();
    }

    static long QueryOneLong(string query, params object[] args)
    {
        return StringToLong(QueryOneString(query, args));
    }

    /// <summary>
    /// The first column of the first row as text, or an empty string when no row matches or it is NULL.
    /// </summary>
    public static string GetSQLData_One_ToString(string query)
    {
        Singleton<SqliteDBMgr>.Instance.Init();
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(query);
        return dbTable.Rows.Count == 0 ? string.Empty : Convert.ToString(dbTable.Rows[0][dbTable.Columns[0]], CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The first column of the first row as a number, 0 when no row matches or it is not a number.
    /// </summary>
    public static int GetSQLData_One_ToInt(string query)
    {
        return StringToInt(GetSQLData_One_ToString(query));
    }

    public static long GetSQLData_One_ToLong(string query)
    {
        return StringToLong(GetSQLData_One_ToString(query));
    }

    /// <summary>
    /// Appends every selected column of every row, row by row, as text; the list is not cleared,
    /// so a caller reusing it clears it first.
    /// </summary>
    public static void GetSQLData(string query, ref List<string> listReturn)
    {
        Singleton<SqliteDBMgr>.Instance.Init();
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(query);
        foreach (DataRow row in dbTable.Rows)
        {
            foreach (string column in dbTable.Columns)
            {
                listReturn.Add(row[column] == null ? null : row[column].ToString());
            }
        }
    }

    /// <summary>
    /// As the text form, each value read as a number (0 when it is not one).
    /// </summary>
    public static void GetSQLData(string query, ref List<int> listReturn)
    {
        List<string> listString = new List<string>();
        GetSQLData(query, ref listString);
        foreach (string value in listString)
        {
            listReturn.Add(StringToInt(value));
        }
    }

    public static void GetSQLData(string query, ref List<long> listReturn)
    {
        List<string> listString = new List<string>();
        GetSQLData(query, ref listString);
        foreach (string value in listString)
        {
            listReturn.Add(StringToLong(value));
        }
    }

    /// <summary>
    /// One entry a row, holding every selected column of that row as text.
    /// </summary>
    public static void GetSQLDataMulti(string query, ref List<SQLMultiString> listReturn)
    {
        Singleton<SqliteDBMgr>.Instance.Init();
        DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute(query);
        foreach (DataRow row in dbTable.Rows)
        {
            SQLMultiString multi = new SQLMultiString();
            foreach (string column in dbTable.Columns)
            {
                multi.listReturn.Add(row[column] == null ? null : row[column].ToString());
            }
            listReturn.Add(multi);
        }
    }

    /// <summary>
    /// One entry a row, each column read as a number (0 when it is not one).
    /// </summary>
    public static void GetSQLDataMulti(string query, ref List<SQLMultiInt> listReturn)
    {
        List<SQLMultiString> listString = new List<SQLMultiString>();
        GetSQLDataMulti(query, ref listString);
        foreach (SQLMultiString row in listString)
        {
            SQLMultiInt multi = new SQLMultiInt();
            foreach (string value in row.listReturn)
            {
                multi.listReturn.Add(StringToInt(value));
            }
            listReturn.Add(multi);
        }
    }

    public static void GetSQLDataMulti(string query, ref List<SQLMultiLong> listReturn)
    {
        List<SQLMultiString> listString = new List<SQLMultiString>();
        GetSQLDataMulti(query, ref listString);
        foreach (SQLMultiString row in listString)
        {
            SQLMultiLong multi = new SQLMultiLong();
            foreach (string value in row.listReturn)
            {
                multi.listReturn.Add(StringToLong(value));
            }
            listReturn.Add(multi);
        }
    }

    /// <summary>
    /// The number the text holds; 0 for null, empty or non-numeric text. A decimal value is cut to
    /// its whole part.
    /// </summary>
    public static int StringToInt(string value)
    {
        return (int)StringToLong(value);
    }

    public static long StringToLong(string value)
    {
        if (string.IsNullOrEmpty(value))
            return 0;

        long result;
        if (long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            return result;

        double real;
        if (double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out real))
            return (long)real;

        return 0;
    }

    /// <summary>
    /// The number with thousands separators, e.g. 12345 gives "12,345".
    /// </summary>
    public static string IntToCommaString(int value)
    {
        return value.ToString("#,##0", CultureInfo.InvariantCulture);
    }

    public static string LongToCommaString(long value)
    {
        return value.ToString("#,##0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The text of code in a text table (ui_text, food_text ...) in the current language; an empty
    /// string when the code has no row.
    /// </summary>
    public static string LocalizeGet(string code, string table)
    {
        return QueryOneString("select " + Localization.language + " from " + table + " where code = ?1", code);
    }

    /// <summary>
    /// The character of a ship (ship_info.same_character). Two ships of one character may not sail
    /// in one fleet, and arrangement effects and goals compare characters.
    /// </summary>
    public static int GetShipSpecies(long shipIdx)
    {
        return (int)QueryOneLong("select same_character from ship_info where idx = ?1", shipIdx);
    }

    /// <summary>
    /// The ship_idx of the player's ship with this uid, 0 when the player has no such ship.
    /// </summary>
    public static long GetShipIdxByUid(long shipUid)
    {
        if (shipUid == 0 || scene_mainlobby.Instance == null || scene_mainlobby.Instance.server_ships == null)
            return 0;

        foreach (Ships ship in scene_mainlobby.Instance.server_ships)
        {
            if (ship.uid == shipUid)
                return ship.ship_idx;
        }
        return 0;
    }

    public static string GetShip_face_2d_strategyByIdx(long shipIdx)
    {
        return QueryOneString("select face_2d from ship_info where idx = ?1", shipIdx);
    }

    /// <summary>
    /// "chapter-stage" of a stage, e.g. "1-3", from its chapter and stage text in the current
    /// language.
    /// </summary>
    public static string GetStageName(long stageIdx)
    {
        DataTable dbTable = Query("select chapter_text, stage_text from stage_info where idx = ?1", stageIdx);
        if (dbTable.Rows.Count == 0)
            return string.Empty;

        DataRow row = dbTable.Rows[0];
        string chapter = LocalizeGet(Convert.ToString(row[dbTable.Columns[0]]), "stage_text");
        string stage = LocalizeGet(Convert.ToString(row[dbTable.Columns[1]]), "stage_text");
        return chapter + "-" + stage;
    }

    /// <summary>
    /// True when the stage belongs to a chapter whose difficulty is not "normal".
    /// </summary>
    public static bool IsHardStage(long stageIdx)
    {
        string difficulty = QueryOneString(
            "select ci.difficulty from stage_info as si inner join chapter_info as ci on ci.idx = si.chapter_idx where si.idx = ?1", stageIdx);
        return difficulty.Length != 0 && difficulty != "normal";
    }

    /// <summary>
    /// The chapter number text (chapter_info.chapter_text) in the current language.
    /// </summary>
    public static string GetChapterTextName(long chapterIdx)
    {
        string code = QueryOneString("select chapter_text from chapter_info where idx = ?1", chapterIdx);
        return LocalizeGet(code, "stage_text");
    }

    /// <summary>
    /// The title of a currency reward (gold, diamond, nanomaterial ...); an empty string when the
    /// reward is not a currency.
    /// </summary>
    public static string GetCurrencyTitle(long rewardType, long rewardIdx)
    {
        if (QueryOneString("select title from reward_info where idx = ?1", rewardType) != "currency")
            return string.Empty;
        return QueryOneString("select title from currency_info where idx = ?1", rewardIdx);
    }

    /// <summary>
    /// Icon of a reward: reward_info names for the type the table, the image column and whether the
    /// image is a "sprite" or a "texture"; the frame is the item's grade frame (grade 5 for
    /// currencies and crews).
    /// </summary>
    public static void GetRewardImg(long rewardType, long rewardIdx, out string imgName, out string imgBGName, out string imgType)
    {
        imgName = string.Empty;
        imgBGName = string.Empty;
        imgType = string.Empty;

        DataTable dbTable = Query("select table_name, img_type, img, title from reward_info where idx = ?1", rewardType);
        if (dbTable.Rows.Count == 0)
            return;

        DataRow row = dbTable.Rows[0];
        string tableName = Convert.ToString(row["table_name"]);
        string imgColumn = Convert.ToString(row["img"]);
        imgType = Convert.ToString(row["img_type"]);
        if (string.IsNullOrEmpty(imgColumn) || imgColumn == "none")
            imgColumn = "img";

        if (!string.IsNullOrEmpty(tableName) && tableName != "none")
            imgName = QueryOneString("select " + imgColumn + " from " + tableName + " where idx = ?1", rewardIdx);

        long grade = 5;
        if (Convert.ToString(row["title"]) == "item")
            grade = QueryOneLong("select grade from item_info where idx = ?1", rewardIdx);
        imgBGName = QueryOneString("select grade_iconFrame from item_grade_info where grade_num = ?1", grade);
    }

    /// <summary>
    /// The ref form of GetRewardImg, for callers that fill fields they already hold.
    /// </summary>
    public static void GetRewardImg<T>(T rewardType, T rewardIdx, ref string imgName, ref string imgBGName, ref string imgType)
    {
        GetRewardImg(Convert.ToInt64(rewardType, CultureInfo.InvariantCulture), Convert.ToInt64(rewardIdx, CultureInfo.InvariantCulture),
            out imgName, out imgBGName, out imgType);
    }

    /// <summary>
    /// GetRewardImg plus the reward's name in the current language (the name code of its table
    /// row, looked up in the matching text table: item_text, currency_text, crew_text ...).
    /// </summary>
    public static void GetRewardImgNText(long rewardType, long rewardIdx, out string text, out string imgName, out string imgBGName, out string imgType)
    {
        GetRewardImg(rewardType, rewardIdx, out imgName, out imgBGName, out imgType);

        text = string.Empty;
        string title = QueryOneString("select title from reward_info where idx = ?1", rewardType);
        string tableName = QueryOneString("select table_name from reward_info where idx = ?1", rewardType);
        if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(tableName) || tableName == "none")
            return;

        string code = QueryOneString("select name from " + tableName + " where idx = ?1", rewardIdx);
        text = LocalizeGet(code, title + "_text");
    }

    /// <summary>
    /// The ref form of GetRewardImgNText; type and idx may also be given as text (mission rows).
    /// </summary>
    public static void GetRewardImgNText<T>(T rewardType, T rewardIdx, ref string text, ref string imgName, ref string imgBGName, ref string imgType)
    {
        GetRewardImgNText(StringToLong(Convert.ToString(rewardType, CultureInfo.InvariantCulture)), StringToLong(Convert.ToString(rewardIdx, CultureInfo.InvariantCulture)),
            out text, out imgName, out imgBGName, out imgType);
    }

    /// <summary>
    /// GetRewardImgNText plus the effect shown when the reward is opened (empty: the master DB has
    /// no effect column).
    /// </summary>
    public static void GetRewardImgNTextNEffPath(long rewardType, long rewardIdx, out string text, out string imgName, out string imgBGName, out string imgType, out string effPath)
    {
        GetRewardImgNText(rewardType, rewardIdx, out text, out imgName, out imgBGName, out imgType);

        // The master DB names no opening effect for any reward, so none is played.
        effPath = string.Empty;
    }

    /// <summary>
    /// Label of the PvP list sort option: rarity and level use the warehouse sort texts, the stat
    /// options their own name.
    /// </summary>
    public static string GetPVPFilterName(eFilter filter)
    {
        switch (filter)
        {
            case eFilter.eFilter_Rare: return Localization.Get("ui_582", true);
            case eFilter.eFilter_Level: return Localization.Get("ui_584", true);
        }
        return filter.ToString().Replace("eFilter_", string.Empty);
    }

    /// <summary>
    /// The stage a challenge mode begins with: the lowest stage of the mode's stage table
    /// (challenge_daily, challenge_infinite, challenge_simulation); 0 for other modes.
    /// </summary>
    public static long GetBattleStartStage(string challengeName)
    {
        switch (challengeName)
        {
            case "challenge_daily": return QueryOneLong("select min(idx) from dailystage_info");
            case "challenge_infinite": return QueryOneLong("select min(idx) from infinitestage_info");
            case "challenge_simulation": return QueryOneLong("select min(idx) from simulationstage_info");
        }
        return 0;
    }

    /// <summary>
    /// The first stage of a chapter: its lowest stage idx.
    /// </summary>
    public static long GetChapterStartStage(long chapterIdx)
    {
        return QueryOneLong("select min(idx) from stage_info where chapter_idx = ?1", chapterIdx);
    }

    /// <summary>
    /// The ship a building recipe (ship_building_info) makes: its own ship, else the first ship of its group.
    /// </summary>
    public static long GetShipIdxInBuildingInfo(long buildingIdx)
    {
        return QueryOneLong("select case when b.ship_idx != 0 then b.ship_idx else (select min(g.ship_idx) from ship_building_group as g where g.group_num = b.group_num) end "
            + "from ship_building_info as b where b.idx = ?1", buildingIdx);
    }

    /// <summary>
    /// The condition and favorability signal images of the player's ship: the condition_info and
    /// favorability_info bands its values fall in. "0" means no image.
    /// </summary>
    public static void Get_ConditionNFavorability_ImgByShipUID(long shipUid, ref string conditionImg, ref string favorabilityImg)
    {
        if (scene_mainlobby.Instance == null || scene_mainlobby.Instance.server_ships == null)
            return;

        Ships ship = scene_mainlobby.Instance.server_ships.Find(_x => _x.uid == shipUid);
        if (ship == null)
            return;

        conditionImg = QueryOneString(
            "select condition_image_signal from condition_info where condition_min <= ?1 and condition_max >= ?1", ship.condition);
        favorabilityImg = QueryOneString(
            "select favorability_image_signal from favorability_info where favorability_min <= ?1 and favorability_max >= ?1", ship.favorability);
    }

    /// <summary>
    /// Nanomaterial a ship needs to sortie, as the strategy map reckons an attack
    /// (Fuc.GoBattleRequireNanomaterial): its class and grade's nanomaterial_info row at the ship's
    /// level and breakthrough.
    /// </summary>
    public static int GetRequireNano(long shipIdx, long shipUid)
    {
        if (shipIdx == 0 || shipUid == 0 || scene_mainlobby.Instance == null || scene_mainlobby.Instance.server_ships == null)
            return 0;
        Ships ship = scene_mainlobby.Instance.server_ships.Find(_x => _x.uid == shipUid);
        if (ship == null)
            return 0;
        return talnorio.Strategy.Fuc.GoBattleRequireNanomaterial(new JArray(new JObject {
            { "is_live", 1 }, { "idx", shipIdx }, { "level", ship.level }, { "breakthrough", ship.breakthrough } }));
    }

    /// <summary>
    /// Nanomaterial the whole fleet needs: the sum over its ships.
    /// </summary>
    public static int GetRequireNano(FleetManager fleetManager)
    {
        int total = 0;
        foreach (FleetManager.Vessel vessel in fleetManager.Fleet)
        {
            total += GetRequireNano(vessel.IDX, vessel.UID);
        }
        return total;
    }

    /// <summary>
    /// Fills the fleet from the main lobby formation fleetIndex: the ship uids of the navy entry,
    /// their idx, character and power.
    /// </summary>
    public static void SQLSetFleetManagerByFleetIndex(ref FleetManager fleetManager, int fleetIndex)
    {
        fleetManager.Clear();
        fleetManager.fleetIdx = fleetIndex;

        if (scene_mainlobby.Instance == null || scene_mainlobby.Instance.server_main_lobby == null)
            return;

        List<List<long>> navy = scene_mainlobby.Instance.server_main_lobby.setFormation.navy;
        if (fleetIndex < 0 || fleetIndex >= navy.Count)
            return;

        for (int i = 0; i < fleetManager.Fleet.Length && i < navy[fleetIndex].Count; i++)
        {
            long uid = navy[fleetIndex][i];
            if (uid == 0)
                continue;

            FleetManager.Vessel vessel = fleetManager.Fleet[i];
            vessel.UID = uid;
            vessel.IDX = GetShipIdxByUid(uid);
            vessel.sameID = GetShipSpecies(vessel.IDX);
            vessel.shipPower = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(uid);
        }
        fleetManager.isClear = fleetManager.IsVesselEmpty();
    }

    /// <summary>
    /// The chapter before chapterIdx in the same difficulty: the nearest lower idx of that
    /// difficulty; 0 for the first.
    /// </summary>
    public static long GetPrevChapter(long chapterIdx)
    {
        return QueryOneLong("select max(idx) from chapter_info where difficulty = (select difficulty from chapter_info where idx = ?1) and idx < ?1", chapterIdx);
    }

    /// <summary>
    /// The chapter after chapterIdx in the same difficulty; 0 for the last.
    /// </summary>
    public static long GetNextChapter(long chapterIdx)
    {
        return QueryOneLong("select min(idx) from chapter_info where difficulty = (select difficulty from chapter_info where idx = ?1) and idx > ?1", chapterIdx);
    }

    /// <summary>
    /// True when the chapter is not of the "normal" difficulty, as the lobby pages read it.
    /// </summary>
    static bool IsHardChapter(long chapterIdx)
    {
        return QueryOneString("select difficulty from chapter_info where idx = ?1", chapterIdx) != "normal";
    }

    /// <summary>
    /// The chapter at the same place (n-th by idx) among the chapters of the other kind, normal or
    /// hard; the chapter itself when it is already of the kind asked for, 0 when there is none.
    /// </summary>
    static long GetChapterOfKind(long chapterIdx, bool hard)
    {
        if (IsHardChapter(chapterIdx) == hard)
            return chapterIdx;

        long place = QueryOneLong("select count(*) from chapter_info where difficulty = (select difficulty from chapter_info where idx = ?1) and idx < ?1", chapterIdx);
        string kindTest = hard ? "difficulty != 'normal'" : "difficulty = 'normal'";
        return QueryOneLong("select idx from chapter_info where " + kindTest + " order by idx limit 1 offset ?1", place);
    }

    /// <summary>
    /// The normal chapter matching a chapter (its own idx when it is normal).
    /// </summary>
    public static long GetNormalChapter(long chapterIdx)
    {
        return GetChapterOfKind(chapterIdx, false);
    }

    /// <summary>
    /// The hard chapter matching a chapter (its own idx when it is hard).
    /// </summary>
    public static long GetHardChapter(long chapterIdx)
    {
        return GetChapterOfKind(chapterIdx, true);
    }
    /// <summary>
    /// The chapter of stageIdx (a story stage; the hidden stage counts for its chapter too): its
    /// road, name and number text, the difficulty, the chapters before and after it, the trophies
    /// won, whether its hidden stage is open and the three trophy reward boxes.
    /// </summary>
    public static void GetChapterInfo(long stageIdx, ref ChapterInfo chapterInfo)
    {
        long chapterIdx = QueryOneLong("select chapter_idx from stage_info where idx = ?1", stageIdx);
        if (chapterIdx == 0)
            chapterIdx = QueryOneLong("select chapter_idx from hiddenstage_info where idx = ?1", stageIdx);

        DataTable dbTable = Query("select nod_idx, name, chapter_text from chapter_info where idx = ?1", chapterIdx);
        if (dbTable.Rows.Count == 0)
            return;

        DataRow row = dbTable.Rows[0];
        chapterInfo.strChapterIndex = chapterIdx.ToString(CultureInfo.InvariantCulture);
        chapterInfo.longChapterIndex = chapterIdx;
        chapterInfo.roadName = Convert.ToString(row["nod_idx"]);
        chapterInfo.chapterName = LocalizeGet(Convert.ToString(row["name"]), "stage_text");
        chapterInfo.chapterNum = LocalizeGet(Convert.ToString(row["chapter_text"]), "stage_text");
        chapterInfo.IsHard = IsHardChapter(chapterIdx);
        chapterInfo.PrevChapter = GetPrevChapter(chapterIdx);
        chapterInfo.NextChapter = GetNextChapter(chapterIdx);

        chapterInfo.totTroppyNum = 0;
        chapterInfo.HiddenOpen = false;
        if (scene_mainlobby.Instance == null || scene_mainlobby.Instance.server_chapter == null)
            return;

        Chapter chapter = scene_mainlobby.Instance.server_chapter;
        foreach (Chapter.Cleared_Stages cleared in chapter.cleared_stages)
        {
            foreach (long trophy in cleared.stage_earn_trophy)
            {
                if (trophy != 0)
                    chapterInfo.totTroppyNum++;
            }
        }
        chapterInfo.HiddenOpen = chapter.hidden_stage_idx != 0;

        // The boxes (chapter_trophy_reward by number): the trophies each needs and the reward it gives.
        for (int i = 0; i < chapterInfo.arrayProgressiveReward.Length; i++)
        {
            ChapterInfo.ProgressiveReward reward = chapterInfo.arrayProgressiveReward[i];
            DataRow box = Query("select trophy_count, reward_type, reward_idx, reward_count from chapter_trophy_reward where chapter_idx = ?1 and number = ?2", chapterIdx, i + 1).Rows[0];
            reward.crownCount = Convert.ToInt32(box["trophy_count"]);
            reward.rewardCount = Convert.ToInt32(box["reward_count"]);
            string imgType;
            GetRewardImg(Convert.ToInt64(box["reward_type"]), Convert.ToInt64(box["reward_idx"]), out reward.imgName, out reward.imgBGName, out imgType);
            reward.rewardState = i < chapter.trophy_reward_states.Length ? (eRewardState)chapter.trophy_reward_states[i] : eRewardState.eCanProceed;
            if (reward.rewardState == eRewardState.eCanProceed && chapterInfo.totTroppyNum >= reward.crownCount)
                reward.rewardState = eRewardState.eCanReward;
        }
    }

    /// <summary>
    /// Fills a stage from its row of stage_info or hiddenstage_info: names, goal texts, from the
    /// server chapter whether it is cleared and the trophies it won, its enemies, recommended power
    /// and the nanomaterial its attack costs. Returns the row's
    /// strategy map, or -1 when the stage has no row.
    /// </summary>
    static long FillStageObjInfo(StageObjInfo stage, long stageIdx, bool hidden)
    {
        DataTable dbTable = hidden
            ? Query("select name, name, goal1, goal2, goal3, strategymap_idx from hiddenstage_info where idx = ?1", stageIdx)
            : Query("select name, stage_Text, goal1, goal2, goal3, strategymap_idx, chapter_text from stage_info where idx = ?1", stageIdx);
        if (dbTable.Rows.Count == 0)
            return -1;

        DataRow row = dbTable.Rows[0];
        stage.stageIdx = stageIdx;
        stage.IsHidden = hidden;
        stage.stageName_InDetail = LocalizeGet(Convert.ToString(row[dbTable.Columns[0]]), "stage_text");
        stage.stageName = hidden ? stage.stageName_InDetail : GetStageName(stageIdx);
        for (int i = 0; i < stage.arrayStrGoalDesc_InDetail.Length; i++)
        {
            string description = QueryOneString("select description from goal_info where idx = ?1", Convert.ToString(row[dbTable.Columns[2 + i]]));
            stage.arrayStrGoalDesc_InDetail[i] = LocalizeGet(description, "stage_text");
        }
        // The rewards of the map's enemy fleets, in the order of their places.
        AddFleetRewards(stage.listReward, "select f.* from strategymap_position as p join fleet_info as f on f.idx = p.enemy_fleet where p.strategymap_idx = ?1 order by p.number",
            row[dbTable.Columns[5]]);

        stage.IsCleared = false;
        for (int i = 0; i < stage.arrayTroppy.Length; i++)
            stage.arrayTroppy[i] = 0;
        if (scene_mainlobby.Instance != null && scene_mainlobby.Instance.server_chapter != null)
        {
            Chapter.Cleared_Stages cleared = scene_mainlobby.Instance.server_chapter.cleared_stages.Find(_x => _x.stage_idx == stageIdx);
            if (cleared != null)
            {
                stage.IsCleared = true;
                for (int i = 0; i < stage.arrayTroppy.Length && i < cleared.stage_earn_trophy.Length; i++)
                    stage.arrayTroppy[i] = cleared.stage_earn_trophy[i];
            }
        }
        stage.isReceivedFirstReward = stage.IsCleared;

        // The enemies the stand-in places on the stage's map (a fleet a position, its lead ship at level 1), the
        // stage's recommended power, and the nanomaterial an attack with the chapter's chosen fleet costs.
        long mapIdx = StringToLong(Convert.ToString(row[dbTable.Columns[5]]));
        stage.listStageEnemy.Clear();
        foreach (DataRow enemy in Query("select s.model_2D_strategy, s.class from strategymap_position as p join fleet_info as f on f.idx = p.enemy_fleet "
            + "join ship_info as s on s.idx = f.ship1_idx where p.strategymap_idx = ?1 and p.enemy_fleet > 0 order by p.number", mapIdx).Rows)
            stage.listStageEnemy.Add(new StageObjInfo.StageEnemyInfo(Convert.ToString(enemy["model_2D_strategy"]), 1, Convert.ToString(enemy["class"])));
        stage.recommendPower = QueryOneLong("select recommend_power from " + (hidden ? "hiddenstage_info" : "stage_info") + " where idx = ?1", stageIdx);
        if (scene_mainlobby.Instance != null && scene_mainlobby.Instance.server_account != null && scene_mainlobby.Instance.server_account.last_chapter_play != null)
        {
            FleetManager fleet = new FleetManager();
            SQLSetFleetManagerByFleetIndex(ref fleet, (int)scene_mainlobby.Instance.server_account.last_chapter_play.fleet_idx);
            stage.requireNM = GetRequireNano(fleet);
        }
        return mapIdx;
    }

    /// <summary>
    /// The story stages of the chapter in idx order. Stages up to maxStageIdx (the furthest one
    /// opened) are unlocked; maxStageIdx itself is the current stage.
    /// </summary>
    public static void GetStageObjInfo(ChapterInfo chapterInfo, ref List<StageObjInfo> listStageObj, long maxStageIdx)
    {
        listStageObj.Clear();
        DataTable dbTable = Query("select idx from stage_info where chapter_idx = ?1 order by idx", chapterInfo.longChapterIndex);
        bool chapterClear = true;
        foreach (DataRow row in dbTable.Rows)
        {
            StageObjInfo stage = new StageObjInfo();
            FillStageObjInfo(stage, StringToLong(Convert.ToString(row[dbTable.Columns[0]])), false);
            stage.IsHard = chapterInfo.IsHard;
            stage.chaptername = chapterInfo.chapterName;
            stage.locked = stage.stageIdx > maxStageIdx;
            stage.isCurrentOpenStage = stage.stageIdx == maxStageIdx;
            chapterClear &= stage.IsCleared;
            listStageObj.Add(stage);
        }
        if (listStageObj.Count != 0)
            listStageObj[listStageObj.Count - 1].IsBoss = true;
        foreach (StageObjInfo stage in listStageObj)
            stage.isCurrentChapterClear = chapterClear;
    }

    /// <summary>
    /// The hidden stage of the chapter (hiddenstage_info), locked while the chapter's hidden stage
    /// is not open; the lock's tip shows its tip_title and tip_text (stage_text codes).
    /// </summary>
    public static void GetHiddenStageObjInfo(ChapterInfo chapterInfo, ref StageObjInfo hiddenStageObj)
    {
        long stageIdx = QueryOneLong("select min(idx) from hiddenstage_info where chapter_idx = ?1", chapterInfo.longChapterIndex);
        if (chapterInfo.HiddenOpen && scene_mainlobby.Instance.server_chapter.hidden_stage_idx != 0)
            stageIdx = scene_mainlobby.Instance.server_chapter.hidden_stage_idx;

        hiddenStageObj = new StageObjInfo();
        hiddenStageObj.HiddenTipTitle = string.Empty;
        if (FillStageObjInfo(hiddenStageObj, stageIdx, true) < 0)
            return;
        DataRow tip = Query("select tip_title, tip_text from hiddenstage_info where idx = ?1", stageIdx).Rows[0];
        hiddenStageObj.HiddenTipTitle = LocalizeGet(Convert.ToString(tip["tip_title"]), "stage_text");
        hiddenStageObj.HiddenTipText = LocalizeGet(Convert.ToString(tip["tip_text"]), "stage_text");
        hiddenStageObj.chaptername = chapterInfo.chapterName;
        hiddenStageObj.locked = !chapterInfo.HiddenOpen;
        hiddenStageObj.isCurrentOpenStage = chapterInfo.HiddenOpen && !hiddenStageObj.IsCleared;
    }

    /// <summary>
    /// The stage of an interrupted run, story or hidden, with its strategy map.
    /// </summary>
    public static void GetRelayedStageObjInfo(long stageIdx, ref StageObjInfo stage, ref long stageMapInfoIdx)
    {
        long mapIdx = FillStageObjInfo(stage, stageIdx, false);
        if (mapIdx < 0)
            mapIdx = FillStageObjInfo(stage, stageIdx, true);
        stage.locked = false;
        stageMapInfoIdx = mapIdx < 0 ? 0 : mapIdx;
    }

    /// <summary>
    /// The fleet as the battle pages show it: "fleet N" (ui_1020), the fleet's total power and,
    /// per ship, its mental model's picture, name, level and stars (ship_info.grade_num).
    /// </summary>
    public static void GetBattleFleetInfo(ref BattleMainFleetInfo battleMainFleetInfo, FleetManager fleetManager, int fleetIndex)
    {
        string fleetName = Localization.Get("ui_1020");
        Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref fleetName, (fleetIndex + 1).ToString(CultureInfo.InvariantCulture));
        battleMainFleetInfo.fleetName = fleetName;
        battleMainFleetInfo.totalPower = 0;

        for (int i = 0; i < battleMainFleetInfo.arrayMentalModel.Length; i++)
        {
            BattleMainFleetInfo.MentalModel model = new BattleMainFleetInfo.MentalModel();
            battleMainFleetInfo.arrayMentalModel[i] = model;
            if (fleetManager == null || i >= fleetManager.Fleet.Length || fleetManager.Fleet[i] == null || fleetManager.Fleet[i].UID == 0)
                continue;

            FleetManager.Vessel vessel = fleetManager.Fleet[i];
            long shipIdx = vessel.IDX != 0 ? vessel.IDX : GetShipIdxByUid(vessel.UID);
            DataTable dbTable = Query("select MM_model_2d, mentalmodel_name, grade_num from ship_info where idx = ?1", shipIdx);
            if (dbTable.Rows.Count != 0)
            {
                DataRow row = dbTable.Rows[0];
                model.strImgPath = Convert.ToString(row["MM_model_2d"]);
                model.strName = LocalizeGet(Convert.ToString(row["mentalmodel_name"]), "MM_text");
                model.StarNum = StringToInt(Convert.ToString(row["grade_num"]));
            }
            Ships ship = scene_mainlobby.Instance.server_ships == null ? null : scene_mainlobby.Instance.server_ships.Find(_x => _x.uid == vessel.UID);
            if (ship != null)
                model.level = (int)ship.level;
            battleMainFleetInfo.totalPower += scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(vessel.UID);
        }
    }

    /// <summary>
    /// The daily stages (dailystage_info in idx order: the first three are the normal slots, the
    /// next three the hard ones) with their recommended power, the tickets the server grants, and
    /// the next daily reset (common_info day_reset_time, an hour of the day) as their end time.
    /// </summary>
    public static void GetBattleDailyUIInfo(ref BattleDailyUIInfo battleDailyUIInfo, Challenge.Daily daily)
    {
        battleDailyUIInfo.Init();
        DataTable dbTable = Query("select idx, name, goal, img, recommend_power from dailystage_info order by idx");
        for (int i = 0; i < 6; i++)
        {
            BattleDailyUIInfo.DailyInfo info = i < 3 ? battleDailyUIInfo.arrayNormalDailyInfo[i] : battleDailyUIInfo.arrayHardDailyInfo[i - 3];
            for (int day = 0; day < info.arrayCanPlayDay.Length; day++)
                info.arrayCanPlayDay[day] = 1;
            if (i >= dbTable.Rows.Count)
                continue;

            DataRow row = dbTable.Rows[i];
            info.stageIdx = StringToLong(Convert.ToString(row["idx"]));
            info.title = LocalizeGet(Convert.ToString(row["name"]), "stage_text");
            info.imgPath = Convert.ToString(row["img"]);
            info.recommendPower = StringToInt(Convert.ToString(row["recommend_power"]));
            info.context = LocalizeGet(QueryOneString("select description from goal_info where idx = ?1", Convert.ToString(row["goal"])), "stage_text");
            AddFleetRewards(info.listReward, challengeFleetQuery, info.stageIdx);
            if (daily == null)
                continue;

            int slot = i % 3;
            long normalStageIdx = battleDailyUIInfo.arrayNormalDailyInfo[slot].stageIdx;
            info.clearNormal = daily.cleared_stages.Exists(_x => _x.stage_idx == normalStageIdx);
            info.totPlayCount = (int)daily.max_ticket;
            info.canPlayCount = slot < daily.available_tickets.Count ? (int)daily.available_tickets[slot] : 0;
            info.totCashPlayCount = (int)daily.max_extra_ticket;
            info.canCashPlayCount = slot < daily.available_extra_tickets.Count ? (int)daily.available_extra_tickets[slot] : 0;
        }

        int resetHour = (int)QueryOneLong("select value from common_info where title = 'day_reset_time'");
        DateTime now = DateTime.Now;
        DateTime end = now.Date.AddHours(resetHour);
        battleDailyUIInfo.EndTime = end > now ? end : end.AddDays(1);
    }

    /// <summary>
    /// The infinite mode page from the server's infinite data: the stage reached and the best
    /// stage (infinitestage_info names), the best stage's enemy (its fleet's lead ship's picture),
    /// ships destroyed, today's ranking and tickets, and the best stage's rewards.
    /// </summary>
    public static void GetBattleInfiniteUIInfo(ref BattleInfiniteUIInfo battleInfiniteUIInfo)
    {
        battleInfiniteUIInfo.Init();
        Challenge.Infinite infinite = scene_mainlobby.Instance.server_challenge_infinite;
        if (infinite == null)
            return;

        battleInfiniteUIInfo.nowStageName = LocalizeGet(QueryOneString("select name from infinitestage_info where idx = ?1", infinite.latest_stage_idx), "stage_text");
        battleInfiniteUIInfo.nextStageName = LocalizeGet(QueryOneString("select name from infinitestage_info where idx = ?1", infinite.max_stage_idx), "stage_text");
        battleInfiniteUIInfo.pathEnemyShip = QueryOneString("select s.model_2D_strategy from infinitestage_info as i join fleet_info as f on f.idx = i.fleet_idx "
            + "join ship_info as s on s.idx = f.ship1_idx where i.idx = ?1", infinite.max_stage_idx);
        battleInfiniteUIInfo.maxDestroyShip_Total = (int)infinite.max_destroyed_ship;
        battleInfiniteUIInfo.maxDestroyShip_Today = (int)infinite.todays_max_destroyed_ship;
        battleInfiniteUIInfo.myRanking_Today = (int)infinite.ranking;
        battleInfiniteUIInfo.tryCount = (infinite.available_ticket + infinite.available_extra_ticket).ToString(CultureInfo.InvariantCulture)
            + "/" + infinite.max_ticket.ToString(CultureInfo.InvariantCulture);
        // A run can be taken up again once it has gone past the first stage.
        long firstStage = QueryOneLong("select min(idx) from infinitestage_info");
        battleInfiniteUIInfo.canBreak = infinite.latest_stage_idx != 0 && infinite.latest_stage_idx != firstStage;

        // The stage a broken-off run is taken up at (max_stage_idx): its fleet's rewards, and the
        // gold among them.
        battleInfiniteUIInfo.breakGold = 0;
        AddFleetRewards(battleInfiniteUIInfo.listReward, "select f.* from infinitestage_info as i join fleet_info as f on f.idx = i.fleet_idx where i.idx = ?1", infinite.max_stage_idx);
        foreach (Reward reward in battleInfiniteUIInfo.listReward)
        {
            if (GetCurrencyTitle(reward.rewardType, reward.rewardIdx) == "gold")
                battleInfiniteUIInfo.breakGold += (int)reward.rewardCount;
        }
    }

    /// <summary>
    /// The rewards the fleet_info rows a query gives pay (reward1 to reward12, a type of 0 for
    /// none), added to the list with their pictures in row order.
    /// </summary>
    static void AddFleetRewards(List<Reward> listReward, string fleetQuery, object value)
    {
        foreach (DataRow row in Query(fleetQuery, value).Rows)
        {
            for (int i = 1; i <= 12; i++)
            {
                Reward reward = new Reward();
                reward.rewardType = StringToLong(Convert.ToString(row["reward" + i + "_type"]));
                reward.rewardIdx = StringToLong(Convert.ToString(row["reward" + i + "_idx"]));
                reward.rewardCount = StringToLong(Convert.ToString(row["reward" + i + "_count"]));
                if (reward.rewardType == 0)
                    continue;
                GetRewardImg(reward.rewardType, reward.rewardIdx, out reward.rewardImageName, out reward.rewardImageBGName, out reward.rewardImgType);
                listReward.Add(reward);
            }
        }
    }

    /// <summary>
    /// The fleet a battle started from the lobby meets (daily and simulation stages): the
    /// fleet_info row of the stage's idx, else the first row.
    /// </summary>
    const string challengeFleetQuery = "select * from fleet_info order by idx = ?1 desc, idx limit 1";

    /// <summary>
    /// The infinite mode ranking rows, in the server's order, as the ranking list shows them.
    /// </summary>
    public static void GetInfiniteRankingList(List<Challenge.Infinite_Rank_list> rankList, ref List<BattleInfiniteRanking> list)
    {
        list.Clear();
        if (rankList == null)
            return;

        for (int i = 0; i < rankList.Count; i++)
        {
            BattleInfiniteRanking ranking = new BattleInfiniteRanking();
            ranking.iRanking = i + 1;
            ranking.strRanking = ranking.iRanking.ToString(CultureInfo.InvariantCulture) + Localization.Get("ui_1095", true);
            ranking.level = Localization.Get("ui_1099", true) + rankList[i].level.ToString(CultureInfo.InvariantCulture);
            ranking.name = rankList[i].name;
            ranking.wave = rankList[i].max_wave.ToString(CultureInfo.InvariantCulture);
            ranking.destroyShip = rankList[i].max_destroyed_ship.ToString(CultureInfo.InvariantCulture) + Localization.Get("ui_1097", true);
            ranking.pathMental = GetShip_face_2d_strategyByIdx(rankList[i].mental_model_idx);
            list.Add(ranking);
        }
    }

    /// <summary>
    /// A simulation stage (simulationstage_info) and the one after it in idx order (0 after the
    /// last), with the goal that opens it (goal_info idx, 0 for none, and its value) and the
    /// stage_text codes of its comments (comment1 while the goal is not met, comment2 once it is),
    /// its recommended power and its enemy fleet.
    /// </summary>
    public static void GetBattleSimulationUIInfo(ref BattleSimulationUIInfo battleSimulationUIInfo, long stageIdx)
    {
        battleSimulationUIInfo.Init();
        DataTable dbTable = Query("select idx, name, goal, goal_value, comment1, comment2, recommend_power from simulationstage_info where idx = ?1", stageIdx);
        if (dbTable.Rows.Count == 0)
        {
            battleSimulationUIInfo.comment2 = null;
            return;
        }

        DataRow row = dbTable.Rows[0];
        battleSimulationUIInfo.idx = stageIdx;
        battleSimulationUIInfo.next_idx = QueryOneLong("select min(idx) from simulationstage_info where idx > ?1", stageIdx);
        battleSimulationUIInfo.simulationLevel = LocalizeGet(Convert.ToString(row["name"]), "stage_text");
        battleSimulationUIInfo.goal = StringToLong(Convert.ToString(row["goal"]));
        battleSimulationUIInfo.goal_value = Convert.ToString(row["goal_value"]);
        battleSimulationUIInfo.comment1 = Convert.ToString(row["comment1"]);
        battleSimulationUIInfo.comment2 = Convert.ToString(row["comment2"]);
        battleSimulationUIInfo.recommendPower = StringToInt(Convert.ToString(row["recommend_power"]));

        // The enemy fleet the stand-in places for a challenge stage: the fleet_info row of the stage's idx (else the
        // first row), its lead ship the one ship; the other slots are empty (no name).
        DataTable enemy = Query("select s.ship_name, s.model_2D_strategy, s.MM_model_2d from (" + challengeFleetQuery + ") as f join ship_info as s on s.idx = f.ship1_idx", stageIdx);
        for (int i = 0; i < battleSimulationUIInfo.enemyFleet.Length; i++)
        {
            BattleSimulationUIInfo.EnemyVerssel ship = battleSimulationUIInfo.enemyFleet[i];
            DataRow shipRow = i < enemy.Rows.Count ? enemy.Rows[i] : null;
            ship.shipName = shipRow == null ? null : LocalizeGet(Convert.ToString(shipRow["ship_name"]), "ship_text");
            ship.shipImgPath = shipRow == null ? null : Convert.ToString(shipRow["model_2D_strategy"]);
            ship.mentalImgPath = shipRow == null ? null : Convert.ToString(shipRow["MM_model_2d"]);
        }
        AddFleetRewards(battleSimulationUIInfo.listReward, challengeFleetQuery, stageIdx);
    }

    static readonly string[] shipStatColumns = {
        "attack_autocannon", "defense_autocannon", "attack_cannon", "defense_cannon", "attack_laser", "defense_laser",
        "attack_missile", "defense_missile", "attack_torpedo", "defense_torpedo", "aggro", "search_ship", "move_speed",
        "operation", "accuracy", "avoid", "luck", "repair", "durability", "power", "BaseCritical", "BaseCriticalDmg" };

    /// <summary>
    /// The named stat columns of a row into an ability; a column the row lacks reads 0.
    /// </summary>
    static DefaultAbility ReadAbility(DataTable dbTable, DataRow row)
    {
        DefaultAbility ability = new DefaultAbility();
        foreach (string column in shipStatColumns)
        {
            if (!dbTable.Columns.Contains(column))
                continue;
            long value = StringToLong(Convert.ToString(row[column]));
            switch (column)
            {
                case "attack_autocannon": ability.attack_autocannon = value; break;
                case "defense_autocannon": ability.defense_autocannon = value; break;
                case "attack_cannon": ability.attack_cannon = value; break;
                case "defense_cannon": ability.defense_cannon = value; break;
                case "attack_laser": ability.attack_laser = value; break;
                case "defense_laser": ability.defense_laser = value; break;
                case "attack_missile": ability.attack_missile = value; break;
                case "defense_missile": ability.defense_missile = value; break;
                case "attack_torpedo": ability.attack_torpedo = value; break;
                case "defense_torpedo": ability.defense_torpedo = value; break;
                case "aggro": ability.aggro = value; break;
                case "search_ship": ability.search_ship = value; break;
                case "move_speed": ability.move_speed = value; break;
                case "operation": ability.operation = value; break;
                case "accuracy": ability.accuracy = value; break;
                case "avoid": ability.avoid = value; break;
                case "luck": ability.luck = value; break;
                case "repair": ability.repair = value; break;
                case "durability": ability.durability = value; break;
                case "power": ability.power = value; break;
                case "BaseCritical": ability.BaseCritical = value; break;
                case "BaseCriticalDmg": ability.BaseCriticalDmg = value; break;
            }
        }
        return ability;
    }

    /// <summary>
    /// A ship's table row for the lobby: pictures, names (from their text tables), class, its four
    /// skills' icons (mentalmodel_skill), base stats (ship_info) and the per-level growth
    /// (ship_level_augment). A ship with no row leaves shipInfo as it was.
    /// </summary>
    public static void GetShipInfoSQL(long shipIdx, ref Lobby_Sql_ShipInfo shipInfo)
    {
        DataTable dbTable = Query("select * from ship_info where idx = ?1", shipIdx);
        if (dbTable.Rows.Count == 0)
            return;

        DataRow row = dbTable.Rows[0];
        shipInfo.idx = shipIdx;
        shipInfo.model_2D_strategy = Convert.ToString(row["model_2D_strategy"]);
        shipInfo.MM_model_2d = Convert.ToString(row["MM_model_2d"]);
        shipInfo.ship_name = LocalizeGet(Convert.ToString(row["ship_name"]), "ship_text");
        shipInfo.class_name = LocalizeGet(Convert.ToString(row["class_name"]), "ui_text");
        shipInfo.mentalmodel_name = LocalizeGet(Convert.ToString(row["mentalmodel_name"]), "MM_text");
        Func<string, string> skillIcon = column => QueryOneString("select icon from mentalmodel_skill where idx = ?1", StringToLong(Convert.ToString(row[column])));
        shipInfo.skill_icon1 = skillIcon("skill01_idx");
        shipInfo.skill_icon2 = skillIcon("skill02_idx");
        shipInfo.skill_special = skillIcon("special_skill_idx");
        shipInfo.skill_passive = skillIcon("passive_skill_idx");
        shipInfo._class = Convert.ToString(row["class"]);
        shipInfo.ability = ReadAbility(dbTable, row);

        DataTable augment = Query("select * from ship_level_augment where idx = ?1", shipIdx);
        if (augment.Rows.Count != 0)
            shipInfo.level_Augment = ReadAbility(augment, augment.Rows[0]);
    }

    /// <summary>
    /// A crew's table row: its picture and its four stats (crew_info main_status1/2 and
    /// sub_status1/2: the stat each raises and by how much).
    /// </summary>
    public static void GetCrewInfoSQL(long crewIdx, ref Lobby_Sql_CrewInfo crewInfo)
    {
        DataTable dbTable = Query("select face_2d, main_status1_type, main_status1_value, main_status2_type, main_status2_value, "
            + "sub_status1_type, sub_status1_value, sub_status2_type, sub_status2_value from crew_info where idx = ?1", crewIdx);
        if (dbTable.Rows.Count == 0)
            return;

        DataRow row = dbTable.Rows[0];
        crewInfo.idx = crewIdx;
        crewInfo.face_2d = Convert.ToString(row["face_2d"]);
        crewInfo.listCrewAbility.Clear();
        foreach (string status in new[] { "main_status1", "main_status2", "sub_status1", "sub_status2" })
        {
            string type = Convert.ToString(row[status + "_type"]);
            if (string.IsNullOrEmpty(type) || type == "none" || type == "0")
                continue;
            CrewAbility ability = new CrewAbility();
            ability.status = type;
            ability.culumName = status + "_value";
            ability.value = StringToInt(Convert.ToString(row[ability.culumName]));
            crewInfo.listCrewAbility.Add(ability);
        }
    }

    /// <summary>
    /// Every row of crew_reinforcement_augment: what each reinforcement step adds to a crew's
    /// four stats.
    /// </summary>
    public static void GetCrewReinforceArgument(List<Crew_Reinforcement_Argument> list)
    {
        list.Clear();
        DataTable dbTable = Query("select crew_idx, reinforcement_count, main_status1_value, main_status2_value, sub_status1_value, sub_status2_value from crew_reinforcement_augment");
        foreach (DataRow row in dbTable.Rows)
        {
            Crew_Reinforcement_Argument argument = new Crew_Reinforcement_Argument();
            argument.crew_idx = StringToLong(Convert.ToString(row["crew_idx"]));
            argument.reinforcement_count = StringToLong(Convert.ToString(row["reinforcement_count"]));
            argument.main_status1_value = StringToLong(Convert.ToString(row["main_status1_value"]));
            argument.main_status2_value = StringToLong(Convert.ToString(row["main_status2_value"]));
            argument.sub_status1_value = StringToLong(Convert.ToString(row["sub_status1_value"]));
            argument.sub_status2_value = StringToLong(Convert.ToString(row["sub_status2_value"]));
            list.Add(argument);
        }
    }

    /// <summary>
    /// The breakthrough steps of a ship (ship_breakthrough_augment), each with what it adds.
    /// </summary>
    public static void GetBreakThroughInfoSQL(long shipIdx, ref List<Lobby_Sql_BreakThrough> list)
    {
        DataTable dbTable = Query("select * from ship_breakthrough_augment where ship_idx = ?1 order by breakthrough_count", shipIdx);
        foreach (DataRow row in dbTable.Rows)
        {
            Lobby_Sql_BreakThrough breakThrough = new Lobby_Sql_BreakThrough();
            breakThrough.idx = shipIdx;
            breakThrough.breakThrough_Count = StringToInt(Convert.ToString(row["breakthrough_count"]));
            breakThrough.ability_BreakThrough = ReadAbility(dbTable, row);
            list.Add(breakThrough);
        }
    }

    /// <summary>
    /// The placement bonuses (position_buff_info): name, icon and the bonus each gives, what unlocks
    /// it, and the three ships it asks for (leader, left, right: a rule and its value each); its
    /// texts localized from position_buff_text.
    /// </summary>
    public static void GetArrangeEffectData(List<CArrangeEffect> list)
    {
        list.Clear();
        DataTable dbTable = Query("select * from position_buff_info order by idx");
        foreach (DataRow row in dbTable.Rows)
        {
            CArrangeEffect effect = new CArrangeEffect();
            effect.idx = StringToLong(Convert.ToString(row["idx"]));
            effect.name = LocalizeGet(Convert.ToString(row["name"]), "position_buff_text");
            effect.icon = Convert.ToString(row["icon"]);
            effect.buff_type = Convert.ToString(row["buff_type"]);
            effect.buff_value = StringToLong(Convert.ToString(row["buff_value"]));
            effect.buff_value_type = StringToLong(Convert.ToString(row["buff_value_type"]));
            effect.priority = effect.idx;
            effect.content = LocalizeGet(Convert.ToString(row["content"]), "position_buff_text");
            effect.flavor_text = LocalizeGet(Convert.ToString(row["flavor_text"]), "position_buff_text");
            effect.unlock_condition = Convert.ToString(row["unlock_condition"]);
            effect.unlock_condition_value = StringToLong(Convert.ToString(row["unlock_condition_value"]));
            effect.unlock_condition_text = LocalizeGet(Convert.ToString(row["unlock_condition_text"]), "position_buff_text");
            effect.position_type = Convert.ToString(row["position_type"]);
            for (int i = 0; i < 3; i++)
            {
                effect.arrayMatchType[i].match_type = Convert.ToString(row["match" + (i + 1) + "_type"]);
                effect.arrayMatchType[i].match_value = StringToLong(Convert.ToString(row["match" + (i + 1) + "_value"]));
                effect.arrayMatchType[i].match_icon = Convert.ToString(row["match" + (i + 1) + "_icon"]);
            }
            list.Add(effect);
        }
    }

    /// <summary>
    /// The building recipes of the ship building page (ship_building_info, in tab order): the core,
    /// blueprint, materials and currency cost with their names and icons, the grade rates, and the
    /// ship made (0: one of the recipe's group). A frame passes after each recipe.
    /// </summary>
    public static IEnumerator GetShipBuildInfo(Page_ShipBuilding_Manager manager)
    {
        manager.listShipBuildInfo.Clear();
        DataTable dbTable = Query("select * from ship_building_info order by tab_order, idx");
        foreach (DataRow row in dbTable.Rows)
        {
            Func<string, long> num = column => StringToLong(Convert.ToString(row[column]));
            ShipBuildInfo info = new ShipBuildInfo();
            info.idx = num("idx");
            info.tapOrder = num("tab_order");
            info.isEvent = num("is_event") == 1;
            info.listType = Convert.ToString(row["list_type"]);
            info.groupNum = (int)num("group_num");
            info.shipIdx = num("ship_idx");
            info.shipClassName = Convert.ToString(row["ship_class"]);
            info.presetImgName = Convert.ToString(row["preset_img"]);
            string[] slots = { "core", "blueprint", "material1", "material2", "material3", "cost" };
            ShipBuildingPopupItem[] items = { info.core, info.blueprint, info.arrayNeedMaterial[0], info.arrayNeedMaterial[1], info.arrayNeedMaterial[2], info.arrayNeedMaterial[3] };
            for (int i = 0; i < slots.Length; i++)
            {
                items[i].type = num(slots[i] + "_type");
                items[i].idx = num(slots[i] + "_idx");
                items[i].needCount = num(slots[i] + "_count");
                items[i].needMax = i < 2 ? num(slots[i] + "_max") : items[i].needCount;
                GetRewardImgNText(items[i].type, items[i].idx, out items[i].itemName, out items[i].imgName, out items[i].imgBGName, out items[i].imgType);
            }
            string[] grades = { "r", "sr", "ssr" };
            for (int i = 0; i < grades.Length; i++)
            {
                info.arrayBuildRate[i].rate01 = num("rate_" + grades[i] + "_01");
                info.arrayBuildRate[i].rate50 = num("rate_" + grades[i] + "_50");
                info.arrayBuildRate[i].rate99 = num("rate_" + grades[i] + "_99");
            }
            manager.listShipBuildInfo.Add(info);
            yield return null;
        }
    }

    /// <summary>
    /// The chapter to open when none is named: the chapter of the account's latest story stage.
    /// onResult gets 0 and the reason when the local DB has no such chapter.
    /// </summary>
    public static void GetNowPlayChapter(Action<long, string> onResult)
    {
        long stageIdx = 0;
        if (scene_mainlobby.Instance != null && scene_mainlobby.Instance.server_account != null && scene_mainlobby.Instance.server_account.last_chapter_play != null)
            stageIdx = scene_mainlobby.Instance.server_account.last_chapter_play.latest_stage_idx;

        long chapterIdx = QueryOneLong("select chapter_idx from stage_info where idx = ?1", stageIdx);
        if (chapterIdx == 0)
            chapterIdx = QueryOneLong("select chapter_idx from hiddenstage_info where idx = ?1", stageIdx);

        if (chapterIdx == 0 || QueryOneLong("select count(*) from chapter_info where idx = ?1", chapterIdx) == 0)
        {
            onResult(0, "no chapter in the local DB for stage " + stageIdx.ToString(CultureInfo.InvariantCulture));
            return;
        }
        onResult(chapterIdx, string.Empty);
    }
}
