/*
 * Phase-one panel of the battle UI. It claims phase index 1, waits until the scene status reaches
 * AFTER_CINEMATIC, and runs the base start. It then points every HP bar under its view at the
 * enemy ship UID.
 */
using System.Collections;
using UnityEngine;
using UniRx;

using talnorio.Mainlobby;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace talnorio.Battle.UI
{
    public class ControllerPhaseInfo1 : ControllerPhaseInfoBase
    {
        public ControllerPhaseInfo1()
        {
        }

        protected override void Awake()
        {
            // This overrides any serialized value, so the panel answers only to MsgPhaseUI
            // messages that carry index 1.
            PhaseIndex = 1;
            base.Awake();
        }

        private void SetInfo()
        {
            ControllerHPBar[] arrHPBar = View.GetComponentsInChildren<ControllerHPBar>();
            foreach (ControllerHPBar hpbar in arrHPBar)
            {
                hpbar.ShipUID = UID;
            }
        }

        // Use this for initialization
        public override IEnumerator Start()
        {
            while (scene_battle.Instance.STATUS != scene_battle.Status.AFTER_CINEMATIC)
            {
                yield return null;
            }

            yield return StartCoroutine(base.Start());

            yield return new WaitForSeconds(0f);

            SetInfo();
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
