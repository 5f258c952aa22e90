/*
 * Phase-two panel. It fixes its phase index at 2 and, unlike phase one, binds the HP bars to the
 * enemy ship UID during Awake, before any coroutine runs. Start only waits for the post-cinematic
 * status and then runs the base start, which can hide the view.
 */
using System.Collections;
using System.Linq;

using UnityEngine;
using UniRx;
using Newtonsoft.Json.Linq;

namespace talnorio.Battle.UI
{
    public class ControllerPhaseInfo2 : ControllerPhaseInfoBase
    {
        public ControllerPhaseInfo2()
        {
        }

        protected override void Awake()
        {
            PhaseIndex = 2;
            base.Awake();

            // Because this runs in Awake, the UID lookup needs the StrToTacData ship data to be
            // loaded already.
            this.SetInfo();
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
        }


        private void SetInfo()
        {
            ControllerHPBar[] arrHPBar = View.GetComponentsInChildren<ControllerHPBar>();
            foreach (ControllerHPBar hpbar in arrHPBar)
            {
                hpbar.ShipUID = UID;
            }

            //수송선 부분. 
            string teamType = "enemy_ship";
            JToken enemyData = Singleton<StrToTacData>.Instance.shipData[teamType].FirstOrDefault(_x => _x.Value<int>("is_live") == 1 && _x.Value<int>("fleet_pos") == 0);
            if (enemyData != null)
            {
            }
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
