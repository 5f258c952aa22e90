/*
 * Builds the list of fleet name entries from a JSON array and marks one of them as chosen. SetData
 * rebuilds the entries through Create, picks an initial entry and reports it through OnSeleteItem.
 * OnSeleteItem highlights lastItem and forwards the fleet index to the StrategyFleetNameView on
 * parent. Init must run before SetData or any click, because the selection callback reads parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Triggers;
using talnorio.Global.Util;

namespace talnorio.Strategy
{
	public class StrategyFleetNameList : MonoBehaviour
	{
		private FleetPlacementType type;
		private GameObject lastItem;

		private List<GameObject> itemList = new List<GameObject>();
		
		private GameObject parent;

		public void Awake()
		{
		}

		public void Init(FleetPlacementType _type, GameObject _parent)
		{
			type = _type;
			parent = _parent;
		}

		public void SetData(JArray _data)
		{
			// Entries from an earlier call are destroyed right away rather than at frame end, so
			// the grid reposition below sees only the new children.
			itemList.ForEach((obj) =>
			{
				DestroyImmediate(obj);
			});
			itemList.Clear();	
			
			foreach (var obj in _data.Children<JObject>())
			{
				var item = Create(obj);
				
				item.transform.parent = this.gameObject.transform;
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = Vector3.zero;
				
				itemList.Add(item);
				
				var playerItem = item.GetComponent<StrategyFleetNameItem>();
				playerItem.SetData(obj);
				playerItem.SetChoose(false);

				// The first entry whose is_use is 0 becomes the initial choice. If there is none,
				// the first entry is used, and an empty array selects nothing.
				if (lastItem == null && obj.Value<int>("is_use") == 0)
				{
					lastItem = item;
				}
			}

			GetComponent<UIGrid>().Reposition();
			
			if (itemList.Count > 0)
			{
				if (lastItem == null)
				{
					lastItem = itemList[0];
				}
				
				OnSeleteItem(lastItem.GetComponent<StrategyFleetNameItem>().FleetIdx);
			}
		}

		private GameObject Create(JObject _data)
		{
			var item = Singleton<ResMgr>.Instance.Copy<GameObject>("fleetNameMy");

			var data = item.GetComponent<StrategyFleetNameItem>();
            data.SetData(_data);

            // Clicks are throttled to one per 0.5 seconds. Clicking the entry already chosen does
            // nothing; otherwise the old entry is unmarked before lastItem moves, and OnSeleteItem
            // then marks the new one.
            item.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Select(obj => item).Subscribe(curItem => {
				if (curItem != lastItem)
				{
					lastItem.GetComponent<StrategyFleetNameItem>().SetChoose(false);

					lastItem = curItem;

					OnSeleteItem(_data.Value<int>("fleet_idx"));
				}
			});

			return item;
		}

		public void OnSeleteItem(int fleetPos)
		{
			lastItem.GetComponent<StrategyFleetNameItem>().SetChoose(true);

			parent.GetComponent<StrategyFleetNameView>().OnSeleteItem(fleetPos);
		}
	}
}
