/*
 * Drives several main-lobby UI pages and the messages they exchange through the UniRx
 * MessageBroker. Page_Battle_Manager routes challenge data from the server to one of several
 * battle sub-page managers and shows a countdown to the daily refresh. Page_Common_Manager runs
 * the shared top bar: it shows currency amounts and sends currency buttons to the shop.
 * Page_Default_Manager gathers its widgets by name prefix, and Page_ItemStorage_Manager
 * initializes its view each time it opens. Subscriptions are made in Awake with TakeUntilDestroy,
 * so they end when the object is destroyed. Widget lists are filled in hierarchy order and then
 * indexed by enum ordinals, so the order of the named children must match the enum order.
 */
using UnityEngine;
using System.Linq;
using UniRx;
using Unity.Linq;
using talnorio.Mainlobby.ItemStorage;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// Page_Battle_Manager publishes this message each time a battle page opens, with IsOpen false
    /// and rankingSpecies set to infinite.
    /// </summary>
    public class MsgGoRanking
    {
        public bool IsOpen;
        public RankingSpecies rankingSpecies;
    }

    //흩어져 있는 전투 페이지 관리자
    public class Page_Battle_Manager : Page_Manager
    {
        //랭킹 페이지 관리자
        public BattleRanking_Manager rankingManager;
        /// <summary>
        /// Inspector-filled table that pairs a PageName with its battle sub-page manager. The
        /// lookups scan it in order and return the first match, so a duplicate pageName hides later
        /// entries from lookups; OpenPage still visits every entry.
        /// </summary>
        [SerializeField] private System.Collections.Generic.List<BattlePageManager> listBattlePageObj = new System.Collections.Generic.List<BattlePageManager>();

        /// <summary>
        /// Written only by SetNowBattlePageManager, always together with nowBattlePageManager.
        /// </summary>
        [HideInInspector]
        public PageName nowPage = PageName.None;
        //timespan
        private System.TimeSpan timeSpan;
        /// <summary>
        /// The next daily refresh moment, computed in InitChallengeTime from the server local time;
        /// timeSpan is the remaining gap and is recomputed on each Msg_RefreshTime.
        /// </summary>
        private System.DateTime refreshTime;
        /// <summary>
        /// A Time.time threshold that limits re-requests of daily data to one every 10 seconds once
        /// the countdown has gone negative.
        /// </summary>
        private float checkTime = 0;
        //현재 전투 페이지 관리자
        public BattleCommon_Manager CommonManager;
        private BattleDefault_Manager nowBattlePageManager = null;

        /// <summary>
        /// Stays false until InitChallengeTime has seen challenge data. The refresh handler does
        /// nothing before then, because refreshTime would still hold its default value.
        /// </summary>
        private bool initTime;

        //Local of pvp to rank up, not from pvp page in pvp start button
        public bool startBattleDontRefreshAccount;

        [System.Serializable]
        public class BattlePageManager
        {
            /// <summary>
            /// One row of the lookup table; pageName is the key that both GetBattlePageManager
            /// overloads and OpenPage match against.
            /// </summary>
            public BattleDefault_Manager pageManager;
            public PageName pageName = PageName.None;
        }

        /// <summary>
        /// Only daily, simulation and infinite map to a page. Any other key, such as
        /// infinite_ranking_list, leaves findPage as None, and the result is then null unless some
        /// entry is registered under None.
        /// </summary>
        private BattleDefault_Manager GetBattlePageManager(EServerDataChallengeKey _ChallengeKey)
        {
            PageName findPage = PageName.None;
			switch(_ChallengeKey)
            {
                case EServerDataChallengeKey.daily: findPage = PageName.BattleDaily; break;
                case EServerDataChallengeKey.simulation: findPage = PageName.BattleSimulation; break;
                case EServerDataChallengeKey.infinite: findPage = PageName.BattleInfinite; break;
            }

            for (int i = 0; i < listBattlePageObj.Count; i++)
            {
                if (listBattlePageObj[i].pageName == findPage)
                {
                    return listBattlePageObj[i].pageManager;
                }
            }
            return null;
        }

        /// <summary>
        /// Same linear scan as the key overload, but matched directly on page name; returns null
        /// when nothing matches.
        /// </summary>
        private BattleDefault_Manager GetBattlePageManager(PageName _PageName)
        {
            for (int i = 0; i < listBattlePageObj.Count; i++)
            {
                if (listBattlePageObj[i].pageName == _PageName)
                {
                    return listBattlePageObj[i].pageManager;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same key-to-page mapping as GetBattlePageManager, then delegates, so an
        /// unmapped key selects PageName.None.
        /// </summary>
        private void SetNowBattlePageManager(EServerDataChallengeKey _ChallengeKey)
        {
            PageName findPage = PageName.None;
            switch (_ChallengeKey)
            {
                case EServerDataChallengeKey.daily: findPage = PageName.BattleDaily; break;
                case EServerDataChallengeKey.simulation: findPage = PageName.BattleSimulation; break;
                case EServerDataChallengeKey.infinite: findPage = PageName.BattleInfinite; break;
            }
            SetNowBattlePageManager(findPage);
        }

        /// <summary>
        /// nowPage is set even when no entry matches. nowBattlePageManager is cleared first, so a
        /// miss leaves it null rather than pointing at the previous sub-page.
        /// </summary>
        private void SetNowBattlePageManager(PageName _PageName)
        {
            nowPage = _PageName;
            nowBattlePageManager = null;
            for (int i = 0; i < listBattlePageObj.Count; i++)
            {
                if (listBattlePageObj[i].pageName == _PageName)
                {
                    nowBattlePageManager = listBattlePageObj[i].pageManager;
                    break;
                }
            }
        }


       
        /// <summary>
        /// Returns without touching initTime when no challenge data has arrived yet. The server
        /// time has to be set before GServerLocalTime is read, because both the refresh moment and
        /// the first gap are derived from that local time.
        /// </summary>
        private void InitChallengeTime()
        {
            if (scene_mainlobby.Instance.server_challenge == null) return;
            initTime = true;
            scene_mainlobby.Instance.SetCurrentServerTime(scene_mainlobby.Instance.server_challenge.current_server_time);
            this.refreshTime = Singleton<MainLobbyUtilManager>.Instance.GetDailyRefreshTime(scene_mainlobby.Instance.GServerLocalTime);

            this.timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(this.refreshTime, scene_mainlobby.Instance.GServerLocalTime);
        }

        /// <summary>
        /// When there is no network connector, the scene's testPage is selected so that a sub-page
        /// exists without server data.
        /// </summary>
        private void Awake()
        {
            this.startBattleDontRefreshAccount = false;
            this.tutorialPage = talnorio.Global.Tutorial.TutorialPage.Battle;
            if (arpeggio.net.Connector.instance == null)
            {
                SetNowBattlePageManager(scene_mainlobby.Instance.testPage);
            }

            // 흩어져 있는 전투 페이지 인터페이스
            MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this).Where(_x => _x.key == EServerDataKey.challenge && (_x.challengekey == EServerDataChallengeKey.daily || _x.challengekey == EServerDataChallengeKey.infinite || _x.challengekey == EServerDataChallengeKey.infinite_ranking_list || _x.challengekey == EServerDataChallengeKey.simulation) || _x.key == EServerDataKey.account && !this.startBattleDontRefreshAccount && (scene_mainlobby.Instance.NowPage == PageName.BattleDaily || scene_mainlobby.Instance.NowPage == PageName.BattleInfinite || scene_mainlobby.Instance.NowPage == PageName.BattleSimulation)).Subscribe(_x =>
            {
                // The filter above passes challenge updates for daily, infinite,
                // infinite_ranking_list and simulation. It also passes account updates while a
                // battle page is current and startBattleDontRefreshAccount is false. Nothing
                // happens until a sub-page is selected or while MainChallenge is current. After
                // the page is shown, the countdown base is recomputed from the new data.
                if (this.nowBattlePageManager == null || scene_mainlobby.Instance.NowPage == PageName.MainChallenge) return;
                StartCoroutine(ShowPage(_x.challengekey));
                this.InitChallengeTime();
            });


            MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // Runs only on the three battle pages; on every other page the tick is ignored.
                if (scene_mainlobby.Instance.NowPage != PageName.BattleDaily && scene_mainlobby.Instance.NowPage != PageName.BattleInfinite && scene_mainlobby.Instance.NowPage != PageName.BattleSimulation) return;

                if (this.initTime)
                {
                    this.timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(this.refreshTime, scene_mainlobby.Instance.GServerLocalTime);
                    // A negative gap means the refresh moment has passed, so daily data is
                    // requested again instead of showing a negative time. The subscription above
                    // recomputes refreshTime through InitChallengeTime when new daily challenge
                    // data is announced.
                    if (this.timeSpan.TotalSeconds < 0)
                    {
                        if (arpeggio.net.Connector.instance != null && UnityEngine.Time.time > checkTime)
                        {
                            // Example: a tick at Time.time 30 sets checkTime to 40, and ticks
                            // before 40 send no further request.
                            checkTime = UnityEngine.Time.time + 10;
                            scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.daily, null, arpeggio.net.Connector.QueryCmd.Get);
                        }
                    }
                    else SetRemainTime();
                }
            });
        }

        /// <summary>
        /// Polls every frame until viewObj is active, then fills and shows the common part first.
        /// The sub-page for the key always receives its data, but it is shown only if it is the
        /// current one, so data arriving for another battle page stays hidden.
        /// </summary>
        private System.Collections.IEnumerator ShowPage(EServerDataChallengeKey ChallengeKey)
        {
            while (!viewObj.activeSelf) { yield return null; }

            this.CommonManager.GetPageInfo(this);
            this.CommonManager.ShowPage();

            BattleDefault_Manager PageManager = GetBattlePageManager(ChallengeKey);
            if (PageManager != null)
            {
                PageManager.GetPageInfo(this);
                if (PageManager == this.nowBattlePageManager) PageManager.ShowPage();
            }
        }



        //남은 시간
        private void SetRemainTime()
        {
            // The only caller runs on the three battle pages, so the switch normally takes the
            // break. On any other page the manager is reselected from NowPage, which usually
            // yields null and ends the method.
            if (nowBattlePageManager == null) return;

            switch (scene_mainlobby.Instance.NowPage)
            {
                case PageName.BattleDaily:
                case PageName.BattleInfinite:
                case PageName.BattleSimulation:
                    break;
                default:
                    SetNowBattlePageManager(scene_mainlobby.Instance.NowPage);
                    break;
            }


            // Sub-pages whose showRemainTime is false get no countdown text.
            if (nowBattlePageManager == null || !nowBattlePageManager.showRemainTime) return;


            // Builds hh:mm:ss with two-digit fields, e.g. a gap of 3h 5m 9s gives "03:05:09". Only
            // the hour component of the TimeSpan is used, so whole days are dropped: 1 day 2h 3m
            // 4s shows "02:03:04".
            string time = string.Empty;
            string strHour = string.Format("{0}", this.timeSpan.Hours.ToString("D2"));
            time += strHour + ":";
            string strMin = string.Format("{0}", this.timeSpan.Minutes.ToString("D2"));
            time += strMin + ":";
            string strScecond = string.Format("{0}", this.timeSpan.Seconds.ToString("D2"));
            time += strScecond;
            nowBattlePageManager.ShowRemainTime(time);
        }

        /// <summary>
        /// Selects the sub-page, tells listeners to close the infinite ranking, then requests the
        /// matching challenge data. The answer comes back through the MsgServerDataChange
        /// subscription in Awake, which shows the page. Pages other than the three battle pages
        /// send no request.
        /// </summary>
        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            this.startBattleDontRefreshAccount = false;

            SetNowBattlePageManager(_nowPage);

            MsgGoRanking goRanking = new MsgGoRanking();
            goRanking.IsOpen = false;
            goRanking.rankingSpecies = RankingSpecies.infinite;
            MessageBroker.Default.Publish<MsgGoRanking>(goRanking);

            switch (_nowPage)
            {
                case PageName.BattleDaily: scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.daily, null, arpeggio.net.Connector.QueryCmd.Get); break;
                case PageName.BattleInfinite: scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.infinite, null, arpeggio.net.Connector.QueryCmd.Get); break;
                case PageName.BattleSimulation: scene_mainlobby.Instance.packetManager.Challenge_Request_Serverdata(EServerDataChallengeKey.simulation, null, arpeggio.net.Connector.QueryCmd.Get); break;
            }
        }

        //상세 정보 출력
        public void ShowDetailInfo(int _RecommendPower, System.Collections.Generic.List<Reward> listReward)
        {
            // Detail display is handled entirely by the common manager.
            this.CommonManager.ShowDetailInfo(_RecommendPower, listReward);
        }
        /// <summary>
        /// After the base and common managers open, each entry whose pageName equals the new page
        /// is opened and every other entry is closed.
        /// </summary>
        public override void OpenPage(PageName _NewPage, PageName _OldPage)
        {
            base.OpenPage(_NewPage, _OldPage);

            this.CommonManager.OpenPage(_NewPage);
            for (int i = 0; i < listBattlePageObj.Count; i++)
            {
                if(listBattlePageObj[i].pageName == _NewPage)
                {
                    listBattlePageObj[i].pageManager.OpenPage(_NewPage);
                }
                else
                {
                    listBattlePageObj[i].pageManager.ClosePage();
                }
            }
        }
    }

    public class Page_Common_Manager : Page_Manager
    {
        [SerializeField] Transform tranCurrencyBtn;
        /// <summary>
        /// Diamond breakdown tooltip; its active state always follows isShowDiamondDetail through
        /// SetActiveDiamondDetailTooltip.
        /// </summary>
        [SerializeField] GameObject objTooltipDiamondDetail = null;
        [SerializeField] private System.Collections.Generic.List<MoveCurrencyBtn> listMoveCurrencyBtn = new System.Collections.Generic.List<MoveCurrencyBtn>();

        [System.Serializable]
        public class MoveCurrencyBtn
        {
            public PageName pageName = PageName.None;
            public float moveX = 0;
        }

        /// <summary>
        /// Filled by InitUIObj in hierarchy order and read by enum ordinal, e.g.
        /// listLabel[(int)eUILabel.label_p_cash] is the third label found.
        /// </summary>
        private System.Collections.Generic.List<UILabel> listLabel = new System.Collections.Generic.List<UILabel>();
        private System.Collections.Generic.List<UISprite> listSprite = new System.Collections.Generic.List<UISprite>();

        /// <summary>
        /// Member order must match the order in which the btn_p_ children appear under the top bar,
        /// because the button list is indexed by these ordinals.
        /// </summary>
        private enum eUIButton
        {
            btn_p_gold,
            btn_p_cash,
            btn_p_plus,
            btn_p_metal,
            btn_p_nano_ticket,
            btn_p_back,
            btn_p_dia_close,
        }

        private enum eUILabel
        {
            label_p_gold,
            label_p_goldmax,
            label_p_cash,
            label_p_metal,
            label_p_nano_ticket,
            label_p_nanomax,
            label_p_free_num,
            label_p_purchase_num,
        }

        private enum eUISprite
        {
            spr_p_nano_ticket,
        }

        /// <summary>
        /// Chooses which currency the shared nano/ticket slot shows: nanomaterial by default,
        /// building tickets on ShipBuilding.
        /// </summary>
        private enum eFinanceMode
        {
            eNanomaterialMode = 0,
            eFastTicketMode,
        }

        private PageName nowPage = PageName.None;

        private eFinanceMode financeMode = eFinanceMode.eNanomaterialMode;
        private bool isShowDiamondDetail = false;

        /// <summary>
        /// Finds the top bar by scene object name and walks all its descendants. Each prefix goes
        /// to its own list, and a child's index in that list is its position among same-prefix
        /// children.
        /// </summary>
        private void InitUIObj()
        {
            var go = UnityEngine.GameObject.Find("UIPage_Common");
            var uipage_object_tree = go.Child("view/Layer_Depth_3/top");
            var children = uipage_object_tree.Descendants().Where(x => x.name.StartsWith("label_p_") || x.name.StartsWith("btn_p_") || x.name.StartsWith("spr_p_"));
            listLabel.Clear();
            listBtn.Clear();
            listSprite.Clear();
            foreach (var child in children)
            {
                if (child.name.StartsWith("label_p_"))
                {
                    if (child.name != ((eUILabel)(listLabel.Count)).ToString())
                    {
                    }
                    var copm = child.GetComponent<UILabel>();
                    listLabel.Add(copm);
                }
                else if (child.name.StartsWith("btn_p_"))
                {
                    if (child.name != ((eUIButton)(listBtn.Count)).ToString())
                    {
                    }
                    var copm = child.GetComponent<UIButton>();
                    listBtn.Add(copm);
                }
                else if (child.name.StartsWith("spr_p_"))
                {
                    if (child.name != ((eUISprite)(listSprite.Count)).ToString())
                    {
                    }
                    var copm = child.GetComponent<UISprite>();
                    listSprite.Add(copm);
                }
            }
        }

        /// <summary>
        /// Must run after InitUIObj, since it indexes listBtn. Every button uses ThrottleFirst of
        /// 0.5 s: the first click passes, and further clicks within half a second are dropped.
        /// </summary>
        private void TreatBtnClick()
        {
            listBtn[(int)eUIButton.btn_p_cash].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                // Each click on the diamond amount flips the tooltip between shown and hidden.
                isShowDiamondDetail = !isShowDiamondDetail;
                SetActiveDiamondDetailTooltip();
            });

            // Leaving PVP first hides the 3D defense fleet. The page change to Shop is published
            // before the tab message, so the shop is opened before its tab is chosen.
            listBtn[(int)eUIButton.btn_p_plus].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                if (scene_mainlobby.Instance.NowPage == PageName.BattlePVP)
                {
                    MessageBroker.Default.Publish(new MsgShowDefenseFleet3D { show = false });
                }

                MessageBroker.Default.Publish(new MsgMainLobbyChangePage { ChangeToPage = PageName.Shop });
                MessageBroker.Default.Publish(new MsgClick_ShopTab { shop_Type = "dia_shop" });

            });

            listBtn[(int)eUIButton.btn_p_gold].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                if (scene_mainlobby.Instance.NowPage == PageName.BattlePVP)
                {
                    MessageBroker.Default.Publish(new MsgShowDefenseFleet3D { show = false });
                }

                MessageBroker.Default.Publish(new MsgMainLobbyChangePage { ChangeToPage = PageName.Shop });
                MessageBroker.Default.Publish(new MsgClick_ShopTab { shop_Type = "currency_shop" });
            });

            listBtn[(int)eUIButton.btn_p_metal].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {

            });
            listBtn[(int)eUIButton.btn_p_nano_ticket].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                if (scene_mainlobby.Instance.NowPage == PageName.BattlePVP)
                {
                    MessageBroker.Default.Publish(new MsgShowDefenseFleet3D { show = false });
                }

                MessageBroker.Default.Publish(new MsgMainLobbyChangePage { ChangeToPage = PageName.Shop });
                MessageBroker.Default.Publish(new MsgClick_ShopTab { shop_Type = "currency_shop" });
            });

            // The back button acts only on MainChallenge, and only while the 3D camera is not
            // heading into battle. It reports its full hierarchy path in MsgResume before
            // returning to Main.
            listBtn[(int)eUIButton.btn_p_back].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                if(nowPage == PageName.MainChallenge)
                {
                    if (scene_mainlobby.Instance.Copy3DCam.GoingBattle == false)
                    {
                        MessageBroker.Default.Publish(
                            new talnorio.Global.ControllerDialog.MsgResume { btnFullPath = MethodExtensionForMonoBehaviourTransform.GetHierarchy(listBtn[(int)eUIButton.btn_p_back].gameObject, "/") });
                        MessageBroker.Default.Publish(new MsgMainLobbyChangePage { ChangeToPage = PageName.Main });
                    }
                }
            });

            // Closes the tooltip regardless of its current state.
            listBtn[(int)eUIButton.btn_p_dia_close].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                isShowDiamondDetail = false;
                SetActiveDiamondDetailTooltip();

            });


        }

        /// <summary>
        /// InitUIObj has to come before TreatBtnClick, because the click bindings read the button
        /// list.
        /// </summary>
        private void Awake()
        {
            this.tutorialPage = talnorio.Global.Tutorial.TutorialPage.Common;
            InitUIObj();
            TreatBtnClick();
            // Every finance data change redraws the currency labels.
            MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this).Where(a => a.key == EServerDataKey.finance).Subscribe(_x =>
            {
                StartCoroutine(ShowFinance());
            });

            //진행되는 화면 bind
            MessageBroker.Default.Receive<MsgMainLobbyChangePage>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // Stores the page for the back button's check. The back button is visible only on
                // MainChallenge. ShipBuilding switches the shared slot to building tickets, and
                // every other page switches it back to nanomaterial.
                nowPage = _x.ChangeToPage;

                if (_x.ChangeToPage == PageName.MainChallenge)
                {
                    listBtn[(int)eUIButton.btn_p_back].gameObject.SetActive(true);
                    financeMode = eFinanceMode.eNanomaterialMode;
                    StartCoroutine(ShowFinance());
                }
                else if (_x.ChangeToPage == PageName.ShipBuilding)
                {
                    listBtn[(int)eUIButton.btn_p_back].gameObject.SetActive(false);
                    financeMode = eFinanceMode.eFastTicketMode;
                    StartCoroutine(ShowFinance());
                }
                else
                {
                    listBtn[(int)eUIButton.btn_p_back].gameObject.SetActive(false);
                    financeMode = eFinanceMode.eNanomaterialMode;
                    StartCoroutine(ShowFinance());
                }
            });
            
            MessageBroker.Default.Receive<MsgShow2DUI>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // Shows or hides the whole top bar together with the other 2D UI.
                viewObj.SetActive(_x.isShow);
            });
        }

        /// <summary>
        /// Waits frame by frame until finance data exists. Coroutines started before that point all
        /// resume once it arrives and read financeMode then, so they all draw the current mode.
        /// </summary>
        private System.Collections.IEnumerator ShowFinance()
        {
            while (scene_mainlobby.Instance.server_finance == null) { yield return null; }
            listLabel[(int)eUILabel.label_p_nanomax].text = "Max " + string.Format("{0}", scene_mainlobby.Instance.MaxLevelNano.ToString());
            listLabel[(int)eUILabel.label_p_goldmax].text = "Max " + string.Format("{0}", scene_mainlobby.Instance.MaxLevelGold.ToString());
            listLabel[(int)eUILabel.label_p_gold].text = string.Format("{0}", scene_mainlobby.Instance.server_finance.gold.ToString());
            listLabel[(int)eUILabel.label_p_cash].text = string.Format("{0}", scene_mainlobby.Instance.server_finance.diamond.ToString());
            listLabel[(int)eUILabel.label_p_purchase_num].text = string.Format("{0}", scene_mainlobby.Instance.server_finance.purchased_diamond.ToString());
            listLabel[(int)eUILabel.label_p_free_num].text = string.Format("{0}", scene_mainlobby.Instance.server_finance.gained_diamond.ToString());
            // In ticket mode the shared icon name is read from the local currency_info table, the
            // max label and the nano shop button are hidden, and the ticket count is shown.
            // Nanomaterial mode restores all three.
            if (financeMode == eFinanceMode.eFastTicketMode)
            {
                listSprite[(int)eUISprite.spr_p_nano_ticket].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from currency_info where title='building_ticket'");
                listLabel[(int)eUILabel.label_p_nano_ticket].text = string.Format("{0}", scene_mainlobby.Instance.server_finance.building_ticket.ToString());
                listLabel[(int)eUILabel.label_p_nanomax].gameObject.SetActive(false);
                listBtn[(int)eUIButton.btn_p_nano_ticket].gameObject.SetActive(false);
            }
            else if (financeMode == eFinanceMode.eNanomaterialMode)
            {
                listSprite[(int)eUISprite.spr_p_nano_ticket].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from currency_info where title='nanomaterial'");
                listLabel[(int)eUILabel.label_p_nano_ticket].text = string.Format("{0}", scene_mainlobby.Instance.server_finance.nanomaterial.ToString());
                listLabel[(int)eUILabel.label_p_nanomax].gameObject.SetActive(true);
                listBtn[(int)eUIButton.btn_p_nano_ticket].gameObject.SetActive(true);
            }
        }

        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            // The diamond tooltip is closed whenever the page opens.
            this.isShowDiamondDetail = false;
            SetActiveDiamondDetailTooltip();
        }

        private void SetActiveDiamondDetailTooltip()
        {
            this.objTooltipDiamondDetail.SetActive(this.isShowDiamondDetail);
        }
    }


    //기본 페이지 매니져
    public class Page_Default_Manager : Page_Manager
    {
        /// <summary>
        /// As with the other enums below, member order must match the order of same-prefix children
        /// under view, because the lists are read by ordinal.
        /// </summary>
        private enum eUIBtn
        {
            btn_p_close,
            btn_p_close2,
        }
        private enum eUILabel
        {
            label_p_title,
        }
        private enum eUIObj
        {
            obj_p_root,
        }

        //1.object
        private System.Collections.Generic.List<UnityEngine.GameObject> listObj = new System.Collections.Generic.List<UnityEngine.GameObject>();
        //2.texture
        private enum eUITexture
        {
            tex_p,
        }
        private System.Collections.Generic.List<UITexture> listTexture = new System.Collections.Generic.List<UITexture>();
        //3.sprtie
        private enum eUISprite
        {
            spr_p_enhanceMain,
            spr_p_enhanceMain2,
        }
        private System.Collections.Generic.List<UISprite> listSprite = new System.Collections.Generic.List<UISprite>();
        //4.progressba
        private enum eUIProgress
        {
            pgs_p_accumulate,
        }
        private System.Collections.Generic.List<UIProgressBar> listProgressBar = new System.Collections.Generic.List<UIProgressBar>();
        //
        private System.Collections.Generic.List<UILabel> listLabel = new System.Collections.Generic.List<UILabel>();

        /// <summary>
        /// Searches this object's own view child rather than a global name. The texture prefix
        /// tex_p has no trailing underscore, so any name beginning with tex_p is matched. The
        /// prefixes are tested in the order shown, and a child is stored only under the first
        /// prefix it matches.
        /// </summary>
        private void InitUIObj()
        {
            var uipage_object_tree = this.gameObject.Child("view");
            var children = uipage_object_tree.Descendants().Where(x => (x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_") || x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_")));
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();

            foreach (var child in children)
            {
                if (child.name.StartsWith("btn_p_"))
                {
                    if (child.name != ((eUIBtn)(listBtn.Count)).ToString())
                    {
                    }
                    var copm = child.GetComponent<UIButton>();
                    listBtn.Add(copm);
                }
                else if (child.name.StartsWith("label_p_"))
                {
                    if (child.name != ((eUILabel)(listLabel.Count)).ToString())
                    {
                    }
                    var copm = child.GetComponent<UILabel>();
                    listLabel.Add(copm);
                }
                else if (child.name.StartsWith("obj_p_"))
                {
                    if (child.name != ((eUIObj)(listObj.Count)).ToString())
                    {
                    }
                    listObj.Add(child);
                }
                else if (child.name.StartsWith("spr_p_"))
                {
                    if (child.name != ((eUISprite)(listSprite.Count)).ToString())
                    {
                    }
                    var copm = child.GetComponent<UISprite>();
                    listSprite.Add(copm);
                }
                else if (child.name.StartsWith("tex_p"))
                {
                    if (child.name != ((eUITexture)(listTexture.Count)).ToString())
                    {
                    }
                    var copm = child.GetComponent<UITexture>();
                    listTexture.Add(copm);
                }
                else if (child.name.StartsWith("pgs_p_"))
                {
                    if (child.name != ((eUIProgress)(listProgressBar.Count)).ToString())
                    {
                    }
                    var copm = child.GetComponent<UIProgressBar>();
                    listProgressBar.Add(copm);
                }
            }
        }

        private void TreatBtnClick()
        {
        }

        /// <summary>
        /// Collects the widgets; the click binding step runs afterwards, as on the other pages.
        /// </summary>
        private void Awake()
        {
            InitUIObj();
            TreatBtnClick();

        }
    }

    //개발자용 창고 페이지 위치 이동 매니저
    public class Page_ItemStorage_Manager : Page_Manager
    {
        /// <summary>
        /// Marks this page for the tutorial system.
        /// </summary>
        private void Awake()
        {
            this.tutorialPage = talnorio.Global.Tutorial.TutorialPage.ItemStorage;
        }

        /// <summary>
        /// Re-initializes the storage view on every open, so its contents are rebuilt from current
        /// data each time.
        /// </summary>
        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            viewObj.GetComponent<ItemStorage.ItemStorageMain>().Init();
        }
    }

    /// <summary>
    /// Data carried to a mail popup: the mail's list index, its uid, its title and body, and the
    /// popup type, which defaults to None.
    /// </summary>
    public class MsgMailPageOpenPopup
    {
        public int mailIndex;
        public long mailUid;
        public string mailTitle;
        public string contents;
        public MailPopupSpecies popupSpecies = MailPopupSpecies.None;
    }

    /// <summary>
    /// Scroll message for the mail list; listIndex defaults to -1 when no index is set.
    /// </summary>
    public class MsgMailScroll
    {
        public MsgTypeMailScroll msgType;
        public long mailUID;
        public float listWidth;
        public int listIndex = -1;
    }
}
