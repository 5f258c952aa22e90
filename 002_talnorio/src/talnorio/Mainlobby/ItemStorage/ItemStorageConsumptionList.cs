/*
 * Builds and updates the consumption tab's item list from the expendable list in the item_storage
 * JSON. Create destroys and rebuilds every item object, while Refresh keeps the existing objects
 * and feeds each one its new data. Both stamp each entry with slotIdx, its position in the list,
 * and then call Sort.
 */
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace talnorio.Mainlobby.ItemStorage
{
	public class ItemStorageConsumptionList : ItemStorageListBase
	{
		public override void Awake()
		{
			base.Awake();
			type = TabType.Consumption;
		}

		public override void Create()
		{
			orgItemList.ForEach(item => GameObject.DestroyImmediate(item));
			orgItemList.Clear();
			viewItemList.Clear();

			lastItem = null;

			var storageJObj = JObject.Parse(databox.Core.data["item_storage"].Value);
			var expendableList = storageJObj["expendable"]["list"] as JArray;
			int slotIdx = 0;
			foreach (JObject data in expendableList) 
            {
				// slotIdx counts up from 0 in list order, e.g. the third entry gets 2.
				// ItemStorageItem.SlotIdx reads it back.
				data.Add("slotIdx", slotIdx++); 
                var item = CreateItem("Spr_Item");

                var itemStorageItem = item.GetComponent<ItemStorageItem>();
				itemStorageItem.Refresh(type, "expendable", data);

				orgItemList.Add(item);
            }
			Sort();
		}

		public override void Refresh()
		{
			var storageJObj = JObject.Parse(databox.Core.data["item_storage"].Value);
			var expendableList = storageJObj["expendable"]["list"] as JArray;
			int slotIdx = 0;
			foreach (JObject data in expendableList)
			{
				// Single matches the existing object by idx and throws if no object, or more than
				// one, has it. Refresh therefore only works while the list still holds the same
				// items Create built.
				var item = orgItemList.Single(orgItem => orgItem.GetComponent<ItemStorageItem>().Idx == data.Value<long>("idx"));

				data.Add("slotIdx", slotIdx++);
				item.GetComponent<ItemStorageItem>().Refresh(type, "expendable", data);
			}
            Sort();
		}
    }
}
