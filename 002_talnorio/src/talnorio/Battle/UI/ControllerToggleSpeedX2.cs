/*
 * Switches play speed between normal and double. When checked, the toggle's change handler sets
 * Unity's Time.timeScale to 2; when unchecked, to 1. The same value is kept in the static
 * TimeScale for other code to read. The toggle is locked behind the same tutorial step check as
 * the auto mode toggle, with a dim button that shows a notice instead.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

using Newtonsoft.Json.Linq;


namespace talnorio.Battle.UI
{
    public class ControllerToggleSpeedX2 : MonoBehaviour
    {
        private const string TIMESCALE = "TimeScale";

        private static float _timeScale = 1f;
        public static float TimeScale
        {
            get
            {
                return _timeScale;
            }
            private set
            {
                _timeScale = value;
            }
        }

        UIButton btnDim;
        BoxCollider colliderThis;
        bool isUnlock;

        // Use this for initialization
        void Start()
        {
            InitObj();
        }

        void InitObj()
        {
            colliderThis = GetComponent<BoxCollider>();
            btnDim = GetComponentInChildren<UIButton>(true);

            if (btnDim != null)
            {
                btnDim.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x => {
                    MessageBroker.Default.Publish(new talnorio.Global.UI.Msg_PopupOpen_MsgNotice() { msg = Localization.Get("ui_1155") });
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
            // Unlocked once the account's tutorial_step is at least the idx of the
            // unlock_battle_button row.
            var compGameStep = SQLMainLobbyQuery.GetSQLData_One_ToLong("select idx from tutorial_info where func = 'unlock_battle_button'");
            var jo = JObject.Parse(talnorio.databox.Core.data["account"].Value);
            var currGameStep = (int)jo["tutorial_step"];

            return currGameStep >= compGameStep;
        }

        void Update()
        {

        }

        void OnDestroy()
        {
            // Restores normal speed when the toggle goes away; the static TimeScale keeps whatever
            // value it last had.
            Time.timeScale = 1f;
        }


        public void OnValueChange()
        {
            // UIToggle.current is only set while NGUI runs a toggle's change callbacks, so this
            // must be called from one of them.
            UIToggle _toggle = UIToggle.current;

            if (!_toggle.value)
            {

                Time.timeScale = 1f;
                TimeScale = 1f;

            }
            else
            {
                float two_scale = 2.0f;
                Time.timeScale = two_scale;
                TimeScale = two_scale;

            }
        }
    }
}
