/*
 * Runs a memory card-matching mini-game on a lobby page. Eighteen card slots hold nine pairs, the
 * player flips two cards at a time, and the round ends after nine matches or when the game clock
 * reaches zero. Progress is a state machine over GameStep, driven by Msg_MiniGame1 messages on
 * MessageBroker.Default. The manager handles such a message only when its step equals the current
 * pGameStep, so each step sets pGameStep before publishing the next message. Coroutines supply the
 * 3-2-1 countdown, the face-up viewing period, the one-second delay before a pair is judged and
 * the per-second game clock. Pause, give-up and result buttons feed the same message stream, and
 * TreatGameResult stops the timers and returns the page to its open state for the next visit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Unity.Linq;
using talnorio.Global;
using talnorio.Global.Util;

namespace talnorio.Mainlobby
{
    public class Page_MiniGame1_Manager : Page_Manager
    {
        /// <summary>
        /// InitUIObj fills these lists in hierarchy order, and they are read by the matching enums
        /// below, so the n-th object found with a prefix must be the one the n-th enum member
        /// names.
        /// </summary>
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
        /// <summary>
        /// Indexes into listBtn, so btn_p_pause must be the first btn_p_ object found under this
        /// page and btn_p_resultok the fifth.
        /// </summary>
        private enum eUIBtn
        {
            btn_p_pause,
            btn_p_replay,
            btn_p_giveup,
            btn_p_resultcancel,
            btn_p_resultok,
        }
        private enum eUICardObj
        {
            obj_c_pos1_1,
            obj_c_pos1_2,
            obj_c_pos1_3,
            obj_c_pos1_4,
            obj_c_pos1_5,
            obj_c_pos1_6,
            obj_c_pos2_1,
            obj_c_pos2_2,
            obj_c_pos2_3,
            obj_c_pos2_4,
            obj_c_pos2_5,
            obj_c_pos2_6,
            obj_c_pos3_1,
            obj_c_pos3_2,
            obj_c_pos3_3,
            obj_c_pos3_4,
            obj_c_pos3_5,
            obj_c_pos3_6,
        }
        /// <summary>
        /// Indexes into listLabel: label_p_time must be the first label_p_ descendant found and
        /// label_p_score the seventh.
        /// </summary>
        private enum eUILabel
        {
            label_p_time,
            label_p_precount1,
            label_p_precount2,
            label_p_precount3,
            label_p_highscore,
            label_p_reward,
            label_p_score,
        }
        private enum eUIObj
        {
            obj_p_precount,
            obj_p_pause,
            obj_p_result,
        }
        private enum eUISprite
        {
            spr_p_rewardicon,
        }
        //===================================
        public enum GameStep
        {
            open,
            shupple,
            count,
            showallcard,
            cardpick_click1,
            cardpick_click2,
            cardpick_beforesult,
            cardpick_result,
            gameend,
            cardback,
            pause,
            init,
        }
        /// <summary>
        /// oldGameStep is read only when leaving pause, to return to the step that was active when
        /// pause was entered.
        /// </summary>
        private GameStep oldGameStep;
        private GameStep nowGameStep;
        /// <summary>
        /// Every write through this property shifts the current step into oldGameStep, so two
        /// writes in a row lose the earlier step.
        /// </summary>
        private GameStep pGameStep
        {
            get
            {
                return this.nowGameStep;
            }
            set
            {
                this.oldGameStep = this.nowGameStep;
                this.nowGameStep = value;
            }
        }

        [SerializeField]
        private GameObject prefabCard;

        /// <summary>
        /// Pair ids of the first and second flipped cards, as carried in the card messages.
        /// selectedCardIndex2 is -1 until a second card is picked, which the resume logic uses to
        /// tell whether a pair check was pending.
        /// </summary>
        private int selectedCardIndex;
        private int selectedCardIndex2;
        /// <summary>
        /// Seconds left on the game clock; it becomes -1 once the clock has run out.
        /// </summary>
        private int gameTime;
        /// <summary>
        /// Lets StartCardPick start the game clock once per round; the open step resets it.
        /// </summary>
        private bool startGameTimer;
        private bool gamePause;
        /// <summary>
        /// Matched pairs in the current round; reaching 9 ends the round.
        /// </summary>
        private int cardFixNum;
        /// <summary>
        /// Round length in seconds, read once in Awake as the largest max_time in minigame1_info.
        /// </summary>
        private int initGameTime;

        private List<GameObject> listCardObj = new List<GameObject>();
        private List<Prefab_Game1card> listGame1Card = new List<Prefab_Game1card>();

        /// <summary>
        /// A permutation of 0–17 built by Shupple. Slot i shows pair id listCard[i] when that value
        /// is below 9, and listCard[i] - 9 otherwise.
        /// </summary>
        private List<int> listCard = new List<int>();
        /// <summary>
        /// Maps pair id 0–8 to its card image id; listCardEdgeColor holds the edge colour for the
        /// same pair id at the same index.
        /// </summary>
        private Dictionary<int, string> dictCardPool = new Dictionary<int, string>();
        private List<UnityEngine.Color> listCardEdgeColor = new List<UnityEngine.Color>();


        [SerializeField]
        private AudioClip cardPickSound;
        [SerializeField]
        private AudioClip rightSound;
        [SerializeField]
        private AudioClip wrongSound;
        [SerializeField]
        private bool testMode;
        /// <summary>
        /// Records one slot's pair id and image; listTestCard keeps one per slot in slot order so
        /// the dealt layout can be inspected.
        /// </summary>
        [Serializable]
        public class TestCard
        {
            public int index;
            public string img;
            public TestCard(int _index, string _img)
            {
                this.index = _index;
                this.img = _img;
            }
        }
        [SerializeField]
        private List<TestCard> listTestCard = new List<TestCard>();
        /// <summary>
        /// Handles kept so TreatGameResult and the resume path can stop them. CoroutineCallTimer is
        /// reused for both the face-up viewing delay and the pair-check delay.
        /// </summary>
        Coroutine CoroutineCallTimer;
        Coroutine CoroutinePreTimer;
        Coroutine CoroutineGameTimer;

        /// <summary>
        /// InitUIObj must run before TreatBtnClick, which subscribes to listBtn entries by index.
        /// InitCard builds the card views that Shupple fills later.
        /// </summary>
        private void Awake()
        {
            tutorialPage = global::talnorio.Global.Tutorial.TutorialPage.MiniGame1;
            this.InitUIObj();
            this.TreatBtnClick();
            this.InitCard();

            this.pGameStep = GameStep.open;

            this.initGameTime = SQLMainLobbyQuery.GetSQLData_One_ToInt("select max_time from minigame1_info order by max_time desc limit 1");

            this.OnReceiveMessage();
            
        }

        /// <summary>
        /// TakeUntilDestroy ends the subscription together with this component. The Where filter
        /// compares against pGameStep when the message arrives, so a message published before the
        /// step changes, such as cardpick_beforesult, reaches other subscribers but not this
        /// handler.
        /// </summary>
        private void OnReceiveMessage()
        {
            MessageBroker.Default.Receive<Msg_MiniGame1>().TakeUntilDestroy(this).Where(_x => _x.gameStep == this.pGameStep).Subscribe(_x =>
            {
                switch (_x.gameStep)
                {
                    case GameStep.open:
                        {
                            // Resets the per-round flags and shows the full round length before
                            // the clock starts.
                            this.startGameTimer = false;
                            this.gamePause = false;
                            this.listLabel[(int)eUILabel.label_p_time].text = "TIME " + this.initGameTime.ToString() + "sec";
                            listObj[(int)eUIObj.obj_p_result].SetActive(false);
                            listObj[(int)eUIObj.obj_p_pause].SetActive(false);
                            this.pGameStep = GameStep.shupple;
                            MessageBroker.Default.Publish(new Msg_MiniGame1()
                            {
                                gameStep = GameStep.shupple,
                            });
                        }

                        break;
                    case GameStep.shupple:
                        this.Shupple();
                        this.pGameStep = GameStep.count;
                        MessageBroker.Default.Publish(new Msg_MiniGame1()
                        {
                            gameStep = GameStep.count,
                        });
                        break;
                    case GameStep.count:
                        // The countdown ends by calling ShowAllCard, which leads on to picking.
                        this.CoroutinePreTimer = StartCoroutine(this.StartPreTimer(3));
                        break;
                    case GameStep.showallcard:
                        break;
                    case GameStep.cardpick_click1:
                        // Cards publish this step with their pair id. The manager's own messages
                        // carry -1 and are skipped by this check.
                        if (_x.selectedCardIndex != -1)
                        {
                            this.selectedCardIndex = _x.selectedCardIndex;
                            // Clears the previous second pick, so a resume during cardpick_click2
                            // does not start a pair check before the second card is chosen.
                            this.selectedCardIndex2 = -1;
                            MessageBroker.Default.Publish(new UISoundManager.MsgUISound()
                            {
                                audioClip = cardPickSound,
                                fileName = string.Empty,
                            });
                            this.pGameStep = GameStep.cardpick_click2;
                            MessageBroker.Default.Publish(new Msg_MiniGame1()
                            {
                                gameStep = GameStep.cardpick_click2,
                                selectedCardIndex = -1,
                            });
                        }
                        break;
                    case GameStep.cardpick_click2:
                        if (_x.selectedCardIndex != -1)
                        {
                            // Published while pGameStep is still cardpick_click2, so only other
                            // subscribers act on it.
                            MessageBroker.Default.Publish(new Msg_MiniGame1()
                            {
                                gameStep = GameStep.cardpick_beforesult
                            });
                            this.selectedCardIndex2 = _x.selectedCardIndex;

                            MessageBroker.Default.Publish(new UISoundManager.MsgUISound()
                            {
                                audioClip = cardPickSound,
                                fileName = string.Empty,
                            });

                            // The pair is judged one second later so both cards can be seen;
                            // pGameStep stays cardpick_click2 until CheckResult runs.
                            this.CoroutineCallTimer = StartCoroutine(this.CallTimer(1, () =>
                            {
                                this.CheckResult();
                            }));
                        }
                        break;
                    case GameStep.cardpick_result:
                        // Reached from CheckResult's own result message; the next pick starts at
                        // once, with the game clock already running.
                        this.StartCardPick();

                        break;
                    case GameStep.gameend:
                        this.ShowGameResult();
                        break;
                    case GameStep.init:
                        // TreatGameResult publishes this step. The handler moves to open without
                        // publishing, so the next round waits for the open message from
                        // SetPage_DataAfter_PerPageOpen.
                        this.pGameStep = GameStep.open;
                        break;

                    case GameStep.pause:
                        // rePlay true comes from the replay button and from declining the give-up
                        // popup; it restores the step that was active before pause.
                        if (_x.rePlay == true)
                        {
                            this.pGameStep = oldGameStep;

                            switch (this.pGameStep)
                            {
                                // If both cards were picked when pause began, the pending check
                                // was either dropped by CheckResult's pause guard or is still
                                // waiting. It is stopped and restarted with a fresh one-second
                                // delay.
                                case GameStep.cardpick_click2:
                                    if (this.selectedCardIndex2 != -1)
                                    {
                                        if (this.CoroutineCallTimer != null) StopCoroutine(this.CoroutineCallTimer);
                                        this.CoroutineCallTimer = StartCoroutine(this.CallTimer(1, () =>
                                        {
                                            this.CheckResult();
                                        }));
                                    }
                                    break;
                            }
                            this.gamePause = false;
                        }
                        else
                        {
                            // gamePause freezes the game clock. A pending pair check is held back
                            // by CheckResult's pause guard and restarted on resume.
                            this.listObj[(int)eUIObj.obj_p_pause].SetActive(true);
                            this.gamePause = true;
                        }
                        break;
                }
            });
        }
        /// <summary>
        /// The score is the number of seconds used: with initGameTime 60 and 42 seconds left it is
        /// 18. When the clock ran out, gameTime is -1, giving 61, which the clamp turns into 60.
        /// The server callback supplies reward type, id, count and best score, and the result panel
        /// opens only inside it.
        /// </summary>
        private void ShowGameResult()
        {
            int PlayTime = this.initGameTime - this.gameTime;
            PlayTime =Mathf.Clamp(PlayTime, 1, 60);
            scene_mainlobby.Instance.packetManager.Base_Request_GetMiniGame1Reward(PlayTime, (Type, Idx, Count, BestScore) =>
            {
                string idx = string.Empty;
                string alias = string.Empty;
                string type = string.Empty;
                SQLMainLobbyQuery.GetRewardImg(Type, Idx, ref idx, ref alias, ref type);

                // A reward shown as a texture cannot use the UISprite. The sprite is hidden and a
                // UITexture of the same width and height on the same object is shown instead.
                if (type == "texture")
                {
                    //for image scale
                    var temp_obj = this.listSprite[(int)eUISprite.spr_p_rewardicon].gameObject;
                    var w = this.listSprite[(int)eUISprite.spr_p_rewardicon].width;
                    var h = this.listSprite[(int)eUISprite.spr_p_rewardicon].height;
                    this.listSprite[(int)eUISprite.spr_p_rewardicon].enabled = false;
                    var temp_tex = temp_obj.gameObject.GetComponent<UITexture>();
                    if (temp_tex == null)
                    {
                        temp_tex = temp_obj.gameObject.AddComponent<UITexture>();
                    }
                    temp_tex.enabled = true;
                    temp_tex.width = w;
                    temp_tex.height = h;
                  
                    temp_tex.mainTexture = ResMgr.Instance.Refrence<UnityEngine.Texture2D>(idx);
                }
                else
                {
                    // A reward shown earlier as a texture leaves a UITexture on this object. It is
                    // turned off so the sprite shows instead.
                    var temp_tex = this.listSprite[(int)eUISprite.spr_p_rewardicon].GetComponent<UITexture>();
                    if (temp_tex != null)
                    {
                        temp_tex.enabled = false;
                    }
                    this.listSprite[(int)eUISprite.spr_p_rewardicon].enabled = true;
                    this.listSprite[(int)eUISprite.spr_p_rewardicon].spriteName = idx;
                }

                this.listLabel[(int)eUILabel.label_p_highscore].text = BestScore.ToString();
                // The score label shows the same clamped play time that was sent to the server.
                this.listLabel[(int)eUILabel.label_p_score].text = PlayTime.ToString();
                this.listLabel[(int)eUILabel.label_p_reward].text = "X" + Count.ToString();
                listObj[(int)eUIObj.obj_p_result].SetActive(true);
                
            });
        }
        /// <summary>
        /// Waits whole seconds, then calls _Reply; with 0 or less the callback runs at once, inside
        /// StartCoroutine. The wait ignores pause, so callers must guard the callback.
        /// </summary>
        private IEnumerator CallTimer(int _SecondTime, Action _Reply)
        {
            var w = new WaitForSeconds(1f);

            while (_SecondTime > 0)
            {
                yield return w;
                _SecondTime--;
            }
            _Reply();
        }

        private void CheckResult()
        {
            // A check that fires while paused is dropped. Resuming from pause restarts it. A check
            // that fires after the round has ended is dropped as well.
            if (this.pGameStep == GameStep.pause || this.pGameStep == GameStep.gameend)
            {
                return;
            }
            // Set before publishing so the manager's own subscription accepts the result message
            // and starts the next pick through StartCardPick.
            this.pGameStep = GameStep.cardpick_result;
            if (this.selectedCardIndex2 == this.selectedCardIndex)
            {
                MessageBroker.Default.Publish(new UISoundManager.MsgUISound()
                {
                    audioClip = rightSound,
                    fileName = string.Empty,
                });
                MessageBroker.Default.Publish(new Msg_MiniGame1()
                {
                    gameStep = GameStep.cardpick_result,
                    isRight = true
                });
                // Counted after the result message is published, so on the ninth match the next
                // pick has already begun and the gameend step below replaces it.
                this.cardFixNum++;
            }
            else
            {
                MessageBroker.Default.Publish(new UISoundManager.MsgUISound()
                {
                    audioClip = wrongSound,
                    fileName = string.Empty,
                });
                MessageBroker.Default.Publish(new Msg_MiniGame1()
                {
                    gameStep = GameStep.cardpick_result,
                    isRight = false
                });
            }
            // Nine pairs fill all eighteen slots, so the ninth match ends the round;
            // ShowGameResult runs from the gameend message.
            if (this.cardFixNum == 9)
            {
                this.pGameStep = GameStep.gameend;
                MessageBroker.Default.Publish(new Msg_MiniGame1()
                {
                    gameStep = GameStep.gameend,
                });
            }
        }

        /// <summary>
        /// The showallcard message goes out before pGameStep changes, so only other subscribers act
        /// on it. The face-up time in seconds comes from the minigame_flip_time row of common_info,
        /// and picking starts after it.
        /// </summary>
        private void ShowAllCard()
        {
            MessageBroker.Default.Publish(new Msg_MiniGame1()
            {
                gameStep = GameStep.showallcard,
                selectedCardIndex = -1
            });
            this.pGameStep = GameStep.showallcard;
            int Time = SQLMainLobbyQuery.GetSQLData_One_ToInt("select value from common_info where title='minigame_flip_time'");
            this.CoroutineCallTimer = StartCoroutine(this.CallTimer(Time, () =>
            {
                StartCardPick();
            }));
        }
        /// <summary>
        /// Publishes cardpick_click1 with -1, which the manager's own handler skips. It starts the
        /// game clock only on the first call in a round, resetting gameTime to initGameTime.
        /// </summary>
        private void StartCardPick()
        {
            this.pGameStep = GameStep.cardpick_click1;
            MessageBroker.Default.Publish(new Msg_MiniGame1()
            {
                gameStep = GameStep.cardpick_click1,
                selectedCardIndex = -1
            });
            if (this.startGameTimer == false)
            {
                this.startGameTimer = true;
                this.gameTime = this.initGameTime;
                this.CoroutineGameTimer = StartCoroutine(this.StartGameTimer());
            }
        }
        /// <summary>
        /// Called with 3, it shows 3, 2, 1 and then Start, one second apart, with the count sound
        /// for the numbers and the start sound for Start. After the fourth second it hides the
        /// countdown and calls ShowAllCard.
        /// </summary>
        private IEnumerator StartPreTimer(int _StartTime)
        {
            listObj[(int)eUIObj.obj_p_precount].SetActive(true);
            var w = new WaitForSeconds(1f);

            while (_StartTime > -1)
            {
                this.SetTimerLabel(_StartTime);
                this.PlayTimerSound(_StartTime);
                yield return w;
                _StartTime--;

                if (_StartTime == -1)
                {
                    this.listObj[(int)eUIObj.obj_p_precount].SetActive(false);
                    this.ShowAllCard();
                }
            }
        }
        /// <summary>
        /// Updates the time label every second. On reaching 0 it sets gameTime to -1 and ends the
        /// round, which also ends the loop. With initGameTime 30, the round ends about 30 unpaused
        /// seconds after the clock starts.
        /// </summary>
        private IEnumerator StartGameTimer()
        {
            var w = new WaitForSeconds(1f);

            while (this.gameTime > -1)
            {
                this.listLabel[(int)eUILabel.label_p_time].text = "TIME " + this.gameTime.ToString() + "sec";
                if (this.gameTime == 0)
                {
                    this.gameTime = -1;
                    this.pGameStep = GameStep.gameend;
                    MessageBroker.Default.Publish(new Msg_MiniGame1()
                    {
                        gameStep = GameStep.gameend
                    });
                }
                yield return w;
                // Paused seconds are not counted. After a win sets gameend the value stops
                // changing, but the loop keeps running until TreatGameResult stops the coroutine.
                if (this.gamePause == false && this.pGameStep != GameStep.gameend)
                {
                    this.gameTime--;
                }
            }
        }
        /// <summary>
        /// Writes the same text to all three countdown labels; 0 or less shows Start.
        /// </summary>
        private void SetTimerLabel(int _Time)
        {
            string TimeStr = string.Empty;

            if (_Time > 0)
            {
                TimeStr = _Time.ToString();
            }
            else
            {
                TimeStr = "Start";
            }
            this.listLabel[(int)eUILabel.label_p_precount1].text = TimeStr;
            this.listLabel[(int)eUILabel.label_p_precount2].text = TimeStr;
            this.listLabel[(int)eUILabel.label_p_precount3].text = TimeStr;
        }
        private void PlayTimerSound(int time)
        {
            if (time > 0)
            {
                MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound()
                {
                    fileName = "minigame_count",
                });
            }
            else
            {
                MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound()
                {
                    fileName = "minigame_start",
                });
            }
        }

        /// <summary>
        /// Builds one card view under each obj_c_ slot in hierarchy order, so listGame1Card[i]
        /// belongs to the i-th slot found; Shupple uses the first 18.
        /// </summary>
        private void InitCard()
        {
            var listObj = this.gameObject.Descendants().Where(x => x.name.StartsWith("obj_c_"));

            this.listCardObj.Clear();
            foreach (var item in listObj)
            {
                this.listCardObj.Add(item);
            }

            for (int i = 0; i < this.listCardObj.Count; i++)
            {
                GameObject _Card = UnityEngine.Object.Instantiate(prefabCard);

                _Card.name = "card" + i;
                _Card.transform.parent = this.listCardObj[i].transform;
                _Card.transform.localPosition = Vector3.zero;
                _Card.transform.localScale = Vector3.one;

                this.listGame1Card.Add(_Card.GetComponent<Prefab_Game1card>());
            }
        }

        /// <summary>
        /// Picks nine card images at random from minigame1card_info for pair ids 0–8. The do-while
        /// redraws until it finds an image not yet used, so the table needs at least nine distinct
        /// card_image_idx values.
        /// </summary>
        private void GetCardPool()
        {
            List<SQLMultiString> listCardImg = new List<SQLMultiString>();

            SQLMainLobbyQuery.GetSQLDataMulti("select card_image_idx, background_image_idx from minigame1card_info", ref listCardImg);
            this.dictCardPool.Clear();
            this.listCardEdgeColor.Clear();
            for (int i = 0; i < 9; i++)
            {
                int rnd;
                do
                {
                    rnd = UnityEngine.Random.Range(0, listCardImg.Count);
                } while (this.dictCardPool.ContainsValue(listCardImg[rnd].listReturn[0]) == true);
                this.dictCardPool.Add(i, listCardImg[rnd].listReturn[0]);


                List<string> rgbList = new List<string>();
                // background_image_idx is read as dot-separated red, green and blue values from 0
                // to 255. For example, 255.128.0 gives r 1, g about 0.502 and b 0, with alpha 1.
                Singleton<MainLobbyUtilManager>.Instance.GetStringListBySplit(listCardImg[rnd].listReturn[1], ".", ref rgbList);

                Color color = new Color();
                color.a = 1;
                for (int r = 0; r < 3; r++)
                {
                    var rgb = SQLMainLobbyQuery.StringToInt(rgbList[r]);
                    switch (r)
                    {
                        case 0:
                            color.r = rgb / 255f;
                            break;
                        case 1:
                            color.g = rgb / 255f;
                            break;
                        case 2:
                            color.b = rgb / 255f;
                            break;
                    }
                }
                this.listCardEdgeColor.Add(color);
            }
        }
        /// <summary>
        /// Builds a random permutation of 0–17 in listCard: fifteen distinct random values, then
        /// the three values not yet drawn, in ascending order. Mapping v to v below 9 and to v - 9
        /// otherwise gives each pair id exactly two slots; for example, 4 and 13 both show pair 4.
        /// </summary>
        private void Shupple()
        {
            // Reset here because each new deal starts a new round.
            this.cardFixNum = 0;
            this.GetCardPool();

            this.listCard.Clear();
            for (int i = 0; i < 15; i++)
            {
                this.listCard.Add(this.PickCard_Random());
            }

            for (int i = 0; i < 18; i++)
            {
                if (this.listCard.Contains(i) == true)
                {
                    continue;
                }
                this.listCard.Add(i);
            }

            //test
            this.listTestCard.Clear();
            for (int i = 0; i < 18; i++)
            {
                if (this.listCard[i] < 9)
                {
                    this.listGame1Card[i].SetCard(this.listCard[i], this.dictCardPool[this.listCard[i]], this.listCardEdgeColor[this.listCard[i]], this.testMode);
                    TestCard tC = new TestCard(this.listCard[i], this.dictCardPool[this.listCard[i]]);
                    this.listTestCard.Add(tC);
                   
                }
                else
                {
                    this.listGame1Card[i].SetCard(this.listCard[i] - 9, this.dictCardPool[this.listCard[i] - 9], this.listCardEdgeColor[this.listCard[i] - 9], this.testMode);
                    TestCard tC = new TestCard(this.listCard[i] - 9, this.dictCardPool[this.listCard[i] - 9]);
                    this.listTestCard.Add(tC);
                  
                }
            }

        }
        /// <summary>
        /// Draws from 0–17 until it finds a value not already in listCard. Shupple calls it only
        /// fifteen times, so a free value exists each time.
        /// </summary>
        private int PickCard_Random()
        {
            int rnd;
            do
            {
                rnd = UnityEngine.Random.Range(0, 18);
            } while (this.listCard.Contains(rnd) == true);
            return rnd;
        }


        /// <summary>
        /// Sorts the page's descendants by name prefix into the typed lists, storing each
        /// GetComponent result as found.
        /// </summary>
        private void InitUIObj()
        {
            var listObj = this.gameObject.Descendants().Where(x => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") ||
                                                                 x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_") ||
                                                                 x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_"));

            this.listBtn.Clear();
            this.listLabel.Clear();
            this.listObj.Clear();
            this.listSprite.Clear();
            this.listProgressBar.Clear();
            this.listTexture.Clear();


            foreach (var item in listObj)
            {
                if (item.name.StartsWith("btn_p_"))
                {
                    var temp = item.GetComponent<UIButton>();
                    this.listBtn.Add(temp);
                }
                else if (item.name.StartsWith("label_p_"))
                {
                    var temp = item.GetComponent<UILabel>();
                    this.listLabel.Add(temp);
                }
                else if (item.name.StartsWith("obj_p_"))
                {
                    this.listObj.Add(item);
                }
                else if (item.name.StartsWith("spr_p_"))
                {
                    var temp = item.GetComponent<UISprite>();
                    this.listSprite.Add(temp);
                }
                else if (item.name.StartsWith("tex_p"))
                {
                    var temp = item.GetComponent<UITexture>();
                    this.listTexture.Add(temp);
                }
                else if (item.name.StartsWith("pgs_p_"))
                {
                    var temp = item.GetComponent<UIProgressBar>();
                    this.listProgressBar.Add(temp);
                }
            }
        }


        /// <summary>
        /// Ends the round from the result buttons or a confirmed give-up: it stops all three
        /// timers, resets the step and switches the lobby to the Base page.
        /// </summary>
        private void TreatGameResult()
        {
            if (this.CoroutineCallTimer != null) StopCoroutine(this.CoroutineCallTimer);
            if (this.CoroutineGameTimer != null) StopCoroutine(this.CoroutineGameTimer);
            if (this.CoroutinePreTimer != null) StopCoroutine(this.CoroutinePreTimer);
            
            // Set before publishing so the manager's own handler accepts the init message and
            // moves to open; writing the field directly leaves oldGameStep unchanged.
            this.nowGameStep = GameStep.init;
            MessageBroker.Default.Publish(new Msg_MiniGame1()
            {
                gameStep = GameStep.init
            });
            MessageBroker.Default.Publish(new MsgMainLobbyChangePage()
            {
                ChangeToPage = PageName.Base

            });

            DeActiveObj();
        }

        private void TreatBtnClick()
        {
            // ThrottleFirst drops repeat clicks on each button within half a second.
            listBtn[(int)eUIBtn.btn_p_pause].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                // Pausing is ignored during the countdown and while all cards are face up, because
                // those timers are not pause-aware.
                if (pGameStep == GameStep.showallcard || pGameStep == GameStep.count)
                {
                    return;
                }
                // Entering pause through the property stores the current step in oldGameStep,
                // which the replay path restores.
                pGameStep = GameStep.pause;
                MessageBroker.Default.Publish(new Msg_MiniGame1()
                {
                    gameStep = GameStep.pause,
                    rePlay = false
                });
            });
            // Resumes through the pause message with rePlay true, which is handled only while
            // pGameStep is pause.
            listBtn[(int)eUIBtn.btn_p_replay].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new Msg_MiniGame1()
                {
                    gameStep = GameStep.pause,
                    rePlay = true
                });
                this.listObj[(int)eUIObj.obj_p_pause].SetActive(false);
            });

            // Opens a yes/no popup: yes ends the round through TreatGameResult, and no resumes in
            // the same way as the replay button.
            listBtn[(int)eUIBtn.btn_p_giveup].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {

                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.TITLE = Localization.Get("ui_1221");
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.TEXT = Localization.Get("ui_1220");
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.OnYes = () =>
                {
                    this.listObj[(int)eUIObj.obj_p_pause].SetActive(false);
                    this.TreatGameResult();
                };
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.OnNo = () =>
                {
                    MessageBroker.Default.Publish(new Msg_MiniGame1()
                    {
                        gameStep = GameStep.pause,
                        rePlay = true
                    });
                    this.listObj[(int)eUIObj.obj_p_pause].SetActive(false);
                };

                string title = Localization.Get("ui_1218");
                string text = Localization.Get("ui_1219");
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupYesNo>.Instance.Open(text, title);
            });

            listBtn[(int)eUIBtn.btn_p_resultok].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                this.TreatGameResult();
            });
            listBtn[(int)eUIBtn.btn_p_resultcancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                this.TreatGameResult();
            });
        }

        /// <summary>
        /// Hides the result and pause panels only after the lounge server data request calls back,
        /// and then asks for the lounge popup to open.
        /// </summary>
        private void DeActiveObj()
        {
            scene_mainlobby.Instance.packetManager.Base_Request_LoungeServerData(()=> {

                this.listObj[(int)eUIObj.obj_p_result].SetActive(false);
                this.listObj[(int)eUIObj.obj_p_pause].SetActive(false);


                MessageBroker.Default.Publish(new Msg_PopupOpen_Lounge()
                {
                });
            });
        }

        /// <summary>
        /// Starts a round by publishing open when arpeggio.net.Connector.instance is null. The
        /// message is handled only while pGameStep is open, which Awake and the init step set up.
        /// </summary>
        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            if (arpeggio.net.Connector.instance == null)
            {
                MessageBroker.Default.Publish(new Msg_MiniGame1()
                {
                    gameStep = GameStep.open,
                });
            }
        }
    }
}
