/*
 * Fills and drives the compact info panel for the item picked in the warehouse list. Init wires
 * the panel's buttons. The 2D/3D toggle, ship and detail buttons call the WarehouseInfo
 * controller. The heart and condition icons open or close their text popups together with
 * touchObj, which closes them. Refresh reads the item's WarehouseCharItem, SQLite rows and JSON
 * data to fill labels, grade icons, crew slots and buff values. The is3d flag is shared by the
 * toggle handlers, Show3dBtn and Refresh, so the same toggle button stays visible across
 * refreshes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Newtonsoft.Json.Linq;
using static talnorio.Global.ControllerDialog;

namespace talnorio.Mainlobby.Warehouse {
    public class WarehouseShipSimpleInfo : MonoBehaviour
    {
        #region SerializeField
        /// <summary>
        /// A click area that is active only while the heart or condition text is open. Clicking it
        /// closes both texts and itself.
        /// </summary>
        [SerializeField]
        private GameObject touchObj;

        [SerializeField]
        private UILabel nameLabel;

        [SerializeField]
        private UILabel nameLabelCV;

        [SerializeField]
        private UILabel levelNum;

        [SerializeField]
        private UILabel typeLabel;

        [SerializeField]
        private UILabel breakThroughLabel;

        [SerializeField]
        private UILabel crewCntLabel;

        [SerializeField]
        private UILabel powerLabel;

        [SerializeField]
        private GameObject locationObj;

        [SerializeField]
        private UISprite locationImg;

        [SerializeField]
        private UILabel locationLabel;

        [SerializeField]
        private GameObject heartIcon;

        [SerializeField]
        private GameObject heartTextObj;

        [SerializeField]
        private UILabel heartLabel1;

        [SerializeField]
        private UILabel heartLabel2;

        [SerializeField]
        private GameObject conditionIcon;

        [SerializeField]
        private GameObject conditionTextObj;

        [SerializeField]
        private UILabel conditionLabel1;

        [SerializeField]
        private UILabel conditionLabel2;

        [SerializeField]
        private GameObject change2DBtn;

        [SerializeField]
        private GameObject change3DBtn;

        [SerializeField]
        private GameObject shipBtn;

        [SerializeField]
        private GameObject moreInfoBtn;

        /// <summary>
        /// One object per star. Refresh shows the first StarCnt entries and hides the rest.
        /// </summary>
        [SerializeField]
        private List<GameObject> starList;
        [SerializeField]
        private List<GameObject> infoObjList;
        /// <summary>
        /// Refresh writes to entries 0 to 2, so SSR grades need at least three entries here.
        /// </summary>
        [SerializeField]
        private List<GameObject> gradeObjList;
        /// <summary>
        /// Refresh indexes this list in two ways: by crew specialty minus one for an assigned crew,
        /// and by crew_list slot position for an empty slot.
        /// </summary>
        [SerializeField]
        private List<GameObject> crewEnableList;
        #endregion
        
        #region Variable
        private WarehouseInfo ctrl;

        /// <summary>
        /// True while change3DBtn is the visible toggle. It starts true, and Show3dBtn sets it back
        /// to true.
        /// </summary>
        private bool is3d = true;
        #endregion

        public WarehouseShipSimpleInfo() { }

        public void Init( WarehouseInfo _ctrl)
        {
            // Tapping outside closes both popups and hides the catcher itself.
            touchObj.OnClickAsObservable().Where(_ => touchObj.GetComponent<UIButton>().enabled).Subscribe(_x =>
            {
                heartTextObj.SetActive( false );
                conditionTextObj.SetActive( false );
                touchObj.SetActive(false);
            });

            // Both toggle buttons call OnChage2d3d, so the controller decides the actual view
            // switch. Each handler only swaps which button is visible and records is3d. Pressing
            // change2DBtn leaves change3DBtn showing and is3d true.
            change2DBtn.OnClickAsObservable().Where(_ => change2DBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
            {
                touchObj.SetActive(false);
                heartTextObj.SetActive( false );
                conditionTextObj.SetActive( false );

                ctrl.OnChage2d3d();
                change2DBtn.SetActive(false);
                change3DBtn.SetActive(true);
                is3d = true;
            });

            // Mirrors the 2D handler: it shows change2DBtn and sets is3d to false.
            change3DBtn.OnClickAsObservable().Where(_ => change3DBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
            {
                touchObj.SetActive(false);
                heartTextObj.SetActive( false );
                conditionTextObj.SetActive( false );

                ctrl.OnChage2d3d();
                change2DBtn.SetActive(true);
                change3DBtn.SetActive(false);
                is3d = false;
            });

            // Like every action button here, this closes any open popup before it calls the
            // controller.
            shipBtn.OnClickAsObservable().Where(_ => shipBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
            {
                touchObj.SetActive(false);
                heartTextObj.SetActive( false );
                conditionTextObj.SetActive( false );

                // 워프함 화면
                ctrl.OnShowShip();
            });

            // MsgResume, carrying this button's hierarchy path, is published before the controller
            // opens the detail view.
            moreInfoBtn.OnClickAsObservable().Where(_ => moreInfoBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
            {
                touchObj.SetActive(false);
                heartTextObj.SetActive( false );
                conditionTextObj.SetActive( false );

                MsgResume msg = new MsgResume(); 
                msg.btnFullPath = moreInfoBtn.GetHierarchy(); 
                MessageBroker.Default.Publish(msg);

                ctrl.ShowDetailInfo(); // 상세 정보 화면
            });
             
            // After a popup is toggled, touchObj is worked out again from both popups. For
            // example, with heart open and condition closed it stays active, and only when both
            // are closed is it hidden.
            heartIcon.OnClickAsObservable().Where(_ => heartIcon.GetComponent<UIButton>().enabled).Subscribe(_x =>
            {
                heartTextObj.SetActive( !heartTextObj.activeSelf );
                if( heartTextObj.activeSelf || conditionTextObj.activeSelf ) {
                    touchObj.SetActive(true);
                }
                else {
                    touchObj.SetActive(false);
                }
            });
            // This is the same rule as the heart handler, with the condition popup as the one that
            // toggles.
            conditionIcon.OnClickAsObservable().Where(_ => conditionIcon.GetComponent<UIButton>().enabled).Subscribe(_x =>
            {
                conditionTextObj.SetActive( !conditionTextObj.activeSelf );
                if( heartTextObj.activeSelf || conditionTextObj.activeSelf ) {
                    touchObj.SetActive(true);
                }
                else {
                    touchObj.SetActive(false);
                }
            });

            // The catcher starts hidden. ctrl is stored afterwards, which works because the
            // handlers read it only on click.
            touchObj.SetActive(false);

            ctrl = _ctrl;
            // Each Init resets the toggle to the 3D state.
            Show3dBtn();

        }

        /// <summary>
        /// Indexes 0, 1 and 2 each read a localized ui_text row from the column named by
        /// Localization.language and rotate locationImg about z: -90 degrees for 0, none for 1, 180
        /// for 2. Any other index hides locationObj again straight after it was turned on.
        /// </summary>
        public void ShowLocation( int locIdx ) {
            locationObj.SetActive( true );

            switch( locIdx ) {
                case 0:
                locationLabel.text = Singleton<SqliteDBMgr>.Instance.Execute("SELECT " + Localization.language + " FROM ui_text WHERE code = \"ui_621\"")[0][Localization.language].ToString();
                locationImg.transform.rotation = Quaternion.Euler(Vector3.forward * -90);
                break;
                case 1:
                locationLabel.text = Singleton<SqliteDBMgr>.Instance.Execute("SELECT " + Localization.language + " FROM ui_text WHERE code = \"ui_622\"")[0][Localization.language].ToString();
                locationImg.transform.rotation = Quaternion.Euler(Vector3.zero);
                break;
                case 2:
                locationLabel.text = Singleton<SqliteDBMgr>.Instance.Execute("SELECT " + Localization.language + " FROM ui_text WHERE code = \"ui_623\"")[0][Localization.language].ToString();
                locationImg.transform.rotation = Quaternion.Euler(Vector3.forward * 180);
                break;
                default:
                locationObj.SetActive( false );
                break;
            }
        }

        public void HideLocation() {
            locationObj.SetActive( false );
        }

        public void Show3dBtn() {
            change2DBtn.SetActive(false);
            change3DBtn.SetActive(true);
            is3d = true;
        }

        /// <summary>
        /// The item's tab type picks a branch. The ship branch fills every ship-only field, and the
        /// crew branch only hides infoObjList. Both then set the level, name, CV name and stars.
        /// Any other tab type leaves info null, so the name lookup after the switch expects Ship or
        /// Crew.
        /// </summary>
        public void Refresh( GameObject item )
        {
            DataTable info = null;
            WarehouseCharItem data = item.GetComponent<WarehouseCharItem>();
            switch( data.TabType ) {
                case InfoListTabType.Ship:
                // Shows the ship-only block, which the crew branch hides.
                infoObjList.ForEach(obj => obj.SetActive(true));

                // The localized name comes from MM_text through mentalmodel_name, and grade and
                // class come from ship_info. The name column is the one named by
                // Localization.language.
                info = SqliteDBMgr.Instance.Execute("SELECT t." + Localization.language +", i.grade, i.class FROM ship_info AS i LEFT JOIN MM_text AS t ON i.mentalmodel_name = t.code WHERE i.idx = " + data.Idx );

                typeLabel.text = info[0]["class"].ToString();
                breakThroughLabel.text = data.JData.Value<string>("breakthrough");
                JArray crewData = data.JData["crew_list"] as JArray;

                // Counts the nonzero crew_list entries, where zero marks an empty slot. For
                // example, [5, 0, 9] gives 2.
                int crewCnt = 0;
                foreach( long crew in crewData ) {
                    if( crew != 0 ) {
                        crewCnt++;
                    }
                }
                crewCntLabel.text = crewCnt.ToString();
                
                // Power is the ship's total ability from the lobby ability manager, looked up by
                // the item's uid.
                DefaultAbility shipAbility = scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility(data.Uid);
                powerLabel.text = shipAbility.power.ToString();

                // Hides only the toggle that should be off according to is3d. The other toggle
                // keeps the state the handlers gave it.
                if( is3d ) change2DBtn.SetActive(false);
                else change3DBtn.SetActive(false);

                // All grade icons are cleared first. Then N and R light one icon, SR lights two
                // and SSR lights three. An unknown grade leaves every icon hidden.
                gradeObjList.ForEach(obj => obj.SetActive(false));
                switch(info[0]["grade"].ToString()) {
                    case "N":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_N";                    
                    break;
                    case "R":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_R00";
                    break;
                    case "SR":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_S00";
                    gradeObjList[1].SetActive(true);
                    gradeObjList[1].GetComponent<UISprite>().spriteName = "Icon_Class_R00";
                    break;
                    case "SSR":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_S01";
                    gradeObjList[1].SetActive(true);
                    gradeObjList[1].GetComponent<UISprite>().spriteName = "Icon_Class_S01";
                    gradeObjList[2].SetActive(true);
                    gradeObjList[2].GetComponent<UISprite>().spriteName = "Icon_Class_R01";
                    break;
                    default:
                    break;
                }

                JArray crewList = data.JData["crew_list"] as JArray;
                // Every non-null crew slot object starts active, and the loop below turns off the
                // ones claimed by an assigned crew.
                for( int i = 0; i < crewEnableList.Count; i++ ) {
                    GameObject obj = crewEnableList[i];
                    if( obj == null ) continue;
                    obj.SetActive(true);
                }

                for (int i = 0; i < crewList.Count; i++) {
                    // For each nonzero uid, the crew_idx comes from the warehouse crew data and
                    // the specialty from crew_info. Specialty is treated as 1-based, so specialty
                    // 3 turns off crewEnableList[2]. A zero uid turns on the entry at that slot's
                    // own index.
                    long curUid = Convert.ToInt64(crewList[i]);
                    if ( curUid != 0 ) {
                        JObject crewInfo = WarehouseDef.GetCrewsData( curUid );
                        DataTable abilityTable = SqliteDBMgr.Instance.Execute("SELECT specialty FROM crew_info WHERE idx = " + crewInfo["crew_idx"]);
                        crewEnableList[int.Parse(abilityTable[0]["specialty"].ToString())-1].SetActive(false);
                    }
                    else {
                        crewEnableList[i].SetActive(true);
                    }
                }

                // Finds the condition_info row whose inclusive min–max range holds the condition
                // value, and uses only the first such row.
                int conditionCnt = data.JData.Value<int>( "condition" );
                DataTable conditionInfo = SqliteDBMgr.Instance.Execute(
                    "SELECT condition_buff, condition_image FROM condition_info " +
                    "WHERE condition_min <= "+ conditionCnt +" AND condition_max >= " + conditionCnt);
                // The sprite and the UIButton normalSprite both get the image, so the button's
                // normal state shows the same icon.
                conditionIcon.GetComponent<UISprite>().spriteName = conditionInfo[0]["condition_image"].ToString();
                conditionIcon.GetComponent<UIButton>().normalSprite = conditionInfo[0]["condition_image"].ToString();
                conditionLabel1.text = conditionCnt.ToString();
                conditionLabel2.text = conditionInfo[0]["condition_buff"].ToString();
                // The buff text is parsed as an integer. A positive value becomes, for example,
                // "+5%", while zero or a negative value stays as the bare number.
                if( int.Parse( conditionLabel2.text ) > 0 ) {
                    conditionLabel2.text = "+" + conditionLabel2.text + "%";
                }

                // Favorability follows the same range lookup and formatting as condition, using
                // the detail image column.
                int favorCnt = data.JData.Value<int>( "favorability" );
                DataTable favorInfo = SqliteDBMgr.Instance.Execute(
                    "SELECT favorability_buff, favorability_image_detail FROM favorability_info " +
                    "WHERE favorability_min <= "+ favorCnt +" AND favorability_max >= " + favorCnt);
                heartIcon.GetComponent<UISprite>().spriteName = favorInfo[0]["favorability_image_detail"].ToString();
                heartIcon.GetComponent<UIButton>().normalSprite = favorInfo[0]["favorability_image_detail"].ToString();
                heartLabel1.text = favorCnt.ToString();
                heartLabel2.text = favorInfo[0]["favorability_buff"].ToString();
                if( int.Parse( heartLabel2.text ) > 0 ) {
                    heartLabel2.text = "+" + heartLabel2.text + "%";
                }
                // Both popups close after a refresh, so stale values are never left open.
                conditionTextObj.SetActive( false );
                heartTextObj.SetActive( false );
                break;

                case InfoListTabType.Crew:
                // The crew branch joins crew_text to crew_info for the localized name and grade,
                // and hides the ship-only objects.
                infoObjList.ForEach(obj => obj.SetActive(false));
                info = SqliteDBMgr.Instance.Execute("SELECT t." + Localization.language +", i.grade FROM crew_text AS t LEFT JOIN crew_info AS i ON t.code = i.name WHERE i.idx =" + data.Idx);
                break;

                default:
                break;
            }
            // These lines run for both branches and read the name from the column named by the
            // current language.
            levelNum.text = data.Level.ToString();
            nameLabel.text = info[0][Localization.language].ToString();
            // The CV name is looked up through ship_info.cv_name, using data.Idx as the ship
            // index.
            string temp = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from cv_name_text inner join ship_info on cv_name_text.code = ship_info.cv_name where ship_info.idx = " + data.Idx);
            nameLabelCV.text = temp;

            // For example, StarCnt 3 with five stars shows indexes 0 to 2 and hides 3 and 4.
            for ( int i = 0; i < starList.Count; i++ ) {
                if ( i < data.StarCnt ) starList[i].SetActive(true);
                else starList[i].SetActive(false);
            }
        }
    }

}
