/*
 * Middle panel holding one list view per tab and the current tab type. Refresh rebuilds every list
 * and shows only the current tab. Tab clicks, mode changes and auto-select act on the view whose
 * Type matches, and single-item clicks pass through to ItemStorageMain. Selling gathers the
 * current view's chosen items into one request and blocks input while it runs. On success it
 * stores the returned finance and item_storage JSON and has ItemStorageMain rebuild everything.
 */
using arpeggio;
using arpeggio.net;
using arpeggio.net.protocol;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace talnorio.Mainlobby.ItemStorage {
    public class ItemStorageMiddle : MonoBehaviour {
        /// <summary>
        /// Needs exactly one view per TabType. The SingleOrDefault lookups throw when two views
        /// match and yield a null view when none does.
        /// </summary>
        [SerializeField] private List<GameObject> viewList;

        private TabType type;
        private ItemStorageMain ctrl;

        public void Init(ItemStorageMain _ctrl) {
            ctrl = _ctrl;
            type = TabType.Material;

            // Init also builds all lists, so calling Init again rebuilds them.
            Refresh();
        }

        public void Refresh() {
            viewList.ForEach(obj => {
                var script = obj.GetComponent<ItemStorageListBase>();
                // Init runs before Create so the new items' click handlers can reach this panel.
                script.Init(this);
                script.Create();
                if(script.Type == type) {
                    obj.SetActive(true);
                } else {
                    obj.SetActive(false);
                }
            });
        }

        public void OnSelectTab(GameObject _obj) {
            viewList.ForEach(view => view.SetActive(false));

            var script = _obj.GetComponent<ItemStorageTabBtn>();
            var objView = viewList.SingleOrDefault(view => view.GetComponent<ItemStorageListBase>().Type == script.Type);
            objView.SetActive(true);

            var listScript = objView.GetComponent<ItemStorageListBase>();
            // Clears the selection only on the list being shown; hidden lists keep theirs.
            listScript.ReleaseSelectItems();
            listScript.Sort();

            type = script.Type;
        }

        public void OnAutoSelectItems() {
            var objView = viewList.SingleOrDefault(view => view.GetComponent<ItemStorageListBase>().Type == type);
            objView.GetComponent<ItemStorageListBase>().AutoSelectItems();
        }

        public void OnSellCurSelectItems() {
            // Request template: item_storage is filled per category below, and finance.cmd is sent
            // as 2.
            var sellJson = JObject.Parse(@"{ ""item_storage"": {}, ""finance"": { ""cmd"": 2 } }");

            // 現在の表示用画面の段取り
            var objView = viewList.SingleOrDefault(view => view.GetComponent<ItemStorageListBase>().Type == type);
            var viewItems = objView.GetComponent<ItemStorageListBase>().GetSelectItems();
            viewItems = viewItems.OrderBy(item => item.GetComponent<ItemStorageItem>().PropertyName).ToList();

            // With no chosen items, no request is sent and the screen is not blocked.
            if(viewItems.Count > 0) {
                // This key must match the UnBlock calls below; 60f is passed as the block time.
                BlockScreen.Block("ItemStorageMiddle.OnSellCurSelectItems", 60f);
                // JSONのカテゴリに分ける
                var sellItems = new Dictionary<string, JArray>();
                foreach(var item in viewItems) {
                    var script = item.GetComponent<ItemStorageItem>();
                    if(!sellItems.ContainsKey(script.PropertyName)) {
                        sellItems.Add(script.PropertyName, new JArray());
                    }
                    var itemObj = new JObject();
                    itemObj.Add("slotIdx", script.SlotIdx);
                    // subtractionCount is the item's whole Count, so each chosen stack is sold in
                    // full.
                    itemObj.Add("subtractionCount", script.Count);
                    sellItems[script.PropertyName].Add(itemObj);
                }

                var items = sellJson["item_storage"] as JObject;

                foreach(var item in sellItems) {
                    items.Add(new JProperty(item.Key, item.Value));
                }
                sellJson["item_storage"].Replace(items);

                var con = Connector.instance;
                con.queryGameData(sellJson.ToString(), Connector.QueryCmd.item_storage)
                    .Subscribe(data => {
                        // Json更新
                        databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                        databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();

                        // Rebuilds all lists from the updated JSON through Create, which also
                        // drops the old selection.
                        ctrl.Refresh();
                        BlockScreen.UnBlock("ItemStorageMiddle.OnSellCurSelectItems");
                    }, (Exception ex) => {
                        // On failure only the screen is unblocked; the stored data and the
                        // selection stay as they were.
                        BlockScreen.UnBlock("ItemStorageMiddle.OnSellCurSelectItems");
                    });
            }
        }

        /// <summary>
        /// Resets selection on every list and returns to the Material tab. This matches
        /// ItemStorageTab, which highlights Material on a mode change.
        /// </summary>
        public void OnChangeSelectType(SelectType _type) {
            viewList.ForEach(obj => {
                obj.GetComponent<ItemStorageListBase>().OnChangeSelectType(_type);
                if(obj.GetComponent<ItemStorageListBase>().Type == TabType.Material) {
                    obj.SetActive(true);
                } else {
                    obj.SetActive(false);
                }
            });
            type = TabType.Material;
        }

        public void OnSelectItem(GameObject _item) {
            ctrl.OnSelectItem(_item);
        }
    }
}
