/*
 * Drives the chapter stage-select page for normal mode and, through the subclass at the end, for
 * hard mode. Server chapter changes arrive as MsgServerDataChange. GetChapterInfo then reloads
 * chapterInfo, listStageObj and hiddenStageObj from local SQL, GetStageMissionInfo overlays
 * mission flags and trims mission rewards, and then either ShowChaperInfo draws the road, labels,
 * buttons and progress bar or a one-time new-chapter intro is shown. Stage clicks arrive as
 * Msg_ClickStage, and SelectStage routes each one to a lock popup, the relay-play flow or the
 * stage detail page. The chapter and mode buttons check cleared_chapters and then ask the server
 * for another chapter's data.
 */
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// Message payload of a page, a chapter name and a reward; rewardUnit starts as a new
    /// RewardUnitInfo, so it is non-null until something replaces it.
    /// </summary>
    public class MsgStageProgressReward
    {
        public PageName pageName;
        public string chapterName;
        public RewardUnitInfo rewardUnit = new RewardUnitInfo();
    }
    
    public class Msg_ClickStage
    {
        /// <summary>
        /// Passed on as btnFullPath of the MsgResume that SelectStage publishes.
        /// </summary>
        public string hierarchy; //Hierarchy
        public long stageIdx;
        /// <summary>
        /// Chooses the handler: the normal page accepts only false and Page_StageSelectHard_Manager
        /// only true, so a click is handled by one of the two page types.
        /// </summary>
        public bool isHard;
    }

    public class Page_StageSelect_Manager : Page_Manager
    {
        /// <summary>
        /// Candidate road layouts. ShowChaperInfo activates only the one whose GameObject name
        /// equals chapterInfo.roadName and hides the rest.
        /// </summary>
        [SerializeField]
        protected List<StageRoadManager> listStageRoad = new List<StageRoadManager>();

        [SerializeField]
        protected UILabel chapterName;
        [SerializeField]
        protected UILabel totTroppyNum;
        [SerializeField]
        protected UIButton btnNext;
        [SerializeField]
        protected UIButton btnPrev;
        [SerializeField]
        protected UIProgressBar stageProgressRewardBar;

        /// <summary>
        /// chapterInfo and listStageObj are refilled by reference in GetChapterInfo.
        /// GetStageMissionInfo then changes listStageObj in place, and SelectStage and
        /// ShowChaperInfo read it.
        /// </summary>
        protected ChapterInfo chapterInfo = new ChapterInfo();
        protected List<StageObjInfo> listStageObj = new List<StageObjInfo>();
        /// <summary>
        /// Loaded only for non-hard chapters, so a hard chapter leaves the previous value in place.
        /// SelectStage uses it only while chapterInfo.HiddenOpen is set.
        /// </summary>
        private StageObjInfo hiddenStageObj = new StageObjInfo();
        protected string strChapterIndex;

        [SerializeField]
        protected GameObject objStageInfo;
        [SerializeField]
        protected GameObject objNewChapter;

        [SerializeField]
        protected UILabel label_chapternum;
        [SerializeField]
        protected UILabel label_chaptertitle;
        [SerializeField]
        protected UIButton btn_newchapter;

        /// <summary>
        /// Set in Awake to StageSelect or StageSelectHard. It picks the hidden-stage drawing, the
        /// progress bar scale, the clear checks and the mode that the mode button switches to.
        /// </summary>
        protected PageName pageName = PageName.None;
        
        /// <summary>
        /// ShowChaperInfo indexes entries 0 to 2 and passes each its index, so all three slots must
        /// be assigned.
        /// </summary>
        [SerializeField]
        protected StageProgressRewardManager[] arrayProgressManager = new StageProgressRewardManager[3];
        
        /// <summary>
        /// Sets the base Page_Manager options and wires the subscriptions. TakeUntilDestroy ties
        /// each message subscription to this component's lifetime.
        /// </summary>
        public void Awake()
        {
            tutorialPage = TutorialPage.StageSelect;
            createBtnList = true;
            pageName = PageName.StageSelect;
            
            // Because && binds tighter than ||, a chapter change passes only when aimed at
            // StageSelect, while any mission change passes whatever its callPage.
            MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this).Where(a => a.key == EServerDataKey.chapter && a.callPage == PageName.StageSelect || a.key == EServerDataKey.mission).Subscribe(_x =>
            { // a.callPage = PageName.StageSelect 꼭 체크!
                // Drops events that arrive before the scene or its chapter data exist.
                if (scene_mainlobby.Instance == null || scene_mainlobby.Instance.server_chapter == null) {
                    return;
                }
                // Reload comes first because GetStageMissionInfo works on the listStageObj that
                // GetChapterInfo has just replaced. GetChapterInfo may already redraw when this
                // page is current, before the mission flags are set, and the branches below draw
                // again.
                GetChapterInfo();
                GetStageMissionInfo();
                var listPP = new List<long>();
                // NewChapterPP holds the chapter indexes whose intro has already been shown; the
                // hard page reads and writes the same list.
                scene_mainlobby.playerPrefManager.LoadPlayerPrefList("NewChapterPP", ref listPP);
                // The intro shows once per chapter index. For example, with the list [101] and a
                // new chapter 102 from the server, the intro is shown and 102 is saved; the next
                // event for 102 goes to the else branch.
                if (scene_mainlobby.Instance.server_chapter.isNewChapter && !listPP.Contains(scene_mainlobby.Instance.server_chapter.chapter_idx))
                {
                    ShowNewChapterInfo();
                    objNewChapter.SetActive(true);
                    objStageInfo.SetActive(false);

                    listPP.Add(scene_mainlobby.Instance.server_chapter.chapter_idx);
                    scene_mainlobby.playerPrefManager.SavePlayerPrefList("NewChapterPP", listPP);
                }
                else
                {
                    ShowChaperInfo();
                    objNewChapter.SetActive(false);
                    objStageInfo.SetActive(true);
                }
            });
            
            MessageBroker.Default.Receive<Msg_ClickStage>().TakeUntilDestroy(this).Where(_x => _x.isHard == false).Subscribe(_x => SelectStage(_x.stageIdx, _x.hierarchy));

            // ThrottleFirst passes the first click and drops further clicks for 0.5 s. The click
            // leaves the intro and shows the stage view.
            btn_newchapter.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
                ShowChaperInfo();
                objNewChapter.SetActive(false);
                objStageInfo.SetActive(true);
            });
            
            findObjpath = "view/Layer_Depth_1";
        }

        /// <summary>
        /// Looks up the chapter's name and chapter_text codes by index, then reads each code's text
        /// from the stage_text column named by the current language. Single quotes are doubled to
        /// keep each code a valid SQL string literal. The first query must return both values,
        /// since indexes 0 and 1 are read.
        /// </summary>
        protected void ShowNewChapterInfo()
        {
            var listStringNewChapterInfo = new List<string>();
            SQLMainLobbyQuery.GetSQLData("select name, chapter_text from chapter_info where idx=" + scene_mainlobby.Instance.server_chapter.chapter_idx, ref listStringNewChapterInfo);

            label_chaptertitle.text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from stage_text where code = '" + listStringNewChapterInfo[0].Replace("'", "''") + "'");

            int _chapterIndex = SQLMainLobbyQuery.GetSQLData_One_ToInt("select " + Localization.language + " from stage_text where code = '" + listStringNewChapterInfo[1].Replace("'", "''") + "'");
            // D2 pads the number to two digits: 3 becomes "03" and 12 stays "12".
            label_chapternum.text = string.Format("{0}", (_chapterIndex).ToString("D2"));
        }

        /// <summary>
        /// Resumes the saved relay run. It finds the relay stage, chooses the normal or hard
        /// formation check page, rebuilds the three-ship fleet from relayPlay and hands off to
        /// goBattleManager.
        /// </summary>
        void GoRelayPlay()
        {
            // Prefers the instance already in listStageObj. A hidden stage is always treated as
            // not hard.
            StageObjInfo stage = null;
            for (int i = 0; i < listStageObj.Count; i++)
            {
                if (listStageObj[i].stageIdx == scene_mainlobby.Instance.relayPlay.stageIdx)
                {
                    stage = listStageObj[i];
                    if (stage.IsHidden)
                    {
                        stage.IsHard = false;
                    }
                    else
                    {
                        stage.IsHard = SQLMainLobbyQuery.IsHardStage(stage.stageIdx);
                    }
                    break;
                }
            }
            // When the relay stage is not in this chapter's list, its StageObjInfo is built from
            // SQL instead, with the same hardness rule.
            if (stage == null)
            {
                stage = new StageObjInfo();
                long stageMapInfoIdx = 0;
                SQLMainLobbyQuery.GetRelayedStageObjInfo(scene_mainlobby.Instance.relayPlay.stageIdx, ref stage, ref stageMapInfoIdx);
                if (stage.IsHidden)
                {
                    stage.IsHard = false;
                }
                else
                {
                    stage.IsHard = SQLMainLobbyQuery.IsHardStage(stage.stageIdx);
                }
            }
            PageName _NextPage = stage.IsHard ? PageName.BattleFormationHardCheck : PageName.BattleFormationCheck;
            FleetManager fleetManager = new FleetManager();
            // Fleet slots 0 to 2 take the saved ship uid and idx in order, so the relayPlay arrays
            // need at least three entries.
            for (int i = 0; i < 3; i++)
            {
                fleetManager.Fleet[i].UID = scene_mainlobby.Instance.relayPlay.arrayShipUid[i];
                fleetManager.Fleet[i].IDX = scene_mainlobby.Instance.relayPlay.arrayShipIdx[i];
            }
            // chapterStory stays false when the detail page manager is not found.
            bool chapterStory = false;
            Page_StageDetail_Manager detailManager = scene_mainlobby.Instance.GetPageManager(PageName.StageDetail) as Page_StageDetail_Manager;
            if (detailManager != null)
            {
                chapterStory = detailManager.CheckPlayStory;
            }
            detailManager.startBattleDontRefreshAccount = true;
            scene_mainlobby.Instance.goBattleManager.MainLobby_GoScenario(stage.stageIdx, _NextPage, stage.IsHidden, fleetManager, chapterStory);
        }
        /// <summary>
        /// Does nothing unless a relay is in progress (isRelay == 1). Picking the relay stage
        /// resumes it at once; picking any other stage asks first. Yes resumes the relay stage, not
        /// the clicked one, and No asks the server to give up the relay and reloads chapter data in
        /// its callback.
        /// </summary>
        void TreatRelayPlay(StageObjInfo _StageObjInfo)
        {
            if (scene_mainlobby.Instance.relayPlay.isRelay != 1)
            {
                return;
            }
            if (_StageObjInfo.isRelayPlayStage)
            {
                GoRelayPlay();
            }
            else
            {
                PopupBase<PopupYesNo>.Instance.TITLE = Localization.Get("ui_1086");
                var relayPlayStageName = SQLMainLobbyQuery.GetStageName(scene_mainlobby.Instance.relayPlay.stageIdx);
                var strToRelayPlayStage = Localization.Get("ui_1177");
                // Placeholder 0 of the ui_1177 text is replaced with the relay stage's name.
                Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref strToRelayPlayStage, relayPlayStageName);
                PopupBase<PopupYesNo>.Instance.TEXT = strToRelayPlayStage;
                PopupBase<PopupYesNo>.Instance.OnYes = () =>
                {
                    GoRelayPlay();
                };
                PopupBase<PopupYesNo>.Instance.OnNo = () => 
                {
                    scene_mainlobby.Instance.packetManager.Scenario_Request_RelayPlayGiveUp(() =>
                    {
                        GetChapterInfo();
                    });
                };
                // Cancel leaves the relay and the page as they are.
                PopupBase<PopupYesNo>.Instance.OnCancel = () =>
                {
                };
                var title = Localization.Get("ui_101");
                var Description = Localization.Get("ui_1203");
                PopupBase<PopupYesNo>.Instance.Open(title, Description);
            }
        }

        /// <summary>
        /// Ignored while stage detail is already the current page. The hidden stage is checked
        /// first when it is open, then the chapter list. A stage index that matches neither does
        /// nothing, and if the detail page manager is missing only the MsgResume is published.
        /// </summary>
        protected void SelectStage(long _StageIDX, string Hierarchy)
        {
            if (scene_mainlobby.Instance.NowPage == PageName.StageDetail) return;
            // Publishes the clicked button's hierarchy path before any routing.
            MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume() { btnFullPath = Hierarchy});

            var page_stagedetail_manager = scene_mainlobby.Instance.GetPageManager(PageName.StageDetail) as Page_StageDetail_Manager;
            if (page_stagedetail_manager != null)
            {
                if (chapterInfo.HiddenOpen && _StageIDX == hiddenStageObj.stageIdx)
                {
                    if (scene_mainlobby.Instance.relayPlay.isRelay == 1)
                    {
                        TreatRelayPlay(hiddenStageObj);
                    }
                    else
                    {
                        page_stagedetail_manager.SetStageInfo(hiddenStageObj);
                        MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.StageDetail });
                    }
                    return;
                }

                for (int i = 0; i < listStageObj.Count; ++i)
                {
                    if (_StageIDX == listStageObj[i].stageIdx)
                    {
                        // A locked stage shows a popup unless dontlockStage is set. The lock check
                        // comes before the relay check, so clicking a locked stage never enters
                        // the relay flow.
                        if (listStageObj[i].locked == true && scene_mainlobby.Instance.dontlockStage == false)
                        {
                            // Without a popup instance the click is dropped.
                            if (PopupOk.Instance == null) { 
                                return;
                            }
                            PopupOk.Instance.TITLE = Localization.Get("ui_117");
                            PopupOk.Instance.TEXT = Localization.Get("ui_116");
                            PopupOk.Instance.OnOk = () =>
                            {
                            };
                            PopupOk.Instance.Open();
                        }
                        else if (scene_mainlobby.Instance.relayPlay.isRelay == 1)
                        {
                            TreatRelayPlay(listStageObj[i]);
                        }
                        else
                        {
                            page_stagedetail_manager.SetStageInfo(listStageObj[i]);
                            MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.StageDetail });
                        }
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns to Main, but is ignored while stage detail is the current page.
        /// </summary>
        public void onClick_BackButton()
        {
            if (scene_mainlobby.Instance.NowPage == PageName.StageDetail) {
                return;
            }
            MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = PageName.Main });
        }

        /// <summary>
        /// Overlays mission state onto listStageObj from the mission page's list. Flags are cleared
        /// first so earlier values do not carry over, then onMissionClear is set on each stage that
        /// has a cleared mission entry with the same stageIdx. Nothing happens if the mission page
        /// manager is not found.
        /// </summary>
        public void GetStageMissionInfo()
        {
            var listMissionStageObj = new List<StageMissionInfo>();
            var page_misionselect_manager = scene_mainlobby.Instance.GetPageManager(PageName.MissionSelect) as Page_MissionSelect_Manager;
            if (page_misionselect_manager != null)
            {
                for (int i = 0; i < listStageObj.Count; ++i)
                {
                    listStageObj[i].onMissionClear = false;
                    listStageObj[i].onMissionItem = false;
                }

                page_misionselect_manager.GetStageMissionInfoList(ref listMissionStageObj);
                for (int i = 0; i < listMissionStageObj.Count; ++i)
                {
                    for (int j = 0; j < listStageObj.Count; ++j)
                    {
                        if (listMissionStageObj[i].onMissionClear && listMissionStageObj[i].stageIdx == listStageObj[j].stageIdx)
                        {
                            listStageObj[j].onMissionClear = true;
                        }
                    }
                }

                // A mission reward is kept only if some mission entry has onMissionItem and an
                // itemIdx equal to its rewardIdx; other mission rewards are removed in place, and
                // --j rechecks the element that shifts into slot j. For example, rewards [A
                // mission, B, C mission] with only C matched leave [B, C], with
                // onMissionItemRewardIndex 1. Removed rewards stay gone until GetChapterInfo
                // reloads the list.
                for (int i = 0; i < listStageObj.Count; ++i)
                {
                    for (int j = 0; j < listStageObj[i].listReward.Count; ++j)
                    {
                        if (listStageObj[i].listReward[j].isMissionReward)
                        {
                            bool onRewardItemMission = false;
                            for (int k = 0; k < listMissionStageObj.Count; ++k)
                            {
                                if (listMissionStageObj[k].onMissionItem && listStageObj[i].listReward[j].rewardIdx == listMissionStageObj[k].itemIdx)
                                {
                                    listStageObj[i].onMissionItem = true;
                                    // If several rewards of one stage match, the highest index is
                                    // the one kept.
                                    listStageObj[i].onMissionItemRewardIndex = j;
                                    onRewardItemMission = true;
                                }
                            }

                            if (onRewardItemMission == false)
                            {
                                listStageObj[i].listReward.RemoveAt(j);
                                --j;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CheckRelayPlay runs first so relayPlay is up to date before stages are flagged. The
        /// chapter and its stages are resolved from the server's max_stage_idx.
        /// </summary>
        public void GetChapterInfo()
        {
            scene_mainlobby.Instance.CheckRelayPlay();
            long masterIdx = scene_mainlobby.Instance.server_chapter.max_stage_idx;
            SQLMainLobbyQuery.GetChapterInfo(masterIdx, ref chapterInfo);
            SQLMainLobbyQuery.GetStageObjInfo(chapterInfo, ref listStageObj, masterIdx);
            if (chapterInfo.IsHard == false)
            {
                SQLMainLobbyQuery.GetHiddenStageObjInfo(chapterInfo, ref hiddenStageObj);
            }
            // ------------ begin relay play
            if (scene_mainlobby.Instance.relayPlay.isRelay == 1)
            {
                // Flags the first matching stage and stops. The hidden stage's flag is set to true
                // or false explicitly.
                for (int i = 0; i < listStageObj.Count; i++)
                {
                    if (listStageObj[i].stageIdx == scene_mainlobby.Instance.relayPlay.stageIdx)
                    {
                        listStageObj[i].isRelayPlayStage = true;
                        break;
                    }
                }
                if(hiddenStageObj != null)
                {
                    hiddenStageObj.isRelayPlayStage = hiddenStageObj.stageIdx == scene_mainlobby.Instance.relayPlay.stageIdx;
                }
            }
            // ------------ end relay play
            // Drawn while this page shows, under whichever of its page names it was opened.
            if (scene_mainlobby.Instance.GetPageManager(scene_mainlobby.Instance.NowPage) == this)
            {
                ShowChaperInfo();
            }
        }

        /// <summary>
        /// Redraws from the cached chapterInfo and listStageObj without querying. All roads are
        /// hidden first, so an empty strChapterIndex or a road name with no match leaves no road
        /// shown.
        /// </summary>
        public void ShowChaperInfo()
        {
            for (int i = 0; i < listStageRoad.Count; ++i)
            {
                listStageRoad[i].gameObject.SetActive(false);
            }

            chapterName.text = string.Format("{0} {1}", chapterInfo.chapterNum, chapterInfo.chapterName);
            totTroppyNum.text = chapterInfo.totTroppyNum.ToString();

            StageRoadManager stageManager = null;
            if (string.IsNullOrEmpty(chapterInfo.strChapterIndex) == false)
            {
                for (int i = 0; i < listStageRoad.Count; ++i)
                {
                    if (string.Equals(listStageRoad[i].name, chapterInfo.roadName))
                    {
                        listStageRoad[i].gameObject.SetActive(true);
                        stageManager = listStageRoad[i].gameObject.GetComponent<StageRoadManager>();
                        if (stageManager != null)
                        {
                            stageManager.SetStageInfo(listStageObj);
                            // The hidden stage is drawn on the normal page only.
                            if (pageName == PageName.StageSelect)
                            {
                                stageManager.SetHiddenStage(chapterInfo, hiddenStageObj);

                            }
                        }
                        break;
                    }
                }
            }

            // A neighbouring chapter index of 0 means there is no such chapter and hides its
            // button; onClickNextChapter and onClickPrevChapter test the same value.
            if (chapterInfo.PrevChapter == 0)
            {
                btnPrev.gameObject.SetActive(false);
            }
            else
            {
                btnPrev.gameObject.SetActive(true);
            }

            if (chapterInfo.NextChapter == 0)
            {
                btnNext.gameObject.SetActive(false);
            }
            else
            {
                btnNext.gameObject.SetActive(true);
            }

            for (int i = 0; i < 3; ++i)
            {
                arrayProgressManager[i].ShowProgressRewardInfo(chapterInfo, i, pageName);
            }

            // The bar fill is trophies over a fixed total for each mode. For example, 22 trophies
            // give 22/33 ≈ 0.67 on the normal page, and 15 give 15/15 = 1 on the hard page.
            if (pageName == PageName.StageSelect)
            {
                stageProgressRewardBar.value = chapterInfo.totTroppyNum / 33.0f;
            }
            else
            {
                stageProgressRewardBar.value = chapterInfo.totTroppyNum / 15.0f;
            }
        }

        /// <summary>
        /// Each open re-applies mission state and redraws from cached chapter data without
        /// reloading it, then publishes the tutorial keyword.
        /// </summary>
        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            GetStageMissionInfo();
            ShowChaperInfo();
            MessageBroker.Default.Publish(new TutorialPlayer.Msg() { keyword = "mainlobby_story_stage" });
        }

        /// <summary>
        /// Normal mode requires the current chapter to be in cleared_chapters. Hard mode requires
        /// both the current hard chapter and the normal counterpart of the next chapter to be
        /// cleared, and a failure shows a popup naming both. On success only a server request is
        /// made, with no callback, so nothing is redrawn here.
        /// </summary>
        public void onClickNextChapter()
        {
            if (chapterInfo.NextChapter == 0) {
                return;
            }
            if (pageName == PageName.StageSelect)
            {
                var isClearCurChapter = false;
                for (int idx = 0; idx < scene_mainlobby.Instance.server_account.cleared_chapters.Count; ++idx)
                {
                    if (scene_mainlobby.Instance.server_account.cleared_chapters[idx] == chapterInfo.longChapterIndex)
                    {
                        isClearCurChapter = true;
                        break;
                    }
                }
                if (isClearCurChapter == false)
                {
                    ShowPopupCantGoOneParam(SQLMainLobbyQuery.GetChapterTextName(chapterInfo.longChapterIndex));
                    return;
                }
            }
            else if (pageName == PageName.StageSelectHard)
            {
                var isClearCurChapter = false;
                for (int idx = 0; idx < scene_mainlobby.Instance.server_account.cleared_chapters.Count; ++idx)
                {
                    if (scene_mainlobby.Instance.server_account.cleared_chapters[idx] == chapterInfo.longChapterIndex)
                    {
                        isClearCurChapter = true;
                        break;
                    }
                }
                var isClearNormalCurChapter = false;
                var normalCurChapter = SQLMainLobbyQuery.GetNormalChapter(chapterInfo.NextChapter);
                for (int idx = 0; idx < scene_mainlobby.Instance.server_account.cleared_chapters.Count; ++idx)
                {
                    if (scene_mainlobby.Instance.server_account.cleared_chapters[idx] == normalCurChapter)
                    {
                        isClearNormalCurChapter = true;
                        break;
                    }
                }
                if (isClearCurChapter == false || isClearNormalCurChapter == false)
                {
                    ShowPopupCantGoTwoParam(SQLMainLobbyQuery.GetChapterTextName(normalCurChapter), SQLMainLobbyQuery.GetChapterTextName(chapterInfo.longChapterIndex));
                    return;
                }
            }
            scene_mainlobby.Instance.packetManager.Scenario_Request_ChapterServerData(chapterInfo.NextChapter, null);
        }

        /// <summary>
        /// Going back has no clear check; only a missing previous chapter (0) stops it.
        /// </summary>
        public void onClickPrevChapter()
        {
            if (chapterInfo.PrevChapter == 0)
                return;
            scene_mainlobby.Instance.packetManager.Scenario_Request_ChapterServerData(chapterInfo.PrevChapter, null);
        }

        /// <summary>
        /// Fills placeholders 0 and 1 of ui_134 with the two names in order, then opens an OK popup
        /// whose handler does nothing. Does nothing when there is no popup instance.
        /// </summary>
        public void ShowPopupCantGoTwoParam(string _NormalChapter, string _HardChapter)
        {
            if (PopupOk.Instance == null) { 
                return;
            }
            PopupOk.Instance.TITLE = Localization.Get("ui_505");
            var str = Localization.Get("ui_134");
            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref str, _NormalChapter);
            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(1, ref str, _HardChapter);
            PopupOk.Instance.TEXT = str;
            PopupOk.Instance.OnOk = () =>
            {
            };
            PopupOk.Instance.Open();
        }

        /// <summary>
        /// Same flow as ShowPopupCantGoTwoParam, with the single placeholder of ui_133.
        /// </summary>
        public void ShowPopupCantGoOneParam(string _NormalChapter)
        {
            if (PopupOk.Instance == null) { 
                return;
            }
            PopupOk.Instance.TITLE = Localization.Get("ui_505");
            String str = String.Empty;

            str = Localization.Get("ui_133");
            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref str, _NormalChapter);
            
            PopupOk.Instance.TEXT = str;
            PopupOk.Instance.OnOk = () =>
            {
            };
            PopupOk.Instance.Open();
        }

        /// <summary>
        /// Switching from normal to hard needs the current normal chapter cleared and, if a
        /// previous chapter exists, that previous chapter's hard version cleared as well; switching
        /// from hard to normal has no check. For example, a chapter with PrevChapter 0 only needs
        /// itself cleared, and a failure uses the one-name popup.
        /// </summary>
        public void onClick_ModeChangeButton()
        {
            if (pageName == PageName.StageSelect)
            {
                var isClearCurChapter = false;
                for (int idx = 0; idx < scene_mainlobby.Instance.server_account.cleared_chapters.Count; ++idx)
                {
                    if (scene_mainlobby.Instance.server_account.cleared_chapters[idx] == chapterInfo.longChapterIndex)
                    {
                        isClearCurChapter = true;
                        break;
                    }
                }
                var isClearPrevChapter = false;
                long hardPrevChapter = 0;
                if (chapterInfo.PrevChapter == 0)
                {
                    isClearPrevChapter = true;
                }
                else
                {
                    hardPrevChapter = SQLMainLobbyQuery.GetHardChapter(chapterInfo.PrevChapter);
                    for (int idx = 0; idx < scene_mainlobby.Instance.server_account.cleared_chapters.Count; ++idx)
                    {
                        if (scene_mainlobby.Instance.server_account.cleared_chapters[idx] == hardPrevChapter)
                        {
                            isClearPrevChapter = true;
                            break;
                        }
                    }
                }
                if (isClearCurChapter == false || isClearPrevChapter == false)
                {
                    if (chapterInfo.PrevChapter == 0)
                        ShowPopupCantGoOneParam(SQLMainLobbyQuery.GetChapterTextName(chapterInfo.longChapterIndex));
                    else
                        ShowPopupCantGoTwoParam(SQLMainLobbyQuery.GetChapterTextName(chapterInfo.longChapterIndex), SQLMainLobbyQuery.GetChapterTextName(hardPrevChapter));
                    return;
                }
            }

            // Requests the counterpart chapter in the other mode. The page switch happens only
            // inside the callback passed to that request.
            long chapterModeChangedIdx = pageName == PageName.StageSelectHard ? SQLMainLobbyQuery.GetNormalChapter(chapterInfo.longChapterIndex) : SQLMainLobbyQuery.GetHardChapter(chapterInfo.longChapterIndex);
            scene_mainlobby.Instance.packetManager.Scenario_Request_ChapterServerData(chapterModeChangedIdx, () =>
            {
                MessageBroker.Default.Publish(new MsgMainLobbyChangePage() { ChangeToPage = pageName == PageName.StageSelectHard ? PageName.StageSelect : PageName.StageSelectHard });
            });
        }
    }

    /// <summary>
    /// Hard-mode variant. Its Awake sets the hard tutorial page and pageName, which send the
    /// inherited methods down their hard branches, and subscribes with hard-mode filters.
    /// </summary>
    public class Page_StageSelectHard_Manager : Page_StageSelect_Manager
    {
        public new void Awake()
        {
            tutorialPage = TutorialPage.StageSelectHard;
            pageName = PageName.StageSelectHard;

            
            // Unlike the normal page, only chapter changes aimed at StageSelectHard pass here;
            // mission changes are not received.
            MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this).Where(a => a.key == EServerDataKey.chapter && a.callPage == PageName.StageSelectHard).Subscribe(_x =>
            { // a.callPage = PageName.StageSelectHard 꼭 체크
                GetChapterInfo();
                GetStageMissionInfo();
                var listPP = new List<long>();
                scene_mainlobby.playerPrefManager.LoadPlayerPrefList("NewChapterPP", ref listPP);
                if (scene_mainlobby.Instance.server_chapter.isNewChapter && !listPP.Contains(scene_mainlobby.Instance.server_chapter.chapter_idx))
                {
                    ShowNewChapterInfo();
                    objNewChapter.SetActive(true);
                    objStageInfo.SetActive(false);

                    listPP.Add(scene_mainlobby.Instance.server_chapter.chapter_idx);
                    scene_mainlobby.playerPrefManager.SavePlayerPrefList("NewChapterPP", listPP);
                }
                else
                {
                    ShowChaperInfo();
                    objNewChapter.SetActive(false);
                    objStageInfo.SetActive(true);
                }
            });
            
            // Accepts only clicks with isHard true, the opposite of the normal page's filter.
            MessageBroker.Default.Receive<Msg_ClickStage>().TakeUntilDestroy(this).Where(_x => 
            {
                bool isHard = true;
                return _x.isHard == isHard;
            }).Subscribe(_x => SelectStage(_x.stageIdx, _x.hierarchy));

            btn_newchapter.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
                ShowChaperInfo();
                objNewChapter.SetActive(false);
                objStageInfo.SetActive(true);
            });
        }
    }
}
