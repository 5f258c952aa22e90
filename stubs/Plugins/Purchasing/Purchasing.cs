// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid; only a test's own call may make a purchase go through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IGooglePlayStoreExtensions : IStoreExtension { }
    public interface IPurchasingModule { }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString; localizedTitle = title; localizedDescription = description; isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly List<Product> list;
        internal ProductCollection(List<Product> list) { this.list = list; }
        public Product[] all { get { return list.ToArray(); } }
        public HashSet<Product> set { get { return new HashSet<Product>(list); } }
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
        public Product WithStoreSpecificID(string id) { return list.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    /// <summary>Store-specific product ids: new IDs { { "id", GooglePlay.Name } }.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
        internal string For(string store) { string id; return ids.TryGetValue(store, out id) ? id : null; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The purchasing modules are ignored here, and every call gives a fresh, empty builder.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // Only the GooglePlay entry of storeIDs is read, whatever the platform, so an
            // AppleAppStore or other entry never becomes the storeSpecificId. For example, IDs
            // holding only {"gem_x", AppleAppStore} leaves storeSpecificId equal to id.
            string storeId = storeIDs != null ? (storeIDs.For(GooglePlay.Name) ?? id) : id;
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Sets the store up; the listener hears OnInitialized on the next frame (or OnInitializeFailed when a test asked for it).</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Products get placeholder metadata instead of store data: an empty price string,
            // description and currency code, a price of 0, and the product id as the title.
            var store = new StandInStore.Controller(listener, builder.products.Select(d => new Product(d, new ProductMetadata("", d.id, "", "", 0m))).ToList());
            EngineLoop.Post(() =>
            {
                if (StandInStore.InitializeFailure.HasValue) listener.OnInitializeFailed(StandInStore.InitializeFailure.Value);
                else { StandInStore.Current = store; listener.OnInitialized(store, store); }
            });
        }
    }

    /// <summary>
    /// The store behind the stand-in. A purchase is declined (PaymentDeclined) unless a test armed it
    /// with <see cref="ArmPurchase"/>; then ProcessPurchase hears it with the given receipt.
    /// </summary>
    public static class StandInStore
    {
        static readonly Dictionary<string, KeyValuePair<string, string>> armed = new Dictionary<string, KeyValuePair<string, string>>();

        /// <summary>When set (by a test), Initialize reports this failure instead of success.</summary>
        public static InitializationFailureReason? InitializeFailure;

        /// <summary>The controller handed to the last listener that initialised.</summary>
        public static IStoreController Current { get; internal set; }

        /// <summary>For tests only: the next purchase of this product goes through with this receipt.</summary>
        public static void ArmPurchase(string productId, string receipt, string isoCurrencyCode)
        {
            armed[productId] = new KeyValuePair<string, string>(receipt ?? "", isoCurrencyCode ?? "");
        }

        public static void Reset() { armed.Clear(); InitializeFailure = null; Current = null; }

        internal sealed class Controller : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
        {
            readonly IStoreListener listener;
            readonly ProductCollection collection;
            int transactions;

            public Controller(IStoreListener listener, List<Product> list) { this.listener = listener; collection = new ProductCollection(list); }

            public ProductCollection products { get { return collection; } }

            public void InitiatePurchase(string productId)
            {
                var p = collection.WithID(productId);
                if (p == null) { EngineLoop.Post(() => listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable)); return; }
                InitiatePurchase(p);
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null) return;
                KeyValuePair<string, string> grant;
                bool paid = armed.TryGetValue(product.definition.id, out grant);
                if (paid) armed.Remove(product.definition.id);
                EngineLoop.Post(() =>
                {
                    if (!paid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                    product.transactionID = "standin-" + (++transactions);
                    // The receipt is the armed string taken as is, not the JSON receipt (Store,
                    // TransactionID, Payload) that Unity IAP builds. Transaction ids run
                    // "standin-1", "standin-2" and so on, counted per controller.
                    product.receipt = grant.Key;
                    var m = product.metadata;
                    product.metadata = new ProductMetadata(m.localizedPriceString, m.localizedTitle, m.localizedDescription, grant.Value, m.localizedPrice);
                    // The PurchaseProcessingResult returned here is ignored, and
                    // ConfirmPendingPurchase does nothing. A purchase left Pending is therefore
                    // never delivered again, as Unity IAP would on a later start.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }

            public void ConfirmPendingPurchase(Product product) { }

            public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

            /// <summary>
            /// Restore always reports success one frame later and replays no purchases to
            /// ProcessPurchase.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) { if (callback != null) EngineLoop.Post(() => callback(true)); }
        }
    }
}
