/*
 * Holds what a shop purchase popup shows and sends: item identifiers, name, count, images, price
 * and flags; Msg_IAP_Reply carries this same object back alongside a store receipt.
 */
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class Msg_PopupOpen_ShopBuying
    {
        public bool isPackage;
        public bool isProbability;
        public string shopType;
        public long uid;
        public long idx;
        public int count;
        public string itemName;
        public string financeImgName;
        public int price;
        public bool isCash;
        public int isLimited;
        public int isFirstDouble;
        public string itemImgName;
        public string itemImgBGName;
        public string itemImgType;
        public string productID;
    }
}
