/*
 * Builds the main lobby's challenge page. It collects the buttons, overlay objects and labels
 * under the page's Middle node. Start buttons open each challenge page, and "closed" buttons
 * explain in a popup how a mode unlocks. Texts and unlock rules come from the challenge_info,
 * stage_info, stage_text and tutorial_info tables through SQLMainLobbyQuery. Awake wires the UI
 * once; after that, each account change message recomputes which closed overlays are shown, and
 * each page open replays the Middle scale tween and notifies the tutorial.
 */
namespace talnorio.Mainlobby {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Unity.Linq;
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;
    using talnorio.Global.Tutorial;
    using talnorio.Global.UI;
    using static talnorio.Global.ControllerDialog;

    public class Page_MainChallenge_Manager : Page_Manager
    {
        /// <summary>
        /// Cached value behind TutorialStartIndex; 0 means it has not been loaded yet.
        /// </summary>
        private long tutorialStartIndex;
        /// <summary>
        /// Members are indices into listBtn_Middle, so they must follow the order in which
        /// Descendants() yields the btn_p objects under Middle; if the scene is reordered, clicks
        /// reach the wrong handlers.
        /// </summary>
        public enum eUIBtn_Middle
        {
            btn_p_daily,
            btn_p_closedaily,

            btn_p_infinite,
            btn_p_closeinfinite,

            btn_p_simulation,
            btn_p_closesimulation,

            btn_p_pvp,
            btn_p_closepvp,

            btn_p_raid,
            btn_p_closeraid,

            btn_p_plunder,
            btn_p_closeplunder,
        }
        /// <summary>
        /// Indices into listObj_Middle under the same ordering rule; obj_p_notice_pvp still takes
        /// slot 3, so obj_p_closepvp is slot 4 and the scene must keep that object for the later
        /// slots to line up.
        /// </summary>
        public enum eUIObj_Middle
        {
            obj_p_closedaily,
            obj_p_closeinfinite,
            obj_p_closesimulation,
            obj_p_notice_pvp,//사용하지 않는 오브젝트
            obj_p_closepvp,
            obj_p_closeraid,
            obj_p_closeplunder,
        }
        /// <summary>
        /// Indices into listLabel_Middle; raid is slot 4 and plunder slot 5 here, unlike the button
        /// enum where plunder comes last.
        /// </summary>
        public enum eUILabel_Middle {
            label_p_closedaily,
            label_p_closeinfinite,
            label_p_closesimulation,
            label_p_closepvp,
            label_p_closeraid,
            label_p_closeplunder
        }

        private List<UIButton> listBtn_Top = new List<UIButton>();
        /// <summary>
        /// Filled by InitMiddleUIObj and afterwards read only by enum index.
        /// </summary>
        private List<UIButton> listBtn_Middle = new List<UIButton>();
        private List<GameObject> listObj_Middle = new List<GameObject>();
        private List<UILabel> listLabel_Middle = new List<UILabel>();

        /// <summary>
        /// Lazily loads the smallest tutorial_info idx whose arg0 is 'pvp_start'; the plunder and
        /// raid closed buttons use it as a tutorial step threshold.
        /// </summary>
        private long TutorialStartIndex {
            get {
                // Because 0 doubles as "not loaded", a table with no matching row (or a smallest
                // idx of 0) leaves the field at 0, so the query runs again on every read.
                if (tutorialStartIndex == 0) {
                    var list = new List<SQLMultiLong>();
                    SQLMainLobbyQuery.GetSQLDataMulti(
                        $"select idx from tutorial_info where arg0 = 'pvp_start'", ref list);

                    // Sorting ascending and breaking after the first item keeps the minimum; e.g.
                    // rows 40 and 12 give 12.
                    var idxList = from val in list orderby val.listReturn[0] select val.listReturn[0];
                    foreach (var idx in idxList) {
                        tutorialStartIndex = idx;
                        break;
                    }
                }
                return tutorialStartIndex;
            }
        }

