/*
 * Shows the result screen after a ship's growth. On a MsgOpen message it stores the old and new
 * level, experience, ability and required-nano values, shows the view, plays the opening animation
 * and fills both the base panel and the detail panel. The view switches panels and closes only
 * through MsgBaseToDetail, MsgDetailToBase and MsgClose, which its three buttons publish on the
 * global UniRx MessageBroker. isBase records which panel is showing, so the close picks the
 * matching clip, and the object is hidden only after that clip's length has passed. Init must run
 * once before any message, since it wires the buttons, finds the Animation and hides the view.
 */
using talnorio.Battle;
using talnorio.Global.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// 強化・懲罰の結果画面
/// </summary>
namespace talnorio.Mainlobby.Warehouse
{
    public class ControllerGrowthResult : MonoBehaviour
    {
        /// <summary>
        /// Payload a caller publishes to open the screen, and Init copies every field into the
        /// controller. oldShipability and oldRequireNono must hold the values from before the
        /// growth, because they are compared with the totals queried at open time.
        /// </summary>
        public class MsgOpen
        {
            public MODE Mode;
            public int oldLevel;
            public int newLevel;
            public int oldExp;
            public int newExp;

            /// <summary>
            /// 突破した回数
            /// </summary>
            public int breakthrough_count;
            public long ship_idx;
            public long uid;
            public int oldRequireNono;
            public DefaultAbility oldShipability;
            /// <summary>
            /// Invoked once the close clip has finished; the next MsgOpen replaces it.
            /// </summary>
            public Action onCloseEvent;
        }

        /// <summary>
        /// Empty marker messages: only their type matters, as each one is received by its own
        /// subscription in Init.
        /// </summary>
        public class MsgBaseToDetail
        {
        }

        public class MsgDetailToBase
        {
        }

        public class MsgClose
        {
        }

        /// <summary>
        /// One row of from/to/delta labels for the column colName. The static level, ship and
        /// breakthrough fields are shared by every row, so RefreshDetailView sets them once before
        /// any SetText call.
        /// </summary>
        private class FromToDelta
        {
            public static int breakthrough_count = 0;
            public static int level_from = 0;
            public static int level_to = 0;
            public static long ship_idx = 0;
            public string colName;
            public UILabel fromLabel;
            public UILabel toLabel;
            public UILabel deltaLabel;

            public void SetText()
            {
                // GetFinalValue takes a zero-based level index, hence the minus one. With
                // level_from 5 and level_to 7 the indices are 4 and 6, and values 120 and 135 give
                // the labels 120, 135 and [+15].
                int from = SelectQR.GetFinalValue(ship_idx, colName, level_from - 1, breakthrough_count);
                int to = SelectQR.GetFinalValue(ship_idx, colName, level_to - 1, breakthrough_count);
                int delta = to - from;

                fromLabel.text = from.ToString();
                toLabel.text = to.ToString();
                deltaLabel.text = "[+" + delta.ToString() + "]";

            }
        }

        /// <summary>
        /// NORMAL is 0 and GREATE is 1, and SUCCESS is another name for 1. Init tests only for
        /// NORMAL, so both of the other names get the great-success layout.
        /// </summary>
        public enum MODE
        {
            NORMAL, // 強化・懲罰
            GREATE, // 大成功
            SUCCESS = GREATE
        }

        /// <summary>
        /// Clip names in the View's Animation component. Each must exist there, because indexing
        /// compAnim with an unknown name yields no state and the wrapMode assignment then fails.
        /// </summary>
        const string NAME_OPEN_BASE = "CharGrowth_00";
        const string NAME_BASE_TO_DETAIL = "CharGrowth_01";
        const string NAME_DETAIL_TO_BASE = "CharGrowth_02";
        const string NAME_CLOSE_ON_BASE = "CharGrowth_03";
        const string NAME_CLOSE_ON_DETAIL = "CharGrowth_04";
        private MODE mode;
        private long uid;
        private long ship_idx;
        private int breakthrough_count;
        private int oldLevel;
        private int oldExp;
        private int newLevel;
        private int newExp;
        public int oldRequireNono;
        public DefaultAbility oldShipability;
        /// <summary>
        /// True while the base panel is showing. It is set on open and by the two panel-switch
        /// messages, and the close handler reads it to choose the clip.
        /// </summary>
        bool isBase = true;
        IDisposable closeTimer;
        private List<FromToDelta> datas = new List<FromToDelta>();
        private Animation compAnim;
        /// <summary>
        /// Looks up the child named View on every access, so each use pays for a Find; the result
        /// is null if the child is missing.
        /// </summary>
        private Transform View
        {
            get{ return transform.Find("View");}
        }
        private UIButton btnClose;
        private UIButton btnLearnMore;
        private UIButton btnLearnMoreCancel;
        [SerializeField]
        WarehouseCharItem charItem;
        [SerializeField] UILabel Label_Level;
        [SerializeField] UILabel Label_LevelUP;

