/*
 * Holds one shop entry for a store tile: the price and sale price, currency, purchase limits,
 * label and flags that StoreItemBig reads in SetItemInfo and forwards when it opens the purchase
 * popup.
 */
using Unity.Linq;
using UnityEngine;
using UniRx;
using talnorio.Global.Util;
using talnorio.Global.UI;
using Newtonsoft.Json;
using DG.Tweening;
using talnorio.Global.Sound;

namespace talnorio.Mainlobby
{
    public class StoreItemInfo : ScrollItemInfo
    {
        public long uid;
        public string shop_type;
        public int priority;
        public int item_index;
        public int include_crews;
        public int item_count;
        public int currency_type;
        public int currency_price;
        public int sale_price;
        public string label;
        public int is_limited;
        public int is_FirstDouble;
        public int limited_cycle;
        public int limited_quantity;
        /// <summary>
        /// Purchases left on a limited item; at 0 the tile shows sold out and drops clicks.
        /// </summary>
        public int canBuyCount;
        public int storeState;
        public int is_random;
        public string productID;
        public string platform;
    }
}
