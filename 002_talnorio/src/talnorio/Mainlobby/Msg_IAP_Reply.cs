/*
 * Pairs a store receipt and currency code with the shop item bought.
 */
namespace talnorio.Mainlobby
{
    public class Msg_IAP_Reply
    {
        public string receipt;
        public string currencyCode;
        public Msg_PopupOpen_ShopBuying shopBuyingInfo;
    }
}
