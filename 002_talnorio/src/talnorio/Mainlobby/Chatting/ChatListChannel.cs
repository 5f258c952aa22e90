/*
 * Channel chat panel that sends the player's text to the chat server and lays out received
 * messages and channel notices as a bottom-anchored scrolling list. Text from the on-screen
 * keyboard, the send button or a web input message is cut to the configured length, run through
 * the per-language forbidden-word list, then sent. Received messages arrive through a MsgChat
 * broker signal that drains the connector's queue. Each shown item is kept in msgList, and
 * ChattingListUpdate repositions all of them after every addition. Init joins with channel id -1
 * and hooks up the buttons and the channel popup.
 */
using System.Collections.Generic;

using UnityEngine;

using System;
using System.Linq;

using UniRx;
using UniRx.Triggers;

using talnorio.Mainlobby.uc;
using talnorio.Battle;
using arpeggio.net;

using Newtonsoft.Json.Linq;

namespace talnorio.Mainlobby.Chatting
{
    public class ChatListChannel : UCInfoViewItem<ViewType>
    {

        public Transform View
        {
            get
            {
                return transform.Find("view");
            }
        }

        [SerializeField]
        private UILabel curChannelLabel;
        [SerializeField]
        private GameObject channelBtn;
        [SerializeField]
        private GameObject channelPopup;

        [SerializeField]
        private GameObject scrollObj;

        [SerializeField]
        private UILabel cutMsgLabel;

        [SerializeField]
        private GameObject startChatBtn;

        [SerializeField]
        private GameObject sendBtn;

        /// <summary>
        /// The newest item is last; ChattingListUpdate walks the list in reverse to stack items
        /// upward.
        /// </summary>
        List<GameObject> msgList = new List<GameObject>();

        string myNickName = string.Empty;

        private bool isWebNativeDialog = false;

        /// <summary>
        /// Loaded in Start from common_info 'chat_text_limit'; until then it holds the int default
        /// of 0.
        /// </summary>
        private int inputMaxCnt;

        /// <summary>
        /// Filled in Start from slang_text_list for the current localization language; each match
        /// is replaced by forbiddenWord.
        /// </summary>
        protected List<string> forbiddenWordList = new List<string>();
        private string forbiddenWord = string.Empty;

        void Start () {
            // Any MsgChat, whatever its content, triggers a full drain of pending messages.
            var _ = MessageBroker.Default.Receive<MsgChat>()
				.TakeUntilDestroy(this)
				.Subscribe(_x => {
                    PeekAllMsg();
				})
				;

            var web = MessageBroker.Default.Receive<MsgReceiveMessageFromWeb>()
                .Where(_x => scene_mainlobby.InputTypeFromWeb == scene_mainlobby.InputType.FromChatting)
				.TakeUntilDestroy(this)
				.Subscribe(_x => {
                    startChatBtn.GetComponent<UIInput>().value = _x.msg;
                    cutMsgLabel.text = _x.msg;
                    
                    if(inputMaxCnt < cutMsgLabel.text.Length)
                    {
                        // Keeps inputMaxCnt - 1 characters: with a limit of 100, a 120-character
                        // text becomes 99 characters.
                        cutMsgLabel.text = cutMsgLabel.text.Substring(0, inputMaxCnt - 1);
                    }

                    // Each listed word is replaced everywhere with forbiddenWord, one word at a
                    // time in list order.
                    forbiddenWordList.ForEach(word =>
                    {
                        cutMsgLabel.text = cutMsgLabel.text.Replace(word, forbiddenWord);
                    });

                    SendMsgToServer(cutMsgLabel.text);

                    startChatBtn.GetComponent<UIInput>().value = string.Empty;
                    cutMsgLabel.text = string.Empty;
				})
				;

            DataTable res = Singleton<SqliteDBMgr>.Instance.Execute("SELECT value FROM common_info WHERE title = 'chat_text_limit'");
            inputMaxCnt = System.Int32.Parse(res[0]["value"].ToString());

            // The selected column is named after the current localization language, so the list
            // follows the player's language.
            res = Singleton<SqliteDBMgr>.Instance.Execute("SELECT " + Localization.language + " FROM slang_text_list");
            foreach(DataRow item in res.Rows)
            {
                forbiddenWordList.Add(item[Localization.language].ToString());
            }

            // This is the single replacement string, read from ui_text 'slang_filter_text' in the
            // same language column.
            res = Singleton<SqliteDBMgr>.Instance.Execute("SELECT " + Localization.language + " AS word FROM ui_text WHERE code = 'slang_filter_text'");
            forbiddenWord = res[0]["word"].ToString();
        }

        private void OnEnable()
        {
            // 전송 버튼 비활성 해제슈 ㅠㅠ
            startChatBtn.GetComponent<BoxCollider>().enabled = true;

            // Clears any leftover draft each time the panel becomes active.
            startChatBtn.GetComponent<UIInput>().value = string.Empty;
            cutMsgLabel.text = string.Empty;
        }

