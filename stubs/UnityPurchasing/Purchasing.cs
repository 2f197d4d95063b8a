// Stand-in for Unity In-App Purchasing (UnityEngine.Purchasing and .Extension); no store is reachable here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    // Billing answers unpaid: a purchase fails unless a test has set NextPurchaseSucceeds (used once, then reset).
    public static class StoreStandIn
    {
        public static bool NextPurchaseSucceeds;
        public static PurchaseFailureReason FailureReason = PurchaseFailureReason.PaymentDeclined;
    }

    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public bool enabled => true;
        public override bool Equals(object o) => o is ProductDefinition d && d.id == id;
        public override int GetHashCode() => id?.GetHashCode() ?? 0;
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString; localizedTitle = title; localizedDescription = description;
            isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        /// <summary>
        /// Metadata is fixed here: an empty price string, the id as title, USD and a price of 0.
        /// Unity fills it from the product details the store returns.
        /// </summary>
        internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata("", definition.id, "", "USD", 0m); }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// This is always true in this stub. In Unity it is true only for products the store
        /// reported as purchasable.
        /// </summary>
        public bool availableToPurchase => true;
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        readonly List<Product> list;
        internal ProductCollection(IEnumerable<Product> products) { list = products.ToList(); }
        public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
        public Product WithStoreSpecificID(string id) => list.FirstOrDefault(p => p.definition.storeSpecificId == id);
        public Product[] all => list.ToArray();
        public HashSet<Product> set => new HashSet<Product>(list);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(string productId, string payload);
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        void OnInitializeFailed(InitializationFailureReason error, string message);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IDetailedStoreListener : IStoreListener
    {
        void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        readonly HashSet<ProductDefinition> definitions = new HashSet<ProductDefinition>();
        /// <summary>
        /// The modules are ignored here, whereas Unity uses them to choose and configure the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public HashSet<ProductDefinition> products => definitions;
        public ConfigurationBuilder AddProduct(string id, ProductType type) { definitions.Add(new ProductDefinition(id, type)); return this; }
        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products) { foreach (var p in products) definitions.Add(p); return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StandInStoreController(listener, builder.products.Select(d => new Product(d)));
            // Initialization always succeeds here, reported one engine-loop tick later. Unity
            // calls OnInitializeFailed when purchasing is unavailable or no product can be
            // retrieved.
            EngineLoop.Post(() => listener.OnInitialized(controller, controller));
        }
    }

    sealed class StandInStoreController : IStoreController, IExtensionProvider
    {
        readonly IStoreListener listener;
        public StandInStoreController(IStoreListener listener, IEnumerable<Product> products) { this.listener = listener; this.products = new ProductCollection(products); }
        public ProductCollection products { get; }
        /// <summary>
        /// This gives null for every extension type, where Unity returns the active store's
        /// extension object.
        /// </summary>
        public T GetExtension<T>() where T : IStoreExtension => default;
        public void InitiatePurchase(Product product, string payload) => Purchase(product);
        public void InitiatePurchase(string productId, string payload) => InitiatePurchase(productId);
        public void InitiatePurchase(Product product) => Purchase(product);
        public void InitiatePurchase(string productId) => Purchase(products.WithID(productId) ?? new Product(new ProductDefinition(productId, ProductType.Consumable)));
        /// <summary>
        /// This does nothing in the stub. In Unity it finishes a purchase that ProcessPurchase
        /// answered with Pending.
        /// </summary>
        public void ConfirmPendingPurchase(Product product) { }

        void Purchase(Product product)
        {
            bool paid = StoreStandIn.NextPurchaseSucceeds;
            StoreStandIn.NextPurchaseSucceeds = false;
            EngineLoop.Post(() =>
            {
                if (paid)
                {
                    product.transactionID = Guid.NewGuid().ToString("N");
                    product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
                    // The returned result is ignored, so a Pending purchase is not kept or offered
                    // again as it would be in Unity until confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                    return;
                }
                var reason = StoreStandIn.FailureReason;
                if (listener is IDetailedStoreListener detailed)
                    detailed.OnPurchaseFailed(product, new PurchaseFailureDescription(product.definition.id, reason, "The purchase was not paid."));
                else
                    listener.OnPurchaseFailed(product, reason);
            });
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }

    public class PurchaseFailureDescription
    {
        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message)
        {
            this.productId = productId; this.reason = reason; this.message = message;
        }
        public string productId { get; }
        public PurchaseFailureReason reason { get; }
        public string message { get; }
    }
}