        [SerializeField] UILabel Label_Power;
        [SerializeField] UILabel Label_Power_Plus;

        [SerializeField] UILabel Label_Durability;
        [SerializeField] UILabel Label_Durability_Plus;

        [SerializeField] UILabel Label_Atk_Autocannon_from;
        [SerializeField] UILabel Label_Atk_Autocannon_to;
        [SerializeField] UILabel Label_Atk_Autocannon_delta;
        [SerializeField] UILabel Label_Def_Autocannon_from;
        [SerializeField] UILabel Label_Def_Autocannon_to;
        [SerializeField] UILabel Label_Def_Autocannon_delta;
  
        [SerializeField] UILabel Label_Atk_Missile_from;
        [SerializeField] UILabel Label_Atk_Missile_to;
        [SerializeField] UILabel Label_Atk_Missile_delta;
        [SerializeField] UILabel Label_Def_Missile_from;
        [SerializeField] UILabel Label_Def_Missile_to;
        [SerializeField] UILabel Label_Def_Missile_delta;

        [SerializeField] UILabel Label_Atk_Torpedo_from;
        [SerializeField] UILabel Label_Atk_Torpedo_to;
        [SerializeField] UILabel Label_Atk_Torpedo_delta;
        [SerializeField] UILabel Label_Def_Torpedo_from;
        [SerializeField] UILabel Label_Def_Torpedo_to;
        [SerializeField] UILabel Label_Def_Torpedo_delta;


  
        [SerializeField] UILabel Label_Atk_Cannon_from;
        [SerializeField] UILabel Label_Atk_Cannon_to;
        [SerializeField] UILabel Label_Atk_Cannon_delta;
        [SerializeField] UILabel Label_Def_Cannon_from;
        [SerializeField] UILabel Label_Def_Cannon_to;
        [SerializeField] UILabel Label_Def_Cannon_delta;

        [SerializeField] UILabel Label_Atk_Laser_from;
        [SerializeField] UILabel Label_Atk_Laser_to;
        [SerializeField] UILabel Label_Atk_Laser_delta;
        [SerializeField] UILabel Label_Def_Laser_from;
        [SerializeField] UILabel Label_Def_Laser_to;
        [SerializeField] UILabel Label_Def_Laser_delta;
  
        [SerializeField] UILabel Label_ThreatLeve_from;
        [SerializeField] UILabel Label_ThreatLeve_to;
        [SerializeField] UILabel Label_ThreatLeve_delta;

        [SerializeField] UILabel Label_Typeability_from;
        [SerializeField] UILabel Label_Typeability_to;
        [SerializeField] UILabel Label_Typeability_delta;
        [SerializeField] UILabel Label_Hidingpower_from;
        [SerializeField] UILabel Label_Hidingpower_to;
        [SerializeField] UILabel Label_Hidingpower_delta;


        [SerializeField] UILabel Label_Speed_from;
        [SerializeField] UILabel Label_Speed_to;
        [SerializeField] UILabel Label_Speed_delta;
        [SerializeField] UILabel Label_MathAbility_from;
        [SerializeField] UILabel Label_MathAbility_to;
        [SerializeField] UILabel Label_MathAbility_delta;
        [SerializeField] UILabel Label_Nano_from;
        [SerializeField] UILabel Label_Nano_to;
        [SerializeField] UILabel Label_Nano_delta;
        [SerializeField] UILabel Label_luck_from;
        [SerializeField] UILabel Label_luck_to;
        [SerializeField] UILabel Label_luck_delta;
        [SerializeField] UILabel Label_Repair_from;
        [SerializeField] UILabel Label_Repair_to;
        [SerializeField] UILabel Label_Repair_delta;
        [SerializeField] UILabel Label_Accuracy_from;
        [SerializeField] UILabel Label_Accuracy_to;
        [SerializeField] UILabel Label_Accuracy_delta;
        [SerializeField] UILabel Label_Evasion_from;
        [SerializeField] UILabel Label_Evasion_to;
        [SerializeField] UILabel Label_Evasion_delta;
        [SerializeField] UILabel Label_Torque_from;
        [SerializeField] UILabel Label_Torque_to;
        [SerializeField] UILabel Label_Torque_delta;


