/*
 * Shows the wave reward popup. A MsgOpen carrying the reward fades the View in and counts the
 * label up from 0 to the reward. It then flies an icon along an iTween path, and the popup fades
 * out 5 seconds after opening. The steps are chained by callbacks: the finished fade-in calls
 * OnOpenComplete, and iTween's value tween calls onUpdate each step and onComplete_step1 at the
 * end. onComplete_step1 waits a second before DoFlyNano. OnCallbackCloseFinish runs once on the
 * next close fade and is then cleared.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UniRx;
using UniRx.Triggers;
using UnityEngine;
using talnorio.Global.UI;
using talnorio.databox;

namespace talnorio.Battle.UI
{
    public class ControllerWaveRewardPopup : MonoBehaviour
    {
        public class MsgOpen
        {
            public int reward;
        }

        public static Action OnCallbackCloseFinish = null;

        public GameObject prefab_flynano;
        public Transform trNanoIcon;
        public Transform trTargetUI;
        UILabel uiLabel;
        private int totalNano = 0;
        private int _nano = 0;


        Transform View
        {
            get
            {
                return transform.FindIgnoreActive("View");
            }
        }

        /// <summary>
        /// Invoked by name from iTween's onupdate with the running count, which reaches the label
        /// through the nano setter.
        /// </summary>
        void onUpdate(int v)
        {
            nano = v;
        }


        private void DoFlyNano()
        {
            var pathArr = iTweenPath.GetPath("path_flyicon");

            GameObject _obj = Instantiate(prefab_flynano);
            _obj.transform.parent = transform;
            // Starts at the path's first point in world space, matching the MoveTo below with
            // islocal false.
            _obj.transform.position = pathArr[0];
            _obj.transform.localRotation = Quaternion.identity;
            _obj.transform.localScale = Vector3.one;

            var tail = _obj.transform.Find("start_tail_00");
            PlayParticleFX(tail);

            var time = 1.5f;
            var delay = 0.5f;
            var destroyLost = 2.0f;

            iTween.MoveTo(_obj, iTween.Hash(
                "delay", delay,
                "time", time,
                "path", pathArr,
                "islocal", false
            ));

            var glow = _obj.transform.Find("end_glow");


            // The end glow plays when the move finishes, 0.5 + 1.5 = 2 seconds after spawn, and
            // the object is destroyed 2 seconds after that.
            StartCoroutine(PlayEndFX(delay + time, glow));

            Destroy(_obj, (time + delay+ destroyLost));


            // The size tweens start at once rather than after the 0.5 second move delay, taking
            // the widget to 60 by 60 over 1.5 seconds.
            TweenHeight.Begin(_obj.GetComponent<UIWidget>(), time, 60);
            TweenWidth.Begin(_obj.GetComponent<UIWidget>(), time, 60);



        }

        IEnumerator PlayEndFX(float delayTime, Transform target)
        {
            yield return new WaitForSeconds(delayTime);

            PlayParticleFX(target);
        }


        void PlayParticleFX(Transform target)
        {
            if (target == null)
                return;

            target.gameObject.SetActive(true);

            var particles = target.GetComponentsInChildren<ParticleSystem>();
            foreach (var ps in particles)
            {
                // Simulate(0) resets each system to its start before Play, so a system that was
                // already running starts over.
                ps.Simulate(0);
                ps.Play();
            }

        }


        void onComplete_step1()
        {
            // Timeline from open: the fade-in takes 0.5 s and the count ends at 1.5 s. This wait
            // ends at 2.5 s, the icon then moves from 3 s to 4.5 s, and the close starts at 5 s.
            Observable.Timer(TimeSpan.FromSeconds(1f)).Subscribe(_x =>{

                DoFlyNano();
                

            });


        }


        public void OnOpenComplete(UITweener tweener)
        {

            iTween.ValueTo(gameObject, iTween.Hash(
                "time", 1.0f,
                "from", 0,
                "to", totalNano,
                "onupdate", "onUpdate",
                "oncomplete", "onComplete_step1"
            ));

        }




        int nano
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

        void Awake()
        {
            var wave_reward_item = View.FindIgnoreActivePath("WaveReward_Item");
            var nanoLbl = wave_reward_item.FindIgnoreActivePath("Label_nanocount");

            uiLabel = nanoLbl.GetComponent<UILabel>();


            MessageBroker.Default.Receive<MsgOpen>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                totalNano = _x.reward;
                nano = 0;

                Open();

                Observable.Timer(TimeSpan.FromSeconds(5f)).TakeUntilDestroy(this).Subscribe(_xx =>
                {
                    Close();
                });
            });
        }


        void Start()
        {
            Close();
        }

        void Open()
        {
            View.gameObject.SetActive(true);
            TweenAlpha.Begin(View.gameObject, 0.5f, 1f, 0f).SetOnFinished(new EventDelegate(this, "OnOpenComplete"));
        }


        public void OnAnimFinish(UITweener tweener)
        {

            //"Callback on anim finish"
            if (OnCallbackCloseFinish != null)
            {
                OnCallbackCloseFinish();
                OnCallbackCloseFinish = null;
            }

            View.gameObject.SetActive(false);
        }

        void Close()
        {
            TweenAlpha.Begin(View.gameObject, 0.5f, 0f, 0f).SetOnFinished(new EventDelegate(this, "OnAnimFinish"));
        }


        void Update()
        {

        }
    }
}
