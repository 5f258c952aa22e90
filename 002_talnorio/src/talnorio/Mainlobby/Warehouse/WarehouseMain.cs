/*
 * Switches the warehouse screen between its info panel, which lists ships, crews or everything,
 * and its growth panel, which handles reinforce and breakthrough. Init must run first: it wires
 * the back button and initializes the child panels, both result views and the shared item pool.
 * ChangeItem records the page that opened the warehouse and the page before that. The back button
 * and ChangeToOldPage use the stored previous page to decide where to return. The growth entry
 * points block input, then swap panels on the next frame.
 */
namespace talnorio.Mainlobby.Warehouse
{
    using static talnorio.Global.ControllerDialog;
    using talnorio.Global.UI;
    using Newtonsoft.Json.Linq;
    using System;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;

    public class WarehouseMain : MonoBehaviour
    {
        [SerializeField]
        private GameObject backBtn;
        [SerializeField]
        private GameObject infoObj;
        [SerializeField]
        private GameObject growthObj;
        [SerializeField]
        private GameObject reinforceResObj;
        [SerializeField]
        private GameObject breakthroughResObj;
        [SerializeField]
        private GameObject itemPoolObj;
        /// <summary>
        /// Page that opened the warehouse; set only by the three page cases handled in ChangeItem.
        /// </summary>
        private PageName pagename = PageName.None;
        /// <summary>
        /// Page to return to on back; ChangeToOldPage reads it.
        /// </summary>
        private PageName oldpagename = PageName.None;

        /// <summary>
        /// Always shows the back button. Only Hanger, Lodging and Warehouse store the pages and set
        /// the list mode (Ship, Crew or All); any other page leaves the stored state unchanged.
        /// </summary>
        public void ChangeItem(PageName _pagename, PageName _oldpagename = PageName.None)
        {
            this.backBtn.SetActive(true);
            switch (_pagename)
            {
                case PageName.Hanger:
                    this.pagename = _pagename;
                    this.oldpagename = _oldpagename;
                    this.infoObj.SetActive(true);
                    this.growthObj.SetActive(false);
                    this.infoObj.GetComponent<WarehouseInfo>().ChangeMode(ListMainModeType.Ship);
                    break;

                case PageName.Lodging:
                    this.pagename = _pagename;
                    this.oldpagename = _oldpagename;
                    this.infoObj.SetActive(true);
                    this.growthObj.SetActive(false);
                    this.infoObj.GetComponent<WarehouseInfo>().ChangeMode(ListMainModeType.Crew);
                    break;

                case PageName.Warehouse:
                    this.pagename = _pagename;
                    this.oldpagename = _oldpagename;
                    this.infoObj.SetActive(true);
                    this.growthObj.SetActive(false);
                    this.infoObj.GetComponent<WarehouseInfo>().ChangeMode(ListMainModeType.All);
                    break;
            }
        }

        public void ChangeToOldPage()
        {
            // Main and MissionSelect both return to Main through the message broker. SetFormation
            // returns to itself, and any other page defers to the scene's own ChangeToOldPage,
            // found by the object name "scene_mainlobby".
            switch (this.oldpagename)
            {
                case PageName.Main:
                case PageName.MissionSelect:
                {
                    MsgMainLobbyChangePage _msg = new MsgMainLobbyChangePage();
                    _msg.ChangeToPage = PageName.Main;
                    MessageBroker.Default.Publish<MsgMainLobbyChangePage>(_msg);
                    break;
                }
                case PageName.SetFormation:
                {
                    MsgMainLobbyChangePage _msg = new MsgMainLobbyChangePage();
                    _msg.ChangeToPage = PageName.SetFormation;
                    MessageBroker.Default.Publish<MsgMainLobbyChangePage>(_msg);
                    break;
                }
                default:
                    GameObject.Find("scene_mainlobby").GetComponent<scene_mainlobby>().ChangeToOldPage();
                    break;
            }
        }

        public void Init()
        {
            // A click counts only while the UIButton component is enabled, and ThrottleFirst
            // accepts at most one click per second.
            this.backBtn.OnClickAsObservable().Where<Unit>(_ => this.backBtn.GetComponent<UIButton>().enabled).ThrottleFirst<Unit>(TimeSpan.FromSeconds(1.0))
                .Subscribe<Unit>(delegate (Unit _)
            {
                // Publishes the button's hierarchy path first, then releases the formation, then
                // navigates away.
                MessageBroker.Default.Publish<MsgResume>(new MsgResume() { btnFullPath = this.backBtn.GetHierarchy("/") });
                this.infoObj.GetComponent<WarehouseInfo>().ReleaseFormation();
                this.ChangeToOldPage();
            });
            this.infoObj.GetComponent<WarehouseInfo>().Init(this);
            this.growthObj.GetComponent<WarehouseGrowth>().Init(this);
            this.reinforceResObj.GetComponent<ControllerGrowthResult>().Init();
            this.breakthroughResObj.GetComponent<ControllerBreakThroughResult>().Init();
            Singleton<WarehouseItemPoolMgr>.Instance.Init(this.itemPoolObj.transform);
        }

