/*
 * List for the Reinforce tab, merging three arrays from the stored item_storage JSON: hyuga,
 * enhancement and reinforcement. Create destroys the old items and adds one per entry, category by
 * category, tagging each with its category name. Refresh updates existing items matched by idx in
 * the same order. Both finish with Sort, which mixes the categories by grade, name and count.
 */
using arpeggio;
using Newtonsoft.Json.Linq;
using System.Linq;
using UnityEngine;

namespace talnorio.Mainlobby.ItemStorage {
    public class ItemStorageReinforceList : ItemStorageListBase {

        public override void Awake() {
            base.Awake();
            type = TabType.Reinforce;
        }

        public override void Create() {
            orgItemList.ForEach(item => DestroyImmediate(item));
            orgItemList.Clear();
            viewItemList.Clear();
            lastItem = null;

            var itemStorage = JObject.Parse(databox.Core.data["item_storage"].Value);
            var hyugaItems = itemStorage["hyuga"]["list"] as JArray;

            var idx = 0;
            foreach(JObject data in hyugaItems) {
                data.Add("slotIdx", idx++);

                var itemObj = CreateItem("Spr_Item");
                var script = itemObj.GetComponent<ItemStorageItem>();
                // The category name passed here links the item to the JSON array it came from.
                script.Refresh(type, "hyuga", data);
                orgItemList.Add(itemObj);
            }

            var reinforceItems = itemStorage["enhancement"]["list"] as JArray;

            // slotIdx restarts at 0 in each category, so it identifies an entry only together with
            // its category. For example, the first hyuga entry and the first enhancement entry
            // both get 0.
            idx = 0;
            foreach(JObject data in reinforceItems) {
                data.Add("slotIdx", idx++);

                var itemObj = CreateItem("Spr_Item");
                var script = itemObj.GetComponent<ItemStorageItem>();
                script.Refresh(type, "enhancement", data);
                orgItemList.Add(itemObj);
            }

            var itemReinforcements = itemStorage["reinforcement"]["list"] as JArray;

            idx = 0;
            foreach(JObject data in itemReinforcements) {
                data.Add("slotIdx", idx++);

                var itemObj = CreateItem("Spr_Item");
                var script = itemObj.GetComponent<ItemStorageItem>();
                script.Refresh(type, "reinforcement", data);
                orgItemList.Add(itemObj);
            }

            Sort();
        }

        /// <summary>
        /// As in Create, each category's slotIdx counts from 0 again. Items whose entries no longer
        /// appear keep their old data until Create runs.
        /// </summary>
        public override void Refresh() {
            var itemStorage = JObject.Parse(databox.Core.data["item_storage"].Value);
            var hyugaItems = itemStorage["hyuga"]["list"] as JArray;

            var idx = 0;
            foreach(JObject data in hyugaItems) {
                // The lookup matches by idx across all three categories, so an idx shared
                // between categories makes Single throw.
                var curItem = orgItemList.Single(item => item.GetComponent<ItemStorageItem>().Idx == data.Value<long>("idx"));
                data.Add("slotIdx", idx++);
                curItem.GetComponent<ItemStorageItem>().Refresh(type, "hyuga", data);
            }

            var reinforceItems = itemStorage["enhancement"]["list"] as JArray;
            idx = 0;
            foreach(JObject data in reinforceItems) {
                // Same idx lookup as for hyuga, searching every category's items.
                var curItem = orgItemList.Single(item => item.GetComponent<ItemStorageItem>().Idx == data.Value<long>("idx"));
                data.Add("slotIdx", idx++);
                curItem.GetComponent<ItemStorageItem>().Refresh(type, "enhancement", data);
            }
            var itemReinforcements = itemStorage["reinforcement"]["list"] as JArray;

            idx = 0;
            foreach(JObject data in itemReinforcements) {
                var curItem = orgItemList.Single(item => item.GetComponent<ItemStorageItem>().Idx == data.Value<long>("idx"));
                data.Add("slotIdx", idx++);
                curItem.GetComponent<ItemStorageItem>().Refresh(type, "reinforcement", data);
            }

            Sort();
        }
    }
}