        private void OnDisable()
        {
            
        }

        /// <summary>
        /// Set only while a keyboard opened by the chat button is pending. SendMsgToServer clears
        /// it, so Update sends each finished input once.
        /// </summary>
        private TouchScreenKeyboard keyboard;
        void Update()
        {
            if (keyboard != null)
            {
                // Polled every frame; done turns true once editing on the keyboard has finished.
                if (keyboard.done == true)
                {
                    if(inputMaxCnt < keyboard.text.Length)
                    {
                        keyboard.text = keyboard.text.Substring(0, inputMaxCnt - 1);
                    }

                    cutMsgLabel.text = keyboard.text;

                    forbiddenWordList.ForEach(word =>
                    {
                        cutMsgLabel.text = cutMsgLabel.text.Replace(word, forbiddenWord);
                    });

                    SendMsgToServer(cutMsgLabel.text);
                }
            }
        }

        public override void Init(UCInfoView<ViewType> _ctrl, ViewType _type)
        {
            // Joins with -1 as soon as the panel is set up, the same id that the popup's random
            // button sends.
            Connector.instance.join(new JsonObject(){
				{"channelId", -1}
            });

            JToken account = JToken.Parse(databox.Core.data["account"].Value);
            myNickName = account.Value<string>("nickname");

            var channel = channelBtn.OnClickAsObservable()
				.Where(_ => channelBtn.GetComponent<UIButton>().enabled == true)
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(btn => {
                    // Passes the current channel to the popup so that its OK button can tell
                    // whether the typed choice changed.
                    channelPopup.GetComponent<ChatChannelSelect>().View.gameObject.SetActive(true);
                    channelPopup.GetComponent<ChatChannelSelect>().Reflesh(curChannelLabel.text);
				});

            var chat = startChatBtn.OnClickAsObservable()
                .Where(_ => startChatBtn.GetComponent<UIInput>().enabled == true)
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(btn =>
                {
                    // Shows the backdrop first; SendMsgToServer hides it again when the text is
                    // sent.
                    KeyboardBackScreen.Show();

                    keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
                });

            var sendChat = sendBtn.OnClickAsObservable()
                .Where(_ => sendBtn.GetComponent<UIButton>().enabled == true)
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(btn =>
                {
                    // Cuts to the limit and filters before sending, then clears both the input and
                    // the label.
                    if(inputMaxCnt < cutMsgLabel.text.Length)
                    {
                        cutMsgLabel.text = cutMsgLabel.text.Substring(0, inputMaxCnt - 1);
                    }
                    
                    forbiddenWordList.ForEach(word =>
                    {
                        cutMsgLabel.text = cutMsgLabel.text.Replace(word, forbiddenWord);
                    });

                    SendMsgToServer(cutMsgLabel.text);

                    startChatBtn.GetComponent<UIInput>().value = string.Empty;
                    cutMsgLabel.text = string.Empty;
				});

            base.Init(_ctrl, _type);
            ctrl = _ctrl;

            // Called last, to give the popup this panel for its ChangeChannel calls.
            channelPopup.GetComponent<ChatChannelSelect>().Init(this);
        }

        public void OnSelectItem(GameObject _item)
        {
            
        }

        /// <summary>
        /// Called by the popup after a join. It updates the header label and adds a channel_notice
        /// entry to the list, the same way a message is added.
        /// </summary>
        public void ChangeChannel(string _channel)
        {
            curChannelLabel.text = _channel;

            GameObject obj = Singleton<Global.Util.ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_Main/Chatting/channel_notice");
            obj.transform.parent = scrollObj.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
            // Names are "item" plus the count before adding, so the fourth item is item3.
            obj.name = "item" + msgList.Count;
            
            ChatChannelInfo item = obj.GetComponent<ChatChannelInfo>();
            item.Reflesh(_channel);

            msgList.Add(obj);

            ChattingListUpdate();
        }

        public class MsgChat
        {
            
        }

        private void PeekAllMsg()
        {            
            // Pulls queued chat entries until getChat returns null, adding each in arrival order.
            for (JsonObject jo = Connector.instance.getChat(); jo != null; jo = Connector.instance.getChat())
            {
                AddChatMsg(jo);
            }
        }
        
        private string _myuid;
        /// <summary>
        /// Parsed lazily from the account JSON and cached; an empty uid string is parsed again on
        /// every read.
        /// </summary>
        string MYUID
        {
            get { 
                if (string.IsNullOrEmpty(_myuid))
                {
                    JObject account = JObject.Parse(databox.Core.data["account"].Value);
                    _myuid = account["uid"].Value<string>();
                }
                    
                return _myuid; 
            }
        }

