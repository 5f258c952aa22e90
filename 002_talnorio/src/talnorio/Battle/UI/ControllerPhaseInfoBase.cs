/*
 * Shared base for the battle phase panels. Each panel owns a child named view and shows it only
 * while the latest MsgPhaseUI names its PhaseIndex, hiding it for any other index. The enemy ship
 * UID is looked up lazily from StrToTacData and cached, and SetUID pushes it into every
 * ControllerHPBar under the view. Start hides the view at once except in raid mode, and subclasses
 * set PhaseIndex before they call base.Awake.
 */
using System.Linq;
using System.Collections;
using UnityEngine;
using UniRx;

using talnorio.Mainlobby;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using talnorio.Global;

namespace talnorio.Battle.UI
{
    public class ControllerPhaseInfoBase : MonoBehaviour
    {

        #region message class

        /// <summary>
        /// Every panel receives this message through MessageBroker, so one message opens the
        /// matching panel and closes all the others.
        /// </summary>
        public class MsgPhaseUI
        {
            public int phaseIndex;
        }

        #endregion

        private string _uid = string.Empty;

        [SerializeField]
        protected int PhaseIndex;


        /// <summary>
        /// ship uid
        /// </summary>
        protected string UID
        {
            get
            {
                // The lookup repeats on every get until a live enemy at fleet position 0 is found.
                // Once cached, the UID is never refreshed, even if that ship later dies.
                if (string.IsNullOrEmpty(_uid))
                {
                    string teamType = "enemy_ship";
                    JToken enemyData = Singleton<StrToTacData>.Instance.shipData[teamType].FirstOrDefault(_x => _x.Value<int>("is_live") == 1 && _x.Value<int>("fleet_pos") == 0);
                    if (enemyData != null)
                    {
                        _uid = enemyData["uid"].Value<string>();
                    }
                }

                return _uid;
            }
        }

        /// <summary>
        /// UI view
        /// </summary>
        protected Transform View
        {
            get
            {
                // The child is searched on every access, only among direct children, and the
                // result is null if no child is named view.
                return this.gameObject.transform.Find("view");
            }
        }


        protected virtual void Awake()
        {
            MessageBroker.Default.Receive<MsgPhaseUI>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.phaseIndex == PhaseIndex)
                .Subscribe(_x =>
                {
                    DoOpen();
                });

            MessageBroker.Default.Receive<MsgPhaseUI>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.phaseIndex != this.PhaseIndex)
                .Subscribe(_x =>
                {
                    DoClose();
                });
        }

        protected virtual void DoOpen()
        {
            View.gameObject.SetActive(true);
        }

        protected virtual void DoClose()
        {
            View.gameObject.SetActive(false);
        }


        protected void SetUID()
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


        public virtual IEnumerator Start()
        {
            // Outside raid mode the panel starts hidden until a phase message opens it; in raid
            // mode the view keeps its scene state.
            if (scene_battle.Instance.CurrGameMode != EChapterSpecies.BattleRaid)
            {
                View.gameObject.SetActive(false);
            }

            yield return null;
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
