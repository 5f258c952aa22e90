/*
 * Runs the fleet picker button for one FormationModifyMode; clicking toggles a scroll list of
 * fleets built from the lobby's formation data, with the current fleet marked. A msgFleetSelect
 * for the same mode does one of two things. If it names the fleet already selected, the list
 * closes and msgFleetSelect_ReSelect is published. Otherwise the server is asked to switch fleets
 * and the list closes with msgFleetSelect_Opened. msgFleetSelect_Open lets other code open or
 * close the list. In Scenario mode the button, label and arrows are raised above obj_Screen's
 * depth while the list is open and put back when it closes.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// Received here to open or close this mode's list without touching obj_Screen or the depths.
    /// </summary>
    public class msgFleetSelect_Open
    {
        public talnorio.Mainlobby.FormationModifyMode     fmMode;
        public bool                            show;
    }
    /// <summary>
    /// Published here after a click toggle or a fleet change, carrying the new open state.
    /// </summary>
    public class msgFleetSelect_Opened
    {
        public talnorio.Mainlobby.FormationModifyMode     fmMode;
        public bool                            show;
    }
    /// <summary>
    /// Published when the picked fleet is the one already selected.
    /// </summary>
    public class msgFleetSelect_ReSelect
    {
        public talnorio.Mainlobby.FormationModifyMode     fmMode;
    }
    public class SelectFleetBtnManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject              obj_ArrowUp;
        [SerializeField]
        private GameObject              obj_ArrowDown;
        [SerializeField]                
        private GameObject              obj_FleetList;
        [SerializeField]
        private ScrollItemListManager   scrollManager;
        [SerializeField]                
        private GameObject              obj_Screen;
        [SerializeField]
        private UILabel label_FleetName;
        private bool                    showFleetList;
        /// <summary>
        /// Public so each instance can be set per mode; every message handler ignores messages for
        /// other modes.
        /// </summary>
        public FormationModifyMode      fmMode;
        /// <summary>
        /// Set by SetFleetList each time the list opens; it stays -1 for modes its switch does not
        /// cover.
        /// </summary>
        private int                     selectedFleetIdx;
        /// <summary>
        /// The button sprite depth saved before raising; on restore the label goes back to this
        /// value plus 1 and the arrows to plus 2.
        /// </summary>
        private int                     oldDepth;

        public void Awake()
        {
            //----------------------------------리스트 열때
            this.gameObject.GetComponent<UIButton>()
                .OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    //튜토리얼 11-18
                    if(Singleton<talnorio.Global.Tutorial.TutorialPlayer>.Instance.GetFirstArgument() == "Prefabs/scene_global/dialogs/prefab_smalldlg_pvp_4")
                    {
                        // While the tutorial's first argument is this dialog path, clicks are
                        // ignored and the list stays as it is.
                        return;
                    }

                    // Toggled first, since SetFleetList and obj_Screen both read the new value.
                    showFleetList = !showFleetList;
                    SetFleetList();
                    this.obj_Screen.SetActive(showFleetList);

                    if (fmMode == FormationModifyMode.Scenario)
                    {
                        if (showFleetList)
                        {
                            // Example: button depth 10 and obj_Screen depth 50 give button 51 and
                            // label and arrows 52; closing restores 10, 11 and 12.
                            this.oldDepth = this.gameObject.GetComponent<UISprite>().depth;
                            int parentswindowDepth = this.obj_Screen.GetComponent<UISprite>().depth;

                            this.gameObject.GetComponent<UISprite>().depth = parentswindowDepth + 1;
                            this.label_FleetName.depth = parentswindowDepth + 2;
                            this.obj_ArrowDown.GetComponent<UISprite>().depth = parentswindowDepth + 2;
                            this.obj_ArrowUp.GetComponent<UISprite>().depth = parentswindowDepth + 2;
                        }

                        else
                        {
                            this.gameObject.GetComponent<UISprite>().depth = this.oldDepth;
                            this.label_FleetName.depth = this.oldDepth + 1;
                            this.obj_ArrowDown.GetComponent<UISprite>().depth = this.oldDepth + 2;
                            this.obj_ArrowUp.GetComponent<UISprite>().depth = this.oldDepth + 2;
                        }
                    }

                    MessageBroker.Default.Publish<msgFleetSelect_Opened>(new msgFleetSelect_Opened() { show = showFleetList, fmMode = fmMode });
                });

            MessageBroker.Default.Receive<msgFleetSelect>()
                .Where(_x => _x.fmMode == this.fmMode)
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    // Same fleet: no server request is sent; the list just closes.
                    if(selectedFleetIdx == _x.FleetIndex_ZeroBase)
                    {
                        // Only called while the list is open, so depths raised by the click
                        // handler are undone once.
                        if (showFleetList) RestoreScenarioDepth();
                        showFleetList = false;
                        SetFleetList();
                        this.obj_Screen.SetActive(this.showFleetList);

                        MessageBroker.Default.Publish<msgFleetSelect_ReSelect>(new msgFleetSelect_ReSelect() { fmMode = this.fmMode });
                    }

                    else
                    {
                        // Sends the zero-based fleet index and the mode; the list closes without
                        // waiting for the reply.
                        scene_mainlobby.Instance.packetManager.Challenge_Request_ChangeModeFleet(_x.FleetIndex_ZeroBase, fmMode);
                        if (showFleetList) RestoreScenarioDepth();

                        showFleetList = false;
                        SetFleetList();
                        this.obj_Screen.SetActive(this.showFleetList);

                        MessageBroker.Default.Publish<msgFleetSelect_Opened>(new msgFleetSelect_Opened() { show = showFleetList, fmMode = fmMode });
                    }
                });

            MessageBroker.Default.Receive<msgFleetSelect_Open>()
                .Where(_x => _x.fmMode == this.fmMode)
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    // Unlike the click path, this changes neither obj_Screen nor the Scenario
                    // depths.
                    showFleetList = _x.show;
                    SetFleetList();
                });

            // Set after the subscriptions so the list starts closed; SetFleetList is not called
            // here, so the arrows keep their scene state.
            showFleetList = false;
        }


        private void RestoreScenarioDepth()
        {
            if (fmMode != FormationModifyMode.Scenario) return;
            this.gameObject.GetComponent<UISprite>().depth = this.oldDepth;
            this.label_FleetName.depth = this.oldDepth + 1;
            this.obj_ArrowDown.GetComponent<UISprite>().depth = this.oldDepth + 2;
            this.obj_ArrowUp.GetComponent<UISprite>().depth = this.oldDepth + 2;
        }

        private void SetFleetList()
        {
            // The up arrow shows while the list is closed and the down arrow while it is open.
            obj_ArrowUp.SetActive(!showFleetList);
            obj_ArrowDown.SetActive(showFleetList);
            obj_FleetList.SetActive(showFleetList);

            if (showFleetList)
            {
                // CreatePosNItem runs for every fleet on each open, after InitScroll.
                this.scrollManager.InitScroll();
                // The default for modes with no case below, so that no fleet shows as Selected.
                this.selectedFleetIdx = -1;

                switch(this.fmMode)
                {
                    case FormationModifyMode.Scenario:
                        this.selectedFleetIdx = (int)scene_mainlobby.Instance.server_account.last_chapter_play.fleet_idx;
                        break;
                    case FormationModifyMode.DailyBattle:
                        this.selectedFleetIdx = (int)scene_mainlobby.Instance.server_account.last_challenge_play.daily.fleet_idx;
                        break;
                    case FormationModifyMode.Infinite:
                        this.selectedFleetIdx = (int)scene_mainlobby.Instance.server_account.last_challenge_play.infinite.fleet_idx;
                        break;
                    case FormationModifyMode.Simulation:
                        this.selectedFleetIdx = (int)scene_mainlobby.Instance.server_account.last_challenge_play.simulation.fleet_idx;
                        break;
                    case FormationModifyMode.PVP_Defense:
                        this.selectedFleetIdx = (int)scene_mainlobby.Instance.server_account.last_challenge_play.pvp.defense_fleet_idx;
                        break;
                    case FormationModifyMode.PVP_Offense:
                        this.selectedFleetIdx = (int)scene_mainlobby.Instance.server_account.last_challenge_play.pvp.offense_fleet_idx;
                        break;
                    case FormationModifyMode.Raid:
                        this.selectedFleetIdx = (int)scene_mainlobby.Instance.server_account.last_challenge_play.raid.fleet_idx;
                        break;
                }

                // One item per formation in setFormation.navy, indexed from zero.
                for (int i = 0; i < scene_mainlobby.Instance.server_main_lobby.setFormation.navy.Count; i++)
                {
                    FleetItemInfo fi = new FleetItemInfo();

                    System.Collections.Generic.List<long> navy = scene_mainlobby.Instance.server_main_lobby.setFormation.navy[i];
                    fi.fleetIndex_ZeroBase = i;
                    fi.fmMode = fmMode;

                    int filledCnt = 0;
                    // Only the first three slots are read, so each navy list needs at least three
                    // entries.
                    for (int j = 0; j < 3; j++)
                    {
                        long shipIdx = SQLMainLobbyQuery.GetShipIdxByUid(navy[j]);
                        // A ship idx of 0 means the slot is empty, and its portrait path is left
                        // unset.
                        if (shipIdx == 0)
                        {
                            continue;
                        }

                        filledCnt += 1;
                        String sql = "select face_2d from ship_info where idx ='" + shipIdx + "'";
                        // The ship's face_2d value becomes that slot's portrait path.
                        fi.arrayTexMentalModelPath[j] = SQLMainLobbyQuery.GetSQLData_One_ToString(sql);
                    }

                    // Selected wins even for an empty fleet; otherwise any filled slot makes the
                    // fleet Able. Example: slot idxs 0, 12, 0 give filledCnt 1, so the fleet is
                    // Able unless it is the selected one.
                    if (i == selectedFleetIdx)
                    {
                        fi.btnInitState = FleetBtnState.Selected;
                    }
                    else if (filledCnt != 0)
                    {
                        fi.btnInitState = FleetBtnState.Able;
                    }
                    else
                    {
                        fi.btnInitState = FleetBtnState.Disable;
                    }

                    this.scrollManager.CreatePosNItem(fi, i, false);
                }
            }
        }
    }
}
