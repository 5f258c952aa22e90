/*
 * Drives the research confirmation panel of the skill lab. It shows the held count of item 110017,
 * the cost of the current selection and an OK button whose enabled state decides whether clicks
 * get through. Init wires the buttons to a SkillMiddle controller, which receives start-research
 * and back-to-selection requests. Every show or hide path resets the OK button to disabled with a
 * cost of 0, so an earlier selection never carries over.
 */
using arpeggio.net;
using arpeggio.net.protocol;
using talnorio.databox;
using talnorio.Global.UI;
using talnorio.Global.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby.SkillLab
{
    public class SkillResarchStateFrame : MonoBehaviour
    {
        [SerializeField]
        UILabel materialCtnLabel;
        [SerializeField]
        GameObject basicBtnObj;
        [SerializeField]
        GameObject bInfoOpenBtn;
        [SerializeField]
        GameObject bInfoCloseBtn;
        [SerializeField]
        GameObject bOkBtn;
        [SerializeField]
        GameObject bAdjustBtn;
        [SerializeField]
        GameObject bSelectBtn;
        [SerializeField]
        GameObject statusPopObj;
        [SerializeField]
        GameObject changeBtnObj;
        [SerializeField]
        GameObject cOkBtn;
        [SerializeField]
        GameObject cCancel;
        [SerializeField]
        GameObject skillResarchStateInfo;
        [SerializeField]
        UILabel costLabel;

        SkillMiddle ctrl;

        public void Init(SkillMiddle _ctrl)
        {
            ctrl = _ctrl;

            //개발력 정보창 관련
            bInfoOpenBtn.OnClickAsObservable()
                .Where(_ => bInfoOpenBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_ =>
                {
                    statusPopObj.SetActive(true);
                });

            bInfoCloseBtn.OnClickAsObservable()
                .Where(_ => bInfoCloseBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_ =>
                {
                    statusPopObj.SetActive(false);
                });

            //이펙트 팝업창 관련
            cOkBtn.OnClickAsObservable()
                .Where(_ => cOkBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_ =>
                {
                    ctrl.OnStartResearch();
                });

            cCancel.OnClickAsObservable()
                .Where(_ => cCancel.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_ =>
                {
                    ctrl.OnSkillSelectView();
                });
        }

        public void Reload()
        {
            JObject obj = JObject.Parse(Core.data["item_storage"].Value);

            // Sums count over every material entry with idx 110017, so duplicate stacks add up;
            // with no such entry the sum is 0.
            int ctn = (int)(obj["material"]["list"] as JArray).Where(data => data.Value<int>("idx") == 110017).Sum(data => data.Value<int>("count"));
            materialCtnLabel.text = ctn.ToString();
        }

        /// <summary>
        /// isVisible both tints and enables the button, and the cost label is updated in either
        /// case.
        /// </summary>
        public void SetActiveOkBtn(bool isVisible, int cost)
        {
            if (isVisible)
            {
                cOkBtn.GetComponent<UISprite>().color = Color.white;
                cOkBtn.GetComponent<UIButton>().enabled = true;
            }
            else
            {
                cOkBtn.GetComponent<UISprite>().color = Color.gray;
                cOkBtn.GetComponent<UIButton>().enabled = false;
            }

            costLabel.text = cost.ToString();
        }

        public void Show()
        {
            gameObject.SetActive(true);
            GetComponent<TweenPosition>().PlayForward();
            SetActiveOkBtn(false, 0);
        }

        public void Hide()
        {
            // Only plays the tween backwards and leaves the object active, unlike HideImmediately.
            GetComponent<TweenPosition>().PlayReverse();
            SetActiveOkBtn(false, 0);
        }

        public void ShowImmediately()
        {
            gameObject.SetActive(true);
            // Jumps straight to the tween's end position instead of animating, so the panel ends
            // up where Show would leave it.
            gameObject.transform.localPosition = GetComponent<TweenPosition>().to;
            SetActiveOkBtn(false, 0);
        }

        public void HideImmediately()
        {
            gameObject.SetActive(false);
            // Deactivates first and then snaps back to the tween's start, so a later Show animates
            // from the same origin.
            gameObject.transform.localPosition = GetComponent<TweenPosition>().from;
            SetActiveOkBtn(false, 0);
        }
    }
}
