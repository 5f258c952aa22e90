/*
 * Drives a PVP matching popup that shows the player's three-slot offense fleet beside a matched
 * opponent and starts the battle. Awake gathers the prefixed UI children into lists indexed by the
 * private enums, then wires the buttons and a set of MessageBroker subscriptions. Those
 * subscriptions filter on fmMode and change the shared fleetManager, either by loading a fleet
 * from the server index or by editing the slot chosen in a prior Selected message. After each
 * change ShowMyOffenseFleet redraws the labels. Opening takes a MsgOpenPVPMatchingPopup, and
 * starting passes enemyInfo and fleetManager to the battle manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using talnorio.Global;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using talnorio.Mainlobby.Sample;

namespace talnorio.Mainlobby
{

    /// <summary>
    /// Holds per-popup state: the edited fleet, the matched opponent, the selected slot with its
    /// backup, and a flag that mutes account refreshes once a battle starts.
    /// </summary>
    public class Popup_PVPMatchingManager : MonoBehaviour
    {

        /// <summary>
        /// Each value is used as an index into listObj, so the members must keep the order in which
        /// InitUIObj finds the "obj_p_" objects in the hierarchy.
        /// </summary>
        private enum eUIObj
        {
            obj_p_view,
            obj_p_my_star_00,
            obj_p_my_star_01,
            obj_p_my_star_02,
            obj_p_teaminfo_mi_my,
            obj_p_posc_my,
            obj_p_posl_my,
            obj_p_posr_my,
            obj_p_enemy_star_00,
            obj_p_enemy_star_01,
            obj_p_enemy_star_02,
            obj_p_teaminfo_mi_enemy,
            obj_p_posc_enemy,
            obj_p_posl_enemy,
            obj_p_posr_enemy,
            obj_p_arrowl,
            obj_p_arrowh,
            obj_p_crewlist_manager,
        }

        /// <summary>
        /// Indexes into listLabel, so the member order must match the hierarchy order of the
        /// "label_p_" objects.
        /// </summary>
        private enum eUILabel
        {
            label_p_level_my,
            label_p_nickname_my,
            label_p_ranking_my,
            label_p_score_my,
            label_p_fleeteffect_my,
            label_p_teampower_my,
            label_p_effecttitle_mi_my,
            label_p_effectcontent_mi_my,
            label_p_power_mi_my,
            label_p_level_enemy,
            label_p_nickname_enemy,
            label_p_ranking_enemy,
            label_p_score_enemy,
            label_p_fleeteffect_enemy,
            label_p_teampower_enemy,
            label_p_effecttitle_mi_enemy,
            label_p_effectcontent_mi_enemy,
            label_p_power_mi_enemy,
            label_p_fleetname,
        }

        /// <summary>
        /// Indexes into listBtn in the hierarchy order of the "btn_p_" objects; TreatBtnClick reads
        /// these entries.
        /// </summary>
        private enum eUIBtn
        {
            btn_p_cancel,
            btn_p_ability_my,
            btn_p_cancel_mi_my,
            btn_p_ability_enemy,
            btn_p_cancel_mi_enemy,
            btn_p_pvpstart,
        }

        /// <summary>
        /// Indexes into listSprite in the hierarchy order of the "spr_p_" objects.
        /// </summary>
        private enum eUISprite
        {
            spr_p_pvpicon_my,
            spr_p_fleeteffect_my,
            spr_p_teameffect_mi_my,
            spr_p_pvpicon_enemy,
            spr_p_fleeteffect_enemy,
            spr_p_teameffect_mi_enemy,
        }

        /// <summary>
        /// The only member is index 0, and that is the entry PlayTweenBack reads from listTween.
        /// </summary>
        public enum eUITween
        {
            tween_p_enemybg,
        }

        /// <summary>
        /// Filled by InitUIObj and read by casting the enums above. If a prefixed object lacks the
        /// expected component, a null entry is added and the later indices stay in place.
        /// </summary>
        private List<UIButton>   listBtn    = new List<UIButton>();
        private List<UILabel>    listLabel  = new List<UILabel>();
        private List<GameObject> listObj    = new List<GameObject>();
        private List<UISprite>   listSprite = new List<UISprite>();
        private List<UITweener>  listTween  = new List<UITweener>();

        /// <summary>
        /// Instantiated once under each enemy position object by ShowEnemyInfo. prefabMy plays the
        /// same role for ShowMyInfo.
        /// </summary>
        [SerializeField]
        private GameObject prefabEnemy = null;
        [SerializeField]
        private GameObject prefabMy    = null;

        // 참조 변수들 
        private FleetManager     fleetManager     = new FleetManager();
        /// <summary>
        /// Replaced on each MsgOpenPVPMatchingPopup and handed to MainLobby_GoPVP when a battle
        /// starts.
        /// </summary>
        private MatchingItemInfo enemyInfo        = new MatchingItemInfo();
        /// <summary>
        /// Slot index 0..2 set by the Selected message. It starts at -1, so the handlers that index
        /// Fleet[SelectedVessel] rely on a Selected message having arrived first.
        /// </summary>
        private int              SelectedVessel   = -1;
        /// <summary>
        /// Backup of the selected slot, taken on Selected and copied back on Cancel_MentalList.
        /// </summary>
        private FleetManager.Vessel SelectedVesselInfo = new FleetManager.Vessel();
        public  FleetManager     FleetManager
        {
            get { return fleetManager; }
        }

        /// <summary>
        /// Buff index from the arrange-effect checker, where 0 means none. The ability_my button
        /// passes it on to the effect popup.
        /// </summary>
        private long arrangeBuffIndex = 0;

        /// <summary>
        /// Server-side offense fleet index, set by SetFleetManagerByFleetIndex. ShowMyOffenseFleet
        /// uses it to choose the saved formation it compares against.
        /// </summary>
        private int OffenseFleetIdx = 0;

        /// <summary>
        /// Set just before MainLobby_GoPVP so that the MsgServerDataChange filter drops account
        /// changes. It is cleared again in Awake and on each open.
        /// </summary>
        private bool startBattleDontRefreshAccount = false;

        /// <summary>
        /// Every subscription except ReSelect and Open filters its messages against this value, so
        /// only messages for the PVP offense formation are handled.
        /// </summary>
        private FormationModifyMode fmMode = FormationModifyMode.PVP_Offense;

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal; for
        /// example a'b becomes a''b. A null value is returned as null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Redraws the player's side. The three slot views come first, then the account and pvp
        /// labels, the buff icon, and the fleet-name label. _Init is passed through to each slot
        /// view.
        /// </summary>
        private void ShowMyOffenseFleet(bool _Init)
        {
            // Nothing is drawn until all four server data objects exist, because the lines below
            // read from each of them.
            if (scene_mainlobby.Instance.server_account == null || 
                scene_mainlobby.Instance.server_pvp == null ||
                scene_mainlobby.Instance.common == null ||
                scene_mainlobby.Instance.server_main_lobby == null  )
            {
                return;
            }

            // A slot whose UID matches no owned ship gets a null ship and is drawn empty. Slots
            // with UID 0 go through this same path.
            int vesselPositionIndex;
            for (vesselPositionIndex = 0; vesselPositionIndex < 3; ++vesselPositionIndex)
            {
                Common.OwnShip _Ship = scene_mainlobby.Instance.common.GetShipByUID(fleetManager.Fleet[vesselPositionIndex].UID);
                
                // 리스트에 있는 함선 int idx로 가져오기
                if( _Ship == null )
                {
                    ShowMyInfo( vesselPositionIndex, null, _Init );
                }
                else
                {
                    ShowMyInfo( vesselPositionIndex, _Ship, _Init ); 
                }
            }

            // 자신의 정보
            listLabel[(int)eUILabel.label_p_level_my].text   = "Lv." + scene_mainlobby.Instance.server_account.level;
            listLabel[(int)eUILabel.label_p_nickname_my].text = scene_mainlobby.Instance.server_account.nickname;
            listLabel[(int)eUILabel.label_p_ranking_my].text = scene_mainlobby.Instance.server_pvp.ranking + Localization.Get("ui_651");
            listLabel[(int)eUILabel.label_p_score_my].text = scene_mainlobby.Instance.server_pvp.point + Localization.Get("ui_650");

            // When the index is 0 no table lookup is done, and both buff sprites show
            // "Icon_buff_empty".
            arrangeBuffIndex = scene_mainlobby.Instance.arrangeEffectChecker.GetArangeEffectIDX(fleetManager);
            if (arrangeBuffIndex != 0)
            {
                string iconName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from position_buff_info where idx='"+arrangeBuffIndex+"'");
                listSprite[(int)eUISprite.spr_p_fleeteffect_my].spriteName = iconName;
                listSprite[(int)eUISprite.spr_p_teameffect_mi_my].spriteName = iconName;
            }
            else
            {
                listSprite[(int)eUISprite.spr_p_fleeteffect_my].spriteName = "Icon_buff_empty";
                listSprite[(int)eUISprite.spr_p_teameffect_mi_my].spriteName = "Icon_buff_empty";
            }

            // The fleet counts as the saved one only if all three UIDs match server formation
            // navy[OffenseFleetIdx] in order. Any edited or swapped slot falls through to the
            // generic "ui_745" name.
            bool isSelectedThisSlot = true;
            for (int i = 0; i < 3; i++)
            {
                long checker = scene_mainlobby.Instance.server_main_lobby.setFormation.navy[OffenseFleetIdx][i];
                if (checker != fleetManager.Fleet[i].UID)
                {
                    isSelectedThisSlot = false;
                    break;
                }
            }

            if (isSelectedThisSlot)
            {
                string fleetName = Localization.Get("ui_1020");

                // Placeholder 0 gets the one-based fleet number. For example, OffenseFleetIdx 2
                // appears as "3".
                Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref fleetName, (OffenseFleetIdx+1).ToString() );

                listLabel[(int)eUILabel.label_p_fleetname].text = fleetName;
            }
            else
            {
                listLabel[(int)eUILabel.label_p_fleetname].text = Localization.Get("ui_745");
            }
        }

        /// <summary>
        /// InitUIObj must run before TreatBtnClick because the button handlers index listBtn. Every
        /// Receive stream uses TakeUntilDestroy, so it ends when this component is destroyed.
        /// </summary>
        private void Awake()
        {
            startBattleDontRefreshAccount = false;
            SelectedVessel = -1;                
            InitUIObj();
            TreatBtnClick();
            /////////////
            // Receive //
            /////////////
            Observable.Where(MessageBroker.Default.Receive<Msg_LocateArrangeEffect>().TakeUntilDestroy(this), 
                             _x => _x.AEInfo.fmMode == fmMode)
                .Subscribe(_x =>
            {
                
                // Copies the arranged ships into all three slots, including species and power. The
                // redraw sits inside the loop, so it runs once per slot, and only the last pass
                // sees all three slots updated.
                for (int vesselPositionIndex = 0; vesselPositionIndex < 3; ++vesselPositionIndex)
                {
                    fleetManager.Fleet[vesselPositionIndex].IDX     = _x.AEInfo.arrayShipIDX[vesselPositionIndex];
                    fleetManager.Fleet[vesselPositionIndex].UID     = _x.AEInfo.arrayShipUID[vesselPositionIndex];
                    fleetManager.Fleet[vesselPositionIndex].sameID  = SQLMainLobbyQuery.GetShipSpecies(_x.AEInfo.arrayShipIDX[vesselPositionIndex]);
                    fleetManager.Fleet[vesselPositionIndex].shipPower = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(fleetManager.Fleet[vesselPositionIndex].UID);
                    ShowMyOffenseFleet(false);
                }
            });

            // Handles the slot-edit flow. Selected records the slot, backs it up and slides the
            // enemy panel tween forward. The other three types close that tween after deciding,
            // restoring from the backup, or clearing the slot.
            Observable.Where(MessageBroker.Default.Receive<MsgChangeFleetShip>().TakeUntilDestroy(this),
                             _x => _x.fmMode == fmMode)
                .Subscribe(_x =>
            {
                if      (_x.msgType == MsgChangeFleetShip.MsgType.Selected)
                {
                    SelectedVessel = _x.vesselPositionIndex;
                    SelectedVesselInfo.Copy(fleetManager.Fleet[SelectedVessel]);    // 백업
                    listTween[(int)eUITween.tween_p_enemybg].PlayForward();
                }
                else if (_x.msgType == MsgChangeFleetShip.MsgType.Decide_MentalList) // 멘탈 변경
                {   // 수정은 MatchingVesselManager 에서.
                    PlayTweenBack(false);
                }
                else if (_x.msgType == MsgChangeFleetShip.MsgType.Cancel_MentalList) // 취소할 것(백업에서 복원) 
                {
                    // This restores the slot as it was at the Selected message, which undoes any
                    // IDX or UID written by the IsChangeOK handler in the meantime.
                    fleetManager.Fleet[SelectedVessel].Copy(SelectedVesselInfo);    // 백업을 되돌림	
                    ShowMyOffenseFleet(false);     // 레이블 갱신 
                    PlayTweenBack(false);
                }
                else if (_x.msgType == MsgChangeFleetShip.MsgType.Blank_MentalList) // 비우기
                {
                    {   // 저편에 알림 (왼쪽에 표시되는 함선을 PVPPOP 이건 DefenseSelectPop 이건 어쨌든 내 것)
                        // The notice is built before the slot is zeroed, because it has to carry
                        // the outgoing ship's UID.
                        MsgClickCharItem msg = new MsgClickCharItem();
                        msg.msgType = eClickCharMsgType.OffSelectedObj;
                        msg.charItemInfo.charUID = fleetManager.Fleet[SelectedVessel].UID;
                        msg.charItemInfo.fmMode  = fmMode;
                        MessageBroker.Default.Publish(msg);
                    }
                    // shipPower is not reset here, because ShowMyInfo recomputes it from the
                    // now-zero UID during the redraw.
                    fleetManager.Fleet[SelectedVessel].IDX     = 0;
                    fleetManager.Fleet[SelectedVessel].UID     = 0;
                    fleetManager.Fleet[SelectedVessel].sameID  = 0;
                    ShowMyOffenseFleet(false);     // 레이블 갱신 
                    PlayTweenBack(false);
                }
            });

            // Clears the selected slot just as Blank_MentalList does, but without the
            // OffSelectedObj notice, without the tween and without an fmMode filter.
            MessageBroker.Default.Receive<MsgBlankOffenseFleet>().TakeUntilDestroy(this)
                .Subscribe( _x => 
                {
                    fleetManager.Fleet[SelectedVessel].IDX     = 0;
                    fleetManager.Fleet[SelectedVessel].UID     = 0;
                    fleetManager.Fleet[SelectedVessel].sameID  = 0;
                    ShowMyOffenseFleet(false);     // 레이블 갱신 
                }
            );

            // Runs when a character item asks whether it may join the selected slot. The check
            // uses the candidate's species and the selected slot index.
            Observable.Where(MessageBroker.Default.Receive<MsgClickCharItem>().TakeUntilDestroy(this),
                             _x => _x.charItemInfo.fmMode == fmMode &&
                                   _x.msgType == eClickCharMsgType.IsChangeOK) // 확인 완료
                .Subscribe( _x => 
                {
                    int TargetSpices = SQLMainLobbyQuery.GetShipSpecies( _x.charItemInfo.charIDX );

                    if(fleetManager.IsOKInsertMental(TargetSpices, SelectedVessel)) 
                    {	// 입장 가능
                        {   // 무조건 동의 허가
                            // The ChangeOK reply is published first. Next comes OffSelectedObj
                            // with the old UID, and only after that are the new IDX, UID and
                            // species written, because the notice reads the slot before it is
                            // overwritten.
                            MsgClickCharItem msg = new MsgClickCharItem();
                            msg.msgType = eClickCharMsgType.ChangeOK;
                            msg.charItemInfo.Copy(_x.charItemInfo);
                            MessageBroker.Default.Publish( msg );
                        }
                        {   // 저편에 알림 (왼쪽에 표시되는 함선을 PVPPOP 이건 DefenseSelectPop 이건 어쨌든 내 것)
                            MsgClickCharItem msg = new MsgClickCharItem();
                            msg.msgType = eClickCharMsgType.OffSelectedObj;
                            msg.charItemInfo.charUID = fleetManager.Fleet[SelectedVessel].UID;
                            msg.charItemInfo.fmMode  = fmMode;
                            MessageBroker.Default.Publish(msg);
                        }
                        fleetManager.Fleet[SelectedVessel].IDX     = _x.charItemInfo.charIDX;
                        fleetManager.Fleet[SelectedVessel].UID     = _x.charItemInfo.charUID;
                        fleetManager.Fleet[SelectedVessel].sameID  = TargetSpices;
                        ShowMyOffenseFleet(false);
                    }                    
                    else if(arpeggio.net.Connector.instance != null)
                    {   
                        // A rejected insert gets an OK popup only when
                        // arpeggio.net.Connector.instance is non-null; otherwise it is dropped
                        // silently.
                        PopupOk.Instance.TITLE = Localization.Get("ui_1048");
                        PopupOk.Instance.TEXT  = Localization.Get("ui_111");
                        PopupOk.Instance.OnOk  = () => {};
                        PopupOk.Instance.Open();
                    }
                });

            // This filter compares against the PVP_Offense constant instead of fmMode, which holds
            // the same value.
            Observable.Where(MessageBroker.Default.Receive<msgFleetSelect_ReSelect>().TakeUntilDestroy(this),
                                             _x => _x.fmMode == FormationModifyMode.PVP_Offense)
                .Subscribe(_x =>
                {
                    // StartCoroutine runs the coroutine at once up to its first yield. When the
                    // server data is already present the fleet loads before the redraw below. When
                    // the data is missing the redraw uses the previous fleet.
                    StartCoroutine(SetFleetManagerByFleetIndex());
                    ShowMyOffenseFleet(false);
                });

            // && binds tighter than ||. An account change therefore passes only while
            // startBattleDontRefreshAccount is false, and a pvp challenge change always passes.
            Observable.Where(MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy(this),
                            _x => _x.key == EServerDataKey.account && startBattleDontRefreshAccount == false || 
                                  _x.key == EServerDataKey.challenge && _x.challengekey == EServerDataChallengeKey.pvp)
                .Subscribe(_x =>
                {
                    // Reloads and redraws only while the lobby is on the BattlePVP page.
                    if ( scene_mainlobby.Instance.NowPage == PageName.BattlePVP )
                    {
                        StartCoroutine(SetFleetManagerByFleetIndex());
                        ShowMyOffenseFleet(false);
                    }
                });

            // Opening resets the battle flag, loads and draws the player's fleet with _Init true,
            // stores and draws the opponent, and shows the view. It then publishes the
            // "pvp_matching_open" tutorial keyword and a fleet-select open message with show set
            // to false.
            Observable.TakeUntilDestroy(MessageBroker.Default.Receive<MsgOpenPVPMatchingPopup>(),this)
                .Subscribe(_x =>
                {
                    startBattleDontRefreshAccount = false;
                    StartCoroutine( SetFleetManagerByFleetIndex() );
                    ShowMyOffenseFleet(true);
                    enemyInfo = _x.matchingItemInfo;
                    ShowEnemyInfo(_x.matchingItemInfo);
                    listObj[(int)eUIObj.obj_p_view].SetActive(true);
                    MessageBroker.Default.Publish<TutorialPlayer.Msg>(new TutorialPlayer.Msg { keyword = "pvp_matching_open" });

                    MessageBroker.Default.Publish<msgFleetSelect_Open>(new msgFleetSelect_Open { show = false, fmMode = FormationModifyMode.PVP_Offense });
                });

            // Replies to the empty-fleet query with fleetManager.IsVesselEmpty() for the current
            // fleet.
            Observable.Where(MessageBroker.Default.Receive<MsgCheckFleetEmpty>().TakeUntilDestroy(this),
                             _x => _x.FmMode == fmMode)
                 .Subscribe(_x =>
                 {
                     MessageBroker.Default.Publish(new MsgCloseShipList_FromCheckFleetEmpty() { IsFleetEmpty = fleetManager.IsVesselEmpty()});
                 });
        }

        /// <summary>
        /// Waits frame by frame until the lobby instance, account, main lobby and formation all
        /// exist. Then it takes the offense fleet index from the last pvp challenge play and fills
        /// fleetManager from it by ref.
        /// </summary>
        IEnumerator SetFleetManagerByFleetIndex()
        {
            while (scene_mainlobby.Instance == null || 
                   scene_mainlobby.Instance.server_account == null ||
                   scene_mainlobby.Instance.server_main_lobby == null ||
                   scene_mainlobby.Instance.server_main_lobby.setFormation == null)
            {
                yield return null;
            }

            OffenseFleetIdx = (int)scene_mainlobby.Instance.server_account.last_challenge_play.pvp.offense_fleet_idx;

            SQLMainLobbyQuery.SQLSetFleetManagerByFleetIndex(ref fleetManager, OffenseFleetIdx);
        }

        // 공격편 총 정보 힘 계산 갱신
        private void ShowOffenseFleetPower_My() // 계산 갱신
        {
            // Sums shipPower over occupied slots, skipping UID 0. The same total goes to both the
            // team power label and the info panel label.
            long myTotalPower = 0;
            for (int i = 0; i < 3; ++i)
            {
                if (fleetManager.Fleet[i].UID == 0) continue;	// 함선이 없으면 다음으로

                myTotalPower += fleetManager.Fleet[i].shipPower;

            }
            // "#,##0" adds group separators and no decimals. For example, 1234567 becomes
            // 1,234,567 in a culture whose separator is a comma.
            listLabel[(int)eUILabel.label_p_teampower_my].text = string.Format("{0}", myTotalPower.ToString("#,##0"));
            listLabel[(int)eUILabel.label_p_power_mi_my].text  = string.Format("{0}", myTotalPower.ToString("#,##0"));
        }

        /// <summary>
        /// Draws the opponent. For each slot 0 = center, 1 = left, 2 = right, it finds or creates
        /// the view, then fills the grade icon, stars, labels, power and buff icon.
        /// </summary>
        private void ShowEnemyInfo(MatchingItemInfo _EnemyInfo)
        {
            for (int i = 0; i < 3; ++i)
            {
                MatchingVersselManager_Enemy _enemyInfo = null;
                switch (i)
                {
                    case 0:
                        // The first call instantiates the prefab under the empty position object
                        // and names it. Later calls find that child by the same name, so the name
                        // and the Find string must stay equal.
                        if (listObj[(int)eUIObj.obj_p_posc_enemy].transform.childCount == 0)
                        {
                            GameObject vesselObj = (GameObject)Instantiate(prefabEnemy);
                            vesselObj.transform.parent        = listObj[(int)eUIObj.obj_p_posc_enemy].transform;
                            vesselObj.transform.localPosition = Vector3.zero;
                            vesselObj.transform.localScale    = Vector3.one;
                            vesselObj.name                    = "Enemy_TeamChar_c";
                            _enemyInfo                        = vesselObj.GetComponent<MatchingVersselManager_Enemy>();
                        }
                        else
                        {
                            Transform trObj = listObj[(int)eUIObj.obj_p_posc_enemy].transform.Find("Enemy_TeamChar_c");
                            _enemyInfo      = trObj.GetComponent<MatchingVersselManager_Enemy>();
                        }                        
                        break;
                    case 1:
                        if (listObj[(int)eUIObj.obj_p_posl_enemy].transform.childCount == 0)
                        {
                            GameObject vesselObj = (GameObject)Instantiate(prefabEnemy);
                            vesselObj.transform.parent        = listObj[(int)eUIObj.obj_p_posl_enemy].transform;
                            vesselObj.transform.localPosition = Vector3.zero;
                            vesselObj.transform.localScale    = Vector3.one;
                            vesselObj.name                    = "Enemy_TeamChar_l";
                            _enemyInfo                        = vesselObj.GetComponent<MatchingVersselManager_Enemy>();
                        }
                        else
                        {
                            Transform trObj = listObj[(int)eUIObj.obj_p_posl_enemy].transform.Find("Enemy_TeamChar_l"); 
                            _enemyInfo      = trObj.GetComponent<MatchingVersselManager_Enemy>();
                        }
                        break;
                    case 2:
                        if (listObj[(int)eUIObj.obj_p_posr_enemy].transform.childCount == 0)
                        {
                            GameObject vesselObj = (GameObject)Instantiate(prefabEnemy);
                            vesselObj.transform.parent        = listObj[(int)eUIObj.obj_p_posr_enemy].transform;
                            vesselObj.transform.localPosition = Vector3.zero;
                            vesselObj.transform.localScale    = Vector3.one;
                            vesselObj.name                    = "Enemy_TeamChar_r";
                            _enemyInfo                        = vesselObj.GetComponent<MatchingVersselManager_Enemy>();
                        }
                        else
                        {
                            Transform trObj = listObj[(int)eUIObj.obj_p_posr_enemy].transform.Find("Enemy_TeamChar_r"); 
                            _enemyInfo      = trObj.GetComponent<MatchingVersselManager_Enemy>();
                        }
                        break;
                }

                // An enemy fleet shorter than three fills the remaining slots with null, so those
                // views show an empty slot.
                if (i < _EnemyInfo.enemy_defense_fleet.Length)
                {
                    _enemyInfo.SetItemInfo(_EnemyInfo.enemy_defense_fleet[i], i);    // 뷰에 정보 넣기
                }
                else
                {
                    _enemyInfo.SetItemInfo(null, i);
                }
                
            }
            // The grade string is escaped and used as the pvp_group key to look up the league
            // icon.
            String icon = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from pvpleague_info where pvp_group='" + EscapeSqlText(_EnemyInfo.grade) + "'");
            listSprite[(int)eUISprite.spr_p_pvpicon_enemy].spriteName = icon;
            SetGradeStar(_EnemyInfo.grade, false);
            listLabel[(int)eUILabel.label_p_level_enemy].text = "Lv."+_EnemyInfo.level;
            listLabel[(int)eUILabel.label_p_nickname_enemy].text = _EnemyInfo.nickName;
            listLabel[(int)eUILabel.label_p_ranking_enemy].text = _EnemyInfo.ranking + Localization.Get("ui_651");
            listLabel[(int)eUILabel.label_p_score_enemy].text = _EnemyInfo.score + Localization.Get("ui_650");
            // teampower comes from the match data as is, unlike the player's total, which is
            // summed locally.
            listLabel[(int)eUILabel.label_p_teampower_enemy].text = string.Format("{0}", _EnemyInfo.teampower.ToString("#,##0"));
            listLabel[(int)eUILabel.label_p_power_mi_enemy].text  = string.Format("{0}", _EnemyInfo.teampower.ToString("#,##0"));

            // As on the player's side, a buff_idx of 0 skips the lookup and shows
            // "Icon_buff_empty" in both sprites.
            if (_EnemyInfo.buff_idx != 0)
            {
                string iconName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from position_buff_info where idx='" + _EnemyInfo.buff_idx + "'");
                listSprite[(int)eUISprite.spr_p_fleeteffect_enemy].spriteName = iconName;
                listSprite[(int)eUISprite.spr_p_teameffect_mi_enemy].spriteName = iconName;
            }
            else
            {
                listSprite[(int)eUISprite.spr_p_fleeteffect_enemy].spriteName = "Icon_buff_empty";
                listSprite[(int)eUISprite.spr_p_teameffect_mi_enemy].spriteName = "Icon_buff_empty";
            }
        }

        /// <summary>
        /// Draws one player slot. It finds or creates the slot's view the same way ShowEnemyInfo
        /// does, refreshes shipPower from the UID, hands this popup to the view, and recomputes the
        /// total.
        /// </summary>
        private void ShowMyInfo(int _VesselIndex, Common.OwnShip _Ship, bool _Init)
        {
            MatchingVersselManager_My _vesselManager = null;
            switch (_VesselIndex)
            {
                case 0:
                    if (listObj[(int)eUIObj.obj_p_posc_my].transform.childCount == 0)
                    {
                        GameObject vesselObj = (GameObject)Instantiate(prefabMy);
                        vesselObj.transform.parent        = listObj[(int)eUIObj.obj_p_posc_my].transform;
                        vesselObj.transform.localPosition = Vector3.zero;
                        vesselObj.transform.localScale    = Vector3.one;
                        vesselObj.name                    = "My_TeamChar_c";
                        _vesselManager                    = vesselObj.GetComponent<MatchingVersselManager_My>();
                    }
                    else
                    {
                        Transform trObj = listObj[(int)eUIObj.obj_p_posc_my].transform.Find("My_TeamChar_c");
                        _vesselManager  = trObj.GetComponent<MatchingVersselManager_My>();
                    }
                    break;
                case 1:
                    if (listObj[(int)eUIObj.obj_p_posl_my].transform.childCount == 0)
                    {
                        GameObject vesselObj = (GameObject)Instantiate(prefabMy);
                        vesselObj.transform.parent        = listObj[(int)eUIObj.obj_p_posl_my].transform;
                        vesselObj.transform.localPosition = Vector3.zero;
                        vesselObj.transform.localScale    = Vector3.one;
                        vesselObj.name                    = "My_TeamChar_l";
                        _vesselManager                    = vesselObj.GetComponent<MatchingVersselManager_My>();
                    }
                    else
                    {
                        Transform trObj = listObj[(int)eUIObj.obj_p_posl_my].transform.Find("My_TeamChar_l");
                        _vesselManager  = trObj.GetComponent<MatchingVersselManager_My>();
                    }
                    break;
                case 2:
                    if (listObj[(int)eUIObj.obj_p_posr_my].transform.childCount == 0)
                    {
                        GameObject vesselObj = (GameObject)Instantiate(prefabMy);
                        vesselObj.transform.parent        = listObj[(int)eUIObj.obj_p_posr_my].transform;
                        vesselObj.transform.localPosition = Vector3.zero;
                        vesselObj.transform.localScale    = Vector3.one;
                        vesselObj.name                    = "My_TeamChar_r";
                        _vesselManager                    = vesselObj.GetComponent<MatchingVersselManager_My>();
                    }
                    else
                    {
                        Transform trObj = listObj[(int)eUIObj.obj_p_posr_my].transform.Find("My_TeamChar_r");
                        _vesselManager  = trObj.GetComponent<MatchingVersselManager_My>();
                    }
                    break;
            }

            // The grade icon and stars depend only on server_pvp.grade, yet they are reloaded on
            // every slot call, which means three times per ShowMyOffenseFleet.
            String icon = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from pvpleague_info where pvp_group='" + EscapeSqlText(scene_mainlobby.Instance.server_pvp.grade) + "'");
            listSprite[(int)eUISprite.spr_p_pvpicon_my].spriteName = icon;
            SetGradeStar( scene_mainlobby.Instance.server_pvp.grade, true );

            // Power is always recomputed from the current UID, so a cleared slot (UID 0) takes
            // whatever GetShipPower returns for 0. A changed ship gets its new power before the
            // total is summed.
            fleetManager.Fleet[_VesselIndex].shipPower = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(fleetManager.Fleet[_VesselIndex].UID);
            _vesselManager.SetItemInfo(this, _Ship, _VesselIndex, _Init, fleetManager.Fleet[_VesselIndex].shipPower);
            // The total is recomputed after each slot, and the call for slot 2 is the one that
            // sums all three fresh powers.
            ShowOffenseFleetPower_My();
        }

        /// <summary>
        /// Shows at most one of the three star objects, chosen by the grade's trailing number. For
        /// example, "ROOKIE 2" activates star_01 only, and an unlisted grade hides all three.
        /// </summary>
        void SetGradeStar(string _Grade, bool isMyInfo)
        {
            // 이 곳에서 등급에 따른 별 개수 표시
            GameObject obj_star_default = isMyInfo ? listObj[(int)eUIObj.obj_p_my_star_00] : listObj[(int)eUIObj.obj_p_enemy_star_00];
            GameObject obj_star_one     = isMyInfo ? listObj[(int)eUIObj.obj_p_my_star_01] : listObj[(int)eUIObj.obj_p_enemy_star_01];
            GameObject obj_star_two     = isMyInfo ? listObj[(int)eUIObj.obj_p_my_star_02] : listObj[(int)eUIObj.obj_p_enemy_star_02];
            switch (_Grade)
            {
                case "VETERAN 3":
                case "TALENTED 3":
                case "WORTHY 3":
                case "ROOKIE 3":
                    obj_star_default.SetActive(false);
                    obj_star_one.SetActive(false);
                    obj_star_two.SetActive(true);
                    break;

                case "VETERAN 2":
                case "TALENTED 2":
                case "WORTHY 2":
                case "ROOKIE 2":
                    obj_star_default.SetActive(false);
                    obj_star_one.SetActive(true);
                    obj_star_two.SetActive(false);
                    break;

                case "VETERAN 1":
                case "TALENTED 1":
                case "WORTHY 1":
                case "ROOKIE 1":
                    obj_star_default.SetActive(true);
                    obj_star_one.SetActive(false);
                    obj_star_two.SetActive(false);
                    break;

                default:
                    obj_star_default.SetActive(false);
                    obj_star_one.SetActive(false);
                    obj_star_two.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Collects the descendants by name prefix, in the order Descendants() yields them, into
        /// the five typed lists. The lists are cleared first, so calling this again rebuilds them
        /// rather than appending.
        /// </summary>
        private void InitUIObj()
        {
            // The test matches prefixes only, so any other descendant starting with one of these
            // prefixes also gets a list slot and shifts the enum indices after it.
            var listElems = from x in gameObject.Descendants()
                            where
                            x.name.StartsWith("btn_p_")   ||
                            x.name.StartsWith("label_p_") ||
                            x.name.StartsWith("obj_p_")   ||
                            x.name.StartsWith("spr_p_")   ||
                            x.name.StartsWith("tween_p_")
                            select (x.gameObject);
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listTween.Clear();
            foreach (var listElem in listElems)
            {
                if (listElem.name.StartsWith("btn_p_"))
                {
                    UIButton btn = listElem.GetComponent<UIButton>();
                    listBtn.Add(btn);
                }
                else if (listElem.name.StartsWith("label_p_"))
                {
                    UILabel label = listElem.GetComponent<UILabel>();
                    listLabel.Add(label);
                }
                else if (listElem.name.StartsWith("tween_p_"))
                {
                    UITweener tween = listElem.GetComponent<UITweener>();
                    listTween.Add(tween);
                }
                else if (listElem.name.StartsWith("obj_p_"))
                {
                    listObj.Add(listElem);
                }
                else if (listElem.name.StartsWith("spr_p_"))
                {
                    UISprite sprite = listElem.GetComponent<UISprite>();
                    listSprite.Add(sprite);
                }
            }
        }

        /// <summary>
        /// _Immediate snaps the tweened object back to its from position without animating.
        /// Otherwise the tween plays in reverse.
        /// </summary>
        private void PlayTweenBack(bool _Immediate = false)
        {
            // The element is cast to TweenPosition because the snap needs its from field.
            TweenPosition _tween = listTween[0] as TweenPosition;
            if (_Immediate)
            {
                _tween.gameObject.transform.localPosition = _tween.from;
            }
            else
            {
                _tween.PlayReverse();
            }
        }

        /// <summary>
        /// ThrottleFirst takes the first click and ignores further clicks for 0.5 s, so a double
        /// tap does not publish or start a battle twice.
        /// </summary>
        private void TreatBtnClick()
        {
            // Cancel snaps the enemy panel back without animation, so a reopened popup starts from
            // the from position. It then hides the view and announces the close.
            Observable.ThrottleFirst(listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable(), TimeSpan.FromSeconds(0.5))
                      .Subscribe(_x =>
            {
                PlayTweenBack(true);
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
                MessageBroker.Default.Publish(new MsgClosePVPMatchingPopup());
            });

            // With regular tickets left, the battle starts directly. With none left, extra tickets
            // decide the outcome: none remaining gives an OK popup, and some remaining lead to a
            // price confirmation.
            Observable.ThrottleFirst(listBtn[(int)eUIBtn.btn_p_pvpstart].OnClickAsObservable(), TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    if (scene_mainlobby.Instance.server_pvp.available_ticket <= 0)
                    {
                        int exchangePvpTicket       = (int)scene_mainlobby.Instance.server_pvp.available_extra_ticket;
                        int maxCanBuyExchangePvpTicket = (int)scene_mainlobby.Instance.server_pvp.max_extra_ticket;
                        if (exchangePvpTicket <= 0)
                        {
                            PopupOk.Instance.TITLE = Localization.Get("ui_1048");
                            PopupOk.Instance.TEXT = Localization.Get("ui_653");
                            PopupOk.Instance.OnOk = () => {};
                            PopupOk.Instance.Open();
                        }
                        else
                        {
                            PopupYesNo.Instance.TITLE = Localization.Get("ui_1048");

                            String textDesc = Localization.Get("ui_652");
                            int pricePvpTicket  = 0;

                            // The price column number is the count of extra tickets already used
                            // plus one. For example, max 5 with 5 remaining gives reset_price1,
                            // and with 3 remaining it gives reset_price3.
                            int resetCountIndex = maxCanBuyExchangePvpTicket - exchangePvpTicket + 1;

                            String priceWord = "reset_price" + resetCountIndex;

                            // The column name is built from the integer above, and the row is
                            // fixed to 'challenge_pvp'.
                            String sqlSentence = "select " + priceWord + " from challenge_info where name = 'challenge_pvp'";

                            pricePvpTicket = SQLMainLobbyQuery.GetSQLData_One_ToInt(sqlSentence);

                            // Placeholders 0, 1 and 2 get the price, the remaining extra tickets
                            // and the maximum.
                            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref textDesc, pricePvpTicket.ToString());
                            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(1, ref textDesc, (exchangePvpTicket).ToString());
                            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(2, ref textDesc, maxCanBuyExchangePvpTicket.ToString());

                            PopupYesNo.Instance.TEXT       = textDesc;
                            // On confirm, the flag is set before MainLobby_GoPVP, so any account
                            // change it triggers does not reload the fleet.
                            PopupYesNo.Instance.OnYes      = () =>
                            {
                                // pay ticket for pvp
                                startBattleDontRefreshAccount = true;
                                scene_mainlobby.Instance.goBattleManager.MainLobby_GoPVP(enemyInfo, fleetManager);
                            };
                            PopupYesNo.Instance.OnNo       = () => {};
                            PopupYesNo.Instance.Open();
                        }
                    }
                    else
                    {
                        // The MsgResume carries the start button's hierarchy path joined with "/".
                        MessageBroker.Default.Publish(new MsgResume() { btnFullPath = listBtn[(int)eUIBtn.btn_p_pvpstart].gameObject.GetHierarchy("/") });
                        startBattleDontRefreshAccount = true;
                        scene_mainlobby.Instance.goBattleManager.MainLobby_GoPVP(enemyInfo, fleetManager);
                    }
                });

            // Opens the arrange-effect popup for PVP offense with the currently applied buff index
            // preselected.
            Observable.ThrottleFirst(listBtn[(int)eUIBtn.btn_p_ability_my].OnClickAsObservable(), TimeSpan.FromSeconds(0.5))
                        .Subscribe(_x =>
                        {
                            MessageBroker.Default.Publish<Msg_OpenPopup_ArrangeEffect>(new Msg_OpenPopup_ArrangeEffect { 
                                fmMode = FormationModifyMode.PVP_Offense, 
                                selectedBuffIndex = arrangeBuffIndex });
                        });

            // Shows the enemy team info panel. The two cancel_mi buttons below hide the panel for
            // their own side.
            Observable.ThrottleFirst(listBtn[(int)eUIBtn.btn_p_ability_enemy].OnClickAsObservable(), TimeSpan.FromSeconds(0.5))
                        .Subscribe(_x =>
                        {
                            listObj[(int)eUIObj.obj_p_teaminfo_mi_enemy].SetActive(true);
                        });

            Observable.ThrottleFirst(listBtn[(int)eUIBtn.btn_p_cancel_mi_my].OnClickAsObservable(), TimeSpan.FromSeconds(0.5))
                        .Subscribe(_x =>
                        {
                            listObj[(int)eUIObj.obj_p_teaminfo_mi_my].SetActive(false);
                        });

            Observable.ThrottleFirst(listBtn[(int)eUIBtn.btn_p_cancel_mi_enemy].OnClickAsObservable(), TimeSpan.FromSeconds(0.5))
                        .Subscribe(_x =>
                        {
                            listObj[(int)eUIObj.obj_p_teaminfo_mi_enemy].SetActive(false);
                        });
        }

    }

}