        /// <summary>
        /// Re-applies the stored pages, which restores the info panel in the mode it had before the
        /// crew change.
        /// </summary>
        public void OnBackChangeCrew()
        {
            this.ChangeItem(this.pagename, this.oldpagename);
        }

        public void OnChangeCrew()
        {
            this.infoObj.SetActive(true);
            this.growthObj.SetActive(false);
            this.infoObj.GetComponent<WarehouseInfo>().OnChangeCrew();
        }

        /// <summary>
        /// Blocks the screen for up to 60 seconds, then swaps panels on the next Update frame. The
        /// UnBlock key must match the Block key exactly, or the block stays until it times out.
        /// </summary>
        public void OnCrewReinforce(GameObject _targetItem)
        {
            BlockScreen.Block("WarehouseMain.OnCrewReinforce", 60f);
            Observable.NextFrame(FrameCountType.Update).Subscribe<Unit>(delegate (Unit _)
            {
                this.backBtn.SetActive(false);
                this.infoObj.GetComponent<WarehouseInfo>().Hide();
                this.growthObj.SetActive(true);
                this.growthObj.GetComponent<WarehouseGrowth>().ChangeItem(InfoListTabType.Crew);
                // The growth panel reloads around the uid of the clicked item, so _targetItem must
                // carry a WarehouseItemBase.
                this.growthObj.GetComponent<WarehouseGrowth>().Reload(GrowthTabType.Reinforce, _targetItem.GetComponent<WarehouseItemBase>().Uid);
                BlockScreen.UnBlock("WarehouseMain.OnCrewReinforce");
            });
        }

        public void OnGrowthResultEnd(long _selectedItem, InfoListTabType _type)
        {
            this.infoObj.GetComponent<WarehouseInfo>().OnGrowthResultEnd(_selectedItem, _type);
        }

        /// <summary>
        /// Undoes the growth entry points: the back button and info panel come back, and the growth
        /// panel's list items are released as it hides.
        /// </summary>
        public void OnInfo()
        {
            this.backBtn.SetActive(true);
            this.infoObj.GetComponent<WarehouseInfo>().Show();
            this.growthObj.SetActive(false);
            this.growthObj.GetComponent<WarehouseGrowth>().ReleaseAllListItem();
        }

        /// <summary>
        /// Same deferred panel swap as OnCrewReinforce, opening the Ship tab on the Breakthrough
        /// view.
        /// </summary>
        public void OnShipBreakthrough(GameObject _targetItem)
        {
            BlockScreen.Block("WarehouseMain.OnShipBreakthrough", 60f);
            Observable.NextFrame(FrameCountType.Update).Subscribe<Unit>(delegate (Unit _)
            {
                this.backBtn.SetActive(false);
                this.infoObj.GetComponent<WarehouseInfo>().Hide();
                this.growthObj.SetActive(true);
                this.growthObj.GetComponent<WarehouseGrowth>().ChangeItem(InfoListTabType.Ship);
                this.growthObj.GetComponent<WarehouseGrowth>().Reload(GrowthTabType.Breakthrough, _targetItem.GetComponent<WarehouseItemBase>().Uid);
                BlockScreen.UnBlock("WarehouseMain.OnShipBreakthrough");
            });
        }

        /// <summary>
        /// Same deferred panel swap, opening the Ship tab on the Reinforce view.
        /// </summary>
        public void OnShipReinforce(GameObject _targetItem)
        {
            BlockScreen.Block("WarehouseMain.OnShipReinforce", 60f);
            Observable.NextFrame(FrameCountType.Update).Subscribe<Unit>(delegate (Unit _)
            {
                this.backBtn.SetActive(false);
                this.infoObj.GetComponent<WarehouseInfo>().Hide();
                this.growthObj.SetActive(true);
                this.growthObj.GetComponent<WarehouseGrowth>().ChangeItem(InfoListTabType.Ship);
                this.growthObj.GetComponent<WarehouseGrowth>().Reload(GrowthTabType.Reinforce, _targetItem.GetComponent<WarehouseItemBase>().Uid);
                BlockScreen.UnBlock("WarehouseMain.OnShipReinforce");
            });
        }

        public void SetFormation(int _fleet, int _shiporder, long _uid, long _shipuid, EFormationType _formationType)
        {
            this.infoObj.GetComponent<WarehouseInfo>().SetFormation(_fleet, _shiporder, _uid, _shipuid, _formationType);
        }
    }
}
