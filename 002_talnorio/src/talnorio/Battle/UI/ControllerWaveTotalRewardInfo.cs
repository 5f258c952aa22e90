/*
 * Shows the running total of nanometal reward during a battle. Start waits for the battle scene to
 * exist. Each time the scene status becomes PLAYBATTLE, the panel opens for battle type 2, seeding
 * the label with the sum of rewards from earlier stages, and hides otherwise. A MsgRefresh sets a
 * new target, and an iTween value tween counts the label from the current value to that target
 * over one second, calling onUpdate and onComplete by name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UniRx;

namespace talnorio.Battle.UI
{
    public class ControllerWaveTotalRewardInfo : MonoBehaviour
    {
        /// <summary>
        /// Awake sets this to the latest instance, so a second object replaces the first.
        /// </summary>
        public static ControllerWaveTotalRewardInfo instance = null;

        /// <summary>
        /// message class
        /// </summary>
        /// 
        public class MsgRefresh
        {
            public int nanometal;
        }

        private UILabel uiLabel;

        private int _nano;
        public int targetNano;

        public ControllerWaveTotalRewardInfo()
        {
        }

        private Transform View
        {
            get
            {
                return this.transform.Find("view");
            }
        }

        private void Awake()
        {
            instance = this;

            // Every Nano assignment writes to this label, so Awake must run before any value is
            // set.
            uiLabel = View.Find("Spr_Reward00/Label_Reward01").GetComponent<UILabel>();
        }

        #region animation

        private int Nano
        {
            get
            {
                return _nano;
            }
            set
            {
                _nano = value;
                uiLabel.text = _nano.ToString();
            }
        }


        /// <summary>
        /// The iTween hash names this as onupdate; iTween invokes it by method name with each
        /// interpolated int, so renaming it stops the count animation.
        /// </summary>
        private void onUpdate(int v)
        {
            this.Nano = v;
        }

        private void onComplete()
        {
            // Snaps to the exact target when the tween ends, so the label finishes on targetNano.
            this.Nano = this.targetNano;
        }
        #endregion

        /// <summary>
        /// start
        /// </summary>
        private IEnumerator Start()
        {
      

            while (scene_battle.Instance == null)
            {
                yield return null;
            }
            // ObserveEveryValueChanged emits only when the status changes, so OpenCondition runs
            // each time the status becomes PLAYBATTLE, not on every frame.
            this.gameObject
                .ObserveEveryValueChanged(_x => scene_battle.Instance.STATUS)
                .TakeUntilDestroy(this)
                .Where(_x => _x == scene_battle.Status.PLAYBATTLE)
                .Subscribe(_x =>
                {
                    OpenCondition();

                });

            this.Nano = 0;

            MessageBroker.Default.Receive<MsgRefresh>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    this.targetNano = _x.nanometal;
                    iTween.ValueTo(this.gameObject, iTween.Hash(
                    "time", 1f,
                    "from", Nano,
                    "to", this.targetNano,
                    "onupdate", "onUpdate",
                    "oncomplete", "onComplete"
                  ));

                });
        }

        private int SumAllReward()
        {
            JObject jObject = JObject.Parse(databox.Core.data["battle"].Value);
            int iStageIndex = jObject.Value<int>("stage_idx");

            int iNano = 0;
            try
            {
                // Sums reward1_count over every infinitestage_info row whose idx is below the
                // current stage_idx; any exception from the query or the sum gives 0.
                int[] arr = SelectQR.QR<int>("reward1_count", "infinitestage_info", string.Format(" idx < {0}", iStageIndex));
                iNano = arr.Sum();
            }
            catch (System.Exception)
            {
                iNano = 0;
            }
            return iNano;
        }

        //이게 계산해 둔 것(날리먹을 일 없다.)
        private int SumAllReward_new()
        {
            JToken currentJson = JObject.Parse(databox.Core.data["challenge"].Value);
            JToken infinitestageJson = currentJson["infinite"];
            int iNano = infinitestageJson["total_nanomaterial"].Value<int>();
            return iNano;
        }

        private void OpenCondition()
        {
            JObject jObject = JObject.Parse(databox.Core.data["battle"].ToString());
            int type = jObject.Value<int>("type");
            // Only battle type 2 shows the panel. The seeded total also becomes targetNano, so a
            // later refresh tweens from it.
            if (type == 2)
            {
                View.gameObject.SetActive(true);
                this.Nano = SumAllReward();
                this.targetNano = this.Nano;
            }
            else
            {
                View.gameObject.SetActive(false);
            }
        }
        // Update is called once per frame
        void Update()
        {
        }
    }
}
