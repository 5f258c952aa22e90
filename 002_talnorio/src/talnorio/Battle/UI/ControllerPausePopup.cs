/*
 * Opens or closes the pause popup's View in response to MsgOpenClose messages, and starts it
 * closed.
 */
using UnityEngine;
using UniRx;

namespace talnorio.Battle.UI
{
    public class ControllerPausePopup : MonoBehaviour
    {
        Transform View;

        void Awake()
        {
            // View is found once, and every method below assumes it was found.
            View = transform.Find("View");
            if (View == null)
            {
            }

            // Because the subscription is made in Awake, an open message that arrives before Start
            // is undone by the ClosePopup call in Start.
            MessageBroker.Default.Receive<MsgOpenClose>().TakeUntilDestroy(this).Subscribe(msg =>
            {
                if (msg.isOpen)
                {
                    OpenPopup();
                }
                else
                {
                    ClosePopup();
                }
            });
        }

        void Start()
        {
       
            ClosePopup();
        }

        void OpenPopup()
        {
            View.gameObject.SetActive(true);
                    
        }

        public void ClosePopup()
        {
            View.gameObject.SetActive(false);

        }

        void OnClosed()
        {
            View.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {

        }

        /** CLASS MSG */
        public class MsgOpenClose
        {
            public bool isOpen;
        }
    }
}
