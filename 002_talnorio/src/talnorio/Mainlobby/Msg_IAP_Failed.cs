/*
 * Carries a failed Unity IAP purchase's product and its failure reason.
 */
using UnityEngine.Purchasing;

namespace talnorio.Mainlobby
{
    public class Msg_IAP_Failed
    {
        public Product product;
        public PurchaseFailureReason failureReason;
    }
}
