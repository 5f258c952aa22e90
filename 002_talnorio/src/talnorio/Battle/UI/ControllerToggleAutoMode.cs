/*
 * Drives the auto/manual skill toggle and remembers the choice in PlayerPrefs under
 * CurrLauncherMode, as 1 for AUTO and 0 otherwise. Switching to AUTO, from the toggle or from the
 * saved value at Start, restarts cooldowns for the player's ships and publishes skill button
 * clicks for every position. Until a tutorial step read from SQL is reached, the toggle's collider
 * is off and a dim button over it only opens a notice. During an unfinished tutorial outside free
 * play, the mode is forced to MANUAL.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

using System.Linq;

using Newtonsoft.Json.Linq;
using talnorio.Global.Tutorial;

namespace talnorio.Battle.UI
{
    /// <summary>
    /// 토글 타입 : 튜토리얼, 배틀창
    /// 현재 LauncherType 상태 전환 : 수동(손으로 직접 터치해야만 스킬 발동), 자동(배틀 시작시 모든 전함에 스킬사용 지시)
    /// 현재 LauncherType 상태 기억 : PlayerPrefs 사용
    /// </summary>
    public class ControllerToggleAutoMode : MonoBehaviour
    {

        private enum BtnType
        {
            Tutorial_Auto,
            Battle_Auto
        }

        /// <summary>
        /// Cached by a scene search on first use of Instance and cleared in OnDestroy, so the next
        /// lookup searches again.
        /// </summary>
        static ControllerToggleAutoMode tmpInstance = null;
        public static ControllerToggleAutoMode Instance
        {
            get
            {
                if(tmpInstance==null)
                {
                    tmpInstance = FindObjectOfType<ControllerToggleAutoMode>();
                }

                return tmpInstance;
            }
        }
        public enum LauncherMode
        {
            NONE,
            MANUAL,  // 터치 모드
            AUTO    // 오토 모드
        }
        private LauncherMode currLauncherMode = LauncherMode.MANUAL;
        public LauncherMode CurrLauncherMode
        {
            get
            {
                return currLauncherMode;
            }
            // Every assignment runs this, even one repeating the current value, so setting AUTO
            // twice sends the whole burst of clicks twice.
            private set
            {
                if (value == LauncherMode.AUTO)
                {
                    // ControllerShip.table is keyed by ship UID; only entries whose myTeam matches
                    // scene_battle.MyTeam are used.
                    var myShips = ControllerShip.table
                        .Where(_x => _x.Value.myTeam == scene_battle.MyTeam);
                    foreach (var x in myShips)
                    {
                        // 쿨타임 초기화
                        MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay()
                        {
                            ToShipUID = x.Key,
                        });

                        // The click messages carry no ship id, so each is published once per own
                        // ship. With 3 ships, each of BASE, LEFT and RIGHT gets 3 skill01 clicks
                        // at once and 3 skill02 clicks 0.3 seconds later.
                        MessageBroker.Default.Publish(new ControllerSkillBtn.MsgClick()
                        {
                            position = BattleData.Position.BASE,
                            sct = ControllerShip.SkillColType.skill01_idx,
                        });
                        // These delayed publishes are not tied to this object's lifetime and still
                        // fire if it is destroyed within the 0.3 seconds.
                        Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_x_ =>
                        {
                            MessageBroker.Default.Publish(new ControllerSkillBtn.MsgClick()
                            {
                                position = BattleData.Position.BASE,
                                sct = ControllerShip.SkillColType.skill02_idx,
                            });
                        });

                        MessageBroker.Default.Publish(new ControllerSkillBtn.MsgClick()
                        {
                            position = BattleData.Position.LEFT,
                            sct = ControllerShip.SkillColType.skill01_idx,
                        });
                        Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_x_ =>
                        {
                            MessageBroker.Default.Publish(new ControllerSkillBtn.MsgClick()
                            {
                                position = BattleData.Position.LEFT,
                                sct = ControllerShip.SkillColType.skill02_idx,
                            });
                        });

                        MessageBroker.Default.Publish(new ControllerSkillBtn.MsgClick()
                        {
                            position = BattleData.Position.RIGHT,
                            sct = ControllerShip.SkillColType.skill01_idx,
                        });
                        Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_x_ =>
                        {
                            MessageBroker.Default.Publish(new ControllerSkillBtn.MsgClick()
                            {
                                position = BattleData.Position.RIGHT,
                                sct = ControllerShip.SkillColType.skill02_idx,
                            });
                        });

                    }

                }


                currLauncherMode = value;
                // NONE is stored as 0, the same as MANUAL.
                PlayerPrefs.SetInt("CurrLauncherMode", currLauncherMode == LauncherMode.AUTO ? 1 : 0);
                RefreshUI();
            }
        }

        [SerializeField]
        BtnType toggleBtnType = BtnType.Tutorial_Auto;
        UIButton btnDim;
        BoxCollider colliderThis;
        bool isUnlock;
        UIToggle uiToggle;

        public void OnToggleChangeAutoMode()
        {
            if (uiToggle.value)
            {
                CurrLauncherMode = LauncherMode.AUTO;
            }
            else
            {
                CurrLauncherMode = LauncherMode.MANUAL;
            }
        }

        void RefreshUI()
        {
            uiToggle.value = currLauncherMode == LauncherMode.AUTO ? true : false;
        }


        void Awake()
        {
            // Fetched in Awake because the CurrLauncherMode setter, first run from Start, reaches
            // it through RefreshUI.
            uiToggle = GetComponent<UIToggle>();
        }

        // Use this for initialization
        void Start()
        {
            if(toggleBtnType == BtnType.Battle_Auto)
            {
                int CurrLauncherTypeInt = PlayerPrefs.GetInt("CurrLauncherMode", 0);
                // Only the battle toggle is preset here; both types then go through the same
                // saved-mode assignment below.
                uiToggle.value = CurrLauncherTypeInt == 1 ? true : false;
            }
           
            InitObj();

            int CurrLauncherType = PlayerPrefs.GetInt("CurrLauncherMode", 0);
            if (CurrLauncherType == 1)
            {
                // A saved AUTO fires the full skill burst as soon as this toggle starts.
                CurrLauncherMode = LauncherMode.AUTO;
            }
            else
            {
                CurrLauncherMode = LauncherMode.MANUAL;
            }

            if (Singleton<TutorialPlayer>.Instance.iscomplete == false && Singleton<TutorialPlayer>.Instance.IsFreePlay() == false)
            {
                // Going through the setter also writes 0 to PlayerPrefs, so a saved AUTO is
                // replaced while the tutorial runs. The AUTO burst may already have been sent just
                // above.
                CurrLauncherMode = LauncherMode.MANUAL;
            }

	
        }

        void InitObj()
        {
            colliderThis = GetComponent<BoxCollider>();
            btnDim = GetComponentInChildren<UIButton>(true);

            if (btnDim != null)
            {
                // ThrottleFirst lets one click through and ignores further clicks for half a
                // second.
                btnDim.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x => {
                    MessageBroker.Default.Publish(new talnorio.Global.UI.Msg_PopupOpen_MsgNotice() { msg = Localization.Get("ui_1155")});
                });
            }

            isUnlock = CheckUnlock_BattleBtn();
            SetBtn_Dim(isUnlock);


        }

        void SetBtn_Dim(bool isUnlock)
        {
            if (colliderThis != null)
                colliderThis.enabled = isUnlock;

            if (btnDim != null)
                btnDim.gameObject.SetActive(!isUnlock);
        }

        bool CheckUnlock_BattleBtn()
        {
            // Unlocked when the account's tutorial_step has reached the idx of the tutorial_info
            // row for unlock_battle_button. With that idx at 15, step 14 stays locked and step 15
            // unlocks.
            var compGameStep = SQLMainLobbyQuery.GetSQLData_One_ToLong("select idx from tutorial_info where func = 'unlock_battle_button'");
            var jo = JObject.Parse(talnorio.databox.Core.data["account"].Value);
            var currGameStep = (int)jo["tutorial_step"];

            return currGameStep >= compGameStep;
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnDestroy()
        {
            tmpInstance = null;
        }
    }
}
