/*
 * Wires the crew growth panel's four buttons (reinforce confirm, reinforce auto-fill, breakthrough
 * confirm, breakthrough auto-fill) to the growth controller. It then initialises the base panel,
 * tab and view, sets the currency icons from the local database, and shows the current tab with
 * both counters at zero. Each button reacts only while its UIButton component is enabled, and at
 * most once per second. Confirm buttons pass the view's comma-joined selected uids to the
 * controller. Auto buttons pass how many of the ten material slots are still free.
 */
using System;
using talnorio.databox;
using talnorio.Global.Network;
using talnorio.Global.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using System.Linq;

namespace talnorio.Mainlobby.Warehouse
{
    public class WarehouseGrowthCrewInfoMain : WarehouseGrowthInfoMain
    {

        public WarehouseGrowthCrewInfoMain()
        {
        }

        public override void Init(WarehouseGrowthMain _ctrl, GrowthTabType _type)
        {
            // 강화 확정버튼 
            reinforceOkBtn.OnClickAsObservable()
                .Where(_ => reinforceOkBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(1))
                .Subscribe(
                    _ =>
                    {
                        // ctrl is read when the button is clicked, not when the subscription is
                        // made, so setting ctrl further down in Init is enough as long as no click
                        // arrives before Init returns.
                        ctrl.OnReinforce(viewCtrl.GetComponent<WarehouseGrowthInfoView>().GetSelectedItemUids());
                    }
                );

            // 강화 자동투입
            reinforceAutoBtn.OnClickAsObservable()
                .Where(_ => reinforceAutoBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(1))
                .Subscribe(
                    _ =>
                    {
                        var selItems = viewCtrl.GetComponent<WarehouseGrowthInfoView>().GetSelectedItemUids();
                        // Split yields one more piece than there are commas, so this counts
                        // commas. For example, "5,9," gives 3 pieces and selCnt 2, and an empty
                        // string gives 0.
                        var selCnt = selItems.Split(',').Length - 1;
                        // Ten matches the slot cap in the crew info's AddItem, so for example 3
                        // selected leaves 7 to auto-fill.
                        var inputCnt = 10 - selCnt;
                        ctrl.OnReinforceAuto(inputCnt);
                    }
                );

            // 돌파 확정버튼
            breakthroughOkBtn.OnClickAsObservable()
                .Where(_ => breakthroughOkBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(1))
                .Subscribe(
                    _ =>
                    {
                        ctrl.OnBreakthrough(viewCtrl.GetComponent<WarehouseGrowthInfoView>().GetSelectedItemUids());
                    }
                );

            // 돌파 자동투입
            breakthroughAutoBtn.OnClickAsObservable()
                .Where(_ => breakthroughAutoBtn.GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(1))
                .Subscribe(
                    _ =>
                    {
                        var selItems = viewCtrl.GetComponent<WarehouseGrowthInfoView>().GetSelectedItemUids();
                        var selCnt = selItems.Split(',').Length - 1;
                        var inputCnt = 10 - selCnt;
                        ctrl.OnBreakthroughAuto(inputCnt);
                    }
                );

            // The button subscriptions above are made before the base state is set up, so they
            // stay bound even if the steps after this one fail.
            base.Init(_type);
            ctrl = _ctrl;
            tabCtrl.GetComponent<WarehouseGrowthInfoTabView>().Init(this, tabType);
            viewCtrl.GetComponent<WarehouseGrowthInfoView>().Init(this, tabType);
            // 재화 스프라이트 얻기
            var dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT img FROM currency_info WHERE idx = 101");
            foreach (UISprite iconSprite in currencyIconList)
            {
                iconSprite.spriteName = dataTable[0]["img"].ToString();
            }

            // Both counters are reset after ChangeItem, so the tab always opens showing zero
            // materials.
            ChangeItem(tabType);
            reinforceLabel.text = "0";
            breakthroughLabel.text = "0";
        }

    }
}
