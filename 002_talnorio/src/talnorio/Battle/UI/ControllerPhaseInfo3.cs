/*
 * Phase-three panel that shows the damage the enemy ship has taken. After one frame it binds the
 * HP bars to the ship UID, then listens for HP bar messages about that ship.
 */
using System.Collections;
using System.Linq;

using UnityEngine;
using UniRx;

using Newtonsoft.Json.Linq;


namespace talnorio.Battle.UI
{
    public class ControllerPhaseInfo3 : ControllerPhaseInfoBase
    {

        #region Instances

        public UILabel uiLabelAccumDmg;

        #endregion

        public ControllerPhaseInfo3()
        {
        }

        protected override void Awake()
        {
            PhaseIndex = 3;
            base.Awake();
        }


        // Use this for initialization
        public override IEnumerator Start()
        {

            // The base start runs up to its first yield right here but is not awaited.
            StartCoroutine(base.Start());

            yield return null;

            SetUID();

            MessageBroker.Default.Receive<ControllerHPBar.MsgHPBar>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.ShipUID == UID)
                .Subscribe(_x =>
                {
                    // Damage is MAXHP minus HP; for example, 1000 and 640 show 360.
                    this.uiLabelAccumDmg.text = string.Format("{0}", _x.MAXHP - _x.HP);
                });
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
