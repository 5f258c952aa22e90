/*
 * Shows one fleet slot's mental-model panel in battle: its portrait, name, an animated HP gauge
 * and text, a death mask, and timed speech and skill-name bubbles with voice playback. The slot's
 * ship UID is resolved lazily from ShipPosition through the live entries of the player's ship
 * data. That UID then keys ControllerShip.table for everything else. Start waits for the follow
 * camera and the ship table, then wires MessageBroker subscriptions, each filtered to this slot's
 * UID or idx and ended when the object is destroyed. Toggle presses only write State, and a
 * per-frame observer on State does the frame and camera work.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using talnorio.Global.Util;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;

namespace talnorio.Battle.UI
{
    public class ControllerMentalmodelInfo : MonoBehaviour
    {
        private string shipUID = string.Empty;

        /// <summary>
        /// Returns the idx of this slot's ship, looked up in ControllerShip.table by ShipUID on
        /// every read. It assumes ShipUID is already a key there, which Start checks before it
        /// wires the dialog and passive-skill filters that read this.
        /// </summary>
        public string KeyIndex
        {
            get { return ControllerShip.table[ShipUID].idx; }
        }

        /// <summary>
        /// Resolves the UID once and caches it: the first my_ship entry with is_live 1 and
        /// fleet_pos equal to ShipPosition wins. A miss caches the literal "not found", so the
        /// search is not repeated. When my_ship is null nothing is cached, and the next read
        /// searches again. The cache is not cleared when ShipPosition changes.
        /// </summary>
        public string ShipUID
        {
            get
            {
                if (string.IsNullOrEmpty(shipUID))
                {
                    var resultShipUID = string.Empty;
                    if (Singleton<StrToTacData>.Instance.shipData["my_ship"] == null)
                    {
                        return resultShipUID;
                    }

                    // Example: a ShipPosition that casts to 2 matches an entry with fleet_pos 2
                    // and is_live 1, and a dead ship at that position is skipped.
                    var shipInfo = Singleton<StrToTacData>.Instance.shipData["my_ship"]
                        .FirstOrDefault(data => data.Value<int>("is_live") == 1 && data.Value<int>("fleet_pos") == (int) ShipPosition);
                    if (shipInfo != null)
                    {
                        resultShipUID = shipInfo.Value<string>("uid");
                    }
                    else
                    {
                        resultShipUID = "not found";
                    }

                    shipUID = resultShipUID;
                }

                return shipUID;
            }
            
        }

        private Transform View
        {
            get { return transform.Find("View"); }
        }

        /// <summary>
        /// Written only by OnToggleStateValueChange and polled each frame in Start. NONE is the
        /// starting value and is filtered out there.
        /// </summary>
        [SerializeField] private ToggleState State;

        public BattleData.Position ShipPosition = BattleData.Position.NONE;

        /// <summary>
        /// Resting local position of the portrait texture, captured in SetAllPotrait. Quake offsets
        /// from it, and until SetAllPotrait runs it is the zero vector.
        /// </summary>
        private Vector3 posTexMMChar;

        private Transform trTex_MMchar;

        private UILabel uiLabel_name;
        private UILabel uiLabel_hp;
        private UIProgressBar HpGauge;
        private UIProgressBar HpGaugeBack;

        private UIGrid uiGrid_bubble_message;

        private GameObject uiObj_skill_info;
        private GameObject uiObj_talk_bubble;

        // 출력시간
        readonly float SHOW_DURATION = 3.0f;

        /// <summary>
        /// Caches the child widgets by fixed paths under View and starts both HP bars full, so the
        /// first DisplayHP tweens down from 1.
        /// </summary>
        void Awake()
        {
            HpGauge = View.Find("Spr_Hp/Progress_HP").GetComponent<UIProgressBar>();
            HpGauge.value = 1.0f;
            HpGaugeBack = View.Find("Spr_Hp/Progress_HP_Back").GetComponent<UIProgressBar>();
            HpGaugeBack.value = 1.0f;

            uiLabel_hp = View.Find("Spr_Hp/Label_HP01").GetComponent<UILabel>();

            uiLabel_name = View.Find("label_name").GetComponent<UILabel>();

            trTex_MMchar = View.Find("Tex_MMchar");

            uiGrid_bubble_message = View.Find("battle_bubble_message").GetComponent<UIGrid>();
            uiObj_skill_info = View.Find("battle_bubble_message/skill_info").gameObject;
            uiObj_talk_bubble = View.Find("battle_bubble_message/talk_bubble").gameObject;
        }

        /// <summary>
        /// Animates both bars from the front bar's current value to the new fraction over 0.5 s.
        /// The back bar starts 0.125 s later, so it trails and briefly shows the lost amount.
        /// Example: going from 1.0 to 0.4, the front bar reaches 0.4 at 0.5 s and the back bar at
        /// 0.625 s. iTween calls the onupdate methods by name, so renaming them stops the bars
        /// moving.
        /// </summary>
        private void DisplayHP(float hp)
        {
            var prevHpValue = HpGauge.value;

            iTween.ValueTo(gameObject, iTween.Hash(
                                                    "time", 0.50f,
                                                    "from", prevHpValue,
                                                    "to", hp,
                                                    "onupdate", "onupdate_hp"
                                                  ));
            
            iTween.ValueTo(gameObject, iTween.Hash(
                                                    "delay", 0.125f,
                                                    "time", 0.50f,
                                                    "from", prevHpValue,
                                                    "to", hp,
                                                    "onupdate", "onupdate_hpback"
                                                  ));

        }

        private void onupdate_hp(float hp)
        {
            HpGauge.value = hp;
        }

        private void onupdate_hpback(float hp)
        {
            HpGaugeBack.value = hp;
        }

        /// <summary>
        /// Shows raw integer values, for example 250/1000.
        /// </summary>
        private void DisplayHPText(int currhp, int maxhp)
        {
            uiLabel_hp.text = string.Format("{0}/{1}", currhp, maxhp);
        }


        // Use this for initialization
        IEnumerator Start()
        {
            // Skips the first frame, then polls until the follow camera singleton exists, because
            // OnToggleOn calls it.
            yield return null;
            while (CameraSmoothFollow.Instance == null)
            {
                yield return null;
            }

            // The ShipUID filter reads the cached property on each message, and on a match the
            // portrait shakes.
            MessageBroker.Default.Receive<MsgQuake>().TakeUntilDestroy(this).Where(x => x.ShipUID == ShipUID)
                .Subscribe(x => { Quake(); });

            MessageBroker.Default.Receive<ControllerShip.MsgOnDestroy>().TakeUntilDestroy(this)
                .Where(x => x.ShipUID == ShipUID).Subscribe(x => { OpenDeathMask(); });

            // click on ship in battle scene
            MessageBroker.Default.Receive<CameraSmoothFollow.MsgNewTarget>().TakeUntilDestroy(this)
                .Where(x => x.ShipUID == ShipUID).Subscribe(x =>
                {
                    // turn on toggle
                    var toggle = GetComponent<UIToggle>();
                    // Only the UIToggle is changed here, and State is written by
                    // OnToggleStateValueChange.
                    toggle.value = true;

                });

            // Waits until at least one ship is registered, so the ContainsKey check below sees
            // populated data.
            while (ControllerShip.table.Count == 0)
            {
                yield return null;
            }

            // ObserveEveryValueChanged polls State once per frame and emits on change, so a toggle
            // press is acted on at the next poll rather than inside the toggle callback.
            this.ObserveEveryValueChanged(x => x.State).TakeUntilDestroy(this).Where(x => x != ToggleState.NONE).Subscribe(_xx   =>
            {
                switch (_xx)
                {
                    case ToggleState.ON:
                        OnToggleOn();
                        break;
                    case ToggleState.OFF:
                        OnToggleOff();
                        break;
                    
                }
            });

            // refresh (임시)
            this.ObserveEveryValueChanged(x => x.ShipPosition).TakeUntilDestroy(this).Subscribe(x =>
            {
                // View follows ShipPosition: NONE hides the panel, and any other position shows
                // it.
                if (x == BattleData.Position.NONE)
                {
                    View.gameObject.SetActive(false);
                }
                else
                {
                    View.gameObject.SetActive(true);
                }
            });
           
            // A slot whose UID is absent from the ship table stays hidden and stops here. Its
            // name, HP binding, portraits, death mask reset and dialog subscriptions are never set
            // up.
            if (!ControllerShip.table.ContainsKey(ShipUID))
            {
                View.gameObject.SetActive(false);
                yield break;
            }


            // refresh
            ControllerShip ship = null;
            // Any exception from the name lookup or the HP binding is swallowed. The name and HP
            // stay unbound while setup continues.
            try
            {
                ship = ControllerShip.table[ShipUID];

                uiLabel_name.text = scene_battle.Instance.GetMentalModelName(ship.idx);

                this.ObserveEveryValueChanged(x => ship.HP).TakeUntilDestroy(this).Subscribe(_xx =>
                {
                    // The cast comes before the division to get a fraction instead of integer
                    // division: HP 250 of MAXHP 1000 gives 0.25.
                    var hp = (float)_xx / ship.MAXHP;
                    DisplayHP(hp);
                    DisplayHPText(_xx, ship.MAXHP);
                });

            }
            catch (System.Exception)
            {
            }


			// Portraits are assigned before the death mask is cleared and the skill buttons for
			// this position are told to refresh. SetAllPotrait also captures the base position
			// that Quake uses.
			SetAllPotrait();

            CloseDeathMask();
            MessageBroker.Default.Publish(new ControllerSkillBtn.MsgRefresh() { position=ShipPosition });

          
            // 전투대사
            MessageBroker.Default.Receive<MsgBattleDialog>().TakeUntilDestroy(this)
                .Where(_x => _x.shipIdx == KeyIndex && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE)
                .Subscribe(_x =>
                {
                    // Special skills publish a separate voice message type, and every other event
                    // uses the ordinary voice message. Both voices come from the sound column, and
                    // the bubble text comes from the matching _text column.
                    if (_x.eventType == MsgBattleDialog.EVENTTYPE.SPECIAL_SKILL)
                    {
                        PlayVoiceSpecialSkill(GetSqlDataByBattleCase(_x.shipIdx, _x.eventType, true));
                    }
                    else
                    {
                        PlayVoiceCharBubble(GetSqlDataByBattleCase(_x.shipIdx, _x.eventType, true));
                    }
                    StartCoroutine(ShowCharTalkBubble(GetSqlDataByBattleCase(_x.shipIdx, _x.eventType, false)));
                });

            // 패시브스킬
            MessageBroker.Default.Receive<MsgPassiveSkill>().TakeUntilDestroy(this)
                .Where(_x => _x.shipIdx == KeyIndex && scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE)
                .Subscribe(_x =>
                {
                    // The skill name and the talk bubble run side by side, each for SHOW_DURATION,
                    // while the passive voice plays.
                    StartCoroutine(ShowSkillName(_x.skillIdx));
                    StartCoroutine(ShowCharTalkBubble(GetSqlDataByPassiveSkill(_x.shipIdx,false)));
                    PlayVoiceCharBubble(GetSqlDataByPassiveSkill(_x.shipIdx, true));
                    
                });
            
        }

        void CloseDeathMask()
        {
            View.FindIgnoreActive("Spr_Chardeath").gameObject.SetActive(false);
        }
        void OpenDeathMask()
        {
            View.FindIgnoreActive("Spr_Chardeath").gameObject.SetActive(true);
        }

        public void OnToggleStateValueChange()
        {
            // NGUI sets UIToggle.current only while a toggle's event is being delivered, so this
            // method works only as a toggle callback.
            var toggle = UIToggle.current;
            if (toggle.value)
            {
                State = ToggleState.ON;
            }
            else
            {
                State = ToggleState.OFF;
            }

        }

        /// <summary>
        /// Shows the selection frame in every case, but moves the camera only when the ship is in
        /// the table.
        /// </summary>
        void OnToggleOn()
        {
            transform.FindIgnoreActivePath(@"View/Tex_MMchar/Spr_MMcharframe").gameObject.SetActive(true);

            if (!ControllerShip.table.ContainsKey(ShipUID)) return;

            CameraSmoothFollow.Instance.ChangeFocusShip(ControllerShip.table[ShipUID]);
        }

        void OnToggleOff()
        {
            transform.FindIgnoreActivePath(@"View/Tex_MMchar/Spr_MMcharframe").gameObject.SetActive(false);
        }

        void SetAllPotrait()
        {
            var vec = new List<ControllerPotrait>();
            // Collects every ControllerPotrait under this object into vec.
            transform.GetComponentsAllChildren(transform, ref vec);

            foreach (var i in vec)
            {
				// SizeType must be set before UID: the UID setter refreshes the portrait, and
				// Refresh picks the texture column from SizeType.
				i.SizeType = ControllerPotrait.SIZETYPE.BIG;
				i.UID = ShipUID;
				
            }

            posTexMMChar = trTex_MMchar.localPosition;
        }

        /// <summary>
        /// Full width of the horizontal shake in local units, set in the inspector.
        /// </summary>
        [RangeAttribute (0, 100)] [SerializeField] float quakeMax;

        void Quake()
        {
            // Skips the shake while any iTween runs on the portrait, so shakes do not stack.
            if (iTween.Count(trTex_MMchar.gameObject) == 0)
            {
                var halfMax = quakeMax / 2;
                // The range reduces to -quakeMax/2 to +quakeMax/2. For example, quakeMax 40 gives
                // an offset between -20 and 20.
                var randomVal = Random.Range(-quakeMax + halfMax, quakeMax - halfMax);
                var vec = posTexMMChar + new Vector3(randomVal, 0, 0);

                // MoveFrom snaps the portrait to the offset position and eases it back elastically
                // to its current local position over 0.5 s.
                iTween.MoveFrom(trTex_MMchar.gameObject, iTween.Hash("time", 0.5f, "islocal", true, "position", vec, "easeType", iTween.EaseType.easeOutElastic));
            }

        }



        /// <summary>
        /// Restacks the bubble grid after a bubble is shown or hidden.
        /// </summary>
        void ExcuteUIGridPosition()
        {
            if (uiGrid_bubble_message == null) return;

            uiGrid_bubble_message.Reposition();
        }

        /** 해양 스킬에 대한 이름 출력 */ 
        IEnumerator ShowSkillName(string _skillIdx)
        {
            if (uiObj_skill_info == null) yield break;

            // Makes two lookups: the skill idx gives a name code from mentalmodel_skill, then that
            // code gives the text in the current language column of skill_text. Quotes are doubled
            // so each value stays inside its SQL literal, and null becomes empty.
            var skillName = SelectQR.QRFirst_string("name", "mentalmodel_skill", string.Format(" idx = '{0}'",(_skillIdx ?? string.Empty).Replace("'", "''")));
            skillName = SelectQR.QRFirst_string(Localization.language, "skill_text", string.Format(" code = '{0}'",(skillName ?? string.Empty).Replace("'", "''")));

            // The bubble is shown and filled, held for SHOW_DURATION (3 s), then cleared and
            // hidden, and the grid is restacked after each change.
            uiObj_skill_info.SetActive(true);
            UILabel lab = uiObj_skill_info.transform.Find("label_p_skillname").GetComponent<UILabel>();
            if (lab == null) yield break;

            lab.text = skillName;

            ExcuteUIGridPosition();

            yield return new WaitForSeconds(SHOW_DURATION);
            lab.text = string.Empty;
            uiObj_skill_info.SetActive(false);

            ExcuteUIGridPosition();
        }

        /** 말풍선  캐릭터 대사 띄우기 */ 
        IEnumerator ShowCharTalkBubble(string _logCode)
        {
            if (uiObj_talk_bubble == null) yield break;

            // The bubble text comes from battledialog_text in the current language, keyed by the
            // code passed in.
            string desc = SelectQR.QRFirst_string(Localization.language, "battledialog_text" , string.Format(" code = '{0}'",(_logCode ?? string.Empty).Replace("'", "''")));

            uiObj_talk_bubble.SetActive(true);
            UILabel lab = uiObj_talk_bubble.transform.Find("label_p_desc").GetComponent<UILabel>();
            if (lab == null) yield break;

            lab.text = desc;

            ExcuteUIGridPosition();

            yield return new WaitForSeconds(SHOW_DURATION);
            lab.text = string.Empty;
            uiObj_talk_bubble.SetActive(false);


            ExcuteUIGridPosition();
        }

        /** 캐릭터 보이스 사운드 재생*/ 
        void PlayVoiceCharBubble(string _voicePath)
        {
            // Only the file name is sent, and playback is left to whichever listener handles the
            // message.
            MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSound(){fileName = _voicePath});
        }

        void PlayVoiceSpecialSkill(string _voicePath)
        {
            MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSound_SpecialSkill() {fileName = _voicePath});
        }

        #region 전투대사

        /// <summary>
        /// Carries the ship idx, which is compared to KeyIndex, and the event that calls for a
        /// line.
        /// </summary>
        public class MsgBattleDialog
        {
            public enum EVENTTYPE
            {
                ENTER = 0, // 입장할때
                DEFEAT_ENEMY, // 적을 물리쳤을때
                BATTLE_DEFEAT, // 망했을 때
                SKILL_BUTTON, // 스킬 버튼 클릭
                SPECIAL_SKILL, // 특수스킬
                LOW_DURABILITY, //내구도 낮음
            }

            public EVENTTYPE eventType;
            public string shipIdx;
        }

        /// <summary>
        /// Maps the event to a battledialog_info column and reads that column for this ship idx.
        /// With _isSound false, the _text suffix selects the text code instead. Example:
        /// DEFEAT_ENEMY with _isSound false reads defeat_enemy_text.
        /// </summary>
        string GetSqlDataByBattleCase(string _idx , MsgBattleDialog.EVENTTYPE _eventType , bool _isSound)
        {
            string queryResult = string.Empty;

            var columnName = string.Empty;
            switch (_eventType)
            {
                case MsgBattleDialog.EVENTTYPE.ENTER:
                    columnName = "enter_sound";
                    break;
                case MsgBattleDialog.EVENTTYPE.DEFEAT_ENEMY:
                    columnName = "defeat_enemy";
                    break;
                case MsgBattleDialog.EVENTTYPE.BATTLE_DEFEAT:
                    columnName = "battle_defeated";
                    break;
                case MsgBattleDialog.EVENTTYPE.SKILL_BUTTON:
                    columnName = "skill_button";
                    break;
                case MsgBattleDialog.EVENTTYPE.SPECIAL_SKILL:
                    columnName = "special_skill_button";
                    break;
                case MsgBattleDialog.EVENTTYPE.LOW_DURABILITY:
                    columnName = "low_durability";
                    break;

            }

            if (!_isSound)
            {
                columnName += "_text";
            }

            queryResult = SelectQR.QRFirst_string(columnName,"battledialog_info" , string.Format(" idx = '{0}'",(_idx ?? string.Empty).Replace("'", "''")));
            return queryResult;
        }

        #endregion

        #region 패시브 스킬 

        public class MsgPassiveSkill
        {
            public string shipIdx;
            public string skillIdx;
        }

        /// <summary>
        /// Uses the same pattern with the fixed column passive_skill_active, or
        /// passive_skill_active_text when isSound is false.
        /// </summary>
        string GetSqlDataByPassiveSkill(string idx , bool isSound)
        {
            string queryResult = string.Empty;

            var columnName = string.Empty;
            columnName = "passive_skill_active";

            if (!isSound)
            {
                columnName += "_text";
            }

            queryResult = SelectQR.QRFirst_string(columnName,"battledialog_info" , string.Format(" idx = '{0}'",(idx ?? string.Empty).Replace("'", "''")));
            return queryResult;
        }

        #endregion

        /// <summary>
        /// Keys 1 to 3 trigger bubbles by hand. Key 1 uses this ship's passive-skill line and
        /// voice, and keys 2 and 3 pass fixed strings as the lookup codes.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyUp(KeyCode.Alpha1))
            {
                StartCoroutine(ShowCharTalkBubble(GetSqlDataByPassiveSkill(KeyIndex,false)));
                PlayVoiceCharBubble(GetSqlDataByPassiveSkill(KeyIndex, true));
            }
         
     
            if (Input.GetKeyUp(KeyCode.Alpha2))
            {
                StartCoroutine(ShowCharTalkBubble("캐릭터 대사 입력~"));
            }

            if (Input.GetKeyUp(KeyCode.Alpha3))
            {
                StartCoroutine(ShowSkillName("스킬이름 입력~"));
                StartCoroutine(ShowCharTalkBubble("캐릭터 대사 입력~"));
            }
        }

        #region MSG
        public class MsgRefresh
        {
            public string ShipUID;
        }

        /// <summary>
        /// Matched against ShipUID in Start to shake this slot's portrait.
        /// </summary>
        public class MsgQuake
        {
            public string ShipUID;
        }
        #endregion

        #region TOGGLE
        public enum ToggleState
        {
            NONE,
            OFF,
            ON,
        }
        #endregion
    }
}
