/*
 * Wires the ship growth screen's four action buttons, then sets up the tab and view controllers.
 * Each button's click stream passes only while its UIButton is enabled and is throttled to the
 * first click per second. The OK buttons send the view's selected material UIDs to ctrl; the auto
 * buttons send how many of the ten material slots are still free. The subscriptions are made
 * before ctrl is assigned, but ctrl is only read when a click arrives.
 */
using UnityEngine;
using talnorio.Global;
using UniRx.Triggers;
using UniRx;

namespace talnorio.Mainlobby.Warehouse
{
	public class WarehouseGrowthShipInfoMain : WarehouseGrowthInfoMain {

        /// <summary>
        /// 초기화
        /// </summary>
        /// <param name="_ctrl">컨트롤러</param>
        /// <param name="_type">타입</param>
        public override void Init(WarehouseGrowthMain _ctrl, GrowthTabType _type) {
            // ThrottleFirst lets the first click through and drops the others for one second, so a
            // double tap sends one request.
            reinforceOkBtn.OnClickAsObservable().
                Where(_ => reinforceOkBtn.GetComponent<UIButton>().enabled == true).
                ThrottleFirst(System.TimeSpan.FromSeconds(1)).
                Subscribe(
                _ =>
                    {
                        ctrl.OnReinforce(viewCtrl.GetComponent<WarehouseGrowthInfoView>().GetSelectedItemUids());

                    });


            reinforceAutoBtn.OnClickAsObservable().
                Where(_ => reinforceAutoBtn.GetComponent<UIButton>().enabled == true).
                ThrottleFirst(System.TimeSpan.FromSeconds(1)).
                Subscribe(
                _ =>
                    {
                        string strSelectedUIds = viewCtrl.GetComponent<WarehouseGrowthInfoView>().GetSelectedItemUids();
                        // The free count is 10 minus the number of commas in the UID string.
                        // "u1,u2,u3," gives 7 and an empty string gives 10.
                        int iPossibleCount = 10 - (strSelectedUIds.Split(',').Length - 1);
                        ctrl.OnReinforceAuto(iPossibleCount);

                    });

            breakthroughOkBtn.OnClickAsObservable().
                Where(_ => breakthroughOkBtn.GetComponent<UIButton>().enabled == true).
                ThrottleFirst(System.TimeSpan.FromSeconds(1)).
                Subscribe(
                _ =>
                    {
                        ctrl.OnBreakthrough(viewCtrl.GetComponent<WarehouseGrowthInfoView>().GetSelectedItemUids());

                    });


            breakthroughAutoBtn.OnClickAsObservable().
                Where(_ => breakthroughAutoBtn.GetComponent<UIButton>().enabled == true).
                ThrottleFirst(System.TimeSpan.FromSeconds(1)).
                Subscribe(
                _ =>
                    {
                        string strSelectedUIds = viewCtrl.GetComponent<WarehouseGrowthInfoView>().GetSelectedItemUids();
                        int iPossibleCount = 10 - (strSelectedUIds.Split(',').Length - 1);
                        ctrl.OnBreakthroughAuto(iPossibleCount);

                    });


			base.Init(_type);

			this.ctrl	= _ctrl;
			tabCtrl.GetComponent<WarehouseGrowthInfoTabView>().Init(this, tabType);
			viewCtrl.GetComponent<WarehouseGrowthInfoView>().Init(this, tabType);

			// The img of currency 101 is applied to every icon in currencyIconList.
			DataTable tbData	= SqliteDBMgr.Instance.Execute("SELECT img FROM currency_info WHERE idx = 101");

			foreach(UISprite cUIcon in currencyIconList)
				cUIcon.spriteName	= tbData[0]["img"].ToString();

			// Shows the initial tab's content after both controllers are set up.
			ChangeItem(tabType);

			// Both labels start at 0 until a selection changes them.
			reinforceLabel.text = "0";
			breakthroughLabel.text = "0";
        }
    }
}
