/*
 * Drives the slide-in detail panel for a selected warehouse item. It owns the tab strip and view
 * area inherited from the tab-view base, wires the reinforce, breakthrough and close buttons, and
 * forwards tab changes and item refreshes to the detail view. Init must run first. Refresh must
 * supply the current item before reinforce or breakthrough is clicked, because both handlers read
 * curItem. Both actions go back to the WarehouseInfo controller given to Init, and showing or
 * hiding moves the panel with its TweenPosition.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using talnorio.Mainlobby.uc;
using talnorio.Global;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseDetailInfoMain : UCTabViewMain<DetailTabType>
    {
        [SerializeField]
        private GameObject reinforceBtn;
        [SerializeField]
        private GameObject breakthroughBtn;
        [SerializeField]
        private GameObject closeBtn;


        /// <summary>
        /// Item last passed to Refresh; the reinforce and breakthrough handlers check its
        /// WarehouseCharItem.IsAttack flag before acting.
        /// </summary>
        private GameObject curItem;
        private WarehouseInfo ctrl;

        public void Init(WarehouseInfo _ctrl, DetailTabType _type)
        {
            base.Init(_type);
            ctrl = _ctrl;

            // Each button handler ignores clicks while its UIButton is disabled and passes at most
            // one click per second. It first publishes MsgResume with the button's slash-separated
            // hierarchy path, then runs its action.
            reinforceBtn.OnClickAsObservable()
                .Where(_ => reinforceBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(System.TimeSpan.FromSeconds(1))
                .Subscribe(_ => 
                {
                    MessageBroker.Default.Publish(new ControllerDialog.MsgResume() { btnFullPath = reinforceBtn.GetHierarchy("/") });
                    
                    // An item that is currently sortied gets a notice popup instead, and the
                    // controller is not called.
                    if (curItem.GetComponent<WarehouseCharItem>().IsAttack)
                    {
                        WarehouseDef.ShowPopOk("ui_1101", "ui_1178");    // 알림 : 출격 중인 영웅의 함급은 강화할 수 없습니다.
                        return;
                    }

                    ctrl.OnShipReinforce();
                });

            // Same guard as reinforce, but a permitted click calls OnShipBreakthrough.
            breakthroughBtn.OnClickAsObservable()
                .Where(_ => breakthroughBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(System.TimeSpan.FromSeconds(1))
                .Subscribe(_ => 
                {
                    MessageBroker.Default.Publish(new ControllerDialog.MsgResume() { btnFullPath = breakthroughBtn.GetHierarchy("/") });
                    
                    if (curItem.GetComponent<WarehouseCharItem>().IsAttack)
                    {
                        WarehouseDef.ShowPopOk("ui_1101", "ui_1178");    // 알림 : 출격 중인 영웅의 함급은 강화할 수 없습니다.
                        return;
                    }

                    ctrl.OnShipBreakthrough();
                });

            closeBtn.OnClickAsObservable()
                .Where(_ => closeBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(System.TimeSpan.FromSeconds(1))
                .Subscribe(_ => 
                {
                    MessageBroker.Default.Publish(new ControllerDialog.MsgResume() { btnFullPath = closeBtn.GetHierarchy("/") });
                    // Hide only plays the tween back, so the object stays active.
                    Hide();
                });

            // Child controllers are set up last, after base.Init has stored this panel's tab type.
            tabCtrl.GetComponent<WarehouseDetailInfoTabView>().Init(this, tabType);
            viewCtrl.GetComponent<WarehouseDetailInfoView>().Init(this, tabType);
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
            // Plays from the tween's from position to its to position, then scrolls the view to
            // the top so each opening starts at the first line.
            this.GetComponent<TweenPosition>().PlayForward();

            viewCtrl.GetComponent<WarehouseDetailInfoView>().ScrollTop();
        }

        public void Hide()
        {
            // Reverse playback slides the panel back to the from position without deactivating it,
            // unlike HideImmediately.
            this.GetComponent<TweenPosition>().PlayReverse();
        }

        public void ShowImmediately()
        {
            this.gameObject.SetActive(true);
            // Snaps straight to the tween's end position and skips the animation.
            this.gameObject.transform.localPosition = this.GetComponent<TweenPosition>().to;
        }

        public void HideImmediately()
        {
            this.gameObject.SetActive(false);
            // Deactivates the panel and resets it to the start position, so a later Show tweens in
            // from the usual place.
            this.gameObject.transform.localPosition = this.GetComponent<TweenPosition>().from;
        }

        public void Refresh(GameObject _item)
        {
            // Stored for the button guards before the view refreshes with the same item.
            curItem = _item;
            viewCtrl.GetComponent<WarehouseDetailInfoView>().Refresh(_item);
        }

        #region Base Class Method

        public override void ChangeItem(DetailTabType _type)
        {
            // Used when the tab changes from code, so both the tab strip and the view are updated.
            tabType = _type;
            tabCtrl.GetComponent<WarehouseDetailInfoTabView>().ChangeItem(_type);
            viewCtrl.GetComponent<WarehouseDetailInfoView>().ChangeItem(_type);
        }

        public override void OnClickTabItem(DetailTabType _type)
        {
            // Used when the user clicks a tab: the strip already shows the click, so only the view
            // switches and scrolls to the top.
            tabType = _type;
            viewCtrl.GetComponent<WarehouseDetailInfoView>().ChangeItem(_type);
            viewCtrl.GetComponent<WarehouseDetailInfoView>().ScrollTop();
        }
        #endregion Base Class Method
    }
}
