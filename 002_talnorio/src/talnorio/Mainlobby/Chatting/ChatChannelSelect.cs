/*
 * Popup for choosing a chat channel: the player types a 4-digit number or asks for the -1 join,
 * and each choice becomes a join request to the connector. Results come back as MsgOnJoin broker
 * messages, and OnJoin pads the id, shows it, tells the owning ChatListChannel to switch and hides
 * the view. Init must run before a join result arrives, because OnJoin calls into ctrl. When the
 * chat server connection comes up, the channel in the input is joined again.
 */
using System;


using UnityEngine;

using UniRx;
using UniRx.Triggers;

using arpeggio.net;

using BestHTTP.SocketIO.Events;
using BestHTTP.SocketIO;

using Newtonsoft.Json.Linq;

namespace talnorio.Mainlobby.Chatting
{
    public class ChatChannelSelect : MonoBehaviour
    {
        [SerializeField]
        GameObject closeBtn;

        [SerializeField]
        GameObject okBtn;

        [SerializeField]
        GameObject randomBtn;

        public UIInput uiInput;

        [SerializeField]
        UILabel channelLabel;

        public Transform View
        {
            get
            {
                return transform.Find("obj_p_view");
            }
        }

        ChatListChannel ctrl;

        private TouchScreenKeyboard keyboard;

        /// <summary>
        /// Accepts exactly four digits: "0042" passes, while "42" and "12a4" fail.
        /// </summary>
        bool Check4Number(string value)
        {
            if(value.Length == 4 && System.Text.RegularExpressions.Regex.IsMatch(value, "^[0-9]{4}$"))
            {
                return true;
            }

            return false;
        }

        public class MsgOnJoin
        {
            public JsonObject resJson;
        }

        private void OnJoin(JsonObject resJson)
        {
            string channel = resJson["channelId"].ToString();
            // Left-pads with zeros so the id always shows as four digits, e.g. 7 becomes "0007".
            channel = channel.PadLeft(4, '0');

            channelLabel.text = channel;

            ctrl.ChangeChannel(channel);

            View.gameObject.SetActive(false);

            // Writing the id back to the input makes a later OK press see it equal to the label
            // and just close the popup.
            uiInput.value = channel;
        }

        void Awake()
        {
            var __ = MessageBroker.Default.Receive<MsgOnJoin>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    OnJoin(_x.resJson);
                })
                ;
            // OK joins only when the typed text differs from the current channel and is four
            // digits. An invalid entry reselects the input, and an unchanged one closes the popup.
            // Clicks within 0.5 s of an accepted click are dropped.
            var join = okBtn.OnClickAsObservable()
				.Where(_ => okBtn.GetComponent<UIButton>().enabled == true)
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_ => {
                    if (channelLabel.text != uiInput.value)
                    {
                        if(Check4Number(uiInput.value) == true)
                        {
                            Connector.instance.join(new JsonObject(){
                                {"channelId", uiInput.value}
                            });
                        }
                        else
                        {
                            OnFail4Number();
                            return;
                        }
                            
					}
					else {
                        View.gameObject.SetActive(false);
					}
				});

            var close = closeBtn.OnClickAsObservable()
				.Where(_ => closeBtn.GetComponent<UIButton>().enabled == true)
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_ => {
					View.gameObject.SetActive(false);
				});

            var random = randomBtn.OnClickAsObservable()
				.Where(_ => randomBtn.GetComponent<UIButton>().enabled == true)
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_ => {
                    // Sends the same -1 join that JoinToRandomChannel sends.
                    Connector.instance.join(new JsonObject(){
						{"channelId", -1}
                    });
				});
            
            // On connection to the chat server, rejoins whatever channel is in the input; an empty
            // input skips the join.
            Connector.instance.waitForConnectionWithChatServer((socket, packet, args) =>
            {
                if(uiInput.value.Length > 0)
                {
                    Connector.instance.join(new JsonObject(){
                        {"channelId", uiInput.value}
                    });
                }
            });
        }

		void Start () {
            
		}

        public void Init(ChatListChannel _ctrl)
        {
            // With the label cleared, the first OK press with any valid number counts as a change.
            ctrl = _ctrl;

            channelLabel.text = string.Empty;
        }

        public void Reflesh(string _channel)
        {
            channelLabel.text = _channel;
        }

        public void OnSubmit()
        {
            
        }

        public void JoinToRandomChannel()
        {
            Connector.instance.join(new JsonObject() 
            {
				{"channelId", -1}
            });
        }

        private void OnFail4Number()
        {
            uiInput.isSelected = true;
        }
    }
}
