// Stand-in of the engine's in-app purchasing (Unity IAP, UnityEngine.Purchasing): not the engine
// and no store. It answers unpaid: Initialize answers (at the end of the frame, as a store answers
// later) with the products the game configured, none with a receipt, all available, with empty
// localized metadata; every purchase fails (PaymentDeclined) at the end of the frame. Only a test's
// own call to UnityPurchasing.CompletePurchaseForTest makes one succeed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }

    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }

    public enum InitializationFailureReason { PurchasingUnavailable = 0, NoProductsAvailable = 1, AppNotKnown = 2 }

    public enum PurchaseFailureReason { PurchasingUnavailable = 0, ExistingPurchasePending = 1, ProductUnavailable = 2, SignatureInvalid = 3, UserCancelled = 4, PaymentDeclined = 5, DuplicateTransaction = 6, Unknown = 7 }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    // Store-specific ids of a product: store name -> id.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) ids[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata() { }

        public string localizedPriceString { get { return ""; } }
        public string localizedTitle { get { return ""; } }
        public string isoCurrencyCode { get { return ""; } }
        public decimal localizedPrice { get { return 0m; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; internal set; }

        public override string ToString() { return "Product " + definition.id; }
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(IEnumerable<Product> products) { this.products = products.ToArray(); }

        public Product[] all { get { return products; } }

        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }

        public override string ToString() { return "PurchaseEventArgs " + purchasedProduct.definition.id; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        // No real store is here (as with the engine's fake store), so a product's store-specific id is its own id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        class Store : IStoreController, IExtensionProvider
        {
            internal IStoreListener listener;
            internal ProductCollection collection;

            public ProductCollection products { get { return collection; } }

            public void InitiatePurchase(Product product)
            {
                Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            // No extension of another store (Apple's) is present.
            public T GetExtension<T>() where T : IStoreExtension { return default(T); }
        }

        static Store store;
        static readonly List<Action> pending = new List<Action>();

        static UnityPurchasing() { EngineLoop.FrameEnded += RunPending; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var s = new Store { listener = listener, collection = new ProductCollection(builder.products.Select(d => new Product(d))) };
            // A new start of the store: what an earlier run left waiting is not answered.
            pending.Clear();
            Later(() => { store = s; listener.OnInitialized(s, s); });
        }

        /// <summary>Test only: completes a purchase of the product as a paid store would, calling the
        /// listener's ProcessPurchase with it (and the given receipt). Nothing else makes a purchase succeed.</summary>
        public static PurchaseProcessingResult CompletePurchaseForTest(string productId, string receipt = null)
        {
            if (store == null) throw new InvalidOperationException("Purchasing is not initialized.");
            Product product = store.collection.WithID(productId);
            if (product == null) throw new ArgumentException("No product " + productId);
            product.receipt = receipt;
            return store.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        static void Later(Action action) { pending.Add(action); }

        static void RunPending()
        {
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action a in due)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
