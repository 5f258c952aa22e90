/*
 * Drives the shared battle preparation page used by the daily, infinite and simulation modes. It
 * collects the page's widgets by name prefix, then shows a three-slot fleet (names, portraits,
 * levels, stars, condition and mood icons), the fleet power, the formation buff and the rewards,
 * and lets the player swap ships in each slot. Most changes arrive as MessageBroker messages
 * filtered by fmMode, which OpenPage sets from the page being opened, so OpenPage must run before
 * those messages match. A slot click snapshots that slot and publishes a request to open a ship
 * list; the reply then confirms, cancels or blanks the slot and redraws through ShowPage. Fleet
 * data is loaded from the server's last played fleet index by a coroutine that waits until the
 * server data exists.
 */
using talnorio.Global;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.SmallDialog;
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using talnorio.Global.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Unity.Linq;
using UnityEngine;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// <para>Battle通用控制器，Daily、Infinite及Simulation皆為使用BattleCommon</para>
    /// </summary>
    public class BattleCommon_Manager : BattleDefault_Manager
    {

        // 標記過濾用Obj
        private enum eUIBtn
        {
            /// <summary>
            /// Each value's integer is used as an index into listBtn, so this order must match the
            /// order in which InitUIObj meets the btn_p objects while walking the page hierarchy.
            /// </summary>
            btn_p_back,
            btn_p_demental1_empty
          , btn_p_demental2_empty
          , btn_p_demental3_empty
          , btn_p_demental1
          , btn_p_demental2
          , btn_p_demental3
          , btn_p_bufficon
        }
        // 標記過濾用Obj
        private enum eUILabel
        {
            /// <summary>
            /// Each value's integer indexes listLabel, so the order must match the hierarchy order
            /// of the label_p objects.
            /// </summary>
            label_p_dename1
          , label_p_delevel1
          , label_p_dename2
          , label_p_delevel2
          , label_p_dename3
          , label_p_delevel3
          , label_p_buffname
          , label_p_fleetname
          , label_p_derecommendpower_b
          , label_p_defleetpower_b
          , label_p_defleetpower_s
        }
        // 標記過濾用Obj
        private enum eUIObj
        {
            /// <summary>
            /// Each value's integer indexes listObj, so the order must match the hierarchy order of
            /// the obj_p objects, including the star objects listed from 5 down to 1.
            /// </summary>
            obj_p_demental1_selected_empty
          , obj_p_demental2_selected_empty
          , obj_p_demental3_selected_empty
          , obj_p_demental1_selected
          , obj_p_destar1_5
          , obj_p_destar1_4
          , obj_p_destar1_3
          , obj_p_destar1_2
          , obj_p_destar1_1
          , obj_p_demental2_selected
          , obj_p_destar2_5
          , obj_p_destar2_4
          , obj_p_destar2_3
          , obj_p_destar2_2
          , obj_p_destar2_1
          , obj_p_demental3_selected
          , obj_p_destar3_5
          , obj_p_destar3_4
          , obj_p_destar3_3
          , obj_p_destar3_2
          , obj_p_destar3_1
          // selectFleetManage
          , obj_p_selectfleetmanager
          , obj_p_powerboth
          , obj_p_powersingle
          // 無限塔
          , obj_p_inrankoff
        }
        // 標記過濾用Obj
        private enum eUISprite
        {
            /// <summary>
            /// Each value's integer indexes listSprite, so the order must match the hierarchy order
            /// of the spr_p_ objects.
            /// </summary>
            spr_p_condition1, // 出擊條件1
            spr_p_heart1, // 心情1
            spr_p_condition2, // 出擊條件2
            spr_p_heart2, // 心情2
            spr_p_condition3, // 出擊條件3
            spr_p_heart3, // 心情3
            // 場形
            spr_p_bufficon
        }
        // 標記過濾用Obj
        public enum eUITexture
        {
            /// <summary>
            /// Each value's integer indexes listTexture, so the order must match the hierarchy
            /// order of the tex_p objects.
            /// </summary>
            tex_p_demental1,
            tex_p_demental2,
            tex_p_demental3
        }

        //做UI符號
        [SerializeField] private ScrollItemListManager rewardListManager;
        /// <summary>
        /// Looked up in Awake from the obj_p_selectfleetmanager object; OpenPage writes the opened
        /// page's mode into it and reads that mode back into fmMode.
        /// </summary>
        private SelectFleetBtnManager selectFleetBtnManager;
        /// <summary>
        /// Set by OpenPage; it chooses which last-played fleet index is loaded and whether the
        /// daily cost message is published.
        /// </summary>
        private PageName nowPageName;
        /// <summary>
        /// Fleet index from the server's last challenge play for the current page, or -1 when the
        /// page is none of the three battle pages; it is also passed to GetBattleFleetInfo.
        /// </summary>
        private int battleFleetIndex;
        /// <summary>
        /// True while a ship list opened by a slot click is pending; slot buttons ignore clicks
        /// until a Decide reply with a non-empty fleet, or a Cancel reply, clears it.
        /// </summary>
        private bool cantClickChangeBtn;
        // 紀錄第幾個位置的船被點擊
        private int SelectedVessel;
        // 點擊後care的船資訊
        private FleetManager.Vessel SelectedVesselInfo = new FleetManager.Vessel();
        /// <summary>
        /// InitUIObj fills these five lists, and the rest of the code reaches them only through the
        /// enum ordinals above.
        /// </summary>
        private List<UIButton> listBtn = new List<UIButton>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        /// <summary>
        /// Filled by GetBattleFleetInfo in ShowFleetInfo; arrayMentalModel follows fleet order, so
        /// entry 1 feeds on-screen slot 1, entry 0 feeds slot 2 and entry 2 feeds slot 3.
        /// </summary>
        private BattleMainFleetInfo battleMainFleetInfo = new BattleMainFleetInfo();
        /// <summary>
        /// Formation buff index computed in ShowFleetInfo from the current fleet; 0 means no buff,
        /// and the buff button sends whatever value is current.
        /// </summary>
        private long arrangeBuffIndex;
        /// <summary>
        /// Holds the three fleet entries, indexed 0 to 2, that every handler reads and writes;
        /// OpenPage clears it and SetFleetManagerByFleetIndex reloads it.
        /// </summary>
        private FleetManager fleetManager = new FleetManager();
        /// <summary>
        /// Compared with each incoming message's mode so that only messages for this page's
        /// formation are handled; it stays DailyBattle until OpenPage sets it.
        /// </summary>
        private FormationModifyMode fmMode = FormationModifyMode.DailyBattle;
        public FleetManager FleetManager { get { return this.fleetManager; } }

        /// <summary>
        /// Calls the base first, then subscribes to the message streams. Each subscription ends
        /// when this component is destroyed, through TakeUntilDestroy, so none needs manual
        /// disposal.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // 陣型上右下方的移動有影響
            MessageBroker.Default.Receive<Msg_LocateArrangeEffect>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.AEInfo.fmMode == this.fmMode)
                .Subscribe(_x =>
                {
                    // Replaces all three fleet entries from the message arrays, which therefore
                    // need at least three elements. Species and power are recomputed for each
                    // entry before the page is redrawn.
                    for (int i = 0; i < 3; i++)
                    {
                        this.fleetManager.Fleet[i].IDX = _x.AEInfo.arrayShipIDX[i];
                        this.fleetManager.Fleet[i].UID = _x.AEInfo.arrayShipUID[i];
                        this.fleetManager.Fleet[i].sameID = SQLMainLobbyQuery.GetShipSpecies(_x.AEInfo.arrayShipIDX[i]);
                        this.fleetManager.Fleet[i].shipPower = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(this.fleetManager.Fleet[i].UID);
                    }
                    this.ShowPage();
                }
                );

            // 編隊有改變
            MessageBroker.Default.Receive<MsgClickCharItem>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.charItemInfo.fmMode == this.fmMode)
                .Where(_x => _x.msgType == eClickCharMsgType.IsChangeOK)
                .Subscribe(_x =>
                {
                    // The chosen ship's species is checked against the pending slot;
                    // IsOKInsertMental uses the species and the slot index to decide whether the
                    // ship may go there.
                    int charID = SQLMainLobbyQuery.GetShipSpecies(_x.charItemInfo.charIDX);
                    // 判斷陣形是否重複
                    if (this.fleetManager.IsOKInsertMental(charID, this.SelectedVessel))
                    {
                        // 與Ship同步
                        MsgClickCharItem msg1 = new MsgClickCharItem();
                        // The confirmation carries a copy of the incoming item info to keep the
                        // ship views in step.
                        msg1.msgType = eClickCharMsgType.ChangeOK;
                        msg1.charItemInfo.Copy(_x.charItemInfo);
                        MessageBroker.Default.Publish(msg1);

                        // 關閉舊的光圈
                        MsgClickCharItem msg3 = new MsgClickCharItem();
                        // msg3 is built before the slot is overwritten, so it carries the UID of
                        // the ship leaving the slot, and that ship's highlight is the one turned
                        // off.
                        msg3.msgType = eClickCharMsgType.OffSelectedObj;
                        msg3.charItemInfo.charUID = fleetManager.Fleet[this.SelectedVessel].UID;
                        msg3.charItemInfo.fmMode = fmMode;
                        MessageBroker.Default.Publish(msg3);

                        // The new ship's index and UID come from the owned-ship record found by
                        // UID. Its power is read after the UID is stored, because GetShipPower is
                        // keyed by the slot's UID.
                        Common.OwnShip shipInfo = scene_mainlobby.Instance.common.GetShipByUID(_x.charItemInfo.charUID);
                        this.fleetManager.Fleet[this.SelectedVessel].IDX = shipInfo.ship_idx;
                        this.fleetManager.Fleet[this.SelectedVessel].UID = shipInfo.ship_uid;
                        this.fleetManager.Fleet[this.SelectedVessel].sameID = charID;
                        this.fleetManager.Fleet[this.SelectedVessel].shipPower = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(this.fleetManager.Fleet[this.SelectedVessel].UID);
                        // 此時fleetManager另外兩格為ceil
                        this.ShowPage();
                    }
                    else
                    {
                        // When the species is rejected, the explanation popup opens only if the
                        // network connector instance exists; otherwise nothing happens and the
                        // slot keeps its old ship.
                        if (null != arpeggio.net.Connector.instance)
                        {
                            // 講解
                            PopupOk.Instance.TITLE = Localization.Get("ui_505", true);
                            PopupOk.Instance.TEXT = Localization.Get("ui_111", true);
                            // An empty OnOk replaces any handler left on the shared popup from an
                            // earlier use.
                            PopupOk.Instance.OnOk = () => { };
                            PopupOk.Instance.Open();
                        }
                    }
                }
                );

            // Only ranking messages for the infinite mode are handled; the marker object is shown
            // while the ranking is closed and hidden while it is open.
            MessageBroker.Default.Receive<MsgGoRanking>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.rankingSpecies == RankingSpecies.infinite)
                .Subscribe(_x =>
                {
                    if (_x.IsOpen)
                    {
                        listObj[(int)eUIObj.obj_p_inrankoff].SetActive(false);
                    }
                    else
                    {
                        listObj[(int)eUIObj.obj_p_inrankoff].SetActive(true);
                    }
                }
                );


            // 選擇不同艦隊
            MessageBroker.Default.Receive<msgFleetSelect_ReSelect>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.fmMode == this.fmMode)
                .Subscribe(_x =>
                {
                    // StartCoroutine runs the coroutine up to its first yield at once. When the
                    // server data is ready, the fleet is reloaded and drawn before the next line,
                    // and ShowFleetInfo then draws it again. When the data is not ready, the next
                    // line draws the current fleet and the coroutine redraws it later.
                    StartCoroutine(this.SetFleetManagerByFleetIndex());
                    this.ShowFleetInfo();
                }
                );

            MessageBroker.Default.Receive<MsgChangeFleetShip>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.fmMode == this.fmMode)
                .Subscribe(_x =>
                {
                    // Handles the three outcomes of the list opened by SendShipClickMsg: Decide
                    // keeps the choice, Cancel restores the snapshot taken at click time and Blank
                    // empties the slot. Other message types are ignored here.
                    if (MsgChangeFleetShip.MsgType.Decide_MentalList == _x.msgType)
                    {
                        // 船不為空便重新開啟（散或空都要重新開啟）
                        if (!this.fleetManager.IsVesselEmpty())
                        {
                            // The click lock and the slot highlight are released only when at
                            // least one slot is filled; with an empty fleet both stay on, so slot
                            // buttons keep ignoring clicks.
                            this.cantClickChangeBtn = false;
                            this.SetSelectedObj(this.cantClickChangeBtn);
                        }
                        this.ShowPage();
                    }
                    else if (MsgChangeFleetShip.MsgType.Cancel_MentalList == _x.msgType)
                    {
                        this.cantClickChangeBtn = false;
                        this.SetSelectedObj(this.cantClickChangeBtn);
                        // Restores the slot from the copy made in SendShipClickMsg, which undoes
                        // any change made while the list was open.
                        this.fleetManager.Fleet[this.SelectedVessel].Copy(this.SelectedVesselInfo);
                        this.ShowPage();
                    }
                    else if (MsgChangeFleetShip.MsgType.Blank_MentalList == _x.msgType)
                    {
                        // 關閉光圈
                        MsgClickCharItem msg3 = new MsgClickCharItem();
                        // The leaving ship's highlight is turned off before its UID is zeroed,
                        // because the message needs that UID. This branch leaves
                        // cantClickChangeBtn and the slot highlight as they are.
                        msg3.msgType = eClickCharMsgType.OffSelectedObj;
                        msg3.charItemInfo.charUID = fleetManager.Fleet[this.SelectedVessel].UID;
                        msg3.charItemInfo.fmMode = fmMode;
                        MessageBroker.Default.Publish(msg3);

                        // Zero in all four fields is the empty-slot state; SendShipClickMsg and
                        // RefreshConditionNFavorability treat UID 0 as an empty slot.
                        this.fleetManager.Fleet[this.SelectedVessel].IDX = 0;
                        this.fleetManager.Fleet[this.SelectedVessel].UID = 0;
                        this.fleetManager.Fleet[this.SelectedVessel].sameID = 0;
                        this.fleetManager.Fleet[this.SelectedVessel].shipPower = 0;
                        this.ShowPage();
                    }
                }
                );

            // 更改船隻時要上陣條件與心情
            MessageBroker.Default.Receive<Msg_ConditionNFavorability_Refresh>()
                .TakeUntilDestroy(this)
                .Where(_x => scene_mainlobby.Instance.NowPage == PageName.BattleDaily
                          || scene_mainlobby.Instance.NowPage == PageName.BattleSimulation
                          || scene_mainlobby.Instance.NowPage == PageName.BattleInfinite)
                .Subscribe(_x =>
                {
                    this.RefreshConditionNFavorability();
                }
                );

            // 艦船已經沒有在原處了，所以給個聲明給請船用UI，使他自行關閉舊船船UI
            MessageBroker.Default.Receive<MsgCheckFleetEmpty>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.FmMode == fmMode)
                .Subscribe(_x =>
                {
                    // Replies with whether all three slots are empty, so the ship list UI can
                    // close its old ship view itself.
                    MessageBroker.Default.Publish(new MsgCloseShipList_FromCheckFleetEmpty { IsFleetEmpty = fleetManager.IsVesselEmpty() });
                }
                );

            // 依據UI切換fmMode使selectFleet可以使用,要寫在item init前
            this.selectFleetBtnManager = this.listObj[(int)eUIObj.obj_p_selectfleetmanager].GetComponent<SelectFleetBtnManager>();

            // The click lock starts released, so slot buttons respond from the first click.
            this.cantClickChangeBtn = false;
        }

        /// <summary>用SelectedVessel，啟動SetSelectedObj</summary>
        private void SetSelectedObj(bool _Active)
        {
            // Maps fleet index to on-screen slot: index 1 is slot 1, index 0 is slot 2 and index 2
            // is slot 3, and any other value changes nothing. The filled and the empty highlight
            // are toggled together because the slot may be in either state.
            switch (SelectedVessel)
            {
                case 1:
                    listObj[(int)eUIObj.obj_p_demental1_selected].SetActive(_Active);
                    listObj[(int)eUIObj.obj_p_demental1_selected_empty].SetActive(_Active);
                    break;
                case 0:
                    listObj[(int)eUIObj.obj_p_demental2_selected].SetActive(_Active);
                    listObj[(int)eUIObj.obj_p_demental2_selected_empty].SetActive(_Active);
                    break;
                case 2:
                    listObj[(int)eUIObj.obj_p_demental3_selected].SetActive(_Active);
                    listObj[(int)eUIObj.obj_p_demental3_selected_empty].SetActive(_Active);
                    break;
            }
        }

        /// <summary>剖析出btn與label準備資料</summary>
        protected override void InitUIObj()
        {
            // GameObject.Find only finds active objects, so UIPage_Battle must be active when this
            // runs.
            GameObject page = GameObject.Find("UIPage_Battle");
            GameObject obj = page.Child(@"view/Layer_Depth_1/BattleCommon");
            // 搜尋出特殊子層
            IEnumerable<GameObject> find = obj.Descendants().Where(
                    x => (x.name.StartsWith("btn_p")
                        | x.name.StartsWith("obj_p")
                        | x.name.StartsWith("label_p")
                        | x.name.StartsWith("tex_p")
                        | x.name.StartsWith("spr_p_"))
                );
            // The lists are cleared first, so a second call rebuilds them instead of appending;
            // appending would shift every enum index.
            listBtn.Clear();
            listObj.Clear();
            listLabel.Clear();
            listTexture.Clear();
            listSprite.Clear();
            // Descendants are visited in hierarchy order, and that order fixes each widget's
            // position in its list. For example, the first obj_p object found lands at index 0,
            // which eUIObj expects to be obj_p_demental1_selected_empty. GetComponent returns null
            // when the component is missing, and that null is still added, which keeps later
            // positions aligned.
            foreach (GameObject item in find)
            {
                if (item.name.StartsWith("btn_p"))
                {
                    UIButton obj_btn = item.GetComponent<UIButton>();
                    listBtn.Add(obj_btn);
                }
                else if (item.name.StartsWith("obj_p"))
                {
                    listObj.Add(item);
                }
                else if (item.name.StartsWith("label_p"))
                {
                    UILabel obj_btn = item.GetComponent<UILabel>();
                    listLabel.Add(obj_btn);
                }
                else if (item.name.StartsWith("tex_p"))
                {
                    UITexture tex_p = item.GetComponent<UITexture>();
                    listTexture.Add(tex_p);
                }
                else if (item.name.StartsWith("spr_p_"))
                {
                    UISprite spr_p = item.GetComponent<UISprite>();
                    listSprite.Add(spr_p);
                }
            }
        }

        /// <summary>
        /// Wires every button. Each stream uses ThrottleFirst, so after a click any further clicks
        /// in the next half second are dropped.
        /// </summary>
        protected override void SetBtnClick()
        {
            // Back
            listBtn[(int)eUIBtn.btn_p_back].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    // 若按鈕被教學擋住，要宣告強制開啟教學
                    MessageBroker.Default.Publish(new MsgResume { btnFullPath = listBtn[(int)eUIBtn.btn_p_back].gameObject.GetHierarchy("/") });

                    // 不是反關閉
                    if (Singleton<TutorialPlayer>.Instance.GetFirstArgument() != "Prefabs/scene_global/dialogs/prefab_smalldlg_simulation_4")
                    {
                        // MsgResume is always published first. The return to the challenge page is
                        // skipped only while the tutorial's first argument equals that one dialog
                        // prefab path.
                        MessageBroker.Default.Publish(new MsgMainLobbyChangePage { ChangeToPage = PageName.MainChallenge });
                    }
                }
                );

            // 心靈1
            listBtn[(int)eUIBtn.btn_p_demental1].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    // Button 1 maps to fleet index 1, matching SetSelectedObj and ShowFleetInfo.
                    if (this.cantClickChangeBtn)
                    {
                        return;
                    }
                    this.SendShipClickMsg(1);
                }
                );

            // 心靈2
            listBtn[(int)eUIBtn.btn_p_demental2].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    if (this.cantClickChangeBtn)
                    {
                        return;
                    }
                    // Button 2 maps to fleet index 0.
                    SendShipClickMsg(0);
                }
                );

            // 心靈3
            listBtn[(int)eUIBtn.btn_p_demental3].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    if (this.cantClickChangeBtn)
                    {
                        return;
                    }
                    // Button 3 maps to fleet index 2.
                    this.SendShipClickMsg(2);
                }
                );

            // 空位1
            listBtn[(int)eUIBtn.btn_p_demental1_empty].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    if (this.cantClickChangeBtn)
                    {
                        return;
                    }
                    // Empty-slot buttons use the same indices as their filled counterparts, so a
                    // slot opens the same list whether or not it holds a ship.
                    SendShipClickMsg(1);
                }
                );

            // 空位2
            listBtn[(int)eUIBtn.btn_p_demental2_empty].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    if (this.cantClickChangeBtn)
                    {
                        return;
                    }
                    SendShipClickMsg(0);
                }
                );

            // 空位3
            listBtn[(int)eUIBtn.btn_p_demental3_empty].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    if (this.cantClickChangeBtn)
                    {
                        return;
                    }
                    this.SendShipClickMsg(2);
                }
                );

            // 確認帶上陣法 
            listBtn[(int)eUIBtn.btn_p_bufficon].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    // The popup receives the buff index from the last ShowFleetInfo, so it
                    // reflects the fleet as it was last drawn.
                    Msg_OpenPopup_ArrangeEffect msg = new Msg_OpenPopup_ArrangeEffect();
                    msg.fmMode = this.fmMode;
                    msg.selectedBuffIndex = this.arrangeBuffIndex;
                    MessageBroker.Default.Publish(msg);
                }
                );
        }

        /// <summary>送出更改船的訊息</summary>
        /// <param name="_Index">位置索引值</param>
        private void SendShipClickMsg(int _Index)
        {
            // Order matters here. The lock is set and the slot is snapshotted before the message
            // goes out, so a Cancel reply can restore the slot and further slot clicks are ignored
            // until a reply arrives.
            this.cantClickChangeBtn = true;
            this.SelectedVessel = _Index;
            this.SelectedVesselInfo.Copy(fleetManager.Fleet[this.SelectedVessel]);

            MsgChangeFleetShip msg = new MsgChangeFleetShip();
            // Collects the UIDs of filled slots in fleet order and skips UID 0; for UIDs {0, 57,
            // 12} the list is [57, 12].
            for (int i = 0; i < 3; i++)
            {
                if (fleetManager.Fleet[i].UID != 0)
                {
                    msg.listShipUID.Add(fleetManager.Fleet[i].UID);
                }
            }
            // For an empty slot the selected UID sent is 0.
            msg.selectedShipUID = this.SelectedVesselInfo.UID;
            msg.msgType = MsgChangeFleetShip.MsgType.Open_MentalList;
            msg.vesselPositionIndex = _Index;
            // The highlight is turned on using the lock value, which is true at this point.
            this.SetSelectedObj(this.cantClickChangeBtn);
            msg.fmMode = this.fmMode;
            MessageBroker.Default.Publish(msg);
        }

        /// <summary>顯示推薦與獎勵日常Infinite等</summary>
        public void ShowDetailInfo(int _RecommendPower, List<Reward> listReward)
        {
            // 將推薦與獎勵設置要改這邊把IsActive給打開
            if (_RecommendPower == 0)
            {
                // A recommended power of 0 shows the single-power panel with no recommendation.
                // Any other value shows both panels and formats the recommendation with thousands
                // separators, so 12345 becomes 12,345.
                listObj[(int)eUIObj.obj_p_powersingle].SetActive(true);
                listObj[(int)eUIObj.obj_p_powerboth].SetActive(false);
            }
            else
            {
                listObj[(int)eUIObj.obj_p_powersingle].SetActive(false);
                listObj[(int)eUIObj.obj_p_powerboth].SetActive(true);
                listLabel[(int)eUILabel.label_p_derecommendpower_b].text = _RecommendPower.ToString("#,##0");
            }
            // 獎勵可以打開了
            this.rewardListManager.InitScroll();
            // The scroll list is reset before the rewards are added, and each reward is placed at
            // its list position i; an empty list leaves the scroll empty.
            for (int i = 0; i < listReward.Count; i++)
            {
                StageDetailRewardInfo reward = new StageDetailRewardInfo();
                reward.Reward = listReward[i];
                // Every reward is shown as a normal one: the first-reward flag is cleared on the
                // Reward and the received flag on the wrapper.
                reward.Reward.isFirstReward = false;
                reward.IsReceivedFirstReward = false;
                this.rewardListManager.CreatePosNItem(reward, i, false);
            }
        }

        /// <summary>顯示可以在該頁面顯示的資訊</summary>
        public override void ShowPage()
        {
            // Redraws the fleet; on the simulation page it then asks for the simulation condition
            // to be rechecked.
            this.ShowFleetInfo();
            if (scene_mainlobby.Instance.NowPage == PageName.BattleSimulation)
            {
                MessageBroker.Default.Publish(new CheckSimulationCondition());
            }
        }

        /// <summary>設置要顯示在該頁面的資訊</summary>
        public override void GetPageInfo(Page_Battle_Manager _PageManager)
        {
            // Base setup runs first, then the fleet is reloaded by a coroutine.
            base.GetPageInfo(_PageManager);
            StartCoroutine(this.SetFleetManagerByFleetIndex());
        }

        /// <summary>單純使隊伍資料再度送到fleetManager</summary>
        private IEnumerator SetFleetManagerByFleetIndex()
        {

            // Waits one frame at a time until the scene instance, the server account, the lobby
            // data and its formation data all exist; there is no time limit.
            while (null == scene_mainlobby.Instance
                || null == scene_mainlobby.Instance.server_account
                || null == scene_mainlobby.Instance.server_main_lobby
                || null == scene_mainlobby.Instance.server_main_lobby.setFormation)
            { yield return null; }
            // -1 remains for any page other than the three battle pages.
            this.battleFleetIndex = -1;
            switch (this.nowPageName)
            {
                case PageName.BattleDaily:
                    // Each page reads the fleet index the server recorded for that mode's last
                    // play, cast to int.
                    this.battleFleetIndex = (int)scene_mainlobby.Instance.server_account.last_challenge_play.daily.fleet_idx;
                    break;
                case PageName.BattleInfinite:
                    this.battleFleetIndex = (int)scene_mainlobby.Instance.server_account.last_challenge_play.infinite.fleet_idx;
                    break;
                case PageName.BattleSimulation:
                    this.battleFleetIndex = (int)scene_mainlobby.Instance.server_account.last_challenge_play.simulation.fleet_idx;
                    break;
                default:
                    break;
            }
            // Refills fleetManager through the ref parameter for that index, then draws it.
            SQLMainLobbyQuery.SQLSetFleetManagerByFleetIndex(ref fleetManager, this.battleFleetIndex);
            this.ShowFleetInfo();
        }

        /// <summary>更改任何三個心靈的Condition與Favor</summary>
        private void RefreshConditionNFavorability()
        {
            // Slots with UID 0 are skipped, so their sprites keep whatever they showed before.
            for (int i = 0; i < 3; ++i)
            {
                if (0 == this.fleetManager.Fleet[i].UID)
                {
                    continue;
                }
                string c_img = string.Empty, f_img = string.Empty;
                // Both image names start empty and are filled by reference from the query for that
                // ship.
                SQLMainLobbyQuery.Get_ConditionNFavorability_ImgByShipUID(this.fleetManager.Fleet[i].UID, ref c_img, ref f_img);
                UISprite You_C_IMG = null, You_F_IMG = null;
                // Fleet index 0 feeds slot 2's sprites, index 1 feeds slot 1's and index 2 feeds
                // slot 3's, the same mapping used for the other slot widgets.
                switch (i)
                {
                    case 0:
                        You_C_IMG = listSprite[(int)eUISprite.spr_p_condition2];
                        You_F_IMG = listSprite[(int)eUISprite.spr_p_heart2];
                        break;
                    case 1:
                        You_C_IMG = listSprite[(int)eUISprite.spr_p_condition1];
                        You_F_IMG = listSprite[(int)eUISprite.spr_p_heart1];
                        break;
                    case 2:
                        You_C_IMG = listSprite[(int)eUISprite.spr_p_condition3];
                        You_F_IMG = listSprite[(int)eUISprite.spr_p_heart3];
                        break;
                }
                // An image name of "0" hides the sprite; any other name is shown as the sprite.
                if (c_img.Equals("0"))
                {
                    You_C_IMG.gameObject.SetActive(false);
                }
                else
                {
                    You_C_IMG.gameObject.SetActive(true);
                    You_C_IMG.spriteName = c_img;
                }
                if (f_img.Equals("0"))
                {
                    You_F_IMG.gameObject.SetActive(false);
                }
                else
                {
                    You_F_IMG.gameObject.SetActive(true);
                    You_F_IMG.spriteName = f_img;
                }
            }
        }

        /// <summary>用fleetManager與battleMainFleetInfo的資料，設置出戰鬥隊伍資訊</summary>
        private void ShowFleetInfo()
        {
            // Rebuilds battleMainFleetInfo from the fleet and the fleet index before any widget
            // reads it.
            SQLMainLobbyQuery.GetBattleFleetInfo(ref this.battleMainFleetInfo, fleetManager, this.battleFleetIndex);

            // 艦隊長名字與戰力
            listLabel[(int)eUILabel.label_p_fleetname].text = this.battleMainFleetInfo.fleetName;
            // The total power goes to the labels of both panels, so whichever panel ShowDetailInfo
            // made visible shows the current value.
            listLabel[(int)eUILabel.label_p_defleetpower_b].text = battleMainFleetInfo.totalPower.ToString("#,##0");
            listLabel[(int)eUILabel.label_p_defleetpower_s].text = battleMainFleetInfo.totalPower.ToString("#,##0");

            // 心靈先鋒
            if (battleMainFleetInfo.arrayMentalModel[1].strName != string.Empty)
            {
                // A slot is shown only when its model has a name. An empty name hides the slot
                // button and skips updating its texture, labels and stars.
                listBtn[(int)eUIBtn.btn_p_demental1].gameObject.SetActive(true);
                // The portrait is loaded through ResMgr by image path and cast to Texture.
                listTexture[(int)eUITexture.tex_p_demental1].mainTexture
                    = (Texture)Singleton<ResMgr>.Instance.Refrence(
                        battleMainFleetInfo.arrayMentalModel[1].strImgPath
                        , typeof(Texture));
                listLabel[(int)eUILabel.label_p_dename1].text
                    = battleMainFleetInfo.arrayMentalModel[1].strName;
                listLabel[(int)eUILabel.label_p_delevel1].text
                    = battleMainFleetInfo.arrayMentalModel[1].level.ToString();
                // All five stars are cleared first, then the first StarNum are turned on; StarNum
                // 3 shows stars 1 to 3, and values outside 1 to 5 leave all stars off.
                listObj[(int)eUIObj.obj_p_destar1_1].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar1_2].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar1_3].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar1_4].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar1_5].SetActive(false);
                switch (battleMainFleetInfo.arrayMentalModel[1].StarNum)
                {
                    case 1:
                        listObj[(int)eUIObj.obj_p_destar1_1].SetActive(true);
                        break;
                    case 2:
                        listObj[(int)eUIObj.obj_p_destar1_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar1_2].SetActive(true);
                        break;
                    case 3:
                        listObj[(int)eUIObj.obj_p_destar1_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar1_2].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar1_3].SetActive(true);
                        break;
                    case 4:
                        listObj[(int)eUIObj.obj_p_destar1_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar1_2].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar1_3].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar1_4].SetActive(true);
                        break;
                    case 5:
                        listObj[(int)eUIObj.obj_p_destar1_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar1_2].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar1_3].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar1_4].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar1_5].SetActive(true);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                listBtn[(int)eUIBtn.btn_p_demental1].gameObject.SetActive(false);
            }
            // 心靈次鋒
            if (battleMainFleetInfo.arrayMentalModel[0].strName != string.Empty)
            {
                // Slot 2 shows fleet model 0 under the same rules as slot 1.
                listBtn[(int)eUIBtn.btn_p_demental2].gameObject.SetActive(true);
                listTexture[(int)eUITexture.tex_p_demental2].mainTexture
                    = (Texture)Singleton<ResMgr>.Instance.Refrence(
                        battleMainFleetInfo.arrayMentalModel[0].strImgPath
                        , typeof(Texture));
                listLabel[(int)eUILabel.label_p_dename2].text
                    = battleMainFleetInfo.arrayMentalModel[0].strName;
                listLabel[(int)eUILabel.label_p_delevel2].text
                    = battleMainFleetInfo.arrayMentalModel[0].level.ToString();
                listObj[(int)eUIObj.obj_p_destar2_1].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar2_2].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar2_3].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar2_4].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar2_5].SetActive(false);
                switch (battleMainFleetInfo.arrayMentalModel[0].StarNum)
                {
                    case 1:
                        listObj[(int)eUIObj.obj_p_destar2_1].SetActive(true);
                        break;
                    case 2:
                        listObj[(int)eUIObj.obj_p_destar2_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar2_2].SetActive(true);
                        break;
                    case 3:
                        listObj[(int)eUIObj.obj_p_destar2_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar2_2].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar2_3].SetActive(true);
                        break;
                    case 4:
                        listObj[(int)eUIObj.obj_p_destar2_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar2_2].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar2_3].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar2_4].SetActive(true);
                        break;
                    case 5:
                        listObj[(int)eUIObj.obj_p_destar2_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar2_2].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar2_3].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar2_4].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar2_5].SetActive(true);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                listBtn[(int)eUIBtn.btn_p_demental2].gameObject.SetActive(false);
            }

            // 心靈補充
            if (battleMainFleetInfo.arrayMentalModel[2].strName != string.Empty)
            {
                // Slot 3 shows fleet model 2 under the same rules.
                listBtn[(int)eUIBtn.btn_p_demental3].gameObject.SetActive(true);
                listTexture[(int)eUITexture.tex_p_demental3].mainTexture
                    = (Texture)Singleton<ResMgr>.Instance.Refrence(
                        battleMainFleetInfo.arrayMentalModel[2].strImgPath
                        , typeof(Texture));
                listLabel[(int)eUILabel.label_p_dename3].text
                    = battleMainFleetInfo.arrayMentalModel[2].strName;
                listLabel[(int)eUILabel.label_p_delevel3].text
                    = battleMainFleetInfo.arrayMentalModel[2].level.ToString();
                listObj[(int)eUIObj.obj_p_destar3_1].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar3_2].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar3_3].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar3_4].SetActive(false);
                listObj[(int)eUIObj.obj_p_destar3_5].SetActive(false);
                switch (battleMainFleetInfo.arrayMentalModel[2].StarNum)
                {
                    case 1:
                        listObj[(int)eUIObj.obj_p_destar3_1].SetActive(true);
                        break;
                    case 2:
                        listObj[(int)eUIObj.obj_p_destar3_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar3_2].SetActive(true);
                        break;
                    case 3:
                        listObj[(int)eUIObj.obj_p_destar3_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar3_2].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar3_3].SetActive(true);
                        break;
                    case 4:
                        listObj[(int)eUIObj.obj_p_destar3_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar3_2].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar3_3].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar3_4].SetActive(true);
                        break;
                    case 5:
                        listObj[(int)eUIObj.obj_p_destar3_1].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar3_2].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar3_3].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar3_4].SetActive(true);
                        listObj[(int)eUIObj.obj_p_destar3_5].SetActive(true);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                listBtn[(int)eUIBtn.btn_p_demental3].gameObject.SetActive(false);
            }

            // 陣型疊加
            this.arrangeBuffIndex = scene_mainlobby.Instance.arrangeEffectChecker.GetArangeEffectIDX(this.fleetManager);

            // A nonzero buff index looks up its icon and its name text, with the name column
            // chosen by the current Localization.language. An index of 0 shows the empty buff icon
            // and a localized placeholder.
            if (0 != this.arrangeBuffIndex)
            {
                listSprite[(int)eUISprite.spr_p_bufficon].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString(
                   string.Format(@"select icon from position_buff_info where idx='{0}'", this.arrangeBuffIndex));
                listLabel[(int)eUILabel.label_p_buffname].text = SQLMainLobbyQuery.GetSQLData_One_ToString(
                    string.Format(@"select {0} from position_buff_text inner join position_buff_info on position_buff_text.code = position_buff_info.name where position_buff_info.idx = '{1}'"
                    , Localization.language, this.arrangeBuffIndex));
            }
            else
            {
                listSprite[(int)eUISprite.spr_p_bufficon].spriteName = @"Icon_buff_empty";
                listLabel[(int)eUILabel.label_p_buffname].text = Localization.Get("ui_647", true);
            }

            // 該日常體力要在這個時機更新
            if (this.nowPageName == PageName.BattleDaily)
            {
                // On the daily page, the cost computed from the current fleet is published each
                // time the fleet is drawn.
                int battleCost = SQLMainLobbyQuery.GetRequireNano(fleetManager);
                MessageBroker.Default.Publish(new Msg_ShowDailyBattle_RequireNano { requireNano = battleCost });
            }

            // Condition and mood icons are refreshed last, after the slot widgets are set.
            this.RefreshConditionNFavorability();
        }

        /// <summary>
        /// Runs before the fleet is loaded. It records the page, empties the fleet and sets fmMode
        /// so that later messages pass their mode filters.
        /// </summary>
        public override void OpenPage(PageName _NewPage)
        {
            base.OpenPage(_NewPage);
            this.nowPageName = _NewPage;
            this.fleetManager.Clear();

            // Outside play mode the method stops after clearing the fleet, so fmMode is left
            // unchanged.
            if (false == UnityEngine.Application.isPlaying)
            {
                return;
            }

            switch (this.nowPageName)
            {
                case PageName.BattleDaily:
                    this.selectFleetBtnManager.fmMode = FormationModifyMode.DailyBattle;
                    break;
                case PageName.BattleInfinite:
                    this.selectFleetBtnManager.fmMode = FormationModifyMode.Infinite;
                    break;
                case PageName.BattleSimulation:
                    this.selectFleetBtnManager.fmMode = FormationModifyMode.Simulation;
                    break;
            }
            // For a page outside the three, selectFleetBtnManager keeps its previous mode and
            // fmMode copies it.
            this.fmMode = this.selectFleetBtnManager.fmMode;
        }
    }
}
