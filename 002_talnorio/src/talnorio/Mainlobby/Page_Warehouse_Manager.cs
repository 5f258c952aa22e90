/*
 * Manages the warehouse page. It sets base page options on Awake, initialises WarehouseMain once,
 * and on each open passes the new and old page names to it, reports the scene for missions and
 * publishes a tutorial keyword. The other methods forward fleet and crew choices to WarehouseMain.
 */
namespace talnorio.Mainlobby
{
    using talnorio.Global.Tutorial;
    using talnorio.Mainlobby.Warehouse;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    public class Page_Warehouse_Manager : Page_Manager
    {
        private bool isInit = false;

        private void Awake()
        {
            tutorialPage = TutorialPage.Warehouse;

            createBtnList = true;
            findObjpath = "view/Layer_Depth_1";
        }

        public override void InitPageAfterData_CallOneTime()
        {
            if (isInit == false)
            {
                viewObj.GetComponent<WarehouseMain>().Init();
                isInit = true;
            }
        }

        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            viewObj.GetComponent<WarehouseMain>().ChangeItem(_nowPage, _oldPage);
            var page_MissionSelect_Manager = scene_mainlobby.Instance.GetPageManager(PageName.MissionSelect) as Page_MissionSelect_Manager;
            // The scene report is sent only when the mission page exists and has a Warehouse
            // mission.
            if (page_MissionSelect_Manager != null && page_MissionSelect_Manager.IsMissionExist("Warehouse"))
            {
                scene_mainlobby.Instance.packetManager.Mission_Send_CurrentScene("Warehouse");
            }
            MessageBroker.Default.Publish(new TutorialPlayer.Msg() { keyword = "mainlobby_warehouse" });
            // Tutorial buttons are added only outside free play.
            if (Singleton<TutorialPlayer>.Instance.IsFreePlay() == false)
            {
                AddTutorialBtn();
            }
        }

        public void DirectChangeCrew()
        {
            viewObj.GetComponent<WarehouseMain>().OnChangeCrew();
        }

        public void SelectFormationItem_Ship(int _fleet, int _shiporder, long _uid)
        {
            // A ship choice passes 0 as the ship uid and Mental as the formation type, while the
            // crew variant passes its own values through.
            viewObj.GetComponent<WarehouseMain>().SetFormation(_fleet, _shiporder, _uid, 0, EFormationType.Mental);
        }

        public void SelectFormationItem_Crew(int _fleet, int _shiporder, EFormationType _formationType, long _shipuid, long _uid)
        {
            viewObj.GetComponent<WarehouseMain>().SetFormation(_fleet, _shiporder, _uid, _shipuid, _formationType);
        }
    }
}
