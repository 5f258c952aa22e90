/*
 * Shows the lose result popup with a scale-in, a title chosen by the loss type, and a random
 * failure voice from the player's fleet. It listens for MsgOpenClose from Start. Closing scales
 * the popup down and deactivates View once the tween's duration has passed.
 */
using UnityEngine;
using UniRx;

namespace talnorio.Battle.UI
{
    public class ControllerResultLose : MonoBehaviour
    {
        Transform View;

        void Awake()
        {
            View = transform.Find("View");
            if (View == null)
            {
            }

        }

        void Start()
        {
            MessageBroker.Default.Receive<MsgOpenClose>().TakeUntilDestroy(this).Subscribe(msg =>
            {
                if (msg.isOpen)
                {
                    OpenPopup(msg);
                }
                else
                {
                    ClosePopup();
                }
            });
        }

        void OpenPopup(MsgOpenClose msg)
        {
            View.gameObject.SetActive(true);
            var title = transform.Find("View/Label_reward01");
            // BATTLE uses the localization key ui_1284, and TIMEOUT uses ui_1285.
            title.GetComponent<UILocalize>().key = msg.eType == MsgOpenClose.eTYPE.BATTLE ? 
                "ui_1284" : 
                "ui_1285";

            // Scale starts at 0.05 and grows to 1 over 0.25 s.
            transform.localScale = new Vector3(0.05f, 0.05f, 1);

            TweenScale.Begin(gameObject, 0.25f, Vector3.one);

            PlaySound();
        }

        public class MsgOpenClose
        {
            public enum eTYPE
            {
                BATTLE = 0,
                TIMEOUT,
            };

            public bool isOpen;
            public eTYPE eType;
        }

        public void ClosePopup()
        {
            var duration = 0.25f;

            transform.localScale = Vector3.one;
            TweenScale.Begin(gameObject, duration, new Vector3(0.05f, 0.05f, 1));


            // Invoke uses the same duration, so View is deactivated as the shrink ends. Invoke
            // calls OnClosed by name, so the method name must stay as it is.
            Invoke("OnClosed", duration);


        }

        void OnClosed()
        {
            View.gameObject.SetActive(false);
        }

        void PlaySound()
        {
   
            // The battle payload is JSON, and the ship list comes from the first entry of
            // strategy.my_fleet.
            var data = Newtonsoft.Json.Linq.JToken.Parse(databox.Core.data["battle"].Value);
            var shipCategory = data["strategy"]["my_fleet"][0]["ship_info"] as Newtonsoft.Json.Linq.JArray;
            // Integer Random.Range excludes the upper bound, so with 3 ships the index is 0, 1 or
            // 2.
            var random = Random.Range(0, shipCategory.Count);
            var shipindex = shipCategory[random].Value<int>("idx");

            // Queries the three stage_fail columns for that ship idx and publishes the query with
            // randomResult set.
            var query = "select stage_fail1, stage_fail2, stage_fail3 from voice_info where idx = '" +shipindex  + "'";
            MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql {query = query , randomResult = true});
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
