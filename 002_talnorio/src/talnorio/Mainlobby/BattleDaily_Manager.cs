/*
 * Drives the daily-battle panel of the battle page: it binds named UI objects to lists indexed by
 * enums, shows three daily entries that each have a normal and a hard variant, and starts the
 * chosen stage. GetPageInfo loads the entry data and works out which entries are open today and
 * which one is selected. ShowPage then fills the cards and the detail view from that state. Button
 * clicks change the selected index and the per-entry difficulty flags. The start button checks the
 * nanomaterial stock, the free tries and the paid retries before calling GoBattle, and the
 * nanomaterial cost arrives separately by message into requireNano.
 */
using talnorio.Global;
using talnorio.Global.UI;
using talnorio.Global.Util;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class BattleDaily_Manager : BattleDefault_Manager
    {
        /// <summary>
        /// Member order must match the order in which InitUIObj finds the btn_p objects in the
        /// hierarchy, because each member's integer value is used as an index into listBtn.
        /// </summary>
        enum eUIBtn
        {
            btn_p_dailyon1,
            btn_p_dailyon2,
            btn_p_dailyon3,
            btn_p_deshowlist,
            btn_p_dehidelist,
            btn_p_normal,
            btn_p_hard,
            btn_p_start
        }
        /// <summary>
        /// Its integer values index listLabel, so member order must follow the hierarchy order of
        /// the label_p objects.
        /// </summary>
        enum eUILabel
        {
            label_p_dailyname1,
            label_p_dailyinfo1,
            label_p_time1,
            label_p_dailyname2,
            label_p_dailyinfo2,
            label_p_time2,
            label_p_dailyname3,
            label_p_dailyinfo3,
            label_p_time3,
            label_p_dename,
            label_p_dedifficulty,
            label_p_pay,
            label_p_trycount
        }
        /// <summary>
        /// Its integer values index listObj; ShowRemainTime also relies on obj_p_time1, obj_p_time2
        /// and obj_p_time3 sitting at positions 0, 3 and 6.
        /// </summary>
        enum eUIObj
        {
            obj_p_time1,
            obj_p_dailychoice1,
            obj_p_dailyoff1,
            obj_p_time2,
            obj_p_dailychoice2,
            obj_p_dailyoff2,
            obj_p_time3,
            obj_p_dailychoice3,
            obj_p_dailyoff3,
            obj_p_dedifficultylist,
            obj_p_normalon,
            obj_p_hardon
        }
        enum eUISprite
        {
            spr_p_point
        }

        /// <summary>
        /// Filled by InitUIObj in hierarchy order and then read only through the enum indices
        /// above.
        /// </summary>
        List<UIButton> listBtn = new List<UIButton>();
        List<GameObject> listObj = new List<GameObject>();
        List<UILabel> listLabel = new List<UILabel>();
        List<UITexture> listTexture = new List<UITexture>();
        List<UISprite> listSprite = new List<UISprite>();

        BattleDailyUIInfo battleDailyUIInfo = new BattleDailyUIInfo();
        /// <summary>
        /// Per-entry difficulty for the three daily entries: true means normal and false means
        /// hard. SetDailyOnOffNTime resets it, and the normal and hard buttons change it.
        /// </summary>
        bool[] arrayNowSelectedNormal = new bool[3];
        int nowSelectedIndex;
        /// <summary>
        /// Setting this shows only the matching obj_p_dailychoice highlight. A value outside 0 to 2
        /// hides all three highlights and leaves none shown.
        /// </summary>
        int NowSelectedIndex
        {
            get { return nowSelectedIndex; }
            set
            {
                nowSelectedIndex = value;
                listObj[(int)eUIObj.obj_p_dailychoice1].SetActive(false);
                listObj[(int)eUIObj.obj_p_dailychoice2].SetActive(false);
                listObj[(int)eUIObj.obj_p_dailychoice3].SetActive(false);
                switch (nowSelectedIndex)
                {
                    case 0: listObj[(int)eUIObj.obj_p_dailychoice1].SetActive(true); break;
                    case 1: listObj[(int)eUIObj.obj_p_dailychoice2].SetActive(true); break;
                    case 2: listObj[(int)eUIObj.obj_p_dailychoice3].SetActive(true); break;
                }
            }
        }

        /// <summary>
        /// Stays 0 until a Msg_ShowDailyBattle_RequireNano arrives, so before that the stock check
        /// in TreatGoBattle compares against zero.
        /// </summary>
        int requireNano = 0;

        protected override void Awake()
        {
            // The base Awake runs InitUIObj and then SetBtnClick, so the lists and button
            // subscriptions are ready before the message subscription below.
            base.Awake();
            showRemainTime = true;
            // TakeUntilDestroy ends the subscription when this component is destroyed. Each
            // message overwrites both the stored cost and the pay label.
            MessageBroker.Default.Receive<Msg_ShowDailyBattle_RequireNano>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                requireNano = _x.requireNano;
                listLabel[(int)eUILabel.label_p_pay].text = _x.requireNano.ToString();
            });
        }

        protected override void InitUIObj()
        {
            var findPage = GameObject.Find("UIPage_Battle");
            // Descendants are walked in hierarchy order, and that order decides each object's list
            // index. Only objects with one of the four prefixes are kept.
            var toDescendantsList = findPage.Child("view/Layer_Depth_1/BattleDaily").Descendants().Where(x => x.name.StartsWith("btn_p") || x.name.StartsWith("obj_p") || x.name.StartsWith("label_p") || x.name.StartsWith("spr_p"));

            listBtn.Clear();
            listObj.Clear();
            listLabel.Clear();
            listSprite.Clear();

            foreach (var item in toDescendantsList)
            {
                if (item.name.StartsWith("btn_p"))
                {
                    // A name that does not match the expected enum member is only logged; it is
                    // still added, so every later index in that list is shifted.
                    if (item.name != ((eUIBtn)listBtn.Count).ToString()) Debug.LogError(item.name + " - " + ((eUIBtn)listBtn.Count).ToString() + " Wait!!! Please Check btn!");
                    var component = item.GetComponent<UIButton>();
                    listBtn.Add(component);
                }
                else if (item.name.StartsWith("obj_p"))
                {
                    if (item.name != ((eUIObj)listObj.Count).ToString()) Debug.LogError(item.name + " - " + ((eUIObj)listObj.Count).ToString() + " Wait!!! Please Check Obj!");
                    listObj.Add(item);
                }
                else if (item.name.StartsWith("label_p"))
                {
                    if (item.name != ((eUILabel)listLabel.Count).ToString()) Debug.LogError(item.name + " - " + ((eUILabel)listLabel.Count).ToString() + " Wait!!! Please Check Label!");
                    var component = item.GetComponent<UILabel>();
                    listLabel.Add(component);
                }
                else if (item.name.StartsWith("spr_p"))
                {
                    if (item.name != ((eUISprite)listSprite.Count).ToString()) Debug.LogError(item.name + " - " + ((eUISprite)listSprite.Count).ToString() + " Wait!!! Please Check Sprite!");
                    var component = item.GetComponent<UISprite>();
                    listSprite.Add(component);
                }
            }
            
        }

        /// <summary>
        /// Runs three gates in order: enough nanomaterial, then a free try on the selected entry,
        /// then a paid retry offered through a yes/no popup.
        /// </summary>
        void TreatGoBattle()
        {
            // note : 나노 제련재 확인
            var nowStock = scene_mainlobby.Instance.server_finance.nanomaterial;
            if (nowStock < requireNano)
            {
                // On a shortage, a voice line for the first fleet's idx is requested by query and
                // an OK popup is shown; no battle starts.
                var fleetIDX = pageManager.CommonManager.FleetManager.Fleet[0].IDX;
                var queryMyFleet = "select lack_nanomaterial from voice_info where idx = '" + fleetIDX + "'";
                MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql() { query = queryMyFleet, randomResult = false });

                PopupOk.Instance.TITLE = Localization.Get("ui_101", true);
                PopupOk.Instance.TEXT = Localization.Get("ui_655", true);
                PopupOk.Instance.OnOk = () => { };
                PopupOk.Instance.Open();
            }
            else
            {
                // The free-try count is read from the normal-difficulty record of the selected
                // entry, whichever difficulty is currently chosen.
                if (battleDailyUIInfo.arrayNormalDailyInfo[NowSelectedIndex].canPlayCount <= 0)
                {
                    //시청불가 - 캐시 기준
                    string query = "select " + Localization.language + " from stage_text where code = 'challenge_1'";
                    string popupTitle = SQLMainLobbyQuery.GetSQLData_One_ToString(query);

                    int currentReset = battleDailyUIInfo.arrayNormalDailyInfo[NowSelectedIndex].canCashPlayCount;
                    int maxReset = battleDailyUIInfo.arrayNormalDailyInfo[NowSelectedIndex].totCashPlayCount;

                    // No paid retries left means only an informational popup.
                    if (currentReset <= 0)
                    {
                        PopupOk.Instance.TITLE = popupTitle;
                        PopupOk.Instance.TEXT = Localization.Get("ui_653", true);
                        PopupOk.Instance.OnOk = () => { };
                        PopupOk.Instance.Open();
                    }
                    else
                    {
                        // 캐시 지불 -> 도전하기
                        PopupYesNo.Instance.TITLE = popupTitle;

                        string message = Localization.Get("ui_652", true);
                        int totalChallenge_Price = 0;
                        // Converts the remaining paid retries into the ordinal of the one being
                        // bought. For example, with maxReset 3 and currentReset 3 this gives 1, so
                        // the column reset_price1 is read; with currentReset 1 it gives 3, so
                        // reset_price3 is read.
                        int remainChallenge_ByCash_Count = maxReset - currentReset + 1;

                        string strQuery = "reset_price" + remainChallenge_ByCash_Count;
                        query = "select " + strQuery + " from challenge_info where name = 'challenge_daily'";

                        totalChallenge_Price = SQLMainLobbyQuery.GetSQLData_One_ToInt(query);

                        // Fills the three placeholders of the ui_652 text with the price, the
                        // retries left and the retry total, in that order.
                        Singleton<MainLobbyUtilManager>.Instance.ReplaceString((int)MainLobbyUtilManager.eReplace.first, ref message, totalChallenge_Price.ToString());
                        Singleton<MainLobbyUtilManager>.Instance.ReplaceString((int)MainLobbyUtilManager.eReplace.second, ref message, currentReset.ToString());
                        Singleton<MainLobbyUtilManager>.Instance.ReplaceString((int)MainLobbyUtilManager.eReplace.third, ref message, maxReset.ToString());
                        PopupYesNo.Instance.TEXT = message;
                        PopupYesNo.Instance.OnYes = () =>
                        {
                            GoBattle(true);
                        };
                        PopupYesNo.Instance.OnNo = () => { };
                        PopupYesNo.Instance.Open();
                    }
                }
                else
                {
                    // The free path first publishes the start button's hierarchy path in
                    // MsgResume, then starts the battle with the flag false; the paid path passes
                    // true.
                    MessageBroker.Default.Publish(new ControllerDialog.MsgResume() { btnFullPath = listBtn[(int)eUIBtn.btn_p_start].gameObject.GetHierarchy("/") });
                    GoBattle(false);
                }
            }
        }

        /// <summary>
        /// Every button uses ThrottleFirst of 0.5 seconds, so after a click any further clicks
        /// within half a second are dropped.
        /// </summary>
        protected override void SetBtnClick()
        {
            // Note : 스타트버튼
            listBtn[(int)eUIBtn.btn_p_start].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    TreatGoBattle();
                });

            // Note : 교체
            listBtn[(int)eUIBtn.btn_p_dailyon1].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    // The index setter moves the highlight first, so SelectcDay then reads the new
                    // entry's difficulty flag.
                    NowSelectedIndex = 0;
                    SelectcDay();
                });
            listBtn[(int)eUIBtn.btn_p_dailyon2].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    NowSelectedIndex = 1;
                    SelectcDay();
                });
            listBtn[(int)eUIBtn.btn_p_dailyon3].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    NowSelectedIndex = 2;
                    SelectcDay();
                });

            // Note : 난이도 조절
            listBtn[(int)eUIBtn.btn_p_deshowlist].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    // Opens the difficulty list and marks whichever of normal or hard is stored
                    // for the selected entry.
                    listObj[(int)eUIObj.obj_p_dedifficultylist].SetActive(true);

                    if (arrayNowSelectedNormal[NowSelectedIndex] == true)
                    {
                        listObj[(int)eUIObj.obj_p_normalon].SetActive(true);
                        listObj[(int)eUIObj.obj_p_hardon].SetActive(false);
                    }
                    else
                    {
                        listObj[(int)eUIObj.obj_p_normalon].SetActive(false);
                        listObj[(int)eUIObj.obj_p_hardon].SetActive(true);
                    }
                });
            listBtn[(int)eUIBtn.btn_p_dehidelist].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    listObj[(int)eUIObj.obj_p_dedifficultylist].SetActive(false);
                });
            listBtn[(int)eUIBtn.btn_p_normal].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    listObj[(int)eUIObj.obj_p_normalon].SetActive(true);
                    listObj[(int)eUIObj.obj_p_hardon].SetActive(false);
                    // Only the selected entry switches to normal. ShowDailyInfo then redraws all
                    // three cards because each card's title, text and image depend on its
                    // difficulty.
                    arrayNowSelectedNormal[NowSelectedIndex] = true;
                    listObj[(int)eUIObj.obj_p_dedifficultylist].SetActive(false);
                    ShowDetailInfo(battleDailyUIInfo.arrayNormalDailyInfo[NowSelectedIndex]);
                    ShowDailyInfo();
                });
            listBtn[(int)eUIBtn.btn_p_hard].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    // Hard can be picked only after the normal stage of the selected entry appears
                    // in the server's cleared list. Otherwise the list closes, a popup explains
                    // why, and the flag stays unchanged.
                    if (IsNormalClear() == false)
                    {
                        listObj[(int)eUIObj.obj_p_dedifficultylist].SetActive(false);
                        // Note : 팝업
                        string query = "select " + Localization.language + " from stage_text where code = 'challenge_1'";
                        string popupTitle = SQLMainLobbyQuery.GetSQLData_One_ToString(query);

                        PopupOk.Instance.TITLE = popupTitle;
                        PopupOk.Instance.TEXT = Localization.Get("ui_654", true);
                        PopupOk.Instance.OnOk = () => { };
                        PopupOk.Instance.Open();
                    }
                    else
                    {
                        listObj[(int)eUIObj.obj_p_normalon].SetActive(false);
                        listObj[(int)eUIObj.obj_p_hardon].SetActive(true);
                        arrayNowSelectedNormal[NowSelectedIndex] = false;
                        listObj[(int)eUIObj.obj_p_dedifficultylist].SetActive(false);
                        ShowDetailInfo(battleDailyUIInfo.arrayHardDailyInfo[NowSelectedIndex]);
                        ShowDailyInfo();
                    }
                });
        }

        /// <summary>
        /// Refreshes only the detail view for the newly selected entry, using the stored difficulty
        /// of that entry.
        /// </summary>
        void SelectcDay()
        {
            if (arrayNowSelectedNormal[NowSelectedIndex])
            {
                ShowDetailInfo(battleDailyUIInfo.arrayNormalDailyInfo[NowSelectedIndex]);
            }
            else
            {
                ShowDetailInfo(battleDailyUIInfo.arrayHardDailyInfo[NowSelectedIndex]);
            }
        }

        /// <summary>
        /// Writes the same remaining-time text to each entry whose time object is active.
        /// SetDailyOnOff shows that object only for entries playable today.
        /// </summary>
        public override void ShowRemainTime(string _RemainTime)
        {
            for(int i=0; i < 3; i++)
            {
                switch (i)
                {
                    case 0:
                        if (listObj[0].activeSelf)
                        {
                            listLabel[(int)eUILabel.label_p_time1].text = _RemainTime;
                        }
                        break;

                    case 1:
                        if (listObj[3].activeSelf)
                        {
                            listLabel[(int)eUILabel.label_p_time2].text = _RemainTime;
                        }
                        break;

                    case 2:
                        if (listObj[6].activeSelf)
                        {
                            listLabel[(int)eUILabel.label_p_time3].text = _RemainTime;
                        }
                        break;
                }
            }
        }

        public override void ShowPage()
        {
            // GetPageInfo must have run first, because this reads battleDailyUIInfo and the
            // difficulty flags that it prepares.
            ShowDailyInfo();

            if (arrayNowSelectedNormal[NowSelectedIndex])
            {
                ShowDetailInfo(battleDailyUIInfo.arrayNormalDailyInfo[NowSelectedIndex]);
            }
            else
            {
                ShowDetailInfo(battleDailyUIInfo.arrayHardDailyInfo[NowSelectedIndex]);
            }

            // Publishes the dailystage_start keyword to the tutorial player each time the page is
            // shown.
            MessageBroker.Default.Publish(new talnorio.Global.Tutorial.TutorialPlayer.Msg() { keyword = "dailystage_start" });
        }

        public override void GetPageInfo(Page_Battle_Manager _PageManager)
        {
            // The base call stores pageManager before the daily data is loaded and
            // SetDailyOnOffNTime reads it.
            base.GetPageInfo(_PageManager);

            SQLMainLobbyQuery.GetBattleDailyUIInfo(ref battleDailyUIInfo, scene_mainlobby.Instance.server_challenge_daily);
            SetDailyOnOffNTime();
        }

        /// <summary>
        /// Runs a linear search of the server's cleared stages for the normal stage idx of the
        /// selected entry. An empty list returns false.
        /// </summary>
        bool IsNormalClear()
        {
            var daily_stage_idx = battleDailyUIInfo.arrayNormalDailyInfo[NowSelectedIndex].stageIdx;

            for (int i = 0; i < scene_mainlobby.Instance.server_challenge_daily.cleared_stages.Count; i++)
            {
                var serverStage_idx = scene_mainlobby.Instance.server_challenge_daily.cleared_stages[i].stage_idx;

                if (daily_stage_idx == serverStage_idx)
                    return true;
            }
            return false;
        }

        void GoBattle(bool bDontShowPopup_GoBattle)
        {
            // Chooses between the normal and hard stage idx of the selected entry using its
            // difficulty flag.
            var stageIdx = arrayNowSelectedNormal[NowSelectedIndex] ? battleDailyUIInfo.arrayNormalDailyInfo[NowSelectedIndex].stageIdx : battleDailyUIInfo.arrayHardDailyInfo[NowSelectedIndex].stageIdx;
            // Sets the page manager's startBattleDontRefreshAccount flag before the coroutine
            // starts.
            pageManager.startBattleDontRefreshAccount = true;
            StartCoroutine(scene_mainlobby.Instance.goBattleManager.MainLobby_GoDaily1(stageIdx, bDontShowPopup_GoBattle, pageManager.CommonManager.FleetManager));
        }

        /// <summary>
        /// Puts the difficulty control back to its collapsed state: the show button is visible, the
        /// hide button is hidden, the list is closed, and the label reads NORMAL or HARD for the
        /// selected entry.
        /// </summary>
        void ShowDifficultyList(BattleDailyUIInfo.DailyInfo _DailyInfo)
        {
            listBtn[(int)eUIBtn.btn_p_deshowlist].gameObject.SetActive(true);
            listBtn[(int)eUIBtn.btn_p_dehidelist].gameObject.SetActive(false);
            listLabel[(int)eUILabel.label_p_dedifficulty].text = arrayNowSelectedNormal[NowSelectedIndex] ? "NORMAL" : "HARD";
            listObj[(int)eUIObj.obj_p_dedifficultylist].SetActive(false);
        }

        // 상세정보
        void ShowDetailInfo(BattleDailyUIInfo.DailyInfo _DailyInfo)
        {
            listLabel[(int)eUILabel.label_p_dename].text = _DailyInfo.title;
            ShowDifficultyList(_DailyInfo);
            // Shown as remaining over total, for example 2/3 when two of three free tries are
            // left.
            listLabel[(int)eUILabel.label_p_trycount].text = _DailyInfo.canPlayCount.ToString() + "/" + _DailyInfo.totPlayCount.ToString();

            // Recommended power and rewards are drawn by the shared page manager, not by this
            // panel.
            pageManager.ShowDetailInfo(_DailyInfo.recommendPower, _DailyInfo.listReward);
            //CL-527 : 나노 제련제 추가 
            listSprite[(int)eUISprite.spr_p_point].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from currency_info where title='nanomaterial'");
        }

        // 일일 던전 정보 
        void ShowDailyInfo()
        {
            // Each card independently shows the normal or hard record according to its own flag.
            // The card image goes onto the UITexture of that card's dailyon button, loaded through
            // ResMgr from imgPath.
            if (arrayNowSelectedNormal[0])
            {
                listLabel[(int)eUILabel.label_p_dailyname1].text = battleDailyUIInfo.arrayNormalDailyInfo[0].title;
                listLabel[(int)eUILabel.label_p_dailyinfo1].text = battleDailyUIInfo.arrayNormalDailyInfo[0].context;
                (listBtn[(int)eUIBtn.btn_p_dailyon1].gameObject.GetComponent(typeof(UITexture)) as UITexture).mainTexture = ResMgr.Instance.Refrence(battleDailyUIInfo.arrayNormalDailyInfo[0].imgPath, typeof(Texture)) as Texture;
            }
            else
            {
                listLabel[(int)eUILabel.label_p_dailyname1].text = battleDailyUIInfo.arrayHardDailyInfo[0].title;
                listLabel[(int)eUILabel.label_p_dailyinfo1].text = battleDailyUIInfo.arrayHardDailyInfo[0].context;
                (listBtn[(int)eUIBtn.btn_p_dailyon1].gameObject.GetComponent(typeof(UITexture)) as UITexture).mainTexture = ResMgr.Instance.Refrence(battleDailyUIInfo.arrayHardDailyInfo[0].imgPath, typeof(Texture)) as Texture;
            }

            if (arrayNowSelectedNormal[1])
            {
                listLabel[(int)eUILabel.label_p_dailyname2].text = battleDailyUIInfo.arrayNormalDailyInfo[1].title;
                listLabel[(int)eUILabel.label_p_dailyinfo2].text = battleDailyUIInfo.arrayNormalDailyInfo[1].context;
                (listBtn[(int)eUIBtn.btn_p_dailyon2].gameObject.GetComponent(typeof(UITexture)) as UITexture).mainTexture = ResMgr.Instance.Refrence(battleDailyUIInfo.arrayNormalDailyInfo[1].imgPath, typeof(Texture)) as Texture;
            }
            else
            {
                listLabel[(int)eUILabel.label_p_dailyname2].text = battleDailyUIInfo.arrayHardDailyInfo[1].title;
                listLabel[(int)eUILabel.label_p_dailyinfo2].text = battleDailyUIInfo.arrayHardDailyInfo[1].context;
                (listBtn[(int)eUIBtn.btn_p_dailyon2].gameObject.GetComponent(typeof(UITexture)) as UITexture).mainTexture = ResMgr.Instance.Refrence(battleDailyUIInfo.arrayHardDailyInfo[1].imgPath, typeof(Texture)) as Texture;
            }

            if (arrayNowSelectedNormal[2])
            {
                listLabel[(int)eUILabel.label_p_dailyname3].text = battleDailyUIInfo.arrayNormalDailyInfo[2].title;
                listLabel[(int)eUILabel.label_p_dailyinfo3].text = battleDailyUIInfo.arrayNormalDailyInfo[2].context;
                (listBtn[(int)eUIBtn.btn_p_dailyon3].gameObject.GetComponent(typeof(UITexture)) as UITexture).mainTexture = ResMgr.Instance.Refrence(battleDailyUIInfo.arrayNormalDailyInfo[2].imgPath, typeof(Texture)) as Texture;
            }
            else
            {
                listLabel[(int)eUILabel.label_p_dailyname3].text = battleDailyUIInfo.arrayHardDailyInfo[2].title;
                listLabel[(int)eUILabel.label_p_dailyinfo3].text = battleDailyUIInfo.arrayHardDailyInfo[2].context;
                (listBtn[(int)eUIBtn.btn_p_dailyon3].gameObject.GetComponent(typeof(UITexture)) as UITexture).mainTexture = ResMgr.Instance.Refrence(battleDailyUIInfo.arrayHardDailyInfo[2].imgPath, typeof(Texture)) as Texture;
            }
        }

        /// <summary>
        /// Passing true marks the entry closed: the off overlay is shown and its time object is
        /// hidden. False does the reverse. An index outside 0 to 2 changes nothing.
        /// </summary>
        void SetDailyOnOff(int _Index, bool _Active)
        {
            switch (_Index)
            {
                case 0:
                    listObj[(int)eUIObj.obj_p_dailyoff1].SetActive(_Active);
                    listObj[(int)eUIObj.obj_p_time1].SetActive(!_Active);
                    break;
                case 1:
                    listObj[(int)eUIObj.obj_p_dailyoff2].SetActive(_Active);
                    listObj[(int)eUIObj.obj_p_time2].SetActive(!_Active);
                    break;
                case 2:
                    listObj[(int)eUIObj.obj_p_dailyoff3].SetActive(_Active);
                    listObj[(int)eUIObj.obj_p_time3].SetActive(!_Active);
                    break;
            }
        }

        /// <summary>
        /// For each of the three entries, this resets the difficulty to normal, lets SetDifficulity
        /// switch it to hard, and sets the open or closed look from today's weekday. The first open
        /// entry becomes the selection; if none is open, NowSelectedIndex keeps its old value.
        /// </summary>
        void SetDailyOnOffNTime()
        {
            bool isFirstSelect = false;
            for (int i = 0; i < 3; i++)
            {
                // Note : 요일
                var localTime = (int)scene_mainlobby.Instance.GServerLocalTime.DayOfWeek;
                // DayOfWeek counts Sunday as 0. Mapping it to 7 gives Monday 1 through Sunday 7,
                // so localTime - 1 indexes arrayCanPlayDay from Monday 0 to Sunday 6. For example,
                // Sunday reads index 6.
                if (localTime == 0) localTime = 7;

                arrayNowSelectedNormal[i] = true;
                SetDifficulity(i);

                // Only the normal record's play days decide whether the entry is open.
                if (battleDailyUIInfo.arrayNormalDailyInfo[i].arrayCanPlayDay[localTime - 1] == 1)
                {
                    SetDailyOnOff(i, false); // --- 입장 가능일 때 
                    if (isFirstSelect == false)
                    {
                        isFirstSelect = true;
                        NowSelectedIndex = i;
                    }
                }
                else
                {
                    SetDailyOnOff(i, true); // ---- 입장 불가능일 떄 
                }
            }
        }

        /// <summary>
        /// Switches the entry to hard when the account's latest daily stage idx equals that entry's
        /// hard stage idx. If the account, last_challenge_play or daily is null, the entry stays
        /// normal.
        /// </summary>
        void SetDifficulity(int _Index)
        {
            if (scene_mainlobby.Instance.server_account == null ||
                scene_mainlobby.Instance.server_account.last_challenge_play == null ||
                scene_mainlobby.Instance.server_account.last_challenge_play.daily == null)
                return;

            if (scene_mainlobby.Instance.server_account.last_challenge_play.daily.latest_stage_idx == battleDailyUIInfo.arrayHardDailyInfo[_Index].stageIdx)
            {
                arrayNowSelectedNormal[_Index] = false;
            }
        }
    }
}
