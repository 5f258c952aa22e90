/*
 * Drives the cooldown display of one skill button in battle. The fleet position from the attached
 * ControllerSkillBtn selects one of the player's live ships, and that ship's UID is cached on
 * first use. Start waits for ControllerShip entries, resolves the skill type for the button's
 * slot, and subscribes to cooldown, toggle-off and button-enabled changes. Once the battle begins
 * it also polls every frame for firing-angle availability and ship death. Cooldown messages fill a
 * radial gauge and a countdown label, a full-charge message switches to the ready state, and
 * DisableState resets everything to the inactive look.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

using DG.Tweening;

using talnorio.Global;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using talnorio.Battle.Skill;
using talnorio.Battle;
using talnorio.Mainlobby;
using System.Linq;

namespace talnorio.Battle.UI
{
    [RequireComponent(typeof(ControllerSkillBtn))]
    public class ViewCooltimer : MonoBehaviour
    {
        public class MsgAngleSubscribe
        {
            public string ShipUID;
            public SkillBase.SkillType SkillType;
            public bool canFire;
        }

        //  toggle끄기.
        public class MsgToggleOff
        {
            public string ShipUID;
            public SkillBase.SkillType SkillType;
        }

        #region Instances

        [SerializeField]
        private UILabel UILabelElapsedTime;

        [SerializeField]
        private UISprite Gauge;

        [SerializeField]
        private GameObject coolIconTimeObj;

        [SerializeField]
        private GameObject angleIconObj;

        #endregion Instances

        protected BattleData.Position position = BattleData.Position.NONE;
        private string shipUID = string.Empty;

        private Transform btnOn;
        /// <summary>
        /// True only when currCooltime equals totalCoolTime exactly. With the initial -1 and 0 the
        /// quotient is negative infinity, so the result is false.
        /// </summary>
        public bool IsCharged { get { return (currCooltime / totalCoolTime) == 1.0f; } }
        private float currCooltime = -1;
        private float totalCoolTime = 0;

        //------------------------------------
        private ControllerSkillBtn skillBtn;

        private SkillBase.SkillType SkillType = SkillBase.SkillType.NONE;

        private string ShipUID
        {
            get
            {
                // An empty result is stored too, so the lookup repeats until a live ship at this
                // position is found; after that the UID never changes.
                if (string.IsNullOrEmpty(shipUID))
                {
                    string strShipUID = string.Empty;
                    // fleet_pos is compared with the Position enum cast to int, so the enum values
                    // must match the slot numbers in the data.
                    JToken jdMyShipData = Singleton<StrToTacData>.Instance.shipData["my_ship"].FirstOrDefault(data => data.Value<int>("is_live") == 1 && data.Value<int>("fleet_pos") == (int)position);
                    if (jdMyShipData != null)
                    {
                        strShipUID = jdMyShipData.Value<string>("uid");
                    }

                    shipUID = strShipUID;
                }
                return shipUID;
            }
        }


        private void Awake()
        {
            btnOn = this.transform.FindIgnoreActive("btn_CharSkill00_on");
            skillBtn = GetComponent<ControllerSkillBtn>();
            // Position must be copied here before ShipUID is first read, because the lookup keys
            // on it.
            position = skillBtn.Position;
            UILabelElapsedTime.alpha = 0;
            UILabelElapsedTime.text = "0";
            if (Gauge != null)
            {
                Gauge.fillAmount = 1;
                Gauge.gameObject.SetActive(true);
            }
        }

        private void InitMsgRecv()
        {
            MessageBroker.Default.Receive<MsgToggleOff>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.ShipUID == this.ShipUID && _x.SkillType == SkillType)
                .Subscribe(_x =>
                {
                    UIToggle toggle = this.GetComponent<UIToggle>();
                    if (toggle)
                    {
                        toggle.value = false;
                    }
                });

            UIButton compBtn = this.GetComponent<UIButton>();
            // ObserveEveryValueChanged polls every frame and emits on change, so DisableState runs
            // on each switch to disabled, not on every frame.
            this.gameObject
                .ObserveEveryValueChanged(_x => compBtn.isEnabled)
                .Where(_x => !_x)
                .Subscribe(_x =>
                {
                    DisableState();
                });

            ControllerSkillBtn compSkillBtn = this.GetComponent<ControllerSkillBtn>();
            MessageBroker.Default.Receive<ControllerCooltimer.MsgCooltimeSubscribe>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.ToShipUID == this.ShipUID && _x.SkillType == SkillType && compSkillBtn.currBullet > 0)
                .Subscribe(_x =>
                {
                    // The ready overlay is hidden only near the start of a cooldown, when less
                    // than 1% has elapsed; for example, 0.05 of 10 gives 0.005.
                    if (btnOn != null && _x.currCooltime / _x.totalCoolTime < 0.01f)
                    {
                        btnOn.gameObject.SetActive(false);
                    }
                    coolIconTimeObj.SetActive(true);

                    angleIconObj.SetActive(false);

                    if (Gauge != null)
                    {
                        Gauge.gameObject.SetActive(true);
                        this.GetComponent<BoxCollider>().enabled = true;
                    }

                    this.totalCoolTime = _x.totalCoolTime;
                    this.currCooltime = _x.currCooltime;
                    this.UILabelElapsedTime.alpha = 1.0f;
                    this.OnUpdate(currCooltime);
                });

            // A message with currCooltime and totalCoolTime both equal to 1 also passes the filter
            // above. This handler turns that handler's icon and gauge changes into the ready
            // state.
            MessageBroker.Default.Receive<ControllerCooltimer.MsgCooltimeSubscribe>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.ToShipUID == this.ShipUID && _x.SkillType == SkillType && compSkillBtn.currBullet > 0 && _x.currCooltime == 1.0f && _x.totalCoolTime == 1.0f)
                .Subscribe(_x =>
                {
                    if (btnOn != null)
                    {
                        btnOn.gameObject.SetActive(true);
                    }

                    coolIconTimeObj.SetActive(false);
                    this.totalCoolTime = _x.totalCoolTime;
                    this.currCooltime = _x.currCooltime;
                    if (Gauge != null)
                    {
                        Gauge.gameObject.SetActive(false);
                    }
                });
        }

        private IEnumerator Start()
        {
            WaitForSeconds wait = new WaitForSeconds(0f);
            // Yields until ControllerShip has registered any ship; one registered ship is enough
            // to continue, even if it is not this button's ship.
            while (ControllerShip.table.Count == 0)
            {
                yield return wait;
            }

            ControllerShip ship = ControllerShip.table
                .Where(_x => _x.Key == this.ShipUID)
                .Select(_x => _x.Value)
                .FirstOrDefault();

            if (ship != null)
            {
                this.SkillType = ship.GetSkillType(this.skillBtn.sct);
            }
            else
            {
                // With no ship for this UID, the button gets the disabled look and no
                // subscriptions are made.
                this.DisableState();
                yield break;
            }

            this.InitMsgRecv();
            // The button starts disabled, and the first cooldown message re-enables the collider
            // and shows the countdown.
            this.DisableState();

            while (scene_battle.Instance.STATUS != scene_battle.Status.PLAYBATTLE)
            {
                yield return null;
            }

            if (ControllerShip.table.ContainsKey(this.ShipUID))
            {

                ControllerSkillBtn compSkillBtn = this.GetComponent<ControllerSkillBtn>();
                // Runs every frame while the ship is alive, the skill is charged and has bullets,
                // and the slot is skill01 or skill02. The angle icon shows when no firing angle is
                // available.
                Observable.EveryUpdate()
                    .TakeUntilDestroy(this)
                    .Where(_x => ship != null && ship.eState == ControllerShip.eSTATE.LIVE && !coolIconTimeObj.activeSelf && btnOn.gameObject.activeSelf && compSkillBtn.currBullet > 0 && SkillType != SkillBase.SkillType.NONE && (this.skillBtn.sct == ControllerShip.SkillColType.skill01_idx || this.skillBtn.sct == ControllerShip.SkillColType.skill02_idx))
                    .Subscribe(_x =>
                    {
                        if (ship.AvailableAngleCnt(SkillType) >= 1)
                        {
                            angleIconObj.SetActive(false);
                        }
                        else
                        {
                            angleIconObj.SetActive(true);
                        }
                    });


                // DisableState is called on every frame after the ship dies, not just once.
                Observable.EveryUpdate()
                    .TakeUntilDestroy(this)
                    .Where(_x => ship != null && ship.eState == ControllerShip.eSTATE.DEATH)
                    .Subscribe(_x =>
                    {
                        DisableState();
                    });

            }

            MessageBroker.Default.Receive<CameraSmoothFollow.MsgNewTarget>()
                .TakeUntilDestroy(this)
                .Subscribe(x =>
                {
                });
        }


        private void OnUpdate(float f)
        {
            // Remaining whole seconds, counted as truncation plus one; for example, total 10 and
            // current 3.4 give (int)6.6 + 1 = 7.
            int cooltimeAtUI = (int)(this.totalCoolTime - this.currCooltime) + 1;

            this.UILabelElapsedTime.text = string.Format("{0:0}", (cooltimeAtUI));
            if (Gauge)
            {
                // The gauge drains as the cooldown advances; for example, 3.4 of 10 gives 0.66.
                Gauge.fillAmount = 1 - (f / totalCoolTime);
            }
        }

        public void DisableState()
        {
            // Resets to the idle look: ready overlay and angle icon hidden, input blocked, gauge
            // full and label cleared.
            this.btnOn.gameObject.SetActive(false);
            angleIconObj.SetActive(false);
            this.GetComponent<BoxCollider>().enabled = false;
            this.Gauge.fillAmount = 1f;
            this.Gauge.gameObject.SetActive(true);
            this.UILabelElapsedTime.alpha = 0;
            this.UILabelElapsedTime.text = "0";
        }
    }
}
