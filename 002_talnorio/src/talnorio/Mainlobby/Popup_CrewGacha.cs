/*
 * Plays the crew gacha animation. Awake clones the gacha_box06 prefab under ObjView, takes its
 * PlayableDirector, and then waits for Msg_PlayCrewGacha. Each message starts a coroutine that
 * shows the view and plays the timeline. 2.5 seconds before the timeline's end, the coroutine
 * hides the view and forwards the opened packages in Msg_PopupOpen_OpenPackage, which
 * Popup_OpenPackage receives.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Playables;

namespace talnorio.Mainlobby
{
    public class Msg_PlayCrewGacha
    {
        public List<Store.OpenedPackage> listOpenedPackage;
    }

    public class Popup_CrewGacha : MonoBehaviour
    {
        private readonly string PATH_PREFAB_GACHA = "Prefabs/scene_mainlobby/Page_Shop/gacha_box06";

        [SerializeField]
        private GameObject ObjView;

        [SerializeField]
        private PlayableDirector TimelineGacha = null;

        private Coroutine Coroutine;

        private void Awake()
        {
            LoadPrefab();

            // 뽑기셕 뽑기를 요청받음
            MessageBroker.Default.Receive<Msg_PlayCrewGacha>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    Coroutine = StartCoroutine(PlayGacha(_x.listOpenedPackage));
                });
        }

        private void LoadPrefab()
        {
            GameObject Obj = (GameObject)Singleton<Global.Util.ResMgr>.Instance.Copy(PATH_PREFAB_GACHA, typeof(GameObject));
            // When ResMgr returns no object, TimelineGacha keeps its serialized value; if that is
            // null, PlayGacha stops at once and no package message is published.
            if (Obj == null)
            {
                return;
            }

            // Position and scale are reset after reparenting so the copy sits at ObjView's origin
            // at unit scale.
            Obj.transform.parent = ObjView.transform;
            Obj.transform.localPosition = Vector3.zero;
            Obj.transform.localScale = Vector3.one;

            TimelineGacha = Obj.GetComponentInChildren<PlayableDirector>();
        }

        /// <summary>
        /// 뽑기 연출 플레이
        /// </summary>
        private IEnumerator PlayGacha(List<Store.OpenedPackage> _ListOpenedPackage)
        {
            if (TimelineGacha == null)
            {
                yield break;
            }

            ObjView.SetActive(true);
            TimelineGacha.Play();

            // Example: with a 6-second timeline, the view is hidden and the package list published
            // after 3.5 seconds, without waiting for the final 2.5 seconds.
            yield return new WaitForSeconds((float)TimelineGacha.duration - 2.5f);
            ObjView.SetActive(false);

            MessageBroker.Default.Publish(new Msg_PopupOpen_OpenPackage()
            {
                listOpenedPackage = _ListOpenedPackage
            });
        }
    }
}