        /// <summary>
        /// Builds the popup text that explains how a mode unlocks, from the challenge_info row
        /// named after the mode: openList holds open_type, open_value and open_text in that order.
        /// </summary>
        private string GetPopupText(eChallengeMode _ChallengeMode) {
            string query = $"select open_type, open_value, open_text from challenge_info where name ='" + _ChallengeMode.ToString() + "'";
            var openList = new List<string>();
            SQLMainLobbyQuery.GetSQLData(query, ref openList);
            string returnStr = string.Empty;
            // Expects the row to exist, since openList[0] is read without a count check; an
            // open_type other than the three cases yields an empty string.
            switch ( openList[ 0 ] ) {
                case "level":
                    // open_text is a localization key whose placeholder 0 receives open_value,
                    // e.g. the required level.
                    returnStr = Localization.Get(openList[2], true);
                    Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref returnStr, openList[1]);
                    break;
                case "clear":
                    //텍스트 교체
                    returnStr = Localization.Get(openList[2], true);
                    //스테이지 명
                    query = $"select chapter_text, stage_text from stage_info where idx = '" + openList[1] + "'";
                    // For "clear", open_value is a stage_info idx. Its chapter_text and stage_text
                    // codes are turned into text in the current language, using
                    // Localization.language as the stage_text column name.
                    var codeList = new List<string>();
                    SQLMainLobbyQuery.GetSQLData(query, ref codeList);
                    query = $"select " + Localization.language + $" from stage_text where code ='" + codeList[0] + "'";
                    string chapterStr = SQLMainLobbyQuery.GetSQLData_One_ToString(query);
                    query = $"select " + Localization.language + $" from stage_text where code ='" + codeList[1] + "'";
                    string stageStr = SQLMainLobbyQuery.GetSQLData_One_ToString(query);

                    // Chapter text "2" and stage text "7" give "2-7", which fills placeholder 0 of
                    // the localized open_text.
                    string stageName = chapterStr + "-" + stageStr;
                    Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref returnStr, stageName);

                    break;
                case "lock":
                    // Locked modes ignore open_text and show the fixed key ui_106.
                    returnStr = Localization.Get("ui_106", true);
                    break;
            }

