/*
 * Shows one ship list for picking an item on the user info page and relays clicks, selections and
 * sort requests to a UserInfoPageMiddle controller. Init has to run first: it wires the back and
 * select buttons, stores the controller, and sets up the sort panel and the first entry of
 * viewList as ship lists. Refresh writes the ship count and rebuilds the list through Create. Item
 * selections return to the controller through OnSelectItem.
 */
using talnorio.Mainlobby.uc;
using talnorio.Mainlobby.Warehouse;
using System;
using UnityEngine;

namespace talnorio.Mainlobby.UserInfoPage
{
    public class UserInfoPageSelectView : UCInfoListView<InfoListTabType>
    {
        [SerializeField]
        private GameObject sortView;

        [SerializeField]
        private GameObject backBtn;

        [SerializeField]
        private GameObject selectBtn;

        [SerializeField]
        private UILabel cnt;

        private UserInfoPageMiddle mCtrl;

        public void Init(UserInfoPageMiddle _ctrl)
        {
            // Clicks pass only while the UIButton component is enabled. ThrottleFirst lets the
            // first click through and drops any others within 0.5 s, so a double tap switches the
            // view once.
            UniRx.ObservableExtensions.Subscribe<UniRx.Unit>(UniRx.Observable.ThrottleFirst<UniRx.Unit>(UniRx.Observable.Where<UniRx.Unit>(UniRx.Triggers.ObservableTriggerExtensions.OnClickAsObservable(this.backBtn), ((UniRx.Unit _) => this.backBtn.GetComponent<UIButton>().enabled)), TimeSpan.FromSeconds(0.5)), delegate (UniRx.Unit _x)
            {
                this.mCtrl.ChangeView(UserInfoPageMiddle.RType.Info);
            });
            UniRx.ObservableExtensions.Subscribe<UniRx.Unit>(UniRx.Observable.ThrottleFirst<UniRx.Unit>(UniRx.Observable.Where<UniRx.Unit>(UniRx.Triggers.ObservableTriggerExtensions.OnClickAsObservable(this.selectBtn), ((UniRx.Unit _) => this.selectBtn.GetComponent<UIButton>().enabled)), TimeSpan.FromSeconds(0.5)), delegate (UniRx.Unit _x)
            {
                this.mCtrl.OnChangeLastItem();
            });
            // The click handlers read mCtrl only when a click arrives, so storing it after
            // subscribing still works.
            this.mCtrl = _ctrl;
            base.type = InfoListTabType.Ship;
            this.sortView.GetComponent<UserInfoListSort>().Init(this, InfoListTabType.Ship);
            this.viewList[0].GetComponent<UserInfoListShip>().Init(this, InfoListTabType.Ship);
        }

        public void Create()
        {
            UserInfoListShip component = this.viewList[0].GetComponent<UserInfoListShip>();
            component.Create();
            // Every Create, and so every Refresh, resets the order to Sort1_1 then Sort2_1,
            // replacing any order chosen earlier through OnSort.
            component.Sort(SortItemType.Sort1_1, SortItemType.Sort2_1);
        }

        public void SelectItem(long _uid)
        {
            this.viewList[0].GetComponent<UserInfoListShip>().SelectItem(_uid);
        }

        public void Refresh()
        {
            // The count of server_ships is shown against the literal 99; for example, 12 ships
            // gives "12/99".
            this.cnt.text = scene_mainlobby.Instance.server_ships.Count + "/99";
            this.Create();
        }

        public override void OnSelectItem(GameObject _item)
        {
            this.mCtrl.OnSelectItem(_item);
        }

        public void OnSort(SortItemType _type1, SortItemType _type2)
        {
            this.viewList[0].GetComponent<UserInfoListShip>().Sort(_type1, _type2);
        }
    }
}
