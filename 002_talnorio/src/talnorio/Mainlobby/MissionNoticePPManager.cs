/*
 * Tracks which lobby missions should show a "new" notice and stores that state as JSON under the
 * PlayerPrefs key "MissionNoticePP". Missions with an index of 37000 or more are handled as event
 * missions, and lower indices as normal missions; each group has its own new and seen lists. The
 * ReadNMake methods rebuild a group's lists from a server mission list. The Click tab methods move
 * a tab's new entries into the seen list, or stamp the daily or weekly view time. The Is...New
 * methods reload the saved state and also consult scene_mainlobby's server missions and SQL type
 * lookups, while the IsNoticeByTab methods answer from the in-memory working copy.
 */
using Newtonsoft.Json; 
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using arpeggio.net;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// Holds two copies of the notice state: missionNoticePP is the working copy that methods edit
    /// and SaveMissionNotice writes, and oldMissionNoticePP is overwritten from PlayerPrefs by
    /// LoadMissionNotice just before it is read. Each copy carries normal lists (listNewMission,
    /// listSeeMission, daily and weekly view stamps) and event lists (listNewMissionEvent,
    /// listSeeMissionEvent).
    /// </summary>
    public class MissionNoticePPManager
    {
        // 미션 notice 알림 json 형식 클래스
        MissionNoticePP missionNoticePP = new MissionNoticePP();

        // 미션 notice 기존 정보 json 형식 클래스
        MissionNoticePP oldMissionNoticePP = new MissionNoticePP();

        public MissionNoticePPManager()
        {    
        }

        /// <summary>
        /// Writes missionNoticePP after replacing the half the caller did not edit with the stored
        /// values, so a normal-mission update does not erase saved event notices and the reverse.
        /// True means the normal half was edited, so the event lists come from storage; false means
        /// the event half was edited, so the normal lists and both view stamps come from storage.
        /// </summary>
        void SaveMissionNotice( bool _IsNormalMission )
        {
            // 저장되어있던 값들 불러오기
            LoadMissionNotice( ref oldMissionNoticePP );

            // 건드리지 않아서 위에 로드한 클래스 그대로 넣어주기
            if(_IsNormalMission)
            {
                // ToList builds new list objects, so later adds and removes on missionNoticePP
                // leave oldMissionNoticePP's lists unchanged.
                missionNoticePP.listNewMissionEvent = oldMissionNoticePP.listNewMissionEvent.ToList();
                missionNoticePP.listSeeMissionEvent = oldMissionNoticePP.listSeeMissionEvent.ToList();
            }
            else
            {
                missionNoticePP.listNewMission = oldMissionNoticePP.listNewMission.ToList();
                missionNoticePP.listSeeMission = oldMissionNoticePP.listSeeMission.ToList();
                missionNoticePP.pLastSeeDailyMission = oldMissionNoticePP.pLastSeeDailyMission;
                missionNoticePP.pLastSeeWeeklyMission = oldMissionNoticePP.pLastSeeWeeklyMission;
            }            

            string SaveGametPP_json = JsonConvert.SerializeObject( missionNoticePP );
            PlayerPrefs.SetString( "MissionNoticePP" , SaveGametPP_json ); // Json을 관리함
            // PlayerPrefs.Save flushes to disk now rather than at application quit.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Replaces the passed object with the deserialized JSON only when the key exists; with
        /// nothing saved, the object keeps whatever it held, which is the field's initial
        /// MissionNoticePP until a save has happened.
        /// </summary>
        void LoadMissionNotice( ref MissionNoticePP _MissionNoticePP )
        {
            if (PlayerPrefs.HasKey("MissionNoticePP"))
            {
                _MissionNoticePP = JsonConvert.DeserializeObject<MissionNoticePP>( PlayerPrefs.GetString("MissionNoticePP") ); // Json을 해석        
            }            
        }

        // 진행 중이거 혹은 끝났지만 최종보상 안받은 이벤트 존재하는가 검사
        public bool IsEventMissionNew()
        {
            // Reports whether any event mission in the server list is still unseen, checking
            // against the stored seen list rather than the working copy. Indices below 37000 are
            // skipped, as are event missions whose eventmission_info type is "finalreward".
            // Example: server list {36010, 37005} with stored seen list {37001}: 36010 is skipped
            // and 37005 is unseen, so the result is true.
            LoadMissionNotice( ref oldMissionNoticePP );

            //미션리스트 검사
            for( int i = 0; i < scene_mainlobby.Instance.server_missions.list.Count; i++ )
            {
                long mission_idx = scene_mainlobby.Instance.server_missions.list[i].mission_idx;

                if( mission_idx < 37000) //공통 이벤트 없음
                    continue;

                string _type = SQLMainLobbyQuery.GetSQLData_One_ToString("select type from eventmission_info where idx=" + mission_idx);

                    if( _type == "finalreward" ) // 최종 보상 미수령에서 이벤트 미션이 완료가 아니면 끝난 이벤트는 체크 안함
                        continue;                
                    
                //기존에 봤던 미션 idx인가?(미션 idx: 보상 레벨 idx)
                bool isContainSeeList = false;
                // Linear scan of the seen list; the first unseen mission returns at once, so later
                // server missions are not queried.
                for(int j = 0; j < oldMissionNoticePP.listSeeMissionEvent.Count; j++)
                {
                    if( oldMissionNoticePP.listSeeMissionEvent[j].idx == mission_idx )
                    {
                        isContainSeeList = true;
                        break;
                    }
                }

                if( !isContainSeeList )
                    return true;
            }

            return false;
        }

        // 이벤트 보상 표시 파싱
        public void ReadNMakeEventMissionNotice(List<CMissionInfo> _NewListMissionInfo)
        {            
            // Rebuilds the event notice lists from a server list, starting from the stored state,
            // then saves. Order matters: the seen list is pruned first, then earlier new entries
            // still sent are kept, then incoming entries that are neither new nor seen are
            // appended. Example: stored new {37001}, seen {37002, 37003}; incoming {37001, 37002,
            // 37004}, none "finalreward": seen becomes {37002} and new becomes {37001, 37004}.
            LoadMissionNotice( ref oldMissionNoticePP);

            // 패킷으로 받은 new World mission을 읽어서 새로운 목록으로 만든다
            missionNoticePP.listNewMissionEvent.Clear();

            // oldListSeeMission 의 값이 이제 서버로 받은 값에 없으면 삭제   
            for( int i = oldMissionNoticePP.listSeeMissionEvent.Count - 1; i >= 0; i-- )
            {
                // Entries are visited from the end so RemoveAt(i) never shifts an entry not yet
                // checked; a seen index the server no longer sends is dropped, so if it is sent
                // again later it counts as new.
                bool isCompareIdx = false;
                for( int j = 0; j < _NewListMissionInfo.Count; j ++ )
                {
                    if( oldMissionNoticePP.listSeeMissionEvent[i].idx == _NewListMissionInfo[j].mission_idx )
                    {
                        isCompareIdx = true;
                        break;
                    }
                }

                if( !isCompareIdx )
                    oldMissionNoticePP.listSeeMissionEvent.RemoveAt(i); 
            }

            // 최종 데이터는 기존에 보여주고난 리스트에 남아있어야함 이후 패킷 비교에서 알림리스트에 또 추가되면 제외하니까 모두 넣음
            // 기존 리스트에서 유지되는 것
            missionNoticePP.listSeeMissionEvent = oldMissionNoticePP.listSeeMissionEvent.ToList();
            
            // 새로 받아서 유지되는 것
            for( int i = 0; i < oldMissionNoticePP.listNewMissionEvent.Count; i ++ )
            {
                // An entry that was new before stays new only if the server still sends it, with
                // its type refreshed from the incoming data; the "finalreward" filter below
                // applies only to newly added entries, not to these kept ones.
                for( int j = 0; j < _NewListMissionInfo.Count; j ++ )
                {
                    if( _NewListMissionInfo[j].mission_idx == oldMissionNoticePP.listNewMissionEvent[i].idx )
                    {
                        MissionNoticePP.EventMissionNotice _missionInfo = new MissionNoticePP.EventMissionNotice();
                        _missionInfo.idx = _NewListMissionInfo[j].mission_idx;
                        _missionInfo.type = _NewListMissionInfo[j].eventMissionType;
                        missionNoticePP.listNewMissionEvent.Add( _missionInfo );

                        break;
                    }
                }
            }

            // 새로 받은 미션 중 알림처리 하지 않은 것은 알림처리
            for( int i = 0; i < _NewListMissionInfo.Count; i++ )
            {                
                int questId = (int)_NewListMissionInfo[i].mission_idx; // pp에 저장할 미션 idx 값
                
                // eEventMissionType.finalreward는 최종보상 이므로 알림에 넣지 않는다.
                if( _NewListMissionInfo[i].eventMissionType == eEventMissionType.finalreward )
                    continue;

                //기존에 알림에 있는 미션은 넘어간다!
                bool isContainMission = false;
                // An incoming mission is added only when it is absent from both the rebuilt new
                // list and the pruned seen list; the same flag carries over from the first check
                // to the second.
                for( int j = 0; j < missionNoticePP.listNewMissionEvent.Count; j ++ )
                {
                    if( missionNoticePP.listNewMissionEvent[j].idx == questId )
                    {
                        isContainMission = true;
                        break;
                    }
                }
                                
                if( isContainMission )
                    continue;

                for( int j = 0; j < missionNoticePP.listSeeMissionEvent.Count; j++ )
                {
                    if( questId == missionNoticePP.listSeeMissionEvent[j].idx )
                    {
                        isContainMission = true;
                        break;
                    }
                }                

                if( isContainMission )
                    continue;

                MissionNoticePP.EventMissionNotice _missionInfo = new MissionNoticePP.EventMissionNotice();
                _missionInfo.idx = questId; 
                _missionInfo.type = _NewListMissionInfo[i].eventMissionType; 
                missionNoticePP.listNewMissionEvent.Add( _missionInfo );
            }
            
            // False keeps the event lists just built and reloads the normal lists and stamps from
            // storage before writing.
            SaveMissionNotice( false );
        }

        // pp로 불러와서 알림 제거하고 다시 만든다
        public void ClickEventMissionTab( eEventMissionType _Type )
        {
            // Marks every new event notice of the given tab type as seen: each is moved from
            // listNewMissionEvent to listSeeMissionEvent, skipping the add when that idx is
            // already seen, and the result is saved. It edits the working copy as it stands,
            // without reloading storage. When Connector.instance is null it returns before
            // changing or saving anything.
            if( Connector.instance == null)
                return;

            // Runs backwards because matching entries are removed in place.
            for( int i = missionNoticePP.listNewMissionEvent.Count - 1; i >= 0; i-- )
            {
                if(missionNoticePP.listNewMissionEvent[i].type == _Type)
                {                   
                    bool isContainSeeList = false;
                    for(int j = 0; j < missionNoticePP.listSeeMissionEvent.Count; j++)
                    {
                        if( missionNoticePP.listSeeMissionEvent[j].idx == missionNoticePP.listNewMissionEvent[i].idx )
                        {
                            isContainSeeList = true;
                            break;
                        }
                    }

                    if( !isContainSeeList )
                    {
                        MissionNoticePP.EventMissionNotice _NoticedEventMission = new MissionNoticePP.EventMissionNotice();
                        _NoticedEventMission.idx = missionNoticePP.listNewMissionEvent[i].idx;
                        _NoticedEventMission.type = missionNoticePP.listNewMissionEvent[i].type;
                        missionNoticePP.listSeeMissionEvent.Add(_NoticedEventMission);
                    }

                    missionNoticePP.listNewMissionEvent.RemoveAt(i);                                       
                }                
            }
            SaveMissionNotice( false );
        }

        // 이벤트 미션 각탭이 알림 존재하는 지 확인
        public bool IsNoticeByTabEvent( eEventMissionType _TabType )
        {
            // Answers from the in-memory working copy only, so it reflects the last rebuild, click
            // or save rather than the stored JSON; true when any new event notice has this tab
            // type.
            for( int i = 0; i < missionNoticePP.listNewMissionEvent.Count; i++ )
            {
                if( missionNoticePP.listNewMissionEvent[i].type == _TabType )
                    return true;
            }

            return false;
        }

        // 일반 미션의 알림 존재여부 확인
        public bool IsNormalMissionNew()
        {
            // Checks three conditions in order against the stored state and returns true at the
            // first hit: the daily view stamp is missing or stale and a daily mission exists; the
            // weekly stamp is missing or stale and a weekly mission exists; or a normal mission
            // outside the daily, weekly and progress types is not in the seen list.
            LoadMissionNotice( ref oldMissionNoticePP );

            //일일 미션 초기화 체크
            bool isOverOneDay = false;

            // A stamp counts as missing when it is empty, null or the literal text "null", and a
            // missing stamp is handled like an expired one.
            if(oldMissionNoticePP.pLastSeeDailyMission == string.Empty ||
                oldMissionNoticePP.pLastSeeDailyMission == "null" ||
                oldMissionNoticePP.pLastSeeDailyMission == null )
            {
                isOverOneDay = true;
            }
            else
            {   
                // The stamp is written by ClickNormalMissionTab with DateTime.ToString and read
                // back here with DateTime.Parse, both using the current culture's format.
                DateTime lastTime = DateTime.Parse(oldMissionNoticePP.pLastSeeDailyMission);
                DateTime todayTime = Singleton<MainLobbyUtilManager>.Instance.GetDailyRefreshTime(scene_mainlobby.Instance.GServerLocalTime);
                TimeSpan gapDateTime = Singleton<MainLobbyUtilManager>.Instance.GetGapTime( todayTime, lastTime );
                // Days is the whole-day part of the returned span, so only 2 or more full days
                // pass; a gap of 1 day 23 hours gives Days 1 and no daily notice.
                if( gapDateTime.Days > 1 )
                {
                    isOverOneDay = true;
                }
            }

            if( isOverOneDay )
            {
                //미션리스트 검사
                for( int i = 0; i < scene_mainlobby.Instance.server_missions.list.Count; i++ )
                {
                    long mission_idx = scene_mainlobby.Instance.server_missions.list[i].mission_idx;

                    if( mission_idx >= 37000) //공통 이벤트 없음
                        continue;

                    string _type = SQLMainLobbyQuery.GetSQLData_One_ToString("select type from mission_info where idx=" + mission_idx);

                    // Only the mission_info type is checked here; whether that daily mission was
                    // seen is not.
                    if( _type.Equals( "daily" ) )
                    {
                        return true;
                    }
                }
            }

            //주간 미션 초기화 체크
            bool isOverOneWeek = false;
            if(oldMissionNoticePP.pLastSeeWeeklyMission == string.Empty ||
                oldMissionNoticePP.pLastSeeWeeklyMission == "null" ||
                oldMissionNoticePP.pLastSeeWeeklyMission == null )
            {
                isOverOneWeek = true;
            }
            else
            {            
                DateTime lastTime = DateTime.Parse(oldMissionNoticePP.pLastSeeWeeklyMission);
                DateTime todayTime = Singleton<MainLobbyUtilManager>.Instance.GetWeeklyRefreshTime(scene_mainlobby.Instance.GServerLocalTime);
                TimeSpan gapDateTime = Singleton<MainLobbyUtilManager>.Instance.GetGapTime( todayTime, lastTime );
                // Same whole-day rule with a threshold of 7, so 8 or more full days are needed; 7
                // days 20 hours gives Days 7 and no weekly notice.
                if( gapDateTime.Days > 7 )
                {
                    isOverOneWeek = true;
                }
            }

            if( isOverOneWeek )
            {
                //미션리스트 검사
                for( int i = 0; i < scene_mainlobby.Instance.server_missions.list.Count; i++ )
                {
                    long mission_idx = scene_mainlobby.Instance.server_missions.list[i].mission_idx;

                    if( mission_idx >= 37000) //공통 이벤트 없음
                        continue;

                    string _type = SQLMainLobbyQuery.GetSQLData_One_ToString("select type from mission_info where idx=" + mission_idx);

                    if( _type.Equals( "weekly" ) )
                    {
                        return true;
                    }
                }
            }

            //미션리스트 검사
            for( int i = 0; i < scene_mainlobby.Instance.server_missions.list.Count; i++ )
            {
                long mission_idx = scene_mainlobby.Instance.server_missions.list[i].mission_idx;

                if( mission_idx >= 37000) //공통 이벤트 없음
                    continue;

                // Daily, weekly and progress types are left to the stamp checks above, so only the
                // remaining types are compared with the stored seen list.
                string _type = SQLMainLobbyQuery.GetSQLData_One_ToString("select type from mission_info where idx=" + mission_idx);

                // 진행중 미션이면 제외
                if( _type == "daily" || _type == "weekly" || _type == "dailyprogress" || _type == "weeklyprogress" || _type == "eventprogress")
                    continue;
                    
                //기존에 봤던 미션 idx인가?(미션 idx: 보상 레벨 idx)
                bool isContainSeeList = false;
                for(int j = 0; j < oldMissionNoticePP.listSeeMission.Count; j++)
                {
                    if( oldMissionNoticePP.listSeeMission[j].idx == mission_idx )
                    {
                        isContainSeeList = true;
                        break;
                    }
                }

                if( !isContainSeeList )
                    return true;
            }        

            return false;
        }

        // 일반 미션 보상 표시 파싱
        public void ReadNMakeNormalMissionNotice(List<CMissionInfo> _NewListMissionInfo)
        {            
            // Normal-mission counterpart of ReadNMakeEventMissionNotice: it prunes the stored seen
            // list to indices the server still sends, keeps earlier new entries still present,
            // adds incoming ones not already new or seen, and saves with true so the event half is
            // reloaded from storage. The daily and weekly stamps are copied from storage first, so
            // the save keeps them.
            LoadMissionNotice( ref oldMissionNoticePP);

            // 패킷으로 받은 new mission을 읽어서 새로운 목록으로 만든다
            missionNoticePP.listNewMission.Clear();
            missionNoticePP.pLastSeeDailyMission = oldMissionNoticePP.pLastSeeDailyMission;
            missionNoticePP.pLastSeeWeeklyMission = oldMissionNoticePP.pLastSeeWeeklyMission;

            // oldListSeeMission 의 값이 이제 서버로 받은 값에 없으면 삭제   
            for( int i = oldMissionNoticePP.listSeeMission.Count - 1; i >= 0; i-- )
            {
                bool isCompareIdx = false;
                for( int j = 0; j < _NewListMissionInfo.Count; j ++ )
                {
                    if( oldMissionNoticePP.listSeeMission[i].idx == _NewListMissionInfo[j].mission_idx )
                    {
                        isCompareIdx = true;
                        break;
                    }
                }

                if( !isCompareIdx )
                    oldMissionNoticePP.listSeeMission.RemoveAt(i); 
            }

            // 최종 데이터는 기존에 보여주고난 리스트에 남아있어야함 이후 패킷 비교에서 알림리스트에 또 추가되면 제외하니까 모두 넣음
            // 기존 리스트에서 유지되는 것
            missionNoticePP.listSeeMission = oldMissionNoticePP.listSeeMission.ToList();
            
            // 새로 받아서 유지되는 것
            for( int i = 0; i < oldMissionNoticePP.listNewMission.Count; i ++ )
            {
                for( int j = 0; j < _NewListMissionInfo.Count; j ++ )
                {
                    if( _NewListMissionInfo[j].mission_idx == oldMissionNoticePP.listNewMission[i].idx )
                    {
                        MissionNoticePP.MissionNotice _missionInfo = new MissionNoticePP.MissionNotice();
                        _missionInfo.idx = _NewListMissionInfo[j].mission_idx;
                        _missionInfo.type = _NewListMissionInfo[j].type;
                        missionNoticePP.listNewMission.Add( _missionInfo );

                        break;
                    }
                }
            }

            // 새로 받은 미션 중 알림처리 하지 않은 것은 알림처리
            for( int i = 0; i < _NewListMissionInfo.Count; i++ )
            {
                // These five types are never added as list notices; the daily and weekly tabs are
                // signalled through the view stamps and the server mission list instead.
                if(_NewListMissionInfo[i].type == eMissionType.Daily || _NewListMissionInfo[i].type == eMissionType.Dailyprogress ||
                    _NewListMissionInfo[i].type == eMissionType.Weekly ||  _NewListMissionInfo[i].type == eMissionType.Weeklyprogress || 
                    _NewListMissionInfo[i].type == eMissionType.Eventprogress)
                {
                    continue;
                }

                int questId = (int)_NewListMissionInfo[i].mission_idx; // pp에 저장할 미션 idx 값
                
                //기존에 알림에 있는 미션은 넘어간다!
                bool isContainMission = false;
                for( int j = 0; j < missionNoticePP.listNewMission.Count; j ++ )
                {
                    if( missionNoticePP.listNewMission[j].idx == questId )
                    {
                        isContainMission = true;
                        break;
                    }
                }
                    
                if( isContainMission )
                    continue;

                for( int j = 0; j < missionNoticePP.listSeeMission.Count; j++ )
                {
                    if( questId == missionNoticePP.listSeeMission[j].idx )
                    {
                        isContainMission = true;
                        break;
                    }
                }                

                if( isContainMission )
                    continue;

                MissionNoticePP.MissionNotice _missionInfo = new MissionNoticePP.MissionNotice();
                _missionInfo.idx = questId; 
                _missionInfo.type = _NewListMissionInfo[i].type; 
                missionNoticePP.listNewMission.Add( _missionInfo );
            }
            
            // True keeps the normal lists and stamps just built and reloads the event lists from
            // storage before writing.
            SaveMissionNotice( true );
        }

        // pp로 불러와서 알림 제거하고 다시 만든다
        public void ClickNormalMissionTab( eMissionType _Type )
        {
            // Records that a normal-mission tab was opened, then saves. For Main, Sub, Event and
            // Achieve, matching new notices move to the seen list as in ClickEventMissionTab; for
            // Daily and Weekly, the current server local time becomes that tab's view stamp; any
            // other type changes nothing but is still saved. Returns without saving when
            // Connector.instance is null.
            if( Connector.instance == null)
                return;

            switch(_Type)
            {
            //일반, 서브, 이벤트
            case eMissionType.Main :
            case eMissionType.Sub:
            case eMissionType.Event:
            case eMissionType.Achieve:
                for( int i = missionNoticePP.listNewMission.Count - 1; i >= 0; i-- )
                {
                    if(missionNoticePP.listNewMission[i].type == _Type)
                    {                   
                        bool isContainSeeList = false;
                        for(int j = 0; j < missionNoticePP.listSeeMission.Count; j++)
                        {
                            if( missionNoticePP.listSeeMission[j].idx == missionNoticePP.listNewMission[i].idx )
                            {
                                isContainSeeList = true;
                                break;
                            }
                        }

                        if( !isContainSeeList )
                        {
                            MissionNoticePP.MissionNotice _NoticedMission = new MissionNoticePP.MissionNotice();
                            _NoticedMission.idx = missionNoticePP.listNewMission[i].idx;
                            _NoticedMission.type = missionNoticePP.listNewMission[i].type;
                            missionNoticePP.listSeeMission.Add(_NoticedMission);
                        }

                        missionNoticePP.listNewMission.RemoveAt(i);                                       
                    }                
                }
                break;
            //일일
            case eMissionType.Daily:
                // The stamp is stored as a culture-formatted string, which IsNormalMissionNew and
                // IsNoticeByTabNormal parse back with DateTime.Parse.
                missionNoticePP.pLastSeeDailyMission = scene_mainlobby.Instance.GServerLocalTime.ToString();
                break;

            //주간
            case eMissionType.Weekly:
                missionNoticePP.pLastSeeWeeklyMission = scene_mainlobby.Instance.GServerLocalTime.ToString();
                break;
            }
            SaveMissionNotice( true );
        }

        // 일반 미션의 각탭의 알림 유무 확인하는 함수
        public bool IsNoticeByTabNormal( eMissionType _TabType )
        {
            // Per-tab form of the checks in IsNormalMissionNew, reading the view stamps and new
            // list from the in-memory working copy rather than storage. Daily and Weekly return
            // true when their stamp is missing or stale and the server list holds a normal mission
            // of that type; every other tab type returns true when any new notice has that type.
            switch(_TabType)
            {
            case eMissionType.Daily :

                if(missionNoticePP.pLastSeeDailyMission == string.Empty ||
                    missionNoticePP.pLastSeeDailyMission == "null" ||
                    missionNoticePP.pLastSeeDailyMission == null )
                {
                    //미션리스트 검사
                    for( int i = 0; i < scene_mainlobby.Instance.server_missions.list.Count; i++ )
                    {
                        long mission_idx = scene_mainlobby.Instance.server_missions.list[i].mission_idx;

                        if( mission_idx >= 37000) //공통 이벤트 없음
                            continue;

                        string _type = SQLMainLobbyQuery.GetSQLData_One_ToString("select type from mission_info where idx=" + mission_idx);

                        if( _type.Equals( "daily" ) )
                        {
                            return true;
                        }
                    }
                }
                else
                {   
                    // Same rule as IsNormalMissionNew: the whole-day part of the gap must be 2 or
                    // more.
                    DateTime lastTime = DateTime.Parse(missionNoticePP.pLastSeeDailyMission);
                    DateTime todayTime = Singleton<MainLobbyUtilManager>.Instance.GetDailyRefreshTime(scene_mainlobby.Instance.GServerLocalTime);
                    TimeSpan gapDateTime = Singleton<MainLobbyUtilManager>.Instance.GetGapTime( todayTime, lastTime );
                    if( gapDateTime.Days > 1 )
                    {
                        //미션리스트 검사
                        for( int i = 0; i < scene_mainlobby.Instance.server_missions.list.Count; i++ )
                        {
                            long mission_idx = scene_mainlobby.Instance.server_missions.list[i].mission_idx;

                            if( mission_idx >= 37000) //공통 이벤트 없음
                                continue;

                            string _type = SQLMainLobbyQuery.GetSQLData_One_ToString("select type from mission_info where idx=" + mission_idx);

                            if( _type.Equals( "daily" ) )
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;

            case eMissionType.Weekly :

                if(missionNoticePP.pLastSeeWeeklyMission == string.Empty ||
                    missionNoticePP.pLastSeeWeeklyMission == "null" ||
                    missionNoticePP.pLastSeeWeeklyMission == null )
                {
                    //미션리스트 검사
                    for( int i = 0; i < scene_mainlobby.Instance.server_missions.list.Count; i++ )
                    {
                        long mission_idx = scene_mainlobby.Instance.server_missions.list[i].mission_idx;

                        if( mission_idx >= 37000) //공통 이벤트 없음
                            continue;

                        string _type = SQLMainLobbyQuery.GetSQLData_One_ToString("select type from mission_info where idx=" + mission_idx);

                        if( _type.Equals( "weekly" ) )
                        {
                            return true;
                        }
                    }
                }
                else
                {   
                    DateTime lastTime = DateTime.Parse(missionNoticePP.pLastSeeWeeklyMission);
                    // Here the weekly refresh time is computed from
                    // server_missions.current_server_time, whereas IsNormalMissionNew passes
                    // GServerLocalTime.
                    DateTime todayTime = Singleton<MainLobbyUtilManager>.Instance.GetWeeklyRefreshTime(scene_mainlobby.Instance.server_missions.current_server_time);
                    TimeSpan gapDateTime = Singleton<MainLobbyUtilManager>.Instance.GetGapTime( todayTime, lastTime );
                    if( gapDateTime.Days > 7 )
                    {
                        //미션리스트 검사
                        for( int i = 0; i < scene_mainlobby.Instance.server_missions.list.Count; i++ )
                        {
                            long mission_idx = scene_mainlobby.Instance.server_missions.list[i].mission_idx;

                            if( mission_idx >= 37000) //공통 이벤트 없음
                                continue;

                            string _type = SQLMainLobbyQuery.GetSQLData_One_ToString("select type from mission_info where idx=" + mission_idx);

                            if( _type.Equals( "weekly" ) )
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;

            default:    
                // Covers Main, Sub, Event, Achieve and any other type, and only entries in
                // listNewMission count.
                for( int i = 0; i < missionNoticePP.listNewMission.Count; i++ )
                {
                    if( missionNoticePP.listNewMission[i].type == _TabType )
                        return true;
                }

                return false;
            }
        }
    }
}
