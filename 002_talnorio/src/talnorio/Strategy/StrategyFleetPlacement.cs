/*
 * Drives the fleet placement panel. SetData reads the player's fleets from StrategyData and fills
 * the name view, and the view's selection comes back through OnSeleteItem to refill the ship slots
 * and the total labels. The back and select buttons report through the callback given to SetData,
 * passing the position object with 0 or with the chosen fleet index. Init must run before SetData
 * so the name list can call back here. SetData must run before any button click, since del starts
 * out null.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Strategy
{
	public class StrategyFleetPlacement : MonoBehaviour
	{
		private FleetPlacementType type;

		[SerializeField]
		private GameObject backBtn;
		[SerializeField]
		private GameObject selectBtn;
		[SerializeField]
		private UILabel limitText;
		[SerializeField]
		private UILabel possessionCnt;
		[SerializeField]
		private GameObject nameView;
		[SerializeField]
		private GameObject shipList;
		[SerializeField]
		private UILabel totDurabilityTxt;
		[SerializeField]
		private UILabel totPowerTxt;
		[SerializeField]
		private UILabel totActTxt;

		/// <summary>
		/// Last fleet index reported by the name list; the select button passes it on.
		/// </summary>
		private int fleetIdx;
		private GameObject posObj;

		private Action<GameObject, int> del;

		public void Awake()
		{
			backBtn.OnClickAsObservable().Where(_ => backBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
				del(posObj, 0);
			});

			selectBtn.OnClickAsObservable().Where(_ => selectBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
				del(posObj, fleetIdx);
			});
		}

		public void Init()
		{
			nameView.GetComponent<StrategyFleetNameView>().Init(FleetPlacementType.My, this.gameObject);
		}

		public void SetData(GameObject _posObj, Action<GameObject, int> _del)
		{
			posObj = _posObj;
			del = _del;

			var myFleetJarr = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"] as JArray;

			nameView.GetComponent<StrategyFleetNameView>().SetData(myFleetJarr);
			// Shows the fleet count against a fixed cap of 10, so 3 fleets show as 3/10.
			possessionCnt.text = myFleetJarr.Count + "/10";
		}

		public void OnSeleteItem(int _fleetIdx)
		{
			fleetIdx = _fleetIdx;

			var myFleetJarr = Singleton<StrategyData>.Instance.rootBattleData["strategy"]["my_fleet"] as JArray;
			// Single throws unless exactly one fleet carries this fleet_idx.
			var fleetData = myFleetJarr.Single(obj => obj.Value<int>("fleet_idx") == fleetIdx) as JObject;

			shipList.GetComponent<StrategyFleetShipList>().SetData(fleetData);
			
			var shipInfo = fleetData["ship_info"] as JArray;

			// The #,# format groups thousands, so 12345 shows as 12,345, while a total of 0 gives
			// an empty string.
			totDurabilityTxt.text = shipInfo.Sum(obj => obj.Value<int>("maxHp")).ToString("#,#", CultureInfo.InvariantCulture);
			totPowerTxt.text = shipInfo.Sum(obj => obj.Value<int>("power")).ToString("#,#", CultureInfo.InvariantCulture);
			totActTxt.text = fleetData.Value<string>("max_act");
		}
	}
}
