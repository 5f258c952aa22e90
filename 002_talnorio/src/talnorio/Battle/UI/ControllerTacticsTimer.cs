/*
 * Runs a visible seconds countdown and reports when it runs out. A MsgPlay sets the length and
 * restarts the count. MsgPause, MsgResume and MsgAddSec change a running count but are dropped
 * while View is inactive. On each one-second tick of a UniRx interval, the current value is shown
 * and then decremented. When it reaches -1, the interval is disposed, the view fades out and
 * OnTimeOver is called. By default OnTimeOver asks scene_battle to check its finish condition.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Battle.UI
{
    public class ControllerTacticsTimer : MonoBehaviour
    {
        public static ControllerTacticsTimer inst = null;
        public GameObject prefab_time_bonusFX;
        const string prefab_time_bonusFX_filePath = "prefabs/scene_battle/fx/buff/prefab_Battle_buff_time_FX";

        bool isPause;
        private int MaxSec = 5; 
        UILabel uiLabel_time;
        System.IDisposable idis = null;
        public int currSec { get; private set; }
        TweenAlpha twa = null;


        public delegate void ONTIMEOVER();
        public ONTIMEOVER OnTimeOver;




        public class MsgResume
        {

        }
        public class MsgPause
        {

        }
        public class MsgAddSec
        {
            public int sec;
        }
        public class MsgPlay
        {
            public int MaxSec;
        }




        Transform View
        {
            get
            {
                return transform.Find("View");
            }
        }


        void Awake()
        {
            inst = this;

            OnTimeOver = defaultOnTimeOver;

            uiLabel_time = View.Find("Label_Time00").GetComponent<UILabel>();
            uiLabel_time.text = "00:00";

            MessageBroker.Default.Receive<MsgResume>().TakeUntilDestroy(this).Where(_x =>
            {
                var retv = View.gameObject.activeSelf == true;
                return retv;
            }).Subscribe(_x => {
                isPause = false;
            });

            MessageBroker.Default.Receive<MsgPause>().TakeUntilDestroy(this).Where(_x =>
            {
                var retv = View.gameObject.activeSelf == true;
                return retv;
            }).Subscribe(_x => {
                isPause = true;
            });

            MessageBroker.Default.Receive<MsgAddSec>().TakeUntilDestroy(this).Where(_x =>
            {
                var retv = View.gameObject.activeSelf == true;
                return retv;
            }).Subscribe(_x => {
                currSec += _x.sec;
                PlayFX();
            });

            // This message is accepted even while View is hidden, since RestartTimer itself
            // activates View.
            MessageBroker.Default.Receive<MsgPlay>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                isPause = false;
                MaxSec = _x.MaxSec;

                RestartTimer();
            });



            // Destroys the whole object, which ends every TakeUntilDestroy subscription here and
            // so stops the countdown for good.
            MessageBroker.Default.Receive<CheatMsg.MsgCheat_TimerStop>().TakeUntilDestroy(this).Subscribe(_x =>
            {

                Destroy(gameObject);
            });
        }


        IEnumerator Start()
        {
            // Keeps this fade-out tween so RestartTimer can reset it before fading back in.
            twa = TweenAlpha.Begin(View.gameObject, 0.5f, 0, 0);

            while (scene_battle.Instance.STATUS != scene_battle.Status.PLAYBATTLE)
            {
                yield return null;
            }



            // Only runs once the battle reaches PLAYBATTLE, and starts no ticking; the interval
            // begins only when RestartTimer is called.
            currSec = MaxSec;

        }

        void Refresh()
        {
            // Formats as minutes:seconds despite the name h, dropping whole hours. For example,
            // currSec 125 gives 125 % 3600 = 125, then 125 / 60 = 2 and 125 % 60 = 5, shown as
            // 2:05.
            var h = (currSec % 3600) / 60;
            var s = (currSec % 3600) % 60;

            uiLabel_time.text = string.Format("{0}:{1:00}", h, s);
        }

        void RestartTimer()
        {

            currSec = MaxSec;

            DestroyTimer();
            Refresh();

            View.gameObject.SetActive(true);
            if (twa != null)
            {
                twa.ResetToBeginning();
                twa = null;
            }
            TweenAlpha.Begin(View.gameObject, 0.5f, 1f, 0f);

            // With MaxSec 5, the label shows 0:05 at once and again on the first tick, then 0:04
            // on the second, down to 0:00 on the sixth tick. That sixth tick leaves currSec at -1
            // and ends the count, so time over comes about six seconds after the start. Paused
            // ticks are skipped rather than queued, so a pause just delays the end.
            idis = Observable
                .Interval(TimeSpan.FromSeconds(1))
                .TakeUntilDestroy(this)
                .Where(_ => currSec >= 0 && !isPause)
                .Subscribe(_ =>
                {
                    Refresh();
                    currSec -= 1;

                    if (currSec == -1)
                    {
                        DestroyTimer();

                        TweenAlpha.Begin(View.gameObject, 0.5f, 0, 0);

                        if( OnTimeOver != null)
                            OnTimeOver();
                    }
                });
        }

        void defaultOnTimeOver()
        {
            scene_battle.Instance.CheckFinishCondition();
        }

        /// <summary>
        /// Spawns the bonus effect as a child of View with a reset local transform. The prefab
        /// needs a ParticleSystem on its root object.
        /// </summary>
        void PlayFX()
        {
            var newFX_gobj = Instantiate(prefab_time_bonusFX);
            newFX_gobj.transform.parent = View;
            newFX_gobj.transform.localPosition = Vector3.zero;
            newFX_gobj.transform.localScale = Vector3.one;
            newFX_gobj.transform.localRotation = Quaternion.identity;


            ParticleSystem ps = newFX_gobj.GetComponent<ParticleSystem>();
            ps.Play(withChildren: true);
        }

        void DestroyTimer()
        {
            View.gameObject.SetActive(false);

            if (idis != null)
            {
                idis.Dispose();
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                RestartTimer();
            }

            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                DestroyTimer();
            }
        }

        void OnDestroy()
        {
            // Releases the bonus effect prefab path from ResMgr, but only when that singleton is
            // present.
            if (Singleton<talnorio.Global.Util.ResMgr>.Instance) {
                Singleton<talnorio.Global.Util.ResMgr>.Instance.Unload(prefab_time_bonusFX_filePath);
            }
        }
    }
}