            return returnStr;
        }
        /// <summary>
        /// Collects the Middle UI elements and subscribes their click handlers; it must run before
        /// SetCloseText and UpdateButtonOnOff, which index the lists it fills.
        /// </summary>
        private void InitMiddleUIObj() {
            GameObject bg = GameObject.Find("3DUIPage_MainChallenge");
            GameObject middle = bg.Child("view/Layer_Depth_1/Middle");

            // 1. find all ui object
            var uicomponentList =
                from x in middle.Descendants()
                where (x.name.StartsWith("btn_p") || x.name.StartsWith("obj_p") || x.name.StartsWith("label_p"))
                select x;

            // 2. filtering
            listBtn_Middle.Clear();
            listObj_Middle.Clear();
            listLabel_Middle.Clear();

            // Elements are sorted by name prefix only; a btn_p or label_p object without a
            // UIButton or UILabel still adds an entry and takes up an index.
            foreach ( var uiObj in uicomponentList ) {
                // button
                if ( uiObj.name.StartsWith("btn_p") ) {
                    UIButton uiBtn = uiObj.GetComponent<UIButton>();
                    listBtn_Middle.Add(uiBtn);
                }
                // object
                else if ( uiObj.name.StartsWith("obj_p") ) {
                    listObj_Middle.Add(uiObj);
                }
                // label
                else if ( uiObj.name.StartsWith("label_p") ) {
                    UILabel uiLabel = uiObj.GetComponent<UILabel>();
                    listLabel_Middle.Add(uiLabel);
                }
            }

            // 3. add event
            // Challenge Daily _ start
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_daily ]
                    .OnClickAsObservable()
                    .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                    .Subscribe(_x => {
                        // Clicks within 0.5 s after an accepted one are dropped. GoToChallenge
                        // then receives the target page and a callback that publishes the clicked
                        // button's full hierarchy path as a MsgResume.
                        Singleton<MainLobbyUtilManager>.Instance.GoToChallenge(
                            PageName.BattleDaily,
						    () => MessageBroker.Default.Publish(new MsgResume { btnFullPath = listBtn_Middle[ (int)eUIBtn_Middle.btn_p_daily ].gameObject.GetHierarchy("/") }));
                    });
            // Challenge Infinite _ start
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_infinite ]
                    .OnClickAsObservable()
                    .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                    .Subscribe(_x => {
                        Singleton<MainLobbyUtilManager>.Instance.GoToChallenge(
                            PageName.BattleInfinite,
                            () => MessageBroker.Default.Publish(new MsgResume { btnFullPath = listBtn_Middle[ (int)eUIBtn_Middle.btn_p_infinite ].gameObject.GetHierarchy("/") }));
                    });
            // Challenge Simulation _ start
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_simulation ]
                .OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x => {
                    Singleton<MainLobbyUtilManager>.Instance.GoToChallenge(
                        PageName.BattleSimulation,
                        () => MessageBroker.Default.Publish(new MsgResume { btnFullPath = listBtn_Middle[ (int)eUIBtn_Middle.btn_p_simulation ].gameObject.GetHierarchy("/") }));
                });
            // Challenge PvP _ start
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_pvp ]
                .OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x => {
                    Singleton<MainLobbyUtilManager>.Instance.GoToChallenge(
                        PageName.BattlePVP,
                        () => MessageBroker.Default.Publish(new MsgResume { btnFullPath = listBtn_Middle[ (int)eUIBtn_Middle.btn_p_pvp ].gameObject.GetHierarchy("/") }));
                });

            // Challenge Plunder _ start
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_plunder ]
                .OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x => {
                    Singleton<MainLobbyUtilManager>.Instance.GoToChallenge(
                        PageName.BattlePlunder,
                        () => MessageBroker.Default.Publish(new MsgResume { btnFullPath = listBtn_Middle[ (int)eUIBtn_Middle.btn_p_plunder ].gameObject.GetHierarchy("/") }));
                });

            // Challenge Raid _ start
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_raid ]
                .OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x => {
                    Singleton<MainLobbyUtilManager>.Instance.GoToChallenge(
                        PageName.BattleRaid,
                        () => MessageBroker.Default.Publish(new MsgResume { btnFullPath = listBtn_Middle[ (int)eUIBtn_Middle.btn_p_raid ].gameObject.GetHierarchy("/") }));
                });

            // Challenge Daily _ close
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_closedaily ].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
                _x => {
                    // Without a popup instance, the click is ignored.
                    if ( PopupOk.Instance == null ) {
                        return;
                    }
                    PopupOk.Instance.TITLE = Localization.Get( "ui_505" , true );
                    PopupOk.Instance.TEXT = GetPopupText( eChallengeMode.challenge_daily );
                    // Assigning an empty delegate replaces any OnOk set by an earlier use of the
                    // shared popup, so OK runs no action from here.
                    PopupOk.Instance.OnOk = delegate {
                    };
                    PopupOk.Instance.Open();
                } );
            // Challenge Infinite _ close
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_closeinfinite ].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
                _x => {
                    if ( PopupOk.Instance == null ) {
                        return;
                    }
                    PopupOk.Instance.TITLE = Localization.Get( "ui_505" , true );
                    PopupOk.Instance.TEXT = GetPopupText( eChallengeMode.challenge_infinite );
                    PopupOk.Instance.OnOk = delegate {
                    };
                    PopupOk.Instance.Open();
                } );
            // Challenge Simulation _ close
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_closesimulation ].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
                _x => {
                    if ( PopupOk.Instance == null ) {
                        return;
                    }
                    PopupOk.Instance.TITLE = Localization.Get( "ui_505" , true );
                    PopupOk.Instance.TEXT = GetPopupText( eChallengeMode.challenge_simulation );
                    PopupOk.Instance.OnOk = delegate {
                    };
                    PopupOk.Instance.Open();
                } );
            // Challenge PvP _ close
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_closepvp ].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
                _x => {
                    if ( PopupOk.Instance == null ) {
                        return;
                    }
                    PopupOk.Instance.TITLE = Localization.Get( "ui_505" , true );
                    PopupOk.Instance.TEXT = GetPopupText( eChallengeMode.challenge_pvp );
                    PopupOk.Instance.OnOk = delegate {
                    };
                    PopupOk.Instance.Open();
                } );

            // Challenge Plunder _ close
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_closeplunder ].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
                _x => {
                    // Plunder and raid popups stay hidden until the account's tutorial step passes
                    // the pvp_start index; with a threshold of 12, step 12 shows nothing and step
                    // 13 opens the popup.
                    if ( scene_mainlobby.Instance.server_account.tutorial_step <= TutorialStartIndex ) {
                        return;
                    }
                    if ( PopupOk.Instance == null ) {
                        return;
                    }
                    PopupOk.Instance.TITLE = Localization.Get( "ui_505" , true );
                    PopupOk.Instance.TEXT = GetPopupText( eChallengeMode.challenge_plunder );
                    PopupOk.Instance.OnOk = delegate {
                    };
                    PopupOk.Instance.Open();
                    // After the popup opens, a voice line is requested through a voice_info query
                    // on the lock_button column for the account's main_mentalmodel_idx, with
                    // randomResult off.
                    long id = scene_mainlobby.Instance.server_account.main_mentalmodel_idx;
                    string query = $"select lock_button from voice_info where idx = '" + id + "'";
                    MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql { query = query, randomResult = false });
                } );

            // Challenge Raid _ close
            listBtn_Middle[ (int)eUIBtn_Middle.btn_p_closeraid ].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
                _x => {
                    if ( scene_mainlobby.Instance.server_account.tutorial_step <= TutorialStartIndex ) {
                        return;
                    }
                    if ( PopupOk.Instance == null ) {
                        return;
                    }
                    PopupOk.Instance.TITLE = Localization.Get( "ui_505" , true );
                    PopupOk.Instance.TEXT = GetPopupText( eChallengeMode.challenge_raid );
                    PopupOk.Instance.OnOk = delegate {
                    };
                    PopupOk.Instance.Open();
                    long id = scene_mainlobby.Instance.server_account.main_mentalmodel_idx;
                    string query = $"select lock_button from voice_info where idx = '" + id + "'";
                    MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql { query = query, randomResult = false });
                } );
            // The labels are written only here, once per InitMiddleUIObj call.
            SetCloseText();
        }

        /// <summary>
        /// Sets each closed-overlay label from the mode's open_type and open_value through GetText;
        /// each query is expected to return both columns, since list[0] and list[1] are read
        /// without a check.
        /// </summary>
        private void SetCloseText() {
            string query = $"select open_type, open_value from challenge_info where name = 'challenge_daily'";
            var list = new List<string>();
            SQLMainLobbyQuery.GetSQLData(query, ref list);
            listLabel_Middle[0].text = GetText(list[0], list[1]);

            query = $"select open_type, open_value from challenge_info where name = 'challenge_infinite'";
            list.Clear();
            SQLMainLobbyQuery.GetSQLData(query, ref list);
            listLabel_Middle[1].text = GetText(list[0], list[1]);

            query = $"select open_type, open_value from challenge_info where name = 'challenge_simulation'";
            list.Clear();
            SQLMainLobbyQuery.GetSQLData(query, ref list);
            listLabel_Middle[2].text = GetText(list[0], list[1]);

            query = $"select open_type, open_value from challenge_info where name = 'challenge_pvp'";
            list.Clear();
            SQLMainLobbyQuery.GetSQLData(query, ref list);
            listLabel_Middle[3].text = GetText(list[0], list[1]);

            query = $"select open_type, open_value from challenge_info where name = 'challenge_plunder'";
            list.Clear();
            SQLMainLobbyQuery.GetSQLData(query, ref list);
            // Plunder goes to slot 5 and raid to slot 4, matching eUILabel_Middle.
            listLabel_Middle[5].text = GetText(list[0], list[1]);

            query = $"select open_type, open_value from challenge_info where name = 'challenge_raid'";
            list.Clear();
            SQLMainLobbyQuery.GetSQLData(query, ref list);
            listLabel_Middle[4].text = GetText(list[0], list[1]);
        }
        /// <summary>
        /// Reports whether challenge_info marks a mode as "lock": it maps the numeric mode value to
        /// its enum name and reads that row's open_type.
        /// </summary>
        private bool IsLockChallengeStage(long stageIdx) {
            string challengeTableName = string.Empty;
            // Only values between challenge_daily and challenge_raid are mapped to a mode name.
            if ( stageIdx >= (long)eChallengeMode.challenge_daily && stageIdx <= (long)eChallengeMode.challenge_raid ) {
                switch ( stageIdx ) {
                    case (long)eChallengeMode.challenge_daily:
                        challengeTableName = eChallengeMode.challenge_daily.ToString();
                        break;
                    case (long)eChallengeMode.challenge_infinite:
                        challengeTableName = eChallengeMode.challenge_infinite.ToString();
                        break;
                    case (long)eChallengeMode.challenge_simulation:
                        challengeTableName = eChallengeMode.challenge_simulation.ToString();
                        break;
                    case (long)eChallengeMode.challenge_pvp:
                        challengeTableName = eChallengeMode.challenge_pvp.ToString();
                        break;
                    case (long)eChallengeMode.challenge_plunder:
                        challengeTableName = eChallengeMode.challenge_plunder.ToString();
                        break;
                    case (long)eChallengeMode.challenge_raid:
                        challengeTableName = eChallengeMode.challenge_raid.ToString();
                        break;
                }
            }
            string query = $"select open_type from challenge_info where name = '" + challengeTableName + "'";
            string str = SQLMainLobbyQuery.GetSQLData_One_ToString(query);
            // Any other open_type, such as "level" or "clear", counts as not locked here.
            return str == "lock";
        }

        /// <summary>
        /// Returns the short label text: "level" gives key ui_1099 plus the level, "clear" gives
        /// ui_1100 plus the stage name, "lock" gives ui_1269, and anything else an empty string.
        /// </summary>
        private string GetText(string open_type, string open_value) {
            if (open_type == "level") {
                return Localization.Get( "ui_1099" , true) + " " + open_value;
            } else if (open_type == "clear") {
                // Convert.ToInt32 throws if open_value is not an integer string, so "clear" rows
                // must store a numeric stage idx.
                var stageIdx = System.Convert.ToInt32(open_value);
                return Localization.Get( "ui_1100" , true) + " " + SQLMainLobbyQuery.GetStageName(stageIdx);
            } else if (open_type == "lock") {
                return Localization.Get( "ui_1269", true);
            }
            return string.Empty;
        }

        /// <summary>
        /// Sets the page's tutorial page and button-list flag, then wires the Middle UI once before
        /// any account update can arrive.
        /// </summary>
        void Awake() {
            tutorialPage = TutorialPage.MainChallenge;
            createBtnList = true;

            InitMiddleUIObj();
            
            // Only account changes are handled, and the subscription ends when this object is
            // destroyed. The array is passed on only when it has exactly 6 entries, because
            // UpdateButtonOnOff reads slots 0 to 5 without checking.
            MessageBroker.Default.Receive<MsgServerDataChange>().Where(a => a.key == EServerDataKey.account).TakeUntilDestroy(this).Subscribe(_x => {
                if ( scene_mainlobby.Instance.server_account.opened_challenge_stages != null )
                    if ( scene_mainlobby.Instance.server_account.opened_challenge_stages.Length == 6 ) {
                        UpdateButtonOnOff( scene_mainlobby.Instance.server_account.opened_challenge_stages );
			        }
            });
        }

        /// <summary>
        /// Shows or hides each mode's closed overlay; slot i of the array holds the server's open
        /// flag for the mode whose numeric value is i.
        /// </summary>
        private void UpdateButtonOnOff(long[] _ArrayModeOnOff) {
            // Each i is matched against the eChallengeMode values cast to int, so a mode whose
            // value is outside 0 to 5 is never updated.
            for ( int i = 0; i < 6; i++ ) {
                switch ( i ) {
                    case (int)eChallengeMode.challenge_daily:
                        // The overlay is hidden only when the flag is 1 and challenge_info does
                        // not say "lock". For example, flag 1 with open_type "lock" keeps it
                        // visible, as does any flag other than 1. Each call runs one
                        // challenge_info query per mode.
                        if ( _ArrayModeOnOff[i] == 1 && !IsLockChallengeStage(i) ) {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closedaily].SetActive( false );
                        } else {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closedaily].SetActive(true);
                        }
                        break;
                    case (int)eChallengeMode.challenge_infinite:
                        if ( _ArrayModeOnOff[i] == 1 && !IsLockChallengeStage(i)) {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closeinfinite].SetActive( false );
                        } else {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closeinfinite].SetActive(true);
                        }
                        break;
                    case (int)eChallengeMode.challenge_simulation:
                        if ( _ArrayModeOnOff[i] == 1 && !IsLockChallengeStage(i)) {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closesimulation].SetActive( false );
                        } else {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closesimulation].SetActive(true);
                        }
                        break;
                    case (int)eChallengeMode.challenge_pvp:
                        if ( _ArrayModeOnOff[i] == 1 && !IsLockChallengeStage(i)) {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closepvp].SetActive( false );
                        } else {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closepvp].SetActive(true);
                        }
                        break;
                    case (int)eChallengeMode.challenge_plunder:
                        if ( _ArrayModeOnOff[i] == 1 && !IsLockChallengeStage(i)) {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closeplunder].SetActive( false );
                        } else {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closeplunder].SetActive(true);
                        }
                        break;
                    case (int)eChallengeMode.challenge_raid:
                        if ( _ArrayModeOnOff[i] == 1 && !IsLockChallengeStage(i)) {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closeraid].SetActive( false );
                        } else {
                            listObj_Middle[(int)eUIObj_Middle.obj_p_closeraid].SetActive(true);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Runs on each page open: it publishes the idle timeline message, replays the Middle scale
        /// tween, then publishes this page's tutorial keyword.
        /// </summary>
        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None) {
            MessageBroker.Default.Publish(new MsgPlayIdleTimeLine());
            
            GameObject bg = GameObject.Find("3DUIPage_MainChallenge");
            GameObject middle = bg.Child("view/Layer_Depth_1/Middle");
            TweenScale ts = middle.GetComponent<TweenScale>();
            if ( ts != null ) {
                // Resetting before enabling makes the tween play again from its start state on
                // every open, instead of staying at its end state.
                ts.ResetToBeginning();
                ts.enabled = true;
            }

            MessageBroker.Default.Publish(new TutorialPlayer.Msg { keyword = "mainlobby_challenge" });
        }
    }
}
