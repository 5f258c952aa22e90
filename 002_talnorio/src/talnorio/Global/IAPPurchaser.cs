using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Linq;
using System.Text;
using UniRx;
using talnorio.Mainlobby;
using System.Collections.Generic;

namespace talnorio.Global
{
    /// <summary>
    /// Unity IAP listener. The controller and extensions are static, so once set they are shared by
    /// every instance.
    /// </summary>
    public class IAPPurchaser : MonoBehaviour, IStoreListener
    {
        //------------------------------------------------------
        private static IStoreController m_StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystem.



        /// <summary>
        /// Set by CallStart. ProcessPurchase reports purchases through it.
        /// </summary>
        private IAPManager iapManager;

        // General product identifiers for the consumable, non-consumable, and subscription products.
        public static string kProductIDConsumable = "consumable";
        public static string kProductIDNonConsumable = "nonconsumable";
        public static string kProductIDSubscription = "subscription";

        // Apple App Store-specific product identifier for the subscription product.
        private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";

        // Google Play Store-specific product identifier subscription product.
        private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

        private List<string> listProductID = new List<string>();

        /// <summary>
        /// 外部開始処理（リストセット）.
        /// </summary>
        /// <param name="_ListProductID"></param>
        /// <param name="_IAPManager"></param>
        public void CallStart(List<string> _ListProductID, IAPManager _IAPManager)
        {
            iapManager = _IAPManager;

            // Copied, so later changes to the caller's list do not affect matching here.
            listProductID = _ListProductID.ToList();

            // Initializes only while no controller is stored. After that, a new list changes
            // matching but registers nothing with the store.
            if (m_StoreController == null)
            { InitializePurchasing(); }
        }



        //------------------------------------------------------
        public void InitializePurchasing()
        {
            // If we have already connected to Purchasing ...
            if (IsInitialized())
            {
                // ... we are done here.
                return;
            }

            // Create a builder, first passing in a suite of Unity provided stores.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Add a product to sell / restore by way of its identifier, associating the general identifier
            // with its store-specific identifiers.

            for (int i = 0; i < listProductID.Count; i++)
            {
                // Each ID is registered as Consumable, with the same ID mapped for Google Play
                // only.
                builder.AddProduct(listProductID[i], ProductType.Consumable, new IDs() { { listProductID[i], GooglePlay.Name } });
            }

            // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
            // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        //------------------------------------------------------
        public bool IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }


        public void BuyProductID(string productId)
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                // An unknown or unavailable product is ignored with no callback, so no failure
                // message is published.
                if (product != null && product.availableToPurchase)
                {
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
            }
        }



        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        //------------------------------------------------------
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... stop restoring.
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect ProcessPurchase 
                // if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                });
            }
        }

        //  IStoreListener
        //------------------------------------------------------
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;
        }


        //------------------------------------------------------
        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }


        //------------------------------------------------------
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // Only purchases whose ID is in the current list are reported. Every purchase is still
            // marked Complete below.
            for (int i = 0; i < listProductID.Count; i++)
            {
                if (String.Equals(args.purchasedProduct.definition.id, listProductID[i], StringComparison.Ordinal))
                {
                    // The receipt is encoded as UTF-16 bytes and then Base64: "ab" gives bytes 61
                    // 00 62 00, which become "YQBiAA==".
                    iapManager.ProcessBuyingCashReply(args.purchasedProduct.definition.id,
                        System.Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(args.purchasedProduct.receipt)),
                        args.purchasedProduct.metadata.isoCurrencyCode);

                    break;
                }
            }
            
            // Return a flag indicating that this product has completely been received.
            return PurchaseProcessingResult.Complete;
        }


        //------------------------------------------------------
        //  購入失敗.
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Failures are published on MessageBroker only; nothing here lifts the "IAPBuying"
            // block.
            MessageBroker.Default.Publish(new Msg_IAP_Failed() { failureReason = failureReason, product = product });
        }
    }
}
