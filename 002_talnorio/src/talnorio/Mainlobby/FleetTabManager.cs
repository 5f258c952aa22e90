/*
 * Keeps a row of fleet tab buttons under this object in step with the number of fleets in the
 * server's main-lobby formation data. Tabs named "btn_tab" and slot anchors whose names start with
 * "Pos" are found by scanning descendants, so list order follows the hierarchy. On Awake, and
 * again whenever main-lobby server data changes, tabs are added until they cover the fleet count.
 * Clicking the Plus tab opens a priced confirmation that can lead to an add-fleet request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Stores;
using UniRx;
using Unity.Linq;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class FleetTabManager : MonoBehaviour
    {
        /// <summary>
        /// Prefab instantiated for each new numbered tab; it must carry a TabBtnManager component.
        /// </summary>
        [SerializeField]
        private GameObject prefabBtnFleetTab;

        /// <summary>
        /// Tabs in descendant order; the last entry is the tab AddFleetBtn moves or relabels, and
        /// Count drives every size check.
        /// </summary>
        private List<GameObject> listBtnObj = new List<GameObject>();
        private List<TabBtnManager> listTabBtnCom = new List<TabBtnManager>();
        /// <summary>
        /// Slot anchors in descendant order; index n is where the nth tab sits, so AddFleetBtn
        /// needs at least Count + 1 of them.
        /// </summary>
        private List<GameObject> listPosObj = new List<GameObject>();
        private int btnNum = 0;

        public FleetTabManager() { }

        private void AddFleetBtn()
        {
            // Below ten tabs, the last tab moves to the next free slot and a new tab fills its old
            // one. Example with 3 tabs: the last goes to listPosObj[3], and the new one goes to
            // listPosObj[2] with value 2.
            if (listBtnObj.Count < 10)
            {
                var FleetTab2Tran = listBtnObj[listBtnObj.Count - 1].transform;
                FleetTab2Tran.parent = listPosObj[listBtnObj.Count].transform;
                FleetTab2Tran.localPosition = Vector3.zero;
                FleetTab2Tran.localScale = Vector3.one;
                FleetTab2Tran.GetComponent<TabBtnManager>().Init();

                var PlusBtnObj = Instantiate(prefabBtnFleetTab);
                PlusBtnObj.transform.parent = listPosObj[listBtnObj.Count - 1].transform;
                PlusBtnObj.transform.localPosition = Vector3.zero;
                PlusBtnObj.transform.localScale = Vector3.one;
                PlusBtnObj.GetComponent<TabBtnManager>().btnValue = (FleetTabBtnValue)(listBtnObj.Count - 1);
                PlusBtnObj.GetComponent<TabBtnManager>().Init();
                // The name "btn_tab" is what lets the rescan in InitListBtn pick the new tab up.
                PlusBtnObj.name = "btn_tab";
                InitListBtn();
            }
            else
            {
                // At ten or more tabs nothing moves; the last tab itself takes value Count - 1 and
                // is relabeled.
                var PlusBtnObj = listBtnObj[listBtnObj.Count - 1].transform;
                PlusBtnObj.GetComponent<TabBtnManager>().btnValue = (FleetTabBtnValue)(listBtnObj.Count - 1);
                PlusBtnObj.GetComponent<TabBtnManager>().Init();
                InitListBtn();
            }
        }
        private void InitListBtn()
        {
            listBtnObj.Clear();
            var res = from x in gameObject.Descendants()
                      where string.Compare(x.name, "btn_tab") == 0
                      select x;
            foreach (var btnObj in res)
            {
                listBtnObj.Add(btnObj);
            }

            InitListBtnCom();
        }

        private void InitListBtnCom()
        {
            listTabBtnCom.Clear();
            var res = (from x in gameObject.Descendants()
                       where string.Compare(x.name, "btn_tab") == 0
                       select x).OfComponent<TabBtnManager>();
            foreach (var com in res)
            {
                listTabBtnCom.Add(com);
            }
        }

        private void InitListPos()
        {
            listPosObj.Clear();
            var res = from x in gameObject.Descendants()
                      where x.name.StartsWith("Pos")
                      select x;
            foreach (var btnObj in res)
            {
                listPosObj.Add(btnObj);
            }

        }

        private void CheckFleetBtnNum()
        {
            if (scene_mainlobby.Instance == null)
            {
                return;
            }
            // The loop start is fixed at entry, one below the tab count, while AddFleetBtn grows
            // the list, so there are navy.Count - Count + 1 calls. Example: 3 tabs and 4 fleets
            // give 2 calls.
            if (scene_mainlobby.Instance.server_main_lobby.setFormation.navy.Count >= listBtnObj.Count)
            {
                for (var i = listBtnObj.Count - 1; i < scene_mainlobby.Instance.server_main_lobby.setFormation.navy.Count; i++)
                {
                    AddFleetBtn();
                }
            }
        }

        private IEnumerator TreatAddFleet(long fleetPlusPrice)
        {
            // The reused popup is the one whose Yes handler started this coroutine; the two waits
            // move the reconfiguration and Open to a later frame than that callback.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            
            // The balance is checked locally; when short, only a notice with empty handlers is
            // shown and no request is sent.
            if (scene_mainlobby.Instance.server_finance.diamond < fleetPlusPrice)
            {
                talnorio.Global.UI.PopupYesNo.Instance.TITLE = Localization.Get("ui_101", true);
                talnorio.Global.UI.PopupYesNo.Instance.TEXT = Localization.Get("ui_108", true);
                talnorio.Global.UI.PopupYesNo.Instance.OnYes = () =>
                {
                };
                talnorio.Global.UI.PopupYesNo.Instance.OnNo = () =>
                {
                };
                talnorio.Global.UI.PopupYesNo.Instance.Open();
            }
            else
            {
                talnorio.Global.UI.PopupYesNo.Instance.TITLE = Localization.Get("ui_101", true);
                talnorio.Global.UI.PopupYesNo.Instance.TEXT = Localization.Get("ui_109", true);
                talnorio.Global.UI.PopupYesNo.Instance.OnYes = () =>
                {
                    scene_mainlobby.Instance.packetManager.Setformation_Request_AddFleet();
                };
                talnorio.Global.UI.PopupYesNo.Instance.OnNo = () =>
                {
                };
                talnorio.Global.UI.PopupYesNo.Instance.Open();
            }
        }

        private void Awake()
        {
            InitListBtn();
            InitListPos();
            CheckFleetBtnNum();
            MessageBroker.Default.Receive<MsgFleetTabBtnClick>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    if (_x.btnValue == FleetTabBtnValue.Plus && listBtnObj.Count <= 10)
                    {
                        // With no popup instance, the add-fleet request goes straight out and the
                        // price prompt is skipped.
                        if (talnorio.Global.UI.PopupYesNo.Instance == null)
                        {
                            scene_mainlobby.Instance.packetManager.Setformation_Request_AddFleet();
                            return;
                        }
                        talnorio.Global.UI.PopupYesNo.Instance.TITLE = Localization.Get("ui_101", true);
                        var TEXT = Localization.Get("ui_107", true);
                        // The expansion cost comes from the local common_info table; it fills the
                        // %v0% placeholder and is handed to TreatAddFleet for the balance check.
                        var fleetPlusPrice = SQLMainLobbyQuery.GetSQLData_One_ToLong($"select value from common_info where title = 'fleet_expand_cost'");
                        TEXT = TEXT.Replace("%v0%", fleetPlusPrice.ToString());
                        talnorio.Global.UI.PopupYesNo.Instance.TEXT = TEXT;
                        talnorio.Global.UI.PopupYesNo.Instance.OnYes = () =>
                        {
                            StartCoroutine(TreatAddFleet(fleetPlusPrice));
                        };
                        talnorio.Global.UI.PopupYesNo.Instance.OnNo = () =>
                        {
                        };
                        talnorio.Global.UI.PopupYesNo.Instance.Open();
                    }
                });

            // Re-runs the fleet-count check on each main-lobby data change; TakeUntilDestroy ends
            // both subscriptions with this object.
            MessageBroker.Default.Receive<MsgServerDataChange>()
                .Where(a => a.key == EServerDataKey.main_lobby)
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    CheckFleetBtnNum();
                });
        }
    }
}
