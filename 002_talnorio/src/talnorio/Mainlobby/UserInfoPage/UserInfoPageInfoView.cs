/*
 * Shows the player's account profile (level, nickname, uid, experience bar, greeting, PvP grade
 * and achievement statistics) and lets the player edit the nickname or greeting with the on-screen
 * keyboard. Refresh reads the cached account JSON in databox.Core.data["account"] and looks up
 * display values in the local SQLite tables. A name or comment button click records the field
 * being edited and opens a TouchScreenKeyboard. A per-frame stream trims the text while typing,
 * and Update, once the keyboard reports done, validates the text, sends a MODIFY query and writes
 * the returned account back into the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using talnorio.databox;
using talnorio.Global.Util;

namespace talnorio.Mainlobby.UserInfoPage
{
    public class UserInfoPageInfoView : MonoBehaviour
    {
        /// <summary>
        /// Which field the open keyboard is editing; None means no edit is in progress, which also
        /// switches off the per-frame length limiter.
        /// </summary>
        public enum InputType : int
        {
            None,
            Name,
            Comment
        };

        [SerializeField]
        UILabel lv = null;
        [SerializeField]
        UILabel nameLabel = null;
        [SerializeField]
        UILabel uid = null;
        [SerializeField]
        UIProgressBar exp = null;
        [SerializeField]
        UISprite expBackImg = null;
        [SerializeField]
        UISprite expPosImg = null;
        [SerializeField]
        UILabel curExp = null;
        [SerializeField]
        UILabel maxExp = null;
        [SerializeField]
        UILabel comment = null;
        [SerializeField]
        UISprite pvpGradeImage = null;
        [SerializeField]
        UILabel pvpGradeName = null;
        [SerializeField]
        UILabel achieveRate = null;
        [SerializeField]
        UILabel getShipCount = null;
        [SerializeField]
        UILabel missionCompleteCount = null;
        [SerializeField]
        UILabel sortieCount = null;
        [SerializeField]
        UILabel pvpCount = null;
        [SerializeField]
        UILabel sortieRate = null;
        [SerializeField]
        UILabel pvpRate = null;
        [SerializeField]
        GameObject nameBtn = null;
        [SerializeField]
        GameObject commentBtn = null;
        [SerializeField]
        GameObject nickInput = null;
        [SerializeField]
        GameObject commentInput = null;
        [SerializeField]
        GameObject nickInputBtn = null;
        [SerializeField]
        GameObject commentInputBtn = null;

        /// <summary>
        /// Only ever cleared, together with the rest of the edit state, after the keyboard
        /// finishes.
        /// </summary>
        bool isChange = false;
        /// <summary>
        /// Non-null from a button click until the frame in which Update sees the keyboard done;
        /// Update polls this instance every frame.
        /// </summary>
        TouchScreenKeyboard keyboard = null;
        /// <summary>
        /// Chosen by the button that opened the keyboard; it selects the length limit (10 for name,
        /// 18 for comment) and which account field is sent.
        /// </summary>
        InputType intpuType = InputType.None;
        bool isWebNativeDialog = false;

        /// <summary>
        /// Filled once in Awake, so it holds the words for the language that was active at that
        /// moment.
        /// </summary>
        List<string> forbiddenWordList = new List<string>();

        /// <summary>
        /// The forbidden words are loaded first so they are present before any edit can be checked.
        /// </summary>
        void Awake()
        {
            SetDataForbiddenWord();

            nickInput.SetActive(false);
            commentInput.SetActive(false);

            MessageBroker.Default.Receive<MsgReceiveMessageFromWeb>()
                                 .Where(_x => scene_mainlobby.InputTypeFromWeb == scene_mainlobby.InputType.FromUserName || scene_mainlobby.InputTypeFromWeb == scene_mainlobby.InputType.FromUserIntroduce )
                                 .TakeUntilDestroy(this)
                                 .Subscribe(_x =>
            {
            });

            // Clicks are ignored while the UIButton component is disabled, and ThrottleFirst drops
            // further clicks within 0.5 seconds, so a double tap opens only one keyboard.
            nameBtn.OnClickAsObservable()
                                            .Where(_ => nameBtn.GetComponent<UIButton>().enabled)
                                            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                                            .Subscribe(_x =>
            {
                // Set before the keyboard opens so that the limiter and Update already know which
                // limit and field apply.
                intpuType = InputType.Name;

                KeyboardBackScreen.Show();
                // The keyboard opens with empty text, so an edit starts from a blank string rather
                // than the current value.
                keyboard = TouchScreenKeyboard.Open(string.Empty);
            });

            commentBtn.OnClickAsObservable()
                                               .Where(_ => commentBtn.GetComponent<UIButton>().enabled)
                                               .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                                               .Subscribe(_x =>
            {
                intpuType = InputType.Comment;

                KeyboardBackScreen.Show();
                keyboard = TouchScreenKeyboard.Open(string.Empty);
            });

            // Trims the live keyboard text each frame once it is over the limit; for example, a
            // 12-character name becomes its first 10 characters. AddTo(this) ends the stream when
            // this component is destroyed.
            Observable.EveryUpdate().Where(_ =>
            {
                switch(intpuType)
                {
                    case InputType.Name:
                        // The null check covers frames where intpuType is set but no keyboard
                        // instance is held.
                        return null != keyboard && keyboard.text.Length > 10;
                    case InputType.Comment:
                        return null != keyboard && keyboard.text.Length > 18;
                }
                return false;
            }).Subscribe(_ =>
            {
                switch (intpuType)
                {
                    case InputType.Name:
                        keyboard.text = keyboard.text.Substring(0, 10);
                        break;
                    case InputType.Comment:
                        keyboard.text = keyboard.text.Substring(0, 18);
                        break;
                }
            }).AddTo(this);
        }

        /// <summary>
        /// Selects the column named after the current Localization.language from slang_text_list
        /// and adds one entry per row.
        /// </summary>
        void SetDataForbiddenWord()
        {
            DataTable dt = SqliteDBMgr.Instance.Execute("SELECT " + Localization.language + " FROM slang_text_list");

            foreach (DataRow row in dt.Rows)
            {
                forbiddenWordList.Add(row[Localization.language].ToString());
            }
        }

        /// <summary>
        /// Case-sensitive substring search that stops at the first hit; for example, "abcde"
        /// matches an entry "bcd". Empty entries are skipped, since every string contains the empty
        /// string. The text must not be null.
        /// </summary>
        bool IsExistForbiddenWord(string text)
        {
            for (int index = 0; index < forbiddenWordList.Count; ++index)
            {
                var forbiddenWord = forbiddenWordList[index];
                if (string.IsNullOrEmpty(forbiddenWord))
                {
                    continue;
                }

                if (text.Contains(forbiddenWord))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the forbidden-word check and then the same MODIFY request that Update sends for the
        /// given field. It applies no truncation and no character-pattern check.
        /// </summary>
        void SendToServer(InputType inputType, string msg)
        {
            var changedData = msg;

            if (IsExistForbiddenWord(changedData))
            {
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get( "ui_101" );
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = Localization.Get( "ui_1296" );
                // The popup is a shared singleton, so assigning an empty OnOk replaces any
                // callback left by an earlier caller.
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () =>
                {
                };
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();

                return;
            }

            if (inputType == InputType.Name)
            {
                // The key string must match the UnBlock calls in both the success and the error
                // callback, or the screen stays blocked.
                BlockScreen.Block("UserInfoPageInfoView.Update InputType.Name" );
                // update nick name
                string jsonText = "{ \"account\": { \"nickname\": " + JsonConvert.ToString(changedData) + " } }";

                arpeggio.net.Connector.instance.queryGameData( jsonText, arpeggio.net.Connector.QueryCmd.MODIFY ).Subscribe
                (
                    data =>
                    {
                        // The account object returned by the server replaces the cached account
                        // JSON as a whole, and the label is then read back from that stored copy,
                        // so it shows the value the server kept.
                        JToken rootReturnObject = JToken.Parse(data.resJson.ToString());
                        databox.Core.data["account"].Value = JsonConvert.SerializeObject(rootReturnObject["account"]);
                        JToken accountToken = JToken.Parse(databox.Core.data["account"].Value);
                        nameLabel.text = accountToken.Value<string>("nickname");
                         BlockScreen.UnBlock("UserInfoPageInfoView.Update InputType.Name" );
                    },
                    ex =>
                    {
                         BlockScreen.UnBlock("UserInfoPageInfoView.Update InputType.Name" );
                    }
                );
            }
            else if (inputType == InputType.Comment)
            {
                 BlockScreen.Block("UserInfoPageInfoView.Update InputType.Comment" );
                // update greeting
                string jsonText = "{ \"account\": { \"greetings\": " + JsonConvert.ToString(changedData) + " } }";

                arpeggio.net.Connector.instance.queryGameData( jsonText, arpeggio.net.Connector.QueryCmd.MODIFY ).Subscribe
                (
                    data =>
                    {
                        JToken rootReturnObject = JToken.Parse(data.resJson.ToString());
                        databox.Core.data["account"].Value = JsonConvert.SerializeObject(rootReturnObject["account"]);
                        JToken accountToken = JToken.Parse(databox.Core.data["account"].Value);
                        comment.text = accountToken.Value<string>("greetings");
                         BlockScreen.UnBlock("UserInfoPageInfoView.Update InputType.Comment" );
                    },
                    ex =>
                    {
                         BlockScreen.UnBlock("UserInfoPageInfoView.Update InputType.Comment" );
                    }
                );
            }
        }

        /// <summary>
        /// Handles a finished keyboard edit. After validation the request runs asynchronously, and
        /// the edit state is reset in the same frame whatever the outcome.
        /// </summary>
        void Update()
        {
            if (null != keyboard && keyboard.done)
            {
                var changedData = keyboard.text;
                // Line breaks are removed before the length check, so a two-line entry is joined
                // into one line and then measured.
                changedData = changedData.Replace("\n", string.Empty);

                switch (intpuType)
                {
                    case InputType.Name:
                        // Truncates again, because the keyboard can finish in a frame before the
                        // limiter has trimmed the text.
                        if (changedData.Length > 10)
                        {
                            changedData = changedData.Substring(0, 10); 
                        }

                        if(IsExistForbiddenWord(changedData))
                        {
                            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get( "ui_101" );
                            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = Localization.Get( "ui_1296" );
                            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () =>
                            {
                            };
                            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();
                        }
                        else
                        {
                            // Allow-list of ASCII letters and digits plus Hangul, kana, CJK
                            // ideograph and long-vowel-mark ranges; spaces and punctuation fail
                            // the match.
                            var regex = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9가-힣ㄱ-ㅎㅏ-ㅣぁ-んァ-ンぁ-んァ-ンｧ-ﾝﾞﾟ一-龥ーｰ]*$");
                            // An empty name passes this check because of the length guard, and it
                            // is sent to the server.
                            if( changedData.Length > 0 && false == regex.IsMatch(changedData) )
                            {
                                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get( "ui_101" );
                                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = Localization.Get( "ui_1316" );
                                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () =>
                                {
                                };
                                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();
                            }
                            else
                            {
                                 BlockScreen.Block("UserInfoPageInfoView.Update InputType.Name" );
                                // update nick name
                                string jsonText = "{ \"account\": { \"nickname\": " + JsonConvert.ToString(changedData) + " } }";

                                arpeggio.net.Connector.instance.queryGameData( jsonText, arpeggio.net.Connector.QueryCmd.MODIFY ).Subscribe
                                (
                                    data =>
                                    {
                                        JToken rootReturnObject = JToken.Parse(data.resJson.ToString());
                                        databox.Core.data["account"].Value = JsonConvert.SerializeObject(rootReturnObject["account"]);
                                        JToken accountToken = JToken.Parse(databox.Core.data["account"].Value);
                                        nameLabel.text = accountToken.Value<string>("nickname");
                                         BlockScreen.UnBlock("UserInfoPageInfoView.Update InputType.Name" );
                                    },
                                    ex =>
                                    {
                                         BlockScreen.UnBlock("UserInfoPageInfoView.Update InputType.Name" );
                                    }
                                );
                            }
                        }
                        
                        break;
                    case InputType.Comment:
                        if (changedData.Length > 18)
                        {
                            changedData = changedData.Substring(0, 18); 
                        }

                        // Comments get the forbidden-word check only, with no character-pattern
                        // check.
                        if (IsExistForbiddenWord(changedData))
                        {
                            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get( "ui_101" );
                            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = Localization.Get( "ui_1296" );
                            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () =>
                            {
                            };
                            talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();
                        }
                        else
                        {
                             BlockScreen.Block("UserInfoPageInfoView.Update InputType.Comment" );
                            // update greeting
                            string jsonText = "{ \"account\": { \"greetings\": " + JsonConvert.ToString(changedData) + " } }";

                            arpeggio.net.Connector.instance.queryGameData( jsonText, arpeggio.net.Connector.QueryCmd.MODIFY ).Subscribe
                            (
                                data =>
                                {
                                    JToken rootReturnObject = JToken.Parse(data.resJson.ToString());
                                    databox.Core.data["account"].Value = JsonConvert.SerializeObject(rootReturnObject["account"]);
                                    JToken accountToken = JToken.Parse(databox.Core.data["account"].Value);
                                    comment.text = accountToken.Value<string>("greetings");
                                     BlockScreen.UnBlock("UserInfoPageInfoView.Update InputType.Comment" );
                                },
                                ex =>
                                {
                                     BlockScreen.UnBlock("UserInfoPageInfoView.Update InputType.Comment" );
                                }
                            );
                        }
                        
                        break;
                }

                // Runs after a popup or a sent request alike. Clearing keyboard here stops the
                // next frame from handling the same finished edit twice.
                KeyboardBackScreen.Hide();

                keyboard = null;
                intpuType = InputType.None;
                isWebNativeDialog = false;
                isChange = false;
            }
        }

        /// <summary>
        /// Requires the account JSON to be cached already; UserInfoPageMiddle.Refresh calls this
        /// after the account data request completes.
        /// </summary>
        public void Refresh()
        {
            JObject data = JObject.Parse(databox.Core.data["account"].Value);
            lv.text = data.SelectToken("level").Value<string>();
            nameLabel.text = data.SelectToken("nickname").Value<string>();
            uid.text = data.SelectToken("uid").Value<string>();

            // Compares the highest level in userlevel_info with the account level; at that level
            // the bar is drawn full and the labels read 0 / MAX.
            DataTable dtMaxLv = SqliteDBMgr.Instance.Execute("SELECT MAX(level) AS level FROM userlevel_info");
            if (int.Parse(dtMaxLv[0]["level"].ToString()) == int.Parse(lv.text))
            {
                curExp.text = "0";
                maxExp.text = "MAX";
                exp.value = 1f;
                // Places the marker at the right edge, at the full width of the background sprite.
                expPosImg.transform.localPosition = new Vector3(expBackImg.localSize.x, expPosImg.transform.localPosition.y, expPosImg.transform.localPosition.z);
            }
            else
            {
                long accountExp = data.SelectToken("exp").Value<long>();
                long accountMaxExp = data.SelectToken("max_exp").Value<long>();
                curExp.text = accountExp.ToString();
                maxExp.text = accountMaxExp.ToString();
                // A max_exp of zero is shown as a full bar, so the division below never divides by
                // zero.
                if (accountMaxExp == 0)
                {
                    exp.value = 1f;
                }
                else
                {
                    // For example, exp 250 with max_exp 1000 gives 0.25, and the marker below sits
                    // a quarter of the way along the background width.
                    exp.value = (float)accountExp / (float)accountMaxExp;
                }

                expPosImg.transform.localPosition = new Vector3(expBackImg.localSize.x * exp.value, expPosImg.transform.localPosition.y, expPosImg.transform.localPosition.z);
            }

            comment.text = data.SelectToken("greetings").Value<string>();

            JObject achievementData = data.SelectToken("achievement") as JObject;
            // The PvP grade comes from last_challenge_play.pvp.grade in the account JSON.
            JObject pvpLastGradeData = data.SelectToken("last_challenge_play").SelectToken("pvp") as JObject;

            // Single quotes in the grade are doubled so the value stays inside the SQL string
            // literal, and a null grade becomes ''. The join resolves the localized grade name,
            // and only the first row is used.
            DataTable dtPvPGrade = SqliteDBMgr.Instance.Execute("SELECT " + Localization.language + " FROM stage_text AS st" +
                                                                " LEFT JOIN pvpleague_info AS pi ON st.code = pi.name" +
                                                                " WHERE pi.pvp_group = '" + (pvpLastGradeData.Value<string>("grade") ?? string.Empty).Replace("'", "''") + "'");
            pvpGradeName.text = dtPvPGrade[0][Localization.language].ToString();
            string pvpGradeType = pvpLastGradeData.Value<string>("grade");
            // Looks up the sprite name for the same grade in pvpleague_info.
            string pvpGradeIconName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from pvpleague_info where pvp_group='" + (pvpGradeType ?? string.Empty).Replace("'", "''") + "'");
            pvpGradeImage.spriteName = pvpGradeIconName;

            // Each rate divides a count by its total: accomplished/max achievements, chapter
            // wins/sorties and PvP wins/sorties.
            achieveRate.text = GetRateText(achievementData.Value<float>("achievement_accomplished"), achievementData.Value<float>("achievement_accomplished_max"));
            getShipCount.text =  achievementData.Value<string>("ship_building");
            missionCompleteCount.text = achievementData.Value<string>("mission_accomplished");
            sortieCount.text = achievementData.Value<string>("chapter_sortie");
            pvpCount.text = achievementData.Value<string>("pvp_sortie");
            sortieRate.text = GetRateText(achievementData.Value<float>("chapter_win"), achievementData.Value<float>("chapter_sortie"));
            pvpRate.text = GetRateText(achievementData.Value<float>("pvp_win"), achievementData.Value<float>("pvp_sortie"));
        }

        /// <summary>
        /// Returns "0%" when either value is zero. Otherwise the percentage is truncated toward
        /// zero, so 2 of 3 gives 66.67 and shows as "66%". A current value above the maximum shows
        /// more than 100%.
        /// </summary>
        string GetRateText(float _cur, float _max)
        {
            if (_cur == 0.0f || _max == 0.0f)
            {
                return "0%";
            }

            float rate = _cur / _max;
            int chapterRateText = (int)(rate * 100);
            var rateText = string.Format("{0}%", chapterRateText);
            return rateText;
        }
    }
}
