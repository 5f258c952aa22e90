/*
 * Drives the victory result window for a battle. Awake caches labels and wires the more-info
 * buttons. Start listens for MsgOpenClose. An opening message first stores the battle.tactics JSON
 * in jsonResult through OnResponse, then OpenPopup shows the View, plays a clip chosen by game
 * mode and calls Refresh to fill the stage, user, fleet, ship-slot and reward widgets. While
 * filling the ship slots, SetMentalInfo appends to the static mentalModel and mentalModelstarinfo
 * lists. PlayExpBar, PlayUserExpBar and PlayStar later consume that state, driving the experience
 * bars by publishing ControllerExpBar messages. Every method that parses jsonResult needs
 * OnResponse to have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using talnorio.databox;
using talnorio.Mainlobby;
using CodeStage.AntiCheat.ObscuredTypes;
using UniRx;
using Newtonsoft.Json.Linq;
using KeyValuePair = System.Collections.Generic.KeyValuePair<string, talnorio.Battle.ControllerShip>;
using talnorio.Global.Util;
using talnorio.Global.UI;
using arpeggio;
using arpeggio.net;
using arpeggio.crypto;

namespace talnorio.Battle.UI
{
    /// <summary>
    /// Needs a child named "View" somewhere in its hierarchy. All widgets are looked up beneath it,
    /// and animations are played on its Animation component.
    /// </summary>
    public class ControllerResultWin : MonoBehaviour
    {
        /// <summary>
        /// Published on MessageBroker.Default and handled in Start. When isOpen is true, resjson
        /// must be a JSON object containing battle.tactics, because OnResponse indexes that path
        /// before the popup opens.
        /// </summary>
        public class MsgOpenClose
        {
            public bool isOpen;
            public string resjson;
        }

        /// <summary>
        /// The stage label. Refresh_default writes the stage title here, and some game modes in
        /// Refresh then overwrite it.
        /// </summary>
        UILabel uiStage;
        /// <summary>
        /// Refresh_default first shows the old user level here. The MsgLevelUp subscription in
        /// Start later replaces it as the user bar advances.
        /// </summary>
        UILabel uiUserLevel;
        UILabel uiUserNick;

        /// <summary>
        /// The fleet caption. It gets either a fixed localized string or a numbered one, depending
        /// on the battle's cur_myfleet value.
        /// </summary>
        UILabel uiLabelFleet;

        /// <summary>
        /// Its GameObject is the key that links ControllerExpBar messages to the user bar. Both
        /// MsgInit and MsgRun carry it as ownObj, and Start filters MsgLevelUp on it.
        /// </summary>
        UISlider uiUserExpBar;

        UILabel uiUserExp;

        #region 연출용 메시지로 나와야하는 변수들
        /// <summary>
        /// These counters are incremented and never reset. PlayUserExpBar and PlayExpBar therefore
        /// do their work only on the first call during this component's lifetime, even if the popup
        /// is opened again.
        /// </summary>
        int CallCntPlayUserExpBar = 0;
        int CallCntPlayMentalModelExpBar = 0;
        #endregion

        /// <summary>
        /// Parent of the reward slots. Refresh_reward indexes its children directly, so the reward
        /// array in the result must not have more entries than this transform has children.
        /// </summary>
        private Transform trRewardItems;

        /// <summary>
        /// Parsed once in Awake from Core.data. It stays null when the key is absent.
        /// </summary>
        private JArray jaCrews;
        /// <summary>
        /// Also parsed once in Awake. Refresh_Detail_MentalModel searches it by uid to read each
        /// ship's breakthrough count.
        /// </summary>
        private JArray jaShips;

        /// <summary>
        /// Not cached. Every access searches this transform again, including inactive children. A
        /// missing View throws instead of returning null, so every caller can dereference the
        /// result directly.
        /// </summary>
        private Transform View
        {
            get
            {
                Transform _result = transform.FindIgnoreActive("View");
                if (_result == null)
                {
                    throw new Exception("Not found View");                   
                }
                return _result;
            }
        }

        /// <summary>
        /// Resolves fixed child paths under View, so any renamed node in the prefab makes one of
        /// these lookups fail here. It also subscribes the two more-info buttons and snapshots the
        /// crew and ship arrays.
        /// </summary>
        void Awake()
        {
            uiStage = View.FindIgnoreActive("STAGE").Find("Label_STAGE").GetComponent<UILabel>();
            uiUserLevel = View.FindIgnoreActive("avatar").Find("label_Level").GetComponent<UILabel>();
            uiUserNick = View.FindIgnoreActive("avatar").Find("label_Nickname").GetComponent<UILabel>();
            uiLabelFleet = View.FindIgnoreActivePath("TeamInfo/Spr_team00/Label_team00").GetComponent<UILabel>();
            uiUserExpBar = View.FindIgnoreActive("avatar").Find("spr_exp_bg").GetComponent<UISlider>();
            uiUserExp = View.FindIgnoreActive("avatar").Find("Label_EXP").Find("Label_EXP001").GetComponent<UILabel>();
            trRewardItems = View.FindIgnoreActivePath("TeamInfo/Label_reward/rewarditemlist00/rewarditemlist01");

            UIButton BtnLearnmore = View.FindIgnoreActive("btn_Learnmore").GetComponent<UIButton>();

            // ThrottleFirst accepts a click and then ignores further clicks for half a second.
            // TakeUntilDestroy ends the subscription when this component is destroyed.
            BtnLearnmore.OnClickAsObservable()
                .TakeUntilDestroy(this)                
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    ShowDetail();
                });

            UIButton BtnLearnmoreCancel = View.FindIgnoreActive("btn_Learnmore_Cancel").GetComponent<UIButton>();

            BtnLearnmoreCancel.OnClickAsObservable()
                .TakeUntilDestroy(this)
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    ShowNormal();
                });

            // Core.data entries hold JSON text in Value. Each entry is expected to be a JSON
            // array, since JArray.Parse throws on any other shape.
            if (Core.data.ContainsKey("crews"))
            {
                jaCrews = JArray.Parse(Core.data["crews"].Value);
            }
            if (Core.data.ContainsKey("ships"))
            {
                jaShips = JArray.Parse(Core.data["ships"].Value);
            }
        }

        #region 게임정보 더보기/닫기  관련 동작
        /// <summary>
        /// Plays the closing clip for the more-info panel. PvP battles use their own PvP clip, and
        /// every other mode shares the ResultWin clip.
        /// </summary>
        void ShowNormal()
        {
            if(scene_battle.Instance.CurrGameMode == EChapterSpecies.BattlPVP)
            {
                View.GetComponent<Animation>().Play("Battle_PvPResult_Moreinfo_close");
            }
            else
            {
                View.GetComponent<Animation>().Play("Battle_ResultWin_Moreinfo_close");
            }
        }

        /// <summary>
        /// Plays the mode-specific opening clip, then rebuilds the detail panel on every open.
        /// Damage and kill figures are therefore read from the current ControllerShip table each
        /// time.
        /// </summary>
        void ShowDetail()
        {
            if (scene_battle.Instance.CurrGameMode == EChapterSpecies.BattlPVP)
            {
                View.GetComponent<Animation>().Play("Battle_PvPResult_Moreinfo_open");
            }
            else
            {
                View.GetComponent<Animation>().Play("Battle_ResultWin_Moreinfo_open");
            }                 

            Refresh_Detail();
        }
        #endregion

        /// <summary>
        /// Sends a Get query asking for chapter data. When the response arrives, it stores the
        /// response's "chapter" value as text in Core.data. The write happens asynchronously, after
        /// this method has returned.
        /// </summary>
        void RefreshChapter()
        {
            Connector.instance.queryGameData("{ \"chapter\":1 }", Connector.QueryCmd.Get).Subscribe(_x =>
            {
                string _resjson = _x.resJson.ToString();
                
                // chapter
                JObject joRes = JObject.Parse(_resjson);
                // GetStageText later parses Core.data["chapter"] as a JSON object, so the stored
                // value must be an object's JSON text.
                string _chapter = joRes["chapter"].ToString();
                Core.data["chapter"].Value = _chapter;
            });
        }

        /// <summary>
        /// Sets up the two message subscriptions, then closes the popup. The View therefore starts
        /// hidden with post-processing enabled until the first opening message arrives.
        /// </summary>
        void Start()
        {
            // Only level-up messages for the user bar pass the filter. Each one rewrites the user
            // level label that Refresh_default initialised to the old level.
            MessageBroker.Default.Receive<ControllerExpBar.MsgLevelUp>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.obj == uiUserExpBar.gameObject)
                .Subscribe(_x =>
                {
                    uiUserLevel.text = _x.currLevel.ToString();                   
                });

            MessageBroker.Default.Receive<MsgOpenClose>()
                .TakeUntilDestroy(this)
                .Subscribe(msg =>
                {
                    if (msg.isOpen)
                    {                       
                        // Must run before OpenPopup, because OpenPopup and everything it calls
                        // parse the jsonResult that this line sets.
                        OnResponse(msg.resjson);
                        OpenPopup();
                    }
                    else
                    {                   
                        ClosePopup();
                    }
                });

            ClosePopup();
        }

        /// <summary>
        /// Text of the battle.tactics object from the most recent opening message. It stays null
        /// until the first one arrives, and every reader re-parses it.
        /// </summary>
        string jsonResult;

        /// <summary>
        /// Publishes a MsgInit for the user bar and for each occupied ship slot, seeding each bar
        /// from the result's old and new level and exp. slideValue is old exp divided by the
        /// level's exp span. For example, old exp 30 with GetDeltaExpMax returning 120 gives 0.25.
        /// </summary>
        public void InitAllExpBar()
        {
            JObject joRes = JObject.Parse(jsonResult);
            int _oldUserLv = joRes["result"]["user"]["level"]["old"].Value<int>();
            int _newUserLv = joRes["result"]["user"]["level"]["new"].Value<int>();
            long _oldUserExp = joRes["result"]["user"]["exp"]["old"].Value<long>();
            long _newUserExp = joRes["result"]["user"]["exp"]["new"].Value<long>();
            
            ControllerExpBar.MsgInit _msgUserInit;

            {
                ControllerExpBar.MsgInit msg = new ControllerExpBar.MsgInit()
                {
                    ownObj = uiUserExpBar.gameObject,
                    exp = ControllerExpBar.GetTotalExp(true, _oldUserLv, _oldUserExp, _newUserLv, _newUserExp),
                    slideValue = (float)_oldUserExp / ControllerExpBar.GetDeltaExpMax(true, _oldUserLv)
                };
                _msgUserInit = msg;
            }            
            MessageBroker.Default.Publish(_msgUserInit);

            // ship

            JToken joShips = joRes["result"]["ships"];

            // Hides all three ship slots first, so slots that receive no mapped ship below stay
            // hidden.
            for (int i = 0; i < 3; i++)
            {
                string obj = "Char0" + i.ToString();
                string path = "TeamInfo/Spr_team00";
                Transform trFrom = View.FindIgnoreActivePath(path);
                trFrom = trFrom.FindIgnoreActivePath(obj);
                trFrom.gameObject.SetActive(false);
            }

            // Keys are packed slot indexes starting at 0, and values are fleet positions. With
            // ships only at BASE and RIGHT, slot 0 shows BASE and slot 1 shows RIGHT.
            Dictionary<int, BattleData.Position> dicSlotMapping = GetSlotMapping();

            foreach (var tmp in dicSlotMapping)
            {
                // Matches a fleet position to the ship data through its integer value, which is
                // compared with each entry's fleet_pos.
                JToken myShip = Singleton<StrToTacData>.Instance.shipData["my_ship"].FirstOrDefault(che => che.Value<int>("fleet_pos") == (int)tmp.Value);
                if (myShip != null)
                {
                    int slotIndex = tmp.Key;
                    long uid = myShip.Value<long>("uid");
                    string idx = myShip.Value<string>("idx");
                    // The result's ships object is keyed by the uid as a string.
                    JToken jTok = joShips[uid.ToString()];

                    string slotObjName = "Char0" + slotIndex.ToString();
                    string path = "TeamInfo/Spr_team00";
                    JToken joLevel = jTok["level"], joExp = jTok["exp"];
                    // Reuses the user variables for this ship. The user MsgInit was already
                    // published above, so overwriting them does not affect it.
                    _oldUserExp = joExp.Value<long>("old");
                    _newUserExp = joExp.Value<long>("new");
                    _oldUserLv = joLevel.Value<int>("old");
                    _newUserLv = joLevel.Value<int>("new");

                    Transform trFrom = View.FindIgnoreActivePath(path);
                    trFrom = trFrom.FindIgnoreActivePath(slotObjName);
                    trFrom.gameObject.SetActive(true);

                    Transform trExpBar = trFrom.Find("EXP");

                    Transform transformEndNode = trExpBar.FindIgnoreActivePath("Label_EXP/Label_EXP001");
                    // A MsgInit is published only for slots whose prefab has the end label node.
                    if(transformEndNode != null)
                    {
                        UILabel endNode = transformEndNode.GetComponent<UILabel>();

                        ControllerExpBar.MsgInit msg = new ControllerExpBar.MsgInit()
                        {
                            ownObj = trExpBar.gameObject,
                            exp = ControllerExpBar.GetTotalExp(false, _oldUserLv, _oldUserExp, _newUserLv, _newUserExp),
                            slideValue = (float)_oldUserExp / ControllerExpBar.GetDeltaExpMax(false, _oldUserLv)
                        };
                        ControllerExpBar.MsgInit _msgMenInit = msg;

                        MessageBroker.Default.Publish(_msgMenInit);
                    }       
                }
            }            
        }

        /// <summary>
        /// The View is activated before anything else, so the clip and the lookups below run on an
        /// active hierarchy. Post-processing on the follow camera is switched off while the popup
        /// shows, and ClosePopup switches it back on.
        /// </summary>
        void OpenPopup()
        {
            View.gameObject.SetActive(true);

            SleekRender.SleekRenderPostProcess render = CameraSmoothFollow.Instance.GetComponent<SleekRender.SleekRenderPostProcess>();

            if (render != null)
            {
                render.enabled = false;
            }

            // Open 시
            switch (scene_battle.Instance.CurrGameMode)
            {
                case EChapterSpecies.Story:
                    View.GetComponent<Animation>().Play("Battle_ResultWin00");
                    break;
                case EChapterSpecies.BattlPVP:
                    // PvP plays its own clip and fills the PvP panel. Story and every unlisted
                    // mode play the same ResultWin clip.
                    PVPResultProc();
                    break;
                default:
                    View.GetComponent<Animation>().Play("Battle_ResultWin00");
                    break;
            }

            // 루틴으로 동작시키고 끝낸다.         
            mentalModelstarinfo.list.Clear();
            // Both lists are static, and SetMentalInfo appends to them during Refresh. Clearing
            // them first keeps entries from an earlier opening from being animated again.
            mentalModel.list.Clear();
            // Hides the team panel and all slots. Refresh then reveals only the slots that have
            // ships.
            ShowOffAllInfo();
            Refresh();
        }

        /// <summary>
        /// Hides the View and re-enables post-processing on the follow camera when that component
        /// exists.
        /// </summary>
        public void ClosePopup()
        {
            View.gameObject.SetActive(false);

            SleekRender.SleekRenderPostProcess render = CameraSmoothFollow.Instance.GetComponent<SleekRender.SleekRenderPostProcess>();

            if (render != null)
            {
                render.enabled = true;
            }
        }

        /// <summary>
        /// Starts the PvP result clip, then sets the win or lose badges, the league emblem and
        /// name, and the point change. The last two read jsonResult.
        /// </summary>
        void PVPResultProc()
        {
            var animation = View.GetComponent<Animation>();
            animation.Play("Battle_PvPResult00");

            PVPResultProc_WinLose();
            PVPResultProc_Grade();
            PVPResultProc_TotalPoint();
        }

        /// <summary>
        /// Looks up the pvpleague_info row whose pvp_group equals the result's grade. That row's
        /// icon becomes the emblem sprite, and its name code is localized through stage_text using
        /// the column named after the current language.
        /// </summary>
        void PVPResultProc_Grade()
        {   
            JObject joRes = JObject.Parse(jsonResult.ToString());
            JToken joMy = joRes["result"]["pvp"];
            string _sCurrPvpGroup = joMy.Value<string>("grade");

            // 이미지
            string _nameWork = "icon";
            string _nameTable = "pvpleague_info";
            string _condition = string.Format("pvp_group='{0}'", _sCurrPvpGroup);

            string _imgCurrLeague = SelectQR.QRFirst_string(_nameWork, _nameTable, _condition);

            var uiCurrLeague = View.FindIgnoreActivePath("PvPInfo/Spr_PvPClass").GetComponent<UISprite>();
            uiCurrLeague.spriteName = _imgCurrLeague;

            // 이름
            _nameWork = "name";
            _nameTable = "pvpleague_info";
            _condition = string.Format("pvp_group='{0}'", _sCurrPvpGroup);

            string _sIndexCurrLeague = SelectQR.QRFirst_string(_nameWork, _nameTable, _condition);

            string _nameLanguage = Localization.language;
            _nameTable = "stage_text";
            _condition = string.Format("code='{0}'", _sIndexCurrLeague);

            string _currLeague = SelectQR.QRFirst_string(_nameLanguage, _nameTable, _condition);

            var uiLabelCurrLeagueName = View.FindIgnoreActivePath("PvPInfo/Spr_PvPClass/Label_PvPClassName").GetComponent<UILabel>();
            uiLabelCurrLeagueName.text = _currLeague;
        }

        /// <summary>
        /// Shows the total point value, then one of two badges chosen by the sign of added_point.
        /// For example, 0 shows the up badge as "+0", and -15 shows the down badge as "-15", since
        /// ToString already includes the minus sign.
        /// </summary>
        void PVPResultProc_TotalPoint()
        {
            JObject joRes = JObject.Parse(jsonResult.ToString());
            JToken joMy = joRes["result"]["pvp"];
            long _value;
            long _added_point;

            _value = joMy.Value<long>("point");
            _added_point = joMy.Value<long>("added_point");
            var LabelPvPClassScore = View.FindIgnoreActivePath("PvPInfo/Spr_PvPClass/Label_PvPClassName/Label_PvPClass_score");
            var uiLabelPvPClassScore = LabelPvPClassScore.GetComponent<UILabel>();
            uiLabelPvPClassScore.text = _value.ToString();

            var LabelPvPClassUp = View.FindIgnoreActivePath("PvPInfo/Spr_PvPClass/Spr_PvPClass_Up/Label_PvPClass_Up");
            var LabelPvPClassDown = View.FindIgnoreActivePath("PvPInfo/Spr_PvPClass/Spr_PvPClass_Down/Label_PvPClass_Down");

            // Zero counts as a gain here.
            if (_added_point >= 0)
            {
                LabelPvPClassUp.parent.gameObject.SetActive(true);
                LabelPvPClassDown.parent.gameObject.SetActive(false);

                var _uiAddedPoint = LabelPvPClassUp.GetComponent<UILabel>();
                _uiAddedPoint.text = "+" + _added_point.ToString();
            }
            else
            {
                LabelPvPClassUp.parent.gameObject.SetActive(false);
                LabelPvPClassDown.parent.gameObject.SetActive(true);
                var _uiAddedPoint = LabelPvPClassDown.GetComponent<UILabel>();
                _uiAddedPoint.text = _added_point.ToString();
            }
               
        }

        /// <summary>
        /// Reads the battle outcome from StrToTacData rather than from jsonResult. Only the value 1
        /// takes the win branch, so both 0 and 2 show the lose sprite and hide the victory effect.
        /// </summary>
        void PVPResultProc_WinLose()
        { 
            // 테이블 result는 1--승리,0--패배,2--무승부
            int _result = Singleton<StrToTacData>.Instance.resultData.Value<int>("result");

            if (_result == 1)
            {
                View.FindIgnoreActivePath("PvPInfo/Spr_PvPWin").gameObject.SetActive(true);
                View.FindIgnoreActivePath("PvPInfo/Spr_PvPLose").gameObject.SetActive(false);
                View.FindIgnoreActivePath("VictoryEffect").gameObject.SetActive(true);
            }
            else
            {
                View.FindIgnoreActivePath("PvPInfo/Spr_PvPWin").gameObject.SetActive(false);
                View.FindIgnoreActivePath("PvPInfo/Spr_PvPLose").gameObject.SetActive(true);
                View.FindIgnoreActivePath("VictoryEffect").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Rebuilds the whole result display without touching View activity or post-processing.
        /// </summary>
        void OnOpened()
        {
            Refresh();
        }

        /// <summary>
        /// Hides the View but, unlike ClosePopup, leaves the camera post-process component as it
        /// is.
        /// </summary>
        void OnClosed()
        {
            View.gameObject.SetActive(false);
        }

        /// <summary>
        /// Keeps only the battle.tactics subtree, serialized back to text. If "battle" is missing,
        /// the second indexer runs on null and throws, so jsonResult keeps its previous value.
        /// </summary>
        void OnResponse(string json)
        {
            jsonResult = JObject.Parse(json)["battle"]["tactics"].ToString();
        }       

        /// <summary>
        /// Returns an empty string when the account or its last_chapter_play entry is missing.
        /// Otherwise it resolves the latest stage index to a localized title. Hidden stages take a
        /// separate table path, and only when the chapter data names a hidden_stage_idx equal to
        /// the stage.
        /// </summary>
        string GetStageText(JObject joAccount)
        {
            string _result = string.Empty;

            if (joAccount == null)
            {
                return string.Empty;
            }

            JToken joTok = joAccount["last_chapter_play"];
            if (joTok == null)
            {
                return string.Empty;
            }
            long _stageIdx = joTok["latest_stage_idx"].ToObject<long>();

            JObject joChapter = JObject.Parse(Core.data["chapter"].Value);
            if (joChapter["hidden_stage_idx"] == null)
            {
                SQLQuery.GetStageInfo(_stageIdx.ToString(), Localization.language, out _result);
                return _result;
            }

            long _hiddenStageIdx = joChapter.Value<long>("hidden_stage_idx");

            // For example, with latest_stage_idx 9001 and hidden_stage_idx 9001, the name comes
            // from hiddenstage_info and is then localized via stage_text. Any other value goes
            // through SQLQuery.GetStageInfo.
            if (_stageIdx == _hiddenStageIdx)
            {
                string _stageCode = SelectQR.QRFirst_string("name", "hiddenstage_info", "idx=" + _stageIdx);
                _result = SelectQR.QRFirst_string(Localization.language, "stage_text", string.Format("code='{0}'", _stageCode));
            }
            else
            {
                SQLQuery.GetStageInfo(_stageIdx.ToString(), Localization.language, out _result);
            }
            return _result;
        }

        /// <summary>
        /// Returns true when at least one BLUE ship in ControllerShip.table occupies the given
        /// fleet position.
        /// </summary>
        bool HasShip(BattleData.Position pos)
        {
            bool _ret = false;

            var _query = ControllerShip.table.Where(_x => _x.Value.myTeam == scene_battle.Team.BLUE && _x.Value.Position == pos);

            if (_query.Count() >= 1)
            {
                _ret = true;
            }

            return _ret;
        }

        /// <summary>
        /// Packs the BLUE team's occupied positions into consecutive slot indexes from 0, keeping
        /// the LEFT, BASE, RIGHT order. It returns null when the BLUE ship count is 0 or more than
        /// 3, or when the occupied positions match none of the listed pairs.
        /// </summary>
        Dictionary<int, BattleData.Position> GetSlotMapping()
        {
            var _query = ControllerShip.table.Where(_x => _x.Value.myTeam == scene_battle.Team.BLUE);
            Dictionary<int, BattleData.Position> _ret = null;

            switch (_query.Count())
            {
                case 3:
                    _ret = new Dictionary<int, BattleData.Position>()
                    {
                        {0, BattleData.Position.LEFT },
                        {1, BattleData.Position.BASE },
                        {2, BattleData.Position.RIGHT },
                    };
                    break;
                // The three checks are independent ifs, so a later match replaces an earlier one.
                // With two ships at two different positions, exactly one of them matches.
                case 2:
                    if (HasShip(BattleData.Position.LEFT) && HasShip(BattleData.Position.BASE))
                    {
                        _ret = new Dictionary<int, BattleData.Position>()
                        {
                            {0, BattleData.Position.LEFT },
                            {1, BattleData.Position.BASE },
                        };
                    }
                    if (HasShip(BattleData.Position.BASE) && HasShip(BattleData.Position.RIGHT))
                    {
                        _ret = new Dictionary<int, BattleData.Position>()
                        {
                            {0, BattleData.Position.BASE },
                            {1, BattleData.Position.RIGHT },
                        };
                    }
                    if (HasShip(BattleData.Position.LEFT) && HasShip(BattleData.Position.RIGHT))
                    {
                        _ret = new Dictionary<int, BattleData.Position>()
                        {
                            {0, BattleData.Position.LEFT },
                            {1, BattleData.Position.RIGHT },
                        };
                    }
                    break;
                // A single ship always goes to slot 0. BASE is checked before LEFT, and LEFT
                // before RIGHT.
                case 1:
                    if (HasShip(BattleData.Position.BASE))
                    {
                        _ret = new Dictionary<int, BattleData.Position>()
                        {
                            {0, BattleData.Position.BASE },                            
                        };
                    }
                    else if (HasShip(BattleData.Position.LEFT))
                    {
                        _ret = new Dictionary<int, BattleData.Position>()
                        {
                            {0, BattleData.Position.LEFT },
                        };
                    }
                    else if (HasShip(BattleData.Position.RIGHT))
                    {
                        _ret = new Dictionary<int, BattleData.Position>()
                        {
                            {0, BattleData.Position.RIGHT },
                        };
                    }
                    break;
            }

            return _ret;
        }

        /// <summary>
        /// Fills the summary part of the window: stage title, user level and nickname, the fleet
        /// caption, and one ship slot per mapped position. Each ship slot gets its level, exp, MVP
        /// and grade state.
        /// </summary>
        void Refresh_default()
        {
            JObject joRes = JObject.Parse(jsonResult);
            JObject joAccount = JObject.Parse(Core.data["account"].Value);

            string stageTitle = GetStageText(joAccount);
            long oldUserLv = joRes["result"]["user"]["level"]["old"].Value<int>();
            long newUserLv = joRes["result"]["user"]["level"]["new"].Value<int>();

            // The old level is shown on purpose. The user exp bar animation raises it through the
            // MsgLevelUp subscription in Start.
            string userLv = oldUserLv.ToString(); //It must be old.
            string userNick = joAccount["nickname"].Value<string>();

            uiStage.text = stageTitle;
            uiUserLevel.text = userLv.ToString();
            uiUserNick.text = userNick;

            JObject joBattleData = JObject.Parse(Core.data["battle"].Value);
            int curMyfleet = joBattleData.Value<int>("cur_myfleet");
            // A cur_myfleet of -1 selects ui_745 unchanged. Any value of 0 or more selects
            // ui_1020, with %v0% replaced by the 1-based fleet number. For example, 2 becomes "3".
            string fleet = (curMyfleet == -1) ?
                Localization.Get("ui_745", true) : Localization.Get("ui_1020", true);            

            if (curMyfleet >= 0)
            {
                curMyfleet++;
                fleet = fleet.Replace("%v0%", curMyfleet.ToString());
            }

            uiLabelFleet.text = fleet;
            JToken joShips = joRes["result"]["ships"];

            if (scene_battle.Instance.CurrGameMode == EChapterSpecies.BattlPVP)
            {
                // In PvP the large portrait is set from the BLUE ship at BASE. An MVP ship found
                // later in SetMentalInfo may replace it.
                Refresh_DefaultMentalModel();
            }
            SetFleetInfo(0, true, 0);

            // Slots are first hidden by fleet position. The mapping loop below then shows and
            // fills them by packed slot index.
            for (int i = 0; i < 3; i++)
            {
                JToken myShip = Singleton<StrToTacData>.Instance.shipData["my_ship"].FirstOrDefault(tmpData => tmpData.Value<int>("fleet_pos") == i);
                if (myShip != null)
                {                    
                    SetMentalInfo(i, 0, string.Empty, null);
                }
            }

            Dictionary<int, BattleData.Position> dicSlotMapping = GetSlotMapping();

            foreach(var tmp in dicSlotMapping)
            {
                // Assumes each mapped position has a my_ship entry, because myShip is dereferenced
                // without a check.
                JToken myShip = Singleton<StrToTacData>.Instance.shipData["my_ship"].FirstOrDefault(tmpData => tmpData.Value<int>("fleet_pos") == (int)tmp.Value);
                long uid = myShip.Value<long>("uid");
                string idx = myShip.Value<string>("idx");

                SetMentalInfo(tmp.Key, uid, idx.ToString(), joShips[uid.ToString()]);
            }
        }

        /// <summary>
        /// Runs the shared fill, then applies mode-specific texts, then rebuilds the reward list.
        /// The victory labels get the localized ui_605 text in the Story, Daily, Simulation, PvP,
        /// Infinite and Raid modes, and any other mode keeps what Refresh_default wrote.
        /// </summary>
        void Refresh()
        {
            Refresh_default();

            switch (scene_battle.Instance.CurrGameMode)
            {
                case EChapterSpecies.Story:
                    {
                        string _msg = SelectQR.QRFirst_string(Localization.language, "ui_text", string.Format("code='{0}'", "ui_605"));

                        View.Find("STAGE/Battle_victory01").GetComponent<UILabel>().text = _msg;
                        View.Find("STAGE/Battle_victory01/Battle_Victory00").GetComponent<UILabel>().text = _msg;
                        View.Find("STAGE/Battle_victory01/Battle_Victory01").GetComponent<UILabel>().text = _msg;
                    }
                    break;

                case EChapterSpecies.BattleDaily:
                    {
                        View.Find("STAGE/Label_STAGE").GetComponent<UILabel>().text = ControllerStageInfo.inst.GetDayilyModeText();

                        string _msg = SelectQR.QRFirst_string(Localization.language, "ui_text", string.Format("code='{0}'", "ui_605"));

                        View.Find("STAGE/Battle_victory01").GetComponent<UILabel>().text = _msg;
                        View.Find("STAGE/Battle_victory01/Battle_Victory00").GetComponent<UILabel>().text = _msg;
                        View.Find("STAGE/Battle_victory01/Battle_Victory01").GetComponent<UILabel>().text = _msg;
                    }
                    break;

                case EChapterSpecies.BattleSimulation:
                    {
                        View.Find("STAGE/Label_STAGE").GetComponent<UILabel>().text = ControllerStageInfo.inst.GetSimulationText();

                        string _msg = SelectQR.QRFirst_string(Localization.language, "ui_text", string.Format("code='{0}'", "ui_605"));

                        View.Find("STAGE/Battle_victory01").GetComponent<UILabel>().text = _msg;
                        View.Find("STAGE/Battle_victory01/Battle_Victory00").GetComponent<UILabel>().text = _msg;
                        View.Find("STAGE/Battle_victory01/Battle_Victory01").GetComponent<UILabel>().text = _msg;
                    }
                    break;
                case EChapterSpecies.BattlPVP:
                    {
                        string _msg = SelectQR.QRFirst_string(Localization.language, "ui_text", string.Format("code='{0}'", "ui_605"));

                        // In PvP the TextMesh_victory nodes may be inactive in the prefab. They
                        // are activated before their text is set, which is why the IgnoreActive
                        // lookups are used.
                        View.FindIgnoreActivePath("STAGE/TextMesh_victory").gameObject.SetActive(true);
                        View.FindIgnoreActivePath("STAGE/TextMesh_victory").GetComponent<UILabel>().text = _msg;
                        View.FindIgnoreActivePath("STAGE/TextMesh_victory/Label_Victory00").gameObject.SetActive(true);
                        View.FindIgnoreActivePath("STAGE/TextMesh_victory/Label_Victory00").GetComponent<UILabel>().text = _msg;
                        View.FindIgnoreActivePath("STAGE/TextMesh_victory/Label_Victory01").gameObject.SetActive(true);
                        View.FindIgnoreActivePath("STAGE/TextMesh_victory/Label_Victory01").GetComponent<UILabel>().text = _msg;

                        Refresh_DefaultMentalModel();
                    }
                    break;
                case EChapterSpecies.BattleInfinite:
                case EChapterSpecies.BattleRaid:
                    {
                        string _msg = SelectQR.QRFirst_string(Localization.language, "ui_text", string.Format("code='{0}'", "ui_605"));

                        View.Find("STAGE/Battle_victory01").GetComponent<UILabel>().text = _msg;
                        View.Find("STAGE/Battle_victory01/Battle_Victory00").GetComponent<UILabel>().text = _msg;
                        View.Find("STAGE/Battle_victory01/Battle_Victory01").GetComponent<UILabel>().text = _msg;

                        if (scene_battle.Instance.CurrGameMode == EChapterSpecies.BattleInfinite)
                        {
                            View.Find("STAGE/Label_STAGE").GetComponent<UILabel>().text = ControllerStageInfo.inst.GetWaveInfoText();

                            JObject joRes = JObject.Parse(jsonResult.ToString());
                            int total_nanoMaterial = joRes["result"]["infinite"].Value<int>("total_nanomaterial");

                            // Refresh_reward, called right after the switch, hides and repopulates
                            // these same children again.
                            for (int i = 0; i < trRewardItems.childCount; i++)
                            {
                                trRewardItems.GetChild(i).gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            View.Find("STAGE/Label_STAGE").GetComponent<UILabel>().text = string.Empty;
                        }
                    }
                    break;
            }

            Refresh_reward();
        }

        /// <summary>
        /// Hides every reward slot, then fills slots in order for each entry of result.reward. Each
        /// entry's type selects a reward_info row. That row names the table, the image kind and the
        /// image column, and the entry's idx then picks the image from that table.
        /// </summary>
        void Refresh_reward()
        {
            // pvp 구조는 다를 수 있으니 별도.
            for (int i = 0; i < trRewardItems.childCount; i++)
            {
                trRewardItems.GetChild(i).gameObject.SetActive(false);
            }

            JObject joRes = JObject.Parse(jsonResult.ToString());
            JToken[] joRewardItems = joRes["result"]["reward"].ToArray();

            int virtualRewardIndex = 0;

            foreach (var joReward in joRewardItems)
            {
                int _type = joReward.Value<int>("type");
                int _idx = joReward.Value<int>("idx");
                int _cnt = joReward.Value<int>("count");                

                // 조회
                trRewardItems.GetChild(virtualRewardIndex).gameObject.SetActive(true);

                string _target = "table_name";
                string _table = "reward_info";
                string _condition = "idx=" + _type;
                string _tableName = SelectQR.QRFirst_string(_target, _table, _condition);
                // A "none" lookup skips the entry, but its slot was already activated and
                // virtualRewardIndex is not advanced. The next reward therefore reuses that same
                // child.
                if(_tableName == "none")
                {
                    continue;
                }

                _target = "img_type";
                _condition = "idx=" + _type;
                string _imgType = SelectQR.QRFirst_string(_target, _table, _condition);
                if (_imgType == "none")
                {
                    continue;
                }

                _target = "img";                
                _condition = "idx=" + _type;
                string _imgNameWork = SelectQR.QRFirst_string(_target, _table, _condition);
                if (_imgNameWork == "none")
                {
                    continue;
                }

                // A second lookup in which both the column and the table come from the reward_info
                // row: column img_value, table table_name, row idx.
                _target = _imgNameWork;
                _table = _tableName;
                _condition = "idx=" + _idx;
                string _imgName = SelectQR.QRFirst_string(_target, _table, _condition);

                var trItem = trRewardItems.GetChild(virtualRewardIndex);
                var uiSprite = trItem.GetComponent<UISprite>();

                // An NGUI sprite cannot show a standalone texture. The UISprite is therefore
                // destroyed and replaced by a UITexture of the same width and height, and the
                // UITexture's image is loaded through ResMgr by name.
                if (_imgType == "texture")
                {
                    // 스프라이트는 텍스춰로 못 바꾸므로 오리지널 사이즈를 백업한다.
                    int _ow = uiSprite.width;
                    int _oh = uiSprite.height;
                    
                    // 기존 것을 파괴한 후에
                    Destroy(uiSprite);

                    // 텍스춰로 할당하고
                    UITexture uiTexture = trItem.gameObject.AddComponent<UITexture>();

                    // 스프라이트 사이즈로 사이즈를 원복한다
                    uiTexture.width = _ow;
                    uiTexture.height = _oh;

                    // 문자열을 리소스로 변환시킨다.
                    uiTexture.mainTexture = ResMgr.Instance.Refrence<Texture2D>(_imgName);
                }
                else if (_imgType == "sprite")
                {
                    uiSprite.spriteName = _imgName;
                }

                // Each call adds a throttled click subscription that opens the item popup for this
                // reward entry.
                trItem.GetComponent<UIButton>().OnClickAsObservable()
                    .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                    .Subscribe(_x =>
                    {
                        OnClickRewardItem(joReward);
                    });

                string _sFrameSpr = string.Empty;
                string _sFrameColor = string.Empty;

                // Asks PopupItemInfo for the frame sprite name matching this idx and type. The
                // result is applied to the background below.
                PopupItemInfo.GetFrameName(new PopupItemInfo.MsgInfo()
                {
                    idx = _idx,
                    type = _type
                }, ref _sFrameSpr, ref _sFrameColor);

                //재료인 경우 숨기기.//
                if(_type == 3)
                {
                    // Type 3 gets a nearly transparent background rather than a hidden one, so the
                    // node stays active and keeps its layout.
                    trItem.Find("Spr_rewarditemBG").GetComponent<UISprite>().alpha = 0.01f;
                }
                else
                {
                    trItem.Find("Spr_rewarditemBG").GetComponent<UISprite>().alpha = 1f;
                }

                trItem.Find("Spr_rewarditemBG").GetComponent<UISprite>().spriteName = _sFrameSpr;
                trRewardItems.GetChild(virtualRewardIndex).Find("Label_rewarditem").GetComponent<UILabel>().text = _cnt.ToString();                

                ++virtualRewardIndex;
            }
        }

        /// <summary>
        /// Loads the popup with the clicked reward's type and idx. It replaces any earlier OnOk
        /// handler with an empty one, then opens the popup.
        /// </summary>
        public void OnClickRewardItem(JToken joItem)
        {
            int _type = joItem.Value<int>("type");
            int _idx = joItem.Value<int>("idx");

            PopupBase<PopupItemInfo>.Instance.Refresh(new PopupItemInfo.MsgInfo
            {
                idx= _idx,
                type = _type
            });

            PopupBase<PopupItemInfo>.Instance.OnOk = () =>
            {
            };

            PopupBase<PopupItemInfo>.Instance.Open();
        }

        /// <summary>
        /// Hides team panel 0 and all three character slots. Passing a null token to SetMentalInfo
        /// selects its hide branch.
        /// </summary>
        void ShowOffAllInfo()
        {
            SetFleetInfo(0, false, 0);
            for(int i = 0; i < 3; i++)
            {
                SetMentalInfo(i, 0, string.Empty, null);
            }
        }

        /// <summary>
        /// Defers the voice request through a zero-second timer instead of publishing inline. The
        /// SQL selects this ship's three victory MVP sound columns, and randomResult is set on the
        /// message.
        /// </summary>
        void PlayVoice(string idx)
        {
            Observable.Timer(TimeSpan.FromSeconds(0)).Take(1).Subscribe(_x =>
            {
                string query = "select victory_mvp_sound1, victory_mvp_sound2, victory_mvp_sound3 from voice_info where idx=" + idx;

                MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql()
                {
                    query = query,
                    randomResult = true
                });
            });
        }

        /// <summary>
        /// Toggles team panel Spr_team0{fleetIndex}. Its MVP marker is shown only when mvp is
        /// positive, and a missing marker node is tolerated.
        /// </summary>
        void SetFleetInfo(int fleetIndex, bool isVisible, int mvp)
        {
            string path = "TeamInfo/Spr_team0" + fleetIndex;
            Transform info = View.Find(path);
            info.gameObject.SetActive(isVisible);

            Transform mvpObj = info.FindIgnoreActive("Spr_MVP0" + fleetIndex);

            if (mvpObj != null)
            {
                mvpObj.gameObject.SetActive((mvp > 0) ? true : false);
            }
        }

        /// <summary>
        /// A null token hides the slot. Otherwise the slot is shown and filled: name, old level,
        /// portrait, exp text, MVP state and grade. The method also stores the new level on the
        /// ship and appends the entries that PlayExpBar and PlayStar consume later.
        /// </summary>
        void SetMentalInfo(int slotIndex, long uid, string idx, JToken jTok)
        {
            int index = slotIndex;
            string obj = "Char0" + index;
            string path = "TeamInfo/Spr_team00";

            if (jTok == null)
            {
                Transform info = View.FindIgnoreActivePath(path);
                info = info.FindIgnoreActivePath(obj);
                info.gameObject.SetActive(false);
            }
            else
            {
                JToken joLevel = jTok["level"], joExp = jTok["exp"];

                Transform info = View.FindIgnoreActivePath(path);
                info = info.FindIgnoreActivePath(obj);

                if (info == null)
                {
                    return;
                }

                info.gameObject.SetActive(true);
                Transform attach = info.Find("Tex_Char0" + slotIndex + "/charItem");
                attach.GetComponent<talnorio.Mainlobby.Warehouse.WarehouseCharItem>().HideAtkLabel();
                attach.GetComponent<talnorio.Mainlobby.Warehouse.WarehouseCharItem>().HideConditionIcon();
                UILabel name = info.Find("Tex_Char0" + slotIndex + "/charItem/Panel/Label_name").GetComponent<UILabel>();

                {
                    Dictionary<string, string> shipNameList = new Dictionary<string, string>();
                    SQLQuery.GetShipName(ref shipNameList);

                    // DB에서 추출할 때 변경 추가.
                    string _target = "mentalmodel_name";
                    string _table = "ship_info";
                    string _condition = "idx=" + idx;
                    string _indexCode = SelectQR.QRFirst_string(_target, _table, _condition);

                    _target = Localization.language;
                    _table = "MM_text";
                    _condition = string.Format("code='{0}'", _indexCode);

                    string _name = SelectQR.QRFirst_string(_target, _table, _condition);

                    name.text = _name;
                }

                int oldLevel = joLevel.Value<int>("old");
                int newLevel = joLevel.Value<int>("new");

                Transform transformCharItem = info.Find("Tex_Char0" + index + "/charItem");
                Transform transformTransform = transformCharItem.Find("info");

                // The level label starts at the old level. PlayExpBar's level-up subscription
                // updates it as the bar animates.
                transformTransform.Find("Label_Level").GetComponent<UILabel>().text = joLevel.Value<string>("old");

                // Writes the new level onto the matching ControllerShip before any animation runs.
                OverwriteMentalModelLevel(uid, newLevel);  

                long deltaLevel = joLevel.Value<int>("new") - joLevel.Value<int>("old");

                // 기존 테이블의 강화 레벨 표시 방식 제어.
                UILabel forceLevel = transformTransform.Find("Label_reinforce").GetComponent<UILabel>();
                // Both branches clear the reinforce label, so it ends up empty whatever the level
                // change.
                if (deltaLevel > 0)
                {
                    forceLevel.text = string.Empty;
                }
                else
                {
                    forceLevel.text = string.Empty;
                }

                ControllerShip _target1 = ControllerShip.table.Where(_x => _x.Value.myTeam == scene_battle.Team.BLUE && uid.ToString() == _x.Value.UID).FirstOrDefault().Value;
                
                // idx로 img 검색
                string _linkImgName = SelectQR.QRFirst_string("face_2d", "ship_info", "idx=" + idx);
                // The slot portrait comes from ship_info.face_2d for this idx, loaded through
                // ResMgr.
                transformCharItem.Find("Tex_Char").GetComponent<UITexture>().mainTexture = ResMgr.Instance.Refrence<Texture>(_linkImgName);

                // ship도 여기에
                Transform spr_exp = info.Find("EXP/Label_EXP/Label_EXP001");
                long origExp = joExp.Value<long>("old");
                long nextExp = joExp.Value<long>("new");

                long _deltaExp = ControllerExpBar.GetTotalExp(false, oldLevel, origExp, newLevel, nextExp);

                // When GetTotalExp reports no gain, the exp label is hidden and its value cleared.
                // Otherwise the new exp is shown.
                if (_deltaExp > 0)
                {
                    spr_exp.GetComponent<UILabel>().text = nextExp.ToString();
                }
                else
                {
                    info.Find("EXP/Label_EXP").gameObject.SetActive(false);
                    spr_exp.GetComponent<UILabel>().text = string.Empty;
                }

                // The bar starts empty here. InitAllExpBar and PlayExpBar set its real position
                // through ControllerExpBar messages.
                info.Find("EXP").GetComponent<UISlider>().value = 0;

                // One entry per filled slot. index keeps the slot number, so PlayExpBar can find
                // this slot's level label again from the bar object.
                mentalModel.list.Add(new mentalModel
                {
                    obj = info.Find("EXP").gameObject,
                    currExp = (int)origExp,
                    currLevel = oldLevel,
                    newExp = (int)nextExp,
                    newLevel = newLevel,
                    index = index,
                    idx = idx.ToString()
                });

                Transform trMvpExpEndNode = info.Find("EXP/Label_EXP/Label_mvpEXP001");

                long mvpPoint = 0;
                if(jTok["mvp_exp"] != null)
                {
                    mvpPoint = jTok["mvp_exp"].Value<long>();
                }

                // The MVP marker and MVP exp label are always reset here, whatever the mvp value.
                Transform trMvp = info.FindIgnoreActive("Spr_MVP0" + index);
                trMvp.gameObject.SetActive(false);
                trMvpExpEndNode.GetComponent<UILabel>().text = string.Empty;
                

                long mvp = 0;
                if (jTok["mvp"] != null)
                {
                    mvp = jTok["mvp"].Value<long>();
                }

                // An MVP ship replaces the large portraits with its MM_model_2d image and queues
                // its victory voice. Slots are filled in mapping order, so if several ships have
                // mvp above 0, the last one processed sets the portrait.
                if (mvp > 0)
                {
                    string _linkImgNameWork = SelectQR.QRFirst_string("MM_model_2d", "ship_info", "idx=" + idx);
                    UITexture uiRefTexture00 = View.Find("Tex_Char00").GetComponent<UITexture>();
                    // 바꾸고
                    uiRefTexture00.mainTexture = ResMgr.Instance.Refrence<Texture>(_linkImgNameWork);

                    UITexture uiRefTexture01 = View.Find("Tex_Char00/Tex_Char01").GetComponent<UITexture>();
                    // 바꾸고
                    uiRefTexture01.mainTexture = ResMgr.Instance.Refrence<Texture>(_linkImgNameWork);

                    PlayVoice(idx);                    
                }

                // 등급 별 추가
                DataTable _drWork = Singleton<SqliteDBMgr>.Instance.Execute("SELECT grade from ship_info where idx ='" + idx + "'");
                DataRow _row = _drWork.Rows.Cast<DataRow>().First();

                Transform trGrad = transformTransform.Find("Spr_star");

                string _sGrade = _row["grade"].ToString();
                mentalModelstarinfo.list.Add(new mentalModelstarinfo
                {
                    uid = uid,
                    grade = _sGrade,
                    trNode = trGrad
                });

                // All star nodes start hidden. PlayStar later reveals the number that the grade
                // allows.
                foreach (Transform item in trGrad)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Searches the table by its string key. When the uid is absent, FirstOrDefault yields a
        /// default pair whose Value is null, so nothing is written.
        /// </summary>
        void OverwriteMentalModelLevel(long uid, int level)
        {
            ControllerShip _target = ControllerShip.table.Where(_x => _x.Key == uid.ToString()).FirstOrDefault().Value;

            if (_target != null)
            {
                _target.newlevel = level;
            }
        }

        /// <summary>
        /// Shows the BLUE ship at BASE as the large portrait, on both texture nodes. It expects
        /// such a ship to exist, because _shipData is dereferenced without a check.
        /// </summary>
        void Refresh_DefaultMentalModel()
        {                        
            var _query = ControllerShip.table.Where(_x => _x.Value.myTeam == scene_battle.Team.BLUE && _x.Value.Position == BattleData.Position.BASE);

            var _shipData = _query.FirstOrDefault().Value;

            string _entryCode = _shipData.idx;

            string _targetNameWork = "MM_model_2d";
            string _tableWork = "ship_info";
            string _condition = "idx=" + _entryCode;

            string _linkImgName = SelectQR.QRFirst_string(_targetNameWork, _tableWork, _condition);

            View.Find("Tex_Char00").GetComponent<UITexture>().mainTexture = ResMgr.Instance.Refrence<Texture>(_linkImgName);
            View.Find("Tex_Char00/Tex_Char01").GetComponent<UITexture>().mainTexture = ResMgr.Instance.Refrence<Texture>(_linkImgName);
        }

        /// <summary>
        /// Starts the user bar animation by publishing a MsgRun built from the result's old and new
        /// level and exp. It must run after OnResponse, since it parses jsonResult.
        /// </summary>
        public void PlayUserExpBar()
        {
            // 기본적으로 한번도 부르면 안된다. 오직 애니메이션 이벤트를 통해서만 부르므로...
            if (CallCntPlayUserExpBar >= 1) return;

            CallCntPlayUserExpBar++;
            
            JObject joRes = JObject.Parse(jsonResult);

            int oldUserLv = joRes["result"]["user"]["level"]["old"].Value<int>();
            int newUserLv = joRes["result"]["user"]["level"]["new"].Value<int>();
            long oldUserExp = joRes["result"]["user"]["exp"]["old"].Value<long>();
            long newUserExp = joRes["result"]["user"]["exp"]["new"].Value<long>();

            ControllerExpBar.MsgRun msg = new ControllerExpBar.MsgRun()
            {
                isUser = true,
                ownObj = uiUserExpBar.gameObject,
                oldExp = oldUserExp,
                oldLevel = oldUserLv,
                newExp = newUserExp,
                newLevel = newUserLv,
                speed = 1f
            };

            MessageBroker.Default.Publish(msg);
        }

        /// <summary>
        /// Returns the needed_level for the next breakthrough step of the first ship in the table
        /// with this idx, whatever its team. For example, a current breakthrough of 2 looks up the
        /// row with breakthrough_count=3.
        /// </summary>
        int GetMaxLevel(string shipIdx)
        {
            var _query = ControllerShip.table.Where(_x => _x.Value.idx == shipIdx);

            var _firtst = _query.FirstOrDefault().Value;

            JObject _shipData = (JObject)_firtst.GetShipInfo();
            int _breakthrough = _shipData.Value<int>("breakthrough");

            string _cond = string.Format("ship_idx={0} and breakthrough_count={1}", shipIdx, _breakthrough + 1);
            int _result = SelectQR.QRFirst_int("needed_level", "ship_breakthrough_augment", _cond);

            return _result;
        }

        /// <summary>
        /// The static list is shared by every instance of this window. OpenPopup clears it,
        /// SetMentalInfo fills it, and PlayStar reads it.
        /// </summary>
        public class mentalModelstarinfo
        {
            public long uid;
            public int level;
            public string grade;
            public Transform trNode;

            public static List<mentalModelstarinfo> list = new List<mentalModelstarinfo>();

            /// <summary>
            /// Looks up the star count for the grade from common_info, using the title
            /// mental_model_{grade}_grade. It then activates one star per frame. For example, 3
            /// reveals Spr_star00, Spr_star01 and Spr_star02 in turn.
            /// </summary>
            public IEnumerator CoStar()
            {
                string tmpGrade = string.Format("mental_model_{0}_grade", grade);
                int starCnt = SelectQR.QRFirst_int("value", "common_info", string.Format("title='{0}'", tmpGrade));

                for (int i = 0; i < starCnt; i++)
                {
                    trNode.Find("Spr_star0" + i).gameObject.SetActive(true);
                    yield return null;

                }
                yield return null;
            }
        }

        /// <summary>
        /// Starts one coroutine per recorded slot on this component. The slots reveal their stars
        /// side by side, and a slot's coroutines stop if this component is disabled or destroyed.
        /// </summary>
        public void PlayStar()
        {
            foreach (var tmp in mentalModelstarinfo.list)
            {
                StartCoroutine(tmp.CoStar());
            }
        }



        /// <summary>
        /// Runs the ship bars once. Listeners are attached first and the run messages are published
        /// afterwards, so no level-up reply to a run message can arrive before its listener exists.
        /// </summary>
        public void PlayExpBar()
        {
            // 기본적으로 한번도 부르면 안된다. 오직 애니메이션 이벤트를 통해서만 부르므로...
            if (CallCntPlayMentalModelExpBar >= 1) return;

            CallCntPlayMentalModelExpBar++;

            foreach (mentalModel target in mentalModel.list)
            {
                MessageBroker.Default.Receive<ControllerExpBar.MsgLevelUp>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.obj == target.obj)
                .Subscribe(_x =>
                {
                    // The bar object is the slot's EXP node, so its parent is the Char0X slot.
                    // Tex_Char0{index} under it holds the level label.
                    Transform transform = target.obj.transform.parent.Find("Tex_Char0" + target.index + "/charItem");
                    Transform exeNode = transform.Find("info");
                    exeNode.Find("Label_Level").GetComponent<UILabel>().text = _x.currLevel.ToString();
                });
            }

            foreach (mentalModel target in mentalModel.list)
            {
                // The bar's cap comes from GetMaxLevel for this ship's idx.
                ControllerExpBar.MsgRun msg = new ControllerExpBar.MsgRun()
                {
                    isUser = false,
                    ownObj = target.obj,
                    oldExp = target.currExp,
                    oldLevel = target.currLevel,
                    newExp = target.newExp,
                    newLevel = target.newLevel,
                    speed = 1f,
                    // 사용자의 최대 레벨을 넘겨주어야 합니다.
                    MaxLevel = GetMaxLevel(target.idx),
                };

                MessageBroker.Default.Publish(msg);
            }

        }

        /// <summary>
        /// Holds one slot's bar object and its old and new level and exp, recorded by
        /// SetMentalInfo. The static list is cleared in OpenPopup.
        /// </summary>
        private class mentalModel
        {
            public GameObject obj;
            public int currLevel;
            public long currExp;
            public int newLevel;
            public long newExp;
            public long index;
            public string idx;            

            public static List<mentalModel> list = new List<mentalModel>();
        }
        #region 상세 정보 페이지 표시 루틴..
        /// <summary>
        /// PvP fills both teams' ship cards and damage totals, then the win and lose badges. Other
        /// modes fill only the player's side.
        /// </summary>
        void Refresh_Detail()
        {
            if(scene_battle.Instance.CurrGameMode == EChapterSpecies.BattlPVP)
            {
                Refresh_Detail_MentalModel("My", "my_ship");
                Refresh_Detail_MentalModel("Enemy", "enemy_ship");
                Refresh_Detail_DamageValue(scene_battle.MyTeam, "My");
                Refresh_Detail_DamageValue(scene_battle.EnemyTeam, "Enemy");
                Refresh_Detail_PvPWinLose();
            }
            else
            {
                Refresh_Detail_MentalModel("My", "my_ship");
                Refresh_Detail_DamageValue(scene_battle.MyTeam, "My");
            }           
        }

        /// <summary>
        /// Mirrors the badges for the two teams. Any result other than 1, including a draw, marks
        /// the player as losing and the enemy as winning.
        /// </summary>
        void Refresh_Detail_PvPWinLose()
        {
            // 전투에서의 결과용
            int _result = Singleton<StrToTacData>.Instance.resultData.Value<int>("result");

            Transform tr_FleetInfoMore = View.Find("TeamInfo_More");
            if (_result == 1)
            {
                tr_FleetInfoMore.FindIgnoreActivePath("Spr_PvPWin_My").gameObject.SetActive(true);
                tr_FleetInfoMore.FindIgnoreActivePath("Spr_PvPLose_My").gameObject.SetActive(false);

                tr_FleetInfoMore.FindIgnoreActivePath("Spr_PvPLose_Enemy").gameObject.SetActive(true);
                tr_FleetInfoMore.FindIgnoreActivePath("Spr_PvPWin_Enemy").gameObject.SetActive(false);
            }
            else
            {
                tr_FleetInfoMore.FindIgnoreActivePath("Spr_PvPLose_My").gameObject.SetActive(true);
                tr_FleetInfoMore.FindIgnoreActivePath("Spr_PvPWin_My").gameObject.SetActive(false);

                tr_FleetInfoMore.FindIgnoreActivePath("Spr_PvPWin_Enemy").gameObject.SetActive(true);
                tr_FleetInfoMore.FindIgnoreActivePath("Spr_PvPLose_Enemy").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Unlike the summary panel, cards here are indexed by fleet_pos directly, so an empty
        /// position leaves a gap. Ships missing from ControllerShip.table are shown as empty cards.
        /// </summary>
        void Refresh_Detail_MentalModel(string prefix, string databoxteam)
        {
            Transform tr_FleetInfoMore = View.Find("TeamInfo_More");

            // 정신모델용
            for (int i = 0; i < 3; i++)
            {
                string _nodePathWork = prefix + "_TeamChar0" + i;
                var _targetTr = tr_FleetInfoMore.Find(_nodePathWork);
                // The actual card content is the first child of each TeamChar node.
                _targetTr = _targetTr.GetChild(0);

                Transform trData = _targetTr.Find(prefix + "_TeamCharInfo0" + i);

                //캐릭터 이미지
                Transform trEmpty = _targetTr.Find(prefix + "_TeamCharTex0" + i);
                Transform trNode = trEmpty.FindIgnoreActive("Tex_" + prefix + "TeamChar");
                JToken myShip = Singleton<StrToTacData>.Instance.shipData[databoxteam].FirstOrDefault(tmpData => tmpData.Value<int>("fleet_pos") == i);

                if (myShip != null)
                {
                    long uid = myShip.Value<long>("uid");

                    if (!ControllerShip.table.ContainsKey(uid.ToString()))
                    {
                        trEmpty.FindIgnoreActive("Spr_CharEmpty").gameObject.SetActive(true);
                        trNode.gameObject.SetActive(false);
                        trData.gameObject.SetActive(false);
                        continue;
                    }

                    string idx = myShip.Value<string>("idx");
                    int _life = myShip.Value<int>("is_live");

                    trEmpty.FindIgnoreActive("Spr_CharEmpty").gameObject.SetActive(false);
                    trNode.gameObject.SetActive(true);
                    string _linkImgName = SelectQR.QRFirst_string("face_rectangle_2d", "ship_info", "idx=" + idx);
                    trNode.GetComponent<UITexture>().mainTexture = ResMgr.Instance.Refrence<Texture>(_linkImgName);

                    trData.gameObject.SetActive(true);

                    DataTable _drWork = Singleton<SqliteDBMgr>.Instance.Execute("SELECT grade from ship_info where idx ='" + idx + "'");
                    DataRow _row = _drWork.Rows.Cast<DataRow>().First();

                    string _sGrade = _row["grade"].ToString();
                    trData.Find("Team_CharInfo/Label_CharClass").GetComponent<UILabel>().text = _sGrade;

                    // A ship absent from jaShips counts as zero breakthroughs.
                    JToken myBreakThrouth = jaShips.FirstOrDefault(_x => _x.Value<long>("uid") == uid);

                    int _BreakThrouth = 0;
                    if (myBreakThrouth != null)
                    {
                        _BreakThrouth = myBreakThrouth.Value<int>("breakthrough");
                    }

                    Transform trCharStar = trData.Find("Team_CharInfo/Char_Star");
                    // Shows the first N star children, where N is the breakthrough count. For
                    // example, 2 with five children leaves stars 0 and 1 visible.
                    for (int _star = 0; _star < trCharStar.childCount; _star++)
                    {
                        bool _bStarShow = (_star < _BreakThrouth) ? true : false;
                        trCharStar.GetChild(_star).gameObject.SetActive(_bStarShow);
                    }

                    // Damage dealt and ships destroyed are read live from the ControllerShip entry
                    // for this uid.
                    trData.Find("Spr_CharInfo0" + i.ToString()).Find("Label_Damage00/Label_Damage01").GetComponent<UILabel>().text = ControllerShip.table[uid.ToString()].attacked_damage.ToString();

                    trData.Find("Spr_CharInfo0" + i.ToString()).Find("Label_Death00/Label_Death01").GetComponent<UILabel>().text = ControllerShip.table[uid.ToString()].destroyed_ship.ToString();
                }
                else
                {
                    trEmpty.FindIgnoreActive("Spr_CharEmpty").gameObject.SetActive(true);
                    trNode.gameObject.SetActive(false);
                    trData.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Adds up attacked_damage over every ship in the given team, in a long, and writes the
        /// total under {teamprefix}_TeamInfo. A team with no ships shows 0.
        /// </summary>
        void Refresh_Detail_DamageValue(scene_battle.Team team, string teamprefix)
        {
            var _query = ControllerShip.table.Where(_x => _x.Value.myTeam == team);
            long _allDamage = 0;

            foreach (KeyValuePair _pair in _query)
            {
                _allDamage += _pair.Value.attacked_damage;
            }

            Transform tr_FleetInfoMore = View.Find("TeamInfo_More");

            tr_FleetInfoMore.Find(teamprefix + "_TeamInfo/Label_AllDamage00/Label_AllDamage01").GetComponent<UILabel>().text = _allDamage.ToString();         
        }
        #endregion
    }
}
