/*
 * Wires the bottom bar of the user info page to its controller: one button asks for the Select
 * view, and a pair of toggle buttons switches the model between 2D and 3D while showing only the
 * button for the other mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;
using NUnit.Framework.Internal;

namespace talnorio.Mainlobby.UserInfoPage
{
    public class UserInfoPageBottom : MonoBehaviour
    {

        [SerializeField] private UIProgressBar goodfeeling;
        [SerializeField] private GameObject changeBtn;
        [SerializeField] private GameObject change2dBtn;
        [SerializeField] private GameObject change3dBtn;

        /// <summary>
        /// Assigned only by Init, which must be called before any click reaches the handlers below.
        /// </summary>
        private UserInfoPageMain ctrl;

        private void Awake()
        {
            // Clicks are ignored while the UIButton is disabled, and ThrottleFirst passes the
            // first click and drops the rest within 0.5 seconds, so a double tap acts once.
            changeBtn.OnClickAsObservable()
            .Where(_ => (changeBtn.GetComponent<UIButton>()).enabled)
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_x =>
            {
                ctrl.ChangeView(UserInfoPageMiddle.RType.Select);
            });

            change2dBtn.OnClickAsObservable()
            .Where(_ => (change2dBtn.GetComponent<UIButton>()).enabled)
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_x =>
            {
                // The 2D button requests M3D, then hides itself and shows the 3D button, so the
                // visible button offers the other mode.
                ctrl.ChangeModel(UserInfoPageMiddle.CType.M3D);
                change2dBtn.SetActive(false);
                change3dBtn.SetActive(true);
            });

            change3dBtn.OnClickAsObservable()
            .Where(_ => (change3dBtn.GetComponent<UIButton>()).enabled)
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_x =>
            {
                ctrl.ChangeModel(UserInfoPageMiddle.CType.M2D);
                change2dBtn.SetActive(true);
                change3dBtn.SetActive(false);
            });
        }

        public void Init(UserInfoPageMain _ctrl)
        {
            ctrl = _ctrl;
        }

        public void Refresh()
        {
        }



    }
}
