/*
 * Helper singleton for the main lobby. It fills numbered placeholders in localized text and
 * formats time spans with localized unit suffixes. It converts millisecond epoch values to local
 * DateTime and derives refresh deadlines from values in the common_info table. It also splits
 * strings and mission "go to" paths. GoToMission ties these together: it classifies a path, checks
 * locks against scene_mainlobby's server_account (showing a PopupOk when locked), sends
 * packetManager requests, and only in their reply callbacks publishes MsgMainLobbyChangePage on
 * MessageBroker. Most time helpers go through GetLongToDateTime, so their results are in local
 * time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using System;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// Has no fields; every method works from its arguments, SQL lookups, and the scene_mainlobby,
    /// PopupOk and Localization singletons.
    /// </summary>
    public class MainLobbyUtilManager : Singleton<MainLobbyUtilManager>
    {
        /// <summary>ReplaceString index of a placeholder: first is %v0%, second %v1%, third %v2%.</summary>
        public enum eReplace
        {
            first,
            second,
            third,
        }


        /// <summary>
        /// Looks up a localized template and fills placeholder i with ReplaceString[i], in argument
        /// order. For example, the template "Get %v0% x%v1%" with ("Gold", "3") becomes "Get Gold
        /// x3". Because replacements run in sequence, a value for %v0% that itself contains "%v1%"
        /// would be replaced again in the next step. Arguments past the sixth are passed on, but
        /// ReplaceString ignores them.
        /// </summary>
        public string GetReplaceString(string _UISQLIndex, string _Table, params string[] ReplaceString)
        {
            string OriginString = SQLMainLobbyQuery.LocalizeGet(_UISQLIndex, _Table);

            for (int i = 0; i < ReplaceString.Length; i++)
            {
                Instance.ReplaceString(i, ref OriginString, ReplaceString[i]);
            }
            return OriginString;
        }

        /// <summary>
        /// Replaces every occurrence of one placeholder form, chosen by index. It tries the
        /// full-width percent form first and falls back to the ASCII form only when no full-width
        /// one is present, so a template that mixes both forms for the same index keeps the ASCII
        /// copies. An index outside 0..5 leaves the string unchanged.
        /// </summary>
        public void ReplaceString(int index, ref string _OriginString, string _ReplaceString)
        {
            switch (index)
            {
                case 0:
                    {
                        if (_OriginString.Contains("％v0％"))
                        {
                            _OriginString = _OriginString.Replace("％v0％", _ReplaceString);
                        }
                        else if (_OriginString.Contains("%v0%"))
                        {
                            _OriginString = _OriginString.Replace("%v0%", _ReplaceString);
                        }
                        break;
                    }
                case 1:
                    {
                        if (_OriginString.Contains("％v1％"))
                        {
                            _OriginString = _OriginString.Replace("％v1％", _ReplaceString);
                        }
                        else if (_OriginString.Contains("%v1%"))
                        {
                            _OriginString = _OriginString.Replace("%v1%", _ReplaceString);
                        }
                        break;
                    }
                case 2:
                    {
                        if (_OriginString.Contains("％v2％"))
                        {
                            _OriginString = _OriginString.Replace("％v2％", _ReplaceString);
                        }
                        else if (_OriginString.Contains("%v2%"))
                        {
                            _OriginString = _OriginString.Replace("%v2%", _ReplaceString);
                        }
                        break;
                    }
                case 3:
                    {
                        if (_OriginString.Contains("％v3％"))
                        {
                            _OriginString = _OriginString.Replace("％v3％", _ReplaceString);
                        }
                        else if (_OriginString.Contains("%v3%"))
                        {
                            _OriginString = _OriginString.Replace("%v3%", _ReplaceString);
                        }
                        break;
                    }
                case 4:
                    {
                        if (_OriginString.Contains("％v4％"))
                        {
                            _OriginString = _OriginString.Replace("％v4％", _ReplaceString);
                        }
                        else if (_OriginString.Contains("%v4%"))
                        {
                            _OriginString = _OriginString.Replace("%v4%", _ReplaceString);
                        }
                        break;
                    }
                case 5:
                    {
                        if (_OriginString.Contains("％v5％"))
                        {
                            _OriginString = _OriginString.Replace("％v5％", _ReplaceString);
                        }
                        else if (_OriginString.Contains("%v5%"))
                        {
                            _OriginString = _OriginString.Replace("%v5%", _ReplaceString);
                        }
                        break;
                    }
            }

        }

        #region Convert Time

        /// <summary>
        /// All GetGapTime variants return end minus start, so the result is negative when the end
        /// is earlier. Long arguments are epoch milliseconds that are converted to local time
        /// first. DateTime subtraction ignores Kind, so DateTime arguments should already be local
        /// to line up with the converted values.
        /// </summary>
        public TimeSpan GetGapTime(long _LongEndTime, long _LongStartTime)
        {
            return GetLongToDateTime(_LongEndTime) - GetLongToDateTime(_LongStartTime);
        }

        /// <summary>
        /// Same gap as GetGapTime, formatted with GetTimeSpanToTimeString, which uses localized
        /// unit suffixes and drops leading zero units.
        /// </summary>
        public string GetGapTimeToTimeString(long _LongEndTime, long _LongStartTime)
        {
            TimeSpan Timespan = GetLongToDateTime(_LongEndTime) - GetLongToDateTime(_LongStartTime);
            return GetTimeSpanToTimeString(Timespan);
        }

        /// <summary>
        /// Same gap formatted as HH:mm:ss by GetTimeSpanToTimeString_D2, which drops whole days.
        /// </summary>
        public string GetGapTimeToTimeString_D2(long _LongEndTime, long _LongStartTime)
        {
            TimeSpan Timespan = GetLongToDateTime(_LongEndTime) - GetLongToDateTime(_LongStartTime);
            return GetTimeSpanToTimeString_D2(Timespan);
        }

        public string GetGapTimeToTimeString(long _LongEndTime, DateTime _DateStartTime)
        {
            TimeSpan Timespan = GetLongToDateTime(_LongEndTime) - _DateStartTime;
            return GetTimeSpanToTimeString(Timespan);
        }
        public string GetGapTimeToTimeString_D2(long _LongEndTime, DateTime _DateStartTime)
        {
            TimeSpan Timespan = GetLongToDateTime(_LongEndTime) - _DateStartTime;
            return GetTimeSpanToTimeString_D2(Timespan);
        }

        public string GetGapTimeToTimeString(DateTime _DateEndTime, long _LongStartTime)
        {
            TimeSpan Timespan = _DateEndTime - GetLongToDateTime(_LongStartTime);
            return GetTimeSpanToTimeString(Timespan);
        }

        public string GetGapTimeToTimeString_D2(DateTime _DateEndTime, long _LongStartTime)
        {
            TimeSpan Timespan = _DateEndTime - GetLongToDateTime(_LongStartTime);
            return GetTimeSpanToTimeString_D2(Timespan);
        }

        public TimeSpan GetGapTime(DateTime _DateEndTime, long _LongStartTime)
        {
            return _DateEndTime - GetLongToDateTime(_LongStartTime);
        }
        public TimeSpan GetGapTime(DateTime _DateEndTime, DateTime _DateStartTime)
        {
            return _DateEndTime - _DateStartTime;
        }
        public TimeSpan GetGapTime(long _LongEndTime, DateTime _DateStartTime)
        {
            return GetLongToDateTime(_LongEndTime) - _DateStartTime;
        }

        /// <summary>
        /// Shows at most three units, starting from the largest non-zero one. With days present,
        /// the seconds are left out: 2 days 3 h 4 min 5 s gives "2&lt;ui_612&gt; 3&lt;ui_613&gt;
        /// 4&lt;ui_614&gt;". The hours unit is read from ui_613 after days but from ui_1222 when
        /// hours lead.
        /// </summary>
        public string GetTimeSpanToTimeString_Limit3(TimeSpan _TimeSpan)
        {
            string AddString = string.Empty;
            // Each test checks the TimeSpan component, not the total. A negative span has all
            // components at zero or below, so it falls to the seconds branch: -90 s prints -30
            // with the seconds suffix.
            if (_TimeSpan.Days > 0)
            {
                AddString += _TimeSpan.Days.ToString() + Localization.Get("ui_612", true) + " ";
                AddString += _TimeSpan.Hours.ToString() + Localization.Get("ui_613", true) + " ";
                AddString += _TimeSpan.Minutes.ToString() + Localization.Get("ui_614", true);
            }
            else if (_TimeSpan.Hours > 0)
            {
                AddString += _TimeSpan.Hours.ToString() + Localization.Get("ui_1222", true) + " ";
                AddString += _TimeSpan.Minutes.ToString() + Localization.Get("ui_614", true) + " ";
                AddString += _TimeSpan.Seconds.ToString() + Localization.Get("ui_615", true);
            }
            else if (_TimeSpan.Minutes > 0)
            {
                AddString += _TimeSpan.Minutes.ToString() + Localization.Get("ui_614", true) + " ";
                AddString += _TimeSpan.Seconds.ToString() + Localization.Get("ui_615", true);
            }
            else
            {
                AddString += _TimeSpan.Seconds.ToString() + Localization.Get("ui_615", true);
            }

            return AddString;
        }

        /// <summary>
        /// Like the Limit3 variant, but the days branch also appends seconds, giving up to four
        /// units. Numbers are not padded.
        /// </summary>
        public string GetTimeSpanToTimeString(TimeSpan _TimeSpan)
        {
            string AddString = string.Empty;
            if (_TimeSpan.Days > 0)
            {
                AddString += _TimeSpan.Days.ToString() + Localization.Get("ui_612", true) + " ";
                AddString += _TimeSpan.Hours.ToString() + Localization.Get("ui_613", true) + " ";
                AddString += _TimeSpan.Minutes.ToString() + Localization.Get("ui_614", true) + " ";
                AddString += _TimeSpan.Seconds.ToString() + Localization.Get("ui_615", true);
            }
            else if (_TimeSpan.Hours > 0)
            {
                AddString += _TimeSpan.Hours.ToString() + Localization.Get("ui_1222", true) + " ";
                AddString += _TimeSpan.Minutes.ToString() + Localization.Get("ui_614", true) + " ";
                AddString += _TimeSpan.Seconds.ToString() + Localization.Get("ui_615", true);
            }
            else if (_TimeSpan.Minutes > 0)
            {
                AddString += _TimeSpan.Minutes.ToString() + Localization.Get("ui_614", true) + " ";
                AddString += _TimeSpan.Seconds.ToString() + Localization.Get("ui_615", true);
            }
            else
            {
                AddString += _TimeSpan.Seconds.ToString() + Localization.Get("ui_615", true);
            }

            return AddString;
        }

        /// <summary>
        /// Returns only the largest non-zero unit, truncated. For example, 1 day 23 h gives "1"
        /// plus the ui_612 suffix. A zero or negative span falls to seconds.
        /// </summary>
        public string GetTimeSpanToTimeStringByUnit(TimeSpan _TimeSpan)
        {
            if (_TimeSpan.Days > 0)
            {
                return _TimeSpan.Days.ToString() + Localization.Get("ui_612", true);
            }
            else if (_TimeSpan.Hours > 0)
            {
                return _TimeSpan.Hours.ToString() + Localization.Get("ui_613", true);
            }
            else if (_TimeSpan.Minutes > 0)
            {
                return _TimeSpan.Minutes.ToString() + Localization.Get("ui_614", true);
            }
            else
            {
                return _TimeSpan.Seconds.ToString() + Localization.Get("ui_615", true);
            }
        }

        /// <summary>
        /// Same branching as GetTimeSpanToTimeString, but hours, minutes and seconds are
        /// zero-padded while days are not. For example, 3,723,000 ms is 1 h 2 min 3 s, giving
        /// "01&lt;ui_613&gt; 02&lt;ui_614&gt; 03&lt;ui_615&gt;". Here the hours suffix always comes
        /// from ui_613, unlike the ui_1222 key used in the other formatter.
        /// </summary>
        public string GetMillisecondToTimeString(long _Millisecond)
        {
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(_Millisecond);

            string AddString = string.Empty;
            // The padded strings are built up front for every branch. A negative component formats
            // as "-05".
            string string_hour = string.Format("{0}", timeSpan.Hours.ToString("D2"));
            string string_minute = string.Format("{0}", timeSpan.Minutes.ToString("D2"));
            string string_second = string.Format("{0}", timeSpan.Seconds.ToString("D2"));

            if (timeSpan.Days > 0)
            {
                AddString += timeSpan.Days.ToString() + Localization.Get("ui_612", true) + " ";
                AddString += string_hour.ToString() + Localization.Get("ui_613", true) + " ";
                AddString += string_minute.ToString() + Localization.Get("ui_614", true) + " ";
                AddString += string_second.ToString() + Localization.Get("ui_615", true);
            }
            else if (timeSpan.Hours > 0)
            {
                AddString += string_hour.ToString() + Localization.Get("ui_613", true) + " ";
                AddString += string_minute.ToString() + Localization.Get("ui_614", true) + " ";
                AddString += string_second.ToString() + Localization.Get("ui_615", true);
            }
            else if (timeSpan.Minutes > 0)
            {
                AddString += string_minute.ToString() + Localization.Get("ui_614", true) + " ";
                AddString += string_second.ToString() + Localization.Get("ui_615", true);
            }
            else
            {
                AddString += string_second.ToString() + Localization.Get("ui_615", true);
            }

            return AddString;
        }

        /// <summary>
        /// Whole days are dropped: 90,000,000 ms (1 day 1 h) gives "01:00:00", so callers must keep
        /// the value under 24 hours or show days separately.
        /// </summary>
        public string GetMillisecondToTimeString_D2(long _Millisecond)
        {
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(_Millisecond);

            string string_hour = string.Format("{0}", timeSpan.Hours.ToString("D2"));
            string string_minute = string.Format("{0}", timeSpan.Minutes.ToString("D2"));
            string string_second = string.Format("{0}", timeSpan.Seconds.ToString("D2"));

            return string_hour + ":" + string_minute + ":" + string_second;
        }

        /// <summary>
        /// Uses only the Hours, Minutes and Seconds components, so days vanish just as in
        /// GetMillisecondToTimeString_D2.
        /// </summary>
        public string GetTimeSpanToTimeString_D2(TimeSpan _TimeSpan)
        {
            string string_hour = string.Format("{0}", _TimeSpan.Hours.ToString("D2"));
            string string_minute = string.Format("{0}", _TimeSpan.Minutes.ToString("D2"));
            string string_second = string.Format("{0}", _TimeSpan.Seconds.ToString("D2"));

            return string_hour + ":" + string_minute + ":" + string_second;
        }

        #endregion

        #region Convert Register Day

        /// <summary>
        /// Returns the gap in 100-ns ticks (1 s = 10,000,000), not milliseconds. Do not mix it with
        /// GetDateTimeToLong values.
        /// </summary>
        public long GetGapTimeToLong(DateTime _EndTime, DateTime _StartTime)
        {
            return (_EndTime - _StartTime).Ticks;
        }

        /// <summary>
        /// Matches exact lowercase full or three-letter English day names and numbers them like
        /// System.DayOfWeek (Sunday = 0). Any other input, including capitalized names, returns -1.
        /// </summary>
        public int GetDaystringToDayint(string _DayString)
        {
            switch (_DayString)
            {
                case "sunday":
                case "sun":
                    return 0;
                case "monday":
                case "mon":
                    return 1;
                case "tuesday":
                case "tue":
                    return 2;
                case "wednesday":
                case "wed":
                    return 3;
                case "thursday":
                case "thu":
                    return 4;
                case "friday":
                case "fri":
                    return 5;
                case "saturday":
                case "sat":
                    return 6;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Shifts a 0..6 day index and wraps it only once. For example, 5 + 3 = 8 becomes 1, and 1
        /// - 3 = -2 becomes 5. The result stays in 0..6 only while the shift lies within -7..7.
        /// </summary>
        public int CalculateDayInt(int _DayInt, int _Add)
        {
            int calculateday = _DayInt + _Add;
            if (calculateday < 0)
            {
                calculateday = calculateday + 7;
            }
            else if (calculateday > 6)
            {
                calculateday = calculateday - 7;
            }
            return calculateday;
        }

        /// <summary>
        /// Counts days forward from start to end within one week. Start 5 (Friday) and end 1
        /// (Monday) give 1 + 7 - 5 = 3, and equal days give 0.
        /// </summary>
        public int CalculateBetweenDayInt(int _DayStart, int _DayEnd)
        {
            if (_DayEnd < _DayStart)
            {
                _DayEnd += 7;
            }
            return _DayEnd - _DayStart;
        }

        #endregion

        #region  Convert Register Time

        /// <summary>
        /// Reads the value as milliseconds since the Unix epoch in UTC. One millisecond equals
        /// 10,000 ticks, so 1,000 becomes one second past the epoch. The result is then converted
        /// to the device's local time.
        /// </summary>
        public DateTime GetLongToDateTime(long _LongTime)
        {
            DateTime utcTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks(Convert.ToInt64(_LongTime) * 10000);
            return utcTime.ToLocalTime();
        }

        /// <summary>
        /// Subtracts the epoch, expressed in local time, from the raw ticks of the argument and
        /// divides by 10,000 to get milliseconds. The argument's Kind is not consulted, so it is
        /// read as local wall-clock time.
        /// </summary>
        public long GetDateTimeToLong(DateTime _DateTime)
        {
            DateTime TimeStamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();
            return (_DateTime.Ticks - TimeStamp.Ticks) / 10000;
        }

        /// <summary>
        /// Always returns tomorrow's date at the day_reset_time hour, even when the reset hour has
        /// not yet passed today. For example, 10:00 on the 5th with an hour of 4 gives 04:00 on the
        /// 6th. An hour outside 0..23 makes the DateTime constructor throw. The result has Kind
        /// Unspecified.
        /// </summary>
        public DateTime GetDailyRefreshTime(DateTime _NowTime)
        {
            int hour = SQLMainLobbyQuery.GetSQLData_One_ToInt("select value from common_info where title = 'day_reset_time'");

            DateTime Temp = _NowTime.AddDays(1.0);
            DateTime DailyRefreshTime = new DateTime(Temp.Year, Temp.Month, Temp.Day, hour, 0, 0);
            return DailyRefreshTime;
        }

        public DateTime GetWeeklyRefreshTime(long _CurrentServerTime)
        {
            DateTime datetime = GetLongToDateTime(_CurrentServerTime);
            int hour = 0;
            int RefreshDayOfWeek = 1;
            // DayOfWeek 1 is Monday. If the converted time is already Monday, the loop does not
            // run and the result is that same day's midnight, which can be earlier than the input.
            while (((int)datetime.DayOfWeek) != RefreshDayOfWeek)
            {
                datetime = datetime.AddDays(1.0);
            }
            return new DateTime(datetime.Year, datetime.Month, datetime.Day, hour, 0, 0);
        }

        public DateTime GetWeeklyRefreshTime(DateTime _NowTime)
        {
            int hour = 0;
            int RefreshDayOfWeek = 1;
            // Unlike the long overload, a Monday input is pushed a full week ahead, so the result
            // is always a later Monday at midnight.
            if (((int)_NowTime.DayOfWeek) == RefreshDayOfWeek)
            {
                _NowTime = _NowTime.AddDays(7.0);
            }
            while (((int)_NowTime.DayOfWeek) != RefreshDayOfWeek)
            {
                _NowTime = _NowTime.AddDays(1.0);
            }
            return new DateTime(_NowTime.Year, _NowTime.Month, _NowTime.Day, hour, 0, 0);
        }

        /// <summary>
        /// Walks forward day by day to the requested weekday and returns midnight local time; the
        /// current day counts if it already matches. _RefreshDayOfWeek must use DayOfWeek numbering
        /// (0..6, as returned by GetDaystringToDayint) for the loop to reach it.
        /// </summary>
        public DateTime GetRefreshTimeByDay(long _CurrentServerTime, int _RefreshDayOfWeek)
        {
            DateTime datetime = GetLongToDateTime(_CurrentServerTime);
            while (((int)datetime.DayOfWeek) != _RefreshDayOfWeek)
            {
                datetime = datetime.AddDays(1.0);
            }
            return new DateTime(datetime.Year, datetime.Month, datetime.Day, 0, 0, 0);
        }

        /// <summary>
        /// Same walk as the long overload, with a selectable hour that must be 0..23 for the
        /// DateTime constructor.
        /// </summary>
        public DateTime GetRefreshTimeByDay(DateTime _CurrentServerDateTime, int _RefreshDayOfWeek, int _Hour = 0)
        {
            while (((int)_CurrentServerDateTime.DayOfWeek) != _RefreshDayOfWeek)
            {
                _CurrentServerDateTime = _CurrentServerDateTime.AddDays(1.0);
            }
            return new DateTime(_CurrentServerDateTime.Year, _CurrentServerDateTime.Month, _CurrentServerDateTime.Day, _Hour, 0, 0);
        }


        /// <summary>
        /// The deadline is the start time plus pvp_reset_time, counted in days. The opponent list
        /// adds minutes and both shops add hours, each taken from its own common_info row.
        /// </summary>
        public DateTime GetBattlePvpRefreshTime(long _StartServerTime)
        {
            DateTime StartDateTime = GetLongToDateTime(_StartServerTime);
            long RefreshValue = SQLMainLobbyQuery.GetSQLData_One_ToLong("select value from common_info where title = 'pvp_reset_time'");
            DateTime EndDateTime = StartDateTime.AddDays((double)RefreshValue);

            return EndDateTime;
        }

        public DateTime Get_OpponentList_RefreshTime(long _StartServerTime)
        {
            DateTime StartDateTime = GetLongToDateTime(_StartServerTime);
            long RefreshMinValue = SQLMainLobbyQuery.GetSQLData_One_ToLong("select value from common_info where title = 'pvp_opponent_cooltime'");
            DateTime EndDateTime = StartDateTime.AddMinutes((double)RefreshMinValue);

            return EndDateTime;
        }

        public DateTime Get_PvpStore_RefreshTime(long _StartServerTime)
        {
            DateTime StartDateTime = GetLongToDateTime(_StartServerTime);
            long RefreshTimeValue = SQLMainLobbyQuery.GetSQLData_One_ToLong("select value from common_info where title = 'pvpshop_reset_time'");
            DateTime EndDateTime = StartDateTime.AddHours((double)RefreshTimeValue);

            return EndDateTime;
        }

        public DateTime Get_RaidStore_RefreshTime(long _StartServerTime)
        {
            DateTime StartDateTime = GetLongToDateTime(_StartServerTime);
            long RefreshTimeValue = SQLMainLobbyQuery.GetSQLData_One_ToLong("select value from common_info where title = 'raidshop_reset_time'");
            DateTime EndDateTime = StartDateTime.AddHours((double)RefreshTimeValue);

            return EndDateTime;
        }

        #endregion

        #region String convert List

        /// <summary>
        /// Splits on the whole separator string and keeps empty entries, so "a,,b" split on ","
        /// yields "a", "", "b". The caller's list is cleared and refilled rather than replaced.
        /// </summary>
        public void GetStringListBySplit(string _Origin, string _Split, ref List<string> _ListReturn)
        {
            string[] SplitArray = _Origin.Split(new string[] { _Split }, System.StringSplitOptions.None);
            _ListReturn.Clear();
            foreach (string split in SplitArray)
            {
                _ListReturn.Add(split);
            }
        }

        /// <summary>
        /// Splits on any of the listed separators, with the same rules for empty entries and list
        /// reuse as GetStringListBySplit.
        /// </summary>
        public void GetStringListBySplitList(string _Origin, List<string> _ListSplit, ref List<string> _ListReturn)
        {
            string[] SplitArray = _ListSplit.ToArray();
            string[] OriginArray = _Origin.Split(SplitArray, System.StringSplitOptions.None);
            _ListReturn.Clear();
            foreach (string split in OriginArray)
            {
                _ListReturn.Add(split);
            }

        }

        public void GetStringListBySplitArray(string _Origin, string[] _ArraySplit, ref List<string> _ListReturn)
        {
            string[] OriginArray = _Origin.Split(_ArraySplit, System.StringSplitOptions.None);
            _ListReturn.Clear();
            foreach (string split in OriginArray)
            {
                _ListReturn.Add(split);
            }
        }

        /// <summary>
        /// Returns the text after the last "/". Input with no slash comes back whole, and a
        /// trailing slash gives an empty string.
        /// </summary>
        public string GetFileNameFromPath(string _Path)
        {
            string[] returnSplit = _Path.Split(new string[] { "/" }, System.StringSplitOptions.None);

            return returnSplit[returnSplit.Length - 1];
        }

        /// <summary>
        /// A path counts as a lobby page when its next-to-last segment is exactly "mainlobby". For
        /// example, "x/mainlobby/Warehouse" is true, while a path with no "/" is false.
        /// </summary>
        public bool IsGoToUI_ToMainLobby(string _URL)
        {
            string[] URLSplit = _URL.Split('/');
            string ScopeString = string.Empty;
            if (URLSplit.Length > 1)
            {
                ScopeString = URLSplit[URLSplit.Length - 2];
            }

            return ScopeString == "mainlobby";
        }

        /// <summary>
        /// Parses the last path segment case-sensitively as a PageName. Enum.Parse also accepts
        /// numeric text, so "3" yields value 3 even if it is not defined. Any parse failure, or an
        /// empty segment, yields PageName.None.
        /// </summary>
        public PageName GetPageNameEnum(string _URL)
        {
            string[] URLSplit = _URL.Split('/');
            string lName = URLSplit.LastOrDefault();
            if (string.IsNullOrEmpty(lName))
                return PageName.None;

            PageName eRetValue = PageName.None;
            try
            {
                eRetValue = (PageName)System.Enum.Parse(typeof(PageName), lName);
            }
            catch (Exception)
            {

            }

            return eRetValue;
        }

        /// <summary>
        /// Same parsing as GetPageNameEnum, except the fallback value is OpenPopupCheckOpenView.
        /// </summary>
        public Main_View_Species GetMainEventNameEnum(string _URL)
        {
            string[] URLSplit = _URL.Split('/');
            string lName = URLSplit.LastOrDefault();
            if (string.IsNullOrEmpty(lName))
                return Main_View_Species.OpenPopupCheckOpenView;

            Main_View_Species eRetValue = Main_View_Species.OpenPopupCheckOpenView;
            try
            {
                eRetValue = (Main_View_Species)System.Enum.Parse(typeof(Main_View_Species), lName);
            }
            catch (Exception)
            {

            }

            return eRetValue;
        }

        /// <summary>
        /// Returns the last segment as a long chapter index, or 0 when it is empty or not numeric.
        /// GoToMission's range checks then reject 0.
        /// </summary>
        public long GetMissionGoTo_ChapterIdx(string _URL)
        {
            string[] URLSplit = _URL.Split('/');
            string strLastIndex = URLSplit.LastOrDefault();
            if (string.IsNullOrEmpty(strLastIndex))
                return 0;

            long lChapterIdx = 0;
            if (long.TryParse(strLastIndex, out lChapterIdx))
                return lChapterIdx;

            return 0;
        }

        /// <summary>
        /// A challenge mode is open only once newly_opened_stage_idx is beyond the mode's
        /// open_value stage. While it is locked, this method itself shows a PopupOk, so callers
        /// must not show their own message.
        /// </summary>
        private bool CanGoChallengeMission(eChallengeMode _ChallengeMode)
        {
            string Query = "select open_value from challenge_info where name ='" + _ChallengeMode.ToString() + "'";

            List<string> DialogueList = new List<string>();

            SQLMainLobbyQuery.GetSQLData(Query, ref DialogueList);

            long OpenStageIdx = SQLMainLobbyQuery.GetSQLData_One_ToLong("select open_value from challenge_info where name ='" + _ChallengeMode.ToString() + "'");

            bool ReturnValue = true;
            if (scene_mainlobby.Instance.server_account.newly_opened_stage_idx <= OpenStageIdx)
            {
                ReturnValue = false;

                // Builds a "chapter-stage" label: stage_info gives two text codes, each is
                // resolved in the current language column of stage_text, and the label fills %v0%
                // of ui_1246.
                string stageQuery = "select chapter_text, stage_text from stage_info where idx = " + OpenStageIdx;

                List<string> stageDialogueList = new List<string>();

                SQLMainLobbyQuery.GetSQLData(stageQuery, ref stageDialogueList);

                stageQuery = "select " + Localization.language + " from stage_text where code ='" + stageDialogueList[0] + "'";

                string firstStage = SQLMainLobbyQuery.GetSQLData_One_ToString(stageQuery);

                stageQuery = "select " + Localization.language + " from stage_text where code ='" + stageDialogueList[1] + "'";

                string secondStage = SQLMainLobbyQuery.GetSQLData_One_ToString(stageQuery);

                string chapterString = firstStage + "-" + secondStage;

                string str_LockStage = Localization.Get("ui_1246", true);

                Instance.ReplaceString(0, ref str_LockStage, chapterString);

                talnorio.Global.UI.PopupOk.Instance.TITLE = Localization.Get("ui_1012", true);
                talnorio.Global.UI.PopupOk.Instance.TEXT = str_LockStage;
                talnorio.Global.UI.PopupOk.Instance.OnOk = () => { };
                talnorio.Global.UI.PopupOk.Instance.Open();
            }

            return ReturnValue;
        }

        /// <summary>
        /// Ship building unlocks once the account's tutorial_step reaches the idx of the
        /// tutorial_info row whose func is unlock_shipbuilding. Below that, a popup is shown and
        /// false is returned.
        /// </summary>
        private bool CanGoShipBuilding()
        {
            bool ReturnValue = true;

            long listlocktutorialstep = SQLMainLobbyQuery.GetSQLData_One_ToLong("select idx from tutorial_info where func = 'unlock_shipbuilding'");

            if (scene_mainlobby.Instance.server_account.tutorial_step < listlocktutorialstep)
            {
                ReturnValue = false;

                talnorio.Global.UI.PopupOk.Instance.TITLE = Localization.Get("ui_1012", true);
                talnorio.Global.UI.PopupOk.Instance.TEXT = Localization.Get("ui_1266", true);
                talnorio.Global.UI.PopupOk.Instance.OnOk = () => { };
                talnorio.Global.UI.PopupOk.Instance.Open();
            }

            return ReturnValue;
        }


        public void GoToWareHouse(System.Action _OnReply = null)
        {
            // The block key must match the UnBlock call inside the reply callback, which lifts the
            // block once ship data has arrived.
            BlockScreen.Block("Page_Main_Manager.btn_p_warehouse", 30f);
            // The page change is published only after the server reply, so the warehouse page
            // opens with fresh data. _OnReply runs after the change message.
            scene_mainlobby.Instance.packetManager.Ship_Request_Serverdata(true, () =>
            {
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.Warehouse });
                BlockScreen.UnBlock("Page_Main_Manager.btn_p_warehouse");
                if (_OnReply != null)
                    _OnReply.Invoke();
            });
        }

        /// <summary>
        /// Same pattern as GoToWareHouse, but fetches base data and does not block the screen while
        /// waiting.
        /// </summary>
        public void GoToBase(System.Action _OnReply = null)
        {
            scene_mainlobby.Instance.packetManager.Base_Request_ServerData(() =>
            {
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.Base });
                if (_OnReply != null)
                    _OnReply.Invoke();
            });
        }

        /// <summary>
        /// Fetches ship data with the flag set to false before switching to the given page. This is
        /// the common exit for every challenge-mode branch in GoToMission.
        /// </summary>
        public void GoToChallenge(PageName _PageName, System.Action _OnReply = null)
        {
            scene_mainlobby.Instance.packetManager.Ship_Request_Serverdata(false, () =>
            {
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = _PageName });
                if (_OnReply != null)
                    _OnReply.Invoke();
            });

        }

        /// <summary>
        /// Routes a mission link. Lobby paths go to a page, subject to gates per page. Any other
        /// path is read as a chapter index: 130100..130109 are normal chapters and 130200..130209
        /// are hard ones. An index outside both ranges does nothing.
        /// </summary>
        public void GoToMission(string MissionGoto)
        {
            bool ISGoTo = IsGoToUI_ToMainLobby(MissionGoto);

            if (ISGoTo)
            {
                PageName _PageName = Instance.GetPageNameEnum(MissionGoto);
                switch (_PageName)
                {
                    // Each challenge page uses its own eChallengeMode gate. When the gate fails,
                    // its popup has already been shown.
                    case PageName.BattleDaily:
                        {
                            if (CanGoChallengeMission(eChallengeMode.challenge_daily))
                            {
                                GoToChallenge(PageName.BattleDaily);
                            }
                        }
                        break;
                    case PageName.BattleInfinite:
                        {
                            if (CanGoChallengeMission(eChallengeMode.challenge_infinite))
                            {
                                GoToChallenge(PageName.BattleInfinite);
                            }
                        }
                        break;
                    case PageName.BattlePlunder:
                        {
                            if (CanGoChallengeMission(eChallengeMode.challenge_plunder))
                            {
                                GoToChallenge(PageName.BattlePlunder);
                            }
                        }
                        break;
                    case PageName.BattlePVP:
                        {
                            if (CanGoChallengeMission(eChallengeMode.challenge_pvp))
                            {
                                GoToChallenge(PageName.BattlePVP);
                            }
                        }
                        break;
                    case PageName.BattleRaid:
                        {
                            if (CanGoChallengeMission(eChallengeMode.challenge_raid))
                            {
                                GoToChallenge(PageName.BattleRaid);
                            }
                        }
                        break;
                    case PageName.BattleSimulation:
                        {
                            if (CanGoChallengeMission(eChallengeMode.challenge_simulation))
                            {
                                GoToChallenge(PageName.BattleSimulation);
                            }
                        }
                        break;

                    // Ship building needs no server refresh, so the page change is published
                    // directly once the tutorial gate passes.
                    case PageName.ShipBuilding:
                        {
                            if (CanGoShipBuilding())
                            {
                                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = _PageName });
                            }
                        }
                        break;
                    case PageName.Base:
                        {
                            GoToBase();
                        }
                        break;
                    case PageName.Warehouse:
                        {
                            GoToWareHouse();
                        }
                        break;
                    // Other pages, including None when the segment fails to parse, are published
                    // without any gate or data request.
                    default:
                        {
                            MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = _PageName });
                        }
                        break;
                }
            }
            else
            {
                long ChapterIdx = Instance.GetMissionGoTo_ChapterIdx(MissionGoto);

                //노말
                if (ChapterIdx >= 130100L && ChapterIdx <= 130109L)
                {
                    switch (ChapterIdx - 130100L)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                            {
                                // A GetPrevChapter result of 0 is treated as having no
                                // prerequisite. Otherwise that chapter must be in
                                // cleared_chapters.
                                long needClearIndex = SQLMainLobbyQuery.GetPrevChapter(ChapterIdx);
                                if (needClearIndex != 0 && !scene_mainlobby.Instance.server_account.cleared_chapters.Contains(needClearIndex))
                                {
                                    talnorio.Global.UI.PopupOk.Instance.TITLE = Localization.Get("ui_101", true);

                                    // Resolves the blocking chapter's text code to its name in the
                                    // current language and puts it into %v0% of ui_133.
                                    string Stage = SQLMainLobbyQuery.GetSQLData_One_ToString("select chapter_text from chapter_info where idx = '" + needClearIndex + "' ");
                                    string StageString = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from stage_text where code = '" + Stage + "' ");

                                    string str_LockStage = Localization.Get("ui_133", true);
                                    Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref str_LockStage, StageString);

                                    talnorio.Global.UI.PopupOk.Instance.TEXT = str_LockStage;
                                    talnorio.Global.UI.PopupOk.Instance.OnOk = () => { };
                                    talnorio.Global.UI.PopupOk.Instance.Open();
                                }
                                else
                                {


                                    // Ship data is requested first, and the chapter request runs
                                    // only in its reply. The stage select page opens after both
                                    // replies.
                                    scene_mainlobby.Instance.packetManager.Ship_Request_Serverdata(false, () =>
                                    {
                                        scene_mainlobby.Instance.packetManager.Scenario_Request_ChapterServerData(ChapterIdx, () =>
                                        {
                                            MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.StageSelect });
                                        });
                                    });
                                }
                            }
                            break;
                        default:

                            break;
                    }
                }

                //하드
                if (ChapterIdx >= 130200L && ChapterIdx <= 130209L)
                {
                    switch (ChapterIdx - 130200L)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                            {
                                long needClearIndex = SQLMainLobbyQuery.GetPrevChapter(ChapterIdx);
                                long needNormalClearIndex = SQLMainLobbyQuery.GetNormalChapter(ChapterIdx);
                                // && binds before ||, so this reads as (a previous hard chapter
                                // exists and is not cleared) or (the matching normal chapter is
                                // not cleared). A missing normal clear locks the chapter whatever
                                // the previous hard chapter is.
                                if (needClearIndex != 0 && !scene_mainlobby.Instance.server_account.cleared_chapters.Contains(needClearIndex) || !scene_mainlobby.Instance.server_account.cleared_chapters.Contains(needNormalClearIndex))
                                {
                                    talnorio.Global.UI.PopupOk.Instance.TITLE = Localization.Get("ui_101", true);

                                    string Stage = SQLMainLobbyQuery.GetSQLData_One_ToString("select chapter_text from chapter_info where idx = '" + needNormalClearIndex + "' ");
                                    string StageString = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from stage_text where code = '" + Stage + "' ");

                                    string Stage2 = SQLMainLobbyQuery.GetSQLData_One_ToString("select chapter_text from chapter_info where idx = '" + needClearIndex + "' ");
                                    string StageString2 = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from stage_text where code = '" + Stage2 + "' ");



                                    // ui_134 takes the normal chapter name in %v0% and the
                                    // previous hard chapter name in %v1%.
                                    string str_LockStage = Localization.Get("ui_134", true);
                                    Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref str_LockStage, StageString);
                                    Singleton<MainLobbyUtilManager>.Instance.ReplaceString(1, ref str_LockStage, StageString2);

                                    talnorio.Global.UI.PopupOk.Instance.TEXT = str_LockStage;
                                    talnorio.Global.UI.PopupOk.Instance.OnOk = () => { };
                                    talnorio.Global.UI.PopupOk.Instance.Open();
                                }
                                else
                                {


                                    // Same two-step request chain as normal chapters, ending on
                                    // the hard stage select page.
                                    scene_mainlobby.Instance.packetManager.Ship_Request_Serverdata(false, () =>
                                    {
                                        scene_mainlobby.Instance.packetManager.Scenario_Request_ChapterServerData(ChapterIdx, () =>
                                        {
                                            MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.StageSelectHard });
                                        });
                                    });
                                }
                            }
                            break;
                        default:

                            break;
                    }
                }
            }

        }
        #endregion

    }
}
