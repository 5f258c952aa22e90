/*
 * Shows the ships of one fleet in fixed slots. Every slot is hidden first, then each ship entry
 * fills and activates the slot at its fleet_pos. fleet_pos must therefore be below the slot count,
 * and positions without a ship stay hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace talnorio.Strategy
{
	public class StrategyFleetShipList : MonoBehaviour
	{
		[SerializeField]
		private List<GameObject> shipInfoList = new List<GameObject>();

		public void Awake() {}

		public void SetData(JToken _fleetJobj)
		{
			shipInfoList.ForEach((obj) =>
			{
				obj.SetActive(false);
			});

			var shipInfo = (JArray)_fleetJobj["ship_info"];

			foreach (var obj in shipInfo.Children<JObject>())
			{
				var index = obj.Value<int>("fleet_pos");
				
				shipInfoList[index].GetComponent<StrategyFleetShipInfo>().SetData(obj);
				shipInfoList[index].SetActive(true);
			}
		}
	}
}
