/*
 * Runs the warehouse list panel. It sends OK and Cancel clicks to the WarehouseInfo controller and
 * keeps the tab bar, the list view and the title in step with the inherited tabType field. It also
 * switches between single-kind picking modes and a tabbed browse mode. Most methods pass straight
 * through to the WarehouseInfoListView on viewCtrl. OnSelectItem checks tabType before a selection
 * may reach the controller. Init must run first, because it stores ctrl and sets up the three
 * child components.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using static talnorio.Global.ControllerDialog;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Warehouse {
    public class WarehouseInfoListMain : UCTabListViewMain<InfoListTabType>
    {
        #region SerializeField
        [SerializeField]
        private GameObject okBtn;
        [SerializeField]
        private GameObject cancelBtn;

        [SerializeField]
        private GameObject titleCtrl;
        #endregion

        // 변수
        private WarehouseInfo ctrl;
        private ListMainModeType modeType;


        public void Init(WarehouseInfo _ctrl, InfoListTabType _type)
        {
            // A click counts only while the UIButton component is enabled. ThrottleFirst then
            // drops any further clicks for one second, so a double tap deploys once.
            okBtn.OnClickAsObservable()
            .Where( _=> okBtn.GetComponent<UIButton>().enabled )
            .ThrottleFirst(TimeSpan.FromSeconds(1))
            .Subscribe( _ => { 
                ctrl.OnItemDepoly();

                // 순서가 잘못되면 안된다.
                MsgResume msg = new MsgResume();
                // The published message names the pressed button by its hierarchy path, taken from
                // GetHierarchy.
                msg.btnFullPath = okBtn.GetHierarchy(); 
                MessageBroker.Default.Publish(msg);
            });
            
            cancelBtn.OnClickAsObservable()
            .Where( _=> cancelBtn.GetComponent<UIButton>().enabled )
            .ThrottleFirst(TimeSpan.FromSeconds(1))
            .Subscribe( _ => { 
                ctrl.OnCancelDepoly();
            });

            // The children are given the inherited tabType field as it stands after base.Init, not
            // the _type argument directly.
            base.Init(_type);

            // ctrl is assigned after the subscriptions are built. This works because the click
            // lambdas read the field only when a click arrives.
            ctrl = _ctrl;

            tabCtrl.GetComponent<WarehouseInfoListTabView>().Init(this, tabType);
            viewCtrl.GetComponent<WarehouseInfoListView>().Init(this, tabType);
            titleCtrl.GetComponent<WarehouseInfoListTitle>().Init(this, tabType);
        }


        public void CreateItems( InfoListTabType _type ) {
            viewCtrl.GetComponent<WarehouseInfoListView>().Create( _type );
        }

        public void RefreshItem( InfoListTabType _type, bool isEmpty = false ) {
            WarehouseInfoListView view = viewCtrl.GetComponent<WarehouseInfoListView>();

            view.Refresh( _type );
        }

        /// <summary>
        /// Unlike OnClickTabItem, this also updates the tab bar and the title along with the list.
        /// </summary>
        public override void ChangeItem( InfoListTabType _type ) {
            tabType = _type;
            
            // 하단 탭 아이템 활성화/비활성화
            tabCtrl.GetComponent<WarehouseInfoListTabView>().ChangeItem( _type );

            // 뷰 아이템 활성화/비활성화
            viewCtrl.GetComponent<WarehouseInfoListView>().ChangeItem( _type );

            // 타이틀
            titleCtrl.GetComponent<WarehouseInfoListTitle>().ChangeTitle( _type );
        }


        public void ChangeSort( MMFilter1 _filter1, MMFilter2 _filter2 ) {
            viewCtrl.GetComponent<WarehouseInfoListView>().ChangeSort( _filter1, _filter2 );
        }

        public void ChangeLastSort() {
            viewCtrl.GetComponent<WarehouseInfoListView>().ChangeLastSort();            
        }



        #region Override
        /// <summary>
        /// A tab click hides the controller's left-side info and switches only the list view. The
        /// tab bar and the title are left as they were.
        /// </summary>
        public override void OnClickTabItem(InfoListTabType _type)
        {
            tabType = _type;
            ctrl.HideLeftInfo();
            viewCtrl.GetComponent<WarehouseInfoListView>().ChangeItem( _type );
        }

        /// <summary>
        /// Items tagged All are accepted on any tab. Other items are passed to the controller only
        /// when they match the current tab, and are ignored otherwise.
        /// </summary>
        public override void OnSelectItem( GameObject _item ) {
            WarehouseItemBase crew = _item.GetComponent<WarehouseItemBase>();

            // 선택하려는 아이템이 선택한 탭에서의 아이템을 선택했을 때.
            if( crew.TabType == tabType || crew.TabType == InfoListTabType.All ) {
                ctrl.OnSelectItem( _item );
            }
        }
        #endregion


        #region Event
        public void OnSort( SortItemType _sortType ) {

        }
        #endregion


        #region Util
        public void SelectItem( long _uid ) {
            viewCtrl.GetComponent<WarehouseInfoListView>().SelectItem( _uid );
        }
        #endregion

        public void SetListPanelSize( float _x, float _y, float _w, float _h ) {
            viewCtrl.GetComponent<WarehouseInfoListView>().SetPanelSize( _x, _y, _w, _h );
        }

        /// <summary>
        /// Ship and Crew modes hide the tab bar and show OK, Cancel and the title. They build the
        /// list for one kind and preselect _uid. All mode does the reverse: it builds every kind
        /// through Create() and starts on the Ship tab. An unknown mode is stored but changes
        /// nothing.
        /// </summary>
        public void ChangeMode(ListMainModeType _modeType, long _uid = 0 )
        {
            modeType = _modeType;

            switch( modeType )
            {
                case ListMainModeType.Ship:
                tabType = InfoListTabType.Ship;

                okBtn.SetActive(true);
                cancelBtn.SetActive(true);
                tabCtrl.SetActive(false);
                titleCtrl.SetActive(true);
                titleCtrl.GetComponent<WarehouseInfoListTitle>().ChangeTitle(InfoListTabType.Ship);

                var view1 = viewCtrl.GetComponent<WarehouseInfoListView>();
                view1.Create(InfoListTabType.Ship);
                // Ship and Crew modes use the same list area, given as x, y, width and height.
                view1.SetPanelSize( 12f, 9f, 546f, 436f );
                view1.SelectItem(_uid);
                break;
                
                case ListMainModeType.Crew:
                tabType = InfoListTabType.Crew;
                okBtn.SetActive(true);
                cancelBtn.SetActive(true);
                tabCtrl.SetActive(false);
                titleCtrl.SetActive(true);                
                titleCtrl.GetComponent<WarehouseInfoListTitle>().ChangeTitle(InfoListTabType.Crew);

                var view2 = viewCtrl.GetComponent<WarehouseInfoListView>();
                view2.Create(InfoListTabType.Crew);
                view2.SetPanelSize( 12f, 9f, 546f, 436f );
                view2.SelectItem(_uid);
                // Crew mode also hides the sort item at index 0.
                view2.VisibleSortItem(0, false);
                break;

                case ListMainModeType.All:
                tabType = InfoListTabType.Ship;
                okBtn.SetActive(false);
                cancelBtn.SetActive(false);
                tabCtrl.SetActive(true);
                titleCtrl.SetActive(false);
                var view3 = viewCtrl.GetComponent<WarehouseInfoListView>();
                view3.Create();
                // All mode passes a list area 60 units taller that starts at y -30 instead of 9,
                // while the tabs are shown and the title is hidden.
                view3.SetPanelSize(12f, -30f, 546f, 496f);
                // ChangeItem sets tabType again and moves the tab bar, list and title to the Ship
                // tab together.
                ChangeItem(tabType);

                break;

                default:
                break;
            }
        }

    }
}