        private void AddChatMsg(JsonObject jo)
        {
            // Numeric fields are cast to double, so a uid of 12345 becomes "12345" through
            // Convert.ToString and can match the string uid in MYUID.
            string ship_idx = System.Convert.ToString((double)jo["main_mentalmodel_idx"]);
            double uid = (double)jo["uid"];
            string uidString = System.Convert.ToString(uid);
            string message = (string)jo["message"];
            string nickname = (string)jo["nickname"];

            // Empty or null messages are dropped before any object is created.
            if(string.IsNullOrEmpty(message))
                return;

            UIPanel panel = scrollObj.GetComponent<UIPanel>();

            GameObject obj = null;
            // Own messages get the plain bubble, wrapped at panel width - 120. Other players get
            // the bubble with icon and nickname, given panel width - 20, from which ChatMsgIcon
            // takes out the icon space.
            if(uidString == MYUID)
            {
                obj = Singleton<Global.Util.ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_Main/Chatting/chat_bubble_me");                

                obj.transform.parent = scrollObj.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                obj.name = "item" + msgList.Count;

                ChatMessage item = obj.GetComponent<ChatMessage>();
                item.Reflesh((int)panel.width - 120, message);

                msgList.Add(obj);
            }
            else
            {
                obj = Singleton<Global.Util.ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_mainlobby/Page_Main/Chatting/chat_bubble");                

                obj.transform.parent = scrollObj.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                obj.name = "item" + msgList.Count;

                ChatMsgIcon item = obj.GetComponent<ChatMsgIcon>();
                item.Refresh(ship_idx, (int)panel.width - 20, nickname, message);
                
                msgList.Add(obj);
                
                // Only messages from other players are published as a ChatNotice.
                MessageBroker.Default.Publish(new ChatNotice.MsgNotice{ nickname = nickname, msg = message });
            }

            // Clears the draft label after any received message.
            cutMsgLabel.text = string.Empty;

            ChattingListUpdate();
        }

        private void SendMsgToServer(string text)
        {
            // Hides the keyboard backdrop and drops the keyboard reference before sending, which
            // stops Update from sending again.
            KeyboardBackScreen.Hide();
            keyboard = null;
            Connector.instance.chat(new JsonObject(){
                {"message", text}
            });
        }

        private void ChattingListUpdate()
        {
            UIPanel panel = scrollObj.GetComponent<UIPanel>();
            
            // Caps msgList at 500 entries by dropping the oldest one; one removal per call matches
            // one addition per call.
            if(msgList.Count > 500)
            {
                msgList.RemoveAt(0);
            }

            // The reversed copy puts the newest item first, so it is placed at the bottom and
            // older items stack above it.
            List<GameObject> tempList = new List<GameObject>(msgList);
            tempList.Reverse();

            float baseHeight = 0;
            for(int i = 0; i < tempList.Count; ++i)
            {
                GameObject obj = tempList[i];
                ChatChannelInfo item = obj.GetComponent<ChatChannelInfo>();
                
                if(i == 0)
                {
                    // Example: a panel height of 600 and a newest item height of 50 give -300 + 25
                    // = -275, resting the item on the panel's bottom edge.
                    baseHeight = panel.height * -0.5f + (item.Height() * 0.5f);
                }
                else
                {
                    float prevHeight = tempList[i - 1].GetComponent<ChatChannelInfo>().Height() * 0.5f;
                    float currnetHeight = item.Height() * 0.5f;
                    
                    // Adds half of each neighbour's height plus a 10-unit gap: a 30-high item
                    // above the 50-high one moves up 15 + 25 + 10 = 50, to -225.
                    baseHeight += (currnetHeight + prevHeight) + 10;
                }

                // Every item must carry a ChatChannelInfo-derived component, whose Type, set in
                // Awake, picks the horizontal alignment.
                switch(item.Type)
                {
                    case ChattingType.Channel:
                        obj.transform.localPosition = new Vector3(0, baseHeight, 0);
                    break;
                    case ChattingType.Me:
                        // Right-aligns own bubbles: with a panel width of 400 and a bubble width
                        // of 100, x = 200 - 50 = 150.
                        obj.transform.localPosition = new Vector3(panel.width * 0.5f - item.Width() * 0.5f, baseHeight, 0);
                    break;
                    case ChattingType.Other:
                        ChatMsgIcon msgItem = obj.GetComponent<ChatMsgIcon>();
                        // Left-aligns by icon width plus 5 and raises the item by half the gap
                        // between item and icon height, e.g. height 100 and icon 80 add 10.
                        obj.transform.localPosition = new Vector3(panel.width * -0.5f + msgItem.IconWidth() * 0.5f + 5, baseHeight + (msgItem.Height() * 0.5f - msgItem.IconHeight() * 0.5f), 0);
                        break;
                    default :
                    break;
                }
            }
        }
    }
}