        public System.Action onCloseEvent;
        [SerializeField]
        UIProgressBar uIProgressBar_power;
        [SerializeField]
        UIProgressBar uIProgressBar_durability;
        /// <summary>
        /// Subscriptions are bound with AddTo(this), so they end when this GameObject is destroyed.
        /// MessageBroker.Default is global, so every instance that has run Init reacts to the same
        /// messages.
        /// </summary>
        public void Init()
        {
            ButtonSetting();
            compAnim = View.GetComponent<Animation>();
            MessageBroker.Default.Receive<MsgOpen>().Subscribe(_x =>
            {
                uid = _x.uid;
                ship_idx = _x.ship_idx;
                breakthrough_count = _x.breakthrough_count;
                oldExp = _x.oldExp;
                newExp = _x.newExp;
                oldLevel = _x.oldLevel;
                newLevel = _x.newLevel;
                oldRequireNono = _x.oldRequireNono;
                oldShipability = _x.oldShipability;
                onCloseEvent = _x.onCloseEvent;

                if (closeTimer != null)
                    closeTimer.Dispose();
                
                // Opening always starts on the base panel, whatever panel was showing at the last
                // close.
                isBase = true;
                gameObject.SetActive(true);
                // ClampForever holds the clip's last frame after it ends, so the view stays in the
                // opened pose instead of snapping back.
                compAnim[NAME_OPEN_BASE].wrapMode = WrapMode.ClampForever;
                compAnim.Play(NAME_OPEN_BASE);
                mode = _x.Mode;

                if (_x.Mode == MODE.NORMAL)
                {
                    View.Find("Label_Title_Greatsuccess").gameObject.SetActive(false);
                    View.Find("Spr_GreatFrame").gameObject.SetActive(false);
                    View.Find("Label_Title_success").gameObject.SetActive(true);
                    View.Find("Spr_NormalFrame").gameObject.SetActive(true);           
                }
                else
                {
                    View.Find("Label_Title_Greatsuccess").gameObject.SetActive(true);
                    View.Find("Spr_GreatFrame").gameObject.SetActive(true);
                    View.Find("Label_Title_success").gameObject.SetActive(false);
                    View.Find("Spr_NormalFrame").gameObject.SetActive(false);
                }
                // Runs only after the fields above are copied, since both panels read them.
                Refresh();
            }).AddTo(this);

            MessageBroker.Default.Receive<MsgBaseToDetail>().Subscribe(_x =>
            {
                compAnim[NAME_BASE_TO_DETAIL].wrapMode = WrapMode.ClampForever;
                compAnim.Play(NAME_BASE_TO_DETAIL);
                isBase = false;
            }).AddTo(this);

            MessageBroker.Default.Receive<MsgDetailToBase>().Subscribe(_x =>
            {
                compAnim[NAME_DETAIL_TO_BASE].wrapMode = WrapMode.ClampForever;
                compAnim.Play(NAME_DETAIL_TO_BASE);
                isBase = true;
            }).AddTo(this);
            MessageBroker.Default.Receive<MsgClose>().Subscribe(_x =>
            {
                // The close clip must match the panel on screen, so the choice follows isBase.
                string str = NAME_CLOSE_ON_BASE;
                if (isBase == false)
                {
                    str = NAME_CLOSE_ON_DETAIL;
                }
                compAnim[str].wrapMode = WrapMode.ClampForever;
                compAnim.Play(str);
                // length is the clip's duration in seconds, so the hide waits for the whole clip
                // to play before it runs.
                float clipTime = compAnim[str].length;
                // This timer is bound by AddTo and cancelled by the next open, so it cannot hide a
                // new view. A second close before it fires runs the callback twice.
                closeTimer = Observable.Timer(TimeSpan.FromSeconds(clipTime)).Subscribe(_xx =>
                {
                    if (onCloseEvent != null)
                        onCloseEvent();
                    gameObject.SetActive(false);
                }).AddTo(this);
            }).AddTo(this);
            // Starts hidden. The MessageBroker subscriptions keep receiving while the object is
            // inactive, so a later MsgOpen can still show it.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The buttons do not change the view directly. They publish the same messages any other
        /// code can send, so the handlers in Init are the one place the animations run.
        /// ThrottleFirst passes the first click and drops further clicks for one second, which
        /// keeps a double tap from publishing two messages.
        /// </summary>
        private void ButtonSetting()
        {
            btnClose = View.Find("btn_Close").GetComponent<UIButton>();
            btnLearnMore = View.Find("btn_Learnmore").GetComponent<UIButton>();
            btnLearnMoreCancel = View.Find("btn_Learnmore_Cancel").GetComponent<UIButton>();
            btnClose.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new MsgClose());
            });
            btnLearnMore.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new MsgBaseToDetail());
            });
            btnLearnMoreCancel.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new MsgDetailToBase());
            });
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Fills the base panel. The item card gets the new level, and power and durability show
        /// the current total and its gain over oldShipability; for example, 800 before and 950 now
        /// shows 950 and 150.
        /// </summary>
        private void RefreshBaseView()
        {
            var data = new JObject();
            // Convert.ToInt32 throws OverflowException if ship_idx is outside the int range.
            data["ship_idx"] = System.Convert.ToInt32(ship_idx);
            data["uid"] = uid;
            data["level"] = newLevel;
            data["date"] = 0;
            data["breakthrough"] = breakthrough_count;

            charItem.Refresh(InfoListTabType.Ship, data);
            charItem.HideConditionIcon();

            // The totals are read at this moment, so the deltas are meaningful only if the manager
            // already holds the grown ship when MsgOpen arrives.
            DefaultAbility currentAbility = scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility(uid);
            long from_p = oldShipability.power;
            long to_p = currentAbility.power;
            long delta_p = to_p - from_p;

            long from_d = oldShipability.durability;
            long to_d = currentAbility.durability;
            long delta_d = to_d - from_d;

            Label_Level.text = "LV." + oldLevel.ToString();
            Label_LevelUP.text = "LV." + newLevel.ToString();
            Label_Power.text = to_p.ToString();
            Label_Power_Plus.text = delta_p.ToString();
            Label_Durability.text = to_d.ToString();
            Label_Durability_Plus.text = delta_d.ToString();
            // Both bars are set straight to full.
            uIProgressBar_power.value = 1.0f;
            uIProgressBar_durability.value = 1.0f;
        }

        /// <summary>
        /// The cast truncates toward zero before display, so 950.7 shows as 950.
        /// </summary>
        void onupdate_power(float v)
        {
            Label_Power.text = ((long)v).ToString();
        }

        void onupdate_durability(float v)
        {
            Label_Durability.text = ((long)v).ToString();
        }


        /// <summary>
        /// Fills the detail panel. Each row shows an old value from oldShipability, the current
        /// total and the difference in the form [+n].
        /// </summary>
        private void RefreshDetailView()
        {
            // Sets the shared statics that FromToDelta.SetText reads.
            FromToDelta.level_from = oldLevel;
            FromToDelta.level_to = newLevel;
            FromToDelta.ship_idx = ship_idx;
            FromToDelta.breakthrough_count = breakthrough_count;
            DefaultAbility ability = scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility(uid);

            Label_Atk_Autocannon_from.text = oldShipability.durability.ToString();
            Label_Atk_Autocannon_to.text = ability.durability.ToString();
            Label_Atk_Autocannon_delta.text = "[+" + (ability.durability - oldShipability.durability).ToString() + "]";

            Label_Def_Autocannon_from.text = oldShipability.attack_cannon.ToString();
            Label_Def_Autocannon_to.text = ability.attack_cannon.ToString();
            Label_Def_Autocannon_delta.text = "[+" + (ability.attack_cannon - oldShipability.attack_cannon).ToString() + "]";

            Label_Atk_Cannon_from.text = oldShipability.attack_laser.ToString();
            Label_Atk_Cannon_to.text = ability.attack_laser.ToString();
            Label_Atk_Cannon_delta.text = "[+" + (ability.attack_laser - oldShipability.attack_laser).ToString() + "]";

            Label_Def_Cannon_from.text = oldShipability.attack_torpedo.ToString();
            Label_Def_Cannon_to.text = ability.attack_torpedo.ToString();
            Label_Def_Cannon_delta.text = "[+" + (ability.attack_torpedo - oldShipability.attack_torpedo).ToString() + "]";

            Label_Atk_Laser_from.text = oldShipability.attack_missile.ToString();
            Label_Atk_Laser_to.text = ability.attack_missile.ToString();
            Label_Atk_Laser_delta.text = "[+" + (ability.attack_missile - oldShipability.attack_missile).ToString() + "]";

            Label_Def_Laser_from.text = oldShipability.operation.ToString();
            Label_Def_Laser_to.text = ability.operation.ToString();
            Label_Def_Laser_delta.text = "[+" + (ability.operation - oldShipability.operation).ToString() + "]";

            Label_Atk_Missile_from.text = oldShipability.avoid.ToString();
            Label_Atk_Missile_to.text = ability.avoid.ToString();
            Label_Atk_Missile_delta.text = "[+" + (ability.avoid - oldShipability.avoid).ToString() + "]";

            // The last row compares required nano: oldRequireNono from the message against the
            // value queried now for this ship and uid.
            int req = SQLMainLobbyQuery.GetRequireNano(ship_idx, uid);
            Label_Def_Missile_from.text = oldRequireNono.ToString();
            Label_Def_Missile_to.text = req.ToString();
            Label_Def_Missile_delta.text = "[+" + (req - oldRequireNono).ToString() + "]";

        }

        /// <summary>
        /// 各種項目を更新する
        /// </summary>
        private void Refresh()
        {
            // Base first, then detail. Each reads the fields copied from MsgOpen and queries the
            // current totals on its own.
            RefreshBaseView();
            RefreshDetailView();
        }

        private void OnClick_Reinforce()
        {
        }
    }

}
