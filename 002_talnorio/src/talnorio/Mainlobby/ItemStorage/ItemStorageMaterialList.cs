/*
 * List for the Material tab, built from the material.list array in the stored item_storage JSON.
 * Create destroys every existing item object and makes one per entry. Refresh reparses the same
 * JSON and updates existing objects matched by idx. Both end with Sort to redraw.
 */
using arpeggio;
using Newtonsoft.Json.Linq;
using System.Linq;
using UnityEngine;

namespace talnorio.Mainlobby.ItemStorage {
    public class ItemStorageMaterialList : ItemStorageListBase {

        public override void Awake() {
            base.Awake();
            // Set in Awake, so Type holds Material only after Awake; ItemStorageMiddle picks views
            // by it.
            type = TabType.Material;
        }

        public override void Create() {
            orgItemList.ForEach(item => DestroyImmediate(item));
            orgItemList.Clear();
            viewItemList.Clear();
            lastItem = null;

            // The JSON is parsed fresh on each call, so adding slotIdx below does not change the
            // stored string.
            var itemStorage = JObject.Parse(databox.Core.data["item_storage"].Value);
            var materialItems = itemStorage["material"]["list"] as JArray;

            var idx = 0;
            foreach(JObject data in materialItems) {
                // slotIdx is the entry's position in the array, so the third entry gets 2. It goes
                // to the item with the data, and the sell request sends the item's SlotIdx.
                data.Add("slotIdx", idx++);

                var itemObj = CreateItem("Spr_Item");
                var script = itemObj.GetComponent<ItemStorageItem>();
                script.Refresh(type, "material", data);
                orgItemList.Add(itemObj);
            }

            Sort();
        }

        /// <summary>
        /// Entries missing from the new JSON are not removed here; their items keep their old data
        /// until Create runs.
        /// </summary>
        public override void Refresh() {
            var itemStorage = JObject.Parse(databox.Core.data["item_storage"].Value);
            var materialItems = itemStorage["material"]["list"] as JArray;

            var idx = 0;
            foreach(JObject data in materialItems) {
                // Single throws unless exactly one existing object has this idx. Refresh
                // cannot add items or handle duplicate idx values; Create is needed for that.
                var curItem = orgItemList.Single(item => item.GetComponent<ItemStorageItem>().Idx == data.Value<long>("idx"));
                data.Add("slotIdx", idx++);
                curItem.GetComponent<ItemStorageItem>().Refresh(type, "material", data);
            }

            Sort();
        }
    }
}
