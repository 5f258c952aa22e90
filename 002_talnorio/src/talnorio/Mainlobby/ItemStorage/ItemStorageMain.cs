/*
 * Root of the item storage screen, holding the top, middle and bottom panels plus the item info
 * and sell popups. Awake hides both popups. Init then hands this object to every panel so their
 * events come back here. Each handler routes an event on: a tab choice goes to middle, bottom and
 * info; a selection mode goes to top and middle; item selection and the sell button go to the
 * popups; selling and auto-select go to middle.
 */
using UnityEngine;

namespace talnorio.Mainlobby.ItemStorage {

    public class ItemStorageMain : MonoBehaviour {
        [SerializeField] private GameObject top;
        [SerializeField] private GameObject middle;
        [SerializeField] private GameObject bottom;
        [SerializeField] private GameObject itemInfo;
        [SerializeField] private GameObject itemSell;

        private void Awake() {
            itemInfo.SetActive(false);
            itemSell.SetActive(false);
        }

        public void Init() {
            top.GetComponent<ItemStorageTop>().Init(this);
            middle.GetComponent<ItemStorageMiddle>().Init(this);
            bottom.GetComponent<ItemStorageBottom>().Init(this);

            itemInfo.GetComponent<ItemStorageItemInfo>().Init(this);
            itemSell.GetComponent<ItemStorageItemSale>().Init(this);
        }

        /// <summary>
        /// Rebuilds the middle lists from stored data and refreshes the bottom panel.
        /// ItemStorageMiddle calls this after a sale succeeds.
        /// </summary>
        public void Refresh() {
            middle.GetComponent<ItemStorageMiddle>().Refresh();
            bottom.GetComponent<ItemStorageBottom>().Refresh();
        }

        public void OnSelectItem(GameObject _item) {
            itemInfo.SetActive(true);
            itemInfo.GetComponent<ItemStorageItemInfo>().Refresh(_item);
        }

        public void OnSellItemBtn(GameObject _item) {
            itemSell.SetActive(true);
            itemSell.GetComponent<ItemStorageItemSale>().Refresh(_item);
        }

        public void OnSelectTab(GameObject _obj) {
            middle.GetComponent<ItemStorageMiddle>().OnSelectTab(_obj);
            bottom.GetComponent<ItemStorageBottom>().Refresh(_obj.GetComponent<ItemStorageTabBtn>().Type);
            // The info popup's mode comes from ItemStorageDef.useTypeList, keyed by the chosen
            // tab's TabType.
            itemInfo.GetComponent<ItemStorageItemInfo>().SetType(ItemStorageDef.useTypeList[_obj.GetComponent<ItemStorageTabBtn>().Type]);
        }

        public void OnSellItems() {
            middle.GetComponent<ItemStorageMiddle>().OnSellCurSelectItems();
        }

        public void OnAutoSelectItems() {
            middle.GetComponent<ItemStorageMiddle>().OnAutoSelectItems();
        }

        public void OnChangeSelectType(SelectType _type) {
            top.GetComponent<ItemStorageTop>().OnChangeSelectType(_type);
            middle.GetComponent<ItemStorageMiddle>().OnChangeSelectType(_type);
        }

        public void OnItemInfoType(UseType _type) {
            itemInfo.GetComponent<ItemStorageItemInfo>().SetType(_type);
        }
    }
}
