/*
 * Shows a multiplier badge that fades in when NodeTurretBase reports a multiple of 2 or more, and
 * fades out otherwise.
 */
using UnityEngine;
using UniRx;

namespace talnorio.Battle.UI
{
    public class ControllerMultiplePower : MonoBehaviour
    {
        UILabel uiText;

        Transform View
        {
            get { return transform.FindIgnoreActive("View"); }
        }

        void Awake()
        {
            uiText = transform.Find("View/Label_SpeedInfo00/Label_SpeedInfo01").GetComponent<UILabel>();

            uiText.text = "1";

            View.gameObject.SetActive(false);


            Hide();

            MessageBroker.Default.Receive<NodeTurretBase.MsgMultiplyPower>().TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    // Values of 2 and up fade the badge in and anything lower fades it out. The
                    // label always takes the new number, so a 3 shows "3".
                    if (_x.multiple >= 2)
                    {
                        Show();
                    }
                    else
                    {
                        Hide();
                    }

                    uiText.text = _x.multiple.ToString();

                });
        }

        void Show()
        {
            View.gameObject.SetActive(true);
            TweenAlpha.Begin(View.gameObject, 0.5f, 1, 0);
        }

        void Hide()
        {
            // Only fades alpha to 0, and unlike the hidden state set in Awake, View stays active.
            TweenAlpha.Begin(View.gameObject, 0.5f, 0, 0);
        }


        // Use this for initialization
        void Start()
        {


        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
