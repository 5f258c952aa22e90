/*
 * Drives one fleet tab button: a click publishes MsgFleetTabBtnClick carrying this tab's btnValue,
 * and every tab listens for the same message and shows its "texOn" highlight only when the value
 * matches. Init labels the Plus tab "+" and any other tab with a localized, one-based number.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using talnorio.Data;
using System;

namespace talnorio.Mainlobby
{
    public class TabBtnManager : MonoBehaviour
    {
        private UILabel labelBtnNum;
        private GameObject OnObj;

        [SerializeField]
        public FleetTabBtnValue btnValue = FleetTabBtnValue.None;

        public TabBtnManager()
        {
        }

        public void Awake()
        {
            if(labelBtnNum == null)
            {
                labelBtnNum = GetComponentInChildren<UILabel>();
            }
            if(OnObj == null)
            {
                OnObj = this.gameObject.Child("texOn");

            }
            // ThrottleFirst passes the first click and drops further clicks for 0.5 seconds.
            this.GetComponent<UIButton>().OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                var msg = new MsgFleetTabBtnClick();
                msg.btnValue = this.btnValue;
                msg.CallFromWarehouse = false;
                MessageBroker.Default.Publish(msg);
            });

            MessageBroker.Default.Receive<MsgFleetTabBtnClick>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    // Plus clicks leave the current highlight as it is.
                    if(_x.btnValue == FleetTabBtnValue.Plus)
                    {
                        return;
                    }
                    if(_x.btnValue == btnValue)
                    {
                        OnObj.SetActive(true);
                    }
                    else
                    {
                        OnObj.SetActive(false);
                    }
                });
        }
        public void Init()
        {
            // These repeat Awake's lookups, so Init works whichever of the two runs first.
            if (labelBtnNum == null)
            {
                labelBtnNum = GetComponentInChildren<UILabel>();
            }
            if (OnObj == null)
            {
                OnObj = this.gameObject.Child("texOn");
            }

            GetComponent<UISprite>().enabled = false;
            labelBtnNum.enabled = false;
            if (btnValue == FleetTabBtnValue.Plus)
            {
                labelBtnNum.text = "+";
            }
            else
            {
                var TEXT = Localization.Get("ui_1020", true);
                // Placeholder 0 gets btnValue + 1, so value 0 shows as tab 1.
                Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref TEXT, ((int)btnValue + 1).ToString());
                labelBtnNum.text = TEXT;
            }
            GetComponent<UISprite>().enabled = true;
            labelBtnNum.enabled = true;
        }
    }
}
